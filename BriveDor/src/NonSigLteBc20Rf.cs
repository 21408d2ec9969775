/*
 * Defines three band 20 variants of the non-signalling LTE RF steps. Each overrides
 * Lte_Set_Parameters to read the low, mid and high channel numbers through GetDefault and replace
 * the inherited parameters field with a new QualcommLteNonsignalingParameters object. The two
 * connect classes derive from NonSigLteBc04MidConnectRf and set EstablishConnection Yes and
 * TerminateConnection No. They differ in whether the mid or the low channel pair is used, and the
 * Low class also sets EnableCalibration. The calibration class derives from NonSigLteBc04CalRf,
 * lists all three channels, turns on RSSI and transmit-power measurement, and attaches measurement
 * process settings and TestSpec limits for power, RSSI, frequency error and EVM.
 */
using System;





using System.Threading;



using ZendaZa;



////NonSig Parameters include
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Connect step on the mid channel pair, with a connection established and not terminated.
    /// </summary>
    public class NonSigLteBc20ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // The fallbacks step by 50 channels: 6250, 6300 and 6350 downlink, and 24250, 24300
            // and 24350 uplink. Each uplink fallback is its downlink fallback plus 18000.
            int Lte_B20_L_DLCh  = GetDefault(device, "Lte_Bc20_Low_Channel_Downlink", 6250);   
            int Lte_B20_L_ULCh  = GetDefault(device, "Lte_Bc20_Low_Channel_Uplink", 24250);
            int Lte_B20_M_DLCh = GetDefault(device, "Lte_Bc20_Mid_Channel_Downlink", 6300);
            int Lte_B20_M_ULCh  = GetDefault(device, "Lte_Bc20_Mid_Channel_Uplink", 24300);
            int Lte_B20_H_DLCh  = GetDefault(device, "Lte_Bc20_High_Channel_Downlink", 6350);
            int Lte_B20_H_ULCh  = GetDefault(device, "Lte_Bc20_High_Channel_Uplink", 24350);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC20;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;//UNKNOWN_BAND_INDICATOR
            parameters.CaSccDownlinkChannel = 65535;//UNKNOWN_CHANNEL_INDICATOR;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // The mid channel is used in both directions, which with the fallbacks is downlink
            // 6300 and uplink 24300.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(Lte_B20_M_DLCh) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            // EstablishConnection Yes with TerminateConnection No is what separates these connect
            // steps from the band 17 terminate step.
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
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(Lte_B20_M_ULCh) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
        }
    }
    /// <summary>
    /// Same settings as the mid connect class, except that the low channel pair is chosen and
    /// EnableCalibration is set to Yes.
    /// </summary>
    public class NonSigLteBc20ConnectRf_Low : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int Lte_B20_L_DLCh = GetDefault(device, "Lte_Bc20_Low_Channel_Downlink", 6250);
            int Lte_B20_L_ULCh = GetDefault(device, "Lte_Bc20_Low_Channel_Uplink", 24250);
            int Lte_B20_M_DLCh = GetDefault(device, "Lte_Bc20_Mid_Channel_Downlink", 6300);
            int Lte_B20_M_ULCh = GetDefault(device, "Lte_Bc20_Mid_Channel_Uplink", 24300);
            int Lte_B20_H_DLCh = GetDefault(device, "Lte_Bc20_High_Channel_Downlink", 6350);
            int Lte_B20_H_ULCh = GetDefault(device, "Lte_Bc20_High_Channel_Uplink", 24350);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC20;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;//UNKNOWN_BAND_INDICATOR
            parameters.CaSccDownlinkChannel = 65535;//UNKNOWN_CHANNEL_INDICATOR;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Low channel in both directions: 6250 downlink and 24250 uplink under the fallbacks.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(Lte_B20_L_DLCh) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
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
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(Lte_B20_L_ULCh) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    }

    /// <summary>
    /// Calibration step that covers all three band 20 channels and attaches measurement processes
    /// and pass limits.
    /// </summary>
    public class NonSigLteBc20CalRf : NonSigLteBc04CalRf
    {
        
        /// <summary>
        /// Builds the object in two stages: the plain settings first, then the per-measurement
        /// process settings and TestSpec limits attached to it.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {

            int Lte_B20_L_DLCh = GetDefault(device, "Lte_Bc20_Low_Channel_Downlink", 6250);
            int Lte_B20_L_ULCh = GetDefault(device, "Lte_Bc20_Low_Channel_Uplink", 24250);
            int Lte_B20_M_DLCh = GetDefault(device, "Lte_Bc20_Mid_Channel_Downlink", 6300);
            int Lte_B20_M_ULCh = GetDefault(device, "Lte_Bc20_Mid_Channel_Uplink", 24300);
            int Lte_B20_H_DLCh = GetDefault(device, "Lte_Bc20_High_Channel_Downlink", 6350);
            int Lte_B20_H_ULCh = GetDefault(device, "Lte_Bc20_High_Channel_Uplink", 24350);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC20;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;//UNKNOWN_BAND_INDICATOR
            parameters.CaSccDownlinkChannel = 65535;//UNKNOWN_CHANNEL_INDICATOR;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Three downlink channels in low, mid, high order. UplinkChannels uses the same order,
            // so under the fallbacks index 0 is 6250 and 24250. Convert.ToUInt16 throws
            // OverflowException for any value outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(Lte_B20_L_DLCh), Convert.ToUInt16(Lte_B20_M_DLCh), Convert.ToUInt16(Lte_B20_H_DLCh) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -70 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // Only RSSI and transmit power are switched on. The frequency error and EVM process
            // settings built below are still attached to the object.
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
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(Lte_B20_L_ULCh), Convert.ToUInt16(Lte_B20_M_ULCh), Convert.ToUInt16(Lte_B20_H_ULCh) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // This 20.5 is overwritten by the later assignment of 23, which is the value left on
            // the object.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            // Off here is overwritten by the later assignment of On, so the method ends with
            // uplink power control On.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;
            // These reassignments run after the first block, so theirs are the values that stand:
            // measurement downlink power -70, expected uplink power 23, 50 blocks from index 0 and
            // power control On.
            parameters.DownlinkPowersForMeasurements = new double[] { -70 };
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkPowerControlState = OnOffState.On;

            // Four process objects are created, but only transmit power and RSSI get HighLimit and
            // LowLimit. Frequency error and EVM leave those unassigned.
            MeasureProcessing.MeasureProcessParameters txPowerProcessParams = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters freqErrorProcessParams = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters rssiProcessParams = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters evmProcessParams = new MeasureProcessing.MeasureProcessParameters();

            // Transmit power uses the StableInSpec criterion inside a -70 to 40 window. It needs 3
            // readings to meet the criterion, allows at most 0.3 of delta, returns the average at
            // 0.1 resolution, and has a timeout of 5.
            txPowerProcessParams.HighLimit = 40;
            txPowerProcessParams.LowLimit = -70;
            txPowerProcessParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerProcessParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerProcessParams.ProcessName = "OPEN_LOOP_POWER";
            txPowerProcessParams.ReadingsToMeetCriteria = 3;
            txPowerProcessParams.Resolution = 0.1;
            txPowerProcessParams.StabilityMaxDeltaAllowed = 0.3;
            txPowerProcessParams.Timeout = 5;
            // Each process logs through Testapplication.Logger.LogMessage, wrapped in a
            // MeasLoggingHandler delegate.
            txPowerProcessParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // RSSI allows a wider stability delta than transmit power, 1 against 0.3, within a
            // -110 to -10 window.
            rssiProcessParams.HighLimit = -10;
            rssiProcessParams.LowLimit = -110;
            rssiProcessParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiProcessParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiProcessParams.ProcessName = "RSSI";
            rssiProcessParams.ReadingsToMeetCriteria = 3;
            rssiProcessParams.Resolution = 0.1;
            rssiProcessParams.StabilityMaxDeltaAllowed = 1;
            rssiProcessParams.Timeout = 5;
            rssiProcessParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // Only these two process objects are attached here. Frequency error and EVM are
            // attached at the very end of the method.
            parameters.TxPowerMeasureProcess = txPowerProcessParams;
            parameters.RssiMeasureProcess = rssiProcessParams;

            TestSpec rssiSpec = new TestSpec();
            // In every AddLimits call the first argument is the larger value: -67 and -73 here,
            // then 26 and 15, 0.1 and -0.1, and 12.5 and 0. Each spec is wrapped in a one-element
            // array.
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[] { rssiSpec };

            TestSpec txPowerSpec = new TestSpec();
            // The 15 to 26 transmit power spec lies inside the -70 to 40 window given to the power
            // process above.
            txPowerSpec.AddLimits(26, 15);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            // Frequency error uses Stable rather than StableInSpec, with no window set. It works
            // at 0.001 resolution with a 0.05 maximum delta, and its timeout of 20 is four times
            // that of the power and RSSI processes.
            freqErrorProcessParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorProcessParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorProcessParams.ProcessName = "FREQ_ERROR";
            freqErrorProcessParams.ReadingsToMeetCriteria = 3;
            freqErrorProcessParams.Resolution = 0.001;
            freqErrorProcessParams.StabilityMaxDeltaAllowed = 0.05;
            freqErrorProcessParams.Timeout = 20;
            freqErrorProcessParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);


            TestSpec freqErrorSpec = new TestSpec();
            // A symmetric band of 0.1 either side of zero.
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { freqErrorSpec };

            evmProcessParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmProcessParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmProcessParams.ProcessName = "EVM";
            // EVM needs only 2 readings and tolerates a delta of 3, the loosest of the four
            // processes.
            evmProcessParams.ReadingsToMeetCriteria = 2;
            evmProcessParams.Resolution = 0.1;
            evmProcessParams.StabilityMaxDeltaAllowed = 3;
            evmProcessParams.Timeout = 20;
            evmProcessParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            TestSpec evmSpec = new TestSpec();
            // EVM limits run from 0 up to 12.5.
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { evmSpec };
            // The frequency error and EVM process settings are attached last, after their specs
            // are already in place.
            parameters.FreqErrorMeasureProcess = freqErrorProcessParams;
            parameters.EvmMeasureProcess = evmProcessParams;
        }
    }
}
