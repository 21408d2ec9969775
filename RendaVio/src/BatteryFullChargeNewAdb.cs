/*
 * Performs the same check as the energy_full variant, but reads charge_full and reports it under
 * the same BATTERY_FULL_CHARGE limit name.
 */
using ZendaZa;

namespace RendaVio
{
    public class BatteryFullChargeNewAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var value = Moto.Adb.SendCommand("shell cat /sys/class/power_supply/battery/charge_full").Trim();
            return CheckLimits(device, "BATTERY_FULL_CHARGE", int.Parse(value));
        }
    }
}
