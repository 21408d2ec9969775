/*
 * Builds a translated, three-line prompt for the operator to play a tone through the ear speaker
 * from the on-device test menu, and returns the ManualPrompt result for the operator's answer.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.Manual
{
    public class BuzzTestManual : ManualTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string promptStr1 = Locale.Xlate("1. Launch CQATest in device menu");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Go to CQA Menu Mode->Audio->Ear Speaker");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. Do you hear the audio tone being played without distortion?");
            return ManualPrompt(promptStr1);
        }
    }
}
