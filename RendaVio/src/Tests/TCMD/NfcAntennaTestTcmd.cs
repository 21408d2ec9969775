namespace RendaVio.Tests.TCMD {

    using System;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A NFC antenna SWP line autonomous tcmd. </summary>
    /// <seealso cref="NfcAntennaSwpLineTestTcmd"/>
    ///-------------------------------------------------------------------------------------------------
    public class NfcAntennaSwpLineAutoTcmd : NfcAntennaSwpLineTestTcmd {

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
            // A single check with no operator prompt: the step passes only if the SIM reads as
            // inserted right now.
            return ToTestResult(CheckInserted(device));
        }
    }

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A NFC antenna SWP line tcmd. </summary>
    /// <remarks>
    /// The NFC antenna tests only apply to models that have an NFC antenna embedded into
    /// the battery. The approach used here to check that the battery has an antenna is to
    /// check the presence of a SIM card. If a SIM card is present, then the battery must
    /// have one as that is the only place the SIM card could be. The SIM card is still
    /// required to perform the test, but operators are only supposed to insert a NFC
    /// supported SIM card if they are testing a battery with an antenna.
    /// </remarks>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class NfcAntennaSwpLineTestTcmd : TcmdTest {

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
            // The operator prompts are translated; the "\n" joins them into two lines.
            string message = Locale.Xlate("Insert a NFC supported SIM card.");
            message += "\n" + Locale.Xlate("Click FAIL if test does not continue");

            // Wait for SIM card to be inserted within a couple seconds
            TimeSpan interval = TimeSpan.FromSeconds(1);
            // CheckInserted is polled every second until it is true or the operator clicks FAIL.
            var insertResult = citUser.WaitFail(message, PromptTitle, () => CheckInserted(device), interval);
            // If the insert phase does not pass, the removal phase is skipped and that result is
            // returned.
            if (insertResult != ZendaZa.DialogResult.Pass)
                return ToTestResult(insertResult);

            // Wait for SIM card to be removed within a couple seconds
            message = Locale.Xlate("Remove the NFC supported SIM card.");
            // The removal phase requires a real transition, because the SIM must first read as
            // inserted and then as removed.
            message += "\n" + Locale.Xlate("Click FAIL if test does not continue");
            // The image is shown before the removal prompt so the operator sees it while waiting.
            ShowTestInstructionImage(2);
            // This polls until the self test reads "removed"; a reading of "unknown" keeps it
            // waiting.
            var removeResult = citUser.WaitFail(message, PromptTitle, () => CheckRemoved(device), interval);

            // The removal result becomes the step result.
            return ToTestResult(removeResult);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Query if 'device' is check inserted. </summary>
        /// <param name="device">   The device. </param>
        /// <returns>   True if check inserted, false if not. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected bool CheckInserted(ZendaZa.IDevice device) {
            // "unknown" from SelfTest counts as not inserted.
            return SelfTest(device) == "inserted";
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Query if 'device' is check removed. </summary>
        /// <param name="device">   The device. </param>
        /// <returns>   True if check removed, false if not. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected bool CheckRemoved(ZendaZa.IDevice device) {
            // "unknown" also counts as not removed, so a link error keeps the wait going and does
            // not end it.
            return SelfTest(device) == "removed";
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Self test. </summary>
        /// <param name="device">   The device. </param>
        /// <returns>   A string. </returns>
        ///-------------------------------------------------------------------------------------------------
        protected string SelfTest(ZendaZa.IDevice device) {
            // Every poll reconfigures the NFC part before it runs the self-test command.
            string result = String.Empty;
            // Exceptions are logged and turned into "unknown", so a failing link does not end the
            // wait loop.
            try {
                // configure the device for testing
                tcmd.Nfc("0002");
                // The same two setup commands are sent in order, as in the other NFC steps.
                tcmd.Nfc("01");
                // A reply starting with "00" means inserted and one starting with "01" means
                // removed, per the comment below.
                result = tcmd.Nfc("0201");
            } catch (Exception ex) {
                Log.Debug(TAG, "Error during SelfTest: " + ex.Message);
                Log.Verbose(TAG, ex.ToString());
                // "unknown" lets the polling caller try again.
                return "unknown";
            }

            // SELF_TEST_CMD(0x0201) parsing return values
            // 00 indicates SIM card present and SWP pulled down
            // 01 indicates SIM card removed and SWP pulled up through R618
            if (result.StartsWith("00"))
                return "inserted";
            else if (result.StartsWith("01"))
                return "removed";
            // Any other prefix, including an empty reply, is neither inserted nor removed.
            return "unknown";
        }
    }
}
