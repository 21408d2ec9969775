using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Measures TX power and RSSI for Bc05 across three channel pairs, reusing the Bc04 calibration
    /// flow.
    /// </summary>
    public class NonSigLteBc05CalRf : NonSigLteBc04CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            var low_channel_downlink = GetDefault(device, "Lte_Bc05_Low_Channel_Downlink", 2450);
            var low_channel_uplink = GetDefault(device, "Lte_Bc05_Low_Channel_Uplink", 20450);
            var mid_channel_downlink = GetDefault(device, "Lte_Bc05_Mid_Channel_Downlink", 2525);
            var mid_channel_uplink = GetDefault(device, "Lte_Bc05_Mid_Channel_Uplink", 20525);
            var high_channel_downlink = GetDefault(device, "Lte_Bc05_High_Channel_Downlink", 2600);
            var high_channel_uplink = GetDefault(device, "Lte_Bc05_High_Channel_Uplink", 20600);
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC5;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels run mid, low, high; line 323 keeps the same order so uplink and downlink
            // pair up by index.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(mid_channel_downlink), Convert.ToUInt16(low_channel_downlink), Convert.ToUInt16(high_channel_downlink) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -70.0 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            // Only RSSI and TX power are switched on; the frequency error and EVM setups below are
            // filled in but not measured.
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
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[] { Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(mid_channel_uplink), Convert.ToUInt16(low_channel_uplink), Convert.ToUInt16(high_channel_uplink) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // These first values for expected power and power control are set again at lines 336
            // and 345; only the later values take effect.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5) };
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            // From here down the same fields are assigned again; each later assignment replaces
            // the earlier one, so the values that count are -70.0, 23, 50, start index 0 and power
            // control On.
            parameters.DownlinkPowersForMeasurements = new double[1]
           {
                -70.0
           };
            parameters.UplinkExpectedPowers = new double[1]
           {
                Convert.ToDouble(23)
           };
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1]
           {
                Convert.ToInt32(50)
           };
            // new int[1] holds one element of default 0, the same start index as line 321.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkPowerControlState = OnOffState.On;

            MeasureProcessing.MeasureProcessParameters measureProcessParameters1 = new MeasureProcessing.MeasureProcessParameters();
            // With StableInSpec, TX power readings outside -70.0 to 40.0 are not counted toward
            // the 3 stable readings.
            measureProcessParameters1.HighLimit = 40.0;
            measureProcessParameters1.LowLimit = -70.0;
            measureProcessParameters1.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measureProcessParameters1.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters1.ProcessName = "OPEN_LOOP_POWER";
            measureProcessParameters1.ReadingsToMeetCriteria = 3;
            measureProcessParameters1.Resolution = 0.1;
            measureProcessParameters1.StabilityMaxDeltaAllowed = 0.3;
            measureProcessParameters1.Timeout = 5.0;
            measureProcessParameters1.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            MeasureProcessing.MeasureProcessParameters measureProcessParameters5 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters5.HighLimit = -10.0;
            measureProcessParameters5.LowLimit = -110.0;
            measureProcessParameters5.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            measureProcessParameters5.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters5.ProcessName = "RSSI";
            measureProcessParameters5.ReadingsToMeetCriteria = 3;
            measureProcessParameters5.Resolution = 0.1;
            measureProcessParameters5.StabilityMaxDeltaAllowed = 1.0;
            measureProcessParameters5.Timeout = 5.0;
            measureProcessParameters5.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            // The process object named OPEN_LOOP_POWER is stored as the TX power process, so its
            // settings drive the TX power measurement.
            this.parameters.TxPowerMeasureProcess = measureProcessParameters1;
            this.parameters.RssiMeasureProcess = measureProcessParameters5;
            TestSpec testSpec21 = new TestSpec();
            testSpec21.AddLimits(-67.0, -73.0);
            this.parameters.RssiSpec = new TestSpec[1] { testSpec21 };
            TestSpec testSpec1 = new TestSpec();
            // TX power passes between 15.0 and 26.0, wider than the 20.0 to 25.0 window in the
            // Bc03 receive test.
            testSpec1.AddLimits(26.0, 15.0);
            this.parameters.TxPowerSpec = new TestSpec[1] { testSpec1 };
            MeasureProcessing.MeasureProcessParameters measureProcessParameters4 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters4.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measureProcessParameters4.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters4.ProcessName = "FREQ_ERROR";
            measureProcessParameters4.ReadingsToMeetCriteria = 3;
            // Frequency error is read to 0.001 with readings at most 0.05 apart, to fit its narrow
            // pass window of -0.1 to 0.1.
            measureProcessParameters4.Resolution = 0.001;
            measureProcessParameters4.StabilityMaxDeltaAllowed = 0.05;
            measureProcessParameters4.Timeout = 20.0;
            measureProcessParameters4.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.FreqErrorMeasureProcess = measureProcessParameters4;
            TestSpec testSpec27 = new TestSpec();
            testSpec27.AddLimits(0.1, -0.1);
            this.parameters.FreqErrorSpec = new TestSpec[1] { testSpec27 };
            MeasureProcessing.MeasureProcessParameters measureProcessParameters3 = new MeasureProcessing.MeasureProcessParameters();
            measureProcessParameters3.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            measureProcessParameters3.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            measureProcessParameters3.ProcessName = "EVM";
            measureProcessParameters3.ReadingsToMeetCriteria = 2;
            measureProcessParameters3.Resolution = 0.1;
            measureProcessParameters3.StabilityMaxDeltaAllowed = 3.0;
            measureProcessParameters3.Timeout = 20.0;
            measureProcessParameters3.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.EvmMeasureProcess = measureProcessParameters3;
            TestSpec testSpec8 = new TestSpec();
            testSpec8.AddLimits(12.5, 0.0);
            this.parameters.EvmSpec = new TestSpec[1] { testSpec8 };





        }





    }
}
