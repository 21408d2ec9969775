/*
 * Turns the channel 39 Bluetooth RSSI reading into a calibration loss value by overriding
 * ProcessReadings of the CH39 test, which measures and then hands over the reading. The new value
 * is limit-checked and then written back to the cal table.
 */
using System;
using ZendaZa;
using Moto;
using System.Diagnostics;
using Pritatro.NexTestEquipment.TestSet;
using PnPDeviceManagement;

namespace BriveDor
{
    public class QC_BT_RadiatedRxQuality_CH39_Cal : QC_BT_RadiatedRxQuality_CH39_Test
    {
        protected override StepResult ProcessReadings(double rssi, IDevice device)
        {
            StepResult retVal = default(StepResult);
            double minSpecLSL = GetLSL(device, "BT_RX_RSSI");
            double maxSpecUSL = GetUSL(device, "BT_RX_RSSI");
            double targetRSSI = minSpecLSL + ((maxSpecUSL - minSpecLSL) / 2);
            double measuredLoss = -99.9;
            double calFactor = -99.9;

            // Takes the second comma field of the first matching cal-table entry. An empty list or
            // a non-numeric field throws, which TestRun's catch turns into Failed.
            calFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), btRxTestParameters._band.ToString(), RfDirection.Downlink, btRxTestParameters._channel.ToString())[0].Split(',')[1]);
            Log.Debug(TAG, "Calibrate-Original BT CAL Factor = " + calFactor);
            Log.Debug(TAG, "Calibrate-RX RSSI measurement = " + rssi);
            // For example, limits -80 and -60 give a target of -70. With a cal factor of 30 and an
            // RSSI of -72, the loss is 30 - (-70 - -72) = 28.
            measuredLoss = calFactor - (targetRSSI - rssi);
            Log.Debug(TAG, "Calibrate-Target = " + targetRSSI);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + measuredLoss);
            retVal = CheckLimits(device, "BT_RX_RSSI_Cal", measuredLoss);
            //Calibrate factor
            rfCalTable.StoreCalFactor(device.Model + "," + btRxTestParameters._band.ToString() + ",Downlink," + btRxTestParameters._channel + "," + measuredLoss);
            return retVal;
        }
    }
}
