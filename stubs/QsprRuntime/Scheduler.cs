// Stand-in for the QSPR runtime SDK (outside code): the scheduler that runs a test tree in order
// and raises its test messages, its shared data and status, the kernel manager and the .NET
// kernel. The .NET kernel runs a test method for real through reflection (what the test writes
// with Trace goes to the debug window); the Hive, Script and
// LabVIEW kernels are plain stand-ins (they start and stop, and their tests end Failed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RALNOZA.GlobalVariableManager;
using RALNOZA.QTMInterface;
using RALNOZA.QsprShared;
using RALNOZA.QsprShared.Config;
using RALNOZA.QsprShared.GlobalData;
using RALNOZA.QsprTestObjects.Parameters;
using RALNOZA.QsprTestObjects.Registry;
using RALNOZA.QsprTestObjects.Tests;
using RALNOZA.QsprTestObjects.Tests.Base;
using RALNOZA.QsprTestObjects.Tests.DotNet;
using RALNOZA.QTMDotNetKernelInterface;
using qsprSchedulerInterface;

namespace RALNOZA.QsprShared.GlobalData
{
    public class RegistrationStatus
    {
        public bool TreeNodeDeleted, RegistryChanged, TreeSelectionChanged, TreeChanged;
    }

    public class GlobalStatus
    {
        /// <summary>The interactive states, numbered as GetExecutionStatus reports them.</summary>
        public enum ExecutionStatus { Paused = 0, ScenarioExecuted = 1, Completed = 2, Failed = 3, ReadyForRunningNextTest = 4, Executing = 5 }
        public enum TestStatus { NotSet = -1, NotExecuted = 0, Passed = 1, PassedNotUsed = 2, Failed = 3 }

        public volatile bool Stop, Abort, Pause, TestRunning, IsInteractiveMode, TestMsgHold, ProcessTestResultsPlugIns, SavingTree;
        public volatile ExecutionStatus InteractiveStatus = ExecutionStatus.Completed;
        public volatile TestStatus ExternalRunTestStatus = TestStatus.NotSet;
        public volatile TestStatus InternalRunTestStatus = TestStatus.NotSet;
        public volatile CurrentTestInfo NextTestInfo;
        public TestResult GlobalTestResult = TestResult.NotRun;
        public bool AutomationMode, PauseOnTestFailure, StopOnFirstTestFailure;
        public string LoopDetails = "";
        public RootTest RootTest;
        public string TreeName;
        public RegistrationStatus RegistrationStatus = new RegistrationStatus();
    }

    public delegate ArrayList UpdateGVForLinkTreeDelegate(string configFileName, out Dictionary<string, string> overwriteConfigs);

    public class KernelFlags
    {
        public bool HiveKernel, ScriptKernel, LabViewKernel, DotNetKernel;
    }

    /// <summary>The data a scheduler shares with the tree, its plugins and the linked trees.</summary>
    public class QTMData
    {
        public static KernelFlags Kernels = new KernelFlags();
        public static FeatureConfig FeatureConfigInfo;

        public object scenarioHandler;
        public QTMRegistry theRegistry;
        public ArrayList messageQueue;
        public WorkspaceConfig WConfig;
        public UpdateGVForLinkTreeDelegate UpdateGVForLinkTree;
    }
}

namespace qsprSchedulerInterface
{
    /// <summary>Carries kernel output (messages and debug text) to the delegates the wrapper sets.</summary>
    public class TestMsgBroadCaster
    {
        private MessageDelegate message;
        private TextOutDelegate textOut;
        public GenericMessageDelegate GenericMessage;
        public GenericParamMessageDelegate GenericParamMessage;
        public CustomMessageDelegate CustomMessage;
        public Tpl2WindowDelegate Tpl2Window;
        public HTMLWindowDelegate HTMLWindow;
        public ClearDebugMsgDelegate ClearDebug;
        public SaveDebugMsgDelegate SaveDebug;
        public ClearAllDebugMsgDelegate ClearAllDebug;
        public SaveAllDebugMsgDelegate SaveAllDebug;

