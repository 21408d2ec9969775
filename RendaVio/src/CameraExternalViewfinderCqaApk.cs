/*
 * Shows a multi-step procedure for the external camera and returns the user's yes/no answer
 * through ToTestResult. The prompt goes through AuditCheck with the default audit hooks before it
 * is shown.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class CameraExternalViewfinderCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Camera_External_Viewfinder"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var prompt = new System.Text.StringBuilder();
            prompt.AppendLine(Locale.Xlate("Note: You need a 9x11 sheet of paper that is half white and half black."));
            prompt.AppendLine(Locale.Xlate("Test Procedure:"));
            prompt.AppendLine(Locale.Xlate("1. Point the camera viewfinder to black and white sheet."));
            prompt.AppendLine(Locale.Xlate("2. Verify that the viewfinder has no defects."));
			prompt.AppendLine(Locale.Xlate("3. Use the viewfinder to view items in the room to verify that camera focuses automatically."));
			prompt.AppendLine(Locale.Xlate("4. Point camera at an object more than two feet away."));
            // The steps use AppendLine and the closing question uses Append, so the prompt ends
            // without a newline.
            prompt.Append(Locale.Xlate("Is the camera operating as expected? "));
            var fullPrompt = prompt.ToString();
            fullPrompt = AuditCheck(fullPrompt, DefaultAuditSetup, DefaultAuditTeardown);
            // TestRun sends no Tell command, so the outcome rests only on the user's answer.
            var result = citUser.YesNo(fullPrompt, PromptTitle);
            return ToTestResult(result);
        }
    }
}
