/*
 * Measures a device's radiated Bluetooth transmit power. The power meter is tuned to 2412 with its
 * uplink corrections cleared, and the device is told to transmit a continuous wave. Five readings
 * are averaged, and ProcessReadings turns the average into a verdict. The base ProcessReadings
 * subtracts the stored cal factor and then checks the BT_TX_PWR limits.
 * BtXclockRadiatedCalibrateRf overrides it to compute and store that factor instead.
 */
using System;
using Microsoft.Win32;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using Calc;
using System.Threading;

namespace BriveDor
{
    public class BtXclockRadiatedTestRf : RfTest
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult ret = StepResult.Passed;
            try
            {
                double TxPower_dBm = -99.9;
                double TxPowerAvg = 0;
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("2412"));
                powerMeter.PowerMeterClearRfCorrections("", RfDirection.Uplink.ToString());
                blan.BT_Start_Tx(10);//cw, channel 10 = 2412
                Thread.Sleep(1000);

                TxPowerAvg = 0;
                for (int i = 0; i < 5; i++)
                {
                    TxPower_dBm = powerMeter.PowerMeterReadPower();//Measure power
                    //Power readings are not consistent, take average
                    Log.Debug(TAG, "BT Measurement [" + i + "]= " + TxPower_dBm);
                    TxPowerAvg += TxPower_dBm;
                }

                // The guard only skips dividing a sum of exactly zero. Any other sum is divided by
                // the five readings: 10+11+9+10+10 = 50 gives 10.
                if (TxPowerAvg != 0)
                {
                    TxPowerAvg /= 5;
                }

                Log.Debug(TAG, "BT Avg Measurement " + TxPowerAvg);

                ret = ProcessReadings(TxPowerAvg, device);
                //Stop CW
                blan.BT_Stop_Tx();
            }
            catch (Exception)
            {
                // Any failure, including one inside ProcessReadings, is replaced by this generic
                // exception. In that case BT_Stop_Tx is not reached.
                throw new Exception("Exception found during BtXclockRadiatedTestRf");
            }
            return ret;
        }

        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            double TxPowerOut = -99.9;
            double calFactor = -99.9;

            //READ THE CAL FACTOR
            rfCalTable.GetWLANCalFactor(device.Model, "BT", Convert.ToDouble("2412"), ref calFactor);
            // The output power is the averaged reading minus the model's stored BT cal factor for
            // 2412.
            TxPowerOut = TxPower - calFactor;
            return CheckLimits(device, "BT_TX_PWR", TxPowerOut);
        }
    }
}
