using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using ZendaZa;
using MeasureProcessing;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using DataTransport = testcommandsharp.DataTransport;
namespace BriveDor
{
    /// <summary>
    /// Runs a radiated CDMA receive test on a phone through AT commands: it puts the phone in CDMA
    /// test mode, sets up the RF generator on the channel's downlink frequency with a stored cal
    /// factor, and reads RSSI back until the measurement process is satisfied.
    /// </summary>
    public class SamsungRadiatedCdmaRx : RadiatedRx
    {
        /// <summary>
        /// Uses the runtime type's full name, so a subclass logs under its own name rather than
        /// this class's.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }
        public double freqOffset = Double.NaN;
        public double CN0Value = Double.NaN;
        private SamsungRadiatedCdmaRxParameters parameters;
        /// <summary>
        /// Only one of the two transports is created, chosen in the constructor by
        /// UseTorlalioUsbNetPortToCommunicateWithPhone; the other stays null, and every send path
        /// checks the same parameter to choose which one to use.
        /// </summary>
        protected DataTransport dutDataTransport;
        protected SatViaUsbNetDataTransport dutUsbDataTransport;

        public SamsungRadiatedCdmaRx(SamsungRadiatedCdmaRxParameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;

            // A "No" value builds the plain USB transport; any other value builds the USB-net
            // transport.
            if(parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.No)
            {
                dutDataTransport = new DataTransport();
                dutDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_USB;
                dutDataTransport.DataFormat = testcommandsharp.DataFormatType.ASCII;
                // 13 is a carriage return, appended to end each AT command on this transport.
                dutDataTransport.SendStopByte = 13;
                dutDataTransport.ReceiveStopByte = 0;
            }
            else
            {
                dutUsbDataTransport = new SatViaUsbNetDataTransport();
                dutUsbDataTransport.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.INTERFACE_DESCRIPTOR_TYPE_MOTORAZRUSBNET;
                // On this transport commands go out in HEX format while replies are read back as
                // ASCII text.
                dutUsbDataTransport.SendDataFormat = testcommandsharp.DataFormatType.HEX;
                dutUsbDataTransport.ReceiveDataFormat = testcommandsharp.DataFormatType.ASCII;
                dutUsbDataTransport.SendEnterKey = 0;
                dutUsbDataTransport.ReceiveStopByte = 0;
            }

            // The key is the timer name joined to the current unit's track id with an underscore,
            // so each unit gets its own key.
            EnterGpsVerifyModeTimerLookupKey = String.Format("{0}_{1}", "EnterGpsVerifyModeTimer", testapplication.Testapplication.UnitTrackId);
        }

        Stopwatch EnterGpsVerifyModeTimer;
        string EnterGpsVerifyModeTimerLookupKey;

