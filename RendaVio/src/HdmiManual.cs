/*
 * Shows one localized yes/no question about HDMI output and returns the result that ManualPrompt
 * derives from the answer.
 */
using ZendaZa;

namespace RendaVio
{
    public class HdmiManual : ManualTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Moto.Locale.Xlate("Connect the device to a HDMI monitor with a HDMI cable. Does the HDMI monitor show the device screen?");

            return ManualPrompt(message);
        }
    }
}
