/*
 * Same unblocked single-sentence check as the earpiece variant, except that playback is on the
 * LOUDSPEAKER output. The three CqaAudioPlaybackTest properties are overridden with fixed strings.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class Audio1stMicLoudSpeakerUnblockedCqaApk : CqaAudioPlaybackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        { 
            get { return "PRIMARY"; }
        }

        protected override string Output
        {
            get { return "LOUDSPEAKER"; }
        }

        protected override string Prompt
        { 
            get
            {
                // A new StringBuilder is made on each get, so nothing is cached between reads, and
                // every line, even the closing question, ends with a newline.
                var prompt = new System.Text.StringBuilder();
                prompt.AppendLine(Locale.Xlate("1. Press Start to record. Speak following sentence into primary mic:"));                
                prompt.AppendLine(Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
                prompt.AppendLine(Locale.Xlate("2. Press Stop to record when you finish the sentence."));
                prompt.AppendLine(Locale.Xlate("3. Press Play back record."));
                prompt.AppendLine(Locale.Xlate("4. Did your recording play back via loud speaker clear without distortion?"));
                return prompt.ToString();
            }
        }
    }
}
