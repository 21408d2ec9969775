/*
 * Activates the sensor, then sends two 0063 test commands whose replies must each carry zero in
 * the third byte. The finally block sends the closing 0063 command on every exit path.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class PpgPingNewTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// Activate the sensor, then send the sensor test command.
			string response = tcmd.Send("0063", "0203004300030404000001");		// activate
			try
			{			
				response = tcmd.Send("0063", "0203004300030411010009");
				bool ok = Moto.Convert.HexToBytes(response)[2] == 0;
                // If the first reply fails, the method returns at once, so the second command is
                // skipped but the finally block still runs.
                if (ok == false)
                {
                    return ToTestResult(ok);
                }
				response = tcmd.Send("0063", "0203004300030411030009");
				ok = Moto.Convert.HexToBytes(response)[2] == 0;
				return ToTestResult(ok);
			}
			finally
			{
				tcmd.Send("0063", "0203004300030404010001");
			}
		}
	}
}
