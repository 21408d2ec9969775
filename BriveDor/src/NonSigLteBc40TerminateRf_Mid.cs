/*
 * Builds the settings for the band 40 LTE TDD non-signaling step that ends the connection on the
 * mid channel. Only the mid channel pair goes into the channel arrays, and no measurement is
 * switched on. TerminateConnection is Yes, EstablishConnection is No and EnableCalibration is Yes.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    public class NonSigLteBc40TerminateRf_Mid : NonSigLteBc38TerminateRf_Mid
    {
        #region Overrides
		/// <summary>
		/// Overrides... 
		/// </summary>
		/// <param name="device"></param>
		protected override void Lte_Set_Parameters(IDevice device)
		{
			// Low and high channels are read with the same names and fallbacks as in the other
			// band 40 tests. Only the mid pair, 39150 by fallback, is placed in the arrays below.
			int lowDownlinkChannel     = GetDefault(device, "Lte_Bc40_Low_Channel_Downlink",  38700);   
			int lowUplinkChannel       = GetDefault(device, "Lte_Bc40_Low_Channel_Uplink",    38700);
			int midDownlinkChannel     = GetDefault(device, "Lte_Bc40_Mid_Channel_Downlink",  39150);   
			int midUplinkChannel       = GetDefault(device, "Lte_Bc40_Mid_Channel_Uplink",    39150);
			int highDownlinkChannel    = GetDefault(device, "Lte_Bc40_High_Channel_Downlink", 39600);   
			int highUplinkChannel      = GetDefault(device, "Lte_Bc40_High_Channel_Uplink",   39600);

			// Set parameters.
			parameters = new QualcommLteNonsignalingParameters();

			//Band and channel parameters
            parameters.Band = RfBand.LTE_BC40;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            // CellId is 0 here, while the other band 40 tests in this set use 1.
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(midDownlinkChannel) };
            parameters.DownlinkPowerForConnection = -65;

            parameters.DownlinkPowersForMeasurements = new double[1];
            // A single fixed downlink level of -85 is used, unlike the sensitivity test, which
            // reads its level by name.
            parameters.DownlinkPowersForMeasurements[0] = -85;

            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // Every Measure flag in this block is No.
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.No;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            // TerminateConnection is Yes and EstablishConnection No, the reverse of the band 41
            // connect step.
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(midUplinkChannel) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            // EnableCalibration is Yes here, while the band 40 open-loop and sensitivity tests set
            // it to No.
            parameters.EnableCalibration = YesNoParameter.Yes;

		}
        #endregion
    }
}
