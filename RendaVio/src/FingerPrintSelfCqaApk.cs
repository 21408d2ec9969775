/*
 * Runs the sensor self test and then the checkerboard test, and passes only when both results end
 * with "_PASSED".
 */
using ZendaZa;
using Moto;
using System;

namespace RendaVio
{
	public class FingerPrintSelfCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;
		protected override string ActivityName => "Sensor_FingerPrintTest";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
            var readings = Tell("START_FPS_SELFTEST");

            if (!readings["TEST_RESULT"].EndsWith("_PASSED"))
            {
                return StepResult.Failed;
            }

            // The checkerboard test only runs after the self test passes; a self-test failure
            // returns at once.
            readings = Tell("START_FPS_CHECKERBOARDTEST");

            if (!readings["TEST_RESULT"].EndsWith("_PASSED"))
            {
                return StepResult.Failed;
            }

            return StepResult.Passed;
        }
	}
}
