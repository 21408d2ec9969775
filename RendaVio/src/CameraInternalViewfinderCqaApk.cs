/*
 * Shows a one-paragraph check of the internal camera and returns the user's yes/no answer through
 * ToTestResult, after AuditCheck with the default audit hooks.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class CameraInternalViewfinderCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Camera_Internal_Viewfinder"; }
        }
        
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var prompt = Locale.Xlate("Using a black sheet of paper and a white sheet of paper, ensure that the camera has no defects. Then, by viewing yourself, verify that the camera is focused with a clear image. Please see technical operations for a full description of how camera testing is to be completed. Is the internal camera operating as expected?");
            prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
            // No Tell command is sent, so the result rests on the user's answer alone.
            var result = citUser.YesNo(prompt, PromptTitle);
            return ToTestResult(result);
        }
    }
}
