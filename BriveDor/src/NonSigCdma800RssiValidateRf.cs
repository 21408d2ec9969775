/*
 * Runs a receive signal strength check on the CDMA cellular band without a call connection. One
 * QualcommCdmaNonsignalingParameters object is filled with band, channel, channel levels and
 * measurement switches, then given measurement-process settings and limit tables. That object is
 * handed to a QualcommCdmaNonsignaling_RssiVadilate task, which does the measuring. Tunables come
 * from GetDefault/GetDefaultString with fallbacks, and limits from GetUSL/GetLSL by key name. Only
 * RSSI and transmit power are switched on. The pESN given to the task comes from the cache or,
 * failing that, is computed from the serial number.
 */
namespace BriveDor
{
    using System;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;
    using Calc;
    using Testapplication = testapplication.Testapplication;
    /// <summary>
    /// Relies on members it does not declare itself (GetDefault, GetDefaultString, GetUSL, GetLSL,
    /// rfCalTable, testSet), which therefore come from RfTest; TestRun is its only override.
    /// </summary>
    public class NonSigCdma800RssiValidateRf : RfTest
    {
        private string TAG => this.GetType().FullName;

        /// <summary>
        /// Builds the whole configuration outside the try block, so a bad setting (for example an
        /// unparsable enum name or boolean) throws straight to the caller before any measurement
        /// starts. Returns Passed whenever Execute returns normally; any failure reaches the caller
        /// only as an exception.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Channel falls back to 358 when the key has no configured value; it must fit a UInt16
            // (0 to 65535) or Convert.ToUInt16 below throws OverflowException.
            int UARFCN = GetDefault(device, "Cdma800_Mid_Channel", 358);
            QualcommCdmaNonsignalingParameters parameters = new QualcommCdmaNonsignalingParameters();
            parameters.AwgnState = OnOffState.Off;
            parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.CELLULAR_BC0;
            parameters.Channels = new System.UInt16[1];
            parameters.Channels[0] = Convert.ToUInt16(UARFCN);
            parameters.DownlinkPowerForConnection = -70;
            // Four downlink levels stepping down from -45 to -95; the RssiSpec array built below
            // holds one limit pair per level, keyed by the same numbers in the same order.
            parameters.DownlinkPowersForMeasurements = new double[4] { -45, -65, -85, -95 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.ExpectedUplinkPower = 24;
            parameters.Fer95PctConfidenceState = OnOffState.On;
            parameters.FerFramesToMeasure = 1000;
            parameters.OcnsWalshCode = 53;
            parameters.PagingChLevel = -12;
            parameters.PilotChLevel = -7;
            parameters.SyncChLevel = -16;
            parameters.TrafficChLevel = -15.6;
            parameters.TrafficChWalshCode = 10;
            parameters.MeasureCodeDomainPower = YesNoParameter.No;
            parameters.MeasureFer = YesNoParameter.No;
            parameters.MeasureFreqError = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.Yes;
            parameters.MeasureSer = YesNoParameter.No;
            parameters.MeasureSplatter = YesNoParameter.No;
            parameters.MeasureTimeError = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.MeasureWaveformQuality = YesNoParameter.No;
            parameters.RadioConfiguration = Pritatro.NexTestEquipment.TestSet.CdmaRadioConfiguration.RC3;
            parameters.ReceiverPath = BriveDor.ReceiverPath.Main;
            // Enum.Parse here is case-sensitive and throws ArgumentException if the configured
            // name is not a ReceiverPathControlType member; the fallback name is CommonModemApi.
            parameters.ReceiverPathControl = (Pritatro.NexTestEquipment.TestSet.ReceiverPathControlType)Enum.Parse(typeof(Pritatro.NexTestEquipment.TestSet.ReceiverPathControlType), GetDefaultString(device, "CDMA_ReceiverPathControl", "CommonModemApi"));
            parameters.Ser95PctConfidenceState = OnOffState.On;
            parameters.SerFramesToMeasure = 1000;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.UplinkPowerControl = Pritatro.NexTestEquipment.TestSet.PowerControlBitsPattern.AllUp;
            parameters.UplinkPowerControlOverride = YesNoParameter.Yes;
            parameters.ReversePowerControlState = OnOffState.Off;
            parameters.EnableCalibration = YesNoParameter.No;
            // The extra wait falls back to "0" when the key has no configured value.
            parameters.AdditionalWaitTimeSec = GetDefault(device, "Cdma_Test_Additional_Wait_Time_Sec", "0");
            // Convert.ToBoolean accepts only true or false, in any letter case, and throws
            // FormatException for anything else, so a misspelled setting stops the test here.
            parameters.DoCdmaEventDetection = Convert.ToBoolean(GetDefaultString(device, "Do_Cdma_Event_Detection_true_false", "true"));
            #region measure parameters
            // TX power uses StableInSpec together with HighLimit/LowLimit (-70 to 40); it needs 3
            // readings agreeing within 0.3 and returns their average.
            MeasureProcessing.MeasureProcessParameters TxPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            TxPowerMeasureProcess.HighLimit = 40;
            TxPowerMeasureProcess.LowLimit = -70;
            TxPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            TxPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TxPowerMeasureProcess.ProcessName = "OPEN_LOOP_POWER";
            TxPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            TxPowerMeasureProcess.Resolution = 0.1;
            TxPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.3;
            TxPowerMeasureProcess.Timeout = 5;
            TxPowerMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // The frequency-error, time-error, waveform and splatter processes use Stable and set
            // no HighLimit/LowLimit; they are attached even though their Measure* switches are off
            // above.
            MeasureProcessing.MeasureProcessParameters FreqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            FreqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            FreqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            FreqErrorMeasureProcess.ProcessName = "FREQ_ERR";
            FreqErrorMeasureProcess.ReadingsToMeetCriteria = 3;
            FreqErrorMeasureProcess.Resolution = 1;
            FreqErrorMeasureProcess.StabilityMaxDeltaAllowed = 15;
            FreqErrorMeasureProcess.Timeout = 5;
            FreqErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            MeasureProcessing.MeasureProcessParameters TimeErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            TimeErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            TimeErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TimeErrorMeasureProcess.ProcessName = "TIME_ERR";
            TimeErrorMeasureProcess.ReadingsToMeetCriteria = 3;
            TimeErrorMeasureProcess.Resolution = 0.1;
            TimeErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.5;
            TimeErrorMeasureProcess.Timeout = 5;
            TimeErrorMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            MeasureProcessing.MeasureProcessParameters WaveformQualityMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            WaveformQualityMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            WaveformQualityMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            WaveformQualityMeasureProcess.ProcessName = "WAVEFORM_QUALITY";
            WaveformQualityMeasureProcess.ReadingsToMeetCriteria = 3;
            WaveformQualityMeasureProcess.Resolution = 0.1;
            WaveformQualityMeasureProcess.StabilityMaxDeltaAllowed = 0.5;
            WaveformQualityMeasureProcess.Timeout = 5;
            WaveformQualityMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            MeasureProcessing.MeasureProcessParameters SplatterMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            SplatterMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            SplatterMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            SplatterMeasureProcess.ProcessName = "SPLATTER";
            SplatterMeasureProcess.ReadingsToMeetCriteria = 3;
            SplatterMeasureProcess.Resolution = 0.1;
            SplatterMeasureProcess.StabilityMaxDeltaAllowed = 1;
            SplatterMeasureProcess.Timeout = 5;
            SplatterMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // RSSI, like TX power, pairs StableInSpec with limits (-110 to -10) and needs 3
            // readings agreeing within 0.5.
            MeasureProcessing.MeasureProcessParameters RssiMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            RssiMeasureProcess.HighLimit = -10;
            RssiMeasureProcess.LowLimit = -110;
            RssiMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            RssiMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            RssiMeasureProcess.ProcessName = "RSSI";
            RssiMeasureProcess.ReadingsToMeetCriteria = 3;
            RssiMeasureProcess.Resolution = 0.1;
            RssiMeasureProcess.StabilityMaxDeltaAllowed = 0.5;
            RssiMeasureProcess.Timeout = 5;
            RssiMeasureProcess.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

            parameters.TxPowerMeasureProcess = TxPowerMeasureProcess;
            parameters.FreqErrorMeasureProcess = FreqErrorMeasureProcess;
            parameters.TimeErrorMeasureProcess = TimeErrorMeasureProcess;
            parameters.WaveformQualityMeasureProcess = WaveformQualityMeasureProcess;
            parameters.SplatterMeasureProcess = SplatterMeasureProcess;
            parameters.RssiMeasureProcess = RssiMeasureProcess;
            #endregion

            TestSpec serSpec = new TestSpec();
            // AddLimits takes the upper limit first and the lower second, as the GetUSL/GetLSL
            // argument order below shows: here upper 10.5, lower 0.
            serSpec.AddLimits(10.5, 0);
            parameters.SerSpec = new TestSpec[1] { serSpec };

            #region RSSI Spec
            TestSpec RssiSpec1 = new TestSpec();
            TestSpec RssiSpec2 = new TestSpec();
            TestSpec RssiSpec3 = new TestSpec();
            TestSpec RssiSpec4 = new TestSpec();
            TestSpec RssiSpec5 = new TestSpec();
            // Limit keys name the downlink levels from DownlinkPowersForMeasurements; a key with
            // no configured limit is resolved by GetUSL/GetLSL, not here.
            RssiSpec1.AddLimits(GetUSL(device, "RSSI_-45"), GetLSL(device, "RSSI_-45"));
            RssiSpec2.AddLimits(GetUSL(device, "RSSI_-65"), GetLSL(device, "RSSI_-65"));
            RssiSpec3.AddLimits(GetUSL(device, "RSSI_-85"), GetLSL(device, "RSSI_-85"));
            RssiSpec4.AddLimits(GetUSL(device, "RSSI_-95"), GetLSL(device, "RSSI_-95"));
            
            // Array order follows the four downlink levels, -45 first and -95 last.
            parameters.RssiSpec = new TestSpec[4] { RssiSpec1, RssiSpec2, RssiSpec3, RssiSpec4 };
            #endregion

            #region TxPower Spec
            TestSpec TxPowerSpec1 = new TestSpec();
            TestSpec TxPowerSpec2 = new TestSpec();
            TestSpec TxPowerSpec3 = new TestSpec();
            TestSpec TxPowerSpec4 = new TestSpec();
            TestSpec TxPowerSpec5 = new TestSpec();

            // Transmit power limits are keyed by -28, -8, 12 and 22 dBm and are read the same way
            // as the RSSI ones.
            TxPowerSpec1.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-28dBm"), GetLSL(device, "OPEN_LOOP_POWER_-28dBm"));
            TxPowerSpec2.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_-8dBm"), GetLSL(device, "OPEN_LOOP_POWER_-8dBm"));
            TxPowerSpec3.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_12dBm"), GetLSL(device, "OPEN_LOOP_POWER_12dBm"));
            TxPowerSpec4.AddLimits(GetUSL(device, "OPEN_LOOP_POWER_22dBm"), GetLSL(device, "OPEN_LOOP_POWER_22dBm"));
            
            // Four TX power entries in ascending order of the keyed power levels.
            parameters.TxPowerSpec = new TestSpec[4] { TxPowerSpec1, TxPowerSpec2, TxPowerSpec3, TxPowerSpec4 };
            #endregion

            try
            {
                // The pESN is derived from the serial number and logged on every run, even when a
                // read value turns out to be available.
                string pEsn = MotoCfc.Moto.Convert.ToPEsn(device.SerialNumber);
                Moto.Log.Debug("ESN", $"Computed pESN (from MEID): {pEsn}");
                // Looks up a pESN stored earlier under "readpESN"; the second argument is the
                // fallback handed to Read.
                string readpEsn = cache.Read<string>("readpESN", "00000000");
                Moto.Log.Debug("ESN", $"Read pESN (from unit): {readpEsn}");

                // A cached value equal to that fallback string is replaced by the computed pESN,
                // so the task never receives the fallback itself.
                if (readpEsn.Equals("00000000"))
                {
                    readpEsn = pEsn;
                }

                // The task gets the parameter object through its constructor and every other
                // dependency through setters; all setters are called before Execute.
                QualcommCdmaNonsignaling_RssiVadilate lteNonSignalingTaskBase = new QualcommCdmaNonsignaling_RssiVadilate(parameters);
                lteNonSignalingTaskBase.SetCalTable(rfCalTable);
                lteNonSignalingTaskBase.SetTestSet(testSet);
                lteNonSignalingTaskBase.SetModel(device.Model);
                lteNonSignalingTaskBase.SetESN(readpEsn);
                lteNonSignalingTaskBase.SetLog(Moto.Log);
                lteNonSignalingTaskBase.SetDevice(device);
                lteNonSignalingTaskBase.SetRfTest(this);
                lteNonSignalingTaskBase.Execute();
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception that carries only the original message text.
                throw new Exception(ex.Message);
            }
            // Reached only when Execute returns without throwing.
            return StepResult.Passed;
        }
    }
}
