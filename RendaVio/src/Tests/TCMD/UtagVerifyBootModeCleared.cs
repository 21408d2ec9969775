/*
 * Sends one utag query, logs the raw reply, and passes the step only when that reply matches a
 * fixed string.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class UtagVerifyBootModeCleared : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// A null or blank reply fails here, unlike the clear and erase steps, which count
			// those as success.
			string response = tcmd.Utag("000009");
            Moto.Log.Debug(TAG, "UtagVerifyBootModeCleared response: " + response);
			// Only the exact reply "0000" passes.
			return ToTestResult(response == "0000");
		}
	}
}
