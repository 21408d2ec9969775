/*
 * Computes a new 2.4 GHz channel 6 uplink calibration factor by overriding ProcessReadings of the
 * TLV2 radiated test. The target is the OutputPower that the inherited TestRun set before
 * measuring. The stored factor is moved by the reading's distance from that target, checked
 * against WLAN_2.4GHZ_Cal and written to the cal table.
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
    /// Radiated Tx Calibration test for Qualcomm platforms at 2G channel 6.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH6_Cal_TLV2 : QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH6_Test_TLV2
    {
        private string TAG => GetType().FullName;

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = StepResult.Passed;
            // wlanTxTestParameters is filled in the inherited TestRun before it calls this method,
            // so the target is only valid when called from there.
            double target = wlanTxTestParameters.OutputPower;
            double resultValue = -99.9;
            double previousCalFactor = -99.9;
            List<string> prevCalData = new List<string>();

            //  Get previous Factor
            prevCalData.AddRange(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null));
            // An empty lookup throws here; the inherited TestRun catches it and fails the step.
            previousCalFactor = Convert.ToDouble(prevCalData[0].Split(',')[1]);
            Moto.Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + previousCalFactor);

            //  Calculate Loss
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // E.g. target 15, reading 13.6 and previous factor 25.0 give 25.0 - (15 - 13.6) =
            // 23.6.
            resultValue = previousCalFactor - (target - TxPower);  // previous cal + (power measured - power target)
            Moto.Log.Debug(TAG, "Calibrate-Target = " + target);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + resultValue);

            result = CheckLimits(device, "WLAN_2.4GHZ_Cal", resultValue);
            // With the inherited settings this writes e.g.
            // "<model>,WLAN_80211_2_4G,Uplink,6,23.6".
            rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + resultValue);

            return result;
        }
    }
}
