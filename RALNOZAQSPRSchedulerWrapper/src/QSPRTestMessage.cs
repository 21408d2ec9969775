namespace RALNOZA.QSPRSchedulerWrapper
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
     
    using System.Linq;


    #region Class and Enum definitions matching QSPR runtime values

    /// <summary>
    /// This indicates the type of on-the-fly message that has been sent to the
    /// ISchedulerEvents.OnTestMsg(int messageType, ITestMessage messageData) handler method.
    /// </summary>
    public enum TestMsgTypes
    {
        /// <summary>
        /// The start of the TPS unit.
        /// </summary>
        ON_UNIT_START = 0,
        /// <summary>
        /// The end of the TPS unit.
        /// </summary>
        ON_UNIT_END = 1,
        /// <summary>
        /// The start of a test.
        /// </summary>
        ON_TEST_START = 2,
        /// <summary>
        /// The result of a test.
        /// </summary>
        ON_TEST_RESULT = 3,
        /// <summary>
        /// The start of a LOOP node.
        /// </summary>
        ON_LOOP_START = 4,

        /// <summary>
        /// The end of a LOOP node.
        /// </summary>
        ON_LOOP_END = 5,

        /// <summary>
        /// The start of a folder node.
        /// </summary>
        ON_FOLDER_START = 6,

        /// <summary>
        /// The end of a folder node.
        /// </summary>
        ON_FOLDER_END = 7,
    };

    /// <summary>
    /// This class provides names of values that can appear in a TestMessage object
    /// </summary>
    public static class TestMsgItemNames
    {
        /// <summary>
        /// Item names are used as case-sensitive dictionary keys, so a client must pass them
        /// exactly as spelled here; "sn" would not find "SN".
        /// </summary>
        public const string SN = "SN";  // Unit SN
        public const string TESTNAME = "TestName";  // The test name
        public const string REALNAME = "RealName";  // The real name of the test type

        public const string TEST_FULL_PATH = "TestFullPath";  // Full path of the test

        /// <summary>
        /// All values are carried as strings, so numbers, times and flags must be parsed by the
        /// client.
        /// </summary>
        public const string LOOP_DETAILS = "LoopDetails";  // Details of the loops containing the test
        public const string TESTRESULT = "TestResult";  // Test result as a string

        public const string STATUS = "Status";   // A test result indicator
        public const string START_TIME = "StartTime"; // Start time
        public const string END_TIME = "EndTime"; // End time
        public const string DURATION = "Duration"; // Test duration
        public const string ERROR_CODE = "ErrorCode";

        public const string TEST_CONTAINER_NAME = "TestContainerName";    // the name of the test container
        public const string TEST_CONTAINER_VERSION = "TestContainerVersion";     // the version of the test container

        public const string NODE_RID = "NodeRID";           // This allows lookup specific test in the hierarchy
        public const string TEST_INDEX = "TestIndex";       // The index of the current test.  May be used with TestCount
        public const string TEST_COUNT = "TestCount";       // The total number of tests that will be run.
        public const string LIMITS_ENFORCED = "LimitsEnforced"; // Whether limits are enforced for the test

        /// <summary>
        /// An output parameter named X appears under the key "OutputParam_X"; find them by checking
        /// GetItemNames for this prefix.
        /// </summary>
        public const string OUTPUT_PARAM_PREFIX = "OutputParam_"; // The output parameters will be returned with this prefix included
        /// <summary>
        /// An array value is joined with this separator, so the values 1, 2 and 3 arrive as
        /// "1_,_2_,_3"; split on the whole three-character string, not on the comma.
        /// </summary>
        public const string OUTPUT_ARRAY_SEPARATOR = "_,_"; // Array separator within the value.
    }
    #endregion
    
    #region COM visible Test Message wrapper object

    /// <summary>
    /// This class is visible to COM so that VB6, JScript, and other clients can access the data
    /// in the ITestMessage object sent into the ISchedulerEvents.OnTestMsg( int messageType, ITestMessage messageData ) method.
    /// </summary>
    [ProgId( "QSPR.TestMessage" )]
    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible( true )]
    public class QSPRTestMessage : ITestMessage
    {
        // Hold the results in a dictionary.
        private Dictionary<string, string> messageItems = new Dictionary<string, string>();

        /// <summary>
        /// Hidden from COM because scripting clients cannot use a generic Dictionary; they read
        /// items through GetItemNames and GetValue instead.
        /// </summary>
        [ComVisible( false )]
        public Dictionary<string, string> MessageItems
        {
            get { return this.messageItems; }
            // The setter replaces the whole dictionary, so a null here makes GetItemNames and
            // GetValue throw.
            set { this.messageItems = value; }
        }

        // Get the names of the items stored in the TestMessage object.
        public string[] GetItemNames()
        {
            // Returns a snapshot copy of the keys, so later changes to the message do not change
            // an array a client already holds. The order of the names is not guaranteed.
            return this.messageItems.Keys.ToArray();
        }

        // Get the string value associated with the item name stored in the TestMessage object.
        public string GetValue( string name )
        {
            // ContainsKey throws ArgumentNullException when name is null, so a client passing null
            // gets an exception rather than null.
            if (this.messageItems.ContainsKey( name ))
            {
                return this.messageItems[name];
            }
            else
            {
                // A missing item returns null rather than throwing, so a client must test for null
                // before using the value.
                return null;
            }
        }
    }

    #endregion
}
