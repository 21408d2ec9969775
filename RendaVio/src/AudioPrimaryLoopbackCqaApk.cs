/*
 * Sets up a loopback check on CqaAudioLoopbackTest using the PRIMARY input. It asks whether the
 * user hears their own voice in the speaker, and no output is overridden here.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class AudioPrimaryLoopbackCqaApk : CqaAudioLoopbackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "PRIMARY"; }
        }

        protected override string Prompt
        {
            get { return Locale.Xlate("Speak into the primary MIC and listen to the SPEAKER. Can you hear your voice in the speaker?"); }
        }
    }
}
