/*
 * Runs a radiated WCDMA transmit test: it switches the phone's transmitter on with AT commands,
 * points a power meter at the uplink frequency of the test channel, and reads the radiated power.
 * The constructor creates exactly one of two phone transports, chosen by the USB-net flag, and
 * every command exchange later branches on that same flag to reach it. InitRfAnalyzer sets up the
 * meter in four steps: signal type, a calibration factor (read from the cal table, or a default
 * written there first), the converted frequency, and the expected power. EnableModule and
 * DisableModule send fixed command sequences and require "OK" in each reply. MeasurePower feeds
 * meter readings to a MeasureProcess until that object reports it is done.
 */
namespace BriveDor
{
    using System;
    using System.Collections.Generic;
    using testapplication;
    using Pritatro.DraleBex.Conversions;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;
    using MeasureProcessing;
    using testcommandsharp;

    /// <summary>
    /// This class will be responsable for making acase radiated test in WCDMA band Direct Call
    /// </summary>
    public class QuavilorRadiatedWCDMATx : RadiatedTx
    {
        #region protected members

        /// <summary>
        /// Typed reference to the same parameters object handed to the base class, so that the
        /// WCDMA-specific settings (transport flag, timeouts, delay, RF path, power limits) can be
        /// read without casts.
        /// </summary>
        protected QuavilorRadiatedWCDMATxParameters parameters;

        /// <summary>
        /// This obj is used to send data to phone, replace dutCommPort
        /// </summary>
        protected testcommandsharp.DataTransport dutDataTransport;

        /// <summary>
        /// This is Pritatro defined USB Network port interface, it is the testset defined Acase interface name
        /// </summary>
        protected SatViaUsbNetDataTransport dutUsbDataTransport;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inputParameters">Object containing tes parameters</param>
        public QuavilorRadiatedWCDMATx(QuavilorRadiatedWCDMATxParameters inputParameters)
            : base(inputParameters)
        {
            // Assigned after the base constructor has run, so the base constructor cannot see this
            // field.
            this.parameters = inputParameters;

            // Only one transport is created; the other field stays null for the life of the
            // object. Every send and receive therefore has to test the same flag, and the flag
            // must not change after construction.
            if (this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.No)
            {
                // COM-port transport in ASCII, with 0x0D as the send stop byte and 0x00 as the
                // receive stop byte.
                this.dutDataTransport = new testcommandsharp.DataTransport();
                this.dutDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.COM_PORT;
                this.dutDataTransport.DataFormat = testcommandsharp.DataFormatType.ASCII;
                this.dutDataTransport.SendStopByte = 0x0D;
                this.dutDataTransport.ReceiveStopByte = 0x00;
            }
            else
            {
                // USB network transport: commands go out in hex and replies are read as ASCII, as
                // the comments below describe.
                this.dutUsbDataTransport = new SatViaUsbNetDataTransport();
                this.dutUsbDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SAT_VIA_USB_NT_INTERFACE;
                this.dutUsbDataTransport.SendDataFormat = testcommandsharp.DataFormatType.HEX;
                this.dutUsbDataTransport.ReceiveDataFormat = testcommandsharp.DataFormatType.ASCII;
                this.dutUsbDataTransport.SendEnterKey = 0x0D;  //Hex(pc) to HexString(pc) will not need enter key to termiate!!!
                this.dutUsbDataTransport.ReceiveStopByte = 0x00;//Eg: send "atz\r", dutUsbDataTransport.SendData("atz"). pc will add "\r", and change "atz" to HexString
            }     
        }

