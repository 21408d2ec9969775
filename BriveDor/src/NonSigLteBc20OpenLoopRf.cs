/*
 * Builds the non-signaling LTE band 20 parameters for an open-loop test that measures only
 * transmit power and RSSI, in an Lte_Set_Parameters override that assigns a new object to the
 * inherited parameters field. Channel numbers come from GetDefault lookups with literal fallbacks.
 * The five downlink levels and five uplink power steps are fixed in code. Pass/fail limits for
 * each step are read by key through GetUSL and GetLSL, and each group of five specs is repeated
 * three times, once per channel. The method only fills in settings and runs no measurement itself.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Derives from the band 4 open-loop class and overrides only the parameter setup; all other
    /// behaviour comes from the base.
    /// </summary>
    public class NonSigLteBc20OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// Does not call the base method, and it assigns a new QualcommLteNonsignalingParameters to
        /// parameters, so no value the base set on the earlier object carries over.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is looked up by a band 20 key with an integer fallback. The downlink
            // fallbacks 6250, 6300 and 6350 and the uplink fallbacks 24250, 24300 and 24350 are
            // 18000 apart pair by pair.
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

            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channel order is mid, low, high. Convert.ToUInt16 throws OverflowException for a
            // looked-up value below 0 or above 65535, so a bad channel stops setup here.
            parameters.DownlinkChannels = new UInt16[] { Convert.ToUInt16(nMidChDownlink), Convert.ToUInt16(nLowChDownlink), Convert.ToUInt16(nHighChDownlink) };
            parameters.DownlinkPowerForConnection = -65.0;
            // The five levels, -70 to -28, reappear in the same order as the suffixes of the
            // LTE_RSSI_ spec keys below.
            parameters.DownlinkPowersForMeasurements = new double[] { -70.0, -57.0, -50.0, -38.0, -28.0 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Only MeasureRssi and MeasureTxPower are Yes, so only those two get a measure process
            // and specs below.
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
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_6;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            // Each per-step uplink array (start index, bandwidth, expected power, modulation,
            // resource blocks) has five entries, lining up index by index with the five downlink
            // levels. The channel arrays have three entries.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0, 0, 0, 0, 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new UInt16[] { Convert.ToUInt16(nMidChUplink), Convert.ToUInt16(nLowChUplink), Convert.ToUInt16(nHighChUplink) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected powers step down 20.5, 10, 5, -10, -20, the same values in the same order
            // as the LTE_OPEN_LOOP_POWER_ spec keys below.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5), Convert.ToDouble(-10), Convert.ToDouble(-20) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK };
            // Off here, while the Tx quality setup for band 20 turns it On.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50), Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
           parameters.EnableCalibration = YesNoParameter.No;


            // TX power uses StableInSpec over 3 averaged readings with a 0.4 stability delta,
            // bounds -70 and 40, and a 5.0 timeout. The RSSI process below has the same shape, but
            // with a looser 1.0 delta and bounds -110 and -10.
            MeasureProcessing.MeasureProcessParameters txPowerParams = new MeasureProcessing.MeasureProcessParameters();
            txPowerParams.HighLimit = 40;
            txPowerParams.LowLimit = -70;
            txPowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParams.ProcessName = "OPEN_LOOP_POWER";
            txPowerParams.ReadingsToMeetCriteria = 3;
            txPowerParams.Resolution = 0.1;
            txPowerParams.StabilityMaxDeltaAllowed = 0.4;
            txPowerParams.Timeout = 5.0;
            parameters.TxPowerMeasureProcess = txPowerParams;

            MeasureProcessing.MeasureProcessParameters rssiMeasProc = new MeasureProcessing.MeasureProcessParameters();
            rssiMeasProc.HighLimit = -10.0;
            rssiMeasProc.LowLimit = -110.0;
            rssiMeasProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasProc.ProcessName = "RSSI";
            rssiMeasProc.ReadingsToMeetCriteria = 3;
            rssiMeasProc.Resolution = 0.1;
            rssiMeasProc.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasProc.Timeout = 5.0;
            parameters.RssiMeasureProcess = rssiMeasProc;

            // One spec per downlink level. AddLimits takes the upper limit first and the lower
            // second, each looked up with the device and a key.
            TestSpec rssiOffsetSpec_1 = new TestSpec();
            TestSpec rssiOffsetSpec_2 = new TestSpec();
            TestSpec rssiOffsetSpec_3 = new TestSpec();
            TestSpec rssiOffsetSpec_4 = new TestSpec();
            TestSpec rssiOffsetSpec_5 = new TestSpec();
            rssiOffsetSpec_1.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            rssiOffsetSpec_2.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            rssiOffsetSpec_3.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            rssiOffsetSpec_4.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            rssiOffsetSpec_5.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));
            // Holds 15 entries, three channels times five levels, but only five distinct objects.
            // Because the same references repeat, changing one spec's limits changes them for
            // every repeat, so per-channel limits would need separate objects.
            parameters.RssiSpec = new[]
                {
                    rssiOffsetSpec_1, rssiOffsetSpec_2, rssiOffsetSpec_3, rssiOffsetSpec_4, rssiOffsetSpec_5,
                    rssiOffsetSpec_1, rssiOffsetSpec_2, rssiOffsetSpec_3, rssiOffsetSpec_4, rssiOffsetSpec_5,
                    rssiOffsetSpec_1, rssiOffsetSpec_2, rssiOffsetSpec_3, rssiOffsetSpec_4, rssiOffsetSpec_5
                };

            TestSpec txPowerSpec_0dBm = new TestSpec();
            TestSpec txPowerSpec_minus10dBm = new TestSpec();
            TestSpec txPowerSpec_minus20dBm = new TestSpec();
            TestSpec txPowerSpec_minus30dBm = new TestSpec();
            TestSpec txPowerSpec_minus40dBm = new TestSpec();
            // The keys name the five expected uplink powers; the variable names do not.
            txPowerSpec_0dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            txPowerSpec_minus10dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            txPowerSpec_minus20dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            txPowerSpec_minus30dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            txPowerSpec_minus40dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));
            // Uses the same three-by-five layout and shared references as RssiSpec.
            parameters.TxPowerSpec = new[]
                {
                    txPowerSpec_0dBm, txPowerSpec_minus10dBm, txPowerSpec_minus20dBm, txPowerSpec_minus30dBm, txPowerSpec_minus40dBm,
                    txPowerSpec_0dBm, txPowerSpec_minus10dBm, txPowerSpec_minus20dBm, txPowerSpec_minus30dBm, txPowerSpec_minus40dBm,
                    txPowerSpec_0dBm, txPowerSpec_minus10dBm, txPowerSpec_minus20dBm, txPowerSpec_minus30dBm, txPowerSpec_minus40dBm                    
                };
        }
    }
}
