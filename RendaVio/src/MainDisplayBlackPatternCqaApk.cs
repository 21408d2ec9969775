/*
 * Shows the black test pattern and turns the operator's yes/no answer about visible defects into
 * the step result.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class MainDisplayBlackPatternCqaApk : CqaTest
    {
        private string TAG => GetType().FullName;

        protected override string ActivityName => "TESTPATTERN_BLACK";

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Locale.Xlate("Do you see a black screen displayed on the device without any missing rows, columns, bright pixel, or wrong color defects?");
            // The prompt passes through AuditCheck, along with the default audit setup and
            // teardown, before it is shown.
            message = AuditCheck(message, DefaultAuditSetup, DefaultAuditTeardown);

            DialogResult result = citUser.YesNo(message, PromptTitle);
            return ToTestResult(result);
        }
    }
}
