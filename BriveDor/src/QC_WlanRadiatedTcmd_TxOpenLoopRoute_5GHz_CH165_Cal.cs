/*
 * Recomputes the channel 165, 5 GHz uplink calibration loss from the parent's open-loop TCMD-route
 * measurement. The target is the configured OutputPower, which the parent sets to 15. The loss is
 * checked against the WLAN_5GHZ_Cal limits and stored.
 */
using System;
using testcommandsharp;

namespace BriveDor
{
    public class QC_WlanRadiatedTcmd_TxOpenLoopRoute_5GHz_CH165_Cal : QC_WlanRadiatedTcmd_TxOpenLoopRoute_5GHz_CH165_Test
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
            double desiredModeTxPower = wlanTxTestParameters.OutputPower;

            double calLoss = -99.9;
            double wlanCalPower = -99.9;

            // The first matching cal entry's second field is parsed. A missing entry or bad text
            // throws into the parent's catch, which fails the step.
            wlanCalPower = Convert.ToDouble(this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, this.technology.ToString(), this.wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, this.wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(new char[] { ',' })[1]);
            Moto.Log.Debug(this.TAG, "Calibrate-Original WLAN5 CAL Factor = " + wlanCalPower);
            Moto.Log.Debug(this.TAG, "Calibrate-TX measurement = " + TxPower);
            // Example: stored 3.0, target 15 and reading 14.2 give 3.0 - 0.8 = 2.2.
            calLoss = wlanCalPower - (desiredModeTxPower - TxPower);

            Moto.Log.Debug(this.TAG, "Calibrate-Target = " + desiredModeTxPower);
            Moto.Log.Debug(this.TAG, "Calibrate-Calculated loss = " + calLoss);

            retVal = this.CheckLimits(device, "WLAN_5GHZ_Cal", calLoss);

            // The store does not depend on retVal, so an out-of-limit loss is saved too.
            rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.WlanBand + ",Uplink," + this.wlanTxTestParameters.WlanChannel + "," + calLoss);

            return retVal;
        }
    }
}
