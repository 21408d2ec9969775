/*
 * Configures the BC39 calibration step and overrides the BC38 calibration class. It uses three
 * channel pairs from GetDefault, TDD at 10 MHz with 50 uplink blocks, and measures TX power and
 * RSSI with calibration enabled. Several arrays are allocated in the main block but filled only in
 * a later block, together with uplink power control and the downlink power read from a band-named
 * key. Both blocks have to stay in step. Measurement processes and limit specs for TX power, RSSI,
 * frequency error and EVM are then attached to the same parameters object.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using MeasureProcessing;

namespace BriveDor
{
    public partial class NonSigLteBc39CalRf : NonSigLteBc38CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The fallbacks are 38300, 38450 and 38600 for low, mid and high, and they are the
            // same for downlink and uplink as TDD requires.
            int lteBc39LowChannelDownlink  = GetDefault(device, "Lte_Bc39_Low_Channel_Downlink" , 38300);
            int lteBc39LowChannelUplink    = GetDefault(device, "Lte_Bc39_Low_Channel_Uplink"   , 38300);
            int lteBc39MidChannelDownlink  = GetDefault(device, "Lte_Bc39_Mid_Channel_Downlink" , 38450);
            int lteBc39MidChannelUplink    = GetDefault(device, "Lte_Bc39_Mid_Channel_Uplink"   , 38450);
            int lteBc39HighChannelDownlink = GetDefault(device, "Lte_Bc39_High_Channel_Downlink", 38600);
            int lteBc39HighChannelUplink   = GetDefault(device, "Lte_Bc39_High_Channel_Uplink"  , 38600);
            //
            // Parameters Test Name CalibrationRF_BC39
            //

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC39;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // The order here is mid, low, high, not the high, mid, low used in the BC38
            // receive-sensitivity step, so index 0 is the mid channel. The uplink array below uses
            // the same order, and Convert.ToUInt16 throws OverflowException for a value outside 0
            // to 65535.
            parameters.DownlinkChannels = new UInt16[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(lteBc39MidChannelDownlink);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(lteBc39LowChannelDownlink);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(lteBc39HighChannelDownlink);
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            // This -85 is replaced after the block by the value read for the
            // _DownlinkPowerForRxCalibration key, whose fallback is also -85.
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // RSSI and TX power are the only Measure flags set to Yes. Frequency error and EVM
            // still get processes and specs below.
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new UInt16[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(lteBc39MidChannelUplink);
            parameters.UplinkChannels[1] = Convert.ToUInt16(lteBc39LowChannelUplink);
            parameters.UplinkChannels[2] = Convert.ToUInt16(lteBc39HighChannelUplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // These two arrays are allocated with zero entries, and they get 23 and 50 only after
            // this block. Code placed between the two points sees zeros.
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            // For LTE_BC39 the key reads LTE_BC39_DownlinkPowerForRxCalibration. The value
            // replaces the -85 stored at index 0 earlier.
            double bc39RxCalDownlinkPower = GetDefault(device, parameters.Band.ToString() + "_DownlinkPowerForRxCalibration", -85);
            parameters.DownlinkPowersForMeasurements[0] = bc39RxCalDownlinkPower;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            // Uplink power control is set only here, after the main block.
            parameters.UplinkPowerControlState = OnOffState.On;

            //
            // Measurements: TX_POWER
            //
            MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessParameters();
            // Compared with the BC38 receive-sensitivity TX power process, this one is named
            // OPEN_LOOP_POWER, carries a -70 to 40 window, and uses a tighter 0.3 delta allowance
            // and a timeout of 5.
            txPowerMeasureProcess.HighLimit = 40;
            txPowerMeasureProcess.LowLimit = -70;
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.3;
            txPowerMeasureProcess.Timeout = 5;
            txPowerMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);


            MeasureProcessParameters rssiMeasureProcess = new MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10;
            rssiMeasureProcess.LowLimit = -110;
            // RSSI here uses plain Stable rather than the StableInSpec of the receive-sensitivity
            // step, with the same -110 to -10 window and the same -73 to -67 spec.
            rssiMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            rssiMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1;
            rssiMeasureProcess.Timeout = 5;
            rssiMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Both processes are built first and then attached together. The properties hold
            // references to these objects.
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            parameters.RssiMeasureProcess = rssiMeasureProcess;

            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = rssiSpec;

            TestSpec txPowerSpec = new TestSpec();
            // TX power limits run from 15 to 26, around the 23 expected uplink power set above.
            txPowerSpec.AddLimits(26.00, 15.00);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = txPowerSpec;


            // Measurements: FREQ_ERROR
            //
            MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessParameters();
            freqErrorMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            freqErrorMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            freqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
            freqErrorMeasureProcess.ReadingsToMeetCriteria = 3;
            // Frequency error uses a 0.001 resolution and a 0.05 delta allowance, far finer than
            // the other processes. This suits its limits of -0.1 to 0.1 set below.
            freqErrorMeasureProcess.Resolution = 0.001;
            freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureProcess.Timeout = 20;
            freqErrorMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

            parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;

            TestSpec freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = freqErrorSpec;

            //
            // Measurements: EVM
            //
            MeasureProcessParameters evmMeasureProcess = new MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            
            parameters.EvmMeasureProcess = evmMeasureProcess;

            TestSpec evmSpec = new TestSpec();
            // The EVM limits run from 0 to 12.5, the same as in the BC38 receive-sensitivity step.
            evmSpec.AddLimits(12.5,0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;
        }
    }
}
