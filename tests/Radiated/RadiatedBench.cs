using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZendaZa;

namespace Tests.Radiated
{
    /// <summary>
    /// A radiated test station: the phone stand-in with one phone, the instrument stand-ins, the
    /// program's loader, and the steps a recipe lists before the radiated ones (TcmdConnect's test
    /// command link, PowerMeterInitRf, CalFileLoadRf) run into the station cache.
    /// </summary>
    public sealed class RadiatedBench : IDisposable
    {
        public const string Serial = "RADIATED01";
        private readonly Process phoneStandIn;
        private readonly IDisposable instruments;
        private readonly BelreLio.Loader loader;
        public readonly IDeviceManager Manager;

        public RadiatedBench()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            instruments = InstrumentStandIn.Program.Start(Path.Combine(folder, "instruments.ini"));
            string settings = Path.Combine(Path.GetTempPath(), "radiated-test-phone.settings");
            File.WriteAllLines(settings, new[] { "[" + Serial + "]", "usb=3-1.4", "ro.serialno=" + Serial, "ro.product.model=XT2201-1", "ftm.gpscn0=41", "ftm.ber=0.05", "tcmd.0C1F.00010000=01" });
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", port.ToString());
            phoneStandIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(folder, "PhoneStandIn.exe"), port, settings)) { UseShellExecute = false });
            loader = new BelreLio.Loader(folder);
            loader.SetStatics();
            Manager = ZendaZa.Moto.DeviceManager;
            Manager.Listen();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (Manager.Devices.Count < 1 && DateTime.Now < end)
                Thread.Sleep(100);
        }

        /// <summary>The phone with the model file's limits and defaults, and a station cache ready for radiated steps.</summary>
        public IDevice Phone(SortedList<string, string> modelFile, out ICache cache)
        {
            BelreLio.Device phone = (BelreLio.Device)Manager.Devices.Values.First(d => d.SerialNumber == Serial);
            phone.UpdateModel("DEFAULT", "Carrier", modelFile);
            cache = ZendaZa.Moto.NewCache();
            cache.Store("RfTestSetType", "CMW500");
            cache.Store("RfTestSetAddress", "127.0.0.1");
            cache.Store("RfTestSetControlInterface", "LAN");
            cache.Store("Use_Tcpip_Direct_Connection", true);
            cache.Store("RfPowerMeterV3500SerialNumber", "MY1234567");
            cache.Store<ITestCommand>("tcmd", phone.TestCommand());
            foreach (string step in new[] { "DetectTestEquipment", "PowerMeterInitRf", "CalFileLoadRf" })
                if (Run(step, phone, cache) != StepResult.Passed)
                    throw new InvalidOperationException(step + " failed");
            return phone;
        }

        /// <summary>A step as the recipe runner makes and runs it.</summary>
        public StepResult Run(string step, IDevice phone, ICache cache)
        {
            IRecipeCreator creator = loader.LoadInterfaces<IRecipeCreator>(new List<string> { "brivedor" })[0];
            return creator.CreateStep(step, cache).Run(phone, cache);
        }

        public void Dispose()
        {
            Manager.Dispose();
            phoneStandIn.Kill();
            loader.Dispose();
            instruments.Dispose();
        }
    }
}
