/*
 * Runs one CDMA 1900 (band CELLULAR_BC2) non-signaling quality step on the channel from the
 * Cdma1900_Mid_Channel setting, with splatter always measured. Each attempt fills a fresh
 * QualcommCdmaNonsignalingParameters with fixed levels, measurement flags, six measure-process
 * configurations and one SER spec. It passes this, with the cal table, test set, model, pESN, log,
 * device and this test, to a new QualcommCdmaNonsignaling and calls Execute. A pass is an Execute
 * that does not throw; exceptions are logged and retried up to the RetryTimes_On_Cdma_Failure
 * setting.
 */
using MeasureProcessing;
using Pritatro.NexTestEquipment.TestSet;
using System;

namespace BriveDor
{
    /// <summary>
    /// Runs the CDMA 1900 non-signaling quality measurements (TX power,
    /// frequency error, time error, waveform quality, SER and splatter)
    /// on the mid channel, retrying on failure.
    /// </summary>
    public class NonSigCdma1900QualityMidRf : RfTest
    {
        /// <summary>
        /// Full runtime type name, used as the tag on this step's debug log lines.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Returns Passed at the first attempt whose Execute completes, or Failed once the last
        /// allowed attempt has thrown.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Replaced on every attempt, and at least one attempt always runs, so this value is
            // never returned unchanged.
            ZendaZa.StepResult testStepResult = ZendaZa.StepResult.Passed;
            // Runs up to retryTimes attempts and returns the result of the last one. If retryTimes
            // is zero or negative, a single attempt is made.
            int retryTimes = Math.Max(1, this.GetDefault(device, "RetryTimes_On_Cdma_Failure", 1)); ;
            // Example: a RetryTimes_On_Cdma_Failure of 2 allows one retry after a failed first
            // attempt.
            for (int index = 0; index < retryTimes; index++)
            {
                // NonSigCdma1900TerminateRf reads the same setting with the same fallback of 650,
                // so both steps use the same channel. The value is read per attempt, so each retry
                // rebuilds everything.
                int Cdma_1900_Channel = this.GetDefault(device, "Cdma1900_Mid_Channel", 650);
                // Create instance of QualcommCdmaNonsignalingParameters
                QualcommCdmaNonsignalingParameters calPar = new QualcommCdmaNonsignalingParameters();
                // QualcommCdmaNonsignalingParameters Parameters
                calPar.AwgnState = OnOffState.Off;
                calPar.Band = RfBand.CELLULAR_BC2;
                // Channels, DownlinkPowersForMeasurements and SerSpec each have one element, so
                // this step measures one channel at one level.
                calPar.Channels = new ushort[1];
                // Convert.ToUInt16 throws OverflowException outside 0 to 65535; this is before the
                // try block, so it ends the step without a retry.
                calPar.Channels[0] = Convert.ToUInt16(Cdma_1900_Channel);
                calPar.DownlinkPowerForConnection = -70;
                calPar.DownlinkPowersForMeasurements = new double[1];
                // Same key as in the High and Low quality steps, so one setting controls this
                // level for all three.
                calPar.DownlinkPowersForMeasurements[0] = this.GetDefault(device, "CDMA_1900_DownlinkPowerForBerMeasurements", "-100.0");
                calPar.EnableVfs = YesNoParameter.No;
                // This step neither establishes nor terminates a connection;
                // NonSigCdma1900TerminateRf is the step here that sets TerminateConnection to Yes.
                calPar.EstablishConnection = YesNoParameter.No;
                calPar.EvaluateAndLogResults = YesNoParameter.Yes;
                calPar.ExpectedUplinkPower = this.GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");
                calPar.Fer95PctConfidenceState = OnOffState.On;
                calPar.FerFramesToMeasure = 1000;
                calPar.OcnsWalshCode = 53;
                calPar.PagingChLevel = -12;
                calPar.PilotChLevel = -7;
                calPar.SyncChLevel = -16;
                calPar.TrafficChLevel = -15.6;
                calPar.TrafficChWalshCode = 10;
                calPar.MeasureCodeDomainPower = YesNoParameter.No;
                calPar.MeasureFer = YesNoParameter.No;
                calPar.MeasureFreqError = YesNoParameter.Yes;
                calPar.MeasureRssi = YesNoParameter.No;
                calPar.MeasureSer = YesNoParameter.Yes;
                // Fixed to Yes, unlike the High step, which takes this flag from the model file
                // with a default of "NO".
                calPar.MeasureSplatter = YesNoParameter.Yes;
                calPar.MeasureTimeError = YesNoParameter.Yes;
                calPar.MeasureTxCurrent = YesNoParameter.No;
                calPar.MeasureTxPower = YesNoParameter.Yes;
                calPar.MeasureWaveformQuality = YesNoParameter.Yes;

                calPar.RadioConfiguration = CdmaRadioConfiguration.RC3;
                calPar.ReceiverPath = ReceiverPath.Main;
                // Enum.Parse matches names case-sensitively and throws ArgumentException for an
                // unknown one; being outside the try block, such a failure is not retried.
                calPar.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                    (Convert.ToString(this.GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"))));
                calPar.Ser95PctConfidenceState = OnOffState.On;
                calPar.SerFramesToMeasure = 1000;
                calPar.TerminateConnection = YesNoParameter.No;
                // Forces all-up power control bits with the override on; the terminate step uses
                // AllDown.
                calPar.UplinkPowerControl = PowerControlBitsPattern.AllUp;
                calPar.UplinkPowerControlOverride = YesNoParameter.Yes;
                calPar.ReversePowerControlState = OnOffState.On;
                calPar.EnableCalibration = YesNoParameter.No;
                calPar.AdditionalWaitTimeSec = this.GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0");
                calPar.DoCdmaEventDetection = this.GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);


                //MeasureProcessTxPow Parameters
                MeasureProcessing.MeasureProcessParameters TxPowerMeasureProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                // The processes share the Stable criterion, 3 readings, a 5.0 timeout and an
                // averaged result, and differ only in name, Resolution and
                // StabilityMaxDeltaAllowed (time error 0.1 and 0.5, waveform quality 0.1 and 1).
                TxPowerMeasureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                TxPowerMeasureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                TxPowerMeasureProcessParameters.ProcessName = "TX_POWER";
                TxPowerMeasureProcessParameters.ReadingsToMeetCriteria = 3;
                TxPowerMeasureProcessParameters.Resolution = 0.1;
                TxPowerMeasureProcessParameters.StabilityMaxDeltaAllowed = 0.75;
                TxPowerMeasureProcessParameters.Timeout = 5.0;
                // Measure processes log through the application logger, not through Moto.Log.
                TxPowerMeasureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                //MeasureProcessFreqErr Parameters
                MeasureProcessing.MeasureProcessParameters FreqErrorMeasureProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                FreqErrorMeasureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                FreqErrorMeasureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                FreqErrorMeasureProcessParameters.ProcessName = "FREQ_ERR";
                FreqErrorMeasureProcessParameters.ReadingsToMeetCriteria = 3;
                FreqErrorMeasureProcessParameters.Resolution = 1;
                // Frequency error allows the largest spread, 15, at a resolution of 1.
                FreqErrorMeasureProcessParameters.StabilityMaxDeltaAllowed = 15;
                FreqErrorMeasureProcessParameters.Timeout = 5.0;
                FreqErrorMeasureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                //MeasureProcessTimeErr Parameters
                MeasureProcessing.MeasureProcessParameters TimeErrorMeasureProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                TimeErrorMeasureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                TimeErrorMeasureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                TimeErrorMeasureProcessParameters.ProcessName = "TIME_ERR";
                TimeErrorMeasureProcessParameters.ReadingsToMeetCriteria = 3;
                TimeErrorMeasureProcessParameters.Resolution = 0.1;
                TimeErrorMeasureProcessParameters.StabilityMaxDeltaAllowed = 0.5;
                TimeErrorMeasureProcessParameters.Timeout = 5.0;
                TimeErrorMeasureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                //MeasureProcessWavQual Parameters
                MeasureProcessing.MeasureProcessParameters WaveformQualityMeasureProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                WaveformQualityMeasureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                WaveformQualityMeasureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                WaveformQualityMeasureProcessParameters.ProcessName = "WAVEFORM_QUALITY";
                WaveformQualityMeasureProcessParameters.ReadingsToMeetCriteria = 3;
                WaveformQualityMeasureProcessParameters.Resolution = 0.1;
                WaveformQualityMeasureProcessParameters.StabilityMaxDeltaAllowed = 1;
                WaveformQualityMeasureProcessParameters.Timeout = 5.0;
                WaveformQualityMeasureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                //MeasureProcessSplat Parameters
                MeasureProcessing.MeasureProcessParameters SplatterMeasureProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                SplatterMeasureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                SplatterMeasureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                SplatterMeasureProcessParameters.ProcessName = "SPLATTER";
                SplatterMeasureProcessParameters.ReadingsToMeetCriteria = 3;
                SplatterMeasureProcessParameters.Resolution = 0.1;
                SplatterMeasureProcessParameters.StabilityMaxDeltaAllowed = 3;
                SplatterMeasureProcessParameters.Timeout = 5.0;
                SplatterMeasureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                //MeasureProcessrssi Parameters
                MeasureProcessing.MeasureProcessParameters RssiMeasureProcessParameters = new MeasureProcessing.MeasureProcessParameters();
                RssiMeasureProcessParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                RssiMeasureProcessParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                RssiMeasureProcessParameters.ProcessName = "RSSI";
                RssiMeasureProcessParameters.ReadingsToMeetCriteria = 3;
                RssiMeasureProcessParameters.Resolution = 0.1;
                RssiMeasureProcessParameters.StabilityMaxDeltaAllowed = 0.5;
                RssiMeasureProcessParameters.Timeout = 5.0;
                RssiMeasureProcessParameters.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                // These properties are the only path by which the process settings reach the
                // runner, since calPar alone goes to its constructor.
                calPar.TxPowerMeasureProcess = TxPowerMeasureProcessParameters;
                calPar.FreqErrorMeasureProcess = FreqErrorMeasureProcessParameters;
                calPar.TimeErrorMeasureProcess = TimeErrorMeasureProcessParameters;
                calPar.WaveformQualityMeasureProcess = WaveformQualityMeasureProcessParameters;
                calPar.SplatterMeasureProcess = SplatterMeasureProcessParameters;
                calPar.RssiMeasureProcess = RssiMeasureProcessParameters;

                TestSpec serSpec = new TestSpec();
                // One SER spec with limits 10.5 and 0, in a one-element array that matches the
                // single channel.
                serSpec.AddLimits(10.5, 0);
                calPar.SerSpec = new TestSpec[1];
                calPar.SerSpec[0] = serSpec;
                try
                {
                    // Computed inside the try, so an exception from ToPEsn makes this attempt fail
                    // and lets the loop retry.
                    string pEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pEsn));
                    string readPEsn = cache.Read<string>("readpESN", "00000000");      // Test may update readPEsn
                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readPEsn));
                    // Example: when the cache has no readpESN, the sentinel "00000000" is returned
                    // and the computed pESN is sent instead; any other cached value is used as it
                    // is.
                    if (readPEsn.Equals("00000000"))
                    {
                         readPEsn = pEsn; 
                    }

