namespace RendaVio.Tests.TCMD {

    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A sensor ping tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class PpgPingTcmd : TcmdTest {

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

            // If enabling the sensor fails, the step returns Error before the try, so no disable
            // command is sent.
            if (Convert.HexToBytes(response)[2] != 0x00) {
                Log.Debug(TAG, "Sensor hub command failed");
                return ZendaZa.StepResult.Failed;
            }

            // After a successful enable, the finally always sends the disable command.
            try {
                /* Send ping response */
                response = tcmd.Send("0063", "0103003900030516020005");

                /* Need to convert from hex response string to byte for comparing to value */
                bool pass = Convert.HexToBytes(response)[2] == 0x00;

                // The ping passes only when status byte 2 of the reply is 0x00.
                return ToTestResult(pass);
            } finally {
                /* Execute string "0103003900030505010001" disable sensor */
                tcmd.Send("0063", "0103003900030505010001");
            }
        }
    }
}
