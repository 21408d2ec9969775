/*
 * Runs a radiated continuous-wave WLAN transmit measurement on 2.4 GHz channel 1 and judges the
 * averaged power against the "WLAN_2.4GHZ" limits. TestRun builds new measurement and test
 * parameters, then hands them to a QualcommWlanCwRadiatedTx8X26 together with the cached power
 * meter, cal table, model, port and interface before executing it. The resulting powerReading goes
 * to the virtual ProcessReadings, which a derived step can override. Any exception along this path
 * is logged and turns the step into Failed.
 */
using System;
using testcommandsharp;
using System.Media;

namespace BriveDor
{
    /// <summary>
    /// Continuous-wave radiated test for the 8X26 on 2.4 GHz channel 1. The expected transmit power
    /// is 19.
    /// </summary>
    public class QC_WlanRadiatedFtm_TxCW_8X26_2_4GHz_CH1_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        /// <summary>
        /// Resolves to the runtime type's full name, so a derived step logs under its own name.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        /// <summary>
        /// Rebuilt at the start of each TestRun and protected, so a derived class can read the
        /// settings after the run.
        /// </summary>
        protected QualcommWlanCwRadiatedTx8X26Parameters wlanTxTestParameters;


        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Unknown is only a starting value, because the try and the catch both overwrite it.
            ZendaZa.StepResult retValue = ZendaZa.StepResult.Unknown;

            try
            {
                // These are the same stability settings as the other WLAN steps: 3 readings within
                // 0.4 at 0.1 resolution, averaged, with a Timeout of 5.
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
                wlanTxTestParameters = new QualcommWlanCwRadiatedTx8X26Parameters();
                wlanTxTestParameters.MeasureProcessTxPower = measurePowerParams;
                wlanTxTestParameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.WLAN_80211_2_4G;
                wlanTxTestParameters.Channel = 1;
				// This step sets DisableModule to No, while the closed-loop step sets it to Yes.
				wlanTxTestParameters.DisableModule = YesNoParameter.No;
				wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
				wlanTxTestParameters.ExpectedTxPower = 19;
                // MeasuredPower comes from the model's "WLAN_2.4GHZ" spec entry, the same key that
                // ProcessReadings checks against.
                wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");

                // QC defauts
                wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
                wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211b_1Mbps;
                wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.ClosedLoop;
                wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0R1_T0_ON;
                wlanTxTestParameters.ModulationState = OnOff.On;

                // TEST
                QualcommWlanCwRadiatedTx8X26 wlanTxTest = new QualcommWlanCwRadiatedTx8X26(wlanTxTestParameters);
								// The meter, table, model, port and interface must all be set
								// before Execute.
								wlanTxTest.SetPowerMeter(cache.Read<ZendaZa.IPowerMeter>("powerMeter"));
								wlanTxTest.SetCalTable(rfCalTable);
								wlanTxTest.SetModel(device.Model);
								wlanTxTest.SetPortNumber(device.PortNumber);
								wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
								// The same cached "powerMeter" is also stored in the inherited
								// powerMeter field.
								powerMeter = cache.Read<ZendaZa.IPowerMeter>("powerMeter");
								wlanTxTest.Execute();

								// ProcessReadings runs inside the try, so a throw from the limit
								// check also yields eError.
								retValue = ProcessReadings(wlanTxTest.powerReading, device);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace.
                Moto.Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                retValue = ZendaZa.StepResult.Failed;
            }


            return retValue;
        }
        
        protected virtual ZendaZa.StepResult ProcessReadings(double TxPower, ZendaZa.IDevice device)
        {
            // The reading is logged after the check, whatever result the check returns.
            ZendaZa.StepResult retValue = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

            Moto.Log.Debug(TAG, "WLAN test TX Power "+TxPower);

            return retValue;
        }
    }
}
