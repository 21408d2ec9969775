/*
 * Turns a GPS CN0 reading into a new downlink calibration factor. The target is the midpoint of
 * the "GPS_CN0" limits, and the existing factor for this model, band and channel is shifted by how
 * far the reading missed that target. The result is checked against the "GPS_Cal" limits and
 * always written back to the cal table.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    public class QC_Rad_Gps_CN0_Init_And_Cal : QC_Rad_Gps_CN0_Init_And_Test
    {
        private string TAG { get { return this.GetType().FullName; } }
        protected ICitUser citUser;

        #region QC_Rad_Gps_CellularCalibration

        protected override StepResult ProcessReadings(double CN0value, double FreqOffset, IDevice device)
        {
            StepResult result = StepResult.Passed;

            double LSL = GetLSL(device, "GPS_CN0");
            double USL = GetUSL(device, "GPS_CN0");
            // Midpoint of the limits, e.g. LSL 38 and USL 42 give 38 + 4/2 = 40.
            double target = (LSL + (USL - LSL) / 2);

            double CalFactor = -99.9;
            double newGpsCalFactor = -99.9;
            List<string> calFactorList = new List<string>();

            calFactorList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, SignalType.GPS.ToString(), parameters.Band.ToString(), ZendaZa.RfDirection.Downlink, parameters.Channel.ToString());
            // Takes the second comma-separated field of the first stored entry; an empty list or
            // an entry without a comma makes this throw.
            newGpsCalFactor = Convert.ToDouble(calFactorList[0].Split(new char[] { ',' })[1]);
            Moto.Log.Debug(TAG, "Calibrate-Original GPS CAL Factor = " + newGpsCalFactor);
            Moto.Log.Debug(TAG, "Calibrate-CN0 measurement = " + CN0value);
            // Continuing the example: stored factor -30, CN0 38, target 40 gives -30 - (40 - 38) =
            // -32.
            CalFactor = newGpsCalFactor - (target - CN0value);
            Moto.Log.Debug(TAG, "Calibrate-Target = " + target);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + CalFactor);

            result = CheckLimits(device, "GPS_Cal", CalFactor);

            // Stored even when the limit check failed, as "model,band,Downlink,channel,factor".
            rfCalTable.StoreCalFactor(
                device.Model + "," +
                parameters.Band + ",Downlink," +
                parameters.Channel + "," +
                CalFactor);

            return result;
        }

        #endregion
    }
}
