/*
 * Measures radiated 5 GHz WLAN transmit power on channel 149 with a QualcommWlanRadiatedTxAtheros
 * driver, and in the Cal subclass turns the reading into a new cal factor. TestRun builds the
 * measurement and TX parameters, runs the driver once with a full Execute and passes its
 * powerReading to the virtual ProcessReadings. The base check compares raw power with the
 * WLAN_5GHZ limits. The Cal override shifts the stored factor by target minus measured, checks it
 * against WLAN_5GHZ_Cal and stores it. There is a single attempt, with no retry and no module
 * toggling.
 */
namespace BriveDor
{
    using System;
    using System.Collections.Generic;
    using global::Moto;
    using ZendaZa;
    using System.Threading;
    using Pritatro.NexTestEquipment.TestSet;
    using PnPDeviceManagement;
    using System.Diagnostics;
    using testcommandsharp;
    using testapplication;
    using file = System.IO;

    /// <summary>
    /// class to test for QC_Wlan TX
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH149_Cal :
        QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH149_Test
    {
        /// <summary>
        /// Uses the runtime type's full name, so logs name the class that actually ran.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// used to process the power readings.
        /// </summary>
        /// <param name="TxPower"></param>
        /// <param name="device"></param>
        protected override StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult sr = 0;
            // The target is OutputPower (15), set by TestRun. The table key uses WlanBand and
            // WlanChannel from the same parameter object.
            double TargetPower = this.wlanTxTestParameters.OutputPower;
            double CalibratedVal = -99.9;
            double cal_Factor = -99.9;
            List<string> TempCalList = new List<string>();

            TempCalList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), this.wlanTxTestParameters.WlanBand.ToString(), RfDirection.Uplink, this.wlanTxTestParameters.WlanChannel.ToString(), null);
            // Only the first entry's second comma-separated field is used. An empty list throws,
            // and TestRun's catch reports Failed.
            cal_Factor = Convert.ToDouble(TempCalList[0].Split(',')[1]);

            Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + cal_Factor);
            Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

            // For example, factor 20.5, target 15 and measured 15.3 give 20.5 - (15 - 15.3) =
            // 20.8.
            CalibratedVal = cal_Factor - (TargetPower - TxPower);
            Log.Debug(TAG, "Calibrate-Target = " + TargetPower);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + CalibratedVal);

            sr = CheckLimits(device, "WLAN_5GHZ_Cal", CalibratedVal);

            // The factor is stored whatever the limit check returned, in the
            // "model,band,Uplink,channel,value" form.
            rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.WlanBand + ",Uplink," + this.wlanTxTestParameters.WlanChannel + "," + CalibratedVal);
            return sr;
        }
    }

    /// <summary>
    /// Class to test QC_Wlan RF test
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_CH149_Test : RfTest
    {        
        protected ICitUser citUser;
        protected QualcommWlanRadiatedTxAtherosParameters wlanTxTestParameters;

        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// This is a test, which measures TX power of wlan test.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult sr = 0;
            try
            {
                // Finer settings than the CW tests: resolution 0.1, a stability delta of 0.4 and a
                // timeout of 5. No high or low limit is set here.
                MeasureProcessing.MeasureProcessParameters mpp = new MeasureProcessing.MeasureProcessParameters();
                mpp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                mpp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                mpp.ProcessName = "TX_POWER";
                mpp.ReadingsToMeetCriteria = 3;
                mpp.Resolution = 0.1;
                mpp.StabilityMaxDeltaAllowed = 0.4;
                mpp.Timeout = 5;
                mpp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);

                wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosParameters();

                wlanTxTestParameters.MeasureProcessTxPower = mpp;
                wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_5G;
                wlanTxTestParameters.WlanChannel = 149;
                wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.PacketSize = 1500;
                wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.Continuous;
                wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Secondary;
                wlanTxTestParameters.UseP2kTestCommandRouter = true;
                wlanTxTestParameters.DataRate = WlanDataRateType.DATA_RATE_6MBPS;
                wlanTxTestParameters.WlanTxMode =  QualcommCommands.WlanTlv.WlanModeType.OFDM;

                QualcommWlanRadiatedTxAtheros wRcp = new QualcommWlanRadiatedTxAtheros(wlanTxTestParameters);

                wRcp.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                wRcp.SetCalTable(rfCalTable);
                wRcp.SetModel(device.Model);
                wRcp.SetPortNumber(device.PortNumber);
                wRcp.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB);
                this.powerMeter = cache.Read<IPowerMeter>("powerMeter");

                GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");
            
                // A single full Execute with no retry loop, so one failure decides the result.
                wRcp.Execute();
                
                sr = ProcessReadings(wRcp.powerReading, device);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and reported as Failed.
                Log.Debug(TAG, " Exception found during WlanRadiatedRf "+ex.Message+System.Environment.NewLine+ex.StackTrace);
                sr = StepResult.Failed;
            }

            return sr;

         }

        /// <summary>
        /// process wlan readings and check them against the limits
        /// </summary>
        /// <param name="TxPower"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult sr; 
            // On the plain test path the measured power itself is checked against the WLAN_5GHZ
            // limits.
            sr = CheckLimits(device, "WLAN_5GHZ", TxPower);
            Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return sr;
        }

        /// <summary>
        /// The technology key the Cal subclass passes to the cal table lookup.
        /// </summary>
        protected SignalType technology = SignalType.WLAN;
    }
}
