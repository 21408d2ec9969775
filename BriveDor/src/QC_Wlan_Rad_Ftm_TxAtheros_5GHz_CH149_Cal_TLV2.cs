/*
 * Makes the channel 149 TLV2 test a calibration step by overriding its two-argument
 * ProcessReadings. The stored uplink factor is shifted by the difference between OutputPower and
 * the measured power. The result is then checked against the WLAN_5GHZ_Cal limits and written
 * back.
 */
using System;

using ZendaZa;
using MeasureProcessing;
using Moto;
using PnPDeviceManagement;

using System.Collections.Generic;
using BriveDor;

namespace BriveDor
{
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH149_Cal_TLV2 : QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH149_Test_TLV2
    {
        private string TAG { get { return GetType().FullName; } }
        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult stepResult = StepResult.Skipped;

            double targetLvl = this.wlanTxTestParameters.OutputPower;
            double calFactor = -99.9;
            double oldCalFactor = -99.9;
            List<string> cal = new List<string>();
            oldCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(',')[1]);
            Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + oldCalFactor);
            Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // Example: stored 12, OutputPower 15, measured 13.5 gives 12 - (15 - 13.5) = 10.5.
            calFactor = oldCalFactor - (targetLvl - TxPower);
            Log.Debug(TAG, "Calibrate-Target = " + targetLvl);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

            stepResult = CheckLimits(device, "WLAN_5GHZ_Cal", calFactor);

            // Written whatever the limit check returned, so a failing factor still goes into the
            // table.
            rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + calFactor);

            return stepResult;
        }
    }
}
