/*
 * Plays a stereo tone through a speaker module and asks the operator whether it sounds clean.
 * After an exact, case-insensitive match of the product string against the list, it starts the
 * tone generator, reads the maximum volume, sets the music volume to 15 and turns on the stereo
 * tone before prompting.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModConcertCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        private string[] products = { "jbl soundboost", "moto stereo speaker" };
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> resp = Tell("GET_CONNECTED_MODS");
            List<string> concertProducts = new List<string>(products);
            if (!resp.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !concertProducts.Contains(resp["PRODUCT_STRING_MOD_0"].ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not concert mod found");
                return StepResult.Skipped;
            }

            // START is sent before the try, so the finally block sends STOP on every exit once
            // START has gone out, whether the dialog returns or throws.
            commServer.SendCommand("START", "Audio_ToneGen");
            try
            {
                string promptStr = Locale.Xlate("Do you hear a tone played via JBL sound boost without distortion?");
                promptStr = AuditCheck(promptStr);

                resp = TellCommand("Audio_ToneGen", "GET_MAX_VOLUME_SETTINGS", string.Empty);
                resp = TellCommand("Audio_ToneGen", "SET_VOLUME_SETTINGS", "MUSIC_VOLUME=15");
                // The tone is turned on only after the volume is set, so it plays at the requested
                // level.
                resp = TellCommand("Audio_ToneGen", "TURN_ON_STEREO_TONE", string.Empty);

                DialogResult status = citUser.YesNo(promptStr, PromptTitle);
                return ToTestResult(status);
            }
            finally
            {
                commServer.SendCommand("STOP", "Audio_ToneGen");
            }
        }
    }
}
