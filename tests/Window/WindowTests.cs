using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;
using ZendaZa;
using static Tests.StationLogin;

namespace Tests.Window
{
    /// <summary>
    /// The main window's jobs as an operator runs them: the program's loader and app, the
    /// back-office stand-in's files, the window driven through its own controls.
    /// </summary>
    [Collection("Station")]
    public class WindowTests
    {
        const string PortsKey = "Software\\Pritatro\\NexTest\\CUsbCSequencer";

        [Fact]
        public void LoginRefusesWrongPasswordAndCodeThenOnlineAndOfflineAndMenusWork()
        {
            string reports = null, offlineStation = null;
            string[] statuses = new string[3], tiles = null, carriers = null, models = null, recipes = null;
            Run(storage =>
            {
                reports = Path.Combine(storage, "reports");
                return new { ErrorReportPath = reports };
            }, () =>
            {
                Dismiss("Station Locked");
                var main = MainWindow();
                var login = Choice(null, "code", "20991231-00000000", true);
                Dismiss("Invalid Code");
                login = Choice(login, "alice", "wrong", true);
                login = Choice(login, "alice", "secret1", true);
                StationLogin.Confirm();
                statuses[0] = Text(main, "uxLoginStatus", s => s.StartsWith("Logged in"));
                Assert.True(On(main, () => main.Enabled));
                tiles = On(main, () => Find(main, "uxUseCasesPanel").Controls.Cast<Control>().Where(c => c.Visible).Select(c => c.Name).ToArray());

                // Multi-Up settings of a use case come from the back office's matrix.
                Tile(main, "uxConfigurationExportPanel");
                On(main, () =>
                {
                    var carrier = (ComboBox)Find(main, "uxCarrierBox");
                    carriers = carrier.Items.Cast<string>().ToArray();
                    carrier.SelectedItem = "Retail";
                    var model = (ComboBox)Find(main, "uxModelBox");
                    models = model.Items.Cast<string>().ToArray();
                    model.SelectedItem = "XT2001";
                    recipes = ((ComboBox)Find(main, "uxRecipeBox")).Items.Cast<string>().ToArray();
                    return 0;
                });

                Tile(main, "uxNonePanel");
                On(main, () => { ((Button)Find(main, "uxLoginButton")).PerformClick(); return 0; });
                Choice(login, "alice", "secret1", false);
                statuses[1] = Text(main, "uxLoginStatus", s => s.Contains("offline"));
                // Offline, the station keeps the region and shop of its last online login.
                var station = ZendaZa.Moto.Rsd.GetStationDescriptor();
                offlineStation = station.RegionId + "-" + station.ShopId;

                main.BeginInvoke((Action)(() => ((MenuStrip)Find(main, "uxMenuBar")).Items["uxErrorReportMenu"].PerformClick()));
                statuses[2] = Dismiss("Error Report");
            });

            Assert.Equal("Logged in as alice", statuses[0]);
            Assert.Equal(new[] { "uxNonePanel", "uxSWDLPanel", "uxConfigurationExportPanel" }, tiles);
            Assert.Equal(new[] { string.Empty, "Retail" }, carriers);
            Assert.Equal(new[] { string.Empty, "XT2001" }, models);
            Assert.Equal(new[] { string.Empty, "ConfigurationExport", "CALCHECK" }, recipes);
            Assert.Equal("Logged in offline as alice", statuses[1]);
            Assert.Equal("EU-S01", offlineStation);
            Assert.Single(Directory.GetFiles(reports, "*.zip"));
        }

