/*
 * Sets up an LTE band 5 transmitter-quality run at a single downlink level on three channel pairs,
 * measuring transmit power, ACLR, EVM with spectral flatness, and frequency error.
 * Lte_Set_Parameters reads channel overrides from the device and replaces the inherited parameters
 * field with a fresh QualcommLteNonsignalingParameters. It then builds one measuring-process
 * setting and one-entry spec arrays for each measurement. Unlike the open-loop setup, every limit
 * is a fixed number written here rather than a device lookup, and each process logs through
 * Testapplication.Logger.LogMessage.
 */
using System;
using ZendaZa;
using BriveDor;
using testapplication;
using MeasureProcessing;
namespace BriveDor
{
    public class NonSigLteBc05TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        /// <summary>
        /// Does not call the parent's version, so every value this run relies on is assigned in
        /// this method.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region DEVICE
            // Same keys and fallbacks as the open-loop setup, so one override on the device moves
            // the channels for both runs.
            int lowChannelDl = GetDefault(device, "Lte_Bc05_Low_Channel_Downlink", 2450);
            int lowChannelUl = GetDefault(device, "Lte_Bc05_Low_Channel_Uplink", 20450);
            int midChannelDl = GetDefault(device, "Lte_Bc05_Mid_Channel_Downlink", 2525);
            int midChannelUl = GetDefault(device, "Lte_Bc05_Mid_Channel_Uplink", 20525);
            int highChannelDl = GetDefault(device, "Lte_Bc05_High_Channel_Downlink", 2600);
            int highChannelUl = GetDefault(device, "Lte_Bc05_High_Channel_Uplink", 20600);
            #endregion

            //General
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC5;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order here is high, mid, low, the reverse of the open-loop run. UplinkChannels uses
            // the same order, so index i stays a matched pair. A value outside 0 to 65535 makes
            // Convert.ToUInt16 throw OverflowException.
            parameters.DownlinkChannels = new ushort[]
			{
				Convert.ToUInt16(highChannelDl),
				Convert.ToUInt16(midChannelDl),
				Convert.ToUInt16(lowChannelDl)
			};
            parameters.DownlinkPowerForConnection = -65;
            // A single -85 dBm level, so every per-level array below has exactly one entry and
            // each spec array holds one TestSpec.
            parameters.DownlinkPowersForMeasurements = new double[]
			{
				-85
			};
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Each Measure flag enabled here (ACLR, EVM, frequency error, transmit power) gets a
            // process setting and specs further down. RSSI is off and no RssiSpec is built.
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
            parameters.UplinkActiveResourceBlockStartIndexes = new int[]
			{
				0
			};
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[]
			{
				Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
			};
            parameters.UplinkChannels = new ushort[]
			{
				Convert.ToUInt16(highChannelUl),
				Convert.ToUInt16(midChannelUl),
				Convert.ToUInt16(lowChannelUl)
			};
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // 23 dBm expected power, with power control turned on below. The fixed TX_POWER window
            // of 20 to 25 sits 3 below and 2 above it.
            parameters.UplinkExpectedPowers = new double[]
			{
				Convert.ToDouble(23)
			};
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[]
			{
				Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
			};
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[]
			{
				Convert.ToInt32(50)
			};
            parameters.VfsConfigFile = "";
            
            parameters.EnableCalibration = YesNoParameter.No;

            // Four process settings, one per measurement, all start from
            // default(MeasureProcessParameters). HighLimit and LowLimit are never assigned here,
            // so in this setup the pass/fail bounds are given only through the TestSpec arrays.
            MeasureProcessParameters measureprocessparameters = default(MeasureProcessParameters);
            MeasureProcessParameters measureprocessparameters2 = default(MeasureProcessParameters);
            MeasureProcessParameters measureprocessparameters3 = default(MeasureProcessParameters);
            MeasureProcessParameters measureprocessparameters4 = default(MeasureProcessParameters);
            #region TX_POWER Parameters
            // Stable criterion with three readings, a 0.4 delta, the average as result, and a 20.0
            // timeout, four times the open-loop timeout of 5.0.
            measureprocessparameters.MeasureCriteria = MeasureCriteria.Stable;
            measureprocessparameters.MeasureReturnType = MeasureReturnType.Average;
            measureprocessparameters.ProcessName = "TX_POWER";
            measureprocessparameters.ReadingsToMeetCriteria = 3;
            measureprocessparameters.Resolution = 0.1;
            measureprocessparameters.StabilityMaxDeltaAllowed = 0.4;
            measureprocessparameters.Timeout = 20.0;
            // The handler wraps Testapplication.Logger.LogMessage. The ACLR, EVM and
            // frequency-error processes below are given the same handler.
            measureprocessparameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = measureprocessparameters;
            TestSpec testspec = new TestSpec();
            // AddLimits takes the upper limit first, as in the open-loop GetUSL-then-GetLSL calls,
            // so this window is 20 to 25.
            testspec.AddLimits(25, 20);

