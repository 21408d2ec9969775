/*
 * Builds the non-signaling LTE band class 3 transmit-quality setup by overriding
 * Lte_Set_Parameters from NonSigLteBc04TxQualityMidRf with a new QualcommLteNonsignalingParameters
 * object. Channels come from GetDefault in high, mid, low order. Every per-level array has one
 * entry: one downlink level, one expected uplink power of 23, and one 10 MHz QPSK 50-block
 * allocation. Tx power, ACLR, EVM and frequency error are switched on. Each gets a measurement
 * process that logs through the test application's logger, plus limits coded here as literals
 * rather than looked up per device.
 */
using System;
using ZendaZa;
using MotoCfc;

namespace BriveDor
{
    public class NonSigLteBc03TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        /// <summary>
        /// The parameters object is replaced wholesale, and only the six channel numbers depend on
        /// the device.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // These are the same keys and defaults as in the open-loop setup, with each uplink
            // 18000 above its downlink, for example 1900 and 19900 for high.
            int Lte_Bc03_Low_Channel_Downlink = GetDefault(device, "Lte_Bc03_Low_Channel_Downlink", 1250);
            int Lte_Bc03_Low_Channel_Uplink = GetDefault(device, "Lte_Bc03_Low_Channel_Uplink", 19250);
            int Lte_Bc03_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc03_Mid_Channel_Downlink", 1575);
            int Lte_Bc03_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc03_Mid_Channel_Uplink", 19575);
            int Lte_Bc03_High_Channel_Downlink = GetDefault(device, "Lte_Bc03_High_Channel_Downlink", 1900);
            int Lte_Bc03_High_Channel_Uplink = GetDefault(device, "Lte_Bc03_High_Channel_Uplink", 19900);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // The order here is high, mid, low, the reverse of the open-loop setup. UplinkChannels
            // uses the same order, so each index pairs one downlink with its uplink.
            // Convert.ToUInt16 throws OverflowException for a value outside 0..65535.
            parameters.DownlinkChannels = new ushort[] {
                 Convert.ToUInt16(Lte_Bc03_High_Channel_Downlink),
                 Convert.ToUInt16(Lte_Bc03_Mid_Channel_Downlink),
                 Convert.ToUInt16(Lte_Bc03_Low_Channel_Downlink)};
            parameters.DownlinkPowerForConnection = -65;
            // There is a single level, so the level arrays here have length one while the channel
            // arrays have length three.
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Tx power, ACLR, EVM and frequency error are on, while RSSI, BLER and the rest are
            // off, which is why no RSSI process or spec is set below.
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(Lte_Bc03_High_Channel_Uplink),
                                                               Convert.ToUInt16(Lte_Bc03_Mid_Channel_Uplink),
                                                               Convert.ToUInt16(Lte_Bc03_Low_Channel_Uplink)};
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The expected uplink power of 23 sits inside the 20..25 range that tempTxPowerSpec
            // sets further down.
            parameters.UplinkExpectedPowers = new double[] {Convert.ToDouble(23)};
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            // Power control is On in this setup, whereas the open-loop setup turns it Off.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters AlcrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters EvmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters FreqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            
            //Tx Power Measurement
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            // Tx power uses Stable rather than StableInSpec and sets no HighLimit or LowLimit, so
            // those keep the values a new MeasureProcessParameters starts with. It takes three
            // readings with a 0.4 stability delta and a timeout of 20.
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20;
            // Each process here gets a MeasLoggingHandler bound to the application logger's
            // LogMessage, while the open-loop setup attaches none.
            txPowerMeasureProcess.LoggingHandler =new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            
            TestSpec tempTxPowerSpec = new TestSpec();
            // AddLimits takes the upper limit and then the lower, so 25.0 and 20.0 bracket the
            // expected power of 23.
            tempTxPowerSpec.AddLimits(25.0, 20.0);

            parameters.TxPowerSpec = new TestSpec[] { tempTxPowerSpec };

            // The upper limits are -33 for Eutra1, -36 for Utra1 and -39 for Utra2. Lower and
            // upper sides use the same values, each with -100 as the lower limit.
            TestSpec tempAclrLowerEutra1Spec = new TestSpec(); tempAclrLowerEutra1Spec.AddLimits(-33.0, -100.0);
            TestSpec tempAclrLowerUtra1Spec = new TestSpec(); tempAclrLowerUtra1Spec.AddLimits(-36.0, -100.0);
            TestSpec tempAclrLowerUtra2Spec = new TestSpec(); tempAclrLowerUtra2Spec.AddLimits(-39.0, -100.0);
            TestSpec tempAclrUpperEutra1Spec = new TestSpec(); tempAclrUpperEutra1Spec.AddLimits(-33.0, -100.0);
            TestSpec tempAclrUpperUtra1Spec = new TestSpec(); tempAclrUpperUtra1Spec.AddLimits(-36.0, -100.0);
            TestSpec tempAclrUpperUtra2Spec = new TestSpec(); tempAclrUpperUtra2Spec.AddLimits(-39.0, -100.0);

            // ACLR uses ReadingCount with one required reading and LastOne, so it is set up as a
            // single-reading measurement. Its StabilityMaxDeltaAllowed of 0 goes with that
            // criterion rather than with a Stable one.
            AlcrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            AlcrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne; 
            AlcrMeasureProcess.ProcessName = "ACLR";
            AlcrMeasureProcess.ReadingsToMeetCriteria = 1; 
            AlcrMeasureProcess.Resolution = 0.1;
            AlcrMeasureProcess.StabilityMaxDeltaAllowed = 0;
            AlcrMeasureProcess.Timeout = 20;
            AlcrMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            // The process is stored through the property named AlcrMeasureProcess. Each of the six
            // ACLR spec arrays holds one entry, matching the single measured level.
            parameters.AlcrMeasureProcess = AlcrMeasureProcess;
            parameters.AclrLowerEutra1Spec = new TestSpec[] { tempAclrLowerEutra1Spec };
            parameters.AclrLowerUtra1Spec = new TestSpec[] { tempAclrLowerUtra1Spec };
            parameters.AclrLowerUtra2Spec = new TestSpec[] { tempAclrLowerUtra2Spec };
            parameters.AclrUpperEutra1Spec = new TestSpec[] { tempAclrUpperEutra1Spec };
            parameters.AclrUpperUtra1Spec = new TestSpec[] { tempAclrUpperUtra1Spec };
            parameters.AclrUpperUtra2Spec = new TestSpec[] { tempAclrUpperUtra2Spec };
            

            // EVM averages two readings under Stable, with a StabilityMaxDeltaAllowed of 3, and is
            // checked against 0..12.5.
            EvmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            EvmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            EvmMeasureProcess.ProcessName = "EVM";
            EvmMeasureProcess.ReadingsToMeetCriteria = 2;
            EvmMeasureProcess.Resolution = 0.1;
            EvmMeasureProcess.StabilityMaxDeltaAllowed = 3;
            EvmMeasureProcess.Timeout = 20;
            EvmMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = EvmMeasureProcess;
            TestSpec tempEvmSpec = new TestSpec(); tempEvmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[] { tempEvmSpec };

            // These flatness specs are stored on the EVM group of properties. The ripple limits
            // are 4.0 for range 1 and 8.0 for range 2, and the cross-range difference limits are
            // 5.0 and 7.0, each with 0 as the lower limit.
            TestSpec temptempEvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange1RippleSpec };

            TestSpec temptempEvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec };

            // All four subcarrier specs use 599 as the upper limit and 0.0 as the lower limit.
            TestSpec temptempEvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec };

            TestSpec temptempEvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec };

            TestSpec temptempEvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange2RippleSpec };

            TestSpec temptempEvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec };

            TestSpec temptempEvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec };

            TestSpec temptempEvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec(); temptempEvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { temptempEvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec };


            // Frequency error uses the finest resolution in this setup, 0.001, with a 0.05
            // stability delta and two averaged readings. Its limits are symmetric at -0.1..0.1.
            FreqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            FreqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average; 
            FreqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
            FreqErrorMeasureProcess.ReadingsToMeetCriteria = 2; 
            FreqErrorMeasureProcess.Resolution = 0.001;
            FreqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            FreqErrorMeasureProcess.Timeout = 20; 
            FreqErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = FreqErrorMeasureProcess;
            TestSpec tempFreqErrorSpec = new TestSpec(); tempFreqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { tempFreqErrorSpec };
        }
    }
}
