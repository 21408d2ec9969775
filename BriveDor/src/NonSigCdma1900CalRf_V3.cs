/*
 * Runs a non-signaling CDMA 1900 Tx/Rx test on band class 2, trying up to three channels in turn
 * until one passes. The low, mid and high channels come from device defaults. For each channel,
 * TestRun builds a fresh parameter set, six stable-average measurement processes and an SER spec,
 * picks a pESN, and runs a new calibration object with calibration and connection setup switched
 * off. A normal return from Execute passes the step and stops the loop; an exception is logged and
 * the next channel is tried. The result is that of the last attempt made.
 */
using System;
using System.Linq;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using Calc;

namespace BriveDor
{
    public class NonSigCdma1900CalRf_V3 : RfTest

    {

        /// <summary>
        /// Full runtime type name, used as the log tag.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Passed;
            // Defaults 50, 650 and 1175 apply only when the device has no value for a key; the
            // array order is also the order the channels are tried in.
            int[] ch1900arr ={ GetDefault(device, "Cdma1900_Low_Channel", 50), GetDefault(device, "Cdma1900_Mid_Channel", 650), GetDefault(device, "Cdma1900_High_Channel", 1175) };


            // Not a sweep: the loop breaks on the first pass, so with low failing and mid passing,
            // the high channel never runs and the step passes.
            for (int i = 0; i < ch1900arr.Length; i++ )
            {

                #region SET PARAMETERS

                // Built anew on each iteration, so no setting from a failed attempt carries over
                // to the next channel.
                QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();
                parameters.AwgnState = OnOffState.Off;
                parameters.Band = RfBand.CELLULAR_BC2;
                parameters.Channels = new ushort[1];
                // The conversion sits before the try, so a channel default outside 0 to 65535
                // throws OverflowException out of TestRun instead of moving on to the next
                // channel.
                parameters.Channels[0] = Convert.ToUInt16(ch1900arr[i]);
                parameters.DownlinkPowerForConnection = -70;
                parameters.DownlinkPowersForMeasurements = new double[1];
                parameters.DownlinkPowersForMeasurements[0] = GetDefault(device, "CDMA_1900_DownlinkPowerForBerMeasurements", "-100.0");
                parameters.EnableVfs = YesNoParameter.No;
                // No connection setup, no teardown and no calibration here (see
                // TerminateConnection and EnableCalibration below), unlike the channel-by-channel
                // calibration flow, which turns all three on.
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
                // Tx power, frequency error, time error, splatter and waveform quality are
                // measured; RSSI, FER, SER, code domain power and Tx current are not.
                parameters.MeasureFreqError = YesNoParameter.Yes;
                parameters.MeasureRssi = YesNoParameter.No;
                parameters.MeasureSer = YesNoParameter.No;
                parameters.MeasureSplatter = YesNoParameter.Yes;
                parameters.MeasureTimeError = YesNoParameter.Yes;
                parameters.MeasureTxCurrent = YesNoParameter.No;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.MeasureWaveformQuality = YesNoParameter.Yes;
                parameters.RadioConfiguration = CdmaRadioConfiguration.RC1;
                parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
                // Case-insensitive parse; an unknown name makes Enum.Parse throw
                // ArgumentException, and since this is outside the try, the step ends with that
                // exception.
                parameters.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType),
                   GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"), true);
                parameters.Ser95PctConfidenceState = OnOffState.On;
                parameters.SerFramesToMeasure = 1000;
                parameters.TerminateConnection = YesNoParameter.No;
                parameters.UplinkPowerControl = PowerControlBitsPattern.PulseAndSteps;
                parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
                parameters.ReversePowerControlState = OnOffState.On;
                parameters.EnableCalibration = YesNoParameter.No;
                parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "1.7");
                parameters.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