            parameters.TxPowerSpec = new TestSpec[]
			{
				testspec
			};
            #endregion

            #region ACLR Parameters

            // ACLR is set to ReadingCount with one reading and the LastOne return type, instead of
            // the Stable criterion the other three use, and its stability delta is 0.0.
            measureprocessparameters2.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            measureprocessparameters2.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            measureprocessparameters2.ProcessName = "ACLR";
            measureprocessparameters2.ReadingsToMeetCriteria = 1;
            measureprocessparameters2.Resolution = 0.1;
            measureprocessparameters2.StabilityMaxDeltaAllowed = 0.0;
            measureprocessparameters2.Timeout = 20.0;
            measureprocessparameters2.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = measureprocessparameters2;


            // Each side has one E-UTRA and two UTRA specs. Lower and upper sides use the same
            // bounds (upper -33, -36, -39 against lower -100), but they are separate objects, so a
            // change to one side's limit leaves the other side as it is.
            TestSpec aclrLowerEutra1Spec = new TestSpec();
            aclrLowerEutra1Spec.AddLimits(-33.0, -100.0);
            parameters.AclrLowerEutra1Spec = new TestSpec[]
			{
				aclrLowerEutra1Spec
			};
            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36.0, -100.0);
            parameters.AclrLowerUtra1Spec = new TestSpec[]
			{
				aclrLowerUtra1Spec
			};
            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39.0, -100.0);
            parameters.AclrLowerUtra2Spec = new TestSpec[]
			{
				aclrLowerUtra2Spec
			};
            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33.0, -100.0);
            parameters.AclrUpperEutra1Spec = new TestSpec[]
			{
				aclrUpperEutra1Spec
			};
            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra1Spec = new TestSpec[]
			{
				aclrUpperUtra1Spec
			};
            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-39.0, -100.0);
            parameters.AclrUpperUtra2Spec = new TestSpec[]
			{
				aclrUpperUtra2Spec
			};
            #endregion

            #region EVM Parameters

            // EVM is given two readings and a 3.0 stability delta, much looser than transmit
            // power's 0.4.
            measureprocessparameters3.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measureprocessparameters3.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureprocessparameters3.ProcessName = "EVM";
            measureprocessparameters3.ReadingsToMeetCriteria = 2;
            measureprocessparameters3.Resolution = 0.1;
            measureprocessparameters3.StabilityMaxDeltaAllowed = 3.0;
            measureprocessparameters3.Timeout = 20.0;
            measureprocessparameters3.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = measureprocessparameters3;



            TestSpec evmSpec = new TestSpec();
            // EVM passes from 0.0 up to 12.5.
            evmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[]
			{
				evmSpec
			};
            // The eight flatness specs split into two ranges of four. Ripple is 4.0 for range 1
            // and 8.0 for range 2, and the max-to-other-range-min difference is 5.0 and 7.0. The
            // max- and min-power subcarrier specs are all bounded 0 to 599.
            TestSpec evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange1RippleSpec
			};
            TestSpec evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec
			};
            TestSpec evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec
			};
            TestSpec evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec
			};
            TestSpec evmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange2RippleSpec
			};
            TestSpec evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec
			};
            TestSpec evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec
			};
            TestSpec evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[]
			{
				evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec
			};
            #endregion

            #region FREQ_ERROR Parameters
            // Frequency error uses a finer 0.001 resolution, against 0.1 for the other processes,
            // and a 0.05 stability delta.
            measureprocessparameters4.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measureprocessparameters4.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureprocessparameters4.ProcessName = "FREQ_ERROR";
            measureprocessparameters4.ReadingsToMeetCriteria = 2;
            measureprocessparameters4.Resolution = 0.001;
            measureprocessparameters4.StabilityMaxDeltaAllowed = 0.05;
            measureprocessparameters4.Timeout = 20.0;
            measureprocessparameters4.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = measureprocessparameters4;


            TestSpec freqErrorSpec = new TestSpec();
            // The only window in this setup that is symmetric about zero: -0.1 to 0.1.
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[]
			{
				freqErrorSpec
			};
            #endregion 
        }
    }
}
