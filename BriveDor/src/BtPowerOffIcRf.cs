/*
 * Tells the device, through blan, to power off the Bluetooth IC, and passes only on the status
 * "9600". It waits one second before returning, whatever the status.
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
    public class BtPowerOffIcRf : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Stays at default(StepResult) unless the status is "9600".
            StepResult result = default(StepResult);
            String status_report = null;

            status_report = blan.BT_Power_Off_IC();
            Log.Debug(TAG, "Power Off IC status: " + status_report);
            if (status_report.Equals("9600"))
            {
                result = StepResult.Passed;
            }
            Thread.Sleep(1000);

            return result;
        }
    }
}
