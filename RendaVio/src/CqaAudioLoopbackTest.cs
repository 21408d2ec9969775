using Moto;
using System;

using ZendaZa;

namespace RendaVio
{
    public abstract class CqaAudioLoopbackTest : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected abstract string Prompt { get; }

        protected override string ActivityName { get { return "Mic_Loopback"; } }

        protected virtual string Input { get { return "PRIMARY"; } }     // alt: HEADSET

        /// <summary>
        /// Stops any loopback left running, pausing before and after so earlier sound has ended.
        /// Loopback then runs only while the YES/NO prompt is open and is stopped before returning.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Thread.Wait(TimeSpan.FromSeconds(3)); // wait for three seconds, let sound source stop
            Tell("STOP_LOOPBACK");
            Thread.Wait(TimeSpan.FromSeconds(3.5)); // wait for three and a half seconds, let sound source stop
            string prompt = AuditCheck(Prompt);
            Tell("START_LOOPBACK", "AUDIO_SOURCE", Input);
            DialogResult result = citUser.YesNo(prompt, PromptTitle);
            Tell("STOP_LOOPBACK");
            Thread.Wait(TimeSpan.FromSeconds(0.5)); // wait for a half second for sound to stop playing completely.
            
            return ToTestResult(result);
        }
    }
}
