/*
 * Connects the positioner once per device model and resets it to position 0, then registers a
 * cleanup that resets it again. TestRun builds a KeysightPavePositioner into the shared
 * Testapplication_NSFT.Positioner and fills its init parameters from device defaults. When no COM
 * port is configured, it finds one through Windows device management. A marker key deposited in
 * the preserved global data bank makes later runs for the same model skip the whole setup.
 * ResetPositioner is the cleanup task and works on the same shared positioner.
 */
using System;
using System.Reflection;
using Pritatro.NexTestEquipment.Positioner;
using Pritatro.NexTestEquipment.Positioner.KeysightPavePositioner;
using ZendaZa;
using Log = Moto.Log;
using System.Collections.Generic;
using System.Management;

namespace BriveDor
{
    /// <summary>
    /// Passes when setup was already done for this model or when any attempt succeeds; fails when
    /// every attempt threw.
    /// </summary>
    public class POSITIONER_PRE_ACTIVITATION : RfTest
    {
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int retVal = 0;

            // One key per device model, e.g. "ModelX_UniqueKey_POSITIONER_PRE_ACTIVITATION", so
            // later units of the same model skip setup.
            string uniquekey = device.Model + "_" + "UniqueKey" + "_" + "POSITIONER_PRE_ACTIVITATION";
            if (testapplication.Testapplication.GlobalDataBankPreserved.ContainsKey(uniquekey))
            {
                Log.Debug(TAG, "Pre activitation is alrady done, skip.");
            }
            else
            {

                // Attempt count comes from "<TAG>_Maxretry", 1 if unset; with 0 or less the loop
                // never runs, retVal stays 0 and the step passes without setting anything up.
                int totalRetries = GetDefault<int>(device, TAG + "_" + "Maxretry", 1);
                for (int i = 0; i < totalRetries; ++i)
                {
                    // Cleared per attempt so a failure from an earlier attempt does not outlive a
                    // later success.
                    retVal = 0;
                    try
                    {
                        Log.Debug(TAG, "Start Positioner Pre activitation..");

                        Log.Debug(TAG, "Start create new instance of Positioner...");
                        // A fresh instance each attempt replaces whatever a failed attempt left in
                        // the shared field.
                        Testapplication_NSFT.Positioner = new KeysightPavePositioner();

                        Dictionary<string, string> LPPreActivationInitParameterPairs = new Dictionary<string, string>();
                        string ipAddress = GetDefaultString(device, "Positioner_ResoureName", "TCPIP0::localhost::hislip200::INSTR");
                        Log.Info(TAG, "Positioner Resoure Name:" + ipAddress);

                        LPPreActivationInitParameterPairs.Add("ResourceName", ipAddress);

                        // 0, the default, means no port is configured and triggers the
                        // device-manager search.
                        int positionerComPortNumber = GetDefault<int>(device, "Positioner_ComPort_Number", 0);
                        if (positionerComPortNumber == 0)
                        {
                            string positionerPartialComPortNameToBeSearched = GetDefaultString(device, "Positioner_PartialComPortName", "Silicon Labs CP210x USB to UART Bridge");
                            string positionerPartialManufacturerToBeSearched = GetDefaultString(device, "Positioner_ComPortManufacturer", "Silicon Labs");
                            positionerComPortNumber = GetPositionerComPortFromDeviceManager(positionerPartialComPortNameToBeSearched, positionerPartialManufacturerToBeSearched);
                        }

                        // The search returns 0 when nothing matches, and a configured negative
                        // number is rejected too; both end the attempt through the catch.
                        if (positionerComPortNumber <= 0)
                        {
                            string exceptionString = "Positioner Com Port invalid:" + positionerComPortNumber;
                            Log.Error(TAG, exceptionString);
                            throw new Exception(exceptionString);
                        }

                        Log.Info(TAG, "Positioner Com Port Number:" + positionerComPortNumber);
                        // The port number becomes a name such as "COM7".
                        LPPreActivationInitParameterPairs.Add("PositionerComPort", "COM" + positionerComPortNumber);


                        string defaultMovementTimeoutSec = GetDefaultString(device, "Positioner_Movement_Timeout_Sec", "60.0");
                        Log.Info(TAG, "Positioner Movement Timeout Sec:" + defaultMovementTimeoutSec);
                        LPPreActivationInitParameterPairs.Add("DefaultMovementTimeout", defaultMovementTimeoutSec);

                        // Receives the three collected parameters: ResourceName, PositionerComPort
                        // and DefaultMovementTimeout, the last in seconds as a string, "60.0" by
                        // default.
                        Testapplication_NSFT.Positioner.PreActivationInit(LPPreActivationInitParameterPairs, Testapplication_NSFT.LoggingHandler);

                        // The marker is deposited only after both init calls return, so a failed
                        // attempt leaves the model set up in full again on the next run.
                        Testapplication_NSFT.Positioner.PostActivationInit();//add this to reset to Position 0 in case batchmode abort in the middle

                        //here put in the globoal BigBankPreserved
                        testapplication.Testapplication.GlobalDataBankPreserved.Deposit(uniquekey, "");
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including the COM port check, marks this attempt failed
                        // and lets the loop try again.
                        Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                        retVal = -1;
                    }
                    if (retVal == 0)
                        break;
                }
            }

