/*
 * Builds the settings for a band 26 non-signaling step that opens the link on the mid channel,
 * overriding Lte_Set_Parameters from the band 4 mid connect class. It matches the low-channel band
 * 26 connect class except that it selects the mid channel values and never assigns
 * EnableCalibration. The override reads six channel values through GetDefault and replaces the
 * inherited parameters object. It requests connection setup only, with every Measure flag No.
 */
using System;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    public class NonSigLteBc26ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The mid defaults are 8865 down and 26865 up. The low and high pairs follow the same
            // 18000 offset.
            int lowChannelDownlink = GetDefault(device, "Lte_Bc26_Low_Channel_Downlink", 8740);
            int lowChannelUplink = GetDefault(device, "Lte_Bc26_Low_Channel_Uplink", 26740);
            int midChannelDownlink = GetDefault(device, "Lte_Bc26_Mid_Channel_Downlink", 8865);
            int midChannelUplink = GetDefault(device, "Lte_Bc26_Mid_Channel_Uplink", 26865);
            int highChannelDownlink = GetDefault(device, "Lte_Bc26_High_Channel_Downlink", 8990);
            int highChannelUplink = GetDefault(device, "Lte_Bc26_High_Channel_Uplink", 26990);

            // Because a new object is assigned, fields not set below keep the value the new object
            // starts with, not anything from the base class. EnableCalibration is one of these
            // fields.
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC26;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE; 
            parameters.CaSccDownlinkChannel = 65535; 
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException for a configured channel below 0 or above
            // 65535.
            parameters.DownlinkChannels = new ushort[1] { System.Convert.ToUInt16(midChannelDownlink) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection is Yes and TerminateConnection is No, so this step asks for
            // setup at -65. Teardown is left to a class such as NonSigLteBc20TerminateRf_Mid.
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
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[1] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[1] { System.Convert.ToUInt16(midChannelUplink)};
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1] { System.Convert.ToDouble(23)};
            parameters.UplinkModulations = new LteModulation[1] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { System.Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
        }
    }
}
