using System;
using QualcommCommands;

namespace testcommandsharp
{
    /// <summary>
    /// A test command the phone did not carry out: the status it answered.
    /// </summary>
    public class TestCommandException : Exception
    {
        public ResponseCode ResponseCode { get; private set; }

        public int ErrorCode
        {
            get { return (int)ResponseCode; }
        }

        public TestCommandException(string message, ResponseCode responseCode)
            : base(message)
        {
            ResponseCode = responseCode;
        }
    }
}
