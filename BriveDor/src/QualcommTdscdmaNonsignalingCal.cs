/*
 * Turns a finished TD-SCDMA nonsignaling run into path-loss calibration factors instead of
 * pass/fail results. The uplink factor comes from the final carrier channel power against the
 * expected mobile power. The downlink factor comes from the final RSSI reading against the
 * downlink measurement power. Each difference is shifted by -30 dB, checked against the cal
 * table's allowed range and stored only when it passes. It reads MeasurementResults and
 * RssiFinalReading, so it must run after the measurement step has filled them.
 */
using System;
using System.Diagnostics;

using Pritatro.NexTestEquipment.TestSet;

using MeasureProcessing;

using testapplication;

using ZendaZa;

namespace BriveDor
{
    public class QualcommTdscdmaNonsignalingCal : QualcommTdscdmaNonsignaling
    {
        /// <summary>
        /// Uses the runtime type's full name, so log lines carry the name of the most derived
        /// class.
        /// </summary>
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }
        public QualcommTdscdmaNonsignalingCal(QualcommTdscdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            
        }

        /// <summary>
        /// The only limit checked here is the allowed cal-factor range. The two directions are
        /// independent, so a run may store both records, one of them or neither.
        /// </summary>
        public override void EvaluateAndLogResults()
        {
            Moto.Log.Info(TAG, "In EvaluateAndLogResults to store Cal factor.");

            int nLimitIndex = parameters.LimitIndex;
            // The uplink factor is derived only for the factory TX_POWER process. A custom-named
            // power process skips it even when TX power was measured.
            if (parameters.MeasureTxPower == YesNoParameter.Yes && parameters.TxPowerMeasureProcess.ProcessName == "TX_POWER")
            {
                String strUplink = "Uplink";
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for TX_POWER");
                Moto.Log.Debug(TAG, "Calibrate-Target = " + parameters.ExpectedUplinkMobilePower);
                Moto.Log.Debug(TAG, "FINAL TX Meas = " + MeasurementResults.CarrierChannelPower);
                double NewCalFactor = MeasurementResults.CarrierChannelPower - parameters.ExpectedUplinkMobilePower;
                Moto.Log.Debug(TAG, "FINAL TX Calibrate-Calculated loss = " + NewCalFactor);
                // Example: 23.5 dBm measured against a 24.0 dBm target gives a loss of -0.5 and a
                // stored factor of -30.50. A reading exactly on target gives -30.00, the same
                // default the connection setup writes when no factor exists.
                NewCalFactor = NewCalFactor - 30.0;
                Moto.Log.Debug(TAG, "FINAL TX Cal Factor = " + NewCalFactor);
                Moto.Log.Debug(TAG, device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", NewCalFactor));

                // The limit check runs before the store, against the table's allowed range, keyed
                // by band, direction and channel; the factor is stored only when it passes.
                // Stored record is "model,band,Uplink,channel,factor" with two decimals; keep it
                // in step with the debug line above.
                if (rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band.ToString() + "_" + strUplink + "_" + parameters.UplinkChannel, NewCalFactor, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR) == StepResult.Passed)
                    rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.UplinkChannel + "," + String.Format("{0:0.00}", NewCalFactor));
            }

            if (parameters.MeasureRssi == YesNoParameter.Yes)
            {
                String strDownlink = "Downlink";

                Moto.Log.Debug(TAG, "RX Calibrate-Target = " + parameters.DownlinkPowerForMeasurements);
                Moto.Log.Debug(TAG, "RX Meas = " + RssiFinalReading);
                // Example: an RSSI of -61.2 with -60 dBm applied gives -1.2, then -31.2 after the
                // offset. This record is keyed by the downlink channel, not the uplink one.
                Double newCalFactor = RssiFinalReading - parameters.DownlinkPowerForMeasurements;
                Moto.Log.Debug(TAG, "RX Calibrate-Calculated loss = " + newCalFactor);
                newCalFactor = newCalFactor - 30.0;
                Moto.Log.Debug(TAG, "FINAL RX Cal Factor = " + newCalFactor);
                Moto.Log.Debug(TAG, device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", newCalFactor));

                if (rfTest.CheckLimits(device, "Pathloss_For_" + parameters.Band.ToString() + "_" + strDownlink + "_" + parameters.DownlinkChannel, newCalFactor, rfCalTable.MIN_ALLOWED_CAL_FACTOR, rfCalTable.MAX_ALLOWED_CAL_FACTOR) == StepResult.Passed)
                    rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString() + ",Downlink," + parameters.DownlinkChannel + "," + String.Format("{0:0.00}", newCalFactor));
            }
            Moto.Log.Debug(TAG, "Store cal factor done.");
        }
    }
}
