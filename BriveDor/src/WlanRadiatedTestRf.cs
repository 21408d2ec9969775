/*
 * Measures radiated 2.4 GHz WLAN transmit power in the same pattern as the 5 GHz test. The meter
 * is set to 2412, the transmitter is started through qcom calls, and five readings are averaged
 * and passed to ProcessReadings. ProcessReadings subtracts the factor stored under the model,
 * WLAN24 and 2412 and checks the result against the WLAN_2.4GHZ limits. On an exception the step
 * returns Failed, and certain phrases in the message trigger setup dialogs shown through an
 * ICitUser read from the step cache.
 */
using System;
using Pritatro.NexTestEquipment;
using ZendaZa;
using Moto;
using System.Threading;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    public class WlanRadiatedTestRf : RfTest
    {
       /// <summary>
       /// Assigned only inside the catch block, from the cache entry citUser, just before a dialog
       /// is shown.
       /// </summary>
       protected ZendaZa.ICitUser citUser;

        private string TAG
        {
            get
            {

                string methodName;
                methodName = this.GetType().FullName;
                return (methodName);

            }
        }

        #region Overrides of RfTest

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Passed;

            try
            {
                double powerMeasured = -99.9;
                double totalPower = 0;
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("2412"));
                // Clear Freq correction
                powerMeter.PowerMeterClearRfCorrections("", RfDirection.Uplink.ToString());

                qcom.WLAN_Enable_CW();

                // The order differs from the 5 GHz test: the transmitter is turned on with 1
                // before chains are enabled, and the waveform-gain call takes the place of the
                // closed-loop and target-power calls.
                qcom.WLAN_Turn_on_transmitter("1");

                qcom.WLAN_Enable_Chains(); 

                qcom.WLAN_Set_TX_Frame("2.4GHZ");

                qcom.WLAN_Set_TX_Waveform_Gain();
       
                qcom.WLAN_Enable_Transmitter();

                Thread.Sleep(1000);
                totalPower = 0;
                // Example: readings of 17.0, 17.4, 17.2, 16.8 and 17.1 sum to 85.5 and average
                // 17.1.
                for (int counter = 0; counter < 5; counter++)
                {
                    powerMeasured = powerMeter.PowerMeterReadPower();
                    Log.Debug(TAG, "WLAN Measurement [" + counter + "]= " + powerMeasured);
                    totalPower = totalPower + powerMeasured;

                }
                if(totalPower != 0)
                {
                    totalPower = totalPower / 5;
                }
                Log.Debug(TAG, "WLAN Avg Measurement " + totalPower);
                // The transmitter and module are disabled only after ProcessReadings returns
                // without throwing.
                stepResult = ProcessReadings(totalPower, device);
                qcom.WLAN_Disable_Transmitter();

                qcom.WLAN_Disable_Module();

            }

            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found during WlanRadiatedRf " + e.Message);
                stepResult = StepResult.Failed;

                // The three message checks are independent ifs, so a message containing more than
                // one phrase shows each matching dialog in turn.
                if (e.Message.Contains("BLANK SERIAL NUMBER"))
                {
                    //citUser is used for popup message
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string msgOk = "1." + "Select Options Menu.";
                    msgOk += "\n" + "2." + "Select Use Case tab.";
                    msgOk += "\n" + "3." + "Type Power Meter serial number on 'Power Meter Serial Number' box using only digits 0-9, no letters";
                    msgOk += "\n";

                    // Ok shows the full three-step instructions for entering a digits-only power
                    // meter serial number; Info then shows only the first step.
                    citUser.Ok(msgOk, "Power Meter Setup");

                    string msgInfo = "1." + "Select Options Menu.";


                    citUser.Info(msgInfo, "Power Meter Setup");
                }

                // Shows the same dialogs as the blank-serial case.
                if (e.Message.Contains("ALPHANUMERIC SERIAL NUMBER"))
                {
                    //citUser is used for popup message
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string msgOk = "1." + "Select Options Menu.";
                    msgOk += "\n" + "2." + "Select Use Case tab.";
                    msgOk += "\n" + "3." + "Type Power Meter serial number on 'Power Meter Serial Number' box using only digits 0-9, no letters";
                    msgOk += "\n";

                    citUser.Ok(msgOk, "Power Meter Setup");

                    string msgInfo = "1." + "Select Options Menu.";


                    citUser.Info(msgInfo, "Power Meter Setup");


                }

                // Unlike the serial-number cases, this dialog includes the exception message.
                if (e.Message.Contains("NOT AVAILABLE"))
                {
                    //citUser is used for popup message
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    //DIALOG MESSAGE
                    string msgOk = "POWER METER not Available";
                    msgOk += "\n" + "1." + "The power meter has not been detected.";
                    msgOk += "\n" + "2." + "Please restart the computer and start BelreLio again";
                    msgOk += "\n";
                    msgOk += "\n" + "Error: " + e.Message;

                    citUser.Ok(msgOk, "Power Meter not available");

                }
            }
            return stepResult;
        }

        #endregion

        #region Virtual Methods

        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            double calPower = -99.9;
            
            double wrocalFactor = -99.9;
          // Example: an average of 17.1 with a stored factor of 0.6 gives calPower 16.5, which is
          // checked against WLAN_2.4GHZ.
          rfCalTable.GetWLANCalFactor(device.Model, "WLAN24", 2412, ref wrocalFactor);
          
            calPower = TxPower - wrocalFactor;
            StepResult retVal = CheckLimits(device, "WLAN_2.4GHZ", calPower);
            Log.Debug(TAG, "WLAN Cal Factor "+ wrocalFactor);
            Log.Debug(TAG, "WLAN Calibrated TX Power " + calPower);

          
              


            return retVal;
        }

        #endregion
    }
}
