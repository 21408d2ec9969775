using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace BELVENIA.SDK.TLSClient.Managed
{
    /// <summary>
    /// The SDK's log, written through System.Diagnostics.Trace (the host adds its listeners). Debug lines are written
    /// only in a debug operation mode ("LD..."); errors always.
    /// </summary>
    public static class ManagedLogger
    {
        internal static bool DebugEnabled;

        public static string FormatDebugMessage(string function, int step, string text)
        {
            return string.Format("{0}[{1}]: {2}", function, step, text);
        }

        public static string FormatErrorMessage(TokenStatus status, string function, int step, string message, string details)
        {
            return string.Format("{0}[{1}]: {2} (status {3}) {4}", function, step, message, (int)status, details).TrimEnd();
        }

        public static void LogDebug(string message)
        {
            if (DebugEnabled)
            {
                Trace.WriteLine(message, "DEBUG");
            }
        }

        public static void LogError(string message)
        {
            Trace.WriteLine(message, "ERROR");
        }

        public static void ShutDown()
        {
            Trace.Flush();
        }
    }

    /// <summary>The SDK's message texts by code; a {n} place takes the values the caller formats in.</summary>
    public static class ManagedError
    {
        public static readonly Dictionary<int, string> ErrorTable = new Dictionary<int, string>
        {
            { 3, "token access failed" },
            { 38001, "file not found: " },
            { 100001, "token is in the wrong state for this call" },
            { 100003, "unexpected " },
            { 100005, "token initialisation failed" },
            { 101019, "operation failed" },
            { 101024, "socket is already closed" },
            { 102010, "no data received" },
            { 102024, "request could not be composed; " },
            { 104001, "socket is already open" },
            { 104003, "socket is not open" },
            { 104009, "host check failed before connecting to {0}:{1} (certificate host {2})" },
            { 104019, "connection to {0}:{1} failed" },
            { 104021, "connecting to {0}:{1}" },
            { 106001, "server address is empty" },
            { 106003, "timeout for {0}:{1} must be positive" },
            { 106024, "request is null" },
            { 106025, "request header is null" },
            { 106027, "user id is empty" },
            { 107024, ": timeout must be positive" },
            { 107026, ": receive failed" },
            { 107028, ": send failed" },
            { 108003, ": " },
            { 108005, "close failed" },
            { 108008, "closed" },
            { 109001, "certificate host {0} is neither this host {1} nor one of its addresses {2}" },
            { 109023, "certificate renewal failed" },
            { 109033, "host name lookup failed" },
        };
    }

    public class TLSClientException : Exception
    {
        public TLSClientException(string message)
            : this(message, TokenStatus.GeneralError)
        {
        }

        public TLSClientException(string message, TokenStatus status)
            : base(message)
        {
            Status = status;
        }

        public TokenStatus Status { get; private set; }
    }
}
