/*
 * Runs a non-signaling CDMA quality measurement on the mid channel of cellular band BC0, retrying
 * up to a configured count. Each attempt creates a new parameter set with six measurement
 * processes and an SER limit, then chooses the pESN from the cache or from the serial number. A
 * QualcommCdmaNonsignaling runner then executes with those settings. A run counts as passed when
 * Execute returns; any exception is logged and another attempt begins. Splatter is measured on
 * every attempt.
 */
using System;
using System.Linq;
using ZendaZa;
using System.Windows.Forms;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;

namespace BriveDor
{
    public class NonSigCdma800QualityMidRf : RfTest
    {
        /// <summary>
        /// The getter runs on every access and returns the concrete runtime type's full name.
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

            // When this is zero or negative no attempt is made, and StepResult.Unknown is
            // returned.
            int totalRetries = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);

            for (int i = 0; i < totalRetries; i++)
            {
                // 358 is handed to GetDefault as the fallback channel, and the lookup runs once
                // per attempt.
                int chan = GetDefault(device, "Cdma800_Mid_Channel", 358);
                 
                QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();

                parameters.AwgnState = OnOffState.Off;
                parameters.Band = RfBand.CELLULAR_BC0;
                // Convert.ToUInt16 throws OverflowException for values under 0 or over 65535. This
                // sits before the try block, so such a channel is not retried.
                parameters.Channels = new ushort[] { Convert.ToUInt16(chan) };
                parameters.DownlinkPowerForConnection = -70.0;
                parameters.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "CDMA_800_DownlinkPowerForBerMeasurements", "-100.0") };
                // Enum.Parse needs the exact OnOffState member name. Other text throws
                // ArgumentException outside the try block, and ReceiverPathControl is parsed the
                // same way.
                parameters.DutReportLogging = (OnOffState)Enum.Parse(typeof(OnOffState), GetDefaultString(device, "DUT_Report_Log_On_Off", "Off"));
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
                // Splatter is fixed to Yes here, so the splatter process configured below is used.
                parameters.MeasureSplatter = YesNoParameter.Yes;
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
                // Convert.ToBoolean takes "true" or "false" in any letter case. Anything else
                // throws FormatException before the try block.
                parameters.DoCdmaEventDetection = Convert.ToBoolean(GetDefaultString(device, "Do_Cdma_Event_Detection_true_false", "true"));

                // The six processes share the Stable criterion, the Average return type and a
                // requirement of 3 readings. The per-process lines below change only resolution,
                // delta and reading cap.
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
                // Frequency error reads at resolution 1.0 with an allowed delta of 15.0. The other
                // processes use 0.1 resolution and deltas from 0.4 to 3.0.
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
                // No process except splatter sets a reading cap; here it is 25.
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
                // SER is checked against a single TestSpec holding 10.5 and 0.0.
                serSpec.AddLimits(10.5, 0.0);
                parameters.SerSpec = new TestSpec[] { serSpec };
                try
                {
                    // This is inside the try block, so an exception from ToPEsn fails only this
                    // attempt and leads to a retry.
                    string PEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", String.Format("Computed pESN (from MEID): {0}", PEsn));
                    string readpEsn = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", String.Format("Read pESN (from unit): {0}", readpEsn));
                    // If the cache returned its placeholder default, for example because no entry
                    // exists, the computed pESN is used. Otherwise the cached value is used as is.
                    if (readpEsn.Equals("00000000"))
                    {
                        readpEsn = PEsn;
                    }
                    // A new runner is made per attempt. The cal table and test set are the fields
                    // inherited from RfTest, and all setters run before Execute.
                    QualcommCdmaNonsignaling CdmaSig = new QualcommCdmaNonsignaling(parameters);
                    CdmaSig.SetCalTable(rfCalTable);
                    CdmaSig.SetTestSet(testSet);
                    CdmaSig.SetModel(device.Model);
                    CdmaSig.SetESN(readpEsn);
                    CdmaSig.SetLog(Moto.Log);
                    CdmaSig.SetDevice(device);
                    CdmaSig.SetRfTest(this);

                    CdmaSig.Execute();
                    // Pass here only means Execute returned without an exception.
                    result = StepResult.Passed;
                }
                catch (System.Exception ex)
                {
                    Moto.Log.Debug(TAG, ex.Message + System.Environment.NewLine + ex.StackTrace);
                    // All exceptions are caught and logged with their stack traces under TAG.
                    // Marking the attempt Failed lets the loop try again.
                    result = StepResult.Failed;
                }
                // The log shows i+2, so the first failure prints 2 and the second prints 3. The
                // message is written after the last failed attempt too, even though the loop then
                // stops.
                if (result == StepResult.Passed)
                    break;
                else
                    Moto.Log.Debug(TAG, "Test failed, retry for " + (i+2).ToString() + " times...");
            }
            
            // The result is Passed on success, Failed if the final attempt threw, or Unknown if no
            // attempt ran.
            return result;
        }

    }
}
