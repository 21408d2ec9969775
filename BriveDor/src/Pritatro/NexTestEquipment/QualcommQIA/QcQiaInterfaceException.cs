/*
 * Wraps QIA interface failures in an EquipmentException that carries a trace severity and, when
 * supplied, a typed error code. The coded constructors build a multi-line message from the code's
 * name, its numeric value and the details, and copy the numeric value into HResult so callers can
 * read it either way.
 */
namespace Pritatro.NexTestEquipment.QualcommQIA
{
    using System;
    using System.Diagnostics;
    using Pritatro.NexTestEquipment.TestSet;
    using BriveDor;

    /// <summary>
    /// Exception class for Qualcomm Qia interface errors
    /// </summary>
    internal class QcQiaInterfaceException : EquipmentException
    {
        /// <summary>
        /// Gets or sets the exception error code.
        /// </summary>
        public QcQiaInterfaceErrorCode ErrorCode { get; set; }

        /// <summary>
        /// Keeps the message exactly as given; ErrorCode and HResult stay at their defaults.
        /// </summary>
        public QcQiaInterfaceException(string message, TraceEventType exceptionPriorityLevel) 
            : base(message)
        {
            this.ExceptionPriorityLevel = exceptionPriorityLevel;
        }
        public QcQiaInterfaceException(QcQiaInterfaceErrorCode errorCode, string message, TraceEventType exceptionPriorityLevel) 
            : base("QC QIA Interface error code name: " + errorCode.ToString() + "\r\n" +
                   "Qc QIA Interface error code: " + ((int)errorCode).ToString() + "\r\n" + 
                   "\r\n" +
                   "QC QIA Interface error details:\r\n" + 
                   message)
        {
            // An error code whose value is 12 gives HResult 12, the same number shown on the
            // message's second line.
            base.HResult = (int)errorCode;
            this.ErrorCode = errorCode;
            this.ExceptionPriorityLevel = exceptionPriorityLevel;
        }
        /// <summary>
        /// inner must not be null, because its Message is appended after a blank line when building
        /// the text.
        /// </summary>
        public QcQiaInterfaceException(QcQiaInterfaceErrorCode errorCode, string message, TraceEventType exceptionPriorityLevel, Exception inner)
            : base("QC QIA Interface error code name: " + errorCode.ToString() + "\r\n" +
                   "QC QIA Interface error code: " + ((int)errorCode).ToString() + "\r\n" +
                   "\r\n" +
                   "QC QIA Interface error details:\r\n" + 
                   message + "\r\n\r\n" + inner.Message, inner)
        {
            base.HResult = (int)errorCode;
            this.ErrorCode = errorCode;
            this.ExceptionPriorityLevel = exceptionPriorityLevel;        
        }
    }
}
