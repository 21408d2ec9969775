/*
 * Guides the operator through a wireless-charging check of a shell module and maps the one yes/no
 * answer to the step result. The step is skipped unless the product string of module 0 contains
 * the shell's full name, ignoring case.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModWirelessChargingShellCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> mods = Tell("GET_CONNECTED_MODS");
            // The full name must appear as a substring, so a product string holding only part of
            // it leads to Skipped.
            if (!mods.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !mods["PRODUCT_STRING_MOD_0"].ToLowerInvariant().Contains("Moto Style Shell with wireless charge".ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not wireless charging shell foundd");
                return StepResult.Skipped;
            }

            string promptStr1 = Locale.Xlate("1. Disconnect the device from USB-C cable. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Place the device with the wireless charging shell on a wireless charger.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. Check if the device is being charged.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("4. Connect the device back to PC via USB-C cable to complete the test.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Does the wireless charging work properly?");

            // A single answer covers charging and the final reconnect step.
            DialogResult status = citUser.YesNo(promptStr1, PromptTitle);
            return ToTestResult(status);
        }
    }
}
