/*
 * Fills the parameters for a band 3 terminate step that uses the mid channel pair only. Every
 * Measure flag is No and, of the two connection flags, only TerminateConnection is Yes. Like the
 * other overrides, it replaces this.parameters with a new object rather than editing values the
 * base class set. It also turns calibration on.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Inherits the run logic of the band 4 terminate test; only the parameter set differs.
    /// </summary>
    public class NonSigLteBc03TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // All six band 3 keys and defaults are the same as in the receive sensitivity test, so
            // a device setting changed for one also applies to the other.
            var low_channel_downlink = GetDefault(device, "Lte_Bc03_Low_Channel_Downlink", 1250);
            var low_channel_uplink = GetDefault(device, "Lte_Bc03_Low_Channel_Uplink", 19250);
            var mid_channel_downlink = GetDefault(device, "Lte_Bc03_Mid_Channel_Downlink", 1575);
            var mid_channel_uplink = GetDefault(device, "Lte_Bc03_Mid_Channel_Uplink", 19575);
            var high_channel_downlink = GetDefault(device, "Lte_Bc03_High_Channel_Downlink", 1900);
            var high_channel_uplink = GetDefault(device, "Lte_Bc03_High_Channel_Uplink", 19900);
            this.parameters = new QualcommLteNonsignalingParameters();
            // Band is LTE_BC3, matching the Bc03 receive test, so both tests address the same band
            // setting.
            this.parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC3;
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;
            this.parameters.BlerBlocksToMeasure = 700;
            this.parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CaSccDownlinkChannel = 65535;
            this.parameters.CellId = 0;
            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Only the mid pair goes into the channel arrays, which is 1575 downlink and 19575
            // uplink with the defaults.
            this.parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(mid_channel_downlink) };
            this.parameters.DownlinkPowerForConnection = -65;
            // -85.0 is fixed here rather than read from the device, unlike the BLER power in the
            // band 3 receive test.
            this.parameters.DownlinkPowersForMeasurements = new double[] { -85.0 };
            this.parameters.EnableVfs = YesNoParameter.No;
            this.parameters.EstablishConnection = YesNoParameter.No;
            this.parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            this.parameters.MeasureAclr = YesNoParameter.No;
            this.parameters.MeasureBler = YesNoParameter.No;
            this.parameters.MeasureEvm = YesNoParameter.No;
            this.parameters.MeasureFreqError = YesNoParameter.No;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            this.parameters.MeasureRssi = YesNoParameter.No;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.No;
            this.parameters.ReceiverPath = ReceiverPath.Main;
            this.parameters.SignalType = SignalType.LTE_FDD;
            this.parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            // TerminateConnection is Yes while every Measure flag stays No.
            this.parameters.TerminateConnection = YesNoParameter.Yes;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400;
            this.parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            this.parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            this.parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(mid_channel_uplink) };
            this.parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            this.parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            this.parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            this.parameters.UplinkPowerControlState = OnOffState.On;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            this.parameters.VfsConfigFile = "";
            // EnableCalibration is Yes here, whereas the band 3 receive sensitivity test sets it
            // to No.
            this.parameters.EnableCalibration = YesNoParameter.Yes;
        }






    }
}
