using System;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Pritatro.DraleBex.Conversions;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;

namespace BriveDor
{
    #region Test Parameters
    [Serializable()]
	public partial class TestParameters : Parameters
	{
        #region Parameters
        /// <summary>
        /// Save writes this number as the first text item of every .tec file and copies it into the
        /// spec collection before saving it. Load reads the stored number back and gives it to the
        /// TestSpecs it builds, so the spec collection knows which layout it is reading.
        /// </summary>
        private static int FileFormatVersion = 10;   // Changes when test parameters file format changes thereby causing testparam to recreate them during next usage.
        public static IntPtr pCDM = IntPtr.Zero;
        /// <summary>
        /// Name of the .tec file, without folder or extension, that Load made current when called
        /// with updateCache. LoadWithNoCacheUpdate saves and restores it around its own load.
        /// </summary>
        public static string WorkingFileName = string.Empty;
        /// <summary>
        /// Every path here is built by plain concatenation, such as WorkingDirectory + name +
        /// extension, so the value must end with a backslash. Load, ImportTests, LoadTestSpecs and
        /// LoadWithNoCacheUpdate point it at another folder for a while; the last three put the old
        /// value back, while the public Load and ExtractTestRecipesDatabase leave it at the loaded
        /// file's folder.
        /// </summary>
        public static string WorkingDirectory = @"c:\prod\database\";
        /// <summary>
        /// Read handle opened with FileShare.Read after a Load or Save that asks for locking. Other
        /// processes can then read the .tec file but cannot open it for writing. Save closes this
        /// handle before it rewrites the same path.
        /// </summary>
        private static FileStream TestsConfigurationsFileStream = null;
        /// <summary>
        /// Key of this test in TestParameterObjects, CacheIndexTable, the modified lists, the
        /// database and the recipes; RenameTest updates all of them together.
        /// </summary>
        public string TestName;
        public static string DefaultWorkingDirectory = @"c:\prod\database\";
        /// <summary>
        /// Cache of unpacked test objects keyed by TestName. Get fills it lazily. Load and Merge
        /// clear it, so the next Get rebuilds each test from the database.
        /// </summary>
        private static SortedList<string, TestParameters> TestParameterObjects = new SortedList<string, TestParameters>();
        /// <summary>
        /// Test name to byte offset of that test's serialized record in CacheFileStream, used when
        /// DataContainerToUse is not Database. Add stores -1 for tests that exist only in memory;
        /// such tests are found through TestParameterObjects before any file read is tried.
        /// </summary>
        private static SortedList<string, long> CacheIndexTable = new SortedList<string, long>();
        /// <summary>
        /// Test names in ascending order of the current sort key, built by SortTests. Index lookups
        /// read it only while SortingBy is not None, and they read it backwards for a descending
        /// order.
        /// </summary>
        private static List<string> TestNamesViewingList = new List<string>();
        /// <summary>
        /// Set together with TestsModifiedButNotSavedList by AddTestToModifiedButNotSavedList. Save
        /// and Load clear only the not-saved list, so this one keeps every test touched since
        /// start-up until Remove or RenameTest drops the name.
        /// </summary>
        public static Dictionary<string, bool> TestsModifiedList = new Dictionary<string, bool>(50);
        /// <summary>
        /// Tests changed since the last Save or Load. Save clears it once the .tec file has been
        /// written.
        /// </summary>
        public static Dictionary<string, bool> TestsModifiedButNotSavedList = new Dictionary<string, bool>(50);
        public static SortBy SortingBy = SortBy.None;
        public static SortOrder SortingOrder = SortOrder.None;
        private static FileStream CacheFileStream;
        /// <summary>
        /// Load sets it after it has made a file current. Being an AutoResetEvent, each Set
        /// releases a single waiter in WaitForAllTestParametersToLoad and then resets.
        /// </summary>
        private static AutoResetEvent LoadingTestParametersEvent = new AutoResetEvent(false);
        public static bool AreAllTestParametersLoaded = false;
        public static string Station = string.Empty;
        /// <summary>
        /// Recipes of the loaded configuration. Load, CreateEmptyTestConfigurationsCollection and
        /// ImportTestRecipe (when the collection is closed) replace it; Add and CompactAndRepair
        /// register tests in it.
        /// </summary>
        public static TestRecipeCollection TestRecipes = new TestRecipeCollection();
        /// <summary>
        /// Global spec collection keyed by meas code. Local TestSpec parameters hold only their
        /// meas code in the database and take their limits from here during Get.
        /// </summary>
        public static TestSpecs TestSpecsCollection = new TestSpecs();
        /// <summary>
        /// Filled only while GetFromDatabase runs SetAllParameters, then set back to null. While it
        /// is null, database lookups in GetParameterValueFromDataContainer find nothing.
        /// </summary>
        protected DataTable TestDatabaseParametersTable;
        /// <summary>
        /// Loaded parameters database. It is used whenever DataContainerToUse is Database, and many
        /// methods assume it is not null.
        /// </summary>
        private static TestParametersDatabase Database = null;
        /// <summary>
        /// Result of the last Compare or ImportTests. Merge applies the entries marked for merging,
        /// and ImportTests marks its newly added tests so that Merge keeps them.
        /// </summary>
        public static TestParameterDifferencesCollection TestParameterDifferences = null;
        /// <summary>
        /// Set by Compare and left referenced after it closes the database. The second ImportTests
        /// overload, called by Merge, reopens it to fetch tests that were deleted.
        /// </summary>
        private static TestParametersDatabase ComparingTestParametersDatabase = null;
        private static TestSpecs ComparingTestSpecsCollection = null;
        /// <summary>
        /// LoadTest derives this value from the class name when it is empty. GetFromDatabase reads
        /// this row first to choose which parameters class to create.
        /// </summary>
        [TestParameter(Name = "TEST_FUNCTION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = true, ValidRangeList = "",
        DependentParameters = "", Description = "Test application function executed for this test.  This is the function the engine calls to run this test.")]
        public string TestFunction { get; set; }
        [TestParameter(Name = "SITE_BYPASS", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "Comma delimited list of factory site IDs for bypassing (skip) this test.  If the current site ID is in this list, this test is skipped.  This can only be modified in Test Recipe editor.")]
        public string SiteBypass { get; set; }
        /// <summary>
        /// This property and the four PAUSE_ON properties below are the only flags
        /// CalculateBreakpointLevel combines. GetParameterDataGridViewIndex places each of them on
        /// the logging grid.
        /// </summary>
        [TestParameter(Name = "PAUSE_ON_TEST_SPEC_FAILURES", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "Pause testing when the test fails a test spec.")]
        public YesNoParameter PauseOnTestSpecFailures { get; set; }
        [TestParameter(Name = "PAUSE_ON_INFORMATION_LOG_EVENTS", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "Pause testing when the test logs a message with 'Information' log level.")]
        public YesNoParameter PauseOnInformationLogEvents { get; set; }
        [TestParameter(Name = "PAUSE_ON_ERROR_LOG_EVENTS", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "Pause testing when the test logs a message with 'Error' log level.")]
        public YesNoParameter PauseOnErrorLogEvents { get; set; }
        [TestParameter(Name = "PAUSE_ON_START_LOG_EVENTS", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "Pause testing when the test logs a message with 'Start' log level.")]
        public YesNoParameter PauseOnStartLogEvents { get; set; }
        [TestParameter(Name = "PAUSE_ON_STOP_LOG_EVENTS", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "Pause testing when the test logs a message with 'Stop' log level.")]
        public YesNoParameter PauseOnStopLogEvents { get; set; }
        /// <summary>
        /// GetParameterDataGridViewIndex returns -1 for this name, so grid edits never set it.
        /// </summary>
        [TestParameter(Name = "TEST_SPECS_FEATURE_SELECTOR", Units = "", DefaultValue = "", SiteParameter = false, Configurable = false, RequiredInDataContainer = false, ValidRangeList = "",
        DependentParameters = "", Description = "This is the model file column to use as the feature selector used to select proper test spec limits based on the feature value in this selector column.")]
        public string TestSpecsFeatureSelector { get; set; }
        #endregion

