/*
 * Drives the multi-device test screen. It starts a use case on one port or on every unlocked port,
 * and turns the step and data callbacks from the recipe run into rows in two lists: a summary list
 * with one row per port, and a per-port list with one row per step. A run starts with
 * StartUseCase, which shows the expected steps through ShowSteps. Each reported step then goes
 * through ShowResult into ShowMultiUpStatus and ShowDeviceResult. The shared deviceResults map
 * holds each port's final result, which sets that port's summary row colour. The same file also
 * sets up the carrier, model, recipe and firmware pickers for the chosen use case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZendaZa;
using Torlalio;
using Color = System.Drawing.Color;

namespace BelreLio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Creates or updates the summary row for a port. A null string or a step/total of -1
        /// leaves that field as it is. When incrementStep is true it adds one to the stored step
        /// and ignores currentStep. Column widths, row colour and sort order are redone only when
        /// some field actually changed.
        /// </summary>
        private void ShowMultiUpStatus(int portNumber, int currentStep, int totalSteps, string state, string status,
            string result, bool incrementStep)
        {
            ListViewItem item = null;

            // The row is found by matching its first column to the port number. The loop does not
            // stop early, so if two rows match, the last one is used.
            foreach (ListViewItem row in uxMultiUpResultsList.Items)
            {
                if (row.Text == portNumber.ToString())
                {
                    item = row;
                }
            }

            if (item == null)
            {
                // A new row starts at "0/0" because the parse below needs the "step/total" format
                // to have both numbers.
                item = new ListViewItem(new[]
                {
                    portNumber.ToString(),
                    "0/0",
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty
                });
                uxMultiUpResultsList.Items.Add(item);
            }

            var anythingChanged = false;

            // The step column is the only place the progress counter is stored. It is read back
            // from its text, so every write to it must keep the "step/total" form.
            var oldProgress = item.SubItems[1].Text.Split('/');
            var oldStep = int.Parse(oldProgress[0]);
            var oldTotal = int.Parse(oldProgress[1]);
            var oldState = item.SubItems[3].Text;
            var oldStatus = item.SubItems[4].Text;
            var oldResult = item.SubItems[5].Text;

            if (incrementStep)
            {
                anythingChanged = true;
                oldStep++;
            }
            else if (currentStep > -1 && oldStep != currentStep)
            {
                anythingChanged = true;
                oldStep = currentStep;
            }

            if (totalSteps > -1 && oldTotal != totalSteps)
            {
                anythingChanged = true;
                oldTotal = totalSteps;
            }

            if (state != null && oldState != state)
            {
                anythingChanged = true;
                oldState = state;
            }

            if (status != null && oldStatus != status)
            {
                anythingChanged = true;
                oldStatus = status;
            }

            if (result != null && oldResult != result)
            {
                anythingChanged = true;
                oldResult = result;
            }

            if (anythingChanged)
            {
                var percentage = string.Empty;
                // A percentage is shown only when the total is above 1. For example, step 2 of 3
                // gives 66.67, which rounds to "67%". A total of 0 or 1 leaves the column blank.
                if (oldTotal > 1)
                {
                    percentage = ((int)Math.Round((double)oldStep / oldTotal * 100)) + "%";
                }

                item.SubItems[1].Text = oldStep + "/" + oldTotal;
                item.SubItems[2].Text = percentage;
                item.SubItems[3].Text = oldState;
                item.SubItems[4].Text = oldStatus;
                item.SubItems[5].Text = oldResult;

                uxPortHeader.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                uxStepHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                uxPercentageHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                uxStateHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                uxResultHeader.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

                // Every column except status adds its width plus 30 pixels of padding. Whatever is
                // left of the client width, after the vertical scrollbar, goes to the status
                // column.
                var usedWidth = 0;
                foreach (ColumnHeader column in uxMultiUpResultsList.Columns)
                {
                    if (column != uxStatusHeader)
                    {
                        usedWidth += column.Width + 30;
                    }
                }

                var leftoverWidth = uxMultiUpResultsList.ClientSize.Width -
                                    SystemInformation.VerticalScrollBarWidth - usedWidth;
                Log.Assert(TAG, leftoverWidth > 0, "Column width leftover should be positive");
                uxStatusHeader.Width = leftoverWidth;

                // The colour comes from deviceResults, not from the result text. A port with no
                // entry, or one reset to Unknown, shows white.
                var finalResult = StepResult.Unknown;
                if (deviceResults.ContainsKey(portNumber))
                {
                    finalResult = deviceResults[portNumber];
                }

                if (finalResult == StepResult.Unknown)
                {
                    item.BackColor = Color.White;
                }
                else
                {
                    item.BackColor = ResultColor(finalResult);
                }

                uxMultiUpResultsList.Sort();
            }
        }

        private void ShowMultiUpSettings(int devicesReady, UseCase? useCase)
        {
            // A negative devicesReady leaves the ready count and the button untouched. Zero
            // disables the process-all button. Exactly one uses the singular label.
            if (devicesReady >= 0)
            {
                uxProcessAllButton.Enabled = devicesReady > 0;
                var readyText = Locale.Xlate(" Devices Ready");
                if (devicesReady == 1)
                {
                    readyText = Locale.Xlate(" Device Ready");
                }

                uxDevicesReadyLabel.TextInvoke(devicesReady + readyText);
            }

            // A null use case skips all picker layout, so callers can update only the ready count.
            if (useCase != null)
            {
                var cache = AppOptions.Cache;
                uxProcessAllButton.TextInvoke(Locale.FriendlyName(useCase.ToString()) + Locale.Xlate(" All"), false);

                // These use cases need a carrier and model choice. All other use cases hide both
                // pickers.
                if (useCase == UseCase.PopCalibration ||
                    useCase == UseCase.GpsCal ||
                    useCase == UseCase.ConfigurationExport ||
                    useCase == UseCase.NvReadWrite ||
                    useCase == UseCase.ConfigurationMake ||
                    useCase == UseCase.BlankingFusingWrite ||
                    useCase == UseCase.ValidationStatus ||
                    useCase == UseCase.GpsCalProgram ||
                    useCase == UseCase.GpsCalOven ||
                    useCase == UseCase.AudioCalibrate ||
                    useCase == UseCase.BootUpdateWrite ||
                    useCase == UseCase.ConfigurationCheck ||
                    useCase == UseCase.Airplane ||
                    useCase == UseCase.TemperatureRead ||
                    useCase == UseCase.TemperatureInspect ||
                    useCase == UseCase.ValidationCollect ||
                    useCase == UseCase.UltraOven ||
                    useCase == UseCase.ConfigurationJig ||
                    useCase == UseCase.Hist ||
                    useCase == UseCase.SensorCalibrate ||
                    useCase == UseCase.SensorTuner ||
                    useCase == UseCase.ReadRfCalibrate ||
                    useCase == UseCase.RfCalibrationValidation ||
                    useCase == UseCase.ConfigurationRestoreFunctional)
                {
                    uxCarrierBox.Visible = true;
                    uxCarrierLabel.Visible = true;
                    uxModelBox.Visible = true;
                    uxModelLabel.Visible = true;

                    uxCarrierBox.Items.Clear();
                    uxModelBox.Items.Clear();

                    // The empty first entry lets the operator leave the carrier unselected.
                    uxCarrierBox.Items.Add(string.Empty);
                    foreach (var carrier in Rsd.GetCarriers())
                    {
                        uxCarrierBox.Items.Add(carrier);
                    }

                    // The last choices the operator made are restored from the options cache. A
                    // saved value that is no longer in the list is ignored.
                    var selectedCarrier = cache.Read("UserSelectedCarrier", string.Empty);
                    var selectedModel = cache.Read("UserSelectedModel", string.Empty);

                    var carrierIndex = uxCarrierBox.Items.IndexOf(selectedCarrier);
                    if (carrierIndex > -1)
                    {
                        uxCarrierBox.SelectedIndex = carrierIndex;
                        // The model list was cleared above, so this lookup finds a match only if
                        // setting the carrier index has already filled the model box again.
                        var modelIndex = uxModelBox.Items.IndexOf(selectedModel);
                        if (modelIndex > -1)
                        {
                            uxModelBox.SelectedIndex = modelIndex;
                        }
                    }

                    // Adding a control to another Controls collection moves it out of its old
                    // parent. So for these two use cases the pickers move onto the analyzer panel;
                    // otherwise they move back onto the results page.
                    if (useCase == UseCase.ConfigurationMake || useCase == UseCase.ConfigurationCheck)
                    {
                        uxCitAnalyzer.Controls.Add(uxCarrierBox);
                        uxCitAnalyzer.Controls.Add(uxCarrierLabel);
                        uxCitAnalyzer.Controls.Add(uxModelBox);
                        uxCitAnalyzer.Controls.Add(uxModelLabel);

                        uxCitAnalyzer.Text = Locale.FriendlyName(useCase.ToString());

                        // A failure in ReloadTests is logged and swallowed, so the rest of the
                        // layout still runs.
                        try
                        {
                            ReloadTests();
                        }
                        catch (Exception e)
                        {
                            Log.Warning(TAG, e.Message);
                            Log.Verbose(TAG, e.ToString());
                        }
                    }
                    else
                    {
                        uxMultiUpResultsPage.Controls.Add(uxCarrierBox);
                        uxMultiUpResultsPage.Controls.Add(uxCarrierLabel);
                        uxMultiUpResultsPage.Controls.Add(uxModelBox);
                        uxMultiUpResultsPage.Controls.Add(uxModelLabel);
                    }

                    if (useCase == UseCase.ValidationStatus)
                    {
                        ReloadValidationOptions();
                    }
                }
                else
                {
                    uxCarrierBox.Visible = false;
                    uxCarrierLabel.Visible = false;
                    uxModelBox.Visible = false;
                    uxModelLabel.Visible = false;
                }

                // These four use cases also need a recipe and a firmware file. The model box
                // shrinks to 160 to make room for them; otherwise it goes back to 320.
                if (useCase == UseCase.ConfigurationExport ||
                    useCase == UseCase.NvReadWrite ||
                    useCase == UseCase.BlankingFusingWrite ||
                    useCase == UseCase.BootUpdateWrite)
                {
                    uxRecipeBox.Visible = true;
                    uxRecipeLabel.Visible = true;
                    uxFirmwareFileBox.Visible = true;
                    uxFirmwareFileLabel.Visible = true;
                    uxFirmwareFileBrowseButton.Visible = true;
                    uxModelLabel.Width = 160;
                    uxModelBox.Width = 160;

                    var selectedCarrier = cache.Read("UserSelectedCarrier", string.Empty);
                    var selectedModel = cache.Read("UserSelectedModel", string.Empty);

                    // The recipe list is built from the cached carrier and model, not from what
                    // the pickers now show.
                    CreateRecipeList(selectedCarrier, selectedModel, useCase);

                    var selectedRecipe = cache.Read("UserSelectedRecipe", string.Empty);
                    var recipeIndex = uxRecipeBox.Items.IndexOf(selectedRecipe);
                    if (recipeIndex > -1)
                    {
                        uxRecipeBox.SelectedIndex = recipeIndex;
                    }

                    uxFirmwareFileBox.Text = "None"; // Hack to get the layout to settle before setting the desired value
                    uxFirmwareFileBox.Text = string.Empty;
                }
                else
                {
                    uxRecipeBox.Visible = false;
                    uxRecipeLabel.Visible = false;
                    uxFirmwareFileBox.Visible = false;
                    uxFirmwareFileLabel.Visible = false;
                    uxFirmwareFileBrowseButton.Visible = false;
                    uxModelLabel.Width = 320;
                    uxModelBox.Width = 320;
                }

                // This runs after the else branch above, which set the width to 320 for these use
                // cases. It narrows the model picker back to 160.
                if (useCase == UseCase.ConfigurationMake ||
                    useCase == UseCase.ConfigurationCheck)
                {
                    uxModelLabel.Width = 160;
                    uxModelBox.Width = 160;
                }
            }
        }

        private void ShowCarrierSettings(string carrier)
        {
            // A change of carrier clears the models, recipes and recipe types. An empty carrier
            // leaves all three empty.
            uxModelBox.Items.Clear();
            uxRecipeBox.Items.Clear();
            uxRecipeTypeBox.Items.Clear();

            if (carrier == string.Empty)
            {
                return;
            }

            // The empty first entry means no model is chosen until the operator picks one.
            uxModelBox.Items.Add(string.Empty);
            foreach (var phoneModel in Rsd.GetPhoneModelsFromCarrier(carrier))
            {
                uxModelBox.Items.Add(phoneModel);
            }
        }

        private void CreateRecipeList(string carrier, string phoneModel, UseCase? useCase)
        {
            // The recipe box is cleared even when an input is missing, so an old list never stays
            // on screen.
            uxRecipeBox.Items.Clear();
            if (carrier == string.Empty || phoneModel == string.Empty || useCase == null)
            {
                return;
            }

            var useCaseList = Rsd.GetUseCasesFromCarrierPhoneModel(carrier, phoneModel);
            // ConfigurationExport offers every use case that the carrier/model pair supports. Any
            // other use case offers only itself, and only when the pair supports it; otherwise
            // just the empty entry is added.
            var recipeList = useCase == UseCase.ConfigurationExport ? useCaseList : useCaseList.Contains(useCase.ToString()) ? new List<string> { useCase.ToString() } : new List<string>();

            uxRecipeBox.Items.Add(string.Empty);
            foreach (var recipe in recipeList)
            {
                uxRecipeBox.Items.Add(recipe);
            }

            uxRecipeTypeBox.Items.Clear();
            // Only the allowed use cases whose triage recipe for this carrier/model has at least
            // one test are listed. The first one is selected when any exist.
            foreach (var useCaseRecipe in allowedUseCases)
            {
                var numTests = Rsd.GetTriageRecipe(useCaseRecipe, carrier, phoneModel).Tests.Count;
                if (numTests >= 1)
                {
                    uxRecipeTypeBox.Items.Add(useCaseRecipe.ToString());
                }
            }

            if (uxRecipeTypeBox.Items.Count > 0)
            {
                uxRecipeTypeBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Empties the port's step list and sets its final result back to Unknown. The next summary
        /// update will then paint that port's row white.
        /// </summary>
        private void ClearDeviceResults(int portNumber)
        {
            var panel = deviceResultsPanels[portNumber];

            var deviceResultsList = (ListView)DeviceControl(panel, uxDeviceResultsList, portNumber);
            deviceResultsList.Items.Clear();

            deviceResults[portNumber] = StepResult.Unknown;
        }

        /// <summary>
        /// Does nothing before the device manager exists. Each port from 1 to PortCount is checked.
        /// </summary>
        private void RefreshDeviceStatus()
        {
            if (deviceManager == null)
            {
                return;
            }

            var devices = deviceManager.Devices;
            foreach (var portNumber in Enumerable.Range(1, PortCount))
            {
                // A port with no device loses both its step list and its summary row.
                if (!devices.ContainsKey(portNumber))
                {
                    ClearDeviceResults(portNumber);
                    RemoveMultiUpStatus(portNumber);
                }
                else
                {
                    var device = devices[portNumber];
                    // Locked devices are skipped, so their results stay on screen. Unlocked
                    // devices are reset to an idle state, with a "0/0" count and an empty
                    // percentage.
                    if (!device.Locked)
                    {
                        ClearDeviceResults(portNumber);
                        device.UpdateState(string.Empty, false);
                        device.UpdateStatus(string.Empty, 0);
                        ShowMultiUpStatus(portNumber, 0, 0, string.Empty, string.Empty, "Idle", false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the port's error label and creates or updates one step row. A null errorDescription
        /// leaves the label alone, while an empty string clears it. A null step name updates only
        /// the label, which is how ShowData reports messages.
        /// </summary>
        private void ShowDeviceResult(int portNumber, string stepName, StepResult result, string errorDescription)
        {
            var panel = deviceResultsPanels[portNumber];

            if (errorDescription != null)
            {
                var errorDescriptionLabel = (Label)DeviceControl(panel, uxErrorDescriptionLabel, portNumber);
                errorDescriptionLabel.Text = errorDescription;
            }

            if (stepName == null)
            {
                return;
            }

            var deviceResultsList = (ListView)DeviceControl(panel, uxDeviceResultsList, portNumber);
            ListViewItem resultRow = null;
            // Rows are matched on their Tag, which holds the raw step name; the visible text is
            // the translated name. The number column is the row's position plus one when it was
            // added.
            foreach (ListViewItem row in deviceResultsList.Items)
            {
                if ((string)row.Tag == stepName)
                {
                    resultRow = row;
                }
            }

            if (resultRow == null)
            {
                resultRow = new ListViewItem(new string[]
                {
                    (deviceResultsList.Items.Count + 1).ToString(),
                    Locale.FriendlyName(stepName),
                    string.Empty
                });
                resultRow.Tag = stepName;
                deviceResultsList.Items.Add(resultRow);
            }

            // This runs only when the last row gets a real result. It scrolls to the last other
            // row that already has text in its final column, or to row 0 if there is none.
            if (deviceResultsList.Items.IndexOf(resultRow) == deviceResultsList.Items.Count - 1 &&
                result != StepResult.Unknown)
            {
                // ensure the last already-finished item is visible,
                // because the list jumps if the end of the list is visible
                var anchorRowIndex = 0;
                foreach (ListViewItem row in deviceResultsList.Items)
                {
                    if (row != resultRow && row.SubItems[row.SubItems.Count - 1].Text.Trim() != string.Empty)
                    {
                        anchorRowIndex = deviceResultsList.Items.IndexOf(row);
                    }
                }

                deviceResultsList.EnsureVisible(anchorRowIndex);
            }

            // Unknown is shown as a blank cell rather than the word "Unknown".
            var resultText = result.ToString();
            if (result == StepResult.Unknown)
            {
                resultText = string.Empty;
            }

            resultRow.SubItems[2].Text = resultText;
            resultRow.BackColor = ResultColor(result);
        }

        /// <summary>
        /// Adds a detail row for a step whose name contains a hyphen, showing the measured value
        /// and its low and high limits. Names without a hyphen are ignored.
        /// </summary>
        private void ShowStepSubResult(int portNumber, StepInfo stepInfo, StepResult result, string errorDescription)
        {
            var stepName = stepInfo.StepName;

            if (!stepName.Contains("-"))
                return;

            var panel = deviceResultsPanels[portNumber];

            if (errorDescription != null) 
            {
                var errorDescriptionLabel = (Label)DeviceControl(panel, uxErrorDescriptionLabel, portNumber);
                errorDescriptionLabel.Text = errorDescription;
            }

            if (stepName == null)
                return;

            var deviceResultsList = (ListView)DeviceControl(panel, uxDeviceResultsList, portNumber);
            ListViewItem mainTestItem = null;
            foreach (ListViewItem row in deviceResultsList.Items)
            {
                // The parent row is the last row whose Tag, cut at the first hyphen and trimmed,
                // matches the same part of this step's name. For example, a step named "Audio -
                // Left" belongs under the "Audio" row.
                if (row.Tag != null && ((string)row.Tag).Split('-')[0].Trim() ==stepName.Split('-')[0].Trim())
                {
                    mainTestItem = row;
                }
            }

            if (mainTestItem != null)
            {
                var index = deviceResultsList.Items.IndexOf(mainTestItem);
                ListViewItem subResultRow = new ListViewItem(new string[]
                {
                    string.Empty, Locale.FriendlyName(stepName), stepInfo.TestValue.ToString() ,stepInfo.LowLimit.ToString(), stepInfo.HighLimit.ToString()
                });
                subResultRow.Tag = stepName;
                // Each sub-result is inserted directly below its parent. Later sub-results
                // therefore appear above earlier ones, and a repeated name adds another row.
                subResultRow = deviceResultsList.Items.Insert(index + 1, subResultRow);
                // Both limits are inclusive. A value outside the low/high range gets the failed
                // colour as its text colour.
                if (!(stepInfo.TestValue >= stepInfo.LowLimit && stepInfo.TestValue <= stepInfo.HighLimit))
                {
                    subResultRow.ForeColor = ResultColor(StepResult.Failed);
                }

                subResultRow.EnsureVisible();
            }

            // If there is no parent row, the sub-result is only logged and nothing is shown.
            if (mainTestItem == null)
            {
                var messageWarning = $"Main Test Item not found for sub step result:{stepName}, so can't display sub result on UI.";
                Log.Error(TAG, messageWarning);
            }
        }


        private void ShowResult(int portNumber, UseCase useCase, string stepName, StepResult result)
        {
            // All of the work runs inside ControlInvoke. Sub-steps (names with a hyphen) are
            // dropped in this overload.
            this.ControlInvoke(() =>
            {
                var cache = AppOptions.Cache;

                if (stepName.Contains("-"))
                {
                    return;
                }

                var resultRow = false;
                // Only a step whose name equals the use case name carries the final result. Every
                // other step just moves the port's progress counter up by one.
                if (stepName == useCase.ToString())
                {
                    resultRow = true;
                }

                string finalResult = null;
                var incrementStep = true;
                if (resultRow)
                {
                    finalResult = result.ToString();
                    incrementStep = false;

                    // Saving the final result here means the ShowMultiUpStatus call below already
                    // colours the summary row for it.
                    deviceResults[portNumber] = result;

                    // A report is made after every final result when AutoReport is set. With only
                    // AutoFailureReport set, it is made for any final result other than Passed.
                    var autoReport = cache.Read("AutoReport", false);
                    var autoFailureReport = cache.Read("AutoFailureReport", false);
                    if (autoReport || (autoFailureReport && result != StepResult.Passed))
                    {
                        GenerateErrorReport(false);
                    }
                }

                ShowMultiUpStatus(portNumber, -1, -1, null, null, finalResult, incrementStep);

                ShowDeviceResult(portNumber, stepName, result, null);

                // A failed operator audit turns on CitQuitDisabled and starts the same use case
                // again on the same port. A final Passed turns the flag off. Any other final
                // result leaves it as it was.
                if (resultRow && result == StepResult.AuditFailed)
                {
                    var auditFailureMessage =
                        Locale.Xlate(
                            "WARNING: You have failed a random operator audit. This failure has been logged and will be reviewed. Testing will now restart. Please follow all testing instructions carefully.");

                    var caption = Locale.Xlate("Audit Failure");

                    User.Ok(auditFailureMessage, caption);
                    cache.Store("CitQuitDisabled", true);
                    StartUseCase(useCase, portNumber);
                }
                else if (resultRow && result == StepResult.Passed)
                {
                    cache.Store("CitQuitDisabled", false);
                }
            });
        }

        private void ShowResult(int portNumber, UseCase useCase, StepInfo stepInfo, StepResult result)
        {
            // Works like the overload that takes a step name, but hyphenated sub-steps are sent to
            // ShowStepSubResult. Automatic reports also get a suffix that identifies the device.
            var stepName = stepInfo.StepName;

            this.ControlInvoke(() =>
            {
                var cache = AppOptions.Cache;

                if (stepName.Contains("-"))
                {
                    ShowStepSubResult(portNumber, stepInfo, result, null);
                    return;
                }

                var resultRow = false;
                if (stepName == useCase.ToString())
                {
                    resultRow = true;
                }

                string finalResult = null;
                var incrementStep = true;
                if (resultRow)
                {
                    finalResult = result.ToString();
                    incrementStep = false;

                    deviceResults[portNumber] = result;

                    var autoReport = cache.Read("AutoReport", false);
                    var autoFailureReport = cache.Read("AutoFailureReport", false);
                    if (autoReport || (autoFailureReport && result != StepResult.Passed))
                    {
                        // The suffix uses the SKU when the device has one. A non-empty serial
                        // number then replaces it. For example, SKU "A1" with serial "X9" gives
                        // "_X9", and SKU "A1" with no serial gives "_A1".
                        var device = deviceManager.Devices;
                        var chassis = string.Empty;
                        var sku = string.Empty;
                        if (device.Keys.Contains(portNumber))
                        {
                            var activateDevice = deviceManager.Devices[portNumber];
                            chassis = activateDevice.SerialNumber;
                            if (activateDevice.Data.ContainsKey(DeviceDataType.SKU))
                            {
                                sku = activateDevice.Data[DeviceDataType.SKU];
                            }
                        }

                        var deviceStatus = string.Empty;
                        if (sku != string.Empty && sku != null)
                        {
                            deviceStatus = "_" + sku;
                        }

                        if (chassis != string.Empty && chassis != null)
                        {
                            deviceStatus = "_" + chassis;
                        }

                        GenerateErrorReport(false, deviceStatus);
                    }
                }

                ShowMultiUpStatus(portNumber, -1, -1, null, null, finalResult, incrementStep);

                ShowDeviceResult(portNumber, stepName, result, null);

                if (resultRow && result == StepResult.AuditFailed)
                {
                    var auditFailureMessage =
                        Locale.Xlate("WARNING: You have failed a random operator audit. This failure has been logged and will be reviewed. Testing will now restart. Please follow all testing instructions carefully.");

                    var caption = Locale.Xlate("Audit Failure");

                    User.Ok(auditFailureMessage, caption);
                    cache.Store("CitQuitDisabled", true);
                    StartUseCase(useCase, portNumber);
                }
                else if (resultRow && result == StepResult.Passed)
                {
                    cache.Store("CitQuitDisabled", false);
                }
            });
        }

        private void ShowData(int portNumber, string dataName, string dataValue)
        {
            // Only the "ErrorDescription" and "TestTimeDisplay" data names change the UI, and both
            // only set the port's error label. Any other name is ignored.
            this.ControlInvoke(() =>
           {
               if (dataName == "ErrorDescription")
               {
                   ShowDeviceResult(portNumber, null, StepResult.Unknown, dataValue);
               }

               if (dataName == "TestTimeDisplay")
               {
                   var message = Locale.Xlate("Process completed successfully after ");
                   ShowDeviceResult(portNumber, null, StepResult.Unknown, message + dataValue);
               }
           });
        }

        /// <summary>
        /// Sets the summary row to step 0 of the step count, with a "Processing" result. It then
        /// lists every expected step with a blank result. Passing an empty string also clears any
        /// old error text.
        /// </summary>
        private void ShowSteps(int portNumber, List<string> steps)
        {
            ShowMultiUpStatus(portNumber, 0, steps.Count, null, null, "Processing", false);
            ClearDeviceResults(portNumber);

            foreach (var step in steps)
            {
                ShowDeviceResult(portNumber, step, StepResult.Unknown, string.Empty);
            }
        }

        private void StartUseCaseMulti(UseCase useCase)
        {
            // Before the update finishes there is no device manager, so the operator is told to
            // wait and nothing starts.
            if (deviceManager == null)
            {
                Log.Assert(TAG, !loginManager.UpdateComplete, "Device manager should not be null after update");

                var message = Locale.Xlate("Cannot start {0}, please wait for update to complete");
                var caption = Locale.Xlate("Update Not Complete");

                User.Ok(string.Format(message, useCase), caption);
                return;
            }

            var checkSnDup = new List<string>();
            // Serial numbers that are blank or "UNKNOWN" are not checked. If any other serial
            // number appears twice, the whole batch is stopped before any device starts.
            foreach (var idevice in deviceManager.Devices.Values)
            {
                if (!(idevice.SerialNumber.Trim() == string.Empty || idevice.SerialNumber.Trim() == "UNKNOWN"))
                {
                    if (checkSnDup.Contains(idevice.SerialNumber))
                    {
                        var message = Locale.Xlate("Disconnect all devices and connect back & Check FAQ for further troubleshooting");
                        var caption = Locale.Xlate("Duplicate Device SN Found");

                        User.Ok(message, caption);
                        return;
                    }

                    checkSnDup.Add(idevice.SerialNumber);
                }
            }

            // Old summary rows are removed only for unlocked ports, which are the ones about to be
            // started.
            ClearUnlockedMultiUpResults();

            // Unlocked devices start one after another, with a ten-second wait between starts and
            // none before the first. Locked devices are skipped.
            var first = true;
            var wait = TimeSpan.FromSeconds(10);
            foreach (var device in deviceManager.Devices.Values)
            {
                if (!device.Locked)
                {
                    if (!first)
                    {
                        Thread.Wait(wait);
                    }

                    first = false;

                    StartUseCase(useCase, device.DeviceIndex);
                }
            }
        }

        /// <summary>
        /// Removes the summary rows of every unlocked device. It needs deviceManager to be set.
        /// </summary>
        private void ClearUnlockedMultiUpResults()
        {
            // clear unlocked results on UI
            // if device is unlocked, remove its results
            var ports = new List<int>();
            foreach (var device in deviceManager.Devices.Values)
            {
                if (!device.Locked)
                {
                    ports.Add(device.DeviceIndex);
                }
            }

            var rowsToRemove = new List<ListViewItem>();
            foreach (ListViewItem row in uxMultiUpResultsList.Items)
            {
                var rowPort = -1;
                // If a row's port text does not parse, TryParse sets rowPort to 0, so that row is
                // removed only if 0 is one of the collected ports.
                int.TryParse(row.SubItems[0].Text, out rowPort);
                if (ports.Contains(rowPort))
                {
                    rowsToRemove.Add(row);
                }
            }

            // The rows are removed after the scan, because an Items collection cannot change while
            // foreach is reading it.
            foreach (var row in rowsToRemove)
            {
                uxMultiUpResultsList.Items.Remove(row);
            }
        }

        private void StartUseCase(UseCase useCase, int portNumber)
        {
            // These two use cases move off the first tab. This happens before the device-manager
            // check, so the tab changes even if the run then cannot start.
            if (useCase == UseCase.ConfigurationMake || 
                useCase == UseCase.ConfigurationCheck)
            {
                if (uxTabPages.SelectedIndex == 0)
                {
                    uxTabPages.SelectedIndex += 1;
                }
            }

            if (deviceManager == null)
            {
                Log.Assert(TAG, !loginManager.UpdateComplete, "Device manager should not be null after update");

                var message = Locale.Xlate("Cannot start {0}, please wait for update to complete");
                var caption = Locale.Xlate("Update Not Complete");

                User.Ok(string.Format(message, useCase), caption);
                return;
            }

            // The port being started becomes the selected port, and its results panel is shown.
            selectedDevicePort = portNumber;
            ShowDeviceResultsPanel(portNumber);

            // The callbacks capture the port and use case, so each result from the recipe run goes
            // to the right port's rows.
            StepResultCallback stepResultCallback = (step, result) => { ShowResult(portNumber, useCase, step, result); };
            DataCallback dataCallback = (dataName, dataValue) => { ShowData(portNumber, dataName, dataValue); };
            try
            {
                // The recipe gets a clone of the options cache, so changes the run makes to it do
                // not reach AppOptions.Cache.
                var totals = recipeManager.RunRecipe(deviceManager, useCase, portNumber, stepResultCallback,
                    dataCallback, AppOptions.Cache.Clone());
                // The returned list ends with the final-result step, which is not shown ahead of
                // time. For example, ["Flash", "Verify", "<use case>"] is shown as step 0 of 2.
                if (totals.Count > 0)
                {
                    // the last item is the final result, which will be added when we are done
                    totals.RemoveAt(totals.Count - 1);
                    ShowSteps(portNumber, totals);
                }
                else
                {
                    Log.Warning(TAG, "No steps returned for " + useCase);
                }
            }
            catch (Exception e)
            {
                var message = Locale.Xlate("Error starting {0}: {1}");
                var caption = Locale.Xlate(" Error");

                User.Ok(string.Format(message, useCase, e.Message), useCase + caption);
                Log.Error(TAG, string.Format("Error starting {0}: {1}", useCase, e.Message));
                Log.Verbose(TAG, e.ToString());
            }
        }

        /// <summary>
        /// Only a device on a known port whose Model is still empty is read again. The cached
        /// carrier and model choice is used to look up the market name for the read.
        /// </summary>
        private void ForceModelDetection(int portNumber)
        {
            var devices = deviceManager.Devices;
            if (!devices.Keys.Contains(portNumber))
            {
                return;
            }

            var device = devices[portNumber];
            if (device.Model != string.Empty)
            {
                return;
            }

            var cache = AppOptions.Cache;
            var carrier = cache.Read("UserSelectedCarrier", string.Empty);
            var phoneModel = cache.Read("UserSelectedModel", string.Empty);
            var marketName = Rsd.GetMarketName(carrier, phoneModel);

            deviceManager.ReadDeviceData(device, marketName);
        }

        /// <summary>
        /// Runs the currently selected use case on the port whose button was clicked.
        /// </summary>
        private void ProcessClick(object sender, EventArgs e, int portNumber)
        {
            StartUseCase(currentUseCase, portNumber);
        }

        private void DeviceClick(object sender, EventArgs e, int portNumber)
        {
            selectedDevicePort = portNumber;
            ShowDeviceResultsPanel(portNumber);
        }

        /// <summary>
        /// The Device Results page shows the results panel of the selected port only.
        /// </summary>
        private void ShowDeviceResultsPanel(int portNumber)
        {
            // Every panel is hidden except the one whose key matches the port. An unknown port
            // hides them all.
            foreach (var pair in deviceResultsPanels)
            {
                pair.Value.Visible = pair.Key == portNumber;
            }
        }

        private void DeviceDoubleClick(object sender, EventArgs e, int portNumber)
        {
            // The modifier state must be exactly Shift plus Alt. Adding Ctrl, or using either key
            // alone, does nothing.
            if (ModifierKeys == (Keys.Shift | Keys.Alt))
            {
                ForceModelDetection(portNumber);
            }
        }

        private void UseCaseClick(object sender, EventArgs e, UseCase useCase)
        {
            SetUseCase(useCase);
        }
    }
}