        public void SetMessageDelegate(MessageDelegate d) { message = d; }
        public void SetTextOutDelegate(TextOutDelegate d) { textOut = d; }
        public void SetOnGenericMessageDelegate(GenericMessageDelegate d) { GenericMessage = d; }
        public void SetOnGenericParamMessageDelegate(GenericParamMessageDelegate d) { GenericParamMessage = d; }
        public void SetOnCustomMessageDelegate(CustomMessageDelegate d) { CustomMessage = d; }
        public void SetOnTpl2WindowDelegate(Tpl2WindowDelegate d) { Tpl2Window = d; }
        public void SetOnHTMLWindowDelegate(HTMLWindowDelegate d) { HTMLWindow = d; }
        public void SetClearDebugMessageDelegate(ClearDebugMsgDelegate d) { ClearDebug = d; }
        public void SetSaveDebugMessageDelegate(SaveDebugMsgDelegate d) { SaveDebug = d; }
        public void SetClearAllDebugDelegate(ClearAllDebugMsgDelegate d) { ClearAllDebug = d; }
        public void SetSaveAllDebugDelegate(SaveAllDebugMsgDelegate d) { SaveAllDebug = d; }

        public void SendMessage(TestMsgType msgType, TestMessage msg)
        {
            if (message != null) message(msgType, msg);
        }

        public void TextOut(string window, string text, System.Diagnostics.TraceLevel level)
        {
            if (textOut != null) textOut(window, text, level, false);
        }
    }
}

namespace RALNOZA.QTMDotNetKernelInterface
{
    /// <summary>An output parameter of a test and its value(s).</summary>
    public class ParamValue
    {
        public string ParamName;
        public ArrayList Value = new ArrayList();
    }

    /// <summary>
    /// The .NET kernel: a test is a public method "Namespace.Class.Method" of an assembly; its
    /// parameters are the method's, "Out" for out parameters. A test passes unless it throws,
    /// returns false, or gives an output outside the limits set on that parameter.
    /// </summary>
    public static class DotNetKernel
    {
        private const BindingFlags Methods = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        public static List<string> ListTests(string path)
        {
            List<string> names = new List<string>();
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                if (!type.IsClass || type.ContainsGenericParameters || (type.IsAbstract && !type.IsSealed)) continue;
                foreach (MethodInfo method in type.GetMethods(Methods))
                    if (!method.IsSpecialName && !method.ContainsGenericParameters)
                        names.Add(type.FullName + "." + method.Name);
            }
            return names;
        }

        private static MethodInfo FindMethod(string path, string testName)
        {
            int dot = testName.LastIndexOf('.');
            Type type = Assembly.LoadFrom(path).GetType(testName.Substring(0, dot), true);
            string name = testName.Substring(dot + 1);
            MethodInfo method = type.GetMethods(Methods).FirstOrDefault(m => m.Name == name);
            if (method == null) throw new MissingMethodException(type.FullName, name);
            return method;
        }

        private static Type ValueType(ParameterInfo p)
        {
            return p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
        }

        public static ParameterCollection DescribeParameters(string path, string testName)
        {
            ParameterCollection parameters = new ParameterCollection();
            foreach (ParameterInfo p in FindMethod(path, testName).GetParameters())
            {
                parameters.Add(new ParameterCls
                {
                    Name = p.Name,
                    DataType = ValueType(p).Name,
                    IOType = p.IsOut ? "Out" : "In",
                    Value = p.HasDefaultValue ? Convert.ToString(p.DefaultValue, CultureInfo.InvariantCulture) : "",
                    LowerLimit = "",
                    UpperLimit = "",
                });
            }
            return parameters;
        }

        public static TestResult Run(string path, string testName, ParameterCollection parameters, ArrayList outputs, out string errorCode)
        {
            errorCode = "";
            try
            {
                MethodInfo method = FindMethod(path, testName);
                ParameterInfo[] ps = method.GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    if (!ps[i].IsOut)
                        args[i] = Convert.ChangeType(parameters.GetParamValue(ps[i].Name) ?? "", ValueType(ps[i]), CultureInfo.InvariantCulture);
                }
                object instance = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType);
                object returned = method.Invoke(instance, args);
                bool passed = !(returned is bool) || (bool)returned;
                if (!passed) errorCode = testName + " returned false";

