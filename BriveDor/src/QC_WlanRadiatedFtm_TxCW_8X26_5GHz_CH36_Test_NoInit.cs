/*
 * Runs a radiated WLAN 5 GHz channel 36 Tx power test on a Qualcomm device without initialising
 * it, retrying up to a configured count. Each attempt builds fresh measurement and test
 * parameters, runs the radiated Tx object with the cached power meter and the cal table, and hands
 * the power reading to the virtual ProcessReadings. A subclass can replace that hook with
 * calibration. Each attempt that does not pass is followed by a WLAN module disable/enable cycle,
 * and if no attempt passes the module is disabled again at the end.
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

namespace BriveDor
{
    public class QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH36_Test_NoInit : RfTest
    {
        /// <summary>
        /// Subclasses use this as the technology key for their cal table lookups.
        /// </summary>
        protected ZendaZa.SignalType technology = SignalType.WLAN;
        protected ICitUser citUser;
        /// <summary>
        /// Rebuilt on each attempt in TestRun; subclasses read ExpectedTxPower, Band and Channel
        /// from it in their ProcessReadings.
        /// </summary>
        protected QualcommWlanCwRadiatedTx8X26Parameters wlanTxTestParameters;
        private string TAG { get { return GetType().FullName; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult stepResult = StepResult.Skipped;

            // Attempt count from the device defaults, 1 when unset; with a value of zero or less
            // the loop body never runs.
            int numRetries = GetDefault(device, "RetryTimes_On_Wlan_Failure", 1);
            for (int tryCounter =0; tryCounter < numRetries; ++tryCounter)
            {              
                try
                {
                    ////////WLAN specific parameters//////////

                    //measurement criteria
                    //Note:  Default parameters could change based on test system calibration.  Review Measure File Name results and measure set-up to insure proper parameters are used.
                    MeasureProcessParameters measureProcessTxPowerParameters = new MeasureProcessing.MeasureProcessParameters();
                    // Stable, averaged measurement needing three readings, with coarser settings
                    // than the channel 36 Atheros test in this document (resolution 1 versus 0.1,
                    // allowed delta 2 versus 0.4, timeout 10 versus 5) and a 0 to 36 limit window.
                    measureProcessTxPowerParameters.MeasureCriteria = MeasureCriteria.Stable;
                    measureProcessTxPowerParameters.MeasureReturnType = MeasureReturnType.Average;
                    measureProcessTxPowerParameters.ProcessName = "TX_POWER";
                    measureProcessTxPowerParameters.ReadingsToMeetCriteria = 3;
                    measureProcessTxPowerParameters.Resolution = 1;
                    measureProcessTxPowerParameters.StabilityMaxDeltaAllowed = 2;
                    measureProcessTxPowerParameters.Timeout = 10;
                    measureProcessTxPowerParameters.LoggingHandler = new MeasLogging(testapplication.Testapplication.Logger.LogMessage);
                    measureProcessTxPowerParameters.HighLimit = 36;
                    measureProcessTxPowerParameters.LowLimit = 0;

                    //////////Build Datacontainer and configure radiated test object//////////
                    wlanTxTestParameters = new QualcommWlanCwRadiatedTx8X26Parameters();

                    wlanTxTestParameters.MeasureProcessTxPower = measureProcessTxPowerParameters;
                    wlanTxTestParameters.Band = RfBand.WLAN_80211_5G;
                    wlanTxTestParameters.Channel = 36;
                    wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                    // With this mode the branch below takes the ExecuteNoInitDevice path; Test
                    // would call Execute instead, and any other mode throws.
                    wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test_No_InitDevice;
                    // Target level; the calibration subclass shifts the stored cal factor by this
                    // value minus the measured power.
                    wlanTxTestParameters.ExpectedTxPower = 19;
                    wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_5GHZ");
                    wlanTxTestParameters.ChannelBondingState = WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
                    wlanTxTestParameters.DataRate = WlanSetTxFrame.DataRateType._80211n_MCS0_7_2Mbps;
                    wlanTxTestParameters.PowerControlMode = WlanPowerControlMode.PowerControlModeType.ClosedLoop;
                    wlanTxTestParameters.TxRxRfChains = WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_T0_ON;
                    wlanTxTestParameters.ModulationState = OnOff.On;

                    QualcommWlanCwRadiatedTx8X26 wlan = new QualcommWlanCwRadiatedTx8X26(wlanTxTestParameters);
                    wlan.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    wlan.SetCalTable(rfCalTable);
                    wlan.SetModel(device.Model);
                    wlan.SetPortNumber(device.PortNumber);
                    wlan.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.QCDM);
                    // The same cached meter is also kept in the inherited powerMeter field.
                    powerMeter = cache.Read<IPowerMeter>("powerMeter");
                    double powerSetLevel = GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");

                    if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test )
                    {
                        wlan.Execute(); 
                    }

                    else if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test_No_InitDevice)
                    {
                        wlan.ExecuteNoInitDevice();
                    }
                    else
                    {
                        throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, string.Format("Operating mode '{0}' is not supported", wlanTxTestParameters.OperatingMode), System.Diagnostics.TraceEventType.Critical);
                    }


                    // Virtual hook: here it is a limit check on the power, and in the calibration
                    // subclass it computes a new cal factor.
                    stepResult = ProcessReadings(wlan.powerReading, device);
                }
                catch (Exception exc)
                {
                    Log.Debug(TAG, " Exception found during WlanRadiatedRf " + exc.Message);
                    // An exception counts as a failed attempt, so the recovery and the next retry
                    // still run.
                    stepResult = StepResult.Aborted;
                }

                // Only a pass ends the loop early; every other result, including one from the last
                // attempt, goes through recovery.
                if (stepResult == StepResult.Passed) break;
                
                // Try to recover
                try
                {                    
                    // Cycles the WLAN module off, waits one second, then turns it back on before
                    // the next attempt. Errors here are swallowed, so they cannot end the retry
                    // loop or replace the step result.
                    Log.Debug(TAG, "Disable module and enable module to test again");
                    //deactivate
                    new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module().Run(device, cache);
                    System.Threading.Thread.Sleep(1000);                    
                    //activate
                    new QC_WlanRadiatedFtm_TxCW_8X26_Enable_WLAN_Module().Run(device, cache);

                }
                catch (Exception exc)
                {
                }
            }            

            // When every attempt has failed and DisableModule is Yes, which TestRun always sets,
            // the module is disabled once more and left off.
            if (stepResult != StepResult.Passed && wlanTxTestParameters.DisableModule == YesNoParameter.Yes)
            {
                try
                {
                    Log.Debug(TAG, "Disable module and enable module to test again");
                    //deactivate
                    new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module().Run(device, cache);
                }
                catch (Exception exc)
                {
                }
            }

            return stepResult;
        }

        /// <summary>
        /// Default check of the raw power against the WLAN_5GHZ limits from the device spec.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
        {
            StepResult stepResult = CheckLimits(device, "WLAN_5GHZ", TxPower);
            Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            return stepResult;
        }
    }
}
