namespace RALNOZA.QSPRSchedulerWrapper
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface is visible to COM so that VB6, JScript, and other clients can access
    /// the details of a test.
    /// </summary>
    [ComVisibleAttribute( true )]
    public interface ITestInfo
    {
        string TestName { get; }
        string RealName { get; }
        /// <summary>
        /// The names here match the TESTNAME and REALNAME message items, so a test start message
        /// can be matched to its TestInfo.
        /// </summary>
        string DLLName { get; }
        /// <summary>
        /// TestIndex is a string here, unlike the usual numeric index.
        /// </summary>
        string TestIndex { get; }
        IParameterInfo[] Parameters { get; }
    }
}
