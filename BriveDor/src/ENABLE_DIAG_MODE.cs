/*
 * Sends one opcode-addressed test command with fixed send data over USB, through the test
 * application's sendTestCommand_TEST call, and turns the integer status into a step result. Only a
 * status of 0 passes, matching the 0-to-0 overall status spec. Any exception is logged with its
 * stack trace and forced to -1, so it fails the step instead of propagating.
 */
using ZendaZa;
using PnPDeviceManagement;
using System;
using System.Threading;
using System.Diagnostics;
using testcommandsharp;
using testapplication;

#pragma warning disable 420,1591

namespace BriveDor
{
    public class ENABLE_DIAG_MODE : RfTest
    {
        protected string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            int status = 0;
            
            try
            {
                sendTestCommandParameters commandParameters = new sendTestCommandParameters();
                commandParameters.Command = "0109";
                commandParameters.CommandNameType = TestCommandNameVariableType.OpCode;
                commandParameters.SendData = "02";
                commandParameters.ResponseData = "";
                commandParameters.Timeout = -1;
                TestSpec commandSpec = new TestSpec();
                commandSpec.AddLimits(0, 0);
                commandParameters.OverallStatusSpec = commandSpec;
                commandParameters.TestName = TAG;
                // Ties the command to the port reported by the device passed in, rather than to
                // any fixed port.
                commandParameters.UsbPortNumber = device.PortNumber;
                commandParameters.InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB;

                // Whatever the call returns is judged below; the catch only runs if it throws.
                status = Testapplication_NSFT.sendTestCommand_TEST(commandParameters);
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
