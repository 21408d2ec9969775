using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZendaZa;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using Modulation = ZendaZa.Modulation;
using SignalType = ZendaZa.SignalType;

namespace BriveDor
{
    public partial class TestSetCMW500 : TestSet, IPowerMeter, IRfSignalGenerator, IRfSignalAnalyzer
    {
        /// <summary>
        /// Rewrites each 'frequency,factor' entry as the same frequency with its factor
        /// sign-converted by the string overload below. Only the first two comma fields are kept,
        /// so '900,1.5,7' becomes '900,-1.5'. An entry with no comma throws
        /// IndexOutOfRangeException at the [1] index.
        /// </summary>
        private List<string> Convert8960CalFactorToCMWCalFactor(List<string> correctionList)
        {
            List<string> cmwCorrections = new List<string>();
            foreach (string correction in correctionList)
            {
                string cmwcalFactor = correction.Split(new char[]
                {
                    ','
                })[1];
                cmwcalFactor = this.Convert8960CalFactorToCMWCalFactor(cmwcalFactor);
                // The frequency text at field [0] is copied unchanged; only the factor is
                // reformatted.
                cmwCorrections.Add(correction.Split(new char[]
                {
                    ','
                })[0] + "," + cmwcalFactor);
            }
            return cmwCorrections;
        }

        /// <summary>
        /// Flips the sign of the factor. A value of zero or below is returned as its absolute
        /// value, re-formatted in the invariant culture, so '-2.5' gives '2.5' and '0' gives '0'. A
        /// positive value gets '-' in front of the caller's own text, so '3.0' gives '-3.0' with
        /// its trailing zero kept.
        /// </summary>
        private string Convert8960CalFactorToCMWCalFactor(string calFactor)
        {
            double factor = Convert.ToDouble(calFactor, CultureInfo.InvariantCulture);
            if (factor <= 0.0)
            {
                return Math.Abs(factor).ToString(CultureInfo.InvariantCulture);
            }
            return "-" + calFactor;
        }

        /// <summary>
        /// Reads SFR and SGA as interleaved pairs: even indices are downlink and odd indices are
        /// uplink. It returns one direction as a flat 'freq,loss,freq,loss' string with every loss
        /// made positive, because Math.Sqrt(x*x) equals the absolute value for finite input.
        /// Example: SFR '800,810,900,910' and SGA '-1.2,-1.5,-2.1,-2.4' give '800,1.2,900,2.1' for
        /// downlink and '810,1.5,910,2.4' for uplink. Parsing and formatting use the current
        /// culture.
        /// </summary>
        private string BuldRfCorrectionList(RfDirection direction, string SFR, string SGA)
        {
            string corrections = string.Empty;
            string[] frequencies = SFR.Split(new char[]
            {
                ','
            });
            string[] losses = SGA.Split(new char[]
            {
                ','
            });
            // Integer division, so an odd count drops the last frequency: three frequencies give
            // one pair. One frequency gives zero pairs and takes the single-value branch. SGA
            // needs at least as many entries as the indices read below, or the array access
            // throws.
            int pairCount = frequencies.Length / 2;
            double loss = double.MinValue;
            if (pairCount == 0)
            {
                loss = Convert.ToDouble(losses[0]);
                loss = Math.Sqrt(loss * loss);
                corrections = frequencies[0] + "," + Math.Sqrt(loss * loss).ToString();
                return corrections;
            }
            if (direction == RfDirection.Downlink)
            {
                for (int i = 0; i < pairCount; i++)
                {
                    loss = Convert.ToDouble(losses[i * 2]);
                    loss = Math.Sqrt(loss * loss);
                    // The last pair is written without a trailing comma, so the list never ends in
                    // a separator.
                    if (i == pairCount - 1)
                    {
                        corrections = corrections + frequencies[i * 2] + "," + loss.ToString();
                    }
                    else
                    {
                        corrections = corrections + frequencies[i * 2] + "," + loss.ToString() + ",";
                    }
                }
            }
            else
            {
                for (int j = 0; j < pairCount; j++)
                {
                    // Uplink reads the odd slot of both arrays: pair j uses index 2j+1, for
                    // example index 3 for the second pair.
                    loss = Convert.ToDouble(losses[j * 2 + 1]);
                    loss = Math.Sqrt(loss * loss);
                    if (j == pairCount - 1)
                    {
                        corrections = corrections + frequencies[j * 2 + 1] + "," + loss.ToString();
                    }
                    else
                    {
                        corrections = corrections + frequencies[j * 2 + 1] + "," + loss.ToString() + ",";
                    }
                }
            }
            return corrections;
        }

