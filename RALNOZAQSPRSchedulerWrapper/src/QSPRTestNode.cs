/*
 * Exposes one node of a test tree to COM clients as "QSPR.TestNode". Each instance holds only an
 * index string and a reference to the shared QSPRTestTree, and every public member finds its node
 * again by passing that index to FindTest on the tree's root. Public members check their
 * arguments, record the call in lastCallInfo and hand the work to private overloads. Failures come
 * back as 0, null or an empty string, with the reason left in lastError and the errorsExist flag,
 * so callers poll LastError and ErrorsExist instead of catching exceptions. New tests come from a
 * registry lookup by name, new folders are built here, and both are placed by the AddNewNode
 * position rules, which set the scheduler's TreeChanged flag; property and parameter access goes
 * through a PropertyGrid and the test's Parameters collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALNOZA.QsprTestObjects.Tests.Base;
using RALNOZA.QTMInterface;
using System.Windows.Forms;
using RALNOZA.QsprTestObjects.Tests.DotNet;
using RALNOZA.QsprTestObjects.Tests.Script;
using RALNOZA.QsprTestObjects.Tests.LabVIEW;
using RALNOZA.QsprTestObjects.Tests.Hive;
using RALNOZA.QSPRSchedulerWrapper;
using RALNOZA.QsprTestObjects.Tests;
using RALNOZA.QsprTestObjects.Tests.TestCase;
using RALNOZA.QsprTestObjects.Registry;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using RALNOZA.QsprTestObjects.Parameters;

namespace RALNOZA.QSPRSchedulerWrapper
{
    [System.Runtime.InteropServices.ProgId("QSPR.TestNode")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class QSPRTestNode : ITestNode
    {
        /// <summary>
        /// Key passed to FindTest on the root to find this node each time it is needed. A null
        /// value marks a wrapper with no node (the code's comments call it the root case), and most
        /// public members refuse to act when it is null.
        /// </summary>
        private string testIndex;
        /// <summary>
        /// Shared by every wrapper made from this one: AddTest and CreateFolder hand the same tree
        /// reference to the wrappers they return, so all of them see one root and one scheduler.
        /// </summary>
        private QSPRTestTree testTree;

        /// <summary>
        /// Placeholder name given to each folder AddFolder creates; the public CreateFolder path
        /// overwrites it with the caller's name once the folder is in the tree.
        /// </summary>
        private const string DEFAULT_FOLDERNAME = "Folder";

        internal String TestIndex
        {
            get { return testIndex; }
            set { testIndex = value; }
        }

        /// <summary>
        /// Read from the tree on every access, so a wrapper always works against whatever root the
        /// tree holds now, not the one it held when the wrapper was made.
        /// </summary>
        internal RootTest Root
        {
            get { return testTree.root; }
        }

        internal RALNOZA.QsprTestObjects.Scheduler Scheduler
        {
            get { return testTree.scheduler; }
        }

        internal QSPRTestTree TestTree
        {
            get { return testTree; }
            set { testTree = value; }
        }

        /// <summary>
        /// Set to true by any failure and never reset anywhere in this class, so once a call on
        /// this object fails, ErrorsExist stays 1 even after later calls succeed.
        /// </summary>
        bool errorsExist = false;
        /// <summary>
        /// Written at the start of most public calls to describe the call and its arguments, but no
        /// member of this class reads it back.
        /// </summary>
        string lastCallInfo = "";
        /// <summary>
        /// Holds only the newest failure message, because each failure overwrites it.
        /// </summary>
        string lastError = "No Error";

        public String LastError { get { return this.lastError; } }
        /// <summary>
        /// COM callers get an int rather than a bool: 1 after any failure, otherwise 0.
        /// </summary>
        public int ErrorsExist { get { return this.errorsExist ? 1 : 0; } }

        /// <summary>
        /// Gets or sets test checked state
        /// </summary>
        public int Checked
        {
            // Getter returns 1 for a node whose state is Checked or Indeterminate and 0 for
            // Unchecked. A null index, a node that FindTest can no longer find, or an exception
            // all return 0 with lastError set, so 0 alone does not mean unchecked.
            get
            {
                try
                {
                    lastCallInfo = "Checked";
                    if (testIndex == null) // For <Root>
                    {
                        lastCallInfo = "Checked called for invalid TestNode object.";
                        lastError = "Checked failed, the testNode object is not valid";
                        errorsExist = true;
                        return 0;
                    }
                    else
                    {
                        // The node is looked up again on every read, so a wrapper whose test was
                        // removed from the tree after it was created lands in the not-found branch
                        // below.
                        BaseTest mTest = ((FolderTest)Root).FindTest(testIndex);
                        if (mTest != null)
                        {
                            System.Windows.Forms.CheckState state = mTest.Properties.CheckStateTest;
                            if (state == System.Windows.Forms.CheckState.Checked || state == System.Windows.Forms.CheckState.Indeterminate)
                                return 1;
                            else
                                return 0;
                        }
                        lastError = "Getting checked state failed: The testnode does not exist in the tree anymore.";
                        errorsExist = true;
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    lastError = "Checked failed: " + e.ToString();
                    errorsExist = true;
                    return 0;
                }
            }
            // Setter maps 1 to Checked and every other value, 0, 2 or -1 alike, to Unchecked;
            // Indeterminate is never set. If FindTest returns null, nothing is changed and no
            // error is recorded.
            set
            {
                lastCallInfo = "Checked = " + value;

                if (testIndex == null) // For <Root>
                {
                    lastCallInfo = "Checked called for invalid TestNode object.";
                    lastError = "Checked failed, the testNode object is not valid";
                    errorsExist = true;
                    return;
                }
                else
                {
                    try
                    {
                        BaseTest mTest = ((FolderTest)Root).FindTest(testIndex);
                        if (mTest != null)
                        {
                            if (value == 1)
                                mTest.Properties.CheckStateTest = CheckState.Checked;
                            else
                                mTest.Properties.CheckStateTest = CheckState.Unchecked;

                            // Raised only after a state was actually assigned, telling the
                            // scheduler's registration status that the tree selection has changed.
                            Scheduler.GlobalStatus.RegistrationStatus.TreeSelectionChanged = true;
                        }
                    }
                    catch (Exception e)
                    {
                        lastError = "SetTestChecked failed, " + e.ToString();
                        errorsExist = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the registry test named realName to the end of this node and returns a new wrapper
        /// that shares this tree and points at the new test's index. An empty newTestName is
        /// allowed and keeps the name the test got from the registry; a null name, an empty
        /// realName or a null index return null with lastError set.
        /// </summary>
        public QSPRTestNode AddTest(string realName, string newTestName)
        {
            if (testIndex == null) // For <Root>
            {
                lastCallInfo = "TestNode object is not valid. The index of the node is null.";
                lastError = "TestNode object is not valid. The index of the node is null.";
                errorsExist = true;
                return null;
            }
            else if (String.IsNullOrEmpty(realName))
            {
                lastCallInfo = "AddTest called with invalid first argument. RealName can't be null or empty";
                lastError = "AddTest called with invalid first argument. RealName can't be null or empty";
                errorsExist = true;
                return null;
            }
            else if (newTestName == null)
            {
                lastCallInfo = "AddTest called with invalid third argument. NewTestName can't be null";
                lastError = "AddTest called with invalid third argument. NewTestName can't be null";
                errorsExist = true;
                return null;
            }

            lastCallInfo = "AddTest(" + realName + ", " + newTestName + ")";
            // Position.end has two outcomes. On a folder node the new test becomes the folder's
            // last child, ahead of any trailing cleanup folder. On a plain test node the private
            // AddTest turns end into after, so the new test lands just after this test in the same
            // parent list.
            string newTestIndex = AddTest(realName, newTestName, this.testIndex, Position.end);
            if (newTestIndex != null)
            {
                return new QSPRTestNode() { testTree = this.testTree, TestIndex = newTestIndex };
            }
            else
            {
                lastError = "AddTest failed";
                errorsExist = true;
                return null;
            }
        }

        /// <summary>
        /// Creates a child folder of this node and wraps it. Unlike AddTest this member does not
        /// check testIndex; whether the lookup finds nothing or throws, the private path fails, and
        /// this call returns null with lastError set.
        /// </summary>
        public QSPRTestNode CreateFolder(string subFolderName)
        {
            if (String.IsNullOrEmpty(subFolderName))
            {
                lastCallInfo = "CreateFolder was called with a null foldername";
                lastError = "CreateFolder failed, foldername was null";
                errorsExist = true;
                return null;
            }

            lastCallInfo = "CreateFolder(" + subFolderName + ")";
            // The insert position is not passed in here; the private overload takes it from the
            // tree's FolderInsertPosition setting.
            var newTestIndex = CreateFolder(subFolderName, this.testIndex);
            if (newTestIndex != null)
            {
                return new QSPRTestNode() { TestTree = this.TestTree, TestIndex = newTestIndex };
            }
            else
            {
                lastError = "Failed to create folder.";
                errorsExist = true;
                return null;
            }
        }

        /// <summary>
        /// Returns the value of the browsable property named propertyName on this node's Properties
        /// object. convertToString 1 returns the value's ToString() text, and any other number
        /// returns the raw object.
        /// </summary>
        public object GetTestPropertyValue(string propertyName, int convertToString)
        {
            if (propertyName == null)
            {
                lastCallInfo = "GetTestPropertyValue called with one or more null argument";
                lastError = "GetTestPropertyValue failed, one or more arguments were null";
                errorsExist = true;
                return null;
            }

            lastCallInfo = "GetTestPropertyValue(" + propertyName + " ," + convertToString + ")";
            object returnValue = GetTestPropertyValue(propertyName, testIndex, convertToString);
            // A null result counts as failure, so a property whose value really is null is also
            // reported as an error.
            if (returnValue == null)
            {
                lastError = "GetTestPropertyValue failed";
                errorsExist = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Writes a property by name and returns 1 on success or 0 on failure. The index, the
        /// property name and the value are checked in that order before anything is looked up.
        /// </summary>
        public int SetTestProperty(string propertyName, object value)
        {
            try
            {
                if (String.IsNullOrEmpty(testIndex))
                {
                    lastCallInfo = "TestNode object is invalid. The test index cannot be null or empty.";
                    lastError = "TestNode object is invalid. The test index cannot be null or empty.";
                    errorsExist = true;
                    return 0;
                }

                if (String.IsNullOrEmpty(propertyName))
                {
                    lastCallInfo = "SetTestProperty called with invalid propertyName. This argument cannot be null or empty.";
                    lastError = "SetTestProperty called with invalid propertyName. This argument cannot be null or empty.";
                    errorsExist = true;
                    return 0;
                }

                if (value == null)
                {
                    lastCallInfo = "SetTestProperty called with invalid value. This argument cannot be null.";
                    lastError = "SetTestProperty called with invalid value. This argument cannot be null.";
                    errorsExist = true;
                    return 0;
                }

                // Building this text calls value.ToString(), which is why the null check on value
                // has to come first.
                lastCallInfo = "SetTestProperty(" + propertyName + ", " + value.ToString() + ")";
                // The private overload can return true even after recording an error, when the
                // value was written but the grid item could not be selected, so a return of 1 can
                // come with ErrorsExist at 1.
                if (SetTestProperty(testIndex, propertyName, value))
                    return 1;
                else
                {
                    lastError = "SetTestProperty failed";
                    errorsExist = true;
                }
            }
            catch (Exception e)
            {
                // An InnerException of null joins the message as empty text; otherwise its
                // ToString() text follows the outer message with no separator.
                lastError = "SetTestProperty failed: " + e.Message + e.InnerException;
                errorsExist = true;
            }
            return 0;
        }

        /// <summary>
        /// Sets a test parameter's value and, optionally, its limits. A null lowerLimit or
        /// upperLimit becomes "", and UpdateParamLimits skips empty limits, so passing null leaves
        /// that limit unchanged.
        /// </summary>
        public int SetTestParameter(string ParamName, object newVal, string lowerLimit, string upperLimit)
        {
            if (ParamName == null || newVal == null)
            {
                lastCallInfo = "SetTestParameter called with one or more null arguments";
                lastError = "SetTestParameter failed, one or more arguments were null";
                errorsExist = true;
                return 0;
            }

            if (lowerLimit == null)
            {
                lowerLimit = "";
            }

            if (upperLimit == null)
            {
                upperLimit = "";
            }

            lastCallInfo = "SetTestParameter(" + ParamName + ", " + newVal.ToString() + ", " + lowerLimit + ", " + upperLimit + ")";
            // Name is the short runtime type name of the boxed value, for example "Int32" for an
            // int or "Double" for a double. The chain below accepts only String, Int32, Int16,
            // Single and Double; anything else, such as Boolean, Int64 or Decimal, is rejected
            // with return 0.
            string tmpType = newVal.GetType().Name.ToString();
            string tmpVal = "";
            if (tmpType.CompareTo("String") == 0)
            {
                tmpVal = (string)newVal;
            }
            else if (tmpType.CompareTo("Int32") == 0)
            {
                int val = (int)newVal;
                tmpVal = val.ToString();
            }
            else if (tmpType.CompareTo("Int16") == 0)
            {
                Int16 val = (Int16)newVal;
                tmpVal = val.ToString();
            }
            else if (tmpType.CompareTo("Single") == 0)
            {
                float val = (float)newVal;
                // Numbers are turned into text with the default ToString(), which follows the
                // current culture, so the text handed to the parameter is whatever that culture
                // produces for the number.
                tmpVal = val.ToString();
            }
            else if (tmpType.CompareTo("Double") == 0)
            {
                double val = (double)newVal;
                tmpVal = val.ToString();
            }
            else
            {
                lastError = "SetTestParameter failed, invalid value";
                errorsExist = true;
                return 0;
            }

            // testIndex is passed on without a null check; the private overload turns a failed
            // lookup or an exception into false, which lands here.
            if (!SetTestParameter(testIndex, ParamName, tmpVal, lowerLimit, upperLimit))
            {
                lastError = "SetTestParameter failed";
                errorsExist = true;
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Returns the lower limit when LimitType is 0 and the upper limit for any other value, so
        /// 1, 2 and -1 all give the upper limit. A null name returns "" while an unknown name
        /// returns null.
        /// </summary>
        public string GetTestParamLimit(string ParamName, int LimitType)
        {
            if (ParamName == null)
            {
                lastCallInfo = "GetTestParamLimit called with null param name";
                lastError = "GetTestParamLimit failed, the ParamName is null";
                errorsExist = true;
                return "";
            }

            lastCallInfo = "GetTestParamLimit(" + ParamName + " ," + LimitType + ")";
            ParameterCls param = null;
            // The helper reports failure without setting errorsExist, which is why this branch
            // sets the flag itself. Its checks on a blank name, a blank index or an empty tree end
            // in the same not-found message.
            if (GetTestParameterValue(ParamName, out param))
            {
                if (LimitType == 0)
                {
                    return param.LowerLimit;
                }
                else
                {
                    return param.UpperLimit;
                }
            }
            else
            {
                lastError = "GetTestParamLimit failed, the ParamName was not found";
                errorsExist = true;
                return null;
            }
        }

        /// <summary>
        /// Adds test to TheTestTree - QSPR GUI Tree
        /// </summary>
        string AddTest(string realName, string newTestName, string destinationIndex, Position position)
        {
            // These checks repeat the public ones because this overload does the work. The
            // destination must also be non-null, and an empty newTestName still passes.
            if (!String.IsNullOrEmpty(realName) && newTestName != null && destinationIndex != null)
            {
                BaseTest dropNode = ((FolderTest)Root).FindTest(destinationIndex);
                // A missing node and the root are both refused, so a test is never attached
                // directly to the root from this path.
                if (dropNode != null && !(dropNode is RootTest))
                {
                    // For a folder, the Expanded flag decides where AddNewNode puts the test.
                    // Expanding it for end or beginning makes the test a child of the folder.
                    // Collapsing it for after or before sends the test beside the folder instead,
                    // or makes AddNewNode refuse when the folder sits directly under the root.
                    if (dropNode is FolderTest)
                    {
                        if (position == Position.after || position == Position.before)
                        {
                            dropNode.Properties.Expanded = false;
                        }
                        else
                        {
                            dropNode.Properties.Expanded = true;
                        }
                    }
                    else
                    {
                        // A non-folder test cannot hold children, so every position except before
                        // becomes after. For example, end on a test at position 2 of its parent
                        // puts the new test at position 3.
                        if (position != Position.before)
                        {
                            position = Position.after;
                        }
                    }
                    //============================ Search in the registry ========================
                    QTMTest registryTest = null;
                    BaseTest insertedTest = null;
                    QTMTestContainer container = null;
                    // Exact, case-sensitive name match. registryTest and container start as null,
                    // so the search runs from the first container and test of the first target.
                    if (GetRegistryTestNode(realName, true, false, ref registryTest, ref container))
                    {
                        // An unloaded container is loaded through the tree before any test object
                        // is built from it.
                        if (!container.Loaded) testTree.LoadContainer(container, false);
                        if (AddNewNode(dropNode, registryTest, out insertedTest, position))
                        {
                            // The empty string means "keep the registry name", so the rename
                            // happens only when a real name was supplied.
                            if (newTestName != "")
                            {
                                insertedTest.Properties.TestName = newTestName;
                            }

                            // Only the index goes back; the public AddTest wraps it in a new node
                            // object.
                            return insertedTest.Index;
                        }
                    }
                    else
                    {
                        lastError = realName + " node can't be found in the test registry tree.";
                        errorsExist = true;
                    }
                }
                else
                {
                    lastError = "A valid test node was not selected. Valid nodes are tests or folders, excluding the root node.";
                    errorsExist = true;
                }
            }
            else
            {
                lastError = "RealName, TestName, and/or DestinationIndex object(s) are not valid.";
                errorsExist = true;
            }
            return null;
        }

        /// <summary>
        /// Builds a tree test object from a registry test and inserts it relative to parentNode.
        /// Only the five container types in the switch produce an object. Every object built gets
        /// the global parameter logging lists applied and starts checked. The placement rules match
        /// the BaseTest overload below, except that this one recognises the root by reference and
        /// lets isTestStep steer test-case nodes.
        /// </summary>
        private bool AddNewNode(BaseTest parentNode, QTMTest registryTest, out BaseTest newTest, Position insertPosition, bool isTestStep = false)
        {
            newTest = null;
            try
            {
                bool addAsChild = false;
                bool AddAsNext = false;
                int pos = 0;

                //Handle Group Registry Types
                QTMTest groupRegistryTest = registryTest;
                // A fresh container is filled by the registry lookup on test name and target name,
                // and its ContainerType picks the kind of test object to build.
                QTMTestContainer container = new QTMTestContainer();
                testTree.qtmData.theRegistry.GetContainerForTest(groupRegistryTest.Name, groupRegistryTest.TargetName, ref container);
                switch (container.ContainerType)
                {
                    case QTMTestTypes.HiveTest:
                        {
                            // The Hive DLL name is the last backslash-separated part of the
                            // container name, for example "a\b\tests.dll" gives "tests.dll".
                            string[] names = container.Name.Split('\\');
                            HiveTest hiveTest = new HiveTest(registryTest.Name, container.TargetName, Root);
                            hiveTest.HiveProperties.DLLName = names[names.Length - 1];
                            ApplyParameterLogging(hiveTest);
                            newTest = hiveTest;
                        }
                        break;

                    case QTMTestTypes.QTAuto:
                        {
                            ScriptTest scriptTest = new ScriptTest(groupRegistryTest.Name, container.TargetName, Root);
                            ApplyParameterLogging(scriptTest);
                            newTest = scriptTest;
                        }
                        break;
                    case QTMTestTypes.LabView:
                        {
                            LabVIEWTest labViewTest = new LabVIEWTest(groupRegistryTest.Name, container.TargetName, Root);
                            ApplyParameterLogging(labViewTest);
                            newTest = labViewTest;
                        }
                        break;
                    case QTMTestTypes.DOTNET:
                        {
                            DotNetTest tNetTest = new DotNetTest(groupRegistryTest.Name, container.TargetName, Root);
                            // For .NET tests the container name is read as a file path. Its file
                            // version is stored as the minimum DLL version and its bare file name
                            // as DllName, so "bin\Tests.dll" gives "Tests.dll".
                            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(container.Name);
                            tNetTest.DotNetProperties.MinDllVersion = fileInfo.FileVersion;
                            tNetTest.DotNetProperties.DllName = Path.GetFileName(fileInfo.FileName);
                            ApplyParameterLogging(tNetTest);
                            newTest = tNetTest;
                        }
                        break;
                    case QTMTestTypes.DOTNETEx:
                        {
                            DotNetTestEx tNetTestEx = new DotNetTestEx(groupRegistryTest.Name, container.TargetName, Root);
                            ApplyParameterLogging(tNetTestEx);
                            newTest = tNetTestEx;
                        }
                        break;
                }

                if (newTest != null)
                {
                    // New tests always start checked, so they take part in a run without an extra
                    // call.
                    newTest.Properties.CheckStateTest = System.Windows.Forms.CheckState.Checked;
                }
                // At the root the new node is always a child. An expanded root takes end as the
                // last slot and any other position as slot 0, while a collapsed root always takes
                // the last slot.
                if (parentNode == testTree.root)
                {
                    addAsChild = true;
                    if (parentNode.Properties.Expanded)
                    {
                        if (insertPosition == Position.end)
                        {
                            pos = ((FolderTest)parentNode).TestList.Count;
                        }
                        else
                        {
                            pos = 0;
                        }
                    }
                    else
                    {
                        pos = ((FolderTest)parentNode).TestList.Count;
                    }
                }
                else if ((parentNode as FolderTest) != null && isTestStep == false || ((parentNode as TestCaseTest) != null && (isTestStep == true || ((parentNode as TestCaseTest) as FolderTest).TestList.Count == 0)))
                {
                    //======== Add test inside a folder ===================
                    if (parentNode.Properties.Expanded || ((FolderTest)parentNode).TestList.Count == 0)
                    {
                        if (insertPosition == Position.end)
                        {
                            pos = ((FolderTest)parentNode).TestList.Count;
                            addAsChild = true;
                        }
                        else if (insertPosition == Position.beginning)
                        {
                            pos = 0;
                            addAsChild = true;
                        }
                        else
                        {
                            // Only folders may be placed beside a folder that sits directly under
                            // the root; any other test is refused here and nothing is inserted.
                            if (parentNode.Parent == Root && !(newTest is FolderTest))
                            {
                                return false;
                            }

                            if (insertPosition == Position.after)
                            {
                                pos = parentNode.Parent.TestList.IndexOf((BaseTest)(FolderTest)parentNode) + 1;
                                AddAsNext = true;
                            }
                            else if (insertPosition == Position.before)
                            {
                                pos = parentNode.Parent.TestList.IndexOf((BaseTest)(FolderTest)parentNode);
                                AddAsNext = true;
                            }
                        }
                    }
                    else if (parentNode.Parent is RootTest && !(newTest is FolderTest))
                    {
                        if (insertPosition == Position.after || insertPosition == Position.before)
                            return false;
                        pos = 0;
                        addAsChild = true;
                    }
                    else
                    {

                        // For any other collapsed folder, after and before make a sibling. End and
                        // beginning also give a sibling: parentNode is moved up to the folder's
                        // parent, so the new node goes right after the folder as a child of that
                        // parent.
                        if (insertPosition == Position.after)
                        {
                            pos = parentNode.Parent.TestList.IndexOf((BaseTest)(FolderTest)parentNode) + 1;
                            AddAsNext = true;
                        }
                        else if (insertPosition == Position.before)
                        {
                            pos = parentNode.Parent.TestList.IndexOf((BaseTest)(FolderTest)parentNode);
                            AddAsNext = true;
                        }
                        else
                        {

                            pos = parentNode.Parent.TestList.IndexOf((BaseTest)(FolderTest)parentNode) + 1;
                            parentNode = parentNode.Parent;
                            addAsChild = true;
                        }
                    }
                }
                else
                {
                    // A non-folder drop node always gets the new node beside it. Positions other
                    // than after and before take the addAsChild route with the parent list, so the
                    // cleanup-folder adjustment below still applies to them.
                    if (insertPosition == Position.after)
                    {
                        pos = parentNode.Parent.TestList.IndexOf(parentNode) + 1;
                        AddAsNext = true;
                    }
                    else if (insertPosition == Position.before)
                    {
                        pos = parentNode.Parent.TestList.IndexOf(parentNode);
                        AddAsNext = true;
                    }
                    else
                    {
                        pos = parentNode.Parent.TestList.IndexOf(parentNode) + 1;
                        parentNode = parentNode.Parent;
                        addAsChild = true;
                    }
                }
                // fix for replicate batching, insert start of the folder
                if (addAsChild == true)
                {
                    if (pos > 0)
                    {
                        BaseTest test = ((FolderTest)parentNode).TestList[pos - 1];
                        if (pos > 0 && test is FolderTest && ((FolderTest)test).FolderProperties.IsCleanupFolder)
                            pos--;
                    }

                    ((FolderTest)parentNode).TestList.Insert(pos, newTest);
                    newTest.Parent = (FolderTest)parentNode;
                }
                else if (AddAsNext == true)
                {
                    parentNode.Parent.TestList.Insert(pos, newTest);
                    newTest.Parent = parentNode.Parent;
                }
                else
                {
                    ((FolderTest)parentNode).TestList.Add(newTest);
                    newTest.Parent = (FolderTest)parentNode;
                }
                // Raised after every successful insert so the scheduler's registration status
                // knows the tree structure changed.
                testTree.scheduler.GlobalStatus.RegistrationStatus.TreeChanged = true;
                return true;
            }
            catch (Exception e)
            {
                lastError = "AddNewNode " + e.ToString();
                errorsExist = true;
            }
            return false;
        }

        /// <summary>
        /// Applies the tree's global include list, then its exclude list, to each new test's
        /// parameters; for a name on both lists the false call comes last.
        /// </summary>
        private void ApplyParameterLogging(BaseTest tTest)
        {
            var includeList = testTree.TreeInfo.GlobalIncludeList;
            var excludeList = testTree.TreeInfo.GlobalExcludeList;

            foreach (string parameter in includeList)
            {
                tTest.Properties.Parameters.DataLogging(parameter, true);
            }
            foreach (string parameter in excludeList)
            {
                tTest.Properties.Parameters.DataLogging(parameter, false);
            }
        }

        /// <summary>
        /// Inserts a folder relative to the node at destinationIndex and returns the new folder's
        /// index, or null with lastError set.
        /// </summary>
        private string CreateFolder(string newFolderName, string destinationIndex)
        {
            try
            {
                BaseTest dropNode = ((FolderTest)Root).FindTest(destinationIndex);
                // Folders use the tree's own insert position setting. A non-folder drop node
                // forces after, so the folder lands beside that test.
                Position position = testTree.FolderInsertPosition;
                if (dropNode is FolderTest)
                {
                    // The drop folder is expanded first so that AddNewNode's expanded-folder
                    // branch handles the insert and end or beginning put the new folder inside it.
                    dropNode.Properties.Expanded = true;
                }
                else
                {
                    position = Position.after;
                }
                FolderTest newFolder = null;
                if (AddFolder(position, out newFolder, dropNode) && newFolder != null)
                {
                    // The caller's name replaces DEFAULT_FOLDERNAME only after the insert
                    // succeeded, and the index is read from the folder once it is in the tree.
                    newFolder.Properties.TestName = newFolderName;
                    return newFolder.Index;
                }

                lastError = "FolderName or folderInfo object is not valid.";
                errorsExist = true;
                return null;
            }
            catch (Exception e)
            {
                lastError = "CreateFolder failed with exception: " + e.ToString();
                errorsExist = true;
                return null;
            }
        }

        /// <summary>
        /// Creates a folder, or a test-case folder when isTestCaseFolder is set (CreateFolder
        /// leaves it false), and inserts it relative to dropNode.
        /// </summary>
        private bool AddFolder(Position insertPosition, out FolderTest FolderNode, BaseTest dropNode, bool isTestCaseFolder = false)
        {
            FolderNode = null;
            try
            {
                // Refused when the drop node is a link node whose link is active, or an expanded,
                // active link-root folder that is not a test case; both cases record "Linked nodes
                // cannot be modified."
                if (dropNode.Properties.LinkNode && dropNode.Properties.IsLinkActive == true)
                {
                    lastError = "Linked nodes cannot be modified.";
                    errorsExist = true;
                    return false;
                }

                if (dropNode is FolderTest && !(dropNode is RALNOZA.QsprTestObjects.Tests.TestCase.TestCaseTest) && ((FolderTest)dropNode).FolderProperties.LinkRoot && ((FolderTest)dropNode).FolderProperties.IsLinkActive == true && dropNode.Properties.Expanded == true)
                {
                    lastError = "Linked nodes cannot be modified.";
                    errorsExist = true;
                    return false;
                }

                if (isTestCaseFolder)
                {
                    FolderNode = new TestCaseTest();
                }
                else
                {
                    FolderNode = new FolderTest();
                }
                // The folder starts checked and expanded, so tests added to it later go inside it
                // rather than beside it.
                FolderNode.Properties.TestName = DEFAULT_FOLDERNAME;
                FolderNode.Properties.CheckStateTest = System.Windows.Forms.CheckState.Checked;
                FolderNode.Properties.Expanded = true;
                // Uses the BaseTest overload, which does not catch exceptions; any exception it
                // throws ends up in this method's catch block.
                if (!AddNewNode(dropNode, FolderNode, insertPosition))
                {
                    lastError = "ERROR: Cannot Add a new node.";
                    errorsExist = true;
                    return false;
                }
                // The drop folder is expanded again after the insert.
                if (dropNode is FolderTest)
                {
                    ((FolderTest)dropNode).Properties.Expanded = true;
                }
                return true;
            }
            catch (Exception e)
            {
                lastError = "CreateFolder failed with exception: " + e.ToString();
                errorsExist = true;
                return false;
            }
        }

        /// <summary>
        /// Places an existing node object with the same position rules as the QTMTest overload.
        /// Here the root is recognised by type, and every FolderTest, test cases included, goes
        /// through the folder branch whatever isTestStep is. After the insert the new node's parent
        /// is expanded.
        /// </summary>
        private bool AddNewNode(BaseTest ParentNode, BaseTest NewNode, Position insertPosition, bool isTestStep = false)
        {
            bool addAsChild = false;
            bool AddAsNext = false;
            int pos = 0;

            if (ParentNode is RootTest)
            {
                if (ParentNode.Properties.Expanded)
                {
                    if (insertPosition == Position.end)
                    {
                        pos = ((FolderTest)(RootTest)ParentNode).TestList.Count;
                        addAsChild = true;
                    }
                    else
                    {
                        pos = 0;
                        addAsChild = true;
                    }
                }
                else
                {
                    pos = ((FolderTest)(RootTest)ParentNode).TestList.Count;
                    addAsChild = true;
                }
            }
            else if (ParentNode is FolderTest)
            {
                // The insert-inside-the-folder rules apply when the folder is expanded or has no
                // children.
                if (((BaseTest)(FolderTest)ParentNode).Properties.Expanded || ((FolderTest)ParentNode).TestList.Count == 0)
                {
                    if (insertPosition == Position.end)
                    {
                        pos = ((FolderTest)ParentNode).TestList.Count;
                        addAsChild = true;
                    }
                    else if (insertPosition == Position.beginning)
                    {
                        pos = 0;
                        addAsChild = true;
                    }
                    else
                    {
                        // Same top-level rule as the other overload: only a folder may go beside a
                        // folder whose parent is the root.
                        if (ParentNode.Parent == Root && !(NewNode is FolderTest))
                            return false;

                        if (insertPosition == Position.after)
                        {
                            pos = ParentNode.Parent.TestList.IndexOf(ParentNode) + 1;
                            AddAsNext = true;
                        }
                        else if (insertPosition == Position.before)
                        {
                            pos = ParentNode.Parent.TestList.IndexOf(ParentNode);
                            AddAsNext = true;
                        }
                    }
                }
                else if (ParentNode.Parent is RootTest && !(NewNode is FolderTest))
                {
                    if (insertPosition == Position.after || insertPosition == Position.before)
                        return false;
                    pos = 0;
                    addAsChild = true;
                }
                else
                {

                    if (insertPosition == Position.after)
                    {
                        pos = ParentNode.Parent.TestList.IndexOf(ParentNode) + 1;
                        AddAsNext = true;
                    }
                    else if (insertPosition == Position.before)
                    {
                        pos = ParentNode.Parent.TestList.IndexOf(ParentNode);
                        AddAsNext = true;
                    }
                    else
                    {
                        // End or beginning on a collapsed folder places the node right after the
                        // folder, as a child of the folder's parent.
                        pos = ParentNode.Parent.TestList.IndexOf(ParentNode) + 1;
                        ParentNode = ParentNode.Parent;
                        addAsChild = true;
                    }
                }
            }
            else
            {
                if (insertPosition == Position.after)
                {
                    pos = ParentNode.Parent.TestList.IndexOf(ParentNode) + 1;
                    AddAsNext = true;
                }
                else if (insertPosition == Position.before)
                {
                    pos = ParentNode.Parent.TestList.IndexOf(ParentNode);
                    AddAsNext = true;
                }
                else
                {
                    // For a non-folder drop node, any position other than after or before places
                    // the node right after it as a child of the same parent.
                    pos = ParentNode.Parent.TestList.IndexOf(ParentNode) + 1;
                    ParentNode = ParentNode.Parent;
                    addAsChild = true;
                }
            }

            // fix for replicate batching, insert start of the folder
            if (addAsChild == true)
            {
                // Same cleanup-folder adjustment as in the other overload: the node goes in ahead
                // of a cleanup folder that would otherwise come before it.
                if (pos > 0)
                {
                    BaseTest test = ((FolderTest)ParentNode).TestList[pos - 1];
                    if (pos > 0 && test is FolderTest && ((FolderTest)test).FolderProperties.IsCleanupFolder)
                        pos--;
                }

                ((FolderTest)ParentNode).TestList.Insert(pos, NewNode);
                NewNode.Parent = (FolderTest)ParentNode;
            }
            else if (AddAsNext == true)
            {
                // Here ParentNode is still the drop node. The new node is inserted into the drop
                // node's parent list, and its Parent is set to that same parent, as in the
                // BaseTest overload.
                ParentNode.Parent.TestList.Insert(pos, NewNode);
                NewNode.Parent = ParentNode.Parent;
            }
            else
            {
                ((FolderTest)ParentNode).TestList.Add(NewNode);
                NewNode.Parent = (FolderTest)ParentNode;
            }
            ((BaseTest)NewNode.Parent).Properties.Expanded = true;
            Scheduler.GlobalStatus.RegistrationStatus.TreeChanged = true;
            return true;
        }

        /// <summary>
        /// Looks up a registry test by name, searching only the first target's containers in order.
        /// The first match fills containerNode and testNode and returns true. Passing a previous
        /// result in testNode starts the scan at that test and skips it, so the next match is
        /// found. AddTest passes both as null, so the search starts at the beginning.
        /// </summary>
        private bool GetRegistryTestNode(string realName, bool matchCase, bool partialMatch, ref QTMTest testNode, ref QTMTestContainer containerNode)
        {
            // With no targets there is nothing to search and the method returns false.
            if (Scheduler.QTMData.theRegistry.Targets.Count > 0)
            {
                QTMTarget target = Scheduler.QTMData.theRegistry.Target[0];
                //Loop in the test containers
                bool testNodeFound = false;
                int testContainerStartAt = 0;
                // A non-null containerNode makes the outer loop start at that container instead of
                // the first.
                if (containerNode != null)
                {
                    testContainerStartAt = target.TestContainers.IndexOf(containerNode);
                }

                for (int i = testContainerStartAt; i < target.TestContainers.Count; i++)
                {
                    QTMTestContainer testContainer = target.TestContainers[i];

                    int testStartAt = 0;
                    if (testNode != null)
                    {
                        testStartAt = testContainer.Tests.IndexOf(testNode);
                        testNodeFound = true;
                    }

                    for (int j = testStartAt; j < testContainer.Tests.Count; j++)
                    {
                        // Skips the test that was passed in, so a resumed search does not return
                        // the same entry again.
                        if (testNodeFound && j == testStartAt)
                            continue;
                        QTMTest test = testContainer.Tests[j] as QTMTest;

                        string testName = test.Name;
                        // For .NET containers only the part after the last dot is compared, so
                        // "A.B.RunTest" matches realName "RunTest".
                        if (testContainer.ContainerType == QTMTestTypes.DOTNET || testContainer.ContainerType == QTMTestTypes.DOTNETEx)
                        {
                            if (testName.Contains('.'))
                            {
                                string[] tempName = null;
                                tempName = testName.Split('.');
                                testName = tempName[tempName.Length - 1];
                            }
                        }
                        // Partial matching uses substring tests, and the case-insensitive form
                        // lowercases both strings before comparing.
                        if (partialMatch)
                        {
                            if (matchCase)
                            {
                                if (testName.Contains(realName))
                                {
                                    containerNode = testContainer;
                                    testNode = test;
                                    return true;
                                }
                            }
                            else
                            {
                                if (testName.ToLower().Contains(realName.ToLower()))
                                {
                                    containerNode = testContainer;
                                    testNode = test;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            // Whole-name comparison ignores case when matchCase is false. The
                            // first matching test wins, and later tests with the same name are
                            // never returned.
                            if (String.Compare(testName, realName, !matchCase) == 0)
                            {
                                containerNode = testContainer;
                                testNode = test;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the value of a test property
        /// </summary>
        /// <param name="propertyName">name of the property</param>
        /// <param name="testIndex">test index places in the Tree</param>
        /// <param name="convertToString">1 to return the value as a string</param>
        /// <returns>the property value, or null if it could not be read</returns>
        private object GetTestPropertyValue(string propertyName, string testIndex, int convertToString)
        {
            // Unlike the other lookups this one also accepts the root's own index. An empty index
            // returns null here without setting an error, leaving the report to the public caller.
            object returnValue = null;
            try
            {
                if (!String.IsNullOrEmpty(testIndex))
                {
                    BaseTest testNode = null;
                    if (((BaseTest)Root).Index == testIndex)
                    {
                        testNode = Root;
                    }
                    else
                    {
                        testNode = ((FolderTest)Root).FindTest(testIndex);
                    }

                    if (testNode != null)
                    {
                        // A PropertyGrid bound to the test's Properties lists the properties its
                        // selected tab shows under the grid's browsable attributes, and the one
                        // named propertyName is picked from that list.
                        System.Windows.Forms.PropertyGrid browser = new System.Windows.Forms.PropertyGrid();
                        browser.SelectedObject = testNode.Properties;
                        Attribute[] browsableAttributes = new Attribute[browser.BrowsableAttributes.Count];
                        browser.BrowsableAttributes.CopyTo(browsableAttributes, 0);
                        PropertyDescriptor property = browser.SelectedTab.GetProperties(browser.SelectedObject, browsableAttributes)[propertyName];
                        // An unknown name makes the collection indexer return null, so the
                        // GetValue call throws and the catch below returns null with the error
                        // recorded.
                        returnValue = property.GetValue(browser.SelectedObject);

                        if (convertToString == 1)
                        {
                            // A property whose value is null throws here and also ends in the
                            // catch with a null result.
                            returnValue = returnValue.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                lastError = "GetTestPropertyValue failed with exception: " + e.ToString();
                errorsExist = true;
                return null;
            }

            return returnValue;
        }

        /// <summary>
        /// Writes a property through the same PropertyGrid lookup, converting value from its text
        /// form to the property's type. Returns true once the value is written, even if selecting
        /// the grid item afterward fails.
        /// </summary>
        private bool SetTestProperty(string testIndex, string propertyName, object value)
        {
            bool succeeded = false;
            try
            {
                if (!String.IsNullOrEmpty(testIndex))
                {
                    BaseTest tmpTest = ((FolderTest)Root).FindTest(testIndex);

                    if (tmpTest != null)
                    {
                        System.Windows.Forms.PropertyGrid browser = new System.Windows.Forms.PropertyGrid();
                        browser.SelectedObject = tmpTest.Properties;
                        Attribute[] browsableAttributes = new Attribute[browser.BrowsableAttributes.Count];
                        browser.BrowsableAttributes.CopyTo(browsableAttributes, 0);
                        PropertyDescriptor property = browser.SelectedTab.GetProperties(browser.SelectedObject, browsableAttributes)[propertyName];
                        property.GetValue(browser.SelectedObject);

                        string valueString = value.ToString();
                        // The text is parsed by the TypeConverter for the property's type. An
                        // unknown property name leaves property null, so the throw is caught by
                        // the outer handler.
                        TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                        if (converter is BooleanConverter)
                        {
                            // COM callers often pass booleans as 0 or 1, so "0" and "1" are
                            // rewritten to "False" and "True" for the BooleanConverter; other text
                            // such as "true" is passed to it as is.
                            if (valueString == "0")
                            {
                                valueString = "False";
                            }
                            else if (valueString == "1")
                            {
                                valueString = "True";
                            }
                        }

                        object cVal = converter.ConvertFromString(valueString);
                        property.SetValue(browser.SelectedObject, cVal);

                        // Selecting the matching grid item afterward is a separate step with its
                        // own handler, so a failure here records an error but does not undo the
                        // value already written.
                        try
                        {
                            GridItem rootGridItem = browser.SelectedGridItem;
                            // The empty loop climbs from the selected item to the top item, whose
                            // children are the categories. The property is then found by category
                            // and by name.
                            for (; rootGridItem.Parent != null; rootGridItem = rootGridItem.Parent)
                            {
                            }

                            GridItem gridItem = rootGridItem.GridItems[property.Category].GridItems[propertyName];
                            if (gridItem != null)
                            {
                                gridItem.Select();
                            }
                            else
                            {
                                lastError = "TestProperty not found: Category=" + property.Category + " PropertyName=" + propertyName;
                                errorsExist = true;
                            }
                        }
                        catch (Exception e)
                        {
                            lastError = "SetTestProperty exception: " + e.ToString();
                            errorsExist = true;
                        }

                        succeeded = true;
                    }
                }
            }
            catch (Exception e)
            {
                lastError = "SetTestProperty failed with exception: " + e.ToString();
                errorsExist = true;
            }
            return succeeded;
        }

        /// <summary>
        /// Requires that the named parameter already exists on the test. The value is set first and
        /// the limits second; if the value update fails the limits are left alone, and if the
        /// limits fail the new value stays in place while false is returned.
        /// </summary>
        private bool SetTestParameter(string testIndex, string paramName, string strVal, string lowerLimit, string upperLimit)
        {
            try
            {
                BaseTest tmpTest = ((FolderTest)Root).FindTest(testIndex);
                if (tmpTest != null)
                {
                    string foundModuleName = null;
                    if (!tmpTest.Properties.Parameters.HasParameter(paramName, true, out foundModuleName))
                    {
                        // A missing parameter returns false without setting lastError; the public
                        // SetTestParameter then records its generic failure message.
                        return false;
                    }

                    if (!UpdateParamValue(tmpTest, paramName, strVal))
                    {
                        return false;
                    }

                    if (!UpdateParamLimits(tmpTest, paramName, lowerLimit, upperLimit))
                    {
                        return false;
                    }

                    return true;

                }
                else
                {
                    lastError = "SetTestParameter failed, invalid test index specified";
                    errorsExist = true;
                    return false;
                }
            }
            catch (Exception e)
            {
                lastError = "SetTestParameter failed, " + e.ToString();
                errorsExist = true;
            }

            return false;
        }

        private bool UpdateParamValue(BaseTest test, string parameterName, string parameterValue, int index = 0, string array2DIndex = null)
        {
            try
            {
                // Called here with the defaults, index 0 and no 2D index.
                return test.Properties.Parameters.SetParamValue(parameterName, parameterValue, index, array2DIndex);
            }
            catch (Exception e)
            {
                lastError = "Failed to update parameter " + parameterName + ": " + e.ToString();
                errorsExist = true;
                return false;
            }
        }

        /// <summary>
        /// Empty limit strings are skipped, which keeps the current limit. Both limits are tried
        /// even if the first fails, and the result is false when either set call fails.
        /// </summary>
        private bool UpdateParamLimits(BaseTest test, string parameterName, string lowerLimit, string upperLimit, int index = 0)
        {
            try
            {
                bool result = true;

                if (!String.IsNullOrEmpty(lowerLimit))
                {
                    if (!test.Properties.Parameters.SetParamLowerLimit(parameterName, lowerLimit, index))
                    {
                        result = false;
                    }
                }

                if (!String.IsNullOrEmpty(upperLimit))
                {
                    if (!test.Properties.Parameters.SetParamUpperLimit(parameterName, upperLimit, index))
                    {
                        result = false;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                lastError = "Failed to update parameter " + parameterName + ": " + e.ToString();
                errorsExist = true;
                return false;
            }
        }

        /// <summary>
        /// Finds a parameter on this wrapper's own node. It returns false for a blank name or
        /// index, an empty root list, a missing test or a missing parameter. An exception records
        /// lastError but does not set errorsExist; GetTestParamLimit sets that flag itself.
        /// </summary>
        private bool GetTestParameterValue(string paramName, out ParameterCls parameter)
        {
            parameter = null;

            try
            {
                if (!String.IsNullOrWhiteSpace(paramName) && !String.IsNullOrWhiteSpace(this.TestIndex))
                {
                    // A root with no children returns false at once, before any lookup by index.
                    if (((FolderTest)Root).TestList.Count > 0)
                    {
                        BaseTest test = ((FolderTest)Root).FindTest(this.TestIndex);
                        if (test != null && test.Properties.Parameters.HasParameter(paramName))
                        {
                            parameter = test.Properties.Parameters.GetParameter(paramName);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lastError = "GetTestParameterValue failed, " + ex.Message;
            }

            return false;
        }
    }
}
