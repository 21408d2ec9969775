/*
 * Keeps the test recipes of one database file in a dictionary keyed by recipe name and routes
 * every edit of tests, recipes and sampler schemes either straight to TestRecipesDatabase or into
 * recipes held in memory. Nearly every public member first checks State, which reads Fetching
 * while a background load runs and otherwise mirrors the database connection; when it is not Open
 * they do nothing or return a default. Save writes the sequence tables of modified recipes, saves,
 * closes, and on success clears the modified flags and calls Load, which replaces the dictionary.
 * Unmodified recipes drop their cached sequence tables whenever a test changes, so Get reloads
 * them from the database. Close shuts the connection and, by default, deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.IO;

namespace BriveDor
{
    public partial class TestRecipeCollection
    {
        /// <summary>
        /// Path that Load opens. When it is empty, Save creates a blank database in the temp folder
        /// and stores that path here. Close deletes the file at this path whenever
        /// ShouldDeleteDatabaseOnClose is true.
        /// </summary>
        public string DatabaseFilePath = string.Empty;
        /// <summary>
        /// Defaults to true, so Close deletes the database file even when a caller set
        /// DatabaseFilePath to a file of its own. Set it to false to keep the file.
        /// </summary>
        public bool ShouldDeleteDatabaseOnClose = true;
        /// <summary>
        /// Null until Load finds an existing file, and then a new instance on each such Load. While
        /// it is null, State reports Closed.
        /// </summary>
        private TestRecipesDatabase Database;
        /// <summary>
        /// Assigned by LoadTestRecipes through an out argument, so each successful Load swaps in a
        /// new dictionary. It stays null until a load succeeds, and members that pass the State
        /// check dereference it without a null test.
        /// </summary>
        private Dictionary<String, TestRecipe> TestRecipes;

        // async loader/save test recipes collection variables
        private BackgroundWorker LoadBackgroundWorker;
        /// <summary>
        /// Reset to null at the start of each Save. It takes the invalid locations of each modified
        /// recipe checked until one returns a validation message, so it ends up holding either that
        /// recipe's locations or the last checked recipe's locations.
        /// </summary>
        public List<string> LocationOfInvalidForSaving = null;
        public TestRecipe ActiveTestRecipe { get; set; } = null;

        /// <summary>
        /// Returns zero before any successful load and after Close clears the dictionary.
        /// </summary>
        public int Count
        {
            get
            {
                if (TestRecipes != null)
                {
                    return TestRecipes.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// A running loader takes precedence, so callers see Fetching even though Database may
        /// already be open. With no database object at all the result is Closed.
        /// </summary>
        public ConnectionState State
        {
            get
            {
                ConnectionState state = ConnectionState.Closed;
                if (this.IsLoaderRunning)
                {
                    state = ConnectionState.Fetching;
                }
                else if (Database != null)
                {
                    state = Database.State;
                }
                return state;
            }
        }

        /// <summary>
        /// Set by LoadAsync before the worker starts, and again in DoWork. Only the
        /// RunWorkerCompleted handler clears it, so State reads Fetching for the whole load.
        /// </summary>
        public Boolean IsLoaderRunning { get; private set; } = false;

        /// <summary>
        /// Runs on a BackgroundWorker thread, so Load and any error box it shows run off the thread
        /// that called LoadAsync.
        /// </summary>
        private void LoadBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.IsLoaderRunning = true;
            this.Load();
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context of the thread that
        /// called RunWorkerAsync. On a WinForms UI thread it therefore waits for that thread to
        /// pump messages, which WaitForLoadingToFinish does.
        /// </summary>
        private void LoadBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsLoaderRunning = false;
        }

        /// <summary>
        /// The flag is raised before RunWorkerAsync, so State reports Fetching from the moment this
        /// returns and not only once DoWork begins. Calling again while the worker is still busy
        /// makes RunWorkerAsync throw InvalidOperationException.
        /// </summary>
        public void LoadAsync()
        {
            if (this.LoadBackgroundWorker == null)
            {
                this.LoadBackgroundWorker = new BackgroundWorker();
                this.LoadBackgroundWorker.DoWork += LoadBackgroundWorker_DoWork;
                this.LoadBackgroundWorker.RunWorkerCompleted += LoadBackgroundWorker_RunWorkerCompleted;
            }

            this.IsLoaderRunning = true;
            this.LoadBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Spins on Application.DoEvents until the loader flag clears or timeout milliseconds pass.
        /// Pumping messages is what lets RunWorkerCompleted run on a UI thread and clear the flag.
        /// -1 waits without limit; 5000 waits up to about five seconds; 0 or any other negative
        /// value returns at once.
        /// </summary>
        public void WaitForLoadingToFinish(int timeout)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (this.IsLoaderRunning && (sw.ElapsedMilliseconds < timeout || timeout == -1))
            {
                Application.DoEvents();
            }
            sw.Stop();
        }

        /// <summary>
        /// Closes an open connection first, then builds and opens a new database object only if the
        /// file exists. A missing file leaves the old, now closed, object and the old dictionary in
        /// place. Errors go to a message box and are not thrown, so callers can only tell a failure
        /// from State.
        /// </summary>
        public void Load()
        {
            if (Database != null && Database.State == ConnectionState.Open)
            {
                Database.Close();
            }
            if (File.Exists(DatabaseFilePath))
            {
                Database = new TestRecipesDatabase();
                try
                {
                    Database.Open(DatabaseFilePath);
                    Database.LoadTestRecipes(out TestRecipes);
                }
                catch (Exception ex)
                {
                    DisplayErrorMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns a stream of the saved database only when createMemoryStream is true and the save
        /// reached that step; otherwise it returns null. errorMessage is empty on full success.
        /// When no path is set, it first makes a blank database; when the connection is Closed, it
        /// first loads from the file.
        /// </summary>
        public MemoryStream Save(Boolean createMemoryStream, out String errorMessage)
        {
            MemoryStream ms = null;
            errorMessage = string.Empty;
            LocationOfInvalidForSaving = null;
            if (string.IsNullOrEmpty(DatabaseFilePath))
            {
                CreateBlankDatabase();
            }
            // Only Closed triggers a reload. While a background load runs, State is Fetching, so
            // this step and the save below are both skipped.
            if (State == ConnectionState.Closed && !string.IsNullOrEmpty(DatabaseFilePath))
            {
                Load();
            }

            // Checked again because the steps above may not have opened anything, for example when
            // Load failed or the file was missing.
            if (State == ConnectionState.Open)
            {
                try
                {
                    // Only recipes flagged as modified are validated or rewritten. Unmodified
                    // recipes keep the rows already stored in the database.
                    foreach (TestRecipe tr in TestRecipes.Values)
                    {
                        if (tr.IsModified)
                        {
                            // Each modified recipe is validated against the scheme names of its
                            // own recipe; the first failing result fills errorMessage and
                            // LocationOfInvalidForSaving.
                            // A non-empty result does not stop the loop; the sequence table is
                            // still rewritten, and the message only holds back
                            // ClearModifiedTestRecipes and Load at the end.
                            List<string> invalidLocations;
                            String validationError = tr.IsValidToSave(this.GetSamplerSchemeNames(tr.Name), true, out invalidLocations);
                            if (string.IsNullOrEmpty(errorMessage))
                            {
                                errorMessage = validationError;
                                LocationOfInvalidForSaving = invalidLocations;
                            }
                            // If test recipe is modified and it has a test sequence then delete all steps and recreate them
                            if (tr.TestSequences != null)
                            {
                                tr.UpdateVersion();
                                tr.UpdateHeader();
                                Database.DeleteTestSequenceTable(tr);
                                Database.AddTestSequenceTable(tr);
                            }
                            else
                            {
                                // This throw leaves the loop for the catch below. Recipes after
                                // this one are not rewritten, SaveTestRecipes is not called, and
                                // the modified flags stay set because errorMessage becomes
                                // non-empty.
                                throw new Exception(String.Format("Test recipe '{0}' was set as modified but its test sequence table was never loaded.  Cannot save this test recipe.", tr.Name));
                            }
                        }
                    }
                    // The connection is closed right after saving, so ToMemoryStream reads the
                    // database in its closed state. There is a fixed 1.5 second pause on the
                    // calling thread between closing and reading.
                    Database.SaveTestRecipes();
                    Database.Close();
                    Thread.Sleep(1500);

                    if (createMemoryStream)
                    {
                        ms = ToMemoryStream();
                    }
                }
                catch (Exception ex)
                {
                    // The exception text replaces any validation message gathered in the loop.
                    errorMessage = ex.Message;
                }

                // Only a save with no message of any kind clears the flags and reopens through
                // Load. After a validation message the data has still been written and the
                // connection closed, but nothing reopens it here, so State stays Closed until a
                // later Load or Save.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    ClearModifiedTestRecipes();
                    Load();
                }
            }
            else
            {
                // For example, during a background load the text ends with "connection is
                // Fetching."
                errorMessage = string.Format("Cannot save test recipes because database connection is {0}.", State);
            }
            return ms;
        }

        /// <summary>
        /// Returns null before any database object exists. Otherwise it delegates to the current
        /// database, whatever its connection state.
        /// </summary>
        public MemoryStream ToMemoryStream()
        {

            if (Database != null)
            {
                return (Database.ToMemoryStream());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Static, so callers can write a stream from Save or ToMemoryStream back to a file without
        /// holding a collection.
        /// </summary>
        static public void MemoryStreamToDatabaseFile(MemoryStream memoryStream, String databaseFile)
        {
            TestRecipesDatabase.MemoryStreamToDatabaseFile(memoryStream, databaseFile);
        }

        /// <summary>
        /// The collection owns a uniquely named temporary file. Because ShouldDeleteDatabaseOnClose
        /// defaults to true, Close deletes that file.
        /// </summary>
        static public TestRecipeCollection CreateEmptyCollection()
        {
            TestRecipeCollection trc = new TestRecipeCollection();

            // Create a new database
            trc.CreateBlankDatabase();
            trc.Load();

            return trc;
        }

        /// <summary>
        /// The recipe is removed from the database at once, not at the next Save, and then from the
        /// dictionary. An unknown name, or a connection that is not Open, makes this do nothing.
        /// </summary>
        public void DeleteTestRecipe(string testRecipeName)
        {
            if (State == ConnectionState.Open)
            {
                TestRecipe tr = null;
                if (TestRecipes.TryGetValue(testRecipeName, out tr))
                {
                    Database.DeleteTestRecipe(testRecipeName);
                    TestRecipes.Remove(testRecipeName);
                }
            }
        }

        /// <summary>
        /// Returns true only after the rename. It returns false without a message when the
        /// connection is not Open or the current name is missing, and false with an error box when
        /// the new name is already a key. Renaming "A" to "A" therefore reports that "A" already
        /// exists. The recipe is removed under its old key and added under its new one, so the
        /// dictionary key always matches tr.Name.
        /// </summary>
        public bool RenameTestRecipe(string currentTestRecipeName, string newTestRecipeName)
        {
            Boolean success = false;
            if (State == ConnectionState.Open)
            {
                if (TestRecipes.ContainsKey(newTestRecipeName) == false)
                {
                    TestRecipe tr = null;
                    if (TestRecipes.TryGetValue(currentTestRecipeName, out tr))
                    {
                        TestRecipes.Remove(tr.Name);
                        Database.RenameTestRecipe(currentTestRecipeName, newTestRecipeName);
                        tr.Name = newTestRecipeName;
                        TestRecipes.Add(tr.Name, tr);
                        success = true;
                    }
                }
                else
                {
                    String MessageText = String.Format("Error renaming test recipe from {0} to {1}.  The name {1} already exists.", currentTestRecipeName, newTestRecipeName);
                    DisplayErrorMessage(MessageText);
                }
            }
            return success;
        }

        /// <summary>
        /// Unsaved recipes get the new TestName in their sequence rows before either branch runs.
        /// If another test already has the new name, the two tests are merged: the database
        /// switches references, Save writes everything, and only a clean save deletes the old test.
        /// A change of case only, such as Volt to VOLT, fails the case-insensitive inequality check
        /// and takes the plain rename branch.
        /// </summary>
        public void RenameTest(string currentTestName, string newTestName)
        {
            if (State == ConnectionState.Open)
            {
                // Updated sequence tables for any unsaved test recipes.
                UpdateSequenceTableParameterInAllTestRecipes(currentTestName, "TestName", newTestName);

                if (ContainsTest(newTestName) && (currentTestName.Equals(newTestName, StringComparison.OrdinalIgnoreCase) == false))
                {
                    String errorMessage = string.Empty;

                    // Switch any unsaved test recipes by changing testName in through sequence table
                    Database.SwitchTestInAllTestRecipes(currentTestName, newTestName);

                    // Implicitly update saved test recipes that might contain either of the test were switching.
                    Save(false, out errorMessage);

                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        // Delete the test that we switched away from that now has no references to it.
                        DeleteTest(currentTestName);
                    }
                }
                else
                {
                    Database.RenameTest(currentTestName, newTestName);
                }
            }
        }

        /// <summary>
        /// Every recipe that uses the test, whether stored or modified in memory, has those steps
        /// removed through Get, which loads any sequence table not yet cached. The test row itself
        /// is deleted only when Save returns no message. Because a clean Save ends with Load, that
        /// delete runs on the database object Load just created.
        /// </summary>
        public void DeleteTest(string testName)
        {
            if (State == ConnectionState.Open)
            {
                String saveErrorMessage = string.Empty;

                // Delete any test recipe step associated with the test we're going to delete (even the saved ones)
                List<String> testRecipes = GetAllTestRecipesContainingTest(testName);
                if (testRecipes.Count > 0)
                {
                    foreach (String testRecipeName in testRecipes)
                    {
                        TestRecipe tr = Get(testRecipeName);
                        tr.DeleteTest(testName);
                    }
                }

                Save(false, out saveErrorMessage);

                if (string.IsNullOrEmpty(saveErrorMessage))
                {
                    Database.DeleteTest(testName);
                }
                else
                {
                    MessageBox.Show("Error deleting test: " + saveErrorMessage, "Delete Test Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// A new name inserts a test row. For an existing test only the function name is compared,
        /// using ordinal string inequality, and rewritten when it differs. testRevision is not
        /// applied to an existing test.
        /// </summary>
        public void AddTest(string testName, string testFunction, string testRevision)
        {
            if (State == ConnectionState.Open)
            {
                DataRow existingTestRow = Database.GetTest(testName);

                if (existingTestRow == null)
                {
                    Database.AddTest(testName, testFunction, testRevision);
                }
                else
                {
                    if (existingTestRow["testFunctionName"].ToString() != testFunction)
                    {
                        Database.UpdateTestParameter(testName, "testFunctionName", testFunction);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false whenever the connection is not Open, whether or not the test exists.
        /// </summary>
        public Boolean ContainsTest(string testName)
        {
            Boolean doesContain = false;
            if (State == ConnectionState.Open)
            {
                if (Database.GetTest(testName) != null)
                {
                    doesContain = true;
                }
            }
            return doesContain;
        }

        /// <summary>
        /// The database creates the recipe row first and the returned data is wrapped in a new
        /// TestRecipe. Dictionary.Add throws ArgumentException for a name already present. The
        /// immediate Save ends with Load on success, which replaces the dictionary, so callers such
        /// as the overload below and CopyTestRecipe look the recipe up again by name afterwards.
        /// </summary>
        public void AddTestRecipe(string recipeName, string process, string description, string product, string hardwareRevision, string options)
        {
            if (State == ConnectionState.Open)
            {
                TestRecipe newTestRecipe = new TestRecipe(Database.AddTestRecipe(recipeName, process, description, product, hardwareRevision));
                TestRecipes.Add(newTestRecipe.Name, newTestRecipe);

                String errorMessage;
                Save(false, out errorMessage);

                if (string.IsNullOrEmpty(errorMessage) == false)
                {
                    MessageBox.Show("Error adding test recipe: " + errorMessage, "Adding Test Recipe Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Copies an outside recipe in three stages: header fields through the overload above
        /// (which saves and reloads), then a DataTable.Copy of its sequence rows, then its sampler
        /// schemes with overwrite on. The modified flag is set last so the next Save writes the
        /// copied sequence table. ModelVersion is passed as the hardware revision.
        /// </summary>
        public void AddTestRecipe(TestRecipe testRecipe)
        {
            if (State == ConnectionState.Open)
            {
                AddTestRecipe(testRecipe.Name, testRecipe.Process, testRecipe.Description, testRecipe.Product, testRecipe.ModelVersion, testRecipe.Options);
                // Looked up by name because the save inside the call above replaced the
                // dictionary. The indexer throws KeyNotFoundException if the reload did not bring
                // the recipe back.
                TestRecipes[testRecipe.Name].TestSequences = testRecipe.TestSequences.Copy();
                ImportSamplerSchemes(testRecipe, testRecipe.Name, true);

                TestRecipes[testRecipe.Name].IsModified = true;
            }
        }
        /// <summary>
        /// Returns null when the connection is not Open, the name is null, or the name is unknown.
        /// A recipe whose TestSequences is null has its steps read from the database on access,
        /// which also refreshes tables that the update methods below dropped.
        /// </summary>
        public TestRecipe Get(String testRecipeName)
        {
            TestRecipe testRecipe = null;
            if (this.State == ConnectionState.Open && testRecipeName != null)
            {
                TestRecipes.TryGetValue(testRecipeName, out testRecipe);
                if (testRecipe != null && testRecipe.TestSequences == null)
                {
                    Database.GetTestRecipeSequences(testRecipe);
                }
            }

            return testRecipe;
        }

        /// <summary>
        /// Works without an open connection and creates an empty dictionary if none exists yet. The
        /// returned view is tied to the current dictionary instance, so it does not follow the new
        /// dictionary a later Load assigns.
        /// </summary>
        public Dictionary<String, TestRecipe>.ValueCollection GetAll()
        {
            if (TestRecipes == null)
            {
                TestRecipes = new Dictionary<string, TestRecipe>();
            }
            return TestRecipes.Values;
        }

        /// <summary>
        /// Returns an empty list when the connection is not Open. The list holds the same recipe
        /// objects as the dictionary.
        /// </summary>
        public List<TestRecipe> GetModifiedTestRecipes()
        {
            List<TestRecipe> modifiedTestRecipe = new List<TestRecipe>();

            if (State == ConnectionState.Open)
            {
                foreach (KeyValuePair<string, TestRecipe> tr in TestRecipes)
                {
                    if (tr.Value.IsModified)
                    {
                        modifiedTestRecipe.Add(tr.Value);
                    }
                }
            }

            return modifiedTestRecipe;
        }

        /// <summary>
        /// Only Save calls this, after a save with no message and just before Load.
        /// </summary>
        private void ClearModifiedTestRecipes()
        {
            foreach (KeyValuePair<string, TestRecipe> tr in TestRecipes)
            {
                tr.Value.IsModified = false;
            }
        }

        //--------------------------------------------------------------------------------------------------------
        // This is a little more convoluted because this list also needs to include test recipes that have been modified in memory
        // but don't exist in the database and therefore won't show up in a database select call.
        //--------------------------------------------------------------------------------------------------------
        public List<String> GetAllTestRecipesContainingTest(string testName)
        {
            List<String> testRecipeNames = new List<string>();

            if (State == ConnectionState.Open)
            {
                // Starts from the database's names, then lets the in-memory content of each
                // modified recipe override them; unmodified recipes trust the database. For
                // example, the database returns [B, A], modified A no longer has the test, and
                // modified C now has it. A is removed, C is added, and after sorting the result is
                // [B, C].
                testRecipeNames = Database.GetAllTestRecipesContainingTest(testName);

                Boolean found;

                foreach (TestRecipe tr in TestRecipes.Values)
                {
                    if (tr.IsModified)
                    {
                        found = false;
                        if (testRecipeNames.Contains(tr.Name))
                        {
                            found = tr.ContainsTest(testName);
                            if (!found)
                            {
                                testRecipeNames.Remove(tr.Name);
                            }
                        }
                        else
                        {
                            found = tr.ContainsTest(testName);
                            if (found)
                            {
                                testRecipeNames.Add(tr.Name);
                            }
                        }
                    }
                }

                // String.CompareTo is culture-sensitive, so the order follows the current culture
                // and not ordinal codes.
                testRecipeNames.Sort(delegate (String x, String y)
                {
                    return x.CompareTo(y);
                }
                );
            }

            return testRecipeNames;
        }

        /// <summary>
        /// No State check is made. An unknown name gives false, but calling this before any load
        /// dereferences a null dictionary.
        /// </summary>
        public Boolean IsTestRecipeModified(String testRecipeName)
        {
            TestRecipe tr = null;
            Boolean isModified = false;
            if (TestRecipes.TryGetValue(testRecipeName, out tr))
            {
                isModified = tr.IsModified;
            }

            return isModified;
        }

        /// <summary>
        /// Writes the test-level flow settings to the test's row in the database, then copies the
        /// same values into every step of that test in modified recipes. Unmodified recipes drop
        /// their cached sequence table so Get rereads the updated rows. A modified recipe must
        /// already hold its sequence table.
        /// </summary>
        public void UpdateTestLevelFlow(string testName,
            bool stopOnFail,
            bool doTest,
            string siteBypass,
            string attempts,
            string passesRequired,
            string functionDoBefore,
            string functionDoAfter,
            string functionDoAfterPass,
            string functionDoAfterFail)
        {
            if (this.State == ConnectionState.Open)
            {
                Database.UpdateTestLevelFlow(testName, stopOnFail, doTest, siteBypass, attempts, passesRequired, functionDoBefore, functionDoAfter, functionDoAfterPass, functionDoAfterFail);
                foreach (TestRecipe tr in TestRecipes.Values)
                {
                    if (tr.IsModified)
                    {
                        // Single quotes are doubled for the DataTable.Select expression, so O'Hm
                        // becomes TestName='O''Hm'. A null name matches steps whose TestName is
                        // empty.
                        DataRow[] stepRows = tr.TestSequences.Select(String.Format("TestName='{0}'", (testName ?? string.Empty).Replace("'", "''")));
                        foreach (DataRow stepRow in stepRows)
                        {
                            stepRow["StopOnFail"] = stopOnFail;
                            stepRow["DoTest"] = doTest;
                            stepRow["SiteBypass"] = siteBypass;
                            stepRow["Attempts"] = attempts;
                            stepRow["PassesRequired"] = passesRequired;
                            stepRow["FunctionDoBefore"] = functionDoBefore;
                            stepRow["FunctionDoAfter"] = functionDoAfter;
                            stepRow["FunctionDoAfterPass"] = functionDoAfterPass;
                            stepRow["FunctionDoAfterFail"] = functionDoAfterFail;
                        }
                    }
                    else if (tr.TestSequences != null)
                    {
                        tr.TestSequences = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the flow settings from one step row and applies them to that step's test
        /// everywhere through the overload above. Editing one step's flow therefore changes every
        /// step of the same test in the database and in modified recipes. An index at or beyond the
        /// row count is ignored. StopOnFail and DoTest must hold booleans, since a DBNull there
        /// makes the cast throw.
        /// </summary>
        public void UpdateTestLevelFlow(string testRecipeName, int testStepIndex)
        {
            TestRecipe tr = Get(testRecipeName);

            if (tr != null && tr.TestSequences != null)
            {
                if (testStepIndex < tr.TestSequences.Rows.Count)
                {
                    DataRow testStepRow = tr.TestSequences.Rows[testStepIndex];
                    UpdateTestLevelFlow(testStepRow["TestName"].ToString(),
                            (bool)testStepRow["StopOnFail"],
                            (bool)testStepRow["DoTest"],
                            testStepRow["SiteBypass"].ToString(),
                            testStepRow["Attempts"].ToString(),
                            testStepRow["PassesRequired"].ToString(),
                            testStepRow["FunctionDoBefore"].ToString(),
                            testStepRow["FunctionDoAfter"].ToString(),
                            testStepRow["FunctionDoAfterPass"].ToString(),
                            testStepRow["FunctionDoAfterFail"].ToString());
                }
            }
        }

        /// <summary>
        /// Modified recipes are updated in memory first, in their "testFunction" column, and the
        /// database row after that. A null or empty dictionary skips the in-memory step.
        /// </summary>
        public void UpdateTestFunction(string testName, string testFunction)
        {
            if (State == ConnectionState.Open)
            {
                // If there are any unsaved test recipes we need to update they're sequence steps from this test.
                if (TestRecipes != null && TestRecipes.Count > 0)
                {
                    UpdateSequenceTableParameterInAllTestRecipes(testName, "testFunction", testFunction);
                }

                Database.UpdateTestFunction(testName, testFunction);
            }
        }

        /// <summary>
        /// Shared by rename and function updates. parameterName must be a column of the sequence
        /// table, or the DataRow indexer throws ArgumentException. Unmodified recipes lose their
        /// cached table so the next Get reloads it from the database.
        /// </summary>
        private void UpdateSequenceTableParameterInAllTestRecipes(string testName, string parameterName, string parameterValue)
        {
            foreach (TestRecipe tr in TestRecipes.Values)
            {
                if (tr.IsModified)
                {
                    DataRow[] TestSequencesDataTable = tr.TestSequences.Select(String.Format("TestName='{0}'", (testName ?? string.Empty).Replace("'", "''")));
                    if (TestSequencesDataTable.Length > 0)
                    {
                        foreach (DataRow row in TestSequencesDataTable)
                        {
                            row[parameterName] = parameterValue;
                        }
                    }
                }
                else if (tr.TestSequences != null)
                {
                    tr.TestSequences = null;
                }
            }
        }

        /// <summary>
        /// The defaults are stop on fail, run the test, one attempt, one pass required, and empty
        /// site-bypass and hook strings. They are what callers receive when the connection is not
        /// Open or the test is not found. The site-bypass text comes from a separate database call
        /// and not from the test row.
        /// </summary>
        public void GetTestLevelFlow(string testName,
            out bool stopOnFail,
            out bool doTest,
            out string siteBypass,
            out string attempts,
            out string passesRequired,
            out string functionDoBefore,
            out string functionDoAfter,
            out string functionDoAfterPass,
            out string functionDoAfterFail)
        {
            stopOnFail = true;
            doTest = true;
            siteBypass = "";
            attempts = "1";
            passesRequired = "1";

            functionDoBefore = "";
            functionDoAfter = "";
            functionDoAfterPass = "";
            functionDoAfterFail = "";

            if (State == ConnectionState.Open)
            {
                DataRow testRow = Database.GetTest(testName);
                if (testRow != null)
                {
                    stopOnFail = (bool)testRow["testStopOnFail"];
                    doTest = (bool)testRow["testDoTest"];
                    siteBypass = Database.TestSiteBypassParametersToList(testName, -1);
                    attempts = testRow["testAttempts"].ToString();
                    passesRequired = testRow["testRequiredPasses"].ToString();

                    functionDoBefore = testRow["TESTFUNCTOEXECBEFORETEST"].ToString();
                    functionDoAfter = testRow["TESTFUNCTOEXECAFTERTESTALWAYS"].ToString();
                    functionDoAfterPass = testRow["TESTFUNCTOEXECAFTERTESTPASS"].ToString();
                    functionDoAfterFail = testRow["TESTFUNCTOEXECAFTERTESTFAIL"].ToString();
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty string, when the connection is not Open.
        /// </summary>
        public String GetSiteBypassList(string testName)
        {
            if (State == ConnectionState.Open)
            {
                return Database.TestSiteBypassParametersToList(testName, -1);
            }
            return null;
        }

        /// <summary>
        /// Goes straight to the database. Step rows cached in modified recipes are not touched.
        /// </summary>
        public void SetSiteBypassList(string testName, string siteBypassList)
        {
            if (State == ConnectionState.Open)
            {
                Database.UpdateTestSiteBypassParameters(testName, -1, siteBypassList);
            }
        }

        /// <summary>
        /// Returns null when the connection is not Open or there is no test row at that index.
        /// </summary>
        public string GetTestName(int index)
        {
            if (State == ConnectionState.Open)
            {
                DataRow testRow = Database.GetTest(index);
                if (testRow != null)
                {
                    return testRow["testName"].ToString();
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// The dictionary is cleared rather than set to null, so Count reads zero afterwards. File
        /// deletion is attempted even when the connection was not Open, for instance during a
        /// background load. A failed delete, such as on a locked file, is swallowed and the file
        /// stays on disk.
        /// </summary>
        public void Close()
        {
            if (State == ConnectionState.Open)
            {
                Database.Close();
                TestRecipes.Clear();
            }

            if (ShouldDeleteDatabaseOnClose && !String.IsNullOrEmpty(DatabaseFilePath))
            {
                try
                {
                    File.Delete(DatabaseFilePath);
                }
                catch (Exception ex)
                {
                    String errmsg = ex.Message;
                }
            }
        }

        /// <summary>
        /// Shows a modal box on the calling thread and blocks until the user closes it.
        /// </summary>
        private void DisplayErrorMessage(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Test Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// When the connection is not Open it returns null and reports Percentage through the out
        /// parameter, so callers must test the row and not the type.
        /// </summary>
        public DataRow GetSamplerSchemeParameters(string testRecipeName, string sampleScheme, out TestRecipe.SampleType sampleType)
        {
            if (State == ConnectionState.Open)
            {
                return (Database.GetSamplerSchemeParameters(testRecipeName, sampleScheme, out sampleType));
            }
            else
            {
                sampleType = TestRecipe.SampleType.Percentage;
                return null;
            }
        }

        public DataRow[] GetSamplerSchemeParameters(string testRecipeName, string sampleScheme, TestRecipe.SampleType sampleType)
        {
            if (State == ConnectionState.Open)
            {
                return (Database.GetSamplerSchemeParameters(testRecipeName, sampleScheme, sampleType));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Always returns a dictionary with exactly the three keys that ImportSamplerSchemes reads
        /// from a recipe's SamplerDataTransport. A value is null when the connection is not Open.
        /// </summary>
        public Dictionary<TestRecipe.SampleType, DataRow[]> GetSamplerSchemeParameters(string testRecipeName)
        {
            Dictionary<TestRecipe.SampleType, DataRow[]> samplerDataTransport = new Dictionary<TestRecipe.SampleType, DataRow[]>();
            DataRow[] dataRows = GetSamplerSchemeParameters(testRecipeName, "*", TestRecipe.SampleType.Percentage);
            samplerDataTransport.Add(TestRecipe.SampleType.Percentage, dataRows);
            dataRows = GetSamplerSchemeParameters(testRecipeName, "*", TestRecipe.SampleType.TotalPercentage);
            samplerDataTransport.Add(TestRecipe.SampleType.TotalPercentage, dataRows);
            dataRows = GetSamplerSchemeParameters(testRecipeName, "*", TestRecipe.SampleType.Quality);
            samplerDataTransport.Add(TestRecipe.SampleType.Quality, dataRows);
            return samplerDataTransport;
        }

        /// <summary>
        /// Returns true when a parameter row is found for the scheme in that recipe. It returns
        /// false when none is found or the connection is not Open.
        /// </summary>
        public bool IsSamplerSchemeInRecipe(String sampleScheme, String testRecipeName)
        {
            bool isInRecipe = false;

            TestRecipe.SampleType sampleType;
            if (GetSamplerSchemeParameters(testRecipeName, sampleScheme, out sampleType) != null)
            {
                isInRecipe = true;
            }

            return isInRecipe;
        }

        /// <summary>
        /// Adds columns to the grid without clearing it, then fills a single row from the DataRow.
        /// Adding rows by the user is switched off, which keeps that single row at index 0 where
        /// DataGridViewToSamplerDataRow reads it. RecipeName and BlockName are locked so only the
        /// limit or margin cells can be edited.
        /// </summary>
        public void SamplerSchemeDataRowToDataGridView(TestRecipe.SampleType sampleType, DataRow row, DataGridView dataGridView)
        {
            int rowIndex = 0;

            if (sampleType == TestRecipe.SampleType.Percentage || sampleType == TestRecipe.SampleType.TotalPercentage)
            {
                dataGridView.Columns.Add("RecipeName", "RecipeName");
                dataGridView.Columns.Add("BlockName", "BlockName");
                dataGridView.Columns.Add("Percent", "Percent");
                dataGridView.Columns.Add("InitialTestLim", "InitialTestLim");
                dataGridView.Columns.Add("LocalFailLim", "LocalFailLim");
                dataGridView.Columns.Add("LocalPassLim", "LocalPassLim");
                dataGridView.Columns.Add("LineFailLim", "LineFailLim");
                dataGridView.Columns.Add("LinePassLim", "LinePassLim");
                rowIndex = dataGridView.Rows.Add();
                dataGridView.Rows[rowIndex].Cells["RecipeName"].Value = row["RecipeName"];
                dataGridView.Rows[rowIndex].Cells["BlockName"].Value = row["BlockName"];
                dataGridView.Rows[rowIndex].Cells["Percent"].Value = row["Percent"];
                dataGridView.Rows[rowIndex].Cells["InitialTestLim"].Value = row["InitialTestLim"];
                dataGridView.Rows[rowIndex].Cells["LocalFailLim"].Value = row["LocalFailLim"];
                dataGridView.Rows[rowIndex].Cells["LocalPassLim"].Value = row["LocalPassLim"];
                dataGridView.Rows[rowIndex].Cells["LineFailLim"].Value = row["LineFailLim"];
                dataGridView.Rows[rowIndex].Cells["LinePassLim"].Value = row["LinePassLim"];
            }
            else if (sampleType == TestRecipe.SampleType.Quality)
            {
                dataGridView.Columns.Add("RecipeName", "RecipeName");
                dataGridView.Columns.Add("BlockName", "BlockName");
                dataGridView.Columns.Add("MeasCode", "MeasCode");
                dataGridView.Columns.Add("LowMargin", "LowMargin");
                dataGridView.Columns.Add("HighMargin", "HighMargin");
                rowIndex = dataGridView.Rows.Add();
                dataGridView.Rows[rowIndex].Cells["RecipeName"].Value = row["RecipeName"];
                dataGridView.Rows[rowIndex].Cells["BlockName"].Value = row["BlockName"];
                dataGridView.Rows[rowIndex].Cells["MeasCode"].Value = row["MeasCode"];
                dataGridView.Rows[rowIndex].Cells["LowMargin"].Value = row["LowMargin"];
                dataGridView.Rows[rowIndex].Cells["HighMargin"].Value = row["HighMargin"];
            }
            dataGridView.DefaultCellStyle.Font = new System.Drawing.Font("Tahoma", 10.0f, System.Drawing.FontStyle.Bold);
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView.RowHeadersVisible = false;
            dataGridView.ReadOnly = false;
            dataGridView.Rows[rowIndex].Cells["RecipeName"].ReadOnly = true;
            dataGridView.Rows[rowIndex].Cells["BlockName"].ReadOnly = true;
        }

        /// <summary>
        /// Reads back row 0 of a grid filled by SamplerSchemeDataRowToDataGridView. sampleType must
        /// match the type used to fill it, because a column missing by name makes the cell lookup
        /// throw. Only the in-memory DataRow changes here; nothing is written to the database.
        /// </summary>
        public void DataGridViewToSamplerDataRow(TestRecipe.SampleType sampleType, DataRow row,  DataGridView dataGridView)
        {
            int rowIndex = 0;

            if (sampleType == TestRecipe.SampleType.Percentage || sampleType == TestRecipe.SampleType.TotalPercentage)
            {
                row["RecipeName"] = dataGridView.Rows[rowIndex].Cells["RecipeName"].Value;
                row["BlockName"] = dataGridView.Rows[rowIndex].Cells["BlockName"].Value;
                row["Percent"] = dataGridView.Rows[rowIndex].Cells["Percent"].Value;
                row["InitialTestLim"] = dataGridView.Rows[rowIndex].Cells["InitialTestLim"].Value;
                row["LocalFailLim"] = dataGridView.Rows[rowIndex].Cells["LocalFailLim"].Value;
                row["LocalPassLim"] = dataGridView.Rows[rowIndex].Cells["LocalPassLim"].Value;
                row["LineFailLim"] = dataGridView.Rows[rowIndex].Cells["LineFailLim"].Value;
                row["LinePassLim"] = dataGridView.Rows[rowIndex].Cells["LinePassLim"].Value;
            }
            else if (sampleType == TestRecipe.SampleType.Quality)
            {
                row["RecipeName"] = dataGridView.Rows[rowIndex].Cells["RecipeName"].Value;
                row["BlockName"] = dataGridView.Rows[rowIndex].Cells["BlockName"].Value;
                row["MeasCode"] = dataGridView.Rows[rowIndex].Cells["MeasCode"].Value;
                row["LowMargin"] = dataGridView.Rows[rowIndex].Cells["LowMargin"].Value;
                row["HighMargin"] = dataGridView.Rows[rowIndex].Cells["HighMargin"].Value;
            }
        }

        /// <summary>
        /// Goes straight to the database with no in-memory copy, and does nothing when the
        /// connection is not Open.
        /// </summary>
        public void AddSamplerScheme(string testRecipeName, string samplerScheme, TestRecipe.SampleType sampleType, DataRow defaultValues)
        {
            if (State == ConnectionState.Open)
            {
                Database.AddSamplerScheme(testRecipeName, samplerScheme, sampleType, defaultValues);
            }
        }
        /// <summary>
        /// With overwrite on, the scheme is deleted first, whether or not it existed, and then
        /// added. With the connection not Open, the delete returns false and the add does nothing.
        /// </summary>
        public void AddSamplerScheme(string testRecipeName, string samplerScheme, TestRecipe.SampleType sampleType, DataRow defaultValues, Boolean overwriteExisting)
        {
            if (overwriteExisting)
            {
                DeleteSamplerScheme(testRecipeName, samplerScheme);
            }
            AddSamplerScheme(testRecipeName, samplerScheme, sampleType, defaultValues);
        }

        /// <summary>
        /// Short-circuit evaluation keeps the database untouched when the connection is not Open.
        /// </summary>
        public bool DeleteSamplerScheme(string testRecipeName, string samplerScheme)
        {
            return (State == ConnectionState.Open && Database.DeleteSamplerScheme(testRecipeName, samplerScheme));
        }

        public void CopySamplerSchemes(string sourceTestRecipeName, string destinationTestRecipeName, Boolean overwriteExistingSamplerSchemes)
        {
            if (State == ConnectionState.Open)
            {
                Database.CopySamplerSchemes(sourceTestRecipeName, destinationTestRecipeName, overwriteExistingSamplerSchemes);
            }
        }

        /// <summary>
        /// Each row's BlockName becomes the scheme name, and the whole row is passed as its default
        /// values. Indexing SamplerDataTransport throws KeyNotFoundException if any of the three
        /// sample types is missing as a key. A null array for a type is skipped.
        /// </summary>
        public void ImportSamplerSchemes(TestRecipe testRecipeToImportFrom, string destinationTestRecipeName, Boolean overwriteExistingSamplerSchemes)
        {
            if (testRecipeToImportFrom.SamplerDataTransport != null && State == ConnectionState.Open)
            {
                DataRow[] samplerDataRows = null;

                samplerDataRows = testRecipeToImportFrom.SamplerDataTransport[TestRecipe.SampleType.Percentage];
                if (samplerDataRows != null)
                {
                    for (int i = 0; i < samplerDataRows.Length; i++)
                    {
                        AddSamplerScheme(destinationTestRecipeName, samplerDataRows[i]["BlockName"].ToString(), TestRecipe.SampleType.Percentage, samplerDataRows[i], overwriteExistingSamplerSchemes);
                    }
                }

                samplerDataRows = testRecipeToImportFrom.SamplerDataTransport[TestRecipe.SampleType.TotalPercentage];
                if (samplerDataRows != null)
                {
                    for (int i = 0; i < samplerDataRows.Length; i++)
                    {
                        AddSamplerScheme(destinationTestRecipeName, samplerDataRows[i]["BlockName"].ToString(), TestRecipe.SampleType.TotalPercentage, samplerDataRows[i], overwriteExistingSamplerSchemes);
                    }
                }

                samplerDataRows = testRecipeToImportFrom.SamplerDataTransport[TestRecipe.SampleType.Quality];
                if (samplerDataRows != null)
                {
                    for (int i = 0; i < samplerDataRows.Length; i++)
                    {
                        AddSamplerScheme(destinationTestRecipeName, samplerDataRows[i]["BlockName"].ToString(), TestRecipe.SampleType.Quality, samplerDataRows[i], overwriteExistingSamplerSchemes);
                    }
                }
            }
        }

        /// <summary>
        /// The source recipe is fetched before AddTestRecipe saves and reloads, so its sequence
        /// table comes from the object read before the reload. The copy is then looked up again by
        /// name. Schemes are copied in the database with overwrite on, and the copy is marked
        /// modified so the next Save stores its steps. An unknown source name does nothing; an
        /// existing target name makes Dictionary.Add throw.
        /// </summary>
        public void CopyTestRecipe(String testRecipeNameToCopy, String copyTestRecipeName)
        {
            TestRecipe testRecipeToCopy = Get(testRecipeNameToCopy);

            if (testRecipeToCopy != null)
            {
                this.AddTestRecipe(copyTestRecipeName, testRecipeToCopy.Process, testRecipeToCopy.Description, testRecipeToCopy.Product, testRecipeToCopy.ModelVersion, testRecipeToCopy.Options);

                TestRecipe copiedTestRecipe = Get(copyTestRecipeName);

                copiedTestRecipe.TestSequences = testRecipeToCopy.TestSequences.Copy();
                this.CopySamplerSchemes(testRecipeNameToCopy, copyTestRecipeName, true);

                copiedTestRecipe.IsModified = true;
            }
        }

        /// <summary>
        /// Returns an empty dictionary when the connection is not Open. Save passes this result to
        /// each modified recipe's validation.
        /// </summary>
        public Dictionary<String, String> GetSamplerSchemeNames(string testRecipeName)
        {
            if (State == ConnectionState.Open)
            {
                return Database.GetSamplerSchemeNames(testRecipeName);
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Passes no file path and discards the flag value.
        /// </summary>
        public TestRecipe SelectTestRecipe(String title, String initialSelectedTestRecipeName)
        {
            Boolean doesUseLocalFile = false;
            return SelectTestRecipe(title, initialSelectedTestRecipeName, null, ref doesUseLocalFile);
        }

        /// <summary>
        /// Lets the user pick one of the loaded test recipes (the initial name preselected); null when cancelled. The
        /// recipes come from this collection's database, so doesUseLocalFile is left false.
        /// </summary>
        public TestRecipe SelectTestRecipe(String title, String initialSelectedTestRecipeName, String filePath, ref Boolean doesUseLocalFile)
        {
            // The using block disposes the form after ShowDialog returns. AcceptButton lets Enter
            // confirm, while closing the window gives a result other than OK and so returns null.
            // Setting SelectedItem to a name that is not listed leaves nothing selected.
            using (Form form = new Form())
            {
                ListBox recipeNames = new ListBox { Dock = DockStyle.Fill };
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Text = title;
                form.Controls.Add(recipeNames);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                foreach (TestRecipe testRecipe in GetAll())
                {
                    recipeNames.Items.Add(testRecipe.Name);
                }
                recipeNames.SelectedItem = initialSelectedTestRecipeName;
                if (form.ShowDialog() != DialogResult.OK || recipeNames.SelectedItem == null)
                {
                    return null;
                }
                // Get also loads the chosen recipe's sequence table if it is not cached yet.
                return Get(recipeNames.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Points this collection at a new temporary database made from the empty test recipes database.
        /// </summary>
        private void CreateBlankDatabase()
        {
            // The "N" format gives 32 hex digits without hyphens, so each blank database gets its
            // own file name in the temp folder.
            DatabaseFilePath = Path.Combine(Path.GetTempPath(), string.Format("TestRecipesBlankDatabase_{0}.mdb", Guid.NewGuid().ToString("N")));
            Pritatro.DraleBex.Conversions.Conversion.ExportResourceToFile(System.Reflection.Assembly.GetExecutingAssembly(),
                "testapplication.Resources.TestRecipesDatabaseTemplate.mdb.rsc", DatabaseFilePath);
        }

        /// <summary>
        /// Saves first and copies the file only when Save returns no message. Exporting to the
        /// current path skips the copy. File.Copy does not overwrite, so an existing target throws
        /// IOException, which is not caught here. The return value is the save message.
        /// </summary>
        public String Export(String exportFile)
        {
            String errorMessage = string.Empty;

            Save(false, out errorMessage);

            if (String.IsNullOrEmpty(errorMessage))
            {
                if (exportFile != this.DatabaseFilePath)
                {
                    System.IO.File.Copy(this.DatabaseFilePath, exportFile);
                }
            }
            return errorMessage;
        }

        /// <summary>
        /// The compact step runs only when a path and a database object exist, and orphan removal
        /// runs only after a successful compact. The three repair passes below run in any case and
        /// write to the log.
        /// </summary>
        public Boolean CompactAndRepair(StreamWriter logFileWriter)
        {
            Boolean isCompactRepairSuccessful = false;

            if (!string.IsNullOrEmpty(DatabaseFilePath) && Database != null)
            {
                isCompactRepairSuccessful = Database.CompactAndRepair();
                if (logFileWriter != null)
                {
                    if (isCompactRepairSuccessful)
                    {
                        logFileWriter.WriteLine("Compact and repair test recipes database result:,PASSED\r\n");
                    }
                    else
                    {
                        logFileWriter.WriteLine("Compact and repair test recipes database result:,FAILED\r\n");
                    }
                }

                if (isCompactRepairSuccessful)
                {
                    RemoveOrphanedSamplerSchemes(logFileWriter);
                }
            }

            logFileWriter.WriteLine("Test Recipe Sequence Table Step Index Repairs:");
            logFileWriter.WriteLine("Test Recipe,StepsRepaired");
            // Get is used here so every recipe's sequence table is loaded. The two later passes
            // iterate Values directly and rely on those loaded tables. Each repaired entry is
            // logged as "recipe,entry", for example "R1,<entry>".
            foreach (string testRecipeName in TestRecipes.Keys)
            {
                TestRecipe testRecipe = Get(testRecipeName);
                List<String> stepsRepaired = testRecipe.VerifyAndRepairStepIndexes();

                if (stepsRepaired != null)
                {
                    foreach (string step in stepsRepaired)
                    {
                        logFileWriter.WriteLine(String.Format("{0},{1}", testRecipe.Name, step));
                    }
                    logFileWriter.WriteLine("");
                }
            }
            logFileWriter.WriteLine("");

            // Check for any indexes stored on the fail recyle and on fail go to fields that are greater than the maximum index.  
            // If we find one, replace it with a '0' because we may destroy the results stored in the recipe below otherwise.
            logFileWriter.WriteLine("Test Recipe Test Sequence Table Fail Recycles & OnFailGoto Repairs:");
            logFileWriter.WriteLine("Test Recipe,RepairedFailRecyclesAndOnFailGotoIndexes");
            // Runs after the step-index pass, so the targets are checked against indexes that have
            // already been repaired.
            foreach (TestRecipe testRecipe in TestRecipes.Values)
            {
                List<String> onFailGotosRecyclesRepaired = testRecipe.RepairAllFailRecyclesAndOnFailGotoIndexes();

                if (onFailGotosRecyclesRepaired != null)
                {
                    foreach (string stepOnFailGotoRecyleRepaired in onFailGotosRecyclesRepaired)
                    {
                        logFileWriter.WriteLine(String.Format("{0},{1}", testRecipe.Name, stepOnFailGotoRecyleRepaired));
                    }
                }
            }
            logFileWriter.WriteLine("");

            // Go through the test blocks in all test recipes and remove sampler Scheme that don't exist. 
            // Their existence will mislead the test group.  They should surely pick a new one if they want to have
            // sampling on the step.
            logFileWriter.WriteLine("Test Recipe Test Sequence Sampler Scheme Names REMOVED Because Does Not Exist In Sampler Data Table:");
            logFileWriter.WriteLine("Test Recipe,SamplerSchemeNamesRemoved");
            foreach (TestRecipe testRecipe in TestRecipes.Values)
            {
                foreach (DataRow stepRow in testRecipe.TestSequences.Rows)
                {
                    // DBNull.Value.ToString() gives an empty string, so steps with no scheme
                    // stored are skipped.
                    object schemeObject = stepRow["SamplerScheme"];

                    if (schemeObject != null && !String.IsNullOrEmpty(schemeObject.ToString()))
                    {
                        if (this.IsSamplerSchemeInRecipe(schemeObject.ToString(), testRecipe.Name) == false)
                        {
                            // Clears the scheme and its not-sampled jump and marks the recipe
                            // modified. Nothing is saved here; the fix reaches the database at the
                            // next Save. A log line reads like "R1,Step 4 Sampler Scheme S2
                            // REMOVED".
                            stepRow["OnNotSampleGoto"] = "-1";
                            stepRow["OnNotSampleGotoTestName"] = "";
                            stepRow["SamplerScheme"] = "";
                            testRecipe.IsModified = true;
                            logFileWriter.WriteLine(String.Format("{0},Step {1} Sampler Scheme {2} REMOVED", testRecipe.Name, stepRow["Step"], schemeObject));
                        }
                    }
                }
            }
            logFileWriter.WriteLine("");

            return isCompactRepairSuccessful;
        }

        /// <summary>
        /// Reads every scheme row of each sample type, passing "*" for both recipe and scheme, and
        /// checks each row's RecipeName against the dictionary keys. A row whose recipe is not
        /// loaded is marked deleted with DataRow.Delete. The returned list holds one description
        /// per deleted row.
        /// </summary>
        private List<String> RemoveOrphanedSamplerSchemes(StreamWriter logFileWriter)
        {
            DataRow[] samplerSchemeRows = null;
            List<String> orphanedSamplerSchemesRemoved = new List<string>();

            samplerSchemeRows = GetSamplerSchemeParameters("*", "*", TestRecipe.SampleType.Percentage);
            if (samplerSchemeRows != null)
            {
                foreach (DataRow samplerSchemeRow in samplerSchemeRows)
                {
                    // Values are read before Delete because reading a deleted row's current values
                    // throws DeletedRowInaccessibleException. The array is a snapshot, so deleting
                    // inside the loop does not disturb the iteration.
                    string within_testRecipeName = samplerSchemeRow["RecipeName"].ToString();
                    string within_samplerScheme = samplerSchemeRow["BlockName"].ToString();
                    if (this.TestRecipes.ContainsKey(within_testRecipeName) == false)
                    {
                        samplerSchemeRow.Delete();
                        orphanedSamplerSchemesRemoved.Add(String.Format("SamplerType = {0}; TestRecipe = {1}; Sampler Scheme = {2}", TestRecipe.SampleType.Percentage, within_testRecipeName, within_samplerScheme));
                    }
                }
            }

            samplerSchemeRows = GetSamplerSchemeParameters("*", "*", TestRecipe.SampleType.TotalPercentage);
            if (samplerSchemeRows != null)
            {
                foreach (DataRow samplerSchemeRow in samplerSchemeRows)
                {
                    string within_testRecipeName = samplerSchemeRow["RecipeName"].ToString();
                    string within_samplerScheme = samplerSchemeRow["BlockName"].ToString();
                    if (this.TestRecipes.ContainsKey(within_testRecipeName) == false)
                    {
                        samplerSchemeRow.Delete();
                        orphanedSamplerSchemesRemoved.Add(String.Format("SamplerType = {0}; TestRecipe = {1}; Sampler Scheme = {2}", TestRecipe.SampleType.TotalPercentage, within_testRecipeName, within_samplerScheme));
                    }
                }
            }

            samplerSchemeRows = GetSamplerSchemeParameters("*", "*", TestRecipe.SampleType.Quality);
            if (samplerSchemeRows != null)
            {
                foreach (DataRow samplerSchemeRow in samplerSchemeRows)
                {
                    string within_testRecipeName = samplerSchemeRow["RecipeName"].ToString();
                    string within_samplerScheme = samplerSchemeRow["BlockName"].ToString();
                    if (this.TestRecipes.ContainsKey(within_testRecipeName) == false)
                    {
                        samplerSchemeRow.Delete();
                        orphanedSamplerSchemesRemoved.Add(String.Format("SamplerType = {0}; TestRecipe = {1}; Sampler Scheme = {2}", TestRecipe.SampleType.Quality, within_testRecipeName, within_samplerScheme));
                    }
                }
            }

            // Each entry is logged with ",REMOVED" appended, for example "SamplerType = Quality;
            // TestRecipe = Old; Sampler Scheme = S1,REMOVED".
            if (logFileWriter != null)
            {
                logFileWriter.WriteLine("\r\nOrphaned sampler schemes removed because assoicated test recipe names do not exist:");
                foreach (String orphanedSchemeRemoved in orphanedSamplerSchemesRemoved)
                {
                    logFileWriter.WriteLine(orphanedSchemeRemoved + ",REMOVED");
                }
                logFileWriter.WriteLine("");
            }

            return orphanedSamplerSchemesRemoved;
        }
    }
}