        #region Parameters With Attributes
        [TestParameter(Name = "TX_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = ">0",
        DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public int TxChannel { get; set; }
        /// <summary>
        /// Has no TestParameter attribute, so it is not written to the database. The
        /// deserialization constructor clears it.
        /// </summary>
        public string previousModelNumber { get; set; }

        [TestParameter(Name = "RX_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = ">0",
        DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public int RxChannel { get; set; }
        /// <summary>
        /// Counted up by UpdateAndSaveParameters and set back to 0 when the object is deserialized,
        /// so no count carries over from a stored file.
        /// </summary>
        public uint passingRadios { get; set; }
        #endregion

        #region Constructors And Destructors
        /// <summary>
        /// Used by Activator.CreateInstance in Create and by the fallback objects built when a test
        /// cannot be read.
        /// </summary>
        public TestParameters()
        {
        }

        /// <summary>
        /// The base constructor restores the serialized parameter values. The two runtime fields
        /// are then reset so each deserialized copy starts fresh.
        /// </summary>
        public TestParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.passingRadios = 0;

            previousModelNumber = string.Empty;
        }
        #endregion

        #region Method Overrides
        /// <summary>
        /// Builds or refreshes one class-typed parameter. A null parameter is created first:
        /// MeasureProcessParameters are built from NAME.Field entries, and any other type through a
        /// constructor that takes the attribute. Grid data is read by the parameter itself;
        /// database data gives only a TestSpec's meas code. A TestSpec is then swapped for the
        /// object the global collection returns for that code. Only newly created objects are
        /// stored on the property here; existing ones reach the caller through the ref argument.
        /// The method returns false when the data container could not supply the value.
        /// </summary>
        protected override bool SetNonPrimitiveParameter(PropertyInfo parameterInfo, DataContainerSource dataContainerSource, ref object parameter, string specifiedLookupPrefixName)
        {
            string errorMessage = string.Empty;
            bool rc = true;
            string parameterName = string.Empty;
            bool isNewlyCreatedParameter = false;
            Type propertyType = parameterInfo.PropertyType;

            // A null value means the property has not been assigned yet, so whatever object is
            // built below must be stored on the property at the end.
            if (parameter == null)
            {
                isNewlyCreatedParameter = true;
            }
            ParameterBaseAttribute parameterBaseAttribute = Parameters.GetParameterAttribute(parameterInfo);
            // The type is matched by its simple name only, so any type called
            // MeasureProcessParameters takes this path, whatever its namespace.
            if (propertyType.Name == "MeasureProcessParameters")
            {
                // Special case for MeasureProcessParameters type parameter.
                SetMeasureProcessValues(parameterBaseAttribute.Name, out parameter, dataContainerSource);
            }
            else
            {
                if (isNewlyCreatedParameter)
                {
                    // The parameter type must have a public constructor taking the attribute;
                    // otherwise Activator throws MissingMethodException and the exception leaves
                    // this method.
                    parameter = Activator.CreateInstance(propertyType, parameterBaseAttribute);
                }

                // Get the parameter name from the lookup prefix name, if it has been set,
                // for setting the parameter value from the data container.  Usually a specified lookup
                // prefix is used when we know we have an array data type and we are getting each element
                // in the array. 
                if (string.IsNullOrEmpty(specifiedLookupPrefixName))
                {
                    parameterName = parameterBaseAttribute.Name;
                }
                else
                {
                    // Case where we have array data type (specified lookup prefix name is set in this case).
                    parameterName = specifiedLookupPrefixName;
                }

                // In grid mode the parameter reads its own rows, which suits types such as
                // TestSpec that span several rows.
                if (dataContainerSource == DataContainerSource.DataGridView)
                {
                    // The grid is chosen by the attribute name even when parameterName is an array
                    // element prefix. An index of -1 means the parameter has no grid, so it keeps
                    // its value and rc stays true.
                    int dataGridViewToUse = GetParameterDataGridViewIndex(parameterBaseAttribute.Name, propertyType);
                    if (dataContainerSource == DataContainerSource.DataGridView && dataGridViewToUse >= 0)
                    {
                        rc = ((IParameter)parameter).SetFromDataGridView(parameterName, null, ParametersDataGridView[dataGridViewToUse]);
                    }
                }
                else if (dataContainerSource == DataContainerSource.Database && parameter is TestSpec)
                {
                    // Get the spec meas code from the database.
                    string measCode = string.Empty;
                    // The database stores a local spec only as its meas code; the limits are
                    // filled in by the global-collection swap below.
                    rc = GetParameterValueFromDataContainer(parameterName, parameter.GetType(), parameterBaseAttribute.RequiredInDataContainer,
                        DataContainerToUse, null, ref measCode, out errorMessage);
                    if (rc)
                    {
                        ((TestSpec)parameter).MeasCode = measCode;
                    }
                }
            }

            // When the data comes from the global grid, the swap is skipped so the object edited
            // there is kept. Otherwise a spec with a meas code is replaced by
            // TestSpecsCollection's entry for that code. If GetTestSpec returns null, the local
            // object is kept.
            if (parameter is TestSpec && rc && (int)dataContainerSource != (int)DataContainerSource.TestParametersGlobal)
            {
                // Sync the test spec with the global spec collection.
                TestSpec spec = (TestSpec)parameter;
                string name = spec.Name;

                spec = TestSpecsCollection.GetTestSpec(spec.MeasCode);
                // Preserve the name of the spec (this name has the parameter name associated with it).
                if (spec != null)
                {
                    // The parameter name is stored in Name and other code, such as SetTestSpecs,
                    // keys specs by it, so the local name is written back onto the object taken
                    // from the global collection.
                    spec.Name = name;
                    parameter = spec;
                }
            }

            // Only objects created in this call need SetParameter. A swapped spec for an existing
            // parameter goes back to the caller through ref.
            if (isNewlyCreatedParameter)
            {
                // Assign this new object to this parameter.
                SetParameter(parameterInfo, parameter);
            }
            
            return rc;
        }

        /// <summary>
        /// Finds one raw string value by parameter name. Database mode: reads the
        /// TestDatabaseParametersTable row whose TestParameterName matches; it returns false if the
        /// table is null or the name is missing, and parameterRequired is ignored. Grid mode:
        /// throws if no grids were assigned; it searches the grid chosen by
        /// GetParameterDataGridViewIndex, or reads a cell of the given row. An optional parameter
        /// still returns true when not found, and parameterValue then keeps what the caller passed
        /// in. Any other source returns false.
        /// </summary>
        protected override bool GetParameterValueFromDataContainer(string parameterName, Type parameterValueType, bool parameterRequired, DataContainerSource dataContainerSource,
            DataGridViewRow parameterRow, ref string parameterValue, out string errorMessage)
        {
            bool rc = false;
            errorMessage = string.Empty;

            if (dataContainerSource == DataContainerSource.Database)
            {
                if (TestDatabaseParametersTable != null)
                {
                    // If several rows carry the same name, the first row returned by Select wins.
                    DataRow[] dr = TestDatabaseParametersTable.Select(string.Format("TestParameterName = '{0}'", parameterName), "");
                    if (dr.Length > 0)
                    {
                        string paramValue = dr[0]["TestParameterValue"].ToString();
                        parameterValue = paramValue;
                        rc = true;
                    }
                }
            }
            else if (dataContainerSource == DataContainerSource.DataGridView)
            {
                if (ParametersDataGridView == null)
                {
                    errorMessage = "Cannot get parameter '" + parameterName + "' value from data grid view since ParametersDataGridView has not been assigned";
                    throw new TestApplicationException(TestAppErrorCode.CouldNotGetParameterValueSinceDataGridViewHasNotBeenAssigned, errorMessage,
                        TraceEventType.Critical);
                }

                // With no row given, rows are matched by their Name cell. With a row given,
                // parameterName is used as a column name of that row.
                if (parameterRow == null)
                {
                    // A grid index of -1 leaves rc false, so only the optional-parameter rule
                    // below can still report success.
                    int dataGridViewToUse = GetParameterDataGridViewIndex(parameterName, parameterValueType);
                    if (dataGridViewToUse >= 0)
                    {
                        // The !rc condition stops the scan at the first row whose Name matches.
                        for (int j = 0; j < ParametersDataGridView[dataGridViewToUse].RowCount && !rc; j++)
                        {
                            if (ParametersDataGridView[dataGridViewToUse].Rows[j].Cells["Name"].Value.ToString() == parameterName)
                            {
                                // An empty Value cell becomes an empty string instead of throwing
                                // on ToString.
                                if (ParametersDataGridView[dataGridViewToUse].Rows[j].Cells["Value"].Value == null)
                                {
                                    parameterValue = "";
                                }
                                else
                                {
                                    parameterValue = ParametersDataGridView[dataGridViewToUse].Rows[j].Cells["Value"].Value.ToString();
                                }
                                rc = true;
                            }
                        }
                    }
                }
                else
                {
                    parameterValue = parameterRow.Cells[parameterName].Value.ToString();
                    rc = true;
                }

                // A parameter not marked RequiredInDataContainer is reported as found, so a
                // missing grid row does not fail the whole set. The value then stays as it was.
                if (!parameterRequired)
                {
                    rc = true;
                }
            }

            if (!rc)
            {
                // The error text names the data container, which helps when the same name is
                // looked up in several sources.
                errorMessage = "Parameter '" + parameterName + "' not found in data continer " + dataContainerSource.ToString();
            }
            return rc;
        }
        #endregion Method Overrides

        #region Private Methods

        /// <summary>
        /// Builds a namespace-qualified name, e.g. testMethod "Foo" gives
        /// "Pritatro.Parameters.Test.FooParameters", and returns that type's public properties.
        /// Type.GetType with a name that has no assembly part searches only the calling assembly
        /// and the core library; if it finds nothing it returns null, and GetProperties then throws
        /// NullReferenceException.
        /// </summary>
        public static PropertyInfo[] GetTestParameterProperties(string testMethod)
        {
            string testParamClassQualifiedName = "Pritatro.Parameters.Test." + testMethod + "Parameters";
            Type testParamClassType = Type.GetType(testParamClassQualifiedName);
            return testParamClassType.GetProperties();
        }

        /// <summary>
        /// Writes one recipe and only the tests it uses into a new .tec file named after the recipe
        /// in WorkingDirectory. Each test is taken from the loaded configuration and copied into
        /// fresh temporary collections, and its local specs are merged into a fresh spec
        /// collection. Sync errors from all tests are collected, and any error cancels the save. It
        /// returns true with the file path, or false with the collected error text in the same out
        /// parameter. The background worker, when given, receives one step per recipe sequence row.
        /// </summary>
        public static bool ExportTestRecipe(TestRecipe recipeToExport, out string exportedTestRecipeFilePathOrErrorMessage,
            BackgroundWorker backgroundWorker)
        {
            string errorMessage = null;
            string syncErrorMessage = null;
            TestUiProgressUpdateInfo progressInfo;
            TestParametersDatabase exportTestParametersDatabase = CreateEmptyCollection();
            TestSpecs exportTestSpecsCollection = TestSpecs.CreateEmptyCollection();
            TestRecipeCollection exportTestRecipeCollection = TestRecipeCollection.CreateEmptyCollection();

            // Let the Test UI know how many steps we have to export the test recipe.
            if (backgroundWorker != null)
            {
                progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeExportTestRecipe,
                    string.Format("Exporting test recipe '{0}'...", recipeToExport.Name), 0);
                // The progress maximum is the number of TestSequences rows, while the loop below
                // steps once per name returned by GetTestNames.
                progressInfo.MaxProgressSteps = recipeToExport.TestSequences.Rows.Count;
                backgroundWorker.ReportProgress(0, progressInfo);
            }

            // Export each test name in the test recipe to a new database.
            foreach (string testName in recipeToExport.GetTestNames())
            {
                TestParameters testToExport = Get(testName);
                // updateCache is false, so the loaded cache is not touched. Passing the export
                // recipe collection registers each test there with version "1.0", just as Add does
                // for the loaded recipes.
                Add(testToExport, exportTestParametersDatabase, exportTestRecipeCollection, false);
                // TransferLocalSpecToGlobalSpec adds each local spec, or merges it into an
                // existing one, by meas code. The export file therefore holds exactly the specs
                // these tests reference.
                testToExport.SynchronizeTestSpecs(SyncTestSpecsOperation.TransferLocalSpecToGlobalSpec, exportTestSpecsCollection,
                    out syncErrorMessage);
                if (!string.IsNullOrEmpty(syncErrorMessage))
                {
                    // Messages pile up across tests, one per line, so every failing test is
                    // reported and not only the first.
                    errorMessage = errorMessage + syncErrorMessage + Environment.NewLine;
                }
                // Let the Test UI know we finish exporting this test.
                if (backgroundWorker != null)
                {
                    progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar);
                    backgroundWorker.ReportProgress(0, progressInfo);
                }
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                // The recipe object is also changed here: it receives the sampler scheme
                // parameters stored for it in the loaded recipes.
                recipeToExport.SamplerDataTransport = TestRecipes.GetSamplerSchemeParameters(recipeToExport.Name);
                exportTestRecipeCollection.AddTestRecipe(recipeToExport);
                // This sets the shared worker field, which stays set after the export, so later
                // work that reports through UserInterfaceWorkerThread uses this worker.
                Parameters.UserInterfaceWorkerThread = backgroundWorker;
                Save(recipeToExport.Name, null, exportTestParametersDatabase, exportTestSpecsCollection, exportTestRecipeCollection, false, false, out errorMessage);
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                // Same path that Save wrote: WorkingDirectory, recipe name and the .tec extension
                // from GetFileExtension(false).
                exportedTestRecipeFilePathOrErrorMessage = WorkingDirectory + recipeToExport.Name + GetFileExtension(false);
                return true;
            }
            else
            {
                exportedTestRecipeFilePathOrErrorMessage = errorMessage;
                return false;
            }
        }

        /// <summary>
        /// Imports one recipe and any tests it needs that the loaded configuration lacks, taking
        /// those tests from the same file. It returns the recipe name on success and null on cancel
        /// or failure; message holds the result text. An existing recipe of the same name is
        /// overwritten in place through Copy, and its sampler schemes are imported too.
        /// </summary>
        public static string ImportTestRecipe(string testRecipeName, string filePath, out string message)
        {
            List<string> testsInRecipeToImport = null;
            TestRecipe testRecipeToImport = null;
            List<string> testsActuallyImportedList = new List<string>();
            string importErrorMessages = null;
            string testRecipeNameRc = null;
            message = null;

            // Load the test recipe given either the information (test recipe name, full file path)
            // if given, or let the user specify a file path (and optionally a test recipe name) if not given.
            if (string.IsNullOrEmpty(testRecipeName))
            {
                testRecipeToImport = TestRecipe.Load(true, true, null, ref filePath, WorkingDirectory, "Test Recipe to Import");
            }
            else
            {
                testRecipeToImport = TestRecipe.Load(testRecipeName, filePath);
            }

            if (testRecipeToImport != null)
            {
                // A closed recipe collection is replaced by an empty one so the imported recipe
                // can be added to it.
                if (TestRecipes.State == ConnectionState.Closed)
                {
                    TestRecipes = TestRecipeCollection.CreateEmptyCollection();
                }
                testsInRecipeToImport = testRecipeToImport.CheckForMissingTestParametersObjects();
                if (testsInRecipeToImport.Count > 0)
                {
                    // The test recipe to import has tests that do not exist in the currently loaded tec file.  Import these test(s) from the importing tec file.
                    ImportTests(filePath, testsInRecipeToImport, null, false, null, out testsActuallyImportedList, out importErrorMessages);
                }
                // Success needs every missing test imported and no import errors. When no test was
                // missing, both counts are 0 and the recipe is still added.
                if (testsInRecipeToImport.Count == testsActuallyImportedList.Count && string.IsNullOrEmpty(importErrorMessages))
                {
                    TestRecipe existingTestRecipe = TestRecipes.Get(testRecipeToImport.Name);
                    if (existingTestRecipe == null)
                    {
                        TestRecipes.AddTestRecipe(testRecipeToImport);
                    }
                    else
                    {
                        existingTestRecipe.Copy(testRecipeToImport);
                        TestRecipes.ImportSamplerSchemes(testRecipeToImport, testRecipeToImport.Name, true);
                    }
                    testRecipeNameRc = testRecipeToImport.Name;
                    if (testsActuallyImportedList.Count == 0)
                    {
                        message = string.Format("Successfully imported test recipe '{0}'.", testRecipeToImport.Name);
                    }
                    else
                    {
                        message = string.Format("Successfully imported test recipe '{0}'.  Also imported {1} tests.",
                            testRecipeToImport.Name, testsActuallyImportedList.Count);
                    }
                }
                else
                {
                    // The message lists each test that was not imported, each followed by a comma,
                    // e.g. "...recipe:" then "A,B,".
                    if (testsInRecipeToImport.Count > testsActuallyImportedList.Count)
                    {
                        message = string.Format("Error importing test recipe '{0}':{1}Could not import the following tests that are in the importing test recipe:{1}",
                            testRecipeToImport.Name, Environment.NewLine);

                        foreach (string testNameToImport in testsInRecipeToImport)
                        {
                            if (!testsActuallyImportedList.Contains(testNameToImport))
                            {
                                message = string.Format("{0}{1},", message, testNameToImport);
                            }
                        }
                    }
                    // Import errors go after the missing-test list, or make up the whole message
                    // when no list was written.
                    if (!string.IsNullOrEmpty(importErrorMessages) && !string.IsNullOrEmpty(message))
                    {
                        message = string.Format("{0}{1}{2}", message, Environment.NewLine, importErrorMessages);
                    }
                    else if (string.IsNullOrEmpty(message))
                    {
                        message = importErrorMessages;
                    }
                }
            }
            else
            {
                // TestRecipe.Load returned null, so nothing was loaded; the caller gets
                // "Cancelled" and a null name.
                message = "Cancelled";
            }
            return testRecipeNameRc;
        }

        /// <summary>
        /// Imports tests into the loaded configuration, either from single-test binary files (empty
        /// tecFilePathToImportFrom; testsToImport holds paths) or from named tests in a .tec file.
        /// Tests already loaded are not replaced but are still compared, so their differences can
        /// be merged later. With no configuration loaded, an empty one is created and the
        /// comparison is skipped. The return value is true only when differences exist and
        /// mergeAllDifferences is false, which tells the caller to show them. WorkingDirectory is
        /// restored on a normal return.
        /// </summary>
        public static bool ImportTests(string tecFilePathToImportFrom, List<string> testsToImport, string productToImportEnhancedLimits, bool mergeAllDifferences,
            NotifyIcon testUserInterfaceNotifyIcon, out List<string> importedTests, out string errorMessage)
        {
            errorMessage = string.Empty;
            string warningMessage = string.Empty;
            string comparingFilename = string.Empty;
            TestParameters testToImport = null;
            List<string> testNamesToImport = new List<string>();
            string testNameToImport = null;
            string tempPath;
            bool isCreatingNewTec = false;

            TestParameterDifferences = null;
            importedTests = new List<string>();

            TestParametersDatabase importTestParametersDatabase = null;
            TestSpecs importTestSpecsCollection = null;
            tempPath = WorkingDirectory;

            // Each import begins with an empty differences collection; results from a previous
            // Compare or import are dropped.
            if (TestParameterDifferences == null)
            {
                TestParameterDifferences = new TestParameterDifferencesCollection();
            }
            else
            {
                TestParameterDifferences.Clear();
            }

            // With no loaded configuration, the imported tests become its whole content, and
            // isCreatingNewTec turns off the comparison and marking below.
            if (Database == null)
            {
                CreateEmptyTestConfigurationsCollection();
                isCreatingNewTec = true;
            }
            
            if (string.IsNullOrEmpty(tecFilePathToImportFrom))
            {
                // Scratch collections hold every readable imported test so that it can be compared
                // with the loaded configuration; they are disposed after the comparison.
                importTestParametersDatabase = CreateEmptyCollection();
                importTestSpecsCollection = TestSpecs.CreateEmptyCollection();
                foreach (string testToImportNameOrPath in testsToImport)
                {
                    warningMessage = null;
                    testToImport = null;
                    if (!string.IsNullOrEmpty(testToImportNameOrPath))
                    {
                        // LoadTest with a null path reads from WorkingDirectory, so the folder of
                        // each entry is made current before the load.
                        WorkingDirectory = Path.GetDirectoryName(testToImportNameOrPath) + @"\";

                        // An entry containing the single-test extension has it stripped; otherwise
                        // the whole file name is used. LoadTest adds the extension back either
                        // way.
                        if (testToImportNameOrPath.ToLower().Contains(GetFileExtension(true).ToLower()))
                        {
                            testNameToImport = Path.GetFileNameWithoutExtension(testToImportNameOrPath);
                        }
                        else
                        {
                            testNameToImport = Path.GetFileName(testToImportNameOrPath);
                        }

                        // When the load fails, the text is also shown as a 10-second balloon tip
                        // if an icon was given, and appended to errorMessage after a separator
                        // line.
                        if (!LoadTest(testNameToImport, null, DataContainerSource.BinaryFile, ref testToImport, out warningMessage))
                        {
                            if (testUserInterfaceNotifyIcon != null)
                            {
                                testUserInterfaceNotifyIcon.ShowBalloonTip(10000, "NexTest User Interface", warningMessage, ToolTipIcon.Error);
                            }
                            errorMessage = errorMessage + "\r\n=======================================================\r\n" + warningMessage;
                        }

                        // LoadTest puts its errors in warningMessage, so a failed load skips the
                        // spec and cache steps for this entry.
                        if (string.IsNullOrEmpty(warningMessage))
                        {
                            // Sync local to global spec to convert all spec parameters to measCodes and merge into global spec collection.
                            testToImport.SynchronizeTestSpecs(SyncTestSpecsOperation.TransferLocalSpecToGlobalSpec, importTestSpecsCollection,
                                out warningMessage);
                            if (string.IsNullOrEmpty(warningMessage))
                            {
                                // Every readable test goes into the scratch database, including
                                // tests already loaded, because the comparison needs both sides.
                                Add(testToImport, importTestParametersDatabase, null, false);
                                // Only tests unknown to the loaded configuration are added. Their
                                // specs are merged with onlyAddNewSpecs true, so existing global
                                // specs keep their limits and only new meas codes are added.
                                if (!ContainsTest(testNameToImport))
                                {
                                    Add(testToImport);
                                    testToImport.MergeTestSpecsToGlobalTestSpecsCache(null, true);
                                    importedTests.Add(testNameToImport);
                                    TestsModifiedButNotSavedList.Add(testNameToImport, true);
                                }
                                // Every readable entry is compared, including those skipped above
                                // because they were already loaded.
                                testNamesToImport.Add(testNameToImport);
                            }
                            else
                            {
                                if (testUserInterfaceNotifyIcon != null)
                                {
                                    testUserInterfaceNotifyIcon.ShowBalloonTip(10000, "NexTest User Interface", warningMessage, ToolTipIcon.Error);
                                }
                                errorMessage = errorMessage + "\r\n=======================================================\r\n" + warningMessage;
                            }
                        }
                    }
                }
            }
            else
            {
                // In .tec mode the whole file is loaded into out collections with updateCache
                // false, so the loaded configuration is not replaced. Load's messages end up in
                // errorMessage and warningMessage.
                WorkingDirectory = Path.GetDirectoryName(tecFilePathToImportFrom) + @"\";
                TestRecipeCollection tempTestRecipes = null;
                Load(Path.GetFileNameWithoutExtension(tecFilePathToImportFrom), null, false, false, false, false, out importTestParametersDatabase, out importTestSpecsCollection, out tempTestRecipes, out errorMessage, out warningMessage);
                testNamesToImport = testsToImport;
                foreach (string testName in testNamesToImport)
                {
                    if (!ContainsTest(testName))
                    {
                        // Get checks TestParameterObjects first and only then builds from the
                        // given database. The ContainsTest test above makes sure the name is not
                        // already part of the loaded configuration.
                        testToImport = Get(testName, true, false, importTestParametersDatabase, importTestSpecsCollection);
                        if (testToImport != null)
                        {
                            Add(testToImport);
                            testToImport.MergeTestSpecsToGlobalTestSpecsCache(null, true);
                            importedTests.Add(testName);
                            TestsModifiedButNotSavedList.Add(testName, true);
                        }
                        else
                        {
                            // A name missing from the .tec file ends the import with an exception
                            // at that test; tests before it stay imported.
                            throw new Exception(string.Format("Import tests error: Tec file '{0}' does not contain test '{1}'.", tecFilePathToImportFrom, testName));
                        }
                    }
                }
            }

            // The comparison runs only when there is something to compare and an existing
            // configuration to compare it with.
            if (testNamesToImport.Count > 0 && !isCreatingNewTec)
            {
                // Compare the imported test parameters with the target (global) spec collection and database.
                // If there are differences, then the differences will be reported to the user and the user optionally
                // merge the differences.
                TestParameterDifferences.Differences = Database.Compare(testNamesToImport, null, null, importTestParametersDatabase, TestSpecsCollection,
                    importTestSpecsCollection, null);
            }


            importTestParametersDatabase.Dispose();
            importTestSpecsCollection.Close();


            // Merging everything at once marks every difference and applies it with the given
            // product's limits, so the return value below is false.
            if (mergeAllDifferences)
            {
                TestParameterDifferences.SetAllDifferencesForMerging();
                Merge(productToImportEnhancedLimits);
            }
            else if (!isCreatingNewTec)
            {
                // Each newly imported test gets an entry flagged as added, marked and already
                // merged. Merge removes added tests only when IsMergeDone is false, so these tests
                // stay when the user merges the rest.
                if (TestParameterDifferences.Differences.Count > 0)
                {
                    foreach (string testName in importedTests)
                    {
                        TestParameterDifferences addedTestsForSelectAll = null;
                        if (!TestParameterDifferences.Differences.TryGetValue(testName, out addedTestsForSelectAll))
                        {
                            addedTestsForSelectAll = new TestParameterDifferences();
                            addedTestsForSelectAll.TestName = testName;
                            TestParameterDifferences.Differences.Add(addedTestsForSelectAll.TestName, addedTestsForSelectAll);
                        }
                        addedTestsForSelectAll.IsTestAdded = true;
                        addedTestsForSelectAll.IsMergeDone = true;
                        addedTestsForSelectAll.IsMarkedForMerging = true;
                    }

                    if (!string.IsNullOrEmpty(productToImportEnhancedLimits))
                    {
                        TestParameterDifferences.SetProductEnhancedLimitsForMerging(productToImportEnhancedLimits);
                    }
                }
            }
            WorkingDirectory = tempPath;
            // True tells the caller that differences are waiting for the user to review and merge.
            return ((TestParameterDifferences != null) && (TestParameterDifferences.Differences.Count > 0) && (!mergeAllDifferences));
        }

        /// <summary>
        /// Copies tests from a source configuration into the loaded one and returns them keyed by
        /// name. The test names are the union of testsToImport and the recipe's tests, or every
        /// test in the source when both are null. Unlike the first overload, names already loaded
        /// are added again: Add replaces their cache entry and writes them to the loaded database
        /// or cache index, and each is flagged as modified but not saved.
        /// </summary>
        public static SortedList<string, TestParameters> ImportTests(string tecFilePath, TestRecipe testRecipeToImportTestsFrom,
            List<string> testsToImport, bool importFromComparingTecFile)
        {
            SortedList<string, bool> testsToImportList = new SortedList<string, bool>();
            SortedList<string, TestParameters> importedTestList = new SortedList<string, TestParameters>();
            TestParametersDatabase databaseToImportFrom = null;
            TestSpecs testSpecsToImportFrom = null;
            TestRecipeCollection testRecipesToImport = null;
            string tempWorkingDirectory = string.Empty;
            string tempWorkingFilename = string.Empty;
            TestParameters testToImport = null;
            bool isValidTestParametersCollectionToImportFrom = false;

            // Set the ".tec" file or database collection to use as the import source.  This can be a:
            //  a) ".tec" file given by the caller,
            //  b) comparing ".tec" file if it is already loaded and the caller specifies this.
            //  c) already loaded ".tec" file.
            if (string.IsNullOrEmpty(tecFilePath))
            {
                // Merge uses this branch, after Compare has filled the Comparing fields, to fetch
                // tests marked as deleted.
                if (importFromComparingTecFile && ComparingTestParametersDatabase != null && ComparingTestSpecsCollection != null)
                {
                    databaseToImportFrom = ComparingTestParametersDatabase;
                    testSpecsToImportFrom = ComparingTestSpecsCollection;
                    isValidTestParametersCollectionToImportFrom = true;
                }
                else if (Database != null && TestSpecsCollection != null)
                {
                    databaseToImportFrom = Database;
                    testSpecsToImportFrom = TestSpecsCollection;
                    testRecipesToImport = TestRecipes;
                    isValidTestParametersCollectionToImportFrom = true;
                }
            }
            else
            {
                // A .tec path is loaded into separate collections, so the loaded configuration is
                // not replaced.
                isValidTestParametersCollectionToImportFrom = LoadWithNoCacheUpdate(tecFilePath, null, null, out databaseToImportFrom,
                    out testSpecsToImportFrom, out testRecipesToImport, out tempWorkingDirectory, out tempWorkingFilename);
            }

            if (isValidTestParametersCollectionToImportFrom)
            {
                if (databaseToImportFrom != null)
                {
                    // Compare closes the comparing database when it finishes, so it is opened
                    // again here before it is read.
                    databaseToImportFrom.Open();
                }

                if (testsToImport != null)
                {
                    foreach (string testName in testsToImport)
                    {
                        // SortedList.Add throws ArgumentException on a duplicate key, so
                        // testsToImport must not repeat a name.
                        testsToImportList.Add(testName, true);
                    }
                }
                if (testRecipeToImportTestsFrom != null)
                {
                    List<string> testsInRecipeToImport = testRecipeToImportTestsFrom.GetTestNames();
                    foreach (string testName in testsInRecipeToImport)
                    {
                        if (!testsToImportList.ContainsKey(testName))
                        {
                            testsToImportList.Add(testName, true);
                        }
                    }
                }

                if (testsToImport == null && testRecipeToImportTestsFrom == null)
                {
                    IList<string> testNames = databaseToImportFrom.GetAllTestNames();
                    foreach (string testName in testNames)
                    {
                        if (!testsToImportList.ContainsKey(testName))
                        {
                            testsToImportList.Add(testName, true);
                        }
                    }
                }

                // SortedList keys come out in sorted order, so tests are imported alphabetically
                // whatever order the caller gave.
                foreach (string testName in testsToImportList.Keys)
                {
                    // Get returns an object already in TestParameterObjects without reading
                    // databaseToImportFrom. Merge clears that cache before calling here, so the
                    // deleted tests come from the comparing database.
                    testToImport = Get(testName, true, false, databaseToImportFrom, testSpecsToImportFrom);
                    if (testToImport != null && !importedTestList.ContainsKey(testName))
                    {
                        importedTestList.Add(testName, testToImport);

                        Add(testToImport);
                        AddTestToModifiedButNotSavedList(testName);
                    }
                }
            }
            return importedTestList;
        }

        /// <summary>
        /// Reads one test from WorkingDirectory, or from path, plus testName and the single-test
        /// extension, as XML or binary. A non-null testParameters is passed to the deserializer
        /// through ref. Validation errors are turned off while the file is read and turned back on
        /// in finally. The name stored in the file must equal testName. Any exception becomes an
        /// error message and a false return, and the progress step is reported whether or not the
        /// load worked.
        /// </summary>
        public static bool LoadTest(string testName, string path, DataContainerSource fileType,
            ref TestParameters testParameters, out string errorMessage)
        {
            bool rc = false;
            Parameters testParametersBase = null;
            errorMessage = string.Empty;
            string fullyQualifiedNameOfFile = string.Empty;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                if (string.IsNullOrEmpty(path))
                {
                    fullyQualifiedNameOfFile = WorkingDirectory + testName + GetFileExtension(true);
                }
                else
                {
                    fullyQualifiedNameOfFile = path + testName + GetFileExtension(true);
                }

                if (testParameters != null)
                {
                    testParametersBase = testParameters;
                }

                // Missing or mismatched parameter values must not stop the deserialization; they
                // are reported by the warning below.
                IgnoreInvalidOrMissingParameterValueErrors = true;
                if (fileType == DataContainerSource.XmlFile)
                {
                    DeserializeFromXml(ref testParametersBase, fullyQualifiedNameOfFile, typeof(TestParameters).Namespace);
                }
                else if (fileType == DataContainerSource.BinaryFile)
                {
                    DeserializeFromBinary(ref testParametersBase, fullyQualifiedNameOfFile);
                }
                testParameters = (TestParameters)testParametersBase;

                // Initialize the test function from the parameters class name if it is not set.
                if (string.IsNullOrEmpty(testParameters.TestFunction))
                {
                    // Every "Parameters" in the class name is removed, e.g. class FooParameters
                    // gives test function "Foo".
                    testParameters.TestFunction = testParameters.GetType().Name.Replace("Parameters", "");
                }

                // The file name must equal the TestName stored inside, because renames are meant
                // to go through RenameTest, which keeps the two in step.
                if (testName != testParameters.TestName)
                {
                    errorMessage = "File name '" + fullyQualifiedNameOfFile + "' does not match test name of '" + testParameters.TestName +
                        "' that is in the file.";
                }
                if (string.IsNullOrEmpty(errorMessage))
                {
                    rc = true;
                    // The load still succeeds; the user is only warned that some parameters must
                    // be fixed and saved again.
                    if (testParameters.IsParameterMissingOrHasTypeMismatchInDataContainer())
                    {
                        MessageBox.Show("Warning!  Test '" + testParameters.TestName + "' has some parameters in its test function '" + testParameters.TestFunction +
                            "' that are missing or have type mismatches in its data container file compared to this version of the test application DLL.\r\nPlease update " +
                            "these parameter values highlighted in red in the Test User Interface and re-save; otherwise, this test will error out loading its parameters during " +
                            "NexTest testing.", "Test User Interface", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    errorMessage = "Error loading test " + testName + " from local file:\r\n\r\n" + errorMessage;
                }
            }
            catch (Exception ex)
            {
                // The inner exception is added because serializer failures often carry the real
                // cause there.
                if (ex.InnerException != null)
                {
                    errorMessage = "Error loading test " + testName + " from local file:\r\n\r\n" + ex.Message + "\r\n" + ex.InnerException.Message;
                }
                else
                {
                    errorMessage = "Error loading test " + testName + " from local file:\r\n\r\n" + ex.Message;
                }
            }
            finally
            {
                // The step is reported in finally so a progress bar sized to the number of tests
                // advances once per attempt, failed or not.
                if (UserInterfaceWorkerThread != null)
                {
                    TestUiProgressUpdateInfo testUiProgressUpdateInfo = new TestUiProgressUpdateInfo();
                    testUiProgressUpdateInfo.CurrentTask = TestUiProgressUpdateInfo.Task.StepProgressBar;
                    if (testParameters != null)
                    {
                        testUiProgressUpdateInfo.TestName = testParameters.TestName;
                    }
                    UserInterfaceWorkerThread.ReportProgress(0, testUiProgressUpdateInfo);
                }

                Cursor.Current = Cursors.Default;
                IgnoreInvalidOrMissingParameterValueErrors = false;
            }
            return rc;
        }

        /// <summary>
        /// Writes one test to WorkingDirectory + TestName + the single-test extension. Failures are
        /// shown in a message box and make the method return false.
        /// </summary>
        public static bool Save(TestParameters testParameters, DataContainerSource fileType)
        {
            bool rc = false;

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                if (fileType == DataContainerSource.XmlFile)
                {
                    SerializeToXml(testParameters, WorkingDirectory + testParameters.TestName + GetFileExtension(true));
                }
                else if (fileType == DataContainerSource.BinaryFile)
                {
                    SerializeToBinary((Parameters)testParameters, WorkingDirectory + testParameters.TestName + GetFileExtension(true));
                }
                rc = true;
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    MessageBox.Show("Error saving test " + testParameters.TestName + " to local file:\r\n\r\n" + ex.Message +
                        "\r\n" + ex.InnerException.Message, "Test User Interface", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Error saving test " + testParameters.TestName + " to local file:\r\n\r\n" + ex.Message, "Test User Interface",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return rc;
        }

        /// <summary>
        /// Maps a parameter to the index of the grid that shows it, using DataContainerSource
        /// values as indexes. Arrays use their element type. TestSpec and MeasureProcessParameters
        /// types get their own grids; then LOGGING_LEVEL and the PAUSE_ON names go to the logging
        /// grid; TEST_SPECS_FEATURE_SELECTOR gets -1 (no grid); everything else gets the global
        /// grid. Types are checked first, so a TestSpec[] named like a logging parameter still goes
        /// to the spec grid.
        /// </summary>
        protected override int GetParameterDataGridViewIndex(string parameterName, Type parameterType)
        {
            int dataGridViewToUse = (int)DataContainerSource.TestParametersGlobal;
            Type type = parameterType;
            if (parameterType.IsArray)
            {
                type = parameterType.GetElementType();
            }

            if (type.Name == "TestSpec")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestSpec;
            }
            else if (type.Name == "MeasureProcessParameters")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersMeasureProcess;
            }
            else if (parameterName == "LOGGING_LEVEL")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_TEST_SPEC_FAILURES")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_INFORMATION_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_ERROR_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_CRITICAL_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_WARNING_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_VERBOSE_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_START_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_STOP_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_SUSPEND_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_RESUME_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "PAUSE_ON_TRANSFER_LOG_EVENTS")
            {
                dataGridViewToUse = (int)DataContainerSource.TestParametersTestLogging;
            }
            else if (parameterName == "TEST_SPECS_FEATURE_SELECTOR")
            {
                dataGridViewToUse = -1;
            }
            return dataGridViewToUse;
        }

        /// <summary>
        /// Copies this test's specs into the global collection by meas code. Specs with no meas
        /// code are skipped. An unknown code is added and registered as changed. A known code is
        /// left alone when onlyAddNewSpecs is true; otherwise the local spec is merged into the
        /// global one for the given product, and the global one is added and registered again only
        /// when Merge reports a change.
        /// </summary>
        public void MergeTestSpecsToGlobalTestSpecsCache(string product, bool onlyAddNewSpecs)
        {
            TestSpec specToMerge;
            foreach (TestSpec testSpec in GetTestSpecs())
            {
                if (string.IsNullOrEmpty(testSpec.MeasCode) == false)
                {
                    specToMerge = TestSpecsCollection.GetTestSpec(testSpec.MeasCode);
                    if (specToMerge != null)
                    {
                        if (onlyAddNewSpecs == false)
                        {
                            if (specToMerge.Merge(testSpec, product))
                            {
                                TestSpecsCollection.AddTestSpec(specToMerge);
                                TestSpecsCollection.RegisterChangedTestSpec(specToMerge);
                            }
                        }
                    }
                    else
                    {
                        TestSpecsCollection.AddTestSpec(testSpec);
                        TestSpecsCollection.RegisterChangedTestSpec(testSpec);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a warning when a measure process takes its limits from a meas code that this
        /// test has no spec for but the global collection does, and null when there is no such
        /// case. Processes without LimitMeasCode are ignored, and so are codes the global
        /// collection does not know either.
        /// </summary>
        public string GetMeasureProcessesWithMissingTestSpecs()
        {
            string warningMessage = null;
            // Keyed by meas code, so two parameters sharing one spec count once.
            Dictionary<string, TestSpec> testSpecsNeededMeasurementProcess = new Dictionary<string, TestSpec>();
            List<MeasureProcessing.MeasureProcessParameters> testSpecProcessesNeededMeasurementProcess = new List<MeasureProcessing.MeasureProcessParameters>();

            PropertyInfo[] propertiesOfTestParameters = this.GetType().GetProperties();
            for (int i = 0; i < propertiesOfTestParameters.Length; i++)
            {
                object parameter = GetParameter(propertiesOfTestParameters[i]);
                if (parameter is MeasureProcessing.MeasureProcessParameters)
                {
                    MeasureProcessing.MeasureProcessParameters measProcessParameters = (MeasureProcessing.MeasureProcessParameters)parameter;
                    if (string.IsNullOrEmpty(measProcessParameters.LimitMeasCode) == false)
                    {
                        testSpecProcessesNeededMeasurementProcess.Add(measProcessParameters);
                    }
                }
                else if (parameter is TestSpec)
                {
                    TestSpec spec = (TestSpec)parameter;
                    if (testSpecsNeededMeasurementProcess.ContainsKey(spec.MeasCode) == false && TestSpec.IsNullOrEmpty(spec) == false)
                    {
                        testSpecsNeededMeasurementProcess.Add(spec.MeasCode, spec);
                    }
                }
                else if (parameter is TestSpec[])
                {
                    TestSpec[] specs = (TestSpec[])parameter;
                    foreach (TestSpec collectedSpec in specs)
                    {
                        if (testSpecsNeededMeasurementProcess.ContainsKey(collectedSpec.MeasCode) == false
                            && TestSpec.IsNullOrEmpty(collectedSpec) == false)
                        {
                            testSpecsNeededMeasurementProcess.Add(collectedSpec.MeasCode, collectedSpec);
                        }
                    }
                }
            }

            // See if all the processes have a test spec in the test.
            for (int i = 0; i < testSpecProcessesNeededMeasurementProcess.Count; i++)
            {
                MeasureProcessing.MeasureProcessParameters processParameters = testSpecProcessesNeededMeasurementProcess[i];
                if (testSpecsNeededMeasurementProcess.ContainsKey(processParameters.LimitMeasCode) == false
                    && TestSpecsCollection.ContainsSpec(processParameters.LimitMeasCode))
                {
                    // NexTest has the spec, but the test does not.
                    warningMessage = string.Format("MeasureProcess '{0}' is using a test spec with measCode of '{1}' to get inspec limits, but this test spec is not defined in this test.  This is allowed but please verify if this configuration is intended.\r\n",
                        processParameters.ProcessName, processParameters.LimitMeasCode);
                }
            }

            return warningMessage;
        }

        /// <summary>
        /// Gathers every TestSpec held by this object's public properties, flattening TestSpec[]
        /// properties element by element. Unset properties are null and fail both type tests, so
        /// they are skipped.
        /// </summary>
        public List<TestSpec> GetTestSpecs()
        {
            List<TestSpec> testSpecs = new List<TestSpec>(50);
            PropertyInfo[] propertiesOfTestParameters = this.GetType().GetProperties();
            for (int i = 0; i < propertiesOfTestParameters.Length; i++)
            {
                object parameter = GetParameter(propertiesOfTestParameters[i]);
                if (parameter is TestSpec)
                {
                    testSpecs.Add((TestSpec)parameter);
                }
                else if (parameter is TestSpec[])
                {
                    TestSpec[] specs = (TestSpec[])parameter;
                    foreach (TestSpec collectedSpec in specs)
                    {
                        testSpecs.Add(collectedSpec);
                    }
                }
            }
            return testSpecs;
        }

        /// <summary>
        /// Specs are matched only by MeasCode, not by Name or limits.
        /// </summary>
        private bool ContainsTestSpec(TestSpec specToFind)
        {
            bool contains = false;
            List<TestSpec> testSpecList = GetTestSpecs();
            foreach (TestSpec testSpec in testSpecList)
            {
                if (testSpec.MeasCode.Equals(specToFind.MeasCode))
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }
        #endregion

        #region Callback
        /// <summary>
        /// Counts one more passing unit and then writes this test's parameters to the loaded
        /// database. Nothing is written when no database is loaded.
        /// </summary>
        public void UpdateAndSaveParameters()
        {
            passingRadios += 1;
            UpdateHistoricalData();
        }
        #endregion

        #region Static Functions

        /// <summary>
        /// Deserializes a test parameters object from the given memory stream and adds it to the cache.
        /// </summary>
        public static TestParameters DeserializeFromMemory(string testName, MemoryStream memoryStream)
        {
            // Reads the whole stream from the start with the parameters binder. On any failure it
            // makes a placeholder through CreateTypeMissingParametersObject, so a test that cannot
            // be read still appears in the list. The result is always passed to Add, which in
            // database mode also writes it to Database. The stream is disposed here, so the caller
            // must not use it again.
            TestParameters testParameters = null;
            BinaryFormatter deserializeFormatter = new BinaryFormatter();
            deserializeFormatter.Binder = new ParametersSerializationBinder();
            // The read starts at position 0 whatever the stream's current position is.
            memoryStream.Position = 0;
            try
            {
                testParameters = (TestParameters)deserializeFormatter.Deserialize(memoryStream);
            }
            catch (Exception ex)
            {
                testParameters = CreateTypeMissingParametersObject(testName, ex, memoryStream);
            }
            Add(testParameters);
            memoryStream.Dispose();
            return testParameters;
        }

        /// <summary>
        /// Builds a placeholder test for a stream that would not deserialize. The missing type name
        /// is taken from the exception text: the word after "type ", e.g. "...find type
        /// Foo.BarParameters from..." gives "Foo.BarParameters", or "Unknown" when no such token is
        /// found. Without a test name it picks the first free "zzz_&lt;type&gt;(n)" with n counting
        /// from 1. It flags the object ParametersTypeMissingInExecutingAssembly and records it in
        /// MissingTypes, which lets CompactAndRepair remove it later.
        /// </summary>
        private static TestParameters CreateTypeMissingParametersObject(string testName, Exception ex, MemoryStream memoryStream)
        {
            string unknownParameterType = "Unknown";
            TestParameters testParameters = null;
            bool isTestNameAlreadyUsed = true;
            string innerExMessage = string.Empty;

            if (ex.InnerException != null)
            {
                innerExMessage = ex.InnerException.Message;
            }
            else
            {
                innerExMessage = ex.Message;
            }

            int posOfTypeToken = innerExMessage.IndexOf("type ", 0);
            if (posOfTypeToken > -1)
            {
                // The name starts 5 characters past the token, right after "type ", and ends at
                // the next space; with no space after it, "Unknown" is kept.
                int posOfSpace = innerExMessage.IndexOf(" ", posOfTypeToken + 5);
                if (posOfSpace > -1)
                {
                    unknownParameterType = innerExMessage.Substring(posOfTypeToken + 5, posOfSpace - (posOfTypeToken + 5));
                }
            }

            #region Create Test Parameters
            DataContainerSource dataSource = DataContainerToUse;
            DataContainerToUse = DataContainerSource.None;  // Turn off getting values from any data source (since we most like don't have a valid one at this point).
            testParameters = new TestParameters();
            testParameters.InvalidParametersMessage = "Deserialization error: " + innerExMessage;
            testParameters.InvalidParametersMessage += "\r\n You can still make changes to other tests and save back to the tests configurations (.tec) file, but you cannot edit this test.";
            testParameters.InvalidParametersMessage += "\r\nNote that you are using NexTest version " + AssemblyVersionOfExecutingAssembly +
                                                       " and the tests configurations file was last updated with version " + AssemblyVersionUsedToSave + ".";
            // The data source is restored right after construction, so only the constructor runs
            // without one.
            DataContainerToUse = dataSource;

            if (string.IsNullOrEmpty(testName))
            {
                int attempts = 1;
                while (isTestNameAlreadyUsed)
                {
                    testParameters.TestName = "zzz_" + unknownParameterType + "(" + attempts + ")";
                    // Only cached objects are checked, e.g. when zzz_Unknown(1) is taken, the next
                    // candidate is zzz_Unknown(2).
                    isTestNameAlreadyUsed = TestParameterObjects.ContainsKey(testParameters.TestName);
                    attempts += 1;
                }
            }
            else
            {
                testParameters.TestName = testName;
            }
            testParameters.ParametersTypeMissingInExecutingAssembly = true;
            MissingTypes.Add(testParameters.TestName);

            #endregion Create Test Parameters
            return testParameters;
        }

        /// <summary>
        /// Rebuilds this test's specs. Arrays are resized first. The specs are cleared (the old
        /// ones are kept by Name), meas codes are built by the subclass hook, and global limits are
        /// copied in by meas code. Saved specs are put back only where the new spec fails
        /// validation. Then the limit hook runs and the local specs are pushed into the global
        /// collection. Any warning from that push is thrown as an exception.
        /// </summary>
        public void AutoAssignTestSpecs()
        {
            string warningMessage = string.Empty;
            int numberOfTestSpecsTransfered = 0;

            UpdateArraySizes();

            // Clear out all test specs of this test first.
            Dictionary<string, TestSpec> testSpecList = SetTestSpecs(null, true, true);

            AutoBuildTestSpecMeasCodes();

            List<TestSpec> testSpecsThatNeedToBeCompleted = new List<TestSpec>();
            // A warning here, e.g. a meas code not in the global collection, does not stop the
            // method; only the later push can throw.
            SynchronizeTestSpecs(SyncTestSpecsOperation.TransferGlobalLimitsToLocalSpec, TestSpecsCollection, out warningMessage);

            if (numberOfTestSpecsTransfered != 0)
            {
                SetTestSpecs(testSpecList, false, false);
            }
            else
            {
                // onlySetInvalidTestSpecs true keeps every spec that got valid limits from the
                // global collection and puts back the saved spec for each one that did not.
                SetTestSpecs(testSpecList, false, true);
                AutoBuildTestSpecLimits();
                SynchronizeTestSpecs(SyncTestSpecsOperation.TransferLocalSpecToGlobalSpec, TestSpecsCollection, out warningMessage);
                if (string.IsNullOrEmpty(warningMessage) == false)
                {
                    throw new Exception(warningMessage);
                }
            }
        }

        /// <summary>
        /// Empty in the base class, so tests without an override keep whatever meas codes they
        /// already hold.
        /// </summary>
        protected virtual void AutoBuildTestSpecMeasCodes()
        {
        }

        /// <summary>
        /// Empty in the base class; subclasses override it to fill limits for specs that the global
        /// collection could not supply.
        /// </summary>
        protected virtual void AutoBuildTestSpecLimits()
        {
        }

        /// <summary>
        /// Walks the spec properties and array elements and returns the specs as they were before
        /// any change, keyed by Name; two specs with the same Name throw ArgumentException. With
        /// clearAllTestSpecs, each spec is replaced by a cleared clone. Otherwise a spec is
        /// replaced from specsToSet (looked up by Name) when it is invalid or when
        /// onlySetInvalidTestSpecs is false. Example: with onlySetInvalidTestSpecs true, a valid
        /// spec A stays, while an invalid spec B becomes specsToSet["B"] if that key exists.
        /// specsToSet must not be null when clearing is off and specs exist.
        /// </summary>
        private Dictionary<string, TestSpec> SetTestSpecs(Dictionary<string, TestSpec> specsToSet, bool clearAllTestSpecs, bool onlySetInvalidTestSpecs)
        {
            TestSpec testSpec = null;
            TestSpec clonedTestSpec = null;
            Dictionary<string, TestSpec> currentTestSpecList = new Dictionary<string, TestSpec>(50);
            string errorMessage = null;

            PropertyInfo[] propertiesOfTestParameters = GetType().GetProperties();
            foreach (PropertyInfo propInfo in propertiesOfTestParameters)
            {
                object parameter = GetParameter(propInfo);
                if (parameter is TestSpec)
                {
                    testSpec = parameter as TestSpec;
                    currentTestSpecList.Add(testSpec.Name, testSpec);
                    if (clearAllTestSpecs)
                    {
                        clonedTestSpec = (TestSpec)testSpec.Clone();
                        clonedTestSpec.Clear();
                        SetParameter(propInfo, clonedTestSpec);
                    }
                    else if (testSpec.IsParameterValueValid(out errorMessage) == false || onlySetInvalidTestSpecs == false)
                    {
                        if (specsToSet.TryGetValue(testSpec.Name, out clonedTestSpec))
                        {
                            SetParameter(propInfo, clonedTestSpec);
                        }
                    }
                }
                else if (parameter is TestSpec[])
                {
                    // i is the element index given to SetParameter, so each array slot is replaced
                    // on its own.
                    int i = 0;
                    TestSpec[] arrayOfTestSpecs = (TestSpec[])parameter;
                    foreach (TestSpec collectedTestSpec in arrayOfTestSpecs)
                    {
                        testSpec = collectedTestSpec;
                        currentTestSpecList.Add(testSpec.Name, testSpec);
                        if (clearAllTestSpecs)
                        {
                            clonedTestSpec = (TestSpec)testSpec.Clone();
                            clonedTestSpec.Clear();
                            SetParameter(propInfo, clonedTestSpec, i);
                        }
                        else if (testSpec.IsParameterValueValid(out errorMessage) == false || onlySetInvalidTestSpecs == false)
                        {
                            if (specsToSet.TryGetValue(testSpec.Name, out clonedTestSpec))
                            {
                                SetParameter(propInfo, clonedTestSpec, i);
                            }                            
                        }
                        i++;
                    }
                }
            }

            return currentTestSpecList;
        }

        /// <summary>
        /// Combines the BreakpointType flag values of the five pause properties set to Yes.
        /// Example: error and stop pauses set to Yes give (int)Error | (int)Stop; all No gives 0.
        /// </summary>
        private int CalculateBreakpointLevel()
        {
            int breakPointLevel = 0;
            if (this.PauseOnErrorLogEvents == YesNoParameter.Yes)
            {
                breakPointLevel |= (int)BreakpointType.Error;
            }
            if (this.PauseOnInformationLogEvents == YesNoParameter.Yes)
            {
                breakPointLevel |= (int)BreakpointType.Information;
            }
            if (this.PauseOnStartLogEvents == YesNoParameter.Yes)
            {
                breakPointLevel |= (int)BreakpointType.Start;
            }
            if (this.PauseOnStopLogEvents == YesNoParameter.Yes)
            {
                breakPointLevel |= (int)BreakpointType.Stop;
            }
            if (this.PauseOnTestSpecFailures == YesNoParameter.Yes)
            {
                breakPointLevel |= (int)BreakpointType.TestSpecFailures;
            }
            return breakPointLevel;
        }

        /// <summary>
        /// Applies grid edits to this test. If the grids give an error, the method returns false
        /// with that text and nothing further is done. Otherwise it stamps the current time and the
        /// executing assembly version, runs the updated-parameters check, returns any
        /// measure-process warning, and flags the test as modified but not saved.
        /// </summary>
        public bool ApplyTestParameterChanges(DataGridView[] testDataGridViews, out string errorMessage, out string warningMessage)
        {
            bool rc = false;
            errorMessage = string.Empty;
            warningMessage = string.Empty;
            string invalidParametersMessage = string.Empty;
            SetAllParametersFromDataGridView(testDataGridViews, out errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
            {
                rc = true;
                this.LastUpdatedDateTime = DateTime.Now;
                this.Version = AssemblyVersionOfExecutingAssembly;
                this.AreAllParameterValuesValid(out invalidParametersMessage, ValidParmeterCheck.ParametersWereUpdated);
                warningMessage = this.GetMeasureProcessesWithMissingTestSpecs();
                AddTestToModifiedButNotSavedList(this.TestName);
            }
            return rc;
        }

        /// <summary>
        /// Database mode counts the database's tests and cache mode counts CacheIndexTable entries;
        /// with no database, 0. Index loops here, e.g. Find and SortTests, run from 0 to this value
        /// with Get(i).
        /// </summary>
        public static int Count
        {
            get
            {
                if (DataContainerToUse == DataContainerSource.Database)
                {
                    if (Database != null)
                    {
                        return Database.TestCount;
                    }
                }
                else
                {
                    if (CacheIndexTable != null)
                    {
                        return CacheIndexTable.Count;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Counts only the objects already unpacked, which can be fewer than Count because Get
        /// fills the cache lazily.
        /// </summary>
        public static int UnpackedCount
        {
            get
            {
                return TestParameterObjects.Count;
            }
        }

        /// <summary>
        /// Returns a list of all test names in cache.
        /// </summary>
        /// <returns></returns>
        public static IList<string> GetAllTestNames()
        {
            // Database mode needs Database set. Cache mode returns SortedList.Keys, a live
            // read-only view that changes as CacheIndexTable changes.
            if (DataContainerToUse == DataContainerSource.Database)
            {
                return Database.GetAllTestNames();
            }
            else
            {
                return CacheIndexTable.Keys;
            }
        }

        /// <summary>
        /// Deseralizes each TestParameters object in the cache into memory.
        /// </summary>
        public static IList<TestParameters> GetAll()
        {
            // Gets every test so all of them are unpacked, then returns the live Values of
            // TestParameterObjects. The result can include objects cached under other names and
            // leaves out tests that Get could not build.
            if (DataContainerToUse == DataContainerSource.Database)
            {
                IList<string> testNameList = Database.GetAllTestNames();
                foreach (string testName in testNameList)
                {
                    Get(testName);
                }
            }
            else
            {
                foreach (string testName in CacheIndexTable.Keys)
                {
                    Get(testName);
                }
            }
            return TestParameterObjects.Values;
        }

        /// <summary>
        /// Central lookup. A cached object is returned as is, whatever source is passed. On a miss
        /// with deserializeIfNotInCache, the test is read from the cache file (binary mode) or from
        /// testParametersDatabase (database mode); other modes give null. A new object gets
        /// CustomInitialize and then global limits copied into its local specs; sync warnings are
        /// ignored. addToCache affects only the database path, because DeserializeFromMemory always
        /// adds to the cache.
        /// </summary>
        private static TestParameters Get(string testName, bool deserializeIfNotInCache, bool addToCache,
            TestParametersDatabase testParametersDatabase, TestSpecs globalTestSpecs)
        {
            TestParameters testParameters = null;
            MemoryStream memoryStream = null;         
            string errorMessage = string.Empty;

            if (TestParameterObjects.TryGetValue(testName, out testParameters) == false && deserializeIfNotInCache)
            {
                if (DataContainerToUse == DataContainerSource.BinaryFile)
                {
                    memoryStream = LoadTestParametersFromCacheFile(testName);
                    if (memoryStream != null)
                    {
                        testParameters = DeserializeFromMemory(testName, memoryStream);
                    }
                }
                else if (DataContainerToUse == DataContainerSource.Database)
                {
                    testParameters = GetFromDatabase(testName, testParametersDatabase, addToCache);
                }
                
                if (testParameters != null)
                {
                    testParameters.CustomInitialize();
                    // Synchronize the test spec limits of each test spec parameter (or array) so that the test spec limits from the global spec collection
                    // are transfered to each corresponding test spec (by measCode).
                    testParameters.SynchronizeTestSpecs(SyncTestSpecsOperation.TransferGlobalLimitsToLocalSpec, globalTestSpecs, out errorMessage);
                }
            }
            return testParameters;
        }

        /// <summary>
        /// Uses the loaded database and global specs, and caches the result.
        /// </summary>
        public static TestParameters Get(string testName)
        {
            return Get(testName, true, true, Database, TestSpecsCollection);
        }

        /// <summary>
        /// Gets the test parameters uses by the testing engine.
        /// </summary>
        /// <param name="testName"></param>
        /// <returns></returns>
        public static TestParameters GetForTesting(string testName)
        {
            // The test is built without caching, checked by InitializeForTesting (which throws on
            // invalid parameters, so an invalid test is never cached here), and then added under a
            // lock on the cache list if no object with that name is there yet. A test that cannot
            // be found throws instead of returning null.
            TestParameters testParameters = Get(testName, true, false, Database, TestSpecsCollection);
            if (testParameters != null)
            {
                testParameters.InitializeForTesting();
                lock (TestParameterObjects)
                {
                    if (TestParameterObjects.ContainsKey(testParameters.TestName) == false)
                    {
                        TestParameterObjects.Add(testParameters.TestName, testParameters);
                    }
                }
            }
            else
            {
                throw new TestApplicationException(TestAppErrorCode.CannotFindTestParametersCollectionObjectInMemory,
                    "Cannot find test parameters collection object in memory for test '" + testName +
                    "'.  Make sure correct tests configurations (.tec) file has been loaded for this test recipe.\r\nPossible issue is test name in recipe database does not match any test name in .tec file.",
                    TraceEventType.Critical);
            }
            return testParameters;
        }

        /// <summary>
        /// Turns a display index into a test name, then fetches it. Database mode asks the
        /// database. Cache mode uses TestNamesViewingList while a sort is active: ascending reads
        /// index i, descending reads Count - i - 1, e.g. index 0 of 5 names reads element 4.
        /// Without a sort it uses CacheIndexTable order. An out-of-range index in cache mode gives
        /// an empty name, which the cache index does not contain, so the result is null.
        /// </summary>
        public static TestParameters Get(int index, bool deserializeIfNotInCache)
        {
            string testName = string.Empty;
            if (DataContainerToUse == DataContainerSource.Database)
            {
                testName = Database.GetTestName(index);
            }
            else
            {
                if ((int)SortingBy != (int)SortBy.None)
                {
                    if (index < TestNamesViewingList.Count)
                    {
                        if (SortingOrder == SortOrder.Ascending)
                        {
                            testName = TestNamesViewingList[index];
                        }
                        else
                        {
                            testName = TestNamesViewingList[TestNamesViewingList.Count - index - 1];
                        }
                    }
                }
                else
                {
                    if (index < CacheIndexTable.Values.Count)
                    {
                        testName = CacheIndexTable.Keys[index];
                    }
                }
            }
            return Get(testName, deserializeIfNotInCache, true, Database, TestSpecsCollection);
        }

        public static TestParameters Get(int index)
        {
            return Get(index, true);
        }

        /// <summary>
        /// Reverse of Get(int) and uses the same rules: the database index, the viewing-list
        /// position (mirrored when descending, e.g. position 1 of 5 gives index 3), or the position
        /// in CacheIndexTable.
        /// </summary>
        public static int GetIndex(string testName)
        {
            if (DataContainerToUse == DataContainerSource.Database)
            {
                return Database.GetTestIndex(testName);
            }
            else
            {
                if ((int)SortingBy != (int)SortBy.None)
                {
                    if (SortingOrder == SortOrder.Ascending)
                    {
                        return TestNamesViewingList.IndexOf(testName);
                    }
                    else
                    {
                        return TestNamesViewingList.Count - TestNamesViewingList.IndexOf(testName) - 1;
                    }
                }
                else
                {
                    return CacheIndexTable.IndexOfKey(testName);
                }
            }
        }

        /// <summary>
        /// Gets the test name at the given index into the sorted tests list.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetTestName(int index)
        {
            // Same index rules as Get(int) without fetching the test; returns an empty string when
            // the index is out of range or no database is loaded.
            string testName = string.Empty;
            if (DataContainerToUse == DataContainerSource.Database)
            {
                if (Database != null)
                {
                    testName = Database.GetTestName(index);
                }
            }
            else
            {
                if ((int)SortingBy != (int)SortBy.None)
                {
                    if (index < TestNamesViewingList.Count)
                    {
                        if (SortingOrder == SortOrder.Ascending)
                        {
                            testName = TestNamesViewingList[index];
                        }
                        else
                        {
                            testName = TestNamesViewingList[TestNamesViewingList.Count - index - 1];
                        }
                    }
                }
                else
                {
                    if (index < CacheIndexTable.Values.Count)
                    {
                        testName = CacheIndexTable.Keys[index];
                    }
                }
            }
            return testName;
        }

        /// <summary>
        /// Case-insensitive prefix search. The prefix is lowercased first; database mode passes it
        /// to the database, cache mode takes the first matching key in CacheIndexTable order.
        /// IndexOf(...) == 0 means the name starts with the prefix, so an empty prefix matches the
        /// first test.
        /// </summary>
        public static TestParameters GetWithTestNameBeginsWith(string testNameBeginsWith)
        {
            testNameBeginsWith = testNameBeginsWith.ToLower();
            TestParameters testParameters = null;
            if (DataContainerToUse == DataContainerSource.Database)
            {
                string testName = Database.GetWithTestNameBeginsWith(testNameBeginsWith);
                if (!string.IsNullOrEmpty(testName))
                {
                    testParameters = Get(testName);
                }
            }
            else
            {
                foreach (string testName in CacheIndexTable.Keys)
                {
                    if (testName.ToLower().IndexOf(testNameBeginsWith) == 0)
                    {
                        testParameters = Get(testName);
                        break;
                    }
                }
            }
            return testParameters;
        }

        /// <summary>
        /// Gets the test name, function, version and date modified for the given index into the sorted tests list.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="testName"></param>
        /// <param name="testFunction"></param>
        /// <param name="version"></param>
        /// <param name="dateModified"></param>
        public static void GetTestSelectionInfo(int index, out string testName, out string testFunction, out string version, out string dateModified)
        {
            // Fills one row of the test selection list. Database mode reads it all from the
            // database. Cache mode calls Get(index, false), which never unpacks, so tests not yet
            // in memory show only their name. The date uses the sortable "s" pattern
            // yyyy-MM-ddTHH:mm:ss.
            testName = string.Empty;
            testFunction = string.Empty;
            version = string.Empty;
            dateModified = string.Empty;
            if (DataContainerToUse == DataContainerSource.Database)
            {
                if (Database != null)
                {
                    Database.GetTestSelectionInfo(index, out testName, out testFunction, out version, out dateModified);
                }
            }
            else
            {
                testName = GetTestName(index);
                TestParameters testParameters = Get(index, false);
                if (testParameters != null)
                {
                    testFunction = testParameters.TestFunction;
                    version = testParameters.Version;
                    dateModified = testParameters.LastUpdatedDateTime.ToString(@"s");
                }
            }
        }

        public static void AddTestToModifiedButNotSavedList(string testName)
        {
            // Remove before Add, because Dictionary.Add throws on a key that is already present;
            // calling this twice for one test is therefore harmless.
            TestsModifiedButNotSavedList.Remove(testName);
            TestsModifiedButNotSavedList.Add(testName, true);

            TestsModifiedList.Remove(testName);
            TestsModifiedList.Add(testName, true);
        }

        /// <summary>
        /// Do not rename test by modifying the test object's name (TestParameters.TestName).  You need to use this method to prevent
        /// future problems with this test not being saved or renamed.
        /// </summary>
        /// <param name="oldTestName"></param>
        /// <param name="newTestName"></param>
        public static void RenameTest(string oldTestName, string newTestName)
        {
            // Renames everywhere in one order: recipes, database, the modified flags of the old
            // name, the object's TestName, the cache key, the flags of the new name, and finally
            // the selection table. Get loads the test into the cache first, so the re-keying below
            // always has an entry to move. A name that Get cannot find does nothing. Database and
            // TestRecipes must be loaded.
            TestParameters testParameters = Get(oldTestName);
            if (testParameters != null)
            {
                TestRecipes.RenameTest(oldTestName, newTestName);
                Database.RenameTest(oldTestName, newTestName);
                TestsModifiedButNotSavedList.Remove(oldTestName);
                TestsModifiedList.Remove(oldTestName);
                testParameters.TestName = newTestName;
                TestParameterObjects.Remove(oldTestName);
                TestParameterObjects.Add(testParameters.TestName, testParameters);
                AddTestToModifiedButNotSavedList(newTestName);
                Database.UpdateTestSelectionTable();
            }
        }

        /// <summary>
        /// Drops the test from the cache and the modified lists, then from the database (refreshing
        /// its selection table) or from the cache index and viewing list. Recipe entries are not
        /// touched here; CompactAndRepair deals with recipe tests that have no parameters.
        /// </summary>
        public static void Remove(string testName)
        {
            TestParameterObjects.Remove(testName);
            TestsModifiedButNotSavedList.Remove(testName);
            TestsModifiedList.Remove(testName);
            if (DataContainerToUse == DataContainerSource.Database)
            {
                Database.RemoveTest(testName);
                Database.UpdateTestSelectionTable();
            }
            else
            {
                CacheIndexTable.Remove(testName);
                TestNamesViewingList.Remove(testName);
            }
        }

        /// <summary>
        /// Adds to the loaded configuration: the cache, the database or the cache index, and the
        /// loaded recipes.
        /// </summary>
        public static void Add(TestParameters testParameters)
        {
            if (DataContainerToUse == DataContainerSource.Database)
            {
                Add(testParameters, Database, TestRecipes, true);
            }
            else
            {
                Add(testParameters, null, TestRecipes, true);
            }
        }

        /// <summary>
        /// Adds the test parameters owning object to the list.
        /// </summary>
        /// <param name="testParameters"></param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidOperationException" />
        private static void Add(TestParameters testParameters, TestParametersDatabase database, TestRecipeCollection testRecipes, bool updateCache)
        {          
            if (updateCache)
            {
                if (TestParameterObjects.ContainsKey(testParameters.TestName))
                {
                    TestParameterObjects.Remove(testParameters.TestName);
                }
                TestParameterObjects.Add(testParameters.TestName, testParameters);               
            }
            if (database != null)
            {
                testParameters.ToDatabase(database);
            }
            else
            {
                if (CacheIndexTable.ContainsKey(testParameters.TestName) == false)
                {
                    // -1 marks a test with no record in the cache file; Get finds such tests in
                    // TestParameterObjects because the cache branch above runs whenever
                    // updateCache is true.
                    CacheIndexTable.Add(testParameters.TestName, -1);
                }
                if ((int)SortingBy != (int)SortBy.None)
                {
                    SortTests(SortingBy, SortingOrder);
                }
            }
            if (testRecipes != null)
            {
                testRecipes.AddTest(testParameters.TestName, testParameters.TestFunction, "1.0");
            }
            if (database != null)
            {
                database.UpdateTestSelectionTable();
            }
        }

        /// <summary>
        /// Answers from the database or the cache index, not from TestParameterObjects; false when
        /// neither is available.
        /// </summary>
        public static bool ContainsTest(string testName)
        {
            if (DataContainerToUse == DataContainerSource.Database)
            {
                if (Database != null)
                {
                    return Database.ContainsTest(testName);
                }
            }
            else
            {
                if (CacheIndexTable != null)
                {
                    return CacheIndexTable.ContainsKey(testName);
                }
            }
            return false;
        }

        /// <summary>
        /// Searches every test by index, which unpacks all of them. Results come in display order
        /// as two parallel lists: the matching test and its matching properties. For a
        /// case-insensitive search the text is lowercased here as well as passing the flag on to
        /// each test's own Find.
        /// </summary>
        public static void Find(string textToFind, MatchCriteria matchingCriteria, bool caseSensitive, LookIn lookIn,
            out List<Parameters> matchingParametersCollectionList, out List<List<PropertyInfo>> matchingParametersCollectionParameterInfoList)
        {
            matchingParametersCollectionList = new List<Parameters>();
            matchingParametersCollectionParameterInfoList = new List<List<PropertyInfo>>();
            List<PropertyInfo> matchingParameters = null;
            if (!caseSensitive)
            {
                textToFind = textToFind.ToLower();
            }

            for (int i = 0; i < Count; i++)
            {
                TestParameters testParameters = Get(i);
                matchingParameters = testParameters.Find(textToFind, matchingCriteria, caseSensitive, lookIn);
                if (matchingParameters != null)
                {
                    matchingParametersCollectionList.Add(testParameters);
                    matchingParametersCollectionParameterInfoList.Add(matchingParameters);
                }
            }
        }

        /// <summary>
        /// Returns at once when Load has already marked the configuration loaded. Otherwise it
        /// waits up to timeout milliseconds and returns false on timeout. Load sets the flag before
        /// the event, so callers arriving after a load never block.
        /// </summary>
        public static bool WaitForAllTestParametersToLoad(int timeout)
        {
            if (AreAllTestParametersLoaded == false)
            {
                return LoadingTestParametersEvent.WaitOne(timeout);
            }
            return AreAllTestParametersLoaded;
        }

        /// <summary>
        /// Database mode only stores the sort settings on the database. Cache mode builds
        /// TestNamesViewingList in ascending order of a key made from the sort field, a space and
        /// the test name. Example: version 2.1 and test B give "2.1 B"; the name suffix keeps keys
        /// unique and breaks ties by name. Descending order is applied at lookup time. SortBy.None
        /// adds no keys, leaves the list empty and ends with SortingBy None, so lookups go back to
        /// cache-index order.
        /// </summary>
        public static void SortTests(SortBy sortBy, SortOrder sortOrder)
        {
            if (DataContainerToUse == DataContainerSource.Database)
            {
                if (Database != null)
                {
                    Database.TestSelectionSortBy = sortBy;
                    Database.TestSelectionSortOrder = sortOrder;
                }
            }
            else
            {
                SortedList<string, string> sortedTestNames = new SortedList<string, string>();
                // Clearing the sort first makes Get(i) in the loop read names in CacheIndexTable
                // order and not from the viewing list being rebuilt.
                SortingBy = SortBy.None;
                for (int i = 0; i < Count; i++)
                {
                    TestParameters testParameters = Get(i);
                    if (sortBy == SortBy.DateModified)
                    {
                        // The date format with fixed-width fields makes string order match time
                        // order.
                        sortedTestNames.Add(testParameters.LastUpdatedDateTime.ToString("yyyy'-'MM'-'dd'_T'HH'-'mm'-'ss") + " " + testParameters.TestName, testParameters.TestName);
                    }
                    else if (sortBy == SortBy.Version)
                    {
                        sortedTestNames.Add(testParameters.Version + " " + testParameters.TestName, testParameters.TestName);
                    }
                    else if (sortBy == SortBy.TestFunction)
                    {
                        sortedTestNames.Add(testParameters.TestFunction + " " + testParameters.TestName, testParameters.TestName);
                    }
                    else if (sortBy == SortBy.TestName)
                    {
                        sortedTestNames.Add(testParameters.TestName, testParameters.TestName);
                    }
                }
                TestNamesViewingList.Clear();
                foreach (string testName in sortedTestNames.Values)
                {
                    TestNamesViewingList.Add(testName);
                }
            }
            SortingBy = sortBy;
            SortingOrder = sortOrder;
        }

        /// <summary>
        /// Exports tests from the given test configurations (.tec) file by running the test user interface with the given tests list.
        /// </summary>
        /// <param name="testConfigurationFilePath"></param>
        /// <param name="testsToExportList"></param>
        public static bool ExportTestsToFiles(string testConfigurationFilePath, string testsToExportList)
        {
            bool rc = false;
            if (!string.IsNullOrEmpty(testsToExportList))
            {
                Process exportProcess = new Process();
                exportProcess.StartInfo.FileName = BriveDor.ExecuteShell.ResolveProgram("TestUserInterface.exe");
                exportProcess.StartInfo.Arguments = "\"" + (testConfigurationFilePath ?? string.Empty).Replace("\"", "\\\"") + "\"" + " " + "\"" + testsToExportList.Replace("\"", "\\\"") + "\"";
                exportProcess.StartInfo.UseShellExecute = false;
                exportProcess.StartInfo.CreateNoWindow = true;
                exportProcess.Start();
                rc = exportProcess.WaitForExit(30000);
            }
            return rc;
        }

        /// <summary>
        /// Writes a length prefix from Conversion.GetBytes and then the ASCII bytes of the text;
        /// characters outside ASCII are encoded as '?'. uncompressedSize grows by the prefix length
        /// plus the text length. ReadText reads the prefix back as a 4-byte Int32.
        /// </summary>
        private static void WriteTextToStream(string textToWrite, Stream dataStream, ref ulong uncompressedSize)
        {
            byte[] uncompressedDataBytes = new System.Text.ASCIIEncoding().GetBytes(textToWrite);
            byte[] numberOfNameBytes = Conversion.GetBytes(uncompressedDataBytes.Length);
            uncompressedSize += (ulong)numberOfNameBytes.Length;
            dataStream.Write(numberOfNameBytes, 0, numberOfNameBytes.Length);
            uncompressedSize += (ulong)uncompressedDataBytes.Length;
            dataStream.Write(uncompressedDataBytes, 0, uncompressedDataBytes.Length);
        }

        /// <summary>
        /// Uses Load's extract-only mode: only the recipe database block is written to
        /// testRecipeDatabaseFilePath. WorkingDirectory is left at the .tec file's folder, and the
        /// progress worker is cleared.
        /// </summary>
        public static bool ExtractTestRecipesDatabase(string filePath, string testRecipeDatabaseFilePath, out string errorMessage)
        {
            string warningMessage = string.Empty;
            TestParametersDatabase testParametersDatabase = null;
            TestSpecs testSpecsCollection = null;
            TestRecipeCollection testRecipes = null;
            WorkingDirectory = Path.GetDirectoryName(filePath) + @"\";
            UserInterfaceWorkerThread = null;
            return Load(Path.GetFileNameWithoutExtension(filePath), testRecipeDatabaseFilePath, true, false, false, false, out testParametersDatabase,
                out testSpecsCollection, out testRecipes, out errorMessage, out warningMessage);
        }

        /// <summary>
        /// Loads only the spec collection of a .tec file into globalTestSpecs and restores
        /// WorkingDirectory afterwards; the loaded configuration is not changed.
        /// </summary>
        public static bool LoadTestSpecs(string filePath, out TestSpecs globalTestSpecs, out string errorMessage)
        {
            string warningMessage = string.Empty;
            string tempPath = WorkingDirectory;
            TestParametersDatabase testParametersDatabase = null;
            TestRecipeCollection testRecipes = null;
            WorkingDirectory = Path.GetDirectoryName(filePath) + @"\";
            UserInterfaceWorkerThread = null;
            bool rc = Load(Path.GetFileNameWithoutExtension(filePath), null, false, true, false, false, out testParametersDatabase, out globalTestSpecs,
                out testRecipes, out errorMessage, out warningMessage);
            WorkingDirectory = tempPath;
            return rc;
        }

        /// <summary>
        /// Loads the tests configuration file associated with the given file path in read only (does not change the current test configuration information in cache).
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="testRecipeDatabaseFilePath"></param>
        /// <param name="testParametersDatabase"></param>
        /// <param name="globalTestSpecsCollection"></param>
        /// <param name="testRecipes"></param>
        /// <param name="errorMessage"></param>
        /// <param name="warningMessage"></param>
        /// <returns></returns>
        public static bool LoadWithNoCacheUpdate(string filePath, string testRecipeDatabaseFilePath, BackgroundWorker userInterfaceProgressWorkerThread, 
            out TestParametersDatabase testParametersDatabase, out TestSpecs globalTestSpecsCollection, out TestRecipeCollection testRecipes,
            out string errorMessage, out string warningMessage)
        {
            // updateCache is false, so the cache, Database and modified lists stay as they are,
            // and WorkingDirectory and WorkingFileName are restored. Load still overwrites
            // AssemblyVersionUsedToSave, and the progress worker given here stays set.
            string tempPath = WorkingDirectory;
            string tempFilename = WorkingFileName;
            WorkingDirectory = Path.GetDirectoryName(filePath) + @"\";
            UserInterfaceWorkerThread = userInterfaceProgressWorkerThread;
            bool rc = Load(Path.GetFileNameWithoutExtension(filePath), testRecipeDatabaseFilePath, false, false, false, false, out testParametersDatabase,
                out globalTestSpecsCollection, out testRecipes, out errorMessage, out warningMessage);
            WorkingDirectory = tempPath;
            WorkingFileName = tempFilename;
            return rc;
        }

        /// <summary>
        /// Loads the the tests configuration file associated with the given file path into memory.
        /// </summary>
        /// <param name="testsConfigurationsFilePath"></param>
        /// <param name="testRecipeDatabaseFilePath"></param>
        /// <param name="lockFileAfterLoading"></param>
        /// <param name="errorMessage"></param>
        /// <param name="warningMessage"></param>
        /// <returns></returns>
        public static bool Load(string testsConfigurationsFilePath, string testRecipeDatabaseFilePath, bool lockFileAfterLoading,
            out string errorMessage, out string warningMessage)
        {
            // Makes the file the loaded configuration. The inner Load clears the cache and
            // switches to database mode. On success its database is opened and adopted, along with
            // its specs, and its recipes too when the file had any; otherwise the previous
            // TestRecipes stays.
            TestParametersDatabase testParametersDatabase = null;
            TestSpecs testSpecsCollection = null;
            TestRecipeCollection testRecipes = null;
            WorkingDirectory = Path.GetDirectoryName(testsConfigurationsFilePath) + @"\";
            bool rc = Load(Path.GetFileNameWithoutExtension(testsConfigurationsFilePath), testRecipeDatabaseFilePath, false, false, 
                true, lockFileAfterLoading, out testParametersDatabase, out testSpecsCollection, out testRecipes, out errorMessage, out warningMessage);
            
            if (rc)
            {
                if (testParametersDatabase != null)
                {
                    Database = testParametersDatabase;
                    Database.Open();
                }
                TestSpecsCollection = testSpecsCollection;
                if (testRecipes != null)
                {
                    TestRecipes = testRecipes;
                }
            }
            return rc;
        }

        /// <summary>
        /// A record at the test's offset holds an 8-byte unsigned content length followed by that
        /// many bytes, e.g. a length of 1200 means the next 1200 bytes are read into a new stream.
        /// Names not in the index give null.
        /// </summary>
        private static MemoryStream LoadTestParametersFromCacheFile(string testName)
        {
            MemoryStream memoryStream = null;
            ulong testParametersContentSize = 0;
            if (CacheIndexTable.ContainsKey(testName))
            {
                CacheFileStream.Position = CacheIndexTable[testName];
                byte[] bytesRead = null;
                bytesRead = new byte[8];
                CacheFileStream.Read(bytesRead, 0, 8);
                testParametersContentSize = BitConverter.ToUInt64(bytesRead, 0);
                bytesRead = new byte[testParametersContentSize];
                CacheFileStream.Read(bytesRead, 0, (int)testParametersContentSize);
                memoryStream = new MemoryStream(bytesRead);
            }
            return memoryStream;
        }

        /// <summary>
        /// Closes and deletes the cache file (FileStream.Name still holds the path after Close),
        /// disposes the loaded database, and closes the spec collection, which must not be null.
        /// Each step is logged.
        /// </summary>
        public static void Close()
        {
            if (CacheFileStream != null)
            {
                Log("Closing cache file stream...", TraceEventType.Information);
                CacheFileStream.Close();
                Log(string.Format("Deleting cache file '{0}'...", CacheFileStream.Name), TraceEventType.Information); 
                File.Delete(CacheFileStream.Name);
                CacheFileStream = null;
            }
            if (Database != null)
            {
                Log("Disposing test parameters database...", TraceEventType.Information);
                Database.Dispose();
                Log("Finished disposing test parameters database.", TraceEventType.Information);
            }
            Log("Closing test specs collection...", TraceEventType.Information);
            TestSpecsCollection.Close();
            Log("Finished closing test specs collection.", TraceEventType.Information);
            Log("Completed closing test parameters.", TraceEventType.Information);
        }

        /// <summary>
        /// Finds the tests that use the spec by meas code and, in each, changes the first local
        /// spec carrying the old code. With an empty new code, the spec's limits are replaced by
        /// one pair of -9999.99 values and its description is cleared. Only the cached objects
        /// change; each test is flagged unsaved, so the change reaches the file only through Save.
        /// </summary>
        public static void ChangeTestSpecMeasCodeForAllTests(TestSpec specToChange, string newMeasCode)
        {
            List<string> allTests = GetAllTestsUsingTestSpec(specToChange);
            TestParameters testParameters;
            string oldMeasCode = specToChange.MeasCode;
            foreach (string testName in allTests)
            {
                testParameters = Get(testName);
                if (testParameters != null)
                {
                    foreach (TestSpec testSpec in testParameters.GetTestSpecs())
                    {
                        if (testSpec.MeasCode == oldMeasCode)
                        {
                            testSpec.MeasCode = newMeasCode;
                            if (string.IsNullOrEmpty(newMeasCode))
                            {
                                testSpec.RemoveAllLimits();
                                testSpec.AddLimits(-9999.99, -9999.99);
                                testSpec.MeasCodeDescription = string.Empty;
                            }
                            AddTestToModifiedButNotSavedList(testName);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a difference report between two test lists to a tab-separated file, a grid, or
        /// both. For tests present on both sides, CompareTo gives three parallel lists: difference
        /// names, base objects and comparing objects, all aligned by index j. Specs are expanded
        /// into meas code, description and per-limit rows; measure processes into the fields that
        /// differ; anything else into a single row. Tests only in the base are listed as deleted
        /// and tests only in the comparing list as added. The counts come back through the out
        /// parameters, and fileWriter is closed at the end, so the caller must not use it again.
        /// </summary>
        public static void CompareTestParameters(SortedList<string, TestParameters> baseTestParametersList, SortedList<string, TestParameters> comparingTestParametersList,
            StreamWriter fileWriter, DataGridView dataGridView, out int totalModifiedTests, out int totalAddedTests, out int totalDeletedTests, out int totalParameterDifferences)
        {
            string testNames = string.Empty;
            List<string> deletedTests = new List<string>();
            List<string> addedTests = new List<string>();
            TestSpec testSpecInBaseList = null;
            TestSpec testLimsInComparingList = null;
            Color testSpecTextColor = Color.Black;
            Color testResultTextColor = Color.White;
            Color whiteGraySeparationColor = Color.White;
            Color oddLineAlignedColor = Color.White;
            int rowDividerHeight = -1;
            char delimiter = '\t';
            totalModifiedTests = 0;
            totalParameterDifferences = 0;
            string warningMessage = null;

            #region Write headers and initalize
            if (dataGridView != null)
            {
                dataGridView.Rows.Clear();
                // The grid's default font sets the size that header rows enlarge by 3 points in
                // WriteData.
                dataGridView.DefaultCellStyle.Font = new Font("Tahoma", 7, FontStyle.Bold);
            }

            if (fileWriter != null)
            {
                WriteData("Modified Tests:" + delimiter + delimiter + delimiter + delimiter + delimiter + "TestSpec" + delimiter + "TestSpec" + delimiter + "TestSpec" + delimiter + "TestSpec",
                    fileWriter, null, true, Color.Black, Color.White, -1, delimiter);

                WriteData("Test Name" + delimiter + "Parameter Name" + delimiter + "Base Value" + delimiter + "Comparing Value" + delimiter + "Parameter Type" + delimiter +
                    "Product" + delimiter + "ModelVersion" + delimiter + "System" + delimiter + "Feature", fileWriter, null, true, Color.Black, Color.White, -1, delimiter);
            }
            if (dataGridView != null)
            {
                WriteData("Modified Tests:" + delimiter + delimiter + delimiter + delimiter + delimiter + delimiter + delimiter + delimiter,
                    null, dataGridView, true, Color.White, Color.Blue, -1, delimiter);
            }
            #endregion

            #region Compare parameters
            // Search for differences in test parameters (and their corresponding test specs) that exist in both lists.
            foreach (KeyValuePair<string, TestParameters> baseTestParameters in baseTestParametersList)
            {
                // testNames is only ever assigned; rows read the name straight from the base
                // object.
                testNames = baseTestParameters.Value.TestName;
                TestParameters comparingTestParameters = null;

                // A base test with no counterpart is collected as deleted and listed after all
                // modified tests.
                if (comparingTestParametersList.TryGetValue(baseTestParameters.Key, out comparingTestParameters))
                {
                    List<object> differencesList;
                    List<object> baseDifferenceObjectsList;
                    List<object> comparingDifferenceObjectsList;
                    baseTestParameters.Value.CompareTo(comparingTestParameters, out differencesList, out baseDifferenceObjectsList, out comparingDifferenceObjectsList);
                    if (differencesList.Count > 0)
                    {
                        totalModifiedTests++;
                        totalParameterDifferences += differencesList.Count;

                        // A taller divider above the first row of each new modified test separates
                        // it from the previous test's rows.
                        if (dataGridView != null && dataGridView.Rows.Count > 1)
                        {
                            dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight = 6;
                        }

                        // Background colors alternate between White and WhiteSmoke for each
                        // modified test, so neighbouring tests are easy to tell apart.
                        if (whiteGraySeparationColor == Color.White)
                        {
                            whiteGraySeparationColor = Color.WhiteSmoke;
                            oddLineAlignedColor = Color.WhiteSmoke;
                            testResultTextColor = Color.WhiteSmoke;
                        }
                        else
                        {
                            whiteGraySeparationColor = Color.White;
                            oddLineAlignedColor = Color.White;
                            testResultTextColor = Color.White;
                        }

                        int j = 0;
                        foreach (var parameterName in differencesList)
                        {
                            // Inside a test, a thin divider of height 2 separates rows, unless a
                            // taller one is already set.
                            if (dataGridView != null && dataGridView.Rows.Count > 1 && dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight < 2)
                            {
                                dataGridView.Rows[dataGridView.Rows.Count - 1].DividerHeight = 2;
                            }

                            if (baseDifferenceObjectsList[j] is TestSpec)
                            {
                                testSpecInBaseList = (TestSpec)baseDifferenceObjectsList[j];
                                if (comparingDifferenceObjectsList[j] is TestSpec)
                                {
                                    testLimsInComparingList = (TestSpec)comparingDifferenceObjectsList[j];

                                    // If either spec fails validation, no row is written for this
                                    // difference.
                                    if (testSpecInBaseList.IsParameterValueValid(out warningMessage)
                                        && testLimsInComparingList.IsParameterValueValid(out warningMessage))
                                    {
                                        // TestSpec comparison
                                        if (testSpecInBaseList.MeasCode == testLimsInComparingList.MeasCode)
                                        {
                                            // Show test spec parameters in different colors if they are the same in both (easier to read).
                                            WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".MeasCode" + delimiter + testSpecInBaseList.MeasCode + delimiter +
                                                testLimsInComparingList.MeasCode + delimiter + "TestSpec", fileWriter, dataGridView, false, Color.Black, oddLineAlignedColor, rowDividerHeight, delimiter);
                                            if (testSpecInBaseList.MeasCodeDescription == testLimsInComparingList.MeasCodeDescription)
                                            {
                                                testSpecTextColor = Color.Black;
                                            }
                                            else
                                            {
                                                testSpecTextColor = Color.Blue;
                                            }
                                            WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".MeasDescription" + delimiter + testSpecInBaseList.MeasCodeDescription
                                                + delimiter + testLimsInComparingList.MeasCodeDescription + delimiter + "TestSpec", fileWriter, dataGridView, false, testSpecTextColor,
                                                oddLineAlignedColor, rowDividerHeight, delimiter);

                                            TestSpecLimits[] limits = testSpecInBaseList.GetAllLimits();
                                            TestSpecLimits[] limitsInCompareList = testLimsInComparingList.GetAllLimits();

                                            // Base limits are matched in the comparing spec by
                                            // product, model version, system and feature. A
                                            // changed high or low limit is written in blue; a
                                            // limit set with no match gets two red rows marked as
                                            // missing.
                                            for (int i = 0; i < limits.Length; i++)
                                            {
                                                TestSpecLimits current = limits[i];
                                                TestSpecLimits limit2 = testLimsInComparingList.FindLimits(current.Product, current.ModelVersion, current.System, current.Feature);

                                                if (limit2 != null)
                                                {
                                                    if (current.HighLimit != limit2.HighLimit)
                                                    {
                                                        WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".HighLimit" + delimiter + current.HighLimit + delimiter +
                                                            limit2.HighLimit + delimiter + "TestSpec" + delimiter + current.Product + delimiter + current.ModelVersion + delimiter + current.System + delimiter +
                                                            current.Feature, fileWriter, dataGridView, false,
                                                            Color.Blue, oddLineAlignedColor, rowDividerHeight, delimiter);
                                                    }
                                                    if (current.LowLimit != limit2.LowLimit)
                                                    {
                                                        WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".LowLimit" + delimiter + current.LowLimit + delimiter +
                                                            limit2.LowLimit + delimiter + "TestSpec" + delimiter + current.Product + delimiter + current.ModelVersion + delimiter + current.System + delimiter +
                                                            current.Feature, fileWriter, dataGridView, false,
                                                            Color.Blue, oddLineAlignedColor, rowDividerHeight, delimiter);
                                                    }
                                                }
                                                else
                                                {
                                                    WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".HighLimit" + delimiter + current.HighLimit + delimiter +
                                                        "*** Does not exist ***" + delimiter + "TestSpec" + delimiter + current.Product + delimiter + current.ModelVersion + delimiter + current.System + delimiter +
                                                        current.Feature, fileWriter, dataGridView, false,
                                                        Color.Red, oddLineAlignedColor, rowDividerHeight, delimiter);
                                                    WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".LowLimit" + delimiter + current.LowLimit + delimiter +
                                                        "*** Does not exist ***" + delimiter + "TestSpec" + delimiter + current.Product + delimiter + current.ModelVersion + delimiter + current.System + delimiter +
                                                        current.Feature, fileWriter, dataGridView, false,
                                                        Color.Red, oddLineAlignedColor, rowDividerHeight, delimiter);
                                                }
                                            }

                                            // Find missing test spec limits (compared to our base list) in the comparing list...
                                            for (int i = 0; i < limitsInCompareList.Length; i++)
                                            {
                                                TestSpecLimits current = limitsInCompareList[i];
                                                if (testSpecInBaseList.FindLimits(current.Product, current.ModelVersion, current.System, current.Feature) == null)
                                                {
                                                    WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".HighLimit" + delimiter + "*** Does not exist ***" + delimiter +
                                                        current.HighLimit + delimiter + "TestSpec" + delimiter + current.Product + delimiter + current.ModelVersion + delimiter + current.System + delimiter +
                                                        current.Feature, fileWriter, dataGridView, false, Color.Green, oddLineAlignedColor, rowDividerHeight, delimiter);
                                                    WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".LowLimit" + delimiter + "*** Does not exist ***" + delimiter +
                                                        current.LowLimit + delimiter + "TestSpec" + delimiter + current.Product + delimiter + current.ModelVersion + delimiter + current.System + delimiter +
                                                        current.Feature, fileWriter, dataGridView, false, Color.Green, oddLineAlignedColor, rowDividerHeight, delimiter);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".MeasCode" + delimiter + testSpecInBaseList.MeasCode + delimiter +
                                                            testLimsInComparingList.MeasCode + delimiter + "TestSpec", fileWriter, dataGridView, false, Color.Blue, oddLineAlignedColor, rowDividerHeight, delimiter);
                                            if (testSpecInBaseList.MeasCodeDescription == testLimsInComparingList.MeasCodeDescription)
                                            {
                                                testSpecTextColor = Color.Black;
                                            }
                                            else
                                            {
                                                testSpecTextColor = Color.Blue;
                                            }
                                            WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".MeasDescription" + delimiter + testSpecInBaseList.MeasCodeDescription
                                                + delimiter + testLimsInComparingList.MeasCodeDescription + delimiter + "TestSpec", fileWriter, dataGridView, false, testSpecTextColor,
                                                oddLineAlignedColor, rowDividerHeight, delimiter);
                                        }
                                    }
                                }
                                else
                                {
                                    // The base spec has no spec counterpart, so its meas code and
                                    // description are written in red.
                                    WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".MeasCode" + delimiter + testSpecInBaseList.MeasCode + delimiter +
                                        "*** Does not exist ***" + delimiter + "TestSpec", fileWriter, dataGridView, false, Color.Red, testResultTextColor, rowDividerHeight, delimiter);
                                    WriteData(baseTestParameters.Value.TestName + delimiter + differencesList[j] + ".MeasDescription" + delimiter + testSpecInBaseList.MeasCodeDescription +
                                        delimiter + "*** Does not exist ***" + delimiter + "TestSpec", fileWriter, dataGridView, false, Color.Red, testResultTextColor, rowDividerHeight, delimiter);
                                }
                            }
                            else if (baseDifferenceObjectsList[j] is MeasureProcessing.MeasureProcessParameters)
                            {
                                // Show what changes in the measure processes to make it easier to identify to a user the differences.
                                string[] comparingMeasureProcessParameters = baseDifferenceObjectsList[j].ToString().Split(new char[] { '|', '=' });
                                // Despite the names, the first array comes from the base object
                                // and this one from the comparing object. Both are split on '|'
                                // and '=', so "A=1|B=2" becomes [A,1,B,2]: odd indexes are values
                                // and the index before each is its field name.
                                string[] measureProcessParametersFromDatabase = comparingDifferenceObjectsList[j].ToString().Split(new char[] { '|', '=' });
                                for (int k = 0; k < comparingMeasureProcessParameters.Length; k++)
                                {
                                    comparingMeasureProcessParameters[k] = comparingMeasureProcessParameters[k].Trim();
                                    measureProcessParametersFromDatabase[k] = measureProcessParametersFromDatabase[k].Trim();
                                    // Only values are compared, e.g. [A,1,B,2] against [A,1,B,3]
                                    // writes one row for field B showing 2 against 3.
                                    if (k % 2 == 1 && comparingMeasureProcessParameters[k] != measureProcessParametersFromDatabase[k])
                                    {
                                        // Displayed the differing "property" in blue text.
                                        WriteData(string.Format("{1}{0}{2}.{3}{0}{4}{0}{5}{0}{6}", delimiter, baseTestParameters.Value.TestName, differencesList[j], comparingMeasureProcessParameters[k - 1],
                                            comparingMeasureProcessParameters[k], measureProcessParametersFromDatabase[k], "MeasureProcess"), fileWriter, dataGridView, false, Color.Blue, oddLineAlignedColor,
                                            rowDividerHeight, delimiter);
                                    }
                                }
                            }
                            else
                            {
                                // We have the case where either the parameter name does not exist, or one parameter value is a "System.DBNull".
                                WriteData(string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}", delimiter, baseTestParameters.Value.TestName, differencesList[j], baseDifferenceObjectsList[j],
                                            comparingDifferenceObjectsList[j], baseDifferenceObjectsList[j].GetType().Name), fileWriter, dataGridView, false, Color.Blue, testResultTextColor,
                                            rowDividerHeight, delimiter);
                            }
                            j++;
                        }
                    }
                }
                else
                {
                    deletedTests.Add(baseTestParameters.Key);
                }
            }
            // The deleted count is known once the base loop has finished; the added count comes
            // from the pass below.
            totalDeletedTests = deletedTests.Count;

            // Add deleted tests to the list.
            WriteData("", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            WriteData("Deleted Tests:", fileWriter, dataGridView, true, Color.White, Color.Firebrick, rowDividerHeight, delimiter);
            if (deletedTests.Count > 0)
            {
                foreach (string test in deletedTests)
                {
                    WriteData(test, fileWriter, dataGridView, false, Color.Red, Color.White, rowDividerHeight, delimiter);
                }
            }
            else
            {
                WriteData("None", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            }

            // Add new tests to the list.
            WriteData("", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            WriteData("Added Tests:", fileWriter, dataGridView, true, Color.White, Color.DarkGreen, rowDividerHeight, delimiter);
            // A test is counted as added when only the comparing list has its key.
            foreach (KeyValuePair<string, TestParameters> test in comparingTestParametersList)
            {
                if (baseTestParametersList.ContainsKey(test.Key) == false)
                {
                    addedTests.Add(test.Key);
                    WriteData(test.Value.TestName, fileWriter, dataGridView, false, Color.Green, Color.White, rowDividerHeight, delimiter);
                }
            }
            totalAddedTests = addedTests.Count;
            if (addedTests.Count == 0)
            {
                WriteData("None", fileWriter, dataGridView, false, Color.Black, Color.White, rowDividerHeight, delimiter);
            }

            if (fileWriter != null)
            {
                // The writer is closed here, which also flushes the report to its file.
                fileWriter.Close();
            }
            #endregion
        }

        /// <summary>
        /// Sends one row to the file as is. For the grid it splits the row on the delimiter and
        /// shifts the cells one column right, because column 0 holds a checkbox cell set to false.
        /// Example: "A\tB" fills columns 1 and 2. Colors, the header font (bold, 3 points larger
        /// than the default) and a divider height of -1 or more are applied to the new row only.
        /// </summary>
        private static void WriteData(string dataToWrite, StreamWriter fileWriter, DataGridView dataGridView, bool header, Color textColor, Color backgroundColor, int rowDividerHeight, char delimiter)
        {
            if (fileWriter != null)
            {
                fileWriter.WriteLine(dataToWrite);
            }
            if (dataGridView != null)
            {
                string[] parsedData = dataToWrite.Split(new char[] { delimiter });
                string[] dataToDisplay = new string[parsedData.Length + 1];
                for (int i = 0; i < parsedData.Length; i++)
                {
                    dataToDisplay[i + 1] = parsedData[i];
                }
                int rowIndex = dataGridView.Rows.Add(dataToDisplay);
                dataGridView[0, rowIndex] = new DataGridViewCheckBoxCell();
                dataGridView[0, rowIndex].Value = false;
                dataGridView.Rows[rowIndex].DefaultCellStyle.ForeColor = textColor;
                dataGridView.Rows[rowIndex].DefaultCellStyle.BackColor = backgroundColor;
                if (header == true)
                {
                    float fontSize = dataGridView.DefaultCellStyle.Font.Size;
                    dataGridView.Rows[rowIndex].DefaultCellStyle.Font = new Font("Tahoma", fontSize + 3, FontStyle.Bold);
                }
                if (rowDividerHeight > -1)
                {
                    dataGridView.Rows[rowIndex].DividerHeight = rowDividerHeight;
                }
            }
        }

        /// <summary>
        /// Transfer all test spec limits in each test making sure the same EnhancedLimits are the same in all spec collections.
        /// </summary>
        public static int SynchronizeAllTestSpecs()
        {
            // SyncTestSpecsOperation.All falls into the limit-copy branch of SynchronizeTestSpecs,
            // so each test's local specs take the global limits. The sum counts local specs whose
            // limits were replaced in all tests; warnings are ignored.
            string errorMessage = string.Empty;
            int unsyncedTestCount = 0;
            for (int i = 0; i < Count; i++)
            {
                int testSyncedResult = Get(i).SynchronizeTestSpecs(SyncTestSpecsOperation.All, TestSpecsCollection, out errorMessage);
                unsyncedTestCount += testSyncedResult;
            }

            return unsyncedTestCount;
        }

        /// <summary>
        /// Database mode asks the database, giving it the unsaved list, and then also checks each
        /// unsaved cached test by meas code and adds those that use the spec. Cache mode unpacks
        /// every test and checks each of them.
        /// </summary>
        public static List<string> GetAllTestsUsingTestSpec(TestSpec specToFindLinkedTests)
        {
            List<string> testList = null;
            if (DataContainerToUse == DataContainerSource.Database)
            {
                testList = Database.GetAllTestsUsingTestSpec(specToFindLinkedTests, TestsModifiedButNotSavedList);
                foreach (string testName in TestsModifiedButNotSavedList.Keys)
                {
                    TestParameters testParameters = Get(testName);
                    if (testParameters.ContainsTestSpec(specToFindLinkedTests))
                    {
                        testList.Add(testParameters.TestName);
                    }
                }
            }
            else
            {
                testList = new List<string>();
                foreach (TestParameters testParameters in GetAll())
                {
                    if (testParameters.ContainsTestSpec(specToFindLinkedTests))
                    {
                        testList.Add(testParameters.TestName);
                    }
                }
            }
            return testList;
        }

        /// <summary>
        /// Maps a test function to its parameters class name in this class's namespace. Two
        /// functions use other class names. Example: "entryHandler" gives
        /// "BriveDor.entryExitHandlerParameters", and "Foo" gives "BriveDor.FooParameters".
        /// </summary>
        protected static string TestFunctionToTestParametersClassName(string testFunction)
        {
            string parametersClassName = testFunction;
            if (testFunction == "entryHandler")
            {
                parametersClassName = "entryExitHandler";
            }
            else if (testFunction == "ReadWriteFactoryInfoAllMa")
            {
                parametersClassName = "ReadWriteFactoryInfoMainAllMa";
            }

            string testParamsClassName = typeof(TestParameters).Namespace + "." + parametersClassName + "Parameters";
            return testParamsClassName;
        }

        /// <summary>
        /// Creates a new test in cache.
        /// </summary>
        /// <returns></returns>
        public static TestParameters Create(string testFunction, out string errorMessage)
        {
            // Creates an empty parameters object for a test function, stamped with the current
            // assembly version and time. If the class cannot be found, Type.GetType returns null
            // and CreateInstance throws; the exception text goes into errorMessage and null is
            // returned. DataContainerToUse is put back in finally to the value the caller had when
            // calling, even if construction changed it.
            TestParameters newTest = null;
            DataContainerSource dataContainerToUseTemp = DataContainerToUse;
            errorMessage = string.Empty;
            string newTestClassName = TestFunctionToTestParametersClassName(testFunction);
            try
            {
                newTest = (TestParameters)Activator.CreateInstance(Type.GetType(newTestClassName));
                newTest.Version = AssemblyVersionOfExecutingAssembly;
                newTest.LastUpdatedDateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                errorMessage = "Error creating new test class '" + newTestClassName + "':\r\n" + ex.ToString();
            }
            finally
            {
                DataContainerToUse = dataContainerToUseTemp;    // Reset the original setting.
            }
            return newTest;
        }

        public static TestParametersDatabase CreateEmptyCollection()
        {
            // Each call writes the template database from the embedded resource into a new
            // uniquely named temp file and opens it, so collections built this way never share a
            // file.
            TestParametersDatabase testParametersDatabase = new TestParametersDatabase();
            testParametersDatabase.DatabasePath = CreateDatabaseFilePath("TestParametersBlankDatabase");
            Conversion.ExportResourceToFile(System.Reflection.Assembly.GetExecutingAssembly(), "testapplication.Resources.TestParametersDatabaseTemplate.mdb.rsc", testParametersDatabase.DatabasePath);
            testParametersDatabase.Open();
            return testParametersDatabase;
        }

        /// <summary>
        /// Creates an empty tests configurations file (.tec).
        /// </summary>
        public static void CreateEmptyTestConfigurationsCollection()
        {
            Database = CreateEmptyCollection();
            TestRecipes = TestRecipeCollection.CreateEmptyCollection();
            TestSpecsCollection = TestSpecs.CreateEmptyCollection();
        }

        /// <summary>
        /// Writes every test, by index, into the loaded database, creating a temp database entry
        /// when none exists. Save calls it when saveAllTestsInCache is set.
        /// </summary>
        private static void SaveAllTestsToDatabase()
        {
            if (Database == null)
            {
                Database = new TestParametersDatabase();
                Database.DatabasePath = CreateDatabaseFilePath("SaveAllTestsToDatabase");
            }
            if (Database.State != ConnectionState.Open)
            {
                Database.Open();
            }
            for (int i = 0; i < Count; i++)
            {
                Get(i).ToDatabase(Database);
            }
        }

        /// <summary>
        /// Flattens this test into name/value lists and writes them under TestName. A null database
        /// gets a new empty one, which only this call uses.
        /// </summary>
        private void ToDatabase(TestParametersDatabase database)
        {
            SortedList<string, string> allParametersAsList;
            SortedList<string, string> allSiteParametersAsList;
            ToParametersList(out allParametersAsList, out allSiteParametersAsList);

            if (database == null)
            {
                database = TestParameters.CreateEmptyCollection();
            }
            database.UpdateTestParameters(TestName, -1, allParametersAsList, allSiteParametersAsList);
        }

        /// <summary>
        /// Builds the rows the database stores: the modified date (sortable "s" format), the
        /// version, one or more entries per property, and the site parameters as strings. A
        /// duplicate entry name, including one equal to the two fixed names, throws
        /// ArgumentException naming the test and its test function.
        /// </summary>
        private void ToParametersList(out SortedList<string, string> allParametersAsList, out SortedList<string, string> allSiteParametersAsList)
        {
            string parameterName = string.Empty;

            allParametersAsList = new SortedList<string, string>();
            allSiteParametersAsList = new SortedList<string, string>();

            allParametersAsList.Add("TEST_PARAMETERS_DATE_MODIFIED", this.LastUpdatedDateTime.ToString(@"s"));
            allParametersAsList.Add("TEST_PARAMETERS_VERSION", this.Version);
            PropertyInfo[] propertiesOfTestParameters = this.GetType().GetProperties();
            foreach (PropertyInfo propInfo in propertiesOfTestParameters)
            {
                SortedList<string, string> testParameterConvertedToStringList = ConvertParameterToStringList(propInfo);
                foreach (KeyValuePair<string, string> testParameterAsString in testParameterConvertedToStringList)
                {
                    if (allParametersAsList.ContainsKey(testParameterAsString.Key) == false)
                    {
                        allParametersAsList.Add(testParameterAsString.Key, testParameterAsString.Value);
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Error converting test parameters object to database for test '{0}':{1}" +
                            "This test has a duplicate parameter name '{2}'.  Check the test parameters class for test function '{3}' for " +
                            "this duplicate parameter name.", TestName, Environment.NewLine, testParameterAsString.Key, TestFunction));
                    }
                }
            }
            if (SiteParameters != null)
            {
                foreach (KeyValuePair<string, object> keyValuePair in SiteParameters)
                {
                    // Site parameter values are stored as their ToString text, so GetFromDatabase
                    // reads them back as raw strings.
                    allSiteParametersAsList.Add(keyValuePair.Key, keyValuePair.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Sends the current parameter names to the database and returns the list the database
        /// gives back for this test.
        /// </summary>
        private List<string> DeleteOrphanedTestParameters()
        {
            SortedList<string, string> allParametersAsList;
            SortedList<string, string> allSiteParametersAsList;
            ToParametersList(out allParametersAsList, out allSiteParametersAsList);
            return Database.DeleteOrphanedTestParameters(TestName, allParametersAsList);
        }

        /// <summary>
        /// Builds one test from database rows. Its TEST_FUNCTION picks the class to create; date
        /// and version are read next, and the other parameters are set through
        /// TestDatabaseParametersTable. Site rows go into SiteParameters with their PropertyInfo.
        /// Any failure is caught and turned into a placeholder (or the partly built object)
        /// carrying the error text. A class that could not be created marks the test type-missing,
        /// and any other error also shows a message box. A null database returns null and caches
        /// nothing.
        /// </summary>
        private static TestParameters GetFromDatabase(string testName, TestParametersDatabase testParametersDatabase, bool addToCache)
        {
            TestParameters testParameters = null;
            string errorMessage = string.Empty;
            Parameters.DataContainerErrorCode errorCode = DataContainerErrorCode.NoError;
            Exception exception = null;
            string testFunction = null;

            if (testParametersDatabase == null)
            {
                return null;
            }

            try
            {
                testParametersDatabase.Open();
                DataTable parametersTable = testParametersDatabase.GetTestParameters(ref testName, -1, null);
                if (parametersTable.Rows.Count == 0)
                {
                    // Throwing here sends a missing test through the catch, so the caller gets a
                    // placeholder and not null.
                    throw new Exception("Test '" + testName + "' does not exist in the database.");
                }

                testFunction = GetTestParameterValueFromDataTable(parametersTable, "TEST_FUNCTION", out errorMessage);
                if (string.IsNullOrEmpty(errorMessage) == false)
                {
                    throw new Exception(errorMessage);
                }

                // The new object is built with no data source, then database mode is set again for
                // reading, whatever the mode was before.
                DataContainerToUse = DataContainerSource.None;
                testParameters = Create(testFunction, out errorMessage);
                DataContainerToUse = DataContainerSource.Database;
                if (string.IsNullOrEmpty(errorMessage) == false)
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorCreatingTestParametersFromDataSource, errorMessage, TraceEventType.Critical);
                }

                testParameters.TestName = testName;
                // The date was written with the "s" pattern, which Convert.ToDateTime reads back.
                testParameters.LastUpdatedDateTime = Convert.ToDateTime(GetTestParameterValueFromDataTable(parametersTable, "TEST_PARAMETERS_DATE_MODIFIED", out errorMessage));
                testParameters.Version = GetTestParameterValueFromDataTable(parametersTable, "TEST_PARAMETERS_VERSION", out errorMessage);
                if (string.IsNullOrEmpty(errorMessage) == false)
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorGettingTestParametersFromDataSource, errorMessage, TraceEventType.Critical);
                }

                testParameters.TestDatabaseParametersTable = parametersTable;
                // GetParameterValueFromDataContainer reads this table in database mode, so it must
                // be set during this call and is cleared afterwards.
                testParameters.SetAllParameters(DataContainerSource.Database, "", out errorMessage, out errorCode, out exception);
                testParameters.TestDatabaseParametersTable = null;

                if (exception != null)
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorGettingTestParametersFromDataSource, errorMessage, TraceEventType.Critical, exception);
                }

                // Get any test specific site parameters from the database...
                DataTable siteParameters = testParametersDatabase.GetTestSiteParameters(testName, -1, null);
                // SiteParameters is created only when rows exist, so a test with no site rows
                // keeps whatever it had.
                if (siteParameters.Rows.Count > 0 && testParameters.SiteParameters == null)
                {
                    testParameters.SiteParameters = new Dictionary<string, object>();
                }
                foreach (DataRow row in siteParameters.Rows)
                {
                    string key = row["TestParameterName"].ToString();
                    if (testParameters.SiteParameters.ContainsKey(key))
                    {
                        testParameters.SiteParameters.Remove(key);
                    }
                    testParameters.SiteParameters.Add(key, row["TestParameterValue"]);
                    if (testParameters.SiteParametersInfo != null && !testParameters.SiteParametersInfo.ContainsKey(key))
                    {
                        // Each site key must contain "_for_site_"; the part before it names the
                        // property, e.g. "TX_CHANNEL_for_site_3" maps to TX_CHANNEL. A key without
                        // the token makes Remove throw, and the catch below turns the test into an
                        // error object.
                        int posOfToken = key.IndexOf("_for_site_");
                        string parameterNameWithoutIndex = key.Remove(posOfToken);
                        PropertyInfo parameterInfo = testParameters.GetParameterInfo(parameterNameWithoutIndex);
                        testParameters.SiteParametersInfo.Add(key, parameterInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                if (testParameters == null)
                {
                    DataContainerToUse = DataContainerSource.None;
                    testParameters = new TestParameters();
                }

                DataContainerToUse = DataContainerSource.Database;  // Reset setting back to what tester is using.

                testParameters.TestName = testName;
                testParameters.TestFunction = testFunction;
                // Only a creation failure marks the test type-missing, which CompactAndRepair
                // later removes; other errors keep the test and show the message to the user.
                if (ex is TestApplicationException && ((TestApplicationException)ex).ErrorCode == TestAppErrorCode.ErrorCreatingTestParametersFromDataSource)
                {
                    testParameters.ParametersTypeMissingInExecutingAssembly = true;
                    testParameters.InvalidParametersMessage = "Could not create test parameters for test function " + testFunction + ".\r\n" + ex.Message +
                        "\r\nCheck to make sure proper testapplication.dll is being used.";
                }
                else
                {
                    testParameters.InvalidParametersMessage = ex.Message;
                    MessageBox.Show("Error getting test '" + testName + "' from database:\r\n\r\n" + ex.Message, "Error Getting Test Parameters",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (addToCache)
            {
                // SortedList.Add throws on a name already cached; Get comes here only after a
                // cache miss.
                TestParameterObjects.Add(testParameters.TestName, testParameters);
            }
            return testParameters;
        }

        /// <summary>
        /// Returns the first matching row's value, or an empty string together with an error
        /// message when no row has the name.
        /// </summary>
        private static string GetTestParameterValueFromDataTable(DataTable parametersTable, string parameterName, out string errorMessage)
        {
            string returnValue = string.Empty;
            errorMessage = string.Empty;

            DataRow[] dr = parametersTable.Select(string.Format("TestParameterName = '{0}'", parameterName), "");
            if (dr.Length > 0)
            {
                returnValue = dr[0]["TestParameterValue"].ToString();
            }
            else
            {
                errorMessage = string.Format("Cannot find parameter '{0}' in test parameters database.", parameterName);
            }
            return returnValue;
        }

        /// <summary>
        /// Runs the repair steps in order and logs each one, overwriting logFilepath: compact the
        /// parameters database (PASSED/FAILED); compact the recipes; remove recipe tests that have
        /// no parameters; list tests that are in no recipe (kept); remove tests whose type is
        /// missing; remove unused specs; add tests missing from the recipe table with version
        /// "1.0". Each step resets the progress bar. Any exception, e.g. from a null Database,
        /// becomes errorMessage and a false return, and the log is closed in finally.
        /// </summary>
        public static bool CompactAndRepair(string logFilepath, out string errorMessage, BackgroundWorker backgroundWorker)
        {
            bool rc = false;
            StreamWriter logFileWriter = System.IO.File.CreateText(logFilepath);
            errorMessage = string.Empty;

            try
            {
                logFileWriter.WriteLine("Test Configurations Compact and Repair Results:\r\n");
                logFileWriter.WriteLine(string.Format("Using Assembly Version {0}\r\n", AssemblyVersionOfExecutingAssembly));

                if (backgroundWorker != null)
                {
                    TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                        "Test configurations compact and repair:  Compacting and repairing test parameters and recipes databases...", 0);
                    progressInfo.MaxProgressSteps = 3;
                    backgroundWorker.ReportProgress(0, progressInfo);
                }
                bool rcCompactDB = Database.CompactAndRepair();
                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                }
                if (rcCompactDB)
                {
                    logFileWriter.WriteLine("Compact and repair test parameters database result:,PASSED");
                }
                else
                {
                    logFileWriter.WriteLine("Compact and repair test parameters database result:,FAILED");
                }

                TestRecipes.CompactAndRepair(logFileWriter);
                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                }

                RemoveOrphanTestsFromTestRecipeCollection(logFileWriter, backgroundWorker);
                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                }

                // Tests that have a parameters object but are not in any test recipe.
                logFileWriter.WriteLine("\r\nTests with test parameters objects but are not in any test recipes:");
                if (backgroundWorker != null)
                {
                    TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                        "Test configurations compact and repair:  Checking for tests with parameters objects but not in any test recipes...", 0);
                    progressInfo.MaxProgressSteps = Count;
                    backgroundWorker.ReportProgress(0, progressInfo);
                }
                for (int i = 0; i < Count; i++)
                {
                    // These tests are only reported, never removed.
                    TestParameters testParameters = Get(i);
                    if (TestRecipes.GetAllTestRecipesContainingTest(testParameters.TestName).Count == 0)
                    {
                        logFileWriter.WriteLine(testParameters.TestName + ",NOT REMOVED");
                    }
                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                    }
                }

                // Remove any tests that have parameters classes objects that are invalid due to a missing parameters object (this can happen if we delete a parameter class file in the project but not update
                // the test parameter definitions).
                logFileWriter.WriteLine("\r\nTests with test parameter class types that do not exist in testapplication assembly:");
                if (backgroundWorker != null)
                {
                    TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                        "Test configurations compact and repair:  Checking for tests with parameters class types that do not exist in testappliction assembly...", 0);
                    progressInfo.MaxProgressSteps = Count;
                    backgroundWorker.ReportProgress(0, progressInfo);
                }

                // Names are gathered first and removed after the loop, because GetAll returns the
                // live cache values and Remove changes that collection, which would break the
                // running enumeration.
                List<string> testsToRemove = new List<string>();
                foreach (TestParameters testParameters in GetAll())
                {
                    if (testParameters.ParametersTypeMissingInExecutingAssembly)
                    {
                        logFileWriter.WriteLine(testParameters.TestName + ",REMOVED");
                        testsToRemove.Add(testParameters.TestName);
                    }
                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                    }
                }

                // Remove these tests that have invalid parameters classes...
                foreach (string testName in testsToRemove)
                {
                    Remove(testName);
                }

                // Remove all test specs that are not being used by any tests...
                logFileWriter.WriteLine("\r\nOrphaned test specs because they are not being used by any tests:");
                if (backgroundWorker != null)
                {
                    TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                        "Test configurations compact and repair:  Checking for orphaned test specs...", 0);
                    progressInfo.MaxProgressSteps = 1;
                    backgroundWorker.ReportProgress(0, progressInfo);
                }
                // A null value in a returned pair means the spec was found unused but not removed,
                // and it is logged that way.
                foreach (KeyValuePair<string, TestSpec> orphandSpec in TestSpecsCollection.RemoveAllUnusedTestSpecs(null, true))
                {
                    if (orphandSpec.Value == null)
                    {
                        logFileWriter.WriteLine(orphandSpec.Key + ",NOT REMOVED");
                    }
                    else
                    {
                        logFileWriter.WriteLine(orphandSpec.Key + ",REMOVED");
                    }
                }
                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                }

                // Tests that are a parameters object but are not in our test recipes database (so add them as a new test).
                logFileWriter.WriteLine("\r\nTest parameters objects that are not contained in test recipe database test data table:");
                if (backgroundWorker != null)
                {
                    TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                        "Test configurations compact and repair:  Checking for tests missing in test recipe database...", 0);
                    progressInfo.MaxProgressSteps = Count;
                    backgroundWorker.ReportProgress(0, progressInfo);
                }
                // Count may have shrunk after the removals above, and GetAll runs again over what
                // is left.
                foreach (TestParameters testParameters in GetAll())
                {
                    if (TestRecipes.ContainsTest(testParameters.TestName) == false)
                    {
                        TestRecipes.AddTest(testParameters.TestName, testParameters.TestFunction, "1.0");
                        logFileWriter.WriteLine(testParameters.TestName + ",ADDED");
                    }
                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                    }
                }

