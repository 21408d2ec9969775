/*
 * Calibrates the uplink path loss for 2.4 GHz channel 6 by overriding ProcessReadings of its test
 * base class. It reads the first stored cal factor for this model, band and channel, corrects it
 * by the gap between the requested output power and the measured power, checks the result against
 * the "WLAN_2.4GHZ_Cal" limits and writes it back to the cal table.
 */
using System;
using System.Collections.Generic;

using Moto;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using PnPDeviceManagement;

namespace BriveDor
{
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH6_Cal : QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH6_Test
    {


        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = StepResult.Passed;
            double measured_level = wlanTxTestParameters.OutputPower; //level the test box output
            double calculated_loss = -99.9; //new output of cal
            double calFactor = -99.9;


            List<string> calFactorList = new List<string>();

            // Parses the second comma-separated field of the first returned entry; an empty result
            // or a non-numeric field throws here, before anything is stored.
            calFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(),
                                                      RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(',')[1]);

            Moto.Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + calFactor);
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // A measured power 2 below the requested level lowers the stored factor by 2, for
            // example 20 becomes 18.
            calculated_loss = (calFactor - (measured_level - TxPower));
            Moto.Log.Debug(TAG, "Calibrate-Target = " + measured_level);
            Moto.Log.Debug(TAG, "Calibrate-Calculated loss = " + calculated_loss);

            result = CheckLimits(device, "WLAN_2.4GHZ_Cal", calculated_loss);

            //cal will store even if it fails, error will call off test
            rfCalTable.StoreCalFactor(device.Model + "," +
               wlanTxTestParameters.WlanBand + ",Uplink," +
               wlanTxTestParameters.WlanChannel + "," +
               calculated_loss);

            return result;
        }
    }
}
