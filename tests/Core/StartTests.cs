using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;
using ZendaZa;

namespace Tests.Core
{
    /// <summary>
    /// The program's start as Main does it: the loader over the program folder, SetStatic on the
    /// facades, IApp through the loader, run until the user cancels the login.
    /// </summary>
    public class StartTests
    {
        const string PortsKey = "Software\\Pritatro\\NexTest\\CUsbCSequencer";

        [Fact]
        public void StartShowsWindowAndLoginChoiceAndCancelCloses()
        {
            // A station that has been set up (options and an assigned port) and has no online login yet.
            string storage = Path.Combine(Path.GetTempPath(), "core-start-" + Guid.NewGuid());
            Directory.CreateDirectory(storage);
            File.WriteAllText(Path.Combine(storage, "BelreLioOptions.json"), JsonConvert.SerializeObject(new
            {
                StationFinishedSetup = true,
                StationAssignedPorts = true,
                StationTranslationFile = string.Empty,
            }));
            Environment.SetEnvironmentVariable("STATION_STORAGE", storage);
            using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(PortsKey))
                ports.SetValue("TestsCore", "1");

            Form mainForm = null;
            string[] loginButtons = null;
            int useCaseTiles = 0, deviceTiles = 0, tabs = 0;
            Exception driverError = null;
            var driver = new Thread(() =>
            {
                try
                {
                    StationLogin.Answer("Station Locked", System.Windows.Forms.DialogResult.OK);
                    var loginChoice = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is QuariVik.LoginChoiceForm));
                    mainForm = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is BelreLio.MainForm && f.Visible));
                    mainForm.Invoke((Action)(() =>
                    {
                        useCaseTiles = mainForm.Controls.Find("uxUseCasesPanel", true)[0].Controls.Cast<Control>().Count(c => c.Visible);
                        deviceTiles = mainForm.Controls.Find("uxDevicesPanel", true)[0].Controls.Cast<Control>().Count(c => c.Visible);
                        tabs = ((TabControl)mainForm.Controls.Find("uxTabPages", true)[0]).TabPages.Count;
                    }));
                    loginButtons = new[] { "uxDefaultChoiceButton", "uxAlternateChoiceButton" }.Select(n => loginChoice.Controls.Find(n, true)[0].Text).ToArray();
                    loginChoice.Invoke((Action)(() => ((Button)loginChoice.Controls.Find("uxCancelButton", true)[0]).PerformClick()));
                    // "BelreLio cannot be used without a valid login and will now close": OK.
                    var closing = Until(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                    closing.Invoke((Action)(() => closing.Close()));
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
                    IApp app = ZendaZa.Moto.App;
                    driver.Start();
                    app.Run();
                }
                Assert.True(driver.Join(TimeSpan.FromSeconds(5)));
                Assert.Null(driverError);

                Assert.True(useCaseTiles >= 1);
                Assert.Equal(BelreLio.MainForm.PortCount, deviceTiles);
                Assert.True(tabs >= 1);
                Assert.Contains("Online Login", loginButtons);
                Assert.Contains("Offline Login", loginButtons);
                Assert.True(mainForm.IsDisposed);
            }
            finally
            {
                using (RegistryKey ports = Registry.LocalMachine.CreateSubKey(PortsKey))
                    ports.DeleteValue("TestsCore", false);
                Environment.SetEnvironmentVariable("STATION_STORAGE", null);
            }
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