        /// <summary>
        /// Method for initializing the RF analyzer from this class
        /// </summary>
        public override void InitRfAnalyzer()
        {
            // The order matters: the signal type and calibration factor are set first, the
            // frequency is converted and checked before it reaches the meter, and the expected
            // power is set last.
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated tx.", "Initializing RF Analyzer", System.Diagnostics.TraceEventType.Information);
            string rfAnalyzerErrorMessage = string.Empty;

            this.PowerMeter.PowerMeterSetSignalType(SignalType.WCDMA.ToString());

            // Placeholder only; LoadCalFactorForCurrentChannel overwrites it through the ref
            // parameter. If the lookup throws, the meter never gets a band or factor.
            double calfactor = double.MinValue;
            // Band and Channel here are the same values that the frequency conversion below reads
            // through RfBandTestParameter and TxChannel, because those parameter properties wrap
            // Band and Channel.
            this.LoadCalFactorForCurrentChannel(SignalType.WCDMA, this.parameters.Band.ToString(), this.parameters.Channel.ToString(), global::ZendaZa.RfDirection.Uplink, ref calfactor);
            this.PowerMeter.PowerMeterSetBandAndCalFactor(this.parameters.Band.ToString(), this.parameters.Channel.ToString(), global::ZendaZa.RfDirection.Uplink, calfactor);
            // The conversion reports failure through the out message, not by throwing. The
            // frequency it returns is logged before the message is checked, so a bad value can
            // appear in the log just ahead of the exception.
            double calculatedFrequency = Conversion.ChannelToFrequency(
                this.parameters.Signal.ToString(),
                this.parameters.RfBandTestParameter.ToString(),
                this.parameters.TxChannel,
                global::ZendaZa.RfDirection.Uplink,
                out rfAnalyzerErrorMessage);

            Testapplication.Logger.LogMessage(logEquipName, "Channel parameter = ", this.parameters.TxChannel.ToString(), System.Diagnostics.TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "Signal = ", SignalType.WCDMA.ToString(), System.Diagnostics.TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "Calculated Freq = ", calculatedFrequency.ToString(), System.Diagnostics.TraceEventType.Information);

            // A non-empty message stops the setup before PowerMeterSetFrequency is called, so the
            // meter keeps its earlier frequency.
            if (!string.IsNullOrEmpty(rfAnalyzerErrorMessage))
            {
                throw new TestApplicationException(
                    TestAppErrorCode.InvalidParameterValue, rfAnalyzerErrorMessage, System.Diagnostics.TraceEventType.Error);
            }

            this.PowerMeter.PowerMeterSetFrequency(calculatedFrequency);

            Testapplication.Logger.LogMessage(logEquipName, "Expected power box setting = ", this.parameters.MeasuredPower.HighLimit.ToString(), System.Diagnostics.TraceEventType.Information);
            // The meter is set up for the top of the allowed power range, not the midpoint that
            // EnableModule asks the phone to transmit.
            this.PowerMeter.PowerMeterSetExpectedPower(this.parameters.MeasuredPower.HighLimit);
            Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer for dbm radiated tx.", "Completed InitRfAnalyzer for raduated tx dbm.", System.Diagnostics.TraceEventType.Stop);
        }

