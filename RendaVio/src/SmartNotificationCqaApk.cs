/*
 * Tests the smart notification display by operator judgement. The operator first follows setup
 * instructions, and only then is the activity started, because the StartActivity override used by
 * the base class does nothing. After the display is blacked out, a notification is started, and
 * the yes/no answer about the image becomes the result.
 */
using System;
using System.Text;

using ZendaZa;
using Moto;

namespace RendaVio
{
	public class SmartNotificationCqaApk : CqaTest
	{
		/// <summary>
		/// Pause after the operator blacks out the display, before the notification is started.
		/// </summary>
		private TimeSpan blackoutDelay = TimeSpan.FromSeconds(2);
		/// <summary>
		/// Pause between starting the notification and asking the question.
		/// </summary>
		private TimeSpan notifyDelay = TimeSpan.FromSeconds(3);

		private string TAG => GetType().FullName;

		protected override string ActivityName => "NOTIFICATION_LED";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			StringBuilder message = new StringBuilder();

			message.AppendLine(Locale.Xlate("1. From device menu, select Moto application."));
			message.AppendLine(Locale.Xlate("2. From Moto application, select the setting icon on top right of the screen."));
			message.AppendLine(Locale.Xlate("3. From Moto setting, Select Display -> enable Moto Display."));
			message.AppendLine(Locale.Xlate("4. Select 'Select apps' -> enable CQATest. (This step doesn't apply to Android 5.1+)"));
			message.AppendLine(Locale.Xlate("5. Exit Moto application."));

			citUser.Ok(message.ToString(), PromptTitle);

			// The base implementation is called directly so the activity starts only after the
			// instructions are confirmed.
			base.StartActivity();

			string showMessage = Locale.Xlate("Press power key once to blackout the display and click OK.");
			citUser.Ok(showMessage, PromptTitle);

			Thread.Wait(blackoutDelay);

			showMessage = Locale.Xlate("Is there an Android man image shown under the time clock on the device display?");
			// AuditCheck receives null setup and teardown here, so no audit actions are passed in.
			showMessage = AuditCheck(showMessage, null, null);

			Tell("START_SMART_NOTIFICATION");
			Thread.Wait(notifyDelay);

			DialogResult result = citUser.YesNo(showMessage, PromptTitle);
			Tell("STOP_SMART_NOTIFICATION");

			return ToTestResult(result);
		}
		/// <summary>
		/// Left empty so the activity is not started before the setup instructions; TestRun starts
		/// it itself.
		/// </summary>
		protected override void StartActivity()
		{
		}
		/// <summary>
		/// Both audit hooks are overridden as empty, so no default audit setup or teardown runs for
		/// this test.
		/// </summary>
		protected override void DefaultAuditSetup()
		{
		}

		protected override void DefaultAuditTeardown()
		{
		}
	}
}
