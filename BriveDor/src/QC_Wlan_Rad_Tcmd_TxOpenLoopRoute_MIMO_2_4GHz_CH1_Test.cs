/*
 * Measures radiated 2.4 GHz WLAN transmit power on channel 1 through the open-loop TCMD route on
 * the MIMO path and grades it against the WLAN_2.4GHZ limits. TestRun prepares a stability-based
 * measurement setup and CCK transmit parameters, then wires the tool to the cached power meter,
 * port, interface type, cal table and model. It executes the tool and passes powerReading to the
 * virtual ProcessReadings. Any exception makes the step Failed. This class declares no technology
 * field.
 */
using System;
using testcommandsharp;
using System.Media;

namespace BriveDor
{
    public class QC_Wlan_Rad_Tcmd_TxOpenLoopRoute_MIMO_2_4GHz_CH1_Test : RfTest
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
        /// Kept as a field so a ProcessReadings override can read the band and channel.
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
                // Stable mode averages 3 consecutive readings that agree within 0.4 at 0.1
                // resolution, with a timeout of 5.
                measurePowerParams.ReadingsToMeetCriteria = 3;
                measurePowerParams.Resolution = 0.1;
                measurePowerParams.StabilityMaxDeltaAllowed = 0.4;
                measurePowerParams.Timeout = 5;
                measurePowerParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                // PARAMETERS
                wlanTxTestParameters = new QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters();
                wlanTxTestParameters.MeasureProcessTxPower = measurePowerParams;
                wlanTxTestParameters.WlanBand = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.WlanChannel = 1;
                wlanTxTestParameters.DataRate = 5;
                wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // Requests 15 output power as CCK at data-rate index 5 with 1500-byte packets on
                // the MIMO path.
                wlanTxTestParameters.OutputPower = 15;
                wlanTxTestParameters.packetSize = 1500;
                wlanTxTestParameters.modeOfTx = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.txMode.CCK;
                wlanTxTestParameters.Path = QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters.TxPath.MIMO;
                // The pass window comes from the model detail file's WLAN_2.4GHZ spec.
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");

                // TEST
                QualcommWlanRadiatedTxOpenLoopTCMDRoute wlanTxTest = new QualcommWlanRadiatedTxOpenLoopTCMDRoute(wlanTxTestParameters);

                wlanTxTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                wlanTxTest.SetPortNumber(device.PortNumber);
                wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
                wlanTxTest.SetCalTable(rfCalTable);
                wlanTxTest.SetModel(device.Model);
                // The same cached meter object is kept in the inherited powerMeter field.
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");
                // Execute runs only after the meter, port, interface, cal table and model are set.
                wlanTxTest.Execute();

                // A subclass override, if any, handles the reading here.
                retValue = ProcessReadings(wlanTxTest.powerReading, device);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                // Failures in setup, execution or grading all return Failed, with only the message
                // logged.
                retValue = ZendaZa.StepResult.Failed;
            }


            return retValue;
        }
        
        /// <summary>
        /// The default checks the raw power against WLAN_2.4GHZ and logs it.
        /// </summary>
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult retValue = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power "+TxPower);

            return retValue;
        }
    }
}
