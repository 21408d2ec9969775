using System;
using System.Diagnostics;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Raised by the test set drivers: the instrument error code, a message and the severity it is
    /// logged with.
    /// </summary>
    [Serializable]
    public class TestSetException : Exception
    {
        public TestSetErrorCode ErrorCode { get; private set; }
        public TraceEventType EventType { get; private set; }

        public TestSetException(TestSetErrorCode errorCode, string message, TraceEventType eventType)
            : base(message)
        {
            ErrorCode = errorCode;
            EventType = eventType;
        }
    }
}
