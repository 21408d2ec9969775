/*
 * Runs a radiated GPS receive test: a signal generator sends a calibrated CW tone while the device
 * under test is put into a GPS test mode and polled by AT command for C/N and frequency readings.
 * The constructor builds one of two data transports from a yes/no parameter, and every command
 * exchange branches on that same parameter. EnableModule sends the enter command and starts a
 * stopwatch that it also stores in the shared GlobalDataBank under a per-unit key.
 * SetupDeviceReceiver uses that stopwatch to enforce a minimum settle time. MeasureSignal fills
 * freqOffset and CN0Value, which EvalAndLogTestSpecificResults reads afterwards. DisableModule
 * removes the stored stopwatch and sends the exit command.
 */
using ZendaZa;
using MeasureProcessing;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using testapplication;

namespace BriveDor
{
    public class SamsungRadiatedGpsGen : RadiatedRx
    {
        #region Internal members

        readonly SamsungRadiatedGpsGenParameters parameters;

        /// <summary>
        /// Evaluated on each access from the runtime type, so a subclass logs under its own full
        /// type name.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }

        /// <summary>
        /// Only one of the two transports is created, chosen by
        /// UseTorlalioUsbNetPortToCommunicateWithPhone; the other stays null, so any new code must
        /// branch on the same parameter before using one.
        /// </summary>
        protected testcommandsharp.DataTransport dutDataTransport;
        protected SatViaUsbNetDataTransport dutUsbDataTransport;

        #endregion

        /// <summary>
        /// Left as NaN until MeasureSignal parses a valid response, so
        /// EvalAndLogTestSpecificResults evaluates NaN if it runs first or if no reading arrived.
        /// </summary>
        public double freqOffset = double.NaN;
        public double CN0Value = double.NaN;
        /// <summary>
        /// Started in EnableModule; it can also be recovered from GlobalDataBank when this field is
        /// null.
        /// </summary>
        Stopwatch EnterGpsVerifyModeTimer;
        readonly string EnterGpsVerifyModeTimerLookupKey;

        #region constructor
        public SamsungRadiatedGpsGen(SamsungRadiatedGpsGenParameters inputParameters) :
            base(inputParameters)
        {
            this.parameters = inputParameters;

            // With No, commands go out as ASCII ended by a 0x0D byte; otherwise commands are sent
            // as HEX and replies read as ASCII, both with zero terminators.
            if (parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.No)
            {
                dutDataTransport = new testcommandsharp.DataTransport();
                dutDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG;
                dutDataTransport.DataFormat = testcommandsharp.DataFormatType.ASCII;
                dutDataTransport.SendStopByte = 0x0D;
                dutDataTransport.ReceiveStopByte = 0x00;
            }
            else
            {
                dutUsbDataTransport = new SatViaUsbNetDataTransport();
                dutUsbDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.BREWMOD;
                dutUsbDataTransport.SendDataFormat = testcommandsharp.DataFormatType.HEX;
                dutUsbDataTransport.ReceiveDataFormat = testcommandsharp.DataFormatType.ASCII;
                dutUsbDataTransport.SendEnterKey = 0;
                dutUsbDataTransport.ReceiveStopByte = 0;
            }
            // The unit track id in the key keeps stopwatches of different units apart in the
            // shared GlobalDataBank.
            EnterGpsVerifyModeTimerLookupKey = string.Format("EnterGpsVerifyModeTimer_{0}", Testapplication.UnitTrackId);
        }
        #endregion
        #region GPS Signal Seting
        public override void EnableModule()
        {
            // With EnableModule set to No, no command is sent, but the stopwatch below still
            // starts as if the mode had been entered.
            if (YesNoParameter.Yes == parameters.EnableModule)
            {
                RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.TrackSignalLevel);

                Testapplication.Logger.LogMessage(logEquipName, "ENTER GPS RF.", string.Format("Set signal level:{0}  ", parameters.TrackSignalLevel), TraceEventType.Information);

                string readData = string.Empty;
                string response = string.Empty;
                // This wait runs even when DelayBetweenWriteAndRead is zero or less, unlike the
                // guarded waits between write and read.
                WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay before start GPS module.");
                readData = "AT+GPSFTTEST=7,1,1";
                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
                if (YesNoParameter.Yes == parameters.UseTorlalioUsbNetPortToCommunicateWithPhone)
                {
                    dutUsbDataTransport.SendData(readData, parameters.CommandTimeout);
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    response = dutUsbDataTransport.ReceiveData(0, parameters.CommandTimeout);
                }
                else
                {
                    dutDataTransport.SendData(readData, parameters.CommandTimeout);
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    response = dutDataTransport.ReceiveData(0, parameters.CommandTimeout);
                }
                Testapplication.Logger.LogMessage(logEquipName, MethodInfo.GetCurrentMethod().Name, "Command Response:" + response, TraceEventType.Information);

                // Any reply without the substring OK, including an empty reply, aborts the test
                // with a response-mismatch error.
                if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
                {
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to enable GPS module", TraceEventType.Error);
                }
            }
            Testapplication.Logger.LogMessage(logEquipName, "ENTER GPS RF.", "Enter GPS RF Success", TraceEventType.Information);

