/*
 * Walks the operator through a four-part check of a voice-assistant module that is run from the
 * device screen, and turns one yes/no answer into the step result. It first asks the device app
 * for connected modules and skips the step unless the product string of module 0 contains the
 * expected name.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModAlexaCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> mods = Tell("GET_CONNECTED_MODS");
            // Both sides are lowercased, so this is a case-insensitive substring test. A missing
            // key short-circuits before the indexer runs, so no KeyNotFoundException is thrown.
            if (!mods.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !mods["PRODUCT_STRING_MOD_0"].ToLowerInvariant().Contains("Alexa".ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not Alexa found");
                return StepResult.Skipped;
            }

            string promptStr1 = Locale.Xlate("1. Start AlexaTest from device screen");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Start LED Test. A sequence of Ring LED modes will appear run. Does the Ring LED work properly?");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. Start Speaker Test. Do you hear portion of a song playing?");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("4. Start MIC Test. Speak into each of the 4 mics as prompted on the device screen. You voice will be recorded and played back automatically. Do all mic work properly?");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("If all tests passed, click on Shipping Mode to ensure the mod is ready for packaging.");

            // Only one yes/no answer is collected for all the listed steps.
            DialogResult status = citUser.YesNo(promptStr1, PromptTitle);
            return ToTestResult(status);
        }
    }
}
