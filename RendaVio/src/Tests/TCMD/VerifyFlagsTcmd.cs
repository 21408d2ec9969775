namespace RendaVio.Tests.TCMD {

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A verify flags tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class VerifyFlagsTcmd : TcmdTest {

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
            // NOTE:  Ignoring all flags other than "Programmed"

            var flags = tcmd.ReadFlags();

            // Checks verify bit and ignores test bit
            const int boardProgrammedMask = 0x1;

            // If bit 0 of the flags is set, the result comes from the PROGRAMMEDBOARDSTATUS limits
            // with the value 1.0; if it is clear, the step always passes, and all other bits are
            // ignored.
            if( ((int)flags & boardProgrammedMask) == boardProgrammedMask)
                return CheckLimits(device, "PROGRAMMEDBOARDSTATUS", 1.0, 0.0, 0.0);
            else
                return ZendaZa.StepResult.Passed;
        }
    }
}
