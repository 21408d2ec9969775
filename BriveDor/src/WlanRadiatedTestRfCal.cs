/*
 * Holds three calibration subclasses: one for the 5 GHz test-command test, one for the 2.4 GHz
 * radiated test and one for the 2.4 GHz test-command test. Each overrides only ProcessReadings. It
 * takes the midpoint of the band's limits as the target, stores measured power minus that target
 * as the band's uplink factor, and checks the factor against the band's _Cal limits. The WLAN5 and
 * 5825 key is the one WlanTcmd5GhzRadiatedTestRf reads back, and WLAN24 with 2412 is the one
 * WlanRadiatedTestRf reads back.
 */
using System;
using ZendaZa;
using Moto;

namespace BriveDor
{
    /// <summary>
    /// Uses the same computation and key as Wlan5GhzRadiatedCalibrateRf, but its readings come from
    /// WlanTcmd5GhzRadiatedTestRf.TestRun.
    /// </summary>
    public class WlanTcmd5GhzRadiatedCalibrateRf : WlanTcmd5GhzRadiatedTestRf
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

        #region Overrides of WlanTcmd5GhzRadiatedTestRf

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            {
                // limits
                double limLsl = 0.0;
                double limUsl = 0.0;
                limLsl = Convert.ToDouble(GetLSL(device, "WLAN_5GHZ"));
                limUsl = Convert.ToDouble(GetUSL(device, "WLAN_5GHZ"));
                // Example: LSL 12 and USL 18 give target 15, so a TX of 16.1 gives calFactor 1.1.
                double target = limLsl + ((limUsl - limLsl) / 2.0);
                double calFactor = -99.9;
                double cableLoss = 0.0;
                cableLoss = 0.0;
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                calFactor = TxPower - cableLoss - target;
                Log.Debug(TAG, "Calibrate-Target = " + target);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

                // Written under the model, WLAN5 and 5825 key that
                // WlanTcmd5GhzRadiatedTestRf.ProcessReadings looks up.
                rfCalTable.StoreCalFactor(device.Model + "," + "WLAN5" + ",Uplink,5825," + calFactor);


                // done
                return CheckLimits(device, "WLAN_5GHZ" + "_Cal", calFactor);
            }
        }

        #endregion
    }

    /// <summary>
    /// The 2.4 GHz counterpart, fed by the qcom-driven measurement at 2412 in WlanRadiatedTestRf.
    /// </summary>
    public class WlanRadiatedCalibrateRf : WlanRadiatedTestRf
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

        #region Overrides of WlanRadiatedTestRf

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            {
                // limits
                double limLsl = 0.0;
                double limUsl = 0.0;
                limLsl = Convert.ToDouble(GetLSL(device, "WLAN_2.4GHZ"));
                limUsl = Convert.ToDouble(GetUSL(device, "WLAN_2.4GHZ"));
                // Example: limits 14 and 20 give target 17; with cableLoss 0, a TX of 17.1 gives
                // calFactor 0.1.
                double target = limLsl + ((limUsl - limLsl) / 2.0);
                double calFactor = -99.9;
                double cableLoss = 0.0;
                cableLoss = 0.0;
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                calFactor = TxPower - cableLoss - target;
                Log.Debug(TAG, "Calibrate-Target = " + target);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

                    // Appended with default double formatting; WlanRadiatedTestRf.ProcessReadings
                    // reads it back with the model, WLAN24 and 2412.
                    rfCalTable.StoreCalFactor(device.Model + "," + "WLAN24" + ",Uplink,2412," + calFactor);
              

                // done
                return CheckLimits(device, "WLAN_2.4GHZ" + "_Cal", calFactor);
            }
        }

        #endregion
    }

    /// <summary>
    /// The same 2.4 GHz calibration as WlanRadiatedCalibrateRf, applied to readings from the
    /// WlanTcmdRadiatedTestRf base.
    /// </summary>
    public class WlanTcmdRadiatedCalibrateRf : WlanTcmdRadiatedTestRf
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

        #region Overrides of WlanTcmdRadiatedTestRf

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // calc.
            {
                // limits
                double limLsl = 0.0;
                double limUsl = 0.0;
                limLsl = Convert.ToDouble(GetLSL(device, "WLAN_2.4GHZ"));
                limUsl = Convert.ToDouble(GetUSL(device, "WLAN_2.4GHZ"));
                double target = limLsl + ((limUsl - limLsl) / 2.0);
                double calFactor = -99.9;
                double cableLoss = 0.0;
                cableLoss = 0.0;
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                calFactor = TxPower - cableLoss - target;
                Log.Debug(TAG, "Calibrate-Target = " + target);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

                    // Uses the same WLAN24 and 2412 key as WlanRadiatedCalibrateRf.
                    rfCalTable.StoreCalFactor(device.Model + "," + "WLAN24" + ",Uplink,2412," + calFactor);
              

                // done
                return CheckLimits(device, "WLAN_2.4GHZ" + "_Cal", calFactor);
            }
        }

        #endregion
    }
}
