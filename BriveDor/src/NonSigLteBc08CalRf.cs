/*
 * Builds an LTE band 8 FDD nonsignaling configuration that enables RSSI and TX power measurements
 * over three channel pairs. It neither establishes nor terminates a connection and has calibration
 * enabled. Channel numbers come from GetDefault, a new object replaces the inherited parameters
 * field, and the basic fields are set first. A later block then reassigns several uplink and power
 * values and attaches processes and limit specs for TX power, RSSI, frequency error and EVM.
 * Because that block runs last, its values are the ones in effect when the method returns.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// LTE(8) cal
    /// </summary>
    public class NonSigLteBc08CalRf : NonSigLteBc04CalRf
    {
        /// <summary>
        /// sets parameters
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The fallbacks pair each downlink channel with an uplink channel 18000 higher
            // (3500/21500, 3625/21625, 3750/21750). Configured values are not checked against that
            // pairing.
            int lowch_dl = GetDefault(device, "Lte_Bc08_Low_Channel_Downlink", 3500);
            int lowch_ul = GetDefault(device, "Lte_Bc08_Low_Channel_Uplink", 21500);
            int midch_dl = GetDefault(device, "Lte_Bc08_Mid_Channel_Downlink", 3625);
            int midch_ul = GetDefault(device, "Lte_Bc08_Mid_Channel_Uplink", 21625);
            int highch_dl = GetDefault(device, "Lte_Bc08_High_Channel_Downlink", 3750);
            int highch_ul = GetDefault(device, "Lte_Bc08_High_Channel_Uplink", 21750);
            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = RfBand.LTE_BC8;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = UInt16.MaxValue;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order here is mid, low, high, unlike the high, mid, low order of the band 7
            // sensitivity configuration. UplinkChannels below uses the same mid, low, high order,
            // so index 0 stays the mid pair and every index keeps its pair.
            parameters.DownlinkChannels = new UInt16[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(midch_dl);
			parameters.DownlinkChannels[1] = Convert.ToUInt16(lowch_dl);
			parameters.DownlinkChannels[2] = Convert.ToUInt16(highch_dl);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // RSSI and TX power are the two Measure flags set to Yes in this configuration.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
			parameters.UplinkChannels = new UInt16[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(midch_ul);
			parameters.UplinkChannels[1] = Convert.ToUInt16(lowch_ul);
			parameters.UplinkChannels[2] = Convert.ToUInt16(highch_ul);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            // The later test spec block overwrites this 20.5 with 23, so the value in effect after
            // the method returns is 23.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.5);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            // The later test spec block also overwrites this Off, setting power control to On.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            // test spec settings
			parameters.DownlinkPowersForMeasurements[0] = -70;
			// These writes index into arrays allocated above, so they must stay after those
			// allocations or they would hit a null reference. Of the five reassignments in this
			// block, only expected power (20.5 to 23) and power control (Off to On) actually
			// change a value.
			parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
			parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
			parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
			parameters.UplinkPowerControlState = OnOffState.On;

			// The TX power process is named OPEN_LOOP_POWER and, like RSSI, uses StableInSpec with
			// HighLimit 40, LowLimit -70 and a Timeout of 5. Its 0.3 stability delta is tighter
			// than the 0.4 used by the band 7 TX power process.
			MeasureProcessing.MeasureProcessParameters txPwrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
			txPwrMeasureProcess.HighLimit = 40;
			txPwrMeasureProcess.LowLimit = -70;
			txPwrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
			txPwrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			txPwrMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
			txPwrMeasureProcess.ReadingsToMeetCriteria = 3;
			txPwrMeasureProcess.Resolution = .1; // HPM 101 tenths
			txPwrMeasureProcess.StabilityMaxDeltaAllowed = .3; // HPM 102, .3 deltas in 10ths
			txPwrMeasureProcess.Timeout = 5;
			txPwrMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
			MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
			rssiMeasureProcess.HighLimit = -10;
			rssiMeasureProcess.LowLimit = -110;
			rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
			rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			rssiMeasureProcess.ProcessName = "RSSI";
			rssiMeasureProcess.ReadingsToMeetCriteria = 3;
			rssiMeasureProcess.Resolution = .1; // tenths of dbm
			rssiMeasureProcess.StabilityMaxDeltaAllowed = 1; // 1 tenths of dbm
			rssiMeasureProcess.Timeout = 5;
			rssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
			parameters.TxPowerMeasureProcess = txPwrMeasureProcess;
			parameters.RssiMeasureProcess = rssiMeasureProcess;

			// The RSSI spec of -73 to -67 sits inside the -110 to -10 window set on the RSSI
			// process above.
			TestSpec metaData_Rssi = new TestSpec();
			metaData_Rssi.AddLimits(-67, -73);
			parameters.RssiSpec = new TestSpec[1];
			parameters.RssiSpec[0] = metaData_Rssi;
			TestSpec metaData_UplinkPower = new TestSpec();
			// The TX power spec allows 15 to 26, wider than the 20 to 25 spec in the band 7
			// sensitivity configuration. As elsewhere, the larger bound is passed first.
			metaData_UplinkPower.AddLimits(26, 15);
			parameters.TxPowerSpec = new TestSpec[1];
			parameters.TxPowerSpec[0] = metaData_UplinkPower;

			// Frequency error is read at 0.001 resolution against a spec of -0.1 to 0.1, so each
			// side of the spec spans 100 resolution steps. The 0.05 stability delta is half of one
			// side.
			MeasureProcessing.MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
			freqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
			freqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			freqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
			freqErrorMeasureProcess.ReadingsToMeetCriteria = 3;
			freqErrorMeasureProcess.Resolution = .001; // ppm proc 117
			freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;  //0.05 ppm in proc 117
			freqErrorMeasureProcess.Timeout = 20;
			freqErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
			TestSpec metaData_FreqError = new TestSpec();
			metaData_FreqError.AddLimits(.1, -.1);
			parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;
			parameters.FreqErrorSpec = new TestSpec[1];
			parameters.FreqErrorSpec[0] = metaData_FreqError;
			// The EVM process and its 0 to 12.5 spec match those of the band 7 sensitivity
			// configuration.
			MeasureProcessing.MeasureProcessParameters evmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
			evmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
			evmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
			evmMeasureProcess.ProcessName = "EVM";
			evmMeasureProcess.ReadingsToMeetCriteria = 2;
			evmMeasureProcess.Resolution = .1; // tenths of dbm
			evmMeasureProcess.StabilityMaxDeltaAllowed = 3; // .3 dbm
			evmMeasureProcess.Timeout = 20;
			evmMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
			parameters.EvmMeasureProcess = evmMeasureProcess;
			TestSpec metaData_Evm = new TestSpec();
			metaData_Evm.AddLimits(12.5, 0);
			parameters.EvmSpec = new TestSpec[1];
			parameters.EvmSpec[0] = metaData_Evm;
		}
    }
}
