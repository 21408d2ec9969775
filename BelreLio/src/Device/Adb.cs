using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The Android Debug Bridge of the station: runs adb command lines (devices, get-serialno, shell,
    /// forward, uninstall, reboot; push, pull and install through AdbSync) through the adb server's
    /// host protocol on this machine. The
    /// server's port is ANDROID_ADB_SERVER_PORT (default 5037) and the phone is the one whose recipe
    /// the calling thread runs (RecipeSerial); outside a recipe ANDROID_SERIAL, or the one phone
    /// attached, as with the adb tool.
    /// </summary>
    public class Adb : IAdb
    {
        private static string TAG => typeof(Adb).FullName;

        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);

        /// <summary>The adb serial of the phone whose recipe steps this thread runs; null outside a recipe.</summary>
        [ThreadStatic]
        public static string RecipeSerial;

        public static int ServerPort
        {
            get
            {
                int port;
                return int.TryParse(Environment.GetEnvironmentVariable("ANDROID_ADB_SERVER_PORT"), out port) ? port : 5037;
            }
        }

        public string SendCommand(string command)
        {
            return SendCommand(command, DefaultTimeout);
        }

        public string SendCommand(string command, TimeSpan timeout)
        {
            return SendCommand(command, timeout, false);
        }

        /// <summary>
        /// With suppressErrors a failing command is logged and gives an empty reply.
        /// </summary>
        public string SendCommand(string command, TimeSpan timeout, bool suppressErrors)
        {
            try
            {
                return Run(string.IsNullOrEmpty(RecipeSerial) ? Environment.GetEnvironmentVariable("ANDROID_SERIAL") : RecipeSerial, command, timeout);
            }
            catch (Exception e) when (suppressErrors)
            {
                ZendaZa.Moto.Log.Debug(TAG, "adb " + command + ": " + e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// One adb command line for the phone with the given serial (null: the one phone attached).
        /// "-s SERIAL" in front of the command picks the phone too.
        /// </summary>
        public static string Run(string serial, string command, TimeSpan timeout)
        {
            command = command.Trim();
            if (command.StartsWith("-s "))
            {
                string[] parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                serial = parts[1];
                command = parts.Length > 2 ? parts[2] : string.Empty;
            }
            int space = command.IndexOf(' ');
            string verb = space < 0 ? command : command.Substring(0, space);
            string rest = space < 0 ? string.Empty : command.Substring(space + 1).Trim();
            string target = serial == null ? "host:" : "host-serial:" + serial + ":";
            switch (verb)
            {
            case "devices":
                return "List of devices attached\n" + Query("host:devices", timeout) + "\n";
            case "get-serialno":
                return Query(target + "get-serialno", timeout);
            case "shell":
                return Service(serial, "shell:" + rest, timeout);
            case "uninstall":
                return Service(serial, "shell:pm uninstall " + rest, timeout);
            case "reboot":
                return Service(serial, "reboot:" + rest, timeout);
            case "push":
                return AdbSync.Push(serial, Words(rest)[0], Words(rest)[1], timeout);
            case "pull":
                List<string> paths = Words(rest);
                return AdbSync.Pull(serial, paths[0], paths.Count > 1 ? paths[1] : null, timeout);
            case "install":
                return AdbSync.Install(serial, Words(rest), timeout);
            case "forward":
                string[] ends = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                using (NetworkStream stream = Open(timeout))
                {
                    Request(stream, target + "forward:" + ends[0] + ";" + ends[1]);
                    Status(stream);
                }
                return string.Empty;
            }
            throw new NotSupportedException("adb command not supported on this station: " + verb);
        }

        /// <summary>The words of a command line; a word in double quotes may hold spaces.</summary>
        public static List<string> Words(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"')
                    quoted = !quoted;
                else if (c == ' ' && !quoted)
                {
                    if (word != null)
                        words.Add(word.ToString());
                    word = null;
                    continue;
                }
                else
                    (word = word ?? new StringBuilder()).Append(c);
                word = word ?? new StringBuilder();
            }
            if (word != null)
                words.Add(word.ToString());
            return words;
        }

        /// <summary>A host request whose reply is one counted text (host:devices, get-serialno ...).</summary>
        public static string Query(string request, TimeSpan timeout)
        {
            using (NetworkStream stream = Open(timeout))
            {
                Request(stream, request);
                return Encoding.UTF8.GetString(ReadBytes(stream, Convert.ToInt32(Encoding.ASCII.GetString(ReadBytes(stream, 4)), 16)));
            }
        }

        /// <summary>A service of one phone (shell:, reboot:); its output up to the end of the stream.</summary>
        public static string Service(string serial, string service, TimeSpan timeout)
        {
            using (NetworkStream stream = Open(timeout))
            {
                Request(stream, serial == null ? "host:transport-any" : "host:transport:" + serial);
                Request(stream, service);
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static NetworkStream Open(TimeSpan timeout)
        {
            TcpClient client = new TcpClient();
            client.SendTimeout = client.ReceiveTimeout = (int)timeout.TotalMilliseconds;
            client.Connect("127.0.0.1", ServerPort);
            return new NetworkStream(client.Client, true) { ReadTimeout = client.ReceiveTimeout };
        }

        private static void Request(Stream stream, string request)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Encoding.UTF8.GetByteCount(request).ToString("x4") + request);
            stream.Write(bytes, 0, bytes.Length);
            Status(stream);
        }

        /// <summary>OKAY, or FAIL and a counted message, which is thrown.</summary>
        private static void Status(Stream stream)
        {
            string status = Encoding.ASCII.GetString(ReadBytes(stream, 4));
            if (status != "OKAY")
            {
                string message = status;
                if (status == "FAIL")
                    message = Encoding.UTF8.GetString(ReadBytes(stream, Convert.ToInt32(Encoding.ASCII.GetString(ReadBytes(stream, 4)), 16)));
                throw new IOException("adb: " + message);
            }
        }

        internal static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int got = 0; got < count; )
            {
                int n = stream.Read(buffer, got, count - got);
                if (n <= 0)
                    throw new IOException("Connection closed");
                got += n;
            }
            return buffer;
        }
    }
}
