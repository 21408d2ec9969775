/*
 * Holds the differences of all compared tests keyed by test name and draws them into a
 * DataGridView whose row 0 carries filter drop-downs. ToDataGridView rebuilds everything below row
 * 0: a Modified section with each test's filtered differences, then an Added and a Deleted section
 * of whole tests. The first full render scans the drawn rows to fill the drop-downs, and any later
 * change in row 0 fires the CellValueChanged handler, which reads the selections into Filters and
 * redraws. The remaining methods set merge marks across the collection or report which test was
 * merged first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BriveDor
{
    public class TestParameterDifferencesCollection
    {
        //
        // Know the key is the test name
        //
        public Dictionary<string, TestParameterDifferences> Differences;
        /// <summary>
        /// Column name to selected filter text, read from row 0 at the start of each redraw; it
        /// stays null until the drop-downs exist, which shows every difference.
        /// </summary>
        public Dictionary<string, string> Filters;
        /// <summary>
        /// The combo box cells in row 0, keyed by column name; null means they have not been built
        /// and the next render will build them.
        /// </summary>
        private Dictionary<string, DataGridViewComboBoxCell> FilterSelections;

        public TestParameterDifferencesCollection()
        {
            Differences = new Dictionary<string, TestParameterDifferences>();
            this.Filters = null;
            this.FilterSelections = null;
        }

        public void Clear()
        {
            // Resetting Filters and FilterSelections makes the next render rebuild the drop-downs
            // from the new rows.
            this.Differences.Clear();
            this.Filters = null;
            this.FilterSelections = null;
        }

        public void ToDataGridView(DataGridView dataGridView)
        {
            List<TestParameterDifferences> added = new List<TestParameterDifferences>();
            List<TestParameterDifferences> deleted = new List<TestParameterDifferences>();
            // Delegates from the same method and target compare equal, so this new instance
            // removes and re-adds the handler attached by an earlier call.
            DataGridViewCellEventHandler eventHandler = new DataGridViewCellEventHandler(this.TestParametersCompareDataGridView_CellValueChanged);

            if (eventHandler != null)
            {
                // Detached while rows are rebuilt, so cell writes made here, including the ones
                // this method makes when called from the handler itself, do not fire another
                // redraw.
                dataGridView.CellValueChanged -= eventHandler;
            }

            if (dataGridView.Rows.Count > 0)
            {
                if (this.FilterSelections != null)
                {
                    if (this.Filters == null)
                    {
                        this.Filters = new Dictionary<string, string>();
                    }
                    else
                    {
                        this.Filters.Clear();
                    }

                    // Reads the current choice of each drop-down, so a redraw triggered by a row 0
                    // change filters with the new selection.
                    this.Filters.Add("ParameterType", dataGridView["ParameterType", 0].Value.ToString());
                    this.Filters.Add("Product", dataGridView["Product", 0].Value.ToString());
                    this.Filters.Add("ModelVersion", dataGridView["ModelVersion", 0].Value.ToString());
                    this.Filters.Add("System", dataGridView["System", 0].Value.ToString());
                    this.Filters.Add("Feature", dataGridView["Feature", 0].Value.ToString());
                    this.Filters.Add("ThisValue", dataGridView["ThisValue", 0].Value.ToString());
                    this.Filters.Add("ComparingValue", dataGridView["ComparingValue", 0].Value.ToString());
                }

                // Removes every row except row 0, so the filter drop-downs survive the rebuild.
                for (int i = dataGridView.Rows.Count - 1; i > 0; i--)
                {
                    dataGridView.Rows.RemoveAt(i);
                }
            }

            // Add an standard place holder for the Modified Test Parameters
            // This is a place holder so the filters can replace it later
            TestParameterDifference.ToDataGridView(dataGridView, TestParameterDifference.DifferenceType.Modified, null);

            // The Differences dictionary decides the order tests are drawn in; added and deleted
            // tests are gathered for their own sections, and their parameter differences are still
            // drawn here too.
            foreach (TestParameterDifferences difference in this.Differences.Values)
            {
                if (difference.IsTestAdded)
                {
                    added.Add(difference);
                }
                else if (difference.IsTestDeleted)
                {
                    deleted.Add(difference);
                }

                if (difference.DifferencesList.Count > 0)
                {
                    bool isValidTest = false;
                    foreach (TestParameterDifference d in difference.DifferencesList)
                    {
                        if (d.IsValidToShowForFilterSelection(this.Filters) == true)
                        {
                            d.ToDataGridView(dataGridView);
                            isValidTest = true;
                        }
                    }
                    // A blank row separates each test that had at least one visible difference; a
                    // test whose differences were all filtered out leaves no trace.
                    if (isValidTest == true)
                    {
                        dataGridView.Rows.Add();
                    }
                }
            }

            // This should never happen since the only way this function is called is if the test list
            // that is about to be shown has some sets of test parameters different.
            if (dataGridView.Rows.Count == 2)
            {
                // Leaves a blank row under the Modified header when no difference was drawn.
                dataGridView.Rows.Add();
            }

            // Add any added parameters to the data grid view
            TestParameterDifference.ToDataGridView(dataGridView, TestParameterDifference.DifferenceType.Added, added);

            dataGridView.Rows.Add();
            // Add any deleted parameters to the data grid view
            TestParameterDifference.ToDataGridView(dataGridView, TestParameterDifference.DifferenceType.Deleted, deleted);


            // The drop-downs are built after all rows are drawn, so they list the values of the
            // first full, unfiltered render.
            if (this.FilterSelections == null)
            {
                BuildFiltersSelections(dataGridView);
            }

            if (eventHandler != null)
            {
                dataGridView.CellValueChanged += eventHandler;
            }
        }

        //
        // This function builds the first row of every data grid view.  
        //
        private void BuildFiltersSelections(DataGridView dataGridView)
        {
            Object value = null;

            // Must be created before CreateFilterSelectorComboBox, which registers each new cell
            // in it.
            this.FilterSelections = new Dictionary<string, DataGridViewComboBoxCell>();
            DataGridViewComboBoxCell parameterTypeCell = CreateFilterSelectorComboBox("ParameterType", dataGridView);
            DataGridViewComboBoxCell productCell = CreateFilterSelectorComboBox("Product", dataGridView);
            DataGridViewComboBoxCell modelVersionCell = CreateFilterSelectorComboBox("ModelVersion", dataGridView);
            DataGridViewComboBoxCell systemCell = CreateFilterSelectorComboBox("System", dataGridView);
            DataGridViewComboBoxCell featureCell = CreateFilterSelectorComboBox("Feature", dataGridView);
            DataGridViewComboBoxCell thisValueCell = CreateFilterSelectorComboBox("ThisValue", dataGridView);
            DataGridViewComboBoxCell compareValueCell = CreateFilterSelectorComboBox("ComparingValue", dataGridView);

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                value = row.Cells["ParameterType"].Value;
                // Row 0 is scanned too; its new cell already holds "(Filter Off)", which is
                // already an item, so the Contains check keeps it from being added twice.
                if (value != null && !String.IsNullOrEmpty(value.ToString()) &&
                    parameterTypeCell.Items.Contains(value.ToString()) == false)
                {
                    parameterTypeCell.Items.Add(value.ToString());
                }

                value = row.Cells["Product"].Value;
                if (value != null && !String.IsNullOrEmpty(value.ToString()) &&
                    productCell.Items.Contains(value.ToString()) == false)
                {
                    productCell.Items.Add(value.ToString());
                }

                value = row.Cells["ModelVersion"].Value;
                if (value != null && !String.IsNullOrEmpty(value.ToString()) &&
                    modelVersionCell.Items.Contains(value.ToString()) == false)
                {
                    modelVersionCell.Items.Add(value.ToString());
                }

                value = row.Cells["System"].Value;
                if (value != null && !String.IsNullOrEmpty(value.ToString()) &&
                    systemCell.Items.Contains(value.ToString()) == false)
                {
                    systemCell.Items.Add(value.ToString());
                }

                value = row.Cells["Feature"].Value;
                if (value != null && !String.IsNullOrEmpty(value.ToString()) &&
                    featureCell.Items.Contains(value.ToString()) == false)
                {
                    featureCell.Items.Add(value.ToString());
                }
            }

            // The value columns get no scanned values, only the missing-value identifier and
            // "(Filter Off)".
            thisValueCell.Items.Add("***DoesNotExist***");
            compareValueCell.Items.Add("***DoesNotExist***");
            // With wildcard matching, "TestSpec*" selects every test spec row, e.g. both
            // "TestSpec" and "TestSpec." followed by a parameter name.
            parameterTypeCell.Items.Add("TestSpec*");
        }

        private DataGridViewComboBoxCell CreateFilterSelectorComboBox(string name, DataGridView dataGridView)
        {
            DataGridViewComboBoxCell cell = new DataGridViewComboBoxCell();

            // Items are sorted, so the list order does not depend on the order rows were scanned.
            cell.FlatStyle = FlatStyle.Popup;
            cell.Sorted = true;
            cell.Items.Add("(Filter Off)");
            cell.Value = "(Filter Off)";
            dataGridView[name, 0] = cell;
            this.FilterSelections.Add(name, cell);

            return cell;
        }

        /// <summary>
        /// Marks every test and every parameter difference for merging, including ones whose merge
        /// is already done.
        /// </summary>
        public void SetAllDifferencesForMerging()
        {
            foreach (TestParameterDifferences difference in this.Differences.Values)
            {
                difference.IsMarkedForMerging = true;
                foreach (TestParameterDifference difference2 in difference.DifferencesList)
                {
                    difference2.IsMarkedForMerging = true;
                }
            }
        }

        private void TestParametersCompareDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView = (DataGridView)sender;
            
            // First row of the data grid view holds the filters
            // If the cell changed to row[0], then one of the filters
            // was changed.  Need to redraw the tables with the filters applied
            if (e.RowIndex == 0)
            {
                this.ToDataGridView(dataGridView);
            }
        }

        /// <summary>
        /// Marks each test spec difference not yet merged whose Product, taken from This limits or
        /// else Comparing limits, equals product, and returns how many were marked, counting any
        /// that were marked already; product must not be null since Equals is called on it.
        /// </summary>
        public int SetProductEnhancedLimitsForMerging(string product)
        {
            int count = 0;

            foreach (TestParameterDifferences difference in this.Differences.Values)
            {
                foreach (TestParameterDifference difference2 in difference.DifferencesList)
                {
                    if( difference2.IsTestSpec && difference2.IsMergeDone == false )
                    {
                        string diffProduct = null;
                        if( difference2.ThisTestSpecLimits != null )
                        {
                            diffProduct = difference2.ThisTestSpecLimits.Product;             
                        }
                        else if( difference2.ComparingTestSpecLimits != null )
                        {
                            diffProduct = difference2.ComparingTestSpecLimits.Product;
                        }

                        if (product.Equals(diffProduct))
                        {
                            difference2.IsMarkedForMerging = true;
                            count++;
                        }
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Name of the first test, in the dictionary's enumeration order, that is merged itself or
        /// has at least one merged difference; null when nothing has been merged.
        /// </summary>
        public string FirstTestMerged 
        { 
            get
            {
                String retVal = null;

                foreach (TestParameterDifferences difference in this.Differences.Values)
                {
                    if (difference.IsMergeDone)
                    {
                        retVal = difference.TestName;
                    }
                    else
                    {
                        foreach( TestParameterDifference difference2 in difference.DifferencesList )
                        {
                            if (difference2.IsMergeDone)
                            {
                                retVal = difference.TestName;
                            }
                        }
                    }

                    // A null or empty name does not end the search, so only a test with a
                    // non-empty name is returned.
                    if (string.IsNullOrEmpty(retVal) == false)
                    {
                        break;
                    }
                }

                return retVal;
            } 
        }
    }
}
