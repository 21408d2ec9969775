/*
 * Sets up a loopback check on CqaAudioLoopbackTest using the SECONDARY input, asking whether the
 * user hears their own voice in the speaker.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class AudioSecondaryLoopbackCqaApk : CqaAudioLoopbackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "SECONDARY"; }
        }

        protected override string Prompt
        {
            get { return Locale.Xlate("Speak into the secondary MIC and listen to the SPEAKER. Can you hear your voice in the speaker?"); }
        }
    }
}
