/*
 * Computes a new 5 GHz channel 36 uplink calibration factor by overriding ProcessReadings of the
 * TLV2 radiated test. The target is OutputPower, which the inherited TestRun fixes at 15 before
 * measuring. The stored factor is shifted by the reading's distance from it, checked against
 * WLAN_5GHZ_Cal and written to the cal table.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using QualcommCommands;

namespace BriveDor
{
    /// <summary>
    /// Wlan5 Calibration test
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Cal_TLV2 : QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Test_TLV2
    {
        private string TAG => GetType().FullName;

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = StepResult.Passed;
            // Relies on the inherited TestRun having filled wlanTxTestParameters before calling
            // this method; there it is always 15.
            double target = wlanTxTestParameters.OutputPower;
            double resultValue = -99.9;
            double previousCalFactor = -99.9;
            List<string> prevCalData = new List<string>();

            //  Get previous Factor
            prevCalData.AddRange(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null));
            // Second comma-separated field of the first lookup record; an empty result throws,
            // which the inherited TestRun turns into a failed step.
            previousCalFactor = Convert.ToDouble(prevCalData[0].Split(',')[1]);
            Moto.Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + previousCalFactor);

            //  Calculate Loss
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // E.g. target 15, reading 16.1 and previous factor 24.0 give 24.0 - (15 - 16.1) =
            // 25.1.
            resultValue = previousCalFactor - (target - TxPower);  // previous cal + (power measured - power target)
            Moto.Log.Debug(TAG, "Calibrate-Target = " + target);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + resultValue);

            result = CheckLimits(device, "WLAN_5GHZ_Cal", resultValue);
            // With the inherited settings this writes e.g. "<model>,WLAN_80211_5G,Uplink,36,25.1".
            rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + resultValue);

            return result;
        }
    }
}
