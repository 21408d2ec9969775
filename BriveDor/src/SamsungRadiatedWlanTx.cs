/*
 * Puts a phone into WLAN transmit test mode with text commands and measures its radiated channel
 * power on a power meter. EnableModule switches the phone to WLAN mode and may load the WLAN
 * firmware. InitRfAnalyzer tunes the meter to the channel's uplink frequency with its cal factor.
 * TxOn starts transmitting on that channel, and MeasurePower reads until the measure process
 * finishes. TxOff and DisableModule stop transmission, unload the firmware when enabled, and
 * switch the phone back with ExitWlanMode. Every phone command goes through the same send,
 * optional wait, receive and "OK" check, and any other reply throws.
 */
using ZendaZa;
using MeasureProcessing;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Diagnostics;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Drives a phone's WLAN transmitter through text commands for a radiated power test, measured
    /// with a power meter.
    /// </summary>
    public class SamsungRadiatedWlanTx : RadiatedTx
    {
        #region Internal Members

        /// <summary>
        /// The same object passed to the base constructor, kept with its WLAN-specific type so the
        /// methods here can read band, channel, transport and enable settings.
        /// </summary>
        protected SamsungRadiatedWlanTxParameters parameters;

        /// <summary>
        /// Only the transport selected by UseMotoUsbNetPortToCommunicateWithPhone is created. The
        /// other one stays null.
        /// </summary>
        protected testcommandsharp.DataTransport dutDataTransport;
        /// <summary>
        /// Used when the USB net port option is Yes. It sends commands in hex and reads ASCII
        /// replies.
        /// </summary>
        protected SatViaUsbNetDataTransport dutUsbDataTransport;

        private ZendaZa_WCDMA.WlanSignalQualityResults Results;

        #endregion

        #region Initialization

        /// <summary>
        /// Builds only the transport that matches UseMotoUsbNetPortToCommunicateWithPhone. Each
        /// command method later tests that same parameter against Yes to pick a transport, so the
        /// parameter must not change after construction or a send reaches the null transport.
        /// </summary>
        public SamsungRadiatedWlanTx(SamsungRadiatedWlanTxParameters inputParameters) :
            base(inputParameters)
        {
            this.parameters = inputParameters;

            // No selects the diag port, and any other value builds the USB net transport.
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.No)
            {
                // The diag transport both sends and receives plain ASCII text.
                dutDataTransport = new testcommandsharp.DataTransport();
                dutDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG;
                dutDataTransport.DataFormat = testcommandsharp.DataFormatType.ASCII;
                // 0x0D is a carriage return, which ends each ASCII command sent on the diag port.
                dutDataTransport.SendStopByte = 0x0D;
                dutDataTransport.ReceiveStopByte = 0x00;
            }
            else
            {
                dutUsbDataTransport = new SatViaUsbNetDataTransport();
                dutUsbDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.BREWMOD;
                // Commands go out in hex form while replies come back as ASCII. That way the same
                // "OK" text check works on replies from either transport.
                dutUsbDataTransport.SendDataFormat = testcommandsharp.DataFormatType.HEX;
                dutUsbDataTransport.ReceiveDataFormat = testcommandsharp.DataFormatType.ASCII;
                dutUsbDataTransport.SendEnterKey = 0;
                dutUsbDataTransport.ReceiveStopByte = 0;
            }
        }

        /// <summary>
        /// The cal factor is loaded and applied before the band check. A non-WLAN band still
        /// queries the cal table first and only then throws.
        /// </summary>
        public override void InitRfAnalyzer()
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated Init RF Analyzer", "Initializing RF Analyzer", TraceEventType.Information);
            string retMsg = "";

            // Meter settings are applied in this order: signal type, band with cal factor,
            // frequency, expected power, then modulation.
            PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());

            // double.MinValue is only a starting value. LoadCalFactorForCurrentChannel assigns
            // factor unconditionally or throws.
            double factor = double.MinValue;
            // Uplink is used because the phone transmits and the meter receives. The channel
            // enum's ToString text becomes the lookup channel.
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN, parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, ref factor);
            // The cal factor is applied together with band and channel, before the frequency is
            // set below.
            PowerMeter.PowerMeterSetBandAndCalFactor(parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, factor);
            // Only bands whose enum name contains "WLAN_80211" are accepted.
            if (!parameters.WlanBand.ToString().Contains("WLAN_80211"))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, parameters.WlanBand + " is an invalid band for WLAN testing", TraceEventType.Error);
            }
            // Any non-empty retMsg is treated as a conversion failure, whatever value freq holds.
            double freq = Conversion.ChannelToFrequency(ZendaZa.SignalType.WLAN.ToString(), parameters.WlanBand.ToString(), parameters.WlanChannel, ZendaZa.RfDirection.Uplink, out retMsg);
            if (string.IsNullOrEmpty(retMsg) == false)
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, retMsg, TraceEventType.Error);
            }
            // The frequency comes only from the band and channel conversion. No offset is added,
            // unlike the GPS generator setup.
            PowerMeter.PowerMeterSetFrequency(freq);
            // The meter range is set from the power high limit, so it expects the largest passing
            // level.
            PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);

            Testapplication.Logger.LogMessage(logEquipName,
                "WLAN CW Radiated Init RF Analyzer", "Initializing RF Analyzer",
                TraceEventType.Information);

            PowerMeter.PowerMeterSetModulation(ZendaZa.Modulation.TEST_MODE.ToString());
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for bluetooth power",
                "Completed InitRfAnalyzer for Blueooth Power.", TraceEventType.Stop);


        }
        /// <summary>
        /// Looks up the correction for this model, signal type, band, direction and numeric channel
        /// in rfCalTable. The result is written into factor through ref. For example, channel text
        /// "6" looks up channel 6.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            // Convert.ToInt32 throws a FormatException when the channel text is not digits, so the
            // lookup never runs for such a channel.
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel), null);
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        #endregion
        #region Measurement

        /// <summary>
        /// Reads the meter until the measure process says it is done. The loop has no timeout of
        /// its own, so it ends only when MeasureProcess sets MeasurementDone.
        /// </summary>
        public override double MeasurePower()
        {
            // Holds each raw reading inside the loop, then is reused for the final processed
            // value.
            double newReading = double.NaN;

            // A new process is built on each call from MeasureProcessTxPower and cleared before
            // the first reading. Readings from an earlier call never count toward this one.
            MeasureProcess measureProcess = new MeasureProcess(parameters.MeasureProcessTxPower);
            measureProcess.ClearMeasurement();

            // Readings are taken back to back with no wait between them. How many are needed is
            // decided by MeasureProcess.
            do
            {
                newReading = PowerMeter.PowerMeterMeasureChannelPower();
                measureProcess.ProcessNextReading(newReading);
            }
            while (!measureProcess.MeasurementDone);
            // The method returns the process's final value, not the last raw reading.
            newReading = measureProcess.FinalMeasurement;

            // An unstable result fails the test even though a final value was produced.
            if (measureProcess.ReadingsUnstable)
            {
                // Thrown after the loop, so the final value of an unstable run is discarded.
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                    "Power measurement is unstable", TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(logEquipName, "Measure WLAN power",
                    "Completed WLAN Power.", TraceEventType.Stop);

            // Reached only when the readings were stable.
            return newReading;
        }
        #endregion
        #region Control Routines
        /// <summary>
        /// Always switches the phone to WLAN mode first, even when loading the WLAN firmware is
        /// skipped.
        /// </summary>
        public override void EnableModule()
        {
            // A failed mode switch throws here, so the firmware command is never sent.
            SetToWlanMode();
            if (YesNoParameter.Yes == parameters.EnableModule)
            {
                #region EnableWLANTxVerifyMode
                string readData = string.Empty;
                string response = string.Empty;

                // Loads the WLAN firmware. AT+WIFIRF=0,1,0,0 in DisableModule is its counterpart.
                readData = "AT+WIFIRF=0,1,1,0";
                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
                if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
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

                // Contains matches "OK" anywhere in the reply, so a reply with extra text around
                // it still passes.
                if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
                {
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to enable WIFI module", TraceEventType.Error);
                }
                Testapplication.Logger.LogMessage(logEquipName, "Load WLAN Firmware.", "WLAN Firmware Loaded", TraceEventType.Information);

                #endregion
            }
            // This runs on both paths, including after the firmware was actually loaded.
            Testapplication.Logger.LogMessage(logEquipName, "Skip Load WLAN Firmware.", "WLAN Firmware Loaded", TraceEventType.Information);
        }

        /// <summary>
        /// Sends RF+AP2WB and throws unless the reply contains "OK". ExitWlanMode sends the reverse
        /// command, RF+WB2AP.
        /// </summary>
        private void SetToWlanMode()
        {
            #region EnableWLANTxVerifyMode
            string readData = string.Empty;
            string response = string.Empty;

            readData = "RF+AP2WB";
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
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
            if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to set to WIFI mode", TraceEventType.Error);
            }
            Testapplication.Logger.LogMessage(logEquipName, "Set to WLAN Mode.", "Set to WLAN Mode.", TraceEventType.Information);

            #endregion
        }

        /// <summary>
        /// Returns the phone from WLAN mode with RF+WB2AP, using the same "OK" check as
        /// SetToWlanMode.
        /// </summary>
        private void ExitWlanMode()
        {
            #region ExitWLANTxVerifyMode
            string readData = string.Empty;
            string response = string.Empty;

            readData = "RF+WB2AP";
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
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
            if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to exit WIFI mode", TraceEventType.Error);
            }
            Testapplication.Logger.LogMessage(logEquipName, "Exit WLAN Mode.", "Exit WLAN Mode.", TraceEventType.Information);

            #endregion
        }

        /// <summary>
        /// Transmission is stopped before the firmware is unloaded. The mode switch back always
        /// runs last, even when the unload is skipped.
        /// </summary>
        public override void DisableModule()
        {
            #region DisableWlanFW
            // When DisableModule is No, StopWlanTx is skipped as well. Transmission then stops
            // only if TxOff already sent its stop command.
            if (YesNoParameter.Yes == parameters.DisableModule)
            {
                // If stopping fails it throws, and neither the unload nor ExitWlanMode runs.
                StopWlanTx();

                string readData = string.Empty;
                string response = string.Empty;
                // Differs from the load command in EnableModule only in its third field.
                readData = "AT+WIFIRF=0,1,0,0";
                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
                if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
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
                // The reply is logged before the check, so a failing reply is still recorded.
                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Receive data from phone '{0}'", response), TraceEventType.Information);

                if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
                {
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to Unload WIFI module", TraceEventType.Error);
                }
                Testapplication.Logger.LogMessage(logEquipName, "UnLoad WLAN Firmware.", "WLAN Firmware UnLoaded", TraceEventType.Information);
            }
            else
            {
                // Only logs; the firmware stays loaded.
                Testapplication.Logger.LogMessage(logEquipName, "", "Skip UnLoad WLAN Firmware.", TraceEventType.Information);
            }
            #endregion
            // Runs after either branch but not after a throw above. A failed stop or unload leaves
            // the phone in WLAN mode.
            ExitWlanMode();
        }

        /// <summary>
        /// Sends the transmit stop command without checking any parameter and throws unless the
        /// reply contains "OK". Within this class only DisableModule calls it.
        /// </summary>
        private void StopWlanTx()
        {
            #region DisableWlanFW
            string readData = string.Empty;
            string response = string.Empty;

            // The same command that TxOff sends. Here it is sent without checking EnableTxOff.
            readData = "AT+WIFIRF=0,2,2,0";
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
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
            if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to Stop WIFI Tx", TraceEventType.Error);
            }
            Testapplication.Logger.LogMessage(logEquipName, "Stop WLAN Tx.", "Stop WLAN Tx.", TraceEventType.Information);

            #endregion
        }
        #endregion
        #region Utilities
        /// <summary>
        /// A fixed value; the reported path does not depend on band or channel.
        /// </summary>
        public override string TxPathUutString()
        {
            return "PRIMARY";
        }
        #endregion

        #region WLAN Control Methods

        /// <summary>
        /// Always sends the start command, unlike TxOff, which checks EnableTxOff. A reply without
        /// "OK" throws before the success log.
        /// </summary>
        public override void TxOn()
        {
            #region StartWlanOn.

            string readData = string.Empty;
            string response = string.Empty;

            // The channel enum is sent as its numeric value, for example "AT+WIFIRF=0,2,3,6".
            readData = string.Format("AT+WIFIRF=0,2,3,{0}", (uint)parameters.WlanChannel);

            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
            if (YesNoParameter.Yes == parameters.UseMotoUsbNetPortToCommunicateWithPhone)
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
            if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to start WLAN TX", TraceEventType.Error);
            }
            // Logs the same numeric channel value that was placed in the command.
            Testapplication.Logger.LogMessage(logEquipName, "Start WLAN Tx.", string.Format("Start WLAN CH{0} Tx ON Success", (uint)parameters.WlanChannel), TraceEventType.Information);

            #endregion

        }
        /// <summary>
        /// A reply without "OK" throws; when the stop is skipped, only a log line is written.
        /// </summary>
        public override void TxOff()
        {
            #region StopWlanOn. -NoSupport
            // When EnableTxOff is No, the transmitter stays on until DisableModule calls
            // StopWlanTx.
            if (YesNoParameter.Yes == parameters.EnableTxOff)
            {
                string readData = string.Empty;
                string response = string.Empty;

                readData = "AT+WIFIRF=0,2,2,0";

                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", readData), TraceEventType.Information);
                if (YesNoParameter.Yes == parameters.UseMotoUsbNetPortToCommunicateWithPhone)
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
                if (string.IsNullOrEmpty(response) || response.Contains("OK") == false)
                {
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to enable FM module", TraceEventType.Error);
                }

                // Logged only after the reply passed the "OK" check.
                Testapplication.Logger.LogMessage(logEquipName, "Stop Wlan Tx", "WLAN Signal Stopped successfully.", TraceEventType.Information);
            }
            else
            {
                Testapplication.Logger.LogMessage(logEquipName, "", "Skip WLAN Signal Stop Command.", TraceEventType.Information);
            }
            #endregion
        }
        #endregion
    }
}
