using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZendaZa;

namespace Tests.NonSig
{
    /// <summary>
    /// The program's loader over the test folder and the phone stand-in with two phones: one whose
    /// receiver reports in limits, one whose reports are out of limits (its FTM settings).
    /// </summary>
    public class NonSigFixture : IDisposable
    {
        public const string Good = "NSGOOD0001", Bad = "NSBAD00002";
        public readonly IDeviceManager Manager;
        private readonly Process standIn;

        public NonSigFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string settings = Path.Combine(Path.GetTempPath(), "nonsig-test-phone.settings");
            File.WriteAllLines(settings, new[] {
                "[" + Good + "]", "usb=3-1.1", "ro.serialno=" + Good, "ro.product.model=XT2201-1", "ftm.rxlevel=-70.3",
                "[" + Bad + "]", "usb=3-1.2", "ro.serialno=" + Bad, "ro.product.model=XT2201-1", "ftm.rxlevel=-20", "ftm.bler=30", "ftm.ber=30", "ftm.fer=30", "ftm.ser=30", "ftm.connect=0" });
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", port.ToString());
            standIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(folder, "PhoneStandIn.exe"), port, settings)) { UseShellExecute = false });
            BelreLio.Loader loader = new BelreLio.Loader(folder);
            loader.SetStatics();
            Manager = ZendaZa.Moto.DeviceManager;
            Manager.Listen();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (Manager.Devices.Count < 2 && DateTime.Now < end)
                Thread.Sleep(100);
        }

        public IDevice Phone(string serial)
        {
            return Manager.Devices.Values.First(d => d.SerialNumber == serial);
        }

        public void Dispose()
        {
            Manager.Dispose();
            standIn.Kill();
        }
    }
}
