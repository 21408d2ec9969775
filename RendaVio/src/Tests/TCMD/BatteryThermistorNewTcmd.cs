/*
 * Reads the battery thermistor eight times, 0.7 s apart, applies two's complement to each reading,
 * and checks the averaged value against the BATTERY_THERMISTOR limits.
 */
using System;
using System.Linq;
using System.Threading;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class BatteryThermistorNewTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			int count = 8;
			int average = 0;
			foreach (int sample in Enumerable.Range(1, count))
			{
				string response = tcmd.Send("008F", "00020000");
				byte[] bytes = Moto.Convert.HexToBytes(response);
				int decCel = Moto.Convert.BytesToInt(bytes);

				// Each sample is divided by 8 and truncated before summing, so eight readings of
				// 25 contribute 3 each and average to 24, not 25.
				average += (int)(Moto.Convert.TwosComplement(decCel) / (double)count);
				Moto.Thread.Wait(TimeSpan.FromSeconds(0.7));
			}

			return CheckLimits(device, "BATTERY_THERMISTOR", average, count);
		}
	}
}
