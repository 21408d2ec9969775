/*
 * Sends opcode 008E with data 0001, and passes only when the reply's hex text starts with 00,
 * meaning its first byte is zero.
 */
using System;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class FingerPrintSensorCheckerboardTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			bool ok = tcmd.Send("008E", "0001").StartsWith("00");
			return ToTestResult(ok);
		}
	}
}
