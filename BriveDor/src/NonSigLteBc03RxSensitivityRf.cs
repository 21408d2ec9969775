/*
 * Fills the shared parameters object for a non-signaling LTE band 3 receive sensitivity run.
 * Channel numbers come from device settings through GetDefault, and the measurement switches leave
 * only BLER on. One downlink power is used across the high, mid and low channel pairs. The
 * override builds a new QualcommLteNonsignalingParameters and assigns it to this.parameters, so
 * whatever was stored there before is replaced rather than merged. After the switches are set, TX
 * power, ACLR, EVM and RSSI measure processes and pass limits are still built and attached to the
 * same object.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Inherits from the band 4 mid-channel sensitivity test and overrides only Lte_Set_Parameters,
    /// so every other behaviour comes from the base class while the band, channels and power come
    /// from here.
    /// </summary>
    public class NonSigLteBc03RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        

        /// <summary>
        /// The device supplies the channel numbers and the measurement power; the base version of
        /// this method is not called here.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is read with a device key and a numeric default; with the defaults,
            // every uplink value sits 18000 above its downlink value (1250/19250, 1575/19575,
            // 1900/19900).
            var low_channel_downlink = GetDefault(device,"Lte_Bc03_Low_Channel_Downlink",1250);
            var low_channel_uplink = GetDefault(device,"Lte_Bc03_Low_Channel_Uplink",19250);
            var mid_channel_downlink = GetDefault(device,"Lte_Bc03_Mid_Channel_Downlink",1575);
            var mid_channel_uplink = GetDefault(device,"Lte_Bc03_Mid_Channel_Uplink",19575);
            var high_channel_downlink = GetDefault(device,"Lte_Bc03_High_Channel_Downlink",1900);
            var high_channel_uplink = GetDefault(device,"Lte_Bc03_High_Channel_Uplink",19900);
            this.parameters = new QualcommLteNonsignalingParameters();
            // The band is LTE_BC3, as the keys and class name say; the BLER power key below
            // is built from this value, so changing it changes which setting is read.
            this.parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;
            this.parameters.BlerBlocksToMeasure = 700;
            this.parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CaSccDownlinkChannel = 65535;
            this.parameters.CellId = 0;
            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels are listed high, mid, low, and UplinkChannels below uses the same order, so
            // entry i of each array forms one downlink/uplink pair; Convert.ToUInt16 throws
            // OverflowException for a setting outside 0 to 65535.
            this.parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(high_channel_downlink), Convert.ToUInt16(mid_channel_downlink), Convert.ToUInt16(low_channel_downlink) };
            this.parameters.DownlinkPowerForConnection = -65;
            // Key reads "LTE_LTE_BC3_DownlinkPowerForBerMeasurements" with the current band,
            // falling back to "-94.0"; only one power level is tested on all three channels.
            this.parameters.DownlinkPowersForMeasurements = new double[] { this.GetDefault(device, "LTE_" + this.parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };
            this.parameters.EnableVfs = YesNoParameter.No;
            // Neither connection setup nor teardown is requested here; in the classes shown, only
            // the band 5 connect class sets EstablishConnection to Yes and only the band 3
            // terminate class sets TerminateConnection to Yes.
            this.parameters.EstablishConnection = YesNoParameter.No;
            this.parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            this.parameters.MeasureAclr = YesNoParameter.No;
            // BLER is the only Measure flag set to Yes in this method.
            this.parameters.MeasureBler = YesNoParameter.Yes;
            this.parameters.MeasureEvm = YesNoParameter.No;
            this.parameters.MeasureFreqError = YesNoParameter.No;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            this.parameters.MeasureRssi = YesNoParameter.No;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.No;
            this.parameters.ReceiverPath = ReceiverPath.Main;
            this.parameters.SignalType = SignalType.LTE_FDD;
            this.parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            this.parameters.TerminateConnection = YesNoParameter.No;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400;
            this.parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            // Uplink uses 10 MHz with 50 resource blocks starting at index 0, matching the 10 MHz,
            // 50 RB wording of the downlink ARB file name.
            this.parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            this.parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(high_channel_uplink), Convert.ToUInt16(mid_channel_uplink), Convert.ToUInt16(low_channel_uplink) };
            this.parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Each uplink setting array (power 23, QPSK, 50 RB, start 0, 10 MHz) holds one entry,
            // while the channel arrays hold three.
            this.parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            this.parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            this.parameters.UplinkPowerControlState = OnOffState.On;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            this.parameters.VfsConfigFile = "";
            this.parameters.EnableCalibration = YesNoParameter.No;

            // TX power uses the Stable criterion with three readings, a maximum delta of 0.4 and a
            // 20.0 timeout, and returns the average; its log messages go to
            // Testapplication.Logger.LogMessage.
            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20.0;
            txPowerMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            TestSpec txPowerSpec = new TestSpec();
            // Limits are passed larger value first, as in every AddLimits call in these classes:
            // 25.0 then 20.0 here.
            txPowerSpec.AddLimits(25.0, 20.0);
            this.parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };
            // ACLR takes a single reading under ReadingCount and returns it as LastOne, rather
            // than averaging like the other processes.
            MeasureProcessing.MeasureProcessParameters aclrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            aclrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasureProcess.ProcessName = "ACLR";
            aclrMeasureProcess.ReadingsToMeetCriteria = 1;
            aclrMeasureProcess.Resolution = 0.1;
            aclrMeasureProcess.StabilityMaxDeltaAllowed = 0.0;
            aclrMeasureProcess.Timeout = 20.0;
            aclrMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.AlcrMeasureProcess = aclrMeasureProcess;
            // All six ACLR specs share a lower value of -100.0. The upper values are -33.0 for
            // both EUTRA neighbours, -36.0 for both UTRA1 entries, -39.0 for lower UTRA2 and -36.0
            // for upper UTRA2.
            TestSpec aclrLowerEutra1Spec = new TestSpec();
            aclrLowerEutra1Spec.AddLimits(-33.0, -100.0);
            this.parameters.AclrLowerEutra1Spec = new TestSpec[1] { aclrLowerEutra1Spec };
            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36.0, -100.0);
            this.parameters.AclrLowerUtra1Spec = new TestSpec[1] { aclrLowerUtra1Spec };
            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39.0, -100.0);
            this.parameters.AclrLowerUtra2Spec = new TestSpec[1] { aclrLowerUtra2Spec };
            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33.0, -100.0);
            this.parameters.AclrUpperEutra1Spec = new TestSpec[1] { aclrUpperEutra1Spec };
            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36.0, -100.0);
            this.parameters.AclrUpperUtra1Spec = new TestSpec[1] { aclrUpperUtra1Spec };
            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-36.0, -100.0);
            this.parameters.AclrUpperUtra2Spec = new TestSpec[1] { aclrUpperUtra2Spec };
            MeasureProcessing.MeasureProcessParameters evmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3.0;
            evmMeasureProcess.Timeout = 20.0;
            evmMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.EvmMeasureProcess = evmMeasureProcess;
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            this.parameters.EvmSpec = new TestSpec[1] { evmSpec };
            // BlerSpec holds one TestSpec, spanning 5.0 down to 0.0, the same count as
            // DownlinkPowersForMeasurements.
            TestSpec blerSpec = new TestSpec();
            blerSpec.AddLimits(5.0, 0.0);
            this.parameters.BlerSpec = new TestSpec[1] { blerSpec };
            // RSSI uses StableInSpec with its own process limits of -10.0 and -110.0, separate
            // from the -67.0/-73.0 pass limits placed in RssiSpec.
            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10.0;
            rssiMeasureProcess.LowLimit = -110.0;
            rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasureProcess.Timeout = 5.0;
            rssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.RssiMeasureProcess = rssiMeasureProcess;
            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67.0, -73.0);
            this.parameters.RssiSpec = new TestSpec[1] { rssiSpec };



        }
    }
}
