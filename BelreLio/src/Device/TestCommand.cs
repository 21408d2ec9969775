using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The phone's test command set over its test command link: each command is one opcode, its data
    /// and the reply as hex text. The opcodes of the named commands are in the table below.
    /// </summary>
    public class TestCommand : ITestCommand
    {
        private string TAG => GetType().FullName;

        public const string AdConvOpcode = "0001", VersionOpcode = "0002", ImeiOpcode = "0003", Imei2Opcode = "0004",
            ImeiSamsungOpcode = "0005", ImeiMtkOpcode = "0006", MeidOpcode = "0007", InvmOpcode = "0008", IrRcOpcode = "0009",
            NfcOpcode = "000A", PropertyOpcode = "000B", PwrOffOpcode = "000C", ModeOpcode = "000D", RestartOpcode = "000E",
            RdelemOpcode = "000F", RqOpcode = "0010", RtccOpcode = "0011", StelemOpcode = "0012", TempOpcode = "0013",
            TouchScreenOpcode = "0014", TstDispOpcode = "0015", TstMsdOpcode = "0016", UtagOpcode = "0017", SecureOpcode = "0018",
            BatteryOpcode = "0019", BatchWaitOpcode = "001A", BatchOpcode = "001B", FsacOpcode = "001C", AmpsLoopBackOpcode = "001D",
            WlanScanOpcode = "001E", ReadFlagsOpcode = "001F", WriteFlagsOpcode = "0020", RawFtmOpcode = "0021",
            NetworkInterfaceOpcode = "0022", SuspendOpcode = "0036";

        private readonly IComm comm;
        private string lastRawFtm = string.Empty;

        public TestCommand(IComm comm)
        {
            this.comm = comm;
        }

        /// <summary>True when the phone answers the version command.</summary>
        public bool CheckConnection()
        {
            try
            {
                Version(string.Empty);
                return true;
            }
            catch (Exception e)
            {
                ZendaZa.Moto.Log.Debug(TAG, "Test command link not answering: " + e.Message);
                comm.Disconnect();
                return false;
            }
        }

        public void SwitchMode(Mode mode)
        {
            Send(ModeOpcode, mode == Mode.Ftm ? "02" : "00");
        }

        public void ConnectToNetworkInterface(NetworkInterfaceType networkInterfaceType)
        {
            Send(NetworkInterfaceOpcode, ((int)networkInterfaceType).ToString("X2"));
        }

        public string AdConv(string data) { return Send(AdConvOpcode, data); }
        public string Imei(string data) { return Send(ImeiOpcode, data); }
        public string Imei2(string data) { return Send(Imei2Opcode, data); }
        public string ImeiSamsung(string data) { return Send(ImeiSamsungOpcode, data); }
        public string ImeiMtk(string data) { return Send(ImeiMtkOpcode, data); }
        public string Meid(string data) { return Send(MeidOpcode, data); }
        public string Invm(string data) { return Send(InvmOpcode, data); }
        public string IrRc(string data) { return Send(IrRcOpcode, data); }
        public string Nfc(string data) { return Send(NfcOpcode, data); }

        /// <summary>The property's value as text; the name travels in ASCII.</summary>
        public string Property(string propertyName)
        {
            return Ascii(Send(PropertyOpcode, BitConverter.ToString(Encoding.ASCII.GetBytes(propertyName)).Replace("-", string.Empty)));
        }

        public string PwrOff(string data) { return Send(PwrOffOpcode, data); }
        public string Rdelem(string data) { return Send(RdelemOpcode, data); }
        public string Restart(string data) { return Send(RestartOpcode, data); }
        public string Rq(string data) { return Send(RqOpcode, data); }
        public string Rtcc(string data) { return Send(RtccOpcode, data); }
        public string Stelem(string data) { return Send(StelemOpcode, data); }
        public string Suspend(string data) { return Send(SuspendOpcode, data); }
        public string Temp(string data) { return Send(TempOpcode, data); }
        public string TouchScreen(string data) { return Send(TouchScreenOpcode, data); }
        public string TstDisp(string data) { return Send(TstDispOpcode, data); }
        public string TstMsd(string data) { return Send(TstMsdOpcode, data); }
        public string Utag(string data) { return Send(UtagOpcode, data); }
        public string Version(string data) { return Send(VersionOpcode, data); }
        public string Secure(string data) { return Send(SecureOpcode, data); }
        public string Battery(string data) { return Send(BatteryOpcode, data); }
        public string BatchWait(string data) { return Send(BatchWaitOpcode, data); }
        public string Batch(string data) { return Send(BatchOpcode, data); }
        public string Fsac(string data) { return Send(FsacOpcode, data); }
        public string AmpsLoopBack() { return Send(AmpsLoopBackOpcode, string.Empty); }

        /// <summary>The networks the phone sees, one a line of the ASCII reply.</summary>
        public List<string> WlanScan()
        {
            return new List<string>(Ascii(Send(WlanScanOpcode, string.Empty)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public void FastBootReboot()
        {
            Fastboot("reboot");
        }

        public string FastBootSn()
        {
            string output = Fastboot("getvar serialno");
            int start = output.IndexOf("serialno:");
            if (start < 0)
                throw new IOException("fastboot gave no serial number: " + output);
            return output.Substring(start + 9).Split('\n')[0].Trim();
        }

        public string FastBootOem(string command)
        {
            return Fastboot("oem " + command);
        }

        /// <summary>
        /// A phone in fastboot speaks the fastboot protocol, not this link: the fastboot program
        /// (STATION_PROGRAM_FASTBOOT, else fastboot on the PATH) reaches it by its serial number, or by
        /// the address the setting STATION_FASTBOOT_&lt;serial&gt; gives (tcp:host:port). A phone that
        /// does not answer within 10 seconds, or a command it refuses, throws.
        /// </summary>
        private string Fastboot(string command)
        {
            string serial = (comm as Comm)?.Serial ?? string.Empty;
            string program = Environment.GetEnvironmentVariable("STATION_PROGRAM_FASTBOOT");
            string address = Environment.GetEnvironmentVariable("STATION_FASTBOOT_" + serial);
            ProcessStartInfo start = new ProcessStartInfo(string.IsNullOrEmpty(program) ? "fastboot" : program,
                string.Format("-s {0} {1}", string.IsNullOrEmpty(address) ? serial : address, command))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(10000))
                {
                    process.Kill();
                    throw new TimeoutException("fastboot " + command + ": " + serial + " does not answer");
                }
                string text = output.Result + error.Result;
                if (process.ExitCode != 0)
                    throw new IOException("fastboot " + command + " failed: " + text);
                return text;
            }
        }

        public DeviceFlags ReadFlags()
        {
            string reply = Send(ReadFlagsOpcode, string.Empty);
            return (DeviceFlags)(reply == string.Empty ? 0 : Convert.ToInt32(reply, 16));
        }

        public void WriteFlags(DeviceFlags flags)
        {
            Send(WriteFlagsOpcode, ((int)flags).ToString("X8"));
        }

        public string Send(string opcode, string data)
        {
            return comm.SendTestCommand(opcode, data);
        }

        public string Send(string opcode, string data, int SendTimeout, int ReceiveTimeout)
        {
            Comm link = comm as Comm;
            if (link == null)
                return Send(opcode, data);
            int send = link.SendTimeout, receive = link.ReceiveTimeout;
            link.SendTimeout = SendTimeout;
            link.ReceiveTimeout = ReceiveTimeout;
            try
            {
                return Send(opcode, data);
            }
            finally
            {
                link.SendTimeout = send;
                link.ReceiveTimeout = receive;
            }
        }

        /// <summary>Raw FTM packets: the reply is kept for ReadRawFtm.</summary>
        public string SendRawFtm(string data)
        {
            lastRawFtm = Send(RawFtmOpcode, data);
            return lastRawFtm;
        }

        public string ReadRawFtm()
        {
            return lastRawFtm;
        }

        public List<string> SendRawFtmBuffered(string data)
        {
            return new List<string> { SendRawFtm(data) };
        }

        private static string Ascii(string hex)
        {
            return Encoding.ASCII.GetString(Comm.Bytes(hex));
        }
    }
}
