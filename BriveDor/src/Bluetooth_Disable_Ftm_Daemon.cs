/*
 * Runs a Bluetooth set-up step that only stops the FTM daemon on the device. TestRun fills a
 * bluetoothCommonInitParameters with every Perform flag set to No except the daemon-disable one,
 * then hands it to bluetoothCommonInit_TEST. That method walks the flags in a fixed order and
 * builds and sends one command per enabled flag. It sends them over the port and interface type
 * read from RfTest, and turns any exception into a Failed result. The same routine is repeated in
 * Bluetooth_Enable_Ftm_Daemon, so a change to one copy does not reach the other.
 */
using System;
using System.Diagnostics;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;

namespace BriveDor
{
    public class Bluetooth_Disable_Ftm_Daemon : RfTest
    {
        /// <summary>
        /// Resolves to the runtime type's full name, so log lines from this step or any subclass
        /// are tagged with the concrete class.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        /// <summary>
        /// Only the FTM stop command is sent on this path. FirmwareType is read only when
        /// PerformFwDownload is Yes, which it is not here.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {

            bluetoothCommonInitParameters bluetoothCommonInitParameters = new bluetoothCommonInitParameters();
            // Set up parameters to test bluetooth Test FW Disable stepname
            bluetoothCommonInitParameters.FirmwareType = BluetoothFirmwareType.Test;
            bluetoothCommonInitParameters.PerformBluetoothTurnOff = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformFtmDaemonDisable = YesNoParameter.Yes;
            bluetoothCommonInitParameters.PerformFtmDaemonEnable = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformFwDownload = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformHciReset = YesNoParameter.No;
            bluetoothCommonInitParameters.PerformHciTestModeEnable = YesNoParameter.No;

            return bluetoothCommonInit_TEST(bluetoothCommonInitParameters);

        }
        /// <summary>
        /// Steps run in a fixed order: firmware download, HCI reset, test-mode enable, FTM daemon
        /// start, FTM daemon stop, Bluetooth power off. One BT object is reused for the BT actions,
        /// each followed by Build then Execute, while each FTM step builds its own TCMD_FTM object.
        /// </summary>
        public StepResult bluetoothCommonInit_TEST(bluetoothCommonInitParameters parameters)
        {
            // Initialize step result of this function
            StepResult retVal = StepResult.Passed;

            // Create tcl command
            testcommandsharp.BT tcmd = new testcommandsharp.BT();

            Log.Info(TAG, "Start bluetoothCommonInit_TEST...");


            // An exception from any Build or Execute skips all later steps; the catch below logs
            // it and returns Failed instead of rethrowing.
            try
            {
                if(parameters.PerformFwDownload == YesNoParameter.Yes)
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

                if(parameters.PerformHciReset == YesNoParameter.Yes)
                {
                    // Send Reset command
                    tcmd.BTAction = testcommandsharp.BT.Action.Hci;
                    tcmd.HCISendString = "01030C"; // HCI Reset = 0x03 0x0C
                    tcmd.Build();
                    tcmd.Execute(RfTest.devicePortNumber, RfTest.deviceInterfaceType);                                
                }

                // Two commands go out in sequence on the same object: Init_Test first, then the
                // HCI enable string.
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

                // Checked only after every branch. With all flags No nothing has been sent, and
                // this throw lands in the catch below, giving Failed.
                if(parameters.IsNoActionBeingPerformed)
                {
                    throw new TestApplicationException(TestAppErrorCode.TestParameterIsInvalid,
                        "No action is being performed because all Perform_<x> parameters are set to No.  Make sure at least one Perform_<x> parameter is set to Yes.", TraceEventType.Critical);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception, including the invalid-parameter one thrown above, ends as Failed;
                // no error reaches the caller.
                retVal = StepResult.Failed;
                Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
            }

            Log.Info(TAG, "End bluetoothCommonInit_TEST");
            return retVal;
        }
    }
}
