namespace RendaVio.Tests.TCMD {
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A reset refurbish date and state to factory tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class ResetRefurbishDateAndStateToFactoryTcmd : TcmdTest {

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

            // set attribute? #38= 0005 0000 01
            tcmd.Stelem("275E000A0000000100");

            // set time stamp #383 back to 0 (0000000000000000) factory state
            tcmd.Stelem("275E0009000000080000000000000000");

            // Pass is returned without checking whether either write took effect.
            return ZendaZa.StepResult.Passed;
        }

    }

}
