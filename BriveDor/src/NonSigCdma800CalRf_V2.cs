/*
 * Runs a non-signaling CDMA calibration on the CELLULAR_BC0 band across three channels, with only
 * transmit power and RSSI switched on for measurement. TestRun reads per-device defaults for
 * channels, levels and wait times. It builds one QualcommCdmaNonsignalingParameters object holding
 * those values, six measurement-process settings and three limit specs. That object is handed to a
 * QualcommCdmaNonsignalingCal_V2 instance, which is wired with the inherited rfCalTable and
 * testSet, the device, its model, a pESN and the logger. Execute is then called twice on the same
 * instance; exceptions in that sequence are logged with their stack trace and rethrown, otherwise
 * the step returns Passed.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class NonSigCdma800CalRf_V2 : RfTest
    {
        /// <summary>
        /// Uses the runtime type, so log entries from a derived class carry that class's full name.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }

        /// <summary>
        /// Configuration is built before the try block. Exceptions from Convert.ToUInt16 or
        /// Enum.Parse up here escape without the catch's stack-trace log entry.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
        {
            // With the fallbacks 1013, 358 and 722, the channel array below is {1013, 358, 722}.
            // The entries follow the low, mid, high variable order, not ascending numeric order.
            int low = GetDefault(device, "Cdma800_Low_Channel", 1013);
            int mid = GetDefault(device, "Cdma800_Mid_Channel", 358);
            int high = GetDefault(device, "Cdma800_High_Channel", 722);
            QualcommCdmaNonsignalingParameters parms = new QualcommCdmaNonsignalingParameters();
            parms.AwgnState = OnOffState.Off;
            parms.Band = RfBand.CELLULAR_BC0;
            // Convert.ToUInt16 throws OverflowException for a configured value below 0 or above
            // 65535, and this happens before the try block.
            parms.Channels = new ushort[] { Convert.ToUInt16(low), Convert.ToUInt16(mid), Convert.ToUInt16(high) };
            parms.DownlinkPowerForConnection = -70;
            // The fallback is the string "-65.0" and the result goes into a one-entry double
            // array, so there is a single downlink level for the receive measurement.
            parms.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "CDMA_800_DownlinkLevelForRxCal", "-65.0") };
            parms.EnableVfs = YesNoParameter.No;
            parms.EstablishConnection = YesNoParameter.No;
            parms.EvaluateAndLogResults = YesNoParameter.Yes;
            // The fallback target of 25.0 falls within the 19 to 27 bounds placed on txpwrSpec
            // below.
            parms.ExpectedUplinkPower = GetDefault(device, "CDMA_TxCal_Target", "25.0");
            parms.Fer95PctConfidenceState = OnOffState.On;
            parms.FerFramesToMeasure = 1000;
            parms.OcnsWalshCode = 53;
            parms.PagingChLevel = -12.0;
            parms.PilotChLevel = -7.0;
            parms.SyncChLevel = -16.0;
            parms.TrafficChLevel = -15.6;
            parms.TrafficChWalshCode = 10;
            parms.MeasureCodeDomainPower = YesNoParameter.No;
            parms.MeasureFer = YesNoParameter.No;
            parms.MeasureFreqError = YesNoParameter.No;
            // Among the ten Measure flags set here, only MeasureRssi and MeasureTxPower are Yes.
            parms.MeasureRssi = YesNoParameter.Yes;
            parms.MeasureSer = YesNoParameter.No;
            parms.MeasureSplatter = YesNoParameter.No;
            parms.MeasureTimeError = YesNoParameter.No;
            parms.MeasureTxCurrent = YesNoParameter.No;
            parms.MeasureTxPower = YesNoParameter.Yes;
            parms.MeasureWaveformQuality = YesNoParameter.No;
            parms.RadioConfiguration = CdmaRadioConfiguration.RC3;
            parms.ReceiverPath = ReceiverPath.Main;
            // Enum.Parse matches member names case-sensitively and throws ArgumentException for an
            // unknown name. A numeric string is cast to the enum even when no member has that
            // value.
            parms.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            parms.Ser95PctConfidenceState = OnOffState.On;
            parms.SerFramesToMeasure = 1000;
            parms.TerminateConnection = YesNoParameter.No;
            parms.UplinkPowerControl = PowerControlBitsPattern.Pattern1;
            parms.UplinkPowerControlOverride = YesNoParameter.Yes;
            parms.ReversePowerControlState = OnOffState.On;
            parms.EnableCalibration = YesNoParameter.Yes;
            parms.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Cal_Test_Additional_Wait_Time_Sec", "1.7");
            // This fallback is a bool, whereas the other numeric settings above use string
            // fallbacks.
            parms.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            MeasureProcessParameters txPowerParams = new MeasureProcessParameters();
            MeasureProcessParameters freqErrParams = new MeasureProcessParameters();
            MeasureProcessParameters timeErrParams = new MeasureProcessParameters();
            MeasureProcessParameters waveQualParams = new MeasureProcessParameters();
            MeasureProcessParameters splatrParams = new MeasureProcessParameters();
            MeasureProcessParameters rssiParams = new MeasureProcessParameters();
            // The transmit-power process uses a -70 to 40 window on its own object, separate from
            // the 19 to 27 bounds in txpwrSpec. It needs 3 readings within 0.3 of one another at
            // 0.1 resolution, and the average is returned.
            txPowerParams.HighLimit = 40.0;
            txPowerParams.LowLimit = -70.0;
            txPowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParams.ProcessName = "TX_POWER";
            txPowerParams.ReadingsToMeetCriteria = 3;
            txPowerParams.Resolution = 0.1;
            txPowerParams.StabilityMaxDeltaAllowed = 0.3;
            txPowerParams.Timeout = 5;
            // Each process object receives its own delegate instance, but every delegate targets
            // Testapplication.Logger.LogMessage, so all measurement logs go to the same place.
            txPowerParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);  //Use Case logging handler
            freqErrParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrParams.ProcessName = "FREQ_ERR";
            freqErrParams.ReadingsToMeetCriteria = 3;
            freqErrParams.Resolution = 1.0;
            freqErrParams.StabilityMaxDeltaAllowed = 15;
            freqErrParams.Timeout = 5;
            freqErrParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            timeErrParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            timeErrParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            timeErrParams.ProcessName = "TIME_ERR";
            timeErrParams.ReadingsToMeetCriteria = 3;
            timeErrParams.Resolution = 0.1;
            timeErrParams.StabilityMaxDeltaAllowed = 0.5;
            timeErrParams.Timeout = 5;
            timeErrParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            waveQualParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            waveQualParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            waveQualParams.ProcessName = "WAVEFORM_QUALITY";
            waveQualParams.ReadingsToMeetCriteria = 3;
            waveQualParams.Resolution = 0.1;
            waveQualParams.StabilityMaxDeltaAllowed = 0.5;
            waveQualParams.Timeout = 5;
            waveQualParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            splatrParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            splatrParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            splatrParams.ProcessName = "SPLATTER";
            splatrParams.ReadingsToMeetCriteria = 3;
            splatrParams.Resolution = 0.1;
            splatrParams.StabilityMaxDeltaAllowed = 1.0;
            splatrParams.Timeout = 5;
            splatrParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            // The RSSI process window of -110 to -10 is far wider than rssiSpec's -100 to -90.
            // Stability requires 3 readings within 0.3 of each other.
            rssiParams.HighLimit = -10.0;
            rssiParams.LowLimit = -110.0;
            rssiParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            rssiParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiParams.ProcessName = "RSSI";
            rssiParams.ReadingsToMeetCriteria = 3;
            rssiParams.Resolution = 0.1;
            rssiParams.StabilityMaxDeltaAllowed = 0.3;
            rssiParams.Timeout = 5;
            rssiParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            // All six process settings are attached only after being completely configured above.
            parms.TxPowerMeasureProcess = txPowerParams;
            parms.FreqErrorMeasureProcess = freqErrParams;
            parms.TimeErrorMeasureProcess = timeErrParams;
            parms.WaveformQualityMeasureProcess = waveQualParams;
            parms.SplatterMeasureProcess = splatrParams;
            parms.RssiMeasureProcess = rssiParams;

            //Limits
            TestSpec serSpec = new TestSpec();
            // In each AddLimits call in this method, the larger value comes first. Each spec array
            // contains exactly one TestSpec.
            serSpec.AddLimits(10.5, 0.0);
            parms.SerSpec = new TestSpec[] { serSpec };

            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-90, -100);
            parms.RssiSpec = new TestSpec[] { rssiSpec };

            TestSpec txpwrSpec = new TestSpec();
            txpwrSpec.AddLimits(27, 19);
            parms.TxPowerSpec = new TestSpec[] { txpwrSpec };

            // This call runs outside the try, so an exception here is not logged by the catch.
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");   //To reset 800 mPA so that 800 Low next test can measure -90dbm

            try
            {
                // The pESN computed from device.SerialNumber is logged, and it is used only if the
                // cached value below is replaced.
                string pESN = Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pESN));

                string readpESN = cache.Read("readpESN", "00000000");
                Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readpESN));

                // Read receives the same literal that is compared here. A cached value equal to it
                // is swapped for the computed pESN, and anything else is used as read.
                if (readpESN.Equals("00000000"))
                {
                    readpESN = pESN;
                }

                // Every setter must run before Execute, and the instance holds that state across
                // both calls. SetDefaultCalFactor falls back to the string "-25.0".
                QualcommCdmaNonsignalingCal_V2 cdmaNonsignaling = new QualcommCdmaNonsignalingCal_V2(parms);
                cdmaNonsignaling.SetCalTable(rfCalTable);
                cdmaNonsignaling.SetTestSet(testSet);
                cdmaNonsignaling.SetModel(device.Model);
                cdmaNonsignaling.SetESN(readpESN);
                cdmaNonsignaling.SetLog(Moto.Log);
                cdmaNonsignaling.SetDevice(device);
                cdmaNonsignaling.SetRfTest(this);
                cdmaNonsignaling.SetDefaultCalFactor(GetDefault(device, "CDMA_Default_Cal_Factor", "-25.0"));
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting First Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                // A throw from this first Execute skips the second one and goes straight to the
                // catch.
                cdmaNonsignaling.Execute();
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                // The second pass runs on the same instance with an unchanged parms object.
                cdmaNonsignaling.Execute();
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged under TAG, then a new plain Exception
                // with only the message is thrown. The original type and stack trace remain only
                // in the log.
                Moto.Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                throw new Exception(ex.Message);
            }

            // Reached only when both Execute calls complete. Failures surface only as exceptions,
            // never as a non-Passed return value.
            return StepResult.Passed;
        }
    }
    
}
