// Stand-in for the phones on the station's USB hubs, and for the adb server on the station that
// lists them. The phones are not here: this program holds each phone's data (serial number, model,
// IMEI, properties, files) from a plain settings file and answers what the station sends:
//  - adb's host protocol on 127.0.0.1:<port> (host:version, host:devices(-l), host:transport,
//    shell:, reboot:, forward), the way the adb server on a station answers for its phones;
//  - the phone's test command (TCMD) service on phone port 11000, reached through an adb forward:
//    frames of opcode (2 bytes), data length (4 bytes) and data, answered with opcode, status
//    (1 byte, 0 = done), length and data. Utag and element writes are kept and read back; other
//    opcodes answer the tcmd.<opcode> data of the phone's settings (utag.<tag> gives a tag's first value);
//  - adb's file sync service (push, pull; PhoneSync.cs) and pm install of a pushed package;
//  - the station's test app, the comm server on phone port 2631 through an adb forward (PhoneCqa.cs);
//  - a phone in fastboot, over fastboot's TCP transport on its fastboot=<port> (PhoneFastboot.cs).
// Run: mono PhoneStandIn.exe [-port N] [settings file ...]   (port default 5037, the
// ANDROID_ADB_SERVER_PORT the station uses; settings default PhoneStandIn.settings beside the exe).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PhoneStandIn
{
    public class Phone
    {
        public string Serial;
        public SortedDictionary<string, string> Props = new SortedDictionary<string, string>();
        public SortedDictionary<string, string> Files = new SortedDictionary<string, string>();
        public SortedDictionary<string, string> Tcmd = new SortedDictionary<string, string>();
        public SortedDictionary<string, string> Utags = new SortedDictionary<string, string>();
        public SortedDictionary<string, string> Elements = new SortedDictionary<string, string>();
        public SortedDictionary<string, string> Cqa = new SortedDictionary<string, string>();
        public HashSet<string> Activities = new HashSet<string>();
        public Dictionary<string, int> Told = new Dictionary<string, int>();
        public volatile bool On = true, Fastboot;
        public bool Suspended;

        public string Prop(string name)
        {
            string value;
            return Props.TryGetValue(name, out value) ? value : string.Empty;
        }

        /// <summary>A command line of the phone's shell; returns what it prints.</summary>
        public string Shell(string commandLine)
        {
            string[] args = commandLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0)
                return string.Empty;
            switch (args[0])
            {
            case "getprop":
                if (args.Length > 1)
                    return Prop(args[1]) + "\n";
                return string.Concat(Props.Select(p => "[" + p.Key + "]: [" + p.Value + "]\n"));
            case "cat":
                if (args.Length > 1 && args[1] == "/sys/class/rtc/rtc0/since_epoch")
                    return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "\n";
                string content;
                if (args.Length > 1 && Files.TryGetValue(args[1], out content))
                    return content + "\n";
                return "cat: " + (args.Length > 1 ? args[1] : string.Empty) + ": No such file or directory\n";
            case "pwd":
                return "/\n";
            case "echo":
                return string.Join(" ", args.Skip(1)) + "\n";
            case "rm":
                string path = args.Last().Trim('"');
                foreach (string file in Files.Keys.Where(f => f.StartsWith(path)).ToList())
                    Files.Remove(file);
                return string.Empty;
            case "settings":
                return PhonePorts.Settings(this, args);
            case "am":
            case "input":
            case "svc":
                return string.Empty;
            case "pm":
                if (args.Length > 2 && args[1] == "uninstall")
                    return Props.Remove("package:" + args.Last()) ? "Success\n" : "Failure [DELETE_FAILED_INTERNAL_ERROR]\n";
                if (args.Length > 2 && args[1] == "install")
                {
                    // The package takes its name from the phone's apk.<file name> setting, else the file's name.
                    string apk = args.Last(), package;
                    if (!Files.ContainsKey(apk))
                        return "Failure [INSTALL_FAILED_INVALID_URI]\n";
                    Props["package:" + (Props.TryGetValue("apk." + Path.GetFileName(apk), out package) ? package : Path.GetFileNameWithoutExtension(apk))] = apk;
                    return "Success\n";
                }
                if (args.Length > 2 && args[1] == "grant")
                    return string.Empty;
                if (args.Length > 1 && args[1] == "list")
                    return string.Concat(Props.Keys.Where(k => k.StartsWith("package:")).Select(k => k + "\n"));
                break;
            }
            return "/system/bin/sh: " + args[0] + ": not found\n";
        }

        /// <summary>One test command: returns the status and the reply data (hex).</summary>
        public KeyValuePair<byte, string> TestCommand(string opcode, string data)
        {
            string reply;
            switch (opcode)
            {
            case "0002": // version
                return Done(Hex(Prop("ro.build.display.id")));
            case "0003": // IMEI
                return Done(Hex(Prop("persist.radio.imei")));
            case "0004": // IMEI 2
                return Done(Hex(Prop("persist.radio.imei2")));
            case "000B": // property, named in ASCII
                return Done(Hex(Prop(Encoding.ASCII.GetString(Bytes(data)))));
            case "000C": // power off
                On = false;
                return Done(string.Empty);
            case "000D": // mode switch; 01 reboots to fastboot, where adb no longer sees the phone
                if (data == "01")
                {
                    On = false;
                    Fastboot = true;
                }
                return Done(string.Empty);
            case "000E": // restart
                Suspended = false;
                return Done(string.Empty);
            case "0097": // enable adb (0001): the phone's adb is on already
                return Done(string.Empty);
            case "0036": // suspend
                Suspended = true;
                return Done(string.Empty);
            case "0011": // real time clock: seconds since 1970, 8 bytes
                return Done(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString("X16"));
            case "0017": // utag: 00 tttt reads tag tttt (reply: length, value); 01 tttt llll value writes it
                string tag = data.Substring(2, 4);
                if (data.StartsWith("01"))
                {
                    Utags[tag] = data.Substring(10);
                    return Done(string.Empty);
                }
                reply = Utags.TryGetValue(tag, out reply) ? reply : string.Empty;
                return Done((reply.Length / 2).ToString("X4") + reply);
            case "0012": // store element: eeee rrrr length(4) value
                Elements[data.Substring(0, 8)] = data.Substring(16);
                return Done(string.Empty);
            case "0021": // raw FTM/diag packet (PhoneFtm.cs)
                return PhoneFtm.Answer(this, data);
            case "000F": // read element: eeee rrrr length(4)
                int length = Convert.ToInt32(data.Substring(8, 8), 16);
                return Done(Elements.TryGetValue(data.Substring(0, 8), out reply) ? reply : new string('0', length * 2));
            }
            if (Tcmd.TryGetValue(opcode + "." + data, out reply) || Tcmd.TryGetValue(opcode, out reply))
                return Done(reply);
            return PhonePorts.Answer(this, opcode, data) ?? new KeyValuePair<byte, string>(1, string.Empty);
        }

        static KeyValuePair<byte, string> Done(string reply) { return new KeyValuePair<byte, string>(0, reply); }

        static string Hex(string text) { return BitConverter.ToString(Encoding.ASCII.GetBytes(text)).Replace("-", string.Empty); }

        static byte[] Bytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>Phones of a settings file: a [serial] line starts each one.</summary>
        public static List<Phone> Load(string file)
        {
            List<Phone> phones = new List<Phone>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == string.Empty || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    phones.Add(new Phone { Serial = line.Substring(1, line.Length - 2) });
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0 || phones.Count == 0)
                    continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                Phone phone = phones.Last();
                if (key.StartsWith("/"))
                    phone.Files[key] = value.Replace("\\n", "\n");
                else if (key.StartsWith("cqa."))
                    phone.Cqa[key.Substring(4)] = value;
                else if (key.StartsWith("tcmd."))
                    phone.Tcmd[key.Substring(5).ToUpperInvariant()] = value;
                else if (key.StartsWith("utag."))
                    phone.Utags[key.Substring(5).ToUpperInvariant()] = value;
                else
                    phone.Props[key] = value;
            }
            return phones;
        }
    }

    public class AdbServer
    {
        public const int TcmdPort = 11000;
        readonly List<Phone> phones;
        readonly TcpListener listener;

        public AdbServer(int port, List<Phone> phones)
        {
            this.phones = phones;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            int port = 5037;
            List<string> files = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-port")
                    port = int.Parse(args[++i]);
                else
                    files.Add(args[i]);
            }
            if (files.Count == 0)
                files.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhoneStandIn.settings"));
            List<Phone> phones = files.SelectMany(Phone.Load).ToList();
            AdbServer server = new AdbServer(port, phones);
            phones.ForEach(PhoneFastboot.Listen);
            server.listener.Start();
            Console.WriteLine("Phone stand-in: adb server on 127.0.0.1:{0}, phones {1}", port, string.Join(",", phones.Select(p => p.Serial)));
            Serve(server.listener, server.Session);
        }

        /// <summary>Serves each client of a listener on a thread of its own.</summary>
        internal static void Serve(TcpListener on, Action<NetworkStream> session)
        {
            while (true)
            {
                TcpClient client = on.AcceptTcpClient();
                new Thread(() =>
                {
                    try
                    {
                        using (client)
                            session(client.GetStream());
                    }
                    catch (IOException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }
        }

        static string Read(Stream stream, int count)
        {
            return Encoding.UTF8.GetString(ReadBytes(stream, count));
        }

        internal static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int got = 0; got < count; )
            {
                int n = stream.Read(buffer, got, count - got);
                if (n <= 0)
                    throw new IOException("closed");
                got += n;
            }
            return buffer;
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        static string Counted(string text) { return Encoding.UTF8.GetByteCount(text).ToString("x4") + text; }

        /// <summary>One client of the adb server: requests of 4 hex digits of length and the text.</summary>
        void Session(NetworkStream stream)
        {
            Phone phone = null;
            while (true)
            {
                string request = Read(stream, Convert.ToInt32(Read(stream, 4), 16));
                string serial = null;
                // adb clients since 29 ask for a transport by "tport" and are told its id (8 bytes).
                bool tport = request.StartsWith("host:tport:");
                if (tport)
                    request = request == "host:tport:any" ? "host:transport-any" : "host:transport:" + request.Substring(request.LastIndexOf(':') + 1);
                if (request.StartsWith("host-serial:"))
                {
                    serial = request.Substring(12, request.IndexOf(':', 12) - 12);
                    request = "host:" + request.Substring(13 + serial.Length);
                }
                List<Phone> online = phones.Where(p => p.On).ToList();
                if (request == "host:version")
                {
                    Write(stream, "OKAY" + Counted("0029"));
                    return; // the adb server ends a host query's connection after its answer
                }
                else if (request == "host:devices" || request == "host:devices-l")
                {
                    bool l = request.EndsWith("-l");
                    Write(stream, "OKAY" + Counted(string.Concat(online.Select(p => p.Serial + "\tdevice" +
                        (l ? " usb:" + p.Prop("usb") + " product:" + p.Prop("ro.product.name") + " model:" + p.Prop("ro.product.model").Replace(' ', '_') : string.Empty) + "\n"))));
                    return;
                }
                else if (request == "host:features" || request == "host:host-features")
                {
                    Write(stream, "OKAY" + Counted(string.Empty)); // no features: the plain shell: protocol
                    return;
                }
                else if (request == "host:kill")
                {
                    Write(stream, "OKAY");
                    Environment.Exit(0);
                }
                else if (request.StartsWith("host:transport") || serial != null || request.StartsWith("host:forward:") ||
                    request == "host:get-serialno" || request == "host:get-state")
                {
                    if (request.StartsWith("host:transport:"))
                        serial = request.Substring(15);
                    List<Phone> found = online.Where(p => serial == null || p.Serial == serial).ToList();
                    if (found.Count != 1)
                    {
                        Write(stream, "FAIL" + Counted(found.Count == 0 ? "device '" + serial + "' not found" : "more than one device/emulator"));
                        return;
                    }
                    phone = found[0];
                    if (request.StartsWith("host:transport"))
                    {
                        Write(stream, "OKAY");
                        if (tport)
                            stream.Write(BitConverter.GetBytes((long)phones.IndexOf(phone) + 1), 0, 8);
                    }
                    else if (request == "host:get-serialno")
                        Write(stream, "OKAY" + Counted(phone.Serial));
                    else if (request == "host:get-state")
                        Write(stream, "OKAY" + Counted("device"));
                    else if (request.StartsWith("host:forward:"))
                        Forward(phone, request.Substring(13), stream);
                    else
                        Write(stream, "FAIL" + Counted("unknown host service"));
                }
                else if (request.StartsWith("shell:") && phone != null)
                {
                    Write(stream, "OKAY" + phone.Shell(request.Substring(6)));
                    return;
                }
                else if (request == "sync:" && phone != null)
                {
                    Write(stream, "OKAY");
                    PhoneSync.Serve(phone, stream);
                    return;
                }
                else if (request.StartsWith("reboot:") && phone != null)
                {
                    phone.Suspended = false;
                    Write(stream, "OKAY");
                    return;
                }
                else
                {
                    Write(stream, "FAIL" + Counted("unknown host service"));
                    return;
                }
            }
        }

        /// <summary>forward:tcp:LOCAL;tcp:REMOTE; the phone's port 11000 is its test command service, 2631 its test app.</summary>
        void Forward(Phone phone, string spec, Stream stream)
        {
            string[] ends = spec.Replace("norebind:", string.Empty).Split(';');
            int local = int.Parse(ends[0].Substring(4)), remote = int.Parse(ends[1].Substring(4));
            if (remote != TcmdPort && remote != PhoneCqa.Port)
            {
                Write(stream, "FAIL" + Counted("cannot bind to " + ends[1]));
                return;
            }
            TcpListener forward = new TcpListener(IPAddress.Loopback, local);
            forward.Start();
            Write(stream, "OKAYOKAY");
            Action<NetworkStream> service = s => TestCommands(phone, s);
            if (remote == PhoneCqa.Port)
                service = s => PhoneCqa.Serve(phone, s);
            new Thread(() => Serve(forward, service)) { IsBackground = true }.Start();
        }

        void TestCommands(Phone phone, NetworkStream stream)
        {
            while (phone.On)
            {
                byte[] head = ReadBytes(stream, 6);
                string opcode = head[0].ToString("X2") + head[1].ToString("X2");
                int length = (head[2] << 24) | (head[3] << 16) | (head[4] << 8) | head[5];
                byte[] data = ReadBytes(stream, length);
                KeyValuePair<byte, string> reply = phone.TestCommand(opcode, BitConverter.ToString(data).Replace("-", string.Empty));
                byte[] replyData = Enumerable.Range(0, reply.Value.Length / 2).Select(i => Convert.ToByte(reply.Value.Substring(i * 2, 2), 16)).ToArray();
                byte[] frame = new byte[7 + replyData.Length];
                frame[0] = head[0];
                frame[1] = head[1];
                frame[2] = reply.Key;
                for (int i = 0; i < 4; i++)
                    frame[3 + i] = (byte)(replyData.Length >> (24 - 8 * i));
                replyData.CopyTo(frame, 7);
                stream.Write(frame, 0, frame.Length);
            }
        }
    }
}
