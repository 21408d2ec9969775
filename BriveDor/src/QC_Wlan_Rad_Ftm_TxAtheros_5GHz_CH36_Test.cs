/*
 * Runs one radiated WLAN 5 GHz channel 36 Tx power measurement on an Atheros device and then
 * either checks or calibrates with it. TestRun builds the measurement and test parameters,
 * executes the radiated Tx object with the cached power meter and the cal table, and passes the
 * reading to ProcessReadings. It also passes whether calibration is running. In calibration the
 * stored uplink cal factor is shifted and written back; otherwise the power is checked against the
 * WLAN_5GHZ limits. Unlike the no-init test in this document, there is no retry and no module
 * recovery.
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
using System.Collections.Generic;
using testapplication;

namespace BriveDor
{
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH36_Test : RfTest
    {
        protected ZendaZa.SignalType technology = SignalType.WLAN;
        protected ICitUser citUser;
        protected QualcommWlanRadiatedTxAtherosParameters wlanTxTestParameters;
        private string TAG { get { return GetType().FullName; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Skipped;
            // Used only to ask, once the measurement is done, whether the cache says calibration
            // is running.
            Testapplication_NSFT nsft = new Testapplication_NSFT();
            try
            {
                ////////WLAN specific parameters//////////

                //measurement criteria
                //Note:  Default parameters could change based on test system calibration.  Review Measure File Name results and measure set-up to insure proper parameters are used.
                MeasureProcessParameters measureProcessTxPowerParameters = new MeasureProcessing.MeasureProcessParameters();
                // Stable, averaged measurement needing three readings, with a resolution of 0.1,
                // an allowed delta of 0.4 and a timeout of 5.
                measureProcessTxPowerParameters.MeasureCriteria = MeasureCriteria.Stable;
                measureProcessTxPowerParameters.MeasureReturnType = MeasureReturnType.Average;
                measureProcessTxPowerParameters.ProcessName = "TX_POWER";
                measureProcessTxPowerParameters.ReadingsToMeetCriteria = 3;
                measureProcessTxPowerParameters.Resolution = 0.1;
                measureProcessTxPowerParameters.StabilityMaxDeltaAllowed = 0.4;
                measureProcessTxPowerParameters.Timeout = 5;
                measureProcessTxPowerParameters.LoggingHandler = new MeasLogging(Testapplication.Logger.LogMessage);

                wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosParameters();

                wlanTxTestParameters.MeasureProcessTxPower = measureProcessTxPowerParameters;
                wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_5G;
                wlanTxTestParameters.WlanChannel = 36;
                wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                // TestRun calls Execute directly, so this mode does not choose the execution path
                // here.
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // Target power for calibration: the new cal factor moves by OutputPower minus the
                // measured power.
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.PacketSize = 1500;
                wlanTxTestParameters.TxMode = WlanTlvTxCommand.TxModeType.Continuous;
                wlanTxTestParameters.Path = WlanTlvTxCommand.TxPathType.Primary;
                wlanTxTestParameters.UseP2kTestCommandRouter = true;
                wlanTxTestParameters.DataRate = WlanDataRateType.EIGHTZEROTWOONEONA_24MBPS;
                wlanTxTestParameters.WlanTxMode = WlanTlv.WlanModeType.OFDM;

                QualcommWlanRadiatedTxAtheros wlan = new QualcommWlanRadiatedTxAtheros(wlanTxTestParameters);
                wlan.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                wlan.SetCalTable(rfCalTable);
                wlan.SetModel(device.Model);
                wlan.SetPortNumber(device.PortNumber);
                wlan.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
                powerMeter = cache.Read<IPowerMeter>("powerMeter");
                double powerSetLevel = GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");
                wlan.Execute();

                // IsRunningCalibration is read after the measurement, so both modes make the same
                // Tx run and differ only in how the reading is processed.
                stepResult = ProcessReadings(wlan.powerReading, device, nsft.IsRunningCalibration(cache));
            }
            catch (Exception exc)
            {
                Log.Debug(TAG, " Exception found during WlanRadiatedRf " + exc.Message + Environment.NewLine + exc.StackTrace);
                // Any failure, including a missing cal entry inside ProcessReadings, ends the
                // single attempt as Aborted; the message and stack trace are logged.
                stepResult = StepResult.Aborted;
            }

            return stepResult;
        }

        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            // Starts as Passed, but each branch overwrites it with a limit check.
            StepResult stepResult = StepResult.Passed;
            if (isRunningCalibration)
            {
                double targetLvl = this.wlanTxTestParameters.OutputPower;
                double calFactor = -99.9;
                double oldCalFactor = -99.9;
                List<string> cal = new List<string>();
                // Reads the stored Uplink factor for model, band and channel; the value is the
                // second comma-separated field of the first entry. An empty result or a
                // non-numeric field throws.
                oldCalFactor = Convert.ToDouble(rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), ZendaZa.RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null)[0].Split(',')[1]);
                Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + oldCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);
                // Example: stored 10, target 15, measured 16.2 gives 10 - (15 - 16.2) = 11.2, so a
                // device reading high raises the factor.
                calFactor = oldCalFactor - (targetLvl - TxPower);
                Log.Debug(TAG, "Calibrate-Target = " + targetLvl);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + calFactor);

                stepResult = CheckLimits(device, "WLAN_5GHZ_Cal", calFactor);

                // The factor is stored even when the limit check fails, under Uplink as it was
                // read.
                rfCalTable.StoreCalFactor(device.Model + "," + wlanTxTestParameters.WlanBand + ",Uplink," + wlanTxTestParameters.WlanChannel + "," + calFactor);
            }
            else
            {
                // Without calibration the measured power itself is checked against WLAN_5GHZ, and
                // the cal table is not touched.
                stepResult = CheckLimits(device, "WLAN_5GHZ", TxPower);
                Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return stepResult;
        }

    }

}
