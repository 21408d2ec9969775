/*
 * Measures open-loop tx power and downlink RSSI at four downlink levels on one channel, retrying
 * the whole run a configurable number of times. Each loop pass rebuilds numSlots, its six
 * measure-process settings, and four-entry RSSI and tx power spec arrays whose limits come from
 * named GetUSL and GetLSL keys. It then runs one QualcommCdmaNonsignaling Execute, using the
 * cached pESN or one computed from the serial number. Exceptions from the run become a Failed
 * result instead of propagating, and the loop stops at the first pass that ends Passed.
 */
using System;
using System.Threading;
using ZendaZa;
using MotoCfc;
using Calc;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor {
    public class NonSigCdma1900OpenLoopRf : RfTest {
        private string TAG { get { return GetType().FullName; } }
        
        protected override StepResult TestRun(IDevice device, ICache cache) {
            // This stays Unknown if the loop never runs, which happens when
            // RetryTimes_On_Cdma_Failure is 0 or negative.
            var ret = StepResult.Unknown;
            // The setting counts total attempts, not extra ones: the default of 1 means a single
            // run with no retry.
            int retryTime = GetDefault(device, "RetryTimes_On_Cdma_Failure", 1);
            // Everything below is rebuilt on each attempt, so nothing carries over between
            // attempts except ret.
            for(int i=0;i<retryTime;i++) {
                // Initialize non-signaling CDMA1900 measurement parameters
                int channel = GetDefault(device, "Cdma1900_Mid_Channel", 650);
                var numSlots = new QualcommCdmaNonsignalingParameters();
                numSlots.AwgnState = OnOffState.Off;
                numSlots.Band = RfBand.CELLULAR_BC2;
                numSlots.Channels = new ushort[] { Convert.ToUInt16(channel) };
                numSlots.DownlinkPowerForConnection = -70;
                // There are four downlink levels, and the RSSI and tx power spec arrays below each
                // have four entries, listed in this same order.
                numSlots.DownlinkPowersForMeasurements = new double[] { -45, -65, -85, -95 };
                numSlots.EnableVfs = YesNoParameter.No;
                numSlots.EstablishConnection = YesNoParameter.No;
                numSlots.EvaluateAndLogResults = YesNoParameter.Yes;
                // A fixed value here, rather than one derived from spec limits as in the cal step.
                numSlots.ExpectedUplinkPower = 24;
                numSlots.Fer95PctConfidenceState = OnOffState.On;
                numSlots.FerFramesToMeasure = 1000;
                numSlots.OcnsWalshCode = 53;
                numSlots.PagingChLevel = -12;
                numSlots.PilotChLevel = -7;
                numSlots.SyncChLevel = -16;
                numSlots.TrafficChLevel = -15.6;
                numSlots.TrafficChWalshCode = 10;
                numSlots.MeasureCodeDomainPower = YesNoParameter.No;
                numSlots.MeasureFer = YesNoParameter.No;
                numSlots.MeasureFreqError = YesNoParameter.No;
                numSlots.MeasureRssi = YesNoParameter.Yes;
                numSlots.MeasureSer = YesNoParameter.No;
                numSlots.MeasureSplatter = YesNoParameter.No;
                numSlots.MeasureTimeError = YesNoParameter.No;
                numSlots.MeasureTxCurrent = YesNoParameter.No;
                numSlots.MeasureTxPower = YesNoParameter.Yes;
                numSlots.MeasureWaveformQuality = YesNoParameter.No;
                numSlots.RadioConfiguration = CdmaRadioConfiguration.RC1;
                numSlots.ReceiverPath = ReceiverPath.Main;
                // Enum.Parse throws on an unknown name before the try. That exception leaves the
                // method instead of becoming a Failed attempt, so no retry follows.
                numSlots.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
                numSlots.Ser95PctConfidenceState = OnOffState.On;
                numSlots.SerFramesToMeasure = 1000;
                numSlots.TerminateConnection = YesNoParameter.No;
                numSlots.UplinkPowerControl = PowerControlBitsPattern.Alternating;
                numSlots.UplinkPowerControlOverride = YesNoParameter.Yes;
                numSlots.ReversePowerControlState = OnOffState.Off;
                numSlots.EnableCalibration = YesNoParameter.No;
                // A fallback of "0" adds no wait. The key differs from the cal step's wait-time
                // key.
                numSlots.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0");
                numSlots.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

                // measure process settings
                MeasureProcessing.MeasureProcessParameters txPowerMeasProcParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters freqErrorMeasProcParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters timeErrorMeasProcParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters waveformQualityMeasProcParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters splatterMeasProcParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters rssiMeasProcParams = new MeasureProcessing.MeasureProcessParameters();
                // tx power
                txPowerMeasProcParams.HighLimit = 40.0;
                txPowerMeasProcParams.LowLimit = -70.0;
                txPowerMeasProcParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                txPowerMeasProcParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                // This process name differs from the cal step's TX_POWER, and it asks for 3
                // readings instead of 5.
                txPowerMeasProcParams.ProcessName = "OPEN_LOOP_POWER";
                txPowerMeasProcParams.ReadingsToMeetCriteria = 3;
                txPowerMeasProcParams.Resolution = 0.1;
                txPowerMeasProcParams.StabilityMaxDeltaAllowed = 0.3;
                txPowerMeasProcParams.Timeout = 5.0;
                txPowerMeasProcParams.LoggingHandler = Testapplication.Logger.LogMessage;
                // freq error
                freqErrorMeasProcParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                freqErrorMeasProcParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                freqErrorMeasProcParams.ProcessName = "FREQ_ERR";
                freqErrorMeasProcParams.ReadingsToMeetCriteria = 3;
                freqErrorMeasProcParams.Resolution = 1.0;
                freqErrorMeasProcParams.StabilityMaxDeltaAllowed = 15.0;
                freqErrorMeasProcParams.Timeout = 5.0;
                freqErrorMeasProcParams.LoggingHandler = Testapplication.Logger.LogMessage;
                // time error
                timeErrorMeasProcParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                timeErrorMeasProcParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                timeErrorMeasProcParams.ProcessName = "TIME_ERR";
                timeErrorMeasProcParams.ReadingsToMeetCriteria = 3;
                timeErrorMeasProcParams.Resolution = 0.1;
                timeErrorMeasProcParams.StabilityMaxDeltaAllowed = 0.5;
                timeErrorMeasProcParams.Timeout = 5.0;
                timeErrorMeasProcParams.LoggingHandler = Testapplication.Logger.LogMessage;
                // waveform quality
                waveformQualityMeasProcParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                waveformQualityMeasProcParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                waveformQualityMeasProcParams.ProcessName = "WAVEFORM_QUALITY";
                waveformQualityMeasProcParams.ReadingsToMeetCriteria = 3;
                waveformQualityMeasProcParams.Resolution = 0.1;
                waveformQualityMeasProcParams.StabilityMaxDeltaAllowed = 0.5;
                waveformQualityMeasProcParams.Timeout = 5.0;
                waveformQualityMeasProcParams.LoggingHandler = Testapplication.Logger.LogMessage;
                // spectral purity - splatter
                splatterMeasProcParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                splatterMeasProcParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                splatterMeasProcParams.ProcessName = "SPLATTER";
                splatterMeasProcParams.ReadingsToMeetCriteria = 3;
                splatterMeasProcParams.Resolution = 0.1;
                splatterMeasProcParams.StabilityMaxDeltaAllowed = 1.0;
                splatterMeasProcParams.Timeout = 5.0;
                splatterMeasProcParams.LoggingHandler = Testapplication.Logger.LogMessage;
                // downlink rssi
                rssiMeasProcParams.HighLimit = -10.0;
                // These hard limits are fixed, while the pass/fail RSSI specs below come from
                // per-level keys.
                rssiMeasProcParams.LowLimit = -110.0;
                rssiMeasProcParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
                rssiMeasProcParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                rssiMeasProcParams.ProcessName = "RSSI";
                rssiMeasProcParams.ReadingsToMeetCriteria = 3;
                rssiMeasProcParams.Resolution = 0.1;
                rssiMeasProcParams.StabilityMaxDeltaAllowed = 0.5;
                rssiMeasProcParams.Timeout = 5.0;
                rssiMeasProcParams.LoggingHandler = Testapplication.Logger.LogMessage;
                // assign the measure process settings
                numSlots.TxPowerMeasureProcess = txPowerMeasProcParams;
                numSlots.FreqErrorMeasureProcess = freqErrorMeasProcParams;
                numSlots.TimeErrorMeasureProcess = timeErrorMeasProcParams;
                numSlots.WaveformQualityMeasureProcess = waveformQualityMeasProcParams;
                numSlots.SplatterMeasureProcess = splatterMeasProcParams;
                numSlots.RssiMeasureProcess = rssiMeasProcParams;

                // measurement spec(s)
                TestSpec ser = new TestSpec();
                // As in the other AddLimits calls here, the upper limit comes first, matching the
                // GetUSL-then-GetLSL order below.
                ser.AddLimits(10.5, 0);
                numSlots.SerSpec = new TestSpec[] { ser };

                TestSpec rssi1 = new TestSpec();
                TestSpec rssi2 = new TestSpec();
                TestSpec rssi3 = new TestSpec();
                TestSpec rssi4 = new TestSpec();
                // Each RSSI spec takes its limits from a key named after its downlink level; for
                // example, RSSI_-45 belongs to the -45 entry.
                rssi1.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
                rssi2.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
                rssi3.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
                rssi4.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));
                numSlots.RssiSpec = new TestSpec[] { rssi1, rssi2, rssi3, rssi4 };

                TestSpec txPower1 = new TestSpec();
                TestSpec txPower2 = new TestSpec();
                TestSpec txPower3 = new TestSpec();
                TestSpec txPower4 = new TestSpec();
                // The tx power spec keys carry their own dBm labels. Only their position, first to
                // fourth, lines them up with rssi1 to rssi4 and the four downlink levels.
                txPower1.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-31dBm"), GetLSL(device, "OPEN_LOOP_POWER_-31dBm"));
                txPower2.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-11dBm"), GetLSL(device, "OPEN_LOOP_POWER_-11dBm"));
                txPower3.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_9dBm"), GetLSL(device, "OPEN_LOOP_POWER_9dBm"));
                txPower4.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_19dBm"), GetLSL(device, "OPEN_LOOP_POWER_19dBm"));
                numSlots.TxPowerSpec = new TestSpec[] { txPower1, txPower2, txPower3, txPower4 };

                // Only the run is inside this try. An exception from any code above it in the loop
                // leaves the loop and the method entirely.
                try {
                    string localpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", localpESN));

                    string paneledpESN = cache.Read("readpESN", "00000000");
                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", paneledpESN));

                    // Both the fallback and a stored all-zero pESN are replaced by the value
                    // computed from the serial number.
                    if (paneledpESN.Equals("00000000")) {
                        paneledpESN = localpESN;
                    }

                    QualcommCdmaNonsignaling rfCDMA1900 = new QualcommCdmaNonsignaling(numSlots);
                    rfCDMA1900.SetCalTable(rfCalTable);
                    rfCDMA1900.SetTestSet(testSet);
                    rfCDMA1900.SetModel(device.Model);
                    rfCDMA1900.SetESN(paneledpESN);
                    rfCDMA1900.SetLog(Moto.Log);
                    rfCDMA1900.SetDevice(device);
                    rfCDMA1900.SetRfTest(this);
                    // Execute throwing is the only way an attempt becomes Failed.
                    rfCDMA1900.Execute();

                    // Reached only when Execute returns without throwing.
                    ret = StepResult.Passed;
                }
                catch (Exception error) {
                    // The failure is logged at Debug level and not rethrown, so it is recorded
                    // only in ret.
                    Moto.Log.Debug(TAG, error.Message + Environment.NewLine + error.StackTrace);
                    ret = StepResult.Failed;
                }
                // The first passing attempt ends the loop, so later attempts never run.
                if(ret == StepResult.Passed) {
                    break;
                } else {
                    // i + 2 is the 1-based number of the next attempt; for example, after the
                    // first attempt fails with i = 0, the message shows 2.
                    Moto.Log.Debug(TAG, $"Test failed, retry for {i + 2} times...");
                }
            }

            // Returns the last attempt's result: Passed, Failed, or Unknown when no attempt ran.
            return ret;
        }
    }
}
