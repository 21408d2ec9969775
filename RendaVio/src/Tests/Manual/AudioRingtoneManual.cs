/*
 * Builds a three-line, translated prompt for the operator to play music through the loudspeaker
 * from the on-device test menu, and returns whatever result ManualPrompt gives for the answer.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.Manual
{
    public class AudioRingtoneManual : ManualTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string promptStr1 = Locale.Xlate("1. Goto device menu and start CQATest.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Start CQA Test in Menu Mode->Audio->Loudspeaker.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Can you hear the music play without distortion?");

            return ManualPrompt(promptStr1);
        }
    }
}
