/*
 * Supplies band 40 settings for a non-signalling LTE TDD run that establishes a connection and
 * does not terminate it, by overriding Lte_Set_Parameters from the band 38 connect class it
 * extends. The mid downlink and uplink channels, 39150 by default, are read through GetDefault.
 * They are placed in single-entry arrays of a new parameters object, which is stored in the
 * inherited field with every measurement flag off.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    public class NonSigLteBc40ConnectRf_Mid : NonSigLteBc38ConnectRf_Mid
    {

        protected override void Lte_Set_Parameters(IDevice device)
        {

            // All six band 40 channel settings are looked up with their fallbacks, but only the
            // mid pair is kept for the arrays below.
            GetDefault(device, "Lte_Bc40_Low_Channel_Downlink", 38700);
            GetDefault(device, "Lte_Bc40_Low_Channel_Uplink", 38700);
            int DL_Channel = GetDefault(device, "Lte_Bc40_Mid_Channel_Downlink", 39150);
            int UL_Channel = GetDefault(device, "Lte_Bc40_Mid_Channel_Uplink", 39150);
            GetDefault(device, "Lte_Bc40_High_Channel_Downlink", 39600);
            GetDefault(device, "Lte_Bc40_High_Channel_Uplink", 39600);

            // Because this is a fresh object, any property not set below, such as
            // EnableCalibration, keeps the constructor's value rather than one set by an earlier
            // call.
            this.parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC40;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            // Cell 1 matches the band 40 calibration settings; the band 39 terminate settings use
            // cell 0.
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Convert.ToUInt16 throws OverflowException for a configured channel outside 0 to
            // 65535.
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
            // EstablishConnection Yes with TerminateConnection No is the reverse of the band 39
            // terminate settings.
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
            parameters.UplinkActiveResourceBlockStartIndexes = new int[]
            {
                0,
            };
            parameters.UplinkBandwidths = new LteBandwidth[]
            {
                LteBandwidth.Bw10MHz,
             };
            // The single uplink entry pairs with the one bandwidth, modulation, expected power,
            // start index and block count set around it.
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
            

            
        }




    }
}
