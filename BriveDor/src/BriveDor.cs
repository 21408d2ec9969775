/*
 * Defines radiated WLAN transmit-power steps plus one step that sends a single raw test command by
 * opcode. Each measuring step reads a channel list from device defaults and builds fresh
 * measurement and command parameters for every channel. It connects the command to the cached
 * power meter, the cal table, the device model, the port and the interface type, then runs it in a
 * retry loop. The reading goes to ProcessReadings, which either checks it against limits or, in
 * calibration mode, derives a loss value, checks that and writes it to rfCalTable. A failing
 * channel sets the step result but never stops the remaining channels, and wlanTxTestParameters
 * must be set for the current channel before ProcessReadings reads it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using MTSTEST = testapplication.Testapplication;
namespace BriveDor
{
    /// <summary>
    /// Measures 2.4 GHz CW transmit power on each configured channel with the 8X26 radiated
    /// command. A failed or throwing attempt is followed by a module-disable step and another try,
    /// up to the configured retry count.
    /// </summary>
    public class QC_WlanRadiatedFtm_TxCW_8X26_2_4GHz_Init_And_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        /// <summary>
        /// Rebuilt for every channel in TestRun and read back by ProcessReadings for band, channel
        /// and expected power, so ProcessReadings depends on TestRun having set it for the current
        /// channel first.
        /// </summary>
        protected QualcommWlanCwRadiatedTx8X26Parameters wlanTxTestParameters;
        /// <summary>
        /// Uses the runtime type, so a derived step logs under its own full name rather than this
        /// class's name.
        /// </summary>
        private string TAG => this.GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            var NsftApplication = new Testapplication_NSFT();

            string[] WlanTestChannels = null;

            // The channel list comes from a device default keyed by the band name plus
            // "_TestChannels", with "6" when none is set; e.g. "1,6,11" gives three passes of the
            // loop below. Convert.ToInt32 accepts spaces around an entry, but an empty entry, as
            // in "1,,6", throws and fails only that channel.
            WlanTestChannels = this.GetDefaultString(device, this.wlanBand + "_TestChannels", "6").Trim().Split(',');

            // Each channel is handled on its own: failures are caught per channel, so later
            // channels still run, and result ends up holding the last non-passing outcome.
            for (int i = 0; i < WlanTestChannels.Length; i++)
            {
                StepResult tempResult = StepResult.Passed;

                // Read again for every channel; the default of 2 allows at most two attempts per
                // channel.
                var RetryTimesOnWlanFailure = GetDefault(device, "RetryTimes_On_Wlan_Failure", 2);

                try
                {
                    MeasureProcessing.MeasureProcessParameters mpp;

                    // The measurement settings travel to the command through MeasureProcessTxPower
                    // and are rebuilt per channel, so no settings object is shared between
                    // channels.
                    mpp = new MeasureProcessing.MeasureProcessParameters();

                    mpp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                    mpp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                    mpp.ProcessName = "TX_POWER";

                    mpp.ReadingsToMeetCriteria = 3;

                    mpp.Resolution = 1;

                    mpp.StabilityMaxDeltaAllowed = 2;

                    mpp.Timeout = 10;

                    mpp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(MTSTEST.Logger.LogMessage);

                    mpp.HighLimit = 36;

                    mpp.LowLimit = 0;

                    this.wlanTxTestParameters = new QualcommWlanCwRadiatedTx8X26Parameters();

                    this.wlanTxTestParameters.MeasureProcessTxPower = mpp;

                    this.wlanTxTestParameters.Band = this.wlanBand;

                    this.wlanTxTestParameters.Channel = Convert.ToInt32(WlanTestChannels[i]);

                    this.wlanTxTestParameters.DisableModule = YesNoParameter.Yes;

                    // OperatingMode is fixed to Test here, which makes the Execute branch in the
                    // retry loop the one taken.
                    this.wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;

                    // ExpectedTxPower of 15 is also the calibration target that ProcessReadings
                    // compares the reading against.
                    this.wlanTxTestParameters.ExpectedTxPower = 15;

                    this.wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;

                    this.wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211g_54Mbps;

                    this.wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.OpenLoop;

                    this.wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0_T0_ON;

                    this.wlanTxTestParameters.ModulationState = testcommandsharp.OnOff.On;

                    // MeasuredPower takes the WLAN_2.4GHZ spec from the model detail file; the
                    // same key names the non-calibration limit in ProcessReadings.
                    this.wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_2.4GHZ");

                    var wifiCommand = new QualcommWlanCwRadiatedTx8X26(this.wlanTxTestParameters);

                    // The command must get the power meter, cal table, model, port and interface
                    // type before Execute; they come from the cache, the device and inherited
                    // fields.
                    wifiCommand.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));

                    wifiCommand.SetCalTable(this.rfCalTable);

                    wifiCommand.SetModel(device.Model);

                    wifiCommand.SetPortNumber(device.PortNumber);

                    wifiCommand.SetInterfaceType(deviceInterfaceType);

                    // The same cached meter under the "powerMeter" key is also kept on the step
                    // itself.
                    this.powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    // With RetryTimes_On_Wlan_Failure set to zero or less, one attempt still runs,
                    // so the channel is always measured.
                    for (int retry = 0; retry < Math.Max(RetryTimesOnWlanFailure, 1); retry++)
                    {
                        try
                        {
                            if (this.wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                                wifiCommand.Execute();
                            else if (this.wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test_No_InitDevice)
                                wifiCommand.ExecuteNoInitDevice();
                            else
                                throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, string.Format("Operating mode '{0}' is not supported", this.wlanTxTestParameters.OperatingMode), TraceEventType.Critical);

                            // The reading is evaluated only after the command returns without
                            // throwing, and calibration mode is asked of the application again on
                            // each attempt.
                            tempResult = this.ProcessReadings(wifiCommand.powerReading, device, NsftApplication.IsRunningCalibration(cache));
                        }
                        catch (Exception ex)
                        {
                            // Any exception inside an attempt, including one from ProcessReadings
                            // such as an empty cal-table lookup, becomes a failed attempt so the
                            // retry loop can go on.
                            Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                            tempResult = StepResult.Failed;
                        }

                        if (tempResult == StepResult.Passed)
                            break;
                        else
                        {
                            try
                            {
                                // The disable-module step runs after every non-passing attempt,
                                // the final one included; its exceptions are swallowed so they
                                // cannot replace the measurement result.
                                Log.Debug(TAG, "Disable module and enable module to test again");
                                var QC_disable = new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module();
                                QC_disable.Run(device, cache);
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }

                    // Only a non-passing channel changes result; a later passing channel does not
                    // reset it to Passed.
                    if (tempResult != StepResult.Passed)
                        result = tempResult;
                }
                catch (Exception ex)
                {
                    // Reached for failures outside the retry loop, such as a bad channel entry or
                    // a failed cache read; only the message is logged here, without the stack
                    // trace.
                    Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                    result = StepResult.Failed;
                }

            }

            return result;
        }

        /// <summary>
        /// In calibration mode the result is the limit check on a derived loss value, and that
        /// value is stored; otherwise the raw reading is checked against the WLAN_2.4GHZ limits.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            StepResult result = StepResult.Passed;

            if (isRunningCalibration)
            {
                var LSL = GetLSL(device, "WLAN_2.4GHZ");
                var USL = GetUSL(device, "WLAN_2.4GHZ");
                double Expected_Power_txntg;
                double lossValue = -99.9;
                double originalCalFactor = -99.9;
                List<string> ListDataCal;

                Expected_Power_txntg = wlanTxTestParameters.ExpectedTxPower;            //Expected Tx Power

                ListDataCal = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.Band.ToString(), RfDirection.Uplink, wlanTxTestParameters.Channel.ToString(), null);
                // The original factor is the second comma-separated field of the first entry
                // returned for this model, band, uplink and channel; an empty list or a one-field
                // entry throws, which the caller's retry loop counts as a failed attempt.
                originalCalFactor = Convert.ToDouble(ListDataCal[0].Split(',')[1]);

                Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + originalCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

                // The stored factor is shifted by how far the reading missed the target: factor
                // 30, target 15 and reading 13 give 30 - (15 - 13) = 28, while a reading of 17
                // gives 32.
                lossValue = originalCalFactor - (Expected_Power_txntg - TxPower);

                Log.Debug(TAG, "Calibrate-Target = " + Expected_Power_txntg);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + lossValue);

                // Checked under the separate WLAN_2.4GHZ_Cal limit name, against the loss value
                // rather than the measured power.
                result = this.CheckLimits(device, "WLAN_2.4GHZ_Cal", this.wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), lossValue);

                // Stored as "model,band,Uplink,channel,loss" whatever the limit check returned, so
                // a value outside limits is written too, once per calibrating attempt.
                this.rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.Band + ",Uplink," + this.wlanTxTestParameters.Channel + "," + lossValue);
            }
            else
            {
                result = this.CheckLimits(device, "WLAN_2.4GHZ", this.wlanTxTestParameters.Band.ToString(), this.wlanTxTestParameters.Channel.ToString(), TxPower);

                Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return result;
        }

        protected SignalType technology = SignalType.WLAN;
        /// <summary>
        /// wlanBand sets both the band given to the command and the prefix of the channel-list key.
        /// </summary>
        protected RfBand wlanBand = RfBand.WLAN_80211_2_4G;
    }
    /// <summary>
    /// Same flow as the 2.4 GHz 8X26 step, applied to the 5 GHz band with its own defaults, data
    /// rate and spec names.
    /// </summary>
    public class QC_WlanRadiatedFtm_TxCW_8X26_5GHz_Init_And_Test : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        protected QualcommWlanCwRadiatedTx8X26Parameters wlanTxTestParameters;
        private string TAG => this.GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            var NsftApplication = new Testapplication_NSFT();

            string[] WlanTestChannels = null;

            // Same key scheme as the 2.4 GHz step, but the band name differs and the default list
            // is the single channel "149".
            WlanTestChannels = this.GetDefaultString(device, this.wlanBand + "_TestChannels", "149").Trim().Split(',');

            for (int i = 0; i < WlanTestChannels.Length; i++)
            {
                StepResult tempResult = StepResult.Passed;

                var RetryTimesOnWlanFailure = GetDefault(device, "RetryTimes_On_Wlan_Failure", 2);

                try
                {
                    MeasureProcessing.MeasureProcessParameters mpp;

                    mpp = new MeasureProcessing.MeasureProcessParameters();

                    mpp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                    mpp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                    mpp.ProcessName = "TX_POWER";

                    mpp.ReadingsToMeetCriteria = 3;

                    mpp.Resolution = 1;

                    mpp.StabilityMaxDeltaAllowed = 2;

                    mpp.Timeout = 10;

                    mpp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(MTSTEST.Logger.LogMessage);

                    mpp.HighLimit = 36;

                    mpp.LowLimit = 0;

                    this.wlanTxTestParameters = new QualcommWlanCwRadiatedTx8X26Parameters();

                    this.wlanTxTestParameters.MeasureProcessTxPower = mpp;

                    this.wlanTxTestParameters.Band = this.wlanBand;

                    this.wlanTxTestParameters.Channel = Convert.ToInt32(WlanTestChannels[i]);

                    this.wlanTxTestParameters.DisableModule = YesNoParameter.Yes;

                    this.wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;

                    this.wlanTxTestParameters.ExpectedTxPower = 15;

                    this.wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;

                    // The 802.11a rate here, and the WLAN_5GHZ spec and limit names below, are the
                    // only setup differences from the 2.4 GHz step.
                    this.wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211a_54Mbps;

                    this.wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.OpenLoop;

                    this.wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0_T0_ON;

                    this.wlanTxTestParameters.ModulationState = testcommandsharp.OnOff.On;

                    this.wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_5GHZ");

                    var wifiCommand = new QualcommWlanCwRadiatedTx8X26(this.wlanTxTestParameters);

                    wifiCommand.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));

                    wifiCommand.SetCalTable(this.rfCalTable);

                    wifiCommand.SetModel(device.Model);

                    wifiCommand.SetPortNumber(device.PortNumber);

                    wifiCommand.SetInterfaceType(deviceInterfaceType);

                    this.powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    // The retry rules are the same as in the 2.4 GHz step. A loop count of zero
                    // still runs one attempt, and any result other than PASS triggers a module
                    // reset that is allowed to fail silently.
                    for (int retry = 0; retry < Math.Max(RetryTimesOnWlanFailure, 1); retry++)
                    {
                        try
                        {
                            if (this.wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                                wifiCommand.Execute();
                            else if (this.wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test_No_InitDevice)
                                wifiCommand.ExecuteNoInitDevice();
                            else
                                throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, string.Format("Operating mode '{0}' is not supported", this.wlanTxTestParameters.OperatingMode), TraceEventType.Critical);

                            // Calibration mode is asked of the application again on each attempt,
                            // as in the 2.4 GHz step.
                            tempResult = this.ProcessReadings(wifiCommand.powerReading, device, NsftApplication.IsRunningCalibration(cache));
                        }
                        catch (Exception ex)
                        {
                            Log.Debug(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                            tempResult = StepResult.Failed;
                        }

                        if (tempResult == StepResult.Passed)
                            break;
                        else
                        {
                            try
                            {
                                Log.Debug(TAG, "Disable module and enable module to test again");
                                var QC_disable = new QC_WlanRadiatedFtm_TxCW_8X26_Disable_WLAN_Module();
                                QC_disable.Run(device, cache);
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }

                    if (tempResult != StepResult.Passed)
                        result = tempResult;
                }
                catch (Exception ex)
                {
                    Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
                    result = StepResult.Failed;
                }

            }

            return result;
        }

        /// <summary>
        /// Same derivation as the 2.4 GHz version, with WLAN_5GHZ limit names; e.g. factor 30,
        /// target 15 and reading 14.5 give a loss of 29.5.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            StepResult result = StepResult.Passed;

            if (isRunningCalibration)
            {
                var LSL = GetLSL(device, "WLAN_5GHZ");
                var USL = GetUSL(device, "WLAN_5GHZ");
                double Expected_Power_txntg;
                double lossValue = -99.9;
                double originalCalFactor = -99.9;
                List<string> ListDataCal;

                Expected_Power_txntg = wlanTxTestParameters.ExpectedTxPower;            //Expected Tx Power

                ListDataCal = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.Band.ToString(), RfDirection.Uplink, wlanTxTestParameters.Channel.ToString(), null);
                // An empty lookup or a one-field entry throws here, and the caller's retry loop
                // turns that into a failed attempt.
                originalCalFactor = Convert.ToDouble(ListDataCal[0].Split(',')[1]);

                Log.Debug(TAG, "Calibrate-Original WLAN5 CAL Factor = " + originalCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

                lossValue = originalCalFactor - (Expected_Power_txntg - TxPower);

                Log.Debug(TAG, "Calibrate-Target = " + Expected_Power_txntg);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + lossValue);

                // The loss is checked under WLAN_5GHZ_Cal and then stored whether or not the check
                // passed.
                result = this.CheckLimits(device, "WLAN_5GHZ_Cal", this.wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), lossValue);

                this.rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.Band + ",Uplink," + this.wlanTxTestParameters.Channel + "," + lossValue);
            }
            else
            {
                result = this.CheckLimits(device, "WLAN_5GHZ", this.wlanTxTestParameters.Band.ToString(), this.wlanTxTestParameters.Channel.ToString(), TxPower);

                Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return result;
        }

        protected SignalType technology = SignalType.WLAN;
        protected RfBand wlanBand = RfBand.WLAN_80211_5G;
    }
    /// <summary>
    /// Declares no members of its own, so it behaves as QC_Wlan_Rad_Ftm_TxAtheros_5GHz_Test_TLV2.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_5GHz_Cal_TLV2 : QC_Wlan_Rad_Ftm_TxAtheros_5GHz_Test_TLV2
    {
    }
    /// <summary>
    /// Measures 2.4 GHz power with the Atheros V2 TLV command. Unlike the 8X26 steps, it picks a
    /// calibration loop or a test loop, and an exception during an attempt ends that channel
    /// instead of leading to another try.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_Test_TLV2 : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        protected QualcommWlanRadiatedTxAtherosV2Parameters wlanTxTestParameters;
        private string TAG => this.GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            var NsftApplication = new Testapplication_NSFT();

            string[] WlanTestChannels = null;

            WlanTestChannels = this.GetDefaultString(device, this.wlanBand + "_TestChannels", "6").Trim().Split(',');

            for (int i = 0; i < WlanTestChannels.Length; i++)
            {
                // Starts as Failed, so a retry count of zero or less, which runs no attempt,
                // leaves the channel failed.
                StepResult tempResult = StepResult.Failed;

                try
                {
                    MeasureProcessing.MeasureProcessParameters mpp;

                    mpp = new MeasureProcessing.MeasureProcessParameters();

                    mpp.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;

                    mpp.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;

                    mpp.ProcessName = "TX_POWER";

                    mpp.ReadingsToMeetCriteria = 3;

                    // Finer resolution and a tighter stability delta than the 8X26 steps, with
                    // both limits left as NaN.
                    mpp.Resolution = 0.1;

                    mpp.StabilityMaxDeltaAllowed = 0.5;

                    mpp.Timeout = 10;

                    mpp.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(MTSTEST.Logger.LogMessage);

                    mpp.HighLimit = double.NaN;

                    mpp.LowLimit = double.NaN;

                    this.wlanTxTestParameters = new QualcommWlanRadiatedTxAtherosV2Parameters();

                    this.wlanTxTestParameters.MeasureProcessTxPower = mpp;

                    this.wlanTxTestParameters.WlanBand = this.wlanBand;

                    this.wlanTxTestParameters.WlanChannel = Convert.ToInt32(WlanTestChannels[i]);

                    // Module disabling and every current, EVM and IQ-offset measurement are
                    // switched off, leaving only Tx power to be measured.
                    this.wlanTxTestParameters.DisableModule = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasureEvm = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasFirstOffCurrent = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasureIqOriginOffset = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasModuleDrain = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasTxOffCurrent = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasTxOnDeltaCurrent = YesNoParameter.No;

                    this.wlanTxTestParameters.MeasAbsoluteTxOnCurrent = YesNoParameter.No;

                    this.wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;

                    // OutputPower of 15 also serves as the calibration target in ProcessReadings.
                    this.wlanTxTestParameters.OutputPower = 15;

                    this.wlanTxTestParameters.PacketSize = 1500;

                    this.wlanTxTestParameters.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.TX99;

                    this.wlanTxTestParameters.Path = QualcommCommands.WlanTlvTxCommand.TxPathType.Primary;

                    this.wlanTxTestParameters.Standard = WlanStandardType.WLAN_80211_G;

                    this.wlanTxTestParameters.DataRate = WlanDataRateType.Mbps54;

                    this.wlanTxTestParameters.WlanTxMode = QualcommCommands.WlanTlv.WlanModeType.OFDM;

                    // A device default, true when unset, decides whether the command goes through
                    // the P2k test command router.
                    this.wlanTxTestParameters.UseP2kTestCommandRouter = GetDefault(device, "Wlan_UseP2kTestCommandRouter_true_false", true);

                    var wifiCommand = new QualcommWlanRadiatedTxAtherosV2(this.wlanTxTestParameters);

                    wifiCommand.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));

                    wifiCommand.SetCalTable(this.rfCalTable);

                    wifiCommand.SetModel(device.Model);

                    wifiCommand.SetPortNumber(device.PortNumber);

                    wifiCommand.SetInterfaceType(deviceInterfaceType);

                    this.powerMeter = cache.Read<IPowerMeter>("powerMeter");

                    
                    // The loop is chosen from the RunningCalibration property, while
                    // ProcessReadings learns the mode from IsRunningCalibration(cache) on each
                    // attempt.
                    if (NsftApplication.RunningCalibration == true)
                    {
                        var RetryTimesOnWlanCal = GetDefault(device, "RetryTimes_On_Wlan_Cal", 2);

                        // The calibration loop never breaks: every pass executes, evaluates,
                        // stores a factor and waits 2 s, so with the default of 2 the second
                        // pass's result decides the channel.
                        for (int retry = 0; retry < RetryTimesOnWlanCal; retry++)
                        {
                            // There is no per-attempt catch, so an exception here or in
                            // ProcessReadings skips the remaining passes and fails the channel
                            // through the outer catch.
                            wifiCommand.Execute();

                            tempResult = this.ProcessReadings(wifiCommand.powerReading, device, NsftApplication.IsRunningCalibration(cache));

                            Thread.Sleep(2000);
                        }
                    }
                    else
                    {
                        var RetryTimesOnWlanTestFail = GetDefault(device, "RetryTimes_On_Wlan_TestFail", 2);

                        // Stops at the first passing attempt; each failed attempt waits 2 s before
                        // going on, the last one included.
                        for (int retry = 0; retry < RetryTimesOnWlanTestFail; retry++)
                        {
                            wifiCommand.Execute();

                            tempResult = this.ProcessReadings(wifiCommand.powerReading, device, NsftApplication.IsRunningCalibration(cache));

                            if (tempResult == StepResult.Passed)
                                break;

                            Thread.Sleep(2000);
                        }
                    }


                    if (tempResult != StepResult.Passed)
                        result = tempResult;
                }
                catch (Exception ex)
                {
                    // Unlike the 8X26 steps, the stack trace is logged along with the message.
                    Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message + Environment.NewLine + ex.StackTrace);
                    result = StepResult.Failed;
                }

            }

            return result;
        }

        /// <summary>
        /// Same loss formula as the 8X26 steps, but the target is OutputPower, and the cal-table
        /// lookup and store use WlanBand and WlanChannel.
        /// </summary>
        protected virtual StepResult ProcessReadings(double TxPower, IDevice device, bool isRunningCalibration)
        {
            StepResult result = StepResult.Passed;

            if (isRunningCalibration)
            {
                double Expected_Power_txntg;
                double lossValue = -99.9;
                double originalCalFactor = -99.9;
                List<string> ListDataCal;

                Expected_Power_txntg = wlanTxTestParameters.OutputPower;            //Expected Tx Power

                ListDataCal = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(device.Model, technology.ToString(), wlanTxTestParameters.WlanBand.ToString(), RfDirection.Uplink, wlanTxTestParameters.WlanChannel.ToString(), null);
                // An empty lookup throws here and, with no attempt-level catch in this class,
                // fails the whole channel.
                originalCalFactor = Convert.ToDouble(ListDataCal[0].Split(',')[1]);

                Log.Debug(TAG, "Calibrate-Original WLAN24 CAL Factor = " + originalCalFactor);
                Log.Debug(TAG, "Calibrate-TX measurement = " + TxPower);

                lossValue = originalCalFactor - (Expected_Power_txntg - TxPower);

                Log.Debug(TAG, "Calibrate-Target = " + Expected_Power_txntg);
                Log.Debug(TAG, "Calibrate-Calculated loss = " + lossValue);

                result = this.CheckLimits(device, "WLAN_2.4GHZ_Cal", this.wlanTxTestParameters.Band.ToString(), wlanTxTestParameters.Channel.ToString(), lossValue);

                // The entry keeps the "model,band,Uplink,channel,loss" layout used by the 8X26
                // steps.
                this.rfCalTable.StoreCalFactor(device.Model + "," + this.wlanTxTestParameters.WlanBand + ",Uplink," + this.wlanTxTestParameters.WlanChannel + "," + lossValue);
            }
            else
            {
                result = this.CheckLimits(device, "WLAN_2.4GHZ", this.wlanTxTestParameters.Band.ToString(), this.wlanTxTestParameters.Channel.ToString(), TxPower);

                Log.Debug(TAG, "WLAN test TX Power " + TxPower);
            }

            return result;
        }

        protected SignalType technology = SignalType.WLAN;
        protected RfBand wlanBand = RfBand.WLAN_80211_2_4G;
    }
    /// <summary>
    /// Declares no members of its own, so it runs the 2.4 GHz TLV2 step unchanged, and TAG reports
    /// this type's name because it uses GetType.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_Cal_TLV2 : QC_Wlan_Rad_Ftm_TxAtheros_2_4GHz_Test_TLV2
    {
    }
    /// <summary>
    /// Sends one raw test command by opcode and passes only when the send call returns 0.
    /// </summary>
    public class QC_Wlan_Rad_Ftm_TxAtheros_Module_Off : RfTest
    {
        protected ZendaZa.ICitUser citUser;
        private string TAG => this.GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult result = StepResult.Passed;

            try
            {
                // Sets the application-wide UnitTrackId to this device's serial before sending; it
                // is a static member, so it stays set after the step ends.
                MTSTEST.UnitTrackId = device.SerialNumber;

                sendTestCommandParameters stcp = new sendTestCommandParameters
                {
                    Command = "0C1F",
                    CommandNameType = TestCommandNameVariableType.OpCode,
                    SendData = "000B",
                    Timeout = 31
                };

                // An overall status spec with both limits at 0.0 is attached to the command
                // parameters.
                TestSpec OverallTS = new TestSpec();
                OverallTS.AddLimits(0.0, 0.0);
                stcp.OverallStatusSpec = OverallTS;

                // TestName is TAG, the runtime type's full name, and the command is routed to the
                // device's port on the test-command interface.
                stcp.TestName = TAG;
                stcp.UsbPortNumber = device.PortNumber;
                stcp.InterfaceType = PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.TEST_COMMAND;

                // Returns straight from the try; result is used only when an exception sends
                // control to the catch.
                if (Testapplication_NSFT.sendTestCommand_TEST(stcp) == 0)
                    return StepResult.Passed;
                else
                    return StepResult.Failed;
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message + Environment.NewLine + ex.StackTrace);
                result = StepResult.Failed;
            }

            return result;
        }
    }
}
