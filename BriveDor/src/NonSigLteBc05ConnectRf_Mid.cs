/*
 * Fills the parameters for a band 5 connect step on the mid channel pair. EstablishConnection is
 * Yes, TerminateConnection is No and every Measure flag is No, and no measure processes or pass
 * limits are attached. The new QualcommLteNonsignalingParameters replaces this.parameters.
 * EnableCalibration is not assigned, so it keeps whatever that type's constructor gives it.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Takes its run logic from the band 4 mid connect test; only this override differs.
    /// </summary>
    public class NonSigLteBc05ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Uses the same Bc05 keys and defaults as the band 5 calibration test, so a device
            // setting for one also applies to the other.
            var low_channel_downlink = GetDefault(device, "Lte_Bc05_Low_Channel_Downlink", 2450);
            var low_channel_uplink = GetDefault(device, "Lte_Bc05_Low_Channel_Uplink", 20450);
            var mid_channel_downlink = GetDefault(device, "Lte_Bc05_Mid_Channel_Downlink", 2525);
            var mid_channel_uplink = GetDefault(device, "Lte_Bc05_Mid_Channel_Uplink", 20525);
            var high_channel_downlink = GetDefault(device, "Lte_Bc05_High_Channel_Downlink", 2600);
            var high_channel_uplink = GetDefault(device, "Lte_Bc05_High_Channel_Uplink", 20600);
            this.parameters = new QualcommLteNonsignalingParameters();
            // Band LTE_BC5 pairs with the "Lte_Bc05_" keys here, the same pairing the Bc05
            // calibration test uses.
            this.parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC5;
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;
            this.parameters.BlerBlocksToMeasure = 700;
            this.parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CaSccDownlinkChannel = 65535;
            this.parameters.CellId = 0;
            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Only the mid pair is used, which is 2525 downlink and 20525 uplink by default.
            // System.Convert is written out in full because this file has no using System.
            this.parameters.DownlinkChannels = new ushort[] { System.Convert.ToUInt16(mid_channel_downlink) };
            // DownlinkPowerForConnection is -65 in every class here, and the -85.0 measurement
            // power on the next line matches the band 3 terminate step.
            this.parameters.DownlinkPowerForConnection = -65;
            this.parameters.DownlinkPowersForMeasurements = new double[] { -85.0 };
            this.parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection set to Yes sets this class apart from the terminate and
            // measurement steps, which all set it to No.
            this.parameters.EstablishConnection = YesNoParameter.Yes;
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
            this.parameters.TerminateConnection = YesNoParameter.No;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400;
            this.parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            this.parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            this.parameters.UplinkChannels = new ushort[] { System.Convert.ToUInt16(mid_channel_uplink) };
            this.parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            this.parameters.UplinkExpectedPowers = new double[] { System.Convert.ToDouble(23) };
            this.parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            this.parameters.UplinkPowerControlState = OnOffState.On;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new int[] { System.Convert.ToInt32(50) };
            this.parameters.VfsConfigFile = "";
        }


    }
}
