namespace RALNOZA.QSPRSchedulerWrapper
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface is visible to COM so that VB6, JScript, and other clients can access the data
    /// in the TPLInfo object sent into the ISchedulerEvents.OnTplMessage( string windowName, int command, ITPLInfo tplInfo ) method.
    /// </summary>
    [ComVisibleAttribute( true )]
    public interface ITPLInfo
    {
        string ContextName { get; }
        string ContextType { get; }
        /// <summary>
        /// FilterList and FilterValue are returned as strings, like the other TPL fields.
        /// </summary>
        string[] FilterList { get; }
        string FilterValue { get; }
        string Message { get; }
        string SaveFileName { get; }
        /// <summary>
        /// SystemTime is a string, so any time format must be parsed by the client.
        /// </summary>
        string SystemTime { get; }
        string TestName { get; }
    }
}
