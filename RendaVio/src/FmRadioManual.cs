/*
 * Builds a multi-line, localized instruction prompt for an FM radio listening check and hands it
 * to ManualPrompt, which supplies the step result.
 */
using ZendaZa;

namespace RendaVio
{
    public class FmRadioManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string prompt = Moto.Locale.Xlate("1.Start the 'FM Radio' application.");
            prompt = prompt + "\n" + Moto.Locale.Xlate("2.Select a known local radio station.");
            prompt = prompt + "\n" + Moto.Locale.Xlate("Can you hear the radio station play?");
            // Each line is translated separately before joining, so the newlines stay outside the
            // translated text. This empty line separates the question from the closing steps the
            // user must finish before answering.
            prompt = prompt + "\n";

            prompt = prompt + "\n" + Moto.Locale.Xlate("Before select Yes or No, complete the following steps:");
            prompt = prompt + "\n" + Moto.Locale.Xlate("3.Stop the Radio station.");
            prompt = prompt + "\n" + Moto.Locale.Xlate("4.Press the 'Recent App' tab (Next to the Home tab - bottom right corner).");
            prompt = prompt + "\n" + Moto.Locale.Xlate("5.Use the touchscreen to close the 'Radio App' by sliding it to the Right (or Left).");

            return ManualPrompt(prompt);
        }

    }
}
