/*
 * Runs an LTE non-signaling open-loop check channel by channel, configured to measure transmit
 * power and RSSI against per-level limits. For each paired uplink/downlink channel it builds a
 * QualcommLteNonsignaling run. TestRun first fills a fresh parameters object with shared settings,
 * then with band-specific settings from an overridable hook that also supplies the channel lists.
 * Each channel gets up to two attempts. A channel failing both marks the whole step failed, but
 * the remaining channels still run. The band subclasses in this document override only the
 * band-specific hook.
 */
using Log = Moto.Log;
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Base class for the per-band open-loop tests. It owns the shared parameter object and channel
    /// lists, and its TestRun calls the virtual setup hooks in a fixed order.
    /// </summary>
    public class NonSigLteBc04_OpenLoop_Test_ChByCh : RfTest
    {
        /// <summary>
        /// Rebuilt at the start of every TestRun and shared across all channels. Each channel
        /// overwrites its single uplink and downlink channel slot before its run.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;
        /// <summary>
        /// Filled through out parameters by the band hook, and entry i pairs with
        /// rxTestChannels[i]. A shorter receive list makes the indexing throw inside the retry
        /// block, so that channel is counted as failed.
        /// </summary>
        protected int[] txTestChannels;
        protected int[] rxTestChannels;
        /// <summary>
        /// Uses the runtime type's full name, so log lines from a band subclass carry that
        /// subclass's name rather than this base class's.
        /// </summary>
        protected String TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Returns Passed unless some channel fails both attempts, in which case it returns Failed.
        /// Exceptions from the setup before the loop are not caught here and propagate to the
        /// caller.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Passed;
            StepResult subStepResult = StepResult.Passed;
            parameters = new QualcommLteNonsignalingParameters();
            // Common settings must come first: they allocate the arrays (channels, powers, specs)
            // that the band hook and the loop index into. The band hook then overwrites what
            // differs and fills the channel lists.
            Lte_Set_Common_Parameters(device);
            Lte_Set_Unique_Parameters(device, false);
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");

            // An empty channel list skips the loop and the step passes. A null list throws here,
            // outside the retry block.
            for (int channelIndex = 0; channelIndex < txTestChannels.Length; channelIndex++)
            {
                int retryCount = 0;
                // Two attempts per channel. Success breaks out, an exception logs and tries once
                // more, and after the second exception subStepResult stays Failed.
                for(retryCount = 0; retryCount < 2; retryCount++)
                {
                    try
                    {
                        // Convert.ToUInt16 throws OverflowException for a channel below 0 or above
                        // 65535. Because this is inside the try, that counts as a failed attempt.
                        parameters.DownlinkChannels[0] = Convert.ToUInt16(rxTestChannels[channelIndex]);
                        parameters.UplinkChannels[0] = Convert.ToUInt16(txTestChannels[channelIndex]);
                        Log.Debug(TAG, String.Format("************************Test For Tx Channel {0},Rx Channel {1}************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));

                        // A new runner is built for each attempt, so a retry starts from a new
                        // runner object rather than the one that threw.
                        QualcommLteNonsignaling m_LteNonsignaling = new QualcommLteNonsignaling(parameters);
                        m_LteNonsignaling.SetCalTable(rfCalTable);
                        m_LteNonsignaling.SetTestSet(testSet);
                        m_LteNonsignaling.SetModel(device.Model);
                        m_LteNonsignaling.SetLog(Moto.Log);
                        m_LteNonsignaling.SetDevice(device);
                        m_LteNonsignaling.SetRfTest(this);
                        // Pass or fail for the channel is decided only by whether Execute throws;
                        // no return value is checked.
                        m_LteNonsignaling.Execute();
                        subStepResult = StepResult.Passed;
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Logs the message and stack trace, then marks this attempt failed. With
                        // retryCount 0 it logs a retry notice, and with retryCount 1 it logs the
                        // final failure.
                        Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                        subStepResult = StepResult.Failed;
                        if (retryCount < 1)
                            Log.Debug(TAG, String.Format("************************Test For Tx Channel {0},Rx Channel {1} fail, retry************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));
                        else
                            Log.Debug(TAG, String.Format("************************Test For Tx Channel {0},Rx Channel {1} retry 2 times still fail.************************", parameters.UplinkChannels[0], parameters.DownlinkChannels[0]));
                        continue;
                    }
                }
                // Only a failed channel changes stepResult, so a later pass never clears an
                // earlier failure. For example, pass, fail twice, pass gives Failed.
                if (subStepResult != StepResult.Passed) stepResult = subStepResult;
            }
            return stepResult;
        }

        /// <summary>
        /// Fills the settings shared by every band. Among the Measure flags, only RSSI and transmit
        /// power are switched on, and five measurement levels are set up with matching limit specs.
        /// The method is virtual so a subclass can replace it, and TestRun calls it before the band
        /// hook.
        /// </summary>
        protected virtual void Lte_Set_Common_Parameters(IDevice device)
        {
            // Bler95PctConfidenceState
            parameters.Bler95PctConfidenceState = OnOffState.Off;

            // BlerBlocksToMeasure
            parameters.BlerBlocksToMeasure = 700;

            // CaSccBand
            parameters.CaSccBand = RfBand.NONE;

            // CaSccDownlinkChannel
            parameters.CaSccDownlinkChannel = 65535;

            // CellId
            parameters.CellId = 0;

            // DownlinkChannels
            parameters.DownlinkChannels = new UInt16[1];

            // DownlinkPowerForConnection
            parameters.DownlinkPowerForConnection = -65;

            // DownlinkPowersForMeasurements
            parameters.DownlinkPowersForMeasurements = new double[5];
            // Five downlink levels, in the same order as the RssiSpec entries below. Index 0 (-70)
            // pairs with the LTE_RSSI_-70 limits, and index 4 (-28) with LTE_RSSI_-28.
            parameters.DownlinkPowersForMeasurements[0] = -70;
            parameters.DownlinkPowersForMeasurements[1] = -57;
            parameters.DownlinkPowersForMeasurements[2] = -50;
            parameters.DownlinkPowersForMeasurements[3] = -38;
            parameters.DownlinkPowersForMeasurements[4] = -28;

            // EnableVfs
            parameters.EnableVfs = YesNoParameter.No;

            // EstablishConnection
            parameters.EstablishConnection = YesNoParameter.Yes;

            // EvaluateAndLogResults
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;

            // MeasureAclr
            parameters.MeasureAclr = YesNoParameter.No;

            // MeasureBler
            parameters.MeasureBler = YesNoParameter.No;

            // MeasureEvm
            parameters.MeasureEvm = YesNoParameter.No;

            // MeasureFreqError
            parameters.MeasureFreqError = YesNoParameter.No;

            // MeasureIqOriginOffset
            parameters.MeasureIqOriginOffset = YesNoParameter.No;

            // MeasureRssi
            parameters.MeasureRssi = YesNoParameter.Yes;

            // MeasureSpectrumFlatness
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;

            // MeasureThroughput
            parameters.MeasureThroughput = YesNoParameter.No;

            // MeasureTxCurrent
            parameters.MeasureTxCurrent = YesNoParameter.No;

            // MeasureTxPower
            parameters.MeasureTxPower = YesNoParameter.Yes;

            // ReceiverPath
            parameters.ReceiverPath = ReceiverPath.Main;

            // SpecialSubframeConfiguration
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;

            // TerminateConnection
            parameters.TerminateConnection = YesNoParameter.Yes;

            // TransmitterPath
            parameters.TransmitterPath = TransmitterPath.Tx0;

            // TriggerCurrent
            parameters.TriggerCurrent = 400;

            // UplinkActiveResourceBlockStartIndexes
            parameters.UplinkActiveResourceBlockStartIndexes = new int[5];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[1] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[2] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[3] = 0;
            parameters.UplinkActiveResourceBlockStartIndexes[4] = 0;

            // UplinkBandwidths
            parameters.UplinkBandwidths = new LteBandwidth[5];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkBandwidths[1] = LteBandwidth.Bw10MHz;
            parameters.UplinkBandwidths[2] = LteBandwidth.Bw10MHz;
            parameters.UplinkBandwidths[3] = LteBandwidth.Bw10MHz;
            parameters.UplinkBandwidths[4] = LteBandwidth.Bw10MHz;

            // UplinkChannels
            parameters.UplinkChannels = new UInt16[1];

            // UplinkDownlinkConfiguration
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;

            // UplinkExpectedPowers
            parameters.UplinkExpectedPowers = new Double[5];
            // Five expected uplink levels, in the same order as TxPowerSpec. Index 0 (20.5) pairs
            // with the LTE_OPEN_LOOP_POWER_20.5dBm limits, and index 3 (-10) with the -10dBm ones.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(20.5);
            parameters.UplinkExpectedPowers[1] = Convert.ToDouble(10);
            parameters.UplinkExpectedPowers[2] = Convert.ToDouble(5);
            parameters.UplinkExpectedPowers[3] = Convert.ToDouble(-10);
            parameters.UplinkExpectedPowers[4] = Convert.ToDouble(-20);

            // UplinkModulations
            parameters.UplinkModulations = new LteModulation[5];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkModulations[1] = LteModulation.QPSK;
            parameters.UplinkModulations[2] = LteModulation.QPSK;
            parameters.UplinkModulations[3] = LteModulation.QPSK;
            parameters.UplinkModulations[4] = LteModulation.QPSK;

            // UplinkPowerControlState
            parameters.UplinkPowerControlState = OnOffState.Off;

            // UplinkTotalActiveResourceBlocksArray
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[5];
            // Every level uses 50 resource blocks starting at index 0, at 10 MHz with QPSK.
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[1] = Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[2] = Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[3] = Convert.ToInt32(50);
            parameters.UplinkTotalActiveResourceBlocksArray[4] = Convert.ToInt32(50);

            // VfsConfigFile
            parameters.VfsConfigFile = "";

            //EnableCalibration
            parameters.EnableCalibration = YesNoParameter.No;

            //Additional wait time
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0.2");

            //PC adjust
            parameters.UplinkPowerControl = PowerControlBitsPattern.DynamicPcuch6Bits;
            parameters.PeMax = 30;

            /******Set measurement parameters for Tx power and Rssi*************/
            MeasureProcessing.MeasureProcessParameters TxPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters RssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
      

         
            // The transmit-power window runs from -70 to 40, with 3 readings, a stability delta of
            // 0.4 and a timeout of 5 given to the StableInSpec averaging process. RSSI below uses
            // a wider stability delta of 1.0.
            TxPowerMeasureProcess.HighLimit = 40;
            TxPowerMeasureProcess.LowLimit = -70;
            TxPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            TxPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TxPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            TxPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            TxPowerMeasureProcess.Resolution = 0.1;
            TxPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            TxPowerMeasureProcess.Timeout = 5;
         
            // The RSSI window of -110 to -10 spans all five downlink levels set above, -70 through
            // -28.
            RssiMeasureProcess.HighLimit = -10;
            RssiMeasureProcess.LowLimit = -110;
            RssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            RssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            RssiMeasureProcess.ProcessName = "RSSI";
            RssiMeasureProcess.ReadingsToMeetCriteria = 3;
            RssiMeasureProcess.Resolution = 0.1;
            RssiMeasureProcess.StabilityMaxDeltaAllowed = 1.0;
            RssiMeasureProcess.Timeout = 5;

            parameters.TxPowerMeasureProcess = TxPowerMeasureProcess;
            parameters.RssiMeasureProcess = RssiMeasureProcess;

            //Limit
            TestSpec RssiM_70dBm = new TestSpec();
            TestSpec RssiM_57dBm = new TestSpec();
            TestSpec RssiM_50dBm = new TestSpec();
            TestSpec RssiM_38dBm = new TestSpec();
            TestSpec RssiM_28dBm = new TestSpec();

            // The GetUSL result is passed first and the GetLSL result second, each read for this
            // device under the same key.
            RssiM_70dBm.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            RssiM_57dBm.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            RssiM_50dBm.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            RssiM_38dBm.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            RssiM_28dBm.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));

            // The index order matches DownlinkPowersForMeasurements; for example, RssiSpec[1]
            // holds the -57 limits for level -57.
            parameters.RssiSpec = new TestSpec[5];
            parameters.RssiSpec[0] = RssiM_70dBm;
            parameters.RssiSpec[1] = RssiM_57dBm;
            parameters.RssiSpec[2] = RssiM_50dBm;
            parameters.RssiSpec[3] = RssiM_38dBm;
            parameters.RssiSpec[4] = RssiM_28dBm;

            TestSpec TXPower_20p5dBm = new TestSpec();
            TestSpec TXPower_10dBm = new TestSpec();
            TestSpec TXPower_5dBm = new TestSpec();
            TestSpec TXPower_NEG_10dBm = new TestSpec();
            TestSpec TXPower_NEG_20dBm = new TestSpec();

            TXPower_20p5dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            TXPower_10dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            TXPower_5dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            TXPower_NEG_10dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            TXPower_NEG_20dBm.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));

            // The index order matches UplinkExpectedPowers; for example, TxPowerSpec[2] holds the
            // 5dBm limits for expected power 5.
            parameters.TxPowerSpec = new TestSpec[5];
            parameters.TxPowerSpec[0] = TXPower_20p5dBm;
            parameters.TxPowerSpec[1] = TXPower_10dBm;
            parameters.TxPowerSpec[2] = TXPower_5dBm;
            parameters.TxPowerSpec[3] = TXPower_NEG_10dBm;
            parameters.TxPowerSpec[4] = TXPower_NEG_20dBm;
        }

        /// <summary>
        /// Default band hook, set to band class 4; TestRun calls it with false after the common
        /// setup. Overrides must fill both channel lists, because the loop reads them right after.
        /// </summary>
        protected virtual void Lte_Set_Unique_Parameters(IDevice device, bool v)
        {
            // Band
            parameters.Band = RfBand.LTE_BC4;

            // SignalType
            parameters.SignalType = SignalType.LTE_FDD;

            // DownlinkARBFile
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";

            // TestChannel per band
            GetDefaultTxRxTestChannel(device, parameters.Band, out txTestChannels, out rxTestChannels);
        }
    }
}
