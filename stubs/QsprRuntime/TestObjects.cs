// Stand-in for the QSPR runtime SDK (outside code): the test tree objects (tests, folders,
// properties, parameters, loops) and the tree file's root element, kept as XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;
using RALNOZA.QTMInterface;
using RALNOZA.QsprTestObjects.Loops;
using RALNOZA.QsprTestObjects.Parameters;
using RALNOZA.QsprTestObjects.Tests.Base;

namespace RALNOZA.QsprTestObjects.Parameters
{
    public class ParameterCls
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public string LowerLimit { get; set; }
        public string UpperLimit { get; set; }
        public string DataType { get; set; }
        /// <summary>"In" or "Out".</summary>
        public string IOType { get; set; }
        public bool DataLogging { get; set; }

        [XmlIgnore] public string DataTypeAsString { get { return DataType; } }
        [XmlIgnore] public string IOTypeAsString { get { return IOType; } }
    }

    public class ParameterCollection : List<ParameterCls>
    {
        /// <summary>
        /// A parameter by its name; a name in words ("Tx Power Max Limit") also finds the .NET test's
        /// parameter of those words (txPowerMaxLimit).
        /// </summary>
        public ParameterCls GetParameter(string name)
        {
            return Find(p => p.Name == name) ?? Find(p => Words(p.Name) == Words(name));
        }

        private static string Words(string name)
        {
            return name == null ? null : name.Replace(" ", "").ToLowerInvariant();
        }

        public bool HasParameter(string name)
        {
            return GetParameter(name) != null;
        }

        public bool HasParameter(string name, bool searchModules, out string foundModuleName)
        {
            foundModuleName = null;
            return HasParameter(name);
        }

        public string GetParamValue(string name)
        {
            ParameterCls p = GetParameter(name);
            return p == null ? null : p.Value;
        }

        public bool SetParamValue(string name, string value, int index, string array2DIndex)
        {
            ParameterCls p = GetParameter(name);
            if (p == null) return false;
            p.Value = value;
            return true;
        }

        public bool SetParamLowerLimit(string name, string limit, int index)
        {
            ParameterCls p = GetParameter(name);
            if (p == null) return false;
            p.LowerLimit = limit;
            return true;
        }

        public bool SetParamUpperLimit(string name, string limit, int index)
        {
            ParameterCls p = GetParameter(name);
            if (p == null) return false;
            p.UpperLimit = limit;
            return true;
        }

        public void DataLogging(string name, bool log)
        {
            ParameterCls p = GetParameter(name);
            if (p != null) p.DataLogging = log;
        }
    }
}

namespace RALNOZA.QsprTestObjects.Loops
{
    public struct structLoopValues
    {
        public string sLoopName;
        public string sLoopValue;
    }

    public class LoopCondition
    {
        public string LoopName;
        public List<string> LoopValues = new List<string>();
        public string OriginalValue;
        [XmlIgnore] public string LoopValuesAsString { get { return string.Join(",", LoopValues); } }
    }

    /// <summary>The loop rows of a folder: one value per loop and row, and per-row flags.</summary>
    public class Scenarios
    {
        [XmlArrayItem(typeof(LoopCondition))] public ArrayList LoopConditions = new ArrayList();
        public List<bool> ConditionCheck = new List<bool>();
        public List<string> Descriptions = new List<string>();
        public List<string> DontRunCondition = new List<string>();
        [XmlIgnore] public int Count { get { return LoopConditions.Count; } }
    }

    /// <summary>Plain stand-in of the loop engine's message hook: it keeps the last message seen.</summary>
    public class ScenarioHandler
    {
        public TestMsgType LastMessageType;
        public void ProcessMessage(TestMsgType msgType, TestMessage message, RootTest root)
        {
            LastMessageType = msgType;
        }
    }
}

namespace RALNOZA.QsprTestObjects.Tests.Base
{
    [XmlInclude(typeof(FolderProperties)), XmlInclude(typeof(RootProperties)), XmlInclude(typeof(Tests.Hive.HiveProperties)), XmlInclude(typeof(Tests.DotNet.DotNetProperties))]
    public class TestProperties
    {
        public string TestName { get; set; }
        public string RealName { get; set; }
        public CheckState CheckStateTest { get; set; }
        public bool Expanded { get; set; }
        public bool TreeMustRun { get; set; }
        public bool LinkNode { get; set; }
        public bool IsLinkActive { get; set; }
        public ParameterCollection Parameters { get; set; }
        public Scenarios Scenarios { get; set; }

