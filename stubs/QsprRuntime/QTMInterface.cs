// Stand-in for the QSPR runtime SDK (outside code): the message, plugin and enum types of
// RALNOZA.QTMInterface and the plugin base classes, with only the members the wrapper uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace RALNOZA.QTMInterface
{
    public enum TestMsgType
    {
        TEST_PHONE_STARTED, TEST_PHONE_ENDED, TEST_MSG_STARTED, TEST_MSG_ENDED,
        TEST_MSG_FOLDER_START, TEST_MSG_FOLDER_END, TEST_FOLDER_START, TEST_FOLDER_END,
        TEST_EXCEPTION_MSG, TEST_GENERATE_REPORT_MSG, TEST_REPORT_WRITTEN,
        TEST_MSG_CLEAR_MSG_QUEUE, TEST_MSG_RETRY_STARTED, TEST_MSG_IN_RETRY, TEST_MSG_EXIT_RETRY, TEST_MSG_RETRY_COMPLETE,
        TEST_MSG_REFRESH_START, TEST_START_FOLDER_REVIEW, TEST_END_FOLDER_REVIEW, TEST_SCRIPT_USER_MESSAGE, TEST_SCRIPT_MESSAGE,
        TEST_MSG_LOOP_ITERATION, TEST_START_LINKED_TEST, TEST_END_LINKED_TEST, TEST_CONDITIONAL_SNAPSHOT, TEST_LOOPSTART_SNAPSHOT,
        TEST_MSG_PLUGIN_MESSAGE, TEST_MSG_DATALOGGING_GENERIC, TEST_MSG_DATALOGGING_HANDSHAKE,
        TEST_MSG_DATALOGGING_SHAREDMEM_WRITE, TEST_MSG_DATALOGGING_SHAREDMEM_READ, TEST_DISPLAY_CALIB_STARTED,
        // The plugin manager names the end of a test and of a folder this way.
        EndTest = TEST_MSG_ENDED, EndGroup = TEST_MSG_FOLDER_END,
    }

    /// <summary>
    /// Test results. Each is named two ways (Pass and Passed are one value), and its text is
    /// always the long name ("Passed", "Failed"), so it is a struct rather than an enum.
    /// </summary>
    public struct TestResult : IEquatable<TestResult>
    {
        private readonly string name;
        private TestResult(string name) { this.name = name; }

        public static readonly TestResult NotRun = new TestResult("NotRun"), Passed = new TestResult("Passed"), Failed = new TestResult("Failed"),
            Aborted = new TestResult("Aborted"), Skipped = new TestResult("Skipped");
        public static readonly TestResult Pass = Passed, Fail = Failed, Abort = Aborted, Skip = Skipped;

        public bool Equals(TestResult other) { return ToString() == other.ToString(); }
        public override bool Equals(object obj) { return obj is TestResult && Equals((TestResult)obj); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public override string ToString() { return name ?? "NotRun"; }
        public static bool operator ==(TestResult a, TestResult b) { return a.Equals(b); }
        public static bool operator !=(TestResult a, TestResult b) { return !a.Equals(b); }
    }

    /// <summary>Insert position in the tree, named in two casings.</summary>
    public enum Position { Beginning, End, before, after, beginning = Beginning, end = End }

    /// <summary>Container kinds, named two ways.</summary>
    public enum QTMTestTypes { HiveTest, QTAuto, LabView, DOTNET, DOTNETEx, SuiteType = HiveTest, ScriptType = QTAuto, LabVIEWType = LabView, DotNetType = DOTNET }

    /// <summary>Plugin kinds as bit flags (the same bits as PluginType).</summary>
    public class QTPluginType
    {
        public enum PluginType : byte { DebugWindow = 1, TestResult = 2, TestTree = 4, Both = 7 }
    }

    public enum Tpl2Command { Message, Clear, Save }
    public enum HTMLCommand { Write, Clear, Save }

    public class Tpl2Info
    {
        public string ContextName, ContextType, FilterValue, Message, SaveFileName, TestName;
        public List<string> FilterList;
        public DateTime SystemTime = DateTime.Now;
    }

    public class GenericTestData
    {
    }

    public class ContainerInfo
    {
        public string FileName;
        public string Version;
    }

    public class TestCaseInfo
    {
        public string TestCaseID, DisplayId, TestCaseRefID, TestCaseName, TestPlanVersion;
        public bool IsApprovedTestPlan;
    }

    /// <summary>A message as a kernel or the scheduler raises it.</summary>
    public class TestMessage
    {
        public string Message = "";
        public object Object;
        public TestResult Result = TestResult.NotRun;
        public string TestIndex = "";
        public int NodeRID;
        public int UnitIndex;
        public string SerialNumber = "";
        public string ErrorCode = "";
        public bool IsLinkedRoot;
        public string RealName = "";
        public string TestCaseID, DisplayID, TestCaseRefID, TestCaseName, TestPlanVersion, BlockedCRNumber, ResultDetails;
        public bool IsApprovedTestPlan;
        public bool DoNotSendToPlugins;
        public string TestPathInTree = "";
        public ContainerInfo ContainerInfo = new ContainerInfo();
        public DateTime TestStartTime, TestStopTime;
        public bool LimitsEnforced;
        public int CurrentLoopIteration, MaxLoopIteration;
        public TimeSpan Duration;
    }

    /// <summary>A queued message as the plugins get it.</summary>
    public class MsgData
    {
        public TestMsgType msgType;
        public object ParamResult;
        public string TestFullPath;
        public TestResult Result;
        public DateTime time;
        public string TestIndex;
        public int NodeRID;
        public int UnitIndex;
        public string SerialNumber;
        public string ErrorCode;
        public bool IsLinkedRoot;
        public string TestName;
        public TestCaseInfo TestCaseInfo = new TestCaseInfo();
        public string BlockedCRNumber;
        public bool DoNotSendToPlugins;
        public string TestPathInTree;
        public string ResultDetails;
        public string RealName;
        public ContainerInfo ContainerInfo;
        public DateTime TestStartTime, TestStopTime;
        public bool LimitsEnforced;
        public int CurrentLoopIteration, MaxLoopIteration;
        public string LoopDetails;
        public ArrayList TesterConfiguration;
    }

    public delegate void MessageDelegate(TestMsgType msgType, TestMessage message);
    public delegate void TextOutDelegate(string strWin, string strText, System.Diagnostics.TraceLevel traceLevel, bool NoEndOfLine);
    public delegate void GenericMessageDelegate(string messageType, GenericTestData data, byte pluginTypes, string pluginNames);
    public delegate void GenericParamMessageDelegate(string messageType, string id, string name, string value, string units, string lowerLimit, string upperLimit, byte pluginTypes, string pluginNames);
    public delegate void CustomMessageDelegate(object messageData, byte pluginTypes, string pluginNames);
    public delegate void Tpl2WindowDelegate(string windowName, Tpl2Command command, Tpl2Info commandInfo);
    public delegate void HTMLWindowDelegate(string windowName, HTMLCommand command, string textStr);
    public delegate void ClearDebugMsgDelegate(string strWindowName);
    public delegate void SaveDebugMsgDelegate(string strWindowName, bool appendText);
    public delegate void ClearAllDebugMsgDelegate();
    public delegate void SaveAllDebugMsgDelegate(bool appendText);

    /// <summary>Base of every plugin the wrapper loads through MEF.</summary>
    public abstract class BasePlugin : IDisposable
    {
        public virtual string Name { get { return GetType().Name; } }
        public virtual string Caption { get { return Name; } }

        /// <summary>Gets each batch of queued test messages (MsgData) in order.</summary>
        public abstract void OnMsg(ArrayList messages);

        public virtual void OnGenericParamMessage(string messageType, string id, string name, string value, string units, string lowerLimit, string upperLimit) { }
        public virtual void OnGenericMessage(string messageType, GenericTestData data) { }
        public virtual void OnCustomMessage(object messageData) { }

        public virtual void Dispose() { }
    }
}

namespace RALNOZA.QsprShared.LoadBalanceData
{
    /// <summary>Plugin kinds as bit flags, the same bits as QTPluginType.PluginType.</summary>
    public enum PluginType : byte { DebugWindow = 1, TestResult = 2, TestTree = 4, All = 7 }
}

namespace RALNOZA.QsprSchedulerClient
{
    using RALNOZA.QTMInterface;
    using RALNOZA.QsprShared.Config;

    public abstract class TestResultPlugin : BasePlugin
    {
        public ConfigInfo PlugInConfigInfo;
    }

    public abstract class DebugWindowPlugIn : BasePlugin
    {
        public bool AppendText;
        public virtual void OnTpl2Message(string windowName, Tpl2Command command, Tpl2Info commandInfo) { }
        public virtual void OnHTMLMessage(string windowName, HTMLCommand command, string commandInfo) { }
        public virtual void MenuMessages(string menuCommand) { }
    }
}
