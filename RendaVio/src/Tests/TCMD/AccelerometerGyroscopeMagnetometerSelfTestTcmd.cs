/*
 * Asks the operator to lay the device flat face up, then sends three 0063 commands. The second
 * reply must have a zero third byte to pass, and the finally block sends the last command even if
 * parsing throws.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class AccelerometerGyroscopeMagnetometerSelfTestTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			string prompt = Moto.Locale.Xlate("This test must be performed with the device completely FLAT FACING UP (the sky).");
			citUser.Ok(prompt, PromptTitle);

			string response = tcmd.Send("0063", "0203004300030404000001");
			try
			{			
				response = tcmd.Send("0063", "0203004300030400010001");
				bool success = Moto.Convert.HexToBytes(response)[2] == 0;

				return ToTestResult(success);
			}
			finally
			{
				tcmd.Send("0063", "0203004300030404010001");
			}
		}
	}
}
