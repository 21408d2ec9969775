/*
 * Builds the LTE band 8 parameter set for the step that ends the non-signaling link, overriding
 * Lte_Set_Parameters from the band 4 terminate class. It fills a fresh
 * QualcommLteNonsignalingParameters object with the mid channel pair only and turns every Measure
 * flag off. It sets TerminateConnection and EnableCalibration to Yes, so the set carries teardown
 * and calibration flags rather than measurements.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class NonSigLteBc08TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int Lte_Band08_Low_Channel_Downlink = GetDefault(device, "Lte_Bc08_Low_Channel_Downlink", 3500);
            int Lte_Band08_Low_Channel_Uplink = GetDefault(device, "Lte_Bc08_Low_Channel_Uplink", 21500);

            // Only the mid pair reaches the parameters below; with the fallbacks that is downlink
            // 3625 and uplink 21625. Convert.ToUInt16 throws OverflowException for a configured
            // value outside 0 to 65535.
            int Lte_Band08_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc08_Mid_Channel_Downlink", 3625);
            int Lte_Band08_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc08_Mid_Channel_Uplink", 21625);

            int Lte_Band08_High_Channel_Downlink = GetDefault(device, "Lte_Bc08_High_Channel_Downlink", 3750);
            int Lte_Band08_High_Channel_Uplink = GetDefault(device, "Lte_Bc08_High_Channel_Uplink", 21750);


            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC8;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = @"LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // The channel arrays here have one element, against three in the band 8 sensitivity
            // set, so this set names a single channel pair.
            parameters.DownlinkChannels = new ushort[1];

            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Band08_Mid_Channel_Downlink);

            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // A fixed -85 is used here with no GetDefault lookup, unlike the sensitivity set,
            // which looks the value up with a -94.0 fallback.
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
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            // TerminateConnection is the only connection flag set to Yes; EstablishConnection
            // above stays No.
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz;

            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Band08_Mid_Channel_Uplink);

            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);

            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            // EnableCalibration is Yes here, while the band 8 sensitivity set leaves it No.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    }
}
