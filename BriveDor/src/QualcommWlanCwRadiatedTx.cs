/*
 * Drives a Qualcomm WLAN transmitter with factory commands and reads its radiated power from a
 * power meter. The constructor keeps the parameters and creates each command object once.
 * InitRfAnalyzer prepares the meter: it loads a channel cal factor from the cal table, writing a
 * default first if the read fails, then checks the band and converts the channel to a frequency.
 * TxOn sends either modulated packets or a CW waveform. MeasurePower samples the meter until the
 * measurement profile finishes, and TxOff stops packet transmission.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using testapplication;
using testcommandsharp;
using PnPDeviceManagement;
using MotoCfc;
using MeasureProcessing;
using QualcommCommands;

namespace BriveDor
{
    public class QualcommWlanCwRadiatedTx : RadiatedTx
    {
        /// <summary>
        /// Each command object is reused across calls; TxOn sets its properties before every
        /// Execute.
        /// </summary>
        protected QualcommCommands.WlanStart wlanStartCmd;
        protected QualcommCommands.WlanStop wlanStopCmd;
        protected QualcommCommands.WlanSetChannel wlanSetChannelCmd;
        protected QualcommCommands.WlanEnableChains wlanEnableChainsCmd;
        protected QualcommCommands.WlanSetTxFrame wlanSetTxFrameCmd;
        protected QualcommCommands.WlanSetTxRfWaveformGain wlanSetTxRfWaveformGainCmd;
        protected QualcommCommands.WlanTxPacketTransmissionStartStop wlanSetTxPktStartStopCmd;
        protected QualcommCommands.WlanSetTxWaveform wlanSetTxWaveformCmd;
        
        /// <summary>
        /// Kept as the WLAN-specific type so channel, gain, amplitude and modulation fields can be
        /// read without casts.
        /// </summary>
        protected QualcommWlanCwRadiatedTxParameters parameters;
        /// <summary>
        /// Holds the latest carrier channel power. MeasurePower writes it and
        /// MeasureTxSignalQuality returns it.
        /// </summary>
        private ZendaZa_WCDMA.WlanSignalQualityResults Results;

        public QualcommWlanCwRadiatedTx(QualcommWlanCwRadiatedTxParameters inputParameters)
            : base(inputParameters)
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated TX Constructor", "Building test object", TraceEventType.Information);
            
            parameters = inputParameters;
            Results = new ZendaZa_WCDMA.WlanSignalQualityResults();

            wlanStartCmd = new QualcommCommands.WlanStart();
            wlanStopCmd = new QualcommCommands.WlanStop();
            wlanSetChannelCmd = new QualcommCommands.WlanSetChannel();
            wlanEnableChainsCmd = new QualcommCommands.WlanEnableChains();
            wlanSetTxFrameCmd = new QualcommCommands.WlanSetTxFrame();
            wlanSetTxRfWaveformGainCmd = new QualcommCommands.WlanSetTxRfWaveformGain();
            wlanSetTxPktStartStopCmd = new QualcommCommands.WlanTxPacketTransmissionStartStop();
            wlanSetTxWaveformCmd = new QualcommCommands.WlanSetTxWaveform();
        }

        public override void InitRfAnalyzer()
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated Init RF Analyzer", "Initializing RF Analyzer", TraceEventType.Information);

            string errorString = string.Empty;

            this.PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());
            // This placeholder is overwritten through ref. If the cal lookup throws,
            // InitRfAnalyzer exits before any band or frequency is set on the meter.
            double factor = double.MinValue;
            // Band and Channel are the same values that WlanBand and WlanChannel expose, so the
            // cal lookup and the frequency conversion below refer to one channel. The cal factor
            // is loaded, and may be written to the table, before the band check runs.
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN, parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Uplink, ref factor);
            this.PowerMeter.PowerMeterSetBandAndCalFactor(parameters.Band.ToString(),
                parameters.Channel.ToString(),
                ZendaZa.RfDirection.Uplink, factor);

            // The band name must contain "WLAN_80211"; for example, WLAN_80211_2_4G passes.
            if (parameters.WlanBand.ToString().Contains("WLAN_80211") != true)
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, parameters.WlanBand + " is an invalid band for WLAN testing", TraceEventType.Error);
            }

            double frequency;
            frequency = Conversion.ChannelToFrequency(ZendaZa.SignalType.WLAN.ToString(), parameters.WlanBand.ToString(), parameters.WlanChannel, ZendaZa.RfDirection.Uplink, out errorString);
            // A non-empty errorString means the conversion failed, so it is thrown instead of
            // using frequency.
            if (!string.IsNullOrEmpty(errorString))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, errorString, TraceEventType.Error);
            }
            
            this.PowerMeter.PowerMeterSetFrequency(frequency);
            // If MeasuredPower is null, this line throws NullReferenceException.
            this.PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);
        }

        /// <summary>
        /// The channel arrives as a string and is converted back to an int for the cal lookup.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = loadRfCorrections(signalType.ToString(), band, string.Empty, rfDirection, Convert.ToInt32(channel));

            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Reads every cal record for this model, technology, band, direction and channel. If that
        /// read throws, a default record with factor -30 is stored and the read is repeated outside
        /// the try, so an error on the second read propagates to the caller.
        /// </summary>
        private double loadRfCorrections(string technology, string band, string rfPath, ZendaZa.RfDirection rfDirection, int channel)
        {
            List<string> readings = new List<string>();
            try
            {
                // The ToString and Enum.Parse pair gives back the same RfDirection value.
                readings = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)(Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString())), channel.ToString(), null);
            }
            catch (Exception e2)
            {
                double defaultTxCalFactor = -30; //If no cal file,use a tempory cal factor for test
                double defaultRxCalFactor = -30;
                Moto.Log.Error(TAG, e2.Message);
                Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. " +
                "defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }
            readings.Clear();
            // This read runs whether or not the first one succeeded, so a freshly stored default
            // record is picked up.
            readings = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)(Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString())), channel.ToString(), null);
            foreach (string rec in readings)
            {
                Moto.Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + rec);
            }

            // Takes the second comma-separated field of the first record; for example, "x,-30.00"
            // gives -30.0. An empty list throws ArgumentOutOfRangeException, and a record with no
            // comma throws IndexOutOfRangeException.
            double factor = Convert.ToDouble(readings[0].Split(',')[1]);
            Moto.Log.Info(TAG, "First loaded cal factor is " + factor);
            return factor;
        }
        /// <summary>
        /// Stores one record of model, band, direction, channel and factor, with the factor
        /// formatted to two decimals. Example: model M, band WLAN_80211_2_4G, channel 1, Uplink
        /// gives "M,WLAN_80211_2_4G,Uplink,1,-30.00". A direction other than Downlink or Uplink
        /// stores nothing.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + String.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
                // Downlink records take the receive default and the direction's own name.
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + String.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", strModel + "," + band + ",Uplink" + "," + channel + "," + String.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
                // Uplink records take the transmit default and the literal text "Uplink".
                rfCalTable.StoreCalFactor(strModel + "," + band + ",Uplink" + "," + channel + "," + String.Format("{0:0.00}", defaultTxCalFactor));
            }
            Moto.Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// When frequency error is requested, its result is discarded; the return value is the
        /// carrier power stored by MeasurePower.
        /// </summary>
        public override double MeasureTxSignalQuality()
        {
            MeasurePower();

            if (parameters.MeasureFrequencyError == YesNoParameter.Yes)
            {
                MeasureFrequencyError();
            }
            return Results.CarrierChannelPower;
        }

        public override double MeasurePower()
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated Measure Power", "Beginning power measurements", TraceEventType.Information);

            // Reset to NaN so an unstable or failed run never leaves an older power in Results.
            Results.CarrierChannelPower = double.NaN;
            MeasureProcess tempPower = new MeasureProcess(parameters.MeasureProcessTxPower);

            // The do-while takes at least one reading and stops only when MeasureProcess reports
            // MeasurementDone, so the profile's criteria and timeout bound the loop.
            do
            {
                double tempReading = this.PowerMeter.PowerMeterMeasureChannelPower();
                tempPower.ProcessNextReading(tempReading);
            } while (!tempPower.MeasurementDone);

            if (tempPower.ReadingsUnstable)
            {
                // Results.CarrierChannelPower stays NaN when this is thrown.
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", TraceEventType.Error);
            }

            Results.CarrierChannelPower = tempPower.FinalMeasurement;
            Testapplication.Logger.LogMessage(logEquipName, "Measure WLAN power", "Completed WLAN Power.", TraceEventType.Stop);
            return Results.CarrierChannelPower;
        }

        #region Not Supported at this time
        /// <summary>
        /// Returns double.MaxValue without touching the instrument.
        /// </summary>
        public double MeasureFrequencyError()
        {
           return double.MaxValue;
        }
        #endregion

        public override void EnableModule()
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated Enable Module", "Enabling the WLAN module", TraceEventType.Information);
            // The port and interface type come from the base class.
            wlanStartCmd.Execute(devicePortNumber, deviceInterfaceType);
        }

        public override void DisableModule()
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated Disable Module", "Disabling the WLAN module", TraceEventType.Information);
            wlanStopCmd.Execute(devicePortNumber, deviceInterfaceType);
        }

        /// <summary>
        /// Enables chain R0/T0 and sets a single centered channel. It then configures either
        /// modulated frames or a CW waveform, depending on WlanModulationState.
        /// </summary>
        public override void TxOn()
        {
            String traceDetails = String.Empty;

            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated TX On", "Turning on WLAN transmitter", TraceEventType.Information);

            traceDetails = "Sending Enable Chains command to enable TX";
            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
            wlanEnableChainsCmd.ChainSelect = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0_T0_ON;
            wlanEnableChainsCmd.Execute(devicePortNumber, deviceInterfaceType);

            traceDetails = "Setting WLAN Channel to " + parameters.WlanChannel;
            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
            wlanSetChannelCmd.ChanBondState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
            // The channel is cast to uint. The parameter declares a valid range of 1 to 14.
            wlanSetChannelCmd.Channel = (uint)parameters.WlanChannel;
            wlanSetChannelCmd.Execute(devicePortNumber, deviceInterfaceType);

            // The modulated path sends frame, gain and packet-start commands and then returns
            // early, so the CW steps below never run in that path.
            if (parameters.WlanModulationState == testcommandsharp.OnOff.On)
            {
                if (parameters.WlanBand == RfBand.WLAN_80211_2_4G)
                {
                    traceDetails = "Setting TX Frame (2.4Ghz) with data rate 3 and preamble 4";
                    Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
                    // For 2.4 GHz, the frame uses 802.11b at 11 Mbps with preamble 4.
                    wlanSetTxFrameCmd.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211b_11Mbps;
                    wlanSetTxFrameCmd.Preamble = 4;
                }
                else if (parameters.WlanBand == RfBand.WLAN_80211_5G)
                {
                    traceDetails = "Setting TX Frame (5Ghz) with data rate 23 and preamble 2";
                    Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
                    // For 5 GHz, the frame uses 802.11n MCS3 at 26 Mbps with preamble 0.
                    wlanSetTxFrameCmd.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211n_MCS3_26Mbps;
                    wlanSetTxFrameCmd.Preamble = 0;
                }
                else
                {
                    // Any other band throws before a frame, gain or start command is sent.
                    throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, "Specificed WLAN_BAND " + parameters.WlanBand + " has not been implemented in the SetTxOn function", TraceEventType.Error);
                }
                wlanSetTxFrameCmd.Execute(devicePortNumber, deviceInterfaceType);

                traceDetails = String.Format("Sending TX RF Waveform Gain to {0} and TX RF Waveform digitial gain to {1}", parameters.wlanSetTxRfWaveformGainrfGain, parameters.wlanSetTxRfWaveformGainDigitalGain);
                Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
                wlanSetTxRfWaveformGainCmd.rfGain = parameters.wlanSetTxRfWaveformGainrfGain;
                wlanSetTxRfWaveformGainCmd.digitalGain = parameters.wlanSetTxRfWaveformGainDigitalGain;
                wlanSetTxRfWaveformGainCmd.Execute(devicePortNumber, deviceInterfaceType);

                traceDetails = "Enabling transmitter";
                Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
                // Packet transmission starts only after the channel, frame and gains are set.
                wlanSetTxPktStartStopCmd.PacketTransmission = testcommandsharp.StartStop.Start;
                wlanSetTxPktStartStopCmd.Execute(devicePortNumber, deviceInterfaceType);
                return;
            }

            traceDetails = "Setting up transmitter to generate CW signal...";
            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);

            traceDetails = "Sending command to stop WLAN Tx packets.";
            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
            // The CW path stops any packet stream before the gain and waveform commands.
            wlanSetTxPktStartStopCmd.PacketTransmission = testcommandsharp.StartStop.Stop;
            wlanSetTxPktStartStopCmd.Execute(devicePortNumber, deviceInterfaceType);


            traceDetails = String.Format("Sending TX RF Waveform Gain to {0} and TX RF Waveform digitial gain to {1}", parameters.wlanSetTxRfWaveformGainrfGain, parameters.wlanSetTxRfWaveformGainDigitalGain);
            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
            wlanSetTxRfWaveformGainCmd.rfGain = parameters.wlanSetTxRfWaveformGainrfGain;
            wlanSetTxRfWaveformGainCmd.digitalGain = parameters.wlanSetTxRfWaveformGainDigitalGain;
            wlanSetTxRfWaveformGainCmd.Execute(devicePortNumber, deviceInterfaceType);

            traceDetails = String.Format("Sending TX Waveform Amplitide to {0}", parameters.wlanSetTxWaveformAmplitude);
            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", traceDetails, TraceEventType.Information);
            // Amplitude comes from the parameters, while 256 samples and tone number 0 are fixed.
            wlanSetTxWaveformCmd.Amplitude = parameters.wlanSetTxWaveformAmplitude;
            wlanSetTxWaveformCmd.NumberOfSamples = 256;
            wlanSetTxWaveformCmd.OfdmToneNumber = 0;
            wlanSetTxWaveformCmd.Execute(devicePortNumber, deviceInterfaceType);
        }
        public override void TxOff()
        {
            Testapplication.Logger.LogMessage(logEquipName, "WLAN Radiated TX Off", "Turning off WLAN transmitter", TraceEventType.Information);

            Testapplication.Logger.LogMessage(logEquipName, "QC WLAN Radiated", "Disabling transmitter", TraceEventType.Information);
            // TxOff sends only the packet stop command.
            wlanSetTxPktStartStopCmd.PacketTransmission = testcommandsharp.StartStop.Stop;
            wlanSetTxPktStartStopCmd.Execute(devicePortNumber, deviceInterfaceType);
        }

        public override string TxPathUutString()
        {
            // Always reports the primary transmit path.
            return "PRIMARY";
        }

    }
}
