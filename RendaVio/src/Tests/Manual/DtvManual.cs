/*
 * Builds a translated prompt that asks the operator to scan for digital TV channels with the
 * antenna and judge each channel's picture and sound, then returns the ManualPrompt result for the
 * answer.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.Manual
{
    public class DtvManual : ManualTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string promptStr1 = Locale.Xlate("1. Open the 'Digital TV' app, like 'Mobile TV'.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Use the antenna and then search the TV channels.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. For each channel, check the images and sound.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Are the images and sounds clear without any defect?");
            return ManualPrompt(promptStr1);
        }
    }
}