        /// <summary>
        /// Sends AT+CDMATMSTART, waits the optional delay, reads one reply and throws unless the
        /// reply contains "OK".
        /// </summary>
        public override void EnableModule()
        {
            string outgoingData=string.Empty;
            string incomingData = string.Empty;
            
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "Samsung Enable CDMA RX", "Samsung start Enable CDMA RX", TraceEventType.Information);
            outgoingData = string.Format("AT+CDMATMSTART");
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "", string.Format("Sending data stream '{0}'", outgoingData), TraceEventType.Information);
            // Both branches follow the same send, optional wait, receive sequence; only the
            // transport object differs.
            if(this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                this.dutUsbDataTransport.SendData(outgoingData, this.parameters.CommandTimeout);
                // The pause is applied only for a positive delay; zero or a negative value reads
                // the reply right away.
                if(this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                incomingData = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                this.dutDataTransport.SendData(outgoingData, this.parameters.CommandTimeout);
                if(this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                incomingData = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            // A substring test, so any reply containing "OK" anywhere counts as success.
            if(!incomingData.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to enable CDMA RX Mode", TraceEventType.Error);
            }
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "Load CDMA RX Module.", "CDMA RX Module loaded.", TraceEventType.Information);
        }

        /// <summary>
        /// Mirror of EnableModule: sends AT+CDMATMEND over the same transport and requires "OK" in
        /// the reply.
        /// </summary>
        public override void DisableModule()
        {
            string outgoingData="AT+CDMATMEND";
            string incomingData = string.Empty;
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "", string.Format("Sending data stream '{0}'", outgoingData), TraceEventType.Information);
            if(this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
            {
                this.dutUsbDataTransport.SendData(outgoingData, this.parameters.CommandTimeout);
                if(this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                incomingData = this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            else
            {
                this.dutDataTransport.SendData(outgoingData, this.parameters.CommandTimeout);
                if(this.parameters.DelayBetweenWriteAndRead > 0)
                {
                    WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                }
                incomingData = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
            }
            if (!incomingData.Contains("OK"))
            {
                throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to STOP CDMA RX", TraceEventType.Error);
            }
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "STOP CDMA RX.", "CDMA RX STOPPED", TraceEventType.Information);
        }
        
        /// <summary>
        /// Device setup consists only of entering CDMA test mode.
        /// </summary>
        public override void SetupDeviceReceiver()
        {
            EnableModule();
        }

        /// <summary>
        /// Converts the channel to its downlink centre frequency, adds FreqOffset, then configures
        /// the generator in order: signal type, band and cal factor, then frequency. For example, a
        /// centre frequency of 881.52 with an offset of 0.5 gives 882.02, in whatever unit
        /// ChannelToFrequency returns.
        /// </summary>
        public override void InitRfGenerator()
        {
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Samsung Cdma Radiated RX", "Initializing RF Generator", TraceEventType.Information);
            string freqString;
            double freqAfterOffSet = Conversion.ChannelToFrequency(parameters.Signal.ToString(),
                                                               parameters.Band.ToString(),
                                                               parameters.Channel,
                                                               ZendaZa.RfDirection.Downlink,
                                                               out freqString) + parameters.FreqOffset;
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Samsung Cdma Radiated RX", "Frequency being used is " + freqAfterOffSet + " (center freq of channel plus offset, " + parameters.FreqOffset + ")", TraceEventType.Information);
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(ZendaZa.SignalType.CDMA2000.ToString());
            // Placeholder only; LoadCalFactorForCurrentChannel always overwrites it through the
            // ref parameter or throws.
            double calFactor = Double.MinValue;
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.CDMA2000,parameters.Band.ToString() ,parameters.Channel.ToString(),ZendaZa.RfDirection.Downlink,ref calFactor);
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, calFactor);
            RfSignalGenerator.IRfSignalGeneratorSetFrequency(freqAfterOffSet);
        }
        
