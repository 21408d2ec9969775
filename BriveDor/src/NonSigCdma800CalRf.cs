/*
 * Runs a nonsignaling CDMA calibration on RfBand.CELLULAR_BC0 across three configurable channels.
 * It first reads the low, mid and high channels and the TX_POWER limits from device defaults, then
 * fills one parameter object with connection, measurement and calibration settings. That object
 * goes to a calibration runner along with the cal table, test set, model, the pESN computed from
 * the serial number, the log, the device and this step. The runner then executes twice in a row.
 * Any exception from the setup or from either pass is rethrown as a plain Exception carrying only
 * the message; otherwise the step reports Passed.
 */
using System;
using System.Linq;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// All work happens in TestRun, and the class keeps no fields between runs, so each run builds
    /// its parameters from scratch.
    /// </summary>
    public class NonSigCdma800CalRf : RfTest
    {
        private string TAG { get { return GetType().FullName; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Each channel is read by key from the device's defaults, with the literal as the
            // default value. The three end up in Channels in the order low, mid, high.
            int lowChan = GetDefault(device, "Cdma800_Low_Channel", 1013);
            int midChan = GetDefault(device, "Cdma800_Mid_Channel", 358);
            int highChan = GetDefault(device, "Cdma800_High_Channel", 722);

            QualcommCdmaNonsignalingParameters foundryNonSigCDMAParams = new QualcommCdmaNonsignalingParameters();

            #region CDMA Mode Parameters
            foundryNonSigCDMAParams.AwgnState = OnOffState.Off;
            foundryNonSigCDMAParams.Band = RfBand.CELLULAR_BC0;
            // Convert.ToUInt16 throws OverflowException for a configured channel below 0 or above
            // 65535. This line runs before the try block, so that exception leaves TestRun as it
            // is rather than being rewrapped by the catch.
            foundryNonSigCDMAParams.Channels = new ushort[] { Convert.ToUInt16(lowChan), Convert.ToUInt16(midChan), Convert.ToUInt16(highChan) };
            foundryNonSigCDMAParams.DownlinkPowerForConnection = -70;
            foundryNonSigCDMAParams.DownlinkPowersForMeasurements = new double[1] { -95 };
            foundryNonSigCDMAParams.EnableVfs = YesNoParameter.No;
            foundryNonSigCDMAParams.EstablishConnection = YesNoParameter.No;
            foundryNonSigCDMAParams.EvaluateAndLogResults = YesNoParameter.Yes;
            // The expected uplink power is the midpoint of the TX_POWER limits. With a lower limit
            // of 19 and an upper limit of 27, the result is 19 + (27 - 19) / 2.0 = 23. The
            // division is done in double, so an odd span keeps its half: 20 and 27 give 23.5.
            double lsl = GetLSL(device, "TX_POWER");
            double usl = GetUSL(device, "TX_POWER");
            double expectedPower = lsl + ((usl - lsl) / 2.0);
            foundryNonSigCDMAParams.ExpectedUplinkPower = expectedPower;
            foundryNonSigCDMAParams.Fer95PctConfidenceState = OnOffState.On;
            foundryNonSigCDMAParams.FerFramesToMeasure = 1000;
            foundryNonSigCDMAParams.OcnsWalshCode = 53;
            foundryNonSigCDMAParams.PagingChLevel = -12;
            foundryNonSigCDMAParams.PilotChLevel = -7;
            foundryNonSigCDMAParams.SyncChLevel = -16;
            foundryNonSigCDMAParams.TrafficChLevel = -15.6;
            foundryNonSigCDMAParams.TrafficChWalshCode = 10;
            #endregion

            #region Measurements Parameters
            // Only RSSI and TX power are switched on here; every other measurement flag in this
            // block is No.
            foundryNonSigCDMAParams.MeasureCodeDomainPower = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureFer = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureFreqError = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureRssi = YesNoParameter.Yes;
            foundryNonSigCDMAParams.MeasureSer = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureSplatter = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureTimeError = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureTxCurrent = YesNoParameter.No;
            foundryNonSigCDMAParams.MeasureTxPower = YesNoParameter.Yes;
            foundryNonSigCDMAParams.MeasureWaveformQuality = YesNoParameter.No;
            foundryNonSigCDMAParams.RadioConfiguration = CdmaRadioConfiguration.RC1;
            foundryNonSigCDMAParams.ReceiverPath = ReceiverPath.Main;

            //Update for B2B DX testing because MGC commands are required for OpenLoop Power 
            foundryNonSigCDMAParams.ReceiverPathControl = (ReceiverPathControlType)Enum.Parse(typeof(ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            foundryNonSigCDMAParams.Ser95PctConfidenceState = OnOffState.On;
            foundryNonSigCDMAParams.SerFramesToMeasure = 1000;
            foundryNonSigCDMAParams.TerminateConnection = YesNoParameter.No;
            // Power control bits are forced to AllUp with the override set to Yes, and reverse
            // power control stays On. The open-loop step instead uses AllUpExceptLast with reverse
            // power control Off.
            foundryNonSigCDMAParams.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.AllUp;
            foundryNonSigCDMAParams.UplinkPowerControlOverride = YesNoParameter.Yes;
            foundryNonSigCDMAParams.ReversePowerControlState = OnOffState.On;
            #endregion

            #region Calibration Parameters
            // Only this step sets EnableCalibration to Yes; the connect and open-loop steps set it
            // to No.
            foundryNonSigCDMAParams.EnableCalibration = YesNoParameter.Yes;
            // The wait time is read through the string overload, so its fallback is the quoted
            // literal. The open-loop step reads a separate key whose fallback is "0".
            foundryNonSigCDMAParams.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Cal_Test_Additional_Wait_Time_Sec", "1.7");
            foundryNonSigCDMAParams.DoCdmaEventDetection = GetDefault(device, "Do_Cdma_Event_Detection_true_false", true);

            // Each process below gets its own name, three readings to meet its criteria, Average
            // as the return type and a Timeout of 5. Only the TX power and RSSI processes set
            // HighLimit and LowLimit and use StableInSpec; the others use Stable with no limits.
            MeasureProcessing.MeasureProcessParameters txPowerMp = new MeasureProcessing.MeasureProcessParameters();
            txPowerMp.HighLimit = 40;
            txPowerMp.LowLimit = -70;
            txPowerMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            txPowerMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMp.ProcessName = "TX_POWER";
            txPowerMp.ReadingsToMeetCriteria = 3;
            txPowerMp.Resolution = 0.1;
            txPowerMp.StabilityMaxDeltaAllowed = 0.3;
            txPowerMp.Timeout = 5;
            // Every process in this block logs through the same application logger delegate.
            txPowerMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage); 
            foundryNonSigCDMAParams.TxPowerMeasureProcess = txPowerMp;

            MeasureProcessing.MeasureProcessParameters freqErrorMp = new MeasureProcessing.MeasureProcessParameters();
            freqErrorMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorMp.ProcessName = "FREQ_ERR";
            freqErrorMp.ReadingsToMeetCriteria = 3;
            freqErrorMp.Resolution = 1.0;
            freqErrorMp.StabilityMaxDeltaAllowed = 15;
            freqErrorMp.Timeout = 5;
            freqErrorMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            foundryNonSigCDMAParams.FreqErrorMeasureProcess = freqErrorMp;

            MeasureProcessing.MeasureProcessParameters timeErrorMp = new MeasureProcessing.MeasureProcessParameters();
            timeErrorMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            timeErrorMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            timeErrorMp.ProcessName = "TIME_ERR";
            timeErrorMp.ReadingsToMeetCriteria = 3;
            timeErrorMp.Resolution = 0.1;
            timeErrorMp.StabilityMaxDeltaAllowed = 0.5;
            timeErrorMp.Timeout = 5;
            timeErrorMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            foundryNonSigCDMAParams.TimeErrorMeasureProcess = timeErrorMp;

            MeasureProcessing.MeasureProcessParameters waveformQualityMp = new MeasureProcessing.MeasureProcessParameters();
            waveformQualityMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            waveformQualityMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            waveformQualityMp.ProcessName = "WAVEFORM_QUALITY";
            waveformQualityMp.ReadingsToMeetCriteria = 3;
            waveformQualityMp.Resolution = 0.1;
            waveformQualityMp.StabilityMaxDeltaAllowed = 0.5;
            waveformQualityMp.Timeout = 5;
            waveformQualityMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            foundryNonSigCDMAParams.WaveformQualityMeasureProcess = waveformQualityMp;

            MeasureProcessing.MeasureProcessParameters splatterMp = new MeasureProcessing.MeasureProcessParameters();
            splatterMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            splatterMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            splatterMp.ProcessName = "SPLATTER";
            splatterMp.ReadingsToMeetCriteria = 3;
            splatterMp.Resolution = 0.1;
            splatterMp.StabilityMaxDeltaAllowed = 1.0;
            splatterMp.Timeout = 5;
            splatterMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            foundryNonSigCDMAParams.SplatterMeasureProcess = splatterMp;

            MeasureProcessing.MeasureProcessParameters rssiMp = new MeasureProcessing.MeasureProcessParameters();
            rssiMp.HighLimit = -10;
            rssiMp.LowLimit = -110;
            rssiMp.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiMp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiMp.ProcessName = "RSSI";
            rssiMp.ReadingsToMeetCriteria = 3;
            rssiMp.Resolution = 0.1;
            rssiMp.StabilityMaxDeltaAllowed = 0.5;
            rssiMp.Timeout = 5;
            rssiMp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            foundryNonSigCDMAParams.RssiMeasureProcess = rssiMp;

            // In every call here, AddLimits receives the larger value first and the smaller
            // second: SER 10.5 over 0, RSSI -90 over -100, and TX power 27 over 19.
            TestSpec serSpec = new TestSpec();
            serSpec.AddLimits(10.5, 0);
            foundryNonSigCDMAParams.SerSpec = new TestSpec[] { serSpec };
            
            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-90, -100);
            foundryNonSigCDMAParams.RssiSpec = new TestSpec[] { rssiSpec };

            TestSpec txPowerSpec = new TestSpec();
            txPowerSpec.AddLimits(27, 19);
            foundryNonSigCDMAParams.TxPowerSpec = new TestSpec[] { txPowerSpec };
            #endregion

            ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetPrimaryRfPath("");


            // The primary RF path call above sits outside this block, so any exception from it
            // propagates unchanged. Everything from here on is covered by the rethrowing catch.
            try
            {           
                // The pESN is computed from the device serial number only. Unlike the connect and
                // open-loop steps, this step reads no cached value.
                string computedpESN = Moto.Convert.ToPEsn(device.SerialNumber);

                Moto.Log.Debug("ESN", string.Format("Computed pESN (from MEID): {0}", computedpESN));

                // The cal table, test set, model, pESN, log, device and this step are all handed
                // to the runner before the first Execute.
                QualcommCdmaNonsignalingCal qualcommCdmaNonsignalingCal = new QualcommCdmaNonsignalingCal(foundryNonSigCDMAParams);
                qualcommCdmaNonsignalingCal.SetCalTable(rfCalTable);
                qualcommCdmaNonsignalingCal.SetTestSet(testSet);
                qualcommCdmaNonsignalingCal.SetModel(device.Model);
                qualcommCdmaNonsignalingCal.SetESN(computedpESN);

                #region Testing Scenario
                //============ Execute Test ============ 
                qualcommCdmaNonsignalingCal.SetLog(Moto.Log);
                qualcommCdmaNonsignalingCal.SetDevice(device);
                qualcommCdmaNonsignalingCal.SetRfTest(this);

                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting First Iteration");
                Moto.Log.Debug("RF_CAL", "************************");

                // This first pass runs with the parameters built above.
                qualcommCdmaNonsignalingCal.Execute();

                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
                Moto.Log.Debug("RF_CAL", "************************");

                // The second pass reuses the same runner and parameter object. If the first pass
                // throws, control jumps straight to the catch and this pass never runs.
                qualcommCdmaNonsignalingCal.Execute();
                #endregion
            }
            catch (Exception x)
            {
                // The new Exception carries only the message. The original exception type, stack
                // trace and inner exception are not passed along.
                throw new Exception(x.Message);
            }

            // Passed is returned only when both passes complete without throwing. No measured
            // value is checked in this method.
            return StepResult.Passed;
        }
    }
}
