/*
 * Collects 100 samples of ten 16-bit values, splits them into eight LED channels plus an ambient
 * value, and checks averages and max-min spreads against named limits. HexToUShorts cuts each
 * sample's hex string into values; the first eight go to per-channel lists and the last two are
 * averaged into the ambient list. After sampling, AdjustReadings subtracts each sample's ambient
 * value from the matching LED sample, and averages and spreads are taken again on the adjusted
 * lists. All limit results are folded into one pass flag, which ToTestResult turns into the step
 * result.
 */
namespace RendaVio.Tests.TCMD {

    using System.Collections.Generic;
    using System.Linq;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   An ir gesture tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class IrGestureTcmd : TcmdTest {

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The tag. </summary>
        ///-------------------------------------------------------------------------------------------------
        private string TAG => GetType().FullName;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   The test run. </summary>
        /// <param name="device">   The device. </param>
        /// <param name="cache">    The cache. </param>
        /// <returns>   An ZendaZa.StepResult. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache) {

            /*--------------------------------------------------------------------------------------------*/
            /* Read the Proximity Data */
            /*--------------------------------------------------------------------------------------------*/
            double NumTests = 100;
            // One list per LED channel, filled in step so that index i in every list, including
            // AMBIENT_ISN, belongs to the same sample; AdjustReadings relies on that alignment.
            var HPLED1_ISN = new List<int>();
            var HPLED2_ISN = new List<int>();
            var HPLED3_ISN = new List<int>();
            var HPLED23_ISN = new List<int>();

            var LPLED1_ISN = new List<int>();
            var LPLED2_ISN = new List<int>();
            var LPLED3_ISN = new List<int>();
            var LPLED23_ISN = new List<int>();

            // AMBIENT_ISN holds one value per sample, the mean of the last two readings, and is
            // what every LED list is corrected against.
            var AMBIENT_ISN = new List<int>();



            // NumTests is a double so the averages below divide in floating point; here it is cast
            // to int to count iterations, giving 100 samples.
            foreach (var _ in Enumerable.Range(1, (int)NumTests)) {

                var response = "0145019701A201AB017801580178018D01B90174";
                // HexToUShorts turns every four hex characters into one value, so a 40-character
                // reply yields the ten readings the assert expects; indices 0 to 7 are the LED
                // channels and 8 and 9 the ambient pair.
                var readings = HexToUShorts(response);
                Log.Assert(TAG, readings.Count == 10, "Should be 10 readings");

                HPLED1_ISN.Add(readings[0]);
                HPLED2_ISN.Add(readings[1]);
                HPLED3_ISN.Add(readings[2]);
                HPLED23_ISN.Add(readings[3]);

                LPLED1_ISN.Add(readings[4]);
                LPLED2_ISN.Add(readings[5]);
                LPLED3_ISN.Add(readings[6]);
                LPLED23_ISN.Add(readings[7]);

                // Integer division truncates the ambient mean, e.g. readings of 5 and 6 store 5.
                AMBIENT_ISN.Add((readings[8] + readings[9]) / 2);

                // Pauses 10 ms between samples, so the loop spends at least one second waiting
                // over 100 samples.
                Thread.Wait(System.TimeSpan.FromMilliseconds(10));
            }

            //Process raw data
            var HPLED1_ISN_AVG = HPLED1_ISN.Sum() / NumTests;
            // Sum() adds ints and the division by the double NumTests keeps the fraction, e.g. a
            // sum of 32551 over 100 samples gives 325.51 rather than 325.
            var HPLED2_ISN_AVG = HPLED2_ISN.Sum() / NumTests;
            var HPLED3_ISN_AVG = HPLED3_ISN.Sum() / NumTests;
            var HPLED23_ISN_AVG = HPLED23_ISN.Sum() / NumTests;

            var LPLED1_ISN_AVG = LPLED1_ISN.Sum() / NumTests;
            var LPLED2_ISN_AVG = LPLED2_ISN.Sum() / NumTests;
            var LPLED3_ISN_AVG = LPLED3_ISN.Sum() / NumTests;
            var LPLED23_ISN_AVG = LPLED23_ISN.Sum() / NumTests;

            var AMBIENT_ISN_AVG = AMBIENT_ISN.Sum() / NumTests;


            // Each delta is the spread of one channel, the largest sample minus the smallest; Max
            // and Min throw on an empty list, so these need at least one sample.
            var HPLED1_ISN_DELTA = HPLED1_ISN.Max() - HPLED1_ISN.Min();
            var HPLED2_ISN_DELTA = HPLED2_ISN.Max() - HPLED2_ISN.Min();
            var HPLED3_ISN_DELTA = HPLED3_ISN.Max() - HPLED3_ISN.Min();
            var HPLED23_ISN_DELTA = HPLED23_ISN.Max() - HPLED23_ISN.Min();

            var LPLED1_ISN_DELTA = LPLED1_ISN.Max() - LPLED1_ISN.Min();
            var LPLED2_ISN_DELTA = LPLED2_ISN.Max() - LPLED2_ISN.Min();
            var LPLED3_ISN_DELTA = LPLED3_ISN.Max() - LPLED3_ISN.Min();
            var LPLED23_ISN_DELTA = LPLED23_ISN.Max() - LPLED23_ISN.Min();

            // The ambient spread comes from the already-halved per-sample ambient values, not from
            // readings 8 and 9 separately.
            var AMBIENT_ISN_DELTA = AMBIENT_ISN.Max() - AMBIENT_ISN.Min();


            /*--------------------------------------------------------------------------------------------*/
            /* Adjust for Ambient Light */
            /*--------------------------------------------------------------------------------------------*/
            var HPLED1_AAN = AdjustReadings(HPLED1_ISN, AMBIENT_ISN);
            // Adjusted values can go below zero wherever ambient exceeds the LED reading, e.g. LED
            // 300 with ambient 320 gives -20.
            var HPLED2_AAN = AdjustReadings(HPLED2_ISN, AMBIENT_ISN);
            var HPLED3_AAN = AdjustReadings(HPLED3_ISN, AMBIENT_ISN);
            var HPLED23_AAN = AdjustReadings(HPLED23_ISN, AMBIENT_ISN);

            var LPLED1_AAN = AdjustReadings(LPLED1_ISN, AMBIENT_ISN);
            var LPLED2_AAN = AdjustReadings(LPLED2_ISN, AMBIENT_ISN);
            var LPLED3_AAN = AdjustReadings(LPLED3_ISN, AMBIENT_ISN);
            var LPLED23_AAN = AdjustReadings(LPLED23_ISN, AMBIENT_ISN);

            /*--------------------------------------------------------------------------------------------*/
            /* Process Adjusted Data */
            /*--------------------------------------------------------------------------------------------*/
            var HPLED1_AAN_AVG = HPLED1_AAN.Sum() / NumTests;
            // Ambient has no adjusted list, so only the eight LED channels get adjusted averages
            // and spreads.
            var HPLED2_AAN_AVG = HPLED2_AAN.Sum() / NumTests;
            var HPLED3_AAN_AVG = HPLED3_AAN.Sum() / NumTests;
            var HPLED23_AAN_AVG = HPLED23_AAN.Sum() / NumTests;

            var LPLED1_AAN_AVG = LPLED1_AAN.Sum() / NumTests;
            var LPLED2_AAN_AVG = LPLED2_AAN.Sum() / NumTests;
            var LPLED3_AAN_AVG = LPLED3_AAN.Sum() / NumTests;
            var LPLED23_AAN_AVG = LPLED23_AAN.Sum() / NumTests;


            // Subtracting a per-sample ambient can change the spread when ambient varies between
            // samples; a constant ambient would leave each delta equal to its raw one.
            var HPLED1_AAN_DELTA = HPLED1_AAN.Max() - HPLED1_AAN.Min();
            var HPLED2_AAN_DELTA = HPLED2_AAN.Max() - HPLED2_AAN.Min();
            var HPLED3_AAN_DELTA = HPLED3_AAN.Max() - HPLED3_AAN.Min();
            var HPLED23_AAN_DELTA = HPLED23_AAN.Max() - HPLED23_AAN.Min();

            var LPLED1_AAN_DELTA = LPLED1_AAN.Max() - LPLED1_AAN.Min();
            var LPLED2_AAN_DELTA = LPLED2_AAN.Max() - LPLED2_AAN.Min();
            var LPLED3_AAN_DELTA = LPLED3_AAN.Max() - LPLED3_AAN.Min();
            var LPLED23_AAN_DELTA = LPLED23_AAN.Max() - LPLED23_AAN.Min();


            // The && short-circuits, so after the first failing limit the remaining CheckLimits
            // calls are not made at all; the order of these lines decides which limits get
            // evaluated once one fails.
            bool pass = true;
            pass = pass && (CheckLimits(device, "HPLED1_ISN_AVG", HPLED1_ISN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED2_ISN_AVG", HPLED2_ISN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED3_ISN_AVG", HPLED3_ISN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED23_ISN_AVG", HPLED23_ISN_AVG) == ZendaZa.StepResult.Passed);

            pass = pass && (CheckLimits(device, "LPLED1_ISN_AVG", LPLED1_ISN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED2_ISN_AVG", LPLED2_ISN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED3_ISN_AVG", LPLED3_ISN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED23_ISN_AVG", LPLED23_ISN_AVG) == ZendaZa.StepResult.Passed);

            pass = pass && (CheckLimits(device, "AMBIENT_ISN_AVG", AMBIENT_ISN_AVG) == ZendaZa.StepResult.Passed);



            pass = pass && (CheckLimits(device, "HPLED1_ISN_DELTA", HPLED1_ISN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED2_ISN_DELTA", HPLED2_ISN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED3_ISN_DELTA", HPLED3_ISN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED23_ISN_DELTA", HPLED23_ISN_DELTA) == ZendaZa.StepResult.Passed);

            pass = pass && (CheckLimits(device, "LPLED1_ISN_DELTA", LPLED1_ISN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED2_ISN_DELTA", LPLED2_ISN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED3_ISN_DELTA", LPLED3_ISN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED23_ISN_DELTA", LPLED23_ISN_DELTA) == ZendaZa.StepResult.Passed);

            pass = pass && (CheckLimits(device, "AMBIENT_ISN_DELTA", AMBIENT_ISN_DELTA) == ZendaZa.StepResult.Passed);


            pass = pass && (CheckLimits(device, "HPLED1_AAN_AVG", HPLED1_AAN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED2_AAN_AVG", HPLED2_AAN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED3_AAN_AVG", HPLED3_AAN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED23_AAN_AVG", HPLED23_AAN_AVG) == ZendaZa.StepResult.Passed);

            pass = pass && (CheckLimits(device, "LPLED1_AAN_AVG", LPLED1_AAN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED2_AAN_AVG", LPLED2_AAN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED3_AAN_AVG", LPLED3_AAN_AVG) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED23_AAN_AVG", LPLED23_AAN_AVG) == ZendaZa.StepResult.Passed);


            pass = pass && (CheckLimits(device, "HPLED1_AAN_DELTA", HPLED1_AAN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED2_AAN_DELTA", HPLED2_AAN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED3_AAN_DELTA", HPLED3_AAN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "HPLED23_AAN_DELTA", HPLED23_AAN_DELTA) == ZendaZa.StepResult.Passed);

            pass = pass && (CheckLimits(device, "LPLED1_AAN_DELTA", LPLED1_AAN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED2_AAN_DELTA", LPLED2_AAN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED3_AAN_DELTA", LPLED3_AAN_DELTA) == ZendaZa.StepResult.Passed);
            pass = pass && (CheckLimits(device, "LPLED23_AAN_DELTA", LPLED23_AAN_DELTA) == ZendaZa.StepResult.Passed);


            // Passes only if every one of the 34 checks above returned Passed.
            return ToTestResult(pass);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Adjust readings. </summary>
        /// <param name="readings">     The readings. </param>
        /// <param name="adjustments">  The adjustments. </param>
        /// <returns>   A List&lt;int&gt; </returns>
        ///-------------------------------------------------------------------------------------------------
        List<int> AdjustReadings(List<int> readings, List<int> adjustments) {
            // Pairs the lists by index and subtracts, so output[i] is readings[i] minus
            // adjustments[i], e.g. 325 and 300 give 25; the assert states both lists must have the
            // same length, and a shorter adjustments list would make adjustments[i] go out of
            // range.
            Log.Assert(TAG, readings.Count == adjustments.Count, "Readings and adjustments should be the same length");
            var output = new List<int>();
            for(int i = 0; i < readings.Count; i++) {
                output.Add(readings[i] - adjustments[i]);
            }
            return output;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Convert a hex.    </summary>
        /// <param name="hex">  The hexadecimal. </param>
        /// <returns>   A List&lt;int&gt; </returns>
        ///-------------------------------------------------------------------------------------------------
        List<int> HexToUShorts(string hex) {

            // bytesForValue ends up as the number of hex characters per value: two bytes, four
            // characters.
            int bytesForValue = 2;
            bytesForValue *= 2; // Change from byte pairs to bytes

            // The assert states the string length must be a multiple of four; numValues is the
            // count expected from that, e.g. 40 characters give 10.
            Log.Assert(TAG, hex.Length % bytesForValue == 0, "Hex value should be a multiple of 2 byte pairs: " + hex.Length);
            int numValues = hex.Length / bytesForValue;

            var output = new List<int>();

            int stringIndex = 0;
            // The loop runs while at least four characters remain from stringIndex, so each
            // Substring gets a full chunk; with a length that is not a multiple of four, trailing
            // characters are left unparsed.
            while (stringIndex < hex.Length - 3) {
                string value = hex.Substring(stringIndex, bytesForValue);
                byte[] bytes = Convert.HexToBytes(value);
                // Each four-character chunk, such as "00FF", becomes two bytes that BytesToUShort
                // turns into one value stored as int.
                int parsedValue = Convert.BytesToUShort(bytes);
                output.Add(parsedValue);
                stringIndex += bytesForValue;
            }

            // Compares the parsed count with the count derived from the length before the list is
            // returned.
            Log.Assert(TAG, numValues == output.Count, "Values parsed should be " + numValues);

            return output;
        }
    }
}
