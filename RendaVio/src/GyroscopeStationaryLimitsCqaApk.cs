/*
 * Asks the operator to lay the phone flat and passes once WaitFail sees CheckResult report that
 * the three angular-speed readings are within limits.
 */
using ZendaZa;
using Moto;

namespace RendaVio
{
	public class GyroscopeStationaryLimitsCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "Sensor_Gyroscope";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{

			string message = Locale.Xlate("Please ensure the phone is in a flat position.");
			DialogResult result = citUser.WaitFail(message, PromptTitle, () => CheckResult(device));
			return ToTestResult(result);
		}

		private bool CheckResult(IDevice device)
		{
			var readings = Tell("GET_READING");
			string[] keys = new string[] { "ANGULAR_SPEED_X", "ANGULAR_SPEED_Y", "ANGULAR_SPEED_Z" };
            // All three axes are checked together, so a single axis outside its limits makes this
            // check return false.
            return CheckLimits(device, keys, readings) == StepResult.Passed;
		}
	}
}