        /// <summary>
        /// Builds a table name from direction, port and instrument number. Downlink casts the port
        /// to RxRfPort and prefixes 'Rx_'. Uplink casts it to TxRfPort and prefixes 'Tx_'. Both
        /// append '_instr' and GetInstrumentNumber(). Any other direction value returns an empty
        /// string.
        /// </summary>
        private string GetRfCorrectionsTableName(int rfPort, RfDirection rfDirection)
        {
            string result = string.Empty;
            string portName = string.Empty;
            if (rfDirection == RfDirection.Downlink)
            {
                portName = ToCommandString((RxRfPort)rfPort);
                result = "Rx_" + portName + "_instr" + this.GetInstrumentNumber();
            }
            else if (rfDirection == RfDirection.Uplink)
            {
                portName = ToCommandString((TxRfPort)rfPort);
                result = "Tx_" + portName + "_instr" + this.GetInstrumentNumber();
            }
            return result;
        }

        /// <summary>
        /// The call is skipped when the type equals the type last applied to the generator, so the
        /// instrument is only reconfigured on an actual change.
        /// </summary>
        public override void IRfSignalGeneratorSetSignalType(string strSignalType)
        {
            Torlalio.Log.Info(this.TAG, "Signal Generator Set SignalT ype:" + strSignalType);
            this.CheckInit();
            // The cache test compares text, so strSignalType must equal the stored state's
            // ToString() exactly, including case, for the call to be skipped.
            if (this.rfSigGenStateSignalType.ToString() == strSignalType)
            {
                return;
            }
            string modulation;
            // Enum.Parse throws on an unknown name, so strSignalType must be an exact
            // ZendaZa.SignalType member name. ST_UNKNOWN selects CW, and every other type selects
            // ARB.
            if ((ZendaZa.SignalType)Enum.Parse(typeof(ZendaZa.SignalType), strSignalType) == ZendaZa.SignalType.DO_NOT_CARE)
            {
                modulation = Modulation.CW.ToString();
            }
            else
            {
                modulation = Modulation.ARB.ToString();
            }
            // Delegates to the two-argument overload with the chosen modulation. technology is
            // recorded only after that call returns, so if it throws, technology keeps its old
            // value. IRfSignalGeneratorSetChannel reads technology when it converts a channel to a
            // frequency.
            this.IRfSignalGeneratorSetSignalType(strSignalType, modulation);
            this.technology = strSignalType;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        /// Modulation member.
        /// </summary>
        public override void IRfSignalGeneratorSetWaveform(string modulationIn, string arbWaveformFile)
        {
            Modulation modulation = (Modulation)Enum.Parse(typeof(Modulation), modulationIn);
            this.IRfSignalGeneratorSetWaveform(modulation, arbWaveformFile);
        }

        /// <summary>
        /// Resolves the waveform name and loads a file only when the waveform differs from the
        /// active one. A name found in ArbWaveformMap must carry a file name, or the method throws.
        /// An unknown name is wrapped in a new ArbWaveform built from that name. An empty name
        /// selects CW, or throws for any other modulation. Every path that does not throw ends by
        /// storing rfSigGenStateModulation, even when nothing was written to the instrument.
        /// </summary>
        private void IRfSignalGeneratorSetWaveform(Modulation modulation, string arbWaveformFile)
        {
            string command = string.Empty;
            ArbWaveform arbWaveform = null;
            Torlalio.Log.Info("MethodStart", string.Concat(string.Format("Start IRfSignalGenerator.SetWaveform with modulation = {0}, arbWaveformFile = {1}", modulation, arbWaveformFile), TraceEventType.Information));
            if (!string.IsNullOrEmpty(arbWaveformFile))
            {
                if (this.ArbWaveformMap.TryGetValue(arbWaveformFile, out arbWaveform))
                {
                    if (string.IsNullOrEmpty(arbWaveform.FileName))
                    {
                        throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing, string.Format("Virtual (high level) ARB waveform name '{0}' does not have any associated CMW500 ARB file to load.  An ARB file needs to be generated for this given high level ARB waveform name.", arbWaveformFile), TraceEventType.Critical);
                    }
                }
                else
                {
                    arbWaveform = new ArbWaveform(arbWaveformFile, arbWaveformFile, ArbWaveformFileType.RohdeSchwarz, "", false, -1);
                }
                // The sign of CompareTo against the active waveform picks the work. A positive
                // result loads a new file. A negative result on a multi-segment waveform only
                // switches the segment. Zero, or a negative result on a single-segment waveform,
                // sends nothing.
                if (arbWaveform.CompareTo(this.rfSigGenStateActiveArbWaveform) > 0)
                {
                    Torlalio.Log.Info("ARB", "ARB Waveform changed, need to switch");
                    if (arbWaveform.VirtualFileName != arbWaveform.FileName)
                    {
                        Torlalio.Log.Info("ARB", string.Concat(new object[]
                        {
                            "Converted virtual (high level) ARB file name '",
                            arbWaveformFile,
                            "' to low level name of '",
                            arbWaveform.FileName,
                            "'.",
                            TraceEventType.Information
                        }));
                    }
                    Torlalio.Log.Info("ARB", string.Concat(new object[]
                    {
                        "Loading ARB file '",
                        arbWaveform.FileName,
                        "'...",
                        TraceEventType.Information
                    }));
                    // The file must already exist in the instrument's ARB directory. Otherwise the
                    // else branch throws before any generator command is sent.
                    if (this.IsArbFileLoadedOnHardDrive(arbWaveform.FileName))
                    {
                        // Errors are cleared first so that CheckForSystemError below reports only
                        // errors raised by this load and setup.
                        this.ClearSystemErrors();
                        // The path is ArbWaveformDirectory + name + '.wv', concatenated directly,
                        // so the directory string has to end with its separator.
                        this.WriteWithOpcVerify("SOUR:GPRF:GEN:ARB:FILE '" + this.ArbWaveformDirectory + arbWaveform.FileName + ".wv'", (int)TestSetErrorCode.SetRfSignalGeneratorSignalTypeFailed, 30000);
                        // The instrument's reply to the file query must contain the expected file
                        // name; if it does not, the method throws and the active waveform cache is
                        // left as it was.
                        if (!this.Query("SOUR:GPRF:GEN:ARB:FILE?", (int)TestSetErrorCode.SetArbModulationStateFailed).Contains(arbWaveform.FileName))
                        {
                            throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing, "Could not load ARB file '" + arbWaveform.FileName + "'.", TraceEventType.Error);
                        }
                        // One semicolon-joined write selects ARB baseband mode, continuous
                        // repetition, list mode off, and retrigger and auto-start on. The whole
                        // setup is therefore confirmed by a single OPC-verified write.
                        command = "SOUR:GPRF:GEN:BBM ARB";
                        command += ";:SOUR:GPRF:GEN:ARB:REP CONT";
                        command += ";:SOUR:GPRF:GEN:LIST OFF";
                        command += ";:TRIG:GPRF:GEN:ARB:RETR ON";
                        command += ";:TRIG:GPRF:GEN:ARB:AUT ON";
                        // Multi-segment files also get segment mode CSE. The segment index is
                        // switched at once only while the RF output is on.
                        if (arbWaveform.MultiSegment)
                        {
                            command += ";:TRIG:GPRF:GEN:ARB:SEGM:MODE CSE";
                            this.WriteWithOpcVerify(command, (int)TestSetErrorCode.SetArbModulationStateFailed, 60000);
                            if (this.rfSigGenStateRfOutputState == RfOutputState.On)
                            {
                                this.SwitchArbMultiSegmentIndex(arbWaveform);
                            }
                        }
                        else
                        {
                            this.WriteWithOpcVerify(command, (int)TestSetErrorCode.SetArbModulationStateFailed, 60000);
                        }
                        this.CheckForSystemError("Set waveform", TestSetErrorCode.SelectArbWaveformFailed);
                        // When the new waveform has an AWGN level and the outgoing one has none
                        // (NaN), the outgoing one is saved in rfSigGenStateAwgnOffArbWaveform. A
                        // new waveform without AWGN clears that slot. Moving between two AWGN
                        // waveforms keeps whatever was saved before.
                        if (!double.IsNaN(arbWaveform.AwgnLevel))
                        {
                            if (this.rfSigGenStateActiveArbWaveform != null && double.IsNaN(this.rfSigGenStateActiveArbWaveform.AwgnLevel))
                            {
                                this.rfSigGenStateAwgnOffArbWaveform = this.rfSigGenStateActiveArbWaveform;
                            }
                        }
                        else
                        {
                            this.rfSigGenStateAwgnOffArbWaveform = null;
                        }
                        // The cache is updated only after the instrument accepted the file. If
                        // anything above throws, it still names the previous waveform, and a
                        // repeated call tries the load again.
                        this.rfSigGenStateActiveArbWaveform = arbWaveform;
                    }
                    else
                    {
                        throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing, string.Format("Activate ARB waveform file failed because ARB waveform file '{0}' does not exist in test set hard drive directory '{1}'.  Please copy this file to the test set hard drive.  Refer to document '{2}' for more details.", arbWaveform.FileName, this.ArbWaveformDirectory, HelpFilePath), TraceEventType.Error);
                    }
                }
                else if (arbWaveform.CompareTo(this.rfSigGenStateActiveArbWaveform) < 0 && arbWaveform.MultiSegment)
                {
                    // A negative comparison on a multi-segment waveform reuses the loaded file:
                    // only the segment index is switched, and only while the output is on. The
                    // file is not reloaded.
                    if (this.rfSigGenStateRfOutputState == RfOutputState.On)
                    {
                        this.SwitchArbMultiSegmentIndex(arbWaveform);
                    }
                    if (!double.IsNaN(this.arbWaveformAwgnLevel))
                    {
                        if (this.rfSigGenStateActiveArbWaveform != null && double.IsNaN(this.rfSigGenStateActiveArbWaveform.AwgnLevel))
                        {
                            this.rfSigGenStateAwgnOffArbWaveform = this.rfSigGenStateActiveArbWaveform;
                        }
                    }
                    else
                    {
                        this.rfSigGenStateAwgnOffArbWaveform = null;
                    }
                    this.rfSigGenStateActiveArbWaveform = arbWaveform;
                }
            }
            else if (modulation == Modulation.CW)
            {
                // CW with no ARB name switches the baseband to CW and clears the active waveform.
                // The next ARB request is then compared against null rather than against the file
                // last loaded.
                this.WriteWithOpcVerify("SOUR:GPRF:GEN:BBM CW", (int)TestSetErrorCode.SetModulationStateFailed);
                this.rfSigGenStateActiveArbWaveform = null;
            }
            else
            {
                throw new TestSetException(TestSetErrorCode.MeasurementConfigurationIsNotSupported, "Could not set RF signal generator modulation because modulation '" + modulation.ToString() + "' is not supported.", TraceEventType.Critical);
            }
            this.rfSigGenStateModulation = modulation;
            Torlalio.Log.Info("MethodEnd", "End IRfSignalGenerator.SetWaveform" + TraceEventType.Information);
        }

        /// <summary>
        /// Sets a single-point correction. The primary-path corrections of both directions are
        /// cleared, and then only the downlink path is written, as 'freq,|calFactor|'. For example,
        /// freq 1950 and calFactor -1.3 give '1950,1.3'. The uplink path is cleared and not
        /// rewritten, and only band is recorded, not rfSigAnlzStateBand.
        /// </summary>
        public override void IRfSignalGeneratorSetBandDbl(string strBand, double freq, double calFactor)
        {
            Torlalio.Log.Debug(this.TAG, "TestSet->IRfSignalGeneratorSetBandDbl " + strBand);
            this.CheckInit();
            Torlalio.Log.Debug(this.TAG, "TestSet->IRfSignalGeneratorSetBandDbl " + strBand);
            this.CheckInit();
            this.clearRfCorrections(this.rfSigGenStatePrimaryRfPath, RfDirection.Downlink.ToString());
            this.clearRfCorrections(this.rfSigAnlzStatePrimaryRfPath, RfDirection.Uplink.ToString());
            double absoluteCalFactor = Math.Sqrt(calFactor * calFactor);
            string correctionList = freq.ToString() + "," + absoluteCalFactor.ToString();
            this.WriteRfCorrectionsToTestSetForSpecifiedRfPath(this.rfSigGenStatePrimaryRfPath, RfDirection.Downlink, correctionList);
            this.band = strBand;
        }

        /// <summary>
        /// Writes the downlink (even-indexed) SFR/SGA pairs to the generator's primary path. It
        /// records the band both as band and as rfSigAnlzStateBand, which ConvertBandwidth reads
        /// later to choose a CW bandwidth.
        /// </summary>
        public override void IRfSignalGeneratorSetBand(string rfBand, string SFR, string SGA)
        {
            Torlalio.Log.Debug(this.TAG, "Start TestSet->IRfSignalGeneratorSetBand " + rfBand);
            this.CheckInit();
            string correctionList = string.Empty;
            correctionList = this.BuldRfCorrectionList(RfDirection.Downlink, SFR, SGA);
            this.WriteRfCorrectionsToTestSetForSpecifiedRfPath(this.rfSigGenStatePrimaryRfPath, RfDirection.Downlink, correctionList);
            this.band = rfBand;
            this.rfSigAnlzStateBand = rfBand;
            Torlalio.Log.Debug(this.TAG, "End TestSet->IRfSignalGeneratorSetBand " + rfBand);
        }

        public override void IRfSignalGeneratorSetChannel(int Channel)
        {
            Torlalio.Log.Debug(this.TAG, "TestSet->IRfSignalGeneratorSetChannel " + Channel.ToString());
            this.CheckInit();
            string error;
            // The conversion uses the stored technology and band, so the signal type and band must
            // be set before a channel.
            double freq = Conversion.ChannelToFrequency(this.technology, this.band, Channel, RfDirection.Downlink, out error);
            string message = "Channel: " + Channel.ToString() + "\t\tFreq: " + freq.ToString();
            Console.WriteLine(this.ReplaceCommonEscapeSequences(message) + Environment.NewLine);
            this.IRfSignalGeneratorSetFrequency(freq);
            this.rfSigGenStateChannel = this.channel;
        }

        public override void IRfSignalGeneratorSetAmplitudeOutputPower(double amplitude)
        {
            this.CheckInit();
            this.SignalGeneratorSetAmplitudeOutputPower(amplitude);
        }

        /// <summary>
        /// Prepares the generator before the level is changed. Outside CW with no active ARB
        /// waveform, it activates the default waveform, and it turns the RF output on if it is not
        /// on. The level is written only when it differs exactly from the cached amplitude. For
        /// example, after 0, a call with -10.0 sends 'SOUR:GPRF:GEN1:RFS:LEV -10 dBm', and a second
        /// -10.0 sends nothing.
        /// </summary>
        private void SignalGeneratorSetAmplitudeOutputPower(double amplitude)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", "", string.Format("Start IRfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower with amplitude = {0} dBm", amplitude), TraceEventType.Information);
            if (this.rfSigGenStateModulation != Modulation.CW && this.rfSigGenStateActiveArbWaveform == null)
            {
                Torlalio.Log.Info(this.TAG, "No waveform specified, ActivateDefaultWaveform...");
                this.ActivateDefaultWaveform();
            }
            if (this.rfSigGenStateRfOutputState != RfOutputState.On)
            {
                Torlalio.Log.Info(this.TAG, "RfOutputState is off, turn it on... ");
                this.TurnOnRfSignalGenerator();
            }
            if (amplitude != this.rfSigGenStateRfOutputAmplitude)
            {
                this.WriteWithOpcVerify("SOUR:GPRF:GEN1:RFS:LEV " + amplitude.ToString() + " dBm", (int)TestSetErrorCode.SetAmplitudeOutputPowerFailed);
                // Cached only after the write returns. If the write throws, the old value stays
                // cached and a retry resends the level.
                this.rfSigGenStateRfOutputAmplitude = amplitude;
            }
            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "", "End IRfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower", TraceEventType.Information);
        }

        /// <summary>
        /// Returns the C-RNTI of the active ARB waveform, or the fixed value 14 when no waveform is
        /// active, for example in CW.
        /// </summary>
        public override int IRfSignalGeneratorGetLteCrnti()
        {
            if (this.rfSigGenStateActiveArbWaveform != null)
            {
                return this.rfSigGenStateActiveArbWaveform.LteCrnti;
            }
            return 14;
        }

        /// <summary>
        /// Parses the name (case-sensitive; an unknown name throws) and clears
        /// rfSigAnlzStateExpectedPowersTried on every parsed call, even if the type is unchanged.
        /// Only a changed type reconfigures the instrument. LTE types send the FDD or TDD duplex
        /// mode when that testing is supported. The other supported families apply a bandwidth, and
        /// any unmatched type throws.
        /// </summary>
        public override void IRfSignalAnalyzerSetSignalType(string strSignalType)
        {
            SignalType signalType = SignalType.DO_NOT_CARE;
            signalType = (SignalType)Enum.Parse(typeof(SignalType), strSignalType);
            this.rfSigAnlzStateExpectedPowersTried.Clear();
            Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.SetSignalType with signalType = {0}", signalType) + TraceEventType.Information.ToString());
            if (signalType != this.rfSigAnlzStateSignalType)
            {
                this.ClearSystemErrors();
                double bandwidth = double.NaN;
                // LTE types keep bandwidth at NaN because their branches set only the duplex mode.
                // Other types get their family default from ConvertBandwidth, for example 5.0 for
                // WCDMA and 0.1 for GSM.
                if (!base.DoesSignalTypeHaveLte(signalType))
                {
                    this.ConvertBandwidth(signalType, ref bandwidth);
                }
                // Stored before the branches because IRfSignalAnalyzerSetBandwidth reads
                // rfSigAnlzStateSignalType through ConvertBandwidth. If a later step throws, this
                // new type stays stored.
                this.rfSigAnlzStateSignalType = signalType;
                if (signalType == SignalType.LTE_FDD && IsTestingSupported(SignalType.LTE_FDD))
                {
                    this.Write("CONF:LTE:MEAS:MEV:DMOD FDD");
                    this.ReadOPC();
                }
                else if (signalType == SignalType.LTE_TDD && IsTestingSupported(SignalType.LTE_TDD))
                {
                    this.Write("CONF:LTE:MEAS:MEV:DMOD TDD");
                    this.ReadOPC();
                }
                else if (base.DoesSignalTypeHaveCdma(signalType))
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                }
                else if (base.DoesSignalTypeHaveWcdma(signalType))
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                }
                else if (signalType == SignalType.GSM || signalType == SignalType.EDGE)
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                }
                else if (signalType == SignalType.ST_OFDM)
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                }
                else if (signalType == SignalType.DOCSIS31)
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                }
                else if (signalType == SignalType.DOCSIS30 || signalType == SignalType.CW || signalType == SignalType.CW)
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                }
                else if (signalType == SignalType.TD_SCDMA)
                {
                    this.IRfSignalAnalyzerSetBandwidth(bandwidth);
                    // The firmware check throws before any TD-SCDMA command is sent. After it
                    // passes, CIM is set to AUTO and the modulation to 8PSK.
                    if (IsTestingSupported(SignalType.TD_SCDMA))
                    {
                        this.CheckModuleFirmwareVersion(TestSetCMW500.CmwModule.CMW_TDSCDMA_Meas, "v3.2.70");
                        string cmdString = "CONF:TDSC:MEAS:UES:CIM AUTO";
                        this.WriteWithOpcVerify(cmdString, (int)TestSetErrorCode.SetTdscdmaConfigurationFailed);
                        this.IRfSignalAnalyzerSetModulation(Modulation._8PSK.ToString());
                    }
                }
                else
                {
                    throw new TestSetException(TestSetErrorCode.SignalTypeIsNotSupportedInTestSetEquipment, "Could not set RF signal analyzer signal type because signal type '" + signalType.ToString() + "' is not supported in the driver.", TraceEventType.Critical);
                }
                this.CheckForSystemError("Set RF signal analyzer signal type", TestSetErrorCode.MeasurementIntegrityErrorMeasurementHasTimedOut);
                this.rfSigAnlzStateSignalType = signalType;
                this.technology = signalType.ToString();
                // CW selects CW modulation; every other type uses ON_WITH_DEFAULT_MODULATION.
                // Measurement coordination is reset to asynchronous on each change.
                if (signalType == SignalType.CW)
                {
                    this.rfSigAnlzStateModulation = Modulation.CW;
                }
                else
                {
                    this.rfSigAnlzStateModulation = Modulation.ON_WITH_DEFAULT_MODULATION;
                }
                this.rfSigAnlzStateMeasurementCoordination = MeasurementCoordinationType.Asynchronous;
            }
            Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.SetSignalType" + TraceEventType.Information.ToString());
        }

        /// <summary>
        /// Queries the module's installed version and strips newlines and double quotes from the
        /// reply. Both version strings go through Conversion.VersionStringToDouble with the same
        /// arguments, and the method throws when the installed value is lower than the minimum.
        /// </summary>
        private void CheckModuleFirmwareVersion(TestSetCMW500.CmwModule module, string minimumAllowedVersionString)
        {
            string version = this.Query(string.Format("SYST:BASE:OPT:VERS? '{0}'", module), (int)TestSetErrorCode.EquipmentFirmwareIsInvalidForOperation);
            version = version.Replace("\n", "");
            version = version.Replace("\"", "");
            double installedVersion = Conversion.VersionStringToDouble(version, 2, -1);
            double minimumVersion = Conversion.VersionStringToDouble(minimumAllowedVersionString, 2, -1);
            if (installedVersion < minimumVersion)
            {
                throw new TestSetException(TestSetErrorCode.QueryFailed, string.Format("R&S CMW500 module '{0}' firmware version '{1}' is invalid for testing.  The minimum version allowed is '{2}'.  Please upgrade to this version.  Refer to '\\prod\\help\\R&S CMW500 Update Firmware Procedure.mht' document for upgrade procedures.", new object[]
                {
                    module,
                    version,
                    minimumAllowedVersionString
                }), TraceEventType.Critical);
            }
        }

        /// <summary>
        /// Fills in a bandwidth in MHz. CW is first replaced by the type implied by
        /// rfSigAnlzStateBand, so CW picks up the default of its band's technology. Fixed families
        /// overwrite any value passed in: WCDMA 5, CDMA and EVDO 1.23, GSM/EDGE 0.1, TD-SCDMA 1.6,
        /// ST_OFDM 1, DOCSIS31 22. LTE and ST_MMARB keep a valid value and replace only a negative
        /// or NaN one with 10. Any other type does the same with 5.
        /// </summary>
        private void ConvertBandwidth(SignalType signalType, ref double bandwidth)
        {
            SignalType signalType2 = signalType;
            if (signalType == SignalType.CW || signalType == SignalType.CW)
            {
                signalType2 = ConvertRfBandToSignalType(this.rfSigAnlzStateBand);
            }
            if (signalType2 == SignalType.LTE_FDD || signalType2 == SignalType.LTE_TDD)
            {
                if (bandwidth < 0.0 || double.IsNaN(bandwidth))
                {
                    bandwidth = 10.0;
                    return;
                }
            }
            else if (base.DoesSignalTypeHaveWcdma(signalType2))
            {
                bandwidth = 5.0;
            }
            else if (base.DoesSignalTypeHaveCdma(signalType2))
            {
                bandwidth = 1.23;
            }
            else if (signalType2 == SignalType.EVDO_REV0)
            {
                bandwidth = 1.23;
            }
            else if (signalType2 == SignalType.EVDO_REVA)
            {
                bandwidth = 1.23;
            }
            else if (signalType2 == SignalType.GSM || signalType2 == SignalType.EDGE)
            {
                bandwidth = 0.1;
            }
            else if (signalType2 == SignalType.TD_SCDMA)
            {
                bandwidth = 1.6;
            }
            else if (signalType2 == SignalType.ST_OFDM)
            {
                bandwidth = 1.0;
            }
            else if (signalType2 == SignalType.DOCSIS31)
            {
                bandwidth = 22.0;
            }
            else if (signalType2 == SignalType.ST_MMARB)
            {
                if (bandwidth < 0.0 || double.IsNaN(bandwidth))
                {
                    bandwidth = 10.0;
                    return;
                }
            }
            else if (bandwidth < 0.0 || double.IsNaN(bandwidth))
            {
                bandwidth = 5.0;
            }
        }

        /// <summary>
        /// Normalizes the request through ConvertBandwidth using the stored analyzer type, so the
        /// argument is ignored for fixed families. For example, -1 becomes 10 for LTE and 5 for
        /// WCDMA. Only a change from the cached bandwidth writes the bandpass filter. Matching uses
        /// exact double equality.
        /// </summary>
        public override void IRfSignalAnalyzerSetBandwidth(double bandwidth)
        {
            this.ConvertBandwidth(this.rfSigAnlzStateSignalType, ref bandwidth);
            Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.IRfSigAnalyzerSetBandwidth with bandwidth = {0} MHz", bandwidth) + TraceEventType.Information.ToString());
            if (bandwidth != this.rfSigAnlzStateBandwidth)
            {
                string filterBand = string.Empty;
                if (bandwidth == 1.23)
                {
                    filterBand = "2 MHz";
                }
                else if (bandwidth == 1.0)
                {
                    filterBand = "1 MHz";
                }
                else if (bandwidth == 1.4 || bandwidth == 1.6)
                {
                    filterBand = "2 MHz";
                }
                else if (bandwidth == 3.0)
                {
                    filterBand = "3 MHz";
                }
                else if (bandwidth == 5.0)
                {
                    filterBand = "5 MHz";
                }
                else if (bandwidth == 10.0)
                {
                    filterBand = "10 MHz";
                }
                else if (bandwidth == 15.0)
                {
                    // The table is not one-to-one: 15 maps to an 18 MHz filter, 1.23 to 2 MHz and
                    // 22 to 30 MHz. Any value not listed throws.
                    filterBand = "18 MHz";
                }
                else if (bandwidth == 20.0)
                {
                    filterBand = "20 MHz";
                }
                else if (bandwidth == 0.1)
                {
                    filterBand = "100 kHz";
                }
                else
                {
                    if (bandwidth != 22.0)
                    {
                        throw new TestSetException(TestSetErrorCode.SetBandwidthFailed, "IRfSigAnalyzerSetBandwidth error: Unsupport bandwidth value of '" + bandwidth.ToString() + "'.", TraceEventType.Critical);
                    }
                    filterBand = "30 MHz";
                }
                this.Write("CONF:GPRF:MEAS:POW:FILT:TYPE " + TestSetCMW500.FilterType.BANDpass.ToString());
                this.Write("CONF:GPRF:MEAS:POW:FILT:BAND:BWID " + filterBand);
                if (base.DoesSignalTypeHaveLte(this.rfSigAnlzStateSignalType) && (IsTestingSupported(SignalType.LTE_FDD) || IsTestingSupported(SignalType.LTE_TDD)))
                {
                    // The LTE channel-bandwidth code is the value times ten, cast to int and
                    // zero-padded to three digits. For example, 10 gives 'B100', 3 gives 'B030'
                    // and 20 gives 'B200'.
                    this.Write(string.Format("CONF:LTE:MEAS:MEV:CBAN B{0:000}", (int)(bandwidth * 10.0)));
                }
                // Cached only after the writes. IRfSignalAnalyzerSetBand resets this to
                // double.MinValue when it needs to force a rewrite for CW.
                this.rfSigAnlzStateBandwidth = bandwidth;
            }
            Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.IRfSigAnalyzerSetBandwidth" + TraceEventType.Information.ToString());
        }

        /// <summary>
        /// Writes the uplink (odd-indexed) SFR/SGA pairs to the analyzer's primary path. It then
        /// sends the band to the measurement application that matches the stored analyzer signal
        /// type, if testing for that technology is supported. With no match, no band command is
        /// sent, but the band is still recorded in both fields.
        /// </summary>
        public override void IRfSignalAnalyzerSetBand(string rfBand, string SFR, string SGA)
        {
            Torlalio.Log.Debug("MethodStart", string.Format("Start IRfSignalAnalyzerSetBand with rfBand = {0},SFR={1},SGA={2}", rfBand, SFR, SGA) + TraceEventType.Information.ToString());
            RfBand rfBand2 = base.ToRfBand(rfBand);
            string correctionList = string.Empty;
            correctionList = this.BuldRfCorrectionList(RfDirection.Uplink, SFR, SGA);
            this.WriteRfCorrectionsToTestSetForSpecifiedRfPath(this.rfSigAnlzStatePrimaryRfPath, RfDirection.Uplink, correctionList);
            Torlalio.Log.Critical(this.TAG, "rfSigAnlzStateSignalType:" + this.rfSigAnlzStateSignalType);
            if (base.DoesSignalTypeHaveLte(this.rfSigAnlzStateSignalType) && (IsTestingSupported(SignalType.LTE_FDD) || IsTestingSupported(SignalType.LTE_TDD)))
            {
                this.Write(string.Format("CONF:LTE:MEAS:BAND {0}", ToCommandString(rfBand2)));
                this.ReadOPC();
            }
            else if (base.DoesSignalTypeHaveCdma(this.rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.CDMA))
            {
                this.Write(string.Format("CONF:CDMA:MEAS:RFS:BCL {0}", ToCommandString(rfBand2)));
                this.ReadOPC();
            }
            else if (base.DoesSignalTypeHaveWcdma(this.rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.WCDMA))
            {
                this.Write(string.Format("CONF:WCDM:MEAS:BAND {0}", ToCommandString(rfBand2)));
                this.ReadOPC();
            }
            else if (base.DoesSignalTypeHaveGsm(this.rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.GSM))
            {
                this.Write(string.Format("CONF:GSM:MEAS:BAND {0}", ToCommandString(rfBand2)));
                this.ReadOPC();
            }
            else if (base.DoesSignalTypeHaveEdge(this.rfSigAnlzStateSignalType) && IsTestingSupported(SignalType.EDGE))
            {
                // EDGE shares the GSM measurement application, so it sends the same GSM band
                // command.
                this.Write(string.Format("CONF:GSM:MEAS:BAND {0}", ToCommandString(rfBand2)));
                this.ReadOPC();
            }
            else if (this.rfSigAnlzStateSignalType == SignalType.TD_SCDMA && IsTestingSupported(SignalType.TD_SCDMA))
            {
                this.Write(string.Format("CONF:TDSC:MEAS:RFS:BAND {0}", ToCommandString(rfBand2)));
                this.ReadOPC();
            }
            this.rfSigAnlzStateBand = rfBand;
            this.band = rfBand;
            // For CW, the cached bandwidth is set to double.MinValue, which ConvertBandwidth can
            // never return, so the filter is always rewritten. The -1 argument lets
            // ConvertBandwidth pick the default for the band stored just above. That is why this
            // step must come after rfSigAnlzStateBand is set.
            if (this.rfSigAnlzStateSignalType == SignalType.CW)
            {
                this.rfSigAnlzStateBandwidth = double.MinValue;
                this.IRfSignalAnalyzerSetBandwidth(-1.0);
            }
            Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.SetBand" + TraceEventType.Information.ToString());
        }

        /// <summary>
        /// Only writes log messages; it sends no band command and writes no corrections.
        /// </summary>
        private void rfSignalAnalyzerSetBand(string rfBand)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start rfSigAnalyzerSetBand with rfBand = {0} for default rfSigAnlzStateSignalType {1},rfSigAnlzStatePrimaryRfPath {2} ", rfBand, this.rfSigAnlzStateSignalType, this.rfSigAnlzStatePrimaryRfPath), TraceEventType.Information);
            testapplication.Testapplication.Logger.LogMessage(TAG, "Correction already loaded before test , no need to load new pathloss for list measurement.", TraceEventType.Information);
            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalAnalyzerSetBand", TraceEventType.Information);
        }

        /// <summary>
        /// Maps 'RC1' to 'RC5' by exact, case-sensitive match; any other string falls back to RC1,
        /// and a null argument throws NullReferenceException. RC1 and RC2 send R12Q, and RC3 to RC5
        /// send R36H. The write happens only when the configuration differs from the cached one.
        /// </summary>
        public override void IRfSignalAnalyzerSetCdmaRadioConfiguration(string strRadioConfiguration)
        {
            CdmaRadioConfiguration cdmaRadioConfiguration = CdmaRadioConfiguration.RC1;
            if (strRadioConfiguration.Equals("RC1"))
            {
                cdmaRadioConfiguration = CdmaRadioConfiguration.RC1;
            }
            else if (strRadioConfiguration.Equals("RC2"))
            {
                cdmaRadioConfiguration = CdmaRadioConfiguration.RC2;
            }
            else if (strRadioConfiguration.Equals("RC3"))
            {
                cdmaRadioConfiguration = CdmaRadioConfiguration.RC3;
            }
            else if (strRadioConfiguration.Equals("RC4"))
            {
                cdmaRadioConfiguration = CdmaRadioConfiguration.RC4;
            }
            else if (strRadioConfiguration.Equals("RC5"))
            {
                cdmaRadioConfiguration = CdmaRadioConfiguration.RC5;
            }
            Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetCdmaRadioConfiguration with radioConfiguration = {0}", cdmaRadioConfiguration) + TraceEventType.Information.ToString());
            if (this.rfSigAnlzStateCdmaRadioConfig != cdmaRadioConfiguration)
            {
                if (cdmaRadioConfiguration == CdmaRadioConfiguration.RC1 || cdmaRadioConfiguration == CdmaRadioConfiguration.RC2)
                {
                    this.Write("CONF:CDMA:MEAS:RCON R12Q");
                    this.ReadOPC();
                }
                else
                {
                    this.Write("CONF:CDMA:MEAS:RCON R36H");
                    this.ReadOPC();
                }
                this.rfSigAnlzStateCdmaRadioConfig = cdmaRadioConfiguration;
            }
            Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetCdmaRadioConfiguration" + TraceEventType.Information.ToString());
        }
    }
}
