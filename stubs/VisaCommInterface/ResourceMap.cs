// Stand-in for the VISA resource manager: finds the TCP endpoint behind a VISA resource name
// (TCPIP0::<host>::inst0::INSTR, TCPIP::<host>::hislip, TCPIP0::<host>::<port>::SOCKET,
// GPIB0::<n>::INSTR, USB...) on this machine, from the map file visa.map in the program folder
// (or the file named by the VISA_RESOURCE_MAP environment variable).
using System;
using System.IO;
using System.Net.Sockets;

namespace VisaCommInterface
{
    internal static class ResourceMap
    {
        const int ScpiRawPort = 5025;

        static string MapFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("VISA_RESOURCE_MAP");
                if (!string.IsNullOrEmpty(file))
                    return file;
                return Path.Combine(Path.GetDirectoryName(typeof(ResourceMap).Assembly.Location), "visa.map");
            }
        }

        /// <summary>Connects to the instrument behind the resource name; throws when it is unknown or does not answer.</summary>
        internal static TcpClient Connect(string resource, int timeout)
        {
            string name = resource.Trim();
            string endpoint = Lookup(name);
            if (endpoint == null)
            {
                string[] fields = name.Split(new[] { "::" }, StringSplitOptions.None);
                if (fields.Length < 2 || !fields[0].StartsWith("TCPIP", StringComparison.OrdinalIgnoreCase))
                    throw new IOException("VI_ERROR_RSRC_NFOUND: " + resource + " is not in " + MapFile);
                int port = ScpiRawPort;
                if (fields.Length >= 4 && fields[3].Equals("SOCKET", StringComparison.OrdinalIgnoreCase))
                    port = int.Parse(fields[2]);
                endpoint = fields[1] + ":" + port;
            }
            int colon = endpoint.LastIndexOf(':');
            TcpClient client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(endpoint.Substring(0, colon), int.Parse(endpoint.Substring(colon + 1))).Wait(timeout))
                    throw new IOException("VI_ERROR_TMO: no answer from " + resource + " at " + endpoint);
            }
            catch (AggregateException e)
            {
                client.Close();
                throw new IOException("VI_ERROR_RSRC_NFOUND: " + resource + " at " + endpoint + ": " + e.InnerException.Message);
            }
            client.NoDelay = true;
            return client;
        }

        static string Lookup(string resource)
        {
            if (!File.Exists(MapFile))
                return null;
            foreach (string line in File.ReadAllLines(MapFile))
            {
                int eq = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || eq < 0)
                    continue;
                if (line.Substring(0, eq).Trim().Equals(resource, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return null;
        }

        /// <summary>Reads one message, up to and including the termination character \n.</summary>
        internal static string ReadMessage(NetworkStream stream, int timeout, int bufferSize)
        {
            stream.ReadTimeout = timeout;
            MemoryStream message = new MemoryStream();
            int b;
            try
            {
                while (message.Length < bufferSize && (b = stream.ReadByte()) >= 0)
                {
                    message.WriteByte((byte)b);
                    if (b == '\n')
                        break;
                }
            }
            catch (IOException)
            {
                throw new IOException("VI_ERROR_TMO: timeout expired before the reply was read");
            }
            return System.Text.Encoding.ASCII.GetString(message.ToArray());
        }
    }
}
