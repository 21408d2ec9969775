/*
 * Turns the channel 1, 2.4 GHz closed-loop transmit reading into a new uplink calibration loss.
 * The parent's TestRun runs the measurement and then calls this override. The override corrects
 * the stored cal factor by the measurement error, checks the result against the WLAN_2.4GHZ_Cal
 * limits and stores it.
 */
using System;
using testcommandsharp;

namespace BriveDor
{
    public class QC_WlanRadiatedFtm_TxCloseLoop_2_4GHz_CH1_Cal : QC_WlanRadiatedFtm_TxCloseLoop_2_4GHz_CH1_Test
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
            double minLevel = this.GetLSL(device, "WLAN_2.4GHZ");
            double maxLevel = this.GetUSL(device, "WLAN_2.4GHZ");
            // The target is the midpoint of the spec window; for example, LSL 14 and USL 20 give
            // 17.
            double desiredModeTxPower = minLevel + ((maxLevel - minLevel) / 2);

            double calLoss = -99.9;
            double wlanCalPower = -99.9;

            // Parses the second comma-separated field of the first matching cal entry. If no entry
            // matches or the text does not parse, the exception reaches the parent's catch and the
            // step fails.
            wlanCalPower = Convert.ToDouble(this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, this.technology.ToString(), this.wlanTxTestParameters.Band.ToString(), ZendaZa.RfDirection.Uplink, this.wlanTxTestParameters.Channel.ToString(), null)[0].Split(new char[] { ',' })[1]);
            Moto.Log.Debug(this.TAG, "Calibrate-Original WLAN24 CAL Factor = " + wlanCalPower);
            Moto.Log.Debug(this.TAG, "Calibrate-TX measurement = " + TxPower);
            // Example: a stored factor of 2.0, a target of 17 and a reading of 15.5 give 2.0 - 1.5
            // = 0.5.
            calLoss = wlanCalPower - (desiredModeTxPower - TxPower);

            Moto.Log.Debug(this.TAG, "Calibrate-Target = " + desiredModeTxPower);
            Moto.Log.Debug(this.TAG, "Calibrate-Calculated loss = " + calLoss);

            retVal = this.CheckLimits(device, "WLAN_2.4GHZ_Cal", calLoss);

            // A new loss is written only when it passes its limits.
            if (retVal == ZendaZa.StepResult.Passed)
            {
                this.rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.Band + ",Uplink," + this.wlanTxTestParameters.Channel + "," + calLoss);
            }

            return retVal;
        }
    }
}
