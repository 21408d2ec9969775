/*
 * Measures the radiated continuous-wave transmit power of WLAN channel 1 in the 2.4 GHz band and
 * checks it against limits. TestRun fills a measurement profile and a parameter object, builds a
 * QualcommWlanCwRadiatedTx from them, and gives it the cached power meter, cal table, model, port
 * and interface type. It then runs the object and passes its power reading to ProcessReadings. Any
 * exception on this path is logged and becomes a Failed result.
 */
using System;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using ZendaZa;
using testapplication;

namespace BriveDor
{
    public class QC_WlanRadiatedFtm_TxCW_2_4GHz_CH1_Test : RfTest
    {
        /// <summary>
        /// Uses the runtime type, so a subclass logs under its own full name.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN;
        protected ICitUser citUser;
        protected QualcommWlanCwRadiatedTxParameters wlanTxTestParameters;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Failed;

            // Get parameters
            try
            {
                #region Measure Process Values
                // This profile is read by MeasureProcess inside
                // QualcommWlanCwRadiatedTx.MeasurePower. That method keeps reading the meter until
                // the profile reports done, and throws if the readings end unstable.
                MeasureProcessParameters measureProcess = new MeasureProcessParameters();

                measureProcess.MeasureCriteria = MeasureCriteria.Stable;
                measureProcess.MeasureReturnType = MeasureReturnType.Average;
                measureProcess.ProcessName = "TX_POWER";
                measureProcess.ReadingsToMeetCriteria = 3;
                measureProcess.Resolution = 0.1;
                measureProcess.StabilityMaxDeltaAllowed = 0.4;
                measureProcess.Timeout = 5;
                measureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
                #endregion
                wlanTxTestParameters = new QualcommWlanCwRadiatedTxParameters();
                wlanTxTestParameters.MeasureProcessTxPower = measureProcess;
                // WlanBand is a view over Band, so these two lines store the same 2.4 GHz value
                // twice.
                wlanTxTestParameters.Band = RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.WlanChannel = 1;
                // Off selects the CW branch of TxOn. That branch stops packet transmission and
                // sends a tone waveform instead of 802.11 frames.
                wlanTxTestParameters.WlanModulationState = testcommandsharp.OnOff.Off;
                // Only the RF gain is set here. The digital gain and waveform amplitude that TxOn
                // also sends are not assigned in this method.
                wlanTxTestParameters.wlanSetTxRfWaveformGainrfGain = 22;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // InitRfAnalyzer gives this spec's HighLimit to the meter as the expected power,
                // so the spec must be present before the run.
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");

                QualcommWlanCwRadiatedTx wlanTx = new QualcommWlanCwRadiatedTx(wlanTxTestParameters);

                wlanTx.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                wlanTx.SetCalTable(rfCalTable);
                wlanTx.SetModel(device.Model);
                wlanTx.SetPortNumber(device.PortNumber);
                wlanTx.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.VENDOR_SPECIFIC);
                powerMeter = cache.Read<IPowerMeter>("powerMeter");

                // OperatingMode was set to Test above, so Execute runs. A mode other than the two
                // listed throws, and the catch below turns that into Failed.
                if (wlanTxTestParameters.OperatingMode == QualcommWlanCwRadiatedTxParameters.operatingMode.Test)
                    wlanTx.Execute();
                else if (wlanTxTestParameters.OperatingMode == QualcommWlanCwRadiatedTxParameters.operatingMode.Test_No_InitDevice)
                    wlanTx.ExecuteNoInitDevice();
                else
                    throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, string.Format("Operating mode '{0}' is not supported", wlanTxTestParameters.OperatingMode), System.Diagnostics.TraceEventType.Critical);

                double tempTxPower = wlanTx.powerReading;
                // Limit checking happens in ProcessReadings, so a reading that is out of limits
                // fails without an exception.
                result = ProcessReadings(tempTxPower, device);
            }


            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                result = StepResult.Failed;
            }
            return result;
        }

        /// <summary>
        /// This hook can be overridden. Here it checks TxPower against the "WLAN_2.4GHZ" limits and
        /// logs the value after the check.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult success;
            success = CheckLimits(device, "WLAN_2.4GHZ", TxPower);
            Moto.Log.Debug(TAG, "WLAN test TX Power " + TxPower.ToString());
            return success;

        }
    }
}
