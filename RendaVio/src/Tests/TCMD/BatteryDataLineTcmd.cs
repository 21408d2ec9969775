namespace RendaVio.Tests.TCMD {

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A battery data line tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class BatteryDataLineTcmd : TcmdTest {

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

            // The step passes when the reply begins with "01"; any other prefix, or an empty
            // reply, fails.
            string response = tcmd.Rq("02");
            return ToTestResult(response.StartsWith("01"));
        }

    }
}
