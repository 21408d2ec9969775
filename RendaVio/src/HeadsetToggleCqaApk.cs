/*
 * Toggles the headset state: if a headset is already reported as plugged in, the operator is asked
 * to remove it, otherwise to plug one in. WaitFail then uses the matching check as its condition.
 */
using ZendaZa;
using Moto;
using System.Collections.Generic;

namespace RendaVio
{
	public class HeadsetToggleCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;

		protected override string ActivityName => "HeadsetInfo";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
            DialogResult result = DialogResult.Cancel;

			// The step passes on whichever change happens, so plugging in and unplugging a headset
			// are both tested starting from the current state.
			if (CheckInserted(device))
			{
                string message = Locale.Xlate("Make sure no Headset is plugged in.");
                message += "\n" + Locale.Xlate("Click FAIL if test does not continue");

                result = citUser.WaitFail(message, PromptTitle, () => CheckRemoved(device));
			}
			else
			{
				string message = Locale.Xlate("Plug a STEREO Headset into the headset jack.");
                message += "\n" + Locale.Xlate("Click FAIL if test does not continue");
                result = citUser.WaitFail(message, PromptTitle, () => CheckInserted(device));
			}

			return ToTestResult(result);
		}
		/// <summary>
		/// A reading without a PLUG_STATE key counts as not inserted, which makes CheckRemoved
		/// return true for it.
		/// </summary>
		protected virtual bool CheckInserted(IDevice device)
		{
			SortedList<string, string> readings = Tell("GET_HEADSET_STATE");
			return readings.ContainsKey("PLUG_STATE") && readings["PLUG_STATE"] == "PLUGGED";
		}
		protected virtual bool CheckRemoved(IDevice device)
		{
			return !CheckInserted(device);
		}
	}
}
