/*
 * Runs a radiated GPS receive test on a device through diagnostic commands, filling in the hooks
 * of RadiatedRx. EnableModule switches the device into GPS RF verify mode and starts a stopwatch.
 * The stopwatch is stored in a static field and also in Testapplication.GlobalDataBank under a key
 * tied to the unit, so a later object or step can wait out the rest of a 2.5 second settling time.
 * InitRfGenerator sets up a CW signal at the configured frequency plus an offset. MeasureSignal
 * repeats IQ-test commands and log reads until two stability processes are satisfied, one for C/N0
 * and one for frequency offset. EvalAndLogTestSpecificResults then checks the frequency offset,
 * and the PGA gain when it is enabled.
 */
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System;
using System.Diagnostics;

namespace BriveDor
{
    public class QualcommRadiatedGpsGen8 : RadiatedRx
    {
        //Properties
        private QualcommRadiatedGpsGen8Parameters parameters;

        //Diag Commands
        private QualcommCommands.CGpsSaRfVerifModeSwitch CGpsSaRfVerifModeSwitchCmd;
        /// <summary>
        /// The sample count and number of integrations are copied onto this command at the start of
        /// each MeasureSignal call.
        /// </summary>
        private QualcommCommands.CGpsStartIqTestGen8 CGpsStartIqTestCmd;
        private QualcommCommands.LoggingConfiguration loggingConfigCmd;
        /// <summary>
        /// Carries the C/N and frequency-offset readings that MeasureSignal scales and processes.
        /// </summary>
        private QualcommCommands.GpsCarrierToNoiseLog GpsLog;


        /// <summary>
        /// Static, so every instance in the process shares one stopwatch. The GlobalDataBank entry
        /// is what lets SetupDeviceReceiver find it again after the field has been cleared.
        /// </summary>
        private static Stopwatch EnterGpsVerifyModeTimer;
        /// <summary>
        /// Built once in the constructor from Testapplication.UnitTrackId, so the track id must be
        /// set before construction or the key points at the wrong unit.
        /// </summary>
        private string EnterGpsVerifyModeTimerLookupKey;

        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Public result fields. Both start as NaN, so anything that reads them before
        /// MeasureSignal has run gets NaN.
        /// </summary>
        public Double freqOffset = Double.NaN;
        /// <summary>
        /// Holds the raw value from the last loop pass, not the stabilised value from the signal
        /// process.
        /// </summary>
        public Double CN0Value = Double.NaN;
        /// <summary>
        /// Stays at Int64.MinValue unless ReadPgaGain is Yes and MeasureSignal reaches the PGA
        /// read.
        /// </summary>
        private long PgaGain = Int64.MinValue;

        /// <summary>
        /// Creates all diagnostic command objects up front so the other methods can reuse them on
        /// each call.
        /// </summary>
        public QualcommRadiatedGpsGen8(QualcommRadiatedGpsGen8Parameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
            CGpsSaRfVerifModeSwitchCmd = new QualcommCommands.CGpsSaRfVerifModeSwitch();
            CGpsStartIqTestCmd = new QualcommCommands.CGpsStartIqTestGen8();
            loggingConfigCmd = new QualcommCommands.LoggingConfiguration();
            GpsLog = new QualcommCommands.GpsCarrierToNoiseLog();
            // For example, a track id of ABC123 gives the key EnterGpsVerifyModeTimer_ABC123.
            EnterGpsVerifyModeTimerLookupKey = string.Format("EnterGpsVerifyModeTimer_{0}", testapplication.Testapplication.UnitTrackId);
            
        }

        /// <summary>
        /// Sends the enter command first and starts the stopwatch right after it, so the elapsed
        /// time measures how long the device has had to settle.
        /// </summary>
        public override void EnableModule()
        {
            Log("EnableModule", "Start to enable GPS module.", TraceEventType.Information);

            CGpsSaRfVerifModeSwitchCmd.flag = QualcommCommands.CGpsSaRfVerifModeSwitch.flags.ModeEnter;
            CGpsSaRfVerifModeSwitchCmd.Execute(devicePortNumber, deviceInterfaceType);

            EnterGpsVerifyModeTimer = new Stopwatch();
            Log("EnableModule", "Create a new EnterGpsVerifyModeTimer.", TraceEventType.Information);

            EnterGpsVerifyModeTimer.Start();
            // Any existing entry for this unit is removed first, so the Add below does not run
            // into a key that is already there.
            if (testapplication.Testapplication.GlobalDataBank.ContainsKey(EnterGpsVerifyModeTimerLookupKey))
            {
                testapplication.Testapplication.GlobalDataBank.Remove(EnterGpsVerifyModeTimerLookupKey);
            }
            testapplication.Testapplication.GlobalDataBank.Add(EnterGpsVerifyModeTimerLookupKey, EnterGpsVerifyModeTimer);


            // In InitDevice mode only the mode switch and the stopwatch happen; receiver setup and
            // its wait are left for a later step.
            if (parameters.OperatingMode != RadiatedRxParameters.operatingMode.InitDevice)
                SetupDeviceReceiver();
        }


