/*
 * Calibration variant of DaliGpsVerifyRf. Instead of checking the averaged GPS readings, it
 * derives a downlink loss factor from the CN0 average. It stores that factor in the RF cal table
 * under 1575420000 and checks it against the GPS_Cal limits.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    public class DaliGpsCalibrateRf : DaliGpsVerifyRf
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult ProcessReadings(int CN0, double FreqOffset, int Jitter, IDevice device)
        {

            double LSL = GetLSL(device, "GPS_CN0");
            double USL = GetUSL(device, "GPS_CN0");
            double target = LSL + (USL - LSL) / 2;
            double calFactor = -99.9;
            double calLevel = -99.9;

            double CN0_dc;
            if (CN0 == 0)
            {
                CN0_dc = 0.0;
            }
            else
            {
                CN0_dc = (double)CN0 / 100;
            }
            calLevel = GetDefault(device, "GPS_Cal_Initial_Level", "-30");
            Log.Debug(TAG, "Calibrate-Original GPS CAL Factor = " + calLevel);
            Log.Debug(TAG, "Calibrate-CN0 measurement = " + CN0_dc);
            // CN0 arrives in hundredths, so 4200 becomes 42.0. With an initial level of -30 and
            // GPS_CN0 limits of 30..40 (target 35), the factor is 42 - 30 - 35 = -23. The
            // frequency offset and jitter are ignored.
            calFactor = (CN0_dc + calLevel) - target;

            Log.Debug(TAG, "Calibrate-Target = " + target);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);
            rfCalTable.StoreCalFactor(device.Model + "," + "GPS" + "," + "Downlink" + "," + "1575420000" + "," + calFactor);

            return CheckLimits(device, "GPS_Cal", calFactor);
        }
    }
}
