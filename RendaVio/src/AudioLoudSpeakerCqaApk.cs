using ZendaZa;
using Moto;

namespace RendaVio
{
    /// <summary>
    /// Music-through-loudspeaker check. The activity is started by hand just before the yes/no
    /// dialog.
    /// </summary>
    public class AudioLoudSpeakerCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Audio_Loudspeaker"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var prompt = Locale.Xlate("Does the loud speaker play the music without any distortion?");
            prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
            // Calls the base start directly, because the override below is empty, so music is
            // playing when the question appears.
            base.StartActivity();
            var result = citUser.YesNo(prompt, PromptTitle);
            // Stops the music once the operator answers, whatever the answer was.
            StopActivity();
            return ToTestResult(result);
        }

        protected override void StartActivity()
        {
            // Do nothing here, we will need to start activity at the end. This is for making user play the sound before they hit a yes/no dialog
        }

        protected override void DefaultAuditSetup()
        {
        }

        protected override void DefaultAuditTeardown()
        {
        }
    }
}
