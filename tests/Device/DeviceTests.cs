using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZendaZa;

namespace Tests.Device
{
    /// <summary>
    /// The program's loader over the test folder, and the phone stand-in with one phone, found by the
    /// station through the adb server port in ANDROID_ADB_SERVER_PORT.
    /// </summary>
    public class PhoneFixture : IDisposable
    {
        public const string Serial = "ZY22TEST0001", Second = "ZY22TEST0002", Third = "ZY22TEST0003";
        public readonly BelreLio.Loader Loader;
        public readonly IDeviceManager Manager;
        public readonly string Storage = Path.Combine(Path.GetTempPath(), "device-tests");
        private readonly Process standIn;

        public PhoneFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string settings = Path.Combine(Path.GetTempPath(), "device-test-phone.settings");
            Directory.CreateDirectory(Path.Combine(Storage, "Rsd"));
            Environment.SetEnvironmentVariable("STATION_STORAGE", Storage);
            File.WriteAllText(Path.Combine(Storage, "ModelInfo.XT9999-2.json"), "{ \"Limit_BATTERY_CAPACITY_Min\": \"1\", \"Limit_BATTERY_CAPACITY_Max\": \"3000\" }");
            File.WriteAllText(Path.Combine(Storage, "Rsd", "profiles.json"),
                "[ { \"PhoneModel\": \"XT9999-2\", \"CitRecipes\": { \"Dcit\": { \"Id\": \"D1\", \"Tests\": [ { \"Name\": \"BatteryCapacityAdb\", \"Backend\": true } ] } } } ]");
            File.WriteAllLines(settings, new[] {
                "[" + Serial + "]", "usb=2-1.4", "ro.serialno=" + Serial, "ro.product.model=XT9999-2", "ro.carrier=reteu",
                "persist.radio.imei=359999000000011", "utag.0009=01", "/sys/class/power_supply/battery/cycle_count=12",
                "[" + Second + "]", "usb=2-1.3", "ro.serialno=" + Second, "ro.product.model=XT9999-2",
                "/sys/class/power_supply/battery/cycle_count=9000", "[" + Third + "]", "usb=2-1.2", "ro.serialno=" + Third });
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", port.ToString());
            Environment.SetEnvironmentVariable("ANDROID_SERIAL", Serial);
            standIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(folder, "PhoneStandIn.exe"), port, settings)) { UseShellExecute = false });

            Loader = new BelreLio.Loader(folder);
            Loader.SetStatics();
            Manager = ZendaZa.Moto.DeviceManager;
            Manager.Listen();
            Until(() => Manager.Devices.Count == 3);
        }

        public static bool Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
                Thread.Sleep(100);
            return done();
        }

        public StepResult RunStep(string name, IDevice device, ICache cache)
        {
            IRecipeCreator creator = Loader.LoadInterfaces<IRecipeCreator>(new List<string> { "rendavio" })[0];
            return creator.CreateStep(name, cache).Run(device, cache);
        }

        public void Dispose()
        {
            Manager.Dispose();
            standIn.Kill();
            Environment.SetEnvironmentVariable("STATION_STORAGE", null);
        }
    }

    /// <summary>
    /// Tests that start a phone stand-in share this collection, as they set the adb server port of
    /// the process (ANDROID_ADB_SERVER_PORT); xunit runs them one after another.
    /// </summary>
    [CollectionDefinition("Phone stand-in")]
    public class PhoneCollection
    {
    }

    [Collection("Phone stand-in")]
    public class DeviceTests : IClassFixture<PhoneFixture>
    {
        private readonly PhoneFixture phone;
        private readonly ICache cache;

        public DeviceTests(PhoneFixture phone)
        {
            this.phone = phone;
            cache = ZendaZa.Moto.NewCache();
            cache.Store<ICitUser>("citUser", new BelreLio.AutoCitUser());
        }

        [Fact]
        public void DeviceManagerFindsThePhoneAndReadsIt()
        {
            IDevice device = phone.Manager.Devices[1];
            Assert.Equal(PhoneFixture.Serial, device.SerialNumber);
            Assert.Equal("XT9999-2", device.Model);
            Assert.Equal("359999000000011", device.GetData(DeviceDataType.Imei));
            Assert.Equal("2-1.4", device.UsbPath);
        }

        [Fact]
        public void AdbStepRunsOnThePhone()
        {
            Assert.Equal(StepResult.Passed, phone.RunStep("RtcAdb", phone.Manager.Devices[1], cache));
        }

        [Fact]
        public void TcmdStepsUseTheLinkTcmdConnectStores()
        {
            IDevice device = phone.Manager.Devices[1];
            Assert.Equal(StepResult.Passed, phone.RunStep("TcmdConnect", device, cache));
            Assert.Equal(StepResult.Failed, phone.RunStep("UtagVerifyBootModeCleared", device, cache));
            int attempts = 0;
            device.ClearFactoryMode(ref attempts);
            Assert.Equal(StepResult.Passed, phone.RunStep("UtagVerifyBootModeCleared", device, cache));
        }

        [Fact]
        public void PhonePoweredOffLeavesItsPort()
        {
            IDevice device = phone.Manager.Devices[3];
            Assert.Equal(PhoneFixture.Third, device.SerialNumber);
            Assert.Equal(StepResult.Passed, phone.RunStep("TcmdConnect", device, cache));
            Assert.Equal(StepResult.Passed, phone.RunStep("PowerOffTcmd", device, cache));
            Assert.True(PhoneFixture.Until(() => !phone.Manager.Devices.ContainsKey(3)));
            Assert.True(device.Disconnected);
        }

        [Fact]
        public void PhoneComesBackOnTheAssignedPortOfItsHubPosition()
        {
            IDevice device = phone.Manager.Devices[2];
            try
            {
                phone.Manager.AssignPortNumber(device, 7);
                Assert.Same(device, phone.Manager.Devices[7]);
                phone.Manager.RemoveDevice(device);
                Assert.True(PhoneFixture.Until(() => phone.Manager.Devices.ContainsKey(7) && phone.Manager.Devices[7] != device));
                Assert.Equal(PhoneFixture.Second, phone.Manager.Devices[7].SerialNumber);
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(BelreLio.DeviceManager.PortKey, true))
                    key.DeleteValue(device.UsbPath, false);
            }
        }

        /// <summary>
        /// Both phones' recipes run at once (Process All): each step's adb command reaches the phone of
        /// its own recipe, whatever ANDROID_SERIAL names. The second phone's battery is out of limits.
        /// </summary>
        [Fact]
        public void RecipesOfTwoPhonesAtOnceReachTheirOwnPhones()
        {
            var results = new SortedList<string, StepResult>();
            var recipes = new BelreLio.RecipeManager();
            Func<bool> done = () => { lock (results) return results.Keys.Count(k => k.EndsWith("Dcit")) == 2; };
            // As the window does: the recipes start on one thread, whose messages serve their CIT forms.
            ZendaZa.Moto.Thread.RunAndWait(() =>
            {
                foreach (string serial in new[] { PhoneFixture.Serial, PhoneFixture.Second })
                {
                    ICache options = ZendaZa.Moto.AppOptions.Cache.Clone();
                    options.Store("StationLogPath", phone.Storage);
                    recipes.RunRecipe(phone.Manager, UseCase.Dcit, phone.Manager.Devices.Values.First(d => d.PnpSerialNumber == serial).PortNumber,
                        (step, result) => { lock (results) results[serial + step.StepName] = result; }, (name, value) => { }, options);
                }
                for (DateTime end = DateTime.Now.AddSeconds(30); !done() && DateTime.Now < end; Thread.Sleep(10))
                    System.Windows.Forms.Application.DoEvents();
                return 0;
            }, true);
            Assert.True(done());
            Assert.Equal(StepResult.Passed, results[PhoneFixture.Serial + "BatteryCapacityAdb"]);
            Assert.Equal(StepResult.Failed, results[PhoneFixture.Second + "BatteryCapacityAdb"]);
        }

        /// <summary>A phone back while a recipe holds its device (e.g. from fastboot) is connected again on that device.</summary>
        [Fact]
        public void PhoneBackDuringARecipeIsConnectedAgainOnTheDeviceItHolds()
        {
            IDevice device = phone.Manager.Devices[1];
            device.UpdateState("Dcit", true);
            try
            {
                phone.Manager.RemoveDevice(device);
                Assert.True(PhoneFixture.Until(() => phone.Manager.Devices.ContainsKey(1)));
                Assert.Same(device, phone.Manager.Devices[1]);
                Assert.False(device.Disconnected);
            }
            finally
            {
                device.UpdateState(string.Empty, false);
            }
        }

        [Fact]
        public void FailingCommandsAreReported()
        {
            ITestCommand tcmd = phone.Manager.Devices[1].TestCommand();
            Assert.Throws<IOException>(() => tcmd.Send("7F7F", string.Empty));
            Assert.Throws<IOException>(() => ZendaZa.Moto.Adb.SendCommand("-s NOPHONE shell pwd"));
            Assert.Equal(string.Empty, ZendaZa.Moto.Adb.SendCommand("-s NOPHONE shell pwd", TimeSpan.FromSeconds(5), true));
        }
    }
}
