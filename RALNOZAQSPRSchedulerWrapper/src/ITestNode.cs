namespace RALNOZA.QSPRSchedulerWrapper
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This is a COM Visible interface for a node of a test tree.
    /// </summary>
    [ComVisibleAttribute( true )]
    public interface ITestNode
    {
        string LastError { get; }
        /// <summary>
        /// Flags use int rather than bool so that every scripting client reads them the same way.
        /// </summary>
        int ErrorsExist { get; }
        int Checked { get; set; }

        QSPRTestNode AddTest( string realName, string newTestName );
        QSPRTestNode CreateFolder( string subFolderName );
        /// <summary>
        /// A nonzero ConvertToString asks for the property value as a string rather than as its
        /// native type.
        /// </summary>
        object GetTestPropertyValue( string propertyName, int ConvertToString );
        int SetTestProperty( string propertyName, object value );
        /// <summary>
        /// The limits are passed as strings next to an untyped value, so the same method serves
        /// every parameter data type.
        /// </summary>
        int SetTestParameter( string ParamName, object newVal, string lowerLimit, string upperLimit );
        string GetTestParamLimit( string ParamName, int LimitType );
    }
}
