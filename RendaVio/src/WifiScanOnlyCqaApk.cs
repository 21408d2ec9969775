/*
 * Turns on WLAN, starts a scan and passes if scan results appear while Thread.Wait, given 30
 * seconds, calls Scan.
 */
using System;

using ZendaZa;
using Moto;

namespace RendaVio
{
	public class WifiScanOnlyCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "WLAN_Utility_NexTest";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			Tell("ENABLE_WLAN");
			Tell("START_WLAN_SCAN");

			bool success = false;

			try
			{
				// The result of this first request is discarded; success depends only on Scan.
				Tell("GET_WLAN_SCAN_RESULTS");
				success = Thread.Wait(TimeSpan.FromSeconds(30), () => Scan(device));
			}
			finally
			{
				// WLAN is disabled and the scan stopped whether or not scanning succeeded or
				// threw.
				Tell("DISABLE_WLAN");
				Tell("STOP_WLAN_SCAN");
			}

			return ToTestResult(success);
		}


		/// <summary>
		/// Any non-empty result counts; a 1-second wait is taken before reporting false.
		/// </summary>
		protected virtual bool Scan(IDevice device)
		{
			var results = Tell("GET_WLAN_SCAN_RESULTS");

			if (results.Values.Count > 0)
				return true;

			Thread.Wait(TimeSpan.FromSeconds(1));
			return false;
		}

	}
}
