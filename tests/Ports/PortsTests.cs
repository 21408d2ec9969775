using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PnPDeviceManagement;
using testcommandsharp;
using Xunit;
using ZendaZa;

namespace Tests.Ports
{
    /// <summary>The program's loader over the test folder and the phone stand-in with one phone (adb only).</summary>
    public class PortsFixture : IDisposable
    {
        public const string Serial = "PORTS00001";
        public readonly IDeviceManager Manager;
        public Process StandIn;
        public int Port;
        private readonly string settings = Path.Combine(Path.GetTempPath(), "ports-test-phone.settings");

        public PortsFixture()
        {
            File.WriteAllLines(settings, new[] { "[" + Serial + "]", "usb=4-1.1", "ro.serialno=" + Serial, "ro.product.model=XT2201-1", "sys.usb.config=adb", "at.AT+CGSN=359999000000011",
                "ro.build.fingerprint=standin/ports:12/S1/1:user/release-keys", "gsm.imei1=359999000000011", "gsm.imei2=359999000000029",
                "persist.radio.imei=359999000000011", "persist.radio.imei2=359999000000029",
                // A second phone: adb must be told which phone a step talks to.
                "[PORTS00002]", "usb=4-1.2", "ro.serialno=PORTS00002", "ro.product.model=XT2201-1", "sys.usb.config=adb" });
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", Port.ToString());
            // The adb program reaches the stand-in there and, the address not being "localhost", never starts an adb server of its own.
            Environment.SetEnvironmentVariable("ADB_SERVER_SOCKET", "tcp:127.0.0.1:" + Port);
            Start();
            new BelreLio.Loader(AppDomain.CurrentDomain.BaseDirectory).SetStatics();
            Manager = ZendaZa.Moto.DeviceManager;
            Manager.Listen();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (Manager.Devices.Count < 2 && DateTime.Now < end)
                Thread.Sleep(100);
        }

        public void Start()
        {
            StandIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhoneStandIn.exe"), Port, settings)) { UseShellExecute = false });
        }

        public IDevice Phone { get { return Manager.Devices.Values.First(d => d.PnpSerialNumber == Serial); } }

        public void Dispose()
        {
            Manager.Dispose();
            StandIn.Kill();
            StandIn.WaitForExit();
            StandIn.Dispose();
        }
    }

    [CollectionDefinition("Ports phone stand-in")]
    public class PortsCollection : ICollectionFixture<PortsFixture>
    {
    }

    [Collection("Ports phone stand-in")]
    public class PortsTests
    {
        private readonly PortsFixture fixture;

        public PortsTests(PortsFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Phone ports: the phone shows its diag port only after the diag mode command, the wait sees
        /// it arrive; when the phone leaves, the wait times out with its error.
        /// </summary>
        [Fact]
        public void DiagPortArrivesAfterDiagModeAndWaitTimesOutWithoutPhone()
        {
            int port = fixture.Phone.PortNumber;
            testcommandclass.InitializePNPManager(port, null);
            WaitForDeviceArrival wait = new WaitForDeviceArrival();
            testcommandclass diagMode = new testcommandclass();
            diagMode.Build("0109", "00");
            Assert.Equal(0, diagMode.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB));
            Assert.Equal(0, wait.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ADB, 5000));
            Assert.Equal(1, wait.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG_INTERFACE, 500));

            diagMode.Build("0109", "02");
            Assert.Equal(0, diagMode.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB));
            Assert.Equal(0, wait.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG_INTERFACE, 5000));

            fixture.StandIn.Kill();
            fixture.StandIn.WaitForExit();
            try
            {
                Assert.Equal(0, new WaitForRemoval().Execute(port, 10000));
                Assert.Equal(1, wait.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DIAG_INTERFACE, 1000));
                Assert.Throws<TestCommandException>(() => diagMode.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB));
            }
            finally
            {
                fixture.Start();
                Assert.Equal(0, wait.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ADB, 20000));
            }
        }

        /// <summary>TCMD commands: the modem answers an AT command through DataTransport; the power-up checkpoint is reached.</summary>
        [Fact]
        public void DataTransportAndPowerUpCheckpoint()
        {
            int port = fixture.Phone.PortNumber;
            testcommandclass.InitializePNPManager(port);
            DataTransport transport = new DataTransport { DataFormat = DataFormatType.ASCII, SendStopByte = 0x0D, ReceiveStopByte = 0x0D };
            transport.SendData("AT+CGSN", 5000);
            Assert.Equal("359999000000011", transport.ReceiveData(0, 5000));

            PWR_UP_CHK check = new PWR_UP_CHK();
            check.Build();
            Assert.Equal(0, check.Execute(port, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB));
            Assert.Equal(PWR_UP_CHK.Power_Up_Checkpoint_Status.REACHED, check.Power_Up_Checkpoint_Response_Status);
        }
    }
}
