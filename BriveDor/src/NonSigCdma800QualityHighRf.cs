/*
 * Runs a non-signaling CDMA quality measurement in the cellular band BC0 on a single channel read
 * from the device defaults. On each attempt, TestRun builds a new parameter set with measurement
 * processes and an SER limit, chooses the pESN to report, and passes everything to a
 * QualcommCdmaNonsignaling runner before calling Execute. An attempt passes when Execute returns
 * without throwing. A thrown exception is logged and the attempt is repeated, up to the configured
 * retry count. Splatter measurement is switched on or off by a model-file entry.
 */
using System;
using System.Linq;
using ZendaZa;
using System.Windows.Forms;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
namespace BriveDor
{
    public class NonSigCdma800QualityHighRf : RfTest
    {
        /// <summary>
        /// Evaluated on every access from the runtime type, so a derived class logs under its own
        /// full name.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        
        protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
        {
            
            ZendaZa.StepResult result = StepResult.Unknown;

            // If this value is zero or negative the loop body never runs and TestRun returns
            // StepResult.Unknown.
            int totalRetries = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);

            for (int i = 0; i < totalRetries; i++)
            {
                // The channel is read again on each pass, and 722 is the fallback passed to
                // GetDefault.
                int chan = GetDefault(device, "Cdma800_High_Channel", 722);
                 
                QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();

                parameters.AwgnState = OnOffState.Off;
                parameters.Band = RfBand.CELLULAR_BC0;
                // Convert.ToUInt16 throws OverflowException for a channel below 0 or above 65535.
                // Because this happens before the try block, that failure leaves TestRun at once
                // and is not retried.
                parameters.Channels = new ushort[] { Convert.ToUInt16(chan) };
                // Enum.Parse matches member names case-sensitively. Text that names no OnOffState
                // member throws ArgumentException outside the try block, so it is not retried. The
                // ReceiverPathControl parse below behaves the same way.
                parameters.DutReportLogging = (OnOffState)Enum.Parse(typeof(OnOffState), GetDefaultString(device, "DUT_Report_Log_On_Off", "Off"));
                parameters.DownlinkPowerForConnection = -70.0;
                parameters.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "CDMA_800_DownlinkPowerForBerMeasurements", "-100.0") };
                parameters.EnableVfs = YesNoParameter.No;
                parameters.EstablishConnection = YesNoParameter.No;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                parameters.ExpectedUplinkPower = GetDefault(device, "CDMA_Expected_Uplink_Power", "25.0");
                parameters.Fer95PctConfidenceState = OnOffState.On;
                parameters.FerFramesToMeasure = 1000;
                parameters.OcnsWalshCode = 53;
                parameters.PagingChLevel = -12.0;
                parameters.PilotChLevel = -7.0;
                parameters.SyncChLevel = -16.0;
                parameters.TrafficChLevel = -15.6;
                parameters.TrafficChWalshCode = 10;
                parameters.MeasureCodeDomainPower = YesNoParameter.No;
                parameters.MeasureFer = YesNoParameter.No;
                parameters.MeasureFreqError = YesNoParameter.Yes;
                parameters.MeasureRssi = YesNoParameter.No;
                parameters.MeasureSer = YesNoParameter.Yes;
                // This is the only setting here that comes from the model file. With the "NO"
                // fallback, splatter is skipped, but splatterProc is still built and attached
                // further down.
                parameters.MeasureSplatter = GetYesNoParameterFromModelFile(device, "CDMA_800_QUALITY_HIGH_MEASURE_SPLATTER", "NO");
                parameters.MeasureTimeError = YesNoParameter.Yes;
                parameters.MeasureTxCurrent = YesNoParameter.No;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.MeasureWaveformQuality = YesNoParameter.Yes;
                parameters.RadioConfiguration = CdmaRadioConfiguration.RC3;
                parameters.ReceiverPath = ReceiverPath.Main;
                parameters.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
                parameters.Ser95PctConfidenceState = OnOffState.On;
                parameters.SerFramesToMeasure = 1000;
                parameters.TerminateConnection = YesNoParameter.No;
                parameters.UplinkPowerControl = PowerControlBitsPattern.Bit0;
                parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
                parameters.ReversePowerControlState = OnOffState.On;
                parameters.EnableCalibration = YesNoParameter.No;

                parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0");
                // Convert.ToBoolean accepts "true" or "false" in any letter case. Any other text
                // throws FormatException before the try block.
                parameters.DoCdmaEventDetection = Convert.ToBoolean(GetDefaultString(device, "Do_Cdma_Event_Detection_true_false", "true"));

                // All six processes use the Stable criterion with an Average return and need 3
                // readings. They differ only in resolution, allowed delta and, for splatter, a
                // reading cap.
                MeasureProcessing.MeasureProcessParameters txpowProc = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters freqErrorProc = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters timeErrorProc = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters wvfQualityProc = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters splatterProc = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters rssiProc = new MeasureProcessing.MeasureProcessParameters();

                txpowProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                txpowProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                txpowProc.ProcessName = "TX_POWER";
                txpowProc.ReadingsToMeetCriteria = 3;
                txpowProc.Resolution = 0.1;
                txpowProc.StabilityMaxDeltaAllowed = 0.4;
                txpowProc.Timeout = 5.0;
                txpowProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                freqErrorProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                freqErrorProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                freqErrorProc.ProcessName = "FREQ_ERR";
                freqErrorProc.ReadingsToMeetCriteria = 3;
                // Frequency error is the coarsest process: resolution 1.0 and allowed delta 15.0,
                // against 0.1 and 0.4 to 3.0 for the others.
                freqErrorProc.Resolution = 1.0;
                freqErrorProc.StabilityMaxDeltaAllowed = 15.0;
                freqErrorProc.Timeout = 5.0;
                freqErrorProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                timeErrorProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                timeErrorProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                timeErrorProc.ProcessName = "TIME_ERR";
                timeErrorProc.ReadingsToMeetCriteria = 3;
                timeErrorProc.Resolution = 0.1;
                timeErrorProc.StabilityMaxDeltaAllowed = 0.5;
                timeErrorProc.Timeout = 5.0;
                timeErrorProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                wvfQualityProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                wvfQualityProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                wvfQualityProc.ProcessName = "WAVEFORM_QUALITY";
                wvfQualityProc.ReadingsToMeetCriteria = 3;
                wvfQualityProc.Resolution = 0.1;
                wvfQualityProc.StabilityMaxDeltaAllowed = 0.5;
                wvfQualityProc.Timeout = 5.0;
                wvfQualityProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                splatterProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                splatterProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                splatterProc.ProcessName = "SPLATTER";
                splatterProc.ReadingsToMeetCriteria = 3;
                splatterProc.Resolution = 0.1;
                splatterProc.StabilityMaxDeltaAllowed = 3.0;
                splatterProc.Timeout = 5.0;
                splatterProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
                // Only the splatter process sets MaxReadingsAllowed, capping it at 25 readings.
                // The other processes keep whatever the type's default is.
                splatterProc.MaxReadingsAllowed = 25;

                rssiProc.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                rssiProc.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                rssiProc.ProcessName = "RSSI";
                rssiProc.ReadingsToMeetCriteria = 3;
                rssiProc.Resolution = 0.1;
                rssiProc.StabilityMaxDeltaAllowed = 0.5;
                rssiProc.Timeout = 5.0;
                rssiProc.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                parameters.TxPowerMeasureProcess = txpowProc;
                parameters.FreqErrorMeasureProcess = freqErrorProc;
                parameters.TimeErrorMeasureProcess = timeErrorProc;
                parameters.WaveformQualityMeasureProcess = wvfQualityProc;
                parameters.SplatterMeasureProcess = splatterProc;
                parameters.RssiMeasureProcess = rssiProc;


                TestSpec serSpec = new TestSpec();
                // SER is judged against one TestSpec holding the limits 10.5 and 0.0, wrapped in a
                // one-element array.
                serSpec.AddLimits(10.5, 0.0);
                parameters.SerSpec = new TestSpec[] { serSpec };
                try
                {
                    // This runs inside the try block, so a serial number that ToPEsn cannot
                    // convert counts as a failed attempt and is retried.
                    string PEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", String.Format("Computed pESN (from MEID): {0}", PEsn));
                    string readpEsn = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", String.Format("Read pESN (from unit): {0}", readpEsn));
                    // When the cache has no "readpESN" entry, the default placeholder comes back,
                    // so the pESN computed from the serial number is used instead. A cached value
                    // that differs from the placeholder is passed on unchanged.
                    if (readpEsn.Equals("00000000"))
                    {
                        readpEsn = PEsn;
                    }
                    // A new runner is built for each attempt. It receives the cal table and test
                    // set held by this RfTest, plus the model, pESN, log, device and this test,
                    // and all of these are set before Execute runs.
                    QualcommCdmaNonsignaling CdmaSig = new QualcommCdmaNonsignaling(parameters);
                    CdmaSig.SetCalTable(rfCalTable);
                    CdmaSig.SetTestSet(testSet);
                    CdmaSig.SetModel(device.Model);
                    CdmaSig.SetESN(readpEsn);
                    CdmaSig.SetLog(Moto.Log);
                    CdmaSig.SetDevice(device);
                    CdmaSig.SetRfTest(this);

                    CdmaSig.Execute();
                    // Pass is decided only by Execute returning normally; no measurement value is
                    // inspected here.
                    result = StepResult.Passed;
                }
                catch (System.Exception ex)
                {
                    Moto.Log.Debug(TAG, ex.Message + System.Environment.NewLine + ex.StackTrace);
                    // Every exception type is caught. It is logged with its stack trace and the
                    // attempt is marked failed, so the loop goes on to the next attempt.
                    result = StepResult.Failed;
                }
                // The number printed is i+2. For example, with 3 retries and failures at i=0 and
                // i=1, the log reads 2 and then 3, and a pass on the third attempt breaks the
                // loop. If the final attempt fails, the message is still written, with a value one
                // above the retry count.
                if (result == StepResult.Passed)
                    break;
                else
                    Moto.Log.Debug(TAG, "Test failed, retry for " + (i+2).ToString() + " times...");
            }
            
            // Passed if any attempt succeeded, Failed if the last attempt threw, or Unknown if no
            // attempt ran.
            return result;
        }

    }
}
