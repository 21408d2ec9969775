/*
 * Sends one fixed raw diagnostic command to the device over its QCDM interface, then starts an EFS
 * sync and polls its status. A nonzero command status or any exception makes the step Failed;
 * otherwise it passes.
 */
using Log = Moto.Log;
using QualcommCommands;
using Pritatro.NexTestEquipment.QualcommQIA;

namespace BriveDor
{
    public class QC_WRITE_NV_8374_ALLOW_PARTIAL_HOB_TO_0 : RfTest
    {
        /// <summary>
        /// Logs use the full type name, namespace included.
        /// </summary>
        protected string TAG { get { return this.GetType().FullName; } }

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int testStatus = 0;

            try
            {
                QualcommCommands.QualcommRawCommand qualcommRawCommand = new QualcommCommands.QualcommRawCommand();
                int timeoutForCommand = 10000;
                int timeout = 20000; 
                string commandString = "4B0B2400780200000E00B620010000002D727E";
                // As used here, 0 from Execute means success; any other value is logged and
                // returns Failed at once, skipping the EFS sync.
                testStatus = qualcommRawCommand.Execute(commandString, device.PortNumber, PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM, timeoutForCommand, timeout);

                if (testStatus != 0)
                {
                    string msg = string.Format("Raw FTM command failed, return status: {0}", testStatus);
                    Log.Error(TAG, msg);
                    return ZendaZa.StepResult.Failed;
                }

                string compareEqual = "";
                if (!string.IsNullOrEmpty(compareEqual))
                {
                    if (!(qualcommRawCommand.ResponseData.ToUpperInvariant().Equals(compareEqual.ToUpperInvariant())))
                    {
                        testStatus = -7739657;
                        string errString = string.Format("Response data does not match expected response: {0}", compareEqual);
                        Log.Error(TAG, errString);
                        return ZendaZa.StepResult.Failed;
                    }
                    else
                    {
                        Log.Error(TAG, string.Format("response matches expected string {0}", compareEqual));
                    }
                }

                //sync commands
                QualcommCommands.EfsSyncNoWait efsSyncCommand = new QualcommCommands.EfsSyncNoWait();
                // The sync is started without waiting; its SyncToken is then given to the status
                // command so the poll follows that sync.
                efsSyncCommand.Execute(devicePortNumber, deviceInterfaceType);

                QualcommCommands.EfsSyncGetStatus efsStatus = new QualcommCommands.EfsSyncGetStatus();
                efsStatus.SyncToken = efsSyncCommand.SyncToken;
                // Only an exception from the sync or poll changes the outcome here; it goes to the
                // catch, which sets -1.
                efsStatus.PollForSyncStatus(devicePortNumber, deviceInterfaceType, 5000, 5000, 15000);
            }
            catch (System.Exception Ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + Ex.Message + System.Environment.NewLine + Ex.StackTrace);
                testStatus = -1;
            }

            // testStatus is still 0 only when the command succeeded and no exception was raised.
            if (testStatus == 0)
            {
                return ZendaZa.StepResult.Passed;
            }
            else
            {
                return ZendaZa.StepResult.Failed;
            }
        }
    }
}
