/*
 * Builds the band 17 mid-channel settings for a non-signalling LTE RF step whose flow is inherited
 * from NonSigLteBc04TerminateRf. The one override, Lte_Set_Parameters, reads the mid downlink and
 * uplink channel numbers through GetDefault. It then replaces the inherited parameters field with
 * a newly built QualcommLteNonsignalingParameters object. Every Measure flag and
 * EstablishConnection are No, while TerminateConnection is Yes.
 */
using System;








using ZendaZa;



////NonSig Parameters include
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    //***************************************************************
    //Bc17 T_MID
    //***************************************************************
    public class NonSigLteBc17TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        /// <summary>
        /// Replaces parameters with a new object on every call, so values set on any earlier
        /// parameters object do not carry over.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The literal after each key is the fallback handed to GetDefault for this device:
            // 5790 for downlink and 23790 for uplink.
            int Lte_B17_M_DLCh = GetDefault(device, "Lte_Bc17_Mid_Channel_Downlink", 5790);
            int Lte_B17_M_ULCh = GetDefault(device, "Lte_Bc17_Mid_Channel_Uplink", 23790);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC17;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            // 65535 (RfBand.NONE) is the largest ushort value and is used as the no-carrier-aggregation marker
            // for both the band and the channel.
            parameters.CaSccBand = RfBand.NONE;//UNKNOWN_BAND_INDICATOR
            parameters.CaSccDownlinkChannel = 65535;//UNKNOWN_CHANNEL_INDICATOR;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException if the channel number obtained is negative
            // or above 65535, so an out-of-range configured value makes this method fail here.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(Lte_B17_M_DLCh) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection No paired with TerminateConnection Yes is the reverse of the
            // band 20 connect classes, which establish and do not terminate.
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
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(Lte_B17_M_ULCh) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The uplink is a single 10 MHz QPSK carrier of 50 resource blocks starting at block
            // 0, with expected power 23. Each array holds one entry, as does the single uplink
            // channel.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    }
}
