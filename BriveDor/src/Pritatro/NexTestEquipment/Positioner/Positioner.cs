/*
 * Defines an exception that carries a positioner error code and a trace priority, and a positioner
 * class that sends IEEE 488.2-style text commands through the static VisaCommInterface methods.
 * The class holds no session object of its own; every query, write and close goes through those
 * static calls. Each command and reply is logged through Log, which forwards to LogHandler only
 * when one is set. When a query or an OPC-verified write fails, the interface is cleared and
 * GenerateException logs the error and throws a PositionerException that wraps the original
 * exception. Dispose ends the sequence by closing the communication session.
 */
using System;
using System.Diagnostics;
using System.Timers;
using VisaCommInterface;

namespace Pritatro.NexTestEquipment.Positioner
{
    //==================================================================
    // PositionerException
    //==================================================================
    /// <summary>
    /// NexTest Positioner Exception
    /// </summary>
    public class PositionerException : Exception
    {
        //==================================================================
        // PositionerException class constructor
        //==================================================================
        /// <summary>
        /// Positioner Exception object constructor
        /// </summary>
        /// <param name="message">
        /// Text of the exception.
        /// </param>
        /// <param name="exceptionPriorityLevel">
        /// Indicates the priority level for handling the exception.
        /// </param>
        public PositionerException(string message, TraceEventType exceptionPriorityLevel) : base(message)
        {
            // Only the priority is set here, so ErrorCode keeps the enum's zero default and
            // HResult keeps the base Exception value.
            ExceptionPriorityLevel = exceptionPriorityLevel;
        }

        //==================================================================
        // PositionerException class constructor
        //==================================================================
        /// <summary>
        /// Positioner Exception object constructor
        /// </summary>
        /// <param name="errorCode">
        /// Positioner error code number
        /// </param>
        /// <param name="message">
        /// Text of the exception
        /// </param>
        /// <param name="exceptionPriorityLevel">
        /// Indicates the priority level for handling the exception.
        /// </param>
        public PositionerException(PositionerErrorCode errorCode, string message, TraceEventType exceptionPriorityLevel) : base("Positioner error code name: " + errorCode + "\r\nPositioner error code: " + (int) errorCode + "\r\n\r\nPositioner error details:\r\n" + message)
        {
            // HResult carries the numeric code, so a caller that catches a plain Exception can
            // still read it. For QueryFailed, the message starts "Positioner error code name:
            // QueryFailed", then "Positioner error code: " and its integer, a blank line, and the
            // details text.
            HResult = (int) errorCode;
            ErrorCode = errorCode;
            ExceptionPriorityLevel = exceptionPriorityLevel;
        }

        //==================================================================
        // PositionerException class constructor
        //==================================================================
        /// <summary>
        /// Positioner Exception object constructor
        /// </summary>
        /// <param name="errorCode">
        /// Positioner error code number
        /// </param>
        /// <param name="message">
        /// Text of the exception
        /// </param>
        /// <param name="exceptionPriorityLevel">
        /// Indicates the priority level for handling the exception.
        /// </param>
        /// <param name="inner">
        /// Inner exception if any
        /// </param>
        public PositionerException(PositionerErrorCode errorCode, string message, TraceEventType exceptionPriorityLevel, Exception inner) : base("Positioner error code name: " + errorCode + "\r\nPositioner error code: " + (int) errorCode + "\r\n\r\nPositioner error details:\r\n" + message + "\r\n\r\n" + inner.Message, inner)
        {
            // The base call reads inner.Message, so inner must be non-null for this overload. Its
            // text is appended after a blank line, below the details.
            HResult = (int) errorCode;
            ErrorCode = errorCode;
            ExceptionPriorityLevel = exceptionPriorityLevel;
        }

        /// <summary>
        /// Positioner error code
        /// </summary>
        public PositionerErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Indicates the priority level for handling the exception.
        /// </summary>
        public TraceEventType ExceptionPriorityLevel { get; private set; }
    }
}

namespace Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner
{
    //==================================================================
    // Positioner
    //==================================================================
    public class Positioner : IPositioner, IDisposable
    {
        /// <summary>
        /// Handles logging of positioner messages.
        /// </summary>
        public LoggingHandler LogHandler { get; protected set; }

        /// <summary>
        /// Log uses this as the source label; a null or empty name is logged as "UNKNOWN
        /// EQUIPMENT".
        /// </summary>
        public string EquipmentName { get; protected set; }
        
