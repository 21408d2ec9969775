/*
 * Calibration variant of GpsVerifyRf. It turns the averaged CN0 into a GPS downlink loss factor,
 * stores it in the RF cal table under 1575420000, and checks it against the GPS_Cal limits. The
 * frequency offset is ignored.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class GpsCalibrateRf : GpsVerifyRf
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult ProcessReadings(int CN0, int FreqOffset, IDevice device)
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
                CN0_dc = (double)CN0 / 10;
            }
            calLevel = GetDefault(device, "GPS_Cal_Initial_Level", "-30");
            Log.Debug(TAG, "Calibrate-Original GPS CAL Factor = " + calLevel);
            Log.Debug(TAG, "Calibrate-CN0 measurement = " + CN0_dc);
            // CN0 arrives in tenths, so 425 becomes 42.5. With an initial level of -30 and GPS_CN0
            // limits of 30..40 (target 35), the factor is 42.5 - 30 - 35 = -22.5.
            calFactor = (CN0_dc + calLevel) - target;

            Log.Debug(TAG, "Calibrate-Target = " + target);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);
            rfCalTable.StoreCalFactor(device.Model + "," + "GPS" + "," + "Downlink" + "," + "1575420000" + "," + calFactor);

            return CheckLimits(device, "GPS_Cal", calFactor);
        }
    }
}
