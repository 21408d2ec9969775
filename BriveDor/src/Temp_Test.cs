/*
 * Checks that the phone answers an AT version query over the test command link. It sets up the
 * port manager for the device's port and sends "SAT+CPVERSION" through SatViaUsbNetDataTransport.
 * The step passes only if the ASCII reply contains "OK". Any exception, including the
 * NotSupportedException raised for a non-zero command status, fails the step.
 */
using System;
using System.Linq;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class Temp_Test : RfTest
    {
        protected ICitUser citUser;
        protected SamsungRadiatedGpsGen parameters;
 

        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {

            string logMsg = testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING; 

            StepResult result = StepResult.Passed;

            try
            {

                //1st init the at pass thru dll
                testcommandsharp.testcommandclass.InitializePNPManager(device.PortNumber, null);

                string tx_cmd =  "SAT+CPVERSION"; 

                SatViaUsbNetDataTransport otd = new SatViaUsbNetDataTransport();
                // SendData only stores the command, and ReceiveData does the round trip; an empty
                // reply comes back as String.Empty rather than null, so the Contains check below
                // still runs.
                otd.SendData(tx_cmd, 5000);
                string response = otd.ReceiveData(0, 5000);

                 if (response.Contains("OK"))    
                    {
                   result = StepResult.Passed;
                    } 
                else 
                { 
                    result = StepResult.Failed;
                } 

                }
            catch (Exception e)
            {
                Log.Debug(this.TAG, "Exception found during WlanRadiatedRf " + e.Message);
                result = StepResult.Failed;
            }


            return result;
        }

    }
}