        [Fact]
        public void OfflineLimitLocksStationUntilLogin()
        {
            string locked = null;
            string[] rows = null;
            Run(storage => new { StationLastLoginSuccess = DateTime.Now.AddDays(-9), StationFinishedSetup = false }, () =>
            {
                // The Station Setup (the Options form) comes first; the login state is no option.
                var setup = Until(() => Application.OpenForms.Cast<Form>().OfType<BelreLio.OptionsForm>().FirstOrDefault(f => f.Visible));
                rows = On(setup, () =>
                {
                    var names = setup.Controls.OfType<DataGridView>().First().Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();
                    setup.CancelButton.PerformClick();
                    return names;
                });
                locked = Dismiss("Station Locked");
                var login = Until(() => Application.OpenForms.Cast<Form>().OfType<QuariVik.LoginChoiceForm>().FirstOrDefault(f => f.Visible));
                On(login, () => { ((Button)Find(login, "uxCancelButton")).PerformClick(); return 0; });
                Dismiss("BelreLio Closing");
            });

            Assert.Contains("limit for running offline", locked);
            Assert.Contains("SupportLink", rows);
            Assert.DoesNotContain("StationLastLoginSuccess", rows);
        }

        [Fact]
        public void DebugTabAnswersTheCitPromptAndPutsFakeDevicesOnFreePorts()
        {
            string prompt = null;
            int[] fakePorts = null;
            Run(storage => null, () =>
            {
                var main = StationLogin.Online("alice", "secret1");
                On(main, () =>
                {
                    ((TabControl)Find(main, "uxTabPages")).SelectedTab = (TabPage)Find(main, "uxDebugPage");
                    ((Button)Find(main, "uxTestCitButton")).PerformClick();
                    return 0;
                });
                var cit = Until(() => Application.OpenForms.Cast<Form>().OfType<BelreLio.CitForm>().FirstOrDefault(f => f.Visible));
                // A form whose thread runs no messages never answers.
                var answer = cit.BeginInvoke((Func<string>)(() =>
                {
                    ((Button)Find(cit, "uxPassButton")).PerformClick();
                    return Find(cit, "uxInsturctionsLabel").Text;
                }));
                Assert.True(answer.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)));
                prompt = (string)cit.EndInvoke(answer);
                Until(() => cit.IsDisposed ? cit : null);
                On(main, () => { var fake = (Button)Find(main, "uxFakeDeviceButton"); fake.PerformClick(); fake.PerformClick(); return 0; });
                fakePorts = ZendaZa.Moto.DeviceManager.Devices.Where(d => d.Value.DeviceManagerName == BelreLio.Device.FakeInterfaceName).Select(d => d.Key).ToArray();
            });

