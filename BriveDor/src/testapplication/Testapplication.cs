using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace testapplication
{
    /// <summary>
    /// Base of the test application (Testapplication_NSFT): the logger and the station and unit
    /// data the steps share while a unit is tested.
    /// </summary>
    public class Testapplication
    {
        /// <summary>Equipment name written with every log line of the test application.</summary>
        public const string EQUIP_NAME_FOR_LOGGING = "Testapplication";

        /// <summary>The status a test returns when it passed: the 0 that its 0..0 status spec accepts.</summary>
        public const int TEST_RESULT_PASS = 0;

        public static LoggingLibrary.LoggingProxy Logger = new LoggingLibrary.LoggingProxy();

        /// <summary>Track id of the unit under test; the steps set it from the device serial number.</summary>
        public static string UnitTrackId = string.Empty;

        /// <summary>Values shared between the steps of one unit.</summary>
        public static GlobalDataBank GlobalDataBank = new GlobalDataBank();
        /// <summary>Values kept for the life of the process, across units.</summary>
        public static GlobalDataBank GlobalDataBankPreserved = new GlobalDataBank();

        public static string StationNumber = Environment.MachineName;
        /// <summary>1-based position of this test position at the station.</summary>
        public static int StationPosition = 1;
        public static string TestSetEquipmentModel = string.Empty;
        public static string TestSetSerialNumber = string.Empty;
        /// <summary>Sequence number of the running step in its recipe.</summary>
        public static int RecipeTestSequenceNumber = 0;
    }

}

namespace LoggingLibrary
{
    using System;
    using System.Diagnostics;
    using testapplication;

    /// <summary>
    /// Test application logger: every line goes to the station log of the service facade. TestName is
    /// the running test, set by LogHeader.
    /// </summary>
    public class LoggingProxy
    {
        public string TestName = string.Empty;

        public void LogMessage(string equipmentName, string logGroup, string message, TraceEventType eventType)
        {
            // The group may be any text (ExceptionHandler gives the stack trace), so it goes with the message, not into the tag.
            // An instrument that was never activated has no name yet: it logs under the test application's.
            string tag = equipmentName ?? Testapplication.EQUIP_NAME_FOR_LOGGING;
            message = string.IsNullOrEmpty(logGroup) ? message : logGroup + ": " + message;
            switch (eventType)
            {
                case TraceEventType.Critical:
                case TraceEventType.Error:
                    ZendaZa.Moto.Log.Error(tag, message);
                    break;
                case TraceEventType.Warning:
                    ZendaZa.Moto.Log.Warning(tag, message);
                    break;
                case TraceEventType.Verbose:
                    ZendaZa.Moto.Log.Debug(tag, message);
                    break;
                default:
                    ZendaZa.Moto.Log.Info(tag, message);
                    break;
            }
        }

        /// <summary>An information message (the form the P2K radiated steps call).</summary>
        public void LogMessage(string equipmentName, string logGroup, string message)
        {
            LogMessage(equipmentName, logGroup, message, TraceEventType.Information);
        }

        public void LogMessage(string logGroup, string message, TraceEventType eventType)
        {
            LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, logGroup, message, eventType);
        }

        public void LogHeader()
        {
            LogMessage("Header", "Test start", TraceEventType.Start);
        }

        public void LogHeader(IntPtr handle, string equipmentName, string testName)
        {
            TestName = testName;
            LogMessage(equipmentName, testName, "Test start", TraceEventType.Start);
        }

        public void LogFooter(string equipmentName, string testName, string status)
        {
            LogMessage(equipmentName, testName, "Test end: " + status, TraceEventType.Stop);
        }
    }

}

namespace testapplication
{
    /// <summary>
    /// Named values kept between steps; Deposit adds or replaces, Withdrawl reads a value back.
    /// </summary>
    public class GlobalDataBank : Dictionary<string, object>
    {
        public void Deposit(string key, object value)
        {
            this[key] = value;
        }

        public bool Withdrawl<T>(string key, out T value)
        {
            return TryGetValue<T>(key, out value);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (base.TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }
    }

    /// <summary>
    /// Waits that the steps make between commands, logged with their reason.
    /// </summary>
    public static class WaitMonitor
    {
        public static void Wait(int milliseconds, string reason)
        {
            Testapplication.Logger.LogMessage("Wait", string.Format("{0} ms: {1}", milliseconds, reason), TraceEventType.Verbose);
            if (milliseconds > 0)
            {
                Thread.Sleep(milliseconds);
            }
        }

        /// <summary>The callers' other form: a wait in seconds (1.5, AdditionalWaitTimeSec ...).</summary>
        public static void Wait(double seconds, string reason)
        {
            Wait((int)Math.Round(seconds * 1000), reason);
        }
    }
}
