/*
 * Runs the AMPS_TEST_S.bat batch and checks its hex reply field by field. Two-byte ADC readings
 * are scaled and compared with [min, max] ranges, and one- or three-byte GPIO groups must match
 * their expected values exactly. On each run the expected values are reset to the static defaults
 * and then overridden from the device's ModelDetails. An SPI loopback reply is checked last.
 * Checks do not stop at the first failure: each failing one adds a CITErrorDescription entry and
 * makes the step return Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
	public class AmpsConnectorBatchNewTestTcmd : TcmdTest
	{
		private string TAG => GetType().FullName;

		private int ADC_Step = 125;
		/// <summary>
		/// Holds references to the static arrays, not copies, so config overrides written through
		/// this array change those static arrays in place. Indices 2 to 9 pair with the same
		/// indices in AMPS_AIN_VOLTAGES; indices 0 and 1 do not.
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
		/// The arrays below are static and are overwritten in place by config values. Each run
		/// restores the defaults before applying its own overrides.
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
		/// <summary>
		/// These defaults are cloned at type initialization and restored by index, so the element
		/// order must match AMPS_GPIO_STATES. Static initializers run in textual order, so this
		/// must stay below the arrays it clones or it would read nulls.
		/// </summary>
		private static readonly byte[][] DEFAULT_GPIO_STATES = new[] { CWIRE_MSM_GPIO44_HIGH, CWIRE_MSM_GPIO44_LOW, AMPS_AIN1_C1_GPIO_STATES,
				AMPS_AIN1_C2_GPIO_STATES, AMPS_AIN1_C3_GPIO_STATES, AMPS_AIN1_C4_GPIO_STATES, AMPS_AIN1_C5_GPIO_STATES,
				AMPS_AIN1_C6_GPIO_STATES, AMPS_AIN1_C7_GPIO_STATES, AMPS_AIN1_C8_GPIO_STATES, AMPS_I2S_STATE, AMPS_SPI_STATE }
				.Select(a => (byte[])a.Clone()).ToArray();
		private static readonly int[][] DEFAULT_AIN_VOLTAGES = new[] { AMPS_AIN0_LOW_VOLTAGE, AMPS_AIN0_HIGH_VOLTAGE, AMPS_AIN1_C1_VOLTAGE,
				AMPS_AIN1_C2_VOLTAGE, AMPS_AIN1_C3_VOLTAGE, AMPS_AIN1_C4_VOLTAGE, AMPS_AIN1_C5_VOLTAGE, AMPS_AIN1_C6_VOLTAGE,
				AMPS_AIN1_C7_VOLTAGE, AMPS_AIN1_C8_VOLTAGE, AMPS_AIN2_VOLTAGE, AMPS_AIN3_VOLTAGE }
				.Select(a => (int[])a.Clone()).ToArray();

		private IDevice mDevice;

		protected override StepResult TestRun(IDevice device, ICache cache)
		{
			Moto.Log.Info(TAG, "Starting batch(AMPS_TEST_S.bat)...");
			StepResult result = StepResult.Passed;
			// Skips 8 hex characters and keeps the next 104, which is 52 bytes and the layout
			// ValidateTestResults indexes into. A reply shorter than 112 characters throws here.
			string hexString = tcmd.BatchWait("AMPS_TEST_S.bat").Substring(8, 104);
			Moto.Log.Debug(TAG, "Response hex string: " + hexString);

			mDevice = device;
			// Needs mDevice set on the line above, and must run before any validation so the
			// checks see this model's values.
			UpdateStatesAndLimitsFromConfigFile();

			Moto.Log.Info(TAG, "Verifying batch command response");
			if (!ValidateTestResults(hexString))
			{
				result = StepResult.Failed;
			}

			Moto.Log.Info(TAG, "Verifying SPI Loopback");
			string resultHexString = tcmd.AmpsLoopBack();
			if (!ValidateStates(resultHexString, AMPS_SPI_STATE, "AMPS_SPI_STATE"))
			{
				result = StepResult.Failed;
			}

			return result;
		}

		/// <summary>
		/// Offsets are in hex characters, two per byte. Byte 0 is not checked. Bytes 1 to 6 hold
		/// the GPIO44 high state, the AIN0 low reading, the GPIO44 low state and the AIN0 high
		/// reading.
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

			// Channel blocks start at byte 7. For indices 2 to 9 (C1 to C8, leaving out the last
			// two entries, I2S and SPI), each block is a 2-byte reading then 3 state bytes, 5
			// bytes per channel. After eight channels byteCount is 7 + 8 * 5 = 47, which is hex
			// offset 94, where the fixed reads below begin. The array lengths and those offsets
			// must change together.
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
			// Bytes 47-48 are AIN2, bytes 49-50 are AIN3, and byte 51, the last of the slice, is
			// the I2S state.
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
		/// Four hex characters parse to 0..65535, so the product is at most 65535 * 125 = 8,191,875
		/// and fits in an int. For example, 0x3800 = 14336 gives 1,792,000, which is inside the
		/// default C1 range. On a failure the error is recorded and false is returned, and the
		/// caller keeps checking.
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
		/// Both sides go through ByteArrayToInt, and the expected value is passed as both min and
		/// max, so only an exact match passes.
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
		/// Each entry is restored from the defaults first; without that, an override from an
		/// earlier run would persist in the shared static arrays.
		/// </summary>
		private void UpdateStatesAndLimitsFromConfigFile()
		{
			for (int i = 0; i < AMPS_GPIO_STATE_STRINGS.Length; i++)
			{
				Array.Copy(DEFAULT_GPIO_STATES[i], AMPS_GPIO_STATES[i], AMPS_GPIO_STATES[i].Length);
				string stateKey = string.Format("State_{0}", AMPS_GPIO_STATE_STRINGS[i]);
				if (mDevice.ModelDetails.ContainsKey(stateKey))
				{
					// The value is comma-separated decimal bytes, for example "0,1,1". Values past
					// the array length are ignored, missing ones keep the default, and non-numeric
					// text makes byte.Parse throw.
					string[] values = mDevice.ModelDetails[stateKey].Split(',');
					for (int j = 0; j < Math.Min(values.Length, AMPS_GPIO_STATES[i].Length); j++)
					{
						AMPS_GPIO_STATES[i][j] = byte.Parse(values[j]);
					}
				}
			}

			for (int i = 0; i < AMPS_AIN_VOLTAGE_STRINGS.Length; i++)
			{
				Array.Copy(DEFAULT_AIN_VOLTAGES[i], AMPS_AIN_VOLTAGES[i], AMPS_AIN_VOLTAGES[i].Length);
				string minKey = string.Format("Limit_{0}_Min", AMPS_AIN_VOLTAGE_STRINGS[i]);
				string maxKey = string.Format("Limit_{0}_Max", AMPS_AIN_VOLTAGE_STRINGS[i]);
				if (mDevice.ModelDetails.ContainsKey(minKey))
				{
					// Min and max are overridden separately, so a model can set one end of the
					// range and keep the default for the other.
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
