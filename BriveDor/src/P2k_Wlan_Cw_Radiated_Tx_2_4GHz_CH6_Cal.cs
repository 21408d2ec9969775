/*
 * Derives a new 2.4 GHz channel 6 uplink calibration factor from a radiated transmit-power
 * reading, in place of a plain limit check on that reading. The stored factor for this model, band
 * and channel is shifted by the gap between the reading and the midpoint of the WLAN_2.4GHZ
 * limits. The result is then checked against the WLAN_2.4GHZ_Cal limits and written back to the
 * cal table.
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
    /// Wlan2 calibration test.
    /// </summary>
    public class P2k_Wlan_Cw_Radiated_Tx_2_4GHz_CH6_Cal : P2k_Wlan_Cw_Radiated_Tx_2_4GHz_CH6_Test
    {
        private string TAG => GetType().FullName;

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = StepResult.Passed;
            double original_LSL = GetLSL(device, "WLAN_2.4GHZ");
            double original_USL = GetUSL(device, "WLAN_2.4GHZ");
            double new_target = original_LSL + (original_USL - original_LSL) / 2.0;
            double resultValue = -99.9;
            double previousCalFactor = -99.9;
            List<string> prevCalData = new List<string>();            

            //  Get previous Factor
            prevCalData.AddRange(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null));
            // Only the first returned record is used, and its second comma-separated field is
            // parsed as the factor; an empty lookup result makes the [0] index throw before
            // anything is stored.
            previousCalFactor = Convert.ToDouble(prevCalData[0].Split(',')[1]);
            Moto.Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + previousCalFactor);

            //  Calculate Loss
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // Worked case: LSL 10 and USL 20 give a target of 10 + 10 / 2 = 15; with a previous
            // factor of 30.0 and a reading of 14.2 the result is 30.0 - (15 - 14.2) = 29.2, so a
            // reading below target lowers the factor by the shortfall.
            resultValue = previousCalFactor - (new_target - TxPower);  // previous cal + (power measured - power target)
            Moto.Log.Debug(TAG, "Calibrate-Target = " + new_target);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + resultValue);

            result = CheckLimits(device, "WLAN_2.4GHZ_Cal", resultValue);
            // The entry is stored only when the limit check passed.
            if (result == StepResult.Passed)
                rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + resultValue);

            return result;
        }
    }
}
