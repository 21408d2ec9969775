/*
 * Recomputes the 2.4 GHz channel 1 uplink calibration loss after the parent's open-loop TCMD-route
 * measurement. It compares the reading to the configured OutputPower, checks the loss against the
 * WLAN_2.4GHZ_Cal limits and stores it.
 */
using System;
using testcommandsharp;

namespace BriveDor
{
    public class QC_WlanRadiatedTcmd_TxOpenLoopRoute_2_4GHz_CH1_Cal : QC_WlanRadiatedTcmd_TxOpenLoopRoute_2_4GHz_CH1_Test
    {
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult retVal = ZendaZa.StepResult.Unknown;
            // The target is the output power that the parent requested from the device, not a
            // midpoint of the limits.
            double desiredModeTxPower = wlanTxTestParameters.OutputPower;

            double calLoss = -99.9;
            double wlanCalPower = -99.9;

            wlanCalPower = Convert.ToDouble(this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, this.technology.ToString(), this.wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, this.wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(new char[] { ',' })[1]);
            Moto.Log.Debug(this.TAG, "Calibrate-Original WLAN24 CAL Factor = " + wlanCalPower);
            Moto.Log.Debug(this.TAG, "Calibrate-TX measurement = " + TxPower);
            // Example: stored 1.0, target 15 and reading 16.0 give 1.0 - (-1.0) = 2.0.
            calLoss = wlanCalPower - (desiredModeTxPower - TxPower);

            Moto.Log.Debug(this.TAG, "Calibrate-Target = " + desiredModeTxPower);
            Moto.Log.Debug(this.TAG, "Calibrate-Calculated loss = " + calLoss);

            retVal = this.CheckLimits(device, "WLAN_2.4GHZ_Cal", calLoss);

            // This runs before the result is returned and does not depend on it, so a loss that
            // fails its limits is still written.
            rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.WlanBand + ",Uplink," + this.wlanTxTestParameters.WlanChannel + "," + calLoss);

            return retVal;
        }
    }
}
