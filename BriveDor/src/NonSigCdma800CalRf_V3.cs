/*
 * Runs one non-signaling CDMA measurement on a single 800 band channel with one downlink
 * measurement level, repeating the whole attempt up to a configured number of times. Each attempt
 * builds a fresh parameter set with six measurement process settings and one SER limit, picks the
 * pESN from the cache or computes it from the serial number, and hands everything to a
 * QualcommCdmaNonsignalingCal_V2 runner. An exception from that block marks the attempt Failed,
 * and the first attempt that finishes without one ends the loop as Passed. The method returns the
 * last attempt's result, or Unknown when no attempt runs.
 */
using System;
using System.Diagnostics;
using System.Web;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Single-channel calibration-style measurement on the 800 mid channel, repeated as a whole on
    /// failure.
    /// </summary>
    public class NonSigCdma800CalRf_V3 : RfTest
    {
        /// <summary>
        /// Uses the runtime type's full name, so a subclass logs under its own name.
        /// </summary>
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // None is returned unchanged if RetryTimes_On_Cdma_Failure is 0 or negative, because
            // the loop never runs.
            StepResult ret = StepResult.Unknown;
            // This is the total number of attempts, not extra retries: the default of 1 gives a
            // single try.
            int retryTimes = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);
            // Example: with retryTimes 3, if attempts 0 and 1 throw and attempt 2 returns
            // normally, ret ends Passed and the loop breaks; if all three throw, ret ends Failed.
            for (int tryNo = 0; tryNo < retryTimes; tryNo++) 
            {
                // Read again on every attempt with a default of 358; the Convert.ToUInt16 below is
                // outside the try, so a value outside 0 to 65535 throws out of TestRun instead of
                // failing an attempt.
                int channel = GetDefault(device, "Cdma800_Mid_Channel", 358);
                // Built fresh on every attempt, so nothing changed by a failed run carries into
                // the next one.
                QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();

                parameters.AwgnState = OnOffState.Off;
                parameters.Band = RfBand.CELLULAR_BC0;
                // Single slot, so only this one channel is measured.
                parameters.Channels = new ushort[1];
                parameters.Channels[0] = Convert.ToUInt16(channel);
                parameters.DownlinkPowerForConnection = -70.0;
                // One measurement level, matching the single SerSpec entry set further down.
                parameters.DownlinkPowersForMeasurements = new double[1];
                parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "CDMA_800_DownlinkPowerForBerMeasurements", "-100.0");
                // These Enum.Parse and GetDefault calls are outside the try, so bad configuration
                // throws out of TestRun instead of using up an attempt.
                parameters.DutReportLogging = (OnOffState)Enum.Parse(typeof(OnOffState), GetDefaultString(device, "DUT_Report_Log_On_Off", "Off"));
                parameters.EnableVfs = YesNoParameter.No;
                // Neither sets up nor ends a connection, unlike the channel-by-channel tests,
                // which set both to Yes.
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                parameters.ExpectedUplinkPower = GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");
                // FER confidence and frame count are filled in although MeasureFer is No below.
                parameters.Fer95PctConfidenceState = OnOffState.On;
                parameters.FerFramesToMeasure = 1000;
                parameters.OcnsWalshCode = 53;
                // Same channel levels and Walsh codes as in the channel-by-channel tests.
                parameters.PagingChLevel = -12.0;
                parameters.PilotChLevel = -7.0;
                parameters.SyncChLevel = -16.0;
                parameters.TrafficChLevel = -15.6;
                parameters.TrafficChWalshCode = 10;
                // Code domain power, FER and transmit current are off; the other listed quantities
                // are measured, and each measured one gets a process setting below.
                parameters.MeasureCodeDomainPower = YesNoParameter.No;
                parameters.MeasureFer = YesNoParameter.No;
                parameters.MeasureFreqError = YesNoParameter.Yes;
                // Measures RSSI together with transmit quality and SER in one run.
                parameters.MeasureRssi = YesNoParameter.Yes;
                parameters.MeasureSer = YesNoParameter.Yes;
                parameters.MeasureSplatter = YesNoParameter.Yes;
                parameters.MeasureTimeError = YesNoParameter.Yes;
                parameters.MeasureTxCurrent = YesNoParameter.No;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.MeasureWaveformQuality = YesNoParameter.Yes;
                parameters.RadioConfiguration = CdmaRadioConfiguration.RC1;
                parameters.ReceiverPath = ReceiverPath.Main;
                parameters.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
                parameters.Ser95PctConfidenceState = OnOffState.On;
                parameters.SerFramesToMeasure = 1000;
                parameters.TerminateConnection = YesNoParameter.No;
                // Same power control setup as the transmit quality test, and unlike the open-loop
                // test, which uses Upper with reverse power control off.
                parameters.UplinkPowerControl = PowerControlBitsPattern.Off;
                parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
                parameters.ReversePowerControlState = OnOffState.On;
                // Calibration stays off even though the Cal_V2 runner is used.
                parameters.EnableCalibration = YesNoParameter.No;
                // Default wait is 1.7 seconds, compared with 0.2 in the channel-by-channel tests.
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "1.7");
                // Default is true when the key is not configured.
                parameters.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);


                MeasureProcessing.MeasureProcessParameters txPowerParameters = new MeasureProcessing.MeasureProcessParameters();
                // Stable without HighLimit or LowLimit, so readings only have to settle, not fall
                // inside a window as with StableInSpec in the open-loop test.
                txPowerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                txPowerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                txPowerParameters.ProcessName = "TX_POWER";
                txPowerParameters.ReadingsToMeetCriteria = 3;
                txPowerParameters.Resolution = 0.1;
                txPowerParameters.StabilityMaxDeltaAllowed = 0.4;
                txPowerParameters.Timeout = 5.0;
                txPowerParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                // Coarser than the others: resolution 1 and a stability delta of 15.
                MeasureProcessing.MeasureProcessParameters freqErrorParameters = new MeasureProcessing.MeasureProcessParameters();
                freqErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                freqErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                freqErrorParameters.ProcessName = "FREQ_ERR";
                freqErrorParameters.ReadingsToMeetCriteria = 3;
                freqErrorParameters.Resolution = 1;
                freqErrorParameters.StabilityMaxDeltaAllowed = 15;
                freqErrorParameters.Timeout = 5.0;
                freqErrorParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                MeasureProcessing.MeasureProcessParameters timeErrorParameters = new MeasureProcessing.MeasureProcessParameters();
                timeErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                timeErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                timeErrorParameters.ProcessName = "TIME_ERR";
                timeErrorParameters.ReadingsToMeetCriteria = 3;
                timeErrorParameters.Resolution = 0.1;
                timeErrorParameters.StabilityMaxDeltaAllowed = 0.5;
                timeErrorParameters.Timeout = 5.0;
                timeErrorParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                MeasureProcessing.MeasureProcessParameters waveformQualityParameters = new MeasureProcessing.MeasureProcessParameters();
                waveformQualityParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                waveformQualityParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                waveformQualityParameters.ProcessName = "WAVEFORM_QUALITY";
                waveformQualityParameters.ReadingsToMeetCriteria = 3;
                waveformQualityParameters.Resolution = 0.1;
                waveformQualityParameters.StabilityMaxDeltaAllowed = 0.5;
                waveformQualityParameters.Timeout = 5.0;
                waveformQualityParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                // Allows the widest stability delta, 3, of the six processes.
                MeasureProcessing.MeasureProcessParameters splatterParameters = new MeasureProcessing.MeasureProcessParameters();
                splatterParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                splatterParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                splatterParameters.ProcessName = "SPLATTER";
                splatterParameters.ReadingsToMeetCriteria = 3;
                splatterParameters.Resolution = 0.1;
                splatterParameters.StabilityMaxDeltaAllowed = 3;
                splatterParameters.Timeout = 5.0;
                splatterParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
                // Splatter is the only process here with a reading cap, at 25.
                splatterParameters.MaxReadingsAllowed = 25;

                MeasureProcessing.MeasureProcessParameters rssiParameters = new MeasureProcessing.MeasureProcessParameters();
                rssiParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                rssiParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                rssiParameters.ProcessName = "RSSI";
                rssiParameters.ReadingsToMeetCriteria = 3;
                rssiParameters.Resolution = 0.1;
                rssiParameters.StabilityMaxDeltaAllowed = 0.5;
                rssiParameters.Timeout = 5.0;
                rssiParameters.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                // Each process is attached to its matching slot; a measurement switched off would
                // leave its process unused.
                parameters.TxPowerMeasureProcess = txPowerParameters;
                parameters.FreqErrorMeasureProcess = freqErrorParameters;
                parameters.TimeErrorMeasureProcess = timeErrorParameters;
                parameters.WaveformQualityMeasureProcess = waveformQualityParameters;
                parameters.SplatterMeasureProcess = splatterParameters;
                parameters.RssiMeasureProcess = rssiParameters;

                TestSpec serSpec = new TestSpec();
                // Upper limit first and lower second, the same order as GetUSL then GetLSL in the
                // open-loop test.
                serSpec.AddLimits(10.5, 0.0);
                parameters.SerSpec = new TestSpec[1];
                parameters.SerSpec[0] = serSpec;

                try
                {
                    // Inside the try, so an exception while computing the pESN fails the attempt
                    // and leads to a retry.
                    String computedPEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", "Computed pESN (from MEID): " + computedPEsn);
                    String readpESN = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", "Read pESN (from unit): " + readpESN);
                    //It means there is no read pesn from DUT, using the computed one.
                    if (readpESN.Equals("00000000"))
                        readpESN = computedPEsn;

                    // Uses the Cal_V2 runner and not the plain non-signaling runner used by the
                    // channel tests.
                    QualcommCdmaNonsignalingCal_V2 qcn = new QualcommCdmaNonsignalingCal_V2(parameters);
                    // rfCalTable and testSet come from the base class and are passed to the runner
                    // before Execute.
                    qcn.SetCalTable(rfCalTable);
                    qcn.SetTestSet(testSet);
                    qcn.SetModel(device.Model);
                    qcn.SetESN(readpESN);
                    qcn.SetLog(Moto.Log);
                    qcn.SetDevice(device);
                    qcn.SetRfTest(this);
                    // Passed is set only if Execute returns without throwing.
                    qcn.Execute();
                    ret = StepResult.Passed;
                }
                catch (Exception e)
                {
                    // Logged at Debug level, where the channel-by-channel tests use Error.
                    Moto.Log.Debug(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    ret = StepResult.Failed;
                }
                // Leaves the loop on the first pass, so no further attempts run.
                if (ret == StepResult.Passed)
                    break;

                // tryNo + 2 is the number of the next attempt, so after the first failure it
                // reports 2; it is also logged after the last failed attempt even though no
                // further attempt follows.
                Moto.Log.Debug(TAG, "Test failed, retry for " + (tryNo + 2).ToString() + " times...");
            }
            // Holds the result of the last attempt made.
            return ret;
        }
    }
}
