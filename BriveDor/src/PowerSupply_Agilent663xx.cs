/*
 * Drives a power supply over VISA with SCPI text commands, addressing channel 1 or a second
 * channel through the inherited PowerSupplyChannel. Query and Write call CheckInit, which opens
 * the VISA session once, using a resource string that
 * DetermineTestSetRemoteControlResourceDescriptor builds from the configured address and interface
 * type. Setters compare each request with cached pwrSupplyState fields and send a command only
 * when it differs, most of them confirming completion with an appended *OPC? query. Reset clears
 * that cache, reapplies startup settings and detects the model. MeasureCurrent applies sampling
 * settings, reads the current, may switch the measurement range and read again, and returns
 * milliamps.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ZendaZa;
using VisaCommInterface;
using testapplication;
using static testapplication.Testapplication;

namespace BriveDor
{
    public class PowerSupply_Agilent663xx : PowerSupply, ZendaZa.IPowerSupply_Agilent
    {
        /// <summary>
        /// Runtime type's full name, used as the log tag so that subclasses log under their own
        /// name.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// Set only after Init completes without throwing; if Init throws, it stays false and the
        /// next Query or Write tries to open the session again.
        /// </summary>
        private bool init = false;

        #region Equipment Interface

        public string Query(string strInput)
        {
            CheckInit();
            string strResult = "";
            try
            {
                strResult = VisaCommInterface.VisaCommInterface.Query(strInput + "\n");
            }
            catch (Exception e)
            {
                Torlalio.Log.Error(System.Reflection.MethodInfo.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
            }
            return strResult;
        }

        /// <summary>
        /// Overload for callers that pass an error code; errorCode is not used, and the call is the
        /// plain Query.
        /// </summary>
        public string Query(string strOutput, int errorCode)
        {
            return Query(strOutput);
        }

        /// <summary>
        /// Unlike Query, failures propagate: the caught exception is logged and rethrown as a new
        /// Exception carrying only its message.
        /// </summary>
        public void Write(string strOutput)
        {
            CheckInit();
            try
            {
                Torlalio.Log.Debug(TAG, "Cmd  to Write: " + strOutput);
                VisaCommInterface.VisaCommInterface.Write(strOutput + "\n");
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, e.Message);
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// Both of these overloads forward to Write; errorCode and timeout are accepted but not
        /// used.
        /// </summary>
        private void Write(string dataToWrite, int errorCode)
        {
            Write(dataToWrite);
        }
        private void Write(string dataToWrite, int errorCode, int timeout)
        {
            Write(dataToWrite);
        }
        /// <summary>
        /// Passes -1 as the timeout to mean that none was given.
        /// </summary>
        protected void WriteWithOpcVerify(string dataToWrite, int errorCode)
        {
            WriteWithOpcVerify(dataToWrite, errorCode, -1);
        }
        /// <summary>
        /// Appends ;*OPC? so the instrument answers 1 once the command has completed, which turns a
        /// write into a query that waits for the operation. Example: VOLT1 5 is sent as VOLT1
        /// 5;*OPC?. Any reply other than 1, or one that cannot be parsed as an integer, such as the
        /// empty string Query returns after a communication error, ends in GenerateException
        /// throwing.
        /// </summary>
        protected void WriteWithOpcVerify(string dataToWrite, int errorCode, int timeout)
        {
            string strResponse = string.Empty;
            try
            {
                dataToWrite += ";*OPC?";
                this.Log("Write", dataToWrite, TraceEventType.Information);
                // Both branches go through Query; the two-argument overload receives the timeout
                // as its unused second argument, so the text sent is the same either way.
                if (timeout == -1)
                {
                    strResponse = this.Query(dataToWrite);
                }
                else
                {
                    strResponse = this.Query(dataToWrite, timeout);
                }
                this.Log("Read", strResponse, TraceEventType.Information);
                if (System.Convert.ToInt32(strResponse) != 1)
                {
                    // This throw happens inside the try, so the catch below receives it and passes
                    // it through GenerateException a second time before it leaves the method.
                    GenerateException(errorCode, TraceEventType.Error, new Exception(string.Format("*OPC? response:{0} indicates operation did not complete successfully", strResponse)));
                }

            }
            catch (Exception ex)
            {
                GenerateException(errorCode, TraceEventType.Error, ex);
            }
        }
        /// <summary>
        /// Logs the message and rethrows the given exception; errorCode is not used here, and
        /// because the method is virtual a subclass may replace this behaviour.
        /// </summary>
        protected virtual void GenerateException(int errorCode, TraceEventType exceptionPriorityLevel, Exception ex)
        {
            this.Log("Exception error", ex.Message, exceptionPriorityLevel);
            throw ex;
        }
        /// <summary>
        /// The priority level is ignored; every entry is written at Info level.
        /// </summary>
        private void Log(string tag, string errorMsg, TraceEventType exceptionPriorityLevel)
        {
            Torlalio.Log.Info(tag, errorMsg);
        }
        #endregion
        /// <summary>
        /// The VISA session is opened by whichever Query or Write runs first.
        /// </summary>
        private void CheckInit()
        {
            if (init == false)
            {
                Init();
                init = true;
            }
        }
        /// <summary>
        /// Builds the resource descriptor from psAddress and psControlInterfaceType and opens the
        /// VISA session with it. Passing false for the direct-connection flag means a bare IP
        /// address becomes a hislip descriptor. An empty descriptor shows a modal message box,
        /// which blocks until dismissed, and then throws, so init stays false.
        /// </summary>
        private void Init()
        {
            string testSetResourceDescriptor = string.Empty;

            testSetResourceDescriptor = DetermineTestSetRemoteControlResourceDescriptor(psAddress, psControlInterfaceType, false);
            if (testSetResourceDescriptor == String.Empty)
            {
                string error = "testSetResourceDescriptor is empty, can't initialize test set";

                Torlalio.Log.Info(TAG, error);
                MessageBox.Show(error, "Error", MessageBoxButtons.OK);
                throw new Exception(error);
            }

            Torlalio.Log.Info(TAG, "Use VISA to control instruement...");

            VisaCommInterface.VisaCommInterface.OpenSession(testSetResourceDescriptor);
            Torlalio.Log.Info(TAG, "Create VISA instance done!");

            Torlalio.Log.Info(TAG, "Init test set done!");
        }

        /// <summary>
        /// Turns a configured address into a VISA resource string for LAN, USB or GPIB, returning
        /// string.Empty when the address does not fit the interface or, for LAN, when the ping
        /// fails. An empty or whitespace-only address throws instead. Any other interface type
        /// passes through all branches and returns empty.
        /// </summary>
        protected string DetermineTestSetRemoteControlResourceDescriptor(string instrumentAddress, TestSetControlInterfaceType testSetControlInterface, bool bUseTcpipDirectConnection)
        {
            VisaControlProtocal visaControlProtocal = VisaControlProtocal.UNKNOWN;
            string resourceDescriptor = string.Empty;
            Torlalio.Log.Info(TAG, string.Format("Configured Instrument Address {0}", instrumentAddress));
            if (instrumentAddress.Trim().Length <= 0)
            {
                string error = "Configured Instrument  Address is empty, can't control test set.";
                Torlalio.Log.Info(TAG, error);
                throw new Exception(error);
            }
            if (testSetControlInterface == TestSetControlInterfaceType.LAN)
            {
                string ip = string.Empty;
                if (instrumentAddress.ToUpper().StartsWith("TCPIP"))
                {
                    //TCPIP::<ip address>::INSTR
                    Torlalio.Log.Info("DetermineTestSetControlInterface", "user config to use tcpip raw socket connectio with Visa:" + instrumentAddress);
                    // Replacing :: with commas and taking field 1 yields the host:
                    // TCPIP::a.b.c.d::INSTR becomes TCPIP,a.b.c.d,INSTR, whose field 1 is a.b.c.d.
                    ip = instrumentAddress.Replace("::", ",").Split(',')[1];
                    Torlalio.Log.Info("DetermineTestSetControlInterface", "extracted IP:" + ip);
                }
                else if (Torlalio.Convert.IsCorrectIP(instrumentAddress) == true)
                {
                    ip = instrumentAddress;


                    // For a bare IP the descriptor is decided here; with the flag false, a.b.c.d
                    // becomes TCPIP::a.b.c.d::hislip. The keyword checks after the ping look at
                    // the original address, which contains none of HISLIP, ::SOCKET or INSTR, so
                    // this value is kept.
                    if (bUseTcpipDirectConnection == true)
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_DOTNET_SOCKET_WITHOUT_VISA;
                        resourceDescriptor = instrumentAddress;
                    }
                    else
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_HISLIP;
                        resourceDescriptor = "TCPIP::" + instrumentAddress + "::hislip";
                    }
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Remote control interface is " + testSetControlInterface.ToString() + ",but IP address " + instrumentAddress + " is invalid");
                    // An unrecognised LAN address returns at once, without a ping.
                    return resourceDescriptor = string.Empty;
                }
                Torlalio.Log.Info("DetermineTestSetControlInterface", "try to ping IP:" + ip);
                System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
                // Reachability is checked for both TCPIP strings and bare IPs; a failed ping
                // discards any descriptor chosen above.
                if (pingSender.Send(ip).Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    Torlalio.Log.Info(TAG, "Ping test set configured IP:" + instrumentAddress + " Pass.");
                    // For TCPIP strings the protocol comes from a keyword in the address, and the
                    // address is used unchanged; a TCPIP string with none of HISLIP, ::SOCKET or
                    // INSTR leaves the descriptor empty. The checks ignore case and run in this
                    // order, so an address containing both HISLIP and INSTR counts as hislip.
                    if (instrumentAddress.ToUpper().Contains("HISLIP"))
                    {
                        visaControlProtocal = VisaControlProtocal.TCPIP_HISLIP;
                        resourceDescriptor = instrumentAddress;
                    }
                    else
                    {
                        if (instrumentAddress.ToUpper().Contains("::SOCKET"))
                        {
                            visaControlProtocal = VisaControlProtocal.TCPIP_TELNET_SOCKET;
                            resourceDescriptor = instrumentAddress;
                        }
                        else
                        {
                            if (instrumentAddress.ToUpper().Contains("INSTR"))
                            {
                                visaControlProtocal = VisaControlProtocal.TCPIP_VXI11_INSTR; //instrument control using VXI-11.1
                                resourceDescriptor = instrumentAddress;
                            }
                        }
                    }
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Ping test set configured IP:" + ip + " fail, please kindly check the connection.");
                    resourceDescriptor = string.Empty;
                }
            }
            else if (testSetControlInterface == TestSetControlInterfaceType.USB)
            {
                // Only addresses that already look like USB...INSTR resource strings are accepted;
                // nothing is constructed for USB.
                if (instrumentAddress.ToUpper().StartsWith("USB") && instrumentAddress.ToUpper().Contains("INSTR"))
                {
                    Torlalio.Log.Info(TAG, "Test set configured interface is USB:" + instrumentAddress);
                    visaControlProtocal = VisaControlProtocal.USB;
                    resourceDescriptor = instrumentAddress;

                }
                else
                {
                    Torlalio.Log.Info(TAG, "Test set configured interface is USB, but the configured address " + instrumentAddress + " is invalid.");
                    resourceDescriptor = string.Empty;
                }
            }
            else if (testSetControlInterface == TestSetControlInterfaceType.GPIB)
            {
                if (instrumentAddress.ToUpper().StartsWith("GPIB") && instrumentAddress.ToUpper().Contains("INSTR"))
                {
                    resourceDescriptor = instrumentAddress;
                    visaControlProtocal = VisaControlProtocal.GPIB;
                }
                else if (Torlalio.Convert.IsUnsignInt(instrumentAddress) == true)
                {
                    // A bare unsigned primary address is expanded on board 0, so 5 becomes
                    // GPIB0::5::INSTR.
                    resourceDescriptor = "GPIB0::" + instrumentAddress + "::INSTR";
                    visaControlProtocal = VisaControlProtocal.GPIB;
                }
                else
                {
                    Torlalio.Log.Info(TAG, "Test set configured interface is GPIB, but the configured address " + instrumentAddress + " is invalid.");
                    resourceDescriptor = string.Empty;
                }
            }
            Torlalio.Log.Info(TAG, "Final resource description:" + resourceDescriptor + ", visa protocal is " + visaControlProtocal);
            return resourceDescriptor;
        }



        #region state machine

        /// <summary>
        /// Cached copies of the last values sent to the instrument, used to skip commands that
        /// would change nothing. NaN means unknown: NaN compares unequal to every value, so the
        /// next setter call always writes. Only Reset corrects the cache, so changes made to the
        /// instrument by other means go unseen.
        /// </summary>
        private double pwrSupplyStateOutputVoltage = double.NaN;
        private double pwrSupplyStateCurrentLimit = double.NaN;
        private ZendaZa.OutputState pwrSupplyStateOutputState = ZendaZa.OutputState.Off;
        /// <summary>
        /// Channel number as text, appended to setting commands such as VOLT1 and compared with "1"
        /// to limit channel-1-only features.
        /// </summary>
        private string pwrSupplyStateChannel
        {
            get
            {
                return this.PowerSupplyChannel.ToString();
            }
        }
        private string pwrSupplyStateModel = String.Empty;
        private ZendaZa.CapacitanceCompensation pwrSupplyStateLoadCapacitanceCompensation;
        /// <summary>
        /// Upper bound used when clamping and computing the number of sample points.
        /// </summary>
        public int pwrSupplyStateMaximumNumberOfSamplePoints
        {
            get { return 4096; }
        }
        /// <summary>
        /// Smallest sample interval; it is also the step by which the interval grows when a
        /// measurement time would need too many points.
        /// </summary>
        public double pwrSupplyStateMinimumMeasurementSampleRate
        {
            get { return 15.6E-6; }
        }
        /// <summary>
        /// Suffix for measurement queries: empty for channel 1 and "2" for any other channel, so
        /// channel 1 reads with MEAS:CURR? and the other with MEAS:CURR2?.
        /// </summary>
        private string pwrSupplyStateChannelCmd
        {
            get
            {
                if (PowerSupplyChannel == 1)
                {
                    return "";
                }
                return "2";
            }
        }
        private ZendaZa.CurrentMeasureRange pwrSupplyStateCurrentMeasureRange = ZendaZa.CurrentMeasureRange.Auto;
        /// <summary>
        /// Chooses, in MeasureCurrent, between re-ranging and reading again, and throwing on a
        /// Low-range reading above 0.020.
        /// </summary>
        private bool pwrSupplyStateCurrentMeasureRangeChangeIfNecessary = true;
        private double pwrSupplyStateMeasurementSampleRate = double.NaN;//in microseconds
        private double pwrSupplyStateNumberOfSamplePoints = double.NaN;
        private DisplayState pwrSupplyStateDisplayState;
        private double pwrSupplyStateOverVoltageProtectionOffset;

        /// <summary>
        /// Sends the setpoint only when it differs from the cache; after Reset the cache is NaN, so
        /// the first call always writes. Example: channel 1 and 3.3 give :VOLT1 3.3, with a decimal
        /// point whatever the machine's culture. Over-voltage protection is then switched on for
        /// positive voltages and off for zero or below, by a Write that is not *OPC? checked. If
        /// the verified write throws, the cache keeps its old value.
        /// </summary>
        public override void SetVoltage(double voltage)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            CheckInit();
            if (pwrSupplyStateOutputVoltage != voltage)
            {
                string cmd = ":VOLT" + pwrSupplyStateChannel + " " + voltage.ToString(System.Globalization.CultureInfo.InvariantCulture);
                WriteWithOpcVerify(cmd, (int)PowerSupplyErrorCode.SetVoltageFailed);
                pwrSupplyStateOutputVoltage = voltage;

                if (voltage > 0)
                {
                    Write("VOLT:PROT:STAT 1", (int)PowerSupplyErrorCode.SetOverVoltageProtectionFailed);
                }
                else
                {
                    Write("VOLT:PROT:STAT 0", (int)PowerSupplyErrorCode.SetOverVoltageProtectionFailed);
                }
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Limits are validated before anything is sent: 0 to 3.07 on channel 1 and 0 to 1.52 on
        /// any other channel, both inclusive. An out-of-range value throws without touching the
        /// instrument or the cache, so 2.0 fails on channel 2 while on channel 1 it is sent as
        /// CURR1 2.
        /// </summary>
        public override void SetCurrentLimit(double currentLimit)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            CheckInit();
            if (pwrSupplyStateCurrentLimit != currentLimit)
            {
                if (pwrSupplyStateChannel == "1")
                {
                    VerifyParameterIsInRange("Current limit", currentLimit, 0, 3.07, (int)PowerSupplyErrorCode.SetCurrentLimitIsOutOfRange);
                }
                else
                {
                    VerifyParameterIsInRange("Current limit", currentLimit, 0, 1.52, (int)PowerSupplyErrorCode.SetCurrentLimitIsOutOfRange);
                }

                string cmd = "CURR" + pwrSupplyStateChannel + " " + currentLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
                WriteWithOpcVerify(cmd, (int)PowerSupplyErrorCode.SetCurrentLimitFailed);

                pwrSupplyStateCurrentLimit = currentLimit;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Only logs; it sends no command and does not call CheckInit, so it never opens the
        /// session.
        /// </summary>
        public override void SetCurrentLimitType(string currentLimiType)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            //cannot find some function  calling set current limiting         
            Torlalio.Log.Info(TAG, "Function not required for Agilent Power supply.");
           
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }





        /// <summary>
        /// Like SetCurrentLimitType, this only logs and sends nothing.
        /// </summary>
        public override void SetOutputResponseMode(string outputResponseMode)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            //cannot find the function calling output response mode
            Torlalio.Log.Info(TAG, "Function not required for Agilent Power supply.");     
           
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }





        /// <summary>
        /// The string must exactly name a ZendaZa.OutputState member, including case, or Enum.Parse
        /// throws ArgumentException. The cache is Off after Reset, so requesting Off then sends
        /// nothing. The command is OUTP, the channel number and the member name.
        /// </summary>
        public override void SetOutputState(string outputState1)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            CheckInit();
            ZendaZa.OutputState outputState =(ZendaZa.OutputState) Enum.Parse(typeof(ZendaZa.OutputState),outputState1.ToString());
            if (pwrSupplyStateOutputState != outputState)
            {
                string cmd = "OUTP" + pwrSupplyStateChannel + " " + outputState.ToString();
                WriteWithOpcVerify(cmd, (int)PowerSupplyErrorCode.SetOutputStateFailed);
                pwrSupplyStateOutputState = outputState;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

		
		/// <summary>
		/// None never produces a command, and a value equal to the cache is skipped. For a supply
		/// that Reset identified as 66319D, High and Low map to HREMOTE and LREMOTE on the
		/// channel's OUTP:COMP:MODE; for any other or unidentified model the upper-cased member
		/// name goes to OUTP:TYPE, so High becomes OUTP:TYPE HIGH.
		/// </summary>
		public override void SetLoadCapacitanceCompensation(string loadCapacitanceCompensation1)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            CheckInit();
            ZendaZa.CapacitanceCompensation loadCapacitanceCompensation =(ZendaZa.CapacitanceCompensation) Enum.Parse(typeof(ZendaZa.CapacitanceCompensation), loadCapacitanceCompensation1.ToString());
            string cmd = string.Empty;
            if (loadCapacitanceCompensation != pwrSupplyStateLoadCapacitanceCompensation && loadCapacitanceCompensation != ZendaZa.CapacitanceCompensation.None)
            {
                if (pwrSupplyStateModel == "66319D")
                {
                    if (loadCapacitanceCompensation == ZendaZa.CapacitanceCompensation.High)
                    {
                        cmd = string.Format("OUTP{0}:COMP:MODE HREMOTE", pwrSupplyStateChannel);
                    }
                    else if (loadCapacitanceCompensation == ZendaZa.CapacitanceCompensation.Low)
                    {
                        cmd = string.Format("OUTP{0}:COMP:MODE LREMOTE", pwrSupplyStateChannel);
                    }

                }
                else
                {
                    cmd = string.Format("OUTP:TYPE {0}", loadCapacitanceCompensation.ToString().ToUpper());
                }
             
                WriteWithOpcVerify(cmd, (int)PowerSupplyErrorCode.SetLoadCapacitanceCompensationFailed);
                pwrSupplyStateLoadCapacitanceCompensation = loadCapacitanceCompensation;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }
        
        
        /// <summary>
        /// Range changes apply only to channel 1; on other channels nothing is sent and the cached
        /// range stays as it was. Low selects the minimum range, while High and Auto both select
        /// the maximum range and are cached as High, so Auto is never cached after a change.
        /// </summary>
        public override void SetCurrentMeasureRange(string currentMeasureRange1)
        {
            Logger.LogMessage(TAG, "SetCurrentMeasureRange", "Start...", TraceEventType.Information);

            CheckInit();
            ZendaZa.CurrentMeasureRange currentMeasureRange = (ZendaZa.CurrentMeasureRange)Enum.Parse(typeof(ZendaZa.CurrentMeasureRange), currentMeasureRange1.ToString());
            
            if (pwrSupplyStateCurrentMeasureRange != currentMeasureRange && pwrSupplyStateChannel == "1")
            {
                string cmd = "";

                if (currentMeasureRange == ZendaZa.CurrentMeasureRange.Low)
                {
                    cmd = "SENS:CURR:RANG MIN";
                }
                else
                {
                    cmd = "SENS:CURR:RANG MAX";
                }
                if (!String.IsNullOrEmpty(cmd))
                {
                    WriteWithOpcVerify(cmd, (int)PowerSupplyErrorCode.SetCurrentMeasureRangeFailed);
                }
                if(currentMeasureRange == ZendaZa.CurrentMeasureRange.Auto)
                {
                    pwrSupplyStateCurrentMeasureRange = ZendaZa.CurrentMeasureRange.High;
                }
                else if(currentMeasureRange == ZendaZa.CurrentMeasureRange.Low)
                {
                    pwrSupplyStateCurrentMeasureRange = ZendaZa.CurrentMeasureRange.Low;
                }
                else
                {
                    pwrSupplyStateCurrentMeasureRange = ZendaZa.CurrentMeasureRange.High;
                }
            }
            // Both branches leave range switching enabled for MeasureCurrent.
            if (currentMeasureRange == ZendaZa.CurrentMeasureRange.Auto)
            {
                pwrSupplyStateCurrentMeasureRangeChangeIfNecessary = true;
            }
            else
            {
                pwrSupplyStateCurrentMeasureRangeChangeIfNecessary = true;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

		
		/// <summary>
		/// Takes one reading in amps through MEAS:CURR?, then, on channel 1 with switching enabled,
		/// may re-range once and read again, and returns the value scaled to milliamps. Sampling
		/// settings are applied first and are written only when they differ from the cache.
		/// </summary>
		public override double MeasureCurrent()
        {
            Logger.LogMessage(TAG, "MeasureCurrent", "Start...", TraceEventType.Information);

            CheckInit();
            double currentReading = double.MinValue;
            ConfigureMeasurementSampleSettings();
            currentReading = System.Convert.ToDouble(Query("MEAS:CURR" + pwrSupplyStateChannelCmd + "?", (int)PowerSupplyErrorCode.MeasureCurrentQueryFailed), System.Globalization.CultureInfo.InvariantCulture);
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "1st attempt current readings:" + currentReading, TraceEventType.Information);

            // While the cached range is Auto, as it is after Reset, neither inner branch matches
            // and the first reading is returned.
            if (pwrSupplyStateCurrentMeasureRangeChangeIfNecessary == true && pwrSupplyStateChannel == "1")                       
            {
                
                // The 0.020 limit is on the magnitude, so negative currents switch the same way.
                // Example: a Low-range reading of 0.035 exceeds it, so the range moves to High and
                // a second reading replaces the first; a High-range reading of 0.012 moves to Low
                // instead. At most one switch happens per call.
                if (pwrSupplyStateCurrentMeasureRange == ZendaZa.CurrentMeasureRange.Low && Math.Abs(currentReading) > 0.020)
                {//if measured currentreading is larger than 20mA at Low current measurement range, we need to switch current measurement mode  to High
                    Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Need to set current measurement range to high.", TraceEventType.Information);
                    this.SetCurrentMeasureRange(CurrentMeasureRange.High.ToString());
                    pwrSupplyStateCurrentMeasureRangeChangeIfNecessary = true;
                    currentReading = System.Convert.ToDouble(Query("MEAS:CURR" + pwrSupplyStateChannelCmd + "?", (int)PowerSupplyErrorCode.MeasureCurrentQueryFailed), System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (pwrSupplyStateCurrentMeasureRange == ZendaZa.CurrentMeasureRange.High && Math.Abs(currentReading) <= 0.020)
                {//if measured current reading is less than 20mA at High measurement value, we need to switch current measurement mode to Low to increase the measurement resolution.
                    Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Need to set current measurement range to low.", TraceEventType.Information);
                    SetCurrentMeasureRange(CurrentMeasureRange.Low.ToString());
                    pwrSupplyStateCurrentMeasureRangeChangeIfNecessary = true;
                    currentReading = System.Convert.ToDouble(Query("MEAS:CURR" + pwrSupplyStateChannelCmd + "?", (int)PowerSupplyErrorCode.MeasureCurrentQueryFailed), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                // Without switching, only a Low-range reading above 0.020 is an error; a small
                // reading on High is returned as it is.
                if (pwrSupplyStateCurrentMeasureRange == ZendaZa.CurrentMeasureRange.Low && Math.Abs(currentReading) > 0.020)
                {
                    //If current measurement switching is not permit, and we measured a current reading larger than 20mA, we have to return fail.
                    //Over-range issue occurred. Please check the measurement range of the current measuring instruement!
                    throw new Exception(PowerSupplyErrorCode.MeasureCurrentFailedDueToOverRangeDetected.ToString());
                }
            }
            
            // Scales amps to milliamps, so 0.0153 becomes 15.3.
            currentReading *= 1000;
            Torlalio.Log.Info(TAG, "Current reading in mA:" + currentReading);

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
            return currentReading;


        }
        /// <summary>
        /// Applies the finest sampling, 4096 points at the minimum interval, with no measurement
        /// time, so the search loop in the overload is skipped.
        /// </summary>
        private void ConfigureMeasurementSampleSettings()
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            ConfigureMeasurementSampleSettings(pwrSupplyStateMaximumNumberOfSamplePoints,
                                               pwrSupplyStateMinimumMeasurementSampleRate,
                                               double.NaN);

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Validates and sends the sample count and interval. When only a measurement time is
        /// given, the interval starts at the minimum and grows by that step until the rounded point
        /// count fits in 4096. Example: a time of 0.1 gives 0.1/15.6E-6 = 6410 points, too many, so
        /// the interval becomes 31.2E-6 and 0.1/31.2E-6 rounds to 3205, which fits.
        /// </summary>
        private void ConfigureMeasurementSampleSettings(int numberOfSamplePoints, double sampleRate, double measurementTime)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            if (pwrSupplyStateChannel == "2")
            {
                //Sample rate and number of sample points configuration does not apply to power supply channel 2 and doing so would generate unnecessary error.
                return;
            }

            if (!double.IsNaN(measurementTime) && double.IsNaN(sampleRate))
            {
                sampleRate = pwrSupplyStateMinimumMeasurementSampleRate;
                bool isValidConfiguration = false;
                while (!isValidConfiguration)
                {
                    numberOfSamplePoints = (int)Math.Floor((measurementTime / sampleRate) + 0.5);
                    if (numberOfSamplePoints > pwrSupplyStateMaximumNumberOfSamplePoints)
                    {
                        sampleRate += pwrSupplyStateMinimumMeasurementSampleRate;
                    }
                    else
                    {
                        isValidConfiguration = true;
                    }
                }
            }

            // Clamps what came in: a count of zero or less, or above 4096, becomes 4096, and an
            // interval below the minimum is raised to it.
            if (numberOfSamplePoints > pwrSupplyStateMaximumNumberOfSamplePoints || numberOfSamplePoints <= 0)
            {
                numberOfSamplePoints = pwrSupplyStateMaximumNumberOfSamplePoints;
            }
            if (sampleRate < pwrSupplyStateMinimumMeasurementSampleRate)
            {
                sampleRate = pwrSupplyStateMinimumMeasurementSampleRate;
            }

            // Each setting is written only when it differs from the cache, and the NaN left by
            // Reset forces both writes. These writes are not *OPC? checked.
            if (pwrSupplyStateNumberOfSamplePoints != numberOfSamplePoints)
            {
                Write(string.Format("SENS:SWE:POIN {0}", numberOfSamplePoints), (int)PowerSupplyErrorCode.SetIntegrationRateFailed);
                pwrSupplyStateNumberOfSamplePoints = numberOfSamplePoints;
            }
            if (pwrSupplyStateMeasurementSampleRate != sampleRate)
            {
                Write(string.Format(System.Globalization.CultureInfo.InvariantCulture, "SENS:SWE:TINT {0}", sampleRate), (int)PowerSupplyErrorCode.SetIntegrationRateFailed);
                pwrSupplyStateMeasurementSampleRate = sampleRate;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Only channel 1 sends *RST and *CLS and reapplies startup settings; every channel clears
        /// its cache and reads the identity again. ClearStateTracking runs before
        /// SetStartupSettings, so the sampling and over-voltage settings, cleared to NaN, really
        /// are written, and it also empties the model, which the *IDN? check below refills.
        /// </summary>
        public override void Reset()
        {
            Logger.LogMessage(TAG, "Reset", "Start...", TraceEventType.Information);

            CheckInit();
            if (PowerSupplyChannel == 1)
            {
                WriteWithOpcVerify("*RST", (int)PowerSupplyErrorCode.ResetPowerSupplyFailed);
                WriteWithOpcVerify("*CLS", (int)PowerSupplyErrorCode.ResetPowerSupplyFailed);
            }

            ClearStateTracking();

            if(PowerSupplyChannel == 1)
            	SetStartupSettings();	
            
            string powerSupplyIdentity = Query("*IDN?");
            Torlalio.Log.Info(TAG, "Power supply identity:" + powerSupplyIdentity);

            // An identity containing 66319 or 66321 is recorded as 66319D, one containing 66309 as
            // 66309D; anything else leaves the model empty, which SetLoadCapacitanceCompensation
            // treats as the OUTP:TYPE case.
            if (powerSupplyIdentity.Contains("66319") || powerSupplyIdentity.Contains("66321"))
            {
                pwrSupplyStateModel = "66319D";
            }
            else if (powerSupplyIdentity.Contains("66309"))
            {
                pwrSupplyStateModel = "66309D";
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Returns the cache to what is assumed after a reset: NaN for numeric settings so they are
        /// rewritten, Off for the output, None for compensation, Auto for the current range and On
        /// for the display.
        /// </summary>
        private void ClearStateTracking()
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            pwrSupplyStateOutputVoltage = double.NaN;
            pwrSupplyStateCurrentLimit = double.NaN;
            pwrSupplyStateOutputState = ZendaZa.OutputState.Off;
            pwrSupplyStateModel = String.Empty;	
            pwrSupplyStateLoadCapacitanceCompensation = ZendaZa.CapacitanceCompensation.None;
            pwrSupplyStateCurrentMeasureRange = ZendaZa.CurrentMeasureRange.Auto;
            pwrSupplyStateCurrentMeasureRangeChangeIfNecessary = true;
            pwrSupplyStateMeasurementSampleRate = double.NaN;
            pwrSupplyStateNumberOfSamplePoints = double.NaN;
            pwrSupplyStateDisplayState = DisplayState.On;
            pwrSupplyStateOverVoltageProtectionOffset = double.NaN;

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Startup sequence for channel 1 after *RST: display state from displayState, current
        /// protection off, no output coupling, finest sampling, internal acquisition trigger, and
        /// over-voltage protection from OverVoltageProtectionOffset. Each step uses an unverified
        /// Write, so a failure shows only if the write itself throws.
        /// </summary>
        private void SetStartupSettings()
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            SetDisplayState(displayState);
            Write("CURR:PROT:STAT 0", (int)PowerSupplyErrorCode.SetCurrentLimitTypeFailed);
            Write("INST:COUP:OUTP:STAT NONE", (int)PowerSupplyErrorCode.SetOutputStateFailed);
            ConfigureMeasurementSampleSettings();
            Write("TRIG:ACQ:SOUR INT", (int)PowerSupplyErrorCode.ResetPowerSupplyFailed);
            SetOverVoltageProtection(this.OverVoltageProtectionOffset);

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Because ClearStateTracking caches On, a requested On after Reset sends nothing, and Off
        /// sends :DISP:WIND:STAT 0. Any other value sends nothing but is still cached.
        /// </summary>
        private void SetDisplayState(DisplayState displayState)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            if (displayState != pwrSupplyStateDisplayState)
            {
                if (displayState == DisplayState.On)
                {
                    Write(":DISP:WIND:STAT 1", (int)PowerSupplyErrorCode.SetDisplayStateFailed);
                }
                else if (displayState == DisplayState.Off)
                {
                    Write(":DISP:WIND:STAT 0", (int)PowerSupplyErrorCode.SetDisplayStateFailed);
                }
                pwrSupplyStateDisplayState = displayState;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }

        /// <summary>
        /// Applies only on channel 1 and only when the offset changed; the offset must lie within 0
        /// to 22 inclusive, or an exception is thrown before :VOLT:PROT is sent.
        /// </summary>
        private void SetOverVoltageProtection(double protectionVoltageOffset)
        {
            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "Start...", TraceEventType.Information);

            if (protectionVoltageOffset != pwrSupplyStateOverVoltageProtectionOffset && pwrSupplyStateChannel == "1")
            {
                VerifyParameterIsInRange("Over-voltage protection offset", protectionVoltageOffset, 0, 22, (int)PowerSupplyErrorCode.SetOverVoltageProtectionOffsetIsOutOfRange);
                Write(":VOLT:PROT " + protectionVoltageOffset.ToString(System.Globalization.CultureInfo.InvariantCulture), (int)PowerSupplyErrorCode.SetOverVoltageProtectionFailed);
                pwrSupplyStateOverVoltageProtectionOffset = protectionVoltageOffset;
            }

            Logger.LogMessage(TAG, System.Reflection.MethodInfo.GetCurrentMethod().Name, "End.", TraceEventType.Information);
        }


        /// <summary>
        /// Throws a plain Exception whose message carries the name, value, limits and error code;
        /// both limits count as valid.
        /// </summary>
        private void VerifyParameterIsInRange(string parameterName, double parameterValue, double lowLimit, double highLimit, int errorCode)
        {
            if (parameterValue < lowLimit || parameterValue > highLimit)
            {
                throw new Exception(string.Format("{0} parameter value of {1} is outside the valid range of {2} to {3} , error Code{4}.", parameterName, parameterValue, lowLimit, highLimit, errorCode));
            }
        }
        #endregion




    }
}
