/*
 * Measures radiated 5 GHz WLAN transmit power on channel 165 through the open-loop TCMD route and
 * grades it against the WLAN_5GHZ limits. TestRun fills a stability-based measurement setup and a
 * parameter object, then wires the tool to the cached power meter, cal table, model and port. It
 * executes the tool and hands its powerReading to the virtual ProcessReadings. A calibration
 * subclass overrides that method and reads OutputPower, WlanBand and WlanChannel from the shared
 * parameter field. Any exception makes the step Failed.
 */
using System;
using testcommandsharp;
using System.Media;

namespace BriveDor
{
    public class QC_WlanRadiatedTcmd_TxOpenLoopRoute_5GHz_CH165_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Set in TestRun and left in place so ProcessReadings overrides can read the band, channel
        /// and requested output power.
        /// </summary>
        protected QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters wlanTxTestParameters;


        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult retValue = ZendaZa.StepResult.Unknown;

            try
            {
                MeasureProcessing.MeasureProcessParameters measurePowerParams = new MeasureProcessing.MeasureProcessParameters();
                measurePowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measurePowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measurePowerParams.ProcessName = "TX_POWER";
                // Stable mode: 3 consecutive readings within 0.4 of each other at 0.1 resolution
                // are averaged, with a timeout of 5.
                measurePowerParams.ReadingsToMeetCriteria = 3;
                measurePowerParams.Resolution = 0.1;
                measurePowerParams.StabilityMaxDeltaAllowed = 0.4;
                measurePowerParams.Timeout = 5;
                measurePowerParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                // PARAMETERS
                wlanTxTestParameters = new QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters();
                wlanTxTestParameters.MeasureProcessTxPower = measurePowerParams;
                wlanTxTestParameters.WlanBand = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_5G;
                wlanTxTestParameters.WlanChannel = 165;
                wlanTxTestParameters.DataRate = 8;
                wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // OutputPower 15 is the power requested from the device, and a calibration
                // subclass uses it as the target. The transmission is no_HT at data-rate index 8
                // with 1500-byte packets on the primary path.
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.packetSize = 1500;
                wlanTxTestParameters.modeOfTx = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.txMode.no_HT;
                wlanTxTestParameters.Path = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.TxPath.Primary;
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_5GHZ");

                // TEST
                QualcommWlanRadiatedTxOpenLoopTCMDRoute wlanTxTest = new QualcommWlanRadiatedTxOpenLoopTCMDRoute(wlanTxTestParameters);
                wlanTxTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                wlanTxTest.SetCalTable(rfCalTable);
                wlanTxTest.SetModel(device.Model);
                wlanTxTest.SetPortNumber(device.PortNumber);
                wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
                // The same cached meter that is handed to the tool is also kept in the inherited
                // powerMeter field.
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");
                // Execute comes last so that all the Set calls above are already applied.
                wlanTxTest.Execute();

                // Dispatches to the subclass override when one exists.
                retValue = ProcessReadings(wlanTxTest.powerReading, device);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                // Any exception, including one from an overridden ProcessReadings, leaves the step
                // Failed.
                retValue = ZendaZa.StepResult.Failed;
            }


            return retValue;
        }

        /// <summary>
        /// A calibration subclass uses this as the technology key when it queries the cal table.
        /// </summary>
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN;

        /// <summary>
        /// The default just limit-checks the raw power against WLAN_5GHZ and logs it.
        /// </summary>
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult retValue = CheckLimits(device, "WLAN_5GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power "+TxPower);

            return retValue;
        }
    }
}
