/*
 * Same smart notification flow without the setup instructions: the operator blacks out the
 * display, a notification is started, and the yes/no answer becomes the result.
 */
using System;

using ZendaZa;
using Moto;

namespace RendaVio
{
	public class SmartNotificationNewCqaApk : CqaTest
	{
		private TimeSpan blackoutDelay = TimeSpan.FromSeconds(2);
		private TimeSpan notifyDelay = TimeSpan.FromSeconds(3);

		private string TAG => GetType().FullName;

		protected override string ActivityName => "NOTIFICATION_LED";

		protected override StepResult TestRun(IDevice device, ICache cache)
		{

			string message = Locale.Xlate("Press power key once to blackout the display and click OK.");
			citUser.Ok(message, PromptTitle);

			Thread.Wait(blackoutDelay);

			message = Locale.Xlate("Is there an Android man image shown under the time clock on the device display?");
			// Unlike the older variant, this one passes the default audit hooks to AuditCheck, and
			// setup is overridden below.
			message = AuditCheck(message, DefaultAuditSetup, DefaultAuditTeardown);

			Tell("START_SMART_NOTIFICATION");
			Thread.Wait(notifyDelay);

			DialogResult result = citUser.YesNo(message, PromptTitle);
			Tell("STOP_SMART_NOTIFICATION");

			return ToTestResult(result);
		}
		/// <summary>
		/// Adds the notification delay after the base audit setup, giving the same pause as the
		/// main flow before anything is judged.
		/// </summary>
		protected override void DefaultAuditSetup()
		{
			base.DefaultAuditSetup();
			Thread.Wait(notifyDelay);
		}
	}
}
