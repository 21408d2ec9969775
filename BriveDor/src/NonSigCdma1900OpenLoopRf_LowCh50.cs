/*
 * Runs the non-signalling CDMA 1900 open-loop RF step on a configurable low channel, and retries
 * the whole setup and run when a run throws. Each attempt reads device defaults and builds a fresh
 * parameter object with measurement processes and per-level spec limits. It then picks an ESN and
 * hands everything to the nonsignaling test object, whose Execute does the measuring. Only
 * transmit power and RSSI are measured, and the other processes are attached but switched off by
 * their flags. The step returns Passed after the first attempt whose Execute returns, and Failed
 * otherwise.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using System;
namespace BriveDor
{
    /// <summary>
    /// Low-channel twin of the high-channel step, reading Cdma1900_Low_Channel with a default of
    /// 50. Everything else must stay in step with the high-channel class.
    /// </summary>
    public class NonSigCdma1900OpenLoopRf_LowCh50 : RfTest
    {
        /// <summary>
        /// GetType returns the runtime type, so the tag is the full name of the actual instance's
        /// class and is rebuilt on each read.
        /// </summary>
        private string TAG => GetType().FullName;

        /// <summary>
        /// Retries the whole setup and run up to RetryTimes_On_Cdma_Failure times. A count of zero
        /// or less skips the loop and returns Failed.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // This holds only the latest attempt's outcome. Each pass overwrites it, so the
            // returned value reflects the last attempt run.
            StepResult result = StepResult.Failed;
            // This is the total number of attempts, so the default of 1 gives no retries.
            int retryAttempts = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);

            // Each pass rebuilds every parameter, process, spec and test object, so nothing is
            // carried from a failed attempt into the next. Device defaults are also re-read on
            // every pass.
            for (int attempt = 0; attempt < retryAttempts; attempt++)
            {
                // A value outside the ushort range makes Convert.ToUInt16 throw before the try
                // block, which ends the step without a retry.
                int channel = GetDefault(device, "Cdma1900_Low_Channel", 50);

                // DownlinkPowersForMeasurements, RssiSpec and TxPowerSpec are parallel four-entry
                // lists. Their order and length must match.
                var parameters = new QualcommCdmaNonsignalingParameters
                {
                    AwgnState = OnOffState.Off,
                    Band = RfBand.CELLULAR_BC2,
                    Channels = new ushort[] { Convert.ToUInt16(channel) },
                    DownlinkPowerForConnection = -70d,
                    DownlinkPowersForMeasurements = new[] { -45d, -65d, -85d, -95d },
                    EnableVfs = YesNoParameter.No,
                    EstablishConnection = YesNoParameter.No,
                    EvaluateAndLogResults = YesNoParameter.Yes,
                    ExpectedUplinkPower = 24d,
                    Fer95PctConfidenceState = OnOffState.On,
                    FerFramesToMeasure = 1000,
                    OcnsWalshCode = 53,
                    PagingChLevel = -12d,
                    PilotChLevel = -7d,
                    SyncChLevel = -16d,
                    TrafficChLevel = -15.6,
                    TrafficChWalshCode = 10,
                    MeasureCodeDomainPower = YesNoParameter.No,
                    MeasureFer = YesNoParameter.No,
                    MeasureFreqError = YesNoParameter.No,
                    MeasureRssi = YesNoParameter.Yes,
                    MeasureSer = YesNoParameter.No,
                    MeasureSplatter = YesNoParameter.No,
                    MeasureTimeError = YesNoParameter.No,
                    MeasureTxCurrent = YesNoParameter.No,
                    MeasureTxPower = YesNoParameter.Yes,
                    MeasureWaveformQuality = YesNoParameter.No,
                    RadioConfiguration = CdmaRadioConfiguration.RC1,
                    ReceiverPath = ReceiverPath.Main,
                    ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                        GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi")),
                    Ser95PctConfidenceState = OnOffState.On,
                    SerFramesToMeasure = 1000,
                    TerminateConnection = YesNoParameter.No,
                    UplinkPowerControl = PowerControlBitsPattern.e10on,
                    UplinkPowerControlOverride = YesNoParameter.Yes,
                    ReversePowerControlState = OnOffState.Off,
                    EnableCalibration = YesNoParameter.No,
                    AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0"),
                    DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true)
                };

                // Readings must stay within -70 to 40 and vary by no more than 0.3 across 3
                // samples within 5 seconds. The real limits are in TxPowerSpec.
                var txPowerProcessParams = new MeasureProcessing.MeasureProcessParameters
                {
                    HighLimit = 40d,
                    LowLimit = -70d,
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "OPEN_LOOP_POWER",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.3,
                    Timeout = 5d,
                    LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
                };

                // This process and the next three are used only if the matching Measure flags are
                // set to Yes.
                var freqErrorProcessParams = new MeasureProcessing.MeasureProcessParameters
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "FREQ_ERR",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 1d,
                    StabilityMaxDeltaAllowed = 15d,
                    Timeout = 5d,
                    LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
                };

                // Time error uses the same 3-reading, 5-second window as the other processes but
                // allows a drift of 0.5 at 0.1 resolution, where frequency error allows 15 at
                // resolution 1.
                var timeErrorProcessParams = new MeasureProcessing.MeasureProcessParameters
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "TIME_ERR",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.5,
                    Timeout = 5d,
                    LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
                };

                // Waveform quality uses the same stability settings as time error: drift of 0.5,
                // resolution 0.1.
                var waveformQualityProcessParams = new MeasureProcessing.MeasureProcessParameters
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "WAVEFORM_QUALITY",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.5,
                    Timeout = 5d,
                    LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
                };

                // Splatter allows a drift of 1, twice the time-error and waveform allowance.
                var splatterProcessParams = new MeasureProcessing.MeasureProcessParameters
                {
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "SPLATTER",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 1d,
                    Timeout = 5d,
                    LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
                };

                // Readings must stay within -110 to -10 and settle within 0.5 before averaging.
                // The per-level limits come from RssiSpec.
                var rssiProcessParams = new MeasureProcessing.MeasureProcessParameters
                {
                    HighLimit = -10d,
                    LowLimit = -110d,
                    MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec,
                    MeasureReturnType = MeasureProcessing.MeasureReturnType.Average,
                    ProcessName = "RSSI",
                    ReadingsToMeetCriteria = 3,
                    Resolution = 0.1,
                    StabilityMaxDeltaAllowed = 0.5,
                    Timeout = 5d,
                    LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage)
                };

                // Transmit power and RSSI are the two processes that run, because MeasureTxPower
                // and MeasureRssi are the only measurement flags set to Yes.
                parameters.TxPowerMeasureProcess = txPowerProcessParams;
                parameters.FreqErrorMeasureProcess = freqErrorProcessParams;
                parameters.TimeErrorMeasureProcess = timeErrorProcessParams;
                parameters.WaveformQualityMeasureProcess = waveformQualityProcessParams;
                parameters.SplatterMeasureProcess = splatterProcessParams;
                // The RSSI process produces the averaged received-level readings that are checked
                // against RssiSpec.
                parameters.RssiMeasureProcess = rssiProcessParams;

                var serSpec = new TestSpec();
                // The argument order is upper limit, then lower limit.
                serSpec.AddLimits(10.5d, 0d);
                // SerSpec has a single entry with fixed limits, unlike the RSSI and power specs,
                // which have one entry per level with limits read from the device.
                parameters.SerSpec = new[] { serSpec };

                // Each spec starts empty and gets one upper and one lower limit from the AddLimits
                // calls below.
                var rssiSpec1 = new TestSpec();
                var rssiSpec2 = new TestSpec();
                var rssiSpec3 = new TestSpec();
                var rssiSpec4 = new TestSpec();
                new TestSpec();

                // Spec order follows the downlink levels -45, -65, -85 and -95.
                rssiSpec1.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
                // GetUSL and GetLSL look up the two bounds by the same limit name, so renaming a
                // limit means changing both arguments on its line.
                rssiSpec2.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
                rssiSpec3.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
                rssiSpec4.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));

                // Array position decides which limit applies to which downlink level: index 0
                // pairs with -45 and index 3 with -95.
                parameters.RssiSpec = new[] { rssiSpec1, rssiSpec2, rssiSpec3, rssiSpec4 };

                // These four specs hold the transmit-power pass limits, one per downlink level,
                // filled in the same order as the RSSI specs.
                var txPowerSpec1 = new TestSpec();
                var txPowerSpec2 = new TestSpec();
                var txPowerSpec3 = new TestSpec();
                var txPowerSpec4 = new TestSpec();
                new TestSpec();

                // Spec order matches the downlink level order.
                txPowerSpec1.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-31dBm"), GetLSL(device, "OPEN_LOOP_POWER_-31dBm"));
                // Each downlink level and the power named in its limit add up to -76: -45 with
                // -31, -65 with -11, -85 with 9 and -95 with 19. So the power in each limit name
                // rises by as much as the downlink level falls.
                txPowerSpec2.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-11dBm"), GetLSL(device, "OPEN_LOOP_POWER_-11dBm"));
                txPowerSpec3.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_9dBm"), GetLSL(device, "OPEN_LOOP_POWER_9dBm"));
                txPowerSpec4.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_19dBm"), GetLSL(device, "OPEN_LOOP_POWER_19dBm"));

                // This array must keep the same length and order as RssiSpec and
                // DownlinkPowersForMeasurements.
                parameters.TxPowerSpec = new[] { txPowerSpec1, txPowerSpec2, txPowerSpec3, txPowerSpec4 };

                // Only the ESN handling and the run are inside the try. If Enum.Parse meets an
                // unknown receiver path name, or a limit lookup above throws, the exception leaves
                // the loop without a retry.
                try
                {
                    // The pESN is derived on every attempt, even when the cache supplies one, so a
                    // serial number that cannot be converted fails the attempt.
                    var generatedpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", $"Computed pESN (from MEID): {generatedpESN}");
                    // "00000000", or a missing cache entry, falls back to the pESN derived from
                    // the serial number.
                    var readpESN = cache.Read<string>("readpESN", "00000000");
                    // Both candidates are logged before the choice, so the log shows which value
                    // was available even when the fallback is not used.
                    Moto.Log.Debug("ESN", $"Read pESN (from unit): {readpESN}");
                    var valESN = readpESN;
                    // Equals here is an exact ordinal match. A cached 12345678 is used as it is,
                    // and only the exact string 00000000 switches to the derived value.
                    if (readpESN.Equals("00000000")) valESN = generatedpESN;

                    // The parameter object goes to the constructor, and every setter below is
                    // called before Execute so that the test object has its cal table, test set,
                    // model, ESN, log and device in place.
                    var test = new QualcommCdmaNonsignaling(parameters);
                    test.SetCalTable(rfCalTable);
                    test.SetTestSet(testSet);
                    test.SetModel(device.Model);
                    test.SetESN(valESN);
                    test.SetLog(Moto.Log);
                    test.SetDevice(device);
                    // This passes the current step itself to the test object.
                    test.SetRfTest(this);
                    test.Execute();

                    // Any run that does not throw counts as success and ends the retries.
                    result = StepResult.Passed;
                }
                catch (Exception ex)
                {
                    // The exception is logged with its stack trace and not rethrown, so control
                    // falls through to the retry check.
                    Moto.Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                    // Setting Failed here keeps the result correct for the return if this was the
                    // last allowed attempt.
                    result = StepResult.Failed;
                }

                // A passing attempt ends the loop at once, so later attempts never run and the
                // failure log line is skipped.
                if (result == StepResult.Passed)
                    break;

                // attempt + 2 is the 1-based number of the next attempt. This line is also logged
                // after the final attempt.
                Moto.Log.Debug(TAG, $"Test failed, retry for {attempt + 2} times...");
            }

            // This is Passed only when some attempt completed Execute. Otherwise it is Failed,
            // including when the loop never ran.
            return result;
        }
    }
}