            Assert.Equal("CIT test prompt", prompt);
            Assert.Equal(2, fakePorts.Length);
        }

        [Fact]
        public void ValidationAndCitAnalyzerTabsKeepTheOperatorsChoice()
        {
            string[] sizes = null, rows = null;
            Run(storage =>
            {
                string backOffice = Path.Combine(storage, "BackOfficeServer");
                File.WriteAllText(Path.Combine(backOffice, "users.json"), "{ \"alice\": { \"Password\": \"secret1\", \"UseCases\": [\"ConfigurationMake\", \"ValidationStatus\", \"CALCHECK\"] } }");
                File.WriteAllText(Path.Combine(backOffice, "ConfigInfo.Validation.json"), "{ \"MemorySizes\": \"32GB,64GB\" }");
                File.WriteAllText(Path.Combine(backOffice, "profiles.json"), File.ReadAllText(Path.Combine(backOffice, "profiles.json"))
                    .Replace("\"Frontend\": true, \"ComplaintTypes\": [\"Screen\"] }", "\"Frontend\": true, \"ComplaintTypes\": [\"Screen\"] }, { \"Name\": \"Camera\", \"ComplaintTypes\": [\"Photo\"] }"));
                return null;
            }, () =>
            {
                var main = StationLogin.Online("alice", "secret1");
                Tile(main, "uxValidationStatusPanel");
                sizes = On(main, () =>
                {
                    var box = (ComboBox)Find(main, "uxMemorySizeBox");
                    box.SelectedItem = "64GB";
                    return box.Items.Cast<string>().ToArray();
                });
                Tile(main, "uxConfigurationMakePanel");
                rows = On(main, () =>
                {
                    ((ComboBox)Find(main, "uxCarrierBox")).SelectedItem = "Retail";
                    ((ComboBox)Find(main, "uxModelBox")).SelectedItem = "XT2001";
                    ((Button)Find(main, "uxLoadRecipeButton")).PerformClick();
                    var list = (ListView)Find(main, "uxAnalyzerList");
                    string loaded = string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text + (i.Checked ? "+" : "")));
                    ((Button)Find(main, "uxToggleButton")).PerformClick();
                    list.Items[1].Selected = true;
                    typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { new KeyPressEventArgs('+') });
                    return new[] { loaded, ZendaZa.Moto.AppOptions.Cache.Read("UserSelectedCitTests", string.Empty), ZendaZa.Moto.AppOptions.Cache.Read("UserSelectedMemorySize", string.Empty) };
                });
            });

            Assert.Equal(new[] { "32GB", "64GB" }, sizes);
            Assert.Equal(new[] { "Display+,Camera", "Camera,Display", "64GB" }, rows);
        }

        [Fact]
        public void SerialStepsLookUpTheBackOfficesWarrantyRecords()
        {
            string backOffice = Path.Combine(Path.GetTempPath(), "warranty-" + Guid.NewGuid());
            Directory.CreateDirectory(backOffice);
            File.WriteAllText(Path.Combine(backOffice, "warranty.json"), "{ \"ZY22000001\": { \"dual_mode_serial_no\": \"ZY22000002\", \"new_serial_no\": \"ZY22000009\" } }");
            Environment.SetEnvironmentVariable("BACKOFFICE_DATA", backOffice);
            try
            {
                using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
                {
                    loader.SetStatics();
                    IRecipeCreator creator = loader.LoadInterfaces<IRecipeCreator>(new System.Collections.Generic.List<string> { "rendavio" })[0];
                    ICache cache = ZendaZa.Moto.NewCache();
                    cache.Store<ICitUser>("citUser", new BelreLio.AutoCitUser());
                    IDevice phone = new BelreLio.Device("ZY22000001", "1-1", 1, "bench") { SerialNumber = "ZY22000001" };
                    Assert.Equal(StepResult.Passed, creator.CreateStep("DualSerialLookupManual", cache).Run(phone, cache));
                    Assert.Equal(StepResult.Passed, creator.CreateStep("SerialNumberFetchManual", cache).Run(phone, cache));
                    // The dual serial has no replacement on record: the step keeps it.
                    Assert.Equal(new[] { "ZY22000002", "ZY22000009", "ZY22000002" },
                        new[] { cache.Read("dualSerialNumber", string.Empty), cache.Read("fetchedSerialNumber", string.Empty), cache.Read("fetchedDualSerialNumber", string.Empty) });
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("BACKOFFICE_DATA", null);
            }
        }

        /// <summary>
        /// Runs the program on a station set up with its ports, no online login yet and the
        /// options options(storage) gives, and a back office that knows alice; driver runs on its
        /// own thread and ends with the window closed.
        /// </summary>
        static void Run(Func<string, object> options, Action driver)
        {
            string storage = Path.Combine(Path.GetTempPath(), "window-" + Guid.NewGuid());
            string backOffice = Path.Combine(storage, "BackOfficeServer");
            Directory.CreateDirectory(backOffice);
            File.WriteAllText(Path.Combine(backOffice, "users.json"), "{ \"alice\": { \"Password\": \"secret1\", \"UseCases\": [\"SWDL\", \"ConfigurationExport\"] } }");
            File.WriteAllText(Path.Combine(backOffice, "station.json"), "{ \"RegionId\": \"EU\", \"ShopId\": \"S01\", \"StationId\": \"ST7\", \"StationName\": \"Bench 7\" }");
            File.WriteAllText(Path.Combine(backOffice, "profiles.json"), "[ { \"Carrier\": \"Retail\", \"PhoneModel\": \"XT2001\", \"PhoneName\": \"phone one\", "
                + "\"CfcRecipes\": { \"ConfigurationExport\": { \"Name\": \"export\", \"RecipeFile\": \"export.xml\", \"FirmwareFile\": \"fw.zip\", \"BootloaderFile\": \"\" } }, "
                + "\"CitRecipes\": { \"CALCHECK\": { \"Id\": \"R1\", \"Tests\": [ { \"Name\": \"Display\", \"Frontend\": true, \"ComplaintTypes\": [\"Screen\"] } ] } } } ]");
            var settings = Newtonsoft.Json.Linq.JObject.FromObject(new
            {
                StationFinishedSetup = true,
                StationAssignedPorts = true,
                StationTranslationFile = string.Empty,
            });
            var extra = options(storage);
            if (extra != null)
                settings.Merge(Newtonsoft.Json.Linq.JObject.FromObject(extra));
            File.WriteAllText(Path.Combine(storage, "BelreLioOptions.json"), settings.ToString());
            Environment.SetEnvironmentVariable("STATION_STORAGE", storage);
            Environment.SetEnvironmentVariable("BACKOFFICE_DATA", backOffice);
            using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(PortsKey))
                ports.SetValue("TestsWindow", "1");

            Exception driverError = null;
            var ended = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                try
                {
                    driver();
                    var main = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is BelreLio.MainForm);
                    if (main != null)
                        StationLogin.Close(main, ended);
                }
                catch (Exception e)
                {
                    driverError = e;
                    ZendaZa.Moto.App.Exit();
                }
            }) { IsBackground = true };
            try
            {
                using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
                {
                    loader.SetStatics();
                    thread.Start();
                    ZendaZa.Moto.App.Run();
                    ended.Set();
                }
                Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
                Assert.Null(driverError);
            }
            finally
            {
                using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(PortsKey))
                    ports.DeleteValue("TestsWindow", false);
                Environment.SetEnvironmentVariable("STATION_STORAGE", null);
                Environment.SetEnvironmentVariable("BACKOFFICE_DATA", null);
            }
        }

        /// <summary>
        /// Fills in the next login choice (not previous) and presses Online or Offline Login.
        /// </summary>
        static Form Choice(Form previous, string user, string password, bool online)
        {
            var form = Until(() => Application.OpenForms.Cast<Form>().OfType<QuariVik.LoginChoiceForm>().FirstOrDefault(f => f != previous && f.Visible));
            On(form, () =>
            {
                Find(form, "uxUserNameBox").Text = user;
                Find(form, "uxPasswordBox").Text = password;
                ((Button)Find(form, online ? "uxDefaultChoiceButton" : "uxAlternateChoiceButton")).PerformClick();
                return 0;
            });
            return form;
        }

        /// <summary>
        /// Closes the next message box (titled title, when given) and returns its text.
        /// </summary>
        static string Dismiss(string title)
        {
            var box = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && (title == null || f.Text == title)));
            string shown = On(box, () =>
            {
                string text = string.Join("\n", box.Controls.Cast<Control>().Select(c => c.Text).Concat(new[] { box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box) as string }));
                box.Close();
                return text;
            });
            // Mono runs the next Invoke inside the box's modal loop until that loop ends; a window
            // closed there posts its quit to that loop, and the program's loop never ends.
            Until(() => box.Modal ? null : box);
            return shown;
        }

        static string Text(Form form, string name, Func<string, bool> done)
        {
            string text = null;
            Until(() => done(text = On(form, () => Find(form, name).Text)) ? text : null);
            return text;
        }

        /// <summary>
        /// Clicks a use-case tile.
        /// </summary>
        static void Tile(Form main, string name)
        {
            On(main, () => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Find(main, name), new object[] { EventArgs.Empty }));
        }

        static Form MainWindow()
        {
            return Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is BelreLio.MainForm && f.Visible));
        }

        static Control Find(Control parent, string name)
        {
            var found = parent.Controls.Find(name, true);
            if (found.Length == 0)
                throw new InvalidOperationException("No control " + name + " in " + parent.Name);
            return found[0];
        }

        static T On<T>(Control control, Func<T> action)
        {
            return (T)control.Invoke(action);
        }
    }
}
