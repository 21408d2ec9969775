/*
 * Supplies the band 39 settings for a non-signalling LTE TDD run that measures nothing and ends
 * the connection, by overriding Lte_Set_Parameters from the band 38 class it extends. The override
 * reads the mid downlink and uplink channel numbers through GetDefault. It then replaces the
 * inherited parameters field with a new object that holds one 10 MHz QPSK uplink entry on those
 * channels. EstablishConnection is No and TerminateConnection is Yes, the reverse of the band 40
 * connect settings in this document.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    public class NonSigLteBc39TerminateRf_Mid : NonSigLteBc38TerminateRf_Mid
    {

        protected override void Lte_Set_Parameters(IDevice device)
        {

            // Each lookup passes the setting name plus a literal fallback; only the mid pair,
            // 38450 by default, is kept in locals for the arrays below.
            GetDefault(device, "Lte_Bc39_Low_Channel_Downlink", 38300);
            GetDefault(device, "Lte_Bc39_Low_Channel_Uplink", 38300);
            int DL_Channel = GetDefault(device, "Lte_Bc39_Mid_Channel_Downlink", 38450);
            int UL_Channel = GetDefault(device, "Lte_Bc39_Mid_Channel_Uplink", 38450);
            GetDefault(device, "Lte_Bc39_High_Channel_Downlink", 38600);
            GetDefault(device, "Lte_Bc39_High_Channel_Uplink", 38600);

            // A new object is built on every call, so no value from an earlier parameters instance
            // carries over, and any property not set below keeps the constructor's value.
            this.parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC39;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Convert.ToUInt16 throws OverflowException if a configured channel is negative or
            // above 65535; the default 38450 fits.
            parameters.DownlinkChannels = new ushort[]
            {
                Convert.ToUInt16(DL_Channel),
            };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[]
            {
                -85,
            };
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
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // Each uplink array below holds a single entry describing the one uplink channel:
            // start block 0, 50 active blocks, 10 MHz bandwidth, QPSK and an expected power of 23.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[]
            {
                0,
            };
            parameters.UplinkBandwidths = new LteBandwidth[]
            {
                LteBandwidth.Bw10MHz,
             };
            parameters.UplinkChannels = new ushort[]
            {
                Convert.ToUInt16(UL_Channel),
            };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[]
            {
                Convert.ToDouble(23),
            };
            parameters.UplinkModulations = new LteModulation[]
            {
                LteModulation.QPSK,
            };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[]
            {
                Convert.ToInt32(50),
            };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            
        }




    }
}
