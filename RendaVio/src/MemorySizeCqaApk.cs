/*
 * Checks that internal storage is mounted and that its size is within ±30% of the size the user
 * selected.
 */
using ZendaZa;
using Moto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RendaVio
{
	public class MemorySizeCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "MMC";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			bool detected = false;
			SortedList<string, string> readings = new SortedList<string, string>();

			// Up to three attempts are made, with a 2-second wait after each failed one, so
			// detection can take about 6 seconds before failing.
			foreach(int i in Enumerable.Range(0, 3))
			{
				readings = Tell("GET_STORAGE_VOLUME_STATUS", "ALL");
				if (readings.ContainsKey("STORAGE_VOLUME_1_MOUNTED") && readings["STORAGE_VOLUME_1_MOUNTED"] == "mounted" && readings.ContainsKey("STORAGE_VOLUME_1_SIZE"))
				{
					// This better be the internal storage
					Log.Assert(TAG, readings.ContainsKey("STORAGE_VOLUME_1_DESCRIPTION") && readings["STORAGE_VOLUME_1_DESCRIPTION"] == "Internal storage", "Volume should be internal storage");
					// Leaving the loop here keeps in readings the reply that held the size, which
					// is parsed further down.
					detected = true;
					break;
				}

				Thread.Wait(TimeSpan.FromSeconds(2));
			}

			if (!detected)
			{
				OutputData("Main memory detection", "Not detected");
				return StepResult.Failed;
			}
			else
			{
				OutputData("Main memory detection", "Detected");
			}

			// With no user selection cached, size stays 0 and both limits are 0.
			long size = 0;
			if (cache.Contains("UserSelectedMemorySize"))
			{
				size = sizeConvert(cache.Read<string>("UserSelectedMemorySize", "0"));
			}

			// For example, "64GB" gives 64,000,000,000 bytes, so the limits are 44.8e9 and 83.2e9
			// bytes.
			double lowerLimit = size * .70;
			double upperLimit = size * 1.30;

			double volumeTotalBytes = long.Parse(readings["STORAGE_VOLUME_1_SIZE"]);

			return CheckLimits(device, "MemorySize", volumeTotalBytes, lowerLimit, upperLimit);
		}

        /// <summary>
        /// Only an upper-case "GB" suffix is converted; any other string is parsed as a plain byte
        /// count, and text that is not a number makes long.Parse throw.
        /// </summary>
        private long sizeConvert(string size)
        {
            long multiplier = 1;

			if(size.EndsWith("GB"))
            {
				//Convert it to GigaByte and 1 GigaByte = 1000 * 1000* 1000 bytes          
				size = size.Replace("GB", "");
				multiplier = 1000000000;	//1,000,000,000 is one giga-byte
            }            

			return long.Parse(size) * multiplier;
        }
    }
}
