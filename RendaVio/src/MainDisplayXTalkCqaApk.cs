/*
 * Shows the crosstalk test pattern and passes when the operator confirms that it matches the
 * reference.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class MainDisplayXTalkCqaApk : CqaTest
    {
		private string TAG => GetType().FullName;

        protected override string ActivityName
        {
            get
            {
                return "TestPattern_XTalk";
            }
        }

        /// <summary>
        /// The message passes through AuditCheck with the default audit setup and teardown before
        /// the yes/no prompt.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string message = Locale.Xlate("Is the Main Display showing the exact pattern as below?");
			message = AuditCheck(message, DefaultAuditSetup, DefaultAuditTeardown);
			DialogResult result = citUser.YesNo(message, PromptTitle);
            return ToTestResult(result);
        }
    }
}
