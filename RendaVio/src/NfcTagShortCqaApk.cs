/*
 * Waits for an NFC tag, writes the device serial number to it, reads it back and passes only on an
 * exact match.
 */
using ZendaZa;
using Moto;
using System.Collections.Generic;

namespace RendaVio
{
	public class NfcTagShortCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "NFC_Test";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// The serial number is used as the payload so the read-back can be compared with a
			// known value.
			string payloadValue = device.SerialNumber;
			string message = Locale.Xlate("Place the device above the NFC tag.");
			message += "\n" + Locale.Xlate("Click FAIL if test does not continue");

			// Any WaitFail result other than Pass, including a cancel, fails the step before
			// anything is written.
			if(citUser.WaitFail(message, PromptTitle, () =>
            {
                return CheckDetected(device);
            }) != DialogResult.Pass)
            {
				OutputData("NFC tag detection", "Not detected");
				return StepResult.Failed;
            }
			else
            {
				OutputData("NFC tag detection", "Detected");
			}
			
			Tell("WRITE_TAG", "PAYLOAD_DATA", payloadValue);
			SortedList<string, string> readings = Tell("READ_TAG");
			bool result = false;

			// A reply without a PAYLOAD_DATA key counts as a mismatch.
			if (readings.ContainsKey("PAYLOAD_DATA") && readings["PAYLOAD_DATA"] == payloadValue)
			{
				result = true;
			}
            
			return ToTestResult(result);
		}

		/// <summary>
		/// Detection is polled through the same READ_TAG command, checking only its TAG_DETECTED
		/// flag.
		/// </summary>
		protected virtual bool CheckDetected(IDevice device)
		{
			SortedList<string, string> readings = Tell("READ_TAG");
			return readings.ContainsKey("TAG_DETECTED") && readings["TAG_DETECTED"] == "YES";
		}
	}
}
