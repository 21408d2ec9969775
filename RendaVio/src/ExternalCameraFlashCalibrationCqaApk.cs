/*
 * Measures back-camera flash calibration for three strobe settings and checks the readings against
 * limits. Default calibration strings for LED1, LED2 and BOTH are first replaced by any per-model
 * values found in the device's model details. The back camera is opened with fixed focus and
 * flash, and for each setting the code sets strobe currents, enables calibration, takes a
 * luminance-analysed picture and disables calibration again. It then reads one comma-separated
 * report, splits it into per-LED red/green and blue/green ratios, and passes every collected value
 * to CheckLimits.
 */
using System;
using ZendaZa;
using Moto;
using System.Collections.Generic;
using System.Linq;


namespace RendaVio
{
    public class ExternalCameraFlashCalibrationCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "CAMERA_FACTORY";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// Each key in this list becomes a limit name for CheckLimits, so renaming a key
			// changes which limit it is checked against.
			SortedList<string, string> results = new SortedList<string, string>();

			var SET_ENABLE_LEDCAL = new SortedList<string, string>();
			SET_ENABLE_LEDCAL["LED1"] = "1,wr:1,exp:0.000038,gain:1.0,lp-rg:0.9990,lp-bg:0.8843";
			SET_ENABLE_LEDCAL["LED2"] = "1,wr:1,exp:0.000058,gain:1.0,lp-rg:0.9956,lp-bg:0.8332";
			SET_ENABLE_LEDCAL["BOTH"] = "1,wr:1,exp:0.000026,gain:1.0,lp-rg:0.9995,lp-bg:0.8715";

			// The loop walks a copy of the keys because assigning through the SortedList indexer
			// while enumerating its own Keys collection throws InvalidOperationException.
			foreach (var calType in new List<string>(SET_ENABLE_LEDCAL.Keys))
			{
				// For example, the LED2 entry is replaced by the model detail
				// "CAL_PARAM_BACK_LED2" when the device has one.
				string modelDetailsKey = "CAL_PARAM_BACK_" + calType;

				if (device.ModelDetails.ContainsKey(modelDetailsKey))
					SET_ENABLE_LEDCAL[calType] = device.ModelDetails[modelDetailsKey];
				else
					Log.Debug(TAG, "No calibration parameter for " + calType + ", using default");
			}


			Thread.Wait(TimeSpan.FromSeconds(1.5));
			Tell("OPEN_CAMERA CAMERA_FACING_BACK");
			Thread.Wait(TimeSpan.FromSeconds(1));

			Tell("SET_CAMERA_PARAMETERS", "focus-mode", "infinity");
			Tell("SET_CAMERA_PARAMETERS", "flash-mode", "on");
			Thread.Wait(TimeSpan.FromSeconds(0.5));

			// The same three steps repeat for each capture: set currents, enable calibration with
			// that setting's string, then take the picture.
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-strobe-currents", "1000,0");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", SET_ENABLE_LEDCAL["LED1"]);

			var photoResults = Tell("TAKE_PICTURE", "IMAGE_ANALYSIS_OPTIONS", "CalcImageLuminance");
			results["BACK_LED1_AVG_LUM"] = photoResults["avgLum"];

			// Calibration is set back to "0" before the next currents are applied, so each capture
			// runs with only its own calibration string.
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", "0");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-strobe-currents", "0,1000");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", SET_ENABLE_LEDCAL["LED2"]);

			photoResults = Tell("TAKE_PICTURE", "IMAGE_ANALYSIS_OPTIONS", "CalcImageLuminance");
			results["BACK_LED2_AVG_LUM"] = photoResults["avgLum"];

			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", "0");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-strobe-currents", "750,750");
			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", SET_ENABLE_LEDCAL["BOTH"]);

			photoResults = Tell("TAKE_PICTURE", "IMAGE_ANALYSIS_OPTIONS", "CalcImageLuminance");
			results["BACK_BOTH_LED_AVG_LUM"] = photoResults["avgLum"];

			Tell("SET_FACTORY_CAMERA_PARAMETERS", "set-enable-ledcal", "0");

			var ledpdsContents = Tell("GET_FACTORY_CAMERA_PARAMETERS", "get-ledcal-pds");

			// Each comma-separated entry must hold a name and a value separated by a space,
			// because index 1 of the split is read without a check.
			string[] paramsSplited = ledpdsContents["get-ledcal-pds"].Split(',');

			// Holds which capture the following ratio entries belong to; it starts at -1, so
			// ratios seen before any "led1" entry are stored under the LED1 keys.
			int led = -1;

			foreach(string value in paramsSplited)
			{
				const int LED1 = 0;
				const int LED2 = 1;
				const int BOTH = 2;

				// Tracing the chain: "led1 1000" selects LED1, "led1 0" selects LED2, and any
				// other "led1" entry selects BOTH. The marker entry itself matches neither ratio
				// name and stores nothing.
				if (value.Contains("led1"))
				{
					if (value.Contains("led1 1000"))
					{
						led = LED1;
					}
					else
					{
						if (value.Contains("led1 0"))
						{
							led = LED2;
						}
						else
						{
							led = BOTH;
						}
					}
				}

				string[] name_value = value.Split(' ');
				string name = name_value[0];
				string _value = name_value[1];

				// For example, after a "led1 0" entry, "rg_ratio x" is stored as
				// BACK_LED2_RG_RATIO. A later entry with the same name and LED overwrites the
				// earlier one.
				if (name.Trim().ToLowerInvariant() == "rg_ratio".ToLowerInvariant())
				{
					// The comparisons are ordered: below 1 (LED1 or -1) goes to LED1, exactly 1
					// goes to LED2, and anything else goes to BOTH.
					if(led < LED2)
					{
						results["BACK_LED1_RG_RATIO"] = _value;
					}
					else
					{
						if (led < BOTH)
						{
							results["BACK_LED2_RG_RATIO"] = _value;
						}
						else
						{
							results["BACK_BOTH_LED_RG_RATIO"] = _value;
						}
					}
				}

				if (name.Trim().ToLowerInvariant() == "bg_ratio".ToLowerInvariant())
				{
					if (led < LED2)
					{
						results["BACK_LED1_BG_RATIO"] = _value;
					}
					else
					{
						if (led < BOTH)
						{
							results["BACK_LED2_BG_RATIO"] = _value;
						}
						else
						{
							results["BACK_BOTH_LED_BG_RATIO"] = _value;
						}
					}
				}
			}

			// The camera is released only after the report has been read, since the report is
			// requested while the camera is still open.
			Tell("RELEASE_CAMERA");


			return CheckLimits(device, results.Keys.ToArray(), results, false);
		}
	}
}
