/*
 * Sets up an ADB port forward from a free host port to device port 2631 and stores the host port
 * in the cache under adbReRoute. The step fails early if the link is not up within 30 seconds.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ZendaZa;

namespace RendaVio
{
    public class CommServerReRouteAdb : AdbTest
    {
        const string apkName = "CitFiles.MicTest";
        string TAG => GetType().FullName;
        protected override StepResult TestRun(IDevice device, ICache cache)
        {

            // Waits up to 30 seconds for the link before forwarding; a failed wait fails the step
            // and stores no port.
            if (!Moto.Thread.Wait(TimeSpan.FromSeconds(30), AdbConnected))
                return ToTestResult(false);

            const int remotePort = 2631;

            int localPort = FindLocalPort();

            Moto.Adb.SendCommand(string.Format("forward tcp:{0} tcp:{1}",
                localPort, remotePort));

            // The port is stored only after the forward command returns, so if that command
            // throws, nothing is cached.
            cache.Store("adbReRoute", localPort);

            return StepResult.Passed;
        }
        /// <summary>
        /// Binding to port 0 on loopback makes the OS choose an unused port. The listener is
        /// stopped right after the port is read, so the port is free for adb to bind.
        /// </summary>
        private int FindLocalPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            return port;
        }
    }
}