        /// <summary>
        /// Clears both the shared entry and the static field before sending the exit command, so a
        /// later SetupDeviceReceiver finds no stopwatch and goes through EnableModule again.
        /// </summary>
        public override void DisableModule()
        {
            testapplication.Testapplication.GlobalDataBank.Remove(EnterGpsVerifyModeTimerLookupKey);
            EnterGpsVerifyModeTimer = null;
            CGpsSaRfVerifModeSwitchCmd.flag = QualcommCommands.CGpsSaRfVerifModeSwitch.flags.ModeExit;
            CGpsSaRfVerifModeSwitchCmd.Execute(devicePortNumber, deviceInterfaceType);
        }


        public override void SetupDeviceReceiver()
        {
            Log("SetupDeviceReceiver", "Start SetupDeviceReceiver", TraceEventType.Information);
            // The static field may be null here when this is a new step, so the stopwatch is
            // looked up in GlobalDataBank using this unit's key.
            if (EnterGpsVerifyModeTimer == null)
            {
                Log("SetupDeviceReceiver", "EnterGpsVerifyModeTimer doesn't exist.", TraceEventType.Information);
                object gpsSwitchStopWatch = null;
                if (testapplication.Testapplication.GlobalDataBank.TryGetValue(EnterGpsVerifyModeTimerLookupKey, out gpsSwitchStopWatch))
                {
                    EnterGpsVerifyModeTimer = gpsSwitchStopWatch as Stopwatch;
                }
            }

            if (EnterGpsVerifyModeTimer != null)
            {
                // Waits only for whatever is left of 2500 ms. For example, 900 ms elapsed gives a
                // 1600 ms wait, and 3000 ms elapsed gives -500, so there is no wait.
                int timeRemaining = 2500 - (int)EnterGpsVerifyModeTimer.ElapsedMilliseconds;
                Log("SetupDeviceReceiver", "time has been wait for GPS:" + timeRemaining, TraceEventType.Information);
                if (timeRemaining > 0)
                {
                    testapplication.WaitMonitor.Wait(timeRemaining, "Wait while DUT is entering GPS RF verify mode before setting up GPS signal and measuring C/N.");
                }
            }
            else
            {
                // No stopwatch was found anywhere, so EnableModule is called. Outside InitDevice
                // mode it calls back into this method, which now finds a fresh stopwatch and waits
                // close to the full 2500 ms.
                Log("GPS", "Unit needs to enter GPS RF verify mode before setting up receiver and running GPS measurement.", TraceEventType.Critical);
                EnableModule();
            }

        }

        /// <summary>
        /// Sets the signal type, cal factor, CW waveform and frequency, and leaves the RF output
        /// off.
        /// </summary>
        public override void InitRfGenerator()
        {
            ZendaZa.IRfSignalGenerator testSet = RfSignalGenerator;

            string signalTypeString = parameters.Signal.ToString();
            testSet.IRfSignalGeneratorSetSignalType(signalTypeString);

            double unusedTxCalFactor;
            unusedTxCalFactor = Double.MinValue;
            // The cal factor is loaded for the Uplink direction, and that same value is then
            // passed to SetBandAndCalFactor.
            LoadCalFactorForCurrentChannel(parameters.Signal, parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Uplink, ref unusedTxCalFactor);
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Uplink, unusedTxCalFactor);

