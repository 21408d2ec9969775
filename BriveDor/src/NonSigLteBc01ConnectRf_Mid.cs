/*
 * Builds the settings for a BC01 FDD non-signalling step on the mid channel. The step connects and
 * measures nothing. Each channel number is read per device through GetDefault, and the literal is
 * used when the device has no override. The method then replaces the inherited parameters field
 * with a new object and fills it, so no value from an earlier call or from the base class carries
 * over.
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
    /// Brings up the BC01 FDD link on the mid channel. It only connects and measures nothing.
    /// </summary>
    public class NonSigLteBc01ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region LTE BC01
            // BC01 uplink defaults are the downlink channel plus 18000, for example 300 becomes
            // 18300. An override of one direction does not update the other.
            int bc01LowDl = GetDefault(device, "Lte_Bc01_Low_Channel_Downlink", 50);
            // Low and high channels are read here too, but only the mid pair, 300 and 18300 by
            // default, is written into the channel arrays below.
            int bc01LowUl = GetDefault(device, "Lte_Bc01_Low_Channel_Uplink", 18050);
            int bc01MidDl = GetDefault(device, "Lte_Bc01_Mid_Channel_Downlink", 300);
            int bc01MidUl = GetDefault(device, "Lte_Bc01_Mid_Channel_Uplink", 18300);
            int bc01MaxDl = GetDefault(device, "Lte_Bc01_High_Channel_Downlink", 550);
            int bc01MaxUl = GetDefault(device, "Lte_Bc01_High_Channel_Uplink", 18550);
            #endregion

            // A new object is created on every call. Any setting not assigned below keeps the
            // default of the new object, not a value from the base class.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC1;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Downlink and uplink each hold one channel, so index 0 of both arrays must refer to
            // the same mid pair.
            parameters.DownlinkChannels = new ushort[1];
            // Convert.ToUInt16 throws OverflowException for an override that is negative or above
            // 65535, so a bad device value stops here instead of being truncated.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(bc01MidDl);
            // This -65 level applies to the connection, which EstablishConnection below turns on.
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection is Yes and TerminateConnection stays No, so the link stays up
            // for the tests that run after this one.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Every Measure flag is No, so this step sets no measure process or spec.
            // EvaluateAndLogResults is still Yes.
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
            // SignalType is Fdd. The TDD-only settings that follow, the special subframe and the
            // uplink/downlink configuration, are still set to fill the object.
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(bc01MidUl);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            // The expected uplink power of 23 goes with power control On, the same pair the BC41
            // mid terminate step uses.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            // Fifty resource blocks starting at index 0 fill the 10 MHz uplink bandwidth set
            // above.
            parameters.UplinkTotalActiveResourceBlocksArray[0] =
                Convert.ToInt32(50);
            // EnableCalibration is never assigned in this method, so it keeps the new object's
            // default.
            parameters.VfsConfigFile = "";
        }

    }
}
