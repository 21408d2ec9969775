/*
 * Configures the BC39 connect step on the mid channel and overrides the BC38 connect class. It
 * uses one downlink/uplink pair from GetDefault, TDD at 10 MHz with 50 uplink blocks and -65 as
 * the connection power. EstablishConnection is Yes, TerminateConnection is No and no measurement
 * is enabled.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public partial class NonSigLteBc39ConnectRf_Mid : NonSigLteBc38ConnectRf_Mid
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The fallbacks are 38300, 38450 and 38600 for low, mid and high, and they are the
            // same for both directions. Only the mid pair goes into the channel arrays below.
            int lteBc39LowChannelDownlink = GetDefault(device, "Lte_Bc39_Low_Channel_Downlink", 38300);
            int lteBc39LowChannelUplink = GetDefault(device, "Lte_Bc39_Low_Channel_Uplink", 38300);
            int lteBc39MidChannelDownlink = GetDefault(device, "Lte_Bc39_Mid_Channel_Downlink", 38450);
            int lteBc39MidChannelUplink = GetDefault(device, "Lte_Bc39_Mid_Channel_Uplink", 38450);
            int lteBc39HighChannelDownlink = GetDefault(device, "Lte_Bc39_High_Channel_Downlink", 38600);
            int lteBc39HighChannelUplink = GetDefault(device, "Lte_Bc39_High_Channel_Uplink", 38600);
            //
            // Parameters Test Name ConnectRF_BC39
            //

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC39;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            parameters.DownlinkChannels = new UInt16[1];
            // The one-element channel arrays take the mid pair. Convert.ToUInt16 throws
            // OverflowException for a configured value outside 0 to 65535.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(lteBc39MidChannelDownlink);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            // This step only connects. The BC38 terminate step is the one that sets
            // TerminateConnection to Yes.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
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
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new UInt16[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(lteBc39MidChannelUplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            // EnableCalibration is never assigned in this method, so it keeps the value a new
            // QualcommLteNonsignalingParameters starts with. The calibration and terminate steps
            // both set it to Yes.
            parameters.VfsConfigFile = "";
        }
    }
}
