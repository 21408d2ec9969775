/*
 * Declares the COM-visible scheduler contract that script clients use to open or create test
 * trees, read and write global variables, load and save workspace configuration, and shut down.
 * Errors are exposed through LastError and ErrorsExist, with ErrorsExist typed as int.
 */
namespace RALNOZA.QSPRSchedulerWrapper
{
    using System;
    using System.Runtime.InteropServices;

    #region IScheduler interface definition
    /// <summary>
    /// A listing of the available methods to the COM client using the QSPRScheduler object.
    /// </summary>
    [ComVisibleAttribute( true )]
    public interface IScheduler
    {
        string LastError { get; }
        int ErrorsExist { get; }

        #region IScheduler new interface members
        QSPRTestTree OpenXTT( String treename  );

        /// <summary>
        /// The value comes back through an out parameter, so COM clients must pass a variable by
        /// reference.
        /// </summary>
        void GetGlobalVariable( string gvName, out string value );
        void SetGlobalVariable( string gvName, string value );
        void LoadWorkspaceConfig( String wsConfigFileName );
        void SaveWorkspaceConfig( String wsConfigFileName );

        void Close();
        QSPRTestTree NewXTT();
        int Exit();
        void UnloadSuiteDLL( string dllName );
        #endregion
    }

    #endregion
}
