namespace RendaVio.Tests.TCMD {

    using System;
    using global::Moto;

    ///-------------------------------------------------------------------------------------------------
    /// <summary>   A NFC firmware download tcmd. </summary>
    /// <seealso cref="TcmdTest"/>
    ///-------------------------------------------------------------------------------------------------
    public class NfcFirmwareDownloadTcmd : TcmdTest {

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

            // Start Download
            tcmd.Nfc("06");
            // Wait for command to process
            Thread.Wait(TimeSpan.FromSeconds(5)); // wait at least 5 secs

            // The 5 second pause above is separate, so the step can take about 65 seconds in
            // total; ValidateDownload waits 0.5 seconds after each failed poll.
            bool result = Thread.Wait(TimeSpan.FromSeconds(60), () => ValidateDownload(device));
            return ToTestResult(result);
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Validates the download. </summary>
        /// <param name="device">   The device. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------------------------------------
        private bool ValidateDownload(ZendaZa.IDevice device) {
            // Exceptions are swallowed here so a link that is busy during the download does not
            // end the polling.
            try {
                var response = tcmd.Nfc("05");
                // Any reply starting with "00" counts as a finished download.
                if (response.StartsWith("00"))
                    return true;
            } catch (Exception) {
                /* Ignore exception.  Will try again after delay */
            }
            
            // The pause after a failed poll sets the retry rate within the 60 second limit.
            Thread.Wait(TimeSpan.FromMilliseconds(500));

            return false;
        }
    }
}
