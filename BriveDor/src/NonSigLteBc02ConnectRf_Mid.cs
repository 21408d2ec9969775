/*
 * Sets up a non-signaling LTE step that establishes the connection on the Bc02 mid channel pair
 * and measures nothing. Lte_Set_Parameters reads the six Bc02 channel keys, builds a new parameter
 * object and puts only the mid downlink and uplink channels into single-element arrays.
 * EstablishConnection is Yes and TerminateConnection is No, so the connection stays open after
 * this step.
 */
using System;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Overrides only Lte_Set_Parameters; everything else comes from NonSigLteBc04MidConnectRf.
    /// </summary>
    public class NonSigLteBc02ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        /// <summary>
        /// Each call replaces parameters with a new object, so the values set here are the only
        /// ones assigned on it.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {

            // Get Channel
            #region Channel Frequencies
            int dlLow = GetDefault(device, "Lte_Bc02_Low_Channel_Downlink", 650);
            int ulLow = GetDefault(device, "Lte_Bc02_Low_Channel_Uplink", 18650);
            // The mid pair defaults to 900 / 18900, the same keys and values as the Bc02
            // calibration setup.
            int dlMid = GetDefault(device, "Lte_Bc02_Mid_Channel_Downlink", 900);
            int ulMid = GetDefault(device, "Lte_Bc02_Mid_Channel_Uplink", 18900);
            int dlHigh = GetDefault(device, "Lte_Bc02_High_Channel_Downlink", 1150);
            int ulHigh = GetDefault(device, "Lte_Bc02_High_Channel_Uplink", 19150);
            #endregion

            parameters = new QualcommLteNonsignalingParameters();
	        parameters.Band = (RfBand) 16;
	        parameters.Bler95PctConfidenceState = OnOffState.Off;
	        parameters.BlerBlocksToMeasure = 700;
	        parameters.CaSccBand = RfBand.NONE;
	        parameters.CaSccDownlinkChannel = 65535;
	        parameters.CellId = 0;
	        parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
	        // One channel per direction, paired by index 0. Convert.ToUInt16 throws
	        // OverflowException for values outside 0 to 65535.
	        parameters.DownlinkChannels = new ushort[1];
	        parameters.DownlinkChannels[0] = Convert.ToUInt16(dlMid);
	        parameters.DownlinkPowerForConnection = -65.0;
	        parameters.DownlinkPowersForMeasurements = new double[1];
	        // A fixed −85.0, while −65.0 is the level given for the connection itself.
	        parameters.DownlinkPowersForMeasurements[0] = -85.0;
	        parameters.EnableVfs = YesNoParameter.No;
	        // Yes here, with every Measure flag No, so this step only sets up the link.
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
	        parameters.SignalType = (SignalType) 7;
	        parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration) 4;
	        // No, so the connection is left open when this step ends.
	        parameters.TerminateConnection = YesNoParameter.No;
	        parameters.TransmitterPath = TransmitterPath.Tx0;
	        parameters.TriggerCurrent = 400.0;
	        parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
	        parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
	        parameters.UplinkBandwidths = new LteBandwidth[1];
	        parameters.UplinkBandwidths[0] = (LteBandwidth) 10;
	        parameters.UplinkChannels = new ushort[1];
	        parameters.UplinkChannels[0] = Convert.ToUInt16(ulMid);
	        parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration) 1;
	        parameters.UplinkExpectedPowers = new double[1];
	        parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0);
	        parameters.UplinkModulations = new LteModulation[1];
	        parameters.UplinkModulations[0] = (LteModulation) 1;
	        // Power control is On at an expected 23.0 over 50 resource blocks starting at index 0.
	        parameters.UplinkPowerControlState = OnOffState.On;
	        parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
	        parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
	        parameters.VfsConfigFile = "";
        }
    }
}
