/*
 * Checks that a removable storage card is mounted. If none is found at first, the operator is
 * asked to insert one and WaitFail waits on the same check.
 */
using ZendaZa;
using Moto;
using System.Collections.Generic;

namespace RendaVio
{
	public class MmcInsertedCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "MMC";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// A card that is already mounted passes at once, without any prompt.
			bool inserted = CheckInserted(device);

            if(!inserted)
            {
                string message = Locale.Xlate("No SD card detected, Please insert SD card and click OK to continue the test!");
                message += "\n" + Locale.Xlate("Click FAIL if test does not continue");
                DialogResult result = citUser.WaitFail(message, PromptTitle, () => CheckInserted(device));
                return ToTestResult(result);
            }

            return ToTestResult(inserted);
        }
        /// <summary>
        /// Only volume 1 of the removable set is checked, and it has to report exactly "mounted".
        /// </summary>
        protected virtual bool CheckInserted(IDevice device)
        {
            SortedList<string, string> readings = Tell("GET_STORAGE_VOLUME_STATUS", "REMOVABLE");

            if (readings.ContainsKey("STORAGE_VOLUME_1_MOUNTED") && readings["STORAGE_VOLUME_1_MOUNTED"] == "mounted")
            {
                return true;
            }

            return false;
        }

    }
}
