/*
 * Plays a stereo tone and asks the user whether they hear it. TestRun sends volume, path and tone
 * settings, turns the tone on, waits for the yes/no answer, turns the tone off, and converts the
 * answer with ToTestResult.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class AudioToneCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Audio_ToneGen"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string prompt = Locale.Xlate("Listen to the loud SPEAKER. Can you hear any tones in the speaker?");
            prompt += "\n" + Locale.Xlate("You may need to bring the phone close to your ear to hear the tone.");
            // Unlike most tests here, AuditCheck is given only the prompt, with no setup or
            // teardown delegates.
            prompt = AuditCheck(prompt);
            Tell("SET_VOLUME_SETTINGS", "MUSIC_VOLUME", "15");
            Tell("SET_AUDIO_PATH_SETTINGS", "AUDIO_MODE", "NORMAL");
            Tell("SET_AUDIO_PATH_SETTINGS", "SPEAKERPHONE", "OFF");
            Tell("SET_AUDIO_TONE_SETTINGS", "TONE_LENGTH", "12");
            Tell("SET_AUDIO_TONE_SETTINGS", "LEFT_VOLUME" , "2000");
            Tell("SET_AUDIO_TONE_SETTINGS", "RIGHT_VOLUME", "2000");
            Tell("SET_AUDIO_TONE_SETTINGS", "NUMBER_OF_LOOPS", "20");
            // Every tone setting is sent before the tone is turned on, and the tone is turned off
            // only after the answer comes back.
            Tell("TURN_ON_STEREO_TONE");
            var result = citUser.YesNo(prompt, PromptTitle);
            Tell("TURN_OFF_TONE");
            return ToTestResult(result);
        }
    }
}
