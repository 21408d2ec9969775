/*
 * Sends a utag command and passes only when nothing comes back, meaning a null reply or one that
 * trims to empty; any other text fails.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class UtagEraseBootMode : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			string response = tcmd.Utag("010009000100");
            Moto.Log.Debug(TAG, "UtagEraseBootMode response: " + response);
			return ToTestResult(response == null || response.Trim() == string.Empty);
		}
	}
}
