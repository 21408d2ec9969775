/*
 * Fills the band 2 parameter set for an open-loop RF test that checks transmit power and RSSI at
 * five power steps on three channel pairs. Lte_Set_Parameters replaces this.parameters with a new
 * QualcommLteNonsignalingParameters. It reads the six channel numbers through GetDefault and the
 * per-step limits through GetUSL and GetLSL on the given device, then writes them alongside fixed
 * settings. The five-entry arrays for downlink power, expected uplink power, resource block start,
 * bandwidth, modulation and resource block count line up by index. The fifteen-entry spec arrays
 * repeat the five limit sets three times, matching the three channels.
 */
using System;
using System.Threading;



using MotoCfc;
using MeasureProcessing;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Derives from NonSigLteBc04OpenLoopMidRf and overrides only Lte_Set_Parameters, so everything
    /// else comes from that base.
    /// </summary>
    public class NonSigLteBc02OpenLoopRf: NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// Builds the whole parameter set from scratch on each call; any property not assigned here
        /// keeps the value a new QualcommLteNonsignalingParameters starts with, not a value from an
        /// earlier call.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel is read by key, with the literal shown here passed to GetDefault; the
            // uplink literals are the downlink ones plus 18000 (650 and 18650, 900 and 18900, 1150
            // and 19150), and each key is read separately, so overriding one side does not move
            // the other.
            int lowChannelBc02Downlink = GetDefault(device, "Lte_Bc02_Low_Channel_Downlink", 650);
            int lowChannelBc02Uplink = GetDefault(device, "Lte_Bc02_Low_Channel_Uplink", 18650);
            int midChannelBc02Downlink = GetDefault(device, "Lte_Bc02_Mid_Channel_Downlink", 900);
            int midChannelBc02Uplink = GetDefault(device, "Lte_Bc02_Mid_Channel_Uplink", 18900);
            int highChannelBc02Downlink = GetDefault(device, "Lte_Bc02_High_Channel_Downlink", 1150);
            int highChannelBc02Uplink = GetDefault(device, "Lte_Bc02_High_Channel_Uplink", 19150);
           
            this.parameters = new QualcommLteNonsignalingParameters();

            this.parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC2;
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;
            this.parameters.BlerBlocksToMeasure = 700;
            // CaSccBand takes RfBand.NONE, and CaSccDownlinkChannel takes that same enum member's
            // numeric value cast to ushort.
            this.parameters.CaSccBand = (Pritatro.NexTestEquipment.TestSet.RfBand)Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CaSccDownlinkChannel = (ushort)Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CellId = 0;
            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order is mid, low, high, and UplinkChannels below uses the same order, so index 0
            // pairs the mid downlink with the mid uplink; Convert.ToUInt16 throws
            // OverflowException for a configured channel below 0 or above 65535.
            this.parameters.DownlinkChannels = new ushort[] 
                {
                Convert.ToUInt16(midChannelBc02Downlink),
                Convert.ToUInt16(lowChannelBc02Downlink),
                Convert.ToUInt16(highChannelBc02Downlink)
                };
            this.parameters.DownlinkPowerForConnection = -65;
            // Five downlink levels, and the RSSI limit keys below embed the same numbers (-70,
            // -57, -50, -38, -28), so changing a level here leaves its limits under the old key
            // unless the key is changed too.
            this.parameters.DownlinkPowersForMeasurements = new Double[] 
                {
                    -70
                    , -57
                    , -50
                    , -38
                    , -28
                };
            this.parameters.EnableVfs = YesNoParameter.No;
            this.parameters.EstablishConnection = YesNoParameter.No;
            this.parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            this.parameters.MeasureAclr = YesNoParameter.No;
            this.parameters.MeasureBler = YesNoParameter.No;
            this.parameters.MeasureEvm = YesNoParameter.No;
            this.parameters.MeasureFreqError = YesNoParameter.No;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // RSSI and transmit power are the only measurements switched on, so only
            // RssiMeasureProcess, TxPowerMeasureProcess and their two spec arrays are set below.
            this.parameters.MeasureRssi = YesNoParameter.Yes;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.Yes;
            this.parameters.ReceiverPath = ReceiverPath.Main;
            this.parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            this.parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            this.parameters.TerminateConnection = YesNoParameter.No;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400;
            // The five per-step uplink arrays (start index, bandwidth, expected power, modulation,
            // resource block count) have the same length as the downlink level list, and entry k
            // of each belongs with step k; every step here uses 50 resource blocks from index 0 at
            // 10 MHz QPSK.
            this.parameters.UplinkActiveResourceBlockStartIndexes = new Int32[] 
            {
                0
                , 0
                , 0
                , 0
                , 0
            };
            this.parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] 
                {
                    Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
                    , Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
                    , Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
                    , Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
                    , Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
                };

            this.parameters.UplinkChannels = new ushort[]
                {
                Convert.ToUInt16(midChannelBc02Uplink),
                Convert.ToUInt16(lowChannelBc02Uplink),
                Convert.ToUInt16(highChannelBc02Uplink)
                };
            this.parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected uplink powers in step order: 20.5, 10, 5, -10, -20; the TX limit keys below
            // carry the same numbers, so the limits for step k are looked up by the power at step
            // k.
            this.parameters.UplinkExpectedPowers = new Double[] 
            {
                Convert.ToDouble(20.5)
                , Convert.ToDouble(10)
                , Convert.ToDouble(5)
                , Convert.ToDouble(-10)
                , Convert.ToDouble(-20)
            };
            this.parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] 
            {
                Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
                , Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
                , Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
                , Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
                , Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
            };
            // Uplink power control stays off here; the band 2 TX quality set turns it on.
            this.parameters.UplinkPowerControlState = OnOffState.Off;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new Int32[] 
                {
                    Convert.ToInt32(50)
                    , Convert.ToInt32(50)
                    , Convert.ToInt32(50)
                    , Convert.ToInt32(50)
                    , Convert.ToInt32(50)
                };
            this.parameters.VfsConfigFile = "";
            this.parameters.EnableCalibration = YesNoParameter.No;

            //TxPower
            MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessParameters();
            // Bounds -70 to 40, StableInSpec over three readings, a spread of at most 0.4 and an
            // averaged result; the RSSI process below differs only in its bounds (-110 to -10),
            // its name and a looser spread of 1.
            txPowerMeasureProcess.HighLimit = 40;
            txPowerMeasureProcess.LowLimit = -70;
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 5;
            this.parameters.TxPowerMeasureProcess = txPowerMeasureProcess;

            //RSSI
            MeasureProcessParameters rssiMeasureProcess = new MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasureProcess.Timeout = 5;
            this.parameters.RssiMeasureProcess = rssiMeasureProcess;

            //limits for RSSI
            TestSpec spec1_RSSI = new TestSpec();
            TestSpec spec2_RSSI = new TestSpec();
            TestSpec spec3_RSSI = new TestSpec();
            TestSpec spec4_RSSI = new TestSpec();
            TestSpec spec5_RSSI = new TestSpec();
            // AddLimits takes the upper limit first and the lower second, as the GetUSL then
            // GetLSL order shows; spec1 to spec5 follow the five downlink levels in list order.
            spec1_RSSI.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            spec2_RSSI.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            spec3_RSSI.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            spec4_RSSI.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            spec5_RSSI.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));
            // Fifteen entries are three copies of spec1 to spec5, so entry k uses the limits of
            // level k mod 5 (entry 7 uses spec3, the -50 level); each TestSpec instance sits at
            // three positions, so changing one object changes it in all three.
            this.parameters.RssiSpec = new TestSpec[]
            {
                spec1_RSSI
                , spec2_RSSI
                , spec3_RSSI
                , spec4_RSSI
                , spec5_RSSI
                , spec1_RSSI
                , spec2_RSSI
                , spec3_RSSI
                , spec4_RSSI
                , spec5_RSSI
                , spec1_RSSI
                , spec2_RSSI
                , spec3_RSSI
                , spec4_RSSI
                , spec5_RSSI
            };

            //limits for TX Power
            TestSpec spec1_TX = new TestSpec();
            TestSpec spec2_TX = new TestSpec();
            TestSpec spec3_TX = new TestSpec();
            TestSpec spec4_TX = new TestSpec();
            TestSpec spec5_TX = new TestSpec();
            // Keys name the expected powers from UplinkExpectedPowers, so spec1_TX holds the
            // limits for the 20.5 step and spec5_TX those for the -20 step.
            spec1_TX.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            spec2_TX.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            spec3_TX.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            spec4_TX.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            spec5_TX.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));
            // Same three-by-five layout as RssiSpec: entry k uses the limits of expected power k
            // mod 5, and each TestSpec object is shared by three entries.
            this.parameters.TxPowerSpec = new TestSpec[]
                 {spec1_TX
                 , spec2_TX
                 , spec3_TX
                 , spec4_TX
                 , spec5_TX
                 , spec1_TX
                 , spec2_TX
                 , spec3_TX
                 , spec4_TX
                 , spec5_TX
                 , spec1_TX
                 , spec2_TX
                 , spec3_TX
                 , spec4_TX
                 , spec5_TX
                 };



        }
    }
}
