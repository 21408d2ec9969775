/*
 * Builds the parameter set for a step that ends an LTE band 41 TDD non-signaling session on the
 * mid channel, overriding Lte_Set_Parameters of the BC38 terminate parent. All six channel keys
 * are read through GetDefault, but only the mid pair goes into single-entry channel arrays. Every
 * Measure flag is No and TerminateConnection is Yes. No measurement processes or specs are set on
 * the new object.
 */
using SignalType = ZendaZa.SignalType;
using System;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using IDevice = ZendaZa.IDevice;
using MeasureCriteria = MeasureProcessing.MeasureCriteria;
using MeasureProcessParameters = MeasureProcessing.MeasureProcessParameters;
using MeasureReturnType = MeasureProcessing.MeasureReturnType;
using MeasLoggingHandler = MeasureProcessing.MeasLoggingHandler;

namespace BriveDor
{
    /// <summary>
    /// Overrides only Lte_Set_Parameters; other members come from NonSigLteBc38TerminateRf_Mid.
    /// </summary>
    public class NonSigLteBc41TerminateRf_Mid : NonSigLteBc38TerminateRf_Mid
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region LTE BC41
            // The keys and fallbacks match the BC41 receiver-sensitivity step, so a device
            // override of a mid channel applies to both steps.
            int bc41LowDl = GetDefault(device, "Lte_Bc41_Low_Channel_Downlink", 40290);
            int bc41LowUl = GetDefault(device, "Lte_Bc41_Low_Channel_Uplink", 40290);
            int bc41MidDl = GetDefault(device, "Lte_Bc41_Mid_Channel_Downlink", 40620);
            int bc41MidUl = GetDefault(device, "Lte_Bc41_Mid_Channel_Uplink", 40620);
            int bc41MaxDl = GetDefault(device, "Lte_Bc41_High_Channel_Downlink", 41190);
            int bc41MaxUl = GetDefault(device, "Lte_Bc41_High_Channel_Uplink", 41190);
            #endregion

            // A new object replaces the field, so no value from its previous contents carries
            // over.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC41;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC"; //only mid channel
            // One-element arrays hold only the mid channel. The default of 40620 fits a ushort;
            // Convert.ToUInt16 throws for values outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(bc41MidDl);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // The measurement level is fixed at -85 here rather than read from a device key.
            parameters.DownlinkPowersForMeasurements[0] = -85;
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
            // This is the only one of the three steps with TerminateConnection set to Yes;
            // EstablishConnection stays No.
            parameters.TerminateConnection = YesNoParameter.Yes;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(bc41MidUl);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] =
                Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            // Calibration is Yes here, while the BC41 receiver-sensitivity step sets it to No.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }

    }
}
