/*
 * Asks the operator to place a finger on the sensor, runs the finger-detection test once and
 * passes when the reported result ends with "_PRESENT".
 */
using ZendaZa;
using Moto;
using System;

namespace RendaVio
{
	public class FingerPrintDetectCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;
		protected override string ActivityName => "Sensor_FingerPrintTest";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			string message = Locale.Xlate("Put your finger on the finger print sensor and click OK to continue.");
            citUser.Ok(message, PromptTitle);

            var readings = Tell("START_FPS_FINGERDETECTIONTEST");
            // The check runs once, after OK is clicked; there is no retry if the finger was not
            // yet in place.
            bool pass = readings["TEST_RESULT"].EndsWith("_PRESENT");

            return ToTestResult(pass);
		}
	}
}