        public TestProperties()
        {
            Parameters = new ParameterCollection();
            CheckStateTest = CheckState.Checked;
        }
    }

    public class FolderProperties : TestProperties
    {
        public bool IsCleanupFolder { get; set; }
        public bool LinkRoot { get; set; }
        public bool Failed { get; set; }
    }

    public class RootProperties : FolderProperties
    {
        public bool PauseOnTestFailure { get; set; }
        public bool StopOnFirstTestFailure { get; set; }
        public string ConfigFileName { get; set; }
        public string TreeFileName { get; set; }
        public string TreeStringID { get; set; }
    }

    [XmlInclude(typeof(FolderTest)), XmlInclude(typeof(RootTest)), XmlInclude(typeof(Tests.TestCase.TestCaseTest)),
     XmlInclude(typeof(Tests.Hive.HiveTest)), XmlInclude(typeof(Tests.Script.ScriptTest)), XmlInclude(typeof(Tests.LabVIEW.LabVIEWTest)),
     XmlInclude(typeof(Tests.DotNet.DotNetTest)), XmlInclude(typeof(Tests.DotNet.DotNetTestEx))]
    public class BaseTest
    {
        public TestProperties Properties;
        public string Index = Guid.NewGuid().ToString();
        public string OriginalIndex;

        [XmlIgnore] public FolderTest Parent;
        /// <summary>The result of the last run, read by a rerun of the failed tests.</summary>
        [XmlIgnore] public TestResult LastResult = TestResult.NotRun;

        protected BaseTest(TestProperties properties, string name)
        {
            Properties = properties;
            Properties.TestName = name;
            OriginalIndex = Index;
        }

        public BaseTest() : this(new TestProperties(), "") { }

        /// <summary>The names from ROOT down to this test, joined by '|'.</summary>
        [XmlIgnore]
        public string UniqueTestPathWithoutIndex
        {
            get { return Parent == null ? Properties.TestName : Parent.UniqueTestPathWithoutIndex + "|" + Properties.TestName; }
        }
    }

    public class FolderTest : BaseTest
    {
        public List<BaseTest> TestList = new List<BaseTest>();

        protected FolderTest(TestProperties properties, string name) : base(properties, name) { }
        public FolderTest() : this(new FolderProperties(), "") { }
        public FolderTest(string name) : this(new FolderProperties(), name) { }

        [XmlIgnore] public FolderProperties FolderProperties { get { return (FolderProperties)Properties; } }

        public void Add(BaseTest test)
        {
            TestList.Add(test);
            test.Parent = this;
        }

        /// <summary>Holds the test to run alone, leaving its Parent as it is.</summary>
        public void AddDummyTest(BaseTest test)
        {
            TestList.Add(test);
        }

        private IEnumerable<BaseTest> AllBelow()
        {
            foreach (BaseTest test in TestList)
            {
                yield return test;
                if (test is FolderTest)
                    foreach (BaseTest child in ((FolderTest)test).AllBelow())
                        yield return child;
            }
        }

        public BaseTest FindTest(string index)
        {
            if (Index == index) return this;
            foreach (BaseTest test in AllBelow())
                if (test.Index == index) return test;
            return null;
        }

        /// <summary>A name with '|' is matched against the end of the test's path.</summary>
        public BaseTest FindTestFromTestName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (Properties.TestName == name) return this;
            foreach (BaseTest test in AllBelow())
            {
                if (name.Contains("|") ? test.UniqueTestPathWithoutIndex.EndsWith(name) : test.Properties.TestName == name)
                    return test;
            }
            return null;
        }

        /// <summary>The folders below with this name, or all of them for a null name.</summary>
        public List<FolderTest> GetAllFolderTests(string name)
        {
            List<FolderTest> folders = new List<FolderTest>();
            foreach (BaseTest test in AllBelow())
                if (test is FolderTest && (name == null || test.Properties.TestName == name))
                    folders.Add((FolderTest)test);
            return folders;
        }

        public List<BaseTest> FindAllTestWithParameter(string paramName)
        {
            List<BaseTest> tests = new List<BaseTest>();
            foreach (BaseTest test in AllBelow())
                if (!(test is FolderTest) && test.Properties.Parameters.HasParameter(paramName))
                    tests.Add(test);
            return tests;
        }