                    // A new runner for each attempt, configured through every Set call before
                    // Execute, so a retry does not reuse a runner that has already failed.
                    QualcommCdmaNonsignaling qualcommCdmaNS = new QualcommCdmaNonsignaling(calPar);
                    qualcommCdmaNS.SetCalTable(this.rfCalTable);
                    qualcommCdmaNS.SetTestSet(testSet);
                    qualcommCdmaNS.SetModel(device.Model);
                    qualcommCdmaNS.SetESN(readPEsn);
                    qualcommCdmaNS.SetLog(Moto.Log);
                    qualcommCdmaNS.SetDevice(device);
                    qualcommCdmaNS.SetRfTest(this);
                    // With EvaluateAndLogResults set to Yes, checking against limits happens
                    // inside Execute; here only an exception marks the attempt failed.
                    qualcommCdmaNS.Execute();
                    testStepResult = ZendaZa.StepResult.Passed;
                }
                catch (Exception e)
                {
                    // Catches all exceptions, logs the message and stack trace under TAG, and
                    // records Failed so another attempt can run.
                    Moto.Log.Debug(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    testStepResult = ZendaZa.StepResult.Failed;
                }
                if (testStepResult == ZendaZa.StepResult.Passed)
                {
                    // A pass ends the loop at once.
                    break;
                }
                // Logs the next attempt's 1-based number (index + 2), including after the final
                // failure, when no further attempt follows.
                Moto.Log.Debug(TAG, string.Concat("Test failed, retry for ", (index + 2).ToString(), " times..."));
            }
            // Passed if any attempt completed, otherwise Failed.
            return testStepResult;
        }
    }
}
