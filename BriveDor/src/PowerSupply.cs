using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using NationalInstruments.NI4882;
using ZendaZa;

namespace BriveDor
{
    //
    // This class can control any dual channel SCPI power supply by overriding the abstract methods
    //
    public class PowerSupply : IPowerSupply
    {
        public string SerialNumber { get; set; }

        public int GpibAddress { get; set; } = 5;

        protected double OverVoltageProtectionOffset = 6;

        /// <summary>
        /// Runs Init until it succeeds once per instance. The flag is set only when Init completes,
        /// so a failed start-up is retried on later calls.
        /// </summary>
        protected void CheckInit()
        {
            if (!init)
            {
                Init();
                init = true;
            }
        }

        /// <summary>
        /// Brings the supply to a known state: reset, identify, clear status, then mask service
        /// requests and event reporting. Any failure is logged to the console and rethrown to the
        /// caller.
        /// </summary>
        protected void Init()
        {
            try
            {
                // The connection is opened lazily and reused by later Write, Read and ReadOPC
                // calls.
                if (device == null)
                {
                    device = new Device(0, (byte)GpibAddress, 0);
                }

                // Reset the device
                device.Write(ReplaceCommonEscapeSequences("*RST"));
                // The *OPC? query makes the reset finish before more commands are sent. Its reply
                // must be read off the output queue, or the following *IDN? read would return it
                // instead.
                device.Write(ReplaceCommonEscapeSequences("*OPC?"));
                Console.WriteLine(InsertCommonEscapeSequences(device.ReadString()) + System.Environment.NewLine);

                // Perform a device ID query
                device.Write(ReplaceCommonEscapeSequences("*IDN?"));
                Console.WriteLine(InsertCommonEscapeSequences(device.ReadString()) + System.Environment.NewLine);

                // Clear any previous event registers
                device.Write(ReplaceCommonEscapeSequences("*CLS"));

                // Clear event registers
                device.Write(ReplaceCommonEscapeSequences("STAT:PRES"));

                // Disble service requests
                device.Write(ReplaceCommonEscapeSequences("*SRE 0"));

                // Disable event registers
                device.Write(ReplaceCommonEscapeSequences("*ESE 0"));

                // Wait for the device to stop all operations
                device.Write(ReplaceCommonEscapeSequences("*OPC?"));

                // Print response from the device
                Console.WriteLine(InsertCommonEscapeSequences(device.ReadString()) + System.Environment.NewLine);

            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while initializing Power Supply");
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Turns the two-character text sequences \n and \r into real newline and carriage-return
        /// characters, so callers can type terminators as plain text.
        /// </summary>
        private string ReplaceCommonEscapeSequences(string s)
        {
            return s.Replace("\\n", "\n").Replace("\\r", "\r");
        }

        /// <summary>
        /// The reverse of ReplaceCommonEscapeSequences. It makes terminators in instrument replies
        /// visible on the console as \n and \r.
        /// </summary>
        private string InsertCommonEscapeSequences(string s)
        {
            return s.Replace("\n", "\\n").Replace("\r", "\\r");
        }

        /// <summary>
        /// Sends one command without reading a reply. Failures are logged and rethrown to the
        /// caller.
        /// </summary>
        public void Write(string strOutput)
        {
            CheckInit();
            try
            {
                if (device == null)
                {
                    device = new Device(0, 5, 0);
                }

                device.Write(ReplaceCommonEscapeSequences(strOutput));

                // Log the results to the console
                Console.WriteLine(ReplaceCommonEscapeSequences(strOutput) + System.Environment.NewLine);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while Writting to TestSet");
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends a query and returns the reply as received. On any failure it returns an empty
        /// string, not an exception.
        /// </summary>
        public string Read(string strOutput)
        {
            CheckInit();
            string strResponse = "";
            try
            {
                if (device == null)
                {
                    device = new Device(0, 14, 0);
                }

                // The device performs the readback and places the information in the output queue
                device.Write(ReplaceCommonEscapeSequences(strOutput));

                // Log the results to the console
                Console.WriteLine(InsertCommonEscapeSequences(strOutput) + System.Environment.NewLine);

                strResponse = device.ReadString();
                Console.WriteLine(InsertCommonEscapeSequences(strResponse) + System.Environment.NewLine);

            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while Reading from TestSet");
                Console.WriteLine(e.Message);
            }
            return strResponse;
        }

        /// <summary>
        /// Blocks on *OPC? until the supply reports the previous command complete. A reply without
        /// "1" raises an exception, which the catch below logs and rethrows.
        /// </summary>
        public string ReadOPC()
        {
            CheckInit();
            string strResponse = "";
            try
            {
                if (device == null)
                {
                    device = new Device(0, 14, 0);
                }

                // The device performs the readback and places the information in the output queue
                device.Write(ReplaceCommonEscapeSequences("*OPC?"));

                // Log the results to the console
                Console.WriteLine(InsertCommonEscapeSequences("*OPC?") + System.Environment.NewLine);

                strResponse = device.ReadString();
                Console.WriteLine(InsertCommonEscapeSequences(strResponse) + System.Environment.NewLine);

                // Checks Contains rather than equality so a trailing terminator such as "1\n"
                // still passes.
                if (!strResponse.Contains("1"))
                {
                    throw new Exception("OPC didn't return 1!");
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("Exception caught while Reading from TestSet");
                Console.WriteLine(e.Message);
                throw;
            }
            return strResponse;
        }

        protected double ParseValueFromList(string valueList, int valueIndex)
        {
            string[] valueArray = null;
            return ParseValueFromList(valueList, valueIndex, ref valueArray);
        }

        protected double ParseValueFromList(int valueIndex, ref string[] valueArray)
        {
            return ParseValueFromList(null, valueIndex, ref valueArray);
        }

        /// <summary>
        /// Returns item valueIndex of a comma-separated reply. A caller that passes the same
        /// valueArray by ref splits the list once and can then read several items by index. An
        /// index past the end or a non-numeric item returns Double.MinValue instead of throwing, so
        /// callers must test for that value.
        /// </summary>
        protected double ParseValueFromList(string valueList, int valueIndex, ref string[] valueArray)
        {
            double returnValue = Double.MinValue;
            try
            {
                // Splits only when no array was passed in. The overload taking only an index
                // passes a null list, so its array must already be filled.
                if (valueArray == null)
                {
                    valueArray = valueList.Split(',');
                }

                // For example, "1.2,3.4" with valueIndex 1 needs a length of at least 2 and yields
                // 3.4.
                if (valueArray.Length >= (valueIndex + 1))
                {
                    returnValue = Convert.ToDouble(valueArray[valueIndex]);
                }
            }
            catch (FormatException e)
            {
                string msg = e.Message;
            }
            return returnValue;
        }

        //
        // NOTE: This method can be overridden by derived classes if needed
        // 
        public virtual void SetVoltage(double volt)
        {
            CheckInit();
            // The number is formatted with the invariant culture, so a decimal point is always
            // sent.
            Write("VOLT " + volt.ToString(CultureInfo.InvariantCulture));
            ReadOPC();
        }

        public void SetCurrent(double current)
        {
            CheckInit();
            Write("CURR " + current.ToString(CultureInfo.InvariantCulture));
            ReadOPC();
        }

        public void SetOutputOn()
        {
            CheckInit();
            Write("OUTP ON");
            ReadOPC();
        }

        public void SetOutputOff()
        {
            CheckInit();
            Write("OUTP OFF");
            ReadOPC();
        }

        public double ReadCurrent()
        {
            CheckInit();
            // double.Parse throws here when Read returned an empty string after a failed query.
            return double.Parse(Read("MEAS:CURR?"));
        }

        public int PowerSupplyChannel { get; set; }

        public VISATYPE visaType { get; set; }

        public string psAddress { get; set; }

        public TestSetControlInterfaceType psControlInterfaceType { get; set; }

        //
        // The following methods can be overridden by the derived classes if needed but are
        // not required for the callers of the IPowerSupply interface to function.
        //

        public virtual void SetCurrentLimit(double current)
        {
            // The base class gives no implementation for the members below. Calling them without
            // an override always throws.
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void SetOutputState(string outputState)
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual double MeasureCurrent()
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void Reset()
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void SetCurrentLimitType(string currentLimiType)
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void SetOutputResponseMode(string outputResponseMode)
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void SetCurrentMeasureRange(string currentMeasureRange)
        {
            throw new Exception("Should be implemented in derived class.");
        }

        public virtual void SetLoadCapacitanceCompensation(string capacitanceCompensation)
        {
            throw new Exception("Should be implemented in derived class.");
        }


        //Device instance variables
        private Device device = null;
        private bool init = false;
        public DisplayState displayState;

    }

    /// <summary>
    /// Exception for power-supply errors. It carries a priority level and, when given, an error
    /// code.
    /// </summary>
    public class PowerSupplyException : EquipmentException
    {
        public PowerSupplyErrorCode ErrorCode { get; set; }

        public PowerSupplyException(string message, TraceEventType exceptionPriorityLevel)
            : base(message)
        {
            ExceptionPriorityLevel = exceptionPriorityLevel;
        }

        /// <summary>
        /// The message starts with the code's name and numeric value. HResult is set to the same
        /// number, so callers can match on either.
        /// </summary>
        public PowerSupplyException(PowerSupplyErrorCode errorCode, string message, TraceEventType exceptionPriorityLevel)
            : base("Power supply error code name: " + errorCode.ToString() + "\r\n" +
                "Power supply error code: " + ((int)errorCode).ToString() + "\r\n\r\n" +
                "Power supply error details:\r\n" +
                message)
        {
            HResult = (int)errorCode;
            ErrorCode = errorCode;
            ExceptionPriorityLevel = exceptionPriorityLevel;
        }

        /// <summary>
        /// Same as above, with the inner exception's message appended. A null inner throws
        /// NullReferenceException while the message is being built.
        /// </summary>
        public PowerSupplyException(PowerSupplyErrorCode errorCode, string message, TraceEventType exceptionPriorityLevel, Exception inner)
            : base("Power supply error code name: " + errorCode.ToString() + "\r\n" +
                "Power supply error code: " + ((int)errorCode).ToString() + "\r\n\r\n" +
                "Power supply error details:\r\n" +
                message + "\r\n\r\n" +
                inner.Message, inner)
        {
            HResult = (int)errorCode;
            ErrorCode = errorCode;
            ExceptionPriorityLevel = exceptionPriorityLevel;
        }
    }
}
