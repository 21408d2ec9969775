/*
 * Names the on-device activity TestPattern_Color_Bright for the CQA test base. It asks the user
 * whether the color blocks appear in the stated order and passes on the mapped yes/no answer.
 */
using ZendaZa;

namespace RendaVio
{
    public class MainDisplayBrightColorBlockCqaApk : CqaTest
    {
        string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "TestPattern_Color_Bright"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string promptString = Moto.Locale.Xlate("Are the Main Display test pattern blocks displayed starting with red -> dark red, dark green -> green, and blue -> dark blue?");
            // The prompt is passed through AuditCheck with the default audit setup and teardown,
            // and the text it returns is what the user sees.
            promptString = AuditCheck(promptString, DefaultAuditSetup, DefaultAuditTeardown);
            DialogResult result = citUser.YesNo(promptString, PromptTitle);
            return ToTestResult(result);
        }
    }
}
