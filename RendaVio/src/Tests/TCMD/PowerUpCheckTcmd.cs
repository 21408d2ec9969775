namespace RendaVio.Tests.TCMD {

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A power up check tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class PowerUpCheckTcmd : TcmdTest {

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

            // Wait for PowerUp flag being set
            var prompt = Moto.Locale.Xlate("Click FAIL if test does not continue");
            // CheckPowerUp is polled until it returns true or the operator clicks FAIL, so a
            // device that never sets the flag relies on the operator to end the step.
            var result = citUser.WaitFail(prompt, PromptTitle, CheckPowerUp);

            // The dialog result is turned into the step result.
            return ToTestResult(result);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Query if 'power up' is check power up. </summary>
        /// <returns>   True if check power up, false if not. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected bool CheckPowerUp() {
            // Only an exact reply of "01" means the flag is set; any other reply, including an
            // empty one, means not yet.
            return tcmd.Send("009A", "00") == "01";
        }
    }
}
