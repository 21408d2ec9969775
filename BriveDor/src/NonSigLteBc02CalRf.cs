/*
 * Configures a non-signaling LTE step that measures Tx power and RSSI on three channel pairs, with
 * calibration enabled. Lte_Set_Parameters reads the six channel numbers, builds a new parameters
 * object and fills the radio configuration. It then overwrites several of those values in a later
 * block, so the order of assignment decides the final state. Finally it attaches measure-process
 * settings and TestSpec windows for open-loop power, RSSI, frequency error and EVM.
 */
using System;
using ZendaZa;
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Overrides only Lte_Set_Parameters; everything else comes from NonSigLteBc04CalRf.
    /// </summary>
    public class NonSigLteBc02CalRf : NonSigLteBc04CalRf
    {
        /// <summary>
        /// Each call assigns a new parameters object. Within the call, the later assignments to the
        /// same property are the ones left in place.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            #region Channel Frequencies
            // Uplink defaults are downlink defaults plus 18000: 650 gives 18650, 900 gives 18900
            // and 1150 gives 19150.
            int dlLow = GetDefault(device, "Lte_Bc02_Low_Channel_Downlink", 650);
            int ulLow = GetDefault(device, "Lte_Bc02_Low_Channel_Uplink", 18650);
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

	        // Channels are stored mid, low, high, in the same index order as UplinkChannels at
	        // 315. Index 0 is 900 / 18900 by default. Convert.ToUInt16 throws OverflowException
	        // for values outside 0 to 65535.
	        parameters.DownlinkChannels = new ushort[3];
	        parameters.DownlinkChannels[0] = Convert.ToUInt16(dlMid);
	        parameters.DownlinkChannels[1] = Convert.ToUInt16(dlLow);
	        parameters.DownlinkChannels[2] = Convert.ToUInt16(dlHigh);

	        parameters.DownlinkPowerForConnection = -65.0;
	        parameters.DownlinkPowersForMeasurements = new double[1];
	        parameters.DownlinkPowersForMeasurements[0] = -70.0;
	        parameters.EnableVfs = YesNoParameter.No;
	        parameters.EstablishConnection = YesNoParameter.No;
	        parameters.EvaluateAndLogResults = YesNoParameter.Yes;
	        parameters.MeasureAclr = YesNoParameter.No;
	        parameters.MeasureBler = YesNoParameter.No;
	        parameters.MeasureEvm = YesNoParameter.No;
	        parameters.MeasureFreqError = YesNoParameter.No;
	        parameters.MeasureIqOriginOffset = YesNoParameter.No;
	        // RSSI and Tx power are the only measurements switched on.
	        parameters.MeasureRssi = YesNoParameter.Yes;
	        parameters.MeasureSpectrumFlatness = YesNoParameter.No;
	        parameters.MeasureThroughput = YesNoParameter.No;
	        parameters.MeasureTxCurrent = YesNoParameter.No;
	        parameters.MeasureTxPower = YesNoParameter.Yes;
	        parameters.ReceiverPath = ReceiverPath.Main;
	        parameters.SignalType = (SignalType) 7;
	        parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration) 4;
	        parameters.TerminateConnection = YesNoParameter.No;
	        parameters.TransmitterPath = TransmitterPath.Tx0;
	        parameters.TriggerCurrent = 400.0;
	        parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
	        parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
	        parameters.UplinkBandwidths = new LteBandwidth[1];
	        parameters.UplinkBandwidths[0] = (LteBandwidth) 10;

	        parameters.UplinkChannels = new ushort[3];
	        parameters.UplinkChannels[0] = Convert.ToUInt16(ulMid);
	        parameters.UplinkChannels[1] = Convert.ToUInt16(ulLow);
	        parameters.UplinkChannels[2] = Convert.ToUInt16(ulHigh);

	        parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration) 1;

	        parameters.UplinkExpectedPowers = new double[1];
	        // The value 20.5 is replaced by 23.0 in the override block below.
	        parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.5);

	        parameters.UplinkModulations = new LteModulation[1];
	        parameters.UplinkModulations[0] = (LteModulation) 1;
	        // Off is replaced by On in the override block below.
	        parameters.UplinkPowerControlState = OnOffState.Off;
	        parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
	        parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
	        parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            // Override for final result (test after calibration)
	        parameters.DownlinkPowersForMeasurements[0] = -70.0;
	        // These writes must stay after the first assignments. If they move above them, the
	        // object ends with 20.5 expected power and power control Off.
	        parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23.0);
	        parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
	        parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
	        parameters.UplinkPowerControlState = OnOffState.On;

            // The process is named OPEN_LOOP_POWER rather than TX_POWER. Its range runs from −70
            // to 40, with three readings within a 0.3 delta and a timeout of 5.
            MeasureProcessParameters txPowerMeasureProcess= new MeasureProcessParameters();
            txPowerMeasureProcess.HighLimit = 40;
            txPowerMeasureProcess.LowLimit = -70;
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = (Double)0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = (Double)0.3;
            txPowerMeasureProcess.Timeout = 5;
            txPowerMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

            MeasureProcessParameters rssiMeasureProcess = new MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = (Double)0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = (Double)1;
            rssiMeasureProcess.Timeout = 5;
            rssiMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Both processes are attached only after they are fully configured.
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            TestSpec tsrssi= new TestSpec();
            tsrssi.AddLimits(Convert.ToDouble(-67), Convert.ToDouble(-73));
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = tsrssi;

            TestSpec tspow = new TestSpec();
            // The Tx power window runs from 15 to 26, with the upper bound passed first.
            tspow.AddLimits(Convert.ToDouble(26), Convert.ToDouble(15));
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = tspow;

	        MeasureProcessParameters freqErrorProcess = new MeasureProcessParameters();
	        freqErrorProcess.MeasureCriteria = MeasureCriteria.Stable;
	        freqErrorProcess.MeasureReturnType = MeasureReturnType.Average;
	        freqErrorProcess.ProcessName = "FREQ_ERROR";
	        freqErrorProcess.ReadingsToMeetCriteria = 3;
	        // This process uses a finer resolution of 0.001 with a 0.05 stability delta and three
	        // averaged readings.
	        freqErrorProcess.Resolution = (Double)0.001;
	        freqErrorProcess.StabilityMaxDeltaAllowed = (Double)0.05;
	        freqErrorProcess.Timeout = 20;
	        freqErrorProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

	        parameters.FreqErrorMeasureProcess = freqErrorProcess;

	        TestSpec tsFreqError = new TestSpec();
	        // The frequency error window is symmetric, from −0.1 to +0.1.
	        tsFreqError.AddLimits((Double)0.1, (Double)(-0.1));
	        parameters.FreqErrorSpec = new TestSpec[1];
	        parameters.FreqErrorSpec[0] = tsFreqError;

            MeasureProcessParameters evmMeasureProcess = new MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = (Double)0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = (Double)3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;

            TestSpec tsevm= new TestSpec();
            // The EVM window runs from 0 up to 12.5.
            tsevm.AddLimits(Convert.ToDouble(12.5), Convert.ToDouble(0));
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = tsevm;
        }
    }
}
