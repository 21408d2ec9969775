/*
 * Runs a two-pass non-signaling CDMA calibration on three channels and reports the step as Passed
 * when both passes finish without throwing. TestRun fills one QualcommCdmaNonsignalingParameters
 * object, numSlots, with channels, downlink levels, measurement switches, per-measurement
 * stability settings and pass/fail specs. It then clears the signal generator's primary RF path
 * and gives numSlots to a QualcommCdmaNonsignalingCal object. That object is wired to the cal
 * table, test set, device and log, and Execute is called twice on the same instance. Any exception
 * inside that block is logged with its stack trace and rethrown as a new exception that carries
 * only the message.
 */
using System;
using System.Threading;
using ZendaZa;
using MotoCfc;
using Calc;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor {
    public class NonSigCdma1900CalRf : RfTest {
        /// <summary>
        /// The tag is the runtime type's full name, so a derived class logs under its own name
        /// rather than this class's.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }
        
        /// <summary>
        /// There is no Failed return path: the method either reaches the end and returns Passed, or
        /// a failure leaves it as an exception.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache) {
            // Initialize non-signaling CDMA1900 measurement parameters
            int lowChannel = GetDefault(device, "Cdma1900_Low_Channel", 50);
            int midChannel = GetDefault(device, "Cdma1900_Mid_Channel", 650);
            int highChannel = GetDefault(device, "Cdma1900_High_Channel", 1175);
            // numSlots is the single settings object passed to the cal constructor in the try
            // block, so every property set below must be in place before that constructor call.
            var numSlots = new QualcommCdmaNonsignalingParameters();
            numSlots.AwgnState = OnOffState.Off;
            numSlots.Band = RfBand.CELLULAR_BC2;
            // Convert.ToUInt16 throws OverflowException for a configured channel below 0 or above
            // 65535. This runs before the try, so such an error skips the TAG error log.
            numSlots.Channels = new ushort[] { Convert.ToUInt16(lowChannel), Convert.ToUInt16(midChannel), Convert.ToUInt16(highChannel) };
            numSlots.DownlinkPowerForConnection = -70;
            // There is a single measurement level of -95, and the RSSI and tx power spec arrays
            // below likewise hold one entry each.
            numSlots.DownlinkPowersForMeasurements = new double[] { -95 };
            numSlots.EnableVfs = YesNoParameter.No;
            numSlots.EstablishConnection = YesNoParameter.No;
            numSlots.EvaluateAndLogResults = YesNoParameter.Yes;
            double lsl = GetLSL(device, "TX_POWER");
            double usl = GetUSL(device, "TX_POWER");
            // The expected uplink power is the midpoint of the TX_POWER limits. For example, with
            // an LSL of 19 and a USL of 27 it is 19 + (27 - 19) / 2 = 23.
            double ms = lsl + (usl - lsl) / 2;
            numSlots.ExpectedUplinkPower = ms;
            numSlots.Fer95PctConfidenceState = OnOffState.On;
            numSlots.FerFramesToMeasure = 1000;
            numSlots.OcnsWalshCode = 53;
            numSlots.PagingChLevel = -12;
            numSlots.PilotChLevel = -7;
            numSlots.SyncChLevel = -16;
            numSlots.TrafficChLevel = -15.6;
            numSlots.TrafficChWalshCode = 10;
            // Only RSSI and tx power are switched on. The other Measure flags are No, although
            // their process settings are still built and assigned below.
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
            // The configured text must exactly match a ReceiverPathControlType member name,
            // because this Enum.Parse overload is case-sensitive; otherwise an ArgumentException
            // is thrown before the try block.
            numSlots.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            numSlots.Ser95PctConfidenceState = OnOffState.On;
            numSlots.SerFramesToMeasure = 1000;
            numSlots.TerminateConnection = YesNoParameter.No;
            numSlots.UplinkPowerControl = PowerControlBitsPattern.AllZeros;
            numSlots.UplinkPowerControlOverride = YesNoParameter.Yes;
            numSlots.ReversePowerControlState = OnOffState.On;
            numSlots.EnableCalibration = YesNoParameter.Yes;
            // The fallback is the string "1.7", and this key is specific to the cal step; the
            // open-loop step reads a different key with a fallback of "0".
            numSlots.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Cal_Test_Additional_Wait_Time_Sec", "1.7");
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
            // This is the same name as the limit key read by GetLSL and GetUSL for the expected
            // uplink power above.
            txPowerMeasProcParams.ProcessName = "TX_POWER";
            // Tx power asks for 5 readings with a 0.3 stability delta inside hard limits of -70 to
            // 40, while every other process here asks for 3.
            txPowerMeasProcParams.ReadingsToMeetCriteria = 5;
            txPowerMeasProcParams.Resolution = 0.1;
            txPowerMeasProcParams.StabilityMaxDeltaAllowed = 0.3;
            txPowerMeasProcParams.Timeout = 5.0;
            // Each process routes its log output through Testapplication.Logger.LogMessage, not
            // through Moto.Log.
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
            // These hard limits of -110 to -10 are much wider than the RSSI spec of -100 to -90
            // added below.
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
            // In every AddLimits call in this method the larger value comes first. Here 10.5 and 0
            // bound SER, followed by RSSI (-90, -100) and tx power (27, 19).
            ser.AddLimits(10.5, 0);
            numSlots.SerSpec = new TestSpec[] { ser };

            TestSpec rssi = new TestSpec();
            TestSpec txPower = new TestSpec();
            rssi.AddLimits(-90, -100);
            numSlots.RssiSpec = new TestSpec[] { rssi };
            // These fixed 19 to 27 limits are separate from the TX_POWER limits read at the top,
            // which only feed the expected uplink power.
            txPower.AddLimits(27, 19);
            numSlots.TxPowerSpec = new TestSpec[] { txPower };

            // set the primary path to None because the cal test will throw an error if the primary path is set. 
            ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");

            // Only the cal setup and its two runs are inside the try. Failures in the parameter
            // building or the path call above propagate without the TAG error log.
            try {
                // The pESN is computed from the serial number and used as is. Unlike the connect
                // and open-loop steps, no cached value is consulted.
                string localpESN = Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", localpESN));

                // Every Set call below runs before the first Execute, and both Execute calls reuse
                // this one configured instance.
                QualcommCdmaNonsignalingCal rfCalCDMA1900 = new QualcommCdmaNonsignalingCal(numSlots);
                rfCalCDMA1900.SetCalTable(rfCalTable);
                rfCalCDMA1900.SetTestSet(testSet);
                rfCalCDMA1900.SetModel(device.Model);
                rfCalCDMA1900.SetESN(localpESN);
                rfCalCDMA1900.SetLog(Moto.Log);
                rfCalCDMA1900.SetDevice(device);
                rfCalCDMA1900.SetRfTest(this);

                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting First Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                // If this first pass throws, the second pass is skipped and control goes straight
                // to the catch.
                rfCalCDMA1900.Execute();

                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                // The second pass uses the same object and the same numSlots, so both runs share
                // identical channels, levels and specs.
                rfCalCDMA1900.Execute();
            }
            catch (Exception error) {
                // Logged at Error level with the stack trace, because the rethrow below keeps only
                // the message.
                Moto.Log.Error(TAG, error.Message + Environment.NewLine + error.StackTrace);
                // A plain Exception with only the message is rethrown, so callers lose the
                // original exception type and stack trace; those survive only in the log line
                // above.
                throw new Exception(error.Message);
            }
            // Reached only when both Execute calls return without throwing.
            return StepResult.Passed;
        }
    }
}
