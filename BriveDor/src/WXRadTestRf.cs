/*
 * Measures radiated WLAN 2.4 GHz transmit power at 2412 MHz through blan and the power meter.
 * TestRun sets up the meter, starts TX, averages five readings, passes the average to
 * ProcessReadings and then stops TX. ProcessReadings subtracts the stored WLAN24 loss and checks
 * the result against the WLAN_2.4GHZ limits. WXRadCalRf overrides it to derive and store that loss
 * from the same readings. On an exception TestRun stops TX, logs the error and returns Failed. For
 * certain power-meter messages it also shows operator instructions through the ICitUser read from
 * the cache.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;


namespace BriveDor
{
    /// <summary>
    /// Radiated 2.4 GHz test using WLAN_Xplay_Tx(1, 0, ...) for TX on and TX off.
    /// </summary>
    public class WXRadTestRf : RfTest
    {
        /// <summary>
        /// Assigned only in the exception handler, from the cache entry "citUser", just before a
        /// dialog is shown.
        /// </summary>
        protected ZendaZa.ICitUser citUser;
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }
        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult functionResult = ZendaZa.StepResult.Failed;
            try
            {
                double measurement = -99.9;
                double sum = 0;

                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("2412"));
                powerMeter.PowerMeterClearRfCorrections("", RfDirection.Uplink.ToString());

                blan.WLAN_Xplay_Tx(1, 0, true);
                // Gives the transmitter a second to settle before the first meter reading.
                System.Threading.Thread.Sleep(1000);

                sum = 0;
                for (int i = 0; i < 5; i++)
                {
                    measurement = powerMeter.PowerMeterReadPower();
                    Torlalio.Log.Debug(TAG, "WLAN Measurement [" + i + "]= " + measurement);
                    sum += measurement;
                }

                // The sum of five readings is divided by five, and a zero sum stays zero. For
                // example, 14, 15, 16, 15 and 15 give 15.
                if (sum != 0)
                    sum = sum / 5;

                Torlalio.Log.Debug(TAG, "WLAN Avg Measurement " + sum);

                functionResult = ProcessReadings(sum, device);

                // Called only after ProcessReadings returns.
                blan.WLAN_Xplay_Tx(1, 0, false);
                
            }
            catch (Exception e)
            {
                // Errors from turning TX off are discarded, so the handler goes on to log and
                // classify the original exception.
                try { blan.WLAN_Xplay_Tx(1, 0, false); } catch (Exception) { }
                Torlalio.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + e.Message);
                functionResult = ZendaZa.StepResult.Failed;
                // The message checks are separate ifs, so a message that contains several markers
                // shows each matching dialog in turn.
                if (e.Message.Contains("BLANK SERIAL NUMBER"))
                {
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string tmpInstructions = "1.Select Options Menu.";
                    tmpInstructions += "\n2.Select Use Case tab.";
                    tmpInstructions += "\n3.Type Power Meter serial number on 'Power Meter Serial Number' box using only digits 0-9, no letters";
                    tmpInstructions += "\n";

                    // The full steps are passed to Ok first. Info then gets only the first step,
                    // under the same title.
                    citUser.Ok(tmpInstructions, "Power Meter Setup");

                    tmpInstructions = "1.Select Options Menu.";

                    citUser.Info(tmpInstructions, "Power Meter Setup");
                }

                if (e.Message.Contains("ALPHANUMERIC SERIAL NUMBER"))
                {
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string tmpInstructions = "1.Select Options Menu.";
                    tmpInstructions += "\n2.Select Use Case tab.";
                    tmpInstructions += "\n3.Type Power Meter serial number on 'Power Meter Serial Number' box using only digits 0-9, no letters";
                    tmpInstructions += "\n";

                    citUser.Ok(tmpInstructions, "Power Meter Setup");

                    tmpInstructions = "1.Select Options Menu.";

                    citUser.Info(tmpInstructions, "Power Meter Setup");
                }

                if (e.Message.Contains("NOT AVAILABLE"))
                {
                    citUser = cache.Read<ZendaZa.ICitUser>("citUser", null);

                    string tmpInstructions = "POWER METER not Available";

                    tmpInstructions += "\n1.The power meter has not been detected.";
                    tmpInstructions += "\n2.Please restart the computer and start BelreLio again";
                    tmpInstructions += "\n";
                    // The exception text is appended so the operator sees the meter's own message.
                    tmpInstructions += "\nError: " + e.Message;

                    citUser.Ok(tmpInstructions, "Power Meter not available");
                }
            }

            return functionResult;
        }


        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            double calTxPower = -99.9;
            double nomCalFactor = -99.9;


            // The WLAN24 band and the 2412 frequency must match the fields of the record that
            // WXRadCalRf stores.
            rfCalTable.GetWLANCalFactor(device.Model, "WLAN24", 2412, ref nomCalFactor);
            calTxPower = TxPower - nomCalFactor;

            // For example, an average of 13 with a stored factor of -2 gives 15, which CheckLimits
            // tests against WLAN_2.4GHZ.
            ZendaZa.StepResult functionResult = CheckLimits(device, "WLAN_2.4GHZ", calTxPower);

            Torlalio.Log.Debug(TAG, "WLAN Cal Factor " + nomCalFactor);
            Torlalio.Log.Debug(TAG, "WLAN Calibrated TX Power " + calTxPower);
            return functionResult;
        }

    }
}
