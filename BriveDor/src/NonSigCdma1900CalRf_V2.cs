/*
 * Runs a non-signaling CDMA calibration on the CELLULAR_BC2 band across three channels, with only
 * transmit power and RSSI switched on for measurement. TestRun first reads per-device defaults for
 * channels, levels and wait times. It then fills one QualcommCdmaNonsignalingParameters object
 * with those values, six measurement-process settings and three limit specs. That object goes to a
 * QualcommCdmaNonsignalingCal_V2 instance, which is wired with the inherited rfCalTable and
 * testSet, the device, its model, a pESN and the logger. Execute is then called twice on that same
 * instance; any exception in that sequence is logged with its stack trace and rethrown, otherwise
 * the step reports Passed.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class NonSigCdma1900CalRf_V2 : RfTest
    {
        /// <summary>
        /// Built from the runtime type, so a subclass would log under its own full name rather than
        /// this class's.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }

        /// <summary>
        /// Everything up to the try block only builds configuration. An exception thrown before the
        /// try, for example from Convert.ToUInt16 or Enum.Parse, propagates without the stack-trace
        /// log entry written by the catch below.
        /// </summary>
        protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
        {
            // With the fallbacks 50, 650 and 1175, the channel array below becomes {50, 650,
            // 1175}, kept in low, mid, high order as written.
            int low = GetDefault(device, "Cdma1900_Low_Channel", 50);
            int mid = GetDefault(device, "Cdma1900_Mid_Channel", 650);
            int high = GetDefault(device, "Cdma1900_High_Channel", 1175);
            QualcommCdmaNonsignalingParameters parms = new QualcommCdmaNonsignalingParameters();
            parms.AwgnState = OnOffState.Off;
            parms.Band = RfBand.CELLULAR_BC2;
            // Convert.ToUInt16 throws OverflowException for a configured value below 0 or above
            // 65535, and this happens before the try, so the step ends without the error log.
            parms.Channels = new ushort[] { Convert.ToUInt16(low), Convert.ToUInt16(mid), Convert.ToUInt16(high) };
            parms.DownlinkPowerForConnection = -70;
            // The fallback is written as the string "-65.0" but the result is stored in a double
            // array. The array holds a single entry, so one downlink level is used for the receive
            // measurement.
            parms.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "CDMA_1900_DownlinkLevelForRxCal", "-65.0") };
            parms.EnableVfs = YesNoParameter.No;
            parms.EstablishConnection = YesNoParameter.No;
            parms.EvaluateAndLogResults = YesNoParameter.Yes;
            // The fallback target of 25.0 lies inside the 19 to 27 bounds given to txpwrSpec
            // further down.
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
            // Of the ten Measure flags in this block, only MeasureRssi and MeasureTxPower are set
            // to Yes.
            parms.MeasureRssi = YesNoParameter.Yes;
            parms.MeasureSer = YesNoParameter.No;
            parms.MeasureSplatter = YesNoParameter.No;
            parms.MeasureTimeError = YesNoParameter.No;
            parms.MeasureTxCurrent = YesNoParameter.No;
            parms.MeasureTxPower = YesNoParameter.Yes;
            parms.MeasureWaveformQuality = YesNoParameter.No;
            parms.RadioConfiguration = CdmaRadioConfiguration.RC3;
            parms.ReceiverPath = ReceiverPath.Main;
            // Enum.Parse is case-sensitive here and throws ArgumentException when the configured
            // string names no ReceiverPathControlType member. A numeric string is accepted and
            // cast even if no member has that value.
            parms.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            parms.Ser95PctConfidenceState = OnOffState.On;
            parms.SerFramesToMeasure = 1000;
            parms.TerminateConnection = YesNoParameter.No;
            parms.UplinkPowerControl = PowerControlBitsPattern.Pattern1;
            parms.UplinkPowerControlOverride = YesNoParameter.Yes;
            parms.ReversePowerControlState = OnOffState.On;
            parms.EnableCalibration = YesNoParameter.Yes;
            parms.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Cal_Test_Additional_Wait_Time_Sec", "1.7");
            // This fallback is a bool, unlike the string fallbacks used for the numeric settings
            // above.
            parms.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            MeasureProcessParameters txPowerParams = new MeasureProcessParameters();
            MeasureProcessParameters freqErrParams = new MeasureProcessParameters();
            MeasureProcessParameters timeErrParams = new MeasureProcessParameters();
            MeasureProcessParameters waveQualParams = new MeasureProcessParameters();
            MeasureProcessParameters splatrParams = new MeasureProcessParameters();
            MeasureProcessParameters rssiParams = new MeasureProcessParameters();
            // Transmit power needs 5 readings for its Stable criterion, with 0.3 as the allowed
            // spread and 0.1 resolution, and the average is returned. Its LowLimit and HighLimit
            // of -70 and 40 are set on the process object and are separate from the 19 to 27
            // bounds in txpwrSpec.
            txPowerParams.HighLimit = 40.0;
            txPowerParams.LowLimit = -70.0;
            txPowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParams.ProcessName = "TX_POWER";
            txPowerParams.ReadingsToMeetCriteria = 5;
            txPowerParams.Resolution = 0.1;
            txPowerParams.StabilityMaxDeltaAllowed = 0.3;
            txPowerParams.Timeout = 5;
            // Every process object gets its own delegate, but all six delegates point at the same
            // Testapplication.Logger.LogMessage method, so all measurement logging shares one
            // sink.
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
            // The RSSI process window of -110 to -10 is much wider than the -100 to -90 bounds in
            // rssiSpec. The process uses 3 readings with a 0.5 allowed spread.
            rssiParams.HighLimit = -10.0;
            rssiParams.LowLimit = -110.0;
            rssiParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            rssiParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiParams.ProcessName = "RSSI";
            rssiParams.ReadingsToMeetCriteria = 3;
            rssiParams.Resolution = 0.1;
            rssiParams.StabilityMaxDeltaAllowed = 0.5;
            rssiParams.Timeout = 5;
            rssiParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            // The process settings are attached only after each one has been fully filled in
            // above.
            parms.TxPowerMeasureProcess = txPowerParams;
            parms.FreqErrorMeasureProcess = freqErrParams;
            parms.TimeErrorMeasureProcess = timeErrParams;
            parms.WaveformQualityMeasureProcess = waveQualParams;
            parms.SplatterMeasureProcess = splatrParams;
            parms.RssiMeasureProcess = rssiParams;

            //Limits
            TestSpec serSpec = new TestSpec();
            // In each AddLimits call in this method, the first argument is the larger value. Each
            // spec array holds exactly one TestSpec.
            serSpec.AddLimits(10.5, 0.0);
            parms.SerSpec = new TestSpec[] { serSpec };

            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-90, -100);
            parms.RssiSpec = new TestSpec[] { rssiSpec };

            TestSpec txpwrSpec = new TestSpec();
            txpwrSpec.AddLimits(27, 19);
            parms.TxPowerSpec = new TestSpec[] { txpwrSpec };

            // This call sits outside the try, so a failure here bypasses the catch and its
            // logging.
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");   //To reset 1900 mPA on CMU-300s so that 1900 Low next test can measure -90dbm

            try
            {
                // The pESN is computed from device.SerialNumber and logged. It is used only when
                // the cached value below is replaced.
                string pESN = Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", pESN));

                string readpESN = cache.Read("readpESN", "00000000");
                Moto.Log.Debug("ESN", string.Format("Read pESN (from unit): {0}", readpESN));

                // The literal compared here is the same one passed to Read. A cached value equal
                // to it is replaced by the computed pESN, and any other cached value is passed on
                // unchanged.
                if (readpESN.Equals("00000000"))
                {
                    readpESN = pESN;
                }

                // Every setter runs before the first Execute, and the instance keeps that state
                // for both calls. The default cal factor fallback is the string "-25.0".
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
                // If the first Execute throws, the second never runs and control goes straight to
                // the catch.
                cdmaNonsignaling.Execute();
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                // The second run reuses the same instance and the same parms object, with nothing
                // changed between the two calls.
                cdmaNonsignaling.Execute();
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace under TAG, then throws a plain Exception that
                // carries only the message. The original exception type and stack trace are kept
                // only in this log entry.
                Moto.Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                throw new Exception(ex.Message);
            }

            // Reached only when both Execute calls return normally. This method reports failure
            // only by throwing, never by returning a result other than Passed.
            return StepResult.Passed;
        }
    }
    
}
