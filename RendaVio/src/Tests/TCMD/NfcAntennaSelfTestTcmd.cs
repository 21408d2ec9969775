namespace RendaVio.Tests.TCMD {

    using System.Collections.Generic;
    using System.Linq;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A NFC antenna self test tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class NfcAntennaSelfTestTcmd : TcmdTest {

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

            // configure the device for testing
            tcmd.Nfc("0002");
            // The same two setup commands are sent before the "0200" request.
            tcmd.Nfc("01");

            // Returns an int containing the result data.
            // A return value of 0 indicates pass, anything else is a failure.
            // 1st byte is 0xAA indicating a pass, 0x55 would indicate a fail
            // byte 2 is the self test status STX_OFF(0x00), PASS_RANGE(0x01), OVER_RANGE(0x02), 
            // byte 3 is the measured RF.
            // byte 4 is a test status
            string result = tcmd.Nfc("0200");

            // per update 2/20/2014 in PRDSU00079540 expected response is 7 bytes
            string results = result.Substring(0, 2);

            // Tag 1 = 00, Tag 2 = 02, Tag 3 = 04
            // Tag 1 and Tag 2 are at the end of the simrom.
            // So we need to read it from the Hex string and re arrange it by 2 bytes.
            string loopOne = result.Substring(4, 2);
            // The three loop values are single bytes at byte positions 2, 3 and 4 of the reply;
            // byte 1, at characters 2 to 3, is skipped.
            string loopTwo = result.Substring(6, 2);
            string loopThree = result.Substring(8, 2);

            // Each value is one byte from 0 to 255; a reply shorter than 10 characters throws at
            // the Substring above.
            int loopOneInt = Convert.BytesToInt(Convert.HexToBytes(loopOne));
            int loopTwoInt = Convert.BytesToInt(Convert.HexToBytes(loopTwo));
            int loopThreeInt = Convert.BytesToInt(Convert.HexToBytes(loopThree));

            // SortedList orders the keys as LOOP_1, LOOP_2, LOOP_3 for CheckLimits.
            var values = new SortedList<string, string> {
                { "LOOP_1_RF_SENSITIVITY", loopOneInt.ToString() },
                { "LOOP_2_RF_SENSITIVITY", loopTwoInt.ToString() },
                { "LOOP_3_RF_SENSITIVITY", loopThreeInt.ToString() }
            };

            // All three loops are limit-checked even when the first byte signals failure, so the
            // values are still recorded.
            var result1 = CheckLimits(device, values.Keys.ToArray(), values);

            // anything but 0x00 should fail
            if (results == "00") {
                // Only when the first byte is "00" is the limit result used; any other value fails
                // the step.
                return result1;
            } else {
                return ZendaZa.StepResult.Failed;
            }
        }
    }
}
