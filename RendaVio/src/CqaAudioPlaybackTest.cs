/*
 * Routes audio through a chosen input and output at set volumes, then asks the operator whether
 * they hear it. The Yes/No answer becomes the step result. Derived classes supply the prompt and
 * may override the routes and volumes. AuditSetup and AuditTearDown are passed to AuditCheck as
 * hooks.
 */
using Moto;

using ZendaZa;

namespace RendaVio
{
    public abstract class CqaAudioPlaybackTest : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected abstract string Prompt { get; }

        protected override string ActivityName { get { return "Audio_Playback"; } }

        protected virtual string Input { get { return "PRIMARY"; } }     // alt: HEADSET

        protected virtual string Output { get { return "EARPIECE"; } }    // alt: SPEAKER, HEADSET

        protected virtual string MediaVolume { get { return "100"; } }

        protected virtual string IncallVolume { get { return "100"; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string prompt = Prompt;
            // The four settings below are sent only after AuditCheck returns, so they replace any
            // input or volume that AuditSetup set during it.
            prompt = AuditCheck(prompt, AuditSetup, AuditTearDown);
            Tell("SET_AUDIO_SETTINGS", "AUDIO_INPUT", Input);
            Tell("SET_AUDIO_SETTINGS", "AUDIO_OUTPUT", Output);
            Tell("SET_AUDIO_SETTINGS", "MEDIA_VOLUME", MediaVolume);
            Tell("SET_AUDIO_SETTINGS", "INCALL_VOLUME", IncallVolume);
            DialogResult result = citUser.YesNo(prompt, PromptTitle);

            return ToTestResult(result);
        }

        // Let's mix it up a bit - switch the input and mute the volume
        protected virtual void AuditSetup()
        {
            // Chooses the input opposite the configured one: a configured HEADSET gives PRIMARY,
            // and anything else gives HEADSET.
            string oldInput = Input;
            string newInput = "HEADSET";
            if (oldInput == newInput)
                newInput = "PRIMARY";

            Tell("SET_AUDIO_SETTINGS", "AUDIO_INPUT", newInput);

            Tell("SET_AUDIO_SETTINGS", "MEDIA_VOLUME", "0");
            Tell("SET_AUDIO_SETTINGS", "INCALL_VOLUME", "0");
        }

        /// <summary>
        /// Does nothing by default; an override runs wherever AuditCheck invokes this hook.
        /// </summary>
        protected virtual void AuditTearDown()
        {
        }
    }
}
