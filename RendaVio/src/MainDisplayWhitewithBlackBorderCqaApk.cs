/*
 * Shows the white pattern with a black border and uses the operator's yes/no answer about missing
 * white pixels as the result.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class MainDisplayWhitewithBlackBorderCqaApk : CqaTest
    {
        private string TAG => GetType().FullName;

        protected override string ActivityName => "TESTPATTERN_WHITEWITHBLACKBORDER";

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Locale.Xlate("Do you see the pattern displayed on the device without any missing white pixels?");
            message = AuditCheck(message, DefaultAuditSetup, DefaultAuditTeardown);

            // All four offsets are set to 0, so no value left by an earlier pattern test carries
            // over.
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_X_LEFT_OFFSET", "0");
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_X_RIGHT_OFFSET", "0");
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_Y_TOP_OFFSET", "0");
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_Y_BOTTOM_OFFSET", "0");

            DialogResult result = citUser.YesNo(message, PromptTitle);
            return ToTestResult(result);
        }
    }
}
