/*
 * Measures front-camera flash calibration once: the calibration viewfinder mode is turned off, the
 * front camera is opened with flash on, and the model's calibration string is applied. It then
 * takes a luminance-analysed picture, reads the ratio report, restores viewfinder mode, disables
 * calibration and checks the results against limits.
 */
using ZendaZa;
using Moto;
using System;
using System.Collections.Generic;
using System.Linq;


namespace RendaVio
{
	public class InternalCameraFlashCalibrationCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "CAMERA_FACTORY";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			SortedList<string, string> results = new SortedList<string, string>();

			Tell("SET_CAMERA_LEDCAL_VIEWFINDER_MODE OFF");
			Thread.Wait(TimeSpan.FromSeconds(1.5));

			Tell("OPEN_CAMERA CAMERA_FACING_FRONT");
			Thread.Wait(TimeSpan.FromSeconds(1));

			Tell("SET_CAMERA_PARAMETERS", "flash-mode", "on");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-strobe-currents", "75");

			// Unlike the back-camera test, no default is supplied here; the value comes from the
			// model details under "CAL_PARAM_FRONT_LED".
			string calParameter = device.ModelDetails["CAL_PARAM_FRONT_LED"];
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", calParameter);

			var photoResults = Tell("TAKE_PICTURE", "IMAGE_ANALYSIS_OPTIONS", "CalcImageLuminance");
			results["FRONT_LED_AVG_LUM"] = photoResults["avgLum"];

			var ledpdsContents = Tell("GET_FACTORY_CAMERA_PARAMETERS", "get-ledcal-pds");
			// Each entry must hold a name and a value separated by a space; a later rg_ratio or
			// bg_ratio entry overwrites an earlier one.
			foreach (string name_Value in ledpdsContents["get-ledcal-pds"].Split(','))
			{
				string[] name_value = name_Value.Split(' ');
				string name = name_value[0];
				string value = name_value[1];

				if (name.Trim().ToLowerInvariant() == "rg_ratio".ToLowerInvariant())
				{
					results["FRONT_LED_RG_RATIO"] = value;
				}
				if (name.Trim().ToLowerInvariant() == "bg_ratio".ToLowerInvariant())
				{
					results["FRONT_LED_BG_RATIO"] = value;
				}
			}

			// Viewfinder mode and calibration are restored only after the report is read, and
			// before the camera is released.
			Tell("SET_CAMERA_LEDCAL_VIEWFINDER_MODE ON");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", "0");
			Tell("RELEASE_CAMERA");


			return CheckLimits(device, results.Keys.ToArray(), results, false);
		}
	}
}
