/*
 * Sets up a record-and-playback check from the SECONDARY input to the EARPIECE output by
 * overriding the CqaAudioPlaybackTest properties. The prompt has the user speak once with the 2nd
 * mic open and once with it covered, and the loudness difference on playback is judged.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class Audio2ndMicRecordPlaybackEarpieceCqaApk : CqaAudioPlaybackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "SECONDARY"; }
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
                prompt.AppendLine(Locale.Xlate("1. Press Start to record. Speak following sentence into 2nd mic:"));
                prompt.AppendLine(Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
                prompt.AppendLine(Locale.Xlate("2. Cover the 2nd mic with tape and use your thumb to press on it."));
                prompt.AppendLine(Locale.Xlate("3. Speak following sentence into 2nd mic:"));
                prompt.AppendLine(Locale.Xlate("'Testing blocked. The play back sound should be low.'"));
                // Stop is pressed only after the blocked sentence, so the one playback contains
                // both sentences in spoken order for the comparison in step 6.
                prompt.AppendLine(Locale.Xlate("4. Press Stop to record when you finish both sentences."));
                prompt.AppendLine(Locale.Xlate("5. Press Play back record."));
                prompt.AppendLine(Locale.Xlate("6. Were your 1st sentence played back via ear piece loud and clear and the 2nd sentence very low or hear nothing?"));
                return prompt.ToString();
            }
        }
    }
}
