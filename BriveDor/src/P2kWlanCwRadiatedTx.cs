/*
 * Runs one radiated WLAN transmit measurement using a phone and an external power meter.
 * InitRfAnalyzer sets up the meter for the band and channel in the parameters. It takes a cal
 * factor from the shared cal table, and if that lookup throws it first writes a -30.0 default
 * record. TxOn fills the one WLAN command object made in the constructor and sends it to the
 * device port. TxOff reuses that object with only the waveform changed to 0, so the fields set by
 * TxOn are still in place. MeasurePower polls the meter until the caller's measure process reports
 * done, and the test classes call the inherited Execute and then read powerReading.
 */
using Calc;
using ZendaZa;
using Moto;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Collections.Generic;
using testapplication;
using testcommandsharp;
using static testapplication.Testapplication;
using SignalType = ZendaZa.SignalType;
using RfDirection = ZendaZa.RfDirection;


namespace BriveDor
{
    /// <summary>
    /// Overrides of RadiatedTx supply the WLAN meter setup, the measurement and the transmitter
    /// commands; callers set the port, cal table, model, interface and power meter on the base
    /// before Execute.
    /// </summary>
    public class P2kWlanCwRadiatedTx : RadiatedTx
    {
        /// <summary>
        /// Created once per test object and shared by TxOn and TxOff, so each Build and Execute
        /// sends whatever fields the object holds at that moment.
        /// </summary>
        protected WLAN WlanSendCmd;
        /// <summary>
        /// Kept with its concrete type so WLAN members such as WlanBand, WlanChannel, DataRate and
        /// Path can be read; the same object is also handed to the base constructor.
        /// </summary>
        protected P2kWlanCwRadiatedTxParameters parameters;

        public P2kWlanCwRadiatedTx(P2kWlanCwRadiatedTxParameters inputParameters)
          : base(inputParameters)
        {
            Logger.LogMessage(logEquipName, "WLAN CW Radiated TX Constructor", "Building test object");

            parameters = inputParameters;
            WlanSendCmd = new WLAN();
        }

        public override void InitRfAnalyzer()
        {
            Logger.LogMessage(logEquipName, "WLAN CW Radiated Init RF Analyzer", "Initializing RF Analyzer");

            // Filled by ChannelToFrequency; a non-empty value after that call means the channel
            // could not be converted, and setup stops with InvalidParameterValue.
            string errorMessage = string.Empty;

            // Set signal type
            PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());

            // Set frequency
            double loadedCalFactor = double.MinValue;
            // The MinValue start is replaced by the ref call, which either returns a table value
            // or throws. The cal factor is loaded and sent to the meter before the band name is
            // checked below.
            LoadCalFactorForCurrentChannel(SignalType.WLAN, parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), RfDirection.Uplink, ref loadedCalFactor);

            PowerMeter.PowerMeterSetBandAndCalFactor(
                parameters.WlanBand.ToString(),
                parameters.WlanChannel.ToString(),
                RfDirection.Uplink,
                loadedCalFactor
            );

