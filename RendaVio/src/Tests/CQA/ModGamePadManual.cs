/*
 * Runs the manual game pad checklist only when the module type recorded earlier names a game pad.
 * It reads the type that AMPModuleUIDCqaApk stored under AmpModType. That value is either the
 * product string from the device or the fixed game pad string written by its manual fallback.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModGamePadManual : ManualTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // If no earlier step stored the key, the empty default fails the check below, so the
            // test is skipped rather than throwing.
            string modType = cache.Read<string>("AmpModType", string.Empty);
            // This is a case-insensitive substring test, so any product string that contains the
            // name passes.
            if (!modType.ToLowerInvariant().Contains("GamePad".ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not game pad mod being tested");
                return StepResult.Skipped;
            }

            string promptStr1 = Locale.Xlate("1. Disconnect the device from USB-C cable. Place the GamePad mod on the device.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("2. Check the prompt on the device main display if the GamePad mod is connected.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("3. Download Moto Game explorer app if it's not on the device.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("4. Navigate using keys on the GamePad.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("5. Plug in a headset to the GamePad and check if you can hear the sound of the game from the headset.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("6. Take the GamePad off the device and connect to a USB charger to check if it's charging.");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("7. Connect the device back to PC via USB-C cable to complete the test. ");
            promptStr1 = promptStr1 + "\n" + Locale.Xlate("Does the GamePad work properly?");

            // The checklist is joined into one prompt, and the single answer from ManualPrompt
            // becomes the result.
            return ManualPrompt(promptStr1);
        }
    }
}
