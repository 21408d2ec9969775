using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZendaZa;

namespace Tests.UseCaseRun
{
    /// <summary>
    /// Use cases run from the main window as an operator runs them: the program's loader and app,
    /// two phones on the phone stand-in (the second one's battery out of limits), a back office
    /// whose device profile holds the Dcit recipe, the CIT prompts answered on their own form.
    /// </summary>
    [Collection("Station")]
    public class UseCaseTests
    {
        const string PortsKey = "Software\\Pritatro\\NexTest\\CUsbCSequencer";
        const string First = "ZY22UCASE001", Second = "ZY22UCASE002";
        string storage, backOffice;
        string[] dcit = { "TcmdConnect", "BatteryCapacityTcmd", "CalFileLoadRf", "WallChargerManual", "HdmiManual", "FmRadioManual" };
        bool stopOnAbort = true;

        [Fact]
        public void GoRunsTheRecipeWithPromptsAnsweredPassFailQuitAndWritesTheLogs()
        {
            string model = null, serial = null;
            Dictionary<string, string> results = null;
            bool shown = false;
            Run(false, Second, main =>
            {
                model = Text(main, "uxDeviceModelNameLabel1", t => t != string.Empty);
                serial = Text(main, "uxDeviceSerialNumberLabel1", t => t != string.Empty);
                Click(main, "uxDcitLabel");
                Click(main, "uxDeviceProcessButton1");
                Answer(First, "battery is charging", "uxPassButton");
                Answer(First, "HDMI", "uxFailButton");
                Answer(First, "FM Radio", "uxQuitButton");
                results = Results(main, 1);
                shown = On(main, () =>
                {
                    var tabs = (TabControl)Find(main, "uxTabPages");
                    tabs.SelectedTab = (TabPage)Find(main, "uxDeviceResultsPage");
                    return Find(main, "uxDeviceResultsPanel1").Visible && !Find(main, "uxDeviceResultsPanel2").Visible;
                });
            });

            Assert.Equal("XT2201-1", model);
            Assert.Equal(First, serial);
            Assert.True(shown);
            Assert.Equal(StepResult.Passed, Parse(results["BatteryCapacityTcmd"]));
            Assert.Equal(StepResult.Passed, Parse(results["CalFileLoadRf"]));
            Assert.Equal(StepResult.Passed, Parse(results["WallChargerManual"]));
            Assert.Equal(StepResult.Failed, Parse(results["HdmiManual"]));
            Assert.Equal(StepResult.Aborted, Parse(results["FmRadioManual"]));
            Assert.Equal(StepResult.Failed, Parse(results["Dcit"]));
            Assert.Contains("Hdmi Manual", File.ReadAllText(Directory.GetFiles(Path.Combine(storage, "text"), First + "-*-rslt.txt").Single()));
            Assert.Contains("UseCase=\"Dcit\"", File.ReadAllText(Directory.GetFiles(Path.Combine(storage, "xml"), First + "_*.xml").Single()));
            Assert.Contains("\r\nHdmiManual,", File.ReadAllText(Directory.GetFiles(Path.Combine(storage, "logs"), First + "-*.mqs").Single()));
            Assert.Single(Directory.GetFiles(Path.Combine(backOffice, "MQS")));
            Assert.Contains("\tFmRadioManual\t", File.ReadAllText(Directory.GetFiles(Path.Combine(backOffice, "UpgradeLogs"), First + "_*.log").Single()));
        }

        [Fact]
        public void ProcessAllRunsBothPhonesAndAFailingStepStopsItsRun()
        {
            Dictionary<string, string> first = null, second = null;
            Run(true, Second, main =>
            {
                Click(main, "uxDcitLabel");
                Click(main, "uxProcessAllButton");
                Answer(First, "battery is charging", "uxPassButton");
                Answer(First, "HDMI", "uxPassButton");
                Answer(First, "FM Radio", "uxPassButton");
                first = Results(main, 1);
                second = Results(main, 2);
            });

            Assert.Equal(StepResult.Passed, Parse(first["Dcit"]));
            Assert.Equal(StepResult.Failed, Parse(second["BatteryCapacityTcmd"]));
            Assert.Equal(string.Empty, second["WallChargerManual"]);
            Assert.Equal(StepResult.Failed, Parse(second["Dcit"]));
        }