            // Only bands whose enum name contains WLAN_80211 pass, such as WLAN_80211_2_4G and
            // WLAN_80211_5G; any other band throws InvalidParameterValue before a frequency is
            // set.
            if (!(parameters.WlanBand.ToString().Contains("WLAN_80211")))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    parameters.WlanBand + " is an invalid band for WLAN testing",
                    System.Diagnostics.TraceEventType.Error);
            }

            // Converts the integer channel to an uplink frequency for the meter; conversion
            // problems are reported through errorMessage, which is checked next.
            double frequency = Conversion.ChannelToFrequency(
                SignalType.WLAN.ToString(), 
                parameters.WlanBand.ToString(), 
                parameters.WlanChannel, 
                ZendaZa.RfDirection.Uplink, 
                out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue,
                    errorMessage,
                    System.Diagnostics.TraceEventType.Error);
            }

            PowerMeter.PowerMeterSetFrequency(frequency);

            // The spec's HighLimit is the expected power, so the meter is set for the top of the
            // pass window, which is 21.0 in the P2K tests that build this object.
            PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit);

        }

        /// <summary>
        /// Passes an empty rfPath and parses the channel string back to an int; a channel string
        /// that is not numeric makes Convert.ToInt32 throw.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, RfDirection rfDirection, ref double factor)
        {
            // Gets the calibration factor for the channel specified in test parameters.
            factor = loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// The first read, inside try, only detects a missing entry: if it throws, a -30.0 default
        /// is written for this model, band, channel and direction, and the exception is swallowed.
        /// The table is then read again in every case. The result is the second comma-separated
        /// field of the first string returned; the loop only logs the entries. Exceptions from the
        /// second read or from parsing go up to InitRfAnalyzer.
        /// </summary>
        private double loadRfCorrections(string technology, string band, string rfPath, RfDirection rfDirection, int channel)
        {
            List<string> rfCalFactorList = new List<string>();
            double calFactor = 0;

            try
            {
                rfCalFactorList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                    strModel, 
                    technology.ToString(),
                    band,
                    (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                    channel.ToString(),
                    null
                );
            }
            catch (System.Exception ex)
            {
                double defaultTxCalFactor = -30.0;
                double defaultRxCalFactor = -30.0;

                Log.Error(TAG, ex.Message);
                Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:"
                                + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }

            // The list from the first read is discarded; only the second read supplies the factor.
            rfCalFactorList.Clear();

            rfCalFactorList = rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(
                strModel, 
                technology.ToString(),
                band,
                (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()),
                channel.ToString(),
                null
            );

            foreach (string str in rfCalFactorList)
            {
                Log.Info(TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + str);
            }

            calFactor = Convert.ToDouble(rfCalFactorList[0].Split(',')[1]);

            Log.Info(TAG, "First loaded cal factor is " + calFactor);

            return calFactor;
        }

        /// <summary>
        /// Writes one default record, model,band,direction,channel,factor, with the factor at two
        /// decimals (for example -30 becomes "-30.00"), to both the RF_CAL log and the cal table.
        /// Downlink stores the Rx default and Uplink the Tx default; any other direction stores
        /// nothing.
        /// </summary>
        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(
            string strModel, string technology, string band, int channel, RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Log.Info(TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (rfDirection == RfDirection.Downlink)
            {
                Logger.LogMessage(logEquipName, "RF_CAL",
                                  strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
                rfCalTable.StoreCalFactor(strModel + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
            }
            else if (rfDirection == RfDirection.Uplink)
            {
                Logger.LogMessage(logEquipName, "RF_CAL",
                                  strModel + "," + band + ",Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
                // Writes the literal "Uplink" in the record, which matches the form the
                // calibration classes store after a passing cal.
                rfCalTable.StoreCalFactor(strModel + "," + band + ",Uplink" + "," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
            }

            Log.Info(TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Each meter reading goes to a MeasureProcess built from the caller's
        /// MeasureProcessTxPower settings. The loop has no counter of its own: it ends only when
        /// MeasurementDone turns true or a meter call throws.
        /// </summary>
        public override double MeasurePower()
        {
            Logger.LogMessage(logEquipName, "WLAN CW Radiated Measure Power", "Beginning power measurements");
            double pwr = double.NaN;

            MeasureProcessing.MeasureProcess measurement = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessTxPower);

            do
            {
                pwr = PowerMeter.PowerMeterMeasureChannelPower();

                measurement.ProcessNextReading(pwr);
            }
            while (measurement.MeasurementDone == false);

            pwr = measurement.FinalMeasurement;

            // FinalMeasurement, not the last raw reading, is the result, and an unstable set of
            // readings throws PowerMeasurementIsUnstable instead of returning it.
            if (measurement.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable,
                                                   "Power measurement is unstable",
                                                   System.Diagnostics.TraceEventType.Error);
            }
            Logger.LogMessage(logEquipName, "Measure WLAN power", "Completed WLAN Power.", System.Diagnostics.TraceEventType.Stop);
            return pwr;
        }

        /// <summary>
        /// Logs only; no command reaches the phone, and the same holds for DisableModule.
        /// </summary>
        public override void EnableModule()
        {
            Logger.LogMessage(logEquipName, "WLAN CW Radiated Enable Module", "Command not send to phone");
        }

        public override void DisableModule()
        {
            Logger.LogMessage(logEquipName, "WLAN CW Radiated Disable Module", "Command not send to phone");
        }

        /// <summary>
        /// Turn the WLAN transmitter on with the specified test parameters
        /// </summary>
        public override void TxOn()
        {

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting WLAN Action to take in TCMD + ", System.Diagnostics.TraceEventType.Information);
            WlanSendCmd.WlanAction = WLAN.Action.TxOnOff;

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting WLAN Channel to " + parameters.WlanChannel, System.Diagnostics.TraceEventType.Information);
            // The int channel is cast to uint without a check; a negative channel would wrap to a
            // large value.
            WlanSendCmd.Channel = (uint)parameters.WlanChannel;

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting the Output Power", System.Diagnostics.TraceEventType.Information);
            WlanSendCmd.OutputPower = parameters.OutputPower;

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting Burst Duty Cycle", System.Diagnostics.TraceEventType.Information);
            WlanSendCmd.DutyCycle = parameters.DutyCycle;

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting Data Rate", System.Diagnostics.TraceEventType.Information);
            WlanSendCmd.DataRate = parameters.DataRate;

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting TX Frame Pattern to 0", System.Diagnostics.TraceEventType.Information);
            WlanSendCmd.FramePattern = 0u;

            // Yes selects waveform 3 and adds band and path bytes to the command. No selects
            // waveform 1 and sets only the flag, leaving Band and TxPath untouched on this call.
            if (parameters.IsBandAndPathInSendCommand == YesNoParameter.Yes)
            {
                WlanSendCmd.isBandAndPathInTxOnOffCommand = true;

                Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting TX Wave Form to 3", System.Diagnostics.TraceEventType.Information);
                WlanSendCmd.StartStopTxWaveForm = 3u;

                Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting TX Band (0 for 2.4GHz and 1 for 5GHz)", System.Diagnostics.TraceEventType.Information);
                // Gives 0 only when parameters.Band is WLAN_80211_2_4G, and 1 for every other
                // value, including 5 GHz. parameters.Band is a separate member from the WlanBand
                // used for the meter setup.
                WlanSendCmd.Band = Convert.ToByte(parameters.Band == RfBand.WLAN_80211_2_4G ? 0 : 1);

                Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting TX Path (Primary/MIMO)", System.Diagnostics.TraceEventType.Information);
                // The TxPath enum is sent as its underlying integer narrowed to a byte.
                WlanSendCmd.TxPath = (byte)(int)parameters.Path;            
            }
            else
            {
                WlanSendCmd.isBandAndPathInTxOnOffCommand = false;

                Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Setting TX Wave Form to 1", System.Diagnostics.TraceEventType.Information);
                WlanSendCmd.StartStopTxWaveForm = 1u;
            }

            Logger.LogMessage(logEquipName, "P2K WLAN Radiated", "Enabling transmitter", System.Diagnostics.TraceEventType.Information);
            // Build runs after every field is set; Execute then uses the port and interface type
            // that the caller set on the base.
            WlanSendCmd.Build();
            WlanSendCmd.Execute(devicePortNumber, deviceInterfaceType);
        }//TxOn

        /// <summary>
        /// Turns the WLAN transmitter off.
        /// </summary>
        public override void TxOff()
        {
            Logger.LogMessage(logEquipName, "WLAN CW Radiated TX Off", "Turning off WLAN transmitter");

            Logger.LogMessage(logEquipName, "QC WLAN Radiated", "Disabling transmitter", System.Diagnostics.TraceEventType.Information);
            // Only the waveform changes to 0, so channel, power, rate, band and path are resent
            // with the values from the last TxOn.
            WlanSendCmd.StartStopTxWaveForm = 0u;
            WlanSendCmd.Build();
            WlanSendCmd.Execute(devicePortNumber, deviceInterfaceType);            
        }
    }
}
