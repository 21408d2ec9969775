/*
 * Initialises the Samsung RF object through the static SamsungRfObjectInit_TEST call and maps its
 * return code to a step result, with 0 meaning Passed. The parameters point it at
 * port_loss_config.txt in the shared parameter directory and hand it the step cache. There is no
 * skip check, and every exception is reported as Failed.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using PnPDeviceManagement;
using System.Diagnostics;
using MeasureProcessing;


namespace BriveDor
{
    public class Sam_Rad_Rf_Object_Init : RfTest
    {
        protected ICitUser citUser;

        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int intRet = 0; //return value for the test

            try
            {
                //init the Rf object, do all the necessary steps by calling a C# package
                SamsungRfObjectInitParameters parameters = new SamsungRfObjectInitParameters()
                {
                    Rf_Line_Index = 1,
                    logSave = 0,
                    logThread = 0,
                    Rf_ParamCfg_File = "port_loss_config.txt",
                    Rf_Param_Path = Testapplication_NSFT.ParamFilepath,
                    RfStopAtFail = YesNoParameter.No,
                    usePowerMachine = YesNoParameter.No,
                };

                TestSpec limit = new TestSpec();
                limit.AddLimits(0, 0);
                parameters.StatusSpec = limit;

                parameters.TestName = TAG;
                // The step cache is passed through to the init call.
                parameters.Cache = cache;

                // Enum.Parse is case-sensitive, so an unmatched configured value throws before the
                // track id is set and fails the step.
                parameters.UseMotoUsbNetPortToCommunicateWithPhone = (YesNoParameter)Enum.Parse(typeof(YesNoParameter), GetDefaultString(device, "Use_Pritatro_Usb_Network_Port_Communication", "Yes"));

                // The track id is set only after the parameters are built, so an earlier exception
                // skips this assignment.
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;

                Testapplication_NSFT testapplicationobj = new Testapplication_NSFT();
                testapplicationobj.ClearTestItem_TestResult_Dictionary();

                intRet = Testapplication_NSFT.SamsungRfObjectInit_TEST(parameters);
            }
            catch (Exception exc)
            {
                Moto.Log.Debug(TAG, " Exception found " + exc.Message + Environment.NewLine + exc.StackTrace);
                intRet = -1; // Error
            }

            // Any non-zero code, including the -1 set in the catch, becomes Failed.
            return intRet == 0 ? StepResult.Passed : StepResult.Failed;
        }
    }

}