        /// <summary>
        /// The channel string is turned back into an int, so a non-numeric channel throws a
        /// FormatException here before any lookup.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType,string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = LoadRxCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Looks up cal factors for the model, technology, band, direction and channel. If that
        /// lookup throws, a default entry is stored and the lookup is repeated outside the try, so
        /// a second failure propagates to the caller. The result is field index 1 of the first
        /// entry split on commas; an entry "a,-28.50" would give -28.50.
        /// </summary>
        private double LoadRxCorrections(string technology, string band, string rfPath, ZendaZa.RfDirection rfDirection, int channel)
        {
            List<string> retList = new List<string>();
            try
            {
                // The Enum.Parse of the direction's own ToString yields the same enum value that
                // was passed in.
                retList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString());
            }
            catch (Exception e)
            {
                // Both defaults are -30.00, but only the one matching rfDirection is written to
                // the table.
                double defaultTxCalFactor = -30.00;
                double defaultRxCalFactor = -30.00;
                Moto.Log.Error(TAG, e.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }
          
            retList.Clear();
            // Runs whether or not the first lookup succeeded; when it did, the table is simply
            // read a second time.
            retList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString());
            foreach (string item in retList)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + item);
            }

            // An empty list makes the index throw ArgumentOutOfRangeException, and an entry
            // without a comma throws IndexOutOfRangeException.
            var ret = Convert.ToDouble(retList[0].Split(',')[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + ret);
            return ret;
          
        }

        /// <summary>
        /// Appends one comma-separated line "model,band,direction,channel,factor" with the factor
        /// at two decimals, for example "...,Downlink,384,-30.00". Directions other than Downlink
        /// and Uplink store nothing, which leaves the repeated lookup in LoadRxCorrections to fail.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name);
            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + String.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + String.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + ",Uplink," + channel + "," + String.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
                rfCalTable.StoreCalFactor(strModel + "," + band + ",Uplink," + channel + "," + String.Format("{0:0.00}", defaultTxCalFactor));
            }
            Moto.Log.Info(TAG, "End method " + MethodBase.GetCurrentMethod().Name);
        }

        public override void DisableRfGenerator()
        {
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
        }

        /// <summary>
        /// DownlinkLevel goes to the generator unchanged; the cal factor was already supplied
        /// during InitRfGenerator.
        /// </summary>
        public override void SetDownlinkLevel()
        {
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
        }

        /// <summary>
        /// Repeats an AT+CGETRXRSSICW query for the configured channel, parses one reading from
        /// each reply and feeds it to a MeasureProcess built from MeasureProcessRxSignal, until
        /// that process reports it is done.
        /// </summary>
        public override double MeasureSignal()
        {
            double value = double.NaN;
            string received = string.Empty;
            MeasureProcessing.MeasureProcess measProcess = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessRxSignal);
           
            do
            {
                string toSearialPortData = String.Format("AT+CGETRXRSSICW=0,{0}", parameters.Channel);
                string fromSearialPortDate=string.Empty;
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "", string.Format("Sending data stream '{0}'", toSearialPortData), TraceEventType.Information);
                // Same send, optional wait, receive pattern and transport choice as EnableModule.
                if(this.parameters.UseTorlalioUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                {
                    this.dutUsbDataTransport.SendData(toSearialPortData, this.parameters.CommandTimeout);
                    if(this.parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    fromSearialPortDate=this.dutUsbDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
                }
                else
                {
                    this.dutDataTransport.SendData(toSearialPortData, this.parameters.CommandTimeout);
                    if(this.parameters.DelayBetweenWriteAndRead > 0)
                    {
                        WaitMonitor.Wait(this.parameters.DelayBetweenWriteAndRead, "Delay between write and read.");
                    }
                    fromSearialPortDate = this.dutDataTransport.ReceiveData(0, this.parameters.CommandTimeout);
                }
                if (!fromSearialPortDate.Contains("OK"))
                {
                    throw new TestApplicationException(TestAppErrorCode.TestCommandResponseDoesNotMatchExpectedResponse, "Error to Unload BT module", TraceEventType.Error);
                }
                string data;
                // Takes the text between the first ':' and the first "OK", which holds the two
                // RSSI values.
                data = fromSearialPortDate.Substring(fromSearialPortDate.IndexOf(":") + 1, fromSearialPortDate.IndexOf("OK") - fromSearialPortDate.IndexOf(":") - 1);
                // The main reading runs from the first '-' up to the last '-', and the diversity
                // reading from the last '-' to the end. For a payload "-8512 -8734" this gives
                // "-8512 " and "-8734". The split relies on both values being negative: with only
                // one '-', data1 is empty and the parse below throws.
                string data1 = data.Substring(data.IndexOf("-"), data.LastIndexOf("-") - data.IndexOf("-"));
                string data2 = data.Substring(data.LastIndexOf("-"));
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "Radiated RX Measure Signal", "main Read: " + data1 + ",div read:" + data2, TraceEventType.Information);
                // The DEFAULT antenna selects the main reading; any other antenna setting selects
                // the diversity reading.
                if(this.parameters.SamsungAntenna == SamsungRadiatedWCDMARxParameters.SamAntenna.DEFAULT)
                {
                    received = data1;
                }
                else
                {
                    received = data2;
                }
                try
                {
                    // Replies are in hundredths, so -8512 becomes -85.12; Int32.Parse tolerates
                    // surrounding whitespace but not other trailing characters.
                    value = Int32.Parse(received)/100.00;
                }
                catch (Exception e)
                {
                    throw e;
                }
                // The loop ends only when MeasureProcess says enough readings have been taken, so
                // the number of AT queries depends on its settings.
                measProcess.ProcessNextReading(value);

            } while (!measProcess.MeasurementDone);

            // Readings judged unstable fail the test instead of returning a value.
            if (measProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.UnstableRecievedPower, "",TraceEventType.Error);
            }
            return measProcess.FinalMeasurement;
        }
        /// <summary>
        /// Always reports the primary path, whatever SamsungAntenna selects for the measurement.
        /// </summary>
        public override string RxPathUutString()
        {
            return RfPath.PRIMARY.ToString();
        }
    }
}
