// Stand-in for the phone's side of adb's file sync service (sync:), over the phone's files of
// PhoneStandIn.settings: STAT, LIST, RECV (pull) and SEND (push) requests, each a 4-letter id, a
// 4-byte little-endian length and the data; QUIT ends the service. A folder is any path that
// files lie under. Pushed files are kept (their bytes as Latin-1 text) until the stand-in ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PhoneStandIn
{
    public static class PhoneSync
    {
        static readonly Encoding Bytes = Encoding.GetEncoding("iso-8859-1");
        const int RegularMode = 0x81A4, FolderMode = 0x41ED;

        public static void Serve(Phone phone, Stream stream)
        {
            while (true)
            {
                string id = Id(stream);
                string path = Text(stream, Int(stream));
                if (id == "QUIT")
                    return;
                if (id == "STAT")
                {
                    int mode = phone.Files.ContainsKey(path) ? RegularMode : Children(phone, path).Any() ? FolderMode : 0;
                    Header(stream, "STAT", mode);
                    Write(stream, BitConverter.GetBytes(mode == RegularMode ? Bytes.GetByteCount(phone.Files[path]) : 0));
                    Write(stream, BitConverter.GetBytes((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
                }
                else if (id == "LIST")
                {
                    foreach (string name in Children(phone, path))
                    {
                        string full = path.TrimEnd('/') + "/" + name;
                        byte[] bytes = Encoding.UTF8.GetBytes(name);
                        Header(stream, "DENT", phone.Files.ContainsKey(full) ? RegularMode : FolderMode);
                        Write(stream, BitConverter.GetBytes(phone.Files.ContainsKey(full) ? Bytes.GetByteCount(phone.Files[full]) : 0));
                        Write(stream, BitConverter.GetBytes(0));
                        Write(stream, BitConverter.GetBytes(bytes.Length));
                        Write(stream, bytes);
                    }
                    Header(stream, "DONE", 0);
                    Write(stream, new byte[12]);
                }
                else if (id == "RECV")
                {
                    string content;
                    if (!phone.Files.TryGetValue(path, out content))
                    {
                        Fail(stream, "No such file or directory");
                        continue;
                    }
                    byte[] bytes = Bytes.GetBytes(content);
                    for (int done = 0; done < bytes.Length; done += 64 * 1024)
                    {
                        Header(stream, "DATA", Math.Min(64 * 1024, bytes.Length - done));
                        stream.Write(bytes, done, Math.Min(64 * 1024, bytes.Length - done));
                    }
                    Header(stream, "DONE", 0);
                }
                else if (id == "SEND")
                {
                    string file = path.Substring(0, path.LastIndexOf(','));
                    MemoryStream content = new MemoryStream();
                    for (string chunk = Id(stream); chunk == "DATA"; chunk = Id(stream))
                        Write(content, AdbServer.ReadBytes(stream, Int(stream)));
                    Int(stream);
                    lock (phone)
                        phone.Files[file] = Bytes.GetString(content.ToArray());
                    Header(stream, "OKAY", 0);
                }
                else
                {
                    Fail(stream, "unknown sync request " + id);
                    return;
                }
            }
        }

        /// <summary>The names of the files and folders right under a folder.</summary>
        static IEnumerable<string> Children(Phone phone, string folder)
        {
            string prefix = folder.TrimEnd('/') + "/";
            return phone.Files.Keys.Where(f => f.StartsWith(prefix)).Select(f => f.Substring(prefix.Length).Split('/')[0]).Distinct().ToList();
        }

        static void Fail(Stream stream, string message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            Header(stream, "FAIL", bytes.Length);
            Write(stream, bytes);
        }

        static void Header(Stream stream, string id, int value)
        {
            Write(stream, Encoding.ASCII.GetBytes(id));
            Write(stream, BitConverter.GetBytes(value));
        }

        static void Write(Stream stream, byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }

        static string Id(Stream stream) { return Encoding.ASCII.GetString(AdbServer.ReadBytes(stream, 4)); }

        static int Int(Stream stream) { return BitConverter.ToInt32(AdbServer.ReadBytes(stream, 4), 0); }

        static string Text(Stream stream, int count) { return Encoding.UTF8.GetString(AdbServer.ReadBytes(stream, count)); }
    }
}
