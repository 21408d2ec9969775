/*
 * Callback signature for logging a message with equipment name, group and TraceEventType severity.
 */
namespace MeasureProcessing
{
    using System.Diagnostics;

    public delegate void MeasLoggingHandler(string equipmentName, string logGroup, string message, TraceEventType eventType);
}
