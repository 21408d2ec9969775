namespace RALNOZA.QSPRSchedulerWrapper
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface is visible to COM so that VB6, JScript, and other clients can access
    /// the details of a test parameter.
    /// </summary>
    [ComVisibleAttribute( true )]
    public interface IParameterInfo
    {
        /// <summary>
        /// Every detail is exposed as a string, including the limits, so a client must convert them
        /// before any numeric comparison.
        /// </summary>
        string ParameterName { get; }
        string ParameterValue { get; }
        string Unit { get; }
        string UpperLimit { get; }
        string LowerLimit { get; }
        string DataType { get; }
        string ParamMode { get; }
    }
}
