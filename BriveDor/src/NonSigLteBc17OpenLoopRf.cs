/*
 * Sets up a Band 17 non-signaling open-loop power check by overriding the parameter step of
 * NonSigLteBc04OpenLoopMidRf. The override replaces the shared parameters field with a new object
 * that steps the downlink through five levels with uplink power control off, and it turns on only
 * transmit power and RSSI measurement. The channels come from device settings through GetDefault,
 * and every pass limit comes from the device's limit table through GetUSL and GetLSL. Levels,
 * expected powers and limits are tied together by index, so they have to change together.
 */
using System;
using BriveDor;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Band 17 open-loop test: it sweeps five downlink levels, checking transmit power against the
    /// expected value and checking RSSI at each level.
    /// </summary>
    public class NonSigLteBc17OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// Fills the inherited parameters field from scratch on each call, so nothing set by the
        /// base class survives; any property left out here keeps whatever the new object starts
        /// with.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // The names passed to GetDefault are device-setting keys, and 5790 and 23790 are
            // passed along as the default downlink and uplink mid channels.
            int dlChan = GetDefault(device, "Lte_Bc17_Mid_Channel_Downlink", 5790);
            int ulChan = GetDefault(device, "Lte_Bc17_Mid_Channel_Uplink", 23790);

            parameters = new BriveDor.QualcommLteNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC17;
            // The BLER block count and confidence state are filled in even though MeasureBler is
            // No below, so they matter only if BLER measurement is switched on.
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException if the channel read from the device is
            // negative or above 65535, and parameter setup stops at this point.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(dlChan) };
            // This connection level is separate from the five measurement levels that follow.
            parameters.DownlinkPowerForConnection = -65;
            // Five levels, -70 to -28; each one pairs by index with an expected uplink power in
            // the list below.
            parameters.DownlinkPowersForMeasurements = new double[] {-70,-57,-50,-38,-28};
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Among the Measure switches only RSSI and transmit power are Yes, which is why only
            // RssiSpec and TxPowerSpec get limits further down.
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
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
            // Every per-step uplink array holds five entries to match the five downlink levels,
            // but there is only one uplink channel.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0, 0, 0, 0, 0 };
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
                Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz,
                Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(ulChan) };
            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // With power control off, the phone has to reach 20.5, 10, 5, -10 and -20 on open loop
            // alone.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5), Convert.ToDouble(-10), Convert.ToDouble(-20) };
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK, Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK, Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK, Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK, Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            // Traced by index: at index 1 the downlink goes to -57, the phone is expected at 10,
            // and by the index pairing the result is judged against TxPowerSpec[1] (the
            // "LTE_OPEN_LOOP_POWER_10dBm" limits) and RssiSpec[1] ("LTE_RSSI_-57").
            parameters.UplinkPowerControlState = OnOffState.Off;
            // All five steps use 50 resource blocks from index 0 at 10 MHz with QPSK, so the
            // uplink allocation stays the same and only the downlink level changes between steps.
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // One measurement process is built for each measurement that is switched on, and
            // neither one gets a LoggingHandler here.
            MeasureProcessing.MeasureProcessParameters measTx = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters measRssi = new MeasureProcessing.MeasureProcessParameters();

            // StableInSpec throws out readings outside -70 to 40 before it checks stability, and
            // the shorter timeout of 5 applies.
            measTx.HighLimit = 40;
            measTx.LowLimit = -70;
            measTx.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measTx.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measTx.ProcessName = "OPEN_LOOP_POWER";
            // Three readings are needed and their average is returned, while
            // StabilityMaxDeltaAllowed of 0.4 sets how far apart they may be.
            measTx.ReadingsToMeetCriteria = 3;
            measTx.Resolution = .1;
            measTx.StabilityMaxDeltaAllowed = .4;
            measTx.Timeout = 5;

            // RSSI uses the same criteria as transmit power but allows a wider spread of 1 and a
            // -110 to -10 window, which covers every level from -70 to -28.
            measRssi.HighLimit = -10;
            measRssi.LowLimit = -110;
            measRssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measRssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measRssi.ProcessName = "RSSI";
            measRssi.ReadingsToMeetCriteria = 3;
            measRssi.Resolution = .1;
            measRssi.StabilityMaxDeltaAllowed = 1;
            measRssi.Timeout = 5;
            parameters.TxPowerMeasureProcess = measTx;
            parameters.RssiMeasureProcess = measRssi;
            // There is one TestSpec per downlink level; the suffixes 1 to 4 follow the level order
            // and are not limit values.
            TestSpec TestSpecRssiUpper = new TestSpec();
            TestSpec TestSpecRssiUpper1 = new TestSpec();
            TestSpec TestSpecRssiUpper2 = new TestSpec();
            TestSpec TestSpecRssiUpper3 = new TestSpec();
            TestSpec TestSpecRssiUpper4 = new TestSpec();
            // The RSSI limits come from the device's limit table, with one entry for each downlink
            // level; the key names have to match the level values.
            TestSpecRssiUpper.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            TestSpecRssiUpper1.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            TestSpecRssiUpper2.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            TestSpecRssiUpper3.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            TestSpecRssiUpper4.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));
            // Fifteen entries: the same five-level pattern repeated three times, so entry i uses
            // the limit for level i mod 5.
            parameters.RssiSpec = new TestSpec[] { TestSpecRssiUpper, TestSpecRssiUpper1, TestSpecRssiUpper2, TestSpecRssiUpper3, TestSpecRssiUpper4,
                TestSpecRssiUpper, TestSpecRssiUpper1, TestSpecRssiUpper2, TestSpecRssiUpper3, TestSpecRssiUpper4,
                TestSpecRssiUpper, TestSpecRssiUpper1, TestSpecRssiUpper2, TestSpecRssiUpper3, TestSpecRssiUpper4};

            // There is one TestSpec per expected uplink power, named after the power it checks, so
            // TestSpecTxPower_10 belongs to -10 and not to 10.
            TestSpec TestSpecTxPower20_5 = new TestSpec();
            TestSpec TestSpecTxPower10 = new TestSpec();
            TestSpec TestSpecTxPower5 = new TestSpec();
            TestSpec TestSpecTxPower_10 = new TestSpec();
            TestSpec TestSpecTxPower_20 = new TestSpec();
            // GetUSL's value goes in the first AddLimits argument and GetLSL's in the second, and
            // each key holds the expected power as text, such as "LTE_OPEN_LOOP_POWER_20.5dBm" for
            // the 20.5 step.
            TestSpecTxPower20_5.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            TestSpecTxPower10.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            TestSpecTxPower5.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            TestSpecTxPower_10.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            TestSpecTxPower_20.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));
            // Built the same way as RssiSpec: five power limits repeated three times, in the same
            // order as UplinkExpectedPowers.
            parameters.TxPowerSpec = new TestSpec[] { TestSpecTxPower20_5, TestSpecTxPower10, TestSpecTxPower5, TestSpecTxPower_10, TestSpecTxPower_20,
                TestSpecTxPower20_5, TestSpecTxPower10, TestSpecTxPower5, TestSpecTxPower_10,TestSpecTxPower_20,
                TestSpecTxPower20_5, TestSpecTxPower10, TestSpecTxPower5, TestSpecTxPower_10, TestSpecTxPower_20};
        }
    }
}
