/*
 * Guides the operator through a check of a 360 camera module and maps the single yes/no answer to
 * the step result. The step is skipped unless the product string of module 0 contains the expected
 * name, ignoring case.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModCamera360CqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> mods = Tell("GET_CONNECTED_MODS");
            // The ContainsKey test runs first, so a missing module 0 key leads to Skipped instead
            // of an exception from the indexer.
            if (!mods.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !mods["PRODUCT_STRING_MOD_0"].ToLowerInvariant().Contains("360 Camera".ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not camera 360 mod found");
                return StepResult.Skipped;
            }

            // Each step is translated on its own and joined with newlines, so every step shows on
            // its own line in the dialog.
            string promptStr1 = Locale.Xlate("1. Disconnect the device from USB-C cable. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Press the button on the M logo of Moto 360 Camera to turn on the camera. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. Check if 3 camera modes: Photo, Ultra-wide Angle, and Professional work properly. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("4. Check if 3 viewing modes work properly.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("5. Connect the device back to PC via USB-C cable to complete the test. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Does the Moto 360 Camera work properly?");

            DialogResult status = citUser.YesNo(promptStr1, PromptTitle);
            return ToTestResult(status);
        }
    }
}
