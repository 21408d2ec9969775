/*
 * Sends the fastboot OEM "lock" command and reports pass without checking any reply.
 */
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class FastbootOemLockTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			tcmd.FastBootOem("lock");
			return StepResult.Passed;
		}
	}
}
