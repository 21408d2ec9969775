/*
 * Sets up a loopback check on CqaAudioLoopbackTest using the HEADSET input, and asks whether audio
 * survives rotating the plug and reaches both earpieces.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class AudioHeadsetLoopbackCqaApk : CqaAudioLoopbackTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string Input
        {
            get { return "HEADSET"; }
        }

        protected override string Prompt
        {
            get 
            { 
                // Each sentence goes through Locale.Xlate on its own and the results are joined
                // with "\n", so the last line has no trailing newline.
                return Locale.Xlate("Plug in a STEREO headset.") + "\n"
                    + Locale.Xlate("Speak into the accessory mic while rotating headset plug in phone jack 360 degrees.") + "\n"
                    + Locale.Xlate("Can you rotate the headset plug without causing intermittent loss of audio or power down, and can you hear your voice in the BOTH SPEAKERS?");
            }
        }
    }
}
