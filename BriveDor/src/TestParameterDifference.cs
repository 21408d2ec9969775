/*
 * Models one difference found when two test sets are compared, either for a plain or site test
 * parameter or for a test spec with optional limits, and draws such differences as rows of a
 * WinForms DataGridView. The static ToDataGridView creates the twelve named columns the first time
 * it runs, reserves row 0 for filter drop-downs and writes a bold, coloured header row followed by
 * one row per test in a list. The instance ToDataGridView appends one row for a single difference,
 * coloured by its DifferenceType and greyed once merged. IsValidToShowForFilterSelection decides
 * from a column-name to filter-text map whether that row is drawn at all.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Text.RegularExpressions;

namespace BriveDor
{
    public class TestParameterDifference
    {
        /// <summary>
        /// Written into the missing side's value when an Added or Deleted difference is drawn, and
        /// offered as a choice in the ThisValue and ComparingValue filter drop-downs so those rows
        /// can be picked out.
        /// </summary>
        public const string PARAMETER_DOES_NOT_EXIST_IDENTIFIER = "***DoesNotExist***";
        /// <summary>
        /// Only Added and Deleted get their own row colour in the instance ToDataGridView; Unknown,
        /// Equal and Modified are all drawn blue there.
        /// </summary>
        public enum DifferenceType
        {
            Unknown,
            Equal,
            Modified,
            Added,
            Deleted
        }
        public string TestName { get; set; }
        public string ParameterName { get; set; }
        public DifferenceType Difference { get; set; }
        public string ThisParameterValue { get; set; }
        public string ComparingParameterValue { get; set; }
        /// <summary>
        /// Derived rather than stored: it is true as soon as either side's TestSpec is set, so the
        /// parameter constructor gives false and the spec constructor gives true unless both specs
        /// passed in are null.
        /// </summary>
        public bool IsTestSpec { get { return this.ThisTestSpec != null || this.ComparingTestSpec != null; } }
        public bool IsSiteParameter { get; set; }
        /// <summary>
        /// Stays -1 until the first render stores the grid row number; later renders keep that
        /// first number, so it stays a stable id while filters move rows around.
        /// </summary>
        public int Index { get; set; }
        public bool IsMarkedForMerging { get; set; }
        public bool IsMergeDone { get; set; }
        /// <summary>
        /// None means "the spec as a whole"; any other value is appended to the ParameterType text,
        /// for example "TestSpec." followed by the enum name.
        /// </summary>
        public TestSpecParameterType TestSpecParameter { get; set; }
        public TestSpec ThisTestSpec { get; set; }
        public TestSpec ComparingTestSpec { get; set; }
        /// <summary>
        /// Optional limits; every Product, ModelVersion, System or Feature lookup in this class
        /// reads ThisTestSpecLimits first and falls back to ComparingTestSpecLimits only when it is
        /// null.
        /// </summary>
        public TestSpecLimits ThisTestSpecLimits { get; set; }
        public TestSpecLimits ComparingTestSpecLimits { get; set; }

        //
        // This object is for test parameters, not testSpecs
        //
        public TestParameterDifference(string testName, string parameterName, DifferenceType difference,
                               string thisParameterValue, string comparingParameterValue, bool isSiteParameter)
        {
            this.TestName = testName;
            this.ParameterName = parameterName;
            this.Difference = difference;
            this.ThisParameterValue = thisParameterValue;
            this.ComparingParameterValue = comparingParameterValue;
            this.IsSiteParameter = isSiteParameter;
            this.IsMarkedForMerging = false;
            this.IsMergeDone = false;
            // No spec references are set here, so ParameterType for this object can only come out
            // as "Site" or an empty string.
            this.TestSpecParameter = TestSpecParameterType.None;
            this.Index = -1;
        }
        //
        // This object is for test specs, not test parameters
        //
        public TestParameterDifference(string testName, string testLinkName, DifferenceType difference,
                               string thisParameterValue, string comparingParameterValue,
                               TestSpecParameterType testSpecParameter, TestSpec thisTestSpec, TestSpec comparingTestSpec,
                               TestSpecLimits thisTestSpecLimits = null, TestSpecLimits comparingTestSpecLimits = null)
        {
            // The test link name is kept in ParameterName, so it fills the Parameter Name column
            // and is what a "ParameterName" filter is matched against.
            this.TestName = testName;
            this.ParameterName = testLinkName;
            this.Difference = difference;
            this.ThisParameterValue = thisParameterValue;
            this.ComparingParameterValue = comparingParameterValue;
            // Forced to false so that ParameterType is decided by the spec references alone; with
            // both specs null it falls through to an empty string.
            this.IsSiteParameter = false;
            this.IsMarkedForMerging = false;
            this.IsMergeDone = false;
            this.TestSpecParameter = testSpecParameter;
            this.ThisTestSpec = thisTestSpec;
            this.ComparingTestSpec = comparingTestSpec;
            this.ThisTestSpecLimits = thisTestSpecLimits;
            this.ComparingTestSpecLimits = comparingTestSpecLimits;
            this.Index = -1;
        }

        public override string ToString()
        {
            // Pipe-separated summary in field order, e.g. test "T1", parameter "Gain", Modified,
            // values "5" and "6" give "T1 | Gain | Modified | 5 | 6".
            return String.Format("{0} | {1} | {2} | {3} | {4}", TestName, ParameterName, Difference, ThisParameterValue, ComparingParameterValue);
        }

        /// <summary>
        /// Text for the Parameter Type column and the value the ParameterType filter is matched
        /// against, with a test spec taking precedence over the site flag; e.g. a spec with
        /// TestSpecParameter None gives "TestSpec", a site parameter gives "Site", anything else
        /// "".
        /// </summary>
        public string ParameterType
        {
            get
            {
                String retVal = null;

                if (IsTestSpec) 
                {
                    if (this.TestSpecParameter == TestSpecParameterType.None)
                    {
                        retVal = "TestSpec";
                    }
                    else
                    {
                        retVal = String.Format("TestSpec.{0}", this.TestSpecParameter);
                    }
                }
                else if (IsSiteParameter)
                {
                    retVal = "Site";
                }
                else
                {
                    retVal = "";
                }

                return retVal;
            }
        }

        /// <summary>
        /// Returns true only when every active filter matches this difference; keys with a null or
        /// empty value, the "(Filter Off)" entry, unknown keys and fields that resolve to null are
        /// all skipped.
        /// </summary>
        public bool IsValidToShowForFilterSelection(Dictionary<string, string> filters)
        {
            bool retVal = true;
            // Declared outside the loop and reset for each key, so a key without a branch below
            // skips its filter.
            string filterValue = null;

            // With no filters at all every difference is shown, which is the case on the first
            // render before the filter row exists.
            if (filters == null)
            {
                return true;
            }

            foreach (KeyValuePair<string, string> pair in filters)
            {
                bool filterIncludesEmptyStrings = false;
                filterValue = null;

                // If filter is not empty
                if (!String.IsNullOrEmpty(pair.Value))
                {
                    if (pair.Key.Equals("ParameterName"))
                    {
                        filterValue = this.ParameterName;
                    }
                    else if (pair.Key.Equals("ParameterType"))
                    {
                        filterValue = this.ParameterType;
                    }
                    else if (pair.Key.Equals("Product"))
                    {
                        // When neither limits object is present filterValue stays null and this
                        // filter is skipped, so plain parameter rows are never hidden by a limits
                        // filter.
                        if (this.ThisTestSpecLimits != null)
                        {
                            filterValue = this.ThisTestSpecLimits.Product;
                        }
                        else if (this.ComparingTestSpecLimits != null)
                        {
                            filterValue = this.ComparingTestSpecLimits.Product;
                        }
                        // Set for the four limits columns only, so a row with an empty Product,
                        // ModelVersion, System or Feature still passes whatever is selected there.
                        filterIncludesEmptyStrings = true;
                    }
                    else if (pair.Key.Equals("ModelVersion"))
                    {
                        if (this.ThisTestSpecLimits != null)
                        {
                            filterValue = this.ThisTestSpecLimits.ModelVersion;
                        }
                        else if (this.ComparingTestSpecLimits != null)
                        {
                            filterValue = this.ComparingTestSpecLimits.ModelVersion;
                        }
                        filterIncludesEmptyStrings = true;
                    }
                    else if (pair.Key.Equals("System"))
                    {
                        if (this.ThisTestSpecLimits != null)
                        {
                            filterValue = this.ThisTestSpecLimits.System;
                        }
                        else if (this.ComparingTestSpecLimits != null)
                        {
                            filterValue = this.ComparingTestSpecLimits.System;
                        }
                        filterIncludesEmptyStrings = true;
                    }
                    else if (pair.Key.Equals("Feature"))
                    {
                        if (this.ThisTestSpecLimits != null)
                        {
                            filterValue = this.ThisTestSpecLimits.Feature;
                        }
                        else if (this.ComparingTestSpecLimits != null)
                        {
                            filterValue = this.ComparingTestSpecLimits.Feature;
                        }
                        filterIncludesEmptyStrings = true;
                    }
                    else if (pair.Key.Equals("ThisValue"))
                    {
                        filterValue = this.ThisParameterValue;
                    }
                    else if (pair.Key.Equals("ComparingValue"))
                    {
                        filterValue = this.ComparingParameterValue;
                    }

                    // "(Filter Off)" is the default entry of every filter drop-down and means the
                    // column is not filtered.
                    if (filterValue != null && pair.Value.Equals("(Filter Off)") == false)
                    {
                        // Turns the filter text into an anchored wildcard pattern: Regex.Escape
                        // turns "*" and "?" into "\*" and "\?", which are then swapped for ".*"
                        // and "."; e.g. "Tx*" becomes "^Tx.*$" and "A?1" becomes "^A.1$", while
                        // every other character matches only itself.
                        String searchString = String.Format("^{0}$", Regex.Escape(pair.Value).Replace(@"\*", ".*").Replace(@"\?", "."));

                        if (filterIncludesEmptyStrings == true)
                        {
                            // Adds an alternative for the empty string, e.g. "^Tx.*$" becomes
                            // "(^$)|^Tx.*$".
                            searchString = String.Format("(^$)|{0}", searchString);
                        }

                        retVal = Regex.IsMatch(filterValue, searchString);

                        if (retVal == false)
                        {
                            // The first filter that fails decides the result, so later filters are
                            // not evaluated.
                            break;
                        }
                    }
                }
            }

            // Holds the result of the last filter actually applied; when none applied it keeps its
            // initial true.
            return retVal;
        }

        /// <summary>
        /// Appends exactly one row to a grid whose columns were set up by the static
        /// ToDataGridView; names such as "TestName" and "Product" must exist as columns or the
        /// indexers fail.
        /// </summary>
        public void ToDataGridView(DataGridView dataGridView)
        {
            
            // A null grid makes this a no-op, and no properties change.
            if (dataGridView != null)
            {
                Color rowColor = Color.Black;
                Color cellColor = Color.Empty;
                if (Difference == DifferenceType.Added)
                {
                    rowColor = Color.Green;
                }
                else if (Difference == DifferenceType.Deleted)
                {
                    rowColor = Color.Red;
                }
                else
                {
                    // Equal, Modified and Unknown all land here and are drawn blue.
                    rowColor = Color.Blue;
                }

                if (IsMergeDone)
                {
                    cellColor = Color.LightGray;
                }

                // The missing side is overwritten on the object itself, so from the first render
                // on, ThisValue and ComparingValue filters and later renders see the identifier
                // string instead of the original value.
                if (Difference == DifferenceType.Added)
                {
                    ComparingParameterValue = PARAMETER_DOES_NOT_EXIST_IDENTIFIER;
                }
                else if (Difference == DifferenceType.Deleted)
                {
                    ThisParameterValue = PARAMETER_DOES_NOT_EXIST_IDENTIFIER;
                }

                int index = dataGridView.Rows.Add();
                // Only the first render stores the row number; e.g. drawn first at row 7 and later
                // at row 3 under a filter, the Index cell still reads 7.
                if (this.Index < 0)
                {
                    this.Index = index;
                }
                dataGridView.Rows[index].ReadOnly = true;
                // Column 0 is the Merge column; it is added as an ordinary column, so each row
                // gets its own check box cell showing the merge mark.
                dataGridView[0, index] = new DataGridViewCheckBoxCell();
                dataGridView[0, index].Value = this.IsMarkedForMerging;
                dataGridView["TestName", index].Value = this.TestName;
                dataGridView["ParameterName", index].Value = this.ParameterName;
                dataGridView["ThisValue", index].Value = this.ThisParameterValue;
                dataGridView["ComparingValue", index].Value = this.ComparingParameterValue;
                dataGridView["ParameterType", index].Value = this.ParameterType;

                // Plain parameter rows leave the description and limits columns empty, which is
                // also what lets the limits filters treat empty as a match for them.
                if (IsTestSpec)
                {
                    if (ThisTestSpec != null)
                    {
                        dataGridView["MeasCodeDescription", index].Value = ThisTestSpec.MeasCodeDescription;
                    }
                    else if (ComparingTestSpec != null)
                    {
                        dataGridView["MeasCodeDescription", index].Value = ComparingTestSpec.MeasCodeDescription;
                    }
                    // The four limits columns always come from the same side, This when present,
                    // so values from the two sides are never mixed in one row.
                    if (ThisTestSpecLimits != null)
                    {
                        dataGridView["Product", index].Value = ThisTestSpecLimits.Product;
                        dataGridView["ModelVersion", index].Value = ThisTestSpecLimits.ModelVersion;
                        dataGridView["System", index].Value = ThisTestSpecLimits.System;
                        dataGridView["Feature", index].Value = ThisTestSpecLimits.Feature;
                    }
                    else if (ComparingTestSpecLimits != null)
                    {
                        dataGridView["Product", index].Value = ComparingTestSpecLimits.Product;
                        dataGridView["ModelVersion", index].Value = ComparingTestSpecLimits.ModelVersion;
                        dataGridView["System", index].Value = ComparingTestSpecLimits.System;
                        dataGridView["Feature", index].Value = ComparingTestSpecLimits.Feature;
                    }
                }
                dataGridView["Index", index].Value = this.Index;

                dataGridView.Rows[index].DefaultCellStyle.ForeColor = rowColor;
                // Only a merged difference changes the background, so unmerged rows keep the
                // grid's default background.
                if (cellColor != Color.Empty)
                {
                    dataGridView.Rows[index].DefaultCellStyle.BackColor = cellColor;
                }
            }
        }

        /// <summary>
        /// Writes a bold header row such as "Added Tests:" and then one row per test in
        /// testsThatDiffer; a null list gives only the header, which is how the Modified section
        /// header is drawn.
        /// </summary>
        public static void ToDataGridView(DataGridView dataGridView, DifferenceType testDifference, List<TestParameterDifferences> testsThatDiffer)
        {
            if (dataGridView == null)
            {
                return;
            }

            // Columns are created only on an empty grid, so repeated calls reuse the same layout,
            // including any filter cells already in row 0.
            if (dataGridView.Columns.Count == 0)
            {
                dataGridView.ReadOnly = false;
                dataGridView.Columns.Add("Merge", "Merge");
                dataGridView.Columns.Add("TestName", "Test Name");
                dataGridView.Columns.Add("ParameterName", "Parameter Name");
                dataGridView.Columns.Add("ThisValue", "This Value");
                dataGridView.Columns.Add("ComparingValue", "Comparing Value");
                dataGridView.Columns.Add("ParameterType", "ParameterType");
                dataGridView.Columns.Add("MeasCodeDescription", "MeasCodeDescription");
                dataGridView.Columns.Add("Product", "Product");
                dataGridView.Columns.Add("ModelVersion", "ModelVersion");
                dataGridView.Columns.Add("System", "System");
                dataGridView.Columns.Add("Feature", "Feature");
                dataGridView.Columns.Add("Index", "Index");

                dataGridView.RowHeadersWidth = 25;
                dataGridView.Columns["Merge"].Width = 49;
                dataGridView.Columns["TestName"].Width = 325;
                dataGridView.Columns["ParameterName"].Width = 275;
                dataGridView.Columns["ThisValue"].Width = 200;
                dataGridView.Columns["ComparingValue"].Width = 200;
                dataGridView.Columns["ParameterType"].Width = 135;
                dataGridView.Columns["MeasCodeDescription"].Width = 275;
                dataGridView.Columns["Product"].Width = 150;
                dataGridView.Columns["ModelVersion"].Width = 100;
                dataGridView.Columns["System"].Width = 100;
                dataGridView.Columns["Feature"].Width = 100;
                dataGridView.Columns["Index"].Width = 45;

                // Fixed widths and no sorting keep row 0, the header rows and the blank separator
                // rows where they were added.
                dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;
                }

                dataGridView.Columns["Merge"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                // Light yellow marks the two value columns being compared.
                dataGridView.Columns["ThisValue"].DefaultCellStyle.BackColor = Color.LightYellow;
                dataGridView.Columns["ComparingValue"].DefaultCellStyle.BackColor = Color.LightYellow;
            }

            Color color = Color.Black;
            // Unlike the instance method, Unknown and Equal stay black here; only Added, Deleted
            // and Modified get a colour.
            if (testDifference == DifferenceType.Added)
            {
                color = Color.Green;
            }
            else if (testDifference == DifferenceType.Deleted)
            {
                color = Color.Red;
            }
            else if (testDifference == DifferenceType.Modified)
            {
                color = Color.Blue;
            }

            // Add a place holder, the place holder will be replaced with a filter the
            // when the filter is created
            if (dataGridView.Rows.Count == 0)
            {
                // On an empty grid this reserves row 0, which BuildFiltersSelections later fills
                // with the filter drop-downs, so the header never lands in row 0.
                dataGridView.Rows.Add();
            }

            int index = dataGridView.Rows.Add();
            dataGridView.Rows[index].ReadOnly = true;
            float fontSize = dataGridView.DefaultCellStyle.Font.Size;
            // The header row uses Tahoma, bold, three points larger than the grid's default font.
            dataGridView.Rows[index].DefaultCellStyle.Font = new Font("Tahoma", fontSize + 3, FontStyle.Bold);
            dataGridView.Rows[index].DefaultCellStyle.ForeColor = color;
            // The enum name is used directly, e.g. Deleted gives "Deleted Tests:".
            dataGridView["TestName", index].Value = string.Format("{0} Tests:", testDifference);
            dataGridView["Merge", index] = new DataGridViewCheckBoxCell();
            dataGridView["Merge", index].Value = false;

            if (testsThatDiffer != null)
            {
                foreach (TestParameterDifferences differences in testsThatDiffer)
                {
                    index = dataGridView.Rows.Add();
                    // As in the instance method, a test keeps the row number from its first render
                    // in the Index column.
                    if (differences.Index < 0)
                    {
                        differences.Index = index;
                    }
                    dataGridView.Rows[index].DefaultCellStyle.ForeColor = color;
                    dataGridView["TestName", index].Value = differences.TestName;
                    dataGridView["Index", index].Value = differences.Index;
                    dataGridView["Merge", index] = new DataGridViewCheckBoxCell();
                    dataGridView["Merge", index].Value = differences.IsMarkedForMerging;
                    if (differences.IsMergeDone)
                    {
                        // A merged test row is greyed; its text colour still follows the section
                        // colour.
                        dataGridView.Rows[index].DefaultCellStyle.BackColor = Color.LightGray;
                    }
                }
            }
        }
    }
}
