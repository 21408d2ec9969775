/*
 * Builds the LTE band 17 calibration parameter set, overriding Lte_Set_Parameters from the band 4
 * calibration class. It reads the mid downlink and uplink channels through GetDefault and fills a
 * fresh QualcommLteNonsignalingParameters object. A second group then reassigns several of the
 * same fields before measurement processes and TestSpec limits are attached. Of the Measure flags,
 * only RSSI and TX power are Yes, and the TX power slot receives a process named OPEN_LOOP_POWER.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class NonSigLteBc17CalRf : NonSigLteBc04CalRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // With the fallbacks the pair is 5790 and 23790, a gap of 18000. Convert.ToUInt16
            // below throws OverflowException for a configured value outside 0 to 65535.
            int Lte_Band17_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc17_Mid_Channel_Downlink", 5790);
            int Lte_Band17_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc17_Mid_Channel_Uplink", 23790);

            parameters = new QualcommLteNonsignalingParameters();

            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC17;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            parameters.CaSccDownlinkChannel = 0xFFFF;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = @"LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[1];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Band17_Mid_Channel_Downlink);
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
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz;

            parameters.UplinkChannels = new ushort[1];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Band17_Mid_Channel_Uplink);

            parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            // This 20.5 does not last: the assignment after EnableCalibration sets the same slot
            // to 23, and that later value is the one the object holds when the method returns.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.5);

            parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK;
            // This Off is likewise replaced by On a few lines down, so the final state is On.
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";

            // This group writes over fields already set above. DownlinkPowersForMeasurements, the
            // resource-block count and the start index get the same values again, while
            // UplinkExpectedPowers changes from 20.5 to 23 and power control from Off to On.
            // Moving any of these lines above its first assignment would flip which value wins.
            parameters.EnableCalibration = YesNoParameter.Yes;
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkPowerControlState = OnOffState.On;

            //OPEN_LOOP_POWER
            MeasureProcessing.MeasureProcessParameters temp = new MeasureProcessing.MeasureProcessParameters();
            // The process window runs from -70 to 40, which contains the 15 to 26 pair given to
            // TxPowerSpec further down.
            temp.HighLimit = 40;
            temp.LowLimit = -70;
            temp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            temp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            temp.ProcessName = "OPEN_LOOP_POWER";
            temp.ReadingsToMeetCriteria = 3;
            temp.Resolution = 0.1;
            temp.StabilityMaxDeltaAllowed = 0.3;
            temp.Timeout = 5;
            temp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            // An OPEN_LOOP_POWER process is stored in the TxPowerMeasureProcess slot and paired
            // with TxPowerSpec below.
            parameters.TxPowerMeasureProcess = temp;

            //RSSI
            MeasureProcessing.MeasureProcessParameters rssiTemp = new MeasureProcessing.MeasureProcessParameters();
            // The -110 to -10 process window is much wider than the -73 to -67 RssiSpec pair.
            rssiTemp.HighLimit = -10;
            rssiTemp.LowLimit = -110;
            rssiTemp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiTemp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiTemp.ProcessName = "RSSI";
            rssiTemp.ReadingsToMeetCriteria = 3;
            rssiTemp.Resolution = 0.1;
            rssiTemp.StabilityMaxDeltaAllowed = 1;
            rssiTemp.Timeout = 5;
            rssiTemp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.RssiMeasureProcess = rssiTemp;
            TestSpec rssiSpec;
            rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[1];
            parameters.RssiSpec[0] = rssiSpec;

            TestSpec txPowerSpec;
            txPowerSpec = new TestSpec();
            // As with every AddLimits call in this method, the larger value comes first: 26 then
            // 15.
            txPowerSpec.AddLimits(26, 15);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = txPowerSpec;

            MeasureProcessing.MeasureProcessParameters freqErrorTemp = new MeasureProcessing.MeasureProcessParameters();
            freqErrorTemp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorTemp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorTemp.ProcessName = "FREQ_ERROR";
            freqErrorTemp.ReadingsToMeetCriteria = 3;
            // A resolution of 0.001 is a hundred times finer than the 0.1 of the other processes
            // here. The spec below is the symmetric pair 0.1 and -0.1, a width of 0.2.
            freqErrorTemp.Resolution = 0.001;
            freqErrorTemp.StabilityMaxDeltaAllowed = 0.05;
            freqErrorTemp.Timeout = 20;
            freqErrorTemp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.FreqErrorMeasureProcess = freqErrorTemp;
            TestSpec freqErrorSpec;
            freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = freqErrorSpec;

            MeasureProcessing.MeasureProcessParameters evmTemp = new MeasureProcessing.MeasureProcessParameters();
            evmTemp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmTemp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmTemp.ProcessName = "EVM";
            evmTemp.ReadingsToMeetCriteria = 2;
            evmTemp.Resolution = 0.1;
            evmTemp.StabilityMaxDeltaAllowed = 3;
            evmTemp.Timeout = 20;
            evmTemp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.EvmMeasureProcess = evmTemp;
            TestSpec evmSpec;
            evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;

        }
    }
}
