using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The link to the comm server, the station's test app on the phone (port 2631 of the phone, or
    /// a port of this machine that adb forwards there). A command is one line: the command and its
    /// data ("START WifiScan", "TELL WifiScan GET_READING k=v k=v", "STOP WifiScan"). The app
    /// answers ACK or NACK and a reason on the first line, then the reply's key=value lines, then
    /// an empty line. A NACK throws ArgumentOutOfRangeException, which the steps retry.
    /// </summary>
    public class CommServerClient : ICommServerClient
    {
        public const int CommServerPort = 2631;

        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;

        public string Host { get; private set; } = string.Empty;
        public int Port { get; private set; } = CommServerPort;
        public int Timeout { get; set; } = 30000;

        public void SetEndPoint(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public void SetEndPoint(string host)
        {
            SetEndPoint(host, CommServerPort);
        }

        public void Connect()
        {
            Dispose();
            client = new TcpClient { SendTimeout = Timeout, ReceiveTimeout = Timeout };
            client.Connect(Host, Port);
            NetworkStream stream = client.GetStream();
            reader = new StreamReader(stream, new UTF8Encoding(false));
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
        }

        public bool IsConnected()
        {
            return client != null && client.Connected;
        }

        public SortedList<string, string> SendCommand(string command)
        {
            return SendCommand(command, string.Empty);
        }

        public SortedList<string, string> SendCommand(string command, string data)
        {
            if (!IsConnected())
                throw new IOException("Comm server not connected");
            writer.WriteLine(string.IsNullOrEmpty(data) ? command : command + " " + data);
            string status = reader.ReadLine();
            if (status == null)
                throw new IOException("Comm server closed the connection");
            SortedList<string, string> reply = new SortedList<string, string>();
            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    reply[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            if (status.StartsWith("NACK"))
                throw new ArgumentOutOfRangeException(command, status);
            if (status != "ACK")
                throw new IOException("Comm server: " + status);
            return reply;
        }

        public void Dispose()
        {
            if (client != null)
                client.Close();
            client = null;
        }
    }
}
