/*
 * Configures the BC38 terminate step on the mid channel only. It sets up a single downlink/uplink
 * pair, TDD at 10 MHz with 50 uplink blocks, every measurement off, TerminateConnection Yes,
 * EstablishConnection No and calibration enabled. It overrides Lte_Set_Parameters of the Bc04
 * terminate class by replacing the inherited parameters object outright.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public partial class NonSigLteBc38TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // All six keys are looked up in the same way as in the other BC38 steps, with the same
            // fallbacks. Only the mid values are placed into the channel arrays below.
            int lteBc38LowChannelDownlink = GetDefault(device, "Lte_Bc38_Low_Channel_Downlink", 37800);
            int lteBc38LowChannelUplink = GetDefault(device, "Lte_Bc38_Low_Channel_Uplink", 37800);
            int lteBc38MidChannelDownlink = GetDefault(device, "Lte_Bc38_Mid_Channel_Downlink", 38000);
            int lteBc38MidChannelUplink = GetDefault(device, "Lte_Bc38_Mid_Channel_Uplink", 38000);
            int lteBc38HighChannelDownlink = GetDefault(device, "Lte_Bc38_High_Channel_Downlink", 38200);
            int lteBc38HighChannelUplink = GetDefault(device, "Lte_Bc38_High_Channel_Uplink", 38200);

            //
            // Parameters Test Name TerminateRF
            //

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC38;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            // CellId is 0 here, while the BC38 receive-sensitivity step and both BC39 steps set 1.
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // The channel arrays have one element each and hold the mid pair. Convert.ToUInt16
            // throws OverflowException for a configured value outside 0 to 65535.
            parameters.DownlinkChannels = new UInt16[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(lteBc38MidChannelDownlink);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The -85 is fixed here and is not read through GetDefault, unlike the measurement
            // power in the receive-sensitivity and calibration steps.
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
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
            // TerminateConnection is the one action this step requests, because
            // EstablishConnection and every Measure flag are No.
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new UInt16[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(lteBc38MidChannelUplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            // Calibration is switched on here, while the BC38 receive-sensitivity step sets it to
            // No.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    }
}
