/*
 * Configures an LTE band 26 non-signaling step that works on the Mid channel pair only and ends
 * the connection. Lte_Set_Parameters replaces the inherited parameters object and sets every
 * Measure flag to No. TerminateConnection and EnableCalibration are set to Yes. Its class derives
 * from NonSigLteBc04TerminateRf, which supplies GetDefault and the parameters field.
 */
using SignalType = ZendaZa.SignalType;
using System;

using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
	public class NonSigLteBc26TerminateRf_Mid : NonSigLteBc04TerminateRf
	{
		/// <summary>
		/// Needs to be overridden in sub classes to fill up test specific Lte parameters.
		/// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // Channel pattern is Low,Mid,High
            int iDlLow = GetDefault(device, "Lte_Bc26_Low_Channel_Downlink", 8740);
            int iUlLow = GetDefault(device, "Lte_Bc26_Low_Channel_Uplink", 26740);
            int iDlMid = GetDefault(device, "Lte_Bc26_Mid_Channel_Downlink", 8865);
            int iUlMid = GetDefault(device, "Lte_Bc26_Mid_Channel_Uplink", 26865);
            int iDlHigh = GetDefault(device, "Lte_Bc26_High_Channel_Downlink", 8990);
            int iUlHigh = GetDefault(device, "Lte_Bc26_High_Channel_Uplink", 26990);


            // A new object replaces the base class's one; any property not assigned below keeps
            // the type default.
            parameters = new QualcommLteNonsignalingParameters();
            // Test parameter list
            parameters.Band = RfBand.LTE_BC26;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // Convert.ToUInt16 throws OverflowException for a setting outside 0 to 65535, whereas
            // the Rx sensitivity step's unchecked cast would truncate. The default here is 8865.
            parameters.DownlinkChannels = new ushort[1] { Convert.ToUInt16(iDlMid) }; //Middle

            parameters.DownlinkPowerForConnection = Convert.ToDouble(-65);
            // The measurement power is a fixed -85 rather than a device setting.
            parameters.DownlinkPowersForMeasurements = new double[1] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            // Every Measure flag in this method is No, BLER included.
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
            parameters.TerminateConnection = YesNoParameter.Yes; // TERMINATE CONNECTION ON THIS TEST
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400.0;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            // The uplink channel defaults to 26865, which is the Mid downlink default plus 18000.
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(iUlMid) };//Middle
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";

            // Calibration is enabled here, whereas the Rx sensitivity configuration turns it off.
            parameters.EnableCalibration = YesNoParameter.Yes;
		}
	}
}
