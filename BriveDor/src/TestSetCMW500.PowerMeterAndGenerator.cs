/*
 * Exposes a CMW test set as a power meter, an RF signal generator and an RF signal analyzer by
 * sending text commands through Write, Read, Query and WriteWithOpcVerify. The instrument's state
 * is mirrored in the rfSigGen* and rfSigAnlz* fields. Power meter calls hand off to the analyzer
 * methods and use the analyzer's signal type, modulation and band, so the analyzer must be
 * configured first. Generator setters update the cached fields and sometimes skip a command when
 * the cache already matches, so the cache must stay in step with the hardware. Both
 * band-and-cal-factor paths turn a channel into a frequency and write one correction pair for the
 * given direction. WCDMA signal quality is retried while expected power is adjusted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using ZendaZa;

namespace BriveDor
{
    public partial class TestSetCMW500 :
        TestSet,
        ZendaZa.IPowerMeter,
        ZendaZa.IRfSignalGenerator,
        ZendaZa.IRfSignalAnalyzer
    {
        #region IPowerMeter members
        /// <summary>
        /// Builds one frequency-plus-cal-factor correction for the channel's center frequency and
        /// writes it for the given direction. The frequency comes from the analyzer's signal type,
        /// not the generator's. channel must hold an integer: Convert.ToInt32 throws
        /// FormatException on other text and gives 0 for null. The band is stored only after the
        /// corrections are written, so a failure along the way leaves the previous band in
        /// rfSigAnlzStateBand.
        /// </summary>
        public void PowerMeterSetBandAndCalFactor(string rfBand, string channel, ZendaZa.RfDirection rfDirection, double calFactorForCurrentChannel)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start PowerMeterSetBandAndCalFactor with rfBand = {0}", rfBand), TraceEventType.Information);

            ToRfBand(rfBand);

            string status = string.Empty;

            // Converting rfDirection to its name and parsing it back gives the same enum value.
            // The status output is not read here.
            double centerFrequency = Conversion.ChannelToFrequency(rfSigAnlzStateSignalType.ToString(), rfBand, System.Convert.ToInt32(channel), (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), out status);
            List<string> loadCorrectionList = new List<string>();    
            // Invariant culture keeps a dot as the decimal mark on any machine locale. For
            // example, 1950.5 MHz and a cal factor of -0.3 give "1950.5,-0.3", where the comma
            // separates the two values.
            loadCorrectionList.Add(centerFrequency.ToString(CultureInfo.InvariantCulture) + "," + calFactorForCurrentChannel.ToString(CultureInfo.InvariantCulture));

            // The list is replaced by whatever Convert8960CalFactorToCMWCalFactor returns. Its
            // entries are then joined with commas into a single command argument.
            loadCorrectionList = Convert8960CalFactorToCMWCalFactor(loadCorrectionList);

            string commandLoadCorrection = string.Join(",", loadCorrectionList.ToArray());

            Torlalio.Log.Info(TAG, "loaded corrections:" + commandLoadCorrection);
            // The empty first argument is passed as the RF path.
            WriteRfCorrectionsToTestSetForSpecifiedRfPath("", (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), commandLoadCorrection);
            
            rfSigAnlzStateBand = rfBand;
            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalAnalyzerSetBand", TraceEventType.Information);
            
        }
        /// <summary>
        /// The power meter has no settings of its own here. Expected power, frequency, measurement
        /// coordination, modulation and bursting state all go to the analyzer, so they also change
        /// later analyzer measurements.
        /// </summary>
        public override void PowerMeterSetExpectedPower(double power)
        {
            IRfSignalAnalyzerSetExpectedPower(power);
        }
        public override void PowerMeterSetFrequency(double freq)
        {
            signalAnalyzerSetFrequency(freq);
        }
        /// <summary>
        /// Any exception is logged and turned into double.MinValue. Callers of this method must
        /// check for that value, whereas PowerMeterReadPower lets the same exceptions reach the
        /// caller.
        /// </summary>
        public override double PowerMeterMeasureChannelPower()
        {
            try
            {
                return this.measureChannelPower();
            }
            catch (Exception ex)
            {
                Torlalio.Log.Error(TAG, "MeasureChannelPower error:" + ex.Message+"\r\n" + ex.StackTrace);
                return double.MinValue;
            }
        }
        public override double PowerMeterReadPower()
        {
            return this.measureChannelPower();
        }
        public override void releasePM() { }
        public override void ClosePM() { }
        /// <summary>
        /// The power meter always measures in Verification mode.
        /// </summary>
        private double measureChannelPower()
        {
            return measureChannelPower(MeasurePowerMode.Verification);
        }
        /// <summary>
        /// List mode is turned off before every measurement. The signal type then picks which
        /// measurement to configure and which READ query to send. In Verification mode, these cases
        /// use the general-purpose RF average power query: CW modulation, the WLAN, BLUETOOTH, CW
        /// and DO_NOT_CARE signal types, and a signal type whose numeric value is 65535.
        /// Calibration mode always uses that query. Any other mode returns double.MinValue.
        /// </summary>
        private double measureChannelPower(MeasurePowerMode measurePowerMode)
        {
            TurnListModeOff();
            if (measurePowerMode == MeasurePowerMode.Verification)
            {
                // The enum comparison with 65535 matches a raw value that may have no name in
                // SignalType.
                if (this.rfSigAnlzStateModulation == Modulation.CW
                    || rfSigAnlzStateSignalType == SignalType.WLAN
                    || rfSigAnlzStateSignalType == SignalType.BLUETOOTH
                    || rfSigAnlzStateSignalType == SignalType.CW
                    || rfSigAnlzStateSignalType == SignalType.DO_NOT_CARE
                    || (int)rfSigAnlzStateSignalType == 65535)
                {
                    this.ConfigureGprfMeasurement(MeasurementSetupScheme.OffsetTriggered);
                    return MeasureChannelPower("READ:GPRF:MEAS:POW:AVER?", 1);
                }
                else if (DoesSignalTypeHaveLte(this.rfSigAnlzStateSignalType))
                {
                    // LTE types other than LTE_FDD and LTE_TDD return nothing inside this branch.
                    // They leave the chain and reach the double.MinValue return at the end of the
                    // method.
                    this.ConfigureMultiEvaluationMeasurement(8, 1);
                    if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                    {
                        return MeasureChannelPower("READ:LTE:MEAS:MEV:TRAC:PMON?", 1);
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                    {
                        // The second argument to MeasureChannelPower differs by command (1, 17 or
                        // 11) and is passed through as given.
                        return MeasureChannelPower("READ:LTE:MEAS:MEV:MOD:AVER?", 17);
                    }

                }
                else if (DoesSignalTypeHaveCdma(this.rfSigAnlzStateSignalType))
                {
                    this.ConfigureMultiEvaluationMeasurement(1, 1);
                    return MeasureChannelPower("READ:CDMA:MEAS:MEV:MOD:AVER?", 11);
                }
                else if (DoesSignalTypeHaveWcdma(this.rfSigAnlzStateSignalType))
                {
                    this.ConfigureMultiEvaluationMeasurement(1, 1);
                    return MeasureChannelPower("READ:WCDMA:MEAS:MEV:MOD:AVER?", 11);
                }
                else if (this.rfSigAnlzStateSignalType == SignalType.GSM || this.rfSigAnlzStateSignalType == SignalType.EDGE)
                {
                    // GSM and EDGE share one configuration of 20 bursts and 1 slot. Only the
                    // modulation differs: GMSK for GSM and 8PSK for EDGE. The returned value is
                    // the average power from the power-versus-time results.
                    GsmEdgeMeasurementConfiguration gsmEdgeMeasurementConfiguration = new GsmEdgeMeasurementConfiguration();
                    gsmEdgeMeasurementConfiguration.NumberOfBurst = 20;
                    gsmEdgeMeasurementConfiguration.NumberOfSlots = 1;
                    if (rfSigAnlzStateSignalType == SignalType.GSM)
                    {
                        gsmEdgeMeasurementConfiguration.ModulationType = Modulation.GMSK;
                    }
                    else if (rfSigAnlzStateSignalType == SignalType.EDGE)
                    {
                        gsmEdgeMeasurementConfiguration.ModulationType = Modulation._8PSK;
                    }

                    return this.rfSignalAnalyzerMeasureGsmSignalQuality(MeasureAction.Read, 1, gsmEdgeMeasurementConfiguration).TxWaveformQuality.PowerResults.TxPvtAveragePower;
                }
                else if (this.rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
                {
                    this.ConfigureMultiEvaluationMeasurement(1, 1);
                    return MeasureChannelPower("READ:TDSC:MEAS:MEV:MOD:AVER?", 11);
                }
                else
                {
                    // Signal types that match no branch fail here, rather than returning a
                    // sentinel value.
                    throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing, string.Format("Signal type '{0}' is not supported in MeasureChannelPower function with measure mode set to VERIFICATION.", this.rfSigAnlzStateSignalType), TraceEventType.Critical);
                }
            }
            else if (measurePowerMode == MeasurePowerMode.Calibration)
            {
                this.ConfigureGprfMeasurement(MeasurementSetupScheme.OffsetTriggered);
                return MeasureChannelPower("READ:GPRF:MEAS:POW:AVER?", 1);
            }
            // Reached when measurePowerMode is neither Verification nor Calibration, or when an
            // LTE signal type is neither FDD nor TDD.
            return double.MinValue;

        }
        public void PowerMeterSetMeasurementCoordination(string measurementCoordination)
        {
            IRfSignalAnalyzerSetMeasurementCoordination(measurementCoordination);
        }
        public void PowerMeterSetModulation(string strModulation)
        {
            IRfSignalAnalyzerSetModulation(strModulation);
        }
        /// <summary>
        /// The path and the direction are passed on as strings, unchanged.
        /// </summary>
        public void PowerMeterClearRfCorrections(string rfPath, string rfDirection)
        {
            clearRfCorrections(rfPath, rfDirection);
        }

        public void PowerMeterSetSignalBurstingState(string burstingState)
        {
            IRfSignalAnalyzerSetSignalBurstingState(burstingState);
         }

        /// <summary>
        /// The instrument counts as reachable only if the identification query succeeds and returns
        /// at least five characters. Any exception during the query, or a shorter reply such as an
        /// empty string, gives false.
        /// </summary>
        public bool IsEquipmentAvailable()
        {
            string idString = string.Empty;
            try
            {
                idString = Read("*IDN?");
                Torlalio.Log.Debug(TAG, "*IDN?: " + idString);
            }
            catch (Exception ex)
            {
 
                Torlalio.Log.Error(this.TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                return false;
            }

            if (idString.Length < 5)
            {
                Torlalio.Log.Warning(this.TAG, "No test set identified, please kindly check the connection.");
                return false;
            }

             Torlalio.Log.Warning(this.TAG, "Test set available:" + idString);
             return true;
        }
        #endregion

        #region IRfSignalGenerator members

        /// <summary>
        /// Returns null when no ARB waveform is active, for example after a switch to CW baseband.
        /// </summary>
        public string IRfSignalGeneratorGetBluetoothMacAddress()
        {
            if (this.rfSigGenStateActiveArbWaveform != null)
            {
                return this.rfSigGenStateActiveArbWaveform.BluetoothMacAddress;
            }
            return null;
        }

        /// <summary>
        /// Does nothing if no AWGN-off waveform has been stored. Otherwise that waveform is
        /// activated as an ARB waveform, by its virtual file name.
        /// </summary>
        public override void IRfSignalGeneratorSetAwgnOutputOff()
        {
            if (this.rfSigGenStateAwgnOffArbWaveform != null)
            {
                Torlalio.Log.Info("MethodStart", "Start IRfSignalGenerator.IRfSignalGeneratorSetAwgnOutputOff" + TraceEventType.Information);
                this.IRfSignalGeneratorSetWaveform(Modulation.ARB, this.rfSigGenStateAwgnOffArbWaveform.VirtualFileName);
                Torlalio.Log.Info("MethodEnd", "End IRfSignalGenerator.IRfSignalGeneratorSetAwgnOutputOff" + TraceEventType.Information);
            }
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException for a name that is not in SignalType. CW,
        /// DO_NOT_CARE, or a modulation string equal to "CW" switch the baseband to CW and drop the
        /// active ARB waveform. For any other type only the stored signal type changes, and
        /// modulation and waveform stay as they were.
        /// </summary>
        private void IRfSignalGeneratorSetSignalType(string strSignalType, string strModulation)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalGenerator.SetSignalType with signalType = {0}, modulation = {1}", strSignalType, strModulation), TraceEventType.Information);

            SignalType signalType = (SignalType)System.Enum.Parse(typeof(SignalType), strSignalType);
            // Runs after parsing, so a bad signal type name fails before anything is cleared.
            this.ClearForSignalTypeChange();

            if (signalType == SignalType.CW
                || strModulation == Modulation.CW.ToString()
                || signalType == SignalType.DO_NOT_CARE
                 )
            {
                this.WriteWithOpcVerify("SOUR:GPRF:GEN:BBM CW", (int)TestSetErrorCode.SetRfSignalGeneratorModulationFailed);
                this.rfSigGenStateModulation = Modulation.CW;
                this.rfSigGenStateActiveArbWaveform = null;
            }

            this.rfSigGenStateSignalType = signalType;

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalGenerator.SetSignalType", TraceEventType.Information);
        }
        private void ClearForSignalTypeChange()
        {
            /*
             * nothing for now
            */
        }
        #region "Setter Methods"

        /// <summary>
        /// Works like the power meter version, but the frequency comes from the generator's signal
        /// type. Unlike the overload that takes a technology argument, this one also stores the
        /// band in band.
        /// </summary>
        public override void IRfSignalGeneratorSetBandAndCalFactor(string rfBand, string channel, ZendaZa.RfDirection rfDirection, double calFactorForCurrentChannel)
       {
      
           testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalGeneratorSetBandAndCalFactor with passed in rfBand = {0}, channel {1}, rfDirection {2}", rfBand, channel, rfDirection), TraceEventType.Information);

            ToRfBand(rfBand);
            string status = string.Empty;

            // channel must be an integer string, because of Convert.ToInt32. Direction is passed
            // through a name-and-parse round trip that gives back the same value.
            double centerFrequency = Conversion.ChannelToFrequency(rfSigGenStateSignalType.ToString(), rfBand, System.Convert.ToInt32(channel),  (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), out status);
            List<string> loadCorrectionList = new List<string>();
            loadCorrectionList.Add(centerFrequency.ToString(CultureInfo.InvariantCulture) + "," + calFactorForCurrentChannel.ToString(CultureInfo.InvariantCulture));

            loadCorrectionList = Convert8960CalFactorToCMWCalFactor(loadCorrectionList);

            string commandLoadCorrection = string.Join(",", loadCorrectionList.ToArray());

            Torlalio.Log.Info(TAG, "loaded corrections:" + commandLoadCorrection);
            WriteRfCorrectionsToTestSetForSpecifiedRfPath("", (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), commandLoadCorrection);
      
            this.rfSigGenStateBand = rfBand;  
            // IRfSignalGeneratorSetChannel works out the frequency from this band.
            this.band = rfBand;
            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalGenerator.SetBand", TraceEventType.Information);
       }

        /// <summary>
        /// Takes the technology name from the caller instead of from rfSigGenStateSignalType, so it
        /// can be used before a generator signal type is set. It updates only rfSigGenStateBand and
        /// leaves band untouched.
        /// </summary>
        public override void IRfSignalGeneratorSetBandAndCalFactor(string technology, string rfBand, string channel, ZendaZa.RfDirection rfDirection, double calFactorForCurrentChannel)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalGeneratorSetBandAndCalFactor with passed in rfBand = {0}, channel {1}, rfDirection {2}", rfBand, channel, rfDirection), TraceEventType.Information);

            ToRfBand(rfBand);
            string status = string.Empty;

            double centerFrequency = Conversion.ChannelToFrequency(technology, rfBand, System.Convert.ToInt32(channel), (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), out status);
            List<string> loadCorrectionList = new List<string>();
            loadCorrectionList.Add(centerFrequency.ToString(CultureInfo.InvariantCulture) + "," + calFactorForCurrentChannel.ToString(CultureInfo.InvariantCulture));

            loadCorrectionList = Convert8960CalFactorToCMWCalFactor(loadCorrectionList);

            string commandLoadCorrection = string.Join(",", loadCorrectionList.ToArray());

            Torlalio.Log.Info(TAG, "loaded corrections:" + commandLoadCorrection);
            WriteRfCorrectionsToTestSetForSpecifiedRfPath("", (ZendaZa.RfDirection)System.Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), commandLoadCorrection);

            this.rfSigGenStateBand = rfBand;
            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalGenerator.SetBand", TraceEventType.Information);
        }

        /// <summary>
        /// The frequency is sent in MHz. The cached frequency is updated only after
        /// WriteWithOpcVerify returns.
        /// </summary>
        public override void IRfSignalGeneratorSetFrequency(double frequency)
       {
           testapplication.Testapplication.Logger.LogMessage("MethodStart", "", string.Format("Start IRfSignalGenerator.SetFrequency with frequency = {0} MHz", frequency), TraceEventType.Information);
           
           WriteWithOpcVerify("SOUR:GPRF:GEN1:RFS:FREQ " + frequency + " MHz", (int)TestSetErrorCode.SetRfSignalGeneratorFrequencyFailed);
           this.rfSigGenStateFrequency = frequency;
           testapplication.Testapplication.Logger.LogMessage("MethodEnd", "", "End IRfSignalGenerator.SetFrequency", TraceEventType.Information);
        }

        public override void IRfSignalGeneratorSetRfOutputOff()
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", "", "Start IRfSignalGenerator.SetRfOutputOff", TraceEventType.Information);

            // Uses the cached state to avoid a redundant command. If the output was turned on
            // outside these methods and the cache still says Off, no command is sent.
            if (this.rfSigGenStateRfOutputState != RfOutputState.Off)
            {
                WriteWithOpcVerify("SOUR:GPRF:GEN1:STAT OFF", (int)TestSetErrorCode.SetRfOutputOffFailed);
                this.rfSigGenStateRfOutputState = RfOutputState.Off;
            }

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "", "End IRfSignalGenerator.SetRfOutputOff", TraceEventType.Information);
        }

        

        /// <summary>
        /// Picks an ARB waveform file from the generator's signal type and activates it. The checks
        /// run in order and the first match wins. Some branches activate nothing: AMPS outside band
        /// U, WLAN with an unknown standard or data rate, and any signal type with no branch.
        /// </summary>
        private void ActivateDefaultWaveform()
        {
            SignalType signalType = this.rfSigGenStateSignalType;
            if (DoesSignalTypeHaveCdma(signalType))
            {
                /*
                 * CDMA signal type.  Activating CDMA default waveform.
                 */
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "CDMA_calibration_QC");
                return;
            }
            else if (DoesSignalTypeHaveWcdma(signalType))
            {
                /*
                 * WCDMA signal type.  Activating WCDMA default waveform.
                 */
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "WCDMA_calibration_QC");
                return;
            }
            else if (signalType == SignalType.GSM)
            {
                /*
                 * GSM signal type.  Activating GSM default waveform.
                 */
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "GSM_downlink_SE-BER_LoopC_QC");
                return;
            }
            else if (signalType == SignalType.EDGE)
            {
                /*
                 * EDGE signal type.  Activating EDGE default waveform.
                 */
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "EDGE_downlink_SE-BER_QC");
                return;
            }
            else if (signalType == SignalType.LTE_FDD)
            {
                /*
                 * LTE signal type.  Activating LTE default waveform.
                 */
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP");
                return;
            }
            else if (signalType == SignalType.LTE_TDD)
            {
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC");
                return;
            }
            else if (signalType == SignalType.TD_SCDMA)
            {
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "TD-SCDMA_calibration_QC");
                return;
            }
            else if (signalType == SignalType.AMPS)
            {
                // An FM deviation of 75000 Hz with a 1000 Hz modulating signal would give
                // "FM_75000HzDev_1000HzMod", the same file as the fallback. double.MinValue in
                // either field means it was never set.
                if (this.rfSigGenStateBand == RfBand.U.ToString())
                {
                    if (this.rfSigGenStateFmDeviation != double.MinValue
                        && this.rfSigGenStateModulatingSignalFrequency != double.MinValue)
                    {
                        string defaultWaveformFile = string.Format("FM_{0}HzDev_{1}HzMod", this.rfSigGenStateFmDeviation, this.rfSigGenStateModulatingSignalFrequency);
                        IRfSignalGeneratorSetWaveform(Modulation.ARB, defaultWaveformFile);
                        return;
                    }
                    else
                    {
                        IRfSignalGeneratorSetWaveform(Modulation.ARB, "FM_75000HzDev_1000HzMod");
                        return;
                    }
                }
            }            
            //Added for cell broadcast 
            else if (signalType == SignalType.ISDB_Tb)
            {
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "ISDB-Tb_SD_DTV");
                return;
            }
            else if (signalType == SignalType.GLONASS
                     && this.rfSigGenStateChannel != int.MinValue)
            {
                int ignoredSubBand;
                int translatedChannel;
                Conversion.GetGlonassSubBandAndFrequencyChannel(this.rfSigGenStateChannel, out ignoredSubBand, out translatedChannel);
                IRfSignalGeneratorSetWaveform(Modulation.ARB, string.Format("GNSS_{0}_CH_{1}", this.rfSigGenStateSignalType, translatedChannel));
                return;
            }
            else if (DoesSignalTypeHaveGnss(signalType))
            {
                 // int.MinValue means no satellite vehicle ID was set, and ID 1 is used. For
                 // example, ID 7 gives "GNSS_<signal type>_SV_ID_7".
                 if (this.rfSigGenStateGnssSatelliteSpaceVehicleId == int.MinValue)
                 {
                     IRfSignalGeneratorSetWaveform(Modulation.ARB, string.Format("GNSS_{0}_SV_ID_1", this.rfSigGenStateSignalType)); 
                 }
                 else
                 {
                     IRfSignalGeneratorSetWaveform(Modulation.ARB, string.Format("GNSS_{0}_SV_ID_{1}", this.rfSigGenStateSignalType, this.rfSigGenStateGnssSatelliteSpaceVehicleId));
                 }
                return;
            }
            else if (signalType == SignalType.WLAN)
            {
                if (this.rfSigGenStateWlanStandard != WlanStandardType.Unknown && this.rfSigGenStateWlanDataRate != WlanDataRateType.Unknown)
                {
                    // Both values are formatted by their enum names and appended to "WLAN" with no
                    // separator.
                    string defaultArbFile = string.Format("WLAN{0}{1}", this.rfSigGenStateWlanStandard, this.rfSigGenStateWlanDataRate);
                    IRfSignalGeneratorSetWaveform(Modulation.ARB, defaultArbFile);
                    return;
                }
            }
            //Added for BT
            else if (signalType == SignalType.BLUETOOTH)
            {
                IRfSignalGeneratorSetWaveform(Modulation.ARB, "Bluetooth_DH5");
            }
        }
        /// <summary>
        /// The generator is turned on first. The ARB segment is then switched if the active
        /// waveform is multi-segment, and only after that is the generator waited on.
        /// RfOutputState.On is recorded only when the wait succeeds. Otherwise the reliability
        /// indicator is read and an exception is thrown, so the cached state stays as before.
        /// </summary>
        private void TurnOnRfSignalGenerator()
        {

            /*
             * Turn on generator. 
             * If the turn on command does not complete in the alloted time it could mean ARB waveform file not found.
             * If such is the case throw TestSetException with specific error message.
             */
            WriteWithOpcVerify("SOUR:GPRF:GEN1:STAT ON", (int)TestSetErrorCode.SetRfOutputOnFailed, 60000);
            if (this.rfSigGenStateActiveArbWaveform != null && this.rfSigGenStateActiveArbWaveform.MultiSegment)
            {
                // if multi-segment is used, then also need to make sure the proper segment is switched.
                SwitchArbMultiSegmentIndex(this.rfSigGenStateActiveArbWaveform);
            }

            // 5000 is the wait allowance given to WaitForOperation for the turn-on operation.
            bool didTurnGeneratorOn = WaitForOperation(TestSetCMW500.OperationType.GprfGeneratorTurnOn, 5000);
            if (!didTurnGeneratorOn)
            {
                // The generator did not turn on in the alloted time.
                // it could mean the arb file specified is not in the required directory.
                // Check ARB file download status to see if there was any errors.
                string generatorState = Query("SOUR:GPRF:GEN1:REL?", (int)TestSetErrorCode.SetRfOutputOnFailed);

                // Get rid of any carriage returns new line
                generatorState = generatorState.Replace("\r", "");
                // The reply is stripped of line endings so it can be compared exactly with "23".
                generatorState = generatorState.Replace("\n", "");

                // Check for a reliability indicator value of 23.
                if (generatorState == "23" && this.rfSigGenStateActiveArbWaveform != null)
                {
                    // license not active so throw specific error indicating so.
                    throw new TestSetException(TestSetErrorCode.SetArbModulationStateFailed, string.Format("Activate ARB waveform file '{0}' failed because proper license for this ARB waveform is not active on this test set.  Please make sure to install proper ARB license.  Refer to document '{1}' for more details.", this.rfSigGenStateActiveArbWaveform.FileName, HelpFilePath), TraceEventType.Error);

                }

                // All other generator on errors.  Just throw generic error.
                throw new TestSetException(TestSetErrorCode.SetRfOutputOffFailed, "GPRF generator reliability indicator reports error in turning on generator.  Reliability indicator value is '" + generatorState + "'.  Refer to CMW GPRF user manual section 2.6.1 for details on this value.", TraceEventType.Error);
            }

            this.rfSigGenStateRfOutputState = RfOutputState.On;
        }
        /// <summary>
        /// Issues command to switch appropriate segment index to waveform.
        /// </summary>
        /// <param name="arbWaveform"></param>
        private void SwitchArbMultiSegmentIndex(ArbWaveform arbWaveform)
        {
            // Repeats select, trigger and query until the instrument reports the wanted segment,
            // or until 10000 ms have passed since the start. Time is checked only at the top of
            // the loop, so an iteration that starts just before the limit still runs to the end.
            // currentSegmentIndex stays -1 in the error message if no reply was ever parsed.
            bool isRightSegmentSwitched = false;
            int currentSegmentIndex = -1;
            // give 10 seconds allotment for switch
            Stopwatch sw = new Stopwatch();
            sw.Start();
            long allowedMsec = 10000;


            while (!isRightSegmentSwitched && sw.ElapsedMilliseconds < allowedMsec)
            {

                // switch to segment
                WriteWithOpcVerify(string.Format("SOUR:GPRF:GEN:ARB:SEGM:NEXT {0}", arbWaveform.SegmentIndex), (int)TestSetErrorCode.SelectArbWaveformFailed);

                // Trigger execution immediately
                WriteWithOpcVerify("TRIG:GPRF:GEN:ARB:SEGM:MAN:EXEC", (int)TestSetErrorCode.SelectArbWaveformFailed);

                // query for the current segment index.
                string returnString = Query("SOUR:GPRF:GEN:ARB:SEGM:CURR?", (int)TestSetErrorCode.SelectArbWaveformFailed);

                // check for keyword NAV (not available), indicating this ARB does not have desired segment index therefore abort.
                if (returnString.Contains("NAV"))
                {
                    // Could not switch to proper segment, must throw exception.
                    throw new TestSetException(TestSetErrorCode.SelectArbWaveformFailed, string.Format("Error attempting to switch ARB waveform file '{0}' to segment number {1}.  The ARB waveform file '{0}' is not available or does not contain ARB segment number {1}.  Make sure this file is present on the CMW hard-drive in directory '{2}' and is up to date using the latest file.  Refer to document '{3}' for more details.", arbWaveform.FileName, arbWaveform.SegmentIndex, this.ArbWaveformDirectory, HelpFilePath), TraceEventType.Critical);
                }

                // Only the first comma-separated field is used as the segment index. For example,
                // a reply of "3,..." matches SegmentIndex 3. Convert.ToInt32 throws
                // FormatException if that field is not numeric.
                string[] tokens = returnString.Split(',');
                if (tokens.Length > 0)
                {
                    currentSegmentIndex = System.Convert.ToInt32(tokens[0]);

                    if (currentSegmentIndex == arbWaveform.SegmentIndex)
                    {
                        isRightSegmentSwitched = true;
                    }
                }
            }

            if (!isRightSegmentSwitched)
            {
                string message = string.Format("Failed to switch ARB waveform '{0}' to designated segment index of {1} in alloted timeout of {2}msec.  Current ARB segment index is {3}.", arbWaveform.VirtualFileName, arbWaveform.SegmentIndex, allowedMsec, currentSegmentIndex);
                testapplication.Testapplication.Logger.LogMessage("ARB", message, TraceEventType.Error);

                throw new TestSetException(TestSetErrorCode.SelectArbWaveformFailed, message, TraceEventType.Error);
            }
        }

        public override string IRfSignalGeneratorGetPrimaryRfPath()
        {
            return this.rfSigGenStatePrimaryRfPath;
        }

        public override ZendaZa.RxRfPort IRfSignalGeneratorGetPrimaryRfPort()
        {
            return this.rfSigGenStatePrimaryRfPort;
        }

        /// <summary>
        /// Corrections are cleared on the old path and port before rfSigGenStatePrimaryRfPath
        /// changes, because afterwards the old path is no longer known. rfPath must not be null,
        /// since its Length is read. An empty rfPath keeps the current path, but corrections are
        /// still cleared and the band is still emptied.
        /// </summary>
        public override void IRfSignalGeneratorSetPrimaryRfPath(string rfPath)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalGenerator.SetPrimaryRfPath with rfPath = {0}", rfPath), TraceEventType.Information);

            /*
             * Clear old rf path first.  Need to do it using old rf path.
             */
            this.clearRfCorrections(this.rfSigGenStatePrimaryRfPath, (int)this.rfSigGenStatePrimaryRfPort, ZendaZa.RfDirection.Uplink);

            /*
             * Stay on current path if parameter is empty string.
             */
            if (rfPath.Length > 0)
            {
                rfSigGenStatePrimaryRfPath = rfPath;
            }

            // Clearing the band means rfSigGenStateBand no longer names any band until a
            // band-and-cal-factor setter runs again.
            this.rfSigGenStateBand = string.Empty;
            
            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalGenerator.SetPrimaryRfPath", TraceEventType.Information);
        }
        public override void IRfSignalGeneratorSetPrimaryRfPort(ZendaZa.RxRfPort rfPort)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalGenerator.SetPrimaryRfPort with rfPort = {0}", rfPort), TraceEventType.Information);
            
            // The route command is sent only when the requested port differs from the cached one.
            // Repeating the current port changes nothing, and the band stays set.
            if (rfPort != this.rfSigGenStatePrimaryRfPort)
            {
                WriteWithOpcVerify("ROUT:GPRF:GEN:RFS:CONN " + this.ToCommandString(rfPort), (int)TestSetErrorCode.SetRfSignalGeneratorPrimaryRfPortFailed);
                this.rfSigGenStatePrimaryRfPort = rfPort;
                this.rfSigGenStateBand = string.Empty;//Band has to be reconfigured for this port as RF cal factor may be different per port
            }
            else
            {
                testapplication.Testapplication.Logger.LogMessage("IRfSignalGeneratorSetPrimaryRfPort", string.Format("rfPort {0} == rfSigGenStatePrimaryRfPort {1}, skip setting the RF connector.", rfPort, this.rfSigGenStatePrimaryRfPort), TraceEventType.Information);
            }

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalGenerator.SetPrimaryRfPort", TraceEventType.Information);
        }
        #endregion
        #endregion

        #region IRfSignalAnalyzer Members

        GsmEdgeSignalQualityResults rfSignalAnalyzerMeasureGsmSignalQuality(MeasureAction measureAction, int measureFlags, GsmEdgeMeasurementConfiguration measurementConfiguration) 
        {
            return null;
        }

        /// <summary>
        /// Fetch and Read return a list. The first entry uses the requested action and the rest use
        /// Read, so numberOfReadings 3 with Fetch gives one Fetch and two Reads. A count of 0 or 1
        /// still gives one entry, and a negative count makes the List constructor throw. All and
        /// other actions return null.
        /// </summary>
        public override List<ZendaZa_WCDMA.WcdmaSignalQualityResults> MeasureWcdmaSignalQuality(string strMeasureAction, int measureFlags, int numberOfReadings)
        {
            MeasureAction measureAction = (MeasureAction)Enum.Parse(typeof(MeasureAction), strMeasureAction);

            List<ZendaZa_WCDMA.WcdmaSignalQualityResults> resultsList = null;
            ZendaZa_WCDMA.WcdmaSignalQualityResults results = null;

            // For Read, this block and the block below both run, so a measurement is taken here
            // before the list readings begin.
            if ((measureAction == MeasureAction.All) || measureAction == MeasureAction.Read)
            {
                results = this.MeasureWcdmaSignalQuality(measureAction.ToString(), measureFlags);
            }

            /*
             * Fetch / Read specific.
             * Fetch/Read multiple times and return last.
             */
            if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
            {
                resultsList = new List<ZendaZa_WCDMA.WcdmaSignalQualityResults>(numberOfReadings);
                results = this.MeasureWcdmaSignalQuality(measureAction.ToString(), measureFlags);
                resultsList.Add(results);

                for (int i = 1; i < numberOfReadings; ++i)
                {
                    results = this.MeasureWcdmaSignalQuality(MeasureAction.Read.ToString(), measureFlags);
                    resultsList.Add(results);
                }
            }
            return resultsList;
        }

        /// <summary>
        /// The first attempt uses the requested action. Each retry uses Initiate followed by Fetch.
        /// Sync errors and underdriven-signal errors lead to an expected-power adjustment while
        /// measurementCount is at most 10. Failures on counts 0 through 10 are retried, so there
        /// are at most 12 attempts, and the failure on count 11 is thrown. Any other
        /// TestSetException aborts the measurement and is rethrown at once.
        /// </summary>
        public override ZendaZa_WCDMA.WcdmaSignalQualityResults MeasureWcdmaSignalQuality( string strMeasureAction, int measureFlags)
        {
            MeasureAction measureAction =  (MeasureAction)Enum.Parse(typeof(MeasureAction), strMeasureAction);
            ZendaZa_WCDMA.WcdmaSignalQualityResults results = null;

            int measurementCount = 0;
            int adjustExpectedPowerAttemps = 10;

            bool testWasCompletedSuccessfully = false;
            // Cleared at the start of every call, so nothing recorded by an earlier call carries
            // over into this one.
            this.rfSigAnlzStateExpectedPowersTried.Clear();
            int testCaseNo = 0;
            while (!testWasCompletedSuccessfully)
            {
                try
                {
                    Torlalio.Log.Info(TAG, "measurementCount:" + measurementCount);
                    if (measurementCount == 0)
                    {
                        results = this.measureWcdmaSignalQuality(measureAction, measureFlags);
                    }
                    else
                    {
                        this.measureWcdmaSignalQuality(MeasureAction.Initiate, measureFlags);
                        results = this.measureWcdmaSignalQuality(MeasureAction.Fetch, measureFlags);
                    }

                    testWasCompletedSuccessfully = true;
                }
                catch (TestSetException tsEx)
                {
                    /*
                     * CMW errors due to incorrectly estimating expected power or limit errors. 
                     * 
                     * Keep attempting to measure again, and continue to adjust expected power 
                     * to get valid results. Only allow so many attempts to measure / adjust.
                     */
                    if ((tsEx.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSyncError
                            || tsEx.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven)
                        && measurementCount <= (adjustExpectedPowerAttemps))
                    {
                        AdjustExpectedPower(tsEx.ErrorCode, measurementCount, adjustExpectedPowerAttemps);
                    }
                    else
                    {
                        try
                        {
                            // A failed abort is swallowed so that the original measurement
                            // exception is the one thrown.
                            this.Write("ABORt:WCDM:MEAS:MEV");
                        }
                        catch { }
                        // Only a timing error leads to the 10 MHz reference check before the
                        // exception is rethrown.
                        if (tsEx.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorTimingError)
                        {
                            this.Check10MHzReference();
                        }
                        Torlalio.Log.Error(TAG, string.Format("Measurement Integrity indicate Sync Error on {0}th test, throw exception.", testCaseNo));
                        throw tsEx;
                    }
                }
                // Incremented after both success and an adjusted failure. It drives both the retry
                // limit and the switch to Initiate plus Fetch.
                measurementCount++;
            }
            return results;
        }

        #endregion
    }
}
