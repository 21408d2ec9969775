/*
 * Calibration variant of the radiated Bluetooth transmit test. The base TestRun measures the
 * averaged power at 2412. This override turns that power into a loss factor, stores it in the RF
 * cal table and checks the factor against the BT_TX_PWR_Cal limits.
 */
using ZendaZa;
using Moto;

namespace BriveDor
{
    public class BtXclockRadiatedCalibrateRf : BtXclockRadiatedTestRf
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

        //measured TX power is received as a parameter
        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            double LSL = GetLSL(device, "BT_TX_PWR");
            double USL = GetUSL(device, "BT_TX_PWR");
            double target = LSL + (USL - LSL) / 2;
            double calFactor = -99.9;
            double calLevel = -99.9;
            calLevel = 0;
            Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // The loss is the measured power minus the midpoint of the BT_TX_PWR limits, with
            // calLevel fixed at 0. For example, limits 10..20 give a target of 15, so a reading of
            // 12 stores -3.
            calFactor = (TxPower - calLevel) - target;

            Log.Debug(TAG, "Calibrate-Target = " + target);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);
            // The stored record is one comma-joined string of model, BT, Uplink, 2412 and the
            // factor.
            rfCalTable.StoreCalFactor(device.Model + "," + "BT" + "," + "Uplink" + "," + "2412" + "," + calFactor);
            return CheckLimits(device, "BT_TX_PWR_Cal", calFactor);
        }
    }
}
