/*
 * Sets up a record-and-playback check from the TERTIARY input to the EARPIECE output by overriding
 * the CqaAudioPlaybackTest properties. The user speaks into the 3rd mic once open and once covered
 * in a single recording, then judges the loudness difference on playback.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class Audio3rdMicRecordPlaybackEarpieceCqaApk : CqaAudioPlaybackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "TERTIARY"; }
        }

        protected override string Output
        {
            get { return "EARPIECE"; }
        }

        protected override string Prompt
        {
            get
            {
                var prompt = new System.Text.StringBuilder();
                prompt.AppendLine(Locale.Xlate("1. Press Start to record. Speak following sentence into 3rd mic:"));
                prompt.AppendLine(Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
                prompt.AppendLine(Locale.Xlate("2. Cover the 3rd mic with tape and use your thumb to press on it."));
                prompt.AppendLine(Locale.Xlate("3. Speak following sentence into 3rd mic:"));
                prompt.AppendLine(Locale.Xlate("'Testing blocked. The play back sound should be low.'"));
                // Only one Stop is pressed, after the blocked sentence, so the playback holds both
                // sentences in order for the final comparison.
                prompt.AppendLine(Locale.Xlate("4. Press Stop to record when you finish both sentences."));
                prompt.AppendLine(Locale.Xlate("5. Press Play back record."));
                prompt.AppendLine(Locale.Xlate("6. Were your 1st sentence played back via ear piece loud and clear and the 2nd sentence very low or hear nothing?"));
                return prompt.ToString();
            }
        }
    }
}
