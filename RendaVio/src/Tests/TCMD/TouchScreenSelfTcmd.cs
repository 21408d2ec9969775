namespace RendaVio.Tests.TCMD {

    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A touch screen self tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class TouchScreenSelfTcmd : TcmdTest {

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
            /* Start the Touch Screen Self Test */
            /*--------------------------------------------------------------------------------------------*/
            tcmd.TouchScreen("060001");

            // Once the self test is started, the finally always sends "060000" to stop it, on a
            // pass, a fail or an exception.
            try {
                /*--------------------------------------------------------------------------------------------*/
                /* Check the Audible Chirp test results */
                /*--------------------------------------------------------------------------------------------*/
                /* Get Touch Screen Self Test Audible Chirp Results */
                /*--------------------------------------------------------------------------------------------*/
                var response = tcmd.TouchScreen("060002");

                /* Check for a Response of 0 (Pass) */
                if (response != "00") {
                    // If the chirp result is not "00", the step fails before the coil result is
                    // read.
                    return ZendaZa.StepResult.Failed;
                }

                /*--------------------------------------------------------------------------------------------*/
                /* Check the Coil test results */
                /*--------------------------------------------------------------------------------------------*/
                /* Get Touch Screen Self Test Coil Results */
                /*--------------------------------------------------------------------------------------------*/
                response = tcmd.TouchScreen("060003");

                /* Check for a Response of 0 (Pass) */
                if (response != "00") {
                    // Any coil result other than exactly "00" fails the step.
                    return ZendaZa.StepResult.Failed;
                }

                // The step passes only when both the chirp and the coil results are "00".
                return ZendaZa.StepResult.Passed;
            } finally {
                /*--------------------------------------------------------------------------------------------*/
                /* Stop the Touch Screen Self Test */
                /*--------------------------------------------------------------------------------------------*/
                tcmd.TouchScreen("060000");
            }

        }

    }
}
