/*
 * Checks headset audio loopback by operator judgement: any running loopback is stopped,
 * headset-source loopback is started, and a yes/no answer becomes the result.
 */
using ZendaZa;
using Moto;
using System;
using System.Linq;

namespace RendaVio
{
	public class HeadsetLoopbackCheckCqaApk : CqaTest
	{
		private string TAG => GetType().FullName;
		protected override string ActivityName => "Mic_Loopback";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// The test command object is taken from the cache under the "tcmd" key; it is used to
			// send a fixed command after loopback starts.
			ITestCommand tcmd = cache.Read<ITestCommand>("tcmd");
			Thread.Wait(TimeSpan.FromSeconds(3));

			// Loopback is stopped before the instructions are shown, and a pause follows before
			// headset loopback is started.
			Tell("STOP_LOOPBACK");
			Thread.Wait(TimeSpan.FromSeconds(3.5));

			string message = Locale.Xlate("1. Disconnect standard USB-C cable");
			message += "\n" + Locale.Xlate("2. Connect headset w/ adapter");
			message += "\n" + Locale.Xlate("3. Speak to the headset mic. Can you hear loopback from headset ear pieces?");
			message += "\n" + Locale.Xlate("4. Reconnect standard USB-C cable rotating 180 degrees from original orientation.");

			message = AuditCheck(message);
			Tell("START_LOOPBACK", "AUDIO_SOURCE", "HEADSET");
			tcmd.Send("0C25", "01008001");
			DialogResult result = citUser.YesNo(message, PromptTitle);
			// Loopback is stopped after the answer whichever way the operator replies.
			Tell("STOP_LOOPBACK");
			Thread.Wait(TimeSpan.FromSeconds(.5));
			return ToTestResult(result);
		}
	}
}
