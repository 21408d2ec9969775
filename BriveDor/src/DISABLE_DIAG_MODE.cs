/*
 * Builds an ADB enable/disable request and passes it to the test application's
 * AdbEnableDisable_TEST call. The integer status it returns becomes a step result, and only 0
 * passes, which matches the 0-to-0 status spec. Any exception is logged with its stack trace and
 * turned into -1, so the step fails instead of throwing.
 */
using ZendaZa;
using PnPDeviceManagement;
using System;
using System.Diagnostics;
using testcommandsharp;
using testapplication;

#pragma warning disable 420,1591

namespace BriveDor
{
    public class DISABLE_DIAG_MODE : RfTest
    {
        /// <summary>
        /// Full type name, used both as the log tag and as the test name sent with the request.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int status = 0;

            try
            {
                AdbEnableDisableParameters commandParameters = new AdbEnableDisableParameters();
                commandParameters.AdbState = CRTL_ADB.Data.Enable;
                TestSpec commandSpec = new TestSpec();
                commandSpec.AddLimits(0, 0);
                commandParameters.StatusSpec = commandSpec;
                commandParameters.TestName = TAG;
                status = Testapplication_NSFT.AdbEnableDisable_TEST(commandParameters);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                status = -1;
            }

            if (status == 0)
            {
                return StepResult.Passed;
            }
            else
            {
                return StepResult.Failed;
            }
        }
    }

}
#pragma warning restore
