/*
 * Reads energy_full over ADB and checks the integer against the BATTERY_FULL_CHARGE limits;
 * non-numeric output makes int.Parse throw.
 */
using ZendaZa;

namespace RendaVio
{
    public class BatteryFullChargeAdb : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var value = Moto.Adb.SendCommand("shell cat /sys/class/power_supply/battery/energy_full").Trim();
            return CheckLimits(device, "BATTERY_FULL_CHARGE", int.Parse(value));
        }
    }
}
