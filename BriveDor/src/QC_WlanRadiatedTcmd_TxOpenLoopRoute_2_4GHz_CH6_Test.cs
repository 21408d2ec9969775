/*
 * Runs a radiated WLAN transmit check on 2.4 GHz channel 6 and, in a derived calibration variant,
 * turns the same reading into a new path-loss factor. TestRun fills in a measurement process and a
 * transmit parameter set, configures a QualcommWlanRadiatedTxOpenLoopTCMDRoute with the cached
 * power meter, cal table, model and port, executes it, and passes its powerReading to the virtual
 * ProcessReadings. The base class checks that reading against the "WLAN_2.4GHZ" limits. The Cal
 * subclass instead derives a loss from the stored cal factor, checks it against "WLAN_2.4GHZ_Cal"
 * limits and stores it.
 */
using System;
using System.Collections.Generic;

using Moto;
using ZendaZa;
using System.IO;
using System.Threading;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using testapplication;
using PnPDeviceManagement;
using static BriveDor.QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters;
using System.Diagnostics;

namespace BriveDor
{
    public class QC_WlanRadiatedTcmd_TxOpenLoopRoute_2_4GHz_CH6_Test : RfTest
    {
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN;

        protected ICitUser citUser;
        protected QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters wlanTxTestParameters;

        /// <summary>
        /// Resolves to the runtime type's full name, so log lines from the base methods carry the
        /// subclass name when the Cal variant runs.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// Any exception, including one thrown inside ProcessReadings, is caught below and turns
        /// the step into Failed instead of propagating.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            try
            {
                MeasureProcessing.MeasureProcessParameters measureProcess;

                measureProcess = new MeasureProcessing.MeasureProcessParameters();
                // Readings count as done once 3 of them stay within 0.4 of each other, and their
                // average is returned; Timeout bounds how long the process may keep trying.
                measureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measureProcess.ProcessName = "TX_POWER";
                measureProcess.ReadingsToMeetCriteria = 3;
                measureProcess.Resolution = 0.1;
                measureProcess.StabilityMaxDeltaAllowed = 0.4;
                measureProcess.Timeout = 5;
                measureProcess.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                wlanTxTestParameters = new QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters();
                wlanTxTestParameters.MeasureProcessTxPower = measureProcess;
                wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.WlanChannel = 6;
                wlanTxTestParameters.DataRate = 5;
                wlanTxTestParameters.DisableModule = YesNoParameter.No;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // The Cal subclass reads OutputPower back as the level the box was asked to
                // transmit, so changing it here shifts every calculated loss.
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.packetSize = 1500;
                wlanTxTestParameters.modeOfTx = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.txMode.CCK;
                wlanTxTestParameters.Path = TxPath.Primary;
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");
                // The route must receive its meter, cal table, model, port and interface type
                // before Execute, which uses them to produce powerReading.
                QualcommWlanRadiatedTxOpenLoopTCMDRoute wlanTestInterface = new QualcommWlanRadiatedTxOpenLoopTCMDRoute(wlanTxTestParameters);
                wlanTestInterface.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                wlanTestInterface.SetCalTable(rfCalTable);
                wlanTestInterface.SetModel(device.Model);
                wlanTestInterface.SetPortNumber(device.PortNumber);
                wlanTestInterface.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.COM_CLASS_INTERFACE_TYPE);
                powerMeter = cache.Read<IPowerMeter>("powerMeter");
                GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");
                wlanTestInterface.Execute();
                // The result of ProcessReadings replaces the initial Passed, so the step outcome
                // is decided by the limit check alone.
                result = ProcessReadings(wlanTestInterface.powerReading, device);


            }

            catch (Exception e)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + e.Message);
                result = StepResult.Failed;
            }


            return result;

        }

        /// <summary>
        /// Overridable hook receiving the single averaged power reading; this version just checks
        /// it against the "WLAN_2.4GHZ" limits.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return result;
        }
    }


        public class QC_WlanRadiatedTcmd_TxOpenLoopRoute_2_4GHz_CH6_Cal : QC_WlanRadiatedTcmd_TxOpenLoopRoute_2_4GHz_CH6_Test
    {
        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// Derives the new loss from the existing factor and the gap between the requested and
        /// measured power, rather than checking the power itself.
        /// </summary>
        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult result = StepResult.Passed;
            double measured_level = wlanTxTestParameters.OutputPower; //level the test box output
            double calculated_loss = -99.9; //new output of cal
            double calFactor = -99.9;
            

            List<string> calFactorList = new List<string>();

            // Takes the first entry returned for this model, band, uplink and channel, and parses
            // its second comma-separated field; an empty list or a non-numeric field throws, which
            // TestRun turns into Failed.
            calFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(),
                                                      RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(',')[1]);

            Moto.Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + calFactor);
            Moto.Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
            // Example: a stored factor of 20, a requested level of 15 and a measured power of 12.5
            // give 20 - (15 - 12.5) = 17.5.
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
