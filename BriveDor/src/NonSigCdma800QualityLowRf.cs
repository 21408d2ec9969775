/*
 * Runs a non-signaling CDMA quality measurement on the low channel of cellular band BC0, with up
 * to a configured number of attempts. Each attempt builds new parameters and six measurement
 * processes, picks a pESN, and hands these to a QualcommCdmaNonsignaling runner whose Execute call
 * decides the outcome. An exception from Execute or from the pESN step is logged and triggers
 * another attempt. Splatter measurement is switched on unconditionally in this variant.
 */
using System;
using System.Linq;
using ZendaZa;
using System.Windows.Forms;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;

namespace BriveDor
{
    public class NonSigCdma800QualityLowRf : RfTest
    {
        /// <summary>
        /// Computed from the runtime type on each read, so log lines carry the concrete class name.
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

            // A retry count of zero or less skips the loop, and the method then returns
            // StepResult.Unknown.
            int totalRetries = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);

            for (int i = 0; i < totalRetries; i++)
            {
                // 1013 is the fallback channel given to GetDefault. The lookup is repeated on
                // every attempt.
                int chan = GetDefault(device, "Cdma800_Low_Channel", 1013);
                 
                QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();

                parameters.AwgnState = OnOffState.Off;
                parameters.Band = RfBand.CELLULAR_BC0;
                // A channel outside 0 to 65535 makes Convert.ToUInt16 throw OverflowException.
                // That happens outside the try block, so it ends TestRun without a retry.
                parameters.Channels = new ushort[] { Convert.ToUInt16(chan) };
                // The configured text must exactly match an OnOffState member name, or Enum.Parse
                // throws ArgumentException here, before the try block. The same applies to the
                // receiver path control at the next Enum.Parse.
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
                // Splatter is set to Yes regardless of any model-file entry, so splatterProc below
                // is used on every attempt.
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
                // Only "true" or "false", in any letter case, are accepted. Other text raises
                // FormatException outside the try block.
                parameters.DoCdmaEventDetection = Convert.ToBoolean(GetDefaultString(device, "Do_Cdma_Event_Detection_true_false", "true"));

                // Every process requires 3 readings with the Stable criterion and reports the
                // Average. Their tolerances are set one by one below.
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
                // Frequency error uses resolution 1.0 and allows a delta of 15.0, much wider than
                // the 0.1 resolution and 0.4 to 3.0 deltas of the other processes.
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
                // The splatter process alone caps readings at 25 and allows the widest
                // non-frequency delta, 3.0.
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


                // A single TestSpec with limits 10.5 and 0.0 is the only SER spec passed in.
                TestSpec serSpec = new TestSpec();
                serSpec.AddLimits(10.5, 0.0);
                parameters.SerSpec = new TestSpec[] { serSpec };
                try
                {
                    // Placing this inside the try block means a failed pESN conversion is retried
                    // like a failed measurement.
                    string PEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", String.Format("Computed pESN (from MEID): {0}", PEsn));
                    string readpEsn = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", String.Format("Read pESN (from unit): {0}", readpEsn));
                    // A missing cache entry comes back as the placeholder default. In that case
                    // the pESN computed from the serial number replaces it; any other cached value
                    // is kept.
                    if (readpEsn.Equals("00000000"))
                    {
                        readpEsn = PEsn;
                    }
                    // The runner is rebuilt on each attempt from the new parameters. The cal table
                    // and test set come from the inherited RfTest fields, and every setter call
                    // comes before Execute.
                    QualcommCdmaNonsignaling CdmaSig = new QualcommCdmaNonsignaling(parameters);
                    CdmaSig.SetCalTable(rfCalTable);
                    CdmaSig.SetTestSet(testSet);
                    CdmaSig.SetModel(device.Model);
                    CdmaSig.SetESN(readpEsn);
                    CdmaSig.SetLog(Moto.Log);
                    CdmaSig.SetDevice(device);
                    CdmaSig.SetRfTest(this);

                    CdmaSig.Execute();
                    // Reaching this line means Execute finished without throwing. That alone marks
                    // the step as Passed.
                    result = StepResult.Passed;
                }
                catch (System.Exception ex)
                {
                    Moto.Log.Debug(TAG, ex.Message + System.Environment.NewLine + ex.StackTrace);
                    // Any exception is swallowed after its message and stack trace are logged
                    // under TAG, so the next attempt can run.
                    result = StepResult.Failed;
                }
                // The printed count is i+2, which is the number of the next attempt. With a retry
                // count of 2, for example, a first failure logs 2. If the second attempt also
                // fails, it logs 3 and the loop then ends with Failed.
                if (result == StepResult.Passed)
                    break;
                else
                    Moto.Log.Debug(TAG, "Test failed, retry for " + (i+2).ToString() + " times...");
            }
            
            // The value is Passed after a successful attempt, Failed after a last failed attempt,
            // or Unknown when the loop never ran.
            return result;
        }

    }
}
