/*
 * Declares ISchedulerEvents, the IDispatch callback interface through which scheduler COM clients
 * receive debug output, real-time parameter updates, test messages, global variable changes, TPL
 * messages and HTML text.
 */
namespace RALNOZA.QSPRSchedulerWrapper
{
    using System.Runtime.InteropServices;

    [ComVisible( true )]
    [InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface ISchedulerEvents
    {
        #region ISchedulerEvents new interface members
        void OnDebugMessage( string strWin, string strText, int traceLevel, bool NoEndOfLine );

        void OnRealTimeParamMessage( string messageType, string id, string name = "", string value = "", string units = "", string lowerLimit = "", string upperLimit = "",
                                     byte pluginTypes = 7,
                                     string pluginNames = "" );

        /// <summary>
        /// messageType carries a TestMsgTypes value as a plain int, and messageData holds the named
        /// items of that message.
        /// </summary>
        void OnTestMsg( int messageType, ITestMessage messageData );
        void OnGlobalVariableChanged( string gvName, string gvValue );

        void OnTplMessage( string windowName, int command, ITPLInfo tplInfo );
        void OnHtmlMessage( string windowName, string textStr );
        #endregion
    }
}
