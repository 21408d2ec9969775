/*
 * Builds an LTE band 8 FDD nonsignaling configuration with EstablishConnection on, using the mid
 * downlink/uplink channel pair and no measurements. The override reads channel numbers through
 * GetDefault, replaces the inherited parameters field with a new object, and fills in band, flags
 * and one-element arrays. No measurement processes, limit specs or calibration setting are
 * attached.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// LTE(8) connect mid
    /// </summary>
    public class NonSigLteBc08ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        /// <summary>
        /// more parameters
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int lowch_dl = GetDefault(device, "Lte_Bc08_Low_Channel_Downlink", 3500);
            int lowch_ul = GetDefault(device, "Lte_Bc08_Low_Channel_Uplink", 21500);
            // Only the mid pair reaches the channel arrays, with fallbacks of 3625 downlink and
            // 21625 uplink. Convert.ToUInt16 throws OverflowException on a configured value
            // outside 0 to 65535.
            int midch_dl = GetDefault(device, "Lte_Bc08_Mid_Channel_Downlink", 3625);
            int midch_ul = GetDefault(device, "Lte_Bc08_Mid_Channel_Uplink", 21625);
            int highch_dl = GetDefault(device, "Lte_Bc08_High_Channel_Downlink", 3750);
            int highch_ul = GetDefault(device, "Lte_Bc08_High_Channel_Uplink", 21750);

            // Because a fresh object is assigned, EnableCalibration is never set here and keeps
            // the new object's own default rather than any value from a base configuration.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC8;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = UInt16.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new UInt16[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(midch_dl);
            // The connection power of -65 and measurement power of -85 match the band 7 mid
            // terminate configuration.
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection is Yes and TerminateConnection is No, the reverse of the band 7
            // mid terminate configuration.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // All Measure flags are No, and no processes or specs follow.
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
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
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new UInt16[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(midch_ul);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            // These uplink settings match the band 8 calibration's values in effect after its
            // later block: 23 expected power, power control On, and 50 resource blocks from index
            // 0 at 10 MHz with QPSK.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";

        }
    }
}
