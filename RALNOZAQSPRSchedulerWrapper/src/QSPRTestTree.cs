using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RALNOZA.QTMInterface;
using RALNOZA.QsprTestObjects;
using RALNOZA.QsprTestObjects.Registry;
using RALNOZA.QsprTestObjects.Tests.Base;
using RALNOZA.QsprTestObjects.Tests.Script;
using RALNOZA.QsprTestObjects.Tests.Hive;
using RALNOZA.QsprTestObjects.Tests.LabVIEW;
using RALNOZA.QsprTestObjects.Tests.DotNet;
using RALNOZA.QsprTestObjects.Tests.TestCase;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading.Tasks;

using BaseQAT;
using System.Xml.Linq;
using RALNOZA.QsprShared.QsprError;
using RALNOZA.QsprShared.GlobalData;
using QsprMiscShared.Utilities;
using RALNOZA.QsprTestObjects.Tests;
using RALNOZA.QsprTestObjects.Parameters;
using RALNOZA.QsprTestObjects.Loops;
using RALNOZA.QSPR.Utils;
using System.Xml;

namespace RALNOZA.QSPRSchedulerWrapper
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("QSPR.TestTree")]
    [ComSourceInterfaces(typeof(ITestTreeEvents))]
    public class QSPRTestTree : ITestTree
    {
        internal QTMInterface.Position FolderInsertPosition = Position.End;
        private string lastCallInfo = "";
        private string lastError = "No Error";

        public delegate void RunTreeDoneEventHandler(bool treePassed);
        public event RunTreeDoneEventHandler RunTreeDone;

        bool errorsExist = false;
       
        
        private TestTreeInfo treeInfo;
        private SerializeComponents currentTree;
        internal Scheduler scheduler;
        private CurrentTestInfo currentTestInfo;

        internal RootTest root
        {
            get { return scheduler.RootFolder; }
            set { scheduler.RootFolder = value; }
        }

        internal GlobalStatus globalStatus 
        {
            get { return scheduler.GlobalStatus; }
        }

        internal RALNOZA.QsprShared.GlobalData.QTMData qtmData
        {
            get { return scheduler.QTMData; }
            set { scheduler.QTMData = value; }
        }

        internal TestTreeInfo TreeInfo
        {
            get { return treeInfo; }
            set { treeInfo = value; }
        }
        string treeFileName;

        String TEMP_DECOMPRESS_TREE_FILE_TEMPLATE_NAME = Application.UserAppDataPath + "\\tmp_DecompressTree_";
        private const String THISPC = "This PC";
        private const String TREE_FILE_EXTENSION = ".xtt";
        private const String COMPRESSED_TREE_FILE_EXTENSION = ".cxtt";
        
        public QSPRTestTree(String testTreeName, QSPRScheduler qsprScheduler)
        {
            FileStream fsIn = null;
            RALNOZA.QsprTestObjects.Registry.QTMRegistry tmpreg = null;
            try
            {
                if (!String.IsNullOrWhiteSpace(testTreeName))
                {
                    // existing tree. Load that
                    XmlSerializer ser;
                    ser = new XmlSerializer(typeof(SerializeComponents));

                    String sTreeFileName = testTreeName;

                    // The treeName is the name of the tree and not the whole filepath. we need to form the filename using the name of the tree.
                    // tree could be .cxtt in which case we want to decompress it first before reading.
                    if (testTreeName.ToLower().EndsWith(COMPRESSED_TREE_FILE_EXTENSION))
                    {
                        String decompressedFileName = GetDecompressedFileName(testTreeName);
                        FileCompressionUtility.DecompressFile(testTreeName, decompressedFileName);
                        sTreeFileName = decompressedFileName;
                    }

                    // For a .cxtt tree, sTreeFileName is the temporary decompressed copy under the
                    // user's app-data folder, not the file the caller named.
                    fsIn = new FileStream(sTreeFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (fsIn != null)
                    {
                        XmlReaderSettings readerSettings = new XmlReaderSettings();
                        readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                        readerSettings.XmlResolver = null;
                        // DTD processing is prohibited and no resolver is set, so the tree file
                        // cannot pull in external entities or documents.
                        currentTree = (SerializeComponents)ser.Deserialize(XmlReader.Create(fsIn, readerSettings));
                        fsIn.Close();

                        // The scheduler must be assigned before root is set, because root,
                        // globalStatus and qtmData all read and write through scheduler.
                        scheduler = qsprScheduler._scheduler;
                        root = currentTree.theRootTest;
                        root.Scheduler = scheduler;
                        // The failure-handling flags are stored on the tree but read at run time
                        // from GlobalStatus, so they are copied over on every load.
                        root.Scheduler.GlobalStatus.PauseOnTestFailure = root.RootProperties.PauseOnTestFailure;
                        root.Scheduler.GlobalStatus.StopOnFirstTestFailure = root.RootProperties.StopOnFirstTestFailure;
                        root.Scheduler.Env.GlobalVariable.SetGlobalVariable("TesterConfigFile", root.RootProperties.ConfigFileName);
                        // TreeFileName holds the name exactly as the caller passed it, so for a
                        // compressed tree it ends in .cxtt and not the temporary .xtt.
                        root.Scheduler.Env.GlobalVariable.SetGlobalVariable("TreeFileName", testTreeName);
                        root.Scheduler.Env.GlobalVariable.SetGlobalVariable("TreeStringID", root.RootProperties.TreeStringID);

                        treeInfo = currentTree.theTestTreeInfo;
                        // Deserialization does not fill in Parent links, so they are rebuilt here;
                        // DeleteNode and partial-name parameter matching rely on test.Parent.
                        InitializeParent(root);

                        treeFileName = testTreeName;

                        // The cast yields null if the stored registry is not a QTMRegistry, and
                        // the next line would then throw into the outer catch.
                        tmpreg = currentTree.theRegistry as RALNOZA.QsprTestObjects.Registry.QTMRegistry;
                        tmpreg.scheduler = scheduler;
                        tmpreg.CreateHastable();

                        if (qsprScheduler.QSPRPluginMgr != null)
                        {
                            // Plugin settings are optional for loading, so any failure here is
                            // swallowed and the tree still opens.
                            try
                            {
                                qsprScheduler.QSPRPluginMgr.LoadPluginSettingsFromTree(currentTree.thePlugInConfig);
                            }
                            catch (System.Exception)
                            {
                            }
                        }

                        // For previous versions of trees, global variables added would not exist in the new tree. This causes issues when running a loop.
                        foreach (GlobalVariable gv in currentTree.theTestTreeInfo.QGlobalVariables.QGlobalVariable)
                        {
                            string val = null;
                            if (!(scheduler.Env.GlobalVariable.GetGlobalVariable(gv.Name, out val)) || val == null)
                            {
                                scheduler.Env.GlobalVariable.SetGlobalVariable(gv.Name, "");
                            }
                        }
                        

                        // The temporary decompressed file is only removed on success; if anything
                        // above throws, the catch closes the stream but leaves the file behind.
                        if (testTreeName.ToLower().EndsWith(COMPRESSED_TREE_FILE_EXTENSION))
                        {
                            String decompressedFileName = GetDecompressedFileName(testTreeName);
                            File.Delete(decompressedFileName);
                        }
                    }
                }
                else
                {
                    // tree is null. so we start a new tree with a ROOT test.
                    scheduler = qsprScheduler._scheduler;
                    // A new tree is ROOT with one checked, expanded StartUp folder; AddTestXml
                    // later inserts under root.TestList[0], so this first child must be a folder.
                    root = new RootTest("ROOT");
                    root.Properties.CheckStateTest = CheckState.Checked;
                    root.Properties.Expanded = true;
                    root.Scheduler = qsprScheduler._scheduler;
                    root.Scheduler.GlobalStatus.PauseOnTestFailure = root.RootProperties.PauseOnTestFailure;
                    root.Scheduler.GlobalStatus.StopOnFirstTestFailure = root.RootProperties.StopOnFirstTestFailure;
                    root.Scheduler.Env.GlobalVariable.SetGlobalVariable("TesterConfigFile", root.RootProperties.ConfigFileName);
                    root.Scheduler.Env.GlobalVariable.SetGlobalVariable("TreeFileName", "");
                    root.Scheduler.Env.GlobalVariable.SetGlobalVariable("TreeStringID", root.RootProperties.TreeStringID);

                    FolderTest startUp = new FolderTest("StartUp");
                    startUp.Properties.CheckStateTest = CheckState.Checked;
                    startUp.Properties.Expanded = true;

                    root.Add(startUp);

                    treeInfo = new TestTreeInfo();
                    InitializeParent(root);

                    treeFileName = "";

                    tmpreg = new RALNOZA.QsprTestObjects.Registry.QTMRegistry();
                    tmpreg.scheduler = qsprScheduler._scheduler;
                    tmpreg.CreateHastable();

                }
                // Both branches share this tail, so the scheduler's status always points at the
                // tree just built or loaded.
                globalStatus.RootTest = root;
                // An unsaved tree gets an empty name here, which makes Save() fail until SaveAs
                // gives it a path.
                globalStatus.TreeName = root.RootProperties.TreeFileName = treeFileName;
                qtmData.theRegistry = tmpreg;
                // Each tree starts with a fresh scenario handler, so no loop state carries over
                // from a previous tree.
                qtmData.scenarioHandler = new RALNOZA.QsprTestObjects.Loops.ScenarioHandler();
            }
            catch (Exception e)
            {
                // The stream is closed before rethrowing because a load failure would otherwise
                // keep the tree file open.
                if (fsIn != null)
                {
                    fsIn.Close();
                }
                // Rethrowing with throw(e) resets the stack trace to this point.
                throw (e);
            }
        }
        /// <summary>
        /// Maps any compressed path to the same temporary file, e.g. "C:\\t\\Board.cxtt" becomes
        /// UserAppDataPath + "\\tmp_DecompressTree_Board.xtt"; two trees with the same base name
        /// share one temp file.
        /// </summary>
        private String GetDecompressedFileName(String compressedFileName)
        {
            String compressedFileWithoutExtensoin = System.IO.Path.GetFileNameWithoutExtension(compressedFileName);
            String decompressedFileName = compressedFileWithoutExtensoin + TREE_FILE_EXTENSION;

            return TEMP_DECOMPRESS_TREE_FILE_TEMPLATE_NAME + decompressedFileName;
        }

        #region ITestTree Members
         
        public string LastError
        {
            get { return lastError; }
        }

        /// <summary>
        /// Returns 1 or 0 instead of bool for COM callers; the flag is set by failing calls and
        /// nothing in this class clears it.
        /// </summary>
        public int ErrorsExist
        {
            get { return errorsExist ? 1 : 0; }
        }
        /// <summary>
        /// Run the tree
        /// </summary>
        public void RunTree()
        {
            RunTree(false);
        }

        /// <summary>
        /// Rerun the tree
        /// </summary>
        public void RerunFailed()
        {
            RunTree(false, true);
        }

        /// <summary>
        /// Only a tree whose last overall result was Failed can be rerun; running, not-run and
        /// passed states all return false.
        /// </summary>
        public bool CanRerun()
        {
            if (scheduler.GlobalStatus.GlobalTestResult == TestResult.Failed)
                return true;
            return false;
        }

        /// <summary>
        /// Runs the tree the specified test.
        /// </summary>
        /// <param name="testName">Name of the test to run.</param>
        public void RunTest(String testName)
        {
            if (root != null)
            {
                BaseTest test = root.FindTestFromTestName(testName);
                if (test != null)
                {
                    // The test is wrapped in a throwaway folder so the scheduler can run it alone
                    // without running its real parent folder.
                    FolderTest multiSelectTests = new FolderTest("MultipleSelect");
                    multiSelectTests.AddDummyTest(test);

                    // Runs on a worker thread and returns at once; no RunTreeDone event is raised
                    // for a single test.
                    Task.Factory.StartNew(() => scheduler.ScheduleTests(multiSelectTests, Scheduler.TestingType.SingleDummyParent));
                }
            }
        }
        
        /// <summary>
        /// Run the tree in interactive mode, the tree will stop at every test (that actually runs).
        /// </summary>
        public void RunTreeInteractive()
        {
            // The status is set before starting the run so the scheduler's first wait sees it
            // ready and runs the first test without an extra RunNextTest call.
            globalStatus.InteractiveStatus = GlobalStatus.ExecutionStatus.ReadyForRunningNextTest;
            RunTree(true);
        }

        ///<summary>
        ///<para>Gets the current state in which the tree is.</para> 
        ///<para>Available only when tree is running in interactive mode.</para>
        ///<para>Returning values from the function : </para>
        ///<para>0 – Test paused by the user.</para>
        ///<para>1 – Scenario executed.</para>
        ///<para>2 – Tree finished running.</para>
        ///<para>3 – Tree failed due to program failure.</para>
        ///<para>4 – Ready for running next test (Not for MBS tests)</para>
        ///<para>5 – Interactive test waiting for test result (Not for MBS tests)</para>
        ///</summary>
        /// <returns>Execution status.</returns>
        public int GetExecutionStatus()
        {
            return (int)globalStatus.InteractiveStatus;
        }

        /// <summary>
        /// <para>Gets the information on the current test under execution.</para>
        /// <para>Available only when tree is running in interactive mode and after RunNextTest() function has been exectuted.</para>
        /// <para>If no test is under executed or all the tests under tree are completed, it will return null.</para>
        /// </summary>
        /// <returns> TestNode object containing information on the current test under execution. Null if no tests are under executed.</returns>
        public TestInfo GetNextTestInfo()
        {
            TestInfo ti = null;
            // Returns null at once unless a test is executing.
            if (globalStatus.InteractiveStatus == GlobalStatus.ExecutionStatus.Executing)
            {
                CurrentTestInfo tmpInfo = globalStatus.NextTestInfo;

                // Polls every 30 ms until the scheduler publishes a test different from the one
                // last returned, so repeated calls never report the same test twice.
                while(tmpInfo == null || (currentTestInfo != null && currentTestInfo.ID == tmpInfo.ID))
                {
                    // Only once interactive mode has been switched off, when the run ends, does a
                    // Paused or Completed status end the wait; otherwise this loop keeps polling.
                    if(!globalStatus.IsInteractiveMode) //incase the tree finishes early.
                    {
                        if(globalStatus.InteractiveStatus == GlobalStatus.ExecutionStatus.Paused || 
                            globalStatus.InteractiveStatus == GlobalStatus.ExecutionStatus.Completed)
                        {
                            return null;
                        }
                    }

                    System.Threading.Thread.Sleep(30);
                    tmpInfo = globalStatus.NextTestInfo;
                }

                // Parameters comes through as null if the stored object is not a
                // ParameterCollection.
                ti = new TestInfo(tmpInfo.TestName, tmpInfo.RealName, tmpInfo.DLLName, tmpInfo.TestIndex, tmpInfo.Parameters as ParameterCollection);
                currentTestInfo = tmpInfo;
            }
            return ti;
        }

        /// <summary>
        /// This method will run the next test. This is available only when tree is running in interactive mode.
        /// </summary>
        /// <returns>Returns the status of the test that just ran on the test in Interactive mode. It provides for human intervention.</returns>
        public int RunNextTest()
        {
            // The external result is cleared first so a value from the previous SetNextTestResult
            // is not applied to this test.
            globalStatus.ExternalRunTestStatus = GlobalStatus.TestStatus.NotSet;
            globalStatus.InteractiveStatus = GlobalStatus.ExecutionStatus.ReadyForRunningNextTest;
            globalStatus.Pause = false;
            // Blocks the calling thread until the scheduler reports Executing, Completed or
            // Paused, and has no timeout.
            WaitForInteractiveTestCompleted();
            return (int)globalStatus.InternalRunTestStatus;
        }

        /// <summary>
        /// <para>Allows the user to set the result of side interactive code externally.</para>
        /// <para>Available only when the tree is running in interactive mode.</para>
        /// <para>Param Values: </para>
        /// <para>0 – NotExecuted (Use for cancelling external code and moving to next test)</para>
        /// <para>1 – Passed</para>
        /// <para>2 – Passed (Not used in current implementation)</para>
        /// <para>3 – Failed</para>
        /// </summary>
        /// <param name="status">Test result status.</param>
        public void SetNextTestResult(int status)
        {
            // Ignored when the run is paused or finished, since no test would be waiting for a
            // result.
            if (globalStatus.InteractiveStatus != GlobalStatus.ExecutionStatus.Paused &&
                globalStatus.InteractiveStatus != GlobalStatus.ExecutionStatus.Completed)
            {
                globalStatus.InteractiveStatus = GlobalStatus.ExecutionStatus.ReadyForRunningNextTest;
                // The int is cast unchecked, so a value outside the listed 0..3 still reaches the
                // scheduler.
                globalStatus.ExternalRunTestStatus = (GlobalStatus.TestStatus)status;
                globalStatus.Pause = false;
                WaitForInteractiveTestCompleted();
            }
        }

        /// <summary>
        /// Spins in 30 ms steps until the scheduler leaves ReadyForRunningNextTest, i.e. reaches
        /// Executing, Completed or Paused.
        /// </summary>
        private void WaitForInteractiveTestCompleted()
        {
            while (globalStatus.InteractiveStatus != GlobalStatus.ExecutionStatus.Executing && 
                (globalStatus.InteractiveStatus != GlobalStatus.ExecutionStatus.Completed && globalStatus.InteractiveStatus != GlobalStatus.ExecutionStatus.Paused))
            {
                System.Threading.Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Stop test. Can be used by interactive mode to stop test from another thread
        /// </summary>
        public void StopTest()
        {
            // Stop and Abort only raise flags for the scheduler to observe; both also mark the
            // whole tree failed at once, which makes CanRerun true.
            globalStatus.Stop = true;
            globalStatus.GlobalTestResult = TestResult.Failed;
            root.FolderProperties.Failed = true;
        }

        /// <summary>
        /// Abort test
        /// </summary>
        public void AbortTest()
        {
            globalStatus.Abort = true;
            globalStatus.GlobalTestResult = TestResult.Failed;
            root.FolderProperties.Failed = true;
        }

        /// <summary>
        /// Pauses the execution of the Tree.
        /// </summary>
        /// <returns>1 - A value of  “TRUE”  was returned if pause tree command is successful.</returns>
        public int PauseTree()
        {
            try
            {
                // Setting Pause is idempotent; the call reports 1 even if the tree was already
                // paused or not running.
                if (globalStatus.Pause == false)
                    globalStatus.Pause = true;
                return 1;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Resumes the execution of the tree that was previously paused.
        /// </summary>
        /// <returns>1 - A value of  “TRUE”  was returned if resume tree command is successful.</returns>
        public int ResumeTree()
        {
            try
            {
                if (globalStatus.Pause == true)
                    globalStatus.Pause = false;
                return 1;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Sets the values in different columns for scenarios in the specified loop
        /// </summary>
        /// <param name="folderName">Name of the loop.</param>
        /// <param name="rowID">Row number into which the values are to be added. This is row number, starting from 1, in the QSPR GUI loop setup window.</param>
        /// <param name="values">Array of values that would be set for the know specified in the function</param>
        /// <param name="valueCount">Number of values in the values array.</param>
        public void SetLoopValuesByRow(String folderName, int rowID, String[] values, int valueCount)
        {
            // Every folder with this name is changed, not just the first match.
            List<FolderTest> folders = root.GetAllFolderTests(folderName);

            foreach (FolderTest folder in folders)
            {
                ArrayList arrLoopConditions = folder.Properties.Scenarios.LoopConditions;

                // All per-row lists are padded to rowID so that row rowID-1 exists; e.g. rowID 5
                // on 3 rows adds two enabled, empty rows.
                while (folder.Properties.Scenarios.ConditionCheck.Count < rowID)
                {
                    folder.Properties.Scenarios.ConditionCheck.Add(true);
                }
                while (folder.Properties.Scenarios.Descriptions.Count < rowID)
                {
                    folder.Properties.Scenarios.Descriptions.Add("");
                }
                while (folder.Properties.Scenarios.DontRunCondition.Count < rowID)
                {
                    folder.Properties.Scenarios.DontRunCondition.Add("");
                }

                // Values are matched to loops by position: values[0] goes to the first loop
                // condition, values[1] to the second, and so on.
                if (arrLoopConditions.Count > 0)
                {
                    for (int count = 0; count < arrLoopConditions.Count; count++)
                    {
                        LoopCondition loop = (LoopCondition)arrLoopConditions[count];

                        while (loop.LoopValues.Count < rowID)
                        {
                            loop.LoopValues.Add("");
                        }

                        // Loops beyond valueCount keep their existing value for the row, or the
                        // padded "" if the row is new.
                        if (valueCount > count)
                        {
                            loop.LoopValues[rowID - 1] = values[count];
                        }

                        // OriginalValue is rebuilt from the list after each edit so it stays in
                        // step with LoopValues.
                        loop.OriginalValue = loop.LoopValuesAsString;
                    }
                }
                // Writing a row always also selects it for running.
                folder.Properties.Scenarios.ConditionCheck[rowID - 1] = true;
            }
        }

        /// <summary>
        /// Deletes the loop values of all loops in the specified folder of the tree
        /// </summary>
        /// <param name="folderName">Name of the loop.</param>
        /// <param name="rowID">Row number into which the values are to be added. This is row number, starting from 1, in the QSPR GUI loop setup window.</param>
        public void DeleteLoopRow(String folderName, int rowID)
        {
            List<FolderTest> folders = root.GetAllFolderTests(folderName);

            foreach (FolderTest folder in folders)
            {
                ArrayList arrLoopConditions = folder.Properties.Scenarios.LoopConditions;

                // rowID is 1-based; a row that is out of range throws, and the per-row lists are
                // removed before loop values, so the folder may be left half-updated.
                folder.Properties.Scenarios.ConditionCheck.RemoveAt(rowID - 1);
                folder.Properties.Scenarios.Descriptions.RemoveAt(rowID - 1);
                folder.Properties.Scenarios.DontRunCondition.RemoveAt(rowID - 1);

                foreach (LoopCondition loop in arrLoopConditions)
                {
                    // Loop conditions shorter than rowID are skipped rather than throwing.
                    if (loop.LoopValues.Count >= rowID)
                    {
                        loop.LoopValues.RemoveAt(rowID - 1);
                    }

                    loop.OriginalValue = loop.LoopValuesAsString;
                }
            }
        }

        /// <summary>
        /// Deletes the loop values of all loops in the specified folder of the tree
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <param name="loopname">The loopname.</param>
        public void DeleteLoopName(String folderName, String loopname)
        {
            List<FolderTest> folders = root.GetAllFolderTests(folderName);

            foreach (FolderTest folder in folders)
            {
                // A folder whose loops do not include this name is left unchanged apart from the
                // empty check below.
                LoopCondition loop = GetLoopConditionByName(folder, loopname);
                if (loop != null)
                {
                    folder.Properties.Scenarios.LoopConditions.Remove(loop);
                }

                // scenarios should be nulled if no more loop conditions exist.
                if (folder.Properties.Scenarios.LoopConditions.Count == 0)
                {
                    folder.Properties.Scenarios = null;
                }
            }
        }

        public QSPRTestNode GetTestNode(string testName)
        {
            QSPRTestNode testNode = null;

            // root test is the test we are looking for
            if (testName == "")
            {
                testNode = new QSPRTestNode();
                testNode.TestIndex = root.Index;
                testNode.TestTree = this;
            }
            else
            {
                BaseTest test = root.FindTestFromTestName(testName);
                if (test != null)
                {
                    testNode = new QSPRTestNode();
                    testNode.TestIndex = test.Index;
                    testNode.TestTree = this;
                }
            }

            // Null when no test has the given name.
            return testNode;
        }


        public int AddDotNetDll(string dllPath)
        {
            if (string.IsNullOrEmpty(dllPath))
            {
                lastCallInfo = "AddDotNetDll called with invalid dllPath";
                lastError = "AddDotNetDll failed, dllPath is not valid";
                errorsExist = true;

                return 0;
            }

            lastCallInfo = "AddDotNetDll(" + dllPath + ")";
            // Returns 1 or 0 for COM callers; the detailed cause is left in LastError by
            // AddTestContainer.
            if (AddTestContainer(dllPath, QTMTestTypes.DotNetType))
                return 1;

            lastError = "AddDotNetDll failed";
            errorsExist = true;
            return 0;
        }

        public int DeleteTest(String TestName)
        {
            lastCallInfo = "DeleteTest(" + TestName + ")";

            // DeleteTestNode removes every test with this name, not only the first.
            if (!DeleteTestNode(TestName))
            {
                lastError = "Failed to delete the test: " + TestName;
                errorsExist = true;
                return 0;
            }

            return 1;
        }

        public int Save()
        {
            lastCallInfo = "Save()";
            // An empty path saves to the current file name, which fails for a tree that has never
            // been saved.
            if (SaveTree("") == 1)
                return 1;

            lastError = "Save file failed";
            errorsExist = true;
            return 0;
        }

        public int SaveAs(string treeFilePath)
        {
            if (string.IsNullOrEmpty(treeFilePath))
            {
                lastCallInfo = "SaveAs called with invalid treeFilePath";
                lastError = "SaveAs failed, the treeFilePath is not valid";
                errorsExist = true; 

                return 0;
            }
            
            lastCallInfo = "SaveAs(" + treeFilePath + ")";
            if (SaveTree(treeFilePath) == 1)
                return 1;
            
            lastError = "SaveAs failed";
            errorsExist = true;
            return 0;
        }

        public int SaveAsQSPRFormat(String treeFilePath)
        {
            if (string.IsNullOrEmpty(treeFilePath))
            {
                lastCallInfo = "SaveAsQSPRFormat called with invalid treefilePath";
                lastError = "SaveAsQSPRFormat called with invalid treefilePath";
                errorsExist = true;
                
                return 0;
            }

            lastCallInfo = "SaveAsQSPRFormat(" + treeFilePath + ")";
            // Same save path as SaveAs; the .xtt or .cxtt extension decides the format.
            if (SaveTree(treeFilePath) == 0)
            {
                lastError = "Failed to save file in QSPR format";
                errorsExist = true;
                return 0;
            }

            return 1;
        }

        public void SelectLoopRowWithValue(String folderName, String loopname, String loopValue, bool set = true)
        {
            List<FolderTest> folders = root.GetAllFolderTests(folderName);

            foreach (FolderTest folder in folders)
            {
                // Only the first loop with this name is searched, and only the first row holding
                // loopValue is changed.
                int valueIndex = GetLoopValueIndex(folder, loopname, loopValue);
                if (valueIndex >= 0)
                {
                    folder.Properties.Scenarios.ConditionCheck[valueIndex] = set; 
                }
            }
        }

        public void SelectLoopRows(String folderName, bool set, int startRowId, int endRowId = -1)
        {
            List<FolderTest> folders = root.GetAllFolderTests(folderName);

            foreach (FolderTest folder in folders)
            {
                // endRowId -1 means through the last row; both bounds are 1-based and inclusive,
                // e.g. 2..4 changes indexes 1, 2 and 3.
                int endRow = endRowId;
                if (endRow == -1)
                {
                    endRow = folder.FolderProperties.Scenarios.ConditionCheck.Count;
                }
                
                for (int count = startRowId; count <= endRow; count++)
                {
                    folder.Properties.Scenarios.ConditionCheck[count - 1] = set;
                }
            }
        }

        public void SetParameterValue(string paramname, string paramvalue, String testname = "", bool isPartialName = false)
        {
            // Starts from every test that has the parameter and drops those that fail the name
            // filter; an empty testname changes them all.
            List<BaseTest> allTestsContainingParams = root.FindAllTestWithParameter(paramname);

            List<BaseTest> testsToRemove = new List<BaseTest>();
            if (!String.IsNullOrWhiteSpace(testname))
            {
                foreach (BaseTest test in allTestsContainingParams)
                {
                    if (isPartialName)
                    {
                        // A name with '|' is a path, e.g. "A|B|Test": the parent path must end
                        // with "A|B" and the test name must contain "Test".
                        if (TestNameContainsPath(testname))
                        {
                            // A partial path ending in '|' gives no test part, so no test is
                            // filtered out and all tests with the parameter are changed.
                            if (!testname.EndsWith("|"))
                            {
                                String parentFullPath = testname.Substring(0, testname.LastIndexOf('|'));
                                String testNameToSearch = testname.Substring(testname.LastIndexOf('|') + 1);
                                String fullLocationOfTest = test.Parent.UniqueTestPathWithoutIndex;

                                if (!(fullLocationOfTest.EndsWith(parentFullPath) && test.Properties.TestName.Contains(testNameToSearch)))
                                {
                                    testsToRemove.Add(test);
                                }
                            }
                        }
                        else
                        {
                            if (!test.Properties.TestName.Contains(testname))
                            {
                                testsToRemove.Add(test);
                            }
                        }
                    }
                    else
                    {
                        // For an exact match a path name must match the end of the test's full
                        // path; a plain name must equal the test name.
                        if (TestNameContainsPath(testname))
                        {
                            if (!test.UniqueTestPathWithoutIndex.EndsWith(testname))
                            {
                                testsToRemove.Add(test);
                            }
                        }
                        else
                        {
                            if (test.Properties.TestName != testname)
                            {
                                testsToRemove.Add(test);
                            }
                        }
                    }
                }
            }

            foreach (BaseTest test in testsToRemove)
            {
                allTestsContainingParams.Remove(test);
            }
            foreach (BaseTest test in allTestsContainingParams)
            {
                // The trailing 0 and "-1" arguments are passed unchanged to SetParamValue.
                test.Properties.Parameters.SetParamValue(paramname, paramvalue, 0, "-1");
            }
        }

        public void GetParameterValue(string testName, string paramName, out string paramValue)
        {
            // paramValue stays null if the test is not found.
            paramValue = null;
            BaseTest test = root.FindTestFromTestName(testName);

            if (test != null)
            {
                paramValue = test.Properties.Parameters.GetParamValue(paramName);
            }
        }

        public void SelectTestToRun(string testName, bool selectedToRun = true)
        {
            BaseTest test = root.FindTestFromTestName(testName);
            if (test == null)
            {
                // Unlike most calls here, a missing test throws rather than setting LastError.
                throw new Exception("Test not found " + testName);
            }
            
            test.Properties.CheckStateTest = selectedToRun ? CheckState.Checked : CheckState.Unchecked;
        }

        public void SelectTestFromFolderToRun(string folderName, string testName, bool selectedToRun = true)
        {
            BaseTest folderTest = root.FindTestFromTestName(folderName);
            if (folderTest == null || !(folderTest is FolderTest))
            {
                throw new Exception("Folder not found " + folderName);
            }
            // Every test with this name anywhere below the folder is changed, including in nested
            // folders.
            SelectTestFromFolderToRun(folderTest as FolderTest, testName, selectedToRun);
        }

        public void GetAllFolderTests(string folderName, out string[] tests, out int testCount)
        {
            List<string> allTests = new List<string>();

            BaseTest baseTest = root.FindTestFromTestName(folderName);
            if (baseTest is FolderTest)
            {
                // A null name to GetAllFolderTests returns all folders below, which are the only
                // names reported here.
                List<FolderTest> folderTests = (baseTest as FolderTest).GetAllFolderTests(null);
                foreach (BaseTest test in folderTests)
                {
                    allTests.Add(test.Properties.TestName);
                }
            }

            // An unknown or non-folder name gives an empty array and a count of 0.
            tests = allTests.ToArray();
            testCount = allTests.Count;
        }

        public void GetAllChildTests(string folderName, out string[] tests, out int testCount)
        {
            List<string> allTests = new List<string>();
            ArrayList allTestsInstance = new ArrayList();
            ArrayList allTestsConditions = new ArrayList();

            BaseTest baseTest = root.FindTestFromTestName(folderName);
            if (baseTest is FolderTest)
            {
                FolderTest ft = baseTest as FolderTest;
                foreach (BaseTest test in ft.TestList)
                {
                    allTests.Add(test.Properties.TestName);
                }
            }
            else
            {
                // If no test has this name, baseTest is null and this line throws.
                allTests.Add(baseTest.Properties.TestName);
            }

            tests = allTests.ToArray();
            testCount = allTests.Count;
        }

        public int GetLoopRowCount(String folderName)
        {
            FolderTest folder = GetFolder(folderName);
            // The row count is read from the first loop condition only; other loops may have more
            // or fewer values.
            if (folder.FolderProperties.Scenarios.Count > 0 && folder.FolderProperties.Scenarios.LoopConditions.Count > 0)
            {
                LoopCondition condition = folder.FolderProperties.Scenarios.LoopConditions[0] as LoopCondition;
                return condition.LoopValues.Count;
            }

            return 0;
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Save the tree at a path
        /// </summary>
        /// <param name="treename">path to the tree to be saved</param>
        /// <returns>1 success; 0 fail</returns>
        public int SaveTree(String treename = "")
        {
            // An empty name reuses the tree's current file; any other name becomes the file used
            // by later saves, even if this save fails.
            if (treename == "")
            {
                if (!String.IsNullOrWhiteSpace(treeFileName))
                {
                    treename = treeFileName;
                }
                else
                {
                    // tree name is not specified. return error.
                    lastError = "Empty filename specified for tree that has no name yet.";
                    errorsExist = true;
                    return 0;
                }
            }
            else
            {
                //set the tree file name again incase user changed the location.
                treeFileName = treename;
            }

            String treeToSaveAs = treename;
            bool saveAsCompressed = false;
            // A compressed tree is first written as plain XML to the temporary file, then
            // compressed to the name given.
            if (treename.ToLower().EndsWith(COMPRESSED_TREE_FILE_EXTENSION))
            {
                treeToSaveAs = GetDecompressedFileName(treeToSaveAs);
                saveAsCompressed = true;
            }

            // The writer is created outside the try, so a bad path throws to the caller instead of
            // returning 0.
            StreamWriter sw = new StreamWriter(treeToSaveAs);
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(SerializeComponents));
                currentTree = new SerializeComponents();
                // The registry is taken live from the scheduler, so containers added since loading
                // are saved with the tree.
                currentTree.theRegistry = scheduler.Registry;

                // let every one know we are saving the tree.
                scheduler.GlobalStatus.SavingTree = true;

                // force the numTest = -1 to be numTest = 0 which means that all tests will be run. this was to properly save to tree files.
                root.GetSetNumberOfTests();

                // TreeInfo is rebuilt empty, so include and exclude lists and global variables
                // loaded with the tree are not written back.
                currentTree.theRootTest = root;
                TreeInfo = new TestTreeInfo();
                // Intialize all arraylists
                TreeInfo.GlobalExcludeList = new ArrayList();
                TreeInfo.GlobalIncludeList = new ArrayList();
                TreeInfo.QGlobalVariables = new GlobalVariables();
                // 2012/07/16:        (12.718/12.721.2.0) intial version
                // 2012/07/23:        (12.723) changed registry to new version which nicely includes plugins.
                // 2012/09/21 (12.735) changed Burnave and ShmooPlot so they doesn't store data in QSPR tree
                // this means that all trees from 12.735 and above will need to be compatible with this change 
                // and trees prior to 12.735 need to be "set" compatible in order to use loops and shmoos. 
                TreeInfo.TestTreeVersion = 13.0;

                currentTree.theTestTreeInfo = TreeInfo;

                ser.Serialize(sw, currentTree);

                if (saveAsCompressed)
                {
                    if (sw != null)
                    {
                        // The writer must be closed before compressing so the temporary file is
                        // fully flushed and not locked.
                        sw.Close();
                        sw = null;
                    }
                    QsprMiscShared.Utilities.FileCompressionUtility.CompressFile(treeToSaveAs, treename);
                }
                // let every one know saving tree is complete
                scheduler.GlobalStatus.SavingTree = false;

            }
            catch (System.Exception)
            {
                // If serialization fails, SavingTree is left true, because it is only cleared on
                // the success path.
                return 0;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
            return 1;
        }

        /// <summary>
        /// Sets the default folder insert position. Does not affect the insert position of tests in the tree.
        /// </summary>
        /// <param name="insertPosition">Position at which the new folder will be inserted defaults to 1 if unknown (First)</param>
        /// <returns>1 If function succeeds; else 0. </returns>
        public int SetFolderPosition(int insertPosition)
        {
            lastCallInfo = "SetFolderPosition(" + insertPosition + ")";
            bool success = true;
            // Only 0 (Beginning) and 1 (End) are accepted; any other value keeps the current
            // position and returns 0.
            if (insertPosition == 0)
                FolderInsertPosition = Position.Beginning;
            else if (insertPosition == 1)
                FolderInsertPosition = Position.End;
            else
                success = false;

            if (!success)
            {
                lastError = "Failed to set folder position. Setting default position to First";
                errorsExist = true;
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Takes the specified xml file which has test node info in its own format and populates the tree with the test.
        /// </summary>
        /// <param name="name">Name of the parent folder for this test or container.</param>
        /// <param name="testXmlFile">XML File containing the test node info.</param>
        /// <returns>1 If function succeeds; else 0. </returns>
        public int AddTestXml(string name, string testXmlFile)
        {
            lastCallInfo = "AddTestXml(" + name + ", " + testXmlFile + ")";
            if (string.IsNullOrWhiteSpace(testXmlFile))
            {
                lastError = "Failed to add test xml. Invalid xml file path given.";
                errorsExist = true;
                return 0;
            }

            if (!System.IO.File.Exists(testXmlFile))
            {
                lastError = "Failed to add test xml. Xml file given does not exist.";
                errorsExist = true;
                return 0;
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                lastError = "Failed to add test xml. Invalid name given.";
                errorsExist = true;
                return 0;
            }

            try
            {
                XElement doc;
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                // The test XML is read with DTDs prohibited and no resolver, as for tree files.
                using (XmlReader reader = XmlReader.Create(testXmlFile, readerSettings))
                {
                    doc = System.Xml.Linq.XElement.Load(reader);
                }

                // first get all containers specified in the test xml and load them.
                XElement TestNode = doc.Element("Test");
                // A file with no TestContainers element makes containers null and the next line
                // throws into the catch, which returns 0.
                XElement containers = doc.Element("TestContainers");
                IEnumerable<XNode> containerNodes = containers.Nodes();

                foreach (XNode containerNode in containerNodes)
                {
                    if(containerNode is XComment)
                        continue;

                    string containerType = (containerNode as XElement).Attribute("Type").Value;
                    string containerDataStr = (containerNode as XElement).Value;
                    // Container paths in the file are relative to the XML file's folder and are
                    // resolved to absolute paths.
                    string absoluteAssemblyPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(testXmlFile), containerDataStr));

                    // Unknown container types are skipped silently, but a missing file stops the
                    // whole import, with containers already added left in place.
                    if (System.IO.File.Exists(absoluteAssemblyPath))
                    {
                        switch (containerType)
                        {
                            case ("DotNet"):
                                {
                                    AddContainer(QTMTestTypes.DotNetType, absoluteAssemblyPath);
                                }
                                break;
                            case ("SUITE"):
                                {
                                    AddContainer(QTMTestTypes.SuiteType, absoluteAssemblyPath);
                                }
                                break;
                            case ("Script"):
                                {
                                    AddContainer(QTMTestTypes.ScriptType, absoluteAssemblyPath);
                                }
                                break;
                            case ("LabVIEW"):
                                {
                                    AddContainer(QTMTestTypes.LabVIEWType, absoluteAssemblyPath);
                                }
                                break;
                        }
                    }
                    else
                    {
                        lastError = "Failed to add test container, file does not exist: " + absoluteAssemblyPath;
                        errorsExist = true;
                        return 0;
                    }
                }
            

                // if all tests added successfully lets now create the test that was specified in the Test node.
                string testXml = TestNode.FirstNode.ToString();
                System.Xml.Serialization.XmlSerializer deserializerForTest;

                // The test type is taken from the first element's name, so the first node inside
                // Test must be the test element and not a comment.
                if (testXml.StartsWith("<FolderTest"))
                {
                    deserializerForTest = new System.Xml.Serialization.XmlSerializer(typeof(FolderTest));
                }
                else if (testXml.StartsWith("<DotNetTest"))
                {
                    deserializerForTest = new System.Xml.Serialization.XmlSerializer(typeof(DotNetTest));
                }
                else if (testXml.StartsWith("<TestCaseTest"))
                {
                    deserializerForTest = new System.Xml.Serialization.XmlSerializer(typeof(TestCaseTest));
                }
                else if (testXml.StartsWith("<HiveTest"))
                {
                    deserializerForTest = new System.Xml.Serialization.XmlSerializer(typeof(HiveTest));
                }
                else if (testXml.StartsWith("<ScriptTest"))
                {
                    deserializerForTest = new System.Xml.Serialization.XmlSerializer(typeof(ScriptTest));
                }
                else if (testXml.StartsWith("<LabVIEWTest"))
                {
                    deserializerForTest = new System.Xml.Serialization.XmlSerializer(typeof(LabVIEWTest));
                }
                else
                {
                    lastError = "Failed to read test xml. Invalid test type specified.";
                    errorsExist = true;
                    return 0;
                }

                // if we reached here we have a valid test. now we just create the test from the spec provided. 
                // this also includes children of the test too.
                BaseTest test = null;
                using (StringReader str = new StringReader(testXml))
                {
                    test = (BaseTest)deserializerForTest.Deserialize(str);
                }

                if (test == null)
                {
                    lastError = "Failed to read test xml. Invalid test object specified.";
                    errorsExist = true;
                    return 0;
                }

                // test spec loaded set new indexes. as these indexes confuse the scheduler as it searches the test using index.
                UpdateTestIndex(test);

                // add the spec to the tree.
                FolderTest parent = root.TestList[0] as FolderTest;

                // A folder already named after the target is added as is; anything else is wrapped
                // in a new folder of that name that copies the test's TreeMustRun.
                if (!(test is FolderTest) || (test as FolderTest).FolderProperties.TestName != name )
                {
                    // if only single test is given then we need to create a folder for that test to be run under and add that single test into that folder.
                    FolderTest dummyParent = new FolderTest(name);
                    parent.Add(dummyParent);
                    parent = dummyParent;
                    parent.Properties.TreeMustRun = test.Properties.TreeMustRun;
                }

                parent.TestList.Add(test);
                InitializeParent(root);
            }
            catch (System.Exception excep)
            {
                lastError = excep.ToString();
                errorsExist = true;
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Paths are compared case-insensitively with surrounding backslashes ignored, so
        /// "C:\\Tests\\" and "c:\\tests" count as the same; the path is stored as given.
        /// </summary>
        public int AddSearchPath(string path)
        {
            int indexFound = -1;
            for (int i = 0; i < qtmData.WConfig.DLLPaths.Count; ++i )
            {
                string trimmedPath = path.Trim('\\');
                if(string.Compare(trimmedPath, qtmData.WConfig.DLLPaths[i].Trim('\\'), true) == 0)
                {
                    indexFound = i;
                    break;
                }
            }

            if(indexFound == -1)
                qtmData.WConfig.DLLPaths.Add(path);
            
            return 1;
        }

        public int RemoveSearchPath(string path)
        {
            for (int i = 0; i < qtmData.WConfig.DLLPaths.Count; ++i)
            {
                string trimmedPath = path.Trim('\\');
                // After a RemoveAt the loop still steps i forward, so an adjacent matching entry
                // is skipped; a single call may leave duplicates behind.
                if (string.Compare(trimmedPath, qtmData.WConfig.DLLPaths[i].Trim('\\'), true) == 0)
                {
                    qtmData.WConfig.DLLPaths.RemoveAt(i);
                }
            }

            return 1;
        }

        public int RemoveAllSearchPaths()
        {
            qtmData.WConfig.DLLPaths.Clear();
            return 1;
        }

        public int EnableSearchPaths(int enable)
        {
            if (enable == 0)
                qtmData.WConfig.UseDllSearch = false;
            else
                qtmData.WConfig.UseDllSearch = true;

            return 1;
        }

        private void UpdateTestIndex(BaseTest test)
        {
            string index = Guid.NewGuid().ToString();
            test.Index = index;
            test.OriginalIndex = index;

            // Both TestCaseTest and FolderTest hold children, and each child in the subtree gets a
            // new index.
            if (test is TestCaseTest)
            {
                TestCaseTest tc = test as TestCaseTest;
                foreach (BaseTest child in tc.TestList)
                {
                    UpdateTestIndex(child);
                }
            }
            else if (test is FolderTest)
            {
                FolderTest folder = test as FolderTest;
                foreach (BaseTest child in folder.TestList)
                {
                    UpdateTestIndex(child);
                }
            }
        }

        private bool TestNameContainsPath(String testName)
        {
            if (testName.Contains("|"))
            {
                return true;
            }
            return false;
        }

        private void RunTree(bool interactiveMode, bool rerun = false)
        {
            if (root != null)
            {
                // getting serial number from the global variables.
                string sn = "";
                // A missing or blank SN is replaced with "Auto" and stored back, so the run and
                // LastUsedSerialNumber always have a value.
                scheduler.Env.GlobalVariable.GetGlobalVariable("SN", out sn);
                if (string.IsNullOrWhiteSpace(sn))
                {
                    scheduler.Env.GlobalVariable.SetGlobalVariable("SN", "Auto");
                    sn = "Auto";
                }
                scheduler.QTMData.WConfig.LastUsedSerialNumber = sn; 
                
                Task.Factory.StartNew(() =>
                    {
                        // Interactive mode is set on the worker thread before scheduling and
                        // cleared after RunTreeDone, so polling callers see it for the whole run.
                        scheduler.GlobalStatus.IsInteractiveMode = interactiveMode;
                        bool success = scheduler.ScheduleTests((FolderTest)root, Scheduler.TestingType.Normal, rerun);
                        if (RunTreeDone != null)
                        {
                            // RunTreeDone is raised on the worker thread, not the caller's thread.
                            RunTreeDone(success);
                        }
                        scheduler.GlobalStatus.IsInteractiveMode = false;
                    });
            }
        }

        private void InitializeParent(FolderTest folderTest)
        {
            foreach (BaseTest test in folderTest.TestList)
            {
                test.Parent = folderTest;
                if (test is FolderTest)
                {
                    InitializeParent((FolderTest)test);
                }
            }
        }

        private LoopCondition GetLoopConditionByName(FolderTest folder, String loopName)
        {
            // Callers must only pass folders that have Scenarios; a folder with none throws here.
            ArrayList conditions = folder.Properties.Scenarios.LoopConditions;
            foreach (LoopCondition loopCondition in conditions)
            {
                if (loopCondition.LoopName == loopName)
                {
                    return loopCondition;
                }
            }
            return null;
        }

        private int GetLoopValueIndex(FolderTest folder, String loopName, String loopValue)
        {
            ArrayList conditions = folder.Properties.Scenarios.LoopConditions;
            foreach (LoopCondition loopCondition in conditions)
            {
                if (loopCondition.LoopName == loopName)
                {
                    // Only the first loop with this name is searched; -1 means the value or the
                    // loop was not found.
                    return loopCondition.LoopValues.IndexOf(loopValue);
                }
            }
            return -1;
        }

        private FolderTest GetFolder(String folderName)
        {
            BaseTest folderTest = root.FindTestFromTestName(folderName);
            if (folderTest == null || !(folderTest is FolderTest))
            {
                throw new Exception("Folder not found " + folderName);
            }

            return folderTest as FolderTest;
        }

        private void SelectTestFromFolderToRun(FolderTest folderTest, String testName, bool selectedToRun = true)
        {
            foreach (BaseTest test in folderTest.TestList)
            {
                if (test.Properties.TestName == testName)
                {
                    test.Properties.CheckStateTest = selectedToRun ? CheckState.Checked : CheckState.Unchecked;
                }

                if (test is FolderTest)
                {
                    SelectTestFromFolderToRun((FolderTest)test, testName, selectedToRun);
                }
            }
        }

        private bool DeleteTestNode(string testName)
        {
            try
            {
                if (!String.IsNullOrEmpty(testName))
                {
                    bool success = false;
                    // The search starts again from root after each delete until no test with the
                    // name is left; false if none was found at all.
                    for (BaseTest current = root.FindTestFromTestName(testName); current != null; current = root.FindTestFromTestName(testName))
                    {
                        success = true;
                        if (!DeleteNode(current))
                        {
                            return false;
                        }
                    }
                    return success;
                }
            }
            catch (System.Exception e)
            {
                lastError = "DeleteTest failed, " + e.ToString();
                errorsExist = true;
            }
            return false;
        }

        private bool DeleteNode(BaseTest nodeToDelete)
        {
            try
            {
                // ROOT cannot be deleted, and neither can a node in an active link.
                if (nodeToDelete == root)
                {
                    lastError = "Root node can not be deleted";
                    errorsExist = true;
                    return false;
                }

                if (nodeToDelete.Properties.LinkNode == true && nodeToDelete.Properties.IsLinkActive == true)
                {
                    lastError = "Linked nodes cannot be modified.";
                    errorsExist = true;
                    return false;
                }

                FolderTest parent = nodeToDelete.Parent;

                parent.TestList.Remove(nodeToDelete);
                scheduler.GlobalStatus.RegistrationStatus.TreeNodeDeleted = true;

                // A folder left empty is unchecked so it is not selected to run with nothing in
                // it.
                if (parent.TestList.Count == 0)
                    parent.Properties.CheckStateTest = CheckState.Unchecked;

                return true;
            }
            catch (System.Exception e)
            {
                lastError = "Delete Node failed with exception: " + e.ToString();
                errorsExist = true;
            }

            return false;
        }

        private bool AddTestContainer(String filePath, QTMTestTypes testType)
        {
		try
            {
                // The registry must already have at least one target, since containers are added
                // to the "This PC" target.
                if (((QTMRegistry)scheduler.QTMData.theRegistry).Targets.Count > 0)
                {
                    if (!System.IO.File.Exists(filePath))
                    {
                        lastError = "Failed to add test container. The path doesn't exist: " + filePath;
                        return false;
                    }
                    if (this.AddContainer(testType, filePath))
                        return true;

                    lastError = "Failed to add test container " + filePath;
                    return false;
                }
                else
                {
                    lastError = "Failed to add test container, no targets exist in the tree registry";
                    return false;
                }
            }
            catch (Exception err)
            {
                lastError = "Failed to add test container: " + System.Environment.NewLine + err.ToString();
                return false;
            }
        }

        private bool AddContainer(QTMTestTypes testType, String containerName)
        {
            QTMRegistry qtmRegistry = ((QTMRegistry)scheduler.QTMData.theRegistry);
            // The indexer returns null if there is no "This PC" target; the later use then throws
            // and AddContainer returns false.
            QTMTarget thisPC = qtmRegistry.Targets[THISPC] as QTMTarget;

            try
            {
                String oldName = "";
                //See if the container exists, given the old name of the container we can find the new full path Name store it in oldName. newName is the new name
                if (TestContainerExists(thisPC, containerName, out oldName))
                {
                    string containerTypeString = QTMTestContainer.GetContainerStringName(testType);
                    QTMTestContainer oldContainer = thisPC.GetContainer(oldName);

                    // A loaded DotNet container cannot be replaced while the program runs; other
                    // types are unloaded, removed and added again from the new path.
                    if (oldContainer.Loaded && oldContainer.ContainerType == QTMTestTypes.DotNetType)
                    {
                        lastError = containerTypeString + " is already present!\nDotNet DLLs cannot be unloaded and replaced. To replace the DLL, close and reopen the application.";
                        return false;
                    }
                    else
                    {
                        if (oldContainer.Loaded)
                        {
                            UnloadContainer(oldContainer);
                        }

                        //oldcontainer stores the old container to unload it
                        QTMTestContainer tmpContainer = oldContainer;
                        //remove the old container from the target node. We have stored the old container in oldContainer
                        thisPC.DeleteTestContainer(oldName);
                        //Create new container using newName.
                        thisPC.AddTestContainer(containerName, testType);

                        tmpContainer = thisPC.GetContainer(containerName);
                        // The key is the target name followed by the container path, the same form
                        // AddDLLToTarget uses.
                        tmpContainer.Key = thisPC.Name + containerName;

                        //Load new container
                        LoadContainer(tmpContainer, true);
                        //Show & highlight the new container that we added. Also colorize it
                        scheduler.GlobalStatus.RegistrationStatus.RegistryChanged = true;
                    }
                }
                else
                {
                    //Container does not exist add container to the target and registry.
                    AddDLLToTarget(testType, containerName, thisPC);
                }
                return true;
            }
            catch (System.Exception excep)
            {
                lastError = "AddContainer failed with exception: " + excep.ToString();
                return false;
            }
        }

        private bool TestContainerExists(QTMTarget target, String newName, out String oldName)
        {
            oldName = "";
            try
            {            
                FileInfo requestedFileInfo = new FileInfo(newName);

                foreach (QTMTestContainer oldContainer in target.HashContainers.Values)
                {
                    FileInfo usedFileInfo = new FileInfo(oldContainer.Name);

                    // Backup solution to fix import crash situation: Reloaded tree with test will keep the test within container also trying to register - results in crash.
                    // Base | QSPR01 | Reload | DllA - Loaded from tree - BT
                    // Modified Tree - Add dll register -> crash, no compare on version number but works as expected if the file is unloaded in between.
                    if (requestedFileInfo.Name.Trim().ToUpper() == usedFileInfo.Name.Trim().ToUpper())
                    {
                        oldName = oldContainer.Name;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // do nothing. just dont compare if exception was thrown.
            }

            return false;
        }

        internal void LoadContainer(QTMTestContainer containerNode, bool newContainer)
        {
            try
            {

                ((QTMRegistry)scheduler.QTMData.theRegistry).LoadContainer(containerNode, newContainer);
                
                // DotNet containers are marked as not unloadable, matching the rule in
                // AddContainer.
                containerNode.UserInterfaceProperties.UnloadSupported = containerNode.ContainerType == QTMTestTypes.DotNetType ? false : true;
            }
            catch (Exception excep)
            {
                lastError = "LoadContainer failed with exception: " + excep.ToString();
            }
        }

        internal void UnloadContainer(QTMTestContainer containerNode)
        {
            try
            {
                QTMTestContainer s_containerNode = containerNode;
                try
                {
                    QTMTarget s_targetNode = ((QTMRegistry)scheduler.QTMData.theRegistry).GetTarget(s_containerNode.TargetName);

                    s_targetNode.UnloadContainer(s_containerNode.ContainerType, s_containerNode.Name);

                    s_containerNode.Reset();
                }
                catch (Exception err)
                {
                    lastError = "Unload Failed with exception: " + err.ToString();
                }
            }
            catch (Exception excep)
            {
                lastError = "UnloadContainer failed with exception: " + excep.ToString();
            }
        }

        /// <summary>
        /// New containers are loaded at once unless tryToLoadDLL is false; a load failure only sets
        /// LastError, and the container stays registered.
        /// </summary>
        private void AddDLLToTarget(QTMTestTypes testType, string strContainer, QTMTarget Target, bool tryToLoadDLL = true)
        {   
            Target.Expanded = true;

            Target.AddTestContainer(strContainer, testType);
            QTMTestContainer container = Target.GetContainer(strContainer);
            container.Key = Target.Name + strContainer;
            if (tryToLoadDLL)
                LoadContainer(container, true);

            //Show & highlight the new container that we added
            container.Expanded = true;
            scheduler.GlobalStatus.RegistrationStatus.RegistryChanged = true;
        }

        #endregion
    }

    
}
