/*
 * Asks the user, in one localized yes/no question, to move the device to a wall charger and
 * confirm that it is charging, and returns ManualPrompt's result.
 */
using ZendaZa;

namespace RendaVio
{
    public class WallChargerManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Moto.Locale.Xlate("Disconnect the device from factory or USB-C cable. Connect the device to a wall charger. Does the phone indicate that the battery is charging?");

            return ManualPrompt(message);
        }
    }
}