        [Fact]
        public void WithStopOnFailAloneAPassAfterAQuitStepLeavesTheRunFailed()
        {
            Dictionary<string, string> results = null;
            dcit = new[] { "TcmdConnect", "WallChargerManual", "CalFileLoadRf" };
            stopOnAbort = false;
            Run(true, Second, main =>
            {
                Click(main, "uxDcitLabel");
                Click(main, "uxDeviceProcessButton1");
                Answer(First, "battery is charging", "uxQuitButton");
                results = Results(main, 1);
            });

            Assert.Equal(StepResult.Aborted, Parse(results["WallChargerManual"]));
            Assert.Equal(StepResult.Passed, Parse(results["CalFileLoadRf"]));
            Assert.Equal(StepResult.Failed, Parse(results["Dcit"]));
        }

        [Fact]
        public void ProcessAllRejectsADuplicateSerialNumber()
        {
            string caption = null;
            int rows = -1;
            Run(true, First, main =>
            {
                Text(main, "uxDeviceSerialNumberLabel2", t => t == First);
                Click(main, "uxDcitLabel");
                Click(main, "uxProcessAllButton");
                var box = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                caption = On(box, () => { box.Close(); return box.Text; });
                rows = On(main, () => ((ListView)Find(main, "uxMultiUpResultsList")).Items.Count);
            });

            Assert.Equal("Duplicate Device SN Found", caption);
            Assert.Equal(0, rows);
        }

        [Fact]
        public void OperatorAuditPercentageMovesByTwoAndAHalfBetweenItsBounds()
        {
            Environment.SetEnvironmentVariable("STATION_STORAGE", Path.Combine(Path.GetTempPath(), "usecase-" + Guid.NewGuid()));
            using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                loader.SetStatics();
                ICache cache = ZendaZa.Moto.AppOptions.Cache;
                var log = new BelreLio.MultiLogger(new List<string> { "WallChargerManual", "Dcit" });
                var audit = new StepInfo("WallChargerManual-Audit", "Dcit", UseCaseData.Empty);
                var seen = new List<double>();
                foreach (var step in new[] { Tuple.Create(3.0, StepResult.Failed), Tuple.Create(10.0, StepResult.Passed), Tuple.Create(29.0, StepResult.Passed) })
                {
                    cache.Store("StationAuditPercentage", step.Item1);
                    log.LogStep(audit, step.Item2);
                    seen.Add(cache.Read("StationAuditPercentage", 0.0));
                }
                Assert.Equal(new[] { 2.5, 12.5, 30.0 }, seen);
            }
            Environment.SetEnvironmentVariable("STATION_STORAGE", null);
        }

