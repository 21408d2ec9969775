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
			string s = tcmd.Utag("0100090000");
			Moto.Log.Debug(TAG, "UtagClearFactoryBootMode response: " + s);
			// A null or blank reply counts as success; any returned text fails the step.
			return ToTestResult(s == null || s.Trim() == string.Empty);
		}
	}
}
