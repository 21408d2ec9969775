/*
 * Scan step that passes when a scan result exactly matches one of the given SSIDs, ignoring case,
 * and that network's signal level is within the WIFI_LEVEL limits.
 */
using System;
using System.Collections.Generic;

using ZendaZa;
using Moto;

namespace RendaVio
{
	public class WifiScanLimitsCqaApk : WifiScanCqaApk
	{
		private string TAG => GetType().FullName;

		protected override bool Scan(IDevice device, string[] ssids)
		{
			SortedList<string, string> readings = Tell("GET_WLAN_SCAN_RESULTS");
			foreach (string key in readings.Keys)
			{
				// The code is expecting exact match of the ssid specified in the cache
				string readingValue = readings[key];
				foreach (string ssid in ssids)
				{
					if (readingValue.ToLowerInvariant() == ssid.ToLowerInvariant())
					{
						OutputData("Detected Wifi SSID", readingValue);

						// The level key is built from the SSID key's suffix: for example, "NAME_3"
						// gives "_3" and then "LEVEL_3". A key with no '_' makes Substring(-1)
						// throw.
						int idx = key.LastIndexOf('_');
						string levelKey = key.Substring(idx);
						levelKey = "LEVEL" + levelKey;

						if (!readings.ContainsKey(levelKey))
						{
							Log.Warning(TAG, "Could not find LEVEL reading: " + levelKey);
							continue;
						}

						int signalLevel = int.Parse(readings[levelKey]);
						// A match whose level fails the limits does not end the search; later keys
						// and SSIDs are still tried.
						if (CheckLimits(device, "WIFI_LEVEL", signalLevel) == StepResult.Passed)
						{
							return true;
						}

					}
				}
			}

			// A 1-second pause is taken before returning false, which spaces out repeated calls.
			Thread.Wait(TimeSpan.FromSeconds(1));
			return false;
		}
	}
}
