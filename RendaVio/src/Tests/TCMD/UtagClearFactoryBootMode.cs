/*
 * Sends a utag command and passes only when the reply is null, empty or whitespace; any text
 * coming back counts as a failure.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class UtagClearFactoryBootMode : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			string response = tcmd.Utag("0100090000");
			Moto.Log.Debug(TAG, "UtagClearFactoryBootMode response: " + response);
			return ToTestResult(response == null || response.Trim() == string.Empty);
		}
	}
}
