/*
 * Builds three LTE FDD non-signalling test setups by overriding Lte_Set_Parameters and filling a
 * new QualcommLteNonsignalingParameters each time. Each override first reads six channel numbers
 * from the device through GetDefault, using keys that name the band, the channel position and the
 * direction, each with an int literal. It then sets every field on the object. The two _Mid
 * classes use only the mid channel pair on a 10 MHz, 50-block QPSK link, and their
 * EstablishConnection and TerminateConnection flags are opposite. The calibration class spreads
 * the run over three channel pairs, switches on RSSI and transmit power measurement, and attaches
 * measurement processes with pass/fail limits.
 */
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    /// <summary>
    /// Band 2 setup built on the Bc04 terminate step. It replaces only the parameter setup: one
    /// channel pair, no measurements, and TerminateConnection set to Yes.
    /// </summary>
    public class NonSigLteBc02TerminateRf_Mid : NonSigLteBc04TerminateRf
    {


        /// <summary>
        /// Everything the step carries is written onto a new object here, so the result depends
        /// only on the device values and the literals below, not on any earlier call.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int Bc04_low_channel_dl;
            int Bc04_low_channel_ul;
            int Bc04_mid_channel_dl;
            int Bc04_mid_channel_ul;
            int Bc04_high_channel_dl;
            int Bc04_high_channel_ul;

            // In each key the position (Low, Mid, High) and the direction (Downlink, Uplink) are
            // spelled out. In every literal pair the uplink number is the downlink number plus
            // 18000, for example 650 and 18650, or 900 and 18900. Device values should keep the
            // same pairing.
            Bc04_low_channel_dl = GetDefault(device, "Lte_Bc02_Low_Channel_Downlink", 650);
            Bc04_low_channel_ul = GetDefault(device, "Lte_Bc02_Low_Channel_Uplink", 18650);
            Bc04_mid_channel_dl = GetDefault(device, "Lte_Bc02_Mid_Channel_Downlink", 900);
            Bc04_mid_channel_ul = GetDefault(device, "Lte_Bc02_Mid_Channel_Uplink", 18900);
            Bc04_high_channel_dl = GetDefault(device, "Lte_Bc02_High_Channel_Downlink", 1150);
            Bc04_high_channel_ul = GetDefault(device, "Lte_Bc02_High_Channel_Uplink", 19150);

            /*Set all default parameters*/
            parameters = new QualcommLteNonsignalingParameters();


            parameters.Band = RfBand.LTE_BC2;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Convert.ToUInt16 throws OverflowException for a device value below 0 or above 65535,
            // so a bad stored channel stops the setup here instead of wrapping.
            parameters.DownlinkChannels = new ushort[1] {
                                                    Convert.ToUInt16(Bc04_mid_channel_dl)
                                                   }; // mid channel only

            parameters.DownlinkPowerForConnection = -65.0;/*Controls only during connection*/
            // One measurement power of -85 matches the single channel. It is 20 below the -65
            // connection power set just above.
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };/* Controls only during BER measurements */
            parameters.EnableVfs = YesNoParameter.No;
            // This flag pair is the reverse of the one in NonSigLteBc03ConnectRf_Mid below. Every
            // Measure flag that follows is No as well.
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;

            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            // Each uplink array here holds one element: start index 0, 10 MHz, the mid uplink
            // channel, 23.0 expected power, QPSK and 50 blocks. These fit the 10 MHz, 50-block
            // waveform named in DownlinkARBFile.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };

            // Index 0 of this array pairs with index 0 of DownlinkChannels, for example 18900 with
            // 900 when the literals are used.
            parameters.UplinkChannels = new ushort[1]
            {
				Convert.ToUInt16(Bc04_mid_channel_ul),
            };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };

            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };

            parameters.UplinkPowerControlState = OnOffState.On;

            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };

            parameters.VfsConfigFile = "";

            // Of the three classes in this file, only this one and NonSigLteBc03CalRf set
            // EnableCalibration.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    }



    /// <summary>
    /// Band 3 setup on the mid channel pair, built on a Bc04 mid connect step. It sets
    /// EstablishConnection to Yes and TerminateConnection to No, the reverse of the class above.
    /// </summary>
    public class NonSigLteBc03ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {


        protected override void Lte_Set_Parameters(IDevice device)
        {
            int Bc04_low_channel_dl;
            int Bc04_low_channel_ul;
            int Bc04_mid_channel_dl;
            int Bc04_mid_channel_ul;
            int Bc04_high_channel_dl;
            int Bc04_high_channel_ul;

            // Same pattern with Lte_Bc03 keys. The literals again differ by 18000 between
            // directions, for example 1575 and 19575 for the mid pair.
            Bc04_low_channel_dl = GetDefault(device, "Lte_Bc03_Low_Channel_Downlink", 1250);
            Bc04_low_channel_ul = GetDefault(device, "Lte_Bc03_Low_Channel_Uplink", 19250);
            Bc04_mid_channel_dl = GetDefault(device, "Lte_Bc03_Mid_Channel_Downlink", 1575);
            Bc04_mid_channel_ul = GetDefault(device, "Lte_Bc03_Mid_Channel_Uplink", 19575);
            Bc04_high_channel_dl = GetDefault(device, "Lte_Bc03_High_Channel_Downlink", 1900);
            Bc04_high_channel_ul = GetDefault(device, "Lte_Bc03_High_Channel_Uplink", 19900);

            /*Set all default parameters*/
            parameters = new QualcommLteNonsignalingParameters();


            parameters.Band = RfBand.LTE_BC3;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            parameters.DownlinkChannels = new ushort[1] {
                                                    Convert.ToUInt16(Bc04_mid_channel_dl)
                                                   }; // mid channel only

            parameters.DownlinkPowerForConnection = -65.0;/*Controls only during connection*/
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };/* Controls only during BER measurements */
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection is turned on while every Measure flag below stays No.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;

            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };

            parameters.UplinkChannels = new ushort[1]
            {
				Convert.ToUInt16(Bc04_mid_channel_ul),
            };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };

            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };

            parameters.UplinkPowerControlState = OnOffState.On;

            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };

            // This override never assigns EnableCalibration, so the value is whatever a new
            // parameters object starts with.
            parameters.VfsConfigFile = "";
        }


    }



    /// <summary>
    /// Band 3 calibration setup that measures over three channel pairs, built on the Bc04
    /// calibration step.
    /// </summary>
    public class NonSigLteBc03CalRf : NonSigLteBc04CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int Bc04_low_channel_dl;
            int Bc04_low_channel_ul;
            int Bc04_mid_channel_dl;
            int Bc04_mid_channel_ul;
            int Bc04_high_channel_dl;
            int Bc04_high_channel_ul;

            Bc04_low_channel_dl = GetDefault(device, "Lte_Bc03_Low_Channel_Downlink", 1250);
            Bc04_low_channel_ul = GetDefault(device, "Lte_Bc03_Low_Channel_Uplink", 19250);
            Bc04_mid_channel_dl = GetDefault(device, "Lte_Bc03_Mid_Channel_Downlink", 1575);
            Bc04_mid_channel_ul = GetDefault(device, "Lte_Bc03_Mid_Channel_Uplink", 19575);
            Bc04_high_channel_dl = GetDefault(device, "Lte_Bc03_High_Channel_Downlink", 1900);
            Bc04_high_channel_ul = GetDefault(device, "Lte_Bc03_High_Channel_Uplink", 19900);

            /*Set all default parameters*/
            parameters = new QualcommLteNonsignalingParameters();


            parameters.Band = RfBand.LTE_BC3;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Downlink and uplink channels are listed in the same order: mid, low, high. Index i
            // of each array forms a pair, which with the literals gives (1575, 19575), (1250,
            // 19250) and (1900, 19900). Keep both arrays in the same order.
            parameters.DownlinkChannels = new ushort[3] {
                                                    Convert.ToUInt16(Bc04_mid_channel_dl),
                                                    Convert.ToUInt16(Bc04_low_channel_dl),

                                                    Convert.ToUInt16(Bc04_high_channel_dl)
                                                   };

            parameters.DownlinkPowerForConnection = -65.0;/*Controls only during connection*/
            // -70 is assigned again further down to the same value. It sits at the centre of the
            // -67 to -73 RSSI limits added below.
            parameters.DownlinkPowersForMeasurements = new double[] { -70 };/* Controls only during BER measurements */
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // RSSI and transmit power are the only measurements switched on in this class.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };

            parameters.UplinkChannels = new ushort[3]{
										Convert.ToUInt16(Bc04_mid_channel_ul),
										Convert.ToUInt16(Bc04_low_channel_ul),
										Convert.ToUInt16(Bc04_high_channel_ul)
            };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // 20.5 here and power control Off two lines below do not last. The region further down
            // overwrites both.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.Off;

            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";

            parameters.EnableCalibration = YesNoParameter.Yes;

            #region Assign different values based on logs
            // This region reassigns five settings after the first pass, and only two change value.
            // UplinkExpectedPowers goes from 20.5 to 23.0 and UplinkPowerControlState from Off to
            // On; the other three repeat earlier values. Because these lines come last, they
            // decide what leaves the method, so editing the earlier lines for these properties has
            // no effect.
            parameters.DownlinkPowersForMeasurements = new double[] { -70 };/* Controls only during BER measurements */
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkPowerControlState = OnOffState.On;
            #endregion

            #region Open Loop Power Measure Settings

            //Setting up Open Loop Power Measure Process
            MeasureProcessing.MeasureProcessParameters txPowerMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            // The process limits of 40 and -70 are much wider than the 26 to 15 pass limits set
            // below. A reading can fall inside the process range and still fail the spec.
            txPowerMeasureParams.HighLimit = 40;
            txPowerMeasureParams.LowLimit = -70;
            txPowerMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureParams.ProcessName = "OPEN_LOOP_POWER";
            // StableInSpec with three readings, a maximum delta of 0.3 at resolution 0.1 and a
            // timeout of 5 is tighter than the RSSI process below, which allows a delta of 1.
            txPowerMeasureParams.ReadingsToMeetCriteria = 3;
            txPowerMeasureParams.Resolution = 0.1;
            txPowerMeasureParams.StabilityMaxDeltaAllowed = 0.3;
            txPowerMeasureParams.Timeout = 5;
            // The handler is a method group, so this process and every other one in the file log
            // through the same application logger.
            txPowerMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            //Setting up RSSI Process
            MeasureProcessing.MeasureProcessParameters rssiMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            // The process range of -10 to -110 encloses the -67 to -73 RSSI spec set below.
            rssiMeasureParams.HighLimit = -10;
            rssiMeasureParams.LowLimit = -110;
            rssiMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureParams.ProcessName = "RSSI";
            rssiMeasureParams.ReadingsToMeetCriteria = 3;
            rssiMeasureParams.Resolution = 0.1;
            rssiMeasureParams.StabilityMaxDeltaAllowed = 1;
            rssiMeasureParams.Timeout = 5;
            rssiMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

            // Both measurement descriptions are attached only after all their fields are filled.
            parameters.TxPowerMeasureProcess = txPowerMeasureParams;
            parameters.RssiMeasureProcess = rssiMeasureParams;

            //Setting up RSSI Spec
            TestSpec rssiSpec = new TestSpec();
            // In every AddLimits call in this file the first argument is the larger one. Here that
            // gives a window of 6 centred on the -70 measurement power.
            rssiSpec.AddLimits(-67.0, -73.0);
            parameters.RssiSpec = new TestSpec[] { rssiSpec };

            //Setting up Open Loop Power
            TestSpec txPowerSpec = new TestSpec();
            // The window runs from 3 above to 8 below the 23.0 expected uplink power.
            txPowerSpec.AddLimits(26.0, 15);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };
            #endregion

            #region Freq Error Measure Setttings

            MeasureProcessing.MeasureProcessParameters freqErrorMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            // Frequency error uses Stable rather than StableInSpec and sets no HighLimit or
            // LowLimit. It has finer resolution (0.001), a 0.05 delta and a longer 20 timeout, and
            // the spec is ±0.1.
            freqErrorMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorMeasureParams.ProcessName = "FREQ_ERROR";
            freqErrorMeasureParams.ReadingsToMeetCriteria = 3;
            freqErrorMeasureParams.Resolution = 0.001;
            freqErrorMeasureParams.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureParams.Timeout = 20;
            freqErrorMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = freqErrorMeasureParams;

            TestSpec freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { freqErrorSpec };
            #endregion

            #region EVM Settings

            // EVM needs only two readings and allows a delta of 3. The pass window set below is 0
            // to 12.5.
            MeasureProcessing.MeasureProcessParameters evmMeasureParams = new MeasureProcessing.MeasureProcessParameters();
            evmMeasureParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureParams.ProcessName = "EVM";
            evmMeasureParams.ReadingsToMeetCriteria = 2;
            evmMeasureParams.Resolution = 0.1;
            evmMeasureParams.StabilityMaxDeltaAllowed = 3;
            evmMeasureParams.Timeout = 20;
            evmMeasureParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = evmMeasureParams;

            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[] { evmSpec };

            #endregion

        }

    }
}
