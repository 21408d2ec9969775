/*
 * Runs a Bluetooth set-up step that only starts the FTM daemon on the device, using the
 * start-without-DSP action. TestRun sets every Perform flag in a fresh
 * bluetoothCommonInitParameters to No except the daemon-enable one and passes it to
 * bluetoothCommonInit_TEST. That method checks each flag in a fixed order and builds and executes
 * the matching command over RfTest's port and interface type. It logs any exception and reports
 * Failed. The routine duplicates the one in Bluetooth_Disable_Ftm_Daemon, so both copies must be
 * edited together.
 */
using System;
using System.Diagnostics;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;

namespace BriveDor
{
    public class Bluetooth_Enable_Ftm_Daemon : RfTest
    {
        /// <summary>
        /// Uses the runtime type's full name, so a subclass logs under its own name.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Only the FTM start command is sent here. FirmwareType matters only when
        /// PerformFwDownload is Yes, and it is No on this path.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            bluetoothCommonInitParameters bluetoothCommonInitParameters = new bluetoothCommonInitParameters();
            // Set up parameters to test bluetooth Test FW Enable stepname
            bluetoothCommonInitParameters.FirmwareType = BluetoothFirmwareType.Test;
            bluetoothCommonInitParameters.PerformBluetoothTurnOff = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformFtmDaemonDisable = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformFtmDaemonEnable = YesNoParameter.Yes;
            bluetoothCommonInitParameters.PerformFwDownload = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformHciReset = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformHciTestModeEnable = YesNoParameter.No;

            return bluetoothCommonInit_TEST(bluetoothCommonInitParameters);
        }

        /// <summary>
        /// Order of commands is fixed: firmware download, HCI reset, test-mode enable, FTM start,
        /// FTM stop, power off. The single BT object is reconfigured and rebuilt before each BT
        /// command, while each FTM action gets a new TCMD_FTM.
        /// </summary>
        public StepResult bluetoothCommonInit_TEST(bluetoothCommonInitParameters parameters)
        {
            // Initialize step result of this function
            StepResult retVal = StepResult.Passed;

            // Create tcl command
            testcommandsharp.BT tcmd = new testcommandsharp.BT();

            Log.Info(TAG, "Start bluetoothCommonInit_TEST...");


            // The first failing Build or Execute stops the sequence; the remaining flags are not
            // acted on.
            try
            {
                if (parameters.PerformFwDownload == YesNoParameter.Yes)
                {
                    if (parameters.FirmwareType == BluetoothFirmwareType.Test)
                    {
                        tcmd.BTAction = testcommandsharp.BT.Action.Fwdl_TestFw;
                    }
                    else if (parameters.FirmwareType == BluetoothFirmwareType.Normal)
                    {
                        tcmd.BTAction = testcommandsharp.BT.Action.Fwdl_OperationalFw;
                    }

                    tcmd.Build();
                    tcmd.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);
                }

                if (parameters.PerformHciReset == YesNoParameter.Yes)
                {
                    // Send Reset command
                    tcmd.BTAction = testcommandsharp.BT.Action.Hci;
                    tcmd.HCISendString = "01030C"; // HCI Reset = 0x03 0x0C
                    tcmd.Build();
                    tcmd.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);
                }

                // Init_Test is executed before the HCI string is sent, both through the same BT
                // object.
                if (parameters.PerformHciTestModeEnable == YesNoParameter.Yes)
                {
                    // Send Inquiry Scan/Test Mode command
                    tcmd.BTAction = testcommandsharp.BT.Action.Init_Test;
                    tcmd.Build();
                    tcmd.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);

                    // Send Test Mode Enable command
                    tcmd.BTAction = testcommandsharp.BT.Action.Hci;
                    tcmd.HCISendString = "01031800"; // Enable DUT = 0x03 0x18
                    tcmd.Build();
                    tcmd.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);
                }

                // A new TCMD_FTM is created for this command; it does not share state with the BT
                // object used above.
                if (parameters.PerformFtmDaemonEnable == YesNoParameter.Yes)
                {
                    // Send start AT FTM daemon command
                    testcommandsharp.TCMD_FTM tcmd_FTM = new testcommandsharp.TCMD_FTM();
                    tcmd_FTM.Action = testcommandsharp.TCMD_FTM.ActionType.StartNoDsp;

                    tcmd_FTM.Build();
                    tcmd_FTM.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);
                }

                if (parameters.PerformFtmDaemonDisable == YesNoParameter.Yes)
                {
                    // Send stop AT FTM daemon command for Qualcomm.  An extra step would be needed if using GFH.
                    testcommandsharp.TCMD_FTM tcmd_FTM = new testcommandsharp.TCMD_FTM();
                    tcmd_FTM.Action = testcommandsharp.TCMD_FTM.ActionType.Stop;

                    tcmd_FTM.Build();
                    tcmd_FTM.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);                    
                }

                if (parameters.PerformBluetoothTurnOff == YesNoParameter.Yes)
                {
                    // Send bluetooth off command
                    tcmd.BTAction = testcommandsharp.BT.Action.Power_Off;
                    tcmd.Build();
                    tcmd.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);
                }

                // Evaluated after all commands, so it only has an effect when every flag is No and
                // nothing was sent. The exception is caught just below and becomes Failed.
                if (parameters.IsNoActionBeingPerformed)
                {
                    throw new TestApplicationException(TestAppErrorCode.TestParameterIsInvalid,
                        "No action is being performed because all Perform_<x> parameters are set to No.  Make sure at least one Perform_<x> parameter is set to Yes.", TraceEventType.Critical);
                }


            }
            catch (System.Exception ex)
            {
                // The invalid-parameter case and device command errors both end here and yield the
                // same Failed result.
                retVal = StepResult.Failed;
                Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            Log.Info(TAG, "End bluetoothCommonInit_TEST");
            return retVal;
        }
    }
}
