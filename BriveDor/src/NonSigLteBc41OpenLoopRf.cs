/*
 * Sets up an LTE band class 41 open-loop test by overriding the band 38 open-loop class it derives
 * from. Lte_Set_Parameters reads six channel numbers and a level count through GetDefault, then
 * replaces the inherited parameters object. Calibration and uplink power control are off, and only
 * RSSI and transmit power are measured. Per-level downlink powers and uplink expected powers come
 * from two fixed lists, and matching spec limits are looked up by string key. The specs are then
 * repeated across every channel.
 */
using System;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using testapplication;
using MotoCfc;
using System.Windows.Forms;

namespace BriveDor
{
    public class NonSigLteBc41OpenLoopRf : NonSigLteBc38OpenLoopRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Same keys and defaults as the calibration variant, and the same mid, low, high
            // ordering is used when they go into the channel arrays.
            int low_dl_chan = GetDefault(device, "Lte_Bc41_Low_Channel_Downlink", 40290);
            int low_ul_chan = GetDefault(device, "Lte_Bc41_Low_Channel_Uplink", 40290);
            int mid_dl_chan = GetDefault(device, "Lte_Bc41_Mid_Channel_Downlink", 40620);
            int mid_ul_chan = GetDefault(device, "Lte_Bc41_Mid_Channel_Uplink", 40620);
            int high_dl_chan = GetDefault(device, "Lte_Bc41_High_Channel_Downlink", 41190);
            int high_ul_chan = GetDefault(device, "Lte_Bc41_High_Channel_Uplink", 41190);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = (global::Pritatro.NexTestEquipment.TestSet.RfBand)58;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = (global::Pritatro.NexTestEquipment.TestSet.RfBand)65535;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            parameters.DownlinkChannels = new UInt16[] {
        System.Convert.ToUInt16(mid_dl_chan),
        System.Convert.ToUInt16(low_dl_chan),
        System.Convert.ToUInt16(high_dl_chan)};
            // DownlinkPowersForMeasurements is not set here; it is sized and filled at the end,
            // once the level count is known.
            parameters.DownlinkPowerForConnection = -65;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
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
            parameters.SignalType = (global::ZendaZa.SignalType)8;
            parameters.SpecialSubframeConfiguration = (global::Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration)4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkChannels = new UInt16[] {
        System.Convert.ToUInt16(mid_ul_chan),
        System.Convert.ToUInt16(low_ul_chan),
        System.Convert.ToUInt16(high_ul_chan)};
            parameters.UplinkDownlinkConfiguration = (global::Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration)1;
            // Power control and calibration are both off, unlike the calibration variant, so the
            // expected uplink powers below are not corrected by a control loop.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.VfsConfigFile = "";

            //Cal Settings
            parameters.EnableCalibration = YesNoParameter.No;

            // Only two process-settings objects are built here, and neither is given a
            // LoggingHandler.
            MeasureProcessing.MeasureProcessParameters TxPower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters Rssi = new MeasureProcessing.MeasureProcessParameters();

            TxPower.HighLimit = 40.0;
            TxPower.LowLimit = -70.0;
            TxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            TxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TxPower.ProcessName = "OPEN_LOOP_POWER";
            TxPower.ReadingsToMeetCriteria = 3;
            TxPower.Resolution = 0.1;
            TxPower.StabilityMaxDeltaAllowed = 0.4;
            TxPower.Timeout = 5.0;

            Rssi.HighLimit = -10.0;
            Rssi.LowLimit = -110.0;
            Rssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            Rssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            Rssi.ProcessName = "RSSI";
            Rssi.ReadingsToMeetCriteria = 3;
            Rssi.Resolution = 0.1;
            Rssi.StabilityMaxDeltaAllowed = 1.0;
            Rssi.Timeout = 5.0;

            parameters.TxPowerMeasureProcess = TxPower;
            parameters.RssiMeasureProcess = Rssi;

            // nLevel (default 4) sizes every per-level array below and picks how many entries of
            // the two spec lists are used.
            int nLevel = GetDefault(device, "Lte_Tdd_Number_Of_Downlink_Level_For_Rssi_Test", 4);

            //Limits
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[nLevel];
            parameters.UplinkBandwidths = new LteBandwidth[nLevel];
            parameters.UplinkModulations = new LteModulation[nLevel];
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[nLevel];
            // Every level gets the same uplink allocation: 10 MHz bandwidth, QPSK, 12 resource
            // blocks starting at block 0.
            for (int i = 0; i < nLevel; i++)
            {
                parameters.UplinkActiveResourceBlockStartIndexes[i] = 0;
                parameters.UplinkBandwidths[i] = LteBandwidth.Bw10MHz;
                parameters.UplinkModulations[i] = LteModulation.QPSK;
                parameters.UplinkTotalActiveResourceBlocksArray[i] = System.Convert.ToInt32(12);
            }

            //Rssi Spec                
            double[] RssiSpecListInt = { -70.00, -57.00, -50.00, -38.00, -28.00 };
            TestSpec[] rssiSpec = new TestSpec[nLevel];

            for (int i = 0; i < nLevel; i++)
            {
                rssiSpec[i] = new TestSpec();

                // The key uses double.ToString, which follows the current culture; -70.00 gives
                // "LTE_RSSI_-70".
                string id = "LTE_RSSI" + "_" + RssiSpecListInt[i].ToString();
                rssiSpec[i].AddLimits(GetUSL(device, id), GetLSL(device, id));
            }

            // TotalChannels is read after the channel arrays are set. Specs are repeated per
            // channel by i % nLevel; with 3 channels and 4 levels that is 12 entries, and entry 5
            // reuses level 1 (-57).
            parameters.RssiSpec = new TestSpec[parameters.TotalChannels * nLevel];
            for (int i = 0; i < (parameters.TotalChannels * nLevel); i++)
            {
                parameters.RssiSpec[i] = rssiSpec[i % nLevel];
            }

            //TxPower Spec
            double[] TxPowerSpecList = { 20.50, 10.00, 5.00, -10.00, -20.00 };
            TestSpec[] TxPowerSpec = new TestSpec[nLevel];

            for (int i = 0; i < nLevel; i++)
            {
                TxPowerSpec[i] = new TestSpec();
                // 20.50 becomes "LTE_OPEN_LOOP_POWER_20.5dBm" where the culture uses a dot as
                // decimal separator; with a comma separator the key changes.
                string id = "LTE_OPEN_LOOP_POWER" + "_" + TxPowerSpecList[i].ToString() + "dBm";
                TxPowerSpec[i].AddLimits(GetUSL(device, id), GetLSL(device, id));
            }

            // Repeated per channel in the same i % nLevel order as the RSSI specs, so both arrays
            // line up entry for entry.
            parameters.TxPowerSpec = new TestSpec[parameters.TotalChannels * nLevel];
            for (int i = 0; i < (parameters.TotalChannels * nLevel); i++)
            {
                parameters.TxPowerSpec[i] = TxPowerSpec[i % nLevel];
            }

            // The same two lists feed the stimulus levels, so downlink power i and expected uplink
            // power i match the spec keys built for level i.
            parameters.DownlinkPowersForMeasurements = new Double[nLevel];
            parameters.UplinkExpectedPowers = new Double[nLevel];

            for (int i = 0; i < nLevel; i++)
            {
                parameters.DownlinkPowersForMeasurements[i] = RssiSpecListInt[i];
                parameters.UplinkExpectedPowers[i] = TxPowerSpecList[i];
            }
        }
    }
}
