/*
 * Fills the parameters for a band 5 calibration run that measures transmit power and RSSI on the
 * mid, low and high channel pairs. Channels come from device settings, and a block of base values
 * is written first. A second block then overwrites several of those values, so the later
 * assignment is the one left in force. Measure processes and pass limits are then attached for TX
 * power, RSSI, frequency error and EVM. The result is a new QualcommLteNonsignalingParameters
 * stored in this.parameters.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Reuses the band 4 calibration test's run logic with band 5 parameters.
    /// </summary>
    public class NonSigLteBc05CalRf : NonSigLteBc04CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Band 5 defaults also keep uplink 18000 above downlink: 2450/20450, 2525/20525 and
            // 2600/20600.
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
            // Both channel arrays use the order mid, low, high, unlike the high, mid, low order of
            // the band 3 receive test; entry i of each array still forms one pair.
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
            // RSSI and TX power are the two Measure flags set to Yes.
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
            // The 20.5 expected power here, and the Off power control state two lines down, are
            // replaced further down by 23 and On.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5) };
            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[] { Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.Yes;

            // This block reassigns values already set above, and these later values are the ones
            // left in the object: power -70.0, expected power 23, 50 RB, start index 0 and power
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
            // new int[1] holds a single zero, the same content as the earlier { 0 }.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkPowerControlState = OnOffState.On;

            // The TX power process is named OPEN_LOOP_POWER and uses StableInSpec with process
            // limits of 40.0 and -70.0, separate from the 26.0/15.0 pass limits in TxPowerSpec
            // below.
            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            txPowerMeasureProcess.HighLimit = 40.0;
            txPowerMeasureProcess.LowLimit = -70.0;
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.3;
            txPowerMeasureProcess.Timeout = 5.0;
            txPowerMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            // The RSSI process and its -67.0/-73.0 pass limits match the band 3 receive test.
            MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            rssiMeasureProcess.HighLimit = -10.0;
            rssiMeasureProcess.LowLimit = -110.0;
            rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMeasureProcess.ProcessName = "RSSI";
            rssiMeasureProcess.ReadingsToMeetCriteria = 3;
            rssiMeasureProcess.Resolution = 0.1;
            rssiMeasureProcess.StabilityMaxDeltaAllowed = 1.0;
            rssiMeasureProcess.Timeout = 5.0;
            rssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            this.parameters.RssiMeasureProcess = rssiMeasureProcess;
            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67.0, -73.0);
            this.parameters.RssiSpec = new TestSpec[1] { rssiSpec };
            TestSpec txPowerSpec = new TestSpec();
            txPowerSpec.AddLimits(26.0, 15.0);
            this.parameters.TxPowerSpec = new TestSpec[1] { txPowerSpec };
            // Frequency error uses a finer resolution of 0.001 and a maximum delta of 0.05, and
            // its pass window of 0.1 to -0.1 is symmetric around zero.
            MeasureProcessing.MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            freqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
            freqErrorMeasureProcess.ReadingsToMeetCriteria = 3;
            freqErrorMeasureProcess.Resolution = 0.001;
            freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureProcess.Timeout = 20.0;
            freqErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;
            TestSpec freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            this.parameters.FreqErrorSpec = new TestSpec[1] { freqErrorSpec };
            // The EVM settings match the band 3 receive test: two readings, a delta of 3.0, and
            // limits of 12.5 and 0.0.
            MeasureProcessing.MeasureProcessParameters evmMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3.0;
            evmMeasureProcess.Timeout = 20.0;
            evmMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            this.parameters.EvmMeasureProcess = evmMeasureProcess;
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            this.parameters.EvmSpec = new TestSpec[1] { evmSpec };





        }





    }
}