            RfSignalGenerator.IRfSignalGeneratorSetWaveform(ZendaZa.Modulation.CW.ToString()); //Set to CW
            // Adds the offset to the base frequency, both in MHz. For example, 1575.42 + 0.1 gives
            // 1575.52.
            RfSignalGenerator.IRfSignalGeneratorSetFrequency(parameters.Frequency + parameters.DownlinkFreqOffset);

            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        /// <summary>
        /// Passes the cal-table result back through a ref parameter. The channel arrives as a
        /// string and is turned back into an int, so a non-numeric channel throws here.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(),
                                                   band, "", rfDirection, Convert.ToInt32(channel));

            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        public override void DisableRfGenerator()
        {
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        public override void SetDownlinkLevel()
        {
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }

        /// <summary>
        /// Returns the stabilised signal-level value. As side effects it sets freqOffset to the
        /// stabilised offset, CN0Value to the last raw C/N0 reading, and PgaGain when that read is
        /// enabled.
        /// </summary>
        public override double MeasureSignal()
        {
            double rssi_dBm = double.NaN;

            CGpsStartIqTestCmd.SampleCnt1k = parameters.SampleCnt1k;
            CGpsStartIqTestCmd.Integrations = parameters.Integrations;

            MeasureProcessing.MeasureProcess signalMeasureProcess = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessRxSignal);
            MeasureProcessing.MeasureProcess gpsDownlionkFreqMEasureProcess = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessRxFreq);

            try
            {
                // Log code 5255 is switched on before the loop and switched off again in finally,
                // even when the loop throws.
                QualcommTest.EnableDiagnosticLogging(loggingConfigCmd, 5255, true);
                do
                {
                    // Each pass sends one IQ test and waits up to 10000 ms for the log reply.
                    CGpsStartIqTestCmd.Execute(devicePortNumber, deviceInterfaceType);
                    GpsLog.ExecuteAsynchronousRead(devicePortNumber, deviceInterfaceType, 10000);


                    // The raw C/N is scaled by 1/10, so a raw value of 415 becomes 41.5.
                    rssi_dBm = GpsLog.CarrierToNoise / 10.0;

                    CN0Value = GpsLog.CarrierToNoise / 10.0;
                    // The raw offset is divided by 1000, so a raw value of 2500 becomes 2.5.
                    freqOffset = GpsLog.FrequencyOffset / 1000.0;

                    // Each process is fed only until it reports done. The loop keeps running until
                    // both are done, so a process that finishes early gets no more readings.
                    if (!signalMeasureProcess.MeasurementDone)
                    {
                        signalMeasureProcess.ProcessNextReading(rssi_dBm);
                    }

                    if (!gpsDownlionkFreqMEasureProcess.MeasurementDone)
                    {
                        gpsDownlionkFreqMEasureProcess.ProcessNextReading(freqOffset);
                    }
                } while (!signalMeasureProcess.MeasurementDone || !gpsDownlionkFreqMEasureProcess.MeasurementDone);
                // Replaces the last raw offset with the processed final value that
                // EvalAndLogTestSpecificResults checks.
                freqOffset = gpsDownlionkFreqMEasureProcess.FinalMeasurement;

                if (YesNoParameter.Yes == parameters.ReadPgaGain)
                {
                    QualcommCommands.DiagnosticLog pgaLog = new QualcommCommands.DiagnosticLog();
                    pgaLog.LogCode = (ushort)5246;
                    QualcommTest.EnableDiagnosticLogging(loggingConfigCmd, pgaLog.LogCode, true);
                    pgaLog.ExecuteAsynchronousRead(devicePortNumber, deviceInterfaceType, 10000);

                    // The gain is taken from the log with ToInt64(25, 4).
                    PgaGain = pgaLog.ToInt64(25, 4);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, 5255, true);
                // Log 5246 was enabled only in this case, so it is disabled only in this case too.
                if (YesNoParameter.Yes == parameters.ReadPgaGain)
                {
                    QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, 5246, true);
                }
            }

            return signalMeasureProcess.FinalMeasurement;
        }

        /// <summary>
        /// The frequency offset is checked first. A failing PGA result replaces the status only
        /// when the offset passed (status 0). For example, offset 0 and PGA 1 gives 1, while offset
        /// 1 and PGA 0 stays 1.
        /// </summary>
        public override int EvalAndLogTestSpecificResults()
        {
            int status = -1;

            //Check the frequency offset
            Radiated.EvalAndLogResults(parameters.TestName, parameters.MeasuredFrequencyOffset,
                                  freqOffset, out status);

            if (YesNoParameter.Yes == parameters.ReadPgaGain)
            {
                int pgaStatus;
                Radiated.EvalAndLogResults(parameters.TestName, parameters.PgaGainSpec, PgaGain, out pgaStatus);
                if (status == 0)
                {
                    status = pgaStatus;
                }
            }

            return status;
        }

        /// <summary>
        /// Always reports the primary receive path.
        /// </summary>
        public override string RxPathUutString()
        {
            return "PRIMARY";
        }
    }
}
