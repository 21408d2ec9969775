/*
 * Activates the PPG sensor and issues two 0063 report commands. From each 11-byte reply whose
 * status byte is zero, it takes two readings at byte offsets 3 and 7 using the inherited
 * ParseReading. The four readings go to CheckLimits under GR1_LED, RED_LED, GR2_LED and IR_LED.
 * The finally block sends the closing 0063 command on every return, including the early Failed
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class PpgSensorNewTcmd : PpgSensorTcmd
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// Activate the sensor, then use a sensor report command.			
			string response = tcmd.Send("0063", "0203004300030404000001");		// activate
			try
			{			
				response = tcmd.Send("0063", "0203004300030411010009");
				// 22 hex characters is 11 bytes: the status at byte 2 plus the two reading offsets
				// used below.
				Moto.Log.Assert(TAG, response.Length == 22, "Response should be 11 bytes: " + response);
                byte[] bytes = Moto.Convert.HexToBytes(response);
                if (bytes[2] != 0)
                {
                    Moto.Log.Debug(TAG, "Sensor command failed");
                    return StepResult.Failed;
                }
				int green1 = ParseReading(bytes, 3);
				int redA = ParseReading(bytes, 7);

				response = tcmd.Send("0063", "0203004300030411030009");
                Moto.Log.Assert(TAG, response.Length == 22, "Response should be 11 bytes: " + response);
				bytes = Moto.Convert.HexToBytes(response);
                if (bytes[2] != 0)
                {
                    Moto.Log.Debug(TAG, "Sensor command failed");
                    return StepResult.Failed;
                }
				int green2 = ParseReading(bytes, 3);
				int redB = ParseReading(bytes, 7);

				// SortedList orders the keys, so the names array passed to CheckLimits comes out
				// as GR1_LED, GR2_LED, IR_LED, RED_LED, matching the dictionary's keys.
				SortedList<string, string> values = new SortedList<string, string>();
				values["GR1_LED"] = green1.ToString();
				values["RED_LED"] = redA.ToString();
				values["GR2_LED"] = green2.ToString();
				values["IR_LED"] = redB.ToString();

				return CheckLimits(device, values.Keys.ToArray(), values);
			}
			finally
			{
				tcmd.Send("0063", "0203004300030404010001");
			}
		}
	}
}
