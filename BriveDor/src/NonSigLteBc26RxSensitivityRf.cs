/*
 * Configures an LTE band 26 non-signaling receive-sensitivity step by overriding
 * Lte_Set_Parameters. The override replaces the inherited parameters object with a new
 * QualcommLteNonsignalingParameters and fills it with High, Mid and Low channels taken from device
 * settings. It sets a BLER-only measurement set with no connection set-up or teardown and
 * calibration off. It then attaches measure-process settings and pass limits for TX power, ACLR,
 * EVM, BLER and RSSI. GetDefault and the parameters field come from the
 * NonSigLteBc04RxSensitivityMidRf base class.
 */
using SignalType = ZendaZa.SignalType;
using System;

using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
	public class NonSigLteBc26RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
	{
		/// <summary>
		/// Needs to be overridden in sub classes to fill up test specific Lte parameters.
		/// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // Channel pattern is Low,Mid,High
            int iDlLow = GetDefault(device, "Lte_Bc26_Low_Channel_Downlink", 8740);
            // Each GetDefault call pairs a device setting key with a default value. Every default
            // uplink channel is its downlink default plus 18000, for example 8740 and 26740.
            int iUlLow = GetDefault(device, "Lte_Bc26_Low_Channel_Uplink", 26740);
            int iDlMid = GetDefault(device, "Lte_Bc26_Mid_Channel_Downlink", 8865);
            int iUlMid = GetDefault(device, "Lte_Bc26_Mid_Channel_Uplink", 26865);
            int iDlHigh = GetDefault(device, "Lte_Bc26_High_Channel_Downlink", 8990);
            int iUlHigh = GetDefault(device, "Lte_Bc26_High_Channel_Uplink", 26990);



            // A new object replaces whatever the base class held, so any property not assigned
            // below keeps the type's own default value.
            parameters = new QualcommLteNonsignalingParameters();
            // Test parameter list
            parameters.Band = RfBand.LTE_BC26;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            // The secondary carrier channel is set to 65535, the largest ushort, alongside a
            // secondary band of NONE.
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // The array order is High, Mid, Low. The cast to ushort runs unchecked, so a setting
            // above 65535 keeps only its low 16 bits; all defaults fit. With no overrides the
            // array is {8990, 8865, 8740}.
            parameters.DownlinkChannels = new ushort[] { (ushort)Convert.ToInt32(iDlHigh), (ushort)Convert.ToInt32(iDlMid), (ushort)Convert.ToInt32(iDlLow) };

            parameters.DownlinkPowerForConnection = Convert.ToDouble(-65);
            // This line must come after Band is assigned, because the setting key is built from
            // the enum name: LTE_BC26 gives "LTE_LTE_BC26_DownlinkPowerForBerMeasurements". The
            // fallback value is the string "-94.0", but the result goes into a double array.
            parameters.DownlinkPowersForMeasurements = new double[1] { GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // MeasureBler is the only Measure flag set to Yes in this configuration.
            parameters.MeasureBler = YesNoParameter.Yes;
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
            // The uplink array uses the same High, Mid, Low order as DownlinkChannels, so index i
            // refers to the same position in both. With defaults it is {26990, 26865, 26740}.
            parameters.UplinkChannels = new ushort[] { (ushort)Convert.ToInt32(iUlHigh), (ushort)Convert.ToInt32(iUlMid), (ushort)Convert.ToInt32(iUlLow) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            // 50 active resource blocks from start index 0 at 10 MHz. These are the same figures
            // that appear in the DownlinkARBFile name.
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";

            // Disable calibration for Rx case.
            parameters.EnableCalibration = YesNoParameter.No;

            // Measure Process Parameters
            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // TX power returns the average once 3 readings agree within 0.4. The timeout is 20.
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20.0;
            // Each measure process logs through the application logger's LogMessage, bound here as
            // a MeasLoggingHandler delegate.
            txPowerMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;

            // Test specs
            TestSpec testSpec = new TestSpec();
            // Every AddLimits call in this method passes the larger bound first; here TX power
            // spans 20 to 25.
            testSpec.AddLimits(+25, 20);
            parameters.TxPowerSpec = new TestSpec[1] { testSpec };

            // Measure Process Parameters
            MeasureProcessing.MeasureProcessParameters aclrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // ACLR takes a single reading and returns it as the last one, so the stability delta
            // of 0.0 has no readings to compare.
            aclrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasureProcess.ProcessName = "ACLR";
            aclrMeasureProcess.ReadingsToMeetCriteria = 1;
            aclrMeasureProcess.Resolution = 0.1;
            aclrMeasureProcess.StabilityMaxDeltaAllowed = 0.0;
            aclrMeasureProcess.Timeout = 20.0;
            aclrMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = aclrMeasureProcess;

            // Test specs
            TestSpec aclrLowerEutra1Spec = new TestSpec();
            // ACLR limits for every adjacent channel share the same floor of -100. The upper
            // bounds are -33, -36 or -39 depending on the channel.
            aclrLowerEutra1Spec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1] { aclrLowerEutra1Spec };
            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1] { aclrLowerUtra1Spec };
            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1] { aclrLowerUtra2Spec };
            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1] { aclrUpperEutra1Spec };
            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1] { aclrUpperUtra1Spec };
            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1] { aclrUpperUtra2Spec };

            // Measure Process Parameters
            MeasureProcessing.MeasureProcessParameters evmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            // EVM averages once 2 readings agree within 3.0.
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3.0;
            evmMeasureProcess.Timeout = 20.0;
            evmMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;

            // Test specs
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[1] { evmSpec };
            TestSpec blerSpec = new TestSpec();
            // BLER spec spans 0.0 to 5.0.
            blerSpec.AddLimits(5.0, 0.0);
            parameters.BlerSpec = new TestSpec[1] { blerSpec };

            // Measure Process Parameters
            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            // RSSI is the only process here given HighLimit and LowLimit, which pair with its
            // StableInSpec criterion. It also has a shorter timeout of 5.
            rssiMeasureProcess.HighLimit = Convert.ToDouble(-10);
            rssiMeasureProcess.LowLimit = Convert.ToDouble(-110);
            rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasureProcess.Timeout = 5.0;
            rssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            // Test specs
            TestSpec rssiSpec = new TestSpec();
            // The RSSI spec window of -73 to -67 is much narrower than the process limits of -110
            // to -10.
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1] { rssiSpec };
        }
	}
}
