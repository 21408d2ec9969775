/*
 * Builds the settings for a band 20 non-signaling step that ends the link on the mid channel,
 * overriding Lte_Set_Parameters from the band 4 terminate class. Six channel values are read
 * through GetDefault, and a new parameters object replaces the inherited one. Only the mid
 * downlink and uplink channels go into its one-element channel arrays. Every Measure flag is No
 * and TerminateConnection is Yes, so the step requests teardown with no measurement. Unlike the
 * band 20 sensitivity step, it sets EnableCalibration to Yes.
 */
using System;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    public class NonSigLteBc20TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int lowChannelDownlink = GetDefault(device, "Lte_Bc20_Low_Channel_Downlink", 6250);
            int lowChannelUplink = GetDefault(device, "Lte_Bc20_Low_Channel_Uplink", 24250);
            int midChannelDownlink = GetDefault(device, "Lte_Bc20_Mid_Channel_Downlink", 6300);
            int midChannelUplink = GetDefault(device, "Lte_Bc20_Mid_Channel_Uplink", 24300);
            int highChannelDownlink = GetDefault(device, "Lte_Bc20_High_Channel_Downlink", 6350);
            int highChannelUplink = GetDefault(device, "Lte_Bc20_High_Channel_Uplink", 24350);

            // A new object is assigned, so no setting from the base class or an earlier call
            // carries over.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC20;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Only the mid values are used, 6300 down and 24300 up by default. Convert.ToUInt16
            // throws OverflowException for a configured value outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[1] { System.Convert.ToUInt16(midChannelDownlink) };
            parameters.DownlinkPowerForConnection = -65;
            // The measurement power is the fixed -85 here, not read through GetDefault as in the
            // band 20 sensitivity class.
            parameters.DownlinkPowersForMeasurements = new double[1] { -85 };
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
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            // This step asks only for teardown. Setup comes from classes such as
            // NonSigLteBc26ConnectRf_Low, which set EstablishConnection to Yes.
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[1] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[1] { System.Convert.ToUInt16(midChannelUplink) }; 
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1] { System.Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[1] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { System.Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            // EnableCalibration is Yes here, while the band 20 sensitivity step sets it to No.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    }
}
