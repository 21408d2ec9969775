/*
 * Checks the front camera the same way as the external picture check, but without a retry. After a
 * half-second wait it builds the procedure, passes it through AuditCheck, sends START_VIEWFINDER
 * and returns the single yes/no answer via ToTestResult.
 */
using ZendaZa;
using Moto;
using System;
using System.Threading;

namespace RendaVio
{
    public class CameraInternalViewfinderZoomCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Camera_InternalCameraSnapAllResolutions"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Moto.Thread.Wait(TimeSpan.FromSeconds(.5));
            var prompt = new System.Text.StringBuilder();
            prompt.AppendLine(Locale.Xlate("Note: You need a 9x11 sheet of paper that is half white and half black."));
            // The empty AppendLine leaves a blank line between the note and the procedure.
            prompt.AppendLine();
            prompt.AppendLine(Locale.Xlate("Test Procedure:"));
            prompt.AppendLine(Locale.Xlate("1. Point the camera front viewfinder to black and white sheet."));
            prompt.AppendLine(Locale.Xlate("2. Verify that the viewfinder has no defects."));
            prompt.AppendLine(Locale.Xlate("3. By viewing yourself, verify that the camera is focused with a clear image."));
            prompt.AppendLine(Locale.Xlate("4. Touch the device screen to take a picture."));
            prompt.Append(Locale.Xlate("5. View the picture on the device touch screen. Is the camera image displayed clear?"));
            var fullPrompt = prompt.ToString();
            fullPrompt = AuditCheck(fullPrompt, DefaultAuditSetup, DefaultAuditTeardown);
            // The viewfinder is started after AuditCheck has returned and just before the question
            // is asked.
            Tell("START_VIEWFINDER");
            var result = citUser.YesNo(fullPrompt, PromptTitle);
            return ToTestResult(result);
        }
    }
}
