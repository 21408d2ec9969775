/*
 * Reads the battery cycle_count file over ADB and checks it against the BATTERY_CAPACITY limits,
 * except that a reading of 0 passes without any check.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class BatteryCapacityAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // int.Parse throws on blank or non-numeric output, so such a reading ends the step
            // with an exception rather than a result.
            var value = int.Parse(Moto.Adb.SendCommand("shell cat /sys/class/power_supply/battery/cycle_count").Trim());
            if (value == 0)
            {
                Moto.Log.Debug(TAG, "0 value found, passing test without limit check");
                return StepResult.Passed;
            }
            return CheckLimits(device, "BATTERY_CAPACITY", value);
        }
    }
}
