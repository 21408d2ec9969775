/*
 * Measures radiated WLAN 5 GHz transmit power at 5825 MHz. TestRun tunes the power meter, starts
 * TX through blan, averages five meter readings and hands the average to ProcessReadings.
 * ProcessReadings subtracts the stored WLAN5 loss and checks the result against the WLAN_5GHZ
 * limits. TX is stopped on both the normal and the exception path. WX5RadCalRf overrides
 * ProcessReadings, so the same measurement sequence derives and stores that loss instead.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    /// <summary>
    /// Class for performing Wlan 5Ghz level Radiated tests
    /// </summary>
    public class WX5RadTestRf : RfTest
    {

        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Stays Failed unless ProcessReadings returns normally.
            ZendaZa.StepResult functionResult = StepResult.Failed;
            try
            {
                double measurement = -99.9;
                double sum = 0;
                
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("5825"));
                // Clearing the uplink corrections leaves the stored factor in ProcessReadings as
                // the only path-loss correction applied.
                powerMeter.PowerMeterClearRfCorrections("", RfDirection.Uplink.ToString());

                blan.WLAN_Xplay_Tx(1, 1, true);
                System.Threading.Thread.Sleep(1000);
                
                for (int i = 0; i < 5; i++)
                {
                    measurement = powerMeter.PowerMeterReadPower();
                    Torlalio.Log.Debug(TAG, "WLAN Measurement [" + i + "]= " + measurement);
                    sum += measurement;
                }

                // A zero sum is left at zero, and any other sum becomes the mean of the five
                // readings. For example, 10, 11, 12, 11 and 11 give 11.
                if (sum != 0)
                    sum = sum / 5;

                Torlalio.Log.Debug(TAG, "WLAN Avg Measurement " + sum);

                functionResult = ProcessReadings(sum, device);


                // TX is turned off here only after ProcessReadings returns. If anything throws
                // first, the catch block turns TX off instead.
                blan.WLAN_Xplay_Tx(1, 1, false);
                
            }
            catch (Exception e)
            {
                // Errors from turning TX off are discarded, so the original exception is the one
                // that gets logged.
                try { blan.WLAN_Xplay_Tx(1, 1, false); } catch (Exception) { }
                // Exceptions are only logged here. No operator dialog is shown.
                Torlalio.Log.Debug(TAG, " Exception found during Wlan5GhzRadiatedTestRf " + e.Message);
                functionResult = ZendaZa.StepResult.Failed;
            }
            return functionResult;
        }


        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            double calTxPower = -99.9;
            double nomCalFactor = -99.9;


            // The band and frequency must match the values stored by WX5RadCalRf.
            rfCalTable.GetWLANCalFactor(device.Model, "WLAN5", 5825, ref nomCalFactor);
            // For example, an average of 10 with a stored factor of -2 gives 12, which is then
            // checked against WLAN_5GHZ.
            calTxPower = TxPower - nomCalFactor;

            ZendaZa.StepResult functionResult = CheckLimits(device, "WLAN_5GHZ", calTxPower);

            Torlalio.Log.Debug(TAG, "WLAN Cal Factor " + nomCalFactor);
            Torlalio.Log.Debug(TAG, "WLAN Calibrated TX Power " + calTxPower);
            return functionResult;
        }

    }
}
