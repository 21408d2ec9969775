/*
 * Keeps an in-memory copy of seven tables from an OLE DB database file (recipes, tests, test
 * sequences, per-test parameters and three sampler configuration tables), lets callers read and
 * edit rows through lookup helpers, and writes all changes back in one pass. Open has to run
 * before LoadTestRecipes so that each adapter's SELECT command has a connection. After loading,
 * edits change only the DataTables until SaveTestRecipes pushes them through each table's paired
 * adapter; AddTest is the one method that writes at once. Recipes and tests are joined through ids
 * in the sequence table and tests to parameters by test id, while sampler schemes are joined to
 * recipes by recipe name. A row-update handler shared by every adapter records failures in
 * ErrorMessage, and SaveTestRecipes puts that text into the exception it throws.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    /// <summary>
    /// Holds one connection, the loaded tables and their adapters. Every public lookup assumes
    /// LoadTestRecipes has filled the tables.
    /// </summary>
    class TestRecipesDatabase
    {
        /// <summary>
        /// Set by Open and read by ToMemoryStream. It is public, so a caller can also change it
        /// without reopening the connection.
        /// </summary>
        public string DatabasePath = string.Empty;
        /// <summary>
        /// Null until Open runs. Every adapter's SELECT command built in LoadDataTable uses this
        /// connection.
        /// </summary>
        OleDbConnection DataBaseConnection = null;
        /// <summary>
        /// Cleared at the start of a load and of a save. OnRowUpdated fills it during adapter
        /// updates, and the catch block in SaveTestRecipes reads it.
        /// </summary>
        string ErrorMessage = string.Empty;

        // Constructor
        public TestRecipesDatabase()
        {
        }

        // open connection
        public void Open(string databasePath)
        {
            // The path is stored before the old connection is closed, so ToMemoryStream reads the
            // new file from this point on.
            DatabasePath = databasePath;
            // Closes an earlier connection if one is still open; the old object is then replaced
            // by the new one below.
            Close();
            // The data source is the raw path appended after the provider part of the connection
            // string.
            DataBaseConnection = new OleDbConnection("Provider=Microsoft.JET.OLEDB.4.0;" +
                                                     "data source=" + DatabasePath);
            // Throws OleDbException when the file cannot be opened, and the field then holds an
            // unopened connection.
            DataBaseConnection.Open();
        }

        // close db connection
        public void Close()
        {
            // The null check lets Close run before any Open. Only the Open state is closed, so a
            // connection in any other state is left alone.
            if (DataBaseConnection != null && DataBaseConnection.State == ConnectionState.Open)
            {
                DataBaseConnection.Close();
            }
        }

        // ConnectionState - Open, Close, etc.
        public ConnectionState State
        {
            get
            {
                // Reports Closed when no connection has been created yet, instead of throwing on
                // the null field.
                ConnectionState retVal = ConnectionState.Closed;
                if (DataBaseConnection != null)
                {
                    retVal = DataBaseConnection.State;
                }

                return retVal;
            }
        }

        // convert an MS Access Database file to a memory stream
        public MemoryStream ToMemoryStream()
        {
            // Reads the whole file at DatabasePath, so it depends on Open or a caller having set
            // that path.
            return Conversion.FileToMemoryStream(DatabasePath);
        }

        // copy a memory stream to a database file
        public static void MemoryStreamToDatabaseFile(MemoryStream memoryStream, string databaseFile)
        {
            // Static, so a database file can be written from a stream without an instance or an
            // open connection.
            Conversion.MemoryStreamToFile(memoryStream, databaseFile);
        }

        /// <summary>
        /// Filled by LoadTestRecipes. Each table is paired with the adapter of the same load, and
        /// that adapter's generated commands write its changes back.
        /// </summary>
        DataTable TestRecipeDataTable;
        DataTable TestSequenceDataTable;
        DataTable TestDataTable;
        DataTable TestParameterTable;

        /// <summary>
        /// Sampler scheme rows, keyed by the RecipeName and BlockName columns. A given scheme may
        /// sit in any of these three tables.
        /// </summary>
        DataTable SamplerPercentageTable;
        DataTable SamplerQualityTable;
        DataTable SamplerTotalPercentageTable;

        /// <summary>
        /// One adapter per table. Each is rebuilt whenever its table is reloaded, so the adapter
        /// and the table must be replaced together.
        /// </summary>
        OleDbDataAdapter RecipeAdapter;
        OleDbDataAdapter TestAdapter;
        OleDbDataAdapter SeqAdapter;
        OleDbDataAdapter ParameterAdapter;
        OleDbDataAdapter SamplerPercentageAdapter;
        OleDbDataAdapter SamplerQualityAdapter;
        OleDbDataAdapter SamplerTotalPercentageAdapter;

        // load all tests and recipes from the database
        public void LoadTestRecipes(out Dictionary<string, TestRecipe> testRecipes)
        {
            // Assigned first so the out parameter is set on every path.
            testRecipes = null;
            // Cleared so that an earlier message is not carried into later updates.
            ErrorMessage = string.Empty;

            // The table names go straight into SELECT statements. All seven tables are loaded, but
            // only the recipe table is used to build the returned dictionary.
            LoadDataTable("testRecipeDataTable", out TestRecipeDataTable, out RecipeAdapter);
            LoadDataTable("testDataTable", out TestDataTable, out TestAdapter);
            LoadDataTable("testSequenceTable", out TestSequenceDataTable, out SeqAdapter);
            LoadDataTable("testParameterTable", out TestParameterTable, out ParameterAdapter);
            LoadDataTable("SamplerPercentageConfig", out SamplerPercentageTable, out SamplerPercentageAdapter);
            LoadDataTable("SamplerQualityConfig", out SamplerQualityTable, out SamplerQualityAdapter);
            LoadDataTable("SamplerTotalPercentageConfig", out SamplerTotalPercentageTable, out SamplerTotalPercentageAdapter);

            // Dictionary.Add throws ArgumentException when two recipe rows give the same Name, so
            // duplicate recipe names make the load fail.
            testRecipes = GetAllTestRecipes();
        }

        // save all tests and recipes to the database from the data tables that were loaded from the database
        public void SaveTestRecipes()
        {
            try
            {
                // Reset so the catch block reports only what went wrong in this save.
                ErrorMessage = string.Empty;

                // The tables are written in this order with no transaction around them. An
                // exception stops the remaining tables from being written, and rows already sent
                // stay in the database.
                TestAdapter.Update(TestDataTable);
                RecipeAdapter.Update(TestRecipeDataTable);
                SeqAdapter.Update(TestSequenceDataTable);
                ParameterAdapter.Update(TestParameterTable);
                SamplerPercentageAdapter.Update(SamplerPercentageTable);
                SamplerQualityAdapter.Update(SamplerQualityTable);
                SamplerTotalPercentageAdapter.Update(SamplerTotalPercentageTable);
            }
            catch (Exception e)
            {
                // A message from OnRowUpdated is preferred because it includes the SQL text and
                // parameter values. The exception's own message is used only when the handler
                // recorded nothing.
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = e.Message;
                }

                // The original exception is not attached, so the message text is all the caller
                // receives.
                throw new Exception("Error saving test database: " + ErrorMessage);
            }
        }

        // This is called after the database has been updated to capture any errors.  Capturing the errors
        // here helps identify any syntax errors that maybe occurring in the commands
        protected void OnRowUpdated(object sender, OleDbRowUpdatedEventArgs args)
        {
            // Called once for each row an adapter sends. Rows that updated normally are ignored;
            // leaving Status as ErrorsOccurred lets Update go on to throw, which reaches the catch
            // in SaveTestRecipes.
            if (args.Status == UpdateStatus.ErrorsOccurred)
            {
                if (args.Command == null)  // indicates someone called Database.Update() w/o dirty rows
                {
                    ErrorMessage = args.Errors.Message;
                }
                else
                {
                    // For example, a failed INSERT gives the error text, a line "Command: INSERT
                    // INTO ...", then "Parameters: " followed by the values.
                    ErrorMessage = string.Format("{0}\r\nCommand: {1}\r\nParameters: ",
                                                 args.Errors.Message, args.Command.CommandText);

                    foreach (OleDbParameter v in args.Command.Parameters)
                    {
                        // Each parameter value is appended with a trailing comma, so two values 5
                        // and abc end as "5,abc,".
                        ErrorMessage = string.Format("{0}{1},", ErrorMessage, v.Value);
                    }
                }

                // Marking the row makes its HasErrors true, so the failing row can be found in the
                // table after the save.
                args.Row.RowError = ErrorMessage;
            }
        }

        // return a dictionary of all test recipes contained in the database
        Dictionary<string, TestRecipe> GetAllTestRecipes()
        {
            // Built fresh on each call, so earlier dictionaries are not affected.
            Dictionary<string, TestRecipe> testRecipes = new Dictionary<string, TestRecipe>();
            // Runs right after the load, so every row is unchanged and matches the database.
            foreach (DataRow testRecipeRow in TestRecipeDataTable.Rows)
            {
                TestRecipe testRecipe = new TestRecipe(testRecipeRow);
                // The key is the recipe's Name, and Add throws on a repeated name.
                testRecipes.Add(testRecipe.Name, testRecipe);
            }
            return testRecipes;
        }

        // load the data table
        private void LoadDataTable(string tableName, out DataTable dataTable, out OleDbDataAdapter adapter)
        {
            // A new adapter on each call, so reloading a table discards its old adapter together
            // with the handler attached to it.
            adapter = new OleDbDataAdapter();
            // Attaches the shared handler so that update failures for this table reach
            // ErrorMessage.
            adapter.RowUpdated += new OleDbRowUpdatedEventHandler(OnRowUpdated);

            // SELECT * gives the command builder the full column list from which it derives the
            // INSERT, UPDATE and DELETE commands. The builder needs a key or unique column in the
            // source table to generate UPDATE and DELETE.
            OleDbCommand command = new OleDbCommand(string.Format("SELECT * from {0}", tableName), DataBaseConnection);
            adapter.SelectCommand = command;

            // Create a builder to enable updates to the database.
            OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter);
            // Brackets quote identifiers in the generated SQL, so column names that are reserved
            // words or contain spaces still work.
            builder.QuotePrefix = "[";
            builder.QuoteSuffix = "]";
            // The DataTable gets the database table's name. Fill creates its columns and rows, and
            // opens and closes the connection itself if it is closed.
            dataTable = new DataTable(tableName);
            adapter.Fill(dataTable);
        }

        // add new test recipe
        public DataRow AddTestRecipe(string recipeName, string process, string description, string product, string hardwareRevision)
        {
            // Stays null if NewRow throws, but the catch always rethrows, so callers never receive
            // null.
            DataRow testRecipeRow = null;
            string errMsg = string.Empty;

            try
            {
                testRecipeRow = TestRecipeDataTable.NewRow();

                // Until this id is replaced, GetTestRecipeId returns -1 for the recipe, so
                // AddTestSequenceTable throws and GetTestRecipeSequences does nothing for it.
                testRecipeRow["testRecipeId"] = -1;
                testRecipeRow["testRecipeName"] = recipeName;
                testRecipeRow["testRecipeCreator"] = "*";
                // The quoted slashes are literal, so the separator is '/' whatever the current
                // culture's date separator is.
                testRecipeRow["testRecipeDate"] = DateTime.Now.ToString("yyyy'/'MM'/'dd");
                testRecipeRow["description"] = description;
                // Each '' is an empty literal, so the two-digit year, month, day, hour and minute
                // run together as ten digits with no separators.
                testRecipeRow["testRecipeRevision"] = DateTime.Now.ToString("yy''MM''dd''HH''mm");
                testRecipeRow["testRecipeHandlerDllPath"] = "";
                testRecipeRow["testRecipeEntryHandler"] = "";
                testRecipeRow["testRecipeExitHandler"] = "exitHandler";
                testRecipeRow["testRecipeProcess"] = process;
                testRecipeRow["testRecipeProduct"] = product;
                testRecipeRow["testRecipeCustFreq"] = "*";
                testRecipeRow["testRecipeOptions"] = "*";
                testRecipeRow["testRecipeTestAppDllPath"] = "";
                testRecipeRow["testRecipeCallProcessorVersion"] = "*";
                testRecipeRow["testRecipeDspRevision"] = "*";
                testRecipeRow["testRecipeHardwareRevision"] = hardwareRevision;
                testRecipeRow["testRecipeSampler"] = "SAMPLER";
                testRecipeRow["testRecipeLike"] = "";
                testRecipeRow["tesRecipeNumberOfTimesToLoop"] = 1;
                testRecipeRow["testRecipeFolder"] = "";

                // The row is now in the Added state and reaches the database only when
                // SaveTestRecipes runs.
                TestRecipeDataTable.Rows.Add(testRecipeRow);
            }
            catch (Exception e)
            {
                // The message includes the recipe name. It is shown in a message box and then
                // thrown again, so the caller still has to handle the failure.
                errMsg = string.Format("Error adding new test recipe '{0}': {1}", recipeName, e.Message);
                DisplayErrorMessage(errMsg);
                throw new Exception(errMsg);
            }
            return testRecipeRow;
        }

        // get the test recipe
        public DataRow GetTestRecipe(string testRecipeName)
        {
            // FindDataRow sets the recipe table's primary key to the name column for this lookup,
            // and returns null when no row matches.
            DataRow value = FindDataRow(TestRecipeDataTable, "testRecipeName", testRecipeName);
            return value;
        }

        // get the test recipe
        public DataRow GetTestRecipe(int testRecipeId)
        {
            // Sets the recipe table's primary key to the id column, replacing the name key a name
            // lookup would have set.
            return FindDataRow(TestRecipeDataTable, "testRecipeId", testRecipeId);
        }

        // get the test recipe name
        public string GetTestRecipeName(int testRecipeId)
        {
            // Stays null when no recipe has the id, which GetAllTestRecipesContainingTest uses to
            // skip such rows.
            string recipeName = null;
            DataRow recipeRow = GetTestRecipe(testRecipeId);
            if (recipeRow != null)
            {
                recipeName = recipeRow["testRecipeName"].ToString();
            }

            return recipeName;
        }

        // delete test recipe
        public void DeleteTestRecipe(string testRecipeName)
        {
            DataRow testRecipeRow = GetTestRecipe(testRecipeName);
            if (testRecipeRow != null)
            {
                // Marks the row deleted; the database row is removed on the next SaveTestRecipes.
                testRecipeRow.Delete();
                // Sampler rows are joined to recipes by name, so they are removed here as well.
                // Sequence rows for the recipe's id are removed only through
                // DeleteTestSequenceTable.
                DeleteAllSamplerSchemes(testRecipeName);
            }
        }

        // rename test recipe
        public void RenameTestRecipe(string currentTestRecipeName, string newTestRecipeName)
        {
            DataRow testRecipeRow = GetTestRecipe(currentTestRecipeName);
            if (testRecipeRow != null)
            {
                // Sequence rows refer to the recipe by id and need no change, but sampler rows
                // store the name and are renamed next.
                testRecipeRow["testRecipeName"] = newTestRecipeName;
                RenameSamplerSchemesAssociatedTestRecipe(currentTestRecipeName, newTestRecipeName);
            }
        }

        // get test recipe id
        int GetTestRecipeId(string testRecipeName)
        {
            // -1 means the recipe was not found or its id is empty. Callers test for a value of at
            // least 0.
            int testRecipeId = -1;
            DataRow testRecipeRow = GetTestRecipe(testRecipeName);
            if (testRecipeRow != null)
            {
                // A null id reads as DBNull, whose ToString is empty, so the id stays at -1
                // instead of Convert throwing.
                if (!string.IsNullOrEmpty(testRecipeRow["testRecipeId"].ToString()))
                {
                    testRecipeId = Convert.ToInt32(testRecipeRow["testRecipeId"]);
                }
            }

            return testRecipeId;
        }

        // add the test sequence table of the test recipe to the database
        public void AddTestSequenceTable(TestRecipe testRecipe)
        {
            // The recipe must already be in the recipe table with a real id, otherwise the else
            // branch below throws.
            int testRecipeId = GetTestRecipeId(testRecipe.Name);

            if (testRecipeId >= 0)
            {
                // Each row of the recipe's own sequence table becomes one row of the database
                // sequence table. The column names differ between the two tables.
                foreach (DataRow testSeqRow in testRecipe.TestSequences.Rows)
                {
                    // Steps name their test, but the database row stores the test's id, so the
                    // name is resolved first.
                    string testName = testSeqRow["TestName"].ToString();

                    // get the test id for this test name
                    string testId = GetTestHeaderParameter(testName, -1, "testId");

                    // A null or empty id means no test with this name is in the test table.
                    if (!string.IsNullOrEmpty(testId))
                    {
                        // add a row for this sequence
                        DataRow r = TestSequenceDataTable.NewRow();

                        // OnNotSampleGoto is stored in gotoTestSequenceNumberOnSample and
                        // SamplerScheme in samplerEquipmentToUse.
                        r["testRecipeId"] = testRecipeId;
                        r["sequenceNumber"] = testSeqRow["Step"];
                        r["testId"] = testId;
                        r["gotoTestSequenceNumberOnPass"] = testSeqRow["OnPassGoto"];
                        r["gotoTestSequenceNumberOnFail"] = testSeqRow["OnFailGoto"];
                        r["onFailRecycleCount"] = testSeqRow["FailRecycles"];
                        r["gotoTestSequenceNumberOnSample"] = testSeqRow["OnNotSampleGoto"];
                        r["samplerEquipmentToUse"] = testSeqRow["SamplerScheme"];
                        // Added rows are written only on save.
                        TestSequenceDataTable.Rows.Add(r);
                    }
                    else
                    {
                        // Rows already added for earlier steps stay in the sequence table after
                        // this throw.
                        string errMsg = string.Format("Error adding test '{0}' to test recipe '{1}' by updating database test sequence table.  Cannot find the test ID in the test data table.\r\nThis indicates the test does not exist in the test database so the database is out of sync with the tests configurations (.tec) file.", testName, testRecipe.Name);
                        DisplayErrorMessage(errMsg);
                        throw new Exception(errMsg);
                    }
                }
            }
            else
            {
                // Reached for an unknown recipe and also for one still carrying the -1 id from
                // AddTestRecipe.
                string errMsg = "Error adding test recipe '" + testRecipe.Name + "' test sequence table to the database.  Cannot find the test recipe ID in the test recipe data table.";
                DisplayErrorMessage(errMsg);
                throw new Exception(errMsg);
            }
        }

        // update test
        public void UpdateTestLevelFlow(string testName, bool stopOnFail, bool doTest, string siteBypass, string attempts, string passesRequired,
                                        string functionDoBefore, string functionDoAfter, string functionDoAfterPass, string functionDoAfterFail)
        {
            // An unknown test name leaves everything unchanged, including the site bypass list.
            DataRow testRow = FindDataRow(TestDataTable, "testName", testName);

            if (testRow != null)
            {
                testRow["testStopOnFail"] = stopOnFail;
                testRow["testDoTest"] = doTest;
                // Attempts and passes arrive as strings and are stored as given; the DataTable
                // converts them to the column type.
                testRow["testAttempts"] = attempts;
                testRow["testRequiredPasses"] = passesRequired;
                testRow["TESTFUNCTOEXECBEFORETEST"] = functionDoBefore;
                testRow["TESTFUNCTOEXECAFTERTESTALWAYS"] = functionDoAfter;
                testRow["TESTFUNCTOEXECAFTERTESTPASS"] = functionDoAfterPass;
                testRow["TESTFUNCTOEXECAFTERTESTFAIL"] = functionDoAfterFail;
                // Passes a null name so that the id read from this row is used directly, then
                // rebuilds the test's DO_TEST parameter rows from siteBypass.
                UpdateTestSiteBypassParameters(null, Convert.ToInt32(testRow["testId"]), siteBypass);
            }
        }

        // update test
        public void UpdateTestFunction(string testName, string testFunction)
        {
            // Goes through the header helper, which does nothing when no test has this name.
            SetTestHeaderParameter(testName, -1, "testFunctionName", testFunction);
        }

        // update the test parameter
        public void UpdateTestParameter(string testName, string parameterName, object parameterValue)
        {
            DataRow testRow = FindDataRow(TestDataTable, "testName", testName);

            if (testRow != null)
            {
                // parameterName names a column of the test table here, not a token in the
                // parameter table, unlike SetTestParameter.
                testRow[parameterName] = parameterValue;
            }
        }

        // update the test parameter associated with site bypass (i.e. DO_TEST)
        public void UpdateTestSiteBypassParameters(string testName, int testId, string siteBypassList)
        {
            // A non-empty name takes priority over the testId argument.
            if (!string.IsNullOrEmpty(testName))
            {
                testId = GetTestId(testName);
            }

            // delete all parameters that have the DO_TEST token    
            string filterExpression = string.Format("testId = {0} AND testParameterToken LIKE 'DO_TEST_*'", testId);
            // For test id 7 the filter is "testId = 7 AND testParameterToken LIKE 'DO_TEST_*'",
            // which matches every token that starts with DO_TEST_.
            DataRow[] rows = TestParameterTable.Select(filterExpression);
            foreach (DataRow r in rows)
            {
                // Deleted rows are left out of later Select results, so SetTestParameter below
                // finds no existing row and adds new ones.
                r.Delete();
            }

            // start to build a new list
            if (!string.IsNullOrEmpty(siteBypassList))
            {
                // The pieces are not trimmed. "1,3" gives tokens DO_TEST_1 and DO_TEST_3, while
                // "1, 3" gives DO_TEST_1 and "DO_TEST_ 3".
                string[] sites = siteBypassList.Split(',');
                foreach (string site in sites)
                {
                    // Every listed site gets a row whose value is BYPASS, and the null name makes
                    // SetTestParameter use testId.
                    SetTestParameter(null, testId, string.Format("DO_TEST_{0}", site), "BYPASS");
                }
            }
        }

        // test site associated with the do test bypass value
        public string TestSiteBypassParametersToList(string testName, int testId)
        {
            // Stays empty when the test has no BYPASS rows.
            string siteBypassList = string.Empty;

            // A non-empty name takes priority over testId, as in UpdateTestSiteBypassParameters.
            if (!string.IsNullOrEmpty(testName))
            {
                testId = GetTestId(testName);
            }

            string filterExpression = string.Format("testId = {0} AND testParameterToken LIKE 'DO_TEST_*'", testId);
            DataRow[] rows = TestParameterTable.Select(filterExpression);
            foreach (DataRow r in rows)
            {
                // DO_TEST rows with any other value are skipped, so only bypassed sites are
                // listed.
                if (r["testParameterValue"].ToString() == "BYPASS")
                {
                    string site = r["testParameterToken"].ToString();
                    // Replacing with null removes the prefix, so DO_TEST_3 becomes "3".
                    site = site.Replace("DO_TEST_", null);
                    // Joins the sites with commas in the order Select returns them, so rows for 1
                    // and 3 give "1,3", the same form UpdateTestSiteBypassParameters splits.
                    if (string.IsNullOrEmpty(siteBypassList))
                    {
                        siteBypassList = site;
                    }
                    else
                    {
                        siteBypassList = string.Format("{0},{1}", siteBypassList, site);
                    }
                }
            }

            return siteBypassList;
        }

        // find row
        public DataRow FindDataRow(DataTable dataTable, string columnName, object key)
        {
            DataRow foundRow = null;
            DataColumn[] pKey = new DataColumn[1];
            // Builds a one-column key from the requested column.
            pKey[0] = dataTable.Columns[columnName];

            try
            {
                // Setting PrimaryKey replaces any key the table had, so the key always follows the
                // column of the most recent lookup. It throws ArgumentException when the column
                // holds duplicate values.
                dataTable.PrimaryKey = pKey;
                // Returns null when no row has the key.
                foundRow = dataTable.Rows.Find(key);
            }
            catch (ArgumentException e)
            {
                // Only the duplicate-value case is rethrown with the column and table named. Any
                // other ArgumentException is swallowed, and null is returned.
                if (e.Message.Contains("unique values"))
                {
                    // more than one occurrence of name in database
                    throw new ArgumentException(string.Format("Error trying to find '{0}' in column '{1}' of data table '{2}'.  " +
                                                               "Column '{1}' has duplicate names.  Please remove the duplicate name in this column of this data table in the database.",
                                                               key, columnName, dataTable));
                }
            }
            return foundRow;
        }

        // finds a test in the database
        public DataRow GetTest(string testName)
        {
            // Lookup by name through FindDataRow, so it returns null when the test is absent.
            return FindDataRow(TestDataTable, "testName", testName);
        }

        // finds a test in the database
        public DataRow GetTest(int index)
        {
            // index is a position in Rows, and out-of-range values give null instead of throwing.
            if (index >= 0 && index < TestDataTable.Rows.Count)
            {
                return TestDataTable.Rows[index];
            }
            else
            {
                return null;
            }
        }

        // returns a test parameter value
        string GetTestHeaderParameter(string testName, int testId, string parameterName)
        {
            DataRow testRow = null;
            string parameterValue = null;

            // An empty name means the lookup is by id, and the id is passed as a string.
            if (string.IsNullOrEmpty(testName))
            {
                testRow = FindDataRow(TestDataTable, "testId", testId.ToString());
            }
            else
            {
                testRow = FindDataRow(TestDataTable, "testName", testName);
            }

            if (testRow != null)
            {
                // ToString turns DBNull into an empty string and booleans into "True" or "False".
                parameterValue = testRow[parameterName].ToString();
            }

            // Null only when no test row was found.
            return parameterValue;
        }

        // set a test header parameter in the test data table
        void SetTestHeaderParameter(string testName, int testId, string parameterName, Object parameterValue)
        {
            DataRow testRow = null;

            // Same choice as GetTestHeaderParameter: a name when one is given, otherwise the id.
            if (string.IsNullOrEmpty(testName))
            {
                testRow = FindDataRow(TestDataTable, "testId", testId.ToString());
            }
            else
            {
                testRow = FindDataRow(TestDataTable, "testName", testName);
            }

            // A missing test row makes the call do nothing.
            if (testRow != null)
            {
                testRow[parameterName] = parameterValue;
            }
        }

        // returns a test parameter value
        public string GetTestParameter(string testName, int testId, string parameterName)
        {
            string parameterValue = null;

            if (!string.IsNullOrEmpty(testName))
            {
                // GetTestId returns 0 for an unknown name, so the lookup then runs against test id
                // 0.
                testId = GetTestId(testName);
            }

            DataRow testParamRow = GetTestParameterRow(testId, parameterName);
            if (testParamRow != null)
            {
                parameterValue = testParamRow["testParameterValue"].ToString();
            }

            return parameterValue;
        }

        // returns a test parameter row
        private DataRow GetTestParameterRow(int testId, string parameterName)
        {
            DataRow testParamRow = null;

            // For test id 7 and token X the filter reads "testId='7' AND testParameterToken='X'".
            string filterExpression = string.Format("testId='{0}' AND testParameterToken='{1}'", testId, parameterName);
            DataRow[] rows = TestParameterTable.Select(filterExpression, "");
            // Exactly one match is required. No match and several matches both give null.
            if (rows.Length == 1)
            {
                testParamRow = rows[0];
            }

            return testParamRow;
        }

        // set the test parameter value
        public void SetTestParameter(string testName, int testId, string parameterName, string parameterValue)
        {
            if (!string.IsNullOrEmpty(testName))
            {
                testId = GetTestId(testName);
            }

            DataRow testParamRow = GetTestParameterRow(testId, parameterName);
            // Null covers both a missing token and several matches, and in either case a new row
            // is appended.
            if (testParamRow == null)
            {
                DataRow r = TestParameterTable.NewRow();
                r["testId"] = testId;
                r["testParameterToken"] = parameterName;
                r["testParameterValue"] = parameterValue;
                // New parameter rows get "*" as their description.
                r["description"] = "*";
                TestParameterTable.Rows.Add(r);
            }
            else
            {
                testParamRow["testParameterValue"] = parameterValue;
            }
        }

        // get the sample scheme parameters
        public DataRow GetSamplerSchemeParameters(string testRecipeName, string sampleScheme, out TestRecipe.SampleType sampleType)
        {
             string filterExpression = string.Empty;
             // "*" for the recipe means the scheme is matched by block name only, and "*" for the
             // scheme means all of the recipe's schemes are matched.
             if (testRecipeName == "*")
             {
                 // Placeholder {1} picks sampleScheme, so only the block name enters the filter.
                 filterExpression = string.Format("BlockName='{1}'", testRecipeName, sampleScheme);
             }
             else if (sampleScheme == "*")
             {
                 filterExpression = string.Format("RecipeName='{0}'", testRecipeName, sampleScheme);
             }
             else
             {
                 filterExpression = string.Format("RecipeName='{0}' AND BlockName='{1}'", testRecipeName, sampleScheme);
             }

             // Percentage is also the result when nothing matches, so callers must test the
             // returned row for null.
             sampleType = TestRecipe.SampleType.Percentage;
             // The tables are searched in the order Percentage, TotalPercentage, then Quality, and
             // the first table with any match decides the type.
             DataRow[] rows = SamplerPercentageTable.Select(filterExpression, "");
             if (rows.Length > 0)
             {
                 sampleType = TestRecipe.SampleType.Percentage;
             }
             else
             {
                 rows = SamplerTotalPercentageTable.Select(filterExpression, "");
                 if (rows.Length > 0)
                 {
                     sampleType = TestRecipe.SampleType.TotalPercentage;
                 }
                 else
                 {
                     rows = SamplerQualityTable.Select(filterExpression, "");
                     if (rows.Length > 0)
                     {
                         sampleType = TestRecipe.SampleType.Quality;
                     }
                 }
             }

             // Only the first matching row is returned, even when several match.
             if (rows.Length > 0)
             {
                 return rows[0];
             }
             else
             {
                 return null;
             }
        }

        // get the sample scheme parameters
        public DataRow[] GetSamplerSchemeParameters(string testRecipeName, string sampleScheme, TestRecipe.SampleType sampleType)
        {
            DataRow[] rows = null;

            string filterExpression = string.Empty;
            // With both arguments "*" the filter is empty, and Select then returns every row of
            // the chosen table.
            if (testRecipeName == "*" && sampleScheme == "*")
            {
                filterExpression = string.Empty;
            }
            else if (testRecipeName == "*")
            {
                filterExpression = string.Format("BlockName='{0}'", sampleScheme);
            }
            else if (sampleScheme == "*")
            {
                filterExpression = string.Format("RecipeName='{0}'", testRecipeName);
            }
            else
            {
                filterExpression = string.Format("RecipeName='{0}' AND BlockName='{1}'", testRecipeName, sampleScheme);
            }

            // Unlike the other overload, only the table for the given type is searched.
            if (sampleType == TestRecipe.SampleType.Percentage)
            {
                rows = SamplerPercentageTable.Select(filterExpression, "");
            }
            else if (sampleType == TestRecipe.SampleType.TotalPercentage)
            {
                rows = SamplerTotalPercentageTable.Select(filterExpression, "");
            }
            else if (sampleType == TestRecipe.SampleType.Quality)
            {
                rows = SamplerQualityTable.Select(filterExpression, "");
            }

            // An empty result becomes null, so callers test for null rather than for length.
            if (rows.Length != 0)
            {
                return rows;
            }
            else
            {
                return null;
            }
        }

        // copy samples schemes from one test recipe to another
        public void CopySamplerSchemes(string sourceTestRecipeName, string destinationTestRecipeName, bool overwriteExistingSamplerSchemes)
        {
            // Runs once per sampler type, so schemes in all three tables are copied.
            CopySamplerSchemes(sourceTestRecipeName, destinationTestRecipeName, TestRecipe.SampleType.Percentage, overwriteExistingSamplerSchemes);
            CopySamplerSchemes(sourceTestRecipeName, destinationTestRecipeName, TestRecipe.SampleType.TotalPercentage, overwriteExistingSamplerSchemes);
            CopySamplerSchemes(sourceTestRecipeName, destinationTestRecipeName, TestRecipe.SampleType.Quality, overwriteExistingSamplerSchemes);
        }

        // copy samples schemes from one test recipe to another
        public void CopySamplerSchemes(string sourceTestRecipeName, string destinationTestRecipeName, TestRecipe.SampleType samplerType, bool overwriteExistingSamplerSchemes)
        {
            DataRow[] rows = null;
            bool addSamplerSchemeToDest = true;

            // Gets every scheme of this type that belongs to the source recipe.
            rows = GetSamplerSchemeParameters(sourceTestRecipeName, "*", samplerType);

            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    // Reset for each source row so that one skipped scheme does not block the ones
                    // after it.
                    addSamplerSchemeToDest = true;
                    string samplerSchemeName = r["BlockName"].ToString();
                    // The existing-scheme check looks only at the table for this type.
                    if (GetSamplerSchemeParameters(destinationTestRecipeName, samplerSchemeName, samplerType) != null)
                    {
                        if (overwriteExistingSamplerSchemes)
                        {
                            // DeleteSamplerScheme searches Percentage, TotalPercentage and then
                            // Quality, and deletes the first row found for this recipe and block
                            // name.
                            DeleteSamplerScheme(destinationTestRecipeName, samplerSchemeName);
                        }
                        else
                        {
                            // With overwrite off, a destination scheme of the same name and type
                            // is kept as it is.
                            addSamplerSchemeToDest = false;
                        }
                    }
                    if (addSamplerSchemeToDest)
                    {
                        // The source row is passed as defaults, so its limit values are copied to
                        // the destination recipe.
                        AddSamplerScheme(destinationTestRecipeName, samplerSchemeName, samplerType, r);
                    }
                }
            }
        }

        // adds a sampler scheme to sampler scheme database
        public void AddSamplerScheme(string testRecipeName, string samplerScheme, TestRecipe.SampleType sampleType, DataRow defaultValues)
        {
            // Percentage and TotalPercentage rows have the same limit columns, so they share one
            // branch.
            if (sampleType == TestRecipe.SampleType.Percentage ||
                sampleType == TestRecipe.SampleType.TotalPercentage)
            {
                DataRow r = null;

                if (sampleType == TestRecipe.SampleType.Percentage)
                {
                    r = SamplerPercentageTable.NewRow();
                }
                else if (sampleType == TestRecipe.SampleType.TotalPercentage)
                {
                    r = SamplerTotalPercentageTable.NewRow();
                }

                r["RecipeName"] = testRecipeName;
                r["BlockName"] = samplerScheme;

                // With no defaults row, the new scheme starts with zero limits.
                if (defaultValues == null)
                {
                    r["Percent"] = 0.0;
                    r["InitialTestLim"] = 0;
                    r["LocalFailLim"] = 0;
                    r["LocalPassLim"] = 0;
                    r["LineFailLim"] = 0;
                    r["LinePassLim"] = 0;
                }
                else
                {
                    // defaultValues must have these columns, which the Percentage and
                    // TotalPercentage tables supply.
                    r["Percent"] = defaultValues["Percent"];
                    r["InitialTestLim"] = defaultValues["InitialTestLim"];
                    r["LocalFailLim"] = defaultValues["LocalFailLim"];
                    r["LocalPassLim"] = defaultValues["LocalPassLim"];
                    r["LineFailLim"] = defaultValues["LineFailLim"];
                    r["LinePassLim"] = defaultValues["LinePassLim"];
                }

                // The row is added to the table that created it, since NewRow from one DataTable
                // cannot be added to another.
                if (sampleType == TestRecipe.SampleType.Percentage)
                {
                    SamplerPercentageTable.Rows.Add(r);
                }
                else if (sampleType == TestRecipe.SampleType.TotalPercentage)
                {
                    SamplerTotalPercentageTable.Rows.Add(r);
                }
            }
            else if (sampleType == TestRecipe.SampleType.Quality)
            {
                DataRow r = SamplerQualityTable.NewRow();
                r["RecipeName"] = testRecipeName;
                r["BlockName"] = samplerScheme;

                if (defaultValues == null)
                {
                    // Quality rows have a measurement code and two margins instead of limits;
                    // without defaults they start empty and zero.
                    r["MeasCode"] = "";
                    r["LowMargin"] = 0;
                    r["HighMargin"] = 0;
                }
                else
                {
                    r["MeasCode"] = defaultValues["MeasCode"];
                    r["LowMargin"] = defaultValues["LowMargin"];
                    r["HighMargin"] = defaultValues["HighMargin"];
                }

                SamplerQualityTable.Rows.Add(r);
            }
        }

        // delete the sampler scheme
        public bool DeleteSamplerScheme(string testRecipeName, string samplerScheme)
        {
            bool returnValue = false;

            TestRecipe.SampleType sampleType;
            // Uses the overload that searches all three tables, and the found type is not used
            // afterwards.
            DataRow samplerRow = GetSamplerSchemeParameters(testRecipeName, samplerScheme, out sampleType);
            if (samplerRow != null)
            {
                // Deletes only the first matching row, and reports true if one was found.
                samplerRow.Delete();
                returnValue = true;
            }

            return returnValue;
        }

        // delete all sampler schemes for test recipe
        void DeleteAllSamplerSchemes(string testRecipeName)
        {
            DataRow[] rows = null;
            // "*" as the scheme gets all of the recipe's Percentage rows.
            rows = GetSamplerSchemeParameters(testRecipeName, "*", TestRecipe.SampleType.Percentage);
            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    r.Delete();
                }
            }

            // Deletes the recipe's TotalPercentage schemes in the same way.
            rows = GetSamplerSchemeParameters(testRecipeName, "*", TestRecipe.SampleType.TotalPercentage);
            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    r.Delete();
                }
            }

            // Deletes the recipe's Quality schemes last; a null result means nothing to delete.
            rows = GetSamplerSchemeParameters(testRecipeName, "*", TestRecipe.SampleType.Quality);
            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    r.Delete();
                }
            }

        }

        // change the old test reciple name to new name in all samplers schemes
        void RenameSamplerSchemesAssociatedTestRecipe(string oldTestRecipeName, string newTestRecipeName)
        {
            DataRow[] rows = null;
            // Each of the three tables is searched under the old recipe name, and every matching
            // row is given the new name.
            rows = GetSamplerSchemeParameters(oldTestRecipeName, "*", TestRecipe.SampleType.Percentage);
            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    r["RecipeName"] = newTestRecipeName;
                }
            }

            rows = GetSamplerSchemeParameters(oldTestRecipeName, "*", TestRecipe.SampleType.TotalPercentage);
            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    r["RecipeName"] = newTestRecipeName;
                }
            }

            rows = GetSamplerSchemeParameters(oldTestRecipeName, "*", TestRecipe.SampleType.Quality);
            if (rows != null)
            {
                foreach (DataRow r in rows)
                {
                    r["RecipeName"] = newTestRecipeName;
                }
            }
        }

        /// <summary>
        /// Collects the distinct scheme block names of one recipe across all three sampler tables.
        /// Only the keys carry data, and every value is null.
        /// </summary>
        public Dictionary<string, string> GetSamplerSchemeNames(string testRecipeName)
        {
            Dictionary<string, string> samplerSchemeNames = new Dictionary<string, string>();

            string filterExpression = string.Format("RecipeName='{0}'", testRecipeName);

            DataRow[] rows;
            rows = SamplerPercentageTable.Select(filterExpression, "");
            foreach (DataRow r in rows)
            {
                // The first table is added without a check, so a block name repeated within the
                // Percentage table for one recipe makes Add throw.
                samplerSchemeNames.Add(r["BlockName"].ToString(), null);
            }

            rows = SamplerTotalPercentageTable.Select(filterExpression, "");
            foreach (DataRow r in rows)
            {
                // Names already taken from an earlier table are skipped, so a scheme in two tables
                // appears once.
                if (!samplerSchemeNames.ContainsKey(r["BlockName"].ToString()))
                {
                    samplerSchemeNames.Add(r["BlockName"].ToString(), null);
                }
            }

            rows = SamplerQualityTable.Select(filterExpression, "");
            foreach (DataRow r in rows)
            {
                if (!samplerSchemeNames.ContainsKey(r["BlockName"].ToString()))
                {
                    samplerSchemeNames.Add(r["BlockName"].ToString(), null);
                }
            }

            return samplerSchemeNames;
        }

        // get test id given test name
        int GetTestId(string testName)
        {
            // An unknown name gives null, which Convert.ToInt32 turns into 0. An empty id string
            // throws FormatException.
            return Convert.ToInt32(GetTestHeaderParameter(testName, -1, "testId"));
        }

        // rename a test
        public void RenameTest(string currentTestName, string newTestName)
       {
            DataRow testRow = GetTest(currentTestName);
            if (testRow != null)
            {
                // Sequence and parameter rows refer to the test by id, so a rename needs no other
                // change.
                testRow["testName"] = newTestName;
            }
        }

        // deletes a test from the database
        public void DeleteTest(string testName)
        {
            DataRow testRow = GetTest(testName);
            if (testRow != null)
            {
                // Only the test row is marked deleted; sequence and parameter rows with its id are
                // left as they are.
                testRow.Delete();
            }
        }

        // adds a test to the database
        public void AddTest(string testName, string testFunction, string testRevision)
        {
            try
            {
                DataRow r = TestDataTable.NewRow();
                // -1 is only a placeholder; the reload below replaces this row with what the
                // database stores.
                r["testId"] = -1;
                r["testName"] = testName;
                r["testFunctionName"] = testFunction;
                r["description"] = "*";
                r["testRevision"] = testRevision;
                r["TESTFUNCTOEXECBEFORETEST"] = "";
                r["TESTFUNCTOEXECAFTERTESTPASS"] = "";
                r["TESTFUNCTOEXECAFTERTESTFAIL"] = "";
                r["TESTFUNCTOEXECAFTERTESTALWAYS"] = "";
                // New tests start enabled, stopping on failure, with one attempt and one required
                // pass.
                r["testStopOnFail"] = true;
                r["testDoTest"] = true;
                r["testDebugLevel"] = 0;
                r["testAttempts"] = 1;
                r["testRequiredPasses"] = 1;
                r["testVoltage"] = 0;
                r["testEmulate"] = false;
                r["testBitMap"] = "";
                r["testCodeId"] = "*";
                r["testFunctionDllPath"] = "";
                r["testAlarmDrivername"] = "";
                r["testAlarmOnFail"] = false;
                r["testAlarmOnLimit"] = false;
                r["testAlarmWarningLimit"] = 0;
                r["testFolder"] = "";
                TestDataTable.Rows.Add(r);

                // Writes every pending change in the test table at once, including earlier renames
                // and deletions, not just the new row. The reload that follows replaces
                // TestDataTable and TestAdapter, so rows taken from the old table no longer belong
                // to the current one.
                TestAdapter.Update(TestDataTable);

                // re-load the DataTable
                LoadDataTable("testDataTable", out TestDataTable, out TestAdapter);
            }
            catch (OleDbException e)
            {
                // Only OleDbException is caught. It is shown and swallowed, and the unsaved row
                // stays in the table. Other exceptions go to the caller.
                DisplayErrorMessage(e.Message);
            }
        }

        // get all tests in the recipe
        public void GetTestRecipeSequences(TestRecipe testRecipe)
        {
            // Recipes not found, or still carrying the -1 id, leave testRecipe unchanged.
            int testRecipeId = GetTestRecipeId(testRecipe.Name);
            if (testRecipeId >= 0)
            {
                // Called before any row is added, so the rows below go into that table.
                testRecipe.InitializeTestSequenceTable();

                // Sorted by sequenceNumber ascending, so the steps come out in step order whatever
                // order they are stored in.
                DataRow[] rows = TestSequenceDataTable.Select(string.Format("testRecipeId = {0}", testRecipeId),
                                                              "sequenceNumber ASC");
                foreach (DataRow testSeqRow in rows)
                {
                    // get test parameters and add to new row
                    int testId = Convert.ToInt32(testSeqRow["testId"]);
                    DataRow r = testRecipe.TestSequences.NewRow();
                    r["Step"] = testSeqRow["sequenceNumber"];
                    // A null name makes each header lookup go by id, and each lookup resets the
                    // test table's primary key to testId.
                    r["TestName"] = GetTestHeaderParameter(null, testId, "testName");
                    r["OnPassGoto"] = testSeqRow["gotoTestSequenceNumberOnPass"].ToString();
                    r["OnFailGoto"] = testSeqRow["gotoTestSequenceNumberOnFail"].ToString();
                    r["FailRecycles"] = testSeqRow["onFailRecycleCount"].ToString();
                    r["OnNotSampleGoto"] = testSeqRow["gotoTestSequenceNumberOnSample"].ToString();
                    r["SamplerScheme"] = testSeqRow["samplerEquipmentToUse"].ToString();
                    // Boolean columns come back as the strings "True" or "False" through ToString.
                    r["StopOnFail"] = GetTestHeaderParameter(null, testId, "testStopOnFail");
                    r["DoTest"] = GetTestHeaderParameter(null, testId, "testDoTest");
                    // Gives the comma-separated list of bypassed sites built from the test's
                    // DO_TEST parameter rows.
                    r["SiteBypass"] = TestSiteBypassParametersToList(null, testId);
                    r["Attempts"] = GetTestHeaderParameter(null, testId, "testAttempts");
                    r["PassesRequired"] = GetTestHeaderParameter(null, testId, "testRequiredPasses");
                    r["FunctionDoBefore"] = GetTestHeaderParameter(null, testId, "TESTFUNCTOEXECBEFORETEST");
                    r["FunctionDoAfter"] = GetTestHeaderParameter(null, testId, "TESTFUNCTOEXECAFTERTESTALWAYS");
                    r["FunctionDoAfterPass"] = GetTestHeaderParameter(null, testId, "TESTFUNCTOEXECAFTERTESTPASS");
                    r["FunctionDoAfterFail"] = GetTestHeaderParameter(null, testId, "TESTFUNCTOEXECAFTERTESTFAIL");
                    r["TestFunction"] = GetTestHeaderParameter(null, testId, "testFunctionName");
                    testRecipe.TestSequences.Rows.Add(r);
                }

                // Called only after every step row has been added.
                testRecipe.GetOnGotoIndexTestNames();
                testRecipe.FindAsyncTestLocations();
            }
        }

        // delete test sequence
        public void DeleteTestSequenceTable(TestRecipe testRecipe)
        {
            int testRecipeId = GetTestRecipeId(testRecipe.Name);
            if (testRecipeId >= 0)
            {
                // Selects every sequence row of the recipe by id; an unknown recipe deletes
                // nothing.
                DataRow[] rows = TestSequenceDataTable.Select(string.Format("testRecipeId = {0}", testRecipeId));

                foreach (DataRow testSeqRow in rows)
                {
                    // Marked deleted here and removed from the database on the next save.
                    testSeqRow.Delete();
                }
            }
        }

        // get all test recipe names that contain the test
        public List<string> GetAllTestRecipesContainingTest(string testName)
        {
            List<string> testRecipes = new List<string>();
            // Null when no test has this name, and the list is then empty.
            string testId = GetTestHeaderParameter(testName, -1, "testId");
            if (testId != null)
            {
                // One entry per sequence row, so a recipe that uses the test in two steps is
                // listed twice.
                DataRow[] rows = TestSequenceDataTable.Select(string.Format("testId = {0}", testId));
                foreach (DataRow r in rows)
                {
                    int recipeId = Convert.ToInt32(r["testRecipeId"]);
                    // Sequence rows whose recipe id has no recipe row give null and are skipped.
                    string recipeName = GetTestRecipeName(recipeId);
                    if (recipeName != null)
                    {
                        testRecipes.Add(recipeName);
                    }
                }
            }

            return testRecipes;
        }

        // switch out one test name for another in all test recipe
        public int SwitchTestInAllTestRecipes(string oldTestName, string newTestName)
        {
            int numTestsSwitched = 0;

            // get the test id
            string oldTestId = GetTestHeaderParameter(oldTestName, -1, "testId");
            string newTestId = GetTestHeaderParameter(newTestName, -1, "testId");

            // Both tests must exist, otherwise nothing is switched and 0 is returned.
            if (!string.IsNullOrEmpty(oldTestId) && !string.IsNullOrEmpty(newTestId))
            {
                int newId = Convert.ToInt32(newTestId);
                DataRow[] rows = TestSequenceDataTable.Select(string.Format("testId = {0}", oldTestId));
                foreach (DataRow r in rows)
                {
                    // The count is sequence rows, not recipes. The old test used in three steps
                    // across two recipes gives 3.
                    r["testId"] = newId;
                    numTestsSwitched++;
                }
            }
            return numTestsSwitched;
        }

        // compact and repair the database
        public bool CompactAndRepair()
        {
            throw new Exception("not implemented");
        }

        /// <summary>
        /// Shows a modal error box that blocks the calling thread until the user closes it.
        /// </summary>
        void DisplayErrorMessage(string errorMessage)
        {
            MessageBox.Show(errorMessage, "Test Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
