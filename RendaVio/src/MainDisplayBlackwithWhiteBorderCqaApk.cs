/*
 * Shows the black pattern with a white border, sets fixed offsets for each side of the border, and
 * uses the operator's yes/no answer as the result.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class MainDisplayBlackwithWhiteBorderCqaApk : CqaTest
    {
        private string TAG => GetType().FullName;

        protected override string ActivityName => "TESTPATTERN_BLACKWITHWHITEBORDER";

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Locale.Xlate("Do you see the pattern displayed on the device that the white border is present on all four sides of image without any missing white pixels?");
            message = AuditCheck(message, DefaultAuditSetup, DefaultAuditTeardown);

            // The offsets are applied after AuditCheck and before the prompt; left and right share
            // 46, while top is 59 and bottom is 35.
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_X_LEFT_OFFSET", "46");
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_X_RIGHT_OFFSET", "46");
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_Y_TOP_OFFSET", "59");
            Tell("SET_DISPLAY_SETTINGS", "DISPLAY_Y_BOTTOM_OFFSET", "35");

            DialogResult result = citUser.YesNo(message, PromptTitle);
            return ToTestResult(result);
        }
    }
}
