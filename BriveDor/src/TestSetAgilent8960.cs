/*
 * Drives a signalling RF test set over VISA, acting as signal generator, signal analyzer and power
 * meter. Every instrument exchange goes through Write, Read, Query or ReadOPC, and these open the
 * VISA session through CheckInit on first use. Setters keep the last band, channel, technology,
 * levels and output states in inherited fields and skip commands when the requested value matches.
 * Channel setters convert numbers using the cached band and technology, so callers set the signal
 * type, then the band, then the channel. The WCDMA and CDMA measurement methods initiate, poll
 * INIT:DONE?, fetch each result, and retry with a new expected power when the signal is over- or
 * under-driven.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

using Pritatro.NexTestEquipment;
using Pritatro.DraleBex.Conversions;
using ZendaZa;
using ZendaZa_WCDMA;
using WcdmaPowerControlStepSize = Pritatro.NexTestEquipment.TestSet.WcdmaPowerControlStepSize;

namespace BriveDor
{
    /// <summary>
    /// Implements the generic test-set contract plus the power meter contract on one instrument, so
    /// generator, analyzer and power meter calls all share the same session and the same cached
    /// state.
    /// </summary>
    public class TestSetAgilent8960 : TestSet, ZendaZa.ITestSetAgilent8960, IPowerMeter
    {
        /// <summary>
        /// Fixed step that AdjustExpectedPower adds to or subtracts from ExpectedPower when no
        /// usable power reading exists; with ExpectedPower at 5 dBm an overdriven retry moves it to
        /// 15 dBm and an underdriven retry to -5 dBm.
        /// </summary>
        protected const double EXPECTED_POWER_ADJUSTMENT = 10.0; // dB

        /// <summary>
        /// Carrier level on which the last absolute AWGN power was based.
        /// </summary>
        private double awgnCarrierAmplitude = double.NaN;

        /// <summary>
        /// Resolved from the runtime type, so a derived test set logs under its own full type name
        /// rather than this class's.
        /// </summary>
        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }
        public override TestSetType Type
        {
            get
            {
                return TestSetType.Agilent8960;
            }
        }

        /// <summary>
        /// No session is opened here; the VISA session is opened by CheckInit on the first Write,
        /// Read, Query or ReadOPC call.
        /// </summary>
        public TestSetAgilent8960() : base()
        {
        }

        /// <summary>
        /// send out the command without waiting for response from instrument
        /// </summary>
        /// <param name="strOutput"></param>
        public override void Write(String strOutput)
        {
            CheckInit();
            // The command is echoed to the console and the log before the VISA write, which
            // appends a newline to end the message; no reply is read, so a query sent through
            // Write leaves its answer unread.
            try
            {
                Console.WriteLine(ReplaceCommonEscapeSequences(strOutput) + Environment.NewLine);
                Moto.Log.Debug(TAG, "Cmd  to Write: " + ReplaceCommonEscapeSequences(strOutput));
                // Use the VISA COM Library for Write (Query) calls on a VISA formatted instrument.
                VisaCommInterface.VisaCommInterface.Write(strOutput + "\n");
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, ex.Message);
                // The VISA error is logged and rethrown as a plain Exception carrying only its
                // message, so callers see a general Exception whatever the VISA error type was.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        ///send out the command and wait for the response from the instrument
        /// </summary>
        /// <param name="strOutput"></param>
        /// <returns></returns>
        public override string Read(String strOutput)
        {
            CheckInit();
            string strReadValue = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences(strOutput) + Environment.NewLine);
                Moto.Log.Debug(TAG, "device.Read: " + ReplaceCommonEscapeSequences(strOutput));

                // Query writes the command and waits for the reply in one VISA exchange; the reply
                // is returned as received, which is why the measurement loops compare INIT:DONE?
                // answers with strings ending in "\n".
                strReadValue = VisaCommInterface.VisaCommInterface.Query(strOutput + "\n");

                Moto.Log.Debug(TAG, "device.Read: " + ReplaceCommonEscapeSequences(strReadValue));
            }
            catch ( Exception e )
            {
                Moto.Log.Error(MethodInfo.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
                // Unlike the public Query, a failure here is logged and rethrown, so callers such
                // as CheckForSystemError and IsEquipmentAvailable stop on a broken link instead of
                // seeing an empty reply.
                throw;
            }
            return strReadValue;
        }

        /// <summary>
        /// Same exchange as Read, but a failure is only logged and the empty string is returned, so
        /// callers must treat "" as no answer; WriteWithOpcVerify relies on that by rejecting an
        /// empty reply.
        /// </summary>
        public string Query(String strOutput)
        {
            CheckInit();
            string strReadValue = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences(strOutput) + Environment.NewLine);
                Moto.Log.Debug(TAG, "Cmd for Query: " + ReplaceCommonEscapeSequences(strOutput));

                strReadValue = VisaCommInterface.VisaCommInterface.Query(strOutput + "\n");

                Moto.Log.Debug(TAG, "Response of Query: " + ReplaceCommonEscapeSequences(strReadValue));
            }
            catch (Exception e)
            {
                Moto.Log.Error(MethodInfo.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
            }
            return strReadValue;
        }

        /// <summary>
        /// The instrument answers *OPC? only after all earlier commands have finished, so calling
        /// this after a batch of Write calls makes the caller wait until the whole batch has taken
        /// effect before its next step.
        /// </summary>
        public override string ReadOPC()
        {
            CheckInit();
            string strReadValue = "";
            try
            {
                Console.WriteLine(InsertCommonEscapeSequences("*OPC?") + Environment.NewLine);
                strReadValue = VisaCommInterface.VisaCommInterface.Query("*OPC?");
                Console.WriteLine(InsertCommonEscapeSequences(strReadValue) + Environment.NewLine);
                // Any reply containing the character 1 passes, for example "1\n"; an empty reply
                // or one such as "0" throws, and the catch below logs it and rethrows the same
                // exception.
                Moto.Log.Debug(TAG, "ReadOPC response: " + ReplaceCommonEscapeSequences(strReadValue));

                // query OPC response
                if (!strReadValue.Contains("1"))
                {
                    Moto.Log.Debug(TAG, "OPC didn't return 1!");
                    throw (new Exception("OPC didn't return 1!"));
                }
            }
            catch (Exception e)
            {
                Moto.Log.Error(MethodInfo.GetCurrentMethod().Name, e.Message + Environment.NewLine + e.StackTrace);
                throw;
            }
            return strReadValue;
        }


        /// <summary>
        /// hidden older version of contract: For the test set specific commmands to talk with test set Through VISA interface
        /// </summary>
        /// <param name="cmd">command string to query for value</param>
        /// <param name="errorCodeIfFailed">failure code if failed</param>
        /// <returns>the response from query</returns>
        private string Query(string cmd, int errorCodeIfFailed)
        {
            // Forwards to the public Query, so a failed exchange yields an empty string rather
            // than an exception.
            return Query(cmd);
        }

        /// <summary>
        /// Executes a command and waits for instrument to complete command execution, utilizes *OPC to determine operation complete.
        ///  If operation not complete as indicated by a timeout of *OPC message presience, then throws exception.
        /// </summary>
        /// <param name="cmd">command to execute</param>
        /// <param name="errorCodeIfFailed">error code to use if message exchange fails</param>
        private void WriteWithOpcVerify(string cmd, int errorCodeIfFailed)
        {
            // Appending ";*OPC?" sends the command and the completion query in one message, so the
            // single reply arrives only after the command has finished; for example "INIT:X" goes
            // out as "INIT:X;*OPC?".
            string contextInfo = MethodInfo.GetCurrentMethod().Name;
            try
            {
                string response = string.Empty;
                cmd = cmd + ";*OPC?";
                response = Query(cmd);
                Moto.Log.Info(contextInfo, "response:" + response);
                // An empty reply, which is Query's failure result, or any number other than 1
                // throws; a non-numeric reply makes int.Parse throw a FormatException, which the
                // catch below logs and rethrows in the same way.
                if (string.IsNullOrEmpty(response) == true || int.Parse(response) != 1)
                {
                    throw new Exception("*OPC? response indicate operation not complete.");
                }
            }
            catch (Exception ex)
            {
                Moto.Log.Error(contextInfo, ex.Message + Environment.NewLine + ex.StackTrace);
                // default method reference FW does not support exception chaining so re-use existing exception and avoid TIEs
                throw ex;
            }
        }

        /// <summary>
        /// Check the system errors happened on the instrument when setting the parameter or querying some status. This method will throw exception when appropriate error values are 
        /// detected.
        /// </summary>
        protected void CheckForSystemError()
        {
            // Reads one entry from the instrument error queue and throws unless it reports no
            // error or one of the tolerated codes below; code 217, for example, passes, while any
            // other non-zero code such as -100 throws with the full reply text.
            Moto.Log.Debug(TAG, "TestSet->CheckForSystemError");
            bool check = false;

            // Need to not use QueryString() because thats calling this method. errors would
            // happen because calls are out of sequence.
            string strErrors = Read("SYST:ERR?");
            // The first value parsed from the reply is taken as the error number; the text check
            // below separately accepts any reply whose wording contains "No error".
            int intErrorValue = (int)ParseValueFromList(strErrors, 0);

            if (strErrors.Contains("No error"))
            {
                check = true;
            }

            if (intErrorValue == 217)  // Trying to measure output power while the test is running
            {
                check = true;
            }

            if (intErrorValue == 120)  // REF Level on Spectrum Analyzer Out Of Range
            {
                check = true;
            }

            if (intErrorValue == 121)  // REF Level on Spectrum Analyzer Out Of Range
            {
                check = true;
            }

            if (intErrorValue == 352)   // parameter #1 (abort or initiate)  out of range
            {
                check = true;
            }

            // Both conditions must hold to throw, so a zero code passes even when the text lacks
            // "No error", and a tolerated code passes whatever the text says.
            if ((check != true) && (intErrorValue != 0))
            {
                throw new Exception("error: " + strErrors);
            }
        }

        /// <summary>
        /// checks to see if the initialization function has been run and run it if it hasn't.
        /// </summary>
        private void CheckInit()
        {
            // init becomes true only after Init returns, so if Init throws, the next instrument
            // call tries to open the session again instead of using a session that never opened.
            if (init == false)
            {
                Init();
                init = true;
            }
        }

        /// <summary>
        /// Initialization function for the test set.  Creates the device and sets it up to talk to the GPIB
        /// interface.  The Visa32 libraries have not been 100% perfected as of yet but all the functionality
        /// that we need is in there.
        /// </summary>
        private void Init()
        {
            Moto.Log.Info(TAG, "Start to init test set...");
            string testSetResourceDescriptor = String.Empty;

            // The descriptor is built from the configured address, interface type and connection
            // flag; an empty result means there is no usable address, and initialisation stops
            // before any VISA call.
            testSetResourceDescriptor = DetermineTestSetRemoteControlResourceDescriptor(InstrumentAddress, TestSetControlInterfaceType, bUseTcpipDirectConnection);

            if (testSetResourceDescriptor == string.Empty)
            {
                string strFailed = "testSetResourceDescriptor is empty, can't initialize test set";
                Moto.Log.Info(TAG, strFailed);
                throw new Exception(strFailed);
            }

            //Agilent 8960 doesn't support to use TCP IP Raw connection without install any VISA driver, force to use VISA communication.
            if (bUseTcpipDirectConnection)
            {
                Moto.Log.Info(TAG, "8960 doesn't support to use TCP IP Raw connection without install any VISA driver, switch to force to use VISA communication.");
                // Clearing the flag makes later code treat this instance as VISA-controlled, since
                // this test set is only driven through VISA here.
                bUseTcpipDirectConnection = false;
            }

            Moto.Log.Info(TAG, "Use VISA to control instruement...");
            // Opens the session that all later Write, Read and Query calls use; no identification
            // or reset command is sent at this point.
            VisaCommInterface.VisaCommInterface.OpenSession(testSetResourceDescriptor);
            Moto.Log.Info(TAG, "Create VISA instance done!");
            Moto.Log.Info(TAG, "Init test set done!");

        }

        /// <summary>
        ///  sets the CDMA ESN.  This is necessary for calls to work and this is an added command.  Not a part
        /// of the NEXT Reference Framework
        /// </summary>
        /// <param name="esn"></param>
        public override void IRfSignalGeneratorSetCdmaEsn(string esn)
        {
            Moto.Log.Debug(TAG, "MethodStart " + String.Format("Start IRfSignalGenerator.IRfSignalGeneratorSetCdmaEsn with esn = {0}", esn));
            CdmaEsn = string.Empty;

            if (esn != CdmaEsn)
            {
                // The ESN is sent as a quoted hexadecimal string, so esn "1A2B3C4D" gives
                // CALL:D2KT:ESN:HEX '1A2B3C4D'; *OPC? then waits for it to be applied before the
                // cached value is updated.
                Write(String.Format(@"CALL:D2KT:ESN:HEX '{0}'", esn));
                ReadOPC();
                CdmaEsn = esn;
            }

            Moto.Log.Debug(TAG, "MethodEnd End IRfSignalGenerator.IRfSignalGeneratorSetCdmaEsn");
        }

        /// <summary>
        /// sets up the signal generator to generate the correct Modulation waveform and signal type
        /// </summary>        
        public override void IRfSignalGeneratorSetWaveform(string strWaveform)
        {
            Moto.Log.Debug(TAG, "TestSet->IRfSignalGeneratorSetWaveform");

            CheckInit();

            // Only "CW" is accepted, compared case-sensitively; the test set is switched to CW
            // operating mode, and then automatic frequency control is turned off on both the
            // downlink generator and the RF analyzer.
            if (strWaveform.Equals("CW"))
            {
                Write("CALL:OPER:MODE CW");
                ReadOPC();
                SetFrequencyCoupling(GenericState.Off);
            }
            else
            {
                throw (new Exception("Unknown Waveform!"));
            }
        }

        /// <summary>
        /// The generator and analyzer frequency controls are always switched together; a
        /// GenericState other than On or Off sends no command but still waits on *OPC?.
        /// </summary>
        private void SetFrequencyCoupling(GenericState couplingState)
        {
            if (couplingState == GenericState.Off)
            {
                Write("CALL:CONT:DOWN:FREQ:AUTO OFF");
                Write("RFAN:CONT:MEAS:FREQ:AUTO OFF");
            }
            else if (couplingState == GenericState.On)
            {
                Write("CALL:CONT:DOWN:FREQ:AUTO ON");
                Write("RFAN:CONT:MEAS:FREQ:AUTO ON");
            }

            ReadOPC();
        }

        public override void IRfSignalGeneratorSetWaveform(String modulation, String arbWaveformFile)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", String.Format("Start IRfSignalGenerator.SetWaveform with modulation = {0}, arbWaveformFile = {1}", modulation, arbWaveformFile), TraceEventType.Information);


            // Any modulation other than "CW" is only logged as an error and no command is sent, so
            // the instrument keeps its previous operating mode; arbWaveformFile is only logged.
            if (modulation.Equals("CW"))
            {
                this.IRfSignalGeneratorSetWaveform("CW");
            }
            else
            {
                string errMsg = "Unknown Waveform! IRfSignalGeneratorSetWaveform only used for GPS test, modulation should be \"CW\", 8960 doesn't support waveform!";
                Moto.Log.Error(TAG, errMsg);
                Moto.Log.Error(TAG, "Force to set modulation to CW.");
            }

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", String.Format("End IRfSignalGenerator.SetWaveform"), TraceEventType.Information);
        }


        public override void IRfSignalGeneratorSetBand(String strBand, String SFR, String SGA)
        {
            // The SFR and SGA strings are not forwarded here; 0.0 is passed for both, and of all
            // the branches only LBAND writes those values to the instrument.
            IRfSignalGeneratorSetBandDbl(strBand, 0.0, 0.0);
        }

        public override void IRfSignalGeneratorSetBandDbl(String strBand, double freq, double calFactor)
        {
            Moto.Log.Debug(TAG, "TestSet->IRfSignalGeneratorSetBand " + strBand);

            CheckInit();

            // Nothing is sent when the requested band equals the cached band field, so calling
            // again with the same band keeps the correction factors and call band already loaded.
            if (strBand != band)
            {
                if (strBand.Equals("WCDMA_2100") || strBand.Equals("WCDMA_850") || strBand.Equals("WCDMA_900")
                    || strBand.Equals("WCDMA_1900"))
                {
                    // Each branch first clears the stored correction frequencies and gains and
                    // turns correction off, then clears status with *CLS so that
                    // CheckForSystemError reads only errors raised during this setup.
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    band = strBand;
                }
                else if (strBand.Equals("CDMA_800"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    // The CDMA bands also select the call band on the test set: CDMA_800 maps to
                    // USC and CDMA_1900 to USPC, each confirmed with *OPC? before the cache
                    // changes.
                    Write("CALL:BAND USC");
                    ReadOPC();
                    band = strBand;
                }
                else if (strBand.Equals("CDMA_1900"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    Write("CALL:BAND USPC");
                    ReadOPC();
                    band = strBand;
                }
                else if (strBand.Equals("LBAND"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    // For LBAND the frequency and cal factor arguments become the single
                    // correction point; freq 1575.42 and calFactor 1.5 send SYST:CORR:SFR 1575.42
                    // and then SYST:CORR:SGA 1.5, each confirmed by *OPC?.
                    double SFR = freq;
                    double SGA = calFactor;

                    Write("SYST:CORR:SFR " + SFR);
                    ReadOPC();
                    Write("SYST:CORR:SGA " + SGA);
                    ReadOPC();
                    band = strBand;
                }
                else
                {
                    // An unknown band throws before band is assigned, so the cache keeps its
                    // previous value and the instrument keeps its previous correction state apart
                    // from the clearing steps above.
                    throw (new Exception("Unknown band!"));
                }
            }

        }

        public override void IRfSignalGeneratorSetChannel(int Channel)
        {
            Moto.Log.Debug(TAG, "TestSet->IRfSignalGeneratorSetChannel " + Channel);

            CheckInit();

            // The cached channel is compared first, so repeating the current channel sends nothing
            // and performs no error check.
            if (Channel != channel)
            {
                string strUnits;
                // The channel number is interpreted by the cached band, so a band setter must run
                // first; for a band outside both lists, such as LBAND, nothing is sent and channel
                // stays unchanged.
                if (band.Equals("WCDMA_2100") || band.Equals("WCDMA_850") || band.Equals("WCDMA_900") || band.Equals("WCDMA_1900"))
                {
                    // WCDMA channels are converted to a downlink frequency using the cached
                    // technology and band, then formatted with three decimals, so 2112.4 is sent
                    // as CALL:RFG:FREQ 2112.400 MHz.
                    double dblFreq = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(this.technology, this.band, Channel, RfDirection.Downlink, out strUnits);
                    string strChannelString = "Channel: " + Channel + "\t\tFreq: " + dblFreq;
                    Console.WriteLine(ReplaceCommonEscapeSequences(strChannelString) + Environment.NewLine);
                    Write("*CLS");
                    CheckForSystemError();
                    Moto.Log.Debug(TAG, "TestSet->IRfSignalGeneratorSetChannel->ChannelToFrequency Channel: " + Channel + ", Freq: " + String.Format("{0:0.000}", dblFreq));
                    Write("CALL:RFG:FREQ " + String.Format("{0:0.000}", dblFreq) + " MHz");
                    ReadOPC();
                    CheckForSystemError();
                    channel = Channel;
                }
                else if (band.Equals("CDMA_800") || band.Equals("CDMA_1900"))
                {
                    Write("*CLS");
                    CheckForSystemError();
                    Moto.Log.Debug(TAG, "TestSet->IRfSignalGeneratorSetChannel->Channel: " + Channel);
                    // For CDMA the test set takes the channel number directly, so no frequency
                    // conversion is needed; the error queue is checked both before and after the
                    // change.
                    Write("CALL:CHAN " + Channel);
                    ReadOPC();
                    CheckForSystemError();
                    channel = Channel;
                }
            }

        }

        public override void IRfSignalGeneratorSetFrequency(double freq)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", "", String.Format("Start IRfSignalGenerator.SetFrequency with frequency = {0} MHz", frequency), TraceEventType.Information);

            CheckInit();

            // *CLS empties the error queue before CheckForSystemError reads it; the frequency is
            // then sent as the default double text, so 1575.42 gives CALL:RFG:FREQ 1575.42 MHz,
            // and no band or channel cache is changed.
            Write("*CLS");
            CheckForSystemError();
            Write("CALL:RFG:FREQ " + freq + " MHz");
            ReadOPC();

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "", String.Format("End IRfSignalGenerator.SetFrequency"), TraceEventType.Information);
        }

        public override void IRfSignalGeneratorSetRfOutputOff()
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", "", String.Format("Start IRfSignalGenerator.SetRfOutputOff"), TraceEventType.Information);

            CheckInit();

            // Turns the downlink RF output off and waits for completion; RfOutputAmplitude is left
            // unchanged, so a later on command plus level call works from the stored amplitude.
            Write("CALL:POW:STAT OFF");
            ReadOPC();

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "", String.Format("End IRfSignalGenerator.SetRfOutputOff"), TraceEventType.Information);
        }

        public override void IRfSignalGeneratorSetRFOutputOn()
        {
            CheckInit();

            // IRfSignalGeneratorSetAmplitudeOutputPower calls this before writing a new level, so
            // setting an amplitude always turns the output on.
            Write("CALL:POW:STAT ON");
            ReadOPC();
        }


        /// <summary>
        /// sets the CDMA radio configuration. in:radioConfiguration, must be one of RC1,RC2,RC3,RC4,RC5
        /// </summary>        
        public override void IRfSignalGeneratorSetCdmaRadioConfiguration(string radioConfiguration)
        {
            Moto.Log.Debug("MethodStart", String.Format("Start IRfSignalGenerator.IRfSignalAnalyzerSetCdmaRadioConfiguration with radioConfiguration = {0}", radioConfiguration));
            CdmaRadioConfig = string.Empty;
            if (radioConfiguration != CdmaRadioConfig)
            {
                CheckInit();

                // The full command text comes from GetCdmaRadioConfigurationCommand; no *OPC? or
                // error check follows here, so a rejected command only surfaces at the next check.
                Write(GetCdmaRadioConfigurationCommand(radioConfiguration));

                CdmaRadioConfig = radioConfiguration;
            }
            Moto.Log.Debug("MethodEnd", "End IRfSignalGenerator.IRfSignalAnalyzerSetCdmaRadioConfiguration");
        }

        /// <summary>
        /// sets the AWGN output level to "off"
        /// </summary>        
        public override void IRfSignalGeneratorSetAwgnOutputOff()
        {
            CheckInit();

            // AwgnRfOutputState is set to Off so the next IRfSignalGeneratorSetAwgnOutputPower
            // call turns AWGN back on before writing a level.
            Write("CALL:AWGN:POW:STAT OFF");
            ReadOPC();
            AwgnRfOutputState = RfOutputState.Off;
        }

        public override void IRfSignalGeneratorSetAwgnOutputPower(double awgnLevel)
        {
            CheckInit();

            Moto.Log.Debug("MethodStart", String.Format("Start IRfSignalGenerator.IRfSignalGeneratorSetAwgnOutputPower with awgnLevel = {0} dB", awgnLevel));

            // The AWGN generator is switched on only when the cached state says Off, and the cache
            // is then updated so repeated calls skip this step.
            if (AwgnRfOutputState == ZendaZa.RfOutputState.Off)
            {
                Write("CALL:AWGN:POW:STAT ON");
                ReadOPC();
                AwgnRfOutputState = RfOutputState.On;
            }

            // AwgnRfOutputAmplitude stores the relative level requested, not the absolute dBm
            // sent, and the carrier level used is kept too, so a change in RfOutputAmplitude
            // resends the AWGN level.
            if (awgnLevel != AwgnRfOutputAmplitude || RfOutputAmplitude != awgnCarrierAmplitude)
            {
                //The =actual level= of AWGN is set to the expected power of the instrument + the desired =relative= AWGN level rather than
                //just setting it to the desired =relative= AWGN level to avoid overdriving the instrument input.
                double power = RfOutputAmplitude + awgnLevel;

                // With RfOutputAmplitude at -60 dBm and awgnLevel 5 dB the command is
                // CALL:AWGN:POW:AMPL -55 DBM; a later call with the same 5 dB after the carrier
                // moves to -70 dBm resends -65 DBM because awgnCarrierAmplitude no longer matches.
                Write(String.Format("CALL:AWGN:POW:AMPL {0} DBM", power));
                ReadOPC();
                AwgnRfOutputAmplitude = awgnLevel;
                // Both caches are written only after *OPC? has returned, so a failed write leaves
                // the old values in place and the next call sends the level again.
                awgnCarrierAmplitude = RfOutputAmplitude;
            }
        }

        /// <summary>
        /// sets the Power control - pattern of "HOLD" or "ALLUP" or "ALLDOWN" or "ACTIVE"
        /// </summary>        
        public override void IRfSignalGeneratorSetPowerControlBits(string strPattern)
        {
            // The pattern is compared case-insensitively and mapped for each technology: HOLD
            // becomes UDOW on WCDMA but ALT on CDMA, while ALLUP, ALLDOWN and ACTIVE map to UP,
            // DOWN and ACT; the cached band decides which command family is used.
            CheckInit();

            // set up test set on the type of bands being used...
            if (band.Equals("WCDMA_2100") || band.Equals("WCDMA_850") || band.Equals("WCDMA_900") ||
                band.Equals("WCDMA_1900"))
            {
                if (strPattern.ToUpper().Equals("HOLD"))
                {
                    Write("CALL:FDDT:CLPC:UPL:MODE UDOW");
                    ReadOPC();
                }
                else if (strPattern.ToUpper().Equals("ALLUP"))
                {
                    Write("CALL:FDDT:CLPC:UPL:MODE UP");
                    ReadOPC();
                }
                else if (strPattern.ToUpper().Equals("ALLDOWN"))
                {
                    Write("CALL:FDDT:CLPC:UPL:MODE DOWN");
                    ReadOPC();
                }
                else if (strPattern.ToUpper().Equals("ACTIVE"))
                {
                    Write("CALL:FDDT:CLPC:UPL:MODE ACT");
                    ReadOPC();
                }
                else
                {
                    throw ( new Exception("Undetermined Pattern"));
                }
            }//if wcdma
            else if (band.Equals("CDMA_800") || band.Equals("CDMA_1900"))
            {
                if (strPattern.ToUpper().Equals("HOLD"))
                {
                    Write("CALL:CLPC:REV:MODE ALT");
                    ReadOPC();
                }
                else if (strPattern.ToUpper().Equals("ALLUP"))
                {
                    Write("CALL:CLPC:REV:MODE UP");
                    ReadOPC();
                }
                else if (strPattern.ToUpper().Equals("ALLDOWN"))
                {
                    Write("CALL:CLPC:REV:MODE DOWN");
                    ReadOPC();
                }
                else if (strPattern.ToUpper().Equals("ACTIVE"))
                {
                    Write("CALL:CLPC:REV:MODE ACT");
                    ReadOPC();
                }
                else
                {
                    throw ( new Exception("Undetermined Pattern"));
                }
            }//if CDMA
            else
            {
                // A band that is neither a WCDMA nor a CDMA name, LBAND for example, throws here,
                // so a WCDMA or CDMA band must be set before choosing power control bits.
                throw (new Exception("Undetermined Band at IRfSignalGeneratorSetPowerControlBits"));
            }


        }

        public override void IRfSignalGeneratorSetPowerControlAlgorithm(string strAlg)
        {
            CheckInit();

            // set up test set on the type of bands being used...
            if (strAlg.ToUpper().Equals("ALG1"))
            {
                // Choosing ALG1 also sets the uplink mode to UDOW and the step size to 1 dB; only
                // "ALG1", in any letter case, is accepted.
                Write("CALL:FDDT:CLPC:UPL:MODE UDOW");
                Write("CALL:FDDT:CLPC:UPL:ALGORITHM ALG1");
                ReadOPC();
                Write("CALL:FDDTest:CLPControl:UPLink:STEPsize 1 dB");
                ReadOPC();

            }
            else
            {
                throw (new Exception(MethodInfo.GetCurrentMethod().Name + ":Undetermined Algorithm"));
            }
        }

        /// <summary>
        /// Sets the WCDMA power control algorithm type given the power control step size. Algorithm is set to Alg1, which is default.
        /// </summary>
        /// <param name="strAlg"></param>
        /// <param name="powerControlStepSize"></param>
        public override void IRfSignalGeneratorSetPowerControlAlgorithm(string strAlg, string powerControlStepSize)
        {
            CheckInit();
            
            if (strAlg.ToUpper().Equals("ALG1"))
            {
                Write("CALL:FDDT:CLPC:UPL:MODE UDOW");
                Write("CALL:FDDT:CLPC:UPL:ALGORITHM ALG1");
                ReadOPC();
                Write("CALL:FDDTest:CLPControl:UPLink:STEPsize 1 dB");
                ReadOPC();
            }
            else
            {
                throw(new Exception(MethodInfo.GetCurrentMethod().Name + ": Algorithm not supported!"));
            }

            string step = String.Empty; 
            // The step string is matched against the enum member names, so "TwoDecibels" gives
            // step 2 and the final command CALL:FDDTest:CLPControl:UPLink:STEPsize 2 dB, which
            // replaces the 1 dB written above.
            if (powerControlStepSize == WcdmaPowerControlStepSize.OneDecibel.ToString())
            {
                step = "1";
            }
            else if (powerControlStepSize == WcdmaPowerControlStepSize.TwoDecibels.ToString())
            {
                step = "2";
            }
            else
            {
                // An unknown step name throws only after the ALG1 commands have been sent, so the
                // instrument is left at ALG1 with a 1 dB step.
                throw (new Exception(MethodInfo.GetCurrentMethod().Name + ":powerControlStepSize not supported!"));
            }
            Write(String.Format("CALL:FDDTest:CLPControl:UPLink:STEPsize {0} dB", step));
            ReadOPC();
        }

        /// <summary>
        /// sets the signal generator output power to a given amplitude (only used for SFR, SGA and Freq Cal)
        /// </summary>
        private void SignalGeneratorSetAmplitudeOutputPower(double dblAmpl)
        {
            CheckInit();
            Write("*CLS");

            CheckForSystemError();
            // The level is sent in dBm as given, so -75.5 gives CALL:POW -75.5 DBM; the error
            // queue is checked both before and after the change.
            Write("CALL:POW " + dblAmpl + " DBM");
            ReadOPC();
            // RfOutputAmplitude is recorded only after *OPC? confirms the level;
            // IRfSignalGeneratorSetAwgnOutputPower adds its relative level to this value, so the
            // carrier should be set before the AWGN level.
            RfOutputAmplitude = dblAmpl;

            CheckForSystemError();
        }

        /// <summary>
        /// sets the code channel power for pilot, sync, paging, traffic, and switches down code channels. Operates
        /// for the appropriate Qual bands currently supported (SPAR default limited of CDMA2000 / IS95 in XFR bands).
        /// </summary>
        public override void IRfSignalGeneratorSetCdmaCodeChannelLevels(double pilotChannelLevel, double syncChannelLevel, double pagingChannelLevel,
                                      double trafficChannelLevel, int trafficChannelWalshCode, int ocnsChannel)
        {
            string strCmd = "";
            Moto.Log.Debug("MethodStart", String.Format("Start IRfSignalGenerator.SetCdmaCodeChannelLevels with pilotChannelLevel = {0} dB, syncChannelLevel = {1} dB, pagingChannelLevel = {2} dB, trafficChannelLevel = {3} dB, trafficChannelWalshCode = {4}, ocnsChannel = {5}",
                pilotChannelLevel, syncChannelLevel, pagingChannelLevel, trafficChannelLevel, trafficChannelWalshCode, ocnsChannel));
            // Each level is compared with its cached value and only changed ones are sent; each
            // changed level is written twice, once with the DIG2000 suffix and once with DIG95,
            // and only then cached.
            if (pilotChannelLevel != CdmaPilotChannelLevel)
            {
                strCmd = String.Format(@"CALL:PIL:SLEV:DIG2000 {0};", pilotChannelLevel);
                Write(strCmd);
                strCmd = String.Format(@"CALL:PIL:SLEV:DIG95 {0};", pilotChannelLevel);
                Write(strCmd);
                CdmaPilotChannelLevel = pilotChannelLevel;
            }

            if (syncChannelLevel != CdmaSyncChannelLevel)
            {
                strCmd = String.Format(@"CALL:SYNC:SLEV:DIG2000 {0}", syncChannelLevel);
                Write(strCmd);
                strCmd = String.Format(@"CALL:SYNC:SLEV:DIG95 {0}", syncChannelLevel);
                Write(strCmd);
                CdmaSyncChannelLevel = syncChannelLevel;
            }

            if (pagingChannelLevel != CdmaPagingChannelLevel)
            {
                strCmd = String.Format(@"CALL:PAG:SLEV:DIG2000 {0}", pagingChannelLevel);
                Write(strCmd);
                strCmd = String.Format(@"CALL:PAG:SLEV:DIG95 {0}", pagingChannelLevel);
                Write(strCmd);
                CdmaPagingChannelLevel = pagingChannelLevel;
            }

            if (trafficChannelLevel != CdmaTrafficChannelLevel)
            {
                strCmd = String.Format(@"CALL:FCH:SLEV:DIG2000 {0}", trafficChannelLevel);
                Write(strCmd);
                strCmd = String.Format(@"CALL:TRAF:SLEV:DIG95 {0}", trafficChannelLevel);
                Write(strCmd);
                CdmaTrafficChannelLevel = trafficChannelLevel;
            }

            if (trafficChannelWalshCode != CdmaTrafficChannelWalshCode)
            {
                strCmd = string.Format(@"CALL:FCH:WALSH CODE{0}", trafficChannelWalshCode);
                Write(strCmd);
                strCmd = String.Format(@"CALL:TRAF:WALSH CODE{0}", trafficChannelWalshCode);
                Write(strCmd);
                // A change of Walsh code also resends the radio configuration built from the
                // cached CdmaRadioConfig, together with the full data rate command.
                strCmd = GetCdmaRadioConfigurationCommand(CdmaRadioConfig);
                Write(strCmd);
                CdmaTrafficChannelWalshCode = trafficChannelWalshCode;
            }

            if (ocnsChannel != CdmaOcnsChannel)
            {
                strCmd = string.Format(@"CALL:OCNSOURCE:WALSH:DIG2000 CODE{0}", ocnsChannel);
                Write(strCmd);
                strCmd = String.Format(@"CALL:OCNSOURCE:WALSH:DIG95 CODE{0}", ocnsChannel);
                Write(strCmd);
                CdmaOcnsChannel = ocnsChannel;
            }

            // strCmd stays empty only when no value changed, so the single *OPC? and error check
            // cover every command written above and are skipped entirely when nothing was sent.
            if (strCmd != "")
            {
                ReadOPC();
                CheckForSystemError();
            }
        }

        #region IRfSignalGenerator

        /// <summary>
        /// sets the Wcdma Code channel power for CPICH and SCH channel.
        /// </summary>        
        public override void IRfSignalGeneratorSetWcdmaCodeChannelLevels(double cpichLevel, double schLevel)
        {
            // The CPICH and SCH levels are written every time, each followed by *OPC?; no cache is
            // kept, unlike the CDMA level setter.
            CheckInit();
            Write("*CLS");
            CheckForSystemError();
            Write("CALL:FDDT:CPIC " + cpichLevel);
            ReadOPC();
            Write(":CALL:FDDT:CCPC:PRIM " + schLevel);
            ReadOPC();
            CheckForSystemError();
        }

        /// <summary>
        /// sets the code channel power for CPICH, SCH, DPCH, PICH, PCCPCH and SCCPCH channel. Operates
        /// for the appropriate Qual bands currently supported (SPAR default limited of WCDMA 2100 / 1900 and FDD band 1 amd 2).
        /// </summary>        
        public override void IRfSignalGeneratorSetWcdmaCodeChannelLevels(double cpichLevel, double schLevel, double dpchLevel, double pichLevel,
                                    double pccpchLevel, double sccpchLevel, int dpchChannelCode)
        {
            CheckInit();
            Write("*CLS");
            // The CPICH, primary CCPCH, DPCH and PICH levels are each written and confirmed in
            // turn, and the error queue is read once after all four.
            Write(String.Format("CALL:FDDT:CPIC {0}", cpichLevel));
            ReadOPC();
            Write(String.Format("CALL:FDDT:CCPC:PRIM {0}", schLevel));
            ReadOPC();
            Write(String.Format("CALL:FDDT:DPCH {0}", dpchLevel));
            ReadOPC();
            Write(String.Format("CALL:FDDT:PICH {0}", pichLevel));
            ReadOPC();
            CheckForSystemError();
        }

        public override List<WcdmaSignalQualityResults> MeasureWcdmaSignalQuality(string strMeasureAction, int measureFlags, int numberOfReadings)
        {
            // Enum.Parse throws an ArgumentException for an action name that is not a
            // MeasureAction member; Initiate and Setup return null because the list is only built
            // for Fetch and Read.
            MeasureAction action = (MeasureAction)Enum.Parse(typeof(MeasureAction), strMeasureAction);
            List<WcdmaSignalQualityResults> measurements = null;
            WcdmaSignalQualityResults stats = null;

            if (action == MeasureAction.Initiate || action == MeasureAction.Setup || action == MeasureAction.Read)
            {
                // single shot as described by NEXT's definition
                stats = MeasureWcdmaSignalQuality(strMeasureAction, measureFlags);
            }

            if (action == MeasureAction.Fetch || action == MeasureAction.Read)
            {
                // repeated data retrieval from instrument
                measurements = new List<WcdmaSignalQualityResults>(numberOfReadings);

                stats = MeasureWcdmaSignalQuality(strMeasureAction, measureFlags);
                measurements.Add(stats);

                // After the first entry the remaining readings use Read, so each extra entry is a
                // fresh initiate and fetch; Fetch with numberOfReadings 3 gives one fetched result
                // and two new measurements, while 0 or 1 still gives a single entry.
                for (int iii = 1; iii < numberOfReadings; iii++)
                {
                    stats = MeasureWcdmaSignalQuality(MeasureAction.Read.ToString(), measureFlags);
                    measurements.Add(stats);
                }
            }

            return measurements;
        }

        /// <summary>
        /// makes the Wcdma signal quality measurements and returns them in the a custom struct order defined by NexTest
        /// </summary>
        public override WcdmaSignalQualityResults MeasureWcdmaSignalQuality(string strMeasureAction, int measureFlags)
        {
            MeasureAction action = (MeasureAction)Enum.Parse(typeof(MeasureAction), strMeasureAction);
            // object to return
            WcdmaSignalQualityResults stats = null;
            // command string stack to operate on with various commands
            CommandStack cmdStack = new CommandStack(";");
            // response string stack to operate on fecth command
            CommandStack respStack = new CommandStack(";");
            // measurement response string
            string measureResult = string.Empty;
            // misc string 
            string miscString = String.Empty;
            // misc integer
            int integrityValue = 0;
            // signal integrity
            TestSetErrorCode integrityError = TestSetErrorCode.NoError;
            // normal loop exit condition
            bool measurementLoopCompleted = false;
            // when an integrity exception is encountered
            // 'measurementLoopCount' is counter used to limited the number of power adjustments and re-measures
            int measurementLoopCount = 0;
            // associated constant for 'measurementLoopCount', i.e. after X tries, gracefully fail
            int measurementLoopCountMax = 7;
            // in JD archicture Signal Analyzer may be reused by e.g. SA board as part of
            // MS board Conducted Spurious and ACP tests. This value will capture signal power
            // for which measurement was taken, used in checking for overdrive and calculating
            // adjustment to expected power
            double measurementPower = double.NaN;

            // capture the commands to run from measurement flags
            if ((measureFlags & 1) == 1)
            {
                // Flag bits choose what to measure: bit 1 adds WCP, any of bits 2, 4, 16, 32 or 64
                // adds WWQ, and bit 8 adds WACL, so measureFlags 9 runs WCP and WACL.
                cmdStack.Add("WCP");
                // Each measurement name is also added with a trailing newline, matching the
                // INIT:DONE? reply as received, which WaitForOperation compares exactly.
                respStack.Add("WCP\n");
            }

            if ((measureFlags & 2) == 2 ||
                (measureFlags & 4) == 4 ||
                (measureFlags & 16) == 16 ||
                (measureFlags & 32) == 32 ||
                (measureFlags & 64) == 64)
            {
                cmdStack.Add("WWQ");
                respStack.Add("WWQ\n");
            }

            if ((measureFlags & 8) == 8)
            {
                cmdStack.Add("WACL");
                respStack.Add("WACL\n");
            }

            // NONE is the extra entry: it lets WaitForOperation stop polling when no measurement
            // is pending, and the fetch count below leaves it out.
            respStack.Add("NONE\n");

            #region Signal integrity exception or overdrive handling loop,  TIE-98352

            // Each pass initiates (unless only fetching) and then fetches; an over- or
            // under-driven result adjusts the expected power and repeats as a full Read. With a
            // limit of 7 the check passes for counts 0 to 7, so at most eight adjustments and nine
            // passes happen before the loop gives up.
            while (measurementLoopCompleted == false)
            {
                if (action == MeasureAction.Initiate || action == MeasureAction.Setup || action == MeasureAction.Read)
                {
                    // configure test set and initiate measurement
                    integrityError = TestSetErrorCode.NoError;

                    // integrityError is reset before each initiate so a retry's fetch loop is not
                    // stopped by the error of the previous pass; SetupWcdmaMeasurements sends its
                    // settings only while its flag is false.
                    SetupWcdmaMeasurements();

                    // The initiate and *OPC? travel in one message, so fetching starts only after
                    // the instrument has accepted the initiate.
                    WriteWithOpcVerify("INIT:" + cmdStack.ToString(), (int)TestSetErrorCode.MeasureWcdmaSignalQualityFailed);
                }

                if (action == MeasureAction.Fetch || action == MeasureAction.Read)
                {
                    // fetch result from test set and parse
                    stats = new WcdmaSignalQualityResults();

                    string doneInitStatus = String.Empty;
                    // fetchTimer bounds the whole fetch phase to 15 s, in addition to the 15 s
                    // that each WaitForOperation call may spend polling.
                    Stopwatch fetchTimer = new Stopwatch();

                    // for some reason ditigal signal analyzer does not return most recent measurement
                    // data with INIT:DONE? poll like with 8960, instead all normal fetch commands must
                    // be used. simulate what 8960 queries do by putting own loop here with timeout for
                    // all fetches

                    // don't use 'cmdstack.count' for loop limit because that includes an extra command used
                    // when calling 'Initiate()' that doesn't return a valid result. since we collect results
                    // individually to avoid strange bugs, need to exclude this
                    int respStackCount = respStack.Count - 1;
                    int respStackIndex = 0;
                    fetchTimer.Start();

                    while ((respStackIndex < respStackCount) && (fetchTimer.ElapsedMilliseconds < 15000) &&
                        (integrityError == TestSetErrorCode.NoError))
                    {
                        // Each INIT:DONE? names one finished measurement, and the branches below
                        // fetch whichever it reports, so results are collected in the order they
                        // finish; after a wait timeout the last reply matches no branch and
                        // polling continues until the 15 s limit.
                        WaitForOperation("WCDMA signal quality measurement", "INIT:DONE?", respStack.ToString(), 15000, out doneInitStatus);

                        if (doneInitStatus == "WCP\n")
                        {
                            // fetch WCP
                            measureResult = Query("FETC:WCP?", (int)TestSetErrorCode.ReadingChannelPowerMeasurementFailed);
                            respStackIndex++;

                            // The first value of each fetch reply is the integrity code; a
                            // non-zero code stops the fetch loop through its condition, so later
                            // measurements of this pass are not fetched.
                            integrityValue = (int)ParseValueFromList(measureResult, 0);

                            integrityError = CheckSignalIntegrity(integrityValue, false, out miscString);

                            if (integrityError == TestSetErrorCode.NoError)
                            {
                                ((SignalQualityResults)stats).CarrierChannelPower = ParseValueFromList(measureResult, 1);
                            }
                            else
                            {
                                // On an integrity error the measured channel power is kept so
                                // AdjustExpectedPower can jump straight to it; only WCP failures
                                // set it, so WWQ and WACL failures leave NaN or an earlier WCP
                                // value.
                                measurementPower = ParseValueFromList(measureResult, 1);
                            }
                        }

                        else if (doneInitStatus == "WWQ\n")
                        {
                            // fetch WWQ
                            measureResult = Query("FETC:WWQ?", (int)TestSetErrorCode.ReadingWcdmaTxSignalQualityMeasurementFailed);
                            respStackIndex++;

                            integrityValue = (int)ParseValueFromList(measureResult, 0);

                            integrityError = CheckSignalIntegrity(integrityValue, false, out miscString);

                            if (integrityError == TestSetErrorCode.NoError)
                            {
                                stats.RmsEvm = ParseValueFromList(measureResult, 1);
                                stats.PeakEvm = ParseValueFromList(measureResult, 1);
                                ((SignalQualityResults)stats).FrequencyErrorInHz = ParseValueFromList(measureResult, 2);
                                stats.IqOriginOffset = ParseValueFromList(measureResult, 3);
                                stats.PhaseError = ParseValueFromList(measureResult, 4);
                            }
                        }

                        else if (doneInitStatus == "WACL\n")
                        {
                            // fetch WACL
                            measureResult = Query("FETC:WACL?", (int)TestSetErrorCode.ReadingWcdmaAclrMeasurementFailed);
                            respStackIndex++;

                            integrityValue = (int)ParseValueFromList(measureResult, 0);

                            integrityError = CheckSignalIntegrity(integrityValue, false, out miscString);

                            if (integrityError == TestSetErrorCode.NoError)
                            {
                                // The ACLR values are interleaved in the reply: fields 1 and 2 are
                                // the lower and upper values for the first offset, and fields 3
                                // and 4 are those for the second.
                                stats.Aclr = new AclrResults(2 /* number of channels */, 0);

                                stats.Aclr.AclrLowerUtraChannels[0] = ParseValueFromList(measureResult, 1);
                                stats.Aclr.AclrLowerUtraChannels[1] = ParseValueFromList(measureResult, 3);

                                stats.Aclr.AclrUpperUtraChannels[0] = ParseValueFromList(measureResult, 2);
                                stats.Aclr.AclrUpperUtraChannels[1] = ParseValueFromList(measureResult, 4);
                            }
                        }

                        else if (doneInitStatus.Contains("NONE") == true)
                        {
                            // A NONE reply while fetching means no measurement is pending, so
                            // nothing was initiated; this throws at once instead of waiting for
                            // the timeout.
                            throw new TestSetException(TestSetErrorCode.MeasureWcdmaSignalQualityFailed, "WCDMA signal quality measurement failed because measurement response from fetch command indicates no measurement ran.", TraceEventType.Error);
                        }
                    }
                }

                // if over/under driving signal, try again with reduced/increased expected power

                if (((integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven) ||
                    (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven))
                    && measurementLoopCount <= measurementLoopCountMax)
                {
                    // overdrive detected, adjust and retry
                    AdjustExpectedPower(integrityError, measurementPower, measurementLoopCount, measurementLoopCountMax);
                    // The action then becomes Read, so the retry initiates a new measurement with
                    // the adjusted expected power even if the caller only asked to fetch.
                    ++measurementLoopCount;
                    // set command execution to fetch only
                    action = MeasureAction.Read;
                }
                else
                {
                    // measurement went fine, or we failed too many times - exit loop
                    measurementLoopCompleted = true;
                }

            } // end measurement over-range handling loop

            // check signal integrity value for exception flags
            CheckSignalIntegrity(integrityValue, true, out miscString);

            #endregion Signal integrity exception or overdrive handling loop,  TIE-98352

            // Reaching here means the last integrity code checked above was good; for Initiate or
            // Setup no fetch ran, the code is still 0, and null is returned.
            return stats;
        }

        /// <summary>
        /// sets Wcdma signal quality measurement
        /// </summary>
        private void SetupWcdmaMeasurements()
        {
            // While the flag is false, every measurement is set up as single-shot: continuous mode
            // off, one sample, auto trigger and timeout off, so each INIT produces one result for
            // INIT:DONE? to report.
            if (rfSigAnlzStatIsWcdmaSignalQualityMeasurementSetup == false)
            {
                CommandStack cmdStack = new CommandStack();

                //  handles both total carrier power and RF power, see pg 226 of Signaling Test Set Programming Manual
                cmdStack.Add("SET:WCP:CONT OFF");
                cmdStack.Add("SET:WCP:COUN:SNUM 1");
                cmdStack.Add("SET:WCP:COUNT:STATE OFF");
                cmdStack.Add("SET:WCP:TRIG:SOUR AUTO");
                cmdStack.Add("SET:WCP:TRIG:DEL 0");
                cmdStack.Add("SET:WCP:FILT:RRC OFF");
                cmdStack.Add("SET:WCP:TIM:STATE OFF");
                cmdStack.Add("SET:WCP:RANG:AUTO OFF");
                cmdStack.Add("SET:WCP:INT:TIME 2.5 MS");

                cmdStack.Add("SET:WWQ:CONT OFF");
                cmdStack.Add("SET:WWQ:COUN:SNUM 1");
                cmdStack.Add("SET:WWQ:COUNT:STATE OFF");
                cmdStack.Add("SET:WWQ:TRIG:SOUR AUTO");
                cmdStack.Add("SET:WWQ:TIM:STATE OFF");

                cmdStack.Add("SET:WACL:CONT OFF");
                cmdStack.Add("SET:WACL:COUN:SNUM 1");
                cmdStack.Add("SET:WACL:COUNT:STATE OFF");
                cmdStack.Add("SET:WACL:TRIG:SOUR AUTO");
                cmdStack.Add("SET:WACL:TRIG:DEL 0");
                cmdStack.Add("SET:WACL:TIM:STATE OFF");

                // All the settings go out as one message built by the CommandStack, with no *OPC?
                // or error check afterwards.
                Write(cmdStack.ToString());

                rfSigAnlzStatIsWcdmaSignalQualityMeasurementSetup = true;
            }
        }

        /// <summary>
        /// Broken out into function to identify a timeout in this method rather than confounding it with the NI timeout that
        /// might have been altered by a third party such as NEXT.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="command"></param>
        /// <param name="expectedResponseList"></param>
        /// <param name="timeout"></param>
        /// <param name="lastResponse"></param>
        /// <returns></returns>
        private bool WaitForOperation(string operation, string command, string expectedResponseList, int timeout, out string lastResponse)
        {
            string response = string.Empty;
            bool found = false;
            Stopwatch WaitTime = new Stopwatch();

            // The expected list is split on ';', and each entry, such as "WWQ\n", must match a
            // reply exactly, newline included; a reply of "WCP" without the newline would never
            // match.
            string[] responseList = expectedResponseList.Split(new char[1] { ';' });

            lastResponse = string.Empty;

            Moto.Log.Debug("Wait for Op", string.Format("Waiting for operation '{0}' to complete with timeout of {1}msec...", operation, timeout));

            WaitTime.Start();

            // The query always runs at least once, even with a timeout of 0, and the loop ends on
            // the first exact match or when the timeout in milliseconds has passed.
            do
            {
                response = Query(command, (int)TestSetErrorCode.QueryFailed);

                foreach (string check in responseList)
                {
                    if (response == check)
                    {
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    // The 50 ms pause after each unmatched reply keeps polling to about twenty
                    // queries a second plus the time each query takes.
                    System.Threading.Thread.Sleep(50);
                }

            } while (!found && WaitTime.ElapsedMilliseconds < timeout);

            if (found)
            {
                Moto.Log.Debug("Wait for Op", string.Format("Operation '{0}' has been detected.", operation));
            }
            else
            {
                Moto.Log.Debug("Wait for Op", string.Format("Timed out waiting for operation '{0}'.", operation));
            }

            // lastResponse holds the final reply even after a timeout, and the callers branch on
            // that reply rather than on the returned flag.
            lastResponse = response;
            return found;
        }

        #endregion IRfSignalGenerator

        #region IRfSignalAnalyzer

        /// <summary>
        /// finish IRF Signal Analyzer
        /// sets the signal analzyer's type
        /// </summary>        
        public override void IRfSignalAnalyzerSetSignalType(string strType)
        {
            Moto.Log.Debug(TAG, "TestSet->SetSignalType");
            CheckInit();

            // Commands are sent only when the type differs from the cached technology; WLAN is
            // matched ignoring case, while GPS, WCDMA and CDMA2000 must match exactly.
            if (strType != technology)
            {
                if (strType.Equals("GPS") || strType.Equals("WLAN", StringComparison.CurrentCultureIgnoreCase))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    CheckForSystemError();

                    Write("CALL:CONT:DOWN:FREQ:AUTO OFF;");
                    Write(":RFAN:CONT:MEAS:FREQ:AUTO OFF;");
                    ReadOPC();
                    technology = strType;
                }
                else if (strType.Equals("WCDMA"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    CheckForSystemError();
                    // WCDMA loads its format, switches the operating mode off before selecting
                    // FDDT, sets up the test call parameters, and then writes the same single-shot
                    // WCP, WWQ and WACL settings as SetupWcdmaMeasurements, but without setting
                    // its flag.
                    Write("SYST:APPL:FORM:NAME 'WCDMA'");
                    ReadOPC();
                    Write("CALL:OPER:MODE OFF;");
                    Write(":CALL:SEC:OPER NONE;");
                    Write(":CALL:OPER:MODE FDDT;");
                    Write(":CALL:NMOP 1;");
                    Write(":CALL:HAND:TCR:CFNH AUTO;");
                    Write(":CALL:SERV:RBT:RAB RMC12;");
                    Write(":CALL:FDDT:TFCI '003';");
                    Write(":CALL:FDDTEST:UPL:TFCI:CONT:AUTO ON;");
                    Write(":CALL:MS:LOOP:TYPE TYPE1;");
                    Write(":CALL:DTCH:DATA PRBS9;");
                    Write(":RFAN:CONT:POW:AUTO OFF;");
                    ReadOPC();
                    CheckForSystemError();
                    Write("SET:WCP:CONT OFF;");
                    Write(":SET:WCP:COUN:SNUM 1");
                    Write(":SET:WCP:COUNT:STATE OFF");
                    Write(":SET:WCP:TRIG:SOUR AUTO");
                    Write(":SET:WCP:TRIG:DEL 0");
                    Write(":SET:WCP:FILT:RRC OFF");
                    Write(":SET:WCP:TIM:STATE OFF");
                    Write(":SET:WCP:RANG:AUTO OFF");
                    Write(":SET:WCP:INT:TIME 2.5 MS");

                    Write(":SET:WWQ:CONT OFF");
                    Write(":SET:WWQ:COUN:SNUM 1");
                    Write(":SET:WWQ:COUNT:STATE OFF");
                    Write(":SET:WWQ:TRIG:SOUR AUTO");
                    Write(":SET:WWQ:TIM:STATE OFF");

                    Write(":SET:WACL:CONT OFF");
                    Write(":SET:WACL:COUN:SNUM 1");
                    Write(":SET:WACL:COUNT:STATE OFF");
                    Write(":SET:WACL:TRIG:SOUR AUTO");
                    Write(":SET:WACL:TRIG:DEL 0");
                    Write(":SET:WACL:TIM:STATE OFF");

                    CheckForSystemError();
                    Write("CALL:CONT:DOWN:FREQ:AUTO OFF;");
                    Write(":RFAN:CONT:MEAS:FREQ:AUTO OFF;");
                    ReadOPC();
                    technology = strType;
                }
                else if (strType.Equals("CDMA2000"))
                {
                    //need IS2000 to be IS2000 IS95A 
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    CheckForSystemError();
                    // The CDMA path loads the combined IS-2000/IS-95/AMPS format, fixes the
                    // analyzer expected power at 13 dBm with auto power off, and sets up CPOW,
                    // WQU, CTXS and ATXP as single-shot measurements.
                    Write("SYST:APPL:FORM:NAME 'IS-2000/IS-95/AMPS'");
                    ReadOPC();
                    Write("CALL:OPER:MODE D2KT;");
                    Write("CALL:PROT:DIG95 D95B");
                    Write("CALL:ESC OFF");
                    Write("RFAN:CW:EXP:POW 13 DBM");
                    Write("RFAN:CONT:POW:AUTO OFF");
                    ReadOPC();
                    CheckForSystemError();

                    Write("SET:CPOW:CONT OFF");
                    Write("SET:CPOW:COUN 1");
                    Write("SET:CPOW:COUNT:STATE OFF");
                    Write("SET:CPOW:TIM:STATE OFF");
                    Write("SET:CPOW:MSP FAST");  //SLOW or FAST

                    Write("SET:WQU:CONT OFF");
                    Write("SET:WQU:COUN 1");
                    Write("SET:WQU:COUNT:STATE OFF");
                    Write("SET:WQU:TIM:STATE OFF");

                    Write("SET:CTXS:CONT OFF");
                    Write("SET:CTXS:COUN 1");
                    Write("SET:CTXS:COUNT:STATE OFF");
                    Write("SET:CTXS:TIM:STATE OFF");

                    Write("SET:ATXP:CONT OFF");
                    Write("SET:ATXP:COUN 1");
                    Write("SET:ATXP:COUNT:STATE OFF");
                    Write("SET:ATXP:TIM:STATE OFF");

                    CheckForSystemError();
                    // Unlike GPS, WLAN and WCDMA, this path turns frequency auto-coupling on for
                    // both the downlink and the analyzer measurement frequency.
                    Write("CALL:CONT:DOWN:FREQ:AUTO ON;");
                    Write(":RFAN:CONT:MEAS:FREQ:AUTO ON;");
                    ReadOPC();
                    technology = strType;
                }
                else
                {
                    // An unknown type throws and technology keeps its old value, so later channel
                    // conversions still use the previous technology.
                    throw (new Exception("Unknown Type"));
                }
            }
        }

        /// <summary>
        /// sets the signal analyzer's band
        /// </summary>
        /// <param name="strBand"></param>
        /// <param name="SFR"></param>
        /// <param name="SGA"></param>
        public override void IRfSignalAnalyzerSetBand(String strBand, String SFR, String SGA)
        {
            Moto.Log.Debug(TAG, "TestSet->IRfSigAnalyzerSetBand " + strBand + ", SFR: " + SFR + ", SGA: " + SGA);

            CheckInit();

            // Both values arrive as text and are written unchanged; an empty string for either
            // throws before any command is sent.
            if (SFR == "" || SGA == "")
            {
                throw (new Exception("Exception during IRfSignalAnalyzerSetBand, did not receive frequencies and or cal factors"));
            }

            // Unlike the generator band setter there is no cache check and band is not updated, so
            // each call rewrites the correction point; the WCDMA and CDMA branches differ only by
            // the extra SYST:CORR:POIN? write.
            if (strBand.Equals("WCDMA_2100") || strBand.Equals("WCDMA_850") ||
                strBand.Equals("WCDMA_900") || strBand.Equals("WCDMA_1900"))
            {
                Write("*CLS");
                CheckForSystemError();
                Write("SYST:CORR:POIN?");
                Write("SYST:CORR:SFR " + SFR);
                ReadOPC();
                Write("SYST:CORR:SGA " + SGA);
                ReadOPC();
            }
            else if (strBand.Equals("CDMA_800") || strBand.Equals("CDMA_1900"))
            {
                Write("*CLS");
                CheckForSystemError();
                Write("SYST:CORR:SFR " + SFR);
                ReadOPC();
                Write("SYST:CORR:SGA " + SGA);
                ReadOPC();
            }
            else
            {
                throw (new Exception("Unknown band!"));
            }

        }

        /// <summary>
        /// sets the signal analyzer's modulation
        /// </summary>        
        public override void IRfSignalAnalyzerSetModulation(string strModulation)
        {
            Moto.Log.Debug(TAG, "Start IRfSignalAnalyzerSetModulation " + strModulation);
            // The generator waveform setter is reused, so only "CW" is accepted and it also turns
            // off frequency auto-coupling.
            IRfSignalGeneratorSetWaveform(strModulation);
            Moto.Log.Debug(TAG, "End IRfSignalAnalyzerSetModulation." + strModulation);
        }

        /// <summary>
        /// sets the signal analyzer's channel
        /// </summary>        
        public override void IRfSignalAnalyzerSetChannel(int Channel)
        {
            Moto.Log.Debug(TAG, "TestSet->IRfSigAnalyzerSetChannel " + Channel);

            CheckInit();

            // WCDMA channels are converted with the uplink direction and always sent, while the
            // generator channel setter uses the downlink direction and a channel cache.
            if (band.Equals("WCDMA_2100") || band.Equals("WCDMA_850") || band.Equals("WCDMA_900")
                || band.Equals("WCDMA_1900"))
            {
                string strUnits;
                double dblFreq = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(this.technology, this.band, Channel, RfDirection.Uplink, out strUnits);
                Write("*CLS");
                CheckForSystemError();
                Moto.Log.Debug(TAG, "TestSet->IRfSigAnalyzerSetChannel->ChannelToFrequency Channel: " + Channel + ", Freq: " + String.Format("{0:0.000}", dblFreq));
                Write("RFAN:MAN:MEAS:FREQ " + String.Format("{0:0.000}", dblFreq) + " MHz");
                ReadOPC();
                CheckForSystemError();
            }
            else if (band.Equals("CDMA_800") || band.Equals("CDMA_1900"))
            {
                // For CDMA the cached channel is compared but not updated here; CALL:CHAN is the
                // same command the generator channel setter uses.
                if (Channel != channel)
                {
                    Write("*CLS");
                    CheckForSystemError();
                    Moto.Log.Debug(TAG, "TestSet->IRfSignalGeneratorSetChannel->Channel: " + Channel);
                    Write("CALL:CHAN " + Channel);
                    ReadOPC();
                    CheckForSystemError();
                }
            }
        }

        /// <summary>
        /// sets the expected power for the signal analyzer in dB (done in CDMA before each power command is issued to nail down the
        /// blanking period - only used by TDMA...)
        /// </summary>        
        public override void IRfSignalAnalyzerSetExpectedPower(double dblPower)
        {
            CheckInit();

            // ExpectedPower is cached before the write, and AdjustExpectedPower steps from this
            // value when no usable power reading exists.
            ExpectedPower = dblPower;
            Write("RFAN:MAN:POW " + dblPower);
            ReadOPC();
        }

        /// <summary>
        /// initiates taking the WCD measurements
        /// </summary>        
        public override void IRfSignalAnalyzerInitMeasurements(bool WCP, bool WWQ, bool WACL)
        {
            CheckInit();

            // Each selected measurement appends its name and a ';', so WCP and WACL give
            // INIT:WCP;WACL; and no selection sends a bare INIT:.
            string send = "INIT:";

            if (WCP == true)
            {
                send += "WCP;";
            }
            if (WWQ == true)
            {
                send += "WWQ;";
            }
            if (WACL == true)
            {
                send += "WACL;";
            }

            Write(send);

            ReadOPC();
        }
        #endregion IRfSignalAnalyzer

        #region helper functions
        /// <summary>
        /// Builds the full-rate command and, for RC1 to RC5, appends the radio configuration, so
        /// RC4 gives CALL:TRAF:DRAT FULL;:CALL:RCON F4R3; any other value, an empty string
        /// included, yields only the data rate command.
        /// </summary>
        protected string GetCdmaRadioConfigurationCommand(string radioConfiguration)
        {
            string strCmd = string.Empty;
            string rc = string.Empty;
            //set full rate
            strCmd = "CALL:TRAF:DRAT FULL";

            if (radioConfiguration == "RC1")
            {
                rc = @"F1R1";
            }
            else if (radioConfiguration == "RC2")
            {
                rc = @"F2R2";
            }
            else if (radioConfiguration == "RC3")
            {
                rc = @"F3R3";
            }
            else if (radioConfiguration == "RC4")
            {
                rc = @"F4R3";
            }
            else if (radioConfiguration == "RC5")
            {
                rc = @"F5R4";
            }
            if (false == string.IsNullOrEmpty(rc))
            {
                strCmd = strCmd + @";:CALL:RCON " + rc;
            }
            return strCmd;
        }
        #endregion helper function

        #region Rf Cdma interface
        public override List<CdmaSignalQualityResultsStruct> MeasureCdmaSignalQuality(string strMeasureAction, int measureFlags, int numberOfReadings)
        {
            // Unknown action strings fall back to Fetch instead of throwing; the list is then
            // built as on the WCDMA path, and only Fetch and Read return a non-null list.
            MeasureAction action = MeasureAction.Fetch;

            // store in int
            if (strMeasureAction.Equals("Fetch"))
            {
                action = MeasureAction.Fetch;
            }
            else if (strMeasureAction.Equals("Initiate"))
            {
                action = MeasureAction.Initiate;
            }
            else if (strMeasureAction.Equals("Read"))
            {
                action = MeasureAction.Read;
            }
            else if (strMeasureAction.Equals("Setup"))
            {
                action = MeasureAction.Setup;
            }

            List<CdmaSignalQualityResultsStruct> returnValue = null;
            CdmaSignalQualityResultsStruct cdmaSignalQuality = new CdmaSignalQualityResultsStruct();

            if (action == MeasureAction.Initiate || action == MeasureAction.Setup || action == MeasureAction.Read)
            {
                // single shot as described by NEXT's definition
                cdmaSignalQuality = MeasureCdmaSignalQuality(action.ToString(), measureFlags);
            }

            if (action == MeasureAction.Fetch || action == MeasureAction.Read)
            {
                // repeated data retrieval from instrument
                returnValue = new List<CdmaSignalQualityResultsStruct>(numberOfReadings);

                cdmaSignalQuality = MeasureCdmaSignalQuality(action.ToString(), measureFlags);
                returnValue.Add(cdmaSignalQuality);

                for (int iii = 1; iii < numberOfReadings; iii++)
                {
                    cdmaSignalQuality = MeasureCdmaSignalQuality(MeasureAction.Read.ToString(), measureFlags);
                    returnValue.Add(cdmaSignalQuality);
                }
            }

            return returnValue;
        }

        public override CdmaSignalQualityResultsStruct MeasureCdmaSignalQuality(string strMeasureAction, int measureFlags)
        {
            MeasureAction action = MeasureAction.Fetch;

            if (strMeasureAction.Equals("Fetch"))
            {
                action = MeasureAction.Fetch;
            }
            else if (strMeasureAction.Equals("Initiate"))
            {
                action = MeasureAction.Initiate;
            }
            else if (strMeasureAction.Equals("Read"))
            {
                action = MeasureAction.Read;
            }
            else if (strMeasureAction.Equals("Setup"))
            {
                action = MeasureAction.Setup;
            }

            CdmaSignalQualityResultsStruct cdmaSignalQuality = new CdmaSignalQualityResultsStruct();

            string command = "INIT:";

            int numberOfCommands = 0;
            string respondData = "";
            string respond = "";
            int integrity = 0;
            TestSetErrorCode errorCode = TestSetErrorCode.NoError;
            bool fetchSuccess = false;
            int tryTime = 0;
            int failTryTime = 7;    //AN OBSCURE number
            double measuredPower = double.NaN;

            // Flag bits choose what to measure: bit 1 adds CPOW, bits 2, 4 or 8 add WQU, bit 32
            // adds CTXS; flags 33 give INIT:CPOW;CTXS; and numberOfCommands 3 once NONE is
            // counted.
            if ((measureFlags & 1) == 1)
            {
                command += "CPOW;";
                ++numberOfCommands;
            }

            if ((measureFlags & 2) == 2 ||
                 (measureFlags & 4) == 4 ||
                 (measureFlags & 8) == 8)
            {
                command += "WQU;";
                ++numberOfCommands;
            }

            if ((measureFlags & 32) == 32)
            {
                command += "CTXS;";
                ++numberOfCommands;
            }

            ++numberOfCommands; //for none

            // start of integrity loop for TIE-98352
            while (fetchSuccess == false)
            {
                if (action == MeasureAction.Initiate || action == MeasureAction.Setup || action == MeasureAction.Read)
                {
                    errorCode = TestSetErrorCode.NoError;
                    // The initiate is sent as its own message followed by a separate *OPC? wait,
                    // rather than combined into one query as on the WCDMA path.
                    Write(command);
                    ReadOPC();
                }
                if (action == MeasureAction.Fetch || action == MeasureAction.Read)
                {
                    string readResult = string.Empty;
                    Stopwatch integrityTime = new Stopwatch();

                    // The NONE count is dropped, so tryCounts is the number of results to fetch,
                    // for example 2 for CPOW plus CTXS.
                    int tryCounts = numberOfCommands - 1;
                    int tryCount = 0;

                    integrityTime.Start();

                    while (tryCount < tryCounts && integrityTime.ElapsedMilliseconds < 15000 && errorCode == TestSetErrorCode.NoError)
                    {
                        // Each INIT:DONE? names a finished measurement or NONE; there is no pause
                        // between polls here, so the loop queries continuously until all results
                        // are fetched, an integrity error appears or 15 s pass.
                        readResult = Read("INIT:DONE?");

                        if (readResult == "CPOW\n")
                        {
                            respondData = Read("FETC:CPOW?");
                            ++tryCount;
                            integrity = (int)ParseValueFromList(respondData, 0);
                            errorCode = CheckSignalIntegrity(integrity, false, out respond);

                            // On success the second value becomes CarrierChannelPower; on an
                            // integrity error it is kept in measuredPower so AdjustExpectedPower
                            // can jump straight to the measured level.
                            if (errorCode == TestSetErrorCode.NoError)
                                cdmaSignalQuality.CarrierChannelPower = ParseValueFromList(respondData, 1);
                            else
                                measuredPower = ParseValueFromList(respondData, 1);
                        }
                        else if (readResult == "WQU\n")
                        {
                            respondData = Read("FETC:WQU?");
                            ++tryCount;
                            integrity = (int)ParseValueFromList(respondData, 0);
                            errorCode = CheckSignalIntegrity(integrity, false, out respond);

                            if (errorCode == TestSetErrorCode.NoError)
                            {
                                cdmaSignalQuality.WaveformQuality = ParseValueFromList(respondData, 1);
                                // WaveformQuality is scaled by 100 and TimeError by 1,000,000, so
                                // raw values 0.998 and 0.0000012 become 99.8 and 1.2.
                                cdmaSignalQuality.WaveformQuality *= 100;
                                cdmaSignalQuality.FrequencyErrorInHz = ParseValueFromList(respondData, 2);
                                cdmaSignalQuality.TimeError = ParseValueFromList(respondData, 3);
                                cdmaSignalQuality.TimeError *= 1000000;
                            }
                        }
                        else if (readResult == "CTXS\n")
                        {
                            respondData = Read("FETC:CTXS?");
                            ++tryCount;
                            integrity = (int)ParseValueFromList(respondData, 0);
                            errorCode = CheckSignalIntegrity(integrity, false, out respond);

                            if (errorCode == TestSetErrorCode.NoError)
                            {
                                cdmaSignalQuality.SplatterLowSide = ParseValueFromList(respondData, 2);
                                cdmaSignalQuality.SplatterHighSide = ParseValueFromList(respondData, 3);
                            }
                        }
                        else if (readResult.Contains("NONE") == true && tryCount < tryCounts)
                        {
                            // NONE while results are still expected means nothing was initiated,
                            // so the pass fails at once with a TestSetException instead of waiting
                            // for the timeout.
                            throw new TestSetException(TestSetErrorCode.MeasureCdmaSignalQualityFailed, "CDMA signal quality measurement failed because measurement response from fetch command indicates no measurement ran.", TraceEventType.Error);
                        }
                    }
                }
                //start of over-load case
                if (((errorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven) ||
                        (errorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven))
                        && tryTime <= failTryTime) //overload
                {
                    // Overdrive and underdrive retries adjust the expected power as on the WCDMA
                    // path; measuredPower is set only by a failed CPOW fetch, so WQU and CTXS
                    // failures use the fixed 10 dB step.
                    AdjustExpectedPower(errorCode, measuredPower, tryTime, failTryTime);
                    ++tryTime;
                    action = MeasureAction.Read;
                }
                //start of noisy signal case
                else if (errorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalTooNoisy && tryTime <= failTryTime)
                {
                    // A too-noisy result is retried as a fresh Read without changing the expected
                    // power, and it shares tryTime with the power retries, so all kinds of retry
                    // together stop after counts 0 to 7.
                    ++tryTime;
                    action = MeasureAction.Read;
                }
                else
                {
                    fetchSuccess = true;
                }

            } // end of while (fetchSuccess == false)

            // Throws a TestSetException when the last integrity code is still bad after the
            // retries; with a good code the filled struct is returned.
            CheckSignalIntegrity(integrity, true, out respond);

            return cdmaSignalQuality;
        }

        /// <summary>
        /// Maps the instrument's integrity code to a TestSetErrorCode and a message; any code not
        /// listed, 0 included, counts as no error. The measurement loops call it with
        /// throwExceptionOnFail false to decide on retries, then once with true to turn a remaining
        /// error into a TestSetException.
        /// </summary>
        private TestSetErrorCode CheckSignalIntegrity(int integrity, bool throwExceptionOnFail, out string errorMessage)
        {
            TestSetErrorCode errorCode = TestSetErrorCode.NoError;
            errorMessage = string.Empty;
            if (integrity == 1)
            {
                errorMessage = "Measurement signal integrity error: No Result Available which indicates that there is no measurement result and returns NAN (not a number).";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorNoResultsAvailable;
            }
            else if (integrity == 2)
            {
                errorMessage = "Measurement signal integrity error: Measurement has timed out.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorMeasurementHasTimedOut;
            }
            else if (integrity == 3)
            {
                errorMessage = "Measurement signal integrity error: Hardware not installed which indicates that a piece of hardware is not installed in the test set, or the hardware has failed in a way which leads the instrument controller to believe it isn't installed.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorHardwareNotInstalledForMeasurement;
            }
            else if (integrity == 4)
            {
                errorMessage = "Measurement signal integrity error: Hardware error which indicates that a hardware failure has occurred. These include failures such as a phase lock loop out-of-lock, defective DSP samplers, or power detectors that can not be calibrated";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorHardwareError;
            }
            else if (integrity == 5)
            {
                errorMessage = "Measurement signal integrity error: Signal is over-driven.  Expected power is set to ";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven;
            }
            else if (integrity == 6)
            {
                errorMessage = "Measurement signal integrity error: Signal is under-driven.  Expected power is set to ";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven;
            }
            else if (integrity == 7)
            {
                errorMessage = "Measurement signal integrity error: Burst short which indicates that the burst duration is too short, or part of the burst was not sampled due to improper triggering.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorBurstShort;
            }
            else if (integrity == 10)
            {
                errorMessage = "Measurement signal integrity error: No measurement results available because signal is too noisy.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorSignalTooNoisy;
            }
            else if (integrity == 11)
            {
                errorMessage = "Measurement signal integrity error: No measurement results available, because test set could not synchronize to the RF input signal.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorSyncError;
            }
            else if (integrity == 17)
            {
                errorMessage = "Measurement signal integrity error: can not correlate which indicates that the test sets internally generated reference signal does not correlate with the received signal.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorCannotCorrelateWithReceivedSignal;
            }
            else if (integrity == 18)
            {
                errorMessage = "Measurement signal integrity error: No measurement results available because signal frequency is out of range.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorFrequencyOutOfRange;
            }
            else if (integrity == 19)
            {
                errorMessage = "Measurement signal integrity error: the measurement calibration is in error due to large change in temperature.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorCalibrationErrorDueToTemperature;
            }
            else if (integrity == 24)
            {
                errorMessage = "Measurement signal integrity error: Calibration error due to generic calibration error.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorCalibrationError;
            }
            else if (integrity == 25)
            {
                errorMessage = "Measurement signal integrity error: No measurement results available because signal burst not found.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorBurstNotFound;
            }
            else if (integrity == 28)
            {
                errorMessage = "Measurement signal integrity error: questionable uplink data which indicates that a condition exists on the uplink or reverse channel that has caused the measurement results to be in question.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorQuestionableUplinkData;
            }
            else if (integrity == 30)
            {
                errorMessage = "Measurement signal integrity error: No measurement results available. The measurement could not be started because no trigger event was detected.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorTriggerTimeout;
            }
            else if (integrity == 32)
            {
                errorMessage = "Measurement signal integrity error: measurement is not licensed.";
                errorCode = TestSetErrorCode.MeasurementIntegrityErrorMeasurementIsNotLicensed;
            }

            if (errorCode == TestSetErrorCode.NoError)
            {
                errorMessage = "Measurement signal integrity is good";
            }

            // Every call logs the raw code, good ones included, before deciding whether to throw.
            Moto.Log.Debug("TEST_SET", "Measurement Integrity:" + integrity);
            if (throwExceptionOnFail && errorCode != TestSetErrorCode.NoError)
            {
                Moto.Log.Debug("Measurement Integrity", "integrity:" + integrity + ",errorMessage:" + errorMessage + ",errorCode:" + errorCode);
                throw new TestSetException(errorCode, errorMessage, TraceEventType.Error);
            }

            return errorCode;
        }

        /// <summary>
        /// Chooses the next expected power for a retry of an over- or under-driven measurement and
        /// writes it through IRfSignalAnalyzerSetExpectedPower, which also stores it in
        /// ExpectedPower so the following retry builds on it. Any other integrity code leaves the
        /// instrument untouched. Being virtual, a derived test set can replace this policy;
        /// measurementCount drives the first-attempt check and maxRetriesAllowed only feeds the log
        /// text.
        /// </summary>
        protected virtual void AdjustExpectedPower(TestSetErrorCode integrityError, double powerReading, int measurementCount, int maxRetriesAllowed)
        {
            // This start value is never sent, since both branches assign a real value before
            // writing and any other code returns without a write.
            double adjustedExpectedPower = double.MinValue;

            if (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven)
            {
                // TIE-98352
                if (measurementCount <= 1 && Double.IsNaN(powerReading) == false)
                {
                    // if not NaN and this is the first attempt, set this to the power reading from 
                    // the first measurement
                    adjustedExpectedPower = powerReading;
                }
                else
                {
                    // With no reading, or from the third attempt on, the step is added to the
                    // current ExpectedPower, so 10 dBm becomes 20 dBm, and repeated overdrive
                    // keeps rising by 10 dB per retry.
                    adjustedExpectedPower = ExpectedPower + EXPECTED_POWER_ADJUSTMENT;
                }

                Moto.Log.Debug("Expected Power Adjust", "Measure error: Integrity value indicates signal is over range." +
                    "  Expected power will be adjusted from " + ExpectedPower + "dBm to " + adjustedExpectedPower +
                    "dBm and a re-measure will be done; measurement count = " + (measurementCount + 1) +
                    ", max tries = " + (maxRetriesAllowed + 1));

                IRfSignalAnalyzerSetExpectedPower(adjustedExpectedPower);
            }
            else if (integrityError == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven)
            {
                // Underdrive uses the reading only on the very first retry (count 0), while
                // overdrive also accepts it on count 1; later retries subtract 10 dB, so -20 dBm
                // becomes -30 dBm.
                if (measurementCount == 0 && Double.IsNaN(powerReading) == false)
                {
                    // if not NaN and this is the first attempt, set this to the power reading from 
                    // the first measurement
                    adjustedExpectedPower = powerReading;
                }
                else
                {
                    adjustedExpectedPower = ExpectedPower - EXPECTED_POWER_ADJUSTMENT;
                }

                Moto.Log.Debug("Expected Power Adjust", "Measure error: Integrity value indicates signal is under range." +
                    "  Expected power will be adjusted from " + ExpectedPower + "dBm to " + adjustedExpectedPower +
                    "dBm and a re-measure will be done; measurement count = " + (measurementCount + 1) +
                    ", max tries = " + (maxRetriesAllowed + 1));

                IRfSignalAnalyzerSetExpectedPower(adjustedExpectedPower);
            }
        }
        #endregion
        /// <summary>
        /// used to setup the signal analyzer
        /// </summary>        
        public override void IRfSignalGeneratorSetSignalType(String strSignalType)
        {
            // Generator and analyzer share the instrument, so the signal type is set through the
            // analyzer method and its technology cache.
            IRfSignalAnalyzerSetSignalType(strSignalType);
        }
        public override void IRfSignalGeneratorSetBand(string rfBand)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", String.Format("Start IRfSignalGenerator.SetBand with rfBand = {0}", rfBand), TraceEventType.Information);

            // GPS and LBAND read their correction frequency and gain from the cal table for
            // strModel; every other band goes through the string overload, which passes zero
            // factors.
            if (rfBand.Equals("GPS") || rfBand.Equals("LBAND"))
            {
                double sfr = Double.NaN;
                double sga = Double.NaN;
                rfCalTable.GetGPSCalFactor(strModel, ref sfr, ref sga);
                IRfSignalGeneratorSetBandDbl(rfBand, sfr, sga);
            }
            else
            {
                IRfSignalGeneratorSetBand(rfBand, "", "");
            }

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", String.Format("End IRfSignalGenerator.SetBand"), TraceEventType.Information);
        }
        public override void IRfSignalGeneratorSetBandAndCalFactor(string rfBand, string channel, ZendaZa.RfDirection rfDirection, double factor)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", String.Format("Start IRfSignalGeneratorSetBandAndCalFactor with passed in rfBand = {0}, channel {1}, rfDirection {2}", rfBand, channel, rfDirection), TraceEventType.Information);

            // The channel string must parse as an integer, and the direction is carried between
            // the two RfDirection enums by member name; the frequency and factor are then written
            // as text by SetCalFactorTo8960.
            ToRfBand(rfBand);
            string unit = string.Empty;
            // The conversion uses rfSigAnlzStateSignalType as its technology, whereas the channel
            // setters use the technology field.
            double freq = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(rfSigAnlzStateSignalType.ToString(), rfBand,
                                                                            Convert.ToInt32(channel), (RfDirection)(Enum.Parse(typeof(RfDirection), rfDirection.ToString())), out unit);
            SetCalFactorTo8960(rfBand, freq.ToString(), factor.ToString());
            // rfSigGenStateBand is always updated, while SetCalFactorTo8960 updates band only when
            // the band changed.
            rfSigGenStateBand = rfBand;

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", String.Format("End IRfSignalGeneratorSetBandAndCalFactor"), TraceEventType.Information);
        }


        /// <summary>
        /// sets the signal generator to the passed in band and cal factor
        /// </summary>
        /// <param name="strBand"></param>
        /// <param name="SFR"></param>
        /// <param name="SGA"></param>
        private void SetCalFactorTo8960(string strBand, string SFR, string SGA)
        {
            Moto.Log.Debug(TAG, string.Format("SigCalFactorTo8960 for {0}, SFR {1}, SGA {2}", strBand, SFR, SGA));

            CheckInit();

            // The whole method is skipped when the band matches the cached one, so a new cal
            // factor for an unchanged band is not written through this path.
            if (strBand != band)
            {
                if (strBand.Equals("WCDMA_2100") || strBand.Equals("WCDMA_850") || strBand.Equals("WCDMA_900")
                    || strBand.Equals("WCDMA_1900"))
                {
                    // Each branch clears and disables correction, clears status and reads errors,
                    // then loads the new frequency and gain; the CDMA branches also select the
                    // call band before loading them.
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    Write("SYST:CORR:SFR " + SFR);
                    ReadOPC();
                    Write("SYST:CORR:SGA " + SGA);
                    ReadOPC();
                    band = strBand;
                }
                else if (strBand.Equals("CDMA_800"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    Write("CALL:BAND USC");
                    ReadOPC();
                    Write("SYST:CORR:SFR " + SFR);
                    ReadOPC();
                    Write("SYST:CORR:SGA " + SGA);
                    ReadOPC();
                    band = strBand;
                }
                else if (strBand.Equals("CDMA_1900"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    Write("CALL:BAND USPC");
                    ReadOPC();
                    Write("SYST:CORR:SFR " + SFR);
                    ReadOPC();
                    Write("SYST:CORR:SGA " + SGA);
                    ReadOPC();
                    band = strBand;
                }
                else if (strBand.Equals("LBAND"))
                {
                    Write("SYST:CORR:SFR");
                    Write("SYST:CORR:SGA");
                    Write("SYST:CORR:STAT OFF");
                    ReadOPC();
                    Write("*CLS");
                    CheckForSystemError();
                    Write("SYST:CORR:POIN?");
                    Write("SYST:CORR:SFR " + SFR);
                    ReadOPC();
                    Write("SYST:CORR:SGA " + SGA);
                    ReadOPC();
                    band = strBand;
                }
                else
                {
                    throw (new Exception("Unknown band!"));
                }
            }
        }

        public override void IRfSignalGeneratorSetAmplitudeOutputPower(double amplitude)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", "", String.Format("Start IRfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower with amplitude = {0} dBm", amplitude), TraceEventType.Information);

            // The RF output is switched on before the level is set, so this always leaves the
            // generator transmitting at the new amplitude.
            IRfSignalGeneratorSetRFOutputOn();
            this.SignalGeneratorSetAmplitudeOutputPower(amplitude);

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", "", String.Format("End IRfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower"), TraceEventType.Information);
        }

        public override String IRfSignalGeneratorGetPrimaryRfPath()
        {
            return rfSigGenStatePrimaryRfPath;
        }

        public override RxRfPort IRfSignalGeneratorGetPrimaryRfPort()
        {
            return rfSigGenStatePrimaryRfPort;
        }

        #region IPowerMeter
        #region helper function
        public override void PowerMeterSetSignalType(string strSignalType)
        {
            this.IRfSignalAnalyzerSetSignalType(strSignalType);
        }
        #endregion helper function
        /// <summary>
        /// Sets the power meter's (signal analyzer's) Band.  This functions as the base for power meter functions.  "Reset cal factors" 
        /// passes in this value to the power meter for setting the frequency and unit.  Also, set band passes in the cal factor.  Overloads
        /// are available similar to NEXT's interface.
        /// </summary>
        public void PowerMeterSetBandAndCalFactor(string rfBand, string channel, ZendaZa.RfDirection rfDirection, double calFactorForCurrentChannel)
        {
            // The channel is converted to a frequency and written with the cal factor through
            // IRfSignalAnalyzerSetBand, so the correction point is rewritten on every call; the
            // technology comes from rfSigAnlzStateSignalType.
            testapplication.Testapplication.Logger.LogMessage("MethodStart", String.Format("Start PowerMeterSetBandAndCalFactor with rfBand = {0}", rfBand), TraceEventType.Information);

            ToRfBand(rfBand);
            string unit = string.Empty;
            double freq = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(rfSigAnlzStateSignalType.ToString(), rfBand,
                                                                            Convert.ToInt32(channel), (RfDirection)(Enum.Parse(typeof(RfDirection), rfDirection.ToString())), out unit);
            IRfSignalAnalyzerSetBand(rfBand, freq.ToString(), calFactorForCurrentChannel.ToString());

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", String.Format("End IRfSignalAnalyzerSetBand"), TraceEventType.Information);
        }

        public void PowerMeterSetBandAndCalFactor(string technology, string rfBand, string channel, ZendaZa.RfDirection rfDirection, double calFactorForCurrentChannel)
        {
            testapplication.Testapplication.Logger.LogMessage("MethodStart", String.Format("Start PowerMeterSetBandAndCalFactor with rfBand = {0}", rfBand), TraceEventType.Information);

            // Same as the overload above, except that the caller supplies the technology for the
            // channel conversion instead of the analyzer's current signal type.
            ToRfBand(rfBand);
            string unit = string.Empty;
            double freq = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(technology, rfBand,
                                                                            Convert.ToInt32(channel), (RfDirection)(Enum.Parse(typeof(RfDirection), rfDirection.ToString())), out unit);
            IRfSignalAnalyzerSetBand(rfBand, freq.ToString(), calFactorForCurrentChannel.ToString());

            testapplication.Testapplication.Logger.LogMessage("MethodEnd", String.Format("End IRfSignalAnalyzerSetBand"), TraceEventType.Information);
        }


        public override void PowerMeterSetExpectedPower(double power)
        {
            this.IRfSignalAnalyzerSetExpectedPower(power);
        }

        public override void PowerMeterSetFrequency(double freq)
        {
            // Delegates to the generator frequency setter, so the power meter frequency is set
            // with CALL:RFG:FREQ and no cache changes.
            this.IRfSignalGeneratorSetFrequency(freq);
        }

        public override double PowerMeterMeasureChannelPower()
        {
            double dblPower = 0;
            try
            {
                // Any exception is logged and replaced by double.MinValue, so callers must test
                // for that value rather than catch an exception.
                dblPower = measureChannelPower();
            }
            catch (System.Exception e)
            {
                Moto.Log.Error(TAG, "MeasureChannelPower error:" + e.Message + "\r\n" + e.StackTrace);
                dblPower = double.MinValue;
            }
            return dblPower;
        }

        public override double PowerMeterReadPower()
        {
            // Same result as PowerMeterMeasureChannelPower, including double.MinValue on failure.
            return PowerMeterMeasureChannelPower();
        }


        public override void releasePM()
        {
            // Nothing to do
        }

        public override void ClosePM()
        {
            // Nothing to do
        }

        private double measureChannelPower()
        {
            throw new Exception("Under Construction...");
        }
        #endregion

        public void PowerMeterSetMeasurementCoordination(string measurementCoordination)
        {
            throw new Exception("Under Construction...");
        }

        public void PowerMeterSetModulation(string strModulation)
        {
            IRfSignalAnalyzerSetModulation(strModulation);
        }

        public void PowerMeterClearRfCorrections(string rfPath, string rfDirection)
        {
            throw new Exception("Under Construction...");
        }

        public void PowerMeterSetSignalBurstingState(string burstingState)
        {
            throw new Exception("Under Construction...");
        }


        public bool IsEquipmentAvailable()
        {
            string rxData = String.Empty;
            try
            {
                // Read is used rather than Query, so a link failure throws and is reported here as
                // false instead of arriving as an empty reply.
                rxData = this.Read("*IDN?");
                Moto.Log.Debug(TAG, "*IDN?: " + rxData);
            }
            catch (Exception e)
            {
                Moto.Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                return false;
            }

            // A reply shorter than five characters, including an empty reply, counts as no
            // instrument.
            if (rxData.Length < 5)
            {
                Moto.Log.Warning(TAG, "No test set identified, please kindly check the connection.");
                return false;
            }
            else
            {
                Moto.Log.Warning(TAG, "Test set available:" + rxData);
                return true;
            }
        }
    }
}
