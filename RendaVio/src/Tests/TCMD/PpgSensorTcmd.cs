/*
 * Turns on a sensor through tcmd.Send with code 0063, reads two pairs of values from two further
 * commands, checks the four readings against named limits, and turns the sensor back off. Each
 * reply is hex; byte 2 is treated as a status where 0x00 means success, and readings are 4-byte
 * fields at byte offsets 3 and 7 decoded by ParseReading. The disable command sits in a finally
 * block, so once the sensor is enabled it is sent on every exit, including early failures and
 * exceptions.
 */
namespace RendaVio.Tests.TCMD {

    using System.Collections.Generic;
    using System.Linq;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A sensor tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class PpgSensorTcmd : TcmdTest {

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

            // Execute string "0103003900030505000001" to enable sensor
            string response = tcmd.Send("0063", "0103003900030505000001");

            byte[] responseBytes = Convert.HexToBytes(response);
            // A non-zero status here returns before the try block, so the disable command in
            // finally is not sent on this path.
            if (responseBytes[2] != 0x00) {
                Log.Debug(TAG, "Sensor hub command failed");
                return ZendaZa.StepResult.Failed;
            }

            try {
                /* Execute string "0103003900030516010009" for ppg health monitor sensor */
                response = tcmd.Send("0063", "0103003900030516010009");
                // 22 hex characters are 11 bytes, which leaves room for the status at index 2 and
                // two 4-byte readings at indices 3 to 6 and 7 to 10.
                Log.Assert(TAG, response.Length == 22, "Response should be 11 bytes: " + response);

                responseBytes = Convert.HexToBytes(response);
                if (responseBytes[2] != 0x00) {
                    Log.Debug(TAG, "Sensor command failed");
                    return ZendaZa.StepResult.Failed;
                }

                int reading1 = ParseReading(responseBytes, 3);
                int reading2 = ParseReading(responseBytes, 7);


                /* Execute string "0103003900030516030009" for ppg oxi sensor */
                response = tcmd.Send("0063", "0103003900030516030009");
                Log.Assert(TAG, response.Length == 22, "Response should be 11 bytes: " + response);

                responseBytes = Convert.HexToBytes(response);
                if (responseBytes[2] != 0x00) {
                    Log.Debug(TAG, "Sensor command failed");
                    return ZendaZa.StepResult.Failed;
                }

                int reading3 = ParseReading(responseBytes, 3);
                int reading4 = ParseReading(responseBytes, 7);


                // SortedList orders keys alphabetically, which here matches the insertion order
                // HR_LED_1, HR_LED_2, OXY_LED_1, OXY_LED_2; Keys.ToArray passes that order to
                // CheckLimits.
                var values = new SortedList<string, string> {
                    { "HR_LED_1", reading1.ToString() },
                    { "HR_LED_2", reading2.ToString() },
                    { "OXY_LED_1", reading3.ToString() },
                    { "OXY_LED_2", reading4.ToString() }
                };
                
                return CheckLimits(device, values.Keys.ToArray(), values);

            } finally {
                /* Execute string "0103003900030505010001" disable sensor */
                tcmd.Send("0063", "0103003900030505010001");
            }
        }

        /// <summary>
        /// Copies the four bytes at readingOffset into a buffer in reverse order, then overwrites
        /// buffer[0] with a sign byte: 0xFF if bit 7 of the byte at readingOffset+2 is set, else
        /// 0x00, so the byte at readingOffset+3 is discarded. Example: field 10 20 80 7F becomes 7F
        /// 80 20 10, then FF 80 20 10, which Convert.BytesToInt turns into the result.
        /// </summary>
        protected int ParseReading(byte[] responseBytes, int readingOffset) {

            var tempBuffer = new byte[4];
            tempBuffer[0] = responseBytes[readingOffset + 3];
            tempBuffer[1] = responseBytes[readingOffset + 2];
            tempBuffer[2] = responseBytes[readingOffset + 1];
            tempBuffer[3] = responseBytes[readingOffset];

            if (tempBuffer[1] >= 128) {

                tempBuffer[0] = 0xFF;
            } else {
                tempBuffer[0] = 0x00;
            }
            return Convert.BytesToInt(tempBuffer);
        }
    }
}
