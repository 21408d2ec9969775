using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZendaZa;

namespace Tests.SamsungMtk
{
    /// <summary>
    /// The program's loader over the test folder, one phone from the phone stand-in at a test
    /// position, and the Samsung parameter folder the SMTM_API stand-in reads: the band sections of
    /// lte/hspa_final_param.txt, the station config and the stand-in phone's outputs.
    /// </summary>
    public class SamsungMtkFixture : IDisposable
    {
        public const string Serial = "SMTK000001";
        public readonly IDevice Phone;
        public readonly string ParamFolder = Path.Combine(Path.GetTempPath(), "samsungmtk-param");
        private readonly IDeviceManager manager;
        private readonly Process standIn;

        public SamsungMtkFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string settings = Path.Combine(Path.GetTempPath(), "samsungmtk-phone.settings");
            File.WriteAllLines(settings, new[] { "[" + Serial + "]", "usb=4-1.1", "ro.serialno=" + Serial });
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
            Phone.ModelDetails["Default_Use_Pritatro_Usb_Network_Port_Communication"] = "No";
            SetLimits("LTE_TX_POWER", "-45", "-35");

            Directory.CreateDirectory(ParamFolder);
            File.WriteAllText(Path.Combine(ParamFolder, "port_loss_config.txt"), "[MRT_SETTING]\nTEST=1\n");
            File.WriteAllText(Path.Combine(ParamFolder, "lte_final_param.txt"), "[LTE_COMMON]\nCal_Band=,1\nNum_Cal_Band=1\n");
            File.WriteAllText(Path.Combine(ParamFolder, "hspa_final_param.txt"), "[HSPA_COMMON]\n");
            File.Delete(Path.Combine(ParamFolder, "standin_dut.txt"));
            SetPhoneOutput("LTE", "TX_POWER", "23.0");
            // The chamber's loss matches the station's loss table (the 25 dB defaults).
            SetPhoneOutput("LTE", "RADIATED_LOSS", "25");
            SetPhoneOutput("HSPA", "RADIATED_LOSS", "25");
        }

        private void SetLimits(string name, string min, string max)
        {
            Phone.ModelDetails["Limit_" + name + "_Min"] = min;
            Phone.ModelDetails["Limit_" + name + "_Max"] = max;
        }

        /// <summary>The stand-in phone's output the SMTM_API stand-in measures (standin_dut.txt).</summary>
        public void SetPhoneOutput(string rat, string key, string value)
        {
            BriveDor.Testapplication_NSFT.WritePrivateProfileString(rat, key, value, Path.Combine(ParamFolder, "standin_dut.txt"));
        }

        public ICache NewCache()
        {
            ICache cache = ZendaZa.Moto.NewCache();
            cache.Store("FinalUseCase", UseCase.CITTest);
            cache.Store("RfTestSetType", "CMW500");
            cache.Store("RfTestSetControlInterface", "GPIB");
            cache.Store("RfTestSetAddress", "GPIB0::20::INSTR");
            cache.Store("rfCalTable", new BriveDor.RFCalTable());
            return cache;
        }

        public void Dispose()
        {
            manager.Dispose();
            standIn.Kill();
        }
    }
}
