/*
 * Sets up a non-signaling LTE band 8 test that measures received signal strength (RSSI) and
 * open-loop transmit power on the low, mid and high channels. The class derives from
 * NonSigLteBc04OpenLoopMidRf and changes only the parameter setup. Its Lte_Set_Parameters override
 * builds a fresh QualcommLteNonsignalingParameters object and fills the channels from device
 * settings. It then sets five downlink levels and five uplink power steps, and attaches averaging
 * measurement processes for transmit power and RSSI. Pass/fail limits for each level come from
 * per-device limit keys, and each spec array holds three copies of the same five specs.
 */
using SignalType = ZendaZa.SignalType;
using System;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    public class NonSigLteBc08OpenLoopRf : NonSigLteBc04OpenLoopMidRf
    {
        /// <summary>
        /// Overrides the base setup without calling it, so nothing the base version would set
        /// applies here; every field the run needs must be assigned in this method.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // Each call pairs a device setting key with a literal channel number. The literals put
            // each uplink channel 18000 above its downlink one (3500 and 21500 for low), and low,
            // mid and high are 125 apart (3500, 3625, 3750).
            int lteBc08LowRxChan = GetDefault(device, "Lte_Bc08_Low_Channel_Downlink", 3500);
            int lteBc08LowTxChan = GetDefault(device, "Lte_Bc08_Low_Channel_Uplink", 21500);
            int lteBc08MidRxChan = GetDefault(device, "Lte_Bc08_Mid_Channel_Downlink", 3625);
            int lteBc08MidTxChan = GetDefault(device, "Lte_Bc08_Mid_Channel_Uplink", 21625);
            int lteBc08HighRxChan = GetDefault(device, "Lte_Bc08_High_Channel_Downlink", 3750);
            int lteBc08HighTxChan = GetDefault(device, "Lte_Bc08_High_Channel_Uplink", 21750);

            // A new object is created on every call, so no value from an earlier call or from the
            // base class carries over.
            parameters = new QualcommLteNonsignalingParameters();

            // TEST EQUIPMENT SETTINGS
            parameters.Band = RfBand.LTE_BC8;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535; // Set max uint to disable SCC1
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order is mid, low, high. UplinkChannels below uses the same order so each index
            // pairs a downlink channel with its uplink partner; reorder both arrays together.
            parameters.DownlinkChannels = new ushort[] { System.Convert.ToUInt16(lteBc08MidRxChan), System.Convert.ToUInt16(lteBc08LowRxChan), System.Convert.ToUInt16(lteBc08HighRxChan) };
            parameters.DownlinkPowerForConnection = -65;
            // Five downlink levels in dBm. The RssiSpec entries below follow this order, -70 first
            // and -28 last, matching their limit keys.
            parameters.DownlinkPowersForMeasurements = new double[] { -70, -57, -50, -38, -28 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // Only RSSI and transmit power are switched on, which is why only RssiMeasureProcess
            // and TxPowerMeasureProcess are configured below.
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
            parameters.TriggerCurrent = 400;
            // The five uplink arrays run in parallel, one entry per expected power: each step uses
            // 10 MHz, QPSK and 50 resource blocks starting at block 0. Adding a power step means
            // adding an entry to every one of them.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0, 0, 0, 0, 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { System.Convert.ToUInt16(lteBc08MidTxChan), System.Convert.ToUInt16(lteBc08LowTxChan), System.Convert.ToUInt16(lteBc08HighTxChan) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected transmit powers in dBm, from 20.5 down to -20. TxPowerSpec below lists its
            // limits in this same order, as its key names show.
            parameters.UplinkExpectedPowers = new double[] { System.Convert.ToDouble(20.5), System.Convert.ToDouble(10), System.Convert.ToDouble(5), System.Convert.ToDouble(-10), System.Convert.ToDouble(-20) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK };
            // Power control is off here, while the transmit quality test in this program turns it
            // on.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { System.Convert.ToInt32(50), System.Convert.ToInt32(50), System.Convert.ToInt32(50), System.Convert.ToInt32(50), System.Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // MEASURE PROCESS SETTINGS
            MeasureProcessParameters TxPowerMeasureProcessSpecs = new MeasureProcessParameters();
            // Transmit power is configured for 3 readings within 0.4 of each other, inside a -70
            // to 40 window, averaged and kept to 0.1 resolution.
            TxPowerMeasureProcessSpecs.HighLimit = 40;
            TxPowerMeasureProcessSpecs.LowLimit = -70;
            TxPowerMeasureProcessSpecs.MeasureCriteria = MeasureCriteria.StableInSpec;
            TxPowerMeasureProcessSpecs.MeasureReturnType = MeasureReturnType.Average;
            TxPowerMeasureProcessSpecs.ProcessName = "OPEN_LOOP_POWER";
            TxPowerMeasureProcessSpecs.ReadingsToMeetCriteria = 3;
            TxPowerMeasureProcessSpecs.Resolution = 0.1;
            TxPowerMeasureProcessSpecs.StabilityMaxDeltaAllowed = 0.4;
            TxPowerMeasureProcessSpecs.Timeout = 5; // Readings are fast

            MeasureProcessParameters RssiMeasureProcessSpecs = new MeasureProcessParameters();
            // RSSI uses the same scheme with a -110 to -10 window and a looser stability delta of
            // 1.0.
            RssiMeasureProcessSpecs.HighLimit = -10;
            RssiMeasureProcessSpecs.LowLimit = -110;
            RssiMeasureProcessSpecs.MeasureCriteria = MeasureCriteria.StableInSpec;
            RssiMeasureProcessSpecs.MeasureReturnType = MeasureReturnType.Average;
            RssiMeasureProcessSpecs.ProcessName = "RSSI";
            RssiMeasureProcessSpecs.ReadingsToMeetCriteria = 3;
            RssiMeasureProcessSpecs.Resolution = 0.1;
            RssiMeasureProcessSpecs.StabilityMaxDeltaAllowed = 1.0;
            RssiMeasureProcessSpecs.Timeout = 5; // Readings are fast

            parameters.TxPowerMeasureProcess = TxPowerMeasureProcessSpecs;
            parameters.RssiMeasureProcess = RssiMeasureProcessSpecs;

            // One spec per downlink level. Limits come from per-device keys named after the level,
            // with the upper limit (GetUSL) passed first.
            TestSpec lteRssiM70Spec15M = new TestSpec();
            TestSpec lteRssiM57Spec15M = new TestSpec();
            TestSpec lteRssiM50Spec15M = new TestSpec();
            TestSpec lteRssiM38Spec15M = new TestSpec();
            TestSpec lteRssiM28Spec15M = new TestSpec();
            // RssiSpec below reuses these same five instances for all three channels (3 channels
            // times 5 levels gives 15 entries), so changing one spec's limits changes it on every
            // channel.
            lteRssiM70Spec15M.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            lteRssiM57Spec15M.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            lteRssiM50Spec15M.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            lteRssiM38Spec15M.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            lteRssiM28Spec15M.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // Repeat this sequence 3 times for each channel tested
            parameters.RssiSpec = new TestSpec[] {
                lteRssiM70Spec15M,
                lteRssiM57Spec15M,
                lteRssiM50Spec15M,
                lteRssiM38Spec15M,
                lteRssiM28Spec15M,
                lteRssiM70Spec15M,
                lteRssiM57Spec15M,
                lteRssiM50Spec15M,
                lteRssiM38Spec15M,
                lteRssiM28Spec15M,
                lteRssiM70Spec15M,
                lteRssiM57Spec15M,
                lteRssiM50Spec15M,
                lteRssiM38Spec15M,
                lteRssiM28Spec15M };

            // One spec per expected uplink power, keyed by the same values as
            // UplinkExpectedPowers.
            TestSpec lteOpenLoopPower20p5Spec15M = new TestSpec();
            TestSpec lteOpenLoopPower10Spec15M = new TestSpec();
            TestSpec lteOpenLoopPower5Spec15M = new TestSpec();
            TestSpec lteOpenLoopPowerM10Spec15M = new TestSpec();
            TestSpec lteOpenLoopPowerM20Spec15M = new TestSpec();
            // As with RssiSpec, TxPowerSpec repeats these five instances three times, so a limit
            // change here applies to the low, mid and high channels alike.
            lteOpenLoopPower20p5Spec15M.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            lteOpenLoopPower10Spec15M.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            lteOpenLoopPower5Spec15M.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            lteOpenLoopPowerM10Spec15M.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            lteOpenLoopPowerM20Spec15M.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            // Repeat this sequence 3 times for each channel tested
            parameters.TxPowerSpec = new TestSpec[] {
                lteOpenLoopPower20p5Spec15M,
                lteOpenLoopPower10Spec15M,
                lteOpenLoopPower5Spec15M,
                lteOpenLoopPowerM10Spec15M,
                lteOpenLoopPowerM20Spec15M,
                lteOpenLoopPower20p5Spec15M,
                lteOpenLoopPower10Spec15M,
                lteOpenLoopPower5Spec15M,
                lteOpenLoopPowerM10Spec15M,
                lteOpenLoopPowerM20Spec15M,
                lteOpenLoopPower20p5Spec15M,
                lteOpenLoopPower10Spec15M,
                lteOpenLoopPower5Spec15M,
                lteOpenLoopPowerM10Spec15M,
                lteOpenLoopPowerM20Spec15M };
        }

        /// <summary>
        /// Adds no setup beyond the base constructor; all the configuration lives in
        /// Lte_Set_Parameters.
        /// </summary>
        public NonSigLteBc08OpenLoopRf()
        {
        }
    }
}
