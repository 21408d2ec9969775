using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using RALNOZA.QSPRSchedulerWrapper;
using RALNOZA.QsprSchedulerClient;
using RALNOZA.QTMInterface;
using Xunit;

namespace Tests.Qspr
{
    /// <summary>The .NET tests the trees below run (this assembly is their test container).</summary>
    public static class QsprBoardSteps
    {
        public static bool MeasureGain(double setting, out double gain) { gain = setting * 2; return true; }
        public static void ReadSamples(out int[] samples) { samples = new[] { 1, 2, 3 }; }
        public static void MeasureOffset(out double offset) { offset = 0.5; }
    }

    /// <summary>A result plugin found in the plugin folder; it records the message types it is given.</summary>
    [Export(typeof(TestResultPlugin))]
    public class QsprRecordingPlugin : TestResultPlugin
    {
        public static readonly ConcurrentQueue<TestMsgType> Received = new ConcurrentQueue<TestMsgType>();
        public override void OnMsg(ArrayList messages)
        {
            foreach (MsgData msg in messages) Received.Enqueue(msg.msgType);
        }
    }

    public class QsprTreeTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "qspr_" + Guid.NewGuid().ToString("N"));
        private readonly string dll = typeof(QsprBoardSteps).Assembly.Location;
        private readonly QSPRScheduler scheduler;

        public QsprTreeTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "plugins"));
            File.Copy(dll, Path.Combine(dir, "plugins", Path.GetFileName(dll)));
            scheduler = new QSPRScheduler(Path.Combine(dir, "plugins"));
            scheduler.LoadWorkspaceConfig(Path.Combine(dir, "workspace.xml"));
        }

        public void Dispose()
        {
            scheduler.Exit();
            Directory.Delete(dir, true);
        }

        /// <summary>Board tree: StartUp holds Gain, Samples and Offset, saved as board.xtt.</summary>
        private string MakeTree()
        {
            QSPRTestTree tree = scheduler.NewXTT();
            Assert.Equal(1, tree.AddDotNetDll(dll));
            QSPRTestNode startUp = tree.GetTestNode("StartUp");
            Assert.NotNull(startUp.AddTest("MeasureGain", "Gain"));
            Assert.NotNull(startUp.AddTest("ReadSamples", "Samples"));
            Assert.NotNull(startUp.AddTest("MeasureOffset", "Offset"));
            string file = Path.Combine(dir, "board.xtt");
            Assert.Equal(1, tree.SaveAs(file));
            return file;
        }

        private static bool Run(QSPRTestTree tree, Action<QSPRTestTree> start)
        {
            bool? passed = null;
            var done = new ManualResetEventSlim();
            tree.RunTreeDone += ok => { passed = ok; done.Set(); };
            start(tree);
            Assert.True(done.Wait(20000));
            return passed.Value;
        }

        [Fact]
        public void OpenedTreeRunsWithParameterAndSelection_MessagesReachListenerAndPlugin()
        {
            string file = MakeTree();
            Assert.Single(scheduler.QSPRPluginMgr.LoadTestResultPlugins());
            var messages = new List<KeyValuePair<TestMsgTypes, QSPRTestMessage>>();
            scheduler.OnTestMessage += (type, msg) => messages.Add(new KeyValuePair<TestMsgTypes, QSPRTestMessage>((TestMsgTypes)type, msg));

            QSPRTestTree tree = scheduler.OpenXTT(file);
            tree.SetParameterValue("setting", "3", "Gain");
            tree.SelectTestToRun("Offset", false);
            scheduler.SetGlobalVariable("SN", "SN0042");

            Assert.True(Run(tree, t => t.RunTree()));
            Assert.Equal(new[] { TestMsgTypes.ON_UNIT_START, TestMsgTypes.ON_FOLDER_START, TestMsgTypes.ON_TEST_START, TestMsgTypes.ON_TEST_RESULT,
                TestMsgTypes.ON_TEST_START, TestMsgTypes.ON_TEST_RESULT, TestMsgTypes.ON_FOLDER_END, TestMsgTypes.ON_UNIT_END }, messages.Select(m => m.Key).ToArray());
            Assert.Equal("SN0042", messages[0].Value.GetValue(TestMsgItemNames.SN));
            Assert.Equal("2", messages[0].Value.GetValue(TestMsgItemNames.TEST_COUNT));
            Assert.Equal("Gain", messages[2].Value.GetValue(TestMsgItemNames.TESTNAME));
            Assert.Equal("6", messages[3].Value.GetValue("OutputParam_gain"));
            Assert.Equal("1_,_2_,_3", messages[5].Value.GetValue("OutputParam_samples"));
            Assert.Equal("Passed", messages[7].Value.GetValue(TestMsgItemNames.TESTRESULT));

            SpinWait.SpinUntil(() => QsprRecordingPlugin.Received.Contains(TestMsgType.TEST_PHONE_ENDED), 5000);
            Assert.Equal(new[] { TestMsgType.TEST_PHONE_STARTED, TestMsgType.TEST_MSG_STARTED, TestMsgType.TEST_MSG_ENDED, TestMsgType.TEST_PHONE_ENDED },
                QsprRecordingPlugin.Received.Where(t => t != TestMsgType.TEST_MSG_FOLDER_START && t != TestMsgType.TEST_MSG_FOLDER_END).Distinct().ToArray());
        }

        [Fact]
        public void ResultPluginHeldUntilTheTestEnds_GetsEveryHeldMessage()
        {
            File.WriteAllText(Path.Combine(dir, "workspace.xml"), "<WorkspaceConfig><TestResultMessageProcessingOption>On Test End</TestResultMessageProcessingOption></WorkspaceConfig>");
            scheduler.LoadWorkspaceConfig(Path.Combine(dir, "workspace.xml"));
            string file = MakeTree();
            scheduler.QSPRPluginMgr.LoadTestResultPlugins();
            TestMsgType drained;
            while (QsprRecordingPlugin.Received.TryDequeue(out drained)) { }

            Run(scheduler.OpenXTT(file), t => t.RunTree());
            Assert.True(SpinWait.SpinUntil(() => QsprRecordingPlugin.Received.Contains(TestMsgType.TEST_MSG_ENDED), 5000));
            Assert.Contains(TestMsgType.TEST_PHONE_STARTED, QsprRecordingPlugin.Received);
        }

        [Fact]
        public void TestAddedFromXmlCanBeDeleted()
        {
            var folder = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(folder, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                new System.Xml.Serialization.XmlSerializer(typeof(RALNOZA.QsprTestObjects.Tests.Base.FolderTest)).Serialize(writer, new RALNOZA.QsprTestObjects.Tests.Base.FolderTest("Extra"));
            string xml = Path.Combine(dir, "extra.xml");
            File.WriteAllText(xml, "<Spec><TestContainers /><Test>" + folder + "</Test></Spec>");

            QSPRTestTree tree = scheduler.NewXTT();
            Assert.Equal(1, tree.AddTestXml("Imported", xml));
            Assert.Equal(1, tree.DeleteTest("Extra"));
        }

        [Fact]
        public void TreeSavedAsXttAndCompressedCxtt_OpensAgainWithItsEdits()
        {
            Assert.Equal(0, scheduler.NewXTT().Save());
            QSPRTestTree tree = scheduler.OpenXTT(MakeTree());
            tree.SetParameterValue("setting", "7", "Gain");
            string cxtt = Path.Combine(dir, "board.cxtt");
            Assert.Equal(1, tree.SaveAs(cxtt));
            Assert.Equal(0x1f, File.ReadAllBytes(cxtt)[0]);

            string value;
            scheduler.OpenXTT(cxtt).GetParameterValue("Gain", "setting", out value);
            Assert.Equal("7", value);
            Assert.Equal(1, scheduler.OpenXTT(cxtt).SaveAs(Path.Combine(dir, "copy.xtt")));
            scheduler.OpenXTT(Path.Combine(dir, "copy.xtt")).GetParameterValue("Gain", "setting", out value);
            Assert.Equal("7", value);
        }

        [Fact]
        public void OutputBeyondItsLimitFailsTheTree_RerunFailedRunsOnlyThatTest()
        {
            QSPRTestTree tree = scheduler.OpenXTT(MakeTree());
            QSPRTestNode gain = tree.GetTestNode("Gain");
            Assert.Equal(0, gain.SetTestParameter("setting", true, "", ""));
            Assert.Equal(1, gain.SetTestParameter("setting", 3, "", ""));
            Assert.Equal(1, gain.SetTestParameter("gain", "", "", "5"));
            Assert.Equal("5", gain.GetTestParamLimit("gain", 1));

            Assert.False(Run(tree, t => t.RunTree()));
            Assert.True(tree.CanRerun());

            var started = new List<string>();
            scheduler.OnTestMessage += (type, msg) => { if (type == (int)TestMsgTypes.ON_TEST_START) started.Add(msg.GetValue(TestMsgItemNames.TESTNAME)); };
            tree.SetParameterValue("setting", "2", "Gain");
            Assert.True(Run(tree, t => t.RerunFailed()));
            Assert.Equal(new[] { "Gain" }, started);
        }

        [Fact]
        public void GlobalVariableSetIsReadBackAndRaisesChanged()
        {
            var changes = new List<string>();
            scheduler.OnGlobalVariableChanged += (name, value) => changes.Add(name + "=" + value);
            scheduler.SetGlobalVariable("Station", "A1");
            string value;
            scheduler.GetGlobalVariable("Station", out value);
            Assert.Equal("A1", value);
            Assert.Equal(new[] { "Station=A1" }, changes);
        }

        [Fact]
        public void OpeningMissingTreeThrows()
        {
            Assert.Throws<FileNotFoundException>(() => scheduler.OpenXTT(Path.Combine(dir, "missing.xtt")));
        }
    }
}
