/*
 * Checks for an ADB link in two rounds. It first waits 10 seconds. If that fails, it shows a
 * dialog with steps for turning on USB debugging and then waits another 30 seconds. In that second
 * path only the later wait decides the result, so a slow link still gets about 40 seconds of
 * waiting in all.
 */
using System;
using ZendaZa;

namespace RendaVio
{
    public class AdbTryConnect : AdbTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Try ADB connection once
            bool passed = Moto.Thread.Wait(TimeSpan.FromSeconds(10), AdbConnected);

            if (passed)
            {
                return ToTestResult(passed);
            }

            // Failed, prompt for debugging
            string prompt = Moto.Locale.Xlate("USB debugging needs to be enabled to run CIT test. Follow the steps below to enable USB debugging:");
            prompt += "\n" + Moto.Locale.Xlate("1. Go to Settings->About phone");
            prompt += "\n" + Moto.Locale.Xlate("2. Tap Build number 7 times to enable Developer options");
            prompt += "\n" + Moto.Locale.Xlate("3. Return to Settings-> Developer options");
            prompt += "\n" + Moto.Locale.Xlate("4. Select to enable UBS debugging");
            // Each instruction line is translated on its own and then joined with newlines, so
            // every step stays a separate string for the locale lookup.
            citUser.Ok(prompt, PromptTitle);

            // Wait for ADB connection for a long time
            passed = Moto.Thread.Wait(TimeSpan.FromSeconds(30), AdbConnected);

            return ToTestResult(passed);
        }
    }
}
