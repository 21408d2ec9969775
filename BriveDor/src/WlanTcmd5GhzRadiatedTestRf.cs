/*
 * Measures 5 GHz WLAN transmit power through the test-command path of WlanTcmdRadiatedTestRf. It
 * fills the inherited parameters with a fixed channel, mode, rate, packet size and power, then
 * calls EnableModule and TxOn and averages five power meter readings at 5825. ProcessReadings
 * subtracts the factor stored under the model, WLAN5 and 5825, the key
 * WlanTcmd5GhzRadiatedCalibrateRf writes, and checks the result against the WLAN_5GHZ limits.
 */
using System;
using System.Threading;
using ZendaZa;
using Moto;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{

    public class WlanTcmd5GhzRadiatedTestRf : WlanTcmdRadiatedTestRf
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
                // These fields are assigned on every run before EnableModule and TxOn, overwriting
                // whatever values parameters already held.
                parameters.Channel = 165;
                parameters.modeOfTx  = WlanTcmdRadiatedTestRf.MyParameters.txMode.no_HT;  //1500 bytes, 54 Mpbs, 15 dBm
                parameters.DataRate = 8;
                parameters.packetSize = 1500;
                parameters.OutputPower = 15;
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("5825"));
                powerMeter.PowerMeterClearRfCorrections("",RfDirection.Uplink.ToString());
                EnableModule();
                TxOn();

                Thread.Sleep(1000);

                // Example: readings of 15.2, 15.0, 14.8, 15.1 and 14.9 sum to 75.0 and average
                // 15.0.
                for (int counter = 0; counter < 5; counter++)
                {
                    powerMeasured = powerMeter.PowerMeterReadPower();
                    Log.Debug(TAG, "WLAN Measurement [" + counter + "]= " + powerMeasured);
                    totalPower = totalPower + powerMeasured;
                }
                if (totalPower != 0)
                { 
                totalPower = totalPower / 5;
            }
                Log.Debug(TAG, "WLAN Avg Measurement " + totalPower);
                // TxOff is reached only when the readings and ProcessReadings finish without an
                // exception; otherwise the catch returns Failed.
                stepResult = ProcessReadings(totalPower, device);
                TxOff();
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

        /// <summary>
        /// Overrides the base ProcessReadings so the factor comes from the 5 GHz key. Example: 15.0
        /// measured with a factor of -0.4 gives 15.4.
        /// </summary>
        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            double calPower = -99.9;
            double wrocalFactor = -99.9;
            rfCalTable.GetWLANCalFactor(device.Model, "WLAN5", 5825, ref wrocalFactor);
            calPower = TxPower - wrocalFactor;
            StepResult retVal = CheckLimits(device, "WLAN_5GHZ", calPower);
            Log.Debug(TAG, "WLAN Cal Factor " + wrocalFactor);
            Log.Debug(TAG, "WLAN Calibrated TX Power " + calPower);
            return retVal;
        }

        #endregion
    }
}
