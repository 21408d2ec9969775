using System;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZendaZa;

namespace Tests.SamsungMtk
{
    /// <summary>
    /// The program's loader over the test folder, one phone from the phone stand-in at a test
    /// position (its serial port shown), and the model's Samsung RF default package, which
    /// Sam_Rad_Rf_Param_Manager unpacks into the parameter folder the SMTM_API stand-in reads: the
    /// band sections of lte/hspa_final_param.txt, the station config and the stand-in phone's outputs.
    /// </summary>
    public class SamsungMtkFixture : IDisposable
    {
        public const string Serial = "SMTK000001";
        public readonly IDevice Phone;
        public const string DefaultFile = "samsungmtk_default.zip";
        public readonly string ParamFolder;
        private readonly IDeviceManager manager;
        private readonly Process standIn;

        public SamsungMtkFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string settings = Path.Combine(Path.GetTempPath(), "samsungmtk-phone.settings");
            File.WriteAllLines(settings, new[] { "[" + Serial + "]", "usb=4-1.1", "ro.serialno=" + Serial, "sys.usb.config=serial_cdev,acm,adb" });
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", port.ToString());
            standIn = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" -port {1} \"{2}\"", Path.Combine(folder, "PhoneStandIn.exe"), port, settings)) { UseShellExecute = false });
            new BelreLio.Loader(folder).SetStatics();
            manager = ZendaZa.Moto.DeviceManager;
            manager.Listen();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (manager.Devices.Count < 1 && DateTime.Now < end)
                Thread.Sleep(100);
            Phone = manager.Devices.Values.First(d => d.SerialNumber == Serial);
            foreach (string name in new[] { "TX_MAX_POWER", "TX_POWER_AT_0DBM", "TX_EVM", "TX_ACLR_EUTRA", "TX_IQ_OFFSET", "TX_SF_MARGIN" })
                SetLimits("LTE_" + name, "-100", "100");
            SetLimits("LTE_TX_MAX_POWER", "21", "25");
            foreach (string name in new[] { "MAX_POWER", "MIN_POWER", "OPEN_LOOP_POWER", "EVM", "ACLR_P5MHZ", "FREQ_ERR" })
                SetLimits("WCDMA_" + name, "-100", "100");
            SetLimits("WCDMA_MAX_POWER", "21", "25.7");
            SetLimits("WCDMA_RSSI_-70", "-100", "100");
            Phone.ModelDetails["Default_Use_Pritatro_Usb_Network_Port_Communication"] = "No";
            SetLimits("LTE_TX_POWER", "15", "25");

            ParamFolder = Path.Combine(ZendaZa.Moto.File.CommonStorageDir, "PARAM");
            string package = Path.Combine(ZendaZa.Moto.File.CommonStorageDir, "RFDefaultFiles", DefaultFile);
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            // The chamber's loss matches the station's loss table (the 25 dB defaults).
            WritePackage(package, new[] {
                new[] { "port_loss_config.txt", "[MRT_SETTING]\nTEST=1\n" },
                new[] { "lte_final_param.txt", "[LTE_COMMON]\nCal_Band=,1\nNum_Cal_Band=1\n" },
                new[] { "hspa_final_param.txt", "[HSPA_COMMON]\n" },
                new[] { "standin_dut.txt", "[LTE]\nTX_POWER=23.0\nRADIATED_LOSS=25\n[HSPA]\nRADIATED_LOSS=25\n" } });
        }

        /// <summary>An RF default package: the files and zPackageContents.xml listing their sizes.</summary>
        private static void WritePackage(string file, string[][] items)
        {
            using (Package package = Package.Open(file, FileMode.Create))
            {
                string contents = "<SamsungPackageContents><Contents>";
                foreach (string[] item in items)
                {
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(item[1]);
                    using (Stream s = package.CreatePart(new Uri("/" + item[0], UriKind.Relative), "text/plain").GetStream())
                        s.Write(data, 0, data.Length);
                    contents += "<PackageItem UnpackedLocation=\"" + item[0] + "\" ByteSize=\"" + data.Length + "\" />";
                }
                byte[] xml = System.Text.Encoding.UTF8.GetBytes(contents + "</Contents></SamsungPackageContents>");
                using (Stream s = package.CreatePart(new Uri("/zPackageContents.xml", UriKind.Relative), "text/xml").GetStream())
                    s.Write(xml, 0, xml.Length);
            }
        }

        private void SetLimits(string name, string min, string max)
        {
            Phone.ModelDetails["Limit_" + name + "_Min"] = min;
            Phone.ModelDetails["Limit_" + name + "_Max"] = max;
        }

        /// <summary>The stand-in phone's output the SMTM_API stand-in measures (standin_dut.txt).</summary>
        public void SetPhoneOutput(string rat, string key, string value)
        {
            global::BriveDor.Testapplication_NSFT.WritePrivateProfileString(rat, key, value, Path.Combine(ParamFolder, "standin_dut.txt"));
        }

        public ICache NewCache()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            cache.Store("FinalUseCase", UseCase.CITTest);
            cache.Store("RfTestSetType", "CMW500");
            cache.Store("RfTestSetControlInterface", "GPIB");
            cache.Store("RfTestSetAddress", "GPIB0::20::INSTR");
            cache.Store("rfCalTable", new global::BriveDor.RFCalTable());
            UseCaseData useCaseData = UseCaseData.Empty;
            useCaseData.ModelRfDefaultFilename = DefaultFile;
            cache.Store("useCaseData", useCaseData);
            return cache;
        }

        public void Dispose()
        {
            manager.Dispose();
            standIn.Kill();
            Environment.SetEnvironmentVariable("ANDROID_ADB_SERVER_PORT", null);
        }
    }
}
