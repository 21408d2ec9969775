/*
 * Runs an open-loop power and RSSI check on the configured mid channel at four downlink levels,
 * repeating the whole setup and run up to a configured number of attempts. Each attempt rebuilds
 * the parameter object from scratch, including the measurement processes and the per-level RSSI
 * and open-loop power limits read from the device. It then picks the pESN from the cache or from
 * the serial number and executes the runner once. An exception marks the attempt Failed and is
 * logged rather than thrown, and the first attempt that completes ends the loop. The method
 * returns the last attempt's result, or Unknown when no attempt runs.
 */
using System;
using System.Linq;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class NonSigCdma800OpenLoopRf : RfTest
    {
        /// <summary>
        /// This is the full name of the runtime type, and it serves as the log tag for failure and
        /// retry messages.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The result keeps the value Unknown only if the loop body never runs.
            StepResult res = StepResult.Unknown;

            // This is a count of attempts, not of extra retries. The default of 1 means a single
            // run with no retry, and a value of 0 or below skips the loop so that Unknown is
            // returned.
            int retryAttempt = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);

            // Every parameter, spec and runner is built inside the loop. Each attempt therefore
            // rereads device defaults and limits instead of carrying state over from a failed one.
            for (int i = 0; i < retryAttempt; i++)
            {
                int midChan = GetDefault(device, "Cdma800_Mid_Channel", 358);

                QualcommCdmaNonsignalingParameters foundryNonSigCDMAParams = new QualcommCdmaNonsignalingParameters();

                #region CDMA Mode Parameters
                foundryNonSigCDMAParams.AwgnState = OnOffState.Off;
                foundryNonSigCDMAParams.Band = RfBand.CELLULAR_BC0;
                // Convert.ToUInt16 throws OverflowException for a channel outside 0..65535. That
                // happens outside the inner try, so the exception escapes TestRun instead of
                // counting as a failed attempt.
                foundryNonSigCDMAParams.Channels = new ushort[] { Convert.ToUInt16(midChan) };
                foundryNonSigCDMAParams.DownlinkPowerForConnection = -70;
                // There are four downlink levels here, where the calibration step has one. The
                // RSSI spec names below follow these levels in the same order.
                foundryNonSigCDMAParams.DownlinkPowersForMeasurements = new double[4] { -45, -65, -85, -95 };
                foundryNonSigCDMAParams.EnableVfs = YesNoParameter.No;
                foundryNonSigCDMAParams.EstablishConnection = YesNoParameter.No;
                foundryNonSigCDMAParams.EvaluateAndLogResults = YesNoParameter.Yes;
                foundryNonSigCDMAParams.ExpectedUplinkPower = 24;
                foundryNonSigCDMAParams.Fer95PctConfidenceState = OnOffState.On;
                foundryNonSigCDMAParams.FerFramesToMeasure = 1000;
                foundryNonSigCDMAParams.OcnsWalshCode = 53;
                foundryNonSigCDMAParams.PagingChLevel = -12;
                foundryNonSigCDMAParams.PilotChLevel = -7;
                foundryNonSigCDMAParams.SyncChLevel = -16;
                foundryNonSigCDMAParams.TrafficChLevel = -15.6;
                foundryNonSigCDMAParams.TrafficChWalshCode = 10;
                #endregion

                #region Measurements Parameters
                foundryNonSigCDMAParams.MeasureCodeDomainPower = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureFer = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureFreqError = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureRssi = YesNoParameter.Yes;
                foundryNonSigCDMAParams.MeasureSer = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureSplatter = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureTimeError = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureTxCurrent = YesNoParameter.No;
                foundryNonSigCDMAParams.MeasureTxPower = YesNoParameter.Yes;
                foundryNonSigCDMAParams.MeasureWaveformQuality = YesNoParameter.No;
                foundryNonSigCDMAParams.RadioConfiguration = CdmaRadioConfiguration.RC1;
                foundryNonSigCDMAParams.ReceiverPath = ReceiverPath.Main;

                //Update for B2B DX testing because MGC commands are required for OpenLoop Power 
                foundryNonSigCDMAParams.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
                foundryNonSigCDMAParams.Ser95PctConfidenceState = OnOffState.On;
                foundryNonSigCDMAParams.SerFramesToMeasure = 1000;
                foundryNonSigCDMAParams.TerminateConnection = YesNoParameter.No;
                // This step uses AllUpExceptLast with reverse power control Off, in contrast to
                // AllUp with it On in the calibration step.
                foundryNonSigCDMAParams.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.AllUpExceptLast;
                foundryNonSigCDMAParams.UplinkPowerControlOverride = YesNoParameter.Yes;
                foundryNonSigCDMAParams.ReversePowerControlState = OnOffState.Off;
                #endregion

                #region Open loop Parameters
                #region Calibration Parameters
                foundryNonSigCDMAParams.EnableCalibration = YesNoParameter.No;
                // The wait time uses its own key with a string fallback of "0", separate from the
                // calibration step's key.
                foundryNonSigCDMAParams.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0");
                foundryNonSigCDMAParams.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);
                #endregion

                // The TX power process is named OPEN_LOOP_POWER here instead of TX_POWER. Its
                // limits, criteria, resolution, stability delta, reading count and timeout match
                // the calibration step's process.
                MeasureProcessing.MeasureProcessParameters txPowerMp = new MeasureProcessing.MeasureProcessParameters();
                txPowerMp.HighLimit = 40;
                txPowerMp.LowLimit = -70;
                txPowerMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                txPowerMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                txPowerMp.ProcessName = "OPEN_LOOP_POWER";
                txPowerMp.ReadingsToMeetCriteria = 3;
                txPowerMp.Resolution = 0.1;
                txPowerMp.StabilityMaxDeltaAllowed = 0.3;
                txPowerMp.Timeout = 5;
                txPowerMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                foundryNonSigCDMAParams.TxPowerMeasureProcess = txPowerMp;

                // The frequency error, time error, waveform quality, splatter and RSSI processes
                // repeat the calibration step's values exactly.
                MeasureProcessing.MeasureProcessParameters freqErrorMp = new MeasureProcessing.MeasureProcessParameters();
                freqErrorMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                freqErrorMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                freqErrorMp.ProcessName = "FREQ_ERR";
                freqErrorMp.ReadingsToMeetCriteria = 3;
                freqErrorMp.Resolution = 1.0;
                freqErrorMp.StabilityMaxDeltaAllowed = 15;
                freqErrorMp.Timeout = 5;
                freqErrorMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                foundryNonSigCDMAParams.FreqErrorMeasureProcess = freqErrorMp;

                MeasureProcessing.MeasureProcessParameters timeErrorMp = new MeasureProcessing.MeasureProcessParameters();
                timeErrorMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                timeErrorMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                timeErrorMp.ProcessName = "TIME_ERR";
                timeErrorMp.ReadingsToMeetCriteria = 3;
                timeErrorMp.Resolution = 0.1;
                timeErrorMp.StabilityMaxDeltaAllowed = 0.5;
                timeErrorMp.Timeout = 5;
                timeErrorMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                foundryNonSigCDMAParams.TimeErrorMeasureProcess = timeErrorMp;

                MeasureProcessing.MeasureProcessParameters waveformQualityMp = new MeasureProcessing.MeasureProcessParameters();
                waveformQualityMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                waveformQualityMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                waveformQualityMp.ProcessName = "WAVEFORM_QUALITY";
                waveformQualityMp.ReadingsToMeetCriteria = 3;
                waveformQualityMp.Resolution = 0.1;
                waveformQualityMp.StabilityMaxDeltaAllowed = 0.5;
                waveformQualityMp.Timeout = 5;
                waveformQualityMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                foundryNonSigCDMAParams.WaveformQualityMeasureProcess = waveformQualityMp;

                MeasureProcessing.MeasureProcessParameters splatterMp = new MeasureProcessing.MeasureProcessParameters();
                splatterMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                splatterMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                splatterMp.ProcessName = "SPLATTER";
                splatterMp.ReadingsToMeetCriteria = 3;
                splatterMp.Resolution = 0.1;
                splatterMp.StabilityMaxDeltaAllowed = 1.0;
                splatterMp.Timeout = 5;
                splatterMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                foundryNonSigCDMAParams.SplatterMeasureProcess = splatterMp;

                MeasureProcessing.MeasureProcessParameters rssiMp = new MeasureProcessing.MeasureProcessParameters();
                rssiMp.HighLimit = -10;
                rssiMp.LowLimit = -110;
                rssiMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                rssiMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                rssiMp.ProcessName = "RSSI";
                rssiMp.ReadingsToMeetCriteria = 3;
                rssiMp.Resolution = 0.1;
                rssiMp.StabilityMaxDeltaAllowed = 0.5;
                rssiMp.Timeout = 5;
                rssiMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                foundryNonSigCDMAParams.RssiMeasureProcess = rssiMp;

                // The SER spec is the same fixed pair, 10.5 over 0, as in the calibration step.
                TestSpec serSpec = new TestSpec();
                serSpec.AddLimits(10.5, 0);
                foundryNonSigCDMAParams.SerSpec = new TestSpec[] { serSpec };

                TestSpec rssiSpec45dBm = new TestSpec();
                TestSpec rssiSpec65dBm = new TestSpec();
                TestSpec rssiSpec85dBm = new TestSpec();
                TestSpec rssiSpec95dBm = new TestSpec();

                // Each RSSI limit pair is read from the device under a key naming its level. The
                // upper limit is passed first, matching the larger-first order of the fixed
                // AddLimits calls.
                rssiSpec45dBm.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
                rssiSpec65dBm.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
                rssiSpec85dBm.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
                rssiSpec95dBm.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));

                // The four RSSI specs are listed in the order -45, -65, -85, -95, the same order
                // as DownlinkPowersForMeasurements.
                foundryNonSigCDMAParams.RssiSpec = new TestSpec[] { rssiSpec45dBm, rssiSpec65dBm, rssiSpec85dBm, rssiSpec95dBm };

                TestSpec txPowerSpecMinus28dBm = new TestSpec();
                TestSpec txPowerSpecMinus8dBm = new TestSpec();
                TestSpec txPowerSpecPlus12dBm = new TestSpec();
                TestSpec txPowerSpecPlus22dBm = new TestSpec();

                // Open-loop power limits come from four device keys, again with the upper limit
                // first. The array below keeps them in the order -28, -8, 12, 22 dBm, which gives
                // as many entries as the downlink list.
                txPowerSpecMinus28dBm.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-28dBm"), GetLSL(device, "OPEN_LOOP_POWER_-28dBm"));
                txPowerSpecMinus8dBm.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-8dBm"), GetLSL(device, "OPEN_LOOP_POWER_-8dBm"));
                txPowerSpecPlus12dBm.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_12dBm"), GetLSL(device, "OPEN_LOOP_POWER_12dBm"));
                txPowerSpecPlus22dBm.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_22dBm"), GetLSL(device, "OPEN_LOOP_POWER_22dBm"));

                foundryNonSigCDMAParams.TxPowerSpec = new TestSpec[] { txPowerSpecMinus28dBm, txPowerSpecMinus8dBm, txPowerSpecPlus12dBm, txPowerSpecPlus22dBm };
                #endregion


                try
                {
                    // The pESN is recomputed and the cache reread on every attempt.
                    string computedpESN = Moto.Convert.ToPEsn(device.SerialNumber);

                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpESN));

                    string readpESN = cache.Read<string>("readpESN", "00000000");

                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readpESN));

                    // A cached value equal to the Read default is replaced by the computed pESN,
                    // so the runner gets either the cached value or the computed one.
                    if (readpESN.Equals("00000000"))
                    {
                        readpESN = computedpESN;
                    }

                    QualcommCdmaNonsignaling qualcommCdmaNonsignaling = new QualcommCdmaNonsignaling(foundryNonSigCDMAParams);
                    qualcommCdmaNonsignaling.SetCalTable(rfCalTable);
                    qualcommCdmaNonsignaling.SetTestSet(testSet);
                    qualcommCdmaNonsignaling.SetModel(device.Model);
                    qualcommCdmaNonsignaling.SetESN(readpESN);

                    #region Testing Scenario
                    //============ Execute Test ============ 
                    qualcommCdmaNonsignaling.SetLog(Moto.Log);
                    qualcommCdmaNonsignaling.SetDevice(device);
                    qualcommCdmaNonsignaling.SetRfTest(this);
                    qualcommCdmaNonsignaling.Execute();
                    // This line is reached only when Execute returns without throwing, and it is
                    // the only path to Passed.
                    res = StepResult.Passed;
                    #endregion
                }
                catch (Exception x)
                {
                    // The failure is logged with its message and stack trace and recorded as
                    // Failed instead of being thrown, which lets the loop try again.
                    Moto.Log.Debug(TAG, x.Message + Environment.NewLine + x.StackTrace);
                    res = StepResult.Failed;
                }

                // A passing attempt ends the loop at once, skipping the retry message.
                if (res == StepResult.Passed)
                    break;

                // This message is logged after every failed attempt, including the last. The value
                // i + 2 is the number of the next attempt: after the first failure (i = 0) it
                // reads 2.
                Moto.Log.Debug(TAG, "Test failed, retry for " + (i + 2) + " times...");
            }
            // The result is Failed if every attempt threw, Passed if one completed, and Unknown if
            // the loop never ran.
            return res;
        }
    }
}