        //==================================================================
        // Log
        //==================================================================
        /// <summary>
        /// Handles log messages for the API
        /// </summary>
        /// <param name="logGroup">
        /// Indicates the associated group of the log message.
        /// </param>
        /// <param name="logMessage">
        /// Full text of the log message.
        /// </param>
        /// <param name="logLevel">
        /// Indicates the message priority level.
        /// </param>
        public void Log(string logGroup,
                               string logMessage,
                               TraceEventType logLevel)
        {
            // With no handler set, log messages are dropped without any error.
            if (LogHandler != null)
            {
                if (string.IsNullOrEmpty(EquipmentName))
                {
                    LogHandler.Invoke("UNKNOWN EQUIPMENT",
                                      logGroup,
                                      logMessage,
                                      logLevel);
                }
                else
                {
                    LogHandler.Invoke(EquipmentName,
                                      logGroup,
                                      logMessage,
                                      logLevel);
                }
            }
        }

        //==================================================================
        // Dispose
        //==================================================================
        /// <summary>
        /// Dispose of the resources used by this API
        /// </summary>
        public virtual void Dispose()
        {
            // The message is logged first, while the session is still open, and then Dispose(true)
            // closes the session. SuppressFinalize has an effect only for a derived type that
            // declares a finalizer, because none is declared here.
            Log(
                "Dispose",
                "Disposing this equipment...",
                TraceEventType.Information);

            Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        //==================================================================
        // Dispose
        //==================================================================
        /// <summary>
        /// Dispose of the resources used by this API
        /// </summary>
        /// <param name="disposeAllResources">
        /// Indicates whether to close all communication drivers
        /// or to just remove the communication interface reference
        /// and allow the communication driver to persist for other
        /// code to use.
        /// </param>
        protected virtual void Dispose(bool disposeAllResources)
        {
            // Passing false closes nothing, so the VISA session stays open for other code.
            if (disposeAllResources)
            {
                CloseCommunicationSession();
            }
        }

        //==================================================================
        // CloseCommunicationSession
        //==================================================================
        /// <summary>
        /// Close the communication session with the driver
        /// </summary>
        private void CloseCommunicationSession()
        {
            // CloseSession takes no session argument, so it acts on whatever session
            // VisaCommInterface currently holds.
            VisaCommInterface.VisaCommInterface.CloseSession();
        }

        /// <summary>
        /// Both overloads log and then always throw, so a call to either one never returns
        /// normally. This overload sends an empty details string, so the exception text gets its
        /// detail from the inner exception's message. Any int is cast to PositionerErrorCode, even
        /// one with no named member.
        /// </summary>
        protected void GenerateException(int errorCode,
                                                TraceEventType exceptionPriorityLevel, Exception ex)
        {
            Log("Exception error", ex.Message, exceptionPriorityLevel);
            throw new PositionerException((PositionerErrorCode)errorCode, "", exceptionPriorityLevel, ex);
        }

        protected void GenerateException(int errorCode, string message, TraceEventType exceptionPriorityLevel)
        {
            Log("Exception error", message, exceptionPriorityLevel);
            throw new PositionerException((PositionerErrorCode)errorCode, message, exceptionPriorityLevel);
        }

        /// <summary>
        /// Sends the "*IDN?" identification query; on failure the error is reported as QueryFailed.
        /// </summary>
        protected string GetId()
        {
            return
                Query("*IDN?",
                      (int)PositionerErrorCode.QueryFailed);
        }

        /// <summary>
        /// The "*OPT?" reply is split on commas: "A,B,C" gives three entries, and an empty reply
        /// gives one empty string.
        /// </summary>
        protected string[] GetOptions()
        {
            return
                Query("*OPT?",
                      (int)PositionerErrorCode.QueryFailed
                ).Split(',');
        }

        /// <summary>
        /// Sends *RST with an *OPC? check, so the call returns only after the device answers 1.
        /// </summary>
        protected void Reset()
        {
            WriteWithOpcVerify("*RST",
                               (int)PositionerErrorCode.ResetPositionerFailed);
        }



        void IPositioner.moveToHomePosition()
        {
        }

        void IPositioner.moveToHomePosition(double timeoutSeconds)
        {
        }

        void IPositioner.moveToX_Y_Roll(double x, double y, double roll)
        {
        }

        void IPositioner.moveToX_Y_Roll(double timeoutSeconds, double x, double y, double roll)
        {
        }

        void IPositioner.getMovementLimits()
        {
        }

        void IPositioner.setMaxRollSpeed(double degreesPerSecond)
        {
        }

        void IPositioner.setMaxXSpeed(double mmPerSecond)
        {
        }

        void IPositioner.setMaxYSpeed(double mmPerSecond)
        {
        }

        void IPositioner.setMaxZSpeed(double mmPerSecond)
        {
        }

        void IPositioner.getCurrentX_Y_Roll(bool useStateTrackingIfAvailable, out double x, out double y, out double roll)
        {
            x = Double.NaN;
            y = Double.NaN;
            roll = Double.NaN;
        }

        string[] IPositioner.getSystemErrors()
        {
            return null;
        }

        /// <summary>
        /// Passes -1 for both the timeout and the buffer size, which makes the four-argument Query
        /// call the VisaCommInterface overload that takes neither.
        /// </summary>
        public string Query(string dataToWrite, int errorCode)
        {
            return Query(dataToWrite,
                         errorCode,
                         -1,
                         -1);
        }

        private string Query(string dataToWrite,
                                    int errorCode,
                                    int timeout)
        {
            return Query(dataToWrite,
                         errorCode,
                         timeout,
                         -1);
        }

        private string Query(string dataToWrite,
                                    int errorCode,
                                    int timeout,
                                    int readBufferSize)
        {
            var result = "";

            try
            {
                Log("Write", dataToWrite, TraceEventType.Information);

                // The -1 sentinels pick the overload: both -1 calls Query(text), only the buffer
                // -1 calls Query(text, timeout), and otherwise all three are passed. A buffer size
                // given with a timeout of -1 still goes to the three-argument overload, with -1 as
                // its timeout.
                if ((timeout == -1) && (readBufferSize == -1))
                {
                    result = VisaCommInterface.VisaCommInterface.Query(dataToWrite);
                }
                else if (readBufferSize == -1)
                {
                    result = VisaCommInterface.VisaCommInterface.Query(dataToWrite, timeout);
                }
                else
                {
                    result = VisaCommInterface.VisaCommInterface.Query(dataToWrite, timeout, readBufferSize);
                }

                Log("Read", result, TraceEventType.Information);
            }
            catch (Exception ex)
            {
                // The clear has its own try, so a failed clear is only logged and the original
                // exception is the one that gets reported.
                try
                {
                    Log("Clear", "Clearing communication interface due to communication interface failure during read...", TraceEventType.Information);

                    VisaCommInterface.VisaCommInterface.Clear();
                }
                catch (Exception clearEx)
                {
                    Log("Clear", string.Format("Error clearing communication interface: {0}", clearEx.Message), TraceEventType.Error);
                }

                GenerateException(errorCode, TraceEventType.Error, ex);
            }

            // Reached only after a successful query, because GenerateException always throws in
            // the catch.
            return result;
        }

        public void Write(string dataToWrite, int errorCode)
        {
            Write(dataToWrite, errorCode, -1);
        }

        private void Write(string dataToWrite, int errorCode, int timeout)
        {
            try
            {
                Log("Write", dataToWrite, TraceEventType.Information);

                if (timeout == -1)
                {
                    // A "\n" terminator is appended for writes, while the query paths pass the
                    // text unchanged.
                    VisaCommInterface.VisaCommInterface.Write(dataToWrite + "\n");
                }
                else
                {
                    VisaCommInterface.VisaCommInterface.Write(dataToWrite + "\n", timeout);
                }
            }
            catch (Exception ex)
            {
                // Unlike the query paths, a failed write throws without clearing the interface.
                GenerateException(errorCode, TraceEventType.Error, ex);
            }
        }

        public void WriteWithOpcVerify(string dataToWrite,
                                              int errorCode)
        {
            WriteWithOpcVerify(dataToWrite,
                               errorCode, -1);
        }

        private void WriteWithOpcVerify(string dataToWrite,
                                              int errorCode,
                                              int timeout)
        {
            var readResults = string.Empty;

            try
            {
                // The appended ";*OPC?" makes the device reply once the command has finished:
                // "*RST" becomes "*RST;*OPC?".
                dataToWrite += ";*OPC?";

                Log("Write", dataToWrite, TraceEventType.Information);

                if (timeout == -1)
                {
                    readResults = VisaCommInterface.VisaCommInterface.Query(dataToWrite);
                }
                else
                {
                    readResults = VisaCommInterface.VisaCommInterface.Query(dataToWrite, timeout);
                }

                Log("Read", readResults, TraceEventType.Information);

                // Convert.ToInt32 accepts surrounding whitespace, so "1\n" gives 1 and passes. A
                // non-numeric reply throws FormatException, which lands in the catch below.
                if (Convert.ToInt32(readResults) != 1)
                {
                    // The exception thrown here is caught by the catch below. The interface is
                    // therefore cleared, and this PositionerException becomes the inner exception
                    // of another one with the same code.
                    GenerateException(errorCode, TraceEventType.Error,
                       new Exception("*OPC? response indicates operation did not complete successfully"));
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Log("Clear", "Clearing communication interface due to communication interface failure during write/read...", TraceEventType.Information);

                    VisaCommInterface.VisaCommInterface.Clear();
                }
                catch (Exception clearEx)
                {
                    Log("Clear", string.Format("Error clearing communication interface: {0}", clearEx.Message), TraceEventType.Error);
                }

                // Every failure on this path, including a bad *OPC? reply, ends here after the
                // clear attempt.
                GenerateException(errorCode, TraceEventType.Error, ex);
            }
        }
    }
}
