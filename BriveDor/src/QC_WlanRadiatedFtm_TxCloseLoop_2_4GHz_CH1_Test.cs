/*
 * Measures radiated 2.4 GHz WLAN transmit power on channel 1 with the closed-loop power-control
 * tool and grades the reading against the WLAN_2.4GHZ limits. TestRun builds the stability
 * settings and the parameter object and wires the tool to the cached power meter, cal table, model
 * and port. It then executes the tool and passes its powerReading to the virtual ProcessReadings.
 * A subclass can override that method to turn the reading into a calibration factor. Any exception
 * in these steps becomes a Failed result.
 */
using System;
using testcommandsharp;
using System.Media;

namespace BriveDor
{
    public class QC_WlanRadiatedFtm_TxCloseLoop_2_4GHz_CH1_Test : RfTest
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
        /// Kept as a field because a ProcessReadings override reads Band and Channel from it to
        /// look up and store cal factors. It is only set once TestRun has run.
        /// </summary>
        protected QualcommWlanCwRadiatedTxClosedLoopParameters wlanTxTestParameters;


        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            ZendaZa.StepResult retValue = ZendaZa.StepResult.Unknown;

            try
            {
                // A reading counts once 3 readings in a row fall within 0.4 of each other at 0.1
                // resolution. Their average is returned, and the timeout is 5.
                MeasureProcessing.MeasureProcessParameters measurePowerParams = new MeasureProcessing.MeasureProcessParameters();
                measurePowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                measurePowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                measurePowerParams.ProcessName = "TX_POWER";
                measurePowerParams.ReadingsToMeetCriteria = 3;
                measurePowerParams.Resolution = 0.1;
                measurePowerParams.StabilityMaxDeltaAllowed = 0.4;
                measurePowerParams.Timeout = 5;
                measurePowerParams.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;

                // PARAMETERS
                wlanTxTestParameters = new QualcommWlanCwRadiatedTxClosedLoopParameters();
                wlanTxTestParameters.MeasureProcessTxPower = measurePowerParams;
                wlanTxTestParameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.Channel = 1;
                wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
                // ExpectedTxPower is 19, while MeasuredPower comes from the model detail file's
                // WLAN_2.4GHZ spec.
                wlanTxTestParameters.ExpectedTxPower = 19;
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");

                // QC defauts
                wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
                wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211b_1Mbps;
                wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.ClosedLoop;
                wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0R1_T0_ON;
                wlanTxTestParameters.ModulationState = OnOff.On;

                // TEST
                QualcommWlanCwRadiatedTxClosedLoop wlanTxTest = new QualcommWlanCwRadiatedTxClosedLoop(wlanTxTestParameters);
                // The same cache entry is read again below into the inherited powerMeter field, so
                // the tool and this test share one meter object.
                wlanTxTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
                wlanTxTest.SetCalTable(rfCalTable);
                wlanTxTest.SetModel(device.Model);
                wlanTxTest.SetPortNumber(device.PortNumber);
                wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
                powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
                GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");
                // Execute runs after every Set call, so the tool already has its meter, cal table,
                // model, port and interface type.
                wlanTxTest.Execute();

                // Virtual dispatch: on a calibration subclass this call computes and may store a
                // cal factor instead of only checking limits.
                retValue = ProcessReadings(wlanTxTest.powerReading, device);
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                // Failures in setup, in measurement and in an overridden ProcessReadings all end
                // here as Failed, with only the message logged.
                retValue = ZendaZa.StepResult.Failed;
            }


            return retValue;
        }
        /// <summary>
        /// A calibration subclass uses this as the technology key when it queries the cal table.
        /// </summary>
        protected ZendaZa.SignalType technology = ZendaZa.SignalType.WLAN; 
        
        /// <summary>
        /// The base behaviour checks the raw power against the WLAN_2.4GHZ limits and logs it,
        /// changing no stored data.
        /// </summary>
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            ZendaZa.StepResult retValue = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power "+TxPower);

            return retValue;
        }
    }
}
