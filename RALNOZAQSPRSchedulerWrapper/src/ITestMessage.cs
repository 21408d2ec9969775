namespace RALNOZA.QSPRSchedulerWrapper
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface is visible to COM so that VB6, JScript, and other clients can read
    /// the items of a test message.
    /// </summary>
    [ComVisibleAttribute( true )]
    public interface ITestMessage
    {
        /// <summary>
        /// Each name returned here is a valid argument for GetValue.
        /// </summary>
        string[] GetItemNames();
        string GetValue( string name );
    }
}
