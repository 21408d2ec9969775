/*
 * Records how the test sequence rows of a comparing recipe differ from a base recipe, lets a grid
 * view step through those differences, and copies the marked ones from the base into the comparing
 * recipe. Each RecipeTestDifference is stored in TestDifferences under its row index, and the
 * SortedDictionary keeps them in row order. CompareTestRow builds a static map from column names
 * to grid columns, and GetNextTestDifference relies on that map to move the cursor. Merge applies
 * the marks in several passes, deletes the marked added rows, imports missing test parameters and
 * calls Restore to drop rows with an empty TestName. It then checks the goto indexes and reports
 * the outcome in message boxes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace BriveDor
{
    /// <summary>
    /// Class to describe the difference between two sites having different Test Recipes
    /// </summary>
    public class RecipeTestDifference
    {
        /// <summary>
        /// Enum to store the different types of differences, TestRecipeDifferences can have.
        /// </summary>
        public enum DifferenceType
        {
            /// <summary>
            /// Entries created by AddTestParameterDifferences use Equal, so an entry with this type
            /// can still carry a parameter difference.
            /// </summary>
            Equal,
            AddedTest,
            DeletedTest,
            ModifiedTest
        }

        /// <summary>
        /// The MergeToPerform getter derives the value from _mergeAll and DifferencesToMerge, so a
        /// stored value never becomes one of these members directly.
        /// </summary>
        public enum MergeType
        {
            None,
            All,
            TestOnly,
            SelectedDifferences
        }

        #region Variables
        /// <summary>
        /// Store the difference
        /// </summary>
        public DifferenceType Difference = DifferenceType.Equal;

        /// <summary>
        /// Store the fields, Recipe differs in
        /// </summary>
        public List<string> FieldsDifferent = null;

        /// <summary>
        /// The comparing recipe row
        /// </summary>
        public DataRow ComparingRecipeRow = null;

        /// <summary>
        /// The base recipe row
        /// </summary>
        public DataRow BaseRecipeRow = null;

        /// <summary>
        /// Flag to keep track of whether index test row has been merged or not.
        /// </summary>
        internal bool MergeCompleted = false;
        #endregion Variables

        /// <summary>
        /// Set when TestName is one of the differing columns, which makes CompareTestRow's out flag
        /// true. Merge checks it before a TestOnly rename and before adding a new test name to the
        /// collection.
        /// </summary>
        public bool IsTestNameDifferent = false;
        /// <summary>
        /// Set to true by AddTestParameterDifferences when the comparing recipe's test at this row
        /// has parameter differences.
        /// </summary>
        public bool IsTestParametersDifferent = false;

        /// <summary>
        /// Column names to copy from the base row into the comparing row. A null list means nothing
        /// is marked unless _mergeAll is set, and a list holding only "TestName" means TestOnly.
        /// </summary>
        public List<string> DifferencesToMerge = null;

        #region Properties
        /// <summary>
        /// Helper property to mark whole test row to be replaced
        /// </summary>
        public MergeType MergeToPerform
        {
            // _mergeAll has priority over the list. For example, ["TestName"] yields TestOnly and
            // ["TestName","Attempts"] yields SelectedDifferences, but both yield All while
            // _mergeAll is true.
            get
            {
                if(_mergeAll)
                {
                    return MergeType.All;
                }
                else if(DifferencesToMerge == null)
                {
                    return MergeType.None;
                }
                else if(DifferencesToMerge.Count == 1 && DifferencesToMerge[0] == "TestName")
                {
                    return MergeType.TestOnly;
                }
                else
                {
                    return MergeType.SelectedDifferences;
                }
            }
            // The setter only switches _mergeAll. Assigning None, TestOnly or SelectedDifferences
            // clears the All flag and leaves DifferencesToMerge as it is, so the getter can still
            // report a merge. Merge therefore sets the list to null before it assigns None.
            set 
            {
                if(value == MergeType.All)
                {
                    _mergeAll = true;
                }
                else
                {
                    _mergeAll = false;
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Overriden ToString method of the RecipeTestDifference class
        /// </summary>
        /// <returns>A printable string informative of the RecipeTestDifference</returns>
        public override string ToString()
        {
            // ComparingRecipeRow is read first in every case, so it must be set even when the
            // difference is a deleted test.
            string testName = this.ComparingRecipeRow["TestName"].ToString();
            if(Difference == DifferenceType.DeletedTest)
            {
                // For a deleted test, the name comes from the base row.
                testName = this.BaseRecipeRow["TestName"].ToString();
            }

            return string.Format("Step = {0} | Test = {1} | Recipe Difference = {2} | Are TestParameters Different = {3}", RowIndex, testName, Difference, IsTestParametersDifferent);
        }
        #endregion Overrides

        /// <summary>
        /// Index is the entry's position when it was created (AddTestParameterDifferences uses
        /// Count after incrementing it). RowIndex is the grid row, and it stays -1 until it is
        /// assigned.
        /// </summary>
        public int Index = -1;
        /// <summary>
        /// The second pass of Merge lowers RowIndex when added rows before it are deleted, but the
        /// TestDifferences key stays at the original row.
        /// </summary>
        public int RowIndex = -1;

        /// <summary>
        /// Backing flag for MergeType.All. Only the MergeToPerform setter changes it.
        /// </summary>
        private bool _mergeAll = false;
    }

    public class TestRecipeDifferences
    {
        /// <summary>
        /// The Comparing Test Recipe
        /// </summary>
        public TestRecipe ComparingTestRecipe = null;
        /// <summary>
        /// The Base test recipe, for which comparing test recipe is being compared for differences.
        /// </summary>
        public TestRecipe BaseTestRecipe = null;
        /// <summary>
        /// Merge uses this path as the source when it imports test parameters for merged tests.
        /// </summary>
        public string BaseTestRecipeFilePath = null;
        /// <summary>
        /// Number of test rows.
        /// </summary>
        public int Count;

        /// <summary>
        /// Together with TotalDeletedTests, this is subtracted from Count to give
        /// TotalModifiedTests.
        /// </summary>
        public int TotalAddedTests = 0;
        public int TotalDeletedTests = 0;
        public int TotalModifiedTests
        {
            // Example: Count 10, 2 added and 3 deleted gives 5. Each Equal entry that
            // AddTestParameterDifferences creates raises Count, so it is also counted here.
            get { return Count - TotalAddedTests - TotalDeletedTests; }
        }

        /// <summary>
        /// Test Recipe Difference Store. This stores the difference for each test.
        /// </summary>
        public SortedDictionary<int, RecipeTestDifference> TestDifferences = new SortedDictionary<int, RecipeTestDifference>();

        /// <summary>
        /// Static and filled only on the first CompareTestRow call, so all instances share it.
        /// "CheckBox" is mapped to grid column 0, and each recipe column is mapped to its own index
        /// plus one. GetNextTestDifference reads it, so a CompareTestRow call must come first.
        /// </summary>
        private static Dictionary<string, int> CompareTestRecipeColumnNameToIndexMapping = null;
        #region Methods
        public void Compare(TestRecipe comparingRecipe, TestRecipe baseRecipe)
        {
            throw new Exception("not implemented");
        }

        /// <summary>
        /// Method to compare base test row to comparing test row.
        /// Column and rows all must be ordered in the same way.
        /// </summary>
        /// <param name="comparingRow">Test row being compared for differences.</param>
        /// <param name="baseRow">Base test row, for which comparing test recipe is being compared for differences.</param>
        /// <returns>List of column names whose values don't match up between the two rows being compared. These columns are different on the comparing test recipe.</returns>
        private List<string> CompareTestRow(DataRow comparingRow, DataRow baseRow, out bool isTestNameDifferent)
        {
            // Column names are added in column order, and the forward search in
            // GetNextTestDifference depends on that order.
            List<string> columsCompareSummary = new List<string>();
            isTestNameDifferent = false;
            // Only the call that creates the shared mapping fills it, so later calls cannot add a
            // key twice.
            bool initialize = false;
            if (CompareTestRecipeColumnNameToIndexMapping == null)
            {
                initialize = true;
                CompareTestRecipeColumnNameToIndexMapping = new Dictionary<string, int>();
                CompareTestRecipeColumnNameToIndexMapping.Add("CheckBox", 0);
            }
            
            // Both rows are indexed by position, so the base row must have the same columns in the
            // same order as ComparingTestRecipe.TestSequences.
            for (int columnIndex = 0; columnIndex < comparingRow.ItemArray.Length; columnIndex++)
            {
                string columnName = ComparingTestRecipe.TestSequences.Columns[columnIndex].ColumnName;
                
                // Values are compared as text. "1" and "1.0" count as different, while DBNull and
                // an empty string count as equal, because DBNull's ToString returns an empty
                // string.
                if (comparingRow.ItemArray[columnIndex].ToString() != baseRow.ItemArray[columnIndex].ToString())
                {
                    columsCompareSummary.Add(columnName);
                    if (columnName == "TestName")
                    {
                        isTestNameDifferent = true;
                    }
                }
                if (initialize)
                {
                    // The offset of one leaves grid column 0 for the CheckBox column. For example,
                    // recipe column 0 maps to grid column 1.
                    CompareTestRecipeColumnNameToIndexMapping.Add(columnName, columnIndex + 1);
                }
            }

            return columsCompareSummary;
        }

        /// <summary>
        /// Get next test difference from starting cell value. The search is only performed on the current test sequences grid view.
        /// </summary>
        /// <param name="startRowIndex">The starting row index to search from.</param>
        /// <param name="startColumnIndex">The starting column index to search from.</param>
        /// <param name="direction">-1 for search up, +1+, for search down.</param>
        /// <param name="nextDifferenceColumnIndex">The column index of the next diffrence to move cursor to.</param>
        /// <returns></returns>
        public RecipeTestDifference GetNextTestDifference(int startRowIndex, int startColumnIndex, int direction, out int nextDifferenceColumnIndex)
        {
            // Returns null when no difference lies in the requested direction, and always when
            // direction is zero. nextDifferenceColumnIndex then stays at -1.
            RecipeTestDifference rtd = null;
            nextDifferenceColumnIndex = -1;
            if (direction < 0)
            {
                // The loop runs in ascending row order and overwrites rtd at each match up to
                // startRowIndex. The entry left at the end is therefore the nearest difference at
                // or before the cursor.
                foreach (RecipeTestDifference testDifference in TestDifferences.Values)
                {
                    if(testDifference.RowIndex > startRowIndex)
                    {
                        break;
                    }
                    if (testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest)
                    {
                        // On the cursor's own row, only columns to the left of the cursor count,
                        // so nothing is found here when the cursor is already in column 0.
                        if (testDifference.RowIndex == startRowIndex)
                        {
                            if (startColumnIndex > 0)
                            {
                                bool found = false;
                                // Scans the differing fields from right to left to find the
                                // nearest one left of the cursor. GotoTestName columns are
                                // skipped. For example, with fields mapped to columns 2 and 9 and
                                // the cursor at 12, the result is column 9.
                                for (int i = testDifference.FieldsDifferent.Count - 1; i >= 0; i--)
                                {
                                    int columnIndex = CompareTestRecipeColumnNameToIndexMapping[testDifference.FieldsDifferent[i]];
                                    if (columnIndex < startColumnIndex && !testDifference.FieldsDifferent[i].Contains("GotoTestName"))
                                    {
                                        rtd = testDifference;
                                        nextDifferenceColumnIndex = columnIndex;
                                        found = true;
                                        break;
                                    }
                                }
                                // When no differing field lies left of the cursor, the search
                                // lands on column 0 of the same row.
                                if (!found && startColumnIndex > 0)
                                {
                                    rtd = testDifference;
                                    nextDifferenceColumnIndex = 0;
                                }
                            }
                        }
                        else
                        {
                            rtd = testDifference;
                            // For a modified row above the cursor, the target is the rightmost
                            // differing column, the first one reached when moving upward.
                            nextDifferenceColumnIndex = CompareTestRecipeColumnNameToIndexMapping[testDifference.FieldsDifferent[testDifference.FieldsDifferent.Count - 1]];
                        }
                    }
                    else if(startColumnIndex > 0 || testDifference.RowIndex < startRowIndex)
                    {
                        rtd = testDifference;
                        nextDifferenceColumnIndex = 0;
                    }
                }
            }
            else if (direction > 0)
            {
                foreach (RecipeTestDifference testDifference in TestDifferences.Values)
                {
                    // The first entry below the cursor row ends the search, at column 0 of that
                    // row.
                    if(testDifference.RowIndex > startRowIndex)
                    {
                        rtd = testDifference;
                        nextDifferenceColumnIndex = 0;
                        break;
                    }
                    else if (testDifference.RowIndex == startRowIndex && testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest)
                    {
                        // FieldsDifferent is in column order, so the first column right of the
                        // cursor is the nearest one. GotoTestName columns are skipped.
                        foreach (string columnName in testDifference.FieldsDifferent)
                        {
                            int columnIndex = CompareTestRecipeColumnNameToIndexMapping[columnName];
                            if (columnIndex > startColumnIndex && !columnName.Contains("GotoTestName"))
                            {
                                rtd = testDifference;
                                nextDifferenceColumnIndex = columnIndex;
                                break;
                            }
                        }
                        // If the cursor's row has no differing column further right, the loop goes
                        // on to the next row below.
                        if (rtd != null)
                        {
                            break;
                        }
                    }
                }
            }
            return rtd;
        }

        /// <summary>
        /// Get the RecipeTestDifference data for a test row.
        /// </summary>
        /// <param name="rowIndex">Zero-Based test row index.</param>
        /// <returns>RecipeTestDifference data for rowIndex. If rowIndex if not in the TestDifferences list then null is returned.</returns>
        public RecipeTestDifference GetTestDifference(int rowIndex)
        {
            RecipeTestDifference rtd = null;
            // TryGetValue leaves rtd null when the row has no entry.
            TestDifferences.TryGetValue(rowIndex, out rtd);
            return rtd;
        }

        /// <summary>
        /// Check to see if a row has test recipe difference.
        /// </summary>
        /// <param name="rowIndex">Zero-Based test row index.</param>
        /// <returns></returns>
        public bool DoesRowHaveDifference(int rowIndex)
        {
            // The lookup uses the dictionary key, which is the original row index, not a RowIndex
            // that Merge may have shifted.
            return TestDifferences.ContainsKey(rowIndex);
        }

        /// <summary>
        /// True as soon as any entry reports a MergeToPerform other than None. With no entries it
        /// is false.
        /// </summary>
        public bool AnyMarkedDifferencesToMerge
        {
            get
            {
                bool anyMarkedDifferencesToMerge = false;
                if (TestDifferences != null)
                {
                    foreach (RecipeTestDifference testDifference in TestDifferences.Values)
                    {
                        if (testDifference.MergeToPerform != RecipeTestDifference.MergeType.None)
                        {
                            anyMarkedDifferencesToMerge = true;
                            break;
                        }
                    }
                }
                return anyMarkedDifferencesToMerge;
            }
        }

        /// <summary>
        /// Applies every marked difference from the base recipe to the comparing recipe in four
        /// steps. The first pass copies values row by row, the second deletes marked added rows,
        /// the third collects tests that need parameters imported, and the last cleans up and
        /// reports. Base and comparing rows are matched by the same RowIndex.
        /// </summary>
        public void Merge(TestRecipeCollection testRecipes, string productToImportEnhancedLimits)
        {
            List<string> testNames = new List<string>();
            Path.GetDirectoryName(BaseTestRecipeFilePath);
            string deletedTests = string.Empty;
            string addedTests = string.Empty;
            string modifiedTests = string.Empty;
            string testParametersImported = string.Empty;
            string importTestParametersError = null;
            foreach (RecipeTestDifference testDifference in TestDifferences.Values)
            {
                // Copies only the listed columns from the base row at the same index.
                if(testDifference.MergeToPerform == RecipeTestDifference.MergeType.SelectedDifferences && testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest)
                {
                    foreach(string columnName in testDifference.DifferencesToMerge)
                    {
                        ComparingTestRecipe.TestSequences.Rows[testDifference.RowIndex][columnName] = BaseTestRecipe.TestSequences.Rows[testDifference.RowIndex][columnName];
                    }
                    testDifference.MergeCompleted = true;
                }
                else if (testDifference.MergeToPerform == RecipeTestDifference.MergeType.TestOnly && testDifference.Difference == RecipeTestDifference.DifferenceType.DeletedTest)
                {
                    ComparingTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestName"] = BaseTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestName"];
                    ComparingTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestFunction"] = BaseTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestFunction"];
                    testDifference.MergeCompleted = true;
                }
                else if (testDifference.MergeToPerform == RecipeTestDifference.MergeType.TestOnly && testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest && testDifference.IsTestNameDifferent)
                {
                    ComparingTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestName"] = BaseTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestName"];
                    ComparingTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestFunction"] = BaseTestRecipe.TestSequences.Rows[testDifference.RowIndex]["TestFunction"];
                    ComparingTestRecipe.SetTestSequenceDefaultValues(ComparingTestRecipe.TestSequences.Rows[testDifference.RowIndex]);
                    testDifference.MergeCompleted = true;
                }
                else if(testDifference.MergeToPerform == RecipeTestDifference.MergeType.All)
                {
                    if(testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest || testDifference.Difference == RecipeTestDifference.DifferenceType.DeletedTest)
                    {
                        ComparingTestRecipe.UpdateTestSequence(
                            testDifference.RowIndex,
                            testDifference.BaseRecipeRow["TestName"].ToString(),
                            testDifference.BaseRecipeRow["OnPassGoto"].ToString(),
                            testDifference.BaseRecipeRow["OnPassGotoTestName"].ToString(),
                            testDifference.BaseRecipeRow["OnFailGoto"].ToString(),
                            testDifference.BaseRecipeRow["OnFailGotoTestName"].ToString(),
                            testDifference.BaseRecipeRow["FailRecycles"].ToString(),
                            testDifference.BaseRecipeRow["OnNotSampleGoto"].ToString(),
                            testDifference.BaseRecipeRow["OnNotSampleGotoTestName"].ToString(),
                            testDifference.BaseRecipeRow["SamplerScheme"].ToString(),
                            testDifference.BaseRecipeRow["StopOnFail"].ToString(),
                            testDifference.BaseRecipeRow["DoTest"].ToString(),
                            testDifference.BaseRecipeRow["SiteBypass"].ToString(),
                            testDifference.BaseRecipeRow["Attempts"].ToString(),
                            testDifference.BaseRecipeRow["PassesRequired"].ToString(),
                            testDifference.BaseRecipeRow["FunctionDoBefore"].ToString(),
                            testDifference.BaseRecipeRow["FunctionDoAfter"].ToString(),
                            testDifference.BaseRecipeRow["FunctionDoAfterPass"].ToString(),
                            testDifference.BaseRecipeRow["FunctionDoAfterFail"].ToString(),
                            testDifference.BaseRecipeRow["TestFunction"].ToString());
                        testDifference.MergeCompleted = true;
                    }
                }
                if (testDifference.MergeCompleted)
                {
                    ComparingTestRecipe.IsModified = true;
                    if (testDifference.Difference == RecipeTestDifference.DifferenceType.DeletedTest || 
                        (testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest && testDifference.IsTestNameDifferent))
                    {
                        // A name taken from the base recipe is added to the collection only if it
                        // is not already present.
                        if (!testRecipes.ContainsTest(testDifference.BaseRecipeRow["TestName"].ToString()))
                        {
                            testRecipes.AddTest(testDifference.BaseRecipeRow["TestName"].ToString(), testDifference.BaseRecipeRow["TestFunction"].ToString(), "1.0");
                        }
                    }
                    // This check must come before the reset below, because afterwards
                    // MergeToPerform reads None.
                    if (testRecipes != null && testDifference.MergeToPerform != RecipeTestDifference.MergeType.TestOnly)
                    {
                        testRecipes.UpdateTestLevelFlow(ComparingTestRecipe.Name, testDifference.RowIndex);
                    }
                    // The list is cleared before None is assigned, because assigning None only
                    // clears _mergeAll. This order makes the getter report None.
                    testDifference.DifferencesToMerge = null;
                    testDifference.MergeToPerform = RecipeTestDifference.MergeType.None;
                    if (testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest)
                    {
                        // Each summary entry has the form "row-TestName, ".
                        modifiedTests = string.Format("{0}{1}-{2}, ", modifiedTests, testDifference.RowIndex, testDifference.ComparingRecipeRow["TestName"]);
                    }
                    else if (testDifference.Difference == RecipeTestDifference.DifferenceType.DeletedTest)
                    {
                        deletedTests = string.Format("{0}{1}-{2}, ", deletedTests, testDifference.RowIndex, testDifference.BaseRecipeRow["TestName"]);
                    }
                }
            }
            //
            //Reduce the rows.
            //
            int rowsRemoved = 0;
            // Deleting a row shifts every later row up by one, so each RowIndex is first reduced
            // by the rows already removed. For example, with marked added rows 3 and 5, row 3 is
            // deleted and row 5 is then deleted at index 4.
            foreach (RecipeTestDifference testDifference in TestDifferences.Values)
            {
                testDifference.RowIndex = testDifference.RowIndex - rowsRemoved;

                // Added tests are still marked at this point, because the first pass resets only
                // the entries it completed.
                if (testDifference.Difference == RecipeTestDifference.DifferenceType.AddedTest && testDifference.MergeToPerform != RecipeTestDifference.MergeType.None)
                {
                    ComparingTestRecipe.DeleteTestSequences(testDifference.RowIndex, 1);
                    testDifference.MergeToPerform = RecipeTestDifference.MergeType.None;
                    testDifference.MergeCompleted = true;
                    
                    addedTests = string.Format("{0}{1}-{2}, ", addedTests, testDifference.RowIndex, testDifference.ComparingRecipeRow["TestName"]);

                    rowsRemoved++;
                }
            }

            //
            //Get tests that are marked for merge and are deleted or modified.
            //
            foreach (RecipeTestDifference testDifference in TestDifferences.Values)
            {
                // Only merges that finished above can need parameters, which is why this pass runs
                // after the deletions.
                if(!testDifference.MergeCompleted)
                {
                    continue;
                }
                // Names come from the base row, because those are the tests now present in the
                // comparing recipe.
                if (testDifference.Difference == RecipeTestDifference.DifferenceType.DeletedTest || testDifference.Difference == RecipeTestDifference.DifferenceType.ModifiedTest)
                {
                    string testName = testDifference.BaseRecipeRow["TestName"].ToString();
                    if (!TestParameters.ContainsTest(testName))
                    {
                        testNames.Add(testName);
                    }
                }
            }

            if (testNames.Count > 0)
            {
                List<string> doNotImportTests = null;
                // The tests returned in doNotImportTests are the ones listed under "Test
                // Parameters Imported" in the summary.
                TestParameters.ImportTests(BaseTestRecipeFilePath, testNames, productToImportEnhancedLimits, false, (System.Windows.Forms.NotifyIcon)null, out doNotImportTests, out importTestParametersError);
                foreach (string testName in doNotImportTests)
                {
                    if (string.IsNullOrEmpty(testParametersImported))
                    {
                        testParametersImported = testName;
                    }
                    else
                    {
                        // Joins the names with ", " and no trailing separator, unlike the row
                        // summaries.
                        testParametersImported = string.Format("{0}, {1}", testParametersImported, testName);
                    }
                }
                if (!string.IsNullOrEmpty(importTestParametersError))
                {
                    System.Windows.Forms.MessageBox.Show(importTestParametersError, "Test Recipe Merge: Import Test Parameters Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            // Restore keeps the IsModified value set above while it removes rows with an empty
            // TestName.
            Restore();
            // The goto indexes are checked after rows have been deleted, because the deletions
            // move the rows that goto indexes point to.
            importTestParametersError = ComparingTestRecipe.VerifyAllOnGotoTestIndexes();
            if(!string.IsNullOrEmpty(importTestParametersError))
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Please resolve the following on goto test index errors in comparing test recipe:{0}\r\n\r\nMake sure to resolve these on goto errors before saving.", importTestParametersError), "Test Recipe On Goto Errors Need To Be Resolved", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }

            // Each empty summary is shown as "None." in the final message.
            if (string.IsNullOrEmpty(deletedTests))
            {
                deletedTests = "None.";
            }
            if (string.IsNullOrEmpty(addedTests))
            {
                addedTests = "None.";
            }
            if (string.IsNullOrEmpty(modifiedTests))
            {
                modifiedTests = "None.";
            }
            if (string.IsNullOrEmpty(testParametersImported))
            {
                testParametersImported = "None.";
            }
            System.Windows.Forms.MessageBox.Show(string.Format("Merge of base test recipe '{0}' into comparing test recipe '{1}' has completed.\r\n\r\nAdded Test Steps:\r\n{2}\r\n\r\nDeleted Test Steps:\r\n{3}\r\n\r\nModified Test Steps:\r\n{4}\r\n\r\nTest Parameters Imported:\r\n{5}",
                BaseTestRecipe.Name, ComparingTestRecipe.Name, deletedTests, addedTests, modifiedTests, testParametersImported), "Test Recipe Merge Results", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Removes every test sequence row whose TestName is empty from both recipes, then puts
        /// back the comparing recipe's IsModified value.
        /// </summary>
        public void Restore()
        {
            //
            //Restore the IsModified flag to its prior value
            //
            bool testRecipeModified = ComparingTestRecipe.IsModified;

            for(int i = 0; i <ComparingTestRecipe.TestSequences.Rows.Count; i++ )
            {
                if(string.IsNullOrEmpty(ComparingTestRecipe.TestSequences.Rows[i]["TestName"].ToString()))
                {
                    // The index is decremented after each delete so the row that moves into this
                    // slot is checked too. For example, if rows 2 and 3 are empty, both are
                    // removed.
                    ComparingTestRecipe.DeleteTestSequences(i, 1);
                    i--;
                }
            }

            for (int i = 0; i < BaseTestRecipe.TestSequences.Rows.Count; i++)
            {
                if (string.IsNullOrEmpty(BaseTestRecipe.TestSequences.Rows[i]["TestName"].ToString()))
                {
                    BaseTestRecipe.DeleteTestSequences(i, 1);
                    i--;
                }
            }

            // Without this, the deletions above could leave IsModified different from its value
            // before the cleanup.
            ComparingTestRecipe.IsModified = testRecipeModified;
        }

        /// <summary>
        /// Add Test parameter differences as well in the list to search for next difference.
        /// </summary>
        /// <param name="testParameterDifferences"></param>
        public void AddTestParameterDifferences(Dictionary<string, TestParameterDifferences> testParameterDifferences)
        {
            // A null dictionary leaves TestDifferences unchanged.
            if (testParameterDifferences == null)
            {
                return;
            }
            // A name's position in this list is used as its row index in both recipes.
            List<string> testNames = ComparingTestRecipe.GetTestNames();
            for(int rowIndex = 0; rowIndex < testNames.Count; rowIndex++)
            {
                if (testParameterDifferences.ContainsKey(testNames[rowIndex]))
                {
                    RecipeTestDifference recipeTestDifference = null;
                    if (TestDifferences.TryGetValue(rowIndex, out recipeTestDifference))
                    {
                        // A row that already has an entry keeps its difference type and only gains
                        // the parameter flag.
                        recipeTestDifference.IsTestParametersDifferent = true;
                    }
                    else
                    {
                        // A new entry raises Count, and through it TotalModifiedTests, and takes
                        // the new Count as its Index.
                        Count++;
                        recipeTestDifference = new RecipeTestDifference();
                        recipeTestDifference.Difference = RecipeTestDifference.DifferenceType.Equal;
                        recipeTestDifference.IsTestParametersDifferent = true;
                        recipeTestDifference.Index = Count;
                        recipeTestDifference.RowIndex = rowIndex;
                        recipeTestDifference.ComparingRecipeRow = ComparingTestRecipe.TestSequences.Rows[rowIndex];
                        // The base row at the same index is used, so the base recipe must have at
                        // least as many rows.
                        recipeTestDifference.BaseRecipeRow = BaseTestRecipe.TestSequences.Rows[rowIndex];
                        TestDifferences.Add(rowIndex, recipeTestDifference);
                    }
                }
            }
        }
        #endregion Methods
    }
}
