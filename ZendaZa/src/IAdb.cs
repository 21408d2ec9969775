using System;

namespace ZendaZa {
    /// <summary>
    /// Common behavior for Android Debug Bridges
    /// </summary>
    public interface IAdb {
        /// <summary>
        /// Three overloads of one call. The shorter ones leave the timeout and error handling to
        /// the implementation.
        /// </summary>
        string SendCommand(string command);
        string SendCommand(string command, TimeSpan timeout);
        string SendCommand(string command, TimeSpan timeout, bool suppressErrors);
    }
}
