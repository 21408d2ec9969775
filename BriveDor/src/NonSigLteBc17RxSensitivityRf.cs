/*
 * Sets up a Band 17 non-signaling receive sensitivity check by overriding the parameter step of
 * NonSigLteBc04RxSensitivityMidRf. The override builds a new parameters object with a single
 * downlink measurement level, read through GetDefault, and it judges block error rate against one
 * limit of 0 to 5 over 700 blocks. The transmit power, ACLR, EVM and RSSI processes and their
 * limits are still filled in with fixed values, and each one gets a logging handler. Every
 * per-step array here holds exactly one entry to match the single level.
 */
using System;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Band 17 receive sensitivity test: block error rate at a single low downlink level, with no
    /// transmit measurements turned on.
    /// </summary>
    public class NonSigLteBc17RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        /// <summary>
        /// Replaces the inherited parameters field with a new object on each call, so no setting
        /// from the base class or from an earlier run carries over.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // The keys and defaults passed to GetDefault for the channel pair are the same as in
            // the open-loop test.
            int dlChan = GetDefault(device, "Lte_Bc17_Mid_Channel_Downlink", 5790);
            int ulChan = GetDefault(device, "Lte_Bc17_Mid_Channel_Uplink", 23790);

            parameters = new BriveDor.QualcommLteNonsignalingParameters();
            // Band has to be set before the measurement level below, because that line builds its
            // settings key from Band.ToString(); here the key is
            // "LTE_LTE_BC17_DownlinkPowerForBerMeasurements".
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC17;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            // The BLER result comes from 700 blocks, and Bler95PctConfidenceState is Off, so the
            // confidence option is not used.
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            // The waveform file is named for 10 MHz and 50 resource blocks, which matches the 10
            // MHz, 50-block uplink set up below.
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(dlChan) };
            // -65 is a separate connection level; the measurement level below defaults to -94.0,
            // which is 29 lower.
            parameters.DownlinkPowerForConnection = -65;
            // The level uses a key built from the band's enum name; "-94.0" is used when the
            // device has none, and it lands in the array as a double.
            parameters.DownlinkPowersForMeasurements = new double[] {GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // Of all the measurements, only BLER is turned on; the transmit, ACLR, EVM and RSSI
            // setups below are filled in but stay inactive.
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
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(ulChan) };
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // There is one expected power of 23 with power control on, and the transmit power
            // limit set later passes from 20 to 25 around it.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            MeasureProcessing.MeasureProcessParameters measTx = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measAclr = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measEvm = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measRssi = new MeasureProcessing.MeasureProcessParameters();

            // Transmit power uses Stable and sets no HighLimit or LowLimit, unlike the RSSI
            // process below, which uses StableInSpec with a -110 to -10 window.
            measTx.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measTx.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measTx.ProcessName = "TX_POWER";
            measTx.ReadingsToMeetCriteria = 3;
            measTx.Resolution = .1;
            measTx.StabilityMaxDeltaAllowed = .4;
            measTx.Timeout = 20;
            // Each process here gets a LoggingHandler bound to the application logger's
            // LogMessage, so it can report through that logger.
            measTx.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = measTx;
            TestSpec txPowerSpec = new TestSpec();
            txPowerSpec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };

            measAclr.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            measAclr.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            measAclr.ProcessName = "ACLR";
            measAclr.ReadingsToMeetCriteria = 1;
            measAclr.Resolution = .1;
            measAclr.StabilityMaxDeltaAllowed = 0;
            measAclr.Timeout = 20;
            measAclr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = measAclr;
            // Each ACLR side gets its own new TestSpec before AddLimits, so the six arrays hold
            // separate objects, each with a -33, -36 or -39 upper limit over a -100 floor.
            TestSpec aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            aclrSpec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1] { aclrSpec };
            aclrSpec = new TestSpec();
            // In this file the upper UTRA2 limit is -36, while the other files use -39.
            aclrSpec.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1] { aclrSpec };

            measEvm.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measEvm.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measEvm.ProcessName = "EVM";
            // EVM needs only two readings, allows a spread of 3 between them, and passes from 0 up
            // to 12.5.
            measEvm.ReadingsToMeetCriteria = 2;
            measEvm.Resolution = .1;
            measEvm.StabilityMaxDeltaAllowed = 3;
            measEvm.Timeout = 20;
            measEvm.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = measEvm;
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1] {evmSpec};
            // TxPowerSpec is assigned again as a new one-element array that holds the same
            // txPowerSpec, so its limits stay at 20 to 25.
            parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };
            TestSpec testSpec = new TestSpec();
            // BLER passes from 0 up to 5, using the single downlink level.
            testSpec.AddLimits(5, 0);
            // BlerSpec holds one entry, the same count as DownlinkPowersForMeasurements.
            TestSpec[] BerParameters = new TestSpec[] { testSpec };
            parameters.BlerSpec = BerParameters;

            measRssi.HighLimit = -10;
            measRssi.LowLimit = -110;
            measRssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measRssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measRssi.ProcessName = "RSSI";
            measRssi.ReadingsToMeetCriteria = 3;
            measRssi.Resolution = .1;
            measRssi.StabilityMaxDeltaAllowed = 1;
            measRssi.Timeout = 5;
            measRssi.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.RssiMeasureProcess = measRssi;
            TestSpec TestSpecRssiUpper = new TestSpec();
            // This RSSI window of -73 to -67 applies only if MeasureRssi is turned on.
            TestSpecRssiUpper.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[] { TestSpecRssiUpper };
        }
    }
}
