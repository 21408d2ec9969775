/*
 * Sets the Band 38 TDD parameters for a connection step on a single mid channel, overriding
 * Lte_Set_Parameters from NonSigLteBc04MidConnectRf. A new QualcommLteNonsignalingParameters
 * object replaces the parameters field and is filled with the same base values as the other Band
 * 38 variants, except that EstablishConnection is Yes and every Measure flag is No. Both channel
 * arrays and all uplink arrays hold one entry, and no measure process or TestSpec limit is
 * attached.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using static testapplication.Testapplication;
using testapplication;

namespace BriveDor
{
    /// <summary>
    ///  LTE Band 38 TDD
    /// </summary>
    public class NonSigLteBc38ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        /// <summary>
        /// All default non-signaling parameter values are set in this function.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            GetDefault(device, "Lte_Bc38_Low_Channel_Downlink", 37800);
            GetDefault(device, "Lte_Bc38_Low_Channel_Uplink", 37800);
            // Only the mid lookups are stored; their keys and defaults match the other Band 38
            // variants, so one override of Lte_Bc38_Mid_Channel_Downlink or
            // Lte_Bc38_Mid_Channel_Uplink moves the channel for all of them.
            int DownlinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Downlink", 38000);
            int UplinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Uplink", 38000);
            GetDefault(device, "Lte_Bc38_High_Channel_Downlink", 38200);
            GetDefault(device, "Lte_Bc38_High_Channel_Uplink", 38200);

            parameters = new QualcommLteNonsignalingParameters();

            //Test Parameters
            parameters.Band = RfBand.LTE_BC38;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // One entry here and in UplinkChannels below; Convert.ToUInt16 throws
            // OverflowException if the looked-up value lies outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(DownlinkChannel) };
            parameters.DownlinkPowerForConnection = -65.0;
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            // Yes only in this variant; the calibration, open-loop and Tx quality variants for
            // this band all set No.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // Every Measure flag in this method is No, and no measure process or spec array is
            // assigned here.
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
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(UplinkChannel) };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected power 23.0, QPSK, power control On and 50 resource blocks match the
            // calibration and Tx quality variants; each array has length one to pair with the
            // single uplink channel.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
        }//end Lte_Set_Parameters()
    }//end class NonSigLteBc38ConnectRf_Mid
}
