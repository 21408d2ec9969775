/*
 * Builds the LTE band 17 parameter set for the step that opens the non-signaling link on the mid
 * channel, overriding Lte_Set_Parameters from the band 4 mid connect class. It reads one downlink
 * and one uplink channel through GetDefault and fills a fresh QualcommLteNonsignalingParameters
 * object. In that object EstablishConnection is the only connection flag set to Yes, and every
 * Measure flag is No.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class NonSigLteBc17ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Both the keys and the fallbacks of 5790 and 23790 match those in the band 17
            // calibration set. Convert.ToUInt16 below throws OverflowException for a value outside
            // 0 to 65535.
            int Lte_Band17_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc17_Mid_Channel_Downlink", 5790);
            int Lte_Band17_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc17_Mid_Channel_Uplink", 23790);

            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC17;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = @"LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Band17_Mid_Channel_Downlink);
            // The connection level of -65 is 20 higher than the -85 held in the measurement slot.
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;

            parameters.EnableVfs = YesNoParameter.No;
            // The connection flags here are the reverse of the band 8 terminate set: there
            // EstablishConnection is No and TerminateConnection is Yes.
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
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz;

            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Band17_Mid_Channel_Uplink);

            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);

            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK;
            // Unlike the first pass in the calibration set, power control is On from the start
            // here, and the expected uplink power is 23 with no later reassignment.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";

        }
    }
}
