/*
 * Turns the 2.4 GHz channel 1 transmit test into a calibration by overriding only how the measured
 * power is handled. The current uplink cal factor is shifted by how far the reading missed the
 * middle of the device's WLAN_2.4GHZ limits. The new factor is then checked against
 * WLAN_2.4GHZ_Cal limits.
 */
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Collections.Generic;
using RfDirection = ZendaZa.RfDirection;


namespace BriveDor
{
  public class QC_WlanRadiatedFtm_TxCW_2_4GHz_CH1_Cal : QC_WlanRadiatedFtm_TxCW_2_4GHz_CH1_Test
  {
    private string TAG{
      get { return GetType().FullName; }
    }

    protected override StepResult ProcessReadings(double TxPower, IDevice device)
    {
      StepResult testResult = StepResult.Passed;
      double lowerSpecLimit = GetLSL(device, "WLAN_2.4GHZ");
      double upperSpecLimit = GetUSL(device, "WLAN_2.4GHZ");
      // The target is the midpoint of the limits; for example, limits of 11 and 21 give 16.
      double target = lowerSpecLimit + (upperSpecLimit - lowerSpecLimit) / 2.0;

      double calFactor = -99.9;
      double newCalFactor = -99.9;

      // Reads the second comma-separated field of the first entry; an empty result makes the index
      // throw, and the base test's catch turns that into Failed.
      newCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString())[0].Split(',')[1]);
      Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + newCalFactor);
      Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

      // With a stored factor of -30.0 and a target of 16, a reading of 14 gives -30 - (16 - 14) =
      // -32; a reading above the target raises the factor.
      calFactor = newCalFactor - (target - TxPower);

      Log.Debug(TAG, "Calibrate-Target = " + target);
      Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);
      testResult = CheckLimits(device, "WLAN_2.4GHZ_Cal", calFactor);

      // The new factor is stored only when the limit check passes.
      if (testResult == StepResult.Passed)
        rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + calFactor);
      return testResult;
    }
  }
}
