/*
 * Calibrates the 5 GHz channel 36 closed-loop transmit path by overriding how the test's power
 * reading is handled. The stored uplink cal factor for the band and channel is moved by the gap
 * between ExpectedTxPower and the reading. The result is graded against WLAN_5GHZ_Cal limits.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Collections.Generic;
using RfDirection = ZendaZa.RfDirection;


namespace BriveDor
{
  public class QC_WlanRadiatedFtm_TxCloseLoop_5GHz_CH36_Cal : QC_WlanRadiatedFtm_TxCloseLoop_5GHz_CH36_Test
  {
    private string TAG{
      get { return GetType().FullName; }
    }

    protected override StepResult ProcessReadings(double TxPower, IDevice device)
    {
      
      StepResult testResult = StepResult.Passed;
      double lowerSpecLimit = GetLSL(device, "WLAN_5GHZ");
      double upperSpecLimit = GetUSL(device, "WLAN_5GHZ");
      // The target is the fixed ExpectedTxPower, 15.0 as set by the base test, not a limit
      // midpoint.
      double target = wlanTxTestParameters.ExpectedTxPower;

      double calFactor = -99.9;
      double newCalFactor = -99.9;

      // Takes the second comma-separated field of the first entry; an empty result makes the index
      // throw, and the base TestRun catch turns that into Failed.
      newCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.Band.ToString(), RfDirection.Uplink, wlanTxTestParameters.Channel.ToString())[0].Split(',')[1]);
      Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + newCalFactor);
      Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

      // For example, a factor of -30.0, a target of 15 and a reading of 13 give -30 - (15 - 13) =
      // -32.
      calFactor = newCalFactor - (target - TxPower);

      Log.Debug(TAG, "Calibrate-Target = " + target);
      Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);
      testResult = CheckLimits(device, "WLAN_5GHZ_Cal", calFactor);

      // The factor is stored only when CheckLimits passes, and it is written without two-decimal
      // formatting.
      if (testResult == StepResult.Passed)
        rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.Band + ",Uplink," + wlanTxTestParameters.Channel + "," + calFactor); 
      return testResult;
    }
  }
}
