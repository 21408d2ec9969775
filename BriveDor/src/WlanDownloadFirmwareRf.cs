/*
 * Downloads WLAN firmware to the device, retrying a fixed number of times, and maps the outcome to
 * a step result. The model configuration can turn a failed download into Skipped.
 */
using System;
using ZendaZa;
using Moto;
using BriveDor;

namespace BriveDor
{
    public class WlanDownloadFirmwareRf : RfTest
    {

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
        /// Tries the firmware download up to three times; a null or empty status (a reply with no
        /// data) means success and stops the loop.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Stays Failed if every attempt returns a status with data without throwing.
            StepResult stepResult = StepResult.Failed;
            string download_status = null;

            for(int i = 0; i < 3; i++) 
            {
                try
                {                                    
                    // An exception uses up one attempt; the loop moves on to the next try instead
                    // of ending the step.
                    download_status = blan.WLAN_Download_Firmware();
                    Log.Debug(TAG, "Download status: "+ download_status);
                    if(String.IsNullOrEmpty(download_status))
                    {
                        stepResult = StepResult.Passed;
                        break;
                    }
                }

                catch (Exception e)
                {
                    Log.Debug(TAG, " Exception found during WlanDownloadFirmwareRf " + e.Message);
                    stepResult = StepResult.Failed;
                }
            }

            // Reached with Failed after three non-empty statuses, three exceptions, or any mix of
            // the two.
            if (stepResult != StepResult.Passed)
            {
                // The Skip_WlanFwDlFailure_Yes_No setting is read with No as the default. Only a
                // value equal to Yes, ignoring case under the current culture, turns the failure
                // into Skipped.
                string skipWlanFwDlFailureFromModelInfo = GetDefaultString(device, "Skip_WlanFwDlFailure_Yes_No", "No");
                if (String.Equals(skipWlanFwDlFailureFromModelInfo, "Yes", StringComparison.CurrentCultureIgnoreCase))
                {
                    Log.Debug(TAG,
                              "Step Result is" + stepResult + ",but ModelInfo file set " +
                              "Skip_WlanFwDlFailure_Yes_No=" +
                              skipWlanFwDlFailureFromModelInfo + ",so skip failure.");
                    stepResult = StepResult.Skipped;
                }
            }
            return stepResult;
        }

        #endregion

    }
}
