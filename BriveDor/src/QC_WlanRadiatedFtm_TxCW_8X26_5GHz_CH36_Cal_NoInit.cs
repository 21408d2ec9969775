/*
 * Turns the channel 36 power measurement of its base test into a calibration. It overrides the
 * ProcessReadings hook, which the base TestRun calls once per attempt. The hook derives a new
 * uplink cal factor from the stored one and the gap between expected and measured power, then
 * checks that factor against the WLAN_5GHZ_Cal limits.
 */
using System;
using System.Windows.Forms;

using ZendaZa;
using MeasLogging = MeasureProcessing.MeasLoggingHandler;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using Moto;
using PnPDeviceManagement;

using testcommandsharp;
using QualcommCommands;
using System.Timers;
using System.Collections.Generic;

namespace BriveDor
{
    public class QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH36_Cal_NoInit : QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH36_Test_NoInit
    {
        private string TAG { get { return GetType().FullName; } }
        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult stepResult = StepResult.Skipped;


            double LSLvalue = GetLSL(device, "WLAN_5GHZ");
            double USLvalue = GetUSL(device, "WLAN_5GHZ");


            double targetLvl = this.wlanTxTestParameters.ExpectedTxPower;
            double calFactor = -99.9;
            double oldCalFactor = -99.9;
            List<string> cal = new List<string>();
            // Takes the first stored uplink entry for this model, band and channel and parses its
            // second comma-separated field. No entry, or a non-numeric field, throws, and the base
            // TestRun turns that into Aborted for the attempt.
            oldCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.Band.ToString(), ZendaZa.RfDirection.Uplink, wlanTxTestParameters.Channel.ToString(), null)[0].Split(',')[1]);
            Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + oldCalFactor);
            Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // Example: stored 10, target 19, measured 17 gives 10 - (19 - 17) = 8, so a device
            // reading low lowers the factor.
            calFactor = oldCalFactor - (targetLvl - TxPower);
            Log.Debug(TAG, "Calibrate-Target = " + targetLvl);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

            stepResult = CheckLimits(device, "WLAN_5GHZ_Cal", calFactor);

            // Stored only when within the limits, and with the Uplink direction.
            if (stepResult == StepResult.Passed)
                rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.Band + ",Uplink," + wlanTxTestParameters.Channel + "," + calFactor);

            return stepResult;
        }
    }
}
