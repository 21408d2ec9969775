using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using BriveDor;
using Xunit;

namespace Tests.ParameterDb
{
    // The parameter, recipe and spec databases of BriveDor (TestParameters and friends) on the Jet stand-in (stubs/JetOleDb).
    // They share TestParameters' static collections, so they run one after another in this class.
    public class ParameterDbTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "paramdb_" + Guid.NewGuid().ToString("N")) + "/";

        public ParameterDbTests()
        {
            Directory.CreateDirectory(dir);
            TestParameters.WorkingDirectory = dir;
            Parameters.DataContainerToUse = DataContainerSource.Database;
            TestParameters.CreateEmptyTestConfigurationsCollection();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static TestParameters NewTest(string name, int txChannel)
        {
            return new TestParameters { TestName = name, TestFunction = "Test", TxChannel = txChannel, RxChannel = 1, Version = "1.0", LastUpdatedDateTime = DateTime.Now };
        }

        private static string Value(TestParametersDatabase database, string testName, string parameterName)
        {
            DataTable parameter = database.GetTestParameters(ref testName, -1, parameterName);
            return parameter.Rows.Count == 0 ? null : parameter.Rows[0]["TestParameterValue"].ToString();
        }

        [Fact]
        public void ParameterDatabase_AddSaveLoadRenameFind()
        {
            TestParameters.Add(NewTest("Leakage", 512));
            TestParameters.Add(NewTest("Sensitivity", 128));
            string errorMessage, warningMessage;
            Assert.True(TestParameters.Save("station", null, null, null, null, false, false, out errorMessage), errorMessage);

            Assert.True(TestParameters.Load(dir + "station.tec", null, false, out errorMessage, out warningMessage), errorMessage);
            Assert.Equal(new[] { "Leakage", "Sensitivity" }, TestParameters.GetAllTestNames());
            Assert.Equal(128, TestParameters.Get("Sensitivity").TxChannel);

            TestParameters.RenameTest("Leakage", "LeakageCurrent");
            Assert.True(TestParameters.ContainsTest("LeakageCurrent"));
            Assert.False(TestParameters.ContainsTest("Leakage"));

            List<Parameters> found;
            List<List<PropertyInfo>> foundParameters;
            TestParameters.Find("512", MatchCriteria.ExactMatch, false, LookIn.ParameterValue, out found, out foundParameters);
            Assert.Equal("LeakageCurrent", ((TestParameters)Assert.Single(found)).TestName);
            Assert.Equal("TxChannel", Assert.Single(foundParameters[0]).Name);
        }

        [Fact]
        public void CompareTwoDatabases_MergeADifference()
        {
            string errorMessage, warningMessage;
            TestParameters.Add(NewTest("Leakage", 700));
            Assert.True(TestParameters.Save("comparing", null, null, null, null, false, false, out errorMessage), errorMessage);
            TestParameters.CreateEmptyTestConfigurationsCollection();
            TestParameters.Add(NewTest("Leakage", 512));

            TestParameters.Compare(dir + "comparing.tec", null, null, null, null);

            TestParameterDifference difference = Assert.Single(TestParameters.TestParameterDifferences.Differences["Leakage"].DifferencesList);
            Assert.Equal(TestParameterDifference.DifferenceType.Modified, difference.Difference);
            Assert.Equal("TX_CHANNEL", difference.ParameterName);
            Assert.Equal("512", difference.ThisParameterValue);
            Assert.Equal("700", difference.ComparingParameterValue);
            difference.IsMarkedForMerging = true;
            TestParameters.Merge(null);
            Assert.Equal(700, TestParameters.Get("Leakage").TxChannel);
        }

        [Fact]
        public void ImportRecipeFromFile_ExportItAgain()
        {
            string errorMessage, message;
            TestParameters.Add(NewTest("Leakage", 512));
            TestParameters.TestRecipes.AddTestRecipe("Board", "FT", "board test", "*", "*", "*");
            TestRecipe recipe = TestParameters.TestRecipes.Get("Board");
            recipe.AddTestSequences(0, 1);
            recipe.TestSequences.Rows[0]["TestName"] = "Leakage";
            recipe.IsModified = true;
            Assert.True(TestParameters.Save("source", null, null, null, null, false, false, out errorMessage), errorMessage);
            TestParameters.CreateEmptyTestConfigurationsCollection();

            Assert.Equal("Board", TestParameters.ImportTestRecipe("Board", dir + "source.tec", out message));
            Assert.Contains("Also imported 1 tests", message);
            Assert.Equal(new List<string> { "Leakage" }, TestParameters.TestRecipes.Get("Board").GetTestNames());

            string exported;
            Assert.True(TestParameters.ExportTestRecipe(TestParameters.TestRecipes.Get("Board"), out exported, null), exported);
            Assert.True(File.Exists(exported));
            Assert.Equal(new List<string> { "Leakage" }, TestRecipe.Load("Board", exported).GetTestNames());
        }

        [Fact]
        public void DeletingTheFirstStepsLeavesAJumpToADeletedStepForTheVerificationToReport()
        {
            TestParameters.TestRecipes.AddTestRecipe("Board", "FT", "board test", "*", "*", "*");
            TestRecipe recipe = TestParameters.TestRecipes.Get("Board");
            recipe.AddTestSequences(0, 3);
            string[] names = { "Leakage", "Sensitivity", "Current" };
            for (int i = 0; i < 3; i++)
            {
                recipe.TestSequences.Rows[i]["TestName"] = names[i];
            }
            recipe.TestSequences.Rows[2]["OnFailGoto"] = "1";
            recipe.TestSequences.Rows[2]["OnFailGotoTestName"] = "Sensitivity";

            string errors = recipe.DeleteTestSequences(0, 2);

            Assert.Equal("1", recipe.TestSequences.Rows[0]["OnFailGoto"]);
            Assert.Contains("OnFailGoto index of [1] with test name of 'Sensitivity' cannot be found in recipe.", errors);
        }

        // A blank step set to start an async test is reported as blank, not cut short by its missing name.
        [Fact]
        public void BlankAsyncStartStepIsReportedBlank()
        {
            TestParameters.TestRecipes.AddTestRecipe("Board", "FT", "board test", "*", "*", "*");
            TestRecipe recipe = TestParameters.TestRecipes.Get("Board");
            recipe.AddTestSequences(0, 1);
            recipe.TestSequences.Rows[0]["TestFunction"] = AsyncTestInfo.ASYNC_TEST_START_FUNCTION;

            List<string> location;
            string errors = recipe.IsValidToSave(new Dictionary<string, string>(), false, out location);

            Assert.Contains("Test step [0] is blank.", errors);
            Assert.Equal(new List<string> { "Board", "0", "TestName" }, location);
        }

        // A copied step whose fail jump names a test with a quote in it is pointed at that test's new step.
        [Fact]
        public void CopiedStepJumpsToATestNamedWithAQuote()
        {
            TestParameters.TestRecipes.AddTestRecipe("Board", "FT", "board test", "*", "*", "*");
            TestRecipe recipe = TestParameters.TestRecipes.Get("Board");
            recipe.AddTestSequences(0, 2);
            recipe.TestSequences.Rows[0]["TestName"] = "Leakage";
            recipe.TestSequences.Rows[1]["TestName"] = "Operator's check";
            recipe.TestSequences.Rows[0]["OnFailGoto"] = "1";
            recipe.TestSequences.Rows[0]["OnFailGotoTestName"] = "Operator's check";

            recipe.AddTestSequence(0, recipe.TestSequences.Rows[0]);

            Assert.Equal("2", recipe.TestSequences.Rows[0]["OnFailGoto"]);
            Assert.Equal("Operator's check", recipe.TestSequences.Rows[0]["OnFailGotoTestName"]);
        }

        [Fact]
        public void FillDataGridViewWithSpecs()
        {
            TestSpecs specs = TestSpecs.CreateEmptyCollection();
            TestSpec spec = new TestSpec { MeasCode = "TXPWR0001", MeasCodeDescription = "Tx power" };
            spec.AddLimits(24.5, 20.0);
            specs.AddTestSpec(spec);
            DataGridView grid = new DataGridView();
            using (Form form = new Form())
            {
                form.Controls.Add(grid);
                form.Show();
                specs.ToDataGridView(ref grid);
                Assert.Equal("TXPWR0001", grid.Rows[0].Cells["MeasCode"].Value);
                Assert.Equal(24.5, grid.Rows[0].Cells["HighLimit"].Value);
            }
        }

        [Fact]
        public void DatabasePathThatDoesNotExist()
        {
            TestParametersDatabase database = new TestParametersDatabase { DatabasePath = dir + "missing.mdb" };
            Assert.Equal(ConnectionState.Broken, database.Open());
        }

        [Fact]
        public void SingleTestFiles_XmlAndBinaryForms()
        {
            foreach (DataContainerSource form in new[] { DataContainerSource.XmlFile, DataContainerSource.BinaryFile })
            {
                Parameters.DataContainerToUse = form;
                Assert.True(TestParameters.Save(NewTest("Leakage", 512), form));
                TestParameters loaded = null;
                string errorMessage;
                Assert.True(TestParameters.LoadTest("Leakage", null, form, ref loaded, out errorMessage), errorMessage);
                Assert.Equal(512, loaded.TxChannel);
                Assert.False(TestParameters.LoadTest("Missing", null, form, ref loaded, out errorMessage));
                Assert.StartsWith("Error loading test Missing from local file", errorMessage);
            }
        }

        [Fact]
        public void BinaryTestFileHoldingAnotherTypeIsRefused()
        {
            Parameters.DataContainerToUse = DataContainerSource.BinaryFile;
            using (FileStream file = File.Create(dir + "Outside.par"))
            {
                new BinaryFormatter().Serialize(file, new SortedSet<int> { 1, 2 });
            }
            TestParameters loaded = null;
            string errorMessage;
            Assert.False(TestParameters.LoadTest("Outside", null, DataContainerSource.BinaryFile, ref loaded, out errorMessage));
            Assert.Contains("SortedSet`1[[System.Int32", errorMessage);
            Assert.Contains("is not allowed", errorMessage);
        }

        [Fact]
        public void TestSpecsLoadedForViewing_ReadFromTheRandomAccessFile()
        {
            TestSpecs specs = TestSpecs.CreateEmptyCollection();
            TestSpec spec = new TestSpec { MeasCode = "TXPWR0001", MeasCodeDescription = "Tx power" };
            spec.AddLimits(24.5, 20.0);
            specs.AddTestSpec(spec);
            specs.FileFormatVersion = 10;
            using (FileStream file = File.Create(dir + "specs.bin"))
            {
                specs.Save(file);
            }

            TestSpecs loaded = new TestSpecs { FileFormatVersion = 10 };
            using (FileStream file = File.OpenRead(dir + "specs.bin"))
            {
                loaded.Load(file, dir + "specs.cache", false);
            }
            Assert.False(loaded.IsReadyForEditing);
            Assert.True(File.Exists(dir + "specs.raf"));
            TestSpec read = loaded.GetTestSpec("TXPWR0001");
            Assert.Equal(new[] { 24.5, 20.0 }, new[] { read.GetAllLimits()[0].HighLimit, read.GetAllLimits()[0].LowLimit });
            Assert.Equal("Tx power", read.MeasCodeDescription);
            loaded.Close();
        }

        [Fact]
        public void UpdatedTestParameters_ArrayEndDeletesOrphanedIndexes_SiteParametersReplacedByPrefix()
        {
            TestParametersDatabase database = TestParameters.CreateEmptyCollection();
            SortedList<string, string> parameters = new SortedList<string, string> { { "TEST_FUNCTION", "Test" },
                { "TEST_PARAMETERS_DATE_MODIFIED", "2026-01-01T00:00:00" }, { "TEST_PARAMETERS_VERSION", "1.0" },
                { "LEVEL_01", "-60" }, { "LEVEL_02", "-70" }, { "LEVEL_03", "-80" }, { "LEVEL_04", "END_OF_ARRAY" } };
            database.UpdateTestParameters("Sensitivity", -1, parameters, new SortedList<string, string> { { "LEVEL_for_site_1", "-61" }, { "LEVEL_for_site_2", "-62" } });
            Assert.Equal("-80", Value(database, "Sensitivity", "LEVEL_03"));

            parameters.Remove("LEVEL_03");
            parameters.Remove("LEVEL_04");
            parameters["LEVEL_03"] = "END_OF_ARRAY";
            database.UpdateTestParameters("Sensitivity", -1, parameters, new SortedList<string, string> { { "LEVEL_for_site_1", "-65" } });

            Assert.Equal("-70", Value(database, "Sensitivity", "LEVEL_02"));
            Assert.Null(Value(database, "Sensitivity", "LEVEL_03"));
            DataTable site = database.GetTestSiteParameters("Sensitivity", -1, null);
            Assert.Equal("-65", Assert.Single(site.Select())["TestParameterValue"]);
            database.Dispose();
            Assert.False(File.Exists(database.DatabasePath));
        }

        [Fact]
        public void Compare_FindsAddedAndDeletedTests()
        {
            string errorMessage;
            TestParameters.Add(NewTest("OnlyInComparing", 1));
            Assert.True(TestParameters.Save("comparing", null, null, null, null, false, false, out errorMessage), errorMessage);
            TestParameters.CreateEmptyTestConfigurationsCollection();
            TestParameters.Add(NewTest("OnlyHere", 1));

            TestParameters.Compare(dir + "comparing.tec", null, null, null, null);

            Assert.True(TestParameters.TestParameterDifferences.Differences["OnlyHere"].IsTestAdded);
            Assert.True(TestParameters.TestParameterDifferences.Differences["OnlyInComparing"].IsTestDeleted);
        }

        [Fact]
        public void ReopeningWithConnectionPoolingKeepsTheDatabase()
        {
            TestParametersDatabase database = TestParameters.CreateEmptyCollection();
            database.Open();
            Assert.Equal(ConnectionState.Open, database.Open(true));
            Assert.True(File.Exists(database.DatabasePath));
            database.Dispose();
        }

        [Fact]
        public void MergingASpecWithNoLimitsChangesNothing()
        {
            TestSpec spec = new TestSpec { MeasCode = "TXPWR0001", MeasCodeDescription = "Tx power" };
            spec.AddLimits(24.5, 20.0);
            TestSpec cleared = new TestSpec { MeasCode = "TXPWR0001", MeasCodeDescription = "Tx power" };
            cleared.RemoveAllLimits();
            Assert.False(spec.Merge(cleared, null));
            Assert.Equal(24.5, spec.GetAllLimits()[0].HighLimit);
        }

        [Fact]
        public void ProductFilterKeepsARowWithoutLimitsVisible()
        {
            TestParameterDifference difference = new TestParameterDifference("Leakage", "TX_CHANNEL", TestParameterDifference.DifferenceType.Modified, "512", "700", false);
            Assert.True(difference.IsValidToShowForFilterSelection(new Dictionary<string, string> { { "ParameterName", "TX_*" }, { "Product", "P1" } }));
        }

        [Fact]
        public void LoadingATestsConfigurationsFileThatDoesNotExist()
        {
            string errorMessage, warningMessage;
            Assert.False(TestParameters.Load(dir + "missing.tec", null, false, out errorMessage, out warningMessage));
            Assert.Contains("missing.tec' does not exist", errorMessage);
        }
    }
}
