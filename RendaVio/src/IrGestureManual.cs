/*
 * Builds a three-step localized prompt that asks the user to turn off the display, wave a hand
 * over it and confirm the clock appears, and returns ManualPrompt's result.
 */
using ZendaZa;

namespace RendaVio
{
    public class IrGestureManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Moto.Locale.Xlate("1. Press power key once to blackout the display.");
            message = message + "\n" + Moto.Locale.Xlate("2. Wave your hand one to three inches over the display.");
            message = message + "\n" + Moto.Locale.Xlate("3. Is the time clock shown on the display?");

            return ManualPrompt(message);
        }
    }
}
