/*
 * Runs one pass/fail power-up check on a device and turns its integer result into a step result.
 * The device setting Use_Pritatro_Usb_Network_Port_Communication defaults to Yes, which runs a
 * checkpoint query over a vendor-specific bulk interface. No instead runs an ASCII serial exchange
 * that sends SAT and matches the reply against a pattern. Only a return of 0 passes, and anything
 * else fails, including the -1 set when an exception is caught.
 */
using System;
using System.Diagnostics;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using Moto;
using PnPDeviceManagement;
using testcommandsharp;
using testapplication;

namespace BriveDor
{
    public class Sam_Rad_Check_Full_PowerUp_Test : RfTest
    {
        /// <summary>
        /// Resolves to the runtime type's full name, so a subclass logs under its own name rather
        /// than this one.
        /// </summary>
        protected string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        // Do test
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Starts at -1 so that an exception thrown before either check returns still ends in
            // Failed.
            int ret = -1;
            // UnitTrackId is a static member, so this sets the serial number for the whole
            // application, not just this step.
            Testapplication.UnitTrackId = device.SerialNumber;

            // The instance gets the cal table, the device and this test, and its per-item result
            // dictionary is emptied; the two checks below are called as static methods on the
            // class, not on this instance.
            Testapplication_NSFT nsft = new Testapplication_NSFT();

            nsft.SetCalTable(rfCalTable);

            nsft.SetDevice(device);

            nsft.SetRfTest(this);

            nsft.ClearTestItem_TestResult_Dictionary();


            try
            {
                // Enum.Parse throws if the stored string names no YesNoParameter member; the catch
                // below turns that into a failed step.
                YesNoParameter bUSBNET = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", YesNoParameter.Yes.ToString()));

                if (bUSBNET == YesNoParameter.No)
                {
                    DutDataTransportCheckVariableResponsesParameters parameters = new DutDataTransportCheckVariableResponsesParameters();

                    parameters.UseMotoUsbNetPortToCommunicateWithPhone = bUSBNET;

                    parameters.DeviceAssignedUsbPortNumber = device.PortNumber;

                    parameters.TestName = TAG;

                    //status response
                    TestSpec spec = new TestSpec();
                    // Status limits of 0 to 0 accept only a status of exactly zero.
                    spec.AddLimits(0, 0);
                    parameters.StatusSpec = spec;

                    TestSpec[] outDataResult = new TestSpec[1];
                    TestSpec out1 = new TestSpec();
                    out1.AddLimits(1, 0);
                    outDataResult[0] = out1;
                    parameters.outDataResult = outDataResult;

                    parameters.InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL_PORT;
                    parameters.DataFormat = DataFormatType.ASCII;

                    //input data part
                    parameters.DelayBetweenWriteAndRead = 200;
                    parameters.inDataType = new GeneralDataType[] { GeneralDataType.HexVar };
                    parameters.inExpectedStr = new string[] { "OK<<REGEX@@1@@\\r\\n\\r\\n(\\S+)\\r\\n>>" };
                    parameters.inLengthResp = new int[] { -1 };
                    parameters.inOffsetResp = new int[1];
                    parameters.ReceiveStopByte = 0;
                    parameters.SendDataStreams = "SAT";
                    // The send stop byte is 0x0d, the ASCII carriage return, while the receive
                    // stop byte is 0.
                    parameters.SendStopByte = 0x0d;
                    parameters.Timeout = 5000;

                    ret = Testapplication_NSFT.DutDataTransportCheckVariableResponses_TEST(parameters);
                }
                else
                {
                    // USB-network branch: no data stream is sent here, only a checkpoint query
                    // configured with 500 between queries and 120000 as the query ceiling,
                    // addressed to the device's assigned USB port.
                    powerUpCheckpointQueryParameters parameters = new powerUpCheckpointQueryParameters
                    {
                        DelayBetweenQueries = 500,
                        MaximumTimeToQuerry = 120000,
                        InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.VENDOR_SPECIFIC_BULK,
                        DeviceAssignedUsbPortNumber = device.PortNumber,
                        TestName = TAG
                    };


                    TestSpec spec = new TestSpec();
                    spec.AddLimits(0, 0);
                    parameters.StatusSpec = spec;


                    ret = Testapplication_NSFT.powerUpCheckpointQuery_TEST(parameters);
                }

            }
            catch (Exception ex)
            {
                // The message and stack trace are logged under TAG and the exception is not
                // rethrown, so the step reports Failed instead of aborting.
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                ret = -1;
            }

            // A positive or negative nonzero result is treated the same as the -1 from an
            // exception.
            if (ret == 0)//success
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
