// Stand-in for the QSPR runtime SDK (outside code): the test registry of a tree, its targets
// and test containers. A .NET container is read for real by reflection; the other kinds are
// registered but their kernels are plain stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using RALNOZA.QTMInterface;

namespace RALNOZA.QsprTestObjects.Registry
{
    public class QTMTest
    {
        public string Name;
        public string TargetName;
    }

    public class UserInterfaceProperties
    {
        public bool UnloadSupported = true;
    }

    public class QTMTestContainer
    {
        public string Name;
        public string TargetName;
        public string Key;
        public bool Expanded;
        public QTMTestTypes ContainerType;
        [XmlArrayItem(typeof(QTMTest))] public ArrayList Tests = new ArrayList();
        [XmlIgnore] public bool Loaded;
        [XmlIgnore] public UserInterfaceProperties UserInterfaceProperties = new UserInterfaceProperties();

        public static string GetContainerStringName(QTMTestTypes testType)
        {
            switch (testType)
            {
                case QTMTestTypes.DOTNET: case QTMTestTypes.DOTNETEx: return "DotNet DLL";
                case QTMTestTypes.HiveTest: return "SUITE DLL";
                case QTMTestTypes.QTAuto: return "Script";
                default: return "LabVIEW VI";
            }
        }

        /// <summary>Back to not loaded, with no tests.</summary>
        public void Reset()
        {
            Loaded = false;
            Tests.Clear();
        }

        /// <summary>Lists the container's tests; only .NET assemblies can be read here.</summary>
        public void Load()
        {
            Tests.Clear();
            if (ContainerType == QTMTestTypes.DOTNET || ContainerType == QTMTestTypes.DOTNETEx)
                foreach (string testName in QTMDotNetKernelInterface.DotNetKernel.ListTests(Name))
                    Tests.Add(new QTMTest { Name = testName, TargetName = TargetName });
            Loaded = true;
        }
    }

    public class QTMTarget
    {
        public string Name;
        public bool Expanded;
        public List<QTMTestContainer> TestContainers = new List<QTMTestContainer>();
        [XmlIgnore] public Hashtable HashContainers = new Hashtable();

        public QTMTestContainer GetContainer(string name)
        {
            return HashContainers[name] as QTMTestContainer;
        }

        public void AddTestContainer(string name, QTMTestTypes testType)
        {
            QTMTestContainer container = new QTMTestContainer { Name = name, TargetName = Name, ContainerType = testType };
            TestContainers.Add(container);
            HashContainers[name] = container;
        }

        public void DeleteTestContainer(string name)
        {
            QTMTestContainer container = GetContainer(name);
            TestContainers.Remove(container);
            HashContainers.Remove(name);
        }

        public void UnloadContainer(QTMTestTypes testType, string name)
        {
            QTMTestContainer container = GetContainer(name);
            if (container != null) container.Loaded = false;
        }
    }

    /// <summary>The registry saved with a tree; it always holds the local target "This PC".</summary>
    public class QTMRegistry
    {
        [XmlIgnore] public Scheduler scheduler;
        public List<QTMTarget> Target = new List<QTMTarget>();
        [XmlIgnore] public Hashtable Targets = new Hashtable();
        /// <summary>The last result reported for each test name.</summary>
        [XmlIgnore] public Dictionary<string, TestResult> Results = new Dictionary<string, TestResult>();

        /// <summary>Builds the lookup tables from the target and container lists, adding "This PC" to an empty registry.</summary>
        public void CreateHastable()
        {
            if (Target.Count == 0)
                Target.Add(new QTMTarget { Name = "This PC" });
            Targets.Clear();
            foreach (QTMTarget target in Target)
            {
                Targets[target.Name] = target;
                target.HashContainers.Clear();
                foreach (QTMTestContainer container in target.TestContainers)
                    target.HashContainers[container.Name] = container;
            }
        }

        public QTMTarget GetTarget(string name)
        {
            return Targets[name] as QTMTarget;
        }

        public void LoadContainer(QTMTestContainer container, bool newContainer)
        {
            container.Load();
        }

        public bool GetContainerForTest(string testName, string targetName, ref QTMTestContainer container)
        {
            foreach (QTMTarget target in Target)
            {
                if (targetName != null && target.Name != targetName) continue;
                foreach (QTMTestContainer c in target.TestContainers)
                    foreach (QTMTest test in c.Tests)
                        if (test.Name == testName)
                        {
                            container = c;
                            return true;
                        }
            }
            return false;
        }

        public void SetGlobalVariable(string name, string value)
        {
            scheduler.Env.GlobalVariable.SetGlobalVariable(name, value);
        }

        public void OnTestMessage(TestMsgType msgType, string testName, TestResult result)
        {
            if (msgType == TestMsgType.TEST_MSG_ENDED)
                Results[testName] = result;
        }
    }
}
