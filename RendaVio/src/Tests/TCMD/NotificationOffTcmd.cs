/*
 * Sends opcode 003E with data 2000 and reports pass without checking the reply.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class NotificationOffTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			tcmd.Send("003E", "2000");
			return StepResult.Passed;
		}
	}
}
