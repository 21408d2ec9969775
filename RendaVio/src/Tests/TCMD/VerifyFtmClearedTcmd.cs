namespace RendaVio.Tests.TCMD {

    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A verify ftm cleared tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class VerifyFtmClearedTcmd : TcmdTest {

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

            // The reply is logged so a failing value appears in the trace.
            string response = tcmd.Rdelem("01C5000000000001");
            Log.Debug(TAG, "FTM Flag: " + response);
            // Only an exact reply of "0000" passes; any other text, including a different length,
            // fails.
            return ToTestResult(response == "0000");
        }
    }
}
