/*
 * Reads the battery temp file over ADB, divides the integer by 10 (253 becomes 25.3) and checks
 * the result against the BATTERY_THERMISTOR limits.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class BatteryThermistorAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var value = (double)int.Parse(Moto.Adb.SendCommand("shell cat /sys/class/power_supply/battery/temp").Trim()) / 10;
            return CheckLimits(device, "BATTERY_THERMISTOR", value);
        }
    }
}
