/*
 * Supplies band 40 settings for a non-signalling LTE TDD calibration run, by overriding
 * Lte_Set_Parameters from the band 38 calibration class it extends. All six channel settings are
 * read and placed into the downlink and uplink channel arrays in mid, low, high order. RSSI and
 * transmit power measurement are switched on, and the connection is neither established nor
 * terminated. The method then fills single-slot arrays after construction and takes the downlink
 * measurement power from a setting named after the band. Last, it attaches measurement processes
 * and limit specs for transmit power, RSSI, frequency error and EVM to the new parameters object
 * stored in the inherited field.
 */
using System;
using testapplication;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    public class NonSigLteBc40CalRf : NonSigLteBc38CalRf
    {

        protected override void Lte_Set_Parameters(IDevice device)
        {

            int Low_DL_Channel = GetDefault(device, "Lte_Bc40_Low_Channel_Downlink", 38700);
            int Low_UL_Channel = GetDefault(device, "Lte_Bc40_Low_Channel_Uplink", 38700);
            int Mid_DL_Channel = GetDefault(device, "Lte_Bc40_Mid_Channel_Downlink", 39150);
            int Mid_UL_Channel = GetDefault(device, "Lte_Bc40_Mid_Channel_Uplink", 39150);
            int High_DL_Channel = GetDefault(device, "Lte_Bc40_High_Channel_Downlink", 39600);
            int High_UL_Channel = GetDefault(device, "Lte_Bc40_High_Channel_Uplink", 39600);
            this.parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC40;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";            
            // The order here is mid, then low, then high, and the uplink array uses the same
            // order, so position 0 of each array is the mid channel.
            parameters.DownlinkChannels = new ushort[]
            {
                Convert.ToUInt16(Mid_DL_Channel),
                Convert.ToUInt16(Low_DL_Channel),
                Convert.ToUInt16(High_DL_Channel),
            };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[]
            {
                -85,
            };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            // Transmit power and RSSI are the only measurements switched on in this method,
            // whereas the band 39 terminate and band 40 connect settings switch every measurement
            // off.
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[]
            {
                0,
            };
            parameters.UplinkBandwidths = new LteBandwidth[]
            {
                LteBandwidth.Bw10MHz,
             };
            parameters.UplinkChannels = new ushort[]
            {
                Convert.ToUInt16(Mid_UL_Channel),
                Convert.ToUInt16(Low_UL_Channel),
                Convert.ToUInt16(High_UL_Channel),
            };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Created with one zero slot and filled later in the method; the index 0 writes
            // further down depend on this length of 1.
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkModulations = new LteModulation[]
            {
                LteModulation.QPSK,
            };
            // Same pattern: one zero slot, set to 50 further down.
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];

            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            // Band must already be assigned at this point, since the setting name is derived from
            // it.
            double DL_Pow;
            // The setting name is built from the band enum name, for example
            // LTE_BC40_DownlinkPowerForRxCalibration; renaming the enum member
            // silently brings back the -85 default.
            DL_Pow = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForRxCalibration", -85);
            // Overwrites the -85 held by the array literal; with no setting present the value
            // stays -85.
            parameters.DownlinkPowersForMeasurements[0] = DL_Pow;

            // These fill the slots created empty above: an expected power of 23, and 50 active
            // blocks starting at index 0.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;


            {

                // Process limits span -70 to 40, while the TxPowerSpec set below narrows to a 15
                // to 26 window; changing one range does not change the other.
                MeasureProcessing.MeasureProcessParameters open_loop_power = new MeasureProcessing.MeasureProcessParameters()
                {
                    HighLimit = 40,
                    LowLimit = -70,
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "OPEN_LOOP_POWER",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.3,
                    Timeout = 5,                    
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };


                // RSSI process limits span -110 to -10, with a looser stability delta of 1.0 than
                // the 0.3 used for power; the RssiSpec below narrows the window to -73 to -67.
                MeasureProcessing.MeasureProcessParameters rssi = new MeasureProcessing.MeasureProcessParameters()
                {
                    HighLimit = -10,
                    LowLimit = -110,
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "RSSI",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 1.0,
                    Timeout = 5,                    
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                this.parameters.TxPowerMeasureProcess = open_loop_power;
                this.parameters.RssiMeasureProcess = rssi;

                // AddLimits is called with the upper bound first throughout this method: -67 then
                // -73 here, 26 then 15 for transmit power, and below that 0.1 then -0.1 and 12.5
                // then 0.0.
                TestSpec rssi_spec = new TestSpec();
                rssi_spec.AddLimits(-67.0, -73.0);
                parameters.RssiSpec = new TestSpec[1];
                parameters.RssiSpec[0] = rssi_spec;

                TestSpec tx_spec = new TestSpec();
                tx_spec.AddLimits(26, 15);
                parameters.TxPowerSpec = new TestSpec[1];
                parameters.TxPowerSpec[0] = tx_spec;


                // Frequency error and EVM use the Stable criterion and set no HighLimit or
                // LowLimit, so those properties keep their initial values; their numeric ranges
                // are given by the specs that follow, and their timeout is 20 against 5 for power
                // and RSSI.
                MeasureProcessing.MeasureProcessParameters freq_error = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "FREQ_ERROR",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.001,
                    StabilityMaxDeltaAllowed = 0.05,
                    Timeout = 20,
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                TestSpec freq_spec = new TestSpec();
                freq_spec.AddLimits(0.1, -0.1);

                this.parameters.FreqErrorMeasureProcess = freq_error;
                this.parameters.FreqErrorSpec = new TestSpec[1];
                this.parameters.FreqErrorSpec[0] = freq_spec;

                // EVM needs 2 readings rather than 3 and allows a delta of 3.0; its spec runs from
                // 0.0 to 12.5.
                MeasureProcessing.MeasureProcessParameters evm = new MeasureProcessing.MeasureProcessParameters()
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "EVM",
                    ReadingsToMeetCriteria = 2,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 3.0,
                    Timeout = 20,
                    LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage)
                };

                TestSpec evm_spec = new TestSpec();
                evm_spec.AddLimits(12.5, 0.0);

                this.parameters.EvmMeasureProcess = evm;
                this.parameters.EvmSpec = new TestSpec[1];
                this.parameters.EvmSpec[0] = evm_spec;


            }

            
        }




    }
}
