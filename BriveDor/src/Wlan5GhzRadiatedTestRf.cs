/*
 * Measures radiated 5 GHz WLAN transmit power. It sets the power meter to 5825, clears its uplink
 * corrections, brings the device transmitter up through a fixed sequence of qcom calls, and
 * averages five readings. The average goes to ProcessReadings, which here subtracts the factor
 * stored under the model, WLAN5 and 5825 and checks the result against the WLAN_5GHZ limits.
 * Subclasses override ProcessReadings to produce that factor instead. Any exception ends the step
 * as Failed.
 */
using System;
using System.Threading;
using ZendaZa;
using Moto;
using BriveDor;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class Wlan5GhzRadiatedTestRf : RfTest
    {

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
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("5825"));
                // Clear Freq correction
                powerMeter.PowerMeterClearRfCorrections("",RfDirection.Uplink.ToString());

                qcom.WLAN_Enable_CW();

                qcom.WLAN_Enable_Chains();

                qcom.WLAN_Turn_on_transmitter("165");

                qcom.WLAN_Set_Closed_Loop_Power();

                qcom.WLAN_Set_TX_Target_Power();
         
                qcom.WLAN_Set_TX_Frame("5GHZ");

                qcom.WLAN_Enable_Transmitter();

                // Readings start one second after the transmitter is enabled.
                Thread.Sleep(1000);

                // Example: readings of 14.0, 14.2, 14.1, 13.9 and 14.3 sum to 70.5 and average
                // 14.1.
                for (int counter = 0; counter < 5; counter++)
                {
                    powerMeasured = powerMeter.PowerMeterReadPower();
                    Log.Debug(TAG, "WLAN Measurement [" + counter + "]= " + powerMeasured);
                    totalPower = totalPower + powerMeasured;
                }
                if(totalPower != 0)
                    totalPower = totalPower / 5;
                Log.Debug(TAG, "WLAN Avg Measurement " + totalPower);
                // ProcessReadings runs while the transmitter is still on. The disable calls follow
                // only if it and the readings finish without an exception.
                stepResult = ProcessReadings(totalPower, device);
                qcom.WLAN_Disable_Transmitter();

                qcom.WLAN_Disable_Module();
            }

            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found during Wlan5GhzRadiatedTestRf " + e.Message);
                stepResult = StepResult.Failed;
            }
            return stepResult;
        }

        #endregion

        #region Virtual Methods

        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            double calPower = -99.9;
            double wcalFactor = -99.9;      
            rfCalTable.GetWLANCalFactor(device.Model, "WLAN5", 5825, ref wcalFactor);
            // Example: an average of 14.1 with a stored factor of -1.8 gives calPower 15.9, the
            // value CheckLimits tests.
            calPower = TxPower - wcalFactor;

            StepResult retVal = CheckLimits(device, "WLAN_5GHZ", calPower);

            Log.Debug(TAG, "WLAN Cal Factor "+ wcalFactor );
            Log.Debug(TAG, "WLAN Calibrated TX Power " + calPower);

           
            return retVal;
        }

        #endregion
    }
}
