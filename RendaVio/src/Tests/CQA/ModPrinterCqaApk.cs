/*
 * Guides the operator through a print check on a printer module and maps the one yes/no answer to
 * the step result. The step is skipped unless the product string of module 0 contains the expected
 * name, ignoring case.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModPrinterCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> mods = Tell("GET_CONNECTED_MODS");
            // The missing-key test comes first so the indexer is never reached without the key,
            // and lowercasing both sides makes the substring match case-insensitive.
            if (!mods.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !mods["PRODUCT_STRING_MOD_0"].ToLowerInvariant().Contains("Polaroid Insta-Share Printer".ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not printer mod found");
                return StepResult.Skipped;
            }

            string promptStr1 = Locale.Xlate("1. Disconnect the device from USB-C cable. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Open the back cover of the print. Add the blue calibration paper first and then a piece of Zink Zero INK print paper. Close the back cover.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. Open Insta-share application from the device and print a picture.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("4. Connect the device back to PC via USB-C cable to complete the test.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Is the picture printed well?");

            // The operator is told to reconnect USB before answering, and this single answer
            // decides the result.
            DialogResult status = citUser.YesNo(promptStr1, PromptTitle);
            return ToTestResult(status);
        }
    }
}
