/*
 * Builds a configuration for an LTE band 7 FDD nonsignaling step that sets no measurements and has
 * TerminateConnection on, using a single mid downlink/uplink channel pair. The override reads
 * channel numbers through GetDefault, replaces the inherited parameters field with a new object,
 * and fills in band, flags and one-element arrays.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// LTE(7) terminate midch
    /// </summary>
    public class NonSigLteBc07TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        /// <summary>
        /// some parameters
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int lowch_dl = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            int lowch_ul = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            // The mid pair alone feeds the channel arrays below, with fallbacks of 3100 downlink
            // and 21100 uplink. Convert.ToUInt16 throws OverflowException if a configured value
            // falls outside 0 to 65535.
            int midch_dl = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            int midch_ul = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            int highch_dl = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            int highch_ul = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC7;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = UInt16.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Length-one arrays hold a single channel pair, and index 0 of DownlinkChannels and
            // UplinkChannels must describe the same pair.
            parameters.DownlinkChannels = new UInt16[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(midch_dl);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The measurement power is the literal -85, not a GetDefault lookup as in the band 7
            // sensitivity configuration, so changing it means editing this line.
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Every Measure flag is No, and no measurement processes or limit specs are attached
            // in this override.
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
            // TerminateConnection is Yes and EstablishConnection is No, the reverse of the band 8
            // mid connect configuration.
            parameters.TerminateConnection = YesNoParameter.Yes;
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
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            // EnableCalibration is Yes here. The band 7 sensitivity configuration sets it to No,
            // and the band 8 connect configuration leaves it at the new object's default.
            parameters.EnableCalibration = YesNoParameter.Yes;

        }
    }
}
