/*
 * Opens a CommServer client connection to the device and stores it in the shared cache under
 * "commServer" for later steps. It also registers a cleanup task that disposes the client. The
 * endpoint is the device IP, or the loopback address on the port cached as adbReRoute when that
 * value is zero or more. Any failure disposes the client, shows an instruction image and a prompt,
 * and returns Retried instead of Failed.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZendaZa;

namespace RendaVio
{
    public class CqaApkConnect : CitTest
    {
        string TAG { get { return GetType().FullName; } }

        private TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromSeconds(30);

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The client is created before the try block, so the catch block has an object to
            // dispose whichever step throws.
            ICommServerClient commServer = Moto.NewCommServer();

            try
            {
                string ip = device.IpAddress;
                // The loopback IP selects a fake client in place of the real one.
                if (ip == "127.0.0.1")     // for testing only
                {
                    Moto.Log.Info(TAG, "Using FAKE comm server");
                    commServer = new FakeCommServerClient();
                }

                // A negative value means no reroute, and so does the -1 default used when nothing
                // is cached; the device IP is then used directly, and it must not be empty.
                int reroute = cache.Read("adbReRoute", -1);
                if (reroute < 0)
                {
                    if (ip == string.Empty)
                    {
                        throw new NotSupportedException("Could not run test, no ip address found");
                    }

                    commServer.SetEndPoint(ip);
                }
                else
                {
                    commServer.SetEndPoint(System.Net.IPAddress.Loopback.ToString(), reroute);
                }
                commServer.Connect();

                // Waits up to 30 seconds for IsConnected to report true; a false result becomes a
                // TimeoutException, which the catch block below handles.
                bool success = Moto.Thread.Wait(TimeSpan.FromSeconds(30), commServer.IsConnected);
                if (!success)
                {
                    throw new TimeoutException("Connection to CommServer timed out");
                }

                cache.Store<ICommServerClient>("commServer", commServer);
            }
            catch (Exception e)
            {
                Moto.Log.Error(TAG, e.Message);
                Moto.Log.Verbose(TAG, e.ToString());
                commServer.Dispose();

                //Prompt to check connection status
                string message = Moto.Locale.Xlate("Please make sure the device is on Home screen and the red CommServer icon appears on the top left of the notification.");
                string heading = Moto.Locale.Xlate("Could Not Connect To Device Interface");
                ShowTestInstructionImage(2);
                citUser.Ok(message, heading);

                return StepResult.Retried;
            }

            // The cleanup task is registered only after a successful connect; CqaApkDisconnect
            // sets this entry to null after it disposes the client itself.
            cleanupTasks["commServer"] = CleanUpCommServer;

            return StepResult.Passed;
        }



        /// <summary>
        /// Cleanup task that receives the cache: it disposes the stored client when one is present
        /// and does nothing otherwise.
        /// </summary>
        private static void CleanUpCommServer(ICache cache)
        {
            ICommServerClient commServer = cache.Read<ICommServerClient>("commServer", null);
            if (commServer != null)
            {
                commServer.Dispose();
            }
        }
    }
}
