// Stand-in for a phone in fastboot mode (after the test command 000D 01 reboots it there, out of
// adb's sight). The fastboot program reaches it over fastboot's TCP transport
// (fastboot -s tcp:127.0.0.1:<port>) on the port of the phone's "fastboot" setting: a handshake of
// "FB01" each way, then commands and replies, each after its length (8 bytes, big-endian). Only a
// phone in fastboot completes the handshake. It answers getvar:serialno (the phone's serial),
// oem <command> and reboot (the phone boots back, seen by adb again); anything else FAILs.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PhoneStandIn
{
    public static class PhoneFastboot
    {
        public static void Listen(Phone phone)
        {
            int port;
            if (!int.TryParse(phone.Prop("fastboot"), out port))
                return;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() => AdbServer.Serve(listener, stream => Serve(phone, stream))) { IsBackground = true }.Start();
        }

        static void Serve(Phone phone, NetworkStream stream)
        {
            if (!phone.Fastboot || Text(AdbServer.ReadBytes(stream, 4)) != "FB01")
                return;
            Write(stream, "FB01");
            while (phone.Fastboot)
            {
                byte[] head = AdbServer.ReadBytes(stream, 8);
                string command = Text(AdbServer.ReadBytes(stream, (int)((head[4] << 24) | (head[5] << 16) | (head[6] << 8) | head[7])));
                if (command == "getvar:serialno")
                    Write(stream, "OKAY" + phone.Serial, true);
                else if (command.StartsWith("oem "))
                    Write(stream, "OKAY", true);
                else if (command == "reboot")
                {
                    Write(stream, "OKAY", true);
                    phone.Fastboot = false;
                    phone.On = true;
                }
                else
                    Write(stream, "FAILunknown command", true);
            }
        }

        static string Text(byte[] bytes) { return Encoding.ASCII.GetString(bytes); }

        static void Write(Stream stream, string text, bool counted = false)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            if (counted)
            {
                byte[] length = BitConverter.GetBytes((long)bytes.Length);
                Array.Reverse(length);
                stream.Write(length, 0, 8);
            }
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
