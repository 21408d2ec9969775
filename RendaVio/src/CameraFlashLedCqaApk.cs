/*
 * Asks whether the camera flash LED is lit, starting the activity just before the question and
 * stopping it after the answer.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
    public class CameraFlashLedCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Camera_ViewfinderTorchOn"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            var prompt = Locale.Xlate("Is the Camera Flash LED lit?");
            base.StartActivity();
            var result = citUser.YesNo(prompt, PromptTitle);
            StopActivity();
            return ToTestResult(result);
        }

        /// <summary>
        /// Left empty so that calls to this virtual method do nothing, since TestRun calls
        /// base.StartActivity itself; the audit hooks below are empty as well.
        /// </summary>
        protected override void StartActivity()
        {
        }

        protected override void DefaultAuditSetup()
        {
        }

        protected override void DefaultAuditTeardown()
        {
        }
    }
}
