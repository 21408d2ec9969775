namespace RendaVio.Tests.TCMD {

    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A NFC antenna power self test tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class NfcAntennaPowerSelfTestTcmd : TcmdTest {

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
            // Both configuration commands are sent, in this order, before the "0200" request.
            tcmd.Nfc("01");

            // Returns an int containing the result data.
            // first byte is the error code (0x00 no error, 0x01
            // 4 bytes of RF strength
            // each byte after is the tag connection status
            // Tag_1 = 0x01, Tag_2 = 0x02, Tag_3 = 0x04
            string result = tcmd.Nfc("0200");

            // per update 2/20/2014 in PRDSU00079540 expected response is 7 bytes

            Log.Assert(TAG, result.Length == 14, "Reponse length should be 14: " + result.Length);

            // Parse the response into its constituant parts
            // a response of 01 indicates an error occurred, other values are not relevant
            string errorCode = result.Substring(0, 2);

            // Characters 6 to 13 are bytes 3 to 6 of the 7-byte reply, which hold the four RF
            // strength bytes; a reply shorter than 14 characters throws here, because the assert
            // above only logs.
            string strengthHex = result.Substring(6, 8);
            byte[] hexBuffer = Convert.HexToBytes(strengthHex);

            // the RF strength value is little-endian encoded
            // Convert to big endian first
            var tempHex = hexBuffer[0];
            // These swaps reverse the four bytes, changing the little-endian value to big-endian;
            // for example 10 00 00 00 becomes 00 00 00 10, which reads as 16.
            hexBuffer[0] = hexBuffer[3];
            hexBuffer[3] = tempHex;
            tempHex = hexBuffer[1];
            hexBuffer[1] = hexBuffer[2];
            hexBuffer[2] = tempHex;

            // The conversion is unsigned in intent through BytesToLong, so a top byte of 0x80 or
            // above still gives a large positive strength.
            double strength = Convert.BytesToLong(hexBuffer);
            // The limit check runs even when the error code is not "00", so the strength is
            // recorded either way.
            var result1 = CheckLimits(device, "NFC_RF_POWER", strength);

            // Error code Anything but 0x00 should fail
            if (errorCode == "00") {
                // The limit result counts only when the error code is "00"; any other code fails
                // the step whatever the strength.
                return result1;
            } else {
                return ZendaZa.StepResult.Failed;
            }
        }
    }
}
