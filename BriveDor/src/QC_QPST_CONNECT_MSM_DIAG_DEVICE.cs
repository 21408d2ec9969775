/*
 * Connects to the phone's diagnostic interface through QPST using fixed delays and configurable
 * disconnect and restart flags. After the attempt, it registers a cleanup action that later
 * disconnects BLAN and closes the QPST client. The connect result 0 means pass and anything else
 * means fail.
 */
using System;
using ZendaZa;
using System.Reflection;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    public class QC_QPST_CONNECT_MSM_DIAG_DEVICE : RfTest
    {
        protected string TAG
        {
            get
            {
                // FullName includes the namespace, and this string is also passed as the test
                // name.
                return this.GetType().FullName;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int aProductResult = 0;

            try
            {
                QualcommQpstConnectDiagParameters tParams = new QualcommQpstConnectDiagParameters();
                // These delays are in seconds, per the parameter descriptions, and match their
                // declared defaults of 1, 5 and 3.
                tParams.DelayAfterDisconnect = 1;
                tParams.DelayAfterStartingQPST = 5;
                tParams.DelayAfterStoppingQPST = 3;
                tParams.DisconnectIfConnected = this.GetDefault(device, "Disconnect_If_Connected_true_false", false);
                bool RestartQpstEveryTime = this.GetDefault(device, "Restart_Qpst_Every_Time_true_false", false);
                tParams.RestartQPST = RestartQpstEveryTime;
                tParams.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.DM_QC_DIAG_0_ON_MSM2_INTERFACE;

                TestSpec tStatusSpec = new TestSpec();
                tStatusSpec.AddLimits(0, 0);
                tParams.StatusSpec = tStatusSpec;
                tParams.TestName = TAG;

                aProductResult = Testapplication_NSFT.QualcommQpstConnectDiag_TEST(tParams);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + System.Environment.NewLine + ex.StackTrace);
                aProductResult = -1;
            }

            // The cleanup is registered under a fixed key whatever the connect result, including
            // after an exception.
            cleanupTasks["QC_QPST_DISCONNECT_BLAN_DEVICE"] = new Action<ICache>(QpstDisconnectBlan);

            if (aProductResult == 0)
            { return StepResult.Passed; }
            else
            { return StepResult.Failed; }
        }
        /// <summary>
        /// Always asks for the QPST client to be closed. It ignores the test's return value and
        /// only logs exceptions, so cleanup never throws.
        /// </summary>
        private static void QpstDisconnectBlan(ICache cache)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                QualcommQpstDisconnectBlanParameters tParams = new QualcommQpstDisconnectBlanParameters();
                tParams.CloseQpstClientOnExit = true;
                TestSpec tStatusSpec = new TestSpec();
                tStatusSpec.AddLimits(0, 0);
                tParams.StatusSpec = tStatusSpec;
                tParams.TestName = methodName;
                Testapplication_NSFT.QualcommQpstDisconnectBlan_TEST(tParams);
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(methodName, " Exception found " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
