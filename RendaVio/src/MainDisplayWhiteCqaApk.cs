/*
 * Fills the screen with one colour set through ARGB values and asks the operator whether any white
 * pixels are missing.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class MainDisplayWhiteCqaApk : CqaTest
    {
        private string TAG => GetType().FullName;

        protected override string ActivityName => "TESTPATTERN_GENERICCOLORFULLSCREENPATTERN";

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Locale.Xlate("Do you see the pattern displayed on the device without any missing white pixels?");
            message = AuditCheck(message, DefaultAuditSetup, DefaultAuditTeardown);

            // All four channels at 255 give fully opaque white, so this class shows a white screen
            // through the generic colour pattern.
            Tell("SET_ARGB", "ALPHA", "255");
            Tell("SET_ARGB", "RED", "255");
            Tell("SET_ARGB", "GREEN", "255");
            Tell("SET_ARGB", "BLUE", "255");

            DialogResult result = citUser.YesNo(message, PromptTitle);
            return ToTestResult(result);
        }
    }
}
