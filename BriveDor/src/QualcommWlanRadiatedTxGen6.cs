/*
 * Drives a Qualcomm WLAN device under test (DUT) through a radiated transmit test and reads its
 * output power with a power meter. The constructor turns the configured channel into an uplink
 * frequency and stores it in the shared parameters object. InitRfAnalyzer later reads that
 * frequency when it tunes the meter. TxOn sends the DUT a fixed series of commands: RF chains,
 * power control mode and channel, then either a modulated packet path or a continuous-wave (CW)
 * path. ModulationState decides which path InitRfAnalyzer, TxOn, TxOff and SetDutTxPowerLevel
 * take, so the meter setup and the DUT setup match. The command objects are built once, and each
 * one is reused by setting its properties just before every Execute call.
 */
using System;
using System.Linq;
using System.Diagnostics;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using Conversion = Pritatro.DraleBex.Conversions.Conversion;
using testapplication;
using ZendaZa_WCDMA;
namespace BriveDor
{
    /// <summary>
    /// Each Execute call passes devicePortNumber and deviceInterfaceType, which this class does not
    /// declare, so the DUT connection comes from the RadiatedTx base. The logEquipName, PowerMeter
    /// and rfCalTable members come from the base in the same way.
    /// </summary>
    public class QualcommWlanRadiatedTxGen6 : RadiatedTx
    {

        /// <summary>
        /// The command objects are shared by all the methods. A property set on one, such as
        /// PacketTransmission, keeps its value on that instance until a later call overwrites it.
        /// </summary>
        protected QualcommCommands.WlanStart WlanStartCmd;
        protected QualcommCommands.WlanStop WlanStopCmd;
        protected QualcommCommands.WlanSetChannel WlanSetChannelCmd;
        protected QualcommCommands.WlanEnableChains WlanEnableChainsCmd;
        protected QualcommCommands.WlanSetTxFrame WlanSetTxFrameCmd;
        protected QualcommCommands.WlanPowerControlMode WlanPowerControlModeCmd;
        protected QualcommCommands.WlanTxPacketTransmissionStartStop WlanTxPacketTransmissionStartStopCmd;
        protected QualcommCommands.WlanDisableDPD WlanDisableDPDCmd;
        protected QualcommCommands.WlanSetTxTargetPower WlanSetTxTargetPowerCmd;
        protected QualcommCommands.WlanSetTxRfWaveformGain WlanSetTxRfWaveformGainCmd;
        protected QualcommCommands.WlanSetTxWaveform WlanSetTxWaveformCmd;
        protected QualcommCommands.WlanStartTxContinousWaveform WlanStartTxContinousWaveformCmd;
        protected QualcommCommands.WlanStopTxContinousWaveform WlanStopTxContinousWaveformCmd;

        /// <summary>
        /// The constructor stores here the same object it passes to the base constructor. The
        /// TxFrequency it writes is therefore carried by the object the base also holds.
        /// </summary>
        protected QualcommWlanRadiatedTxGen6Parameters parameters;
        private ZendaZa_WCDMA.WlanSignalQualityResults Results;

