/*
 * Talks to a barometer over a serial port: each public operation builds a new SerialPort at 9600
 * baud, 8 data bits, no parity and one stop bit, opens it, sends a text command or just reads a
 * line, and closes it again, all under one lock object. Replies are single text lines;
 * ReadPressureInPa and ReadUnit split a value-and-unit reply on a space, and SetUnit sends the
 * numeric code of a PressureUnits member. Failures in the open-read-close methods are rethrown as
 * a new Exception carrying the original message and stack trace. A static WMI query can find the
 * port number, and PreActivationInit reads equipment parameters from a proxy and leaves a port
 * open. Log only forwards to the LogHandler delegate; several methods also write to the static log
 * used across these files.
 */
using Pritatro.NexTestEquipment;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO.Ports;
using System.Management;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BriveDor
{
    public class Druck8100BarometerControl
    {
        /// <summary>
        /// If true, will run in virtual mode.
        /// </summary>
        protected bool VirtualMode = false;

        /// <summary>
        /// The COM Port that the Druck8100BarometerControl is attached to.
        /// </summary>
        protected Int32 ComPort;

        public LoggingHandler LogHandler { get; protected set; }
        public string EquipmentName { get; protected set; }
        /// <summary>
        /// Together with a non-null LogHandler, this gates Log.
        /// </summary>
        protected bool LoggingEnabled = true;
        /// <summary>
        /// Shared by the open-read-close methods and the transport helpers; C# locks are reentrant,
        /// so a helper can take it again inside an outer lock on the same thread.
        /// </summary>
        private Object COMPortLock = new Object();
        /// <summary>
        /// Each open-read-close method replaces this with a new instance, so the transport helpers
        /// use whichever port object was created last.
        /// </summary>
        SerialPort _serialPort;


        /// <summary>
        /// Constructor for Druck8100BarometerControl.
        /// </summary>
        /// <param name="comport">String specifying the COM Port.</param>
        public Druck8100BarometerControl(int comport, LoggingHandler logHandler)
        {
            // The constructor sets no EquipmentName, so Log passes whatever EquipmentName holds
            // until PreActivationInit assigns it.
            ComPort = comport;
            LogHandler = logHandler;
        }




        /// <summary>
        /// Opens the port, takes the next line with no command sent and closes it; the line is null
        /// when nothing arrives within the 1000 ms read timeout.
        /// </summary>
        public String OpenReadCloseBarometerSensor()
        {
            String strRet = String.Empty;
            String logGroup = MethodBase.GetCurrentMethod().Name;
            Log(logGroup, "Start...", TraceEventType.Information);

            _serialPort = new SerialPort();
            _serialPort.PortName = "COM" + ComPort.ToString();
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            // Read and write timeouts are in milliseconds.
            _serialPort.ReadTimeout = 1000;
            _serialPort.WriteTimeout = 500;
            try
            {
                // The lock keeps other calls on this instance off the port between open and close.
                lock (COMPortLock)
                {
                    Log(logGroup, "Open Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Open();
                    Log(logGroup, "Read pressure from Druck8100 on port " + ComPort, TraceEventType.Information);
                    strRet = GetBarometervalue();
                    Log(logGroup, "Pressure read from Druck8100 is " + strRet, TraceEventType.Information);
                    Log(logGroup, "Close Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a port that cannot open, becomes a plain Exception whose
                // text keeps the original message and stack trace.
                String strEx = "Read pressure fail." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                throw new Exception(strEx);
            }
            return strRet;
        }

        /// <summary>
        /// Same open-read-close sequence, but sends the read command first so the reply carries a
        /// value and its unit separated by a space.
        /// </summary>
        public String OpenReadCloseBarometerSensorWithUnit()
        {
            String strRet = String.Empty;
            String logGroup = MethodBase.GetCurrentMethod().Name;
            Log(logGroup, "Start...", TraceEventType.Information);

            _serialPort = new SerialPort();
            _serialPort.PortName = "COM" + ComPort.ToString();
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.ReadTimeout = 1000;
            _serialPort.WriteTimeout = 500;
            try
            {
                lock (COMPortLock)
                {
                    Log(logGroup, "Open Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Open();
                    Log(logGroup, "Read pressure from Druck8100 on port " + ComPort, TraceEventType.Information);
                    strRet = GetBarometervalueWithUnit();
                    Log(logGroup, "Pressure read from Druck8100 is " + strRet, TraceEventType.Information);
                    Log(logGroup, "Close Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                String strEx = "Read pressure fail." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                throw new Exception(strEx);
            }
            return strRet;
        }

        /// <summary>
        /// Sets the parameters for the device communication and attempts to connect to the device.
        /// </summary>
        /// <param name="proxy">The equipment proxy to use to activate the equipment.</param>
        /// <param name="logHandler">A function to pass messages back to the state machine.</param>
        /// <returns>The result of the activation.</returns>
        private Status PreActivationInit(GENDEVPROXY proxy, LoggingHandler logHandler)
        {
            // Stays FAIL only until the port opens; any failure before that throws instead of
            // returning FAIL.
            Status status = Status.FAIL;

            //Assign the basic parameters
            EquipmentName = proxy.name;
            LogHandler = logHandler;

            Log("Startup", "Staring pre-activation initialization...", TraceEventType.Information);

            //Assign the equipment specific parameters
            PARAMETERSPROXY paramproxy;
            string strValue;
            int iValue;
            // Each parameter is looked up by token; an empty value keeps the current setting.
            paramproxy = proxy.list.FirstOrDefault(paramproxy1 => paramproxy1.token.Equals("EQUIPMENT_NAME"));
            if (!String.IsNullOrEmpty(paramproxy.value))
            {
                EquipmentName = paramproxy.value;
            }

            paramproxy = proxy.list.FirstOrDefault(paramproxy1 => paramproxy1.token.Equals("VIRTUAL_MODE"));
            if (!String.IsNullOrEmpty(paramproxy.value))
            {
                strValue = paramproxy.value;
                // Case-insensitive: Yes or YES also switch on virtual mode.
                if (strValue.ToLower() == "yes")
                {
                    VirtualMode = true;

                    Log("Startup", "Running in virtual mode.", TraceEventType.Information);
                }
            }
           

            paramproxy = proxy.list.FirstOrDefault(paramproxy1 => paramproxy1.token.Equals("COM_PORT"));
            if (!String.IsNullOrEmpty(paramproxy.value))
            {
                strValue = paramproxy.value;
                // A non-integer value throws; e.g. 7 sets ComPort to 7, while COM7 throws.
                if (Int32.TryParse(strValue, out iValue))
                {
                    ComPort = iValue;
                }
                else
                {
                    throw new Exception("Value for COM_PORT must be an integer.");
                }
            }


            // This line logs FAIL because status is only set after the port opens below.
            Log("Startup", String.Format("Finished pre-activation initialization with status of '{0}'.", status),TraceEventType.Information );

            _serialPort = new SerialPort();
            _serialPort.PortName = "COM" + ComPort.ToString();
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.ReadTimeout = 1000;
            _serialPort.WriteTimeout = 500;

            try
            {
                // Unlike the public methods, this leaves the port open on success.
                _serialPort.Open();
            }
            catch (Exception exp)
            {
                throw new Exception("COM port could not be open.  " + exp.Message);
            }

            status = Status.OKAY;

            Log("Startup", String.Format("Finished pre-activation initialization with status of '{0}'.", status),
               TraceEventType.Information);

            return status;
        }

        /// <summary>
        /// Does no device work and always reports OKAY.
        /// </summary>
        public virtual Status PostActivationInit()
        {
            Status status = Status.OKAY;
            
            Log("Startup", "Staring post-activation initialization...", TraceEventType.Information);

            Log("Startup",String.Format("Finished post-activation initialization with status of '{0}'.", status), TraceEventType.Information);

            return status;
        }

        /// <summary>
        /// Logs a message to the logger via LogHandler if LoggingEnabled is true.
        /// </summary>
        /// <param name="logGroup">String specifying the log group.</param>
        /// <param name="logMessage">String specifying the log message.</param>
        /// <param name="logLevel">A value specifying the trace event type.</param>
        public void Log(string logGroup, string logMessage, TraceEventType logLevel)
        {
            //Pass a message back to the state machine if LogHandler has been attached to something
            //and if logging is enabled.
            if (LogHandler != null && LoggingEnabled)
            {
                LogHandler(this.EquipmentName, logGroup, logMessage, logLevel);
            }
        }

        #region Transport Methods

        /// <summary>
        /// Every code, including the default case, rethrows the given exception, so the code only
        /// labels the call site.
        /// </summary>
        private void ExceptionHandler(int errorCode, Exception ex)
        {
            switch (errorCode)
            {
                case -1:
                    throw ex;
                case -2:
                    throw ex;
                default:
                    throw ex;
            }
        }

        private void WriteLine(String Data)
        {
            try
            {
                lock (COMPortLock)
                {
                    // SerialPort.WriteLine appends the port's NewLine, not the carriage return
                    // that Write adds.
                    _serialPort.WriteLine(Data);
                }
            }
            catch (TimeoutException way)
            {
                // Only timeouts are routed here and rethrown; other errors propagate unchanged.
                this.ExceptionHandler(-2, way);
            }
        }

        private string ReadLine()
        {
            char[] endChar = { '\r' };
            string strResult = null;
            try
            {
                lock (COMPortLock)
                {
                    // SerialPort.ReadLine waits for the NewLine string (a line feed by default)
                    // and the trailing carriage return is trimmed, so a reply ending in \r\n
                    // yields just its text.
                    strResult = _serialPort.ReadLine().TrimEnd(endChar);
                }
            }
            catch (TimeoutException)
            {
                /* Normal for us.*/
            }

            return strResult;
        }

        /// <summary>
        /// Swaps in a one-off timeout in milliseconds and restores the previous one afterwards, all
        /// under the lock so no other call sees the temporary value.
        /// </summary>
        private String ReadLine(int Timeout)
        {
            String strRead = null;
            int prevTimeout = 0;
            lock (COMPortLock)
            {
                prevTimeout = _serialPort.ReadTimeout;
                _serialPort.ReadTimeout = Timeout;
                strRead = this.ReadLine();
                _serialPort.ReadTimeout = prevTimeout;
            }
            return strRead;
        }

        private void Write(string message)
        {
            int Index = 0;

            char[] buffer = new char[255];
            // Each command ends with a carriage return; e.g. " *R" becomes 4 characters. With the
            // 255-slot buffer, a message of 255 or more characters before the return raises
            // IndexOutOfRangeException.
            message = message + "\r";
            foreach (char c in message.ToArray())
            {
                buffer[Index++] = c;
            }

            try
            {
                lock (COMPortLock)
                {
                    // Pending input is dropped so the next read sees only the reply to this
                    // command.
                    _serialPort.DiscardInBuffer();
                    _serialPort.Write(buffer, 0, message.Length);
                }
            }
            catch (TimeoutException toe)
            {
                this.ExceptionHandler(-1, toe);
            }
        }

        private void Read(int ExpectedChars, out List<string> Results)
        {
            Int32 x = 0;
            int length = 0;
            int iAggregateBytes = 0;
            char[] endChar = { '\r' };
            char[] buffer = new char[5 * 1024];
            char[] CompleteBuffer = new char[5 * 1024];

            try
            {
                lock (COMPortLock)
                {
                    do
                    {
                        // Keeps reading until ExpectedChars characters have arrived in total; a
                        // timeout ends the loop early and keeps what was gathered.
                        length = _serialPort.Read(buffer, 0, ExpectedChars);
                        for (x = 0; x < length; x++)
                            CompleteBuffer[iAggregateBytes++] = buffer[x];
                    } while (iAggregateBytes < ExpectedChars);
                }
            }
            catch (TimeoutException)
            {
                /* This is perfectly normal and expected */
            }

            string[] temp;
            // The string covers the whole 5120-character buffer, so unused slots come through as
            // null characters in the last piece.
            string data = new string(CompleteBuffer);
            temp = Regex.Split(data, "\r\n");
            Results = temp.ToList();

          
            // Drops the piece after the final \r\n; e.g. 12 followed by \r\n splits into 12 and a
            // padding-only piece, leaving only 12.
            Results.RemoveAt(Results.Count - 1); // Remove Last /r/n
        }

        private String Read(int ExpectedChars)
        {
            List<string> listResults = new List<string>();
            Read(ExpectedChars, out listResults);
            // If no \r\n arrived, the split gives one piece, RemoveAt empties the list and this
            // index throws ArgumentOutOfRangeException.
            return listResults[0];
        }


        #endregion Transport Methods

        /// <summary>
        /// pressure unit
        /// </summary>
        public enum PressureUnits
        {
            /// <summary>
            /// SetUnit sends these values as integers, so hPa goes out as " U,4"; no member has the
            /// value 21.
            /// </summary>
            mbar = 0,
            Pa = 1,
            kPa = 2,
            MPa = 3,
            hPa = 4,
            bar = 5,
            kgPercm2 = 6,
            kgPerm2 = 7,
            mmHg = 8,
            cmHg = 9,
            mHg = 10,
            mmH2O = 11,
            cmH2O = 12,
            mH2O = 13,
            torr = 14,
            atm = 15,
            psi = 16,
            lbPerft2 = 17,
            inHg = 18,
            inH2O4Celsus = 19,
            ftH2O4Celsus = 20,
            inH2O20Celsus = 22,
            ftH2O20Celsus = 23
        }

        public String GetBarometervalue()
        {
           // Needs an open port; with no command sent, this returns whatever line the device sends
           // next, or null.
           return  ReadLine();
        }

        public String GetBarometervalueWithUnit()
        {
            // Needs an open port; Write clears pending input before the command, so the line read
            // is the reply.
            Write(" *R");
            return ReadLine();
        }


        public  string GetSerialNumber()
        {
            String logGroup = MethodBase.GetCurrentMethod().Name;
            Log(logGroup, "Start...", TraceEventType.Information);

            String strRet = String.Empty;
            _serialPort = new SerialPort();
            _serialPort.PortName = "COM" + ComPort.ToString();
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.ReadTimeout = 1000;
            _serialPort.WriteTimeout = 500;
            try
            {
                lock (COMPortLock)
                {
                    Log(logGroup, "Open Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Open();
                    Log(logGroup, "ReadSN from Druck8100 on port " + ComPort, TraceEventType.Information);
                    Write("*I");
                    strRet = this.ReadLine();
                    Log(logGroup, "Response after read SN is " + strRet, TraceEventType.Information);
                    Log(logGroup, "Close Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                String strEx = "Read SN fail." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                throw new Exception(strEx);
            }
            return strRet;
           
        }


        /// <summary>
        /// Automatically Detect Druck8100ComPort.
        ///     Reference:https://stackoverflow.com/questions/36080295/find-com-port-with-devicemanager
        /// </summary>
        /// <returns></returns>
        public static int GetDruck8100ComPortFromDeviceManager()
        {
            int returnedComPortForDruck8100 =0;
            // Lists every plug-and-play device whose name contains COM; each one's properties are
            // logged before matching.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity where Name LIKE  '%COM%'");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                foreach (PropertyData pd in queryObj.Properties)
                {

                    Moto.Log.Info(MethodBase.GetCurrentMethod().Name, pd.Name + ":" + pd.Value) ;
                }
                // Both sides are upper-cased before comparing, so letter case does not matter; the
                // loop stops at the first device matching both name and manufacturer text.
                if (queryObj.Properties["Name"].Value.ToString().ToUpper().Contains("USB Serial Port (COM".ToUpper())
                    && queryObj.Properties["Manufacturer"].Value.ToString().ToUpper().Contains("FTDI"))
                {
                    string strName = queryObj.Properties["Name"].Value.ToString();
                    // Takes the text between the parentheses and drops its first three characters;
                    // e.g. USB Serial Port (COM7) gives COM7, then 7.
                    returnedComPortForDruck8100 = Convert.ToInt32(strName.Substring(strName.IndexOf('(') + 1, strName.IndexOf(')') - strName.IndexOf('(') - 1).Substring(3));
                    Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "COM Port to be used:" + returnedComPortForDruck8100.ToString());
                    break;
                }
            }

            // 0 when no device matches.
            return returnedComPortForDruck8100;
        }


        public double ReadPressureInPa(int druck8100ComPort )
        {
            String strRecordedPressure = this.OpenReadCloseBarometerSensorWithUnit();
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "Value returned from Druck8100:" + strRecordedPressure);
            Double dRet = Double.NaN;
            // The reply is expected as value, one space, unit; a null reply after a read timeout
            // makes Split throw NullReferenceException.
            string strUnit = strRecordedPressure.Split(' ')[1].Trim();


            if (strUnit.Equals("mbar", StringComparison.CurrentCultureIgnoreCase))
            {
                // Parsed with the current culture's number format; e.g. 1013.25 mbar becomes
                // 101325 Pa after multiplying by 100.
                dRet = Convert.ToDouble(strRecordedPressure.Split(' ')[0].Trim());
                Moto.Log.Info(MethodBase.GetCurrentMethod().Name, String.Format("Pressure read from Druck8100 is {0}mbar", dRet));
                dRet = dRet * 100;
                Moto.Log.Info(MethodBase.GetCurrentMethod().Name, String.Format("Pressure convert to Pa ={0}Pa", dRet));

            }
            else if (strUnit.Equals("Pa", StringComparison.CurrentCultureIgnoreCase))
            {
                dRet = Convert.ToDouble(strRecordedPressure.Split(' ')[0].Trim());
                Moto.Log.Info(MethodBase.GetCurrentMethod().Name, String.Format("Pressure  is {0}Pa",dRet));
            }
            else
            {
                // Only mbar and Pa, in any letter case, are converted; every other unit throws.
                throw new Exception("Pressure unit returned from Druck8100 is " + strUnit + " is not supported!");
            }

            return dRet;
        }

        public string ReadUnit(int druck8100ComPort)
        {
            String strRecordedPressure = this.OpenReadCloseBarometerSensorWithUnit();
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "Value returned from Druck8100:" + strRecordedPressure);
            // Returns the second space-separated part of the reply, e.g. mbar.
            return strRecordedPressure.Split(' ')[1].Trim();
        }

        public void SetUnit(PressureUnits unitString)
        {
            String logGroup = MethodBase.GetCurrentMethod().Name;
            Log(logGroup, "Start...", TraceEventType.Information);

  
            String strRet = String.Empty;
            _serialPort = new SerialPort();
            _serialPort.PortName = "COM" + ComPort.ToString();
            _serialPort.BaudRate = 9600;
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.ReadTimeout = 1000;
            _serialPort.WriteTimeout = 500;
            try
            {
                lock (COMPortLock)
                {
                    Log(logGroup, "Open Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Open();
                    Log(logGroup, "SetUnit to Druck8100 on port " + ComPort, TraceEventType.Information);
                   
                    String strReadyToReadResponse = String.Empty;
                    // E.g. PressureUnits.kPa sends " U,2"; the reply is only logged, not checked,
                    // so a rejected unit does not throw.
                    Write(" U," + (int)unitString);
                    strReadyToReadResponse = this.ReadLine();
                    Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "Response after Set unit:" + strReadyToReadResponse);
                    Log(logGroup, "Close Druck8100 on port " + ComPort, TraceEventType.Information);
                    _serialPort.Close();
                }
            }
            catch (Exception ex)
            {
                String strEx = "Set unit fail." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                throw new Exception(strEx);
            }
        }

    }
}
