/*
 * Tests a projector-type display module. After an exact, case-insensitive match on the product
 * string of module 0, it turns the module display on, shows a nine-bar test pattern and asks the
 * operator to check the kickstand and focus. The finally block undoes the setup in reverse order:
 * it stops the pattern first, then switches the module display off.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModDisplayCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> resp = Tell("GET_CONNECTED_MODS");
            if (!resp.ContainsKey("PRODUCT_STRING_MOD_0") ||
                resp["PRODUCT_STRING_MOD_0"].ToLowerInvariant() != "Projector".ToLowerInvariant())
            {
                Log.Debug(TAG, "Not concert mod found");
                return StepResult.Skipped;
            }

            // A one-second pause comes before each display-state command and before the prompt is
            // built.
            Thread.Wait(TimeSpan.FromSeconds(1));
            resp = Tell("SET_MOD_DISPLAY_PROPERTIES", "MOD_DISPLAY_STATE", "ON");

            Thread.Wait(TimeSpan.FromSeconds(1));
            string promptStr = Locale.Xlate("1. Make sure the mobile device is on main screen.");
            promptStr = promptStr + "\n" + Locale.Xlate("2. Check if the kickstand on projector works properly.");
            promptStr = promptStr + "\n" + Locale.Xlate("3. Use the focus wheel button to verify if the color pattern can be display sharp and clear.");
            promptStr = promptStr + "\n" + Locale.Xlate("Does the projector work as expected?");
            promptStr = AuditCheck(promptStr);

            // The pattern starts just before the dialog, and the try follows at once, so the
            // pattern stop and the display-off request run on any exit from the dialog.
            commServer.SendCommand("START", "TestPattern_HdmiNineBars");
            try
            {
                DialogResult status = citUser.YesNo(promptStr, PromptTitle);
                return ToTestResult(status);
            }
            finally
            {
                // The pattern is stopped before the display is turned off, in reverse order of the
                // setup.
                Thread.Wait(TimeSpan.FromSeconds(1));
                commServer.SendCommand("STOP", "TestPattern_HdmiNineBars");
                resp = Tell("SET_MOD_DISPLAY_PROPERTIES", "MOD_DISPLAY_STATE", "OFF");
            }
        }
    }
}
