/*
 * Measures the radiated transmit power of a Qualcomm WLAN device on 2.4 GHz channel 6 and turns it
 * into a step result. TestRun fills a measure-process definition and a V2 parameter object, then
 * hands them to a QualcommWlanRadiatedTxAtherosV2 instance along with the cached power meter, cal
 * table, model, port and interface type. It runs that instance and passes its powerReading to the
 * virtual ProcessReadings, which here only checks the WLAN_2.4GHZ limits. The calibration subclass
 * overrides ProcessReadings and reads wlanTxTestParameters and technology. Any exception is logged
 * and becomes a failed step.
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
    /// Radiated Tx test for Qualcomm platforms at 2G channel 6 using the TLV2
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_CH6_Test_TLV2 : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        /// <summary>
        /// Replaced on each TestRun call and read afterwards by ProcessReadings overrides, so it
        /// holds this run's settings only once TestRun has got that far.
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosV2Parameters wlanTxTestParameters;
        private string TAG => GetType().FullName;
        /// <summary>
        /// The calibration subclass also passes this as the technology key of its cal-table lookup.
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
                // Stable criteria with an Average return, 3 readings to meet it, a 0.5 maximum
                // delta and a timeout of 10 decide when a reading is accepted; the 5 GHz tests ask
                // for 5 readings.
                measureTxPowerProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measureTxPowerProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measureTxPowerProcess.ProcessName = "TX_POWER";
                measureTxPowerProcess.ReadingsToMeetCriteria = 3;
                measureTxPowerProcess.Resolution = 0.1;
                measureTxPowerProcess.StabilityMaxDeltaAllowed = 0.5;
                measureTxPowerProcess.Timeout = 10;
                measureTxPowerProcess.LoggingHandler = Testapplication.Logger.LogMessage;
                // Left as NaN in the measure process; pass or fail is decided afterwards in
                // ProcessReadings.
                measureTxPowerProcess.HighLimit = double.NaN;
                measureTxPowerProcess.LowLimit = double.NaN;

                wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosV2Parameters();
                wlanTxTestParameters.MeasureProcessTxPower = measureTxPowerProcess;
                wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.WlanChannel = 6;
                wlanTxTestParameters.DisableModule = YesNoParameter.No;
                wlanTxTestParameters.MeasureEvm = YesNoParameter.No;
                wlanTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;
                wlanTxTestParameters.MeasureIqOriginOffset = YesNoParameter.No;
                wlanTxTestParameters.MeasModuleDrain = YesNoParameter.No;
                wlanTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;
                wlanTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;
                wlanTxTestParameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // Unlike the 5 GHz tests, which fix 15, this level comes from GetDefault and is
                // converted to Int16, so a fractional setting cannot pass through as is; a failed
                // conversion lands in the catch and fails the step.
                wlanTxTestParameters.OutputPower = Convert.ToInt16(GetDefault(device, "WLAN_2.4GHZ_Tx_ExpPwr", "15"));
                wlanTxTestParameters.PacketSize = 1500;
                wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.TX99;
                wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;                
                wlanTxTestParameters.UseP2kTestCommandRouter = GetDefault(device, "Wlan_UseP2kTestCommandRouter_true_false", true);
                //new parameters for TLV2 test
                wlanTxTestParameters.Standard = WlanStandardType.WLAN_80211_N;
                wlanTxTestParameters.DataRate = WlanDataRateType.MCS0_20;
                wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.HT40;

                // Every parameter, above all UseP2kTestCommandRouter, must be set before this
                // line, because the constructor reads the router flag into its command objects.
                QualcommWlanRadiatedTxAtherosV2 testInstance = new QualcommWlanRadiatedTxAtherosV2(wlanTxTestParameters);
                testInstance.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                testInstance.SetCalTable(rfCalTable);
                testInstance.SetModel(device.Model);
                testInstance.SetPortNumber(device.PortNumber);
                testInstance.SetInterfaceType(deviceInterfaceType);
                // The same cached "powerMeter" entry given to the instance above is also kept in
                // the inherited powerMeter field.
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                double labOverride = GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");
                testInstance.Execute();
                // powerReading is read right after Execute; this class's ProcessReadings or a
                // calibration override turns it into the step result.
                result = ProcessReadings(testInstance.powerReading, device);
            }
            catch (Exception e)
            {
                // Catches every exception, including those from Execute and from ProcessReadings
                // overrides, logs message and stack trace, and reports a failed step instead of
                // propagating.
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
            // The raw reading is judged against the WLAN_2.4GHZ limits; the calibration subclass
            // replaces this with a factor computation.
            StepResult result = CheckLimits(device, "WLAN_2.4GHZ", TxPower);
            Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return result;
        }
    }
}
