/*
 * Turns the 5 GHz radiated measurement into a calibration factor instead of a corrected power. The
 * factor is the measured power minus the midpoint of the WLAN_5GHZ limits. It is stored under the
 * model, WLAN5 and 5825, the key Wlan5GhzRadiatedTestRf.ProcessReadings reads back, and is itself
 * checked against the WLAN_5GHZ_Cal limits.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;


namespace BriveDor
{
    public class Wlan5GhzRadiatedCalibrateRf : Wlan5GhzRadiatedTestRf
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

        #region Overrides of Wlan5GhzRadiatedTestRf

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            {
                // limits
                double limLsl = 0.0;
                double limUsl = 0.0;
                limLsl = Convert.ToDouble(GetLSL(device, "WLAN_5GHZ"));
                limUsl = Convert.ToDouble(GetUSL(device, "WLAN_5GHZ"));
                // Example: LSL 10 and USL 20 give target 15, so a TX of 13.2 gives calFactor -1.8.
                double target = limLsl + ((limUsl - limLsl) / 2.0);
                double calFactor = -99.9;
                double whiLoss = 0.0;
                whiLoss = 0.0;
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                calFactor = TxPower - whiLoss - target;
                Log.Debug(TAG, "Calibrate-Target = " + target);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

                // The factor is appended with default double formatting and is not rounded.
                rfCalTable.StoreCalFactor(device.Model + "," + "WLAN5" + ",Uplink,5825," + calFactor);


                // done
                return CheckLimits(device, "WLAN_5GHZ" + "_Cal", calFactor);
            }
        }

        #endregion



    }
}
