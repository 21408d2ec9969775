/*
 * Sets up a non-signaling LTE step on the mid channel pair only. It turns every measurement off
 * and sets TerminateConnection and EnableCalibration to Yes. It reads the same six channel keys
 * and defaults as the other Bc01 setup, then builds a new parameter object with single-element
 * channel, power, bandwidth and modulation arrays.
 */
using System;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Overrides only Lte_Set_Parameters; everything else comes from NonSigLteBc04TerminateRf.
    /// </summary>
    public class NonSigLteBc01TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        /// <summary>
        /// Creates a new parameters object on each call, so no values from an earlier call remain.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region Channel Frequencies
            // The keys and numeric defaults match the Bc01 sensitivity setup, so both read the
            // same device values. Only the mid pair (300 / 18300 by default) is placed into the
            // arrays.
            int dlLow = GetDefault(device, "Lte_Bc01_Low_Channel_Downlink", 50);
            int ulLow = GetDefault(device, "Lte_Bc01_Low_Channel_Uplink", 18050);
            int dlMid = GetDefault(device, "Lte_Bc01_Mid_Channel_Downlink", 300);
            int ulMid = GetDefault(device, "Lte_Bc01_Mid_Channel_Uplink", 18300);
            int dlHigh = GetDefault(device, "Lte_Bc01_High_Channel_Downlink", 550);
            int ulHigh = GetDefault(device, "Lte_Bc01_High_Channel_Uplink", 18550);
            #endregion

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = (RfBand) 15;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Single-element arrays: index 0 of DownlinkChannels pairs with index 0 of
            // UplinkChannels. Convert.ToUInt16 throws OverflowException for values outside 0 to
            // 65535.
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(dlMid);
            parameters.DownlinkPowerForConnection = -65.0;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // This is a fixed −85.0 and not a device lookup, unlike the measurement level in the
            // sensitivity setup.
            parameters.DownlinkPowersForMeasurements[0] = -85.0;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // Every Measure flag is No, so EvaluateAndLogResults has no measurement enabled here.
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
            // Only TerminateConnection is Yes, while EstablishConnection stays No.
            parameters.TerminateConnection = YesNoParameter.Yes;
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
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            // Calibration is enabled here even though no measurement is switched on.
            parameters.EnableCalibration = YesNoParameter.Yes;

        }
    }
}