        public QualcommWlanRadiatedTxGen6(QualcommWlanRadiatedTxGen6Parameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
            Results = new ZendaZa_WCDMA.WlanSignalQualityResults();

            //Constructors for all the WLAN commands used in the code sequence
            this.WlanStartCmd = new QualcommCommands.WlanStart();
            this.WlanStopCmd = new QualcommCommands.WlanStop();
            this.WlanSetChannelCmd = new QualcommCommands.WlanSetChannel();
            this.WlanEnableChainsCmd = new QualcommCommands.WlanEnableChains();
            this.WlanSetTxFrameCmd = new QualcommCommands.WlanSetTxFrame();
            this.WlanTxPacketTransmissionStartStopCmd = new QualcommCommands.WlanTxPacketTransmissionStartStop();
            this.WlanPowerControlModeCmd = new QualcommCommands.WlanPowerControlMode();
            this.WlanSetTxTargetPowerCmd = new QualcommCommands.WlanSetTxTargetPower();
            this.WlanDisableDPDCmd = new QualcommCommands.WlanDisableDPD();
            this.WlanSetTxRfWaveformGainCmd = new QualcommCommands.WlanSetTxRfWaveformGain();
            this.WlanSetTxWaveformCmd = new QualcommCommands.WlanSetTxWaveform();
            this.WlanStartTxContinousWaveformCmd = new QualcommCommands.WlanStartTxContinousWaveform();
            this.WlanStopTxContinousWaveformCmd = new QualcommCommands.WlanStopTxContinousWaveform();
            // ChannelToFrequency reports failure through errMsg instead of throwing. Any non-empty
            // message stops construction with InvalidParameterValue, so no instance exists without
            // a converted TxFrequency.
            string errMsg = null;
            //Convert channel to frequency
            parameters.TxFrequency = Conversion.ChannelToFrequency(ZendaZa.SignalType.WLAN.ToString(),
                                                                   parameters.Band.ToString(),
                                                                   parameters.Channel,
                                                                   ZendaZa.RfDirection.Uplink,
                                                                   out errMsg);
            if (!string.IsNullOrEmpty(errMsg))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                                                   errMsg,
                                                   TraceEventType.Error);
            }
        }

        #region RadiatedTx Methods

        /// <summary>
        /// Tunes the power meter to the transmission that TxOn will produce. It sets the signal
        /// type, loads and applies the cal factor, checks the band, then sets frequency, expected
        /// level, modulation and bursting. The band check comes after the cal factor has been
        /// loaded and sent for that band. Frequency and the remaining settings are applied only
        /// when the band name contains WLAN_80211.
        /// </summary>
        public override void InitRfAnalyzer()
        {
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "RfAnalyzerSetup",
                                                              "Setting up RF analyzer.",
                                                              TraceEventType.Information);

            //Set the power meter and cal factor.
            this.PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());
            // Double.MinValue is only a placeholder. LoadCalFactorForCurrentChannel overwrites it
            // through the ref parameter before the meter receives it.
            double factor = Double.MinValue;
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN,
                                           parameters.Band.ToString(),
                                           parameters.Channel.ToString(),
                                           ZendaZa.RfDirection.Uplink, ref factor);
            // The factor loaded for this band, channel and uplink direction goes to the meter
            // together with those same keys.
            this.PowerMeter.PowerMeterSetBandAndCalFactor(parameters.Band.ToString(),
                                                          parameters.Channel.ToString(),
                                                          ZendaZa.RfDirection.Uplink,
                                                          factor);

            if (!parameters.Band.ToString().Contains("WLAN_80211"))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                                                   string.Format("{0} is an invalid band for WLAN testing",parameters.Band),
                                                   TraceEventType.Error);
            }
            this.PowerMeter.PowerMeterSetFrequency(parameters.TxFrequency);
            // The upper limit of the measured power range is given to the meter as the expected
            // signal level.
            this.PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);
            // This test runs against Off only. Any other ModulationState value sets the default
            // modulation, while TxOn acts only on the exact On and Off values.
            if (parameters.ModulationState == testcommandsharp.OnOff.Off)
            {
                this.PowerMeter.PowerMeterSetModulation(ZendaZa.Modulation.CW.ToString());
            }
            else
            {
                this.PowerMeter.PowerMeterSetModulation(ZendaZa.Modulation.ON_WITH_DEFAULT_MODULATION.ToString());
            }
    
            // Bursting is switched off for both the packet and the CW case.
            this.PowerMeter.PowerMeterSetSignalBurstingState(ZendaZa.SignalBurstingStateType.Off.ToString());

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "RfAnalyzerSetup",
                                                              "Setting up RF analyzer has completed.",
                                                              TraceEventType.Information);
        }

        /// <summary>
        /// Method to load cal factor based on signal, band, channel and direction
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel,
                                                    ZendaZa.RfDirection rfDirection, ref double factor)
        {
            // The cal factor is the value that LoadRfCorrections returns for this model, signal
            // type, band, direction and channel. The caller's channel string is turned back into
            // an integer with Convert.ToInt32, so a non-integer string throws FormatException
            // before the lookup.
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "Load Cal Factor For Current Channel",
                                                              "Start...",
                                                              TraceEventType.Information);
            factor = rfCalTable.LoadRfCorrections(this.strModel,
                                               signalType.ToString(),
                                               band,
                                               "",
                                               rfDirection,
                                               Convert.ToInt32(channel),
                                               null);
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);


        }

        /// <summary>
        /// Takes channel power readings in a loop and hands each one to a MeasureProcess built from
        /// MeasureProcessTxPower. The loop stops only when that object reports MeasurementDone, so
        /// MeasureProcess alone decides how many readings are taken. An unstable result throws
        /// PowerMeasurementIsUnstable instead of returning a value.
        /// </summary>
        public override double MeasurePower()
        {
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "Measure",
                                                              "Starting WLAN channel power measurement.",
                                                              TraceEventType.Information);

            // NaN never reaches the caller. The do-while runs at least once, so a real reading
            // replaces it before any check.
            double RawPower = double.NaN;

            MeasureProcessing.MeasureProcess processMeasurement = new MeasureProcessing.MeasureProcess(this.parameters.MeasureProcessTxPower);
            do
            {
                RawPower = this.PowerMeter.PowerMeterMeasureChannelPower();
                processMeasurement.ProcessNextReading(RawPower);
            }
            while (processMeasurement.MeasurementDone == false);

            if (processMeasurement.ReadingsUnstable == true)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                                                   "Power measurement is unstable",
                                                   TraceEventType.Error);
            }

            // RawPower is reused to hold the processed final value, not the last raw reading. The
            // processed value is what gets returned.
            RawPower = processMeasurement.FinalMeasurement;

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "Measure",
                                                              "Completed WLAN channel power measurement.",
                                                              TraceEventType.Information);
            return RawPower;
        }

        /// <summary>
        /// enables DUT's WLAN radio module
        /// </summary>
        public override void EnableModule()
        {
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "EnableWlanModule",
                                                              "Enabling the DUT WLAN module.",
                                                              TraceEventType.Information);

            // WlanStart sets no properties, so only the DUT port and interface type are passed.
            this.WlanStartCmd.Execute(devicePortNumber, deviceInterfaceType);

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "EnableWlanModule",
                                                              "Enabling the DUT WLAN module has completed.",
                                                              TraceEventType.Information);
        }

        /// <summary>
        /// disables DUT's WLAN radio module
        /// </summary>
        public override void DisableModule()
        {
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DisableWlanModule",
                                                              "Disabling the DUT WLAN module.",
                                                              TraceEventType.Information);

            this.WlanStopCmd.Execute(devicePortNumber, deviceInterfaceType);

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DisableWlanModule",
                                                              "Disabling the DUT WLAN module has completed.",
                                                              TraceEventType.Information);
        }

        /// <summary>
        /// Configures the DUT transmitter in order: RF chains, power control mode, channel, then
        /// the modulation-specific steps. The power control mode is sent before SetDutTxPowerLevel
        /// runs, and that method branches on the same parameters.PowerControlMode. This keeps the
        /// value it sends consistent with the mode the DUT was just given.
        /// </summary>
        public override void TxOn()
        {
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DutTxSetup",
                                                              "Setting up and turning on DUT WLAN transmitter.",
                                                              TraceEventType.Information);

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DutTxSetup",
                                                              string.Format("Setting DUT WLAN Tx/Rx RF chain to '{0}'.", parameters.TxRxRfChains),
                                                              TraceEventType.Information);
            // ChainSelect must be assigned before Execute because the reused command keeps
            // whatever value was set last.
            this.WlanEnableChainsCmd.ChainSelect = parameters.TxRxRfChains;
            this.WlanEnableChainsCmd.Execute(devicePortNumber, deviceInterfaceType);


            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DutTxSetup",
                                                              string.Format("Setting the DUT WLAN power control mode to '{0}'.", parameters.PowerControlMode),
                                                              TraceEventType.Information);
            this.WlanPowerControlModeCmd.PowerControlMode = parameters.PowerControlMode;
            this.WlanPowerControlModeCmd.Execute(devicePortNumber, deviceInterfaceType);

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DutTxSetup",
                                                              string.Format("Setting DUT WLAN channel to {0} with bonding state of '{1}'.", parameters.Channel, parameters.ChannelBondingState),
                                                              TraceEventType.Information);
            // Bonding state and channel are both set on the same command before one Execute, so
            // the DUT receives them together.
            this.WlanSetChannelCmd.ChanBondState = parameters.ChannelBondingState;
            this.WlanSetChannelCmd.Channel = (uint)parameters.Channel;
            this.WlanSetChannelCmd.Execute(devicePortNumber, deviceInterfaceType);

            if (parameters.ModulationState == testcommandsharp.OnOff.On)
            {
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                  "DutTxSetup",
                                                                  string.Format("Setting Tx frame with data rate of '{0}' and preamble of {1}", parameters.DataRate, parameters.Preamble),
                                                                  TraceEventType.Information);
                // The frame's data rate and preamble are set before power and before packet start,
                // so packets go out already in this format.
                this.WlanSetTxFrameCmd.DataRate = parameters.DataRate;
                this.WlanSetTxFrameCmd.Preamble = parameters.Preamble;
                this.WlanSetTxFrameCmd.Execute(devicePortNumber, deviceInterfaceType);

                // The meaning of the value passed depends on the mode. OpenLoop passes
                // ExpectedTxPower as a dBm target, and Manual passes TxRfGain as a raw RF gain.
                // Any other mode skips the power step entirely.
                if (parameters.PowerControlMode == QualcommCommands.WlanPowerControlMode.PowerControlModeType.OpenLoop)
                {
                    SetDutTxPowerLevel(parameters.ExpectedTxPower);
                }
                else if (parameters.PowerControlMode == QualcommCommands.WlanPowerControlMode.PowerControlModeType.Manual)
                {
                    SetDutTxPowerLevel(parameters.TxRfGain);
                }

                testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                  "DutTxSetup",
                                                                  "Enabling transmitter",
                                                                  TraceEventType.Information);
                // Packet transmission starts only after chains, mode, channel, frame and power are
                // all configured.
                this.WlanTxPacketTransmissionStartStopCmd.PacketTransmission = testcommandsharp.StartStop.Start;
                this.WlanTxPacketTransmissionStartStopCmd.Execute(devicePortNumber, deviceInterfaceType);
            }
            else if (parameters.ModulationState == testcommandsharp.OnOff.Off)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName,
                                                                  "DutTxSetup",
                                                                  "Sending command to stop WLAN Tx packets in order to setup for CW signal.",
                                                                  TraceEventType.Information);
                // Packet transmission is stopped before CW starts, as the log message states, so
                // that the CW signal can be set up.
                WlanTxPacketTransmissionStartStopCmd.PacketTransmission = testcommandsharp.StartStop.Stop;
                WlanTxPacketTransmissionStartStopCmd.Execute(devicePortNumber, deviceInterfaceType);

                testapplication.Testapplication.Logger.LogMessage(logEquipName,
                                                                  "DutTxSetup",
                                                                  "Starting WLAN Tx CW transmission.",
                                                                  TraceEventType.Information);
                WlanStartTxContinousWaveformCmd.Execute(devicePortNumber, deviceInterfaceType);

                // The CW path always passes TxRfGain, whatever the power control mode.
                // SetDutTxPowerLevel's Off branch always sends the gain command, so this value is
                // used as a gain here.
                SetDutTxPowerLevel(parameters.TxRfGain);

                testapplication.Testapplication.Logger.LogMessage(logEquipName,
                                                                  "DutTxSetup",
                                                                  "Setting up WLAN Tx as CW (no modulation) signal with OFDM tone number 0.",
                                                                  TraceEventType.Information);
                // As the log message states, these three values define the CW waveform with OFDM
                // tone number 0. They are sent after CW transmission has started and the gain has
                // been set.
                WlanSetTxWaveformCmd.Amplitude = 100;
                WlanSetTxWaveformCmd.NumberOfSamples = 256;
                WlanSetTxWaveformCmd.OfdmToneNumber = 0;
                WlanSetTxWaveformCmd.Execute(devicePortNumber, deviceInterfaceType);
            }

            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DutTxSetup",
                                                              "Setting up and turning on DUT WLAN transmitter has completed.",
                                                              TraceEventType.Information);
        }

        /// <summary>
        /// Stops only what TxOn started for the current ModulationState: packets for On and the CW
        /// waveform for Off. The module itself stays enabled, and DisableModule is the separate
        /// call that sends WlanStop. A ModulationState other than On or Off sends no command.
        /// </summary>
        public override void TxOff()
        {
            testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                              "DutTxOff",
                                                              "Turning off WLAN transmitter.",
                                                              TraceEventType.Information);
            if (parameters.ModulationState == testcommandsharp.OnOff.On)
            {
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                  "DutTxOff",
                                                                  "Stopping WLAN Tx packet transmission.",
                                                                  TraceEventType.Information);
                this.WlanTxPacketTransmissionStartStopCmd.PacketTransmission = testcommandsharp.StartStop.Stop;
                this.WlanTxPacketTransmissionStartStopCmd.Execute(devicePortNumber, deviceInterfaceType);
            }
            else if (parameters.ModulationState == testcommandsharp.OnOff.Off)
            {
                testapplication.Testapplication.Logger.LogMessage(logEquipName,
                                                                  "DutTxOff",
                                                                  "Stopping WLAN Tx CW transmission.",
                                                                  TraceEventType.Information);
                this.WlanStopTxContinousWaveformCmd.Execute(devicePortNumber, deviceInterfaceType);
            }
        }
        /// <summary>
        /// Interprets txPowerLevel by mode. For modulated OpenLoop it is a target power in dBm, and
        /// for modulated Manual or for CW it is an RF gain. The gain path casts to ushort, which
        /// drops the fraction: 12.7 becomes rfGain 12. The digital gain always comes from
        /// parameters.TxDigitalGain, not from the argument. A modulated signal in any other power
        /// control mode sends nothing.
        /// </summary>
        public override void SetDutTxPowerLevel(double txPowerLevel)
        {
            if (parameters.ModulationState == testcommandsharp.OnOff.On)
            {
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                  "DutTxSetup",
                                                                  string.Format("DUT is configured for WLAN {0} power control mode.", parameters.PowerControlMode),
                                                                  TraceEventType.Information);

                if (parameters.PowerControlMode == QualcommCommands.WlanPowerControlMode.PowerControlModeType.OpenLoop)
                {
                    testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                      "DutTxSetup",
                                                                      string.Format("Setting the DUT WLAN target Tx power to {0} dBm.", txPowerLevel),
                                                                      TraceEventType.Information);
                    // The double goes to the DUT unchanged here, so fractional dBm targets are
                    // kept.
                    this.WlanSetTxTargetPowerCmd.TargetTxPower = txPowerLevel;
                    this.WlanSetTxTargetPowerCmd.Execute(devicePortNumber, deviceInterfaceType);
                }
                else if (parameters.PowerControlMode == QualcommCommands.WlanPowerControlMode.PowerControlModeType.Manual)
                {
                    testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                      "DutTxSetup",
                                                                      string.Format("Setting WLAN Tx power level to the following gain values: RF Gain = {0}, Digital Gain = {1}.", txPowerLevel, parameters.TxDigitalGain),
                                                                      TraceEventType.Information);
                    this.WlanSetTxRfWaveformGainCmd.rfGain = (ushort)txPowerLevel;
                    this.WlanSetTxRfWaveformGainCmd.digitalGain = parameters.TxDigitalGain;
                    this.WlanSetTxRfWaveformGainCmd.Execute(devicePortNumber, deviceInterfaceType);
                }
            }
            else if (parameters.ModulationState == testcommandsharp.OnOff.Off)
            {
                // This log line prints parameters.TxRfGain, while the command below uses the
                // txPowerLevel argument. The two are the same value on the call from TxOn.
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName,
                                                                  "DutTxSetup",
                                                                  string.Format("Setting WLAN Tx power level to the following gain values: RF Gain = {0}, Digital Gain = {1}.", parameters.TxRfGain, parameters.TxDigitalGain),
                                                                  TraceEventType.Information);
                // The CW branch uses the same gain command and the same truncating cast as the
                // Manual branch.
                this.WlanSetTxRfWaveformGainCmd.rfGain = (ushort)txPowerLevel;
                this.WlanSetTxRfWaveformGainCmd.digitalGain = parameters.TxDigitalGain;
                this.WlanSetTxRfWaveformGainCmd.Execute(devicePortNumber, deviceInterfaceType);
            }
        }

        /// <summary>
        /// Returns the constant "PRIMARY" for every instance, whatever TxRxRfChains is set to.
        /// </summary>
        public override string TxPathUutString()
        {
            return "PRIMARY";
        }

        #endregion
    }
}
