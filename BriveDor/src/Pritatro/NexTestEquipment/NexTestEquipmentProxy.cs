using System.Collections.Generic;
using System.Diagnostics;

namespace Pritatro.NexTestEquipment
{
    /// <summary>
    /// What an equipment driver's PreActivationInit and PostActivationInit report.
    /// </summary>
    public enum Status
    {
        OKAY,
        CONFIGURATION_FAILURE,
        FAIL,
    }

    /// <summary>
    /// One equipment entry of the station configuration: its name and its token/value settings.
    /// </summary>
    public struct GENDEVPROXY
    {
        public string name;
        public List<PARAMETERSPROXY> list;
    }

    /// <summary>
    /// One setting of an equipment entry. A struct: a lookup that finds nothing gives a value of null.
    /// </summary>
    public struct PARAMETERSPROXY
    {
        public string token;
        public string value;
        public string description;
    }

    /// <summary>
    /// Receives an equipment driver's log lines.
    /// </summary>
    public delegate void LoggingHandler(string equipmentName, string logGroup, string message, TraceEventType eventType);
}