                for (int i = 0; i < ps.Length; i++)
                {
                    if (!ps[i].ParameterType.IsByRef) continue;
                    ParamValue output = new ParamValue { ParamName = ps[i].Name };
                    if (args[i] is Array)
                        output.Value.AddRange((Array)args[i]);
                    else
                        output.Value.Add(args[i]);
                    outputs.Add(output);

                    ParameterCls limits = parameters.GetParameter(ps[i].Name);
                    if (limits != null && !WithinLimits(args[i], limits))
                    {
                        passed = false;
                        errorCode = ps[i].Name + " out of limits";
                    }
                }
                return passed ? TestResult.Passed : TestResult.Failed;
            }
            catch (Exception e)
            {
                errorCode = (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
                return TestResult.Failed;
            }
        }

        private static bool WithinLimits(object value, ParameterCls limits)
        {
            double v, limit;
            if (!double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return true;
            if (double.TryParse(limits.LowerLimit, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && v < limit) return false;
            if (double.TryParse(limits.UpperLimit, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && v > limit) return false;
            return true;
        }
    }

    /// <summary>Starts and stops the kernels and runs a test in the kernel of its kind.</summary>
    public class KernelManager
    {
        public bool HiveStarted, ScriptStarted, LabVIEWStarted, DotNetStarted;
        public bool Automation, HiveTracing, SuiteOutParams;
        public List<string> UnloadedSuites = new List<string>();

        public void InitializeHiveKernel(TestMsgBroadCaster broadcaster) { HiveStarted = true; }
        public void InitializeScriptKernel(TestMsgBroadCaster broadcaster) { ScriptStarted = true; }
        public void InitializeLabVIEWKernel(TestMsgBroadCaster broadcaster) { LabVIEWStarted = true; }
        public void InitializeDotNetKernel(TestMsgBroadCaster broadcaster) { DotNetStarted = true; dotNetOutput = broadcaster; }
        public void ShutdownHiveKernel() { HiveStarted = false; }
        public void ShutdownScriptKernel() { ScriptStarted = false; }
        public void ShutdownLabVIEWKernel() { LabVIEWStarted = false; }
        public void ShutdownDotNetKernel() { DotNetStarted = false; }
        public void HandleHiveTestToolsClick(string command) { }
        public void UnloadHiveTest(string dllName, bool force) { UnloadedSuites.Add(dllName); }
        public void IsInAutomation(bool on) { Automation = on; }
        public void SetTracingForHiveKernel(bool on) { HiveTracing = on; }
        public void EnableSUITEOutParams(bool on) { SuiteOutParams = on; }

        /// <summary>The DLL of a .NET test: a registry container of that file name, else the search paths when enabled.</summary>
        public static string FindDll(string dllName, QTMRegistry registry, WorkspaceConfig config)
        {
            if (registry != null)
                foreach (QTMTarget target in registry.Target)
                    foreach (QTMTestContainer container in target.TestContainers)
                        if (string.Equals(Path.GetFileName(container.Name), dllName, StringComparison.OrdinalIgnoreCase) && File.Exists(container.Name))
                            return container.Name;
            if (config != null && config.UseDllSearch)
                foreach (string dir in config.DLLPaths)
                    if (File.Exists(Path.Combine(dir, dllName)))
                        return Path.Combine(dir, dllName);
            return null;
        }

        public TestResult RunTest(BaseTest test, QTMRegistry registry, WorkspaceConfig config, ArrayList outputs, out string errorCode)
        {
            DotNetTest dotNetTest = test as DotNetTest;
            if (dotNetTest == null || !DotNetStarted)
            {
                errorCode = "No kernel runs " + test.GetType().Name;
                return TestResult.Failed;
            }
            string path = FindDll(dotNetTest.DotNetProperties.DllName, registry, config);
            if (path == null)
            {
                errorCode = "DLL not found: " + dotNetTest.DotNetProperties.DllName;
                return TestResult.Failed;
            }
            // What the test writes with System.Diagnostics.Trace goes to the "DotNet" debug window while it runs.
            TextOutListener listener = new TextOutListener { Broadcaster = dotNetOutput };
            System.Diagnostics.Trace.Listeners.Add(listener);
            try
            {
                return DotNetKernel.Run(path, test.Properties.RealName, test.Properties.Parameters, outputs, out errorCode);
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(listener);
            }
        }

        private TestMsgBroadCaster dotNetOutput;

        private class TextOutListener : System.Diagnostics.TraceListener
        {
            public TestMsgBroadCaster Broadcaster;
            public override void Write(string message) { WriteLine(message); }
            public override void WriteLine(string message)
            {
                if (Broadcaster != null) Broadcaster.TextOut("DotNet", message, System.Diagnostics.TraceLevel.Info);
            }
        }
    }
}

namespace RALNOZA.QsprTestObjects
{
    /// <summary>Keeps the last message the wrapper passed on.</summary>
    public class QTMInfo
    {
        public MsgData LastMessage;
        public void OnMsgFromQTM(TestMsgType msgType, MsgData msg) { LastMessage = msg; }
    }

    public class SchedulerEnvironment
    {
        public GlobalVariableTable GlobalVariable = new GlobalVariableTable();
        public QTMInfo QTMInfo = new QTMInfo();
    }

    /// <summary>Runs a tree's checked tests in tree order and raises a message at each step.</summary>
    public class Scheduler
    {
        public enum TestingType { Normal, SingleDummyParent }

        public QTMData QTMData { get; set; }
        public GlobalStatus GlobalStatus { get; set; }
        public KernelManager KernelMgr = new KernelManager();
        public TestMsgBroadCaster TestMsgBroadCaster = new TestMsgBroadCaster();
        public SchedulerEnvironment Env = new SchedulerEnvironment();
        public Mutex mutTest = new Mutex(false);
        public RootTest RootFolder { get; set; }
        public string LinkedLoopName = "", LinkedLoopValue = "";
        private MessageDelegate messageDelegate;

        public Scheduler()
        {
            QTMData = new QTMData();
            GlobalStatus = new GlobalStatus();
            QTMGlobalVariable.Current = Env.GlobalVariable;
        }

        public QTMRegistry Registry { get { return QTMData.theRegistry; } }

        public void SetMessageDelegate(MessageDelegate d) { messageDelegate = d; }

        /// <summary>The tester configuration items; this stand-in reads no tester configuration file, so the list is empty.</summary>
        public ArrayList GetTesterConfig()
        {
            return new ArrayList();
        }

        private void Send(TestMsgType msgType, TestMessage msg)
        {
            if (messageDelegate != null) messageDelegate(msgType, msg);
        }

        private static bool Selected(BaseTest test)
        {
            return test.Properties.CheckStateTest != CheckState.Unchecked;
        }

        private int CountToRun(FolderTest folder, bool rerun)
        {
            int count = 0;
            foreach (BaseTest test in folder.TestList)
            {
                if (!Selected(test)) continue;
                if (test is FolderTest) count += CountToRun((FolderTest)test, rerun);
                else if (!rerun || test.LastResult != TestResult.Passed) count++;
            }
            return count;
        }

        /// <summary>Returns true when every test that ran passed. A rerun runs only the tests that did not pass.</summary>
        public bool ScheduleTests(FolderTest folder, TestingType testingType, bool rerun = false)
        {
            mutTest.WaitOne();
            try
            {
                GlobalStatus.Stop = GlobalStatus.Abort = false;
                GlobalStatus.TestRunning = true;
                string sn;
                Env.GlobalVariable.GetGlobalVariable("SN", out sn);
                bool unit = testingType == TestingType.Normal;
                string errorCode = "";
                int index = 0;
                if (unit)
                    Send(TestMsgType.TEST_PHONE_STARTED, new TestMessage { Message = sn, SerialNumber = sn, TestIndex = "0", Object = new PhoneStart { count = CountToRun(folder, rerun) } });

                bool passed = RunFolder(folder, sn, rerun, ref index, ref errorCode) && !GlobalStatus.Stop && !GlobalStatus.Abort;
                TestResult result = GlobalStatus.Abort ? TestResult.Aborted : passed ? TestResult.Passed : TestResult.Failed;
                GlobalStatus.GlobalTestResult = result;
                if (GlobalStatus.IsInteractiveMode) GlobalStatus.InteractiveStatus = GlobalStatus.ExecutionStatus.Completed;

                if (unit)
                    Send(TestMsgType.TEST_PHONE_ENDED, new TestMessage { Message = sn, SerialNumber = sn, TestIndex = index.ToString(), Result = result, ErrorCode = errorCode });
                return passed;
            }
            finally
            {
                GlobalStatus.TestRunning = false;
                mutTest.ReleaseMutex();
            }
        }

        private bool RunFolder(FolderTest folder, string sn, bool rerun, ref int index, ref string errorCode)
        {
            bool passed = true;
            foreach (BaseTest test in folder.TestList.ToArray())
            {
                if (GlobalStatus.Stop || GlobalStatus.Abort) return false;
                if (!Selected(test)) continue;
                if (test is FolderTest)
                {
                    Send(TestMsgType.TEST_MSG_FOLDER_START, new TestMessage { Message = test.Properties.TestName, TestPathInTree = test.UniqueTestPathWithoutIndex, SerialNumber = sn });
                    bool folderPassed = RunFolder((FolderTest)test, sn, rerun, ref index, ref errorCode);
                    ((FolderTest)test).FolderProperties.Failed = !folderPassed;
                    Send(TestMsgType.TEST_MSG_FOLDER_END, new TestMessage { Message = test.Properties.TestName, TestPathInTree = test.UniqueTestPathWithoutIndex, SerialNumber = sn, Result = folderPassed ? TestResult.Passed : TestResult.Failed });
                    passed &= folderPassed;
                }
                else if (!rerun || test.LastResult != TestResult.Passed)
                {
                    string testError;
                    bool testPassed = RunTest(test, sn, ++index, out testError);
                    if (!testPassed)
                    {
                        if (errorCode == "") errorCode = testError;
                        if (GlobalStatus.StopOnFirstTestFailure) GlobalStatus.Stop = true;
                        if (GlobalStatus.PauseOnTestFailure) GlobalStatus.Pause = true;
                    }
                    passed &= testPassed;
                }
            }
            return passed;
        }

        private bool RunTest(BaseTest test, string sn, int index, out string errorCode)
        {
            while (GlobalStatus.Pause && !GlobalStatus.Stop && !GlobalStatus.Abort) Thread.Sleep(30);
            if (GlobalStatus.IsInteractiveMode)
            {
                // Waits for RunNextTest (or the start of an interactive run) before each test.
                while (GlobalStatus.InteractiveStatus != GlobalStatus.ExecutionStatus.ReadyForRunningNextTest && !GlobalStatus.Stop && !GlobalStatus.Abort) Thread.Sleep(30);
                string dll = test is DotNetTest ? ((DotNetTest)test).DotNetProperties.DllName : "";
                GlobalStatus.NextTestInfo = new CurrentTestInfo { ID = test.Index, TestName = test.Properties.TestName, RealName = test.Properties.RealName, DLLName = dll, TestIndex = index.ToString(), Parameters = test.Properties.Parameters };
            }
            string name = test.Properties.TestName;
            string path = test.UniqueTestPathWithoutIndex;
            ContainerInfo container = new ContainerInfo();
            if (test is DotNetTest)
            {
                container.FileName = ((DotNetTest)test).DotNetProperties.DllName;
                container.Version = ((DotNetTest)test).DotNetProperties.MinDllVersion;
            }
            DateTime start = DateTime.Now;
            Send(TestMsgType.TEST_MSG_STARTED, new TestMessage { Message = name, Object = start, SerialNumber = sn, TestIndex = index.ToString(), NodeRID = index, TestPathInTree = path, RealName = test.Properties.RealName, TestStartTime = start });

            ArrayList outputs = new ArrayList();
            TestResult result = KernelMgr.RunTest(test, Registry, QTMData.WConfig, outputs, out errorCode);
            if (GlobalStatus.IsInteractiveMode && GlobalStatus.ExternalRunTestStatus == GlobalStatus.TestStatus.Failed) result = TestResult.Failed;
            test.LastResult = result;
            DateTime stop = DateTime.Now;
            TestMsgBroadCaster.TextOut("Scheduler", name + ": " + result + (errorCode == "" ? "" : " (" + errorCode + ")"), System.Diagnostics.TraceLevel.Info);
            Send(TestMsgType.TEST_MSG_ENDED, new TestMessage { Message = name, Object = outputs, Result = result, ErrorCode = errorCode, SerialNumber = sn, TestIndex = index.ToString(), NodeRID = index, TestPathInTree = path, RealName = test.Properties.RealName, ContainerInfo = container, TestStartTime = start, TestStopTime = stop, Duration = stop - start });

            if (GlobalStatus.IsInteractiveMode)
            {
                GlobalStatus.InternalRunTestStatus = result == TestResult.Passed ? GlobalStatus.TestStatus.Passed : GlobalStatus.TestStatus.Failed;
                GlobalStatus.InteractiveStatus = GlobalStatus.ExecutionStatus.Executing;
            }
            return result == TestResult.Passed;
        }
    }
}
