/*
 * Runs one non-signaling CDMA RF test on band CELLULAR_BC0 at a single channel taken from the
 * device configuration (fallback 722), with only RSSI at four downlink levels and transmit power
 * switched on for measurement. Each attempt builds a fresh QualcommCdmaNonsignalingParameters
 * object with its measurement processes and spec limits, chooses a pESN, passes both to
 * QualcommCdmaNonsignaling along with the calibration table and test set, and calls Execute. An
 * attempt passes when Execute returns without throwing. A thrown exception is logged and the whole
 * attempt is rebuilt and repeated, up to RetryTimes_On_Cdma_Failure times, until one passes.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using Moto = MotoCfc.Moto;

using System;
using System.Management;
using System.Threading;
using System.IO.Ports;
using System.Diagnostics;

namespace BriveDor
{
    /// <summary>
    /// Its only work is the TestRun override; GetDefault, GetDefaultString, GetUSL, GetLSL,
    /// rfCalTable and testSet are used here but not declared in this class.
    /// </summary>
    public class NonSigCdma800OpenLoopRf_HighCh722 : RfTest
    {
        /// <summary>
        /// Uses the runtime type's full name, so log lines carry the concrete class name, including
        /// that of any subclass.
        /// </summary>
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Returns Passed from the first attempt whose Execute completes, otherwise Failed.
        /// Example: with RetryTimes_On_Cdma_Failure = 3 and Execute throwing twice then succeeding,
        /// iLoop 0 and 1 fail, iLoop 2 sets Passed and breaks.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // If RetryTimes_On_Cdma_Failure is 0 or negative the loop never runs and this initial
            // Failed is returned.
            StepResult rf_result = StepResult.Failed;

            // Read once, before the loop; the fallback of 1 gives a single attempt and no retry.
            int reTestTimes = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);
            for (int iLoop = 0; iLoop < reTestTimes; iLoop++)
            {
                // Configuration is re-read and every parameter object rebuilt on each attempt, so
                // nothing set during a failed attempt carries into the next.
                int chanIntValue = GetDefault(device, "Cdma800_High_Channel", 722);
                QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();
                parameters.AwgnState = OnOffState.Off;
                parameters.Band = RfBand.CELLULAR_BC0;
                parameters.Channels = new ushort[1];

                // Convert.ToUInt16 throws OverflowException for a channel below 0 or above 65535;
                // this runs outside the try, so the exception leaves TestRun instead of counting
                // as a failed attempt.
                parameters.Channels[0] = Convert.ToUInt16(chanIntValue);
                parameters.DownlinkPowerForConnection = -70;
                // The four levels line up with the RssiSpec entries below by key name: -45 with
                // RSSI_-45, down to -95 with RSSI_-95.
                parameters.DownlinkPowersForMeasurements = new double[4];
                parameters.DownlinkPowersForMeasurements[0] = -45.0;
                parameters.DownlinkPowersForMeasurements[1] = -65.0;
                parameters.DownlinkPowersForMeasurements[2] = -85.0;
                parameters.DownlinkPowersForMeasurements[3] = -95.0;
                parameters.EnableVfs = YesNoParameter.No;
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                parameters.ExpectedUplinkPower = 24;
                parameters.Fer95PctConfidenceState = OnOffState.On;
                parameters.FerFramesToMeasure = 1000;
                parameters.OcnsWalshCode = 53;
                parameters.PagingChLevel = -12;
                parameters.PilotChLevel = -7;
                parameters.SyncChLevel = -16;
                parameters.TrafficChLevel = -15.6;
                parameters.TrafficChWalshCode = 10;
                // Of the Measure flags only MeasureRssi and MeasureTxPower are Yes; the frequency
                // error, time error, waveform quality and splatter processes built below are still
                // attached to the parameters.
                parameters.MeasureCodeDomainPower = YesNoParameter.No;
                parameters.MeasureFer = YesNoParameter.No;
                parameters.MeasureFreqError = YesNoParameter.No;
                parameters.MeasureRssi = YesNoParameter.Yes;
                parameters.MeasureSer = YesNoParameter.No;
                parameters.MeasureSplatter = YesNoParameter.No;
                parameters.MeasureTimeError = YesNoParameter.No;
                parameters.MeasureTxCurrent = YesNoParameter.No;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.MeasureWaveformQuality = YesNoParameter.No;
                parameters.RadioConfiguration = CdmaRadioConfiguration.RC3;

                parameters.ReceiverPath = ReceiverPath.Main;
                // Enum.Parse is case-sensitive and throws ArgumentException when the configured
                // text names no ReceiverPathControlType member; like the channel conversion it
                // runs before the try and escapes TestRun.
                parameters.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
                parameters.Ser95PctConfidenceState = OnOffState.On;
                parameters.SerFramesToMeasure = 1000;
                parameters.TerminateConnection = YesNoParameter.No;
                parameters.UplinkPowerControl = PowerControlBitsPattern.OneZero;
                parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
                parameters.ReversePowerControlState = OnOffState.Off;
                parameters.EnableCalibration = YesNoParameter.No;
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0"); //Input additional wait time for CDMA signaling
                // Read as a bool, with true when the device configuration gives no other value.
                parameters.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

                // measurement process
                MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
                // StableInSpec with a -70 to 40 window, 3 readings to meet it, 0.3 allowed
                // stability delta, 0.1 resolution, a Timeout of 5 and the average returned.
                txPowerMeasureProcess.HighLimit = 40.0;
                txPowerMeasureProcess.LowLimit = -70;
                txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                txPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
                txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
                txPowerMeasureProcess.Resolution = 0.1;
                txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.3;
                txPowerMeasureProcess.Timeout = 5;
                txPowerMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                // This process and the next three use Stable criteria with no limits set; they
                // differ only in ProcessName, Resolution and StabilityMaxDeltaAllowed.
                MeasureProcessing.MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
                freqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                freqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                freqErrorMeasureProcess.ProcessName = "FREQ_ERR";
                freqErrorMeasureProcess.ReadingsToMeetCriteria = 3;
                freqErrorMeasureProcess.Resolution = 1;
                freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 15;
                freqErrorMeasureProcess.Timeout = 5;
                freqErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters timeErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
                timeErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                timeErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                timeErrorMeasureProcess.ProcessName = "TIME_ERR";
                timeErrorMeasureProcess.ReadingsToMeetCriteria = 3;
                timeErrorMeasureProcess.Resolution = 0.1;
                timeErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.5;
                timeErrorMeasureProcess.Timeout = 5;
                timeErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters waveformQualityMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
                waveformQualityMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                waveformQualityMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                waveformQualityMeasureProcess.ProcessName = "WAVEFORM_QUALITY";
                waveformQualityMeasureProcess.ReadingsToMeetCriteria = 3;
                waveformQualityMeasureProcess.Resolution = 0.1;
                waveformQualityMeasureProcess.StabilityMaxDeltaAllowed = 0.5;
                waveformQualityMeasureProcess.Timeout = 5;
                waveformQualityMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters splatterMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
                splatterMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                splatterMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                splatterMeasureProcess.ProcessName = "SPLATTER";
                splatterMeasureProcess.ReadingsToMeetCriteria = 3;
                splatterMeasureProcess.Resolution = 0.1;
                splatterMeasureProcess.StabilityMaxDeltaAllowed = 1;
                splatterMeasureProcess.Timeout = 5;
                splatterMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters rssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
                // This -110 to -10 window belongs to the measurement process and is separate from
                // the per-level RssiSpec limits set further down.
                rssiMeasureProcess.HighLimit = -10;
                rssiMeasureProcess.LowLimit = -110;
                rssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                rssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                rssiMeasureProcess.ProcessName = "RSSI";
                rssiMeasureProcess.ReadingsToMeetCriteria = 3;
                rssiMeasureProcess.Resolution = 0.1;
                rssiMeasureProcess.StabilityMaxDeltaAllowed = 0.5;
                rssiMeasureProcess.Timeout = 5;
                rssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                // Every process object is attached here; a new set is made on each attempt.
                parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
                parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;
                parameters.TimeErrorMeasureProcess = timeErrorMeasureProcess; ;
                parameters.WaveformQualityMeasureProcess = waveformQualityMeasureProcess;
                parameters.SplatterMeasureProcess = splatterMeasureProcess;
                parameters.RssiMeasureProcess = rssiMeasureProcess;

                TestSpec serSpec = new TestSpec();
                // AddLimits takes upper then lower, the same order as the GetUSL, GetLSL pairs
                // below, so this SER spec spans 0.0 to 10.5.
                serSpec.AddLimits(10.5, 0.0);
                parameters.SerSpec = new TestSpec[1] { serSpec };
                TestSpec rssiSpec1 = new TestSpec();
                TestSpec rssiSpec2 = new TestSpec();
                TestSpec rssiSpec3 = new TestSpec();
                TestSpec rssiSpec4 = new TestSpec();
                TestSpec rssiSpec5 = new TestSpec();
                // Each level's limits come from the device spec by key, upper through GetUSL and
                // lower through GetLSL; RssiSpec keeps the same order as
                // DownlinkPowersForMeasurements.
                rssiSpec1.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
                rssiSpec2.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
                rssiSpec3.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
                rssiSpec4.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));

                parameters.RssiSpec = new TestSpec[4] { rssiSpec1, rssiSpec2, rssiSpec3, rssiSpec4 };
                TestSpec txPowerSpec1 = new TestSpec();
                TestSpec txPowerSpec2 = new TestSpec();
                TestSpec txPowerSpec3 = new TestSpec();
                TestSpec txPowerSpec4 = new TestSpec();
                TestSpec txPowerSpec5 = new TestSpec();
                // The four open-loop power specs use keys for -28, -8, 12 and 22 dBm, and
                // TxPowerSpec holds them in that order.
                txPowerSpec1.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-28dBm"), GetLSL(device, "OPEN_LOOP_POWER_-28dBm"));
                txPowerSpec2.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-8dBm"), GetLSL(device, "OPEN_LOOP_POWER_-8dBm"));
                txPowerSpec3.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_12dBm"), GetLSL(device, "OPEN_LOOP_POWER_12dBm"));
                txPowerSpec4.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_22dBm"), GetLSL(device, "OPEN_LOOP_POWER_22dBm"));

                parameters.TxPowerSpec = new TestSpec[4] { txPowerSpec1, txPowerSpec2, txPowerSpec3, txPowerSpec4 };
                

                try
                {
                    // Get ESN to pass to test apps
                    string esn = Moto.Convert.ToPEsn(device.SerialNumber);
                    // Both the computed and the cached value are logged before one is chosen, so
                    // the log shows which ESN source was present.
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", esn));

                    // Read pESN from unit
                    string readPesn = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readPesn));

                    // "00000000" is also the fallback for a missing cache entry, so an absent
                    // entry and that stored value both lead to the computed pESN. Example: with no
                    // "readpESN" in the cache, SetESN receives esn.
                    if (readPesn.Equals("00000000"))
                    {
                        readPesn = esn;
                    }

                    // The parameters go in through the constructor and every Set call precedes
                    // Execute; SetRfTest passes this step itself.
                    QualcommCdmaNonsignaling nonsig = new QualcommCdmaNonsignaling(parameters);
                    nonsig.SetCalTable(rfCalTable);
                    nonsig.SetTestSet(testSet);
                    nonsig.SetModel(device.Model);
                    nonsig.SetESN(readPesn);
                    nonsig.SetLog(Moto.Log);
                    nonsig.SetDevice(device);
                    nonsig.SetRfTest(this);
                    nonsig.Execute();

                    // Reached only when nothing above threw, so a pass means Execute returned
                    // normally; no measured value is inspected here.
                    rf_result = StepResult.Passed;
                }
                catch (Exception e)
                {
                    // Any exception from the pESN conversion, the setters or Execute is logged
                    // with its stack trace under TAG and fails this attempt.
                    Moto.Log.Debug(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    rf_result = StepResult.Failed;
                }

                if (rf_result != StepResult.Passed)
                {
                    // iLoop + 2 is the number of the next attempt: after the first failure (iLoop
                    // 0) it logs 2. The line is also written after the last allowed attempt, after
                    // which the loop exits with Failed.
                    Moto.Log.Debug(TAG, "Test failed, retry for " + (iLoop + 2) + " times...");
                }
                else
                {
                    break;
                }
            } // end of iLoop

            // Passed via the break, or Failed from the last attempt or from the initial value when
            // no attempt ran.
            return rf_result;
        }
    }
}
