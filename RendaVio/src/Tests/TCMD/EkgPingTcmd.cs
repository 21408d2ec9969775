namespace RendaVio.Tests.TCMD {

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   An ekg ping tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class EkgPingTcmd : TcmdTest {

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

            // Execute string "0203004300030404000001" to enable sensor
            string response = tcmd.Send("0063", "0203004300030404000001");

            // Everything after the enable command runs inside try so the finally always sends the
            // restore command, even when the ping send or the byte parse throws.
            try {

                // Send ping response
                response = tcmd.Send("0063", "0203004300030414030002");

                // Need to convert from hex response string to byte for comparing to value
                bool pass = Moto.Convert.HexToBytes(response)[2] == 0x00;

                // Only byte index 2 of the ping reply decides the result; a reply shorter than
                // three bytes throws here, and the finally still restores normal sensor operation.
                return ToTestResult(pass);

            } finally {

                // Back to normal operation
                // Execute string "0203004300030404010001" to restore to normal sensor
                tcmd.Send("0063", "0203004300030404010001");
            }

        }

    }
}
