using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace BelreLio
{
    /// <summary>
    /// adb's file commands (push, pull, install) over the adb server's file sync service (sync:):
    /// requests of a 4-letter id, a 4-byte little-endian length and the data; SEND sends a file in
    /// DATA chunks ended by DONE, RECV gets one the same way, STAT and LIST tell files and folders
    /// apart. install pushes the package to /data/local/tmp and has the package manager install it.
    /// </summary>
    public static class AdbSync
    {
        private const int MaxChunk = 64 * 1024;
        private const int DirectoryMode = 0x4000;

        /// <summary>push LOCAL REMOTE; a folder given as REMOTE gets the file under its own name.</summary>
        public static string Push(string serial, string local, string remote, TimeSpan timeout)
        {
            byte[] content = File.ReadAllBytes(local);
            using (NetworkStream stream = Open(serial, timeout))
            {
                if (remote.EndsWith("/") || (Stat(stream, remote) & DirectoryMode) != 0)
                    remote = remote.TrimEnd('/') + "/" + Path.GetFileName(local);
                Send(stream, "SEND", remote + ",33188");
                for (int done = 0; done < content.Length || content.Length == 0; done += MaxChunk)
                {
                    int count = Math.Min(MaxChunk, content.Length - done);
                    Header(stream, "DATA", count);
                    stream.Write(content, done, count);
                    if (content.Length == 0)
                        break;
                }
                Header(stream, "DONE", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                string id = Id(stream);
                int length = Int(stream);
                if (id != "OKAY")
                    throw new IOException("adb: " + Encoding.UTF8.GetString(Adb.ReadBytes(stream, length)));
                Quit(stream);
            }
            return string.Format("{0}: 1 file pushed. {1} bytes\n", local, content.Length);
        }

        /// <summary>pull REMOTE [LOCAL]; a folder comes with everything under it, into LOCAL/&lt;its name&gt;.</summary>
        public static string Pull(string serial, string remote, string local, TimeSpan timeout)
        {
            int files = 0;
            using (NetworkStream stream = Open(serial, timeout))
            {
                int mode = Stat(stream, remote);
                if (mode == 0)
                    throw new IOException("adb: remote object '" + remote + "' does not exist");
                string name = Path.GetFileName(remote.TrimEnd('/'));
                if (string.IsNullOrEmpty(local))
                    local = name;
                else if (Directory.Exists(local))
                    local = Path.Combine(local, name);
                files = (mode & DirectoryMode) != 0 ? PullFolder(stream, remote.TrimEnd('/'), local) : PullFile(stream, remote, local);
                Quit(stream);
            }
            return string.Format("{0}: {1} file(s) pulled.\n", remote, files);
        }

        /// <summary>install [-r] [-g] ... APK: the reply of the package manager ("Success" or "Failure [...]").</summary>
        public static string Install(string serial, List<string> args, TimeSpan timeout)
        {
            string apk = args[args.Count - 1];
            string remote = "/data/local/tmp/" + Path.GetFileName(apk);
            Push(serial, apk, remote, timeout);
            args[args.Count - 1] = remote;
            string reply = Adb.Service(serial, "shell:pm install " + string.Join(" ", args), timeout);
            Adb.Service(serial, "shell:rm -f " + remote, timeout);
            return reply;
        }

        private static int PullFolder(NetworkStream stream, string remote, string local)
        {
            Directory.CreateDirectory(local);
            List<KeyValuePair<string, int>> entries = new List<KeyValuePair<string, int>>();
            Send(stream, "LIST", remote);
            while (Id(stream) == "DENT")
            {
                int mode = Int(stream);
                Int(stream);
                Int(stream);
                string name = Encoding.UTF8.GetString(Adb.ReadBytes(stream, Int(stream)));
                if (name != "." && name != "..")
                    entries.Add(new KeyValuePair<string, int>(name, mode));
            }
            Adb.ReadBytes(stream, 16);
            int files = 0;
            foreach (KeyValuePair<string, int> entry in entries)
            {
                string from = remote + "/" + entry.Key, to = Path.Combine(local, entry.Key);
                files += (entry.Value & DirectoryMode) != 0 ? PullFolder(stream, from, to) : PullFile(stream, from, to);
            }
            return files;
        }

        private static int PullFile(NetworkStream stream, string remote, string local)
        {
            Send(stream, "RECV", remote);
            using (MemoryStream content = new MemoryStream())
            {
                while (true)
                {
                    string id = Id(stream);
                    int length = Int(stream);
                    if (id == "DONE")
                        break;
                    byte[] data = Adb.ReadBytes(stream, length);
                    if (id != "DATA")
                        throw new IOException("adb: " + Encoding.UTF8.GetString(data));
                    content.Write(data, 0, data.Length);
                }
                string dir = Path.GetDirectoryName(Path.GetFullPath(local));
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(local, content.ToArray());
            }
            return 1;
        }

        /// <summary>The mode of a remote path; 0 when there is none.</summary>
        private static int Stat(NetworkStream stream, string remote)
        {
            Send(stream, "STAT", remote);
            if (Id(stream) != "STAT")
                throw new IOException("adb: bad sync reply");
            int mode = Int(stream);
            Int(stream);
            Int(stream);
            return mode;
        }

        private static NetworkStream Open(string serial, TimeSpan timeout)
        {
            TcpClient client = new TcpClient();
            client.SendTimeout = client.ReceiveTimeout = (int)timeout.TotalMilliseconds;
            client.Connect("127.0.0.1", Adb.ServerPort);
            NetworkStream stream = new NetworkStream(client.Client, true) { ReadTimeout = client.ReceiveTimeout };
            Request(stream, serial == null ? "host:transport-any" : "host:transport:" + serial);
            Request(stream, "sync:");
            return stream;
        }

        private static void Request(Stream stream, string request)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Encoding.UTF8.GetByteCount(request).ToString("x4") + request);
            stream.Write(bytes, 0, bytes.Length);
            string status = Encoding.ASCII.GetString(Adb.ReadBytes(stream, 4));
            if (status != "OKAY")
                throw new IOException("adb: " + (status == "FAIL" ? Encoding.UTF8.GetString(Adb.ReadBytes(stream, System.Convert.ToInt32(Encoding.ASCII.GetString(Adb.ReadBytes(stream, 4)), 16))) : status));
        }

        private static void Send(Stream stream, string id, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            Header(stream, id, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void Header(Stream stream, string id, int value)
        {
            stream.Write(Encoding.ASCII.GetBytes(id), 0, 4);
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        private static void Quit(Stream stream)
        {
            Header(stream, "QUIT", 0);
        }

        private static string Id(Stream stream) { return Encoding.ASCII.GetString(Adb.ReadBytes(stream, 4)); }

        private static int Int(Stream stream) { return BitConverter.ToInt32(Adb.ReadBytes(stream, 4), 0); }
    }
}
