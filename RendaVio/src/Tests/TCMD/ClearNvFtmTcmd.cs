/*
 * Sends a raw FTM packet made of the 27C501 prefix padded with 126 zero bytes (loop i = 2..127),
 * and reports pass without checking any reply.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class ClearNvFtmTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			const string CLEAR_NV_MODEM = "27C501";
			string ftm = CLEAR_NV_MODEM;
			for (int i = 2; i < 128; i++)
			{
				ftm += "00";
			}
			tcmd.SendRawFtm(ftm);
			return StepResult.Passed;
		}
	}
}