        [Fact]
        public void ALogOfOneEntryGivesItsResultToTheCallbackAtOnce()
        {
            Environment.SetEnvironmentVariable("STATION_STORAGE", Path.Combine(Path.GetTempPath(), "usecase-" + Guid.NewGuid()));
            using (var loader = new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory))
            {
                loader.SetStatics();
                StepResult? seen = null;
                var log = new BelreLio.MultiLogger(new List<string> { "Dcit" }, null, null, (step, result) => seen = result, null);
                log.LogStep(new StepInfo("Dcit", "Dcit", UseCaseData.Empty), StepResult.Passed);
                Assert.Equal(StepResult.Passed, seen);
            }
            Environment.SetEnvironmentVariable("STATION_STORAGE", null);
        }

        /// <summary>
        /// Runs the program on a set-up station with no online login yet, with the two phones (the
        /// second one's serial number given), the steps of dcit as the Dcit recipe and CitStopOnFail as
        /// given (CitStopOnAbort with it, unless stopOnAbort is cleared); logs in
        /// online as op, driver runs on its own thread, then the window is closed.
        /// </summary>
        void Run(bool stopOnFail, string secondSerial, Action<Form> driver)
        {
            storage = Path.Combine(Path.GetTempPath(), "usecase-" + Guid.NewGuid());
            backOffice = Path.Combine(storage, "BackOfficeServer");
            Directory.CreateDirectory(backOffice);
            File.WriteAllText(Path.Combine(backOffice, "users.json"), "{ \"op\": { \"Password\": \"secret\", \"UseCases\": [\"Dcit\"] } }");
            File.WriteAllText(Path.Combine(backOffice, "station.json"), "{ \"RegionId\": \"R1\", \"ShopId\": \"S1\", \"StationId\": \"ST1\", \"StationName\": \"Bench\" }");
            File.WriteAllText(Path.Combine(backOffice, "profiles.json"), "[ { \"Carrier\": \"retus\", \"PhoneModel\": \"XT2201-1\", \"PhoneName\": \"standin\", \"CitRecipes\": { \"Dcit\": { \"Id\": \"D1\", \"Tests\": ["
                + string.Join(",", dcit.Select(t => "{ \"Name\": \"" + t + "\", \"Backend\": true }"))
                + "] } } } ]");
            File.WriteAllText(Path.Combine(storage, "ModelInfo.XT2201-1.json"), "{ \"Limit_BATTERY_CAPACITY_Min\": \"2000\", \"Limit_BATTERY_CAPACITY_Max\": \"5000\" }");
            string phones = Path.Combine(storage, "phones.settings");
            File.WriteAllLines(phones, new[] {
                "[UCA]", "usb=7-1.1", "ro.serialno=" + First, "ro.product.model=XT2201-1", "tcmd.0085.040006=0A8C",
                "[UCB]", "usb=7-1.2", "ro.serialno=" + secondSerial, "ro.product.model=XT2201-1", "tcmd.0085.040006=03E8" });
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var standIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhoneStandIn.exe"), port, phones)) { UseShellExecute = false });
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", port.ToString());
            Environment.SetEnvironmentVariable("STATION_STORAGE", storage);
            Environment.SetEnvironmentVariable("BACKOFFICE_DATA", backOffice);
            using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(PortsKey))
                ports.SetValue("TestsUseCase", "1");

            Exception driverError = null;
            var ended = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                try
                {
                    var main = StationLogin.Online("op", "secret");
                    Text(main, "uxDeviceSerialNumberLabel2", t => t != string.Empty);
                    driver(main);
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
                    File.WriteAllText(Path.Combine(storage, "BelreLioOptions.json"), Newtonsoft.Json.JsonConvert.SerializeObject(new
                    {
                        StationFinishedSetup = true,
                        StationAssignedPorts = true,
                        StationTranslationFile = string.Empty,
                        StationLogPath = Path.Combine(storage, "logs"),
                        StationXmlLogging = true,
                        StationXmlLogPath = Path.Combine(storage, "xml"),
                        StationTextLogging = true,
                        StationTextLogPath = Path.Combine(storage, "text"),
                        CitStopOnFail = stopOnFail,
                        CitStopOnAbort = stopOnFail && stopOnAbort,
                    }));
                    thread.Start();
                    ZendaZa.Moto.App.Run();
                    ended.Set();
                    ZendaZa.Moto.DeviceManager.Dispose();
                }
                Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
                Assert.Null(driverError);
            }
            finally
            {
                standIn.Kill();
                using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(PortsKey))
                    ports.DeleteValue("TestsUseCase", false);
                foreach (var name in new[] { "ANDROID_ADB_SERVER_PORT", "STATION_STORAGE", "BACKOFFICE_DATA" })
                    Environment.SetEnvironmentVariable(name, null);
            }
        }

        /// <summary>
        /// Waits for the CIT form of the phone to ask its question (prompt holds text) and presses
        /// the button.
        /// </summary>
        static void Answer(string serial, string text, string button)
        {
            // A form of another run may be closing meanwhile: it does not count.
            Func<Form, bool> asks = f =>
            {
                try
                {
                    return On(f, () => Find(f, "uxSerialNumberLabel").Text == serial && Find(f, "uxInsturctionsLabel").Text.Contains(text) && Find(f, "uxPassButton").Visible);
                }
                catch (Exception)
                {
                    return false;
                }
            };
            Click(Until(() => Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f is BelreLio.CitForm && asks(f))), button);
        }

        /// <summary>
        /// The result column of each step row on the port's Device Results panel (keyed by step
        /// name), once the use case's own row has its result.
        /// </summary>
        static Dictionary<string, string> Results(Form main, int port)
        {
            Dictionary<string, string> results = null;
            Until(() => On(main, () =>
            {
                results = ((ListView)Find(main, "uxDeviceResultsList" + port)).Items.Cast<ListViewItem>().Where(r => r.Tag is string)
                    .ToDictionary(r => (string)r.Tag, r => r.SubItems[2].Text);
                return results.ContainsKey("Dcit") && results["Dcit"] != string.Empty ? results : null;
            }));
            return results;
        }

        static StepResult Parse(string text)
        {
            return (StepResult)Enum.Parse(typeof(StepResult), text);
        }

        /// <summary>
        /// Clicks the control without waiting for what the click opens.
        /// </summary>
        static void Click(Form form, string name)
        {
            form.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find(form, name), new object[] { EventArgs.Empty })));
        }

        static string Text(Form form, string name, Func<string, bool> done)
        {
            string text = null;
            Until(() => done(text = On(form, () => Find(form, name).Text)) ? text : null);
            return text;
        }

        static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).First();
        }

        static T On<T>(Control control, Func<T> action)
        {
            return (T)control.Invoke(action);
        }

        static T Until<T>(Func<T> find) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            T found;
            while ((found = find()) == null && DateTime.Now < end)
                Thread.Sleep(200);
            if (found == null)
                throw new TimeoutException("Not shown: " + typeof(T).Name);
            return found;
        }
    }
}