                //
                // Measurement Process Parameters
                //                              
                MeasureProcessing.MeasureProcessParameters mpPwr = new MeasureProcessing.MeasureProcessParameters();
                // All six processes wait for three stable readings, return their average and use a
                // timeout of 5; they differ only in name, resolution and allowed delta, for
                // example 0.75 for Tx power against 15 for frequency error.
                mpPwr.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpPwr.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpPwr.ProcessName = "TX_POWER";
                mpPwr.ReadingsToMeetCriteria = 3;
                mpPwr.Resolution = 0.1;
                mpPwr.StabilityMaxDeltaAllowed = 0.75;
                mpPwr.Timeout = 5;
                mpPwr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters mpFerr = new MeasureProcessing.MeasureProcessParameters();
                mpFerr.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpFerr.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpFerr.ProcessName = "FREQ_ERR";
                mpFerr.ReadingsToMeetCriteria = 3;
                mpFerr.Resolution = 1.0;
                mpFerr.StabilityMaxDeltaAllowed = 15;
                mpFerr.Timeout = 5;
                mpFerr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters mpTerr = new MeasureProcessing.MeasureProcessParameters();
                mpTerr.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpTerr.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpTerr.ProcessName = "TIME_ERR";
                mpTerr.ReadingsToMeetCriteria = 3;
                mpTerr.Resolution = 0.1;
                mpTerr.StabilityMaxDeltaAllowed = 0.5;
                mpTerr.Timeout = 5;
                mpTerr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters mpWfq = new MeasureProcessing.MeasureProcessParameters();
                mpWfq.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpWfq.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpWfq.ProcessName = "WAVEFORM_QUALITY";
                mpWfq.ReadingsToMeetCriteria = 3;
                mpWfq.Resolution = 0.1;
                mpWfq.StabilityMaxDeltaAllowed = 1;
                mpWfq.Timeout = 5;
                mpWfq.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters mpSpltr = new MeasureProcessing.MeasureProcessParameters();
                mpSpltr.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpSpltr.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpSpltr.ProcessName = "SPLATTER";
                mpSpltr.ReadingsToMeetCriteria = 3;
                mpSpltr.Resolution = 0.1;
                mpSpltr.StabilityMaxDeltaAllowed = 3;
                mpSpltr.Timeout = 5;
                mpSpltr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                MeasureProcessing.MeasureProcessParameters mpRssi = new MeasureProcessing.MeasureProcessParameters();
                mpRssi.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpRssi.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpRssi.ProcessName = "RSSI";
                mpRssi.ReadingsToMeetCriteria = 3;
                mpRssi.Resolution = 0.1;
                mpRssi.StabilityMaxDeltaAllowed = 0.5;
                mpRssi.Timeout = 5;
                mpRssi.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                parameters.TxPowerMeasureProcess = mpPwr;
                parameters.FreqErrorMeasureProcess = mpFerr;
                parameters.TimeErrorMeasureProcess = mpTerr;
                parameters.WaveformQualityMeasureProcess = mpWfq;
                parameters.SplatterMeasureProcess = mpSpltr;
                parameters.RssiMeasureProcess = mpRssi;

                TestSpec serTestSpec = new TestSpec();
                serTestSpec.AddLimits(10.5, 0);

                parameters.SerSpec = new TestSpec[1];
                parameters.SerSpec[0] = serTestSpec;

                #endregion //SET PARAMETERS


                try
                {

                    #region READ PESN VALUE
                    // Computed from the device serial as a fallback, and logged so it can be
                    // compared with the value read from the unit.
                    string computedpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                    Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpESN));

                    // read the pESN from the unit.  This allows us to test the Expected and the Actual peSN.
                    string pESN = cache.Read<string>("readpESN", "00000000");
                    Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", pESN));

                    // default back to the calculated pESN if the read one fails.
                    if (pESN.Equals("00000000"))
                    {
                        // The sentinel is also the cache default, so both a missing readpESN entry
                        // and a read that returns the sentinel end up here.
                        pESN = computedpESN;
                    }

                    #endregion //READ PESN VALUE

                    #region RUN CAL NS TEST

                    // A new calibration object per attempt, handed this step's cal table and test
                    // set plus the device, model, ESN and logger before Execute runs.
                    QualcommCdmaNonsignalingCal_V2 cal = new QualcommCdmaNonsignalingCal_V2(parameters);
                    cal.SetCalTable(this.rfCalTable);
                    cal.SetTestSet(this.testSet);
                    cal.SetModel(device.Model);
                    cal.SetESN(pESN);
                    cal.SetLog(Moto.Log);
                    cal.SetDevice(device);
                    cal.SetRfTest(this);
                    cal.Execute();

                    #endregion //RUN CAL NS TEST
                    // Reached only when Execute returns without throwing; that alone counts as a
                    // pass.
                    stepResult = StepResult.Passed;
                }
                catch (Exception e)
                {
                    Moto.Log.Debug(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    // Any exception inside the try, whether from the pESN conversion, the cache
                    // read or the calibration, fails this attempt only; the loop decides whether
                    // another follows.
                    stepResult = StepResult.Failed;

                   
                }
                if (stepResult == StepResult.Passed) {
                 
                    break; }
                else
                {
                    // i + 2 is the 1-based number of the next attempt: after the low channel (i =
                    // 0) fails, it logs 2.
                    Moto.Log.Debug(TAG, "Test failed, retry for " + (i + 2) + " times...");
                }
                
            }
            // Failed only if every channel attempted threw; Passed as soon as one channel
            // succeeds.
            return stepResult;
        }
    }
}
