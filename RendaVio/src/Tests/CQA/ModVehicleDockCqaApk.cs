/*
 * Checks a vehicle dock module in two stages: headset audio through a microphone loopback, then
 * charging through the dock. A first dialog only asks the operator to plug in the headset. The
 * loopback runs just for the yes/no question, and any answer other than Yes ends the test there.
 */
using System;
using System.Collections.Generic;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.CQA
{
    public class ModVehicleDockCqaApk : CqaTest
    {
        string TAG => GetType().FullName;
        protected override string ActivityName => "MotoMods";
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            SortedList<string, string> mods = Tell("GET_CONNECTED_MODS");
            // The step is skipped unless the product string of module 0 contains the dock name,
            // ignoring case.
            if (!mods.ContainsKey("PRODUCT_STRING_MOD_0") ||
                !mods["PRODUCT_STRING_MOD_0"].ToLowerInvariant().Contains("Vehicle Dock".ToLowerInvariant()))
            {
                Log.Debug(TAG, "Not vehicle dock mod found");
                return StepResult.Skipped;
            }

            string promptStr1;

            // Check mic in vehicle dock
            promptStr1 = Locale.Xlate("Plug a headset into the vehicle dock.");
            citUser.Ok(promptStr1, PromptTitle);
            DialogResult status = DialogResult.None;

            promptStr1 = Locale.Xlate("Speak to the device mic. Can you hear your voice clearly from the headset earpiece?");
            promptStr1 = AuditCheck(promptStr1);

            // START comes before the try, so the finally block sends STOP on every exit, including
            // the early return, and before the charging question is asked.
            commServer.SendCommand("START", "Mic_Loopback");
            try
            {
                status = citUser.YesNo(promptStr1, PromptTitle);
                if (status != DialogResult.Yes)
                {
                    return ToTestResult(status);
                }
            }
            finally
            {
                commServer.SendCommand("STOP", "Mic_Loopback");
            }

            // Check dock power
            promptStr1 = Locale.Xlate("Disconnect the device from the USB cable. Connect the vehicle dock to a USB charger while still attached to the device. Is the device charging? Connect the device back to PC via USB cable to complete the test.");
            // Reaching this point means the audio answer was Yes, so the charging answer alone
            // decides the result.
            status = citUser.YesNo(promptStr1, PromptTitle);

            return ToTestResult(status);
        }
    }
}
