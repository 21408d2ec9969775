/*
 * Prompts the operator to place a finger on the sensor and hands CheckResult to WaitFail as the
 * condition, so the step's outcome comes from WaitFail's result.
 */
using ZendaZa;
using Moto;
using System;
using System.Collections.Generic;

namespace RendaVio
{
	public class FingerPrintDetectTempCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;
		protected override string ActivityName => "Sensor_FingerPrintTest";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			string message = Locale.Xlate("Place your finger on the finger print sensor.");
			DialogResult result = citUser.WaitFail(message, PromptTitle, () => CheckResult(device));
            return ToTestResult(result);
		}

		/// <summary>
		/// Each call runs the image-quality test and reports true only when TEST_RESULT ends with
		/// "FPC_IMAGEQUALITYTEST_PASSED".
		/// </summary>
		private bool CheckResult(IDevice device)
		{
            SortedList<string, string> readings = Tell("START_FPS_IMAGEQUALITYTEST");
            bool retval = false;

            if (readings["TEST_RESULT"].EndsWith("FPC_IMAGEQUALITYTEST_PASSED"))
            {
                retval = true;
            }

            return retval;
        }
	}
}
