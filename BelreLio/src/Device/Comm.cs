using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// The test command (TCMD) link to one phone: a TCP connection to the phone's port 11000, through
    /// an adb forward from a free port of this machine (Connect) or to the phone's own address
    /// (Connect(ip)). A command is a frame of opcode (2 bytes), data length (4 bytes, big-endian) and
    /// data; the phone answers opcode, status (1 byte, 0 = done), length and data. Opcodes and data
    /// travel here as hex text.
    /// </summary>
    public class Comm : IComm
    {
        public const int TcmdPort = 11000;

        private readonly string serial;
        private TcpClient client;
        private NetworkStream stream;

        public int SendTimeout { get; set; } = 30000;
        public int ReceiveTimeout { get; set; } = 30000;

        public Comm(string serial)
        {
            this.serial = serial;
        }

        public string Serial => serial;

        /// <summary>The phone's serial number when adb lists it as attached, else empty.</summary>
        public string FindDevice()
        {
            foreach (string line in Adb.Query("host:devices", Adb.DefaultTimeout).Split('\n'))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2 && parts[0] == serial && parts[1].Trim() == "device")
                    return serial;
            }
            return string.Empty;
        }

        public void Connect()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int localPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Adb.Run(serial, string.Format("forward tcp:{0} tcp:{1}", localPort, TcmdPort), Adb.DefaultTimeout);
            Open(IPAddress.Loopback.ToString(), localPort);
        }

        public void Connect(string ipAddress)
        {
            Open(ipAddress, TcmdPort);
        }

        private void Open(string host, int port)
        {
            Disconnect();
            client = new TcpClient();
            client.Connect(host, port);
            stream = client.GetStream();
        }

        /// <summary>A link the phone closed (it rebooted) reads as ready with nothing to read: not connected.</summary>
        public bool IsConnected()
        {
            return client != null && client.Connected && !(client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0);
        }

        public void SendCommand(string command)
        {
            SendTestCommand(command, string.Empty);
        }

        public void SendCommand(string command, string data)
        {
            SendTestCommand(command, data);
        }

        public string SendReceiveCommandString(string command)
        {
            return SendTestCommand(command, string.Empty);
        }

        public string SendReceiveCommandString(string command, string data)
        {
            return SendTestCommand(command, data);
        }

        /// <summary>No caller reads replies as keyed fields on this station.</summary>
        public SortedList<string, string> SendReceiveCommand(string command)
        {
            throw new NotSupportedException("Keyed replies are not supported by the test command link");
        }

        public SortedList<string, string> SendReceiveCommand(string command, string data)
        {
            throw new NotSupportedException("Keyed replies are not supported by the test command link");
        }

        /// <summary>Sends one opcode with its data and returns the reply data; a status other than 0 throws.</summary>
        public string SendTestCommand(string opcode, string data)
        {
            if (!IsConnected())
                Connect();
            client.SendTimeout = SendTimeout;
            stream.ReadTimeout = ReceiveTimeout;
            byte[] code = Bytes(opcode.PadLeft(4, '0'));
            byte[] body = Bytes(data ?? string.Empty);
            byte[] frame = new byte[6 + body.Length];
            code.CopyTo(frame, 0);
            for (int i = 0; i < 4; i++)
                frame[2 + i] = (byte)(body.Length >> (24 - 8 * i));
            body.CopyTo(frame, 6);
            stream.Write(frame, 0, frame.Length);

            byte[] head = Adb.ReadBytes(stream, 7);
            int length = (head[3] << 24) | (head[4] << 16) | (head[5] << 8) | head[6];
            byte[] reply = Adb.ReadBytes(stream, length);
            if (head[2] != 0)
                throw new IOException(string.Format("Test command {0} failed on {1} with status {2}", opcode, serial, head[2]));
            return BitConverter.ToString(reply).Replace("-", string.Empty);
        }

        internal static byte[] Bytes(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        public void Disconnect()
        {
            if (client != null)
                client.Close();
            client = null;
            stream = null;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
