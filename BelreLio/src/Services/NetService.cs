using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Web requests and network time. The time server is the one the NIST_TIME_SERVER setting (an
    /// environment variable) or the NistTimeServer option names, by default this machine.
    /// </summary>
    public class NetService : INet
    {
        private string TAG { get { return GetType().FullName; } }

        public string WebRequest(string url)
        {
            using (var client = new WebClient())
                return client.DownloadString(url);
        }

        /// <summary>
        /// Network time minus local time, asked of the time server over SNTP.
        /// </summary>
        public TimeSpan NistTimeOffset()
        {
            string server = Environment.GetEnvironmentVariable("NIST_TIME_SERVER");
            if (string.IsNullOrEmpty(server))
                server = Moto.AppOptions.Cache.Read("NistTimeServer", "127.0.0.1");

            var request = new byte[48];
            request[0] = 0x1B; // version 3, client
            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = 3000;
                udp.Connect(server, 123);
                DateTime sent = DateTime.UtcNow;
                udp.Send(request, request.Length);
                IPEndPoint remote = null;
                byte[] reply = udp.Receive(ref remote);
                DateTime received = DateTime.UtcNow;
                ulong seconds = (ulong)reply[40] << 24 | (ulong)reply[41] << 16 | (ulong)reply[42] << 8 | reply[43];
                ulong fraction = (ulong)reply[44] << 24 | (ulong)reply[45] << 16 | (ulong)reply[46] << 8 | reply[47];
                DateTime serverTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds + fraction / 4294967296.0);
                return serverTime - (sent + TimeSpan.FromTicks((received - sent).Ticks / 2));
            }
        }

        /// <summary>
        /// Opens url with the system's opener: the shell on Windows, xdg-open on the PATH elsewhere
        /// (Mono's shell start of a link does not reach it).
        /// </summary>
        public void Browser(string url)
        {
            if (!string.IsNullOrEmpty(url))
                Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false } : new ProcessStartInfo(url));
        }

        public long CheckSize(string url)
        {
            return CheckSize(url, new SortedList<string, string>());
        }

        public long CheckSize(string url, SortedList<string, string> headers)
        {
            var request = System.Net.WebRequest.Create(url);
            request.Method = "HEAD";
            foreach (var header in headers)
                request.Headers[header.Key] = header.Value;
            using (var response = request.GetResponse())
                return response.ContentLength;
        }

        /// <summary>
        /// The usage statistics service is not rebuilt here; the hit is logged.
        /// </summary>
        public void WebHit(string screen)
        {
            Moto.Log.Debug(TAG, "Web hit: " + screen);
        }
    }
}
