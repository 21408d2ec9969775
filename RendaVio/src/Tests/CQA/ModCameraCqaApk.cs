/*
 * Checks a camera module. It identifies the module by exact product name, sends a test command
 * through the shared tcmd object, then has the operator run a long manual checklist and answer
 * once. The app activity is started and stopped by direct base calls around the module query only,
 * and the overridden StartActivity and StopActivity do nothing. The activity is therefore stopped
 * during the command and the checklist.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModCameraCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        /// <summary>
        /// Entries are compared for equality with the lowercased product string, so a product
        /// string with any extra text does not match.
        /// </summary>
        private string[] products = { "hasselblad true zoom", "redcarpet" };
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            base.StartActivity();
            SortedList<string, string> resp = Tell("GET_CONNECTED_MODS");
            List<string> camProducts = new List<string>(products);
            // The activity is stopped right after the query and before the product check, so the
            // skip path also leaves it stopped.
            base.StopActivity();
            if (!resp.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !camProducts.Contains(resp["PRODUCT_STRING_MOD_0"].ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not camera mod found");
                return StepResult.Skipped;
            }

            // The command object comes from the shared cache under the key tcmd. If nothing was
            // stored there, the null default makes the Send call throw a NullReferenceException.
            ITestCommand tcmd = cache.Read<ITestCommand>("tcmd", null);
            tcmd.Send("0C25", "01008001");

            string promptStr = Locale.Xlate("1. Disconnect the device from USB-C cable.");
            promptStr = promptStr + "\n" + Locale.Xlate("2. Power on the device.");
            promptStr = promptStr + "\n" + Locale.Xlate("3. Press camera mod power on key.");
            promptStr = promptStr + "\n" + Locale.Xlate("4. Check if the camera view finder is open.");
            promptStr = promptStr + "\n" + Locale.Xlate("5. Check from H menu, all the followings are displayed as options: ");
            promptStr = promptStr + "\n" + Locale.Xlate("Color (JPEG), B&W (JPEG), Color (RAW+JPEG) and Scenes Auto, Sports, Night Portrait, Backlight portrait, Night landscape, Landscape.");
            promptStr = promptStr + "\n" + Locale.Xlate("6. Check from the timer menu, all the followings are displayed as options:");
            promptStr = promptStr + "\n" + Locale.Xlate("Off, 3s, 10s.");
            promptStr = promptStr + "\n" + Locale.Xlate("7.Check if flash options are available: Auto, On, Off. Take pictures to ensure flash is working.");
            promptStr = promptStr + "\n" + Locale.Xlate("Does the camera mod function properly?");
            promptStr = promptStr + "\n" + Locale.Xlate("8. Check if zoom in and out 1X to 10X from wheel works as expected.");
            promptStr = promptStr + "\n" + Locale.Xlate("9. Take a few pictures without zoom and with zoom, without flash and with flash.");
            promptStr = promptStr + "\n" + Locale.Xlate("10. Check if picture quality at short distance is not blurry, with missing pixels, dark spots, or faded colors.");
            promptStr = promptStr + "\n" + Locale.Xlate("11. Check picture quality at long distance is not blurry, with missing pixels, dark spots, or faded colors.");
            promptStr = promptStr + "\n" + Locale.Xlate("12. Delete all pictures.");
            promptStr = promptStr + "\n" + Locale.Xlate("13. Powering off camera MOD before removing from phone.");
            promptStr = promptStr + "\n" + Locale.Xlate("Does the camera mod function properly?");

            // Only one yes/no answer is collected for the whole checklist.
            DialogResult status = citUser.YesNo(promptStr, PromptTitle);
            return ToTestResult(status);
        }

        /// <summary>
        /// Empty override: calls through the virtual method do nothing, so only the base call
        /// inside TestRun starts the activity.
        /// </summary>
        protected override void StartActivity()
        {
            return;
        }

        /// <summary>
        /// Empty override as well, so the only stop is the base call right after the module query.
        /// </summary>
        protected override void StopActivity()
        {
            return;
        }
    }
}