            // A new stopwatch replaces any earlier one, so the settle time is always counted from
            // the most recent call.
            EnterGpsVerifyModeTimer = new Stopwatch();
            EnterGpsVerifyModeTimer.Start();
            Testapplication.GlobalDataBank.Add(EnterGpsVerifyModeTimerLookupKey, EnterGpsVerifyModeTimer);
            // When called from SetupDeviceReceiver this nested call finds the fresh stopwatch and
            // waits, which ends the recursion; in InitDevice mode setup is left for a later call.
            if (parameters.OperatingMode != RadiatedRxParameters.operatingMode.InitDevice)
            {
                SetupDeviceReceiver();
            }
        }

        public override void DisableModule()
        {
            // Remove reference to EnterGpsVerifyModeTimer.
            Testapplication.GlobalDataBank.Remove(EnterGpsVerifyModeTimerLookupKey);

            string readData = "AT+GPSFTTEST=6,0,0";
            string response = string.Empty;
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
            if (YesNoParameter.Yes == parameters.UseTorlalioUsbNetPortToCommunicateWithPhone)
            {
                dutUsbDataTransport.SendData(readData, parameters.CommandTimeout);
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                response = dutUsbDataTransport.ReceiveData(0, parameters.CommandTimeout);
            }
            else
            {

                dutDataTransport.SendData(readData, parameters.CommandTimeout);
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                response = dutDataTransport.ReceiveData(0, parameters.CommandTimeout);
            }
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Receive data from phone '{0}'", response), TraceEventType.Information);

            // Same acceptance rule as on entry: the reply must be non-empty and contain OK.
            if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to Exit GPS RF", TraceEventType.Error);
            }
            Testapplication.Logger.LogMessage(logEquipName, "Exit GPS RF.", "Exit GPS RF Success", TraceEventType.Information);
        }
        #endregion

        public override void SetupDeviceReceiver()
        {
            // Because of hardware interactions, there is a minimum time that the DUT
            // needs to be in GPS RF verify mode (i.e. EnterGpsVerifyModeTime) after AT+GPSFTTEST=7
            // is received before the receiver can be configured (done by this method),
            // and RF measurements taken. Anything less than that minimum time results in
            // hardware-related failures.
            // Therefore, in cases where this method is running and that minimum time
            // hasn't been reached yet, this method is made to wait.

            if (EnterGpsVerifyModeTimer == null)
            {
                // The reference to the Stopwatch in this class has been lost.
                // Try to pick up that reference from the static task wide TestApplication class.
                object EnterGpsVerifyModeTimerReference = null;
                // Only a Stopwatch is accepted; any other object stored under the key leaves the
                // field null and falls through to EnableModule.
                if (Testapplication.GlobalDataBank.TryGetValue(EnterGpsVerifyModeTimerLookupKey, out EnterGpsVerifyModeTimerReference))
                {
                    EnterGpsVerifyModeTimer = EnterGpsVerifyModeTimerReference as Stopwatch;
                }
            }

            if (EnterGpsVerifyModeTimer != null)
            {
                // The minimum is 2800 ms from the start of the stopwatch: for example, after 1000
                // ms elapsed it waits 1800 ms, and after 3000 ms the result is negative and no
                // wait happens.
                int waitTime = 2800 - (int)EnterGpsVerifyModeTimer.ElapsedMilliseconds;
                if (waitTime > 0)
                {
                    WaitMonitor.Wait(waitTime, "Wait while DUT is entering GPS RF verify mode before setting up GPS signal and measuring C/N.");
                }
            }
            else
            {
                Log("GPS", "Unit needs to enter GPS RF verify mode before setting up receiver and running GPS measurement.", TraceEventType.Critical);
                // EnableModule starts a new stopwatch and, outside InitDevice mode, calls back
                // into this method, which then waits the full minimum.
                EnableModule();
            }
        }

        /// <summary>
        /// The generator is fully configured for the band and channel but left with its output off;
        /// the level is applied separately through SetDownlinkLevel.
        /// </summary>
        public override void InitRfGenerator()
        {
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(parameters.Signal.ToString());
            // Placeholder only; LoadCalFactorForCurrentChannel overwrites it through the ref
            // parameter before it is passed on.
            double factor = double.MinValue;
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.GPS, parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, ref factor);
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, factor);
            RfSignalGenerator.IRfSignalGeneratorSetWaveform(ZendaZa.Modulation.CW.ToString(), "");
            // The tone is placed at the nominal frequency shifted by DownlinkFreqOffset, which
            // lets the device report a non-zero offset.
            RfSignalGenerator.IRfSignalGeneratorSetFrequency(parameters.Frequency + parameters.DownlinkFreqOffset);
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            // The channel is passed as a string and converted back with Convert.ToInt32, so a
            // non-numeric channel throws a FormatException here.
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel), null);
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        public override void DisableRfGenerator()
        {
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        public override void SetDownlinkLevel()
        {
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }

        public override double MeasureSignal()
        {
            double newReading = double.NaN;

            // Fixed 600 ms settle after power-on before the first poll; each loop pass then adds a
            // further 100 ms before its command.
            WaitMonitor.Wait(600, "Delay between set power on and read");
            // Two independent MeasureProcess instances collect C/N and frequency readings; each
            // stops taking readings once its own MeasurementDone is true.
            MeasureProcess measureProcessRxSignal = new MeasureProcess(this.parameters.MeasureProcessRxSignal);
            MeasureProcess measureProcessRxFreq = new MeasureProcess(this.parameters.MeasureProcessRxFreq);
            //+Stopwatch to register loop time out
            Stopwatch uiLoopTimer = new Stopwatch();
            uiLoopTimer.Reset();
            uiLoopTimer.Start();
            do
            {
                WaitMonitor.Wait(100, "Delay before read again.");

                string readData = string.Format("AT+GPSFTTEST=8,1,1");
                string response = string.Empty;

                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
                if (YesNoParameter.Yes == parameters.UseTorlalioUsbNetPortToCommunicateWithPhone)
                {
                    dutUsbDataTransport.SendData(readData, parameters.CommandTimeout);
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    response = dutUsbDataTransport.ReceiveData(0, parameters.CommandTimeout);
                }
                else
                {
                    dutDataTransport.SendData(readData, parameters.CommandTimeout);
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    response = dutDataTransport.ReceiveData(0, parameters.CommandTimeout);
                }
                Testapplication.Logger.LogMessage(logEquipName, MethodInfo.GetCurrentMethod().Name, "Command Response:" + response, TraceEventType.Information);
                // Replies lacking OK or a comma are skipped and the loop polls again until the
                // timeout.
                if (!string.IsNullOrEmpty(response) && response.Contains("OK") && response.IndexOf(",") >= 0)
                {
                    // C/N is the text between the first colon and the first comma; with no colon
                    // IndexOf gives -1 and the text is taken from the start. For a reply
                    // containing :42,1575420500 it yields 42.
                    string cno = response.Substring(response.IndexOf(":") + 1, response.IndexOf(",") - response.IndexOf(":") - 1);
                    // Everything after the first comma must parse as an int, otherwise the parse
                    // exception leaves the method.
                    string freq = response.Substring(response.IndexOf(",") + 1);
                    Testapplication.Logger.LogMessage(logEquipName, "GPS Measure Signal", "GPS CN0 " + cno + ",frequence:" + freq, TraceEventType.Information);
                    try
                    {
                        newReading = int.Parse(cno) / 1.0;
                        // The reported frequency is divided by 1000 and compared with Frequency
                        // times 1000: a field of 1575420500 with Frequency 1575.42 gives 1575420.5
                        // - 1575420 = 0.5.
                        freqOffset = int.Parse(freq) / 1000.0 - parameters.Frequency * 1000.0;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    if (measureProcessRxSignal.MeasurementDone == false)
                    {
                        measureProcessRxSignal.ProcessNextReading(newReading);
                    }
                    if (measureProcessRxFreq.MeasurementDone == false)
                    {
                        measureProcessRxFreq.ProcessNextReading(freqOffset);
                    }
                }
                // Both processes must finish; if only one does, the loop keeps polling and feeds
                // readings only to the unfinished one.
                if (measureProcessRxSignal.MeasurementDone && measureProcessRxFreq.MeasurementDone)
                {
                    break;
                }
                //+Break from loop when the loop timeout has been exceeded.
                else if (uiLoopTimer.ElapsedMilliseconds > parameters.LoopTimeout)
                {
                    //---Do not throw exception: on timeout the last measured C/N value is used.
                    break;
                }
            }
            while (true);
            //+To stop uiLoopTimer
            uiLoopTimer.Stop();

            // CN0Value keeps the last parsed raw reading, or NaN if none was parsed, whereas the
            // return value is the signal process's FinalMeasurement.
            CN0Value = newReading;

            return measureProcessRxSignal.FinalMeasurement;
        }

        public override int EvalAndLogTestSpecificResults()
        {
            int retCode;

            // Compares the freqOffset left by the last MeasureSignal call against the
            // MeasuredFrequencyOffset parameter and returns the status through retCode.
            Testapplication_NSFT.EvalAndLogResults(parameters.TestName, parameters.MeasuredFrequencyOffset,
                freqOffset, out retCode);
            return retCode;
        }

        public override string RxPathUutString()
        {
            // Fixed value, so this test always reports the primary receive path.
            return "PRIMARY";
        }
    }
}
