/*
 * Builds a translated prompt that has the operator place the device, with all cables removed, on a
 * powered wireless charging base and look for a charging sign, then returns the ManualPrompt
 * result.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.Manual
{
    public class WirelessChargingManual : ManualTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string promptStr1 = Locale.Xlate("1.Plug the Wireless Charging base to a power outlet.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Disconnect the Device from any cable. Place the device on the base.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Did you see a charging sign on the device main display?");
            return ManualPrompt(promptStr1);
        }
    }
}
