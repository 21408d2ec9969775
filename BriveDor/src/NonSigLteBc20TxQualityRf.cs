/*
 * Builds the non-signaling LTE band 20 parameters for a transmit-quality test at one uplink power
 * step, in an Lte_Set_Parameters override that assigns a new object to the inherited parameters
 * field. Channels come from the same GetDefault keys and fallbacks as the open-loop band 20 class,
 * but in high, mid, low order. Transmit power, ACLR, EVM and frequency error are enabled. Each has
 * a measure process that logs through the application logger, and fixed limits written in code.
 * Every spec array holds a single TestSpec, in line with the single downlink level and single
 * uplink step.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Derives from the band 4 Tx quality class and overrides only the parameter setup.
    /// </summary>
    public class NonSigLteBc20TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        /// <summary>
        /// Does not call the base method, and it starts from a new parameters object, so no value
        /// the base set on the earlier object survives.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Uses the same keys and fallback numbers as the open-loop band 20 class.
            int nLowChDownlink = GetDefault(device, "Lte_Bc20_Low_Channel_Downlink", 6250);
            int nLowChUplink = GetDefault(device, "Lte_Bc20_Low_Channel_Uplink", 24250);
            int nMidChDownlink = GetDefault(device, "Lte_Bc20_Mid_Channel_Downlink", 6300);
            int nMidChUplink = GetDefault(device, "Lte_Bc20_Mid_Channel_Uplink", 24300);
            int nHighChDownlink = GetDefault(device, "Lte_Bc20_High_Channel_Downlink", 6350);
            int nHighChUplink = GetDefault(device, "Lte_Bc20_High_Channel_Uplink", 24350);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC20;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = UInt16.MaxValue;
            parameters.CellId = 0;

            //Mobile TX Power set to 23dBm
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // High, mid, low order, unlike the open-loop class's mid, low, high. UplinkChannels
            // uses the same order, so index 0 pairs 6350 with 24350, 18000 apart.
            parameters.DownlinkChannels = new UInt16[] { Convert.ToUInt16(nHighChDownlink), Convert.ToUInt16(nMidChDownlink), Convert.ToUInt16(nLowChDownlink) };
            parameters.DownlinkPowerForConnection = -65.0;
            // A single level of -85.0, so every per-step uplink array below has one entry while
            // the channel arrays keep three.
            parameters.DownlinkPowersForMeasurements = new double[] { -85.0 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // ACLR, EVM, frequency error and TX power are Yes. RSSI, BLER and the rest are No, so
            // no RSSI process or spec is set here.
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
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_6;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new UInt16[] { Convert.ToUInt16(nHighChUplink), Convert.ToUInt16(nMidChUplink), Convert.ToUInt16(nLowChUplink) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // One expected power of 23, which lies inside the 20.0 to 25.0 TX power spec below: 3
            // above the lower limit and 2 below the upper.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            // On here, while the open-loop band 20 setup leaves it Off.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
           parameters.EnableCalibration = YesNoParameter.No;


            // Unlike the open-loop TX power process, this one uses Stable rather than
            // StableInSpec, sets no High or Low limit, and waits up to 20.0 instead of 5.0.
            MeasureProcessing.MeasureProcessParameters txPowerParams = new MeasureProcessing.MeasureProcessParameters();
            txPowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParams.ProcessName = "TX_POWER";
            txPowerParams.ReadingsToMeetCriteria = 3;
            txPowerParams.Resolution = 0.1;
            txPowerParams.StabilityMaxDeltaAllowed = 0.4;
            txPowerParams.Timeout = 20.0;
            // Wraps the application Logger.LogMessage as a MeasLoggingHandler. The TX power, ACLR,
            // EVM and frequency error processes each build the same handler.
            txPowerParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerParams;

            TestSpec txPowerSpec = new TestSpec();
            // Upper limit first, then lower: 25.0 and 20.0.
            txPowerSpec.AddLimits(25.0, 20.0);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            MeasureProcessing.MeasureProcessParameters aclrMeasProc = new MeasureProcessing.MeasureProcessParameters();
            // A single ReadingCount reading is returned as LastOne, and this process sets
            // StabilityMaxDeltaAllowed to 0.
            aclrMeasProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasProc.ProcessName = "ACLR";
            aclrMeasProc.ReadingsToMeetCriteria = 1;
            aclrMeasProc.Resolution = 0.1;
            aclrMeasProc.StabilityMaxDeltaAllowed = 0;
            aclrMeasProc.Timeout = 20.0;
            aclrMeasProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = aclrMeasProc;

            // ACLR upper limits tighten by 3 at each offset: -33 for EUTRA1, -36 for UTRA1 and -39
            // for UTRA2, each with a lower limit of -100. The upper-side specs below repeat the
            // same three pairs.
            TestSpec aclrLowerOffset_spec1 = new TestSpec();
            aclrLowerOffset_spec1.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[] { aclrLowerOffset_spec1 };

            TestSpec aclrLowerOffset_spec2 = new TestSpec();
            aclrLowerOffset_spec2.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { aclrLowerOffset_spec2 };

            TestSpec aclrLowerOffset_spec3 = new TestSpec();
            aclrLowerOffset_spec3.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { aclrLowerOffset_spec3 };

            TestSpec aclrUpperOffset_spec1 = new TestSpec();
            aclrUpperOffset_spec1.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[] { aclrUpperOffset_spec1 };

            TestSpec aclrUpperOffset_spec2 = new TestSpec();
            aclrUpperOffset_spec2.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[] { aclrUpperOffset_spec2 };

            TestSpec aclrUpperOffset_spec3 = new TestSpec();
            aclrUpperOffset_spec3.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[] { aclrUpperOffset_spec3 };

            MeasureProcessing.MeasureProcessParameters evmMeasProc = new MeasureProcessing.MeasureProcessParameters();
            // EVM needs 2 readings and allows a stability delta of 3, much looser than TX power's
            // 0.4.
            evmMeasProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasProc.ProcessName = "EVM";
            evmMeasProc.ReadingsToMeetCriteria = 2;
            evmMeasProc.Resolution = 0.1;
            evmMeasProc.StabilityMaxDeltaAllowed = 3;
            evmMeasProc.Timeout = 20.0;
            evmMeasProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasProc;

            TestSpec evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            // This spec is assigned to EvmSpec, so 12.5 and 0 are the EVM upper and lower limits.
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1RippleSpec };

            // Eight spectrum flatness specs follow, one per property. The ripple upper limits are
            // 4 for range 1 and 8 for range 2, and the cross-range difference limits are 5 and 7.
            // Each of the four subcarrier entries has an upper limit of 599, and all eight have a
            // lower limit of 0.
            TestSpec evmEvmLteSpectrumFlatnessRange1Ripple_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange1Ripple_Spec.AddLimits(4, 0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange1Ripple_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange1MaxRange2MinDiff_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange1MaxRange2MinDiff_Spec.AddLimits(5, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange1MaxRange2MinDiff_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange1MaxPwrSubcarrier_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange1MaxPwrSubcarrier_Spec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange1MaxPwrSubcarrier_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange1MinPwrSubcarrier_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange1MinPwrSubcarrier_Spec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange1MinPwrSubcarrier_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange2Ripple_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange2Ripple_Spec.AddLimits(8, 0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange2Ripple_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange2MaxRange1MinDiff_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange2MaxRange1MinDiff_Spec.AddLimits(7, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange2MaxRange1MinDiff_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange2MaxPwrSubcarrier_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange2MaxPwrSubcarrier_Spec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange2MaxPwrSubcarrier_Spec };
            TestSpec evmEvmLteSpectrumFlatnessRange2MinPwrSubcarrier_Spec = new TestSpec();
            evmEvmLteSpectrumFlatnessRange2MinPwrSubcarrier_Spec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { evmEvmLteSpectrumFlatnessRange2MinPwrSubcarrier_Spec };

            MeasureProcessing.MeasureProcessParameters freqErrMeasProc = new MeasureProcessing.MeasureProcessParameters();
            // Frequency error uses a finer 0.001 resolution and a 0.05 delta over 2 averaged
            // readings.
            freqErrMeasProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrMeasProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrMeasProc.ProcessName = "FREQ_ERROR";
            freqErrMeasProc.ReadingsToMeetCriteria = 2;
            freqErrMeasProc.Resolution = 0.001;
            freqErrMeasProc.StabilityMaxDeltaAllowed = 0.05;
            freqErrMeasProc.Timeout = 20.0;
            freqErrMeasProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = freqErrMeasProc;

            TestSpec freqErrorSpec = new TestSpec();
            // Symmetric limits, +0.1 upper and -0.1 lower, around zero.
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { freqErrorSpec };
        }
    }
}
