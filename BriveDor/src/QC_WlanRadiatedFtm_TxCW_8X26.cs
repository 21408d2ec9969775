/*
 * Measures radiated WLAN transmit power from a device in factory test mode, on 5 GHz channel 149
 * or 2.4 GHz channel 6. Each Test_NoInit class's TestRun builds the measurement and radio
 * parameters and runs a QualcommWlanCwRadiatedTx8X26 driver against the cached power meter. It
 * passes the driver's reading to the virtual ProcessReadings and repeats, toggling the WLAN
 * module, until an attempt passes. The Cal_NoInit subclasses override only ProcessReadings. They
 * turn the reading into a new cal factor using the wlanTxTestParameters that TestRun has just set,
 * then check it and store it.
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
    public class QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH149_Cal_NoInit :
        QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH149_Test_NoInit
    {
        /// <summary>
        /// Uses the runtime type's full name, so log lines show the test class that actually ran,
        /// including a Cal subclass.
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
            GetLSL(device, "WLAN_5GHZ");
            GetUSL(device, "WLAN_5GHZ");
            // The target is the ExpectedTxPower that TestRun set (15), so this override depends on
            // TestRun having built wlanTxTestParameters for the current attempt.
            double TargetPower = this.wlanTxTestParameters.ExpectedTxPower;
            double CalibratedVal = -99.9;
            double cal_Factor = -99.9;
            List<string> TempCalList = new List<string>();

            // Looks up the stored uplink cal entries for this model, technology, band and channel.
            // Only the first entry is used, and its second comma-separated field is the current
            // factor. An empty list or a non-numeric field throws here, and TestRun's catch counts
            // that as a failed attempt.
            TempCalList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), this.wlanTxTestParameters.Band.ToString(), RfDirection.Uplink, this.wlanTxTestParameters.Channel.ToString(), null);
            cal_Factor = Convert.ToDouble(TempCalList[0].Split(',')[1]);

            Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + cal_Factor);
            Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

            // The new factor is the old factor minus the amount the device fell short of target.
            // For example, factor 20, target 15 and measured 13 give 20 - (15 - 13) = 18. A
            // reading above target raises the factor instead.
            CalibratedVal = cal_Factor - (TargetPower - TxPower);
            Log.Debug(TAG, "Calibrate-Target = " + TargetPower);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + CalibratedVal);

            // The limits are checked against the new factor, not the raw power, using the
            // WLAN_5GHZ_Cal keys.
            sr = CheckLimits(device, "WLAN_5GHZ_Cal", CalibratedVal);

            // Written as "model,band,Uplink,channel,value" whatever the limit check returned, so
            // an out-of-limit factor is still stored.
            rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.Band + ",Uplink," + this.wlanTxTestParameters.Channel + "," + CalibratedVal);
            return sr;
        }
    }

    /// <summary>
    /// Class to test QC_Wlan RF test
    /// </summary>
    public class QC_WlanRadiatedFtm_TxCW_8X26_5GHz_CH149_Test_NoInit : RfTest
    {        
        protected ICitUser citUser;
        /// <summary>
        /// Replaced on every attempt in TestRun, then read by ProcessReadings overrides and by the
        /// DisableModule check after the loop.
        /// </summary>
        protected QualcommWlanCwRadiatedTx8X26Parameters wlanTxTestParameters;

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
            // The maximum number of attempts comes from the device's RetryTimes_On_Wlan_Failure
            // setting, or 2 if none is given. The loop stops at the first Passed result.
            int iTestRetryTimes = GetDefault(device, "RetryTimes_On_Wlan_Failure", 2);

            // Retry test if encountered error
            for (int i=0;i<iTestRetryTimes;i++)
            {
                try
                {
                    // Power measurement settings handed to the driver: an average of readings
                    // judged stable, needing 3 readings within a delta of 2 at resolution 1, with
                    // a timeout of 10 and limits of 0 to 36.
                    MeasureProcessing.MeasureProcessParameters mpp = new MeasureProcessing.MeasureProcessParameters();
                    mpp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    mpp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    mpp.ProcessName = "TX_POWER";
                    mpp.ReadingsToMeetCriteria = 3;
                    mpp.Resolution = 1;
                    mpp.StabilityMaxDeltaAllowed = 2;
                    mpp.Timeout = 10;
                    mpp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                    mpp.HighLimit = 36;
                    mpp.LowLimit = 0;

                    // A new parameter object is created for each attempt, so no values set during
                    // a failed attempt carry into the next one.
                    wlanTxTestParameters = new QualcommWlanCwRadiatedTx8X26Parameters();

                    wlanTxTestParameters.MeasureProcessTxPower = mpp;
                    wlanTxTestParameters.Band = RfBand.WLAN_80211_5G;
                    wlanTxTestParameters.Channel = 149;
                    // With Yes, TestRun switches the module off after the loop when the final
                    // result is not Passed.
                    wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
                    wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test_No_InitDevice;
                    wlanTxTestParameters.ExpectedTxPower = 15;
                    wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
                    wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211a_6Mbps;
                    wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.ClosedLoop;
                    wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0R1_T0_ON;
                    wlanTxTestParameters.ModulationState = OnOff.On;
                    wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_5GHZ");

                    QualcommWlanCwRadiatedTx8X26 QCWlanTx = new QualcommWlanCwRadiatedTx8X26(wlanTxTestParameters);
                    // The driver and this test use the same cache entry "powerMeter".
                    // this.powerMeter is filled from it just below.
                    QCWlanTx.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    QCWlanTx.SetCalTable(rfCalTable);
                    QCWlanTx.SetModel(device.Model);
                    QCWlanTx.SetPortNumber(device.PortNumber);
                    QCWlanTx.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB);
                    this.powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");

                    // In this class the mode is always Test_No_InitDevice, so only the
                    // ExecuteNoInitDevice branch runs; the other branches would apply only if the
                    // mode were changed.
                    if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                    {
                        QCWlanTx.Execute();
                    }
                    else if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test_No_InitDevice)
                    {
                        QCWlanTx.ExecuteNoInitDevice();
                    }
                    else
                    {
                        throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, String.Format("Operating mode '{0}' is not supported", wlanTxTestParameters.OperatingMode), TraceEventType.Critical);
                    }

                    // powerReading is taken from the driver after the execute call. Because
                    // ProcessReadings is virtual, a Cal subclass computes and stores a cal factor
                    // here instead of checking raw power.
                    sr = ProcessReadings(QCWlanTx.powerReading, device);
                }
                catch (Exception ex)
                {
                    // An exception in setup, measurement or ProcessReadings marks this attempt as
                    // Failed rather than ending the test.
                    Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                    sr = StepResult.Failed;
                }

                if (StepResult.Passed == sr)
                {
                    break;
                }
                // Disable module and enable module to test again
                else
                {
                    // The module is disabled, paused for one second, then enabled before the next
                    // attempt. This also happens after the last failing attempt, and any exception
                    // from it is ignored so the loop carries on.
                    try
                    {
                        Log.Debug(TAG, "Disable module and enable module to test again");
                        QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module rt = new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module();
                        rt.Run(device, cache);

                        Thread.Sleep(1000);

                        QC_WlanRadiatedFtm_TxCW_8X26_Enable_WLAN_Module et = new QC_WlanRadiatedFtm_TxCW_8X26_Enable_WLAN_Module();
                        et.Run(device, cache);

                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // After the loop, a result other than Passed switches the module off when
            // DisableModule is Yes, which this 5 GHz test sets.
            if (this.wlanTxTestParameters.DisableModule == YesNoParameter.Yes && sr != StepResult.Passed)
            {
                try
                {
                    Log.Debug(TAG, "Disable module and enable module to test again");
                    QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module rt = new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module();
                    rt.Run(device, cache);
                }
                catch (Exception)
                {
                }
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
        /// The technology key that the Cal subclass passes to the cal table lookup.
        /// </summary>
        protected SignalType technology = SignalType.WLAN;
    }

    /// <summary>
    /// class to test for QC_Wlan TX
    /// </summary>
    public class QC_WlanRadiatedFtm_TxCW_8X26_2_4GHz_CH6_Cal_NoInit :
        QC_WlanRadiatedFtm_TxCW_8X26_2_4GHz_CH6_Test_NoInit
    {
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
            GetLSL(device, "WLAN_2.4GHZ");
            GetUSL(device, "WLAN_2.4GHZ");
            // Same calculation as the 5 GHz cal step but with WLAN_2.4GHZ keys. The target is
            // ExpectedTxPower (15) from the current attempt's parameters.
            double TargetPower = this.wlanTxTestParameters.ExpectedTxPower;
            double CalibratedVal = -99.9;
            double cal_Factor = -99.9;
            List<string> TempCalList = new List<string>();

            TempCalList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), this.wlanTxTestParameters.Band.ToString(), RfDirection.Uplink, this.wlanTxTestParameters.Channel.ToString(), null);  
            // An empty lookup result or a non-numeric second field throws, which TestRun records
            // as a failed attempt.
            cal_Factor = Convert.ToDouble(TempCalList[0].Split(',')[1]);

            Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + cal_Factor);
            Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

            // For example, factor 18.5, target 15 and measured 16 give 18.5 - (15 - 16) = 19.5, so
            // a device above target raises the factor.
            CalibratedVal = cal_Factor - (TargetPower - TxPower);
            Log.Debug(TAG, "Calibrate-Target = " + TargetPower);
            Log.Debug(TAG, "Calibrate-Calculated loss = " + CalibratedVal);

            // The limit keys here are WLAN_2.4GHZ_Cal, applied to the new factor.
            sr = CheckLimits(device, "WLAN_2.4GHZ_Cal", CalibratedVal);

            // Stored whatever CheckLimits returned, in the "model,band,Uplink,channel,value" form.
            rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.Band + ",Uplink," + this.wlanTxTestParameters.Channel + "," + CalibratedVal);
            return sr;
        }
    }

    /// <summary>
    /// Class to test QC_Wlan RF test
    /// </summary>
    public class QC_WlanRadiatedFtm_TxCW_8X26_2_4GHz_CH6_Test_NoInit : RfTest
    {
        protected ICitUser citUser;
        protected QualcommWlanCwRadiatedTx8X26Parameters wlanTxTestParameters;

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
            // Up to 3 attempts by default here, where the 5 GHz test defaults to 2.
            int iTestRetryTimes = GetDefault(device, "RetryTimes_On_Wlan_Failure", 3);

            // Retry test if encountered error
            for (int i = 0; i < iTestRetryTimes; i++)
            {
                try
                {
                    MeasureProcessing.MeasureProcessParameters mpp = new MeasureProcessing.MeasureProcessParameters();
                    mpp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                    mpp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                    mpp.ProcessName = "TX_POWER";
                    mpp.ReadingsToMeetCriteria = 3;
                    mpp.Resolution = 1;
                    mpp.StabilityMaxDeltaAllowed = 2;
                    mpp.Timeout = 10;
                    mpp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
                    mpp.HighLimit = 36;
                    mpp.LowLimit = 0;

                    wlanTxTestParameters = new QualcommWlanCwRadiatedTx8X26Parameters();

                    wlanTxTestParameters.MeasureProcessTxPower = mpp;
                    wlanTxTestParameters.Band = RfBand.WLAN_80211_2_4G;
                    wlanTxTestParameters.Channel = 6;
                    // With No, the module is not switched off after the loop, even when the result
                    // is not Passed.
                    wlanTxTestParameters.DisableModule = YesNoParameter.No;
                    wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test_No_InitDevice;
                    wlanTxTestParameters.ExpectedTxPower = 15;
                    wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
                    // Uses 802.11g at 6 Mbps on 2.4 GHz, where the 5 GHz test uses 802.11a.
                    wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211g_6Mbps;
                    wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.ClosedLoop;
                    wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0R1_T0_ON;
                    wlanTxTestParameters.ModulationState = OnOff.On;
                    wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");

                    QualcommWlanCwRadiatedTx8X26 QCWlanTx = new QualcommWlanCwRadiatedTx8X26(wlanTxTestParameters);
                    QCWlanTx.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
                    QCWlanTx.SetCalTable(rfCalTable);
                    QCWlanTx.SetModel(device.Model);
                    QCWlanTx.SetPortNumber(device.PortNumber);
                    QCWlanTx.SetInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB);
                    this.powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");

                    // A mode other than the two handled ones throws, and the loop's catch records
                    // that as a failed attempt.
                    if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                    {
                        QCWlanTx.Execute();
                    }
                    else if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test_No_InitDevice)
                    {
                        QCWlanTx.ExecuteNoInitDevice();
                    }
                    else
                    {
                        throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, String.Format("Operating mode '{0}' is not supported", wlanTxTestParameters.OperatingMode), TraceEventType.Critical);
                    }

                    // Calls the virtual ProcessReadings, so the 2.4 GHz Cal subclass computes and
                    // stores a factor from this reading.
                    sr = ProcessReadings(QCWlanTx.powerReading, device);
                }
                catch (Exception ex)
                {
                    Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                    sr = StepResult.Failed;
                }

                if (StepResult.Passed == sr)
                {
                    break;
                }
                // Disable module and enable module to test again
                else
                {
                    // The disable-pause-enable toggle runs after every failed attempt, and its
                    // exceptions are swallowed so the remaining attempts still run.
                    try
                    {
                        Log.Debug(TAG, "Disable module and enable module to test again");
                        QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module rt = new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module();
                        rt.Run(device, cache);

                        Thread.Sleep(1000);

                        QC_WlanRadiatedFtm_TxCW_8X26_Enable_WLAN_Module et = new QC_WlanRadiatedFtm_TxCW_8X26_Enable_WLAN_Module();
                        et.Run(device, cache);
                        // Unlike the 5 GHz test, this one pauses a second time after enabling,
                        // before the next attempt starts.
                        Thread.Sleep(1000);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // DisableModule is No in this class, so this block does not run here.
            if (this.wlanTxTestParameters.DisableModule == YesNoParameter.Yes && sr != StepResult.Passed)
            {
                try
                {
                    Log.Debug(TAG, "Disable module and enable module to test again");
                    QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module rt = new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module();
                    rt.Run(device, cache);
                }
                catch (Exception)
                {
                }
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
            // On the plain test path the measured power itself is checked against the WLAN_2.4GHZ
            // limits.
            sr = CheckLimits(device, "WLAN_2.4GHZ", TxPower);
            Log.Debug(TAG, "WLAN test TX Power " + TxPower);

            return sr;
        }

        /// <summary>
        /// The technology key used by the 2.4 GHz Cal subclass for its cal table lookup.
        /// </summary>
        protected SignalType technology = SignalType.WLAN;
    }
}
