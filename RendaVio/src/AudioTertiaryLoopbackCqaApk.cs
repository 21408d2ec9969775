/*
 * Sets up a loopback check on CqaAudioLoopbackTest using the TERTIARY input, asking whether the
 * user hears their voice from the speaker.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class AudioTertiaryLoopbackCqaApk : CqaAudioLoopbackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "TERTIARY"; }
        }

        protected override string Prompt
        {
            get { return Locale.Xlate("Speak into the tertiary MIC and listen to the SPEAKER. Can you hear your voice in the speaker?"); }
        }
    }
}
