/*
 * Runs an external camera picture check with one retry. After a half-second wait it shows the
 * six-inch procedure, starts the viewfinder and asks. On No it shows instruction image 2, asks for
 * a picture from ten feet, restarts the viewfinder and asks again.
 */
using ZendaZa;
using Moto;
using System;
using System.Threading;

namespace RendaVio
{
    public class CameraExternalViewfinderZoomCqaApk : CqaTest
    {
        private string TAG { get { return GetType().FullName; } }

        protected override string ActivityName
        {
            get { return "Camera_ExternalCameraSnapAllResolutions"; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Moto.Thread.Wait(TimeSpan.FromSeconds(.5));
            var prompt = new System.Text.StringBuilder();
            prompt.AppendLine(Locale.Xlate("Note: You need a 9x11 sheet of paper that is half white and half black."));
            prompt.AppendLine(Locale.Xlate("Test Procedure:"));
            prompt.AppendLine(Locale.Xlate("1. Point the camera viewfinder to black and white sheet."));
            prompt.AppendLine(Locale.Xlate("2. Verify that the viewfinder has no defects."));
            prompt.AppendLine(Locale.Xlate("3. Use the viewfinder to view items in the room to verify that camera focuses automatically."));
            prompt.AppendLine(Locale.Xlate("4. Keep the viewfinder 6 inches away from the target picture and touch the device screen to take a picture."));
            prompt.Append(Locale.Xlate("5. View the picture on the device touch screen. Is the camera image displayed clear?"));
            var fullPrompt = prompt.ToString();
            fullPrompt = AuditCheck(fullPrompt, DefaultAuditSetup, DefaultAuditTeardown);
            Tell("START_VIEWFINDER");
            var result = citUser.YesNo(fullPrompt, PromptTitle);
            // Only a No triggers the retry; any other answer goes straight to ToTestResult.
            if (result == DialogResult.No)
            {
                var personFar = Locale.Xlate("1. Keep the viewfinder 10 feet away from the target picture and touch the device screen to take a picture.");
                personFar += "\n" + Locale.Xlate("2. View the picture on the device touch screen. Is the camera image displayed clear?");
                ShowTestInstructionImage(2);
                // The retry prompt passes through AuditCheck with the same default hooks as the
                // first prompt.
                personFar = AuditCheck(personFar, DefaultAuditSetup, DefaultAuditTeardown);
                // START_VIEWFINDER is sent again after the retry prompt is prepared and before the
                // second question.
                Tell("START_VIEWFINDER");
                // The second answer overwrites the first, so after a retry it alone decides the
                // result.
                result = citUser.YesNo(personFar, PromptTitle);
            }                        
            return ToTestResult(result);
        }
    }
}
