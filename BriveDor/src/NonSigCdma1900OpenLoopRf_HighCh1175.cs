/*
 * Runs a non-signaling CDMA receive and open-loop transmit check on one channel. It fills a
 * QualcommCdmaNonsignaling parameter set from fixed values and per-device settings, then passes it
 * to that class's Execute along with the calibration table, test set, model, ESN value and device.
 * Only RSSI and transmit power are switched on for measurement, and their limits come from GetUSL
 * and GetLSL lookups keyed by level labels. A run passes when Execute returns without throwing.
 * Any exception inside the try block is logged and leads to another attempt, up to the configured
 * retry count.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using System;

namespace BriveDor
{
    /// <summary>
    /// Uses rfCalTable, testSet, GetDefault, GetUSL and GetLSL, which are inherited from RfTest
    /// because this class does not declare them.
    /// </summary>
    public class NonSigCdma1900OpenLoopRf_HighCh1175 : RfTest
    {
        /// <summary>
        /// Recomputed on each access and used as the tag for this step's debug log lines.
        /// </summary>
        private string TAG => GetType().FullName;

        /// <summary>
        /// Builds a fresh parameter set and runs the test up to RetryTimes_On_Cdma_Failure times,
        /// stopping at the first run that completes without throwing. If the setting is zero or
        /// negative the loop never runs and the step returns Failed.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Overwritten on every attempt, so the value left after the last attempt run is what
            // the step returns.
            StepResult result = StepResult.Failed;
            // Falls back to 1, which gives a single attempt with no retry.
            int retryAttempts = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);

            for (int attempt = 0; attempt < retryAttempts; attempt++)
            {
                // Read inside the loop, so every attempt rebuilds the parameter set from current
                // settings. Convert.ToUInt16 throws OverflowException for values outside 0 to
                // 65535. That happens before the try block, so the exception leaves TestRun
                // without a retry.
                int channel = GetDefault(device, "Cdma1900_High_Channel", 1175);

                // Only MeasureRssi and MeasureTxPower are Yes. ReceiverPathControl is parsed by
                // member name from a setting. A name that is not a member makes Enum.Parse throw
                // ArgumentException outside the try block, so no retry follows.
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

                // Transmit power uses StableInSpec with a -70 to 40 window, three readings, a 0.3
                // maximum delta and a timeout of 5, and it returns the average. All six process
                // objects log through the same application logger.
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

                // The frequency, time error, waveform quality and splatter processes use Stable
                // with no limits set. They differ only in resolution and allowed delta, and they
                // are attached even though their Measure flags are No.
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

                // RSSI is the other StableInSpec process, bounded from -110 through -10.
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

                // Each measurement property gets its own process object, so editing one process's
                // settings leaves the others unchanged.
                parameters.TxPowerMeasureProcess = txPowerProcessParams;
                parameters.FreqErrorMeasureProcess = freqErrorProcessParams;
                parameters.TimeErrorMeasureProcess = timeErrorProcessParams;
                parameters.WaveformQualityMeasureProcess = waveformQualityProcessParams;
                parameters.SplatterMeasureProcess = splatterProcessParams;
                parameters.RssiMeasureProcess = rssiProcessParams;

                var serSpec = new TestSpec();
                // AddLimits takes the upper limit first, matching the GetUSL, GetLSL order below,
                // so SER is bounded by 0 and 10.5.
                serSpec.AddLimits(10.5d, 0d);
                parameters.SerSpec = new[] { serSpec };

                var rssiSpec1 = new TestSpec();
                var rssiSpec2 = new TestSpec();
                var rssiSpec3 = new TestSpec();
                var rssiSpec4 = new TestSpec();
                new TestSpec();

                // The four RSSI keys name the four DownlinkPowersForMeasurements values in the
                // same order, with -45 first.
                rssiSpec1.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
                rssiSpec2.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
                rssiSpec3.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
                rssiSpec4.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));

                parameters.RssiSpec = new[] { rssiSpec1, rssiSpec2, rssiSpec3, rssiSpec4 };

                var txPowerSpec1 = new TestSpec();
                var txPowerSpec2 = new TestSpec();
                var txPowerSpec3 = new TestSpec();
                var txPowerSpec4 = new TestSpec();
                new TestSpec();

                // Transmit power limits are looked up by four output labels from -31 to 19, in
                // ascending order within the array.
                txPowerSpec1.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-31dBm"), GetLSL(device, "OPEN_LOOP_POWER_-31dBm"));
                txPowerSpec2.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-11dBm"), GetLSL(device, "OPEN_LOOP_POWER_-11dBm"));
                txPowerSpec3.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_9dBm"), GetLSL(device, "OPEN_LOOP_POWER_9dBm"));
                txPowerSpec4.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_19dBm"), GetLSL(device, "OPEN_LOOP_POWER_19dBm"));

                parameters.TxPowerSpec = new[] { txPowerSpec1, txPowerSpec2, txPowerSpec3, txPowerSpec4 };

                try
                {
                    // Both the serial-derived value and the cached one are logged under the ESN
                    // tag before one of them is chosen.
                    var generatedpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", $"Computed pESN (from MEID): {generatedpESN}");
                    var readpESN = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", $"Read pESN (from unit): {readpESN}");
                    var valESN = readpESN;
                    // The cached value is used unless it equals the eight-character string given
                    // as the read default. In that case the serial-derived value goes to SetESN.
                    if (readpESN.Equals("00000000")) valESN = generatedpESN;

                    // All setters run before Execute, which works from the parameter set built
                    // above and takes this step as its RfTest.
                    var test = new QualcommCdmaNonsignaling(parameters);
                    test.SetCalTable(rfCalTable);
                    test.SetTestSet(testSet);
                    test.SetModel(device.Model);
                    test.SetESN(valESN);
                    test.SetLog(Moto.Log);
                    test.SetDevice(device);
                    test.SetRfTest(this);
                    test.Execute();

                    // Reached only when Execute returns normally.
                    result = StepResult.Passed;
                }
                catch (Exception ex)
                {
                    // Message and stack trace go only to the debug log. The exception is not
                    // rethrown, so the loop goes on to the pass check and a possible next attempt.
                    Moto.Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                    result = StepResult.Failed;
                }

                if (result == StepResult.Passed)
                    break;

                // Logs the 1-based number of the next attempt. For example, after attempt index 0
                // fails, it reports 2.
                Moto.Log.Debug(TAG, $"Test failed, retry for {attempt + 2} times...");
            }

            return result;
        }
    }
}
