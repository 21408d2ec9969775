/*
 * Declares the COM-visible contracts for a single test tree. ITestTree covers running the whole
 * tree or single tests, stepping through tests one at a time, editing loop rows and parameter
 * values, saving in several formats, and managing search paths. ITestTreeEvents is the dispatch
 * interface that reports when a tree run is done. As with the scheduler, errors are exposed
 * through LastError and an int ErrorsExist.
 */
namespace RALNOZA.QSPRSchedulerWrapper
{
	using System;

	using System.Runtime.InteropServices;

    /// <summary>
    /// This is a COM Visible interface for a test tree.
    /// This interface has limited methods that can be called from VB6 or JScript
    /// </summary>
	[ComVisibleAttribute( true )]
	public interface ITestTree
	{
		#region ITestTree new interface members
		string LastError { get; } 
		int ErrorsExist { get; }
		
        void RunTree();
        void RerunFailed();
        bool CanRerun();
        void RunTest( string testName );
        void StopTest();
        void AbortTest();
        void RunTreeInteractive();

        /// <summary>
        /// Together these members let a client step through execution itself, test by test, rather
        /// than calling RunTree.
        /// </summary>
        int GetExecutionStatus();
        TestInfo GetNextTestInfo();
        int RunNextTest();
        void SetNextTestResult( int status );

        void SetLoopValuesByRow( String folderName, int rowID, String[] values, int valueCount );
        /// <summary>
        /// endRowId defaults to -1, so COM clients may omit it and pass only a start row.
        /// </summary>
        void SelectLoopRows( String folderName, bool set, int startRowId, int endRowId = -1 );
        void DeleteLoopRow( String folderName, int rowID );
        void DeleteLoopName( String folderName, String loopname );
        void SelectLoopRowWithValue( string folderName, string loopname, string loopValue, bool set = true );
        void SetParameterValue( string paramname, string paramvalue, string testname = "", bool isPartialName = false );
        void GetParameterValue( string testName, string paramName, out string paramValue );
        void SelectTestToRun( string testName, bool selectedToRun = true );
        void SelectTestFromFolderToRun( string folderName, string testName, bool selectedToRun = true );
        /// <summary>
        /// Both methods return test names through an out array with a separate out count.
        /// </summary>
        void GetAllFolderTests( string folderName, out string[] tests, out int testCount );
        void GetAllChildTests( string folderName, out string[] tests, out int testCount );

        int GetLoopRowCount( String folderName );
        int SaveTree( String treename = "" );
        int SetFolderPosition( int insertPosition );
        QSPRTestNode GetTestNode( string testName );
        int AddDotNetDll( String dllPath );
        int DeleteTest( string TestName );
        int Save();
        int SaveAs( String treeFilePath );
        int SaveAsQSPRFormat( String treeFilePath );
        int PauseTree();
        int ResumeTree();
        int AddTestXml( string name, string testXmlFile );

        int AddSearchPath( string path );
        int RemoveSearchPath( string path );
        int RemoveAllSearchPaths();
        int EnableSearchPaths( int enable );

        #endregion
    }

    #region ITestTreeEvents interface members

	/// <summary>
	/// Marked InterfaceIsIDispatch so late-bound clients such as scripts can receive these events
	/// through IDispatch calls.
	/// </summary>
	[ComVisibleAttribute( true )]
	[InterfaceTypeAttribute( ComInterfaceType.InterfaceIsIDispatch )]
	public interface ITestTreeEvents
	{
		#region ITestTreeEvents new interface members
		/// <summary>
		/// treePassed carries the overall outcome of the finished run.
		/// </summary>
		void RunTreeDone( bool treePassed );
		#endregion
    }
    #endregion
}