        /// <summary>
        /// The channel arrives as text and is parsed with Convert.ToInt32, so non-numeric text
        /// throws a FormatException before any cal table lookup takes place.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, global::ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// The first lookup runs inside a try block. Any exception from it causes a default factor
        /// for this channel to be stored. The table is then queried again whether or not the first
        /// lookup failed, and that second query is not guarded, so its errors reach the caller.
        /// </summary>
        private double loadRfCorrections(string technology, string band, string rfPath, global::ZendaZa.RfDirection rfDirection, int channel)
        {
            List<String> calFactorPairs = new List<string>();
            double calFactor;
            try
            {
                // The ZendaZa direction enum is converted to the TestSet enum by name, so both
                // enums must share member names such as UPLINK and DOWNLINK.
                calFactorPairs = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (global::ZendaZa.RfDirection)Enum.Parse(typeof(global::ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);
            }
            catch(Exception ex)
            {
                // Both defaults are -30, but BuildInitCalFactorForCurrentChannelAndSaveToCalFile
                // stores only the one that matches the requested direction.
                double defaultTxCalFactor = -30;
                double defaultRxCalFactor = -30;

                Torlalio.Log.Error(TAG, ex.Message);
                Torlalio.Log.Info(TAG, string.Format("No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:{0},defaultRxCalFactor:{1}", defaultTxCalFactor, defaultRxCalFactor));
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }

            //After building cal factor, reload cal factor again!
            calFactorPairs.Clear();
            // This second query returns the entry that was just stored when the first lookup
            // failed, and otherwise repeats the first lookup.
            calFactorPairs = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (global::ZendaZa.RfDirection)Enum.Parse(typeof(global::ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);

            foreach (string calFactorPair in calFactorPairs)
            {
                Torlalio.Log.Info(TAG, "Loaded cal factors from cal table for "+band+" "+channel+" is " + calFactorPair);
            }

            calFactor = Convert.ToDouble(calFactorPairs[0].Split(',')[1]);
            Torlalio.Log.Info(TAG, "First loaded cal factor is " + calFactor);
            return calFactor;
        }

        /// <summary>
        /// Writes one cal table record of the form model,band,direction,channel,factor, with the
        /// factor formatted to two decimals. For example, model M, band B, Uplink, channel 9750 and
        /// -30 give "M,B,Uplink,9750,-30.00". The same text is also logged under "RF_CAL".
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, global::ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Torlalio.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
           // Downlink writes the enum name and the Rx default, Uplink writes the literal "Uplink"
           // and the Tx default, and any other direction stores nothing. In that last case the
           // reload in loadRfCorrections finds no new record.
           if (rfDirection == global::ZendaZa.RfDirection.Downlink)
           {
               Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band
                                        + "," + rfDirection.ToString()
                                        + "," + channel + ","
                                        + string.Format("{0:0.00}", defaultRxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band
                                        + "," + rfDirection.ToString()
                                        + "," + channel + ","
                                        + string.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == global::ZendaZa.RfDirection.Uplink)
            {
                Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band
                                        + ",Uplink,"
                                        + channel + ","
                                        + string.Format("{0:0.00}", defaultTxCalFactor), System.Diagnostics.TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band
                                        + ",Uplink,"
                                        + channel + ","
                                        + string.Format("{0:0.00}", defaultTxCalFactor));
            }
            Torlalio.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }


        /// <summary>
        /// Method to measure the TX Power of the phone
        /// </summary>
        /// <returns>Measured tx power</returns>
        public override double MeasurePower()
        {
            // The loop runs at least once, and the NaN start value is always replaced by
            // FinalMeasurement, so NaN is never returned from this starting point.
            double measuredPower = double.NaN;
            MeasureProcess measureProcessing = new MeasureProcess(this.parameters.MeasureProcessTxPower);
            do
            {
                measuredPower = this.PowerMeter.PowerMeterMeasureChannelPower();
                // MeasureProcess, built from the MeasureProcessTxPower setting, decides how many
                // readings are needed and when to stop.
                measureProcessing.ProcessNextReading(measuredPower);
            }
            while (!measureProcessing.MeasurementDone);

            measuredPower = measureProcessing.FinalMeasurement;
            // Unstable readings throw even though a final value has been computed, so no power is
            // returned in that case.
            if (measureProcessing.ReadingsUnstable)
            {
                throw new TestApplicationException(
                    TestAppErrorCode.PowerMeasurementIsUnstable,
                    "Power measurement is unstable",
                    System.Diagnostics.TraceEventType.Error);
            }
            return measuredPower;
        }

        /// <summary>
        /// Enables Tx Module
        /// </summary>
        public override void EnableModule()
        {
            // Sends four commands in a fixed order: HNSSTOP, HSPATMSTART, HTXPERSTART with the
            // channel, and HSETMAXPOWER with the target power. Each reply must contain "OK" (a
            // case-sensitive substring match). The first reply without it throws, and the
            // remaining commands are not sent. All four failures use the same error text.
            string commandToSend = string.Empty;
            string commandReceived = string.Empty;
            string response = string.Empty;

            Testapplication.Logger.LogMessage(logEquipName, "EnableModule.", "Start to set WCDMA " + this.parameters.RfBandTestParameter.ToString() + " CH" + this.parameters.TxChannel + " tx on ", System.Diagnostics.TraceEventType.Information);

            commandToSend = string.Format("AT+HNSSTOP");
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", commandToSend), System.Diagnostics.TraceEventType.Information);

            //begin define use DataTransport or SatViaUsbNetDataTransport object to communicate with phone
            if (this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                // Hex data send to Acase port, so set system in send data format in HexString format
                // dutUsbDataTransport have SendData(string stream, int readTimeout) api that hide the HexString convert to Hex and send to phone
                this.dutUsbDataTransport.SendData(commandToSend, parameters.CommandTimeout);
                // The wait happens only when the delay is positive; zero or a negative value reads
                // at once.
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                // The read is bounded by CommandTimeout, which the parameters class sets to 11000
                // by default.
                commandReceived = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                // The COM path has the same write, optional delay and read sequence as the USB
                // path, with the 0x0D stop byte added by the transport configured in the
                // constructor.
                this.dutDataTransport.SendData(commandToSend, this.parameters.CommandTimeout); //=> send string as a byte array
                if (this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }

                commandReceived = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }

            if (!commandReceived.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to specify LTE BAND.", System.Diagnostics.TraceEventType.Error);
            }

            // WCDMA Tx-on
            commandToSend = string.Format("AT+HSPATMSTART");
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", commandToSend), System.Diagnostics.TraceEventType.Information);

            //begin define use DataTransport or SatViaUsbNetDataTransport object to communicate with phone
            if (this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                this.dutUsbDataTransport.SendData(commandToSend, parameters.CommandTimeout);
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                commandReceived = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                this.dutDataTransport.SendData(commandToSend, this.parameters.CommandTimeout); //=> send string as a byte array
                if (this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }

                commandReceived = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }

            if (!commandReceived.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to specify LTE BAND.", System.Diagnostics.TraceEventType.Error);
            }

            // Set channel
            commandToSend = string.Format("AT+HTXPERSTART={0}", parameters.TxChannel);
            // The channel is sent in decimal, for example TxChannel 9750 gives
            // "AT+HTXPERSTART=9750". The parameter's valid range is 0-30000.
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", commandToSend), System.Diagnostics.TraceEventType.Information);
            //begin define use DataTransport or SatViaUsbNetDataTransport object to communicate with phone
            if (this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                this.dutUsbDataTransport.SendData(commandToSend, parameters.CommandTimeout);
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                commandReceived = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                this.dutDataTransport.SendData(commandToSend, this.parameters.CommandTimeout); //=> send string as a byte array
                if (this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }

                commandReceived = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            
            if (!commandReceived.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to specify LTE BAND.", System.Diagnostics.TraceEventType.Error);
            }

            // Set Power to parameter value
            commandToSend = string.Format("AT+HSETMAXPOWER={0}", ((this.parameters.MeasuredPower.HighLimit - this.parameters.MeasuredPower.LowLimit) / 2 + this.parameters.MeasuredPower.LowLimit) * 10); // Phone needs 1 dBm = 10 U
            // The target is the midpoint of the power limits multiplied by 10. For example, limits
            // 20 and 24 give (24-20)/2+20 = 22, which is sent as "AT+HSETMAXPOWER=220". The limits
            // are doubles, so limits 20.5 and 23 give 21.75 and the text "217.5".
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", commandToSend), System.Diagnostics.TraceEventType.Information);

            //begin define use DataTransport or SatViaUsbNetDataTransport object to communicate with phone
            if (this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                this.dutUsbDataTransport.SendData(commandToSend, parameters.CommandTimeout);
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                commandReceived = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                this.dutDataTransport.SendData(commandToSend, this.parameters.CommandTimeout); //=> send string as a byte array
                if (this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }

                commandReceived = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            if (!commandReceived.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to specify LTE BAND.", System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        /// Disables Tx Module
        /// </summary>
        public override void DisableModule()
        {
            // Sends one transmit-off command through the transport chosen in the constructor. A
            // reply without "OK" throws, using the same error text as EnableModule.
            string commandToSend = string.Empty;
            string commandReceived = string.Empty;
            string response = string.Empty;

            // WCDMA Tx-off
            commandToSend = string.Format(" AT+HSPATMEND");
            // The logged and sent command both begin with a space, passed to the transport
            // unchanged.
            Testapplication.Logger.LogMessage(logEquipName, "", string.Format("Sending data stream '{0}'", commandToSend), System.Diagnostics.TraceEventType.Information);

            //begin define use DataTransport or SatViaUsbNetDataTransport object to communicate with phone
            if (this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                this.dutUsbDataTransport.SendData(commandToSend, parameters.CommandTimeout);
                if (parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                commandReceived = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                this.dutDataTransport.SendData(commandToSend, this.parameters.CommandTimeout); //=> send string as a byte array
                if (this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }

                commandReceived = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }

            if (!commandReceived.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to specify LTE BAND.", System.Diagnostics.TraceEventType.Error);
            }
        }
        /// <summary>
        /// Does nothing; the transmitter is switched on only through EnableModule.
        /// </summary>
        public override void TxOn()
        {
        }
        /// <summary>
        /// Does nothing; the transmitter is switched off only through DisableModule.
        /// </summary>
        public override void TxOff()
        {
        }

        /// <summary>
        /// Gets the UUT Test command that will correspond to the Tx Path in Test Set
        /// </summary>
        /// <returns></returns>
        public override string TxPathUutString()
        {
            string msg = string.Empty;

            // Main, Diversity, SimultaneousVoice and SimultaneousVoiceDiversity map to C0 to C3.
            // SimultaneousVoiceForCall (99), or any value outside the enum, falls through to
            // NOT_DEFINED instead of throwing.
            if (this.parameters.RfPath == QuavilorRadiatedWCDMATxParameters.RxPath.Main)
            {
                msg = "C0";
            }
            else if (this.parameters.RfPath == QuavilorRadiatedWCDMATxParameters.RxPath.Diversity)
            {
                msg = "C1";
            }
            else if (this.parameters.RfPath == QuavilorRadiatedWCDMATxParameters.RxPath.SimultaneousVoice)
            {
                msg = "C2";
            }
            else if (this.parameters.RfPath == QuavilorRadiatedWCDMATxParameters.RxPath.SimultaneousVoiceDiversity)
            {
                msg = "C3";
            }
            else
            {
                msg = "NOT_DEFINED";
            }

            return msg;
        }
    }
}
