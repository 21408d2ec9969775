/*
 * Runs the WLAN firmware download as an RF test step and turns its outcome into a step result.
 * Each of the two attempts calls the download once; a null or empty status passes, and an
 * exception is logged before the next attempt. A model setting can then turn a failure into
 * Skipped.
 */
using System;
using ZendaZa;
using Moto;
using BriveDor;


namespace BriveDor
{
    public class WlanDownloadFirmwareRf_2 : RfTest
    {

        /// <summary>
        /// The runtime type's full name, so a subclass logs under its own name.
        /// </summary>
        private string TAG
        {
            get
            {

                string methodName;
                methodName = this.GetType().FullName;
                return (methodName);

            }
        }

        #region Overrides of RfTest

        /// <summary>
        /// Same as WlanDownloadFirmwareRf but limited to two attempts.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Stays Failed when both attempts return a status with data without throwing.
            StepResult stepResult = StepResult.Failed;
            string download_status = null;

            for (int i = 0; i < 2; i++ )
            {
                try
                {
                    download_status = blan.WLAN_Download_Firmware();
                    // A null status logs as "Download status: " with nothing after it, since C#
                    // concatenation treats null as empty.
                    Log.Debug(TAG, "Download status: " + download_status);
                    if (String.IsNullOrEmpty(download_status))
                    {
                        stepResult = StepResult.Passed;
                        // Leaving here means a first-try success makes no second download call.
                        break;
                    }
                }

                catch (Exception e)
                {
                    Log.Debug(TAG, " Exception found during WlanDownloadFirmwareRf " + e.Message);
                    stepResult = StepResult.Failed;
                }
            }

         

            if (stepResult != StepResult.Passed)
            {
                // Any non-pass becomes Skip only when the model setting is "Yes" in any case.
                string skipWlanFwDlFailureFromModelInfo = GetDefaultString(device, "Skip_WlanFwDlFailure_Yes_No", "No");
                // For example "yes" or "YES" skips, while "Y" or "true" keeps the failure.
                if (String.Equals(skipWlanFwDlFailureFromModelInfo, "Yes", StringComparison.CurrentCultureIgnoreCase))
                {
                    Log.Debug(TAG,
                              "Step Result is" + stepResult + ",but ModelInfo file set " +
                              "Skip_WlanFwDlFailure_Yes_No=" +
                              skipWlanFwDlFailureFromModelInfo + ",so skip failure for this test.");
                    stepResult = StepResult.Skipped;
                }
            }
            // Exceptions from the download call never reach the caller, because each attempt
            // catches its own.
            return stepResult;
        }

        #endregion
    }
}