                rc = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                logFileWriter.Close();
            }

            return rc;
        }

        /// <summary>
        /// Reads recipe test names by index until an empty name appears; foundOrphans only marks
        /// the end of that scan. Names without parameters that no recipe uses are deleted from the
        /// recipe test table. Names still used by a recipe are only logged with the first such
        /// recipe, e.g. "X,R1" for a test X in recipes R1 and R2. The progress maximum is a fixed
        /// 1000 steps.
        /// </summary>
        private static void RemoveOrphanTestsFromTestRecipeCollection(StreamWriter logFileWriter, BackgroundWorker backgroundWorker)
        {
            #region Work with Orphan Tests
            int testCount = 0;
            bool foundOrphans = false;
            List<string> orphans = new List<string>();
            List<string> tests = new List<string>();
            Dictionary<string, string> testRecipeTestWithoutParamsList = new Dictionary<string, string>();

            #region Identify Orphans
            if (backgroundWorker != null)
            {
                TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                    "Test configurations compact and repair:  Checking for test recipe test names that do not have test parameter objects...", 0);
                progressInfo.MaxProgressSteps = 1000;
                backgroundWorker.ReportProgress(0, progressInfo);
            }
            while (foundOrphans == false)
            {
                string testName = TestRecipes.GetTestName(testCount);
                if (string.IsNullOrEmpty(testName) == false)
                {
                    if (ContainsTest(testName) == false)
                    {
                        orphans.Add(testName);
                    }
                }
                else
                {
                    foundOrphans = true;
                }

                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                }
                testCount++;
            }

            // Remove orphans from test recipes.  If the test is not in any test recipe, we add it to the list of tests to remove.
            foreach (string orphan in orphans)
            {
                List<string> recipesWithOrphanTest = TestRecipes.GetAllTestRecipesContainingTest(orphan);
                if (recipesWithOrphanTest.Count == 0)
                {
                    tests.Add(orphan);
                }
                else
                {
                    testRecipeTestWithoutParamsList.Add(orphan, recipesWithOrphanTest[0]);
                }
            }
            #endregion
            #region Remove Orphans
            logFileWriter.WriteLine("Tests with no parameters objects and not in any test recipe.  These tests have been removed:");
            if (backgroundWorker != null)
            {
                TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress,
                    "Test configurations compact and repair:  Removing orphaned tests from test recipe table...", 0);
                progressInfo.MaxProgressSteps = tests.Count;
                backgroundWorker.ReportProgress(0, progressInfo);
            }
            // Remove tests that are orphan test in our test recipes.  These tests won't be cleaned up in cache since their objects do not exist!
            foreach (string orphan in tests)
            {
                logFileWriter.WriteLine(orphan + ",REMOVED");
                TestRecipes.DeleteTest(orphan);
                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(0, new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.StepProgressBar));
                }
            }
            #endregion
            #region Synchronize
            logFileWriter.WriteLine("\r\nTests with no parameters but are in a test recipe:\r\nTestName,TestRecipe");
            foreach (KeyValuePair<string, string> test in testRecipeTestWithoutParamsList)
            {
                logFileWriter.WriteLine(string.Format("{0},{1}", test.Key, test.Value));
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Gets all the test parameters in the global database that match the find and replace criteria.
        /// </summary>
        /// <param name="parameterNameMatchCriteria"></param>
        /// <param name="parameterValueMatchCriteria"></param>
        /// <param name="backgroundWorker"></param>
        /// <returns></returns>
        public static DataTable GetParametersForFindAndReplace(string parameterNameMatchCriteria, string parameterValueMatchCriteria, BackgroundWorker backgroundWorker)
        {
            // Returns null when no configuration is loaded.
            if (Database != null)
            {
                return Database.GetTestParameters(parameterNameMatchCriteria, parameterValueMatchCriteria, backgroundWorker);
            }
            return null;
        }

        /// <summary>
        /// Keys have the form "testName,parameterName". For each test, the first change builds its
        /// full parameter list from the cached object, after stamping the version and time, and
        /// later changes for that test replace entries in the same list. Unknown tests are skipped.
        /// Each test's list and site list are then written to the database as a whole, and its
        /// cached object is dropped and fetched again, so the cache shows the new values.
        /// </summary>
        public static void SetParametersFromFindAndReplace(Dictionary<string, string> findAndReplaceParametersToSave)
        {
            Dictionary<string, SortedList<string, string>> testParametersToSave = new Dictionary<string, SortedList<string, string>>();
            Dictionary<string, SortedList<string, string>> testParametersToSaveSite = new Dictionary<string, SortedList<string, string>>();
            SortedList<string, string> testparameterToChange = new SortedList<string, string>();
            SortedList<string, string> allSiteParametersAsList = new SortedList<string, string>();
            foreach (KeyValuePair<string, string> findAndReplaceParameter in findAndReplaceParametersToSave)
            {
                string[] testNameAndParameterName = findAndReplaceParameter.Key.Split(new char[] { ',' });
                string testName = testNameAndParameterName[0];
                string parameterName = testNameAndParameterName[1];
                string newValue = findAndReplaceParameter.Value;
                if (testParametersToSave.TryGetValue(testName, out testparameterToChange))
                {
                    // SortedList.Remove ignores an absent key, so a name not yet in the list is
                    // simply added.
                    testparameterToChange.Remove(parameterName);
                    testparameterToChange.Add(parameterName, newValue);
                }
                else
                {
                    TestParameters testParameters = Get(testName);
                    if( testParameters != null )
                    { 
                        testParameters.Version = AssemblyVersionOfExecutingAssembly;
                        testParameters.LastUpdatedDateTime = DateTime.Now;
                        testParameters.ToParametersList(out testparameterToChange, out allSiteParametersAsList);
                        testparameterToChange.Remove(parameterName);
                        testparameterToChange.Add(parameterName, newValue);
                        testParametersToSave.Add(testName, testparameterToChange);
                        testParametersToSaveSite.Add(testName, allSiteParametersAsList);
                    }
                }
            }
            foreach (KeyValuePair<string, SortedList<string, string>> testParameterToSave in testParametersToSave)
            {
                testParametersToSaveSite.TryGetValue(testParameterToSave.Key, out allSiteParametersAsList);
                Database.UpdateTestParameters(testParameterToSave.Key, -1, testParameterToSave.Value, allSiteParametersAsList);
                TestParameterObjects.Remove(testParameterToSave.Key);
                Get(testParameterToSave.Key);
            }
        }

        /// <summary>
        /// Fills TestParameterDifferences by comparing the loaded database with another .tec file,
        /// or with itself when the path is empty, which allows comparing two tests of one
        /// configuration. A recipe name limits the comparison to that recipe's tests; an unknown
        /// recipe compares all tests. The comparing collections stay referenced afterwards so Merge
        /// can import deleted tests from them, but the comparing database is closed at the end.
        /// </summary>
        public static void Compare(string comparingTecFilePath, string testRecipeToCompareTestsIn, string thisTestName, string comparingTestName, BackgroundWorker backgroundWorker)
        {
            string errorMessage = null;
            string warningMessage = null;
            if (TestParameterDifferences == null)
            {
                TestParameterDifferences = new TestParameterDifferencesCollection();
            }
            else
            {
                TestParameterDifferences.Clear();
            }
            // A new file replaces the previous comparing collections, which are disposed first.
            if (string.IsNullOrEmpty(comparingTecFilePath) == false)
            {
                if (ComparingTestParametersDatabase != null)
                {
                    ComparingTestParametersDatabase.Dispose();
                    ComparingTestParametersDatabase = null;
                }
                if (ComparingTestSpecsCollection != null)
                {
                    ComparingTestSpecsCollection.Close();
                    ComparingTestSpecsCollection = null;
                }
            }

            TestRecipeCollection comparingTestRecipeCollection = null;
            List<string> testsToInclude = null;
            if (backgroundWorker != null)
            {
                TestUiProgressUpdateInfo progressInfo = new TestUiProgressUpdateInfo(TestUiProgressUpdateInfo.Task.InitializeProgress, "Running test parameters compare", 0);
                progressInfo.MaxProgressSteps = 1;
                backgroundWorker.ReportProgress(0, progressInfo);
            }

            if (string.IsNullOrEmpty(testRecipeToCompareTestsIn) == false)
            {              
                // Here we only care about tests in the test recipes collection in memory (since we are trying to replace a section of the current tests
                // configurations we are working from with the tests from the comparing tests configuration in the selected test recipe).
                TestRecipe testRecipeToCompareTestsInRef = TestRecipes.Get(testRecipeToCompareTestsIn);
                if (testRecipeToCompareTestsInRef != null)
                {
                    testsToInclude = testRecipeToCompareTestsInRef.GetTestNames();
                }
            }

            bool rc = false;
            if (string.IsNullOrEmpty(comparingTecFilePath))
            {
                rc = true;
                ComparingTestParametersDatabase = Database;
                ComparingTestSpecsCollection = TestSpecsCollection;
            }
            else
            {
                // The comparing file is loaded without touching the loaded configuration, straight
                // into the static Comparing fields.
                rc = LoadWithNoCacheUpdate(comparingTecFilePath, null, backgroundWorker,
                    out ComparingTestParametersDatabase, out ComparingTestSpecsCollection, out comparingTestRecipeCollection,
                    out errorMessage, out warningMessage);
            }

            if (rc)
            {
                // Compare the imported test parameters with the target (global) spec collection and database.
                // If there are differences, then the differences will be reported to the user and the user optionally
                // merge the differences.
                TestParameterDifferences.Differences = Database.Compare(testsToInclude, thisTestName, comparingTestName, ComparingTestParametersDatabase, TestSpecsCollection, ComparingTestSpecsCollection,
                    backgroundWorker);
            }
            else
            {
                MessageBox.Show("Error loading comparing tec file '" + comparingTecFilePath + "': " + errorMessage, "Test Parameters Compare Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (ComparingTestParametersDatabase != null)
            {
                ComparingTestParametersDatabase.Close();
            }
        }

        public static void Merge(string productLimitsToMerge)
        {
            // Flush the whole test configurations cache since there may be differences (test spec limits) we merge in the objcts cache that we
            // may not get from just the database.
            TestParameterObjects.Clear();

            List<string> deletedTests = new List<string>();
            if (TestParameterDifferences == null)
            {
                return;
            }
            
            foreach (TestParameterDifferences testParameterDifferences in TestParameterDifferences.Differences.Values)
            {
                // An entry flagged as added and marked removes that test from the loaded
                // configuration. ImportTests marks its new tests as already merged, so they are
                // kept.
                if (testParameterDifferences.IsTestAdded && testParameterDifferences.IsMarkedForMerging && testParameterDifferences.IsMergeDone == false)
                {
                    Remove(testParameterDifferences.TestName);
                    testParameterDifferences.IsMergeDone = true;
                }
                else if (testParameterDifferences.IsTestDeleted && testParameterDifferences.IsMarkedForMerging && testParameterDifferences.IsMergeDone == false)
                {
                    deletedTests.Add(testParameterDifferences.TestName);
                    testParameterDifferences.IsMergeDone = true;
                }
                else
                {
                    // Otherwise each marked, not yet merged difference is applied: a spec through
                    // the global collection with the chosen product's limits, a site or normal
                    // parameter added on this side is removed, and any other difference sets the
                    // comparing value. The test is then flagged unsaved. IsMergeDone stops a
                    // second Merge from applying it again.
                    foreach (TestParameterDifference difference in testParameterDifferences.DifferencesList)
                    {
                        if (difference.IsMarkedForMerging && difference.IsMergeDone == false)
                        {
                            if (difference.IsTestSpec)
                            {
                                TestSpecsCollection.Merge(difference, Database, productLimitsToMerge);
                            }
                            else if (difference.IsSiteParameter)
                            {
                                if (difference.Difference == TestParameterDifference.DifferenceType.Added)
                                {
                                    Database.RemoveSiteParameter(difference.TestName, -1, difference.ParameterName);
                                }
                                else
                                {
                                    Database.SetTestSiteParameter(difference.TestName, difference.ParameterName, difference.ComparingParameterValue);
                                }
                            }
                            else
                            {
                                if (difference.Difference == TestParameterDifference.DifferenceType.Added)
                                {
                                    Database.RemoveTestParameter(difference.TestName, -1, difference.ParameterName);
                                }
                                else
                                {
                                    Database.SetTestParameter(difference.TestName, difference.ParameterName, difference.ComparingParameterValue);
                                }
                            }
                            difference.IsMergeDone = true;
                            AddTestToModifiedButNotSavedList(testParameterDifferences.TestName);
                        }
                    }
                }
            }
            if (deletedTests.Count > 0)
            {
                // Calls the overload that, with no path and the comparing flag set, reads from
                // ComparingTestParametersDatabase. The cache was cleared above, so these tests are
                // fetched from there and not from memory.
                ImportTests(null, null, deletedTests, true);
            }
        }
        
        /// <summary>
        /// Given a measure process that references a spec in a test, this method updates the measure process paramater's in spec limits
        /// to that of the given spec when the process measure criteria is in spec or stable in spec.
        /// </summary>
        /// <param name="measProcessParameters"></param>
        /// <param name="spec"></param>
        public static MeasureProcessing.MeasureProcessParameters UpdateMeasureProcessParameterLimits(MeasureProcessing.MeasureProcessParameters measProcessParameters, TestSpec spec)
        {
            // Only the InSpec and StableInSpec criteria take the spec's limits; any other
            // criterion returns the parameters unchanged.
            if (measProcessParameters.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec
               || measProcessParameters.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec)
            {
                measProcessParameters.HighLimit = spec.HighLimit;
                measProcessParameters.LowLimit = spec.LowLimit;
            }
            return measProcessParameters;
        }
        #region Members the callers above use
        private static void Log(string message, TraceEventType eventType)
        {
            // Every message from this class is logged under the source name "TestParameters".
            testapplication.Testapplication.Logger.LogMessage("TestParameters", message, eventType);
        }

        /// <summary>
        /// Path of a new temporary database file; the database deletes it again when disposed.
        /// </summary>
        private static string CreateDatabaseFilePath(string name)
        {
            // Example: name "TestRecipes" gives <temp folder>\TestRecipes_<32 hex digits>.mdb; the
            // "N" GUID format has no hyphens, so each load gets its own file.
            return Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}.mdb", name, Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Converts one parameter to its data container entries: NAME=value, array elements NAME_01.. with the
        /// END_OF_ARRAY marker after the last, and class parameters through their own IParameter.ToList.
        /// </summary>
        private SortedList<string, string> ConvertParameterToStringList(PropertyInfo propInfo)
        {
            SortedList<string, string> list = new SortedList<string, string>();
            ParameterBaseAttribute attribute = GetParameterAttribute(propInfo);
            object parameter = GetParameter(propInfo);
            // A property with no parameter attribute or a null value adds no rows, so it is not
            // stored in the database at all.
            if (attribute == null || parameter == null)
            {
                return list;
            }
            if (parameter is Array)
            {
                Array array = (Array)parameter;
                for (int i = 0; i < array.Length; i++)
                {
                    AddParameterToList(attribute.Name + GetParameterArraySuffixName(i), array.GetValue(i), list);
                }
                // The marker sits at index Length, one past the last element; an empty array
                // therefore stores only the marker.
                list.Add(attribute.Name + GetParameterArraySuffixName(array.Length), "END_OF_ARRAY");
            }
            else
            {
                AddParameterToList(attribute.Name, parameter, list);
            }
            return list;
        }

        private static void AddParameterToList(string name, object value, SortedList<string, string> list)
        {
            // This check must come before the IParameter one: SetNonPrimitiveParameter casts
            // TestSpec values to IParameter, and here a spec is meant to be stored only as its
            // meas code, with the limits kept in the spec collection.
            if (value is TestSpec)
            {
                list.Add(name, ((TestSpec)value).MeasCode ?? string.Empty);
            }
            else if (value is IParameter)
            {
                ((IParameter)value).ToList(name, ref list);
            }
            else
            {
                list.Add(name, value == null ? string.Empty : value.ToString());
            }
        }

        /// <summary>
        /// Builds a measure process parameter from its NAME.Field entries in the data container (the form ToList writes).
        /// </summary>
        private void SetMeasureProcessValues(string parameterName, out object parameter, DataContainerSource dataContainerSource)
        {
            // The new object gets an attribute carrying only the name; all other values come from
            // the data container below.
            object measureProcess = new MeasureProcessing.MeasureProcessParameters(new TestParameterAttribute { Name = parameterName });
            string errorMessage;
            foreach (FieldInfo field in typeof(MeasureProcessing.MeasureProcessParameters).GetFields())
            {
                string value = null;
                // Each public field except LoggingHandler is looked up as "NAME.Field" and treated
                // as optional. A field with no value, or one the lookup reports as not found,
                // keeps its default.
                if (field.Name != "LoggingHandler" &&
                    GetParameterValueFromDataContainer(parameterName + "." + field.Name, field.FieldType, false, dataContainerSource, null, ref value, out errorMessage) &&
                    value != null)
                {
                    // Enum fields are parsed by member name with Enum.Parse, and others are
                    // converted with Convert.ChangeType using the current culture. A value that
                    // does not fit the field type, such as "" for a numeric field, throws out of
                    // this method.
                    field.SetValue(measureProcess, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
                }
            }
            parameter = measureProcess;
        }

        /// <summary>
        /// Synchronizes the test spec parameters of this test with a global spec collection (by meas code).
        /// Returns the number of local specs whose limits differed from the global spec and were replaced.
        /// </summary>
        public int SynchronizeTestSpecs(SyncTestSpecsOperation operation, TestSpecs globalTestSpecs, out string warningMessage)
        {
            int unsynced = 0;
            warningMessage = string.Empty;
            if (globalTestSpecs == null)
            {
                return unsynced;
            }
            foreach (TestSpec spec in GetTestSpecs())
            {
                if (TestSpec.IsNullOrEmpty(spec) || string.IsNullOrEmpty(spec.MeasCode))
                {
                    continue;
                }
                TestSpec globalSpec = globalTestSpecs.GetTestSpec(spec.MeasCode);
                if (operation == SyncTestSpecsOperation.TransferLocalSpecToGlobalSpec)
                {
                    if (globalSpec == null)
                    {
                        globalTestSpecs.AddTestSpec(spec);
                    }
                    else if (globalSpec.Merge(spec, null))
                    {
                        globalTestSpecs.AddTestSpec(globalSpec);
                    }
                }
                else if (globalSpec == null)
                {
                    warningMessage += string.Format("Test '{0}' spec '{1}' is not in the test specs collection.\r\n", TestName, spec.MeasCode);
                }
                else if (operation == SyncTestSpecsOperation.TransferLocalAttributesToGlobalSpec)
                {
                    globalSpec.Group = spec.Group;
                    globalSpec.TestUseDescription = spec.TestUseDescription;
                    globalTestSpecs.AddTestSpec(globalSpec);
                }
                else
                {
                    TestSpecLimits[] globalLimits = globalSpec.GetAllLimits();
                    TestSpecLimits[] localLimits = spec.GetAllLimits();
                    // Limits are compared pairwise in order, so the same sets in a different order
                    // count as different. Example: global with 3 sets and local with 2 adds 1 to
                    // the count, and the local spec then holds the 3 global sets.
                    bool same = globalLimits.Length == localLimits.Length;
                    for (int i = 0; same && i < globalLimits.Length; i++)
                    {
                        same = globalLimits[i].CompareTo(localLimits[i]) == 0;
                    }
                    if (!same)
                    {
                        unsynced++;
                        spec.RemoveAllLimits();
                        foreach (TestSpecLimits limits in globalLimits)
                        {
                            spec.AddLimits(limits);
                        }
                    }
                    // The description is taken from the global spec even when the limits already
                    // matched.
                    spec.MeasCodeDescription = globalSpec.MeasCodeDescription;
                }
            }
            return unsynced;
        }

        /// <summary>
        /// Checks the parameters before the engine runs the test; invalid parameters stop it.
        /// </summary>
        public void InitializeForTesting()
        {
            string errorMessage;
            // Any result other than Yes throws with the validation text. GetForTesting lets it
            // through, so the engine never runs this test.
            if (AreAllParameterValuesValid(out errorMessage, ValidParmeterCheck.Refresh) != ParametersValid.Yes)
            {
                throw new TestApplicationException(TestAppErrorCode.ErrorGettingTestParametersFromDataSource,
                    string.Format("Test '{0}' has invalid parameters: {1}", TestName, errorMessage), TraceEventType.Critical);
            }
        }

        /// <summary>
        /// Writes this test's parameters back to the loaded tests configurations database.
        /// </summary>
        private void UpdateHistoricalData()
        {
            // Without a loaded database nothing is written, and only passingRadios has changed.
            if (Database != null)
            {
                ToDatabase(Database);
            }
        }

        // Parts of a tests configurations (.tec) file, in order: the format version and the assembly version that saved
        // it (length-prefixed text), then the test parameters database, the test specs and the test recipes database,
        // each after its 8-byte length.
        /// <summary>
        /// Saves a tests configurations (.tec) file named testsConfigurationsFileName in WorkingDirectory.
        /// </summary>
        public static bool Save(string testsConfigurationsFileName, string testRecipeDatabaseFilePath, TestParametersDatabase testParametersDatabase,
            TestSpecs testSpecsCollection, TestRecipeCollection testRecipes, bool lockFileAfterSaving, bool saveAllTestsInCache, out string errorMessage)
        {
            // Writes the .tec file to WorkingDirectory + name + GetFileExtension(false) in the
            // order Load reads it. Null collections mean the loaded ones. The recipe block comes
            // from testRecipes, from the file at testRecipeDatabaseFilePath when only that is
            // given, or from TestRecipes when both are null. An error while saving recipes returns
            // false before the file is touched. On success the unsaved list is cleared; any
            // exception becomes errorMessage and a false return.
            errorMessage = null;
            string filePath = WorkingDirectory + testsConfigurationsFileName + GetFileExtension(false);
            // Null collections mean the loaded ones.
            testParametersDatabase = testParametersDatabase ?? Database;
            testSpecsCollection = testSpecsCollection ?? TestSpecsCollection;
            if (testRecipes == null && string.IsNullOrEmpty(testRecipeDatabaseFilePath))
            {
                testRecipes = TestRecipes;
            }
            try
            {
                if (saveAllTestsInCache)
                {
                    // This writes every test into the loaded Database, not into
                    // testParametersDatabase, so it only matters when the loaded database is the
                    // one being saved.
                    SaveAllTestsToDatabase();
                }
                // A lock this class holds on the same file would block FileMode.Create, so that
                // handle is closed first; FileStream.Name is a full path, so the target is made
                // full before comparing.
                if (TestsConfigurationsFileStream != null && TestsConfigurationsFileStream.Name == Path.GetFullPath(filePath))
                {
                    TestsConfigurationsFileStream.Close();
                    TestsConfigurationsFileStream = null;
                }
                MemoryStream recipes = null;
                if (testRecipes != null)
                {
                    recipes = testRecipes.Save(true, out errorMessage);
                }
                else if (!string.IsNullOrEmpty(testRecipeDatabaseFilePath))
                {
                    recipes = Conversion.FileToMemoryStream(testRecipeDatabaseFilePath);
                }
                // errorMessage can only be set here by the recipe save, so a failed recipe save
                // leaves any existing file untouched.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return false;
                }
                // The database is closed while its bytes are copied into the file and opened again
                // after the write.
                testParametersDatabase.Close();
                using (FileStream file = new FileStream(filePath, FileMode.Create))
                {
                    ulong size = 0;
                    // The order must match Load exactly: format version text, saving assembly
                    // version text, the database block, the spec collection (written by TestSpecs
                    // with its own framing), then the recipe block.
                    WriteTextToStream(FileFormatVersion.ToString(), file, ref size);
                    WriteTextToStream(AssemblyVersionOfExecutingAssembly, file, ref size);
                    WriteBlock(testParametersDatabase.ToMemoryStream(), file);
                    testSpecsCollection.FileFormatVersion = FileFormatVersion;
                    testSpecsCollection.Save(file);
                    // A null recipe stream is written as a zero-length block, which Load reads
                    // back as null, meaning no recipes.
                    WriteBlock(recipes, file);
                }
                testParametersDatabase.Open();
                if (lockFileAfterSaving)
                {
                    // The new handle keeps the saved file readable by others but not writable
                    // until Close or the next Save to it.
                    TestsConfigurationsFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                TestsModifiedButNotSavedList.Clear();
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("Error saving tests configurations file '{0}': {1}", filePath, ex.Message);
            }
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Loads the tests configurations (.tec) file named testsConfigurationsFileName in WorkingDirectory.
        /// </summary>
        /// <param name="extractTestRecipesDatabaseOnly">Only write its test recipes database to testRecipeDatabaseFilePath.</param>
        /// <param name="loadTestSpecsOnly">Only load its test specs.</param>
        /// <param name="updateCache">Make it the loaded tests configurations (cache, working file name, database data container).</param>
        public static bool Load(string testsConfigurationsFileName, string testRecipeDatabaseFilePath, bool extractTestRecipesDatabaseOnly,
            bool loadTestSpecsOnly, bool updateCache, bool lockFileAfterLoading, out TestParametersDatabase testParametersDatabase,
            out TestSpecs testSpecsCollection, out TestRecipeCollection testRecipes, out string errorMessage, out string warningMessage)
        {
            // Reads the .tec file in the order Save wrote it. Extract-only mode writes the recipe
            // block to testRecipeDatabaseFilePath and returns; specs-only mode returns after the
            // spec collection. Otherwise the database block goes to a temp file and is opened, and
            // recipes go to the given path or a temp file. updateCache makes the file current
            // (name, database mode, cleared cache and unsaved list, loaded flag and event) but
            // does not assign Database; the public Load overload does that. Any exception becomes
            // errorMessage and a false return.
            testParametersDatabase = null;
            testSpecsCollection = null;
            testRecipes = null;
            errorMessage = null;
            warningMessage = null;
            string filePath = WorkingDirectory + testsConfigurationsFileName + GetFileExtension(false);
            if (!File.Exists(filePath))
            {
                errorMessage = string.Format("Tests configurations file '{0}' does not exist.", filePath);
                return false;
            }
            try
            {
                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The first text item must be a number; anything else throws FormatException,
                    // which is caught and reported as a load error.
                    int version = Convert.ToInt32(ReadText(file));
                    // Set on every load, including read-only and import loads, so it reflects the
                    // file read last.
                    AssemblyVersionUsedToSave = ReadText(file);
                    MemoryStream database = ReadBlock(file);
                    TestSpecs specs = new TestSpecs();
                    specs.FileFormatVersion = version;
                    // The spec collection reads straight from the file stream, so its framing
                    // decides where the recipe block begins.
                    specs.Load(file, CreateDatabaseFilePath("TestSpecsCache"), true);
                    MemoryStream recipes = ReadBlock(file);
                    if (extractTestRecipesDatabaseOnly)
                    {
                        if (recipes == null)
                        {
                            errorMessage = string.Format("Tests configurations file '{0}' has no test recipes database.", filePath);
                        }
                        else
                        {
                            TestRecipeCollection.MemoryStreamToDatabaseFile(recipes, testRecipeDatabaseFilePath);
                        }
                        // Returning inside the using block still closes the file.
                        return errorMessage == null;
                    }
                    testSpecsCollection = specs;
                    if (loadTestSpecsOnly)
                    {
                        return true;
                    }
                    testParametersDatabase = new TestParametersDatabase();
                    testParametersDatabase.DatabasePath = CreateDatabaseFilePath(testsConfigurationsFileName);
                    TestParametersDatabase.MemoryStreamToDatabaseFile(database, testParametersDatabase.DatabasePath);
                    testParametersDatabase.Open();
                    if (recipes != null)
                    {
                        testRecipes = new TestRecipeCollection();
                        // A recipe path from the caller is used as the recipe database file;
                        // otherwise a temp file is used.
                        testRecipes.DatabaseFilePath = string.IsNullOrEmpty(testRecipeDatabaseFilePath) ? CreateDatabaseFilePath("TestRecipes") : testRecipeDatabaseFilePath;
                        TestRecipeCollection.MemoryStreamToDatabaseFile(recipes, testRecipes.DatabaseFilePath);
                        testRecipes.Load();
                    }
                }
                if (updateCache)
                {
                    WorkingFileName = testsConfigurationsFileName;
                    DataContainerToUse = DataContainerSource.Database;
                    // Objects cached from the previous file are dropped, so later Gets read from
                    // the new database.
                    TestParameterObjects.Clear();
                    TestsModifiedButNotSavedList.Clear();
                    AreAllTestParametersLoaded = true;
                    // AreAllTestParametersLoaded is set before the event, so waiters that arrive
                    // later return at once.
                    LoadingTestParametersEvent.Set();
                }
                if (lockFileAfterLoading)
                {
                    TestsConfigurationsFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("Error loading tests configurations file '{0}': {1}", filePath, ex.Message);
            }
            return string.IsNullOrEmpty(errorMessage);
        }

        private static void WriteBlock(MemoryStream block, Stream stream)
        {
            // A null stream is written as a block of length 0; the 8-byte length comes from
            // BitConverter.GetBytes(long).
            byte[] bytes = block == null ? new byte[0] : block.ToArray();
            stream.Write(BitConverter.GetBytes((long)bytes.Length), 0, 8);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static MemoryStream ReadBlock(Stream stream)
        {
            byte[] length = new byte[8];
            stream.Read(length, 0, 8);
            byte[] bytes = new byte[BitConverter.ToInt64(length, 0)];
            stream.Read(bytes, 0, bytes.Length);
            // A zero length gives null, which the callers treat as a missing block.
            return bytes.Length == 0 ? null : new MemoryStream(bytes);
        }

        private static string ReadText(Stream stream)
        {
            // The prefix is read as a 4-byte Int32 and the text that follows is decoded as ASCII,
            // matching what WriteTextToStream writes.
            byte[] length = new byte[4];
            stream.Read(length, 0, 4);
            byte[] textBytes = new byte[BitConverter.ToInt32(length, 0)];
            stream.Read(textBytes, 0, textBytes.Length);
            return new System.Text.ASCIIEncoding().GetString(textBytes);
        }
        #endregion
        #endregion
    }
    #endregion
}
