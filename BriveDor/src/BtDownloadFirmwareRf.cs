/*
 * Asks the device, through blan, to download Bluetooth firmware after a one-second pause, and
 * passes the step only when the returned status is exactly "9400".
 */
using System;
using Microsoft.Win32;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Calc;
using System.Threading;

namespace BriveDor
{
    public class BtDownloadFirmwareRf : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Starts at default(StepResult), and any status other than "9400" is returned as this
            // default value.
            StepResult result = default(StepResult);
            String download_status = null;
            Thread.Sleep(1000);

            download_status = blan.BT_Download_Firmware();
            Log.Debug(TAG, "Download status: " + download_status);
            if (download_status.Equals("9400"))
            {
                result = StepResult.Passed;
            }

            return result;
        }
    }
}
