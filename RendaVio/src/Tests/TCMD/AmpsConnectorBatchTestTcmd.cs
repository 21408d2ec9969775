/*
 * Executes AMPS_TEST.bat and validates its reply: scaled ADC readings must fall within per-channel
 * ranges, and GPIO state bytes must equal their expected values. An SPI loopback reply is then
 * compared with the expected SPI state. Expected values live in static arrays that each run resets
 * to cloned defaults and then patches from the device's ModelDetails. Every check runs regardless
 * of earlier failures; each failure appends a CITErrorDescription entry and turns the result to
 * Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class AmpsConnectorBatchTestTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		/// <summary>
		/// The raw ADC count times 125 gives the value compared with the limits. For example, a
		/// count of 0x0320 (800) becomes 100,000, inside the default C7 range of 96,250 to 103,500.
		/// </summary>
		private int ADC_Step = 125;
		/// <summary>
		/// An instance array of references to the static arrays below, so Array.Copy and config
		/// writes through it modify those static arrays. Its order is tied by index to
		/// AMPS_GPIO_STATE_STRINGS and DEFAULT_GPIO_STATES.
		/// </summary>
		private byte[][] AMPS_GPIO_STATES = { CWIRE_MSM_GPIO44_HIGH, CWIRE_MSM_GPIO44_LOW, AMPS_AIN1_C1_GPIO_STATES, AMPS_AIN1_C2_GPIO_STATES, 
				AMPS_AIN1_C3_GPIO_STATES, AMPS_AIN1_C4_GPIO_STATES, AMPS_AIN1_C5_GPIO_STATES, AMPS_AIN1_C6_GPIO_STATES, 
				AMPS_AIN1_C7_GPIO_STATES, AMPS_AIN1_C8_GPIO_STATES, AMPS_I2S_STATE, AMPS_SPI_STATE};
		private string[] AMPS_GPIO_STATE_STRINGS = new string[]{ "CWIRE_MSM_GPIO44_HIGH", "CWIRE_MSM_GPIO44_LOW", "AMPS_AIN1_C1_GPIO_STATES",
				"AMPS_AIN1_C2_GPIO_STATES", "AMPS_AIN1_C3_GPIO_STATES", "AMPS_AIN1_C4_GPIO_STATES", 
				"AMPS_AIN1_C5_GPIO_STATES", "AMPS_AIN1_C6_GPIO_STATES", "AMPS_AIN1_C7_GPIO_STATES",
				"AMPS_AIN1_C8_GPIO_STATES", "AMPS_I2S_STATE", "AMPS_SPI_STATE"};
		
		private int[][] AMPS_AIN_VOLTAGES = { AMPS_AIN0_LOW_VOLTAGE, AMPS_AIN0_HIGH_VOLTAGE, AMPS_AIN1_C1_VOLTAGE, AMPS_AIN1_C2_VOLTAGE,
				AMPS_AIN1_C3_VOLTAGE, AMPS_AIN1_C4_VOLTAGE, AMPS_AIN1_C5_VOLTAGE, AMPS_AIN1_C6_VOLTAGE, AMPS_AIN1_C7_VOLTAGE,
				AMPS_AIN1_C8_VOLTAGE, AMPS_AIN2_VOLTAGE, AMPS_AIN3_VOLTAGE };
		private string[] AMPS_AIN_VOLTAGE_STRINGS = new string[]{ "AMPS_AIN0_LOW_VOLTAGE", "AMPS_AIN0_HIGH_VOLTAGE",
				"AMPS_AIN1_C1_VOLTAGE", "AMPS_AIN1_C2_VOLTAGE", "AMPS_AIN1_C3_VOLTAGE", "AMPS_AIN1_C4_VOLTAGE", "AMPS_AIN1_C5_VOLTAGE",
				"AMPS_AIN1_C6_VOLTAGE", "AMPS_AIN1_C7_VOLTAGE", "AMPS_AIN1_C8_VOLTAGE", "AMPS_AIN2_VOLTAGE", "AMPS_AIN3_VOLTAGE" };

		private TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromSeconds(120);

		/// <summary>
		/// These static arrays are overwritten in place from config; each run first restores the
		/// defaults, so overrides do not persist across runs in the same process.
		/// </summary>
		private static byte[] CWIRE_MSM_GPIO44_HIGH = { 0x01 };
		private static int[] AMPS_AIN0_LOW_VOLTAGE = { 0, 200000 };
		private static byte[] CWIRE_MSM_GPIO44_LOW = { 0x00 };
		private static int[] AMPS_AIN0_HIGH_VOLTAGE = { 500000, 5000000 };
		private static int[] AMPS_AIN1_C1_VOLTAGE = { 1700000, 1850000 };
		private static byte[] AMPS_AIN1_C1_GPIO_STATES = { 0x01, 0x01, 0x01 };
		private static int[] AMPS_AIN1_C2_VOLTAGE = { 608000, 640000 };
		private static byte[] AMPS_AIN1_C2_GPIO_STATES = { 0x00, 0x01, 0x01 };
		private static int[] AMPS_AIN1_C3_VOLTAGE = { 182000, 195000 };
		private static byte[] AMPS_AIN1_C3_GPIO_STATES = { 0x00, 0x00, 0x01 };
		private static int[] AMPS_AIN1_C4_VOLTAGE = { 470000, 495000 };
		private static byte[] AMPS_AIN1_C4_GPIO_STATES = { 0x00, 0x01, 0x01 };
		private static int[] AMPS_AIN1_C5_VOLTAGE = { 1760000, 1840000 };
		private static byte[] AMPS_AIN1_C5_GPIO_STATES = { 0x01, 0x01, 0x01 };
		private static int[] AMPS_AIN1_C6_VOLTAGE = { 367000, 387000 };
		private static byte[] AMPS_AIN1_C6_GPIO_STATES = { 0x00, 0x01, 0x01 };
		private static int[] AMPS_AIN1_C7_VOLTAGE = { 96250, 103500 };
		private static byte[] AMPS_AIN1_C7_GPIO_STATES = { 0x00, 0x00, 0x01 };
		private static int[] AMPS_AIN1_C8_VOLTAGE = { 268000, 290000 };
		private static byte[] AMPS_AIN1_C8_GPIO_STATES = { 0x00, 0x01, 0x00 };
		private static int[] AMPS_AIN2_VOLTAGE = { 2700000, 3400000 };
		private static int[] AMPS_AIN3_VOLTAGE = { 2408000, 3453000 };
		private static byte[] AMPS_I2S_STATE = { 0x00 };
		private static byte[] AMPS_SPI_STATE = { 0x00 };

		// Copies of the defaults above, taken before any config values are applied.
		private static readonly byte[][] DEFAULT_GPIO_STATES = new[] { CWIRE_MSM_GPIO44_HIGH, CWIRE_MSM_GPIO44_LOW,
				AMPS_AIN1_C1_GPIO_STATES, AMPS_AIN1_C2_GPIO_STATES, AMPS_AIN1_C3_GPIO_STATES, AMPS_AIN1_C4_GPIO_STATES,
				AMPS_AIN1_C5_GPIO_STATES, AMPS_AIN1_C6_GPIO_STATES, AMPS_AIN1_C7_GPIO_STATES, AMPS_AIN1_C8_GPIO_STATES,
				AMPS_I2S_STATE, AMPS_SPI_STATE }.Select(a => (byte[])a.Clone()).ToArray();
		/// <summary>
		/// Like the state defaults, these clones must stay below the arrays they copy. Static
		/// initializers run in textual order, and an earlier position would clone nulls.
		/// </summary>
		private static readonly int[][] DEFAULT_AIN_VOLTAGES = new[] { AMPS_AIN0_LOW_VOLTAGE, AMPS_AIN0_HIGH_VOLTAGE,
				AMPS_AIN1_C1_VOLTAGE, AMPS_AIN1_C2_VOLTAGE, AMPS_AIN1_C3_VOLTAGE, AMPS_AIN1_C4_VOLTAGE, AMPS_AIN1_C5_VOLTAGE,
				AMPS_AIN1_C6_VOLTAGE, AMPS_AIN1_C7_VOLTAGE, AMPS_AIN1_C8_VOLTAGE, AMPS_AIN2_VOLTAGE,
				AMPS_AIN3_VOLTAGE }.Select(a => (int[])a.Clone()).ToArray();

		private IDevice mDevice;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			Moto.Log.Info(TAG, "Starting batch(AMPS_TEST.bat)...");
			StepResult result = StepResult.Passed;
			// Keeps 104 hex characters (52 bytes) after skipping the first 8. All of
			// ValidateTestResults' offsets fall inside this slice, and the last one ends at
			// character 104.
			string hexString = tcmd.BatchWait("AMPS_TEST.bat").Substring(8, 104);
			Moto.Log.Debug(TAG, "Response hex string: " + hexString);

			mDevice = device;
			// Order matters here: this reads mDevice, and the checks below rely on the values it
			// writes.
			UpdateStatesAndLimitsFromConfigFile();

			Moto.Log.Info(TAG, "Verifying batch command response");
			if (!ValidateTestResults(hexString))
			{
				result = StepResult.Failed;
			}

			Moto.Log.Info(TAG, "Verifying SPI Loopback");
			// The whole loopback reply, not a slice, is converted and compared with the one-byte
			// expected SPI state.
			string resultHexString = tcmd.AmpsLoopBack();
			if (!ValidateStates(resultHexString, AMPS_SPI_STATE, "AMPS_SPI_STATE"))
			{
				result = StepResult.Failed;
			}

			return result;
		}

		/// <summary>
		/// Reads fixed fields by hex-character offset. Characters 2-3 (byte 1) are GPIO44 high, 4-7
		/// the AIN0 low reading, 8-9 GPIO44 low, and 10-13 the AIN0 high reading. Byte 0 is
		/// skipped.
		/// </summary>
		private bool ValidateTestResults(string resultHexString)
		{
			bool result = true;

			if (!ValidateStates(resultHexString.Substring(2, 2), CWIRE_MSM_GPIO44_HIGH, "CWIRE_MSM_GPIO44_HIGH"))
			{
				result = false;
			}

			if (!ValidateVoltageToRange(resultHexString.Substring(4, 4), AMPS_AIN0_LOW_VOLTAGE, "AMPS_AIN0_LOW_VOLTAGE"))
			{
				result = false;
			}

			if (!ValidateStates(resultHexString.Substring(8, 2), CWIRE_MSM_GPIO44_LOW, "CWIRE_MSM_GPIO44_LOW"))
			{
				result = false;
			}

			if (!ValidateVoltageToRange(resultHexString.Substring(10, 4), AMPS_AIN0_HIGH_VOLTAGE, "AMPS_AIN0_HIGH_VOLTAGE"))
			{
				result = false;
			}

			// Starting at byte 7, each pass reads a 2-byte channel reading at byteCount * 2, moves
			// 2 bytes, reads 3 state bytes, then moves 3 more. The loop stops before the final two
			// state entries (I2S and SPI), so it covers indices 2 to 9, eight channels. It ends at
			// byte 7 + 8 * 5 = 47, matching offset 94 below.
			int byteCount = 7;
			for (int i = 2; i < AMPS_GPIO_STATES.Length - 2; i++)
			{
				if (!ValidateVoltageToRange(resultHexString.Substring(byteCount * 2, 4), AMPS_AIN_VOLTAGES[i], AMPS_AIN_VOLTAGE_STRINGS[i]))
				{
					result = false;
				}
				byteCount += 2;

				if (!ValidateStates(resultHexString.Substring(byteCount * 2, 6), AMPS_GPIO_STATES[i], AMPS_GPIO_STATE_STRINGS[i]))
				{
					result = false;
				}
				byteCount += 3;
			}
			// The fixed tail is AIN2 at characters 94-97, AIN3 at 98-101, and the I2S state at
			// 102-103.
			if (!ValidateVoltageToRange(resultHexString.Substring(94, 4), AMPS_AIN2_VOLTAGE, "AMPS_AIN2_VOLTAGE")) {
				result = false;
			}
			if (!ValidateVoltageToRange(resultHexString.Substring(98, 4), AMPS_AIN3_VOLTAGE, "AMPS_AIN3_VOLTAGE")) {
				result = false;
			}

			if (!ValidateStates(resultHexString.Substring(102, 2), AMPS_I2S_STATE, "AMPS_I2S_STATE")) {
				result = false;
			}

			return result;
		}
		/// <summary>
		/// The voltage is the hex count times ADC_Step; four hex digits cap it at 8,191,875, well
		/// within an int. On a range miss, an error string with the value and limits is added to
		/// Data and false is returned.
		/// </summary>
		private bool ValidateVoltageToRange(string hexStringVoltage, int[] range, string name)
		{
			bool result = true;
			int voltage = (int.Parse(hexStringVoltage, System.Globalization.NumberStyles.HexNumber) * ADC_Step);

			if (CheckLimits(mDevice, name, voltage, range[0], range[1]) == StepResult.Failed)
			{
				string error = string.Format("{0} voltage {1} off limits [{2},{3}]", name, voltage, range[0], range[1]);
				Data.Add(new KeyValuePair<string, string>("CITErrorDescription", error));
				result = false;
			}

			return result;
		}
		/// <summary>
		/// Expected bytes and reply bytes are each folded by ByteArrayToInt, then CheckLimits with
		/// min equal to max demands equality. Channel groups compare 3 bytes; the others compare 1.
		/// </summary>
		private bool ValidateStates(string hexStringStates, byte[] refStates, string name)
		{
			bool result = true;

			byte[] bytes = Moto.Convert.HexToBytes(hexStringStates);
			int gpios = ByteArrayToInt(bytes);
			int refGpios = ByteArrayToInt(refStates);

			if (CheckLimits(mDevice, name, gpios, refGpios, refGpios) == StepResult.Failed)
			{
				string error = string.Format("{0} states {1} off limits [{2},{3}]", name, gpios, refGpios, refGpios);
				Data.Add(new KeyValuePair<string, string>("CITErrorDescription", error));

				result = false;
			}

			return result;
		}

		/// <summary>
		/// Restores each expected value from its default before looking for an override, so
		/// overrides do not carry over between runs or models.
		/// </summary>
		private void UpdateStatesAndLimitsFromConfigFile()
		{
			for (int i = 0; i < AMPS_GPIO_STATE_STRINGS.Length; i++)
			{
				string stateKey = string.Format("State_{0}", AMPS_GPIO_STATE_STRINGS[i]);
				Array.Copy(DEFAULT_GPIO_STATES[i], AMPS_GPIO_STATES[i], AMPS_GPIO_STATES[i].Length);
				if (mDevice.ModelDetails.ContainsKey(stateKey))
				{
					// The value is decimal bytes split on commas, for example "1,0,1". Only as
					// many values as the array holds are used, the rest of the array keeps its
					// defaults, and byte.Parse throws on bad text.
					string[] values = mDevice.ModelDetails[stateKey].Split(',');
					for (int j = 0; j < Math.Min(values.Length, AMPS_GPIO_STATES[i].Length); j++)
					{
						AMPS_GPIO_STATES[i][j] = byte.Parse(values[j]);
					}
				}
			}

			for (int i = 0; i < AMPS_AIN_VOLTAGE_STRINGS.Length; i++)
			{
				string minKey = string.Format("Limit_{0}_Min", AMPS_AIN_VOLTAGE_STRINGS[i]);
				Array.Copy(DEFAULT_AIN_VOLTAGES[i], AMPS_AIN_VOLTAGES[i], AMPS_AIN_VOLTAGES[i].Length);
				string maxKey = string.Format("Limit_{0}_Max", AMPS_AIN_VOLTAGE_STRINGS[i]);
				// Min and max keys are read independently; int.Parse throws if a present value is
				// not an integer.
				if (mDevice.ModelDetails.ContainsKey(minKey))
				{
					int min = int.Parse(mDevice.ModelDetails[minKey]);
					AMPS_AIN_VOLTAGES[i][0] = min;
				}
				if (mDevice.ModelDetails.ContainsKey(maxKey))
				{
					int max = int.Parse(mDevice.ModelDetails[maxKey]);
					AMPS_AIN_VOLTAGES[i][1] = max;
				}
			}
		}
    }
}