        /// <summary>The number of tests (not folders) below.</summary>
        public int GetSetNumberOfTests()
        {
            int count = 0;
            foreach (BaseTest test in AllBelow())
                if (!(test is FolderTest)) count++;
            return count;
        }
    }

    public class RootTest : FolderTest
    {
        [XmlIgnore] public Scheduler Scheduler;

        public RootTest() : base(new RootProperties(), "") { }
        public RootTest(string name) : base(new RootProperties(), name) { }

        [XmlIgnore] public RootProperties RootProperties { get { return (RootProperties)Properties; } }
    }
}

namespace RALNOZA.QsprTestObjects.Tests.TestCase
{
    public class TestCaseTest : FolderTest
    {
    }
}

namespace RALNOZA.QsprTestObjects.Tests.Hive
{
    public class HiveProperties : TestProperties
    {
        public string DLLName { get; set; }
    }

    public class HiveTest : BaseTest
    {
        public HiveTest() : base(new HiveProperties(), "") { }
        public HiveTest(string name, string targetName, RootTest root) : base(new HiveProperties(), name) { Properties.RealName = name; }
        [XmlIgnore] public HiveProperties HiveProperties { get { return (HiveProperties)Properties; } }
    }
}

namespace RALNOZA.QsprTestObjects.Tests.Script
{
    public class ScriptTest : BaseTest
    {
        public ScriptTest() { }
        public ScriptTest(string name, string targetName, RootTest root) : base(new TestProperties(), name) { Properties.RealName = name; }
    }
}

namespace RALNOZA.QsprTestObjects.Tests.LabVIEW
{
    public class LabVIEWTest : BaseTest
    {
        public LabVIEWTest() { }
        public LabVIEWTest(string name, string targetName, RootTest root) : base(new TestProperties(), name) { Properties.RealName = name; }
    }
}

namespace RALNOZA.QsprTestObjects.Tests.DotNet
{
    using RALNOZA.QsprTestObjects.Registry;

    public class DotNetProperties : TestProperties
    {
        public string MinDllVersion { get; set; }
        public string DllName { get; set; }
    }

    /// <summary>A test that is a public method of a .NET assembly; its name is "Namespace.Class.Method".</summary>
    public class DotNetTest : BaseTest
    {
        public DotNetTest() : base(new DotNetProperties(), "") { }

        /// <summary>Takes its parameters from the method's signature in the registry's container.</summary>
        public DotNetTest(string name, string targetName, RootTest root) : base(new DotNetProperties(), name.Substring(name.LastIndexOf('.') + 1))
        {
            Properties.RealName = name;
            QTMTestContainer container = new QTMTestContainer();
            if (root != null && root.Scheduler != null && root.Scheduler.Registry.GetContainerForTest(name, targetName, ref container))
                Properties.Parameters = QTMDotNetKernelInterface.DotNetKernel.DescribeParameters(container.Name, name);
        }

        [XmlIgnore] public DotNetProperties DotNetProperties { get { return (DotNetProperties)Properties; } }
    }

    public class DotNetTestEx : DotNetTest
    {
        public DotNetTestEx() { }
        public DotNetTestEx(string name, string targetName, RootTest root) : base(name, targetName, root) { }
    }
}

namespace RALNOZA.QsprTestObjects.Tests
{
    /// <summary>The test the scheduler is at in interactive mode.</summary>
    public class CurrentTestInfo
    {
        public string ID, TestName, RealName, DLLName, TestIndex;
        public object Parameters;
    }
}

namespace RALNOZA.QsprShared.QsprError
{
    public class TestTreeInfo
    {
        [XmlArrayItem(typeof(string))] public ArrayList GlobalExcludeList = new ArrayList();
        [XmlArrayItem(typeof(string))] public ArrayList GlobalIncludeList = new ArrayList();
        public RALNOZA.QSPR.Utils.GlobalVariables QGlobalVariables = new RALNOZA.QSPR.Utils.GlobalVariables();
        public double TestTreeVersion;
    }
}

namespace BaseQAT
{
    /// <summary>The root element of a tree file (.xtt).</summary>
    public class SerializeComponents
    {
        public RootTest theRootTest;
        public RALNOZA.QsprShared.QsprError.TestTreeInfo theTestTreeInfo;
        public RALNOZA.QsprTestObjects.Registry.QTMRegistry theRegistry;
        public RALNOZA.QsprShared.Config.PluginConfig thePlugInConfig;
    }
}
