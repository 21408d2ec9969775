/*
 * Sets up a record-and-playback check from the PRIMARY input to the EARPIECE output by overriding
 * the CqaAudioPlaybackTest properties. One recording holds two sentences, the first spoken with
 * the mic open and the second after covering it, so the user can compare their loudness on
 * playback.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class Audio1stMicRecordPlaybackEarpieceCqaApk : CqaAudioPlaybackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "PRIMARY"; }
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
                prompt.AppendLine(Locale.Xlate("1. Press Start to record. Speak following sentence into primary mic:"));                
                prompt.AppendLine(Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
                prompt.AppendLine(Locale.Xlate("2. Cover the primary mic with tape and use your thumb to press on it."));
                prompt.AppendLine(Locale.Xlate("3. Speak following sentence into primary mic:"));
                prompt.AppendLine(Locale.Xlate("'Testing blocked. The play back sound should be low.'"));
                // Stop comes only after both sentences, so a single recording holds the unblocked
                // speech followed by the blocked speech, which is what the final question
                // compares.
                prompt.AppendLine(Locale.Xlate("4. Press Stop to record when you finish both sentences."));
                prompt.AppendLine(Locale.Xlate("5. Press Play back record."));
                prompt.AppendLine(Locale.Xlate("6. Were your 1st sentence played back via ear piece loud and clear and the 2nd sentence very low or hear nothing?"));
                return prompt.ToString();
            }
        }
    }
}
