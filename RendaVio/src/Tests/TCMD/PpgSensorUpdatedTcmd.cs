/*
 * Activates the PPG sensor and requests two LED reports, checking each 11-byte reply for a zero
 * status byte. It reads two values per reply at offsets 3 and 7 with the inherited ParseReading
 * and checks all four against per-name limits. The finally block sends the closing 0063 command
 * even after an early Failed return or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class PpgSensorUpdatedTcmd : PpgSensorTcmd
	{
		private string TAG => GetType().FullName;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			// Activate the sensor, then use a sensor report command.			
			string response = tcmd.Send("0063", "0203004300030404000001");		// activate
			try
			{			
				response = tcmd.Send("0063", "02030043000304110D0009");			// 0x0D Green1 LED
				Moto.Log.Assert(TAG, response.Length == 22, "Response should be 11 bytes: " + response);
                byte[] bytes = Moto.Convert.HexToBytes(response);
                // Byte 2 is the status byte; a nonzero value fails the step before any reading is
                // parsed.
                if (bytes[2] != 0)
                {
                    Moto.Log.Debug(TAG, "Sensor command failed");
                    return StepResult.Failed;
                }                
                int green1 = ParseReading(bytes, 3);
				int redA = ParseReading(bytes, 7);

				response = tcmd.Send("0063", "02030043000304110E0009");			// 0x0E Green2 LED
                Moto.Log.Assert(TAG, response.Length == 22, "Response should be 11 bytes: " + response);
				bytes = Moto.Convert.HexToBytes(response);
                if (bytes[2] != 0)
                {
                    Moto.Log.Debug(TAG, "Sensor command failed");
                    return StepResult.Failed;
                }
                int green2 = ParseReading(bytes, 3);
				int redB = ParseReading(bytes, 7);

				// The names are keys in a SortedList, so Keys comes back sorted and both arguments
				// to CheckLimits describe the same four entries. The second report's values are
				// stored as GR2_LED and IR_LED.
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
