using Pritatro.DraleBex.Conversions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// A test recipe is a set of test sequences, where each test has pretty much all of the test configuration defined
    /// in some way.  The recipe requires a test parameter object for each test and can easily be edited and managed
    /// through a GUI.
    /// </summary>
    public class TestRecipe : ICloneable
    {
        public enum SampleType
        {
            Percentage = 0,
            Quality = 1,
            TotalPercentage = 2
        }

        private string _name;
        private string _description;
        private string _product;
        private string _modelVersion;
        private string _process;
        private string _options;
        private string _version;
        private DataRow HeaderDataSource;
        public DataTable TestSequences;
        public bool IsModified = false;
        public Dictionary<SampleType, DataRow[]> SamplerDataTransport;
        private Dictionary<int, AsyncTestInfo> AsyncTests;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (!String.IsNullOrEmpty(_name))
                {
                    IsModified = true;
                }

                _name = value;
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (!String.IsNullOrEmpty(_description))
                {
                    IsModified = true;
                }

                _description = value;
            }
        }
        public string Product
        {
            get
            {
                return _product;
            }
            set
            {
                if (!String.IsNullOrEmpty(_product))
                {
                    IsModified = true;
                }

                _product = value;
            }
        }
        public string ModelVersion
        {
            get
            {
                return _modelVersion;
            }
            set
            {
                if (!String.IsNullOrEmpty(_modelVersion))
                {
                    IsModified = true;
                }

                _modelVersion = value;
            }
        }
        public string Process
        {
            get
            {
                return _process;
            }
            set
            {
                if (!String.IsNullOrEmpty(_process))
                {
                    IsModified = true;
                }

                _process = value;
            }
        }
        public string Options
        {
            get
            {
                return _options;
            }
            set
            {
                if (!String.IsNullOrEmpty(_options))
                {
                    IsModified = true;
                }

                _options = value;
            }
        }
        public string Version
        {
            get
            {
                return _version;
            }
            private set
            {
                if (!String.IsNullOrEmpty(_version))
                {
                    IsModified = true;
                }

                _version = value;
            }
        }

        /// <summary>
        /// Constructor For Test Recipe
        /// Reads the recipe header from the given data row.
        /// </summary>
        public TestRecipe(DataRow row)
        {
            HeaderDataSource = row;
            UpdateHeaderFromDataSource();

            IsModified = false;
        }

        public void InitializeTestSequenceTable()
        {
            TestSequences = new DataTable("TestSequences");
            TestSequences.Columns.Add("Step", typeof(int));
            TestSequences.Columns.Add("TestName", typeof(string));
            TestSequences.Columns.Add("OnPassGoto", typeof(string));
            TestSequences.Columns.Add("OnPassGotoTestName", typeof(string));
            TestSequences.Columns.Add("OnFailGoto", typeof(string));
            TestSequences.Columns.Add("OnFailGotoTestName", typeof(string));
            TestSequences.Columns.Add("FailRecycles", typeof(string));
            TestSequences.Columns.Add("OnNotSampleGoto", typeof(string));
            TestSequences.Columns.Add("OnNotSampleGotoTestName", typeof(string));
            TestSequences.Columns.Add("SamplerScheme", typeof(string));
            TestSequences.Columns.Add("StopOnFail", typeof(bool));
            TestSequences.Columns.Add("DoTest", typeof(bool));
            TestSequences.Columns.Add("SiteBypass", typeof(string));
            TestSequences.Columns.Add("Attempts", typeof(int));
            TestSequences.Columns.Add("PassesRequired", typeof(int));
            TestSequences.Columns.Add("FunctionDoBefore", typeof(string));
            TestSequences.Columns.Add("FunctionDoAfter", typeof(string));
            TestSequences.Columns.Add("FunctionDoAfterPass", typeof(string));
            TestSequences.Columns.Add("FunctionDoAfterFail", typeof(string));
            TestSequences.Columns.Add("TestFunction", typeof(string));

            TestSequences.DefaultView.Sort = "Step ASC";
        }

        private void UpdateHeaderFromDataSource()
        {
            Name = HeaderDataSource["testRecipeName"].ToString();
            Description = HeaderDataSource["description"].ToString();
            Product = HeaderDataSource["testRecipeProduct"].ToString();
            ModelVersion = HeaderDataSource["testRecipeHardwareRevision"].ToString();
            Process = HeaderDataSource["testRecipeProcess"].ToString();
            Options = HeaderDataSource["testRecipeOptions"].ToString();
            Version = HeaderDataSource["testRecipeRevision"].ToString();
        }

        public void UpdateHeader()
        {
            HeaderDataSource["testRecipeName"] = Name;
            HeaderDataSource["description"] = Description;
            HeaderDataSource["testRecipeProduct"] = Product;
            HeaderDataSource["testRecipeHardwareRevision"] = ModelVersion;
            HeaderDataSource["testRecipeProcess"] = Process;
            HeaderDataSource["testRecipeOptions"] = Options;
            HeaderDataSource["testRecipeRevision"] = Version;
        }

        /// <summary>
        /// Inserts new test sequences into the test recipe's test sequence table
        /// and updates all OnGoto indexes.  If a really large number of sequences are to be added, 
        /// this operation may take some time.
        /// </summary>
        /// <param name="insertAtIndex">Starting index where the sequences are to be inserted.</param>
        /// <param name="totalSequencesToAdd">Total number of sequences to be added.</param>
        /// <param name="testSequencesToAdd">A list of other test sequences to be copied.  Use null to
        /// generate new default sequences.</param>
        public string AddTestSequences(int insertAtIndex, int totalSequencesToAdd, List<List<string>> testSequencesToAdd)
        {
            string locationsWithError = string.Empty;
            
            Dictionary<int, string> onFailDictionaryIndexNames = new Dictionary<int, string>();
            Dictionary<int, string> onPassDictionaryIndexNames = new Dictionary<int, string>();
            Dictionary<int, string> onNotSamplecDictionaryIndexNames = new Dictionary<int, string>();

            // When a whole recipe starting at step 0 is pasted into an empty table, the on goto
            // indexes are already consistent, so they are only verified instead of repaired by name.
            bool repairOnGotoIndexes = true;
            // Each condition in this chain is required before the next one can be read: the table
            // must be empty, a list must be given, it must be non-empty, and only then is the
            // first cell of the first row compared with "0".
            if (TestSequences.Rows.Count == 0)
                if (testSequencesToAdd != null)
                    if (testSequencesToAdd.Count > 0)
                        if (testSequencesToAdd[0][0] == "0")
                            repairOnGotoIndexes = false;
                      
            // Shift other test sequences down to make room for the new test sequences being inserted.
            ShiftTestSequencesDown(insertAtIndex, totalSequencesToAdd);

            // Add each new test sequence and set the OnGoto indexes for the new sequences as well.
            for (int i = 0; i < totalSequencesToAdd; i++)
            {
                DataRow testSequence = TestSequences.NewRow();

                // Step numbers of new rows are assigned directly from their insert position, so
                // they line up with row indexes only because the shift above has already moved the
                // later rows.
                testSequence["Step"] = insertAtIndex + i;
                if (testSequencesToAdd == null)
                {
                    SetTestSequenceDefaultValues(testSequence);
                }
                else
                {
                    // Incoming rows are positional lists in table column order: 0 Step, 1
                    // TestName, 2 and 3 the pass jump and its name, 4 and 5 the fail jump and its
                    // name, 6 FailRecycles, 7 and 8 the not-sampled jump and its name, 9
                    // SamplerScheme, and so on through 19 TestFunction. Every list needs at least
                    // 20 entries.
                    string onPassGotoTestName = testSequencesToAdd[i][3];
                    string onFailGotoTestName = testSequencesToAdd[i][5];
                    string onNotSampleGotoTestName = testSequencesToAdd[i][8];

                    testSequence["TestName"] = testSequencesToAdd[i][1];
                    testSequence["OnPassGoto"] = testSequencesToAdd[i][2];
                    testSequence["OnPassGotoTestName"] = onPassGotoTestName;
                    testSequence["OnFailGoto"] = testSequencesToAdd[i][4];
                    testSequence["OnFailGotoTestName"] = onFailGotoTestName;
                    testSequence["FailRecycles"] = testSequencesToAdd[i][6];
                    testSequence["OnNotSampleGoto"] = testSequencesToAdd[i][7];
                    testSequence["OnNotSampleGotoTestName"] = onNotSampleGotoTestName;
                    testSequence["SamplerScheme"] = testSequencesToAdd[i][9];
                    testSequence["StopOnFail"] = testSequencesToAdd[i][10];
                    testSequence["DoTest"] = testSequencesToAdd[i][11];
                    testSequence["SiteBypass"] = testSequencesToAdd[i][12];
                    testSequence["Attempts"] = testSequencesToAdd[i][13];
                    testSequence["PassesRequired"] = testSequencesToAdd[i][14];
                    testSequence["FunctionDoBefore"] = testSequencesToAdd[i][15];
                    testSequence["FunctionDoAfter"] = testSequencesToAdd[i][16];
                    testSequence["FunctionDoAfterPass"] = testSequencesToAdd[i][17];
                    testSequence["FunctionDoAfterFail"] = testSequencesToAdd[i][18];
                    testSequence["TestFunction"] = testSequencesToAdd[i][19];
                    // Only jumps that carry a test name are remembered for repair. Jumps with an
                    // empty name keep whatever index was pasted.
                    if (!String.IsNullOrEmpty(onPassGotoTestName))
                        onPassDictionaryIndexNames.Add(insertAtIndex + i, onPassGotoTestName);
                    if (!String.IsNullOrEmpty(onFailGotoTestName))
                        onFailDictionaryIndexNames.Add(insertAtIndex + i, onFailGotoTestName);
                    if (!String.IsNullOrEmpty(onNotSampleGotoTestName))
                        onNotSamplecDictionaryIndexNames.Add(insertAtIndex + i, onNotSampleGotoTestName);
                }
                TestSequences.Rows.InsertAt(testSequence, insertAtIndex + i);
            }

            // Repair OnGoto test indexes after inserting new test sequences to be consistent with the shifting test indexes.
            if (repairOnGotoIndexes)
            {
                string errorMessage = RepairOnGotoTestIndexes(onPassDictionaryIndexNames, "OnPassGoto");
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    locationsWithError = String.Format("{0}\r\n\r\n{1}", locationsWithError, errorMessage);
                }

                errorMessage = RepairOnGotoTestIndexes(onFailDictionaryIndexNames, "OnFailGoto");
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    locationsWithError = String.Format("{0}\r\n\r\n{1}", locationsWithError, errorMessage);
                }

                errorMessage = RepairOnGotoTestIndexes(onNotSamplecDictionaryIndexNames, "OnNotSampleGoto");
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    locationsWithError = String.Format("{0}\r\n\r\n{1}", locationsWithError, errorMessage);
                }
            }
            else
            {
                locationsWithError = VerifyAllOnGotoTestIndexes();
            }
       
            // Commits the inserted rows and shifted values so that later comparisons and grid
            // bindings see them as unchanged rows.
            TestSequences.AcceptChanges();

            IsModified = true;

            // Async start/wait pairing is keyed by step number, so it has to be rebuilt after
            // every insert.
            FindAsyncTestLocations();

            if (!String.IsNullOrEmpty(locationsWithError))
            {
                locationsWithError = String.Format("Please resolve the following on goto test index errors:{0}", locationsWithError);
            }

            return locationsWithError;

        } // method AddTestSequences

        /// <summary>
        /// For each row index to name entry, points the named jump column at the first row whose
        /// TestName equals the name. When no row has that name, the error text replaces the jump's
        /// test name cell. That "index of" text is what VerifyOnGotoTestIndex later recognises as
        /// an existing error.
        /// </summary>
        private string RepairOnGotoTestIndexes(Dictionary<int, string> onGotoTestNames, string onGotoTestIndexColumn)
        {
            string errorMessages = String.Empty;
            string onGotoTestNameColumn = onGotoTestIndexColumn + "TestName";

            foreach (KeyValuePair<int, string> entry in onGotoTestNames)
            {
                // select on goto test indexes
                DataRow[] testSequencesToRepair = TestSequences.Select(String.Format("TestName='{0}'", entry.Value.Replace("'", "''")));
                if (testSequencesToRepair.Length > 0)
                {
                    // Row lookup by entry.Key relies on Step equalling the row index, which
                    // AddTestSequences sets for every inserted row.
                    TestSequences.Rows[entry.Key][onGotoTestIndexColumn] = testSequencesToRepair[0]["Step"];
                }
                else
                {
                    string errorMessage = String.Format("{0} index of [{1}] with test name of '{2}' cannot be found in recipe.", onGotoTestIndexColumn, TestSequences.Rows[entry.Key][onGotoTestIndexColumn], entry.Value);

                    TestSequences.Rows[entry.Key][onGotoTestNameColumn] = errorMessage;

                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        errorMessages = String.Format("{0}\r\n\r\nTest step [{1}]: {2}", errorMessages, entry.Key, errorMessage);
                    }
                }
            }

            return errorMessages;

        }

        public string VerifyAllOnGotoTestIndexes()
        {
            List<string> locationOfError = null;
            return VerifyAllOnGotoTestIndexes(out locationOfError);
        }

        /// <summary>
        /// Renumbers Step to match row order first, then checks every row's three jumps. Only the
        /// first failing row sets locationOfError, and within that row the pass column is preferred
        /// over fail, then not-sampled.
        /// </summary>
        public string VerifyAllOnGotoTestIndexes(out List<string> locationOfError)
        {
            string errorMessage = String.Empty;
            locationOfError = null;

            VerifyAndRepairStepIndexes();

            foreach (DataRow row in TestSequences.Rows)
            {
                string incorrectIndexesForRow = VerifyOnGotoTestIndex(row);
                if (!String.IsNullOrEmpty(incorrectIndexesForRow))
                {
                    errorMessage = String.Format("{0}\r\n\r\n{1}", errorMessage, incorrectIndexesForRow);

                    if (locationOfError == null)
                    {
                        string columnWithError = null;
                        // The column is picked by searching the combined message for the jump
                        // column name. A test name that happens to contain one of these column
                        // names can also steer the choice.
                        if (incorrectIndexesForRow.Contains("OnPassGoto"))
                        {
                            columnWithError = "OnPassGotoTestName";
                        }
                        else if (incorrectIndexesForRow.Contains("OnFailGoto"))
                        {
                            columnWithError = "OnFailGotoTestName";
                        }
                        else if (incorrectIndexesForRow.Contains("OnNotSampleGoto"))
                        {
                            columnWithError = "OnNotSampleGotoTestName";
                        }

                        locationOfError = SetLocationOfError(row["Step"].ToString(), columnWithError);
                    }
                }
            }

            return errorMessage;

        }

        public string VerifyOnGotoTestIndex(DataRow row)
        {
            string errorMessage = String.Empty;
            string passErrorMessage = String.Empty;
            string failErrorMessage = String.Empty;
            string notSampleErrorMessage = String.Empty;

            passErrorMessage = VerifyOnGotoTestIndex("OnPassGoto", row);
            failErrorMessage = VerifyOnGotoTestIndex("OnFailGoto", row);
            notSampleErrorMessage = VerifyOnGotoTestIndex("OnNotSampleGoto", row);

            if (!String.IsNullOrEmpty(passErrorMessage))
            {
                errorMessage = String.Format("{0}\r\nTest step [{1}]: {2}", errorMessage, row["Step"], passErrorMessage);
            }
            if (!String.IsNullOrEmpty(failErrorMessage))
            {
                errorMessage = String.Format("{0}\r\nTest step [{1}]: {2}", errorMessage, row["Step"], failErrorMessage);
            }
            if (!String.IsNullOrEmpty(notSampleErrorMessage))
            {
                errorMessage = String.Format("{0}\r\nTest step [{1}]: {2}", errorMessage, row["Step"], notSampleErrorMessage);
            }

            return errorMessage;
        }

        /// <summary>
        /// Negative jump indexes mean "no jump" and are not checked. Otherwise the jump's test name
        /// cell must equal the TestName of the row it points at. On a mismatch the error text is
        /// written into that name cell, so running the check again returns the same error until the
        /// cell is re-edited.
        /// </summary>
        public string VerifyOnGotoTestIndex(string onGotoTestIndexColumn, DataRow row)
        {
            // verify each onGoto index and that each test name associated to each onGoto index 
            // matches the exisitng test name at the index
            string errorMessage = String.Empty;
            // Convert.ToInt32 throws on an empty or non-numeric cell, so every jump column must
            // hold a number, with -1 for none.
            int onGotoTestIndex = Convert.ToInt32(row[onGotoTestIndexColumn]);
            if (onGotoTestIndex >= 0)
            {
                // first check if error message is already in test name
                if (row[onGotoTestIndexColumn + "TestName"] != null && row[onGotoTestIndexColumn + "TestName"].ToString().Contains("index of"))
                {
                    errorMessage = row[onGotoTestIndexColumn + "TestName"].ToString();
                }
                else
                {
                    // validate if test name at onGotoIndex matches test step name
                    string onGotoTestName = row[onGotoTestIndexColumn + "TestName"].ToString();
                    if (onGotoTestIndex < TestSequences.Rows.Count)
                    {
                        if (TestSequences.Rows[onGotoTestIndex]["TestName"].ToString() != onGotoTestName)
                        {
                            errorMessage = String.Format("{0} index of [{1}] with test name of '{2}' does not match true test name at this index.", onGotoTestIndexColumn, onGotoTestIndex, onGotoTestName);
                        }
                    }
                    else
                    {
                        errorMessage = String.Format("{0} index of [{1}] with test name of '{2}' cannot be found in recipe.", onGotoTestIndexColumn, onGotoTestIndex, onGotoTestName);
                    }

                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        row[onGotoTestIndexColumn + "TestName"] = errorMessage;
                    }
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Verifies that the Step columns of all = matches its actual row index, since it is possible that the step column can get
        /// out of sync with the actual row index if a bug exists somewhere.  If the step column doesn't match its row index, it gets 
        /// reassigned with the correct value.
        /// </summary>
        public List<string> VerifyAndRepairStepIndexes()
        {
            List<string> changed = null;
            for (int rowIndex = 0; rowIndex < TestSequences.Rows.Count; rowIndex++)
            {
                DataRow testSequence = TestSequences.Rows[rowIndex];

                int stepIndex = Convert.ToInt32(testSequence["Step"]);
                if (stepIndex != rowIndex)
                {
                    testSequence["Step"] = rowIndex;
                    IsModified = true;

                    if (changed == null)
                    {
                        changed = new List<string>();
                    }

                    changed.Add(String.Format("Step {0} changed to {1}", stepIndex, rowIndex));
                }
            }

            return changed;
        }



        /// <summary>
        /// For all tests in the test recipe make sure the FailRecycles, Stop On Fail and OnFailGoto
        /// setups are consistent.  If FailRecycles = 0, then set the OnFailGoto to -1 since the
        /// test will not cycle on fail.
        /// 
        /// This method is generally called when the recipe is loaded.  It returns a list of changed
        /// test jump points from the loaded file.
        /// </summary>
        public List<string> RepairAllFailRecyclesAndOnFailGotoIndexes()
        {
            // The behavior of the test recipe is left up to the operator as far as how FailRecycles, 
            // StopOnFail, and OnFailGoto are configured.  No checking is performed when the user changes these
            // values using the GUI.  There is no automatic updating of these values.  
            //
            // This method is designed to be called only when the recipe is loaded from a file and it attempts
            // to make sure that all tests are configured correctly.
            // 
            // If the FailRecycles = 0, then OnFailGoto should be set to -1 since the test will not retry on fail at all.
            // If the FailRecycles > 0 and OnFailGoto is not > -1, set OnFailGoto = the test step index, since 
            // the test will not retry on fail.  This is the default behavior for new test recipes through the GUI.
            // If the session runs a test with fail recycles > 1 AND OnFailGoto with a value > -1 AND the 
            // test times out before all of them are attempted, deep error diags will be performed in the producation 
            // version of the session manager.  Also, the gui will respond with a notice of changes box.  This is why
            // FailRecycles should generally be set to 2 if cycling on fail is desired.  Perhaps the QA checklist or
            // test recipe checker should perform a check.

            List<string> changed = null;
            if (TestSequences != null)
            {
                // set FailRecycles
                foreach (DataRow testSequence in TestSequences.Rows)
                {
                    string changedMessage = null;

                    int failRecycles = -1;
                    int onFailGoto = -1;
                    int stepIndex = -1;

                    object cellValue = testSequence["FailRecycles"];
                    if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                    {
                        failRecycles = Convert.ToInt32(cellValue);
                    }

                    cellValue = testSequence["OnFailGoto"];
                    if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                    {
                        onFailGoto = Convert.ToInt32(cellValue);
                    }

                    cellValue = testSequence["Step"];
                    if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                    {
                        stepIndex = Convert.ToInt32(cellValue);
                    }

                    // set value if FailRecycles is not found or is negative
                    if (failRecycles < 0)
                    {
                        if (onFailGoto < 0)
                        {
                            testSequence["FailRecycles"] = "0";
                        }
                        else
                        {
                            testSequence["FailRecycles"] = "2";
                        }

                        IsModified = true;

                        if (changed == null)
                        {
                            changed = new List<string>();
                        }

                        changedMessage = String.Format("Step {0} FailRecycles changed from {1} to {2}", stepIndex, failRecycles, testSequence["FailRecycles"]);

                        changed.Add(changedMessage);
                    }

                    // If the FailRecycles > 0 and OnFailGoto is not > -1, set OnFailGoto = the test step index, since 
                    // the test will not retry on fail without it.
                    if (failRecycles > 0 && onFailGoto < 0)
                    {
                        // A self jump makes the failed step itself the retry target. Its name is
                        // copied too, so the jump still passes VerifyOnGotoTestIndex.
                        testSequence["OnFailGoto"] = stepIndex;
                        testSequence["OnFailGotoTestName"] = testSequence["TestName"];
                        IsModified = true;

                        if (changed == null)
                        {
                            changed = new List<string>();
                        }

                        if (String.IsNullOrEmpty(changedMessage))
                        {
                            changedMessage = String.Format("Step {0} OnFailGoto changed from {1} to {2}", stepIndex, onFailGoto, testSequence["OnFailGoto"]);
                        }
                        else
                        {
                            changedMessage = String.Format("{0}; OnFailGoto changed from {1} to {2}", changedMessage, onFailGoto, testSequence["OnFailGoto"]);
                        }

                        // When more than one rule fires for a row, the list gets a line for each
                        // rule, and the later line repeats the earlier text with the new change
                        // appended.
                        changed.Add(changedMessage);
                    }

                    // set 1 to a higher number - 1 is equivalent to 0 but should not be put in test recipe
                    if (failRecycles == 1)
                    {
                        testSequence["FailRecycles"] = "2";
                        IsModified = true;

                        if (changed == null)
                        {
                            changed = new List<string>();
                        }

                        if (String.IsNullOrEmpty(changedMessage))
                        {
                            changedMessage = String.Format("Step {0} FailRecycles changed from {1} to {2}", stepIndex, failRecycles, testSequence["FailRecycles"]);
                        }
                        else
                        {
                            changedMessage = String.Format("{0}; FailRecycles changed from {1} to {2}", changedMessage, failRecycles, testSequence["FailRecycles"]);
                        }

                        changed.Add(changedMessage);
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Checks the test recipe object to ensure it can be saved by verifying the on goto indexes are correct,
        /// verifying each sampler scheme the test recipe table sequence references exist in the test recipe table,
        /// verifying that all FailRecycles/OnFailGoto are not set to an invalid value,
        /// and validating that async start and wait for completion tests are named and paired correctly.
        /// </summary>
        /// <param name="samplerSchemesInRecipeTable">The sampler schemes defined in the test recipe sampler table.</param>
        /// <param name="throwExceptionIfNotValid">Throw an exception if any error is found.</param>
        /// <param name="locationOfError">The recipe name, step and column of the first error found.</param>
        /// <returns>All error messages, or an empty string if the recipe is valid.</returns>
        public string IsValidToSave(Dictionary<string, string> samplerSchemesInRecipeTable, bool throwExceptionIfNotValid, out List<string> locationOfError)
        {
            string errormessage = this.VerifyAllOnGotoTestIndexes(out locationOfError);

            foreach (DataRow row in this.TestSequences.Rows)
            {
                string errorMessageRow = null;
                object cellValue = row["TestName"];
                if (cellValue == null || String.IsNullOrEmpty(cellValue.ToString()))
                {
                    errormessage = String.Format("{0}\r\n\r\nTest step [{1}] is blank.", errormessage, row["Step"]);

                    if (locationOfError == null)
                    {
                        locationOfError = this.SetLocationOfError(row["Step"].ToString(), "TestName");
                    }
                }
                else
                {
                    errorMessageRow = cellValue.ToString();
                }

                string testFunction = null;
                cellValue = row["TestFunction"];
                if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                {
                    testFunction = cellValue.ToString();
                    // errorMessageRow is null when TestName is blank; that row is reported as
                    // blank above, so the async name checks pass over it.
                    if (testFunction.Equals(AsyncTestInfo.ASYNC_TEST_START_FUNCTION) && errorMessageRow != null &&
                        !errorMessageRow.EndsWith(AsyncTestInfo.ASYNC_TEST_START_TEST_NAME_SUFFIX))
                    {
                        errormessage = String.Format("{0}\r\n\r\nTest step [{1}] test name of '{2}' is not in the correct format for an async start test; the test name must end in suffix '{3}'.",
                            errormessage, row["Step"], errorMessageRow, AsyncTestInfo.ASYNC_TEST_START_TEST_NAME_SUFFIX);

                        if (locationOfError == null)
                        {
                            locationOfError = SetLocationOfError(row["Step"].ToString(), "TestName");
                        }
                    }
                    else if (testFunction.Equals(AsyncTestInfo.ASYNC_TEST_WAIT_FOR_COMPLETION_FUNCTION) && errorMessageRow != null &&
                        !errorMessageRow.EndsWith(AsyncTestInfo.ASYNC_TEST_WAIT_FOR_COMPLETION_TEST_NAME_SUFFIX))
                    {
                        errormessage = String.Format("{0}\r\n\r\nTest step [{1}] test name of '{2}' is not in the correct format for an async wait for completion test; the test name must end in suffix '{3}'.",
                            errormessage, row["Step"], errorMessageRow, AsyncTestInfo.ASYNC_TEST_WAIT_FOR_COMPLETION_TEST_NAME_SUFFIX);

                        if (locationOfError == null)
                        {
                            locationOfError = SetLocationOfError(row["Step"].ToString(), "TestName");
                        }
                    }
                }

                // check OnFailGoto and FailRecycles values are valid
                int failRecycles = -1;
                int onFailGotoTestIndex = -1;
                int stepIndex = -1;

                cellValue = row["FailRecycles"];
                if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                {
                    failRecycles = Convert.ToInt32(cellValue);
                }

                cellValue = row["OnFailGoto"];
                if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                {
                    onFailGotoTestIndex = Convert.ToInt32(cellValue);
                }

                cellValue = row["Step"];
                if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                {
                    stepIndex = Convert.ToInt32(cellValue);
                }

                // The two FailRecycles checks are exclusive. A positive count without a fail jump
                // is reported as unreachable retries; only otherwise are 1 and negative counts
                // reported as invalid.
                if (failRecycles > 0 && onFailGotoTestIndex < 0)
                {
                    errormessage = String.Format("{0}\r\n\r\nTest step [{1}] FailRecycles is set to {2} to perform on fail retries but no OnFailGoto jump point is defined; as a result, no fail retries will be executed with this configuration.", errormessage, row["Step"], failRecycles);

                    if (locationOfError == null)
                    {
                        locationOfError = SetLocationOfError(row["Step"].ToString(), "OnFailGotoTestName");
                    }
                }
                else if (failRecycles == 1 || failRecycles < 0)
                {
                    errormessage = String.Format("{0}\r\n\r\nTest step [{1}] FailRecycles value of {2} is an invalid value.  Set FailRecycles to 0 if not being used or set to a value > 1 to execute on fail retries until the test attempts reaches this value.", errormessage, row["Step"], failRecycles);

                    if (locationOfError == null)
                    {
                        locationOfError = SetLocationOfError(row["Step"].ToString(), "FailRecycles");
                    }
                }

                cellValue = row["SamplerScheme"];
                if (cellValue != null && !String.IsNullOrEmpty(cellValue.ToString()))
                {
                    string samplerScheme = cellValue.ToString();
                    if (!samplerSchemesInRecipeTable.ContainsKey(samplerScheme))
                    {
                        errormessage = String.Format("{0}\r\n\r\nTest step [{1}] sampler scheme '{2}' does not exist in test recipe sampler table.", errormessage, row["Step"], samplerScheme);

                        if (locationOfError == null)
                        {
                            locationOfError = SetLocationOfError(row["Step"].ToString(), "SamplerScheme");
                        }
                    }
                }
            }

            // Pairing comes from the last FindAsyncTestLocations call, so inserts and deletes that
            // rebuild it must have run before this check.
            if (AsyncTests != null)
            {
                foreach (AsyncTestInfo asyncTest in AsyncTests.Values)
                {
                    // A pair may be stored under both its start and its wait step, so a complete
                    // pair is seen twice and still yields no message. An incomplete one has only
                    // one key and is reported once.
                    if (asyncTest.StartTestIndex < 0)
                    {
                        errormessage = String.Format("{0}\r\n\r\nTest step [{1}] is an async wait for completion test for async test '{2}', but there is no associated async start test '{2}{3}' in this recipe which is required.",
                            errormessage, asyncTest.WaitForCompletionTestIndex, asyncTest.TestName, AsyncTestInfo.ASYNC_TEST_START_TEST_NAME_SUFFIX);

                        if (locationOfError == null)
                        {
                            locationOfError = SetLocationOfError(asyncTest.WaitForCompletionTestIndex.ToString(), "TestName");
                        }
                    }
                    else if (asyncTest.WaitForCompletionTestIndex < 0)
                    {
                        errormessage = String.Format("{0}\r\n\r\nTest step [{1}] is an async start test for async test '{2}', but there is no associated async wait for completion test '{2}{3}' in this recipe which is required.",
                            errormessage, asyncTest.StartTestIndex, asyncTest.TestName, AsyncTestInfo.ASYNC_TEST_WAIT_FOR_COMPLETION_TEST_NAME_SUFFIX);

                        if (locationOfError == null)
                        {
                            locationOfError = SetLocationOfError(asyncTest.StartTestIndex.ToString(), "TestName");
                        }
                    }
                }
            }

            if (throwExceptionIfNotValid && !String.IsNullOrEmpty(errormessage))
            {
                throw new Exception(String.Format("Test recipe '{0}' cannot be saved due to following errors:{1}", Name, errormessage));
            }

            return errormessage;       
        }

        /// <summary>
        /// Element order is fixed: recipe name, step text, column name.
        /// </summary>
        private List<string> SetLocationOfError(string testStepWithError, string columnWithError)
        {
            return new List<string>(3) { Name, testStepWithError, columnWithError };
        }

        /// <summary>
        /// Gets a list of all the sampler schemes being referenced in the test recipe table sequence.
        /// </summary>
        /// <returns>A list of all of the sampler scheme names.</returns>
        public List<string> GetAllSamplerSchemes()
        {
            List<string> allvalues = new List<string>();
            foreach (DataRow row in TestSequences.Rows)
            {
                object objVal = row["SamplerScheme"];
                if (objVal != null && !String.IsNullOrEmpty(objVal.ToString()))
                {
                    allvalues.Add(objVal.ToString());
                }
            }

            return allvalues;
        }

        /// <summary>
        /// Checks if the test sequence table for the test recipe contains the test name.
        /// </summary>
        /// <param name="testName">The test name</param>
        /// <returns></returns>
        public bool ContainsTest(string testName)
        {
            DataRow[] searchrows = TestSequences.Select(String.Format("TestName='{0}'", (testName ?? string.Empty).Replace("'", "''")));
            if (searchrows.Length > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// -1 means "no jump" in each goto column. The empty names keep the row out of jump
        /// verification.
        /// </summary>
        public void SetTestSequenceDefaultValues(DataRow testSeq)
        {
            testSeq["OnPassGoto"] = "-1";
            testSeq["OnPassGotoTestName"] = "";
            testSeq["OnFailGoto"] = "-1";
            testSeq["OnFailGotoTestName"] = "";
            testSeq["FailRecycles"] = "0";
            testSeq["OnNotSampleGoto"] = "-1";
            testSeq["OnNotSampleGotoTestName"] = "";
            testSeq["SamplerScheme"] = "";
            testSeq["StopOnFail"] = true;
            testSeq["DoTest"] = true;
            testSeq["SiteBypass"] = "";
            testSeq["Attempts"] = "1";
            testSeq["PassesRequired"] = "1";
            testSeq["FunctionDoBefore"] = "";
            testSeq["FunctionDoAfter"] = "";
            testSeq["FunctionDoAfterPass"] = "";
            testSeq["FunctionDoAfterFail"] = "";
        }

        /// <summary>
        /// Inserts new test sequences into the test recipe's test sequence table
        /// and updates all OnGoto indexes.
        /// </summary>
        public void AddTestSequences(int insertAtIndex, int totalSequencesToAdd)
        {
            AddTestSequences(insertAtIndex, totalSequencesToAdd, null);
        }

        /// <summary>
        /// Inserts a new test sequence into the test recipe's test sequence
        /// table with the test sequence passed in.
        /// </summary>
        public void AddTestSequence(int insertAtIndex, DataRow testSequenceToAdd)
        {
            List<string> testSequenceValues = new List<string>(testSequenceToAdd.ItemArray.Length);
            for (int i = 0; i < testSequenceToAdd.ItemArray.Length; i++)
            {
                testSequenceValues.Add(testSequenceToAdd.ItemArray[i].ToString());
            }

            List<List<string>> list = new List<List<string>>(1);
            list.Add(testSequenceValues);

            AddTestSequences(insertAtIndex, 1, list);
        }

        /// <summary>
        /// Replaces the test sequence at the specified index with the new test information
        /// </summary>
        /// <param name="step">The test recipe table step/index to edit.</param>
        /// <param name="testName">The new test name to be placed in the test recipe table.</param>
        /// <param name="onPassGoto">Specifies the step/index number to goto on PASS.</param>
        /// <param name="onFailGoto">Specifies the step/index number to goto on FAIL.</param>
        /// <param name="failRecycles">Sets the test recipe number of fail recyles.</param>
        /// <param name="sampleScheme">Allows the sampling scheme to be overridden.</param>
        /// <param name="stopOnFail">Determines if the test recipe should stop when the test fails after the last retry attempt.</param>
        /// <param name="doTest">True/False - whether the test should be performed or not.</param>
        /// <param name="siteBypass">"Some string for UI viewing purposes of which DUT sites to bypass"</param>
        public void UpdateTestSequence(
            int step,
            string testName,
            string onPassGoto,
            string onPassGotoTestName,
            string onFailGoto,
            string onFailGotoTestName,
            string failRecycles,
            string onNotSampleGoto,
            string onNotSampleGotoTestName,
            string sampleScheme,
            string stopOnFail,
            string doTest,
            string siteBypass,
            string attempts,
            string passesRequired,
            string functionDoBefore,
            string functionDoAfter,
            string functionDoAfterPass,
            string functionDoAfterFail,
            string testFunction)
        {

            // Only an upper bound is checked here; a negative step is left to the row indexer.
            if (step < TestSequences.Rows.Count)
            {
                DataRow sequence = TestSequences.Rows[step];
                sequence["TestName"] = testName;
                sequence["OnPassGoto"] = onPassGoto;
                sequence["OnPassGotoTestName"] = onPassGotoTestName;
                sequence["OnFailGoto"] = onFailGoto;
                sequence["OnFailGotoTestName"] = onFailGotoTestName;
                sequence["FailRecycles"] = failRecycles;
                sequence["OnNotSampleGoto"] = onNotSampleGoto;
                sequence["OnNotSampleGotoTestName"] = onNotSampleGotoTestName;
                sequence["SamplerScheme"] = sampleScheme;
                sequence["StopOnFail"] = stopOnFail;
                sequence["DoTest"] = doTest;
                sequence["SiteBypass"] = siteBypass;
                sequence["Attempts"] = attempts;
                sequence["PassesRequired"] = passesRequired;
                sequence["FunctionDoBefore"] = functionDoBefore;
                sequence["FunctionDoAfter"] = functionDoAfter;
                sequence["FunctionDoAfterPass"] = functionDoAfterPass;
                sequence["FunctionDoAfterFail"] = functionDoAfterFail;
                sequence["TestFunction"] = testFunction;

                // Committing here means the row no longer shows as modified in the table;
                // IsModified is not set by this method.
                TestSequences.AcceptChanges();
            }
            else
            {
                throw new ArgumentException(String.Format("Error updating test recipe '{0}' test sequence table '{1}' at step {2}.  Step {2} is outside the number of steps in the test sequence table which is {3}",
                    this.Name, testName, step, this.TestSequences.Rows.Count));
            }
        }

        /// <summary>
        /// Finds all async wait for completion tests and 'async' tests and matches them up so they are easily accessed.  This method
        /// creates the background color for each async test, so it can be displayed differently when the test recipe grid is displayed
        /// in the GUI.  If there is any condition, like the start test is not found before the wait for completion test or the
        /// a start or wait for completion test with a test name that does not have an associated wait or start test, that error will be created
        /// and recorded for the respective test in the AsyncTestInfo object that is generated.  The theory is that if mismatched async tests
        /// are missing before the GUI allows the test recipe to save the recipe, these errors should never be hit.
        /// </summary>
        public void FindAsyncTestLocations()
        {
            Dictionary<string, List<AsyncTestInfo>> tempAsyncTests = new Dictionary<string, List<AsyncTestInfo>>();
            List<AsyncTestInfo> potentialMatchTests = null;
            if (this.AsyncTests != null)
            {
                this.AsyncTests.Clear();
            }

            AsyncTestInfo.ResetNextAvailableBackgroundColor();

            foreach (DataRow row in this.TestSequences.Rows)
            {
                if (row["TestFunction"] != null)
                {
                    string testFunction = row["TestFunction"].ToString();
                    if (testFunction == AsyncTestInfo.ASYNC_TEST_START_FUNCTION)
                    {
                        if (this.AsyncTests == null)
                        {
                            this.AsyncTests = new Dictionary<int, AsyncTestInfo>();
                        }

                        int rowIndex = Convert.ToInt32(row["Step"]);
                        AsyncTestInfo asyncTest = new AsyncTestInfo();
                        asyncTest.TestName = AsyncTestInfo.ParseTestName(row["TestName"].ToString());
                        asyncTest.StartTestIndex = Convert.ToInt32(row["Step"]);
                        asyncTest.BackgroundColor = AsyncTestInfo.NextAvailableBackgroundColor;

                        // Duplicate step keys are skipped so the first entry for a step wins.
                        if (!this.AsyncTests.ContainsKey(rowIndex))
                        {
                            this.AsyncTests.Add(rowIndex, asyncTest);
                        }

                        // keep track of the async start test locations
                        if (!String.IsNullOrEmpty(asyncTest.TestName))
                        {
                            if (!tempAsyncTests.TryGetValue(asyncTest.TestName, out potentialMatchTests))
                            {
                                potentialMatchTests = new List<AsyncTestInfo>();
                                tempAsyncTests.Add(asyncTest.TestName, potentialMatchTests);
                            }

                            potentialMatchTests.Add(asyncTest);
                        }
                    }
                    else if (testFunction == AsyncTestInfo.ASYNC_TEST_WAIT_FOR_COMPLETION_FUNCTION)
                    {
                        AsyncTestInfo asyncTest = null;
                        string testName = AsyncTestInfo.ParseTestName(row["TestName"].ToString());
                        if (!String.IsNullOrEmpty(testName) && tempAsyncTests.TryGetValue(testName, out potentialMatchTests))
                        {
                            // once a match is found, update the potential match test with
                            // the wait test index.
                            foreach (AsyncTestInfo tempAsyncTest in potentialMatchTests)
                            {
                                tempAsyncTest.WaitForCompletionTestIndex = Convert.ToInt32(row["Step"]);
                                if (!this.AsyncTests.ContainsKey(tempAsyncTest.WaitForCompletionTestIndex))
                                {
                                    this.AsyncTests.Add(tempAsyncTest.WaitForCompletionTestIndex, tempAsyncTest);
                                }
                            }
                        }
                        else
                        {
                            if (this.AsyncTests == null)
                            {
                                this.AsyncTests = new Dictionary<int, AsyncTestInfo>();
                            }

                            asyncTest = new AsyncTestInfo();
                            asyncTest.TestName = testName;
                            asyncTest.WaitForCompletionTestIndex = Convert.ToInt32(row["Step"]);
                            asyncTest.BackgroundColor = AsyncTestInfo.NextAvailableBackgroundColor;

                            if (!this.AsyncTests.ContainsKey(asyncTest.WaitForCompletionTestIndex))
                            {
                                this.AsyncTests.Add(asyncTest.WaitForCompletionTestIndex, asyncTest);
                            }
                        }
                    }
                }
            }
        }

        public void GetOnGotoIndexTestNames()
        {
            foreach (DataRow testSequence in this.TestSequences.Rows)
            {
                testSequence["OnPassGotoTestName"] = GetOnGotoIndexTestName(testSequence["OnPassGoto"]);
                testSequence["OnFailGotoTestName"] = GetOnGotoIndexTestName(testSequence["OnFailGoto"]);
                testSequence["OnNotSampleGotoTestName"] = GetOnGotoIndexTestName(testSequence["OnNotSampleGoto"]);
            }
        }

        /// <summary>
        /// -1 maps to an empty name. Any other index outside the table yields a readable out of
        /// range message, which is stored in the name cell. Throws on a cell that is not numeric.
        /// </summary>
        public string GetOnGotoIndexTestName(object onGotoIndexCell)
        {
            int onGotoIndex = Convert.ToInt32(onGotoIndexCell);
            if (onGotoIndex == -1)
            {
                return "";
            }

            if (onGotoIndex >= 0 && onGotoIndex < this.TestSequences.Rows.Count)
            {
                return this.TestSequences.Rows[onGotoIndex]["TestName"].ToString();
            }

            return String.Format("OnGoto index [{0}] is out of range.", onGotoIndex);
        }

        /// <summary>
        /// Rows are found by Step value instead of position, so the first removals do not shift the
        /// positions of the rows still to be removed. Later steps and jumps are then moved up by
        /// the deleted count. Jumps that pointed into the deleted range are left for the final
        /// verification to report.
        /// </summary>
        public string DeleteTestSequences(int deleteAtIndex, int totalSequencesToDelete)
        {
            for (int i = 0; i < totalSequencesToDelete; i++)
            {
                DataRow sequenceToDelete = FindDataRow(TestSequences, "Step", (int)(deleteAtIndex + i));
                if (sequenceToDelete != null)
                {
                    TestSequences.Rows.Remove(sequenceToDelete);
                }
            }

            // Shift amount is negative here. Steps and jumps past the removed steps move up; jumps
            // that pointed at the removed steps are left as they are.
            ShiftTestSequencesUp(deleteAtIndex + totalSequencesToDelete, totalSequencesToDelete * -1);

            TestSequences.AcceptChanges();
            IsModified = true;
            FindAsyncTestLocations();

            return this.VerifyAllOnGotoTestIndexes();
        }

        public void DeleteTest(string testName)
        {
            DataRow[] selectResults = null;
            // Deletes every row with this name, one at a time, because each delete renumbers the
            // rows that follow.
            do
            {
                selectResults = TestSequences.Select(String.Format("TestName='{0}'", (testName ?? string.Empty).Replace("'", "''")));
                if (selectResults.Length > 0)
                {
                    int step;
                    step = Convert.ToInt32(selectResults[0]["Step"]);
                    DeleteTestSequences(step, 1);
                }
            } while (selectResults.Length > 0);
        }

        /// <summary>
        /// Shifts the test sequences down to make room for an insertion.
        /// </summary>
        /// <param name="shiftStartIndex">The index to start the shift down at.</param>
        /// <param name="amountToShift">The number of shift operations to perform.  Can be a negative number to shift up.</param>
        private void ShiftTestSequencesDown(int shiftStartIndex, int amountToShift)
        {
            // Rows are visited from the bottom up. Each step and jump value at or beyond
            // shiftStartIndex is increased by amountToShift. A value of -1 is never shifted,
            // because it is below any valid start index.
            for (int i = (TestSequences.Rows.Count - 1); i >= 0; i--)
            {
                ShiftTestSequenceIndex("Step", i, shiftStartIndex, amountToShift);
                ShiftTestSequenceIndex("OnPassGoto", i, shiftStartIndex, amountToShift);
                ShiftTestSequenceIndex("OnFailGoto", i, shiftStartIndex, amountToShift);
                ShiftTestSequenceIndex("OnNotSampleGoto", i, shiftStartIndex, amountToShift);
            }
        }

        private void ShiftTestSequencesUp(int shiftStartIndex, int amountToShift)
        {
            for (int i = 0; i < TestSequences.Rows.Count; i++)
            {
                ShiftTestSequenceIndex("Step", i, shiftStartIndex, amountToShift);
                ShiftTestSequenceIndex("OnPassGoto", i, shiftStartIndex, amountToShift);
                ShiftTestSequenceIndex("OnFailGoto", i, shiftStartIndex, amountToShift);
                ShiftTestSequenceIndex("OnNotSampleGoto", i, shiftStartIndex, amountToShift);
            }
        }

        /// <summary>
        /// Shifts a the index of a test at the specified row index to the shifting value.  This allows inserting
        /// and deleting steps and have the indexes throughout the test recipe remain at their correct value. 
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="rowIndex">The current test step being checked for the on goto value being shifted.</param>
        /// <param name="shiftStartIndex">The on goto index to decide if the on goto index needs to be shifted or not. If the
        /// indexPosition being edited is greater than the OnGoto index, we want to shift the OnGoto index up.</param>
        /// <param name="amountToShift">The number of index positions to shift the on goto values.</param>
        private void ShiftTestSequenceIndex(string columnName, int rowIndex, int shiftStartIndex, int amountToShift)
        {
            object onGotoIndex = TestSequences.Rows[rowIndex][columnName];
            if (onGotoIndex != null && !String.IsNullOrEmpty(onGotoIndex.ToString()))
            {
                int onGotoIndexVal = Convert.ToInt32(onGotoIndex);
                // Values at or above the start are shifted and lower values are left as they are.
                // Deleting steps 3 and 4 starts at 5: a jump to 6 moves to 4, and jumps to 2 or 3
                // are left alone.
                if (onGotoIndexVal >= shiftStartIndex)
                {
                    onGotoIndexVal = onGotoIndexVal + amountToShift;
                    TestSequences.Rows[rowIndex][columnName] = onGotoIndexVal;
                }
            }
        }

        /// <summary>
        /// Sets the column widths and header text.
        /// </summary>
        /// <param name="dataGridView"></param>
        /// <param name="viewType">0 = full edit; 2 shows the Pause row header.</param>
        public void ToDataGridView(DataGridView dataGridView, int viewType)
        {
            // Clearing the source first makes the grid rebuild its columns from the current table,
            // which a Copy may have replaced.
            dataGridView.DataSource = null;
            dataGridView.DataSource = TestSequences;

            dataGridView.Columns["Step"].Width = 50;
            dataGridView.Columns["TestName"].Width = 375;
            dataGridView.Columns["OnPassGoto"].Width = 50;
            dataGridView.Columns["OnPassGotoTestName"].Width = 200;
            dataGridView.Columns["OnFailGoto"].Width = 50;
            dataGridView.Columns["OnFailGotoTestName"].Width = 200;
            dataGridView.Columns["FailRecycles"].Width = 85;
            dataGridView.Columns["OnNotSampleGoto"].Width = 50;
            dataGridView.Columns["OnNotSampleGotoTestName"].Width = 200;
            dataGridView.Columns["SamplerScheme"].Width = 135;
            dataGridView.Columns["StopOnFail"].Width = 90;
            dataGridView.Columns["DoTest"].Width = 60;
            dataGridView.Columns["SiteBypass"].Width = 100;
            dataGridView.Columns["Attempts"].Width = 80;
            dataGridView.Columns["PassesRequired"].Width = 125;
            dataGridView.Columns["FunctionDoBefore"].Width = 140;
            dataGridView.Columns["FunctionDoAfter"].Width = 140;
            dataGridView.Columns["FunctionDoAfterPass"].Width = 155;
            dataGridView.Columns["FunctionDoAfterFail"].Width = 155;
            dataGridView.Columns["TestFunction"].Width = 300;

            if (viewType == 2)
            {
                dataGridView.EnableHeadersVisualStyles = false;
                dataGridView.TopLeftHeaderCell.Value = "Pause";
                dataGridView.RowHeadersWidth = 50;
            }

            // Sorting is turned off because Step and the jump indexes depend on row order matching
            // step order.
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            SetDataGridViewReadOnlyColumns(dataGridView, viewType);
        }

        public static void SetDataGridViewReadOnlyColumns(DataGridView dataGridView, int viewType)
        {
            if (dataGridView != null)
            {
                if (dataGridView.Columns.Count > 0)
                {
                    // these column are always read only
                    dataGridView.Columns["Step"].ReadOnly = true;
                    dataGridView.Columns["TestName"].ReadOnly = true;

                    dataGridView.Columns["OnPassGoto"].ReadOnly = true;
                    dataGridView.Columns["OnPassGotoTestName"].ReadOnly = true;
                    dataGridView.Columns["OnFailGoto"].ReadOnly = true;
                    dataGridView.Columns["OnFailGotoTestName"].ReadOnly = true;
                    dataGridView.Columns["OnNotSampleGoto"].ReadOnly = true;
                    dataGridView.Columns["OnNotSampleGotoTestName"].ReadOnly = true;
                    dataGridView.Columns["SamplerScheme"].ReadOnly = true;
                    dataGridView.Columns["TestFunction"].ReadOnly = true;


                    // these columns are read only unless full edit view
                    if (viewType != 0)
                    {
                        dataGridView.Columns["FailRecycles"].ReadOnly = true;
                        dataGridView.Columns["StopOnFail"].ReadOnly = true;
                        dataGridView.Columns["DoTest"].ReadOnly = true;
                        dataGridView.Columns["SiteBypass"].ReadOnly = true;
                        dataGridView.Columns["Attempts"].ReadOnly = true;
                        dataGridView.Columns["PassesRequired"].ReadOnly = true;
                        dataGridView.Columns["FunctionDoBefore"].ReadOnly = true;
                        dataGridView.Columns["FunctionDoAfter"].ReadOnly = true;
                        dataGridView.Columns["FunctionDoAfterPass"].ReadOnly = true;
                        dataGridView.Columns["FunctionDoAfterFail"].ReadOnly = true;
                    }
                }
            }
        }

        public void SetDataGridViewCellColors(DataGridView dataGridView)
        {
            // The column defaults are the same for every row, so they are set again each time
            // through the loop before the row's own cell styles are applied.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                dataGridView.Columns["OnPassGoto"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["OnPassGoto"].DefaultCellStyle.BackColor = System.Drawing.Color.LightGreen;
                dataGridView.Columns["OnPassGotoTestName"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["OnPassGotoTestName"].DefaultCellStyle.BackColor = System.Drawing.Color.LightGreen;

                dataGridView.Columns["OnFailGoto"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["OnFailGoto"].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                dataGridView.Columns["OnFailGotoTestName"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["OnFailGotoTestName"].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;
                dataGridView.Columns["FailRecycles"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["FailRecycles"].DefaultCellStyle.BackColor = System.Drawing.Color.LightPink;

                dataGridView.Columns["OnNotSampleGoto"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["OnNotSampleGoto"].DefaultCellStyle.BackColor = System.Drawing.Color.Moccasin;
                dataGridView.Columns["OnNotSampleGotoTestName"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["OnNotSampleGotoTestName"].DefaultCellStyle.BackColor = System.Drawing.Color.Moccasin;
                dataGridView.Columns["SamplerScheme"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["SamplerScheme"].DefaultCellStyle.BackColor = System.Drawing.Color.Moccasin;
                dataGridView.Columns["StopOnFail"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["StopOnFail"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["DoTest"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["DoTest"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["SiteBypass"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["SiteBypass"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["Attempts"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["Attempts"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["PassesRequired"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["PassesRequired"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["FunctionDoBefore"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["FunctionDoBefore"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["FunctionDoAfter"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["FunctionDoAfter"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["FunctionDoAfterPass"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["FunctionDoAfterPass"].DefaultCellStyle.BackColor = System.Drawing.Color.White;
                dataGridView.Columns["FunctionDoAfterFail"].DefaultCellStyle.ForeColor = System.Drawing.Color.Black;
                dataGridView.Columns["FunctionDoAfterFail"].DefaultCellStyle.BackColor = System.Drawing.Color.White;

                SetDataGridViewCellColors(dataGridView, row);                
            }
        }

        public void SetDataGridViewCellColors(DataGridView dataGridView, DataGridViewRow row)
        {
            foreach (DataGridViewCell cell in row.Cells)
            {
                // Row-wide states take priority, in this order: undefined test function in red,
                // skipped test in grey, then no stop on fail in blue. Column colouring applies
                // only when none of these hold.
                if (row.Cells["TestFunction"].Value != null && row.Cells["TestFunction"].Value.ToString() == "*** Undefined ***")
                {
                    cell.Style.ForeColor = System.Drawing.Color.White;
                    cell.Style.BackColor = System.Drawing.Color.Red;
                }
                else if (row.Cells["DoTest"].Value != null && row.Cells["DoTest"].Value.ToString() == "False")
                {
                    cell.Style.ForeColor = System.Drawing.Color.LightGray;
                    cell.Style.BackColor = System.Drawing.Color.Gray;
                }
                else if (row.Cells["StopOnFail"].Value != null && row.Cells["StopOnFail"].Value.ToString() == "False")
                {
                    cell.Style.ForeColor = System.Drawing.Color.Black;
                    cell.Style.BackColor = System.Drawing.Color.LightBlue;
                }
                else if (dataGridView.Columns[cell.ColumnIndex].Name.Contains("OnPassGoto"))
                {
                    cell.Style.ForeColor = System.Drawing.Color.Black;
                    cell.Style.BackColor = System.Drawing.Color.LightGreen;
                }
                else if (dataGridView.Columns[cell.ColumnIndex].Name.Contains("Fail") &&
                    dataGridView.Columns[cell.ColumnIndex].Name != "StopOnFail" &&
                    dataGridView.Columns[cell.ColumnIndex].Name != "FunctionDoAfterFail")
                {
                    cell.Style.ForeColor = System.Drawing.Color.Black;
                    cell.Style.BackColor = System.Drawing.Color.LightPink;
                }
                else if (dataGridView.Columns[cell.ColumnIndex].Name.Contains("Sample"))
                {
                    cell.Style.ForeColor = System.Drawing.Color.Black;
                    cell.Style.BackColor = System.Drawing.Color.Moccasin;
                }
                else if (dataGridView.Columns[cell.ColumnIndex].Name.Equals("TestName") && AsyncTests != null)
                {
                    AsyncTestInfo asyncTest = null;
                    if (AsyncTests.TryGetValue(Convert.ToInt32(row.Cells["Step"].Value), out asyncTest))
                    {
                        cell.Style.ForeColor = System.Drawing.Color.Black;
                        cell.Style.BackColor = asyncTest.BackgroundColor;
                    }
                    else
                    {
                        cell.Style.ForeColor = System.Drawing.Color.Black;
                        cell.Style.BackColor = System.Drawing.Color.White;
                    }
                }
                else
                {
                    cell.Style.ForeColor = System.Drawing.Color.Black;
                    cell.Style.BackColor = System.Drawing.Color.White;
                }                
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// "TestNameOnly" gives one name per line, "NoStepColumn" gives tab separated rows without
        /// the Step value, and any other format gives every column. Rows are separated by CRLF,
        /// with no trailing line break.
        /// </summary>
        public string ToString(string format)
        {
            string formattedString = String.Empty;
            string rowForamtting = String.Empty;

            foreach (DataRow row in TestSequences.Rows)
            {
                int columnIndex = 0;
                string rowString = String.Empty;
                string columnFormatting = String.Empty;
                foreach (object column in row.ItemArray)
                {
                    if (format == "TestNameOnly")
                    {
                        if (columnIndex == 1)
                        {
                            rowString = column.ToString();
                            break;
                        }
                    }
                    else if (format == "NoStepColumn" && columnIndex > 0 || format != "NoStepColumn")
                    {
                        rowString = String.Format("{0}{1}{2}", rowString, columnFormatting, column);
                        columnFormatting = "\t";
                    }

                    columnIndex++;
                }

                formattedString = String.Format("{0}{1}{2}", formattedString, rowForamtting, rowString);
                rowForamtting = "\r\n";
            }

            return formattedString;
        }

        /// <summary>
        /// Replaces the table's primary key with the given column as a side effect. Duplicate
        /// values in that column throw, and later lookups use the new key.
        /// </summary>
        public DataRow FindDataRow(DataTable dataTable, string columnName, object key)
        {
            dataTable.PrimaryKey = new DataColumn[] {
                                dataTable.Columns[columnName]
                            };

            return dataTable.Rows.Find(key);
        }

        public void UpdateVersion()
        {
            UInt64 newversion = 0;
            UInt64 versionval = 0;
            // Builds a version number from the current time as yyMMddHHmm, e.g. 2:05 pm on a 14th
            // of March gives ten digits starting with the two digit year. The empty quote pairs in
            // the format string insert nothing and only separate the specifiers.
            newversion = Convert.ToUInt32(System.DateTime.Now.ToString("yy''MM''dd''HH''mm"));
            versionval = (UInt64)Conversion.VersionStringToDouble(Version, 1, -1);
            // Keeps versions strictly increasing: if the stored version is already at or past the
            // time-based value, for example after two saves in the same minute, the stored value
            // plus one is used instead.
            if (newversion <= versionval)
            {
                newversion = versionval + 1;
            }

            Version = newversion.ToString();
            // Caps the stored version at ten characters, the length of the yyMMddHHmm form.
            if (Version.Length > 10)
            {
                Version = Version.Substring(0, 10);
            }
        }

        /// <summary>
        /// The clone reads its header from the same data row and copies the step table; AsyncTests
        /// is not rebuilt, so colours and pairing are missing until FindAsyncTestLocations runs.
        /// </summary>
        public object Clone()
        {
            TestRecipe newRecipe = new TestRecipe(HeaderDataSource);

            newRecipe.TestSequences = TestSequences.Copy();

            return newRecipe;
        }

        /// <summary>
        /// Copies the test recipe header and all of the all associated test sequences in the test recipe's test sequence table
        /// from the target test recipe to this test recipe.  Note that this method does not save the test recipe, so the test 
        /// recipe must be saved from the GUI if this object is being displayed in the GUI.
        /// </summary>
        /// <param name="recipeToCopy">The test recipe to copy.</param>
        public void Copy(TestRecipe recipeToCopy)
        {
            // Header setters mark this recipe modified only where the field was already non-empty.
            // Version is not copied.
            this.Name = recipeToCopy.Name;
            this.Process = recipeToCopy.Process;
            this.Product = recipeToCopy.Product;
            this.ModelVersion = recipeToCopy.ModelVersion;
            this.Description = recipeToCopy.Description;
            this.Options = recipeToCopy.Options;
            this.TestSequences = recipeToCopy.TestSequences.Copy();
        }

        /// <summary>
        /// Copies the specified DataRow so a copy of it can be compared to the original data row
        /// and used when inserting tests manually and having all the properties of the test.
        /// </summary>
        /// <param name="rowIndex">Index of the data row to clone.</param>
        /// <returns>A copy of the source row that can be inserted into a new test sequence table (containing
        /// the same schema).</returns>
        public DataRow CopyTestRow(int rowIndex)
        {
            DataRow newRow = TestSequences.NewRow();
            for (int i = 0; i < TestSequences.Columns.Count; i++)
            {
                newRow[i] = TestSequences.Rows[rowIndex][i];
            }

            return newRow;
        }

        public TestRecipeDifferences Compare(TestRecipe baseRecipe, string baseRecipeFilePath)
        {
            TestRecipeDifferences diffs = new TestRecipeDifferences();
            diffs.BaseTestRecipeFilePath = baseRecipeFilePath;
            diffs.Compare(this, baseRecipe);

            return diffs;
        }

        public List<string> GetTestNames()
        {
            List<string> names = new List<string>();
            foreach (DataRow row in this.TestSequences.Rows)
            {
                names.Add(row["TestName"].ToString());
            }

            return names;
        }

        public AsyncTestInfo GetAsyncTestInfo(int testStepIndex)
        {
            AsyncTestInfo asyncTest = null;

            if (this.AsyncTests != null)
            {
                this.AsyncTests.TryGetValue(testStepIndex, out asyncTest);
            }

            return asyncTest;
        }

        public string GetTestStepSamplingScheme(int testStep)
        {
            SortedList<int, string> samplingBlocks = null;
            return GetSamplingTests(testStep, ref samplingBlocks);
        }

        /// <summary>
        /// Walks the recipe in execution order from step 0, following OnPassGoto jumps (or falling
        /// through to the next row when it is negative), and tracks which sampler scheme is active.
        /// A scheme set on a step stays active until the walk reaches the step named by that step's
        /// OnNotSampleGoto; a step with no scheme and no pending end clears it. With
        /// testStepToGetSamplingSchemeFor = 5, the walk stops on row 5 and returns the scheme
        /// active there. Pass a negative step to walk the whole recipe. Assumes at least one row,
        /// since row 0 is read before any count check.
        /// </summary>
        private string GetSamplingTests(int testStepToGetSamplingSchemeFor, ref SortedList<int, string> testSequenceSamplingBlock)
        {
            int protectionCount = 0;
            string currentSamplingScheme = null;
            string testSamplingScheme = null;
            int currentStep = -1;
            int endOfScheme = -1;
            int currentRow = 0;
            bool endBlockSearch = false;
            while (!endBlockSearch)
            {
                DataRow row = this.TestSequences.Rows[currentRow];
                if (row["Step"] != null && !String.IsNullOrEmpty(row["Step"].ToString()))
                {
                    currentStep = Convert.ToInt32(row["Step"]);
                    if (row["SamplerScheme"] != null)
                    {
                        testSamplingScheme = row["SamplerScheme"].ToString();
                    }
                    else
                    {
                        testSamplingScheme = null;
                    }

                    if (String.IsNullOrEmpty(testSamplingScheme))
                    {
                        // Reaching the OnNotSampleGoto target of the last sampled step ends that
                        // sampling block. Until then, unsampled steps inside the block inherit the
                        // scheme.
                        if (currentStep == endOfScheme)
                        {
                            endOfScheme = -1;
                            currentSamplingScheme = null;
                        }
                        else if (endOfScheme < 0)
                        {
                            currentSamplingScheme = null;
                        }
                    }
                    else
                    {
                        currentSamplingScheme = testSamplingScheme;
                        if (row["OnNotSampleGoto"] != null && !String.IsNullOrEmpty(row["OnNotSampleGoto"].ToString()))
                        {
                            endOfScheme = Convert.ToInt32(row["OnNotSampleGoto"]);
                        }
                        else
                        {
                            endOfScheme = -1;
                        }
                    }
                }

                // Records the scheme seen on each row the first time it is visited, keyed by row
                // index. Later visits through a loop do not overwrite it.
                if (testSequenceSamplingBlock != null && !testSequenceSamplingBlock.ContainsKey(currentRow))
                {
                    testSequenceSamplingBlock.Add(currentRow, currentSamplingScheme);
                }

                if (testStepToGetSamplingSchemeFor >= 0 && currentRow == testStepToGetSamplingSchemeFor)
                {
                    endBlockSearch = true;
                }
                else
                {
                    int onPassGotoTestIndex = Convert.ToInt32(row["OnPassGoto"]);
                    if (onPassGotoTestIndex < 0)
                    {
                        currentRow += 1;
                    }
                    else
                    {
                        currentRow = onPassGotoTestIndex;
                    }

                    if (currentRow >= TestSequences.Rows.Count)
                    {
                        endBlockSearch = true;
                    }

                    // Guards against OnPassGoto cycles: once more than twice the row count of rows
                    // have been visited, the walk stops. For a 10 row recipe that is after 21
                    // visits, so a loop between two steps cannot hang the caller.
                    if (!endBlockSearch && protectionCount > TestSequences.Rows.Count * 2)
                    {
                        endBlockSearch = true;
                    }
                }

                protectionCount++;
            }

            return currentSamplingScheme;
        }

        #region Static Functions

        public static TestRecipe Load(String testRecipeName, String filePath)
        {
            string configPath = filePath;
            return Load(false, false, testRecipeName, ref configPath, null, null);
        }

        /// <summary>
        /// Loads a test recipe from the test recipes database of a tests configurations (.tec) file, letting the user
        /// choose the file and/or the recipe when asked. Returns null when the user cancels or the recipe is not there.
        /// </summary>
        public static TestRecipe Load(bool chooseFile, bool chooseRecipe, String testRecipeName, ref string filePath, String initialDirectory, String reason)
        {
            if (chooseFile)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = reason;
                openFileDialog.InitialDirectory = initialDirectory;
                openFileDialog.Filter = "Tests configurations files (*.tec)|*.tec|All files (*.*)|*.*";
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                filePath = openFileDialog.FileName;
            }

            string errorMessage;
            TestRecipeCollection testRecipes = new TestRecipeCollection();
            testRecipes.DatabaseFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mdb");
            if (!TestParameters.ExtractTestRecipesDatabase(filePath, testRecipes.DatabaseFilePath, out errorMessage))
            {
                throw new Exception(errorMessage);
            }
            testRecipes.Load();
            TestRecipe testRecipe = chooseRecipe ? testRecipes.SelectTestRecipe(reason, testRecipeName) : testRecipes.Get(testRecipeName);
            if (testRecipe != null)
            {
                testRecipe = (TestRecipe)testRecipe.Clone();
                testRecipe.SamplerDataTransport = testRecipes.GetSamplerSchemeParameters(testRecipe.Name);
            }
            testRecipes.Close();
            return testRecipe;
        }
        #endregion

        public List<string> CheckForMissingTestParametersObjects()
        {
            List<string> missingTestNames = new List<string>();

            foreach (DataRow testSequence in TestSequences.Rows)
            {
                string testName = testSequence["TestName"].ToString();
                if (!TestParameters.ContainsTest(testName))
                {
                    missingTestNames.Add(testName);
                }
            }

            return missingTestNames;
        }

        /// <summary>
        /// Out of range indexes at or past the end fall back to true for DoTest and StopOnFail, and
        /// to -1 for jumps and recycles. Negative indexes reach the row indexer.
        /// </summary>
        public bool GetDoTest(int testIndex)
        {
            bool doTest = true;
            if (testIndex < this.TestSequences.Rows.Count)
            {
                doTest = Convert.ToBoolean(this.TestSequences.Rows[testIndex]["DoTest"]);
            }

            return doTest;
        }

        public bool GetStopOnFail(int testIndex)
        {
            bool stopOnFail = true;
            if (testIndex < this.TestSequences.Rows.Count)
            {
                stopOnFail = Convert.ToBoolean(this.TestSequences.Rows[testIndex]["StopOnFail"]);
            }

            return stopOnFail;
        }

        public int GetOnPassGotoIndex(int testIndex)
        {
            int onPassGotoIndex = -1;
            if (testIndex < this.TestSequences.Rows.Count)
            {
                onPassGotoIndex = Convert.ToInt32(this.TestSequences.Rows[testIndex]["OnPassGoto"]);
            }

            return onPassGotoIndex;
        }

        public int GetOnFailGotoIndex(int testIndex)
        {
            int onFailGotoIndex = -1;
            if (testIndex < this.TestSequences.Rows.Count)
            {
                onFailGotoIndex = Convert.ToInt32(this.TestSequences.Rows[testIndex]["OnFailGoto"]);
            }

            return onFailGotoIndex;
        }

        public int GetNumberOfFailRecylces(int testIndex)
        {
            int recycles = -1;
            if (testIndex < this.TestSequences.Rows.Count)
            {
                recycles = Convert.ToInt32(this.TestSequences.Rows[testIndex]["FailRecycles"]);
            }

            return recycles;
        }
   
    } // class
} // namespace
