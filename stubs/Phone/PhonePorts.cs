// Stand-in for the phone's answers to the test commands that switch its USB ports and drive its
// radios and modem from the station's RF steps (BriveDor's testcommandsharp):
//   0109 mode: 02 diag mode, 03 TTY mode, else normal; it sets the phone's USB composition
//        (sys.usb.config, which the station reads to see the phone's interfaces);
//   0022 network interface: 01 the BLAN (rndis) composition, 00 the Qualcomm one (diag with rmnet);
//   0D07 handover block: 00 saves the phone's data to it, 04 checks it was saved;
//   0110 FTM daemon (00 stop, 01/02 start), 0111 Bluetooth (action byte, HCI packet: answered with
//        the HCI command complete event), 0112 WLAN transmitter (kept as the phone's wlan.tx state);
//   0113 data to the modem port: an AT command (ASCII, ended by CR) is answered from the phone's
//        at.<command> setting, else "OK"; the answer ends with CR LF;
//   0114 power-up checkpoint: 01 once the phone is up (on and not suspended), else 00;
//   0001 0033 battery ADC, 0C25 factory kill, 0C2F the fuel gauge batch, 0079 a microphone sample (AudioTestRf);
// and the shell's settings command (put keeps a value, get prints it).
// Any other opcode stays unanswered (status 1).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PhoneStandIn
{
    public static class PhonePorts
    {
        public const string NormalComposition = "adb", DiagComposition = "diag,serial_cdev,rmnet,adb", TtyComposition = "serial_cdev,adb",
            BlanComposition = "rndis,adb";

        public static KeyValuePair<byte, string>? Answer(Phone phone, string opcode, string data)
        {
            switch (opcode)
            {
            case "0109":
                phone.Props["sys.usb.config"] = data == "02" ? DiagComposition : data == "03" ? TtyComposition : NormalComposition;
                return Done(string.Empty);
            case "0022":
                phone.Props["sys.usb.config"] = data == "01" ? BlanComposition : DiagComposition;
                return Done(string.Empty);
            case "0D07":
                if (data == "00")
                {
                    phone.Props["hob.saved"] = "1";
                    return Done(string.Empty);
                }
                return phone.Prop("hob.saved") == "1" ? Done("00") : new KeyValuePair<byte, string>(1, string.Empty);
            case "0110":
                phone.Props["ftm.daemon"] = data == "00" ? "stopped" : "running";
                return Done(string.Empty);
            case "0111":
                if (data.StartsWith("04") && data.Length >= 8) // HCI: command complete for the packet's opcode
                    return Done("040E0401" + data.Substring(4, 4) + "00");
                phone.Props["bt.action"] = data.Substring(0, Math.Min(2, data.Length));
                return Done(string.Empty);
            case "0112":
                phone.Props["wlan.tx"] = data;
                return Done(string.Empty);
            case "0113":
                string command = Encoding.ASCII.GetString(Bytes(data)).TrimEnd('\r', '\n');
                string reply = phone.Prop("at." + command);
                return Done(Hex((reply == string.Empty ? "OK" : reply) + "\r\n"));
            case "0114":
                return Done(phone.On && !phone.Suspended ? "01" : "00");
            case "0001": // 0033: battery ADC, 4 hex digits (adc.battery, else 0400)
                return data == "0033" ? Done(phone.Prop("adc.battery") == string.Empty ? "0400" : phone.Prop("adc.battery")) : (KeyValuePair<byte, string>?)null;
            case "0C25": // factory kill: 01006100 enable, 01006101 disable
                phone.Props["factory.kill"] = data.EndsWith("01") ? "disabled" : "enabled";
                return Done(string.Empty);
            case "0C2F": // batch file; Fuel_Gauge.bat answers current, voltage, temperature, interrupts before/after
                string battery = phone.Prop("fuelgauge");
                return Done(battery == string.Empty ? "FE0C0F0A00FD00030004" : battery);
            case "0079": // microphone sample: a status byte, then 320 samples at 16 kHz, 16 bits high byte first
                StringBuilder samples = new StringBuilder("00");
                for (int n = 0; n < 320; n++)
                {
                    double value = 0; // the chirp's band, 100 to 3900 Hz: every 50 Hz bin, equal level
                    for (int k = 2; k <= 78; k++)
                        value += 400 * Math.Cos(2 * Math.PI * k * n / 320 + Math.PI * k * k / 77);
                    samples.Append(((short)Math.Round(value)).ToString("X4"));
                }
                return Done(samples.ToString());
            }
            return null;
        }

        /// <summary>The shell's settings command: put keeps a value, get prints it ("null" when never put).</summary>
        public static string Settings(Phone phone, string[] args)
        {
            if (args.Length > 4 && args[1] == "put")
            {
                phone.Props["settings." + args[2] + "." + args[3]] = args[4];
                return string.Empty;
            }
            if (args.Length > 3 && args[1] == "get")
            {
                string value = phone.Prop("settings." + args[2] + "." + args[3]);
                return (value == string.Empty ? "null" : value) + "\n";
            }
            return string.Empty;
        }

        static KeyValuePair<byte, string> Done(string reply) { return new KeyValuePair<byte, string>(0, reply); }

        static string Hex(string text) { return BitConverter.ToString(Encoding.ASCII.GetBytes(text)).Replace("-", string.Empty); }

        static byte[] Bytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
