/*
 * Builds the analyzer test list from the cached carrier, model and recipe selections, restores
 * saved test choices and order, and handles several main-form menu, link and key events.
 * ResetTests fills the test list and the complaint-type box from the triage recipe. ReloadTests
 * calls it only when the list is empty, then checks the saved tests and moves rows so the saved
 * order is reproduced. ReloadValidationOptions fills the memory-size box from a serialized
 * validation list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio {
    /// <summary>Main form for BelreLio.</summary>
    public partial class MainForm : Form {

        private void ResetTests() {
            ICache cache = Moto.AppOptions.Cache;
            string netType = cache.Read<string>("UserSelectedCarrier", string.Empty);
            string model = cache.Read<string>("UserSelectedModel", string.Empty);

            // Stays None when the cached recipe type is empty or whitespace; a non-empty name that
            // is not a UseCase member makes Enum.Parse throw.
            UseCase recipe = UseCase.None;
            string recipeType = cache.Read<string>("UserSelectedRecipeType", string.Empty);
            if (recipeType.Trim() != string.Empty)
                recipe = (UseCase) Enum.Parse(typeof(UseCase), recipeType);

            DeviceProfile.CitRecipe citRecipe = Moto.Rsd.GetTriageRecipe(recipe, netType, model);

            uxAnalyzerList.Items.Clear();

            List<string> allTypes = new List<string>();
            int stepIndex = 1;
            foreach (DeviceProfile.CitRecipe.Test test in citRecipe.Tests) {

                // The "Frontend" label appears only in the row's types column; allTypes gathers
                // just the tests' ComplaintTypes, so the type box lists "Frontend" only if some
                // test declares it there.
                List<string> complaintTypes = new List<string>();
                if (test.Frontend)
                    complaintTypes.Add("Frontend");

                complaintTypes.AddRange(test.ComplaintTypes);
                foreach (string type in test.ComplaintTypes)
                    if (! allTypes.Contains(type))
                        allTypes.Add(type);

                // Columns are step number, up arrow, down arrow, test name, friendly name and
                // types; ReloadTests reads the test name from sub-item 3.
                ListViewItem testItem = new ListViewItem(new string[] {
                    stepIndex.ToString(), "˄", "˅", test.Name, Moto.Locale.FriendlyName(test.Name),
                    Moto.Convert.ToCommaSeparated(complaintTypes)
                    });

                // Frontend tests and tests with a "noComplaint" type start checked.
                if (test.Frontend || test.ComplaintTypes.Contains("noComplaint"))
                    testItem.Checked = true;

                uxAnalyzerList.Items.Add(testItem);
                stepIndex++;
            }

            // In WinForms, -2 sizes this column to its header text and -1 sizes the others to
            // their longest item.
            uxStepAnalyzerHeader.Width = -2;
            uxUpHeader.Width = -1;
            uxDownHeader.Width = -1;
            uxTestHeader.Width = -1;
            uxDescriptionHeader.Width = -1;
            uxTypesHeader.Width = -1;

            uxComplaintTypesBox.Items.Clear();
            foreach (string type in allTypes)
                uxComplaintTypesBox.Items.Add(type);

            if (uxComplaintTypesBox.Items.Count > 0)
                uxComplaintTypesBox.SelectedIndex = 0;

        }

        private void ReloadTests() {
            if (uxAnalyzerList.Items.Count > 0) return;

            string desiredTests = Moto.AppOptions.Cache.Read<string>("UserSelectedCitTests", string.Empty);
            // An empty cache value splits into a single empty name, which matches no row, so every
            // test ends unchecked.
            List<string> desiredList = new List<string>(desiredTests.Split(','));

            ResetTests();

            foreach (ListViewItem testItem in uxAnalyzerList.Items) {
                string testName = testItem.SubItems[3].Text;
                testItem.Checked = desiredList.Contains(testName);
            }

            // Now we place the tests at the right index in the list
            if (uxAnalyzerList.Items.Count > 0) {

                // Despite its name, this cursor stops on checked rows; each saved name claims the
                // next checked row in turn. Example: rows A, B, C all checked, saved "C,A": the
                // cursor lands on 0 (A), C is found at 2, distance is 2, and ReorderAnalyzerList
                // is called with 2 and then 1; the next name, A, then takes the next checked row.
                int nextUncheckedIndex = -1;
                foreach (string test in desiredList) {

                    // A saved name the recipe no longer has claims no slot.
                    if (! uxAnalyzerList.Items.Cast<ListViewItem>().Any(it => it.SubItems[3].Text == test))
                        continue;

                    ListViewItem item = null;
                    do {
                        nextUncheckedIndex++;
                        if (nextUncheckedIndex >= uxAnalyzerList.Items.Count) {
                            item = null;
                            break;
                        }

                        item = uxAnalyzerList.Items[nextUncheckedIndex];
                    } while (! item.Checked);

                    // Running out of checked rows ends the reordering.
                    if (item == null) break;

                    if (item.Checked && (item.SubItems[3].Text != test)) {
                        int moveToIndex = -1;
                        foreach (ListViewItem it in uxAnalyzerList.Items) {
                            // The row lookup here ignores case, while the existence check above
                            // matches names exactly.
                            if (it.SubItems[3].Text.ToLowerInvariant() == test.ToLowerInvariant()) {
                                moveToIndex = uxAnalyzerList.Items.IndexOf(it);
                                break;
                            }
                        }

                        if (moveToIndex > -1) {
                            int distance = moveToIndex - nextUncheckedIndex;
                            // Rows above the cursor were filled by earlier saved names, so the
                            // matching row is expected further down.
                            Moto.Log.Assert(TAG, distance > 0, "Distance should be positive: " + distance);
                            // Calls ReorderAnalyzerList once per row of distance, with indices
                            // running from moveToIndex down to nextUncheckedIndex + 1.
                            foreach (int i in Enumerable.Range(0, distance)) {
                                ReorderAnalyzerList(moveToIndex - i, true);
                            }
                        }
                    }
                }

            }

        }

        public void ReloadValidationOptions() {

            ICache cache = Moto.AppOptions.Cache;
            SortedList<string, string> validationList = Moto.Serialize.Load<SortedList<string, string>>("ConfigInfo.Validation");
            // A missing or empty validation list leaves the memory-size box untouched.
            if (validationList == null || validationList.Count < 1)
                return;

            // Memory sizes
            if (validationList.ContainsKey("MemorySizes")) {
                string size = cache.Read<string>("UserSelectedMemorySize", string.Empty);
                string[] memsizes = validationList["MemorySizes"].Split(',');
                uxMemorySizeBox.Items.Clear();
                foreach (string memsize in memsizes)
                    uxMemorySizeBox.Items.Add(memsize);

                // Selects the cached memory size when it is one of the listed sizes; otherwise
                // selects the first entry.
                int memsize_index = uxMemorySizeBox.Items.IndexOf(size);
                if (memsize_index > -1)
                    uxMemorySizeBox.SelectedIndex = memsize_index;
                else if (uxMemorySizeBox.Items.Count > 0)
                    uxMemorySizeBox.SelectedIndex = 0;
            }

        }

        private void uxProcessAllButton_Click(object sender, EventArgs e) {
            StartUseCaseMulti(currentUseCase);
        }

        private void uxOptionsMenu_Click(object sender, EventArgs e) {
            // The login check runs only when the StationOptionsLock cache value is true, because
            // the && stops evaluation when the lock is off.
            if (Moto.AppOptions.Cache.Read("StationOptionsLock", false) && !loginManager.SecurityCheck()) {
                string message = Moto.Locale.Xlate("Login failed, cannot modify Options");
                string title = Moto.Locale.Xlate("Login Failed");
                Moto.User.Ok(message, title);
                return;
            }

            OptionsForm.ShowOptions();
            // Settings are reloaded after the options dialog returns, so the form picks up any
            // changes made there.
            LoadSettings();
        }

        private void uxErrorReportMenu_Click(object sender, EventArgs e) {
            GenerateErrorReport();
        }

        private void uxPrintMenu_Click(object sender, EventArgs e) {
            PrintTextLog();
        }

        private void uxRefreshButton_Click(object sender, EventArgs e) {
            RefreshDeviceStatus();
        }
        private void uxSupportLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            OpenSupportLink();
        }

        private void uxProblemLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            OpenProblemLink();
        }

        private void uxDeviceDataList_KeyDown(object sender, KeyEventArgs e) {
            if (e.Control && e.KeyCode == Keys.C) {
                ListView view = (ListView) sender;
                // Ctrl+C copies only when exactly one row is selected.
                if (view.SelectedItems.Count > 0 && view.SelectedItems.Count < 2) {
                    ListViewItem item = view.SelectedItems[0];
                    if (item.SubItems.Count > 1) {
                        // The copied text is the trimmed second column, and rows without that
                        // column are ignored.
                        string dataValue = item.SubItems[1].Text.Trim();
                        Moto.Thread.Run(delegate {
                            Clipboard.SetText(dataValue);
                        }, true);
                    }
                }
            }
        }

    }

}
