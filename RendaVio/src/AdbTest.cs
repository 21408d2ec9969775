/*
 * Checks the ADB link to the device for tests driven over ADB. Run defers to the parent unchanged.
 * AdbConnected gives derived tests a yes/no check they can poll while waiting for the link.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio
{
    public abstract class AdbTest : TcmdTest
    {
        private string TAG { get { return GetType().FullName; } }

        public override StepResult Run(IDevice device, ICache cache)
        {
            return base.Run(device, cache);
        }

        /// <summary>
        /// Reports a connection only when both the device listing and a shell command return
        /// non-blank text. Any exception is logged and treated as not connected, so polling never
        /// throws.
        /// </summary>
        protected bool AdbConnected()
        {
            try
            {
                string response;

                response = Adb.SendCommand("devices");
                if (response.Trim() == string.Empty)
                    return false;

                response = Adb.SendCommand("shell pwd");
                if (response.Trim() == string.Empty)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "ADB Connection Failed: " + ex.Message);
                Log.Verbose(TAG, ex.ToString());
                return false;
            }
        }
    }
}
