/*
 * Drives a radiated WCDMA receiver measurement: AT commands switch the device into and out of a
 * receive test mode, a signal generator is set to the downlink frequency with a per-channel cal
 * factor, and RSSI is read back until a measurement processor settles. The constructor creates
 * either a serial or a USB-network transport from UseMotoUsbNetPortToCommunicateWithPhone. Each
 * command method picks its transport by that flag, sends, optionally waits, then requires OK in
 * the reply. When a cal factor lookup throws, a default of -30.00 is stored and read back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Moto;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using BriveDor;
using testapplication;
using testcommandsharp;

namespace BriveDor
{
    public class SamsungRadiatedWCDMARx : RadiatedRx
    {
        /// <summary>
        /// Holds the derived parameter type; the same object is also passed to the base
        /// constructor.
        /// </summary>
        private SamsungRadiatedWCDMARxParameters parameters;

        /// <summary>
        /// Store the data transport class for this class to talk to DUT.
        /// </summary>
        protected DataTransport dutDataTransport = null;

        /// <summary>
        /// Store the data transport class for this class to talk to DUT.
        /// </summary>
        protected SatViaUsbNetDataTransport dutUsbDataTransport = null;

        /// <summary>
        /// TAG to identify easily logs
        /// </summary>
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Qualcomm RxPath path override for the test
        /// </summary>
        private QualcommCommands.RxPath tcmdPathOverride;

        /// <summary>
        /// Qualcomm RxPath before test
        /// </summary>
        private QualcommCommands.RxPath PathBeforeTest;

        /// <summary>
        /// Constructor class
        /// </summary>
        /// <param name="inputParameters">An instance of parameter class</param>
        public SamsungRadiatedWCDMARx(SamsungRadiatedWCDMARxParameters inputParameters)
            : base(inputParameters)
        {
            // Only one of the two transports is created and the other stays null, so every send
            // and receive below must branch on the same flag.
            parameters = inputParameters;

            // Create the appropriate data transport for this test
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.No)
            {
                this.dutDataTransport = new DataTransport();
                this.dutDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL_PORT;
                dutDataTransport.DataFormat = DataFormatType.ASCII;
                // Serial commands end with 0x0D, the ASCII carriage return, and replies are read
                // as ASCII.
                dutDataTransport.SendStopByte = 0x0D;
                dutDataTransport.ReceiveStopByte = 0;
            }
            else
            {
                this.dutUsbDataTransport = new SatViaUsbNetDataTransport();
                this.dutUsbDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.VENDOR_SPECIFIC_BULK;
                // The USB transport sends in HEX format but reads replies as ASCII, with 0x00 as
                // both enter key and receive stop byte.
                dutUsbDataTransport.SendDataFormat = DataFormatType.HEX;
                dutUsbDataTransport.ReceiveDataFormat = DataFormatType.ASCII;

                dutUsbDataTransport.SendEnterKey = 0x00;
                dutUsbDataTransport.ReceiveStopByte = 0x00;

            }
        }

        /// <summary>
        /// Set the device into WCDMA radiated Rx mode
        /// </summary>
        public override void EnableModule()
        {
            // Sends AT+HSPATMSTART over whichever transport exists; a reply lacking OK throws
            // TestApplicationException, so SetupDeviceReceiver fails at this point.
            string CmdString = string.Empty;
            string localResponse = string.Empty;

            Testapplication.Logger.LogMessage(logEquipName, "Samsung Enable WCDMA RX", "Samsung start Enable WCDMA RX", TraceEventType.Information);
            CmdString = string.Format("AT+HSPATMSTART");
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", CmdString), TraceEventType.Information);

            // Send the command based on the data transport being used.
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                // The wait is skipped when DelayBetweenWriteAndRead is zero or negative; the
                // receive call passes 0 as its first argument and reuses CommandTimeout.
                dutUsbDataTransport.SendData(CmdString, parameters.CommandTimeout);

                // If a delay between the write and read is defined, then wait x milliseconds
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                // Get the response
                localResponse = dutUsbDataTransport.ReceiveData(0, parameters.CommandTimeout);
            }
            else
            {
                dutDataTransport.SendData(CmdString, parameters.CommandTimeout);

                // If a delay between the write and read is defined, then wait x milliseconds
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                // Get the response
                localResponse = dutDataTransport.ReceiveData(0, parameters.CommandTimeout);
            }

            // Contains is a plain substring test, so OK anywhere in the reply counts as success.
            if (!localResponse.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse,
                     "Error to enable WCDMA RX Mode",
                     TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(logEquipName, "Load WCDMA RX Module.",
                                            "WCDMA RX Module loaded.", TraceEventType.Information);
        }

        /// <summary>
        /// Exits Samsung WCDMA Rx mode
        /// </summary>
        public override void DisableModule()
        {

            // Same send, wait and receive sequence as EnableModule, with AT+HSPATMEND and the same
            // OK check.
            string CmdString = "AT+HSPATMEND";

            string localResponse = string.Empty;

            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", CmdString), TraceEventType.Information);


            // Send the command based on the data transport being used.
            if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                dutUsbDataTransport.SendData(CmdString, parameters.CommandTimeout);

                // If a delay between the write and read is defined, then wait x milliseconds
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                // Get the response
                localResponse = dutUsbDataTransport.ReceiveData(0, parameters.CommandTimeout);
            }
            else
            {
                dutDataTransport.SendData(CmdString, parameters.CommandTimeout);

                // If a delay between the write and read is defined, then wait x milliseconds
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                // Get the response
                localResponse = dutDataTransport.ReceiveData(0, parameters.CommandTimeout);
            }

            if (!localResponse.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse,
                     "Error to STOP WCDMA RX",
                     TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(logEquipName, "STOP WCDMA RX.",
                                            "WCDMA RX STOPPED", TraceEventType.Information);
        }

        /// <summary>
        /// Set WCDMA device receiver
        /// </summary>
        public override void SetupDeviceReceiver()
        {
            // Enable RX Module
            EnableModule();
        }

        /// <summary>
        /// Initializes the RF Generator for Rx
        /// Configure RF sig gen signal type, access cal factor for current band/channel and apply
        /// </summary>
        public override void InitRfGenerator()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Samsung Wcdma Radiated RX", "Initializing RF Generator", TraceEventType.Information);
            // The unit string from the conversion is not used afterwards; the frequency is the
            // downlink frequency of parameters.Channel plus FreqOffset, so an offset of 0 gives
            // the channel's own downlink frequency.
            string strUnitUsed;
            //calculate downlink frequency rather than uplink frequency.
            double frequency = Conversion.ChannelToFrequency(parameters.Signal.ToString(),
                                                             parameters.Band.ToString(),
                                                             parameters.Channel,
                                                             ZendaZa.RfDirection.Downlink,
                                                             out strUnitUsed)
                                                             +
                                                             parameters.FreqOffset;

            Testapplication.Logger.LogMessage(logEquipName, "Samsung Wcdma Radiated RX", "Frequency being used is " + frequency + " (center freq of channel plus offset, " + parameters.FreqOffset + ")", TraceEventType.Information);

            // Apply Signal Type
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(ZendaZa.SignalType.WCDMA.ToString());

            // Apply RF corrections
            double factor = double.MinValue;

            // Order here is signal type, cal factor lookup, band and cal factor, then frequency;
            // factor starts at double.MinValue and is overwritten by the lookup, which throws
            // rather than leaving it unset.
            LoadCalFactorForCurrentChannel(SignalType.WCDMA,
                                           parameters.Band.ToString(),
                                           parameters.Channel.ToString(),
                                           ZendaZa.RfDirection.Downlink,
                                           ref factor);

            // Apply Band/Cal factor
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(),
                                                                    parameters.Channel.ToString(),
                                                                    ZendaZa.RfDirection.Downlink,
                                                                    factor);

            // Apply frequency
            RfSignalGenerator.IRfSignalGeneratorSetFrequency(frequency);
        }

        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType,
                                                    string band,
                                                    string channel,
                                                    ZendaZa.RfDirection rfDirection,
                                                    ref double factor)
        {

            // The RF path is passed as an empty string and the channel text is converted back to
            // int, so a non-numeric channel throws FormatException here.
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));

            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        private double loadRfCorrections(string technology, string band, string rfPath,
                                         ZendaZa.RfDirection rfDirection, int channel)
        {
            // The first lookup only decides whether a default must be stored; the list is fetched
            // again below in every case.
            List<string> calFactorList = new List<string>();
            try
            {
                // The direction goes through ToString and Enum.Parse, which gives back the same
                // RfDirection value.
                calFactorList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                                            strModel, technology, band,
                                            (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                                            channel.ToString());
            }
            catch (Exception e)
            {
                //No Cal factor found, build default cal factor
                double defaultTxCalFactor = -30.00;
                // Both defaults are -30.00; only the one that matches the direction gets stored.
                double defaultRxCalFactor = -30.00;
                Moto.Log.Error(TAG, e.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. " +
                                   "defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                // Stores the default so that the second lookup below finds an entry for this
                // model, band and channel.
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(
                        strModel, technology, band, channel, rfDirection,
                        defaultTxCalFactor, defaultRxCalFactor);
            }

            calFactorList.Clear();
            // This second fetch runs whether or not the first succeeded; if it throws, the
            // exception leaves the method.
            calFactorList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                                            strModel, technology, band,
                                            (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                                            channel.ToString());
            foreach (string calfactor in calFactorList)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + calfactor);
            }
            double rf_cal = Convert.ToDouble(calFactorList[0].Split(',')[1]);

            Moto.Log.Info(TAG, "First loaded cal factor is " + rf_cal);

            return rf_cal;
        }

        /// <summary>
        /// Builds one record of model, band, direction, channel and factor with two decimals, so
        /// -30 becomes -30.00, then logs it under RF_CAL and stores it. Downlink writes
        /// rfDirection.ToString() and Uplink the literal Uplink, giving the same shape, and any
        /// other direction stores nothing.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel,
                                                              string technology, string band, int channel, ZendaZa.RfDirection rfDirection,
                                                              double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL",
                strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor),
                TraceEventType.Information);

                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," +
                                          string.Format("{0:0.00}", defaultRxCalFactor));//store Rx cal factor
            }
            else if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                Testapplication.Logger.LogMessage(logEquipName, "RF_CAL",
                                                  strModel + "," + band + ",Uplink," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor),
                                                  TraceEventType.Information);

                rfCalTable.StoreCalFactor(strModel + "," + band + ",Uplink," + channel + "," +
                                          string.Format("{0:0.00}", defaultTxCalFactor));//store Tx cal factor
            }

            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Turns off RF generator output
        /// </summary>
        public override void DisableRfGenerator()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Samsung Radiated RX", "Disabling RF Generator", TraceEventType.Information);
            // Only the output is switched off; nothing else on the generator is changed in this
            // method.
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }


        /// <summary>
        /// Sets RF generator Rx output level
        /// Turns on RF generator Rx output
        /// </summary>
        public override void SetDownlinkLevel()
        {
            // Set the amplitude level on the RF generator
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }

        // Convert the value to string based on Samsung AT COmmand request
        public override string RxPathUutString()
        {
            // Maps Main, Diversity, SimultaneousVoice and SimultaneousVoiceDiversity to C0 through
            // C3 in that order; any other value gives NOT_DEFINED rather than throwing.
            string str = "";

            if (parameters.RfPath == SamsungRadiatedWCDMARxParameters.RxPath.Main)
            {
                str = "C0";
            }
            else if (parameters.RfPath == SamsungRadiatedWCDMARxParameters.RxPath.Diversity)
            {
                str = "C1";
            }
            else if (parameters.RfPath == SamsungRadiatedWCDMARxParameters.RxPath.SimultaneousVoice)
            {
                str = "C2";
            }
            else if (parameters.RfPath == SamsungRadiatedWCDMARxParameters.RxPath.SimultaneousVoiceDiversity)
            {
                str = "C3";
            }
            else
            {
                str = "NOT_DEFINED";
            }
            return str;
        }

        /// <summary>
        /// Make a measurement of the received power.
        /// </summary>
        /// <returns> a valid measurement otherwise an exception is thrown</returns>
        public override double MeasureSignal()
        {
            // Each pass through the loop sends one RSSI query and feeds one reading to
            // MeasureRxPower, which alone decides when enough readings are in.
            double rssi = double.NaN;
            string RxPower = string.Empty;

            // Built from MeasureProcessRxSignal; its MeasurementDone, ReadingsUnstable and
            // FinalMeasurement drive the loop and the value returned.
            MeasureProcessing.MeasureProcess MeasureRxPower = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessRxSignal);

            do
            {
                // Create command string + Send Rf Power command
                //"AT+HGETRXRSSICW=<path>,<rf_channel>\r"      "AT+HGETRXRSSICW=0,10562\r\r\nOK\r\n-33.12\r\nOK\r\n"
                string CmdStr = string.Format("AT+HGETRXRSSICW=0,{0}", parameters.Channel);
                string response = string.Empty;
                // The path in the command is fixed at 0 whatever RfPath holds; only the channel
                // changes between devices and bands.
                Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", CmdStr), TraceEventType.Information);

                // Send the command based on the data transport being used.
                if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                {
                    dutUsbDataTransport.SendData(CmdStr, parameters.CommandTimeout);

                    // If a delay between the write and read is defined, then wait x milliseconds
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    // Get the response
                    response = dutUsbDataTransport.ReceiveData(0, parameters.CommandTimeout);
                }
                else
                {
                    dutDataTransport.SendData(CmdStr, parameters.CommandTimeout);

                    // If a delay between the write and read is defined, then wait x milliseconds
                    if (parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    // Get the response
                    response = dutDataTransport.ReceiveData(0, parameters.CommandTimeout);
                }

                // A reply without OK throws before any parsing, so the substring steps below
                // always have an OK to stop at.
                if (!response.Contains("OK"))
                {
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse,
                         "Error to Unload BT module",
                         TraceEventType.Error);
                }

                string sMainPower = "";
                string sDiversePower = "";
                // ans is the text after the first colon up to the first OK. The main reading runs
                // from the first '-' up to the last '-', and the diversity reading from the last
                // '-' to the end, so both readings must be negative. For example, " -3312
                // -3400\r\n" yields "-3312 " and "-3400\r\n".
                string ans = response.Substring(response.IndexOf(":") + 1, response.IndexOf("OK") - response.IndexOf(":") - 1);
                sMainPower = ans.Substring(ans.IndexOf("-"), ans.LastIndexOf("-") - ans.IndexOf("-"));
                sDiversePower = ans.Substring(ans.LastIndexOf("-"));


                Testapplication.Logger.LogMessage(logEquipName, "Radiated RX Measure Signal", "main Read: " + sMainPower + ",div read:" + sDiversePower, TraceEventType.Information);

                // The DEFAULT antenna takes the main reading; every other SamAntenna value takes
                // the diversity reading.
                if (parameters.SamsungAntenna == SamsungRadiatedWCDMARxParameters.SamAntenna.DEFAULT)
                {
                    RxPower = sMainPower;
                }
                else
                {
                    RxPower = sDiversePower;

                }
                try
                {
                    // Readings are integers in hundredths: "-3312 " parses, since int.Parse allows
                    // surrounding whitespace, and becomes -33.12; an unparsable reading throws out
                    // of the method.
                    rssi = (int.Parse(RxPower)) / 100.0;
                }
                catch (Exception e)
                {
                    throw e;
                }
                MeasureRxPower.ProcessNextReading(rssi);
            } while (!MeasureRxPower.MeasurementDone);

            // Stability is checked only after the processor reports done; an unstable set throws
            // instead of returning a value.
            if (MeasureRxPower.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.UnstableRecievedPower, "", TraceEventType.Error);
            }

            // The value returned is the processor's final result, which need not equal the last
            // single reading.
            return MeasureRxPower.FinalMeasurement;
        }
    }
}
