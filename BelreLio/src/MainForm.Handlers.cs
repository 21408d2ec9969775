using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The members MainForm's other parts call or wire and no other file holds.
    /// </summary>
    public partial class MainForm : Form
    {
        // The facade's services under the bare names the form's code uses; inside the form they
        // come before the BelreLio.App and BelreLio.AppOptions classes.
        private IApp App { get { return Moto.App; } }
        private IAppOptions AppOptions { get { return Moto.AppOptions; } }
        private IThread Thread { get { return Moto.Thread; } }
        private IUser User { get { return Moto.User; } }
        private IRsd Rsd { get { return Moto.Rsd; } }

        /// <summary>
        /// The copy of a template control in a port's panel: the copies are named after the
        /// template with the port number appended.
        /// </summary>
        private Control DeviceControl(Panel panel, Control template, int portNumber)
        {
            return panel.Controls.Find(template.Name + portNumber, true).FirstOrDefault();
        }

        private Color ResultColor(StepResult result)
        {
            switch (result)
            {
                case StepResult.Passed:
                    return Color.LightGreen;
                case StepResult.Failed:
                case StepResult.AuditFailed:
                    return Color.LightCoral;
                case StepResult.Unknown:
                    return Color.White;
                default:
                    return Color.Khaki;
            }
        }

        private static Color Darken(Color color, double percent)
        {
            double factor = 1.0 - percent / 100.0;
            return Color.FromArgb(color.A, (int)(color.R * factor), (int)(color.G * factor), (int)(color.B * factor));
        }

        /// <summary>
        /// Selects a use case: its tile is highlighted, the window takes its colour and only its
        /// pages are shown.
        /// </summary>
        private void SetUseCase(UseCase useCase)
        {
            currentUseCase = useCase;
            foreach (var pair in useCasePanels)
            {
                pair.Value.BackColor = pair.Key == useCase ? selectedColor : backColor;
            }

            Moto.Graphics.MotoColor = useCaseColors[useCase];
            Icon = Moto.Graphics.MotoIcon;

            List<PageType> pages;
            // A use case with no list shows the pages ShowMultiUpSettings fills for it.
            if (!useCasePages.TryGetValue(useCase, out pages))
            {
                pages = useCase == UseCase.None ? new List<PageType> { PageType.Setup }
                    : useCase == UseCase.ConfigurationMake || useCase == UseCase.ConfigurationCheck ? new List<PageType> { PageType.CitAnalyzer, PageType.DeviceResults }
                    : useCase == UseCase.ValidationStatus ? new List<PageType> { PageType.Validation, PageType.MultiUpResults, PageType.DeviceResults }
                    : new List<PageType> { PageType.MultiUpResults, PageType.DeviceResults };
            }
            // Under Mono, removing the page that holds the focus (e.g. the Login button just
            // pressed) moves the focus into the emptied tab control, which then fails.
            if (uxTabPages.TabCount > 0)
            {
                uxTabPages.Select();
            }
            uxTabPages.TabPages.Clear();
            foreach (var page in pages)
            {
                uxTabPages.TabPages.Add(tabPages[page]);
            }
            if (useCase == UseCase.Setup || useCase == UseCase.None)
            {
                uxTabPages.TabPages.Add(tabPages[PageType.Debug]);
            }

            ShowMultiUpSettings(-1, useCase);
        }

        /// <summary>
        /// Compares this station's clock with network time and reports the result to the health
        /// dashboard.
        /// </summary>
        private void CheckNistTime()
        {
            try
            {
                TimeSpan offset = Moto.Net.NistTimeOffset();
                var level = Math.Abs(offset.TotalMinutes) > 5 ? StatusLevel.Warning : StatusLevel.OK;
                Moto.HealthCheck.ReportStatus(new HealthStatus("Time", level, "TimeOffset", "Station clock differs from network time by " + offset));
            }
            catch (Exception e)
            {
                Moto.Log.Warning(TAG, "Could not check network time: " + e.Message);
                Moto.HealthCheck.ReportStatus(new HealthStatus("Time", StatusLevel.Unknown, "TimeOffset", e.Message));
            }
        }

        /// <summary>
        /// Shows every port's device on its tile.
        /// </summary>
        private void DeviceCheck_Tick(object sender, EventArgs e)
        {
            if (deviceManager == null || ignoreDevices)
            {
                return;
            }

            var devices = deviceManager.Devices;
            int ready = 0;
            foreach (var port in devicePanels.Keys)
            {
                var panel = devicePanels[port];
                IDevice device;
                bool connected = devices.TryGetValue(port, out device) && !device.Disconnected;
                bool wasConnected;
                devicesConnected.TryGetValue(port, out wasConnected);
                if (connected && !device.Locked)
                {
                    ready++;
                }

                DeviceControl(panel, uxDeviceModelNameLabel, port).TextInvoke(connected ? device.Model : string.Empty);
                DeviceControl(panel, uxDeviceSerialNumberLabel, port).TextInvoke(connected ? device.SerialNumber : string.Empty);
                DeviceControl(panel, uxDeviceStateLabel, port).TextInvoke(connected ? device.State : Moto.Locale.Xlate("Not Connected"));
                DeviceControl(panel, uxDeviceStatusLabel, port).TextInvoke(connected ? device.Status : Moto.Locale.Xlate("Idle"));
                DeviceControl(panel, uxDeviceProcessButton, port).Visible = connected && !device.Locked && currentUseCase != UseCase.None;
                if (connected != wasConnected)
                {
                    var image = (PictureBox)DeviceControl(panel, uxDeviceImage, port);
                    image.Image = Moto.Graphics.ResizeImage(DeviceImage.LoadDeviceImage(connected ? device.Model : DeviceImage.DISCONNECTED_DEVICE_IMAGE), image.Size);
                    devicesConnected[port] = connected;
                }
            }

            ShowMultiUpSettings(ready, null);
        }

        private void LoginCheck_Tick(object sender, EventArgs e)
        {
            loginManager.UpdateLogin();
        }

        /// <summary>
        /// Lists the health statuses on the Setup page's dashboard.
        /// </summary>
        private void HealthCheck_Tick(object sender, EventArgs e)
        {
            var statuses = Moto.HealthCheck.CheckStatus();
            uxDashboardList.BeginUpdate();
            uxDashboardList.Items.Clear();
            foreach (var status in statuses)
            {
                var item = new ListViewItem(new string[] { status.Category, status.Level.ToString(), status.Time.ToString("g"), status.StatusCode, status.Description });
                item.BackColor = HealthStatus.StatusColor(status.Level);
                uxDashboardList.Items.Add(item);
            }
            uxDashboardList.EndUpdate();
        }

        /// <summary>
        /// Moves an analyzer row one place up (or down) and renumbers the rows.
        /// </summary>
        private void ReorderAnalyzerList(int index, bool up)
        {
            int target = up ? index - 1 : index + 1;
            if (index < 0 || index >= uxAnalyzerList.Items.Count || target < 0 || target >= uxAnalyzerList.Items.Count)
            {
                return;
            }

            var item = uxAnalyzerList.Items[index];
            uxAnalyzerList.Items.RemoveAt(index);
            uxAnalyzerList.Items.Insert(target, item);
            foreach (ListViewItem row in uxAnalyzerList.Items)
            {
                row.SubItems[0].Text = (row.Index + 1).ToString();
            }
        }

        /// <summary>
        /// Stores the checked analyzer tests, in list order, as the operator's choice.
        /// </summary>
        private void SaveAnalyzerTests()
        {
            var tests = uxAnalyzerList.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.SubItems[3].Text).ToList();
            AppOptions.Cache.Store("UserSelectedCitTests", Moto.Convert.ToCommaSeparated(tests));
            AppOptions.Save();
        }

        private void GenerateErrorReport()
        {
            GenerateErrorReport(true);
        }

        private void GenerateErrorReport(bool showMessage)
        {
            GenerateErrorReport(showMessage, string.Empty);
        }

        /// <summary>
        /// Zips the logs and a screenshot into the error report folder; suffix is added to the
        /// station's name in the file name.
        /// </summary>
        private void GenerateErrorReport(bool showMessage, string suffix)
        {
            try
            {
                string folder = AppOptions.Cache.Read("ErrorReportPath", Moto.File.CommonStorageDir);
                Directory.CreateDirectory(folder);
                string zip = Moto.Log.GenerateErrorReport(folder, Environment.MachineName + suffix);
                if (showMessage)
                {
                    User.Ok(Moto.Locale.Xlate("Error report saved to ") + zip, Moto.Locale.Xlate("Error Report"));
                }
            }
            catch (Exception e)
            {
                Moto.Log.Error(TAG, "Could not generate error report: " + e.Message);
                if (showMessage)
                {
                    User.Ok(e.Message, Moto.Locale.Xlate("Error Report"));
                }
            }
        }

        /// <summary>
        /// Prints the newest text log of the station.
        /// </summary>
        private void PrintTextLog()
        {
            string folder = AppOptions.Cache.Read("StationTextLogPath", Moto.File.CommonStorageDir);
            var log = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*-rslt.txt").OrderBy(f => f.LastWriteTime).LastOrDefault() : null;
            if (log == null)
            {
                User.Ok(Moto.Locale.Xlate("No text log to print"), Moto.Locale.Xlate("Print"));
                return;
            }

            var lines = new Queue<string>(File.ReadAllLines(log.FullName));
            using (var document = new PrintDocument())
            using (var font = new Font(FontFamily.GenericMonospace, 9))
            {
                document.DocumentName = log.Name;
                document.PrintPage += (s, e) =>
                {
                    float y = e.MarginBounds.Top;
                    while (lines.Count > 0 && y + font.Height < e.MarginBounds.Bottom)
                    {
                        e.Graphics.DrawString(lines.Dequeue(), font, Brushes.Black, e.MarginBounds.Left, y);
                        y += font.Height;
                    }
                    e.HasMorePages = lines.Count > 0;
                };
                try
                {
                    document.Print();
                }
                catch (InvalidPrinterException e)
                {
                    User.Ok(e.Message, Moto.Locale.Xlate("Print"));
                }
            }
        }

        private void OpenSupportLink()
        {
            Moto.Net.Browser(AppOptions.Cache.Read("SupportLink", string.Empty));
        }

        private void OpenProblemLink()
        {
            Moto.Net.Browser(AppOptions.Cache.Read("ProblemLink", string.Empty));
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            deviceCheck?.Stop();
            loginCheck?.Stop();
            healthCheck?.Stop();
        }

        private void uxLoginButton_Click(object sender, EventArgs e)
        {
            loginManager.ShowLogin();
        }

        private void uxCarrierBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string carrier = uxCarrierBox.Text;
            AppOptions.Cache.Store("UserSelectedCarrier", carrier);
            ShowCarrierSettings(carrier);
        }

        private void uxModelBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppOptions.Cache.Store("UserSelectedModel", uxModelBox.Text);
            CreateRecipeList(uxCarrierBox.Text, uxModelBox.Text, currentUseCase);
        }

        private void uxRecipeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppOptions.Cache.Store("UserSelectedRecipe", uxRecipeBox.Text);
        }

        private void uxRecipeTypeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppOptions.Cache.Store("UserSelectedRecipeType", uxRecipeTypeBox.Text);
        }

        private void uxMemorySizeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            AppOptions.Cache.Store("UserSelectedMemorySize", uxMemorySizeBox.Text);
            AppOptions.Save();
        }

        private void uxFirmwareFileBox_TextChanged(object sender, EventArgs e)
        {
            AppOptions.Cache.Store("UserSelectedFirmwareFile", uxFirmwareFileBox.Text);
        }

        private void uxFirmwareFileBrowseButton_Click(object sender, EventArgs e)
        {
            string file = User.ShowFileDialog(Moto.Locale.Xlate("Firmware File"), "All files (*.*)|*.*");
            if (!string.IsNullOrEmpty(file))
            {
                uxFirmwareFileBox.Text = file;
            }
        }

        private void uxLoadRecipeButton_Click(object sender, EventArgs e)
        {
            ResetTests();
            SaveAnalyzerTests();
        }

        /// <summary>
        /// Checks every row, or unchecks every row when all are checked.
        /// </summary>
        private void uxToggleButton_Click(object sender, EventArgs e)
        {
            bool check = uxAnalyzerList.Items.Cast<ListViewItem>().Any(i => !i.Checked);
            foreach (ListViewItem item in uxAnalyzerList.Items)
            {
                item.Checked = check;
            }
        }

        private void uxAnalyzerList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            SaveAnalyzerTests();
        }

        /// <summary>
        /// '+' and '-' move the selected row up and down.
        /// </summary>
        private void uxAnalyzerList_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (uxAnalyzerList.SelectedIndices.Count != 1 || (e.KeyChar != '+' && e.KeyChar != '-'))
            {
                return;
            }
            ReorderAnalyzerList(uxAnalyzerList.SelectedIndices[0], e.KeyChar == '+');
            SaveAnalyzerTests();
        }

        /// <summary>
        /// A click on the row's up (column 1) or down (column 2) arrow moves it.
        /// </summary>
        private void uxAnalyzerList_Click(object sender, EventArgs e)
        {
            var point = uxAnalyzerList.PointToClient(Cursor.Position);
            var hit = uxAnalyzerList.HitTest(point);
            if (hit.Item == null || hit.SubItem == null)
            {
                return;
            }
            int column = hit.Item.SubItems.IndexOf(hit.SubItem);
            if (column == 1 || column == 2)
            {
                ReorderAnalyzerList(hit.Item.Index, column == 1);
                SaveAnalyzerTests();
            }
        }

        private void uxDebugLogViewerButton_Click(object sender, EventArgs e)
        {
            Moto.Log.ShowLogViewer();
        }

        private void uxMemoryLogButton_Click(object sender, EventArgs e)
        {
            User.Ok(Moto.Log.OutputMemoryLog(), Moto.Locale.Xlate("Memory Log"));
        }

        /// <summary>
        /// A fake device goes on the selected port (port 1 when none is), or the next port up with no
        /// device connected, so it never pushes a phone off its port.
        /// </summary>
        private void uxFakeDeviceButton_Click(object sender, EventArgs e)
        {
            if (deviceManager != null)
            {
                var devices = deviceManager.Devices;
                int port = selectedDevicePort > 0 ? selectedDevicePort : 1;
                while (devices.ContainsKey(port) && !devices[port].Disconnected)
                {
                    port++;
                }
                deviceManager.AddFakeDevice(port);
            }
        }

        private void uxTestRsdButton_Click(object sender, EventArgs e)
        {
            var station = Rsd.GetStationDescriptor();
            User.Ok(string.Format("{0}: {1}-{2}-{3} {4}", Rsd.ServerType, station.RegionId, station.ShopId, station.StationId, station.StationName), "RSD");
        }

        private void uxTestEquipmentButton_Click(object sender, EventArgs e)
        {
            Moto.RunTempTest("brivedor", "TestEquipment");
        }

        private void uxTestDeviceButton_Click(object sender, EventArgs e)
        {
            if (deviceManager != null && deviceManager.Devices.ContainsKey(selectedDevicePort))
            {
                deviceManager.ReadDeviceData(deviceManager.Devices[selectedDevicePort]);
            }
        }

        private void uxTestBelreLioButton_Click(object sender, EventArgs e)
        {
            Moto.RunTempTest("belrelio", null);
        }

        private void uxTestUtilsButton_Click(object sender, EventArgs e)
        {
            User.Ok(Moto.Convert.TimeSpanToDisplay(TimeSpan.FromSeconds(3725)), "Utils");
        }

        private void uxTestWebButton_Click(object sender, EventArgs e)
        {
            User.Ok(Moto.Web.Login.UserName + " " + Moto.Web.AccessType + " " + Moto.Web.TokenIp, "Web");
        }

        /// <summary>
        /// The CIT form is made on the window's thread, as a use case makes it; its prompt waits
        /// for the answer, so it runs off that thread.
        /// </summary>
        private void uxTestCitButton_Click(object sender, EventArgs e)
        {
            ICitUser citUser = Moto.NewCitUser();
            Thread.Run(() =>
            {
                using (citUser as IDisposable)
                {
                    citUser.PassFail(Moto.Locale.Xlate("CIT test prompt"), "CIT");
                }
            });
        }
    }
}
