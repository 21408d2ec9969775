using System;
using System.Diagnostics;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Raised by the test set drivers: an equipment exception carrying the instrument error code, a
    /// message and the severity it is logged with.
    /// </summary>
    [Serializable]
    public class TestSetException : EquipmentException
    {
        public new TestSetErrorCode ErrorCode { get; private set; }

        /// <summary>The error codes of the test set under the names the steps compare them by.</summary>
        public static class TestSetExceptionErrorCode
        {
            // The uplink signal is too weak for the analyzer's level control to lock on.
            public const TestSetErrorCode UnableToTurnOnUplinkTxPowerDueToALPCInputUnderrange = TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven;
        }

        public TestSetException(TestSetErrorCode errorCode, string message, TraceEventType eventType)
            : base((int)errorCode, message, eventType)
        {
            ErrorCode = errorCode;
        }
    }
}