            // Registered on every run, including runs that skipped setup, so the positioner is
            // reset during cleanup.
            cleanupTasks["ResetPositioner"] = ResetPositioner;

            if (retVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        /// <summary>
        /// Returns the COM number of the first WMI plug-and-play entity whose Name contains
        /// partialPortName and whose Manufacturer contains manufacturer, both compared
        /// case-insensitively; returns 0 when none match.
        /// </summary>
        private int GetPositionerComPortFromDeviceManager(string partialPortName, string manufacturer)
        {
            int retVal = 0;
            ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity where Name LIKE  '%COM%'");
            ManagementObjectCollection pnpCollection = mgmtObjSearcher.Get();

            foreach (ManagementObject mgmtObj in pnpCollection)
            {
                // Print out all properties of this element
                foreach (PropertyData data in mgmtObj.Properties)
                {
                    // Logs every property of each candidate entity, whether it matches or not.
                    Log.Info(MethodBase.GetCurrentMethod().Name, data.Name + ":" + data.Value);
                }

                if (mgmtObj.Properties["Name"].Value.ToString().ToUpper().Contains(partialPortName.ToUpper()) && mgmtObj.Properties["Manufacturer"].Value.ToString().ToUpper().Contains(manufacturer.ToUpper()))
                {
                    string originalNameProperty = mgmtObj.Properties["Name"].Value.ToString();
                    // Takes the text between the first '(' and the first ')' and drops its first
                    // three characters: "... UART Bridge (COM7)" gives "COM7", then "7", then 7.
                    retVal = Convert.ToInt32(originalNameProperty.Substring(originalNameProperty.IndexOf('(') + 1, originalNameProperty.IndexOf(')') - originalNameProperty.IndexOf('(') - 1).Substring(3).Trim());
                    Log.Info(MethodBase.GetCurrentMethod().Name, "COM Port to be used:" + retVal);
                    break;
                }

            }

            return retVal;
        }

        /// <summary>
        /// Static cleanup callback; logs a warning instead of throwing when no positioner was ever
        /// created.
        /// </summary>
        private static void ResetPositioner(ICache cache)
        {
            if (Testapplication_NSFT.Positioner != null)
            {
                Testapplication_NSFT.Positioner.PostActivationInit();//add this to reset to Position 0
            }
            else
            {
                Log.Warning(MethodBase.GetCurrentMethod().Name, "Positioner is null, can't run cleanup task ResetPositioner.");
            }
        }
    }
}
