/*
 * Measures the radiated transmit power of a Qualcomm WLAN device on 5 GHz channel 149 and turns it
 * into a step result. TestRun builds a measure-process definition and a V2 parameter object, then
 * gives them to a QualcommWlanRadiatedTxAtherosV2 instance together with the cached power meter,
 * cal table, model, port and interface type. It executes that instance and passes its powerReading
 * to the virtual ProcessReadings, which checks the WLAN_5GHZ limits. Derived classes can override
 * ProcessReadings and read the protected wlanTxTestParameters and technology fields. Exceptions
 * are logged and yield a failed step.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using QualcommCommands;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Radiated RF test for Qualcomm platforms.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH149_Test_TLV2 : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        /// <summary>
        /// Rebuilt on each TestRun call, so overrides of ProcessReadings see this run's settings
        /// only when called from TestRun.
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosV2Parameters wlanTxTestParameters;
        private string TAG => GetType().FullName;
        /// <summary>
        /// Kept protected so derived classes can use it as a technology key, as the calibration
        /// variants in this namespace do.
        /// </summary>
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN; //Adding this to avoid errors from RFTest.cs functions

        /// <summary>
        /// Overridden method from Limits_Procedure.cs. This method is called from within the Runtest method in RFTest.cs
        /// </summary>
        /// <param name="device"></param>
        /// <param name="cache"></param>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            try
            {
                //Measure Process
                MeasureProcessing.MeasureProcessParameters measureTxPowerProcess = new MeasureProcessing.MeasureProcessParameters();
                // Stable criteria with an Average return, 5 readings to meet it, a 0.5 maximum
                // delta and a timeout of 10 decide when a reading is accepted; the 2.4 GHz test
                // asks for only 3.
                measureTxPowerProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measureTxPowerProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measureTxPowerProcess.ProcessName = "TX_POWER";
                measureTxPowerProcess.ReadingsToMeetCriteria = 5;
                measureTxPowerProcess.Resolution = 0.1;
                measureTxPowerProcess.StabilityMaxDeltaAllowed = 0.5;
                measureTxPowerProcess.Timeout = 10;
                measureTxPowerProcess.LoggingHandler = Testapplication.Logger.LogMessage;
                // NaN here; the limit decision is made later in ProcessReadings with CheckLimits.
                measureTxPowerProcess.HighLimit = double.NaN;
                measureTxPowerProcess.LowLimit = double.NaN;
                
                wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosV2Parameters();
                wlanTxTestParameters.MeasureProcessTxPower = measureTxPowerProcess;
                wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_5G;
                wlanTxTestParameters.WlanChannel = 149;
                // Yes here, unlike the 2.4 GHz test; in QualcommWlanRadiatedTxAtherosV2 the
                // DisableModule override only writes log messages.
                wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                wlanTxTestParameters.MeasureEvm = YesNoParameter.No;
                wlanTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                wlanTxTestParameters.MeasureIqOriginOffset = YesNoParameter.No;
                wlanTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                wlanTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                wlanTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                wlanTxTestParameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // Fixed at 15, whereas the 2.4 GHz test reads it through GetDefault;
                // InitRfAnalyzer passes this value to the meter as expected power and TxOn uses it
                // as the manual transmit power.
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.PacketSize = 1500;
                wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.TX99;
                wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;                
                wlanTxTestParameters.UseP2kTestCommandRouter = GetDefault(device, "Wlan_UseP2kTestCommandRouter_true_false", true);
                //new parameters for TLV2 test
                wlanTxTestParameters.Standard = WlanStandardType.WLAN_80211_N;
                wlanTxTestParameters.DataRate = WlanDataRateType.MCS0_20;
                wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.HT40;

                // All settings, above all UseP2kTestCommandRouter, must be in place before this
                // line, because the constructor reads the router flag into its command objects.
                QualcommWlanRadiatedTxAtherosV2 testInstance = new QualcommWlanRadiatedTxAtherosV2(wlanTxTestParameters);
                testInstance.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                testInstance.SetCalTable(rfCalTable);
                testInstance.SetModel(device.Model);
                testInstance.SetPortNumber(device.PortNumber);
                testInstance.SetInterfaceType(deviceInterfaceType);
                // Same cached entry as handed to the instance above, also kept in the inherited
                // powerMeter field.
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                double labOverride = GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");
                testInstance.Execute();
                // The reading is taken from the instance immediately after Execute and handed to
                // the virtual ProcessReadings for the verdict.
                result = ProcessReadings(testInstance.powerReading, device);
            }
            catch (Exception e)
            {
                // Any failure in setup, Execute or ProcessReadings is logged with its stack trace
                // and turned into a failed step rather than propagated.
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + e.Message + Environment.NewLine + e.StackTrace);
                result = StepResult.Failed;
            }

            return result;
        }

        /// <summary>
        /// Check limits for final measurement
        /// </summary>
        /// <param name="TxPower"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            // The raw reading is checked against the WLAN_5GHZ limits; a derived class can replace
            // this decision.
            StepResult result = CheckLimits(device, "WLAN_5GHZ", TxPower);
            Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return result;
        }
    }
}
