/*
 * Builds the non-signaling LTE settings for an open-loop transmit power and RSSI test by
 * overriding Lte_Set_Parameters. The method reads six channel numbers through GetDefault and fills
 * a new QualcommLteNonsignalingParameters object, which it stores in the inherited parameters
 * field. It then attaches two measurement processes and two fifteen-entry limit tables, one for
 * RSSI and one for transmit power. Limits come from GetUSL and GetLSL under keys named after the
 * same power levels set in the downlink and expected-power arrays.
 */
using SignalType = ZendaZa.SignalType;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Windows.Forms;

namespace BriveDor
{
	/// <summary>
	/// Only Lte_Set_Parameters is overridden; everything else comes from
	/// NonSigLteBc04OpenLoopMidRf.
	/// </summary>
	public class NonSigLteBc01OpenLoopRf : NonSigLteBc04OpenLoopMidRf
	{
		/// <summary>
		/// Each call builds a new parameters object and drops the old one, so anything set on
		/// parameters before this runs does not survive.
		/// </summary>
		protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
		{
			// The numbers passed with each key pair up so that every uplink value is its downlink
			// value plus 18000, for example 50 and 18050, 300 and 18300, 550 and 18550. Changing
			// one side alone breaks that pattern.
			int low_DL = GetDefault(device, "Lte_Bc01_Low_Channel_Downlink", 50);
			int low_UL = GetDefault(device, "Lte_Bc01_Low_Channel_Uplink", 18050);
			int mid_DL = GetDefault(device, "Lte_Bc01_Mid_Channel_Downlink", 300);
			int mid_UL = GetDefault(device, "Lte_Bc01_Mid_Channel_Uplink", 18300);
			int high_DL = GetDefault(device, "Lte_Bc01_High_Channel_Downlink", 550);
			int high_UL = GetDefault(device, "Lte_Bc01_High_Channel_Uplink", 18550);

			parameters = new QualcommLteNonsignalingParameters();
			parameters.Band = (RfBand)15;
			parameters.Bler95PctConfidenceState = OnOffState.Off;
			parameters.BlerBlocksToMeasure = 700;
			parameters.CaSccBand = RfBand.NONE;
			parameters.CaSccDownlinkChannel = 65535;
			parameters.CellId = 0;
			parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
			// Channels are stored in the order mid, low, high, not in ascending order. The uplink
			// array uses the same order, so index 0 of both holds the mid pair. Convert.ToUInt16
			// throws OverflowException for values below 0 or above 65535, so a device value
			// outside that range stops the setup here.
			parameters.DownlinkChannels = new ushort[3];
			parameters.DownlinkChannels[0] = Convert.ToUInt16(mid_DL);
			parameters.DownlinkChannels[1] = Convert.ToUInt16(low_DL);
			parameters.DownlinkChannels[2] = Convert.ToUInt16(high_DL);
			parameters.DownlinkPowerForConnection = -65;
			// The five downlink levels match the RSSI spec keys below by index: -70 goes with
			// LTE_RSSI_-70 in RssiSpec[0], and so on up to -28 in RssiSpec[4].
			parameters.DownlinkPowersForMeasurements = new double[5];
			parameters.DownlinkPowersForMeasurements[0] = -70;
			parameters.DownlinkPowersForMeasurements[1] = -57;
			parameters.DownlinkPowersForMeasurements[2] = -50;
			parameters.DownlinkPowersForMeasurements[3] = -38;
			parameters.DownlinkPowersForMeasurements[4] = -28;
			parameters.EnableVfs = YesNoParameter.No;
			parameters.EstablishConnection = YesNoParameter.No;
			parameters.EvaluateAndLogResults = YesNoParameter.Yes;
			parameters.MeasureAclr = YesNoParameter.No;
			parameters.MeasureBler = YesNoParameter.No;
			parameters.MeasureEvm = YesNoParameter.No;
			parameters.MeasureFreqError = YesNoParameter.No;
			parameters.MeasureIqOriginOffset = YesNoParameter.No;
			// Only RSSI and transmit power are switched on. Accordingly, only RssiMeasureProcess,
			// TxPowerMeasureProcess and their two spec arrays are filled in further down.
			parameters.MeasureRssi = YesNoParameter.Yes;
			parameters.MeasureSpectrumFlatness = YesNoParameter.No;
			parameters.MeasureThroughput = YesNoParameter.No;
			parameters.MeasureTxCurrent = YesNoParameter.No;
			parameters.MeasureTxPower = YesNoParameter.Yes;
			parameters.ReceiverPath = ReceiverPath.Main;
			parameters.SignalType = (SignalType)7;
			parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration)4;
			parameters.TerminateConnection = YesNoParameter.No;
			parameters.TransmitterPath = TransmitterPath.Tx0;
			parameters.TriggerCurrent = 400;
			// The five uplink arrays have the same length as DownlinkPowersForMeasurements. Their
			// entries are all alike (start index 0, bandwidth cast from 10, modulation cast from 1
			// and 50 resource blocks), except for the expected power.
			parameters.UplinkActiveResourceBlockStartIndexes = new int[5];
			parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
			parameters.UplinkActiveResourceBlockStartIndexes[1] = 0;
			parameters.UplinkActiveResourceBlockStartIndexes[2] = 0;
			parameters.UplinkActiveResourceBlockStartIndexes[3] = 0;
			parameters.UplinkActiveResourceBlockStartIndexes[4] = 0;
			parameters.UplinkBandwidths = new LteBandwidth[5];
			parameters.UplinkBandwidths[0] = (LteBandwidth)10;
			parameters.UplinkBandwidths[1] = (LteBandwidth)10;
			parameters.UplinkBandwidths[2] = (LteBandwidth)10;
			parameters.UplinkBandwidths[3] = (LteBandwidth)10;
			parameters.UplinkBandwidths[4] = (LteBandwidth)10;
			parameters.UplinkChannels = new ushort[3];
			parameters.UplinkChannels[0] = Convert.ToUInt16(mid_UL);
			parameters.UplinkChannels[1] = Convert.ToUInt16(low_UL);
			parameters.UplinkChannels[2] = Convert.ToUInt16(high_UL);
			parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration)1;
			// Expected powers step down through 20.5, 10, 5, -10 and -20, the same order as the
			// LTE_OPEN_LOOP_POWER keys used for TxPowerSpec entries 0 to 4.
			parameters.UplinkExpectedPowers = new double[5];
			parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.50);
			parameters.UplinkExpectedPowers[1] = Convert.ToDouble(10);
			parameters.UplinkExpectedPowers[2] = Convert.ToDouble(5);
			parameters.UplinkExpectedPowers[3] = Convert.ToDouble(-10);
			parameters.UplinkExpectedPowers[4] = Convert.ToDouble(-20);
			parameters.UplinkModulations = new LteModulation[5];
			parameters.UplinkModulations[0] = (LteModulation)1;
			parameters.UplinkModulations[1] = (LteModulation)1;
			parameters.UplinkModulations[2] = (LteModulation)1;
			parameters.UplinkModulations[3] = (LteModulation)1;
			parameters.UplinkModulations[4] = (LteModulation)1;
			parameters.UplinkPowerControlState = OnOffState.Off;
			parameters.UplinkTotalActiveResourceBlocksArray = new int[5];
			parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
			parameters.UplinkTotalActiveResourceBlocksArray[1] = Convert.ToInt32(50);
			parameters.UplinkTotalActiveResourceBlocksArray[2] = Convert.ToInt32(50);
			parameters.UplinkTotalActiveResourceBlocksArray[3] = Convert.ToInt32(50);
			parameters.UplinkTotalActiveResourceBlocksArray[4] = Convert.ToInt32(50);
			parameters.VfsConfigFile = "";
			parameters.EnableCalibration = YesNoParameter.No;

            // Measurement processes
            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();

            // Average TxPower measure process.
            txPowerMeasureProcess.HighLimit = 40.0;
            txPowerMeasureProcess.LowLimit = -70.0;
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 5.0;
            // Average RSSI measure process.
            rssiMeasureProcess.HighLimit = -10.0;
            rssiMeasureProcess.LowLimit = -110.0;
            rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasureProcess.Timeout = 5.0;

            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            // Each TestSpec takes its two bounds from GetUSL and then GetLSL under a key named
            // after one downlink power level, so these limits come from device lookups rather than
            // from constants in this file.
            TestSpec ol_rxpower_36000_100Spec = new TestSpec();
            TestSpec ol_rxpower_36000_200Spec = new TestSpec();
            TestSpec ol_rxpower_36000_400Spec = new TestSpec();
            TestSpec ol_rxpower_36000_800Spec = new TestSpec();
            TestSpec ol_rxpower_36000_1400Spec = new TestSpec();
            ol_rxpower_36000_100Spec.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            ol_rxpower_36000_200Spec.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            ol_rxpower_36000_400Spec.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            ol_rxpower_36000_800Spec.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            ol_rxpower_36000_1400Spec.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // Fifteen entries equals three channels times five power levels. Entries 0–4, 5–9 and
            // 10–14 repeat the same five specs, so entry i holds the spec for power index i mod 5;
            // for example, entry 12 is the LTE_RSSI_-50 spec. The same TestSpec instances are
            // shared by all three groups, so changing one changes it for every channel.
            parameters.RssiSpec = new TestSpec[15];
            parameters.RssiSpec[0] = ol_rxpower_36000_100Spec;
            parameters.RssiSpec[1] = ol_rxpower_36000_200Spec;
            parameters.RssiSpec[2] = ol_rxpower_36000_400Spec;
            parameters.RssiSpec[3] = ol_rxpower_36000_800Spec;
            parameters.RssiSpec[4] = ol_rxpower_36000_1400Spec;
            parameters.RssiSpec[5] = ol_rxpower_36000_100Spec;
            parameters.RssiSpec[6] = ol_rxpower_36000_200Spec;
            parameters.RssiSpec[7] = ol_rxpower_36000_400Spec;
            parameters.RssiSpec[8] = ol_rxpower_36000_800Spec;
            parameters.RssiSpec[9] = ol_rxpower_36000_1400Spec;
            parameters.RssiSpec[10] = ol_rxpower_36000_100Spec;
            parameters.RssiSpec[11] = ol_rxpower_36000_200Spec;
            parameters.RssiSpec[12] = ol_rxpower_36000_400Spec;
            parameters.RssiSpec[13] = ol_rxpower_36000_800Spec;
            parameters.RssiSpec[14] = ol_rxpower_36000_1400Spec;

            TestSpec ol_txpower_20_5dBmSpec = new TestSpec();
            TestSpec ol_txpower_10_0dBmSpec = new TestSpec();
            TestSpec ol_txpower_5_0dBmSpec = new TestSpec();
            TestSpec ol_txpower_minus10_0dBmSpec = new TestSpec();
            TestSpec ol_txpower_minus20_0dBmSpec = new TestSpec();
            ol_txpower_20_5dBmSpec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            ol_txpower_10_0dBmSpec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            ol_txpower_5_0dBmSpec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            ol_txpower_minus10_0dBmSpec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            ol_txpower_minus20_0dBmSpec.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            // This uses the same layout as RssiSpec: entry i holds the spec for expected power
            // index i mod 5, so entry 8 is the -10dBm spec, and each spec object is shared by
            // three entries.
            parameters.TxPowerSpec = new TestSpec[15];
            parameters.TxPowerSpec[0] = ol_txpower_20_5dBmSpec;
            parameters.TxPowerSpec[1] = ol_txpower_10_0dBmSpec;
            parameters.TxPowerSpec[2] = ol_txpower_5_0dBmSpec;
            parameters.TxPowerSpec[3] = ol_txpower_minus10_0dBmSpec;
            parameters.TxPowerSpec[4] = ol_txpower_minus20_0dBmSpec;
            parameters.TxPowerSpec[5] = ol_txpower_20_5dBmSpec;
            parameters.TxPowerSpec[6] = ol_txpower_10_0dBmSpec;
            parameters.TxPowerSpec[7] = ol_txpower_5_0dBmSpec;
            parameters.TxPowerSpec[8] = ol_txpower_minus10_0dBmSpec;
            parameters.TxPowerSpec[9] = ol_txpower_minus20_0dBmSpec;
            parameters.TxPowerSpec[10] = ol_txpower_20_5dBmSpec;
            parameters.TxPowerSpec[11] = ol_txpower_10_0dBmSpec;
            parameters.TxPowerSpec[12] = ol_txpower_5_0dBmSpec;
            parameters.TxPowerSpec[13] = ol_txpower_minus10_0dBmSpec;
            parameters.TxPowerSpec[14] = ol_txpower_minus20_0dBmSpec;
        }
	}
}
