/*
 * Runs a headset record-and-playback check directly on CqaTest instead of on the playback base
 * class. It builds the prompt and passes it through AuditCheck with the default audit hooks. It
 * then routes input and output to HEADSET, raises both volumes, and converts the user's yes/no
 * answer with ToTestResult.
 */
using ZendaZa;
using Moto;
using System.Text;

namespace RendaVio
{
    public class AudioHeadsetRecordPlaybackCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Audio_Playback"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var promptBuilder = new StringBuilder();
            promptBuilder.AppendLine(Locale.Xlate("1. Plug in a Pritatro stereo headset."));
            promptBuilder.AppendLine(Locale.Xlate("2. On the device screen, press Start to record. Speak into headset mic."));
            promptBuilder.AppendLine(Locale.Xlate("3. Press Stop to record when you finish recording."));
            promptBuilder.AppendLine(Locale.Xlate("4. Press Play back record."));
            // The last step uses Append rather than AppendLine, so the prompt ends without a
            // newline.
            promptBuilder.Append(Locale.Xlate("5. Did your recording play back via headset speaker clear without distortion?"));
            // The text shown to the user is the one AuditCheck returns, not the built string
            // itself.
            var prompt = AuditCheck(promptBuilder.ToString(), DefaultAuditSetup, DefaultAuditTeardown);
            Tell("SET_AUDIO_SETTINGS", "AUDIO_INPUT", "HEADSET");
            // Output is set to the headset route, matching the prompt about the headset speaker.
            Tell("SET_AUDIO_SETTINGS", "AUDIO_OUTPUT", "HEADSET");
            // Both the media and in-call volumes are set to 100, and all routing and volume
            // commands are sent before the user is asked.
            Tell("SET_AUDIO_SETTINGS", "MEDIA_VOLUME", "100");
            Tell("SET_AUDIO_SETTINGS", "INCALL_VOLUME", "100");
            var result = citUser.YesNo(prompt, PromptTitle);
            return ToTestResult(result);
        }

        private void AuditSetup()
        {
            Tell("SET_AUDIO_SETTINGS", "AUDIO_INPUT", "PRIMARY");
            Tell("SET_AUDIO_SETTINGS", "MEDIA_VOLUME", "0");
            Tell("SET_AUDIO_SETTINGS", "INCALL_VOLUME", "0");
        }
    }
}
