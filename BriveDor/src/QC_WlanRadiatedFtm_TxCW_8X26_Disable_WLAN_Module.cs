/*
 * Switches the WLAN module off on the device with a stop command, retrying up to a configured
 * count. TestRun builds parameters with CommandOnOff set to Off and calls
 * WlanStartStopModuleQC_TEST. That call returns 0 on success or -1 after logging an exception. The
 * first 0 yields Passed and ends the loop; otherwise the last attempt's Failed is returned.
 */
using System;
using ZendaZa;
using testcommandsharp;
using testapplication;

namespace BriveDor
{
    public class QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Unknown is returned only if the loop never runs, that is, when the retry count is
            // zero or negative.
            StepResult result = StepResult.Unknown;

            int debug_retryTimes = GetDefault(device, "RetryTimes_On_Wlan_Failure", 1);
            // Example: with a count of 3, two failures followed by a success run i = 0, 1, 2 and
            // return Passed. Three failures return Failed.
            for (int i = 0; i < debug_retryTimes; i++)
            {
                // Get parameters
                try
                {
                    WlanStartStopModuleQCParameters wlanStartStopModuleQCParameters = new WlanStartStopModuleQCParameters();
                    wlanStartStopModuleQCParameters.CommandOnOff = OnOffState.Off;
                    wlanStartStopModuleQCParameters.MeasureCurrent = YesNoParameter.No;

                    if (WlanStartStopModuleQC_TEST(wlanStartStopModuleQCParameters) == 0)
                    {
                        result = StepResult.Passed;
                    }
                    else
                    {
                        result = StepResult.Failed;
                    }
                }

                catch (Exception ex)
                {
                    Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                    result = StepResult.Failed;
                }
                if (result == StepResult.Passed)
                {
                    break;
                }
                else
                {
                    // i + 2 is the number of the next attempt; after the first failure (i = 0) it
                    // logs 2.
                    Moto.Log.Debug(TAG, "Test failed, retry for " + (i + 2).ToString() + " times...");
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the start or stop command from CommandOnOff, builds it and executes it on the port
        /// and interface type held by the base class. Exceptions are caught and logged with their
        /// stack trace, so the caller sees only 0 or -1.
        /// </summary>
        public int WlanStartStopModuleQC_TEST(WlanStartStopModuleQCParameters parameters)
        {
            int retVal = 0;
            QualcommCommands.WlanStart wlanStartCmd = new QualcommCommands.WlanStart();
            QualcommCommands.WlanStop wlanStopCmd = new QualcommCommands.WlanStop();
            // The method name is found by reflection and used as the log source.
            String callingMethod = System.Reflection.MethodBase.GetCurrentMethod().Name;

            try
            {
                //Send command
                if (parameters.CommandOnOff == OnOffState.On)
                {
                    wlanStartCmd.Build();
                    wlanStartCmd.Execute(devicePortNumber, deviceInterfaceType);
                }
                else
                {
                    wlanStopCmd.Build();
                    wlanStopCmd.Execute(devicePortNumber, deviceInterfaceType);
                }
            }

            catch (Exception ex)
            {
                retVal = -1;
                Moto.Log.Error(callingMethod, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            return retVal;
        }
    }
}
