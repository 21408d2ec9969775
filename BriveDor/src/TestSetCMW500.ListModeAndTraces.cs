/*
 * Builds and runs power and signal-quality measurements on the test set using comma-separated SCPI
 * strings sent through Write, Query and WriteWithOpcVerify. It creates the multi-evaluation
 * result-enable string for each signal type and writes power-vs-time trace data to CSV. It
 * measures channel power and CW frequency error through general-purpose measurements, with an FFT
 * peak search that widens its span and adjusts expected power between retries.
 * ListMeasurementInitiate replaces ListMeasurementManager, configures paths, bands and the
 * generator, writes the list setup and starts the sweep and its timer. ListMeasurementFetch must
 * come after it: it waits on that timer, parses one result per step and always turns list mode
 * off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using ZendaZa_WCDMA;
using testapplication;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.NexTestEquipment;
using ZendaZa;



namespace BriveDor
{
    public partial class TestSetCMW500:TestSet, ZendaZa.IPowerMeter, ZendaZa.IRfSignalGenerator, ZendaZa.IRfSignalAnalyzer
    {
        /// <summary>
        /// Generate command string to setup measurements on R&S CMW for a given signal type and measurement states
        /// </summary>
        private string BuildConfigureMultiEvaluationMeasureStatesCommand(int measureFlags, MeasurementStateControl measurementStateControl)
        {
            // Each branch replaces this with a SCPI header and then appends ON/OFF tokens in a
            // fixed order. A token's place in the list decides which result it enables, so adding
            // or removing an append shifts every later slot.
            string command = string.Empty;

            // LTE list: slot 1 follows bit 1, slots 2-6 are OFF, slot 7 follows bit 64, slot 8
            // depends on duplex mode, slot 9 is OFF, slot 10 follows bit 32, slot 11 is OFF, slot
            // 12 depends on duplex mode, and slots 13-14 are OFF. That gives 14 tokens for LTE_TDD
            // and LTE_FDD. Any other LTE-type signal skips both duplex-dependent slots and gets
            // 12.
            if (DoesSignalTypeHaveLte(this.rfSigAnlzStateSignalType))
            {
                command = "CONF:LTE:MEAS:MEV:RES ";

                // Turn on  100%	Average EVM	AvEVM
                if ((measureFlags & 1) == 1)
                {
                    command += "ON";
                }
                else
                {
                    command += "OFF";
                }

                command += ",OFF,OFF,OFF,OFF,OFF";

                // Turn on max EVM EMaxEVM
                if ((measureFlags & 64) == 64)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                if (this.rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                {
                    if (((measureFlags & 4) == 4
                        || (measureFlags & 16) == 16
                        || (measureFlags & 8) == 8)
                        && (measureFlags != 8))
                    {
                        command += ",ON";
                    }
                    else
                        command += ",OFF";
                }
                else if (this.rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                {
                    if ((measureFlags & 4) == 4
                        || (measureFlags & 16) == 16
                        || (measureFlags & 8) == 8)
                    {
                        command += ",ON";
                    }
                    else
                        command += ",OFF";
                }

                command += ",OFF";

                // Bit 32 maps to slot 10 for both LTE duplex modes.
                if ((measureFlags & 32) == 32)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                command += ",OFF";

                if (this.rfSigAnlzStateSignalType == SignalType.LTE_TDD)
                {
                    if (measureFlags == 8)
                        command += ",ON";
                    else
                        command += ",OFF";
                }
                else if (this.rfSigAnlzStateSignalType == SignalType.LTE_FDD)
                {
                    command += ",OFF";
                }

                command += ",OFF,OFF";
            }
            else if (DoesSignalTypeHaveCdma(this.rfSigAnlzStateSignalType))
            {
                // CDMA list of 12 tokens: slots 1-3 OFF, slot 4 follows bit 32, slot 5 follows bit
                // 64, slot 6 OFF, slots 7 and 8 decided below, and slots 9-12 OFF.
                command = "CONF:CDMA:MEAS:MEV:RES ";

                command += "OFF"
                        +  ",OFF"
                        +  ",OFF";

                if ((measureFlags & 32) == 32)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                if ((measureFlags & 64) == 64)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                command += ",OFF";

                // Slot 7 is ON only when the flags are exactly 1; any other combination leaves it
                // OFF.
                if (measureFlags == 1)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                // Slot 8 is ON when any of bits 1, 2, 4 or 8 is set, except for flags exactly 1,
                // which use slot 7 instead. Example: flags 1 gives slot 7 ON and slot 8 OFF; flags
                // 3 gives slot 7 OFF and slot 8 ON; flags 16 gives both OFF.
                if ((measureFlags & 1) == 1
                    || (measureFlags & 8) == 8
                    || (measureFlags & 2) == 2
                    || (measureFlags & 4) == 4)
                {
                    if (measureFlags != 1)
                    {
                        command += ",ON";
                    }
                    else
                    {
                        command += ",OFF";
                    }
                }
                else
                {
                    command += ",OFF";
                }

                command += ",OFF"
                        + ",OFF"
                        + ",OFF"
                        + ",OFF";
            }
            else if (DoesSignalTypeHaveWcdma(this.rfSigAnlzStateSignalType))
            {
                // WCDMA list of 18 tokens: slot 1 follows bits 4, 16 or 32, slot 2 is OFF, slot 3
                // follows bit 64, slot 4 follows bit 8, slots 5-11 are OFF, slot 12 follows bit 1,
                // slot 13 follows bit 2, and slots 14-18 are OFF.
                command = "CONF:WCDM:MEAS:MEV:RES ";

                if ((measureFlags & 4) == 4
                    || (measureFlags & 16) == 16
                    || (measureFlags & 32) == 32)
                {
                    command += "ON";
                }
                else
                {
                    command += "OFF";
                }

                command += ",OFF";

                if ((measureFlags & 64) == 64)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                if ((measureFlags & 8) == 8)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                // These seven OFF tokens fill slots 5 through 11. Bits 1 and 2 must land in slots
                // 12 and 13 right after them.
                command +=    ",OFF"
                        +     ",OFF"
                        +     ",OFF"
                        +     ",OFF"
                        +     ",OFF"
                        +     ",OFF"
                        +     ",OFF";

                if ((measureFlags & 1) == 1)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                if ((measureFlags & 2) == 2)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                // The final five OFF tokens close the WCDMA list at 18 entries.
                command +=    ",OFF"
                        +     ",OFF"
                        +     ",OFF"
                        +     ",OFF"
                        +     ",OFF";
            }
            else if(this.rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
            {
                // TD-SCDMA uses the RES:ALL form with 11 tokens: slots 1-6 OFF, slot 7 follows bit
                // 256, slot 8 follows bit 8, slot 9 OFF, slot 10 decided below, and slot 11 OFF.
                command = "CONF:TDSC:MEAS:MEV:RES:ALL ";

                command += "OFF,OFF,OFF,OFF,OFF,OFF";

                if ((measureFlags & 256) == 256)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                if ((measureFlags & 8) == 8)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                command += ",OFF";

                // Slot 10 turns ON for bits 1, 2, 4, 16, 32 or 64 but not for bit 8, which only
                // drives slot 8. Example: flags 8 gives slot 8 ON and slot 10 OFF; flags 9 gives
                // both ON.
                if ((measureFlags & 4) == 4 ||
                    (measureFlags & 16) == 16 ||
                    (measureFlags & 32) == 32 ||
                    (measureFlags & 1) == 1 ||
                    (measureFlags & 64) == 64 ||
                    (measureFlags & 2) == 2)
                {
                    command += ",ON";
                }
                else
                {
                    command += ",OFF";
                }

                command += ",OFF";
            }
            else if (this.rfSigAnlzStateSignalType == SignalType.WLAN)
            {
                // WLAN throws a plain Exception rather than a TestSetException, so a handler that
                // catches only TestSetException does not see it.
                throw new Exception("WLAN Should use KB036 6Ghz options to measure!");
            }
            else 
            {
                // Any signal type not matched above is rejected here, so every returned string has
                // one of the four headers.
                throw new TestSetException(TestSetErrorCode.RfSignalAnalyzerSignalTypeIsNotSupportedInTestSetEquipment,
                string.Format("Signal type '{0}' is not supported in BuildConfigureMultiEvaluationMeasureStatesCommand function.",
                              rfSigAnlzStateSignalType),
                              TraceEventType.Critical);
            }

            // The command is only built here; the caller sends it.
            return command;
        }

        /// <summary>
        /// Save power vs time trace data to file for debugging purposes
        /// </summary>
        protected void SavePowerVsTimeTraceDataToFile(SignalType signalType, string band, int channel, string traceData, bool isFirstSamplePointIntegrityValue)
        {
            // The file name is made from the signal type, band and channel inside a fixed log
            // folder. For example, LTE_FDD, band "B1", channel 300 gives "Power vs Time Trace Data
            // for LTE_FDD B1 Ch300.csv". This StreamWriter constructor overwrites an existing file
            // of that name.
            using (StreamWriter streamWriter = new StreamWriter(string.Format("{0}Power vs Time Trace Data for {1} {2} Ch{3}.csv", @"c:\prod\log\", signalType, band, channel)))
            {
                // Each comma-separated field is taken as one sample. Empty fields from a trailing
                // comma still produce a row.
                string[] powerDbmAtEachSample = traceData.Split(new Char[] { ',' });

                int sampleIndex = 0;

                // Starting at -1 skips the first field when it carries an integrity value and
                // numbers the remaining samples from 0. Example: "0,-10.5,-10.7" with true writes
                // rows "0,-10.5" and "1,-10.7". With false it writes three rows, indexed 0 to 2.
                if (isFirstSamplePointIntegrityValue)
                {
                    sampleIndex = -1;
                }                

                foreach (string powerDbm in powerDbmAtEachSample)
                {
                    if (sampleIndex >= 0)
                    {
                        streamWriter.WriteLine(string.Format("{0},{1}", sampleIndex, powerDbm));
                    }

                    sampleIndex++;
                }
            }
        }

        /// <summary>
        /// R&S chose not to deliver GPRF:MEAS:FSEN?  Most of these parameters are found in the CONF:GPRF:MEAS:FSEN command
        /// but the frequency error parameter is not present.
        /// </summary>
        private void MeasureSignalQualityWithoutMultiEvaluationMeasurementOption(SignalType signalType, MeasureAction measureAction, GeneralPurposeMeasurementStateControl measurementStateControl,
        ZendaZa_WCDMA.SignalQualityResults signalQualityResults)
        {
            // Channel power goes through MeasureChannelPower with a count of 1, and only the first
            // entry is used. That entry is cast to the TestSet namespace SignalQualityResults
            // type, which differs from this method's parameter type. A null or empty list leaves
            // CarrierChannelPower unchanged.
            if (measurementStateControl.DoChannelPower)
            {
                List<object> channelPower = MeasureChannelPower(measureAction, 1, true);

                if ((null != channelPower) && (0 < channelPower.Count))
                {
                    signalQualityResults.CarrierChannelPower = ((Pritatro.NexTestEquipment.TestSet.SignalQualityResults)channelPower[0]).CarrierChannelPower;
                }
            }

            if (measurementStateControl.DoFrequencyError)
            {
                // Frequency error is measured only for Fetch or Read actions. Other actions skip
                // it without error and continue to the modulation check below.
                if ((MeasureAction.Fetch == measureAction) || (MeasureAction.Read == measureAction))
                {
                    if (Modulation.CW == this.rfSigAnlzStateModulation)
                    {
                        double peakSearchFrequencyErrorInHz = double.NaN;
                        double peakSearchPowerResultsInDbm = double.NaN; // not used
                        SignalPeakSearch(out peakSearchFrequencyErrorInHz, out peakSearchPowerResultsInDbm);

                        signalQualityResults.FrequencyErrorInHz = peakSearchFrequencyErrorInHz; 
                        // The PPM value is the Hz error divided by the analyzer's stored
                        // frequency, so its scale follows the unit that field holds.
                        signalQualityResults.FrequencyErrorInPpm = peakSearchFrequencyErrorInHz / this.rfSigAnlzStateFrequency;
                        // Returning here skips the modulation check below. A CW Fetch or Read that
                        // also requests modulation results therefore returns without throwing.
                        return;
                    }
                    else
                    {
                        throw new TestSetException(TestSetErrorCode.RfSignalAnalyzerSignalTypeIsNotSupportedInTestSetEquipment,
                            string.Format("Measure {0} Signal Quality Error:  Trying to measure frequency error of a {0} modulated signal which requires the {0} multi-evaluation measurement option license, but this license is not available on this R&S CMW.  Please check that this test set has the correct {0} multi-evaluation measurement software option license activated.  Also check that the test set has valid firmware version and hardware installed.", signalType),
                            TraceEventType.Critical);
                    }
                }

            }

            // Any modulation request beyond frequency error alone always throws, because this path
            // has no way to measure it. The CW test only picks which message is reported.
            if(measurementStateControl.IsModulationBeingMeasured && (!measurementStateControl.IsOnlyFrequencyErrorBeingMeasuredForModulationMeasurements))
            {
                // invalid config
                if (Modulation.CW == this.rfSigAnlzStateModulation)
                {
                    throw new TestSetException(TestSetErrorCode.RfSignalAnalyzerSignalTypeIsNotSupportedInTestSetEquipment,
                        string.Format("Measure {0} Signal Quality Error:  Trying to measure a modulation parameteric that requires the signal to have modulation but the signal modulation is set to CW (no modulation).", signalType),
                        TraceEventType.Critical);
                }
                else
                {
                    throw new TestSetException(TestSetErrorCode.RfSignalAnalyzerSignalTypeIsNotSupportedInTestSetEquipment,
                        string.Format("Measure {0} Signal Quality Error:  Trying to measure a modulation parameteric that requires the {0} multi-evaluation measurement option license, but this license is not available on this R&S CMW.  Please check that this test set has the correct {0} multi-evaluation measurement software option license activated.  Also check that the test set has valid firmware version and hardware installed.", signalType),
                        TraceEventType.Critical);
                }
            }
}
        
        private void SignalPeakSearch(out double frequencyError, out double powerReading)
        {
        // Each pass overwrites this with the result of CheckSignalIntegrity. The value left after
        // the last pass decides what is thrown after the loop.
        TestSetErrorCode integrity = TestSetErrorCode.NoError;
        TestSetException integrityTestSetException = null;

        // Spans are in MHz, in ascending order. Starting at index 3 means the first pass uses 10
        // MHz, and retries can widen to 20 and then 40 MHz but never go below 10.
        double[] freqSpanMhzOptions = { 1.25, 2.5, 5, 10, 20, 40 };

        int freqSpanMhzOptionsIndex = 3;

        // The list of expected powers tried is emptied so this search begins with no history
        // before AdjustExpectedPower is used.
        rfSigAnlzStateExpectedPowersTried.Clear();

        // The FFT analyzer is configured in one batched write confirmed by OPC. The settings are
        // statistic count 1, timeout 5, the starting span, FFT length 2048, a peak detector, and a
        // free-run trigger so acquisition does not wait for a trigger event.
        CommandStack cmd = new CommandStack();
        cmd.Add("CONF:GPRF:MEAS:FFTS:SCO 1");
        cmd.Add("CONF:GPRF:MEAS:FFTS:TOUT 5");
        cmd.Add(string.Format("CONF:GPRF:MEAS:FFTS:FSP {0}MHz", freqSpanMhzOptions[freqSpanMhzOptionsIndex]));
        cmd.Add("CONF:GPRF:MEAS:FFTS:FFTL 2048");
        cmd.Add("CONF:GPRF:MEAS:FFTS:DET PEAK");
        cmd.Add("TRIG:GPRF:MEAS:FFTS:SOUR \"Free Run\"");

        WriteWithOpcVerify(cmd.ToString(), (int)TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);

            // The loop runs while a retry is requested and attemptCount is at most 10. Attempt 10
            // can still request a retry, so there are at most 11 passes.
            int attemptCount = 0;
            int maxAttemptCount = 10;
            bool needsRetry = false;

            do
            {
                attemptCount++;

                // Outputs are reset each pass, so a failed parse leaves NaN instead of the
                // previous pass's values.
                frequencyError = double.NaN;
                powerReading = double.NaN;  // not used
                needsRetry = false;

                WriteWithOpcVerify("INIT:GPRF:MEAS:FFTS", (int)TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);
                // Each pass starts a fresh FFT measurement and then fetches the averaged peak. The
                // reply is expected to be return code, frequency offset and peak power.
                string[] queryAsStringArray = Query("FETC:GPRF:MEAS:FFTS:PEAK:AVER?", (int)TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue).Split(',');

                // Fewer than three fields cannot hold those three values, so the search stops with
                // an exception instead of retrying.
                if (queryAsStringArray.Length > 2)
                {
                    int returnCode = Convert.ToInt32(queryAsStringArray[0]);

                    // Values are parsed only when the return code reports a valid measurement. A
                    // conversion failure is swallowed and leaves NaN, and CheckSignalIntegrity
                    // still runs with that NaN power.
                    if (returnCode == (int)SpectralResult.MeasurementValid)
                    {
                        try
                        {
                            frequencyError = Convert.ToDouble(queryAsStringArray[1], CultureInfo.InvariantCulture);
                            powerReading = Convert.ToDouble(queryAsStringArray[2], CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                        }
                    }

                    integrity = CheckSignalIntegrity(returnCode, powerReading, this.rfSigAnlzStateExpectedPower, false, out integrityTestSetException);
                }
                else
                {
                    throw new TestSetException(TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue,
                                              "Measure frequency error using FFT spectrum analyzer failed due to invalid number of results returned.",
                                              TraceEventType.Error);
                }

                // When no signal is found, the span is widened one step and the pass repeats
                // without changing expected power. Example: 10 MHz, then 20, then 40. Once at 40
                // MHz (the last index), a further no-signal result falls to the expected-power
                // branch below.
                if ((integrity == TestSetErrorCode.NoSignalDetectedWithinDefinedFrequencySpanRange) && (freqSpanMhzOptionsIndex < freqSpanMhzOptions.Length - 1))
                {
                    freqSpanMhzOptionsIndex++;

                    testapplication.Testapplication.Logger.LogMessage("MeasureFreqErr",
                                    string.Format("Cannot measure signal frequency error because no signal with high enough peak power has been detected within the defined frequency span range of {0} MHz so increasing frequency span to {1} MHz and re-measuring...",
                                    freqSpanMhzOptions[freqSpanMhzOptionsIndex - 1], freqSpanMhzOptions[freqSpanMhzOptionsIndex]),
                                    TraceEventType.Warning);

                    // Only the span is rewritten before the next pass; the other FFT settings from
                    // the batched setup stay in place.
                    WriteWithOpcVerify(string.Format("CONF:GPRF:MEAS:FFTS:FSP {0}MHz", freqSpanMhzOptions[freqSpanMhzOptionsIndex]), (int)TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);

                    needsRetry = true;  
                }
                else if ((integrity == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven) || (integrity == TestSetErrorCode.NoSignalDetectedWithinDefinedFrequencySpanRange))
                {
                    // try again with another expected power setting
                    if (attemptCount <= maxAttemptCount)
                    {
                        AdjustExpectedPower(integrity, attemptCount, maxAttemptCount);

                        needsRetry = true;
                    }
                }

            } 
            while (needsRetry && (attemptCount <= maxAttemptCount));

            // No-signal after the loop gets its own message. Any other non-NoError code rethrows
            // the exception that CheckSignalIntegrity produced. On NoError, the last pass's values
            // stay in the out parameters.
            if (integrity == TestSetErrorCode.NoSignalDetectedWithinDefinedFrequencySpanRange)
            {
                    throw new TestSetException(TestSetErrorCode.NoSignalDetectedWithinDefinedFrequencySpanRange,
                        "Cannot measure signal frequency error because no signal with high enough peak power has been detected within the max frequency span range.",
                        TraceEventType.Error);
            }
            else if (integrity != TestSetErrorCode.NoError)
            {
                throw integrityTestSetException;
            }
        }

        /// <summary>
        /// Setup list mode command for R&S CMW
        /// </summary>
        private void ListMeasurementInitiate(List<UplinkParameter> uplinkParameters, List<DownlinkParameter> downlinkParameters, List<int> stepLengths, MeasurementSetupScheme measurementScheme, MeasurementCoordinationType measurementCoordination)
        {
       
            //Reset the manager class for a new list measurement
            ListMeasurementManager = new ListMeasurementManagement();

            // record the measurement setup scheme and coordination used for this list measurement
            ListMeasurementManager.MeasurementScheme = measurementScheme;
            ListMeasurementManager.MeasurementCoordination = measurementCoordination;

            // Both stacks are filled by BuildSetupCommands once all steps have been added. Either
            // stack may come back empty, and then nothing is written for that side.
            CommandStack analyzerSetupCommands;
            CommandStack generatorSetupCommands;

            // Setup failures are caught into this variable, not allowed to propagate, so the
            // finally block can turn list mode off before the exception is rethrown.
            Exception testExceptionFromListMeasurement = null;

            // Holds the waveform of the first non-null downlink step; every later downlink step
            // must use the same waveform.
            string downlinkSignalWaveform = null;
            // Stays -1 when no step lengths are given, and that value is passed to AddStep for
            // every step.
            int commonListStepLength = -1;

            DownlinkParameter firstDownlinkParameters = null;

            // The step count comes from stepLengths first, then uplink, then downlink. If all are
            // null it stays -1 and no steps are added. Any non-null list shorter than the chosen
            // count makes the indexing below throw. Example: 5 step lengths with 4 uplink entries
            // fails at step 4.
            int testStepCount = -1;

            // count the steps for this list 
            if (null != stepLengths) 
            {
                testStepCount = stepLengths.Count;
            }
            else if (null != uplinkParameters)
            {
                testStepCount = uplinkParameters.Count;
            }
            else if (null != downlinkParameters)
            {
                testStepCount = downlinkParameters.Count;
            }

            // Note list measurements manager class will adjust the user margin used for threshold computations 
            // based on equipment range capabilities and warn if/when user margin can not be applied.

            if ((MeasurementSetupScheme.UplinkTestModeInitiateColdStart == measurementScheme) ||
                (MeasurementSetupScheme.UplinkTestModeInitiateWarmStart == measurementScheme) ||
                (MeasurementSetupScheme.UplinkTestModeParameterChange == measurementScheme) ||
                (MeasurementSetupScheme.UplinkTestModeStopGeneratorStartNewInitiate == measurementScheme))
            {
                // Pure uplink schemes use the user margin as given. All other schemes add 7 dB: a
                // margin of 3 dB becomes 10 dB.
                ListMeasurementManager.UserMargin = UserMarginForExpectedPower;
            }
            else
            {
                ListMeasurementManager.UserMargin = UserMarginForExpectedPower + 7.0;        // Mixed modulation
            }

            // clear the CommandStack used to store the GPRF Multiethod state
            if (this.rfSigAnlzStateGprfSetupScheme != null)
            {
                // The stored GPRF setup stack is emptied before a new list is built, and it is set
                // to null again once analyzer commands are written.
                this.rfSigAnlzStateGprfSetupScheme.Clear();
            }


            for (int stepIndex = 0; stepIndex < testStepCount; stepIndex++)
            {
                if (null != stepLengths)
                {
                    commonListStepLength = stepLengths[stepIndex];
                }

                UplinkParameter uplink = null;
                if (null != uplinkParameters)
                {
                    uplink = uplinkParameters[stepIndex];

                    // Only step 0 inherits the analyzer's current frequency when unset. A NaN
                    // frequency on a later step reaches AddStep unchanged. The caller's object is
                    // modified in place.
                    if ((0 == stepIndex) && (double.IsNaN(uplink.Frequency)))
                    {
                        uplink.Frequency = this.rfSigAnlzStateFrequency;
                    }
                }

                DownlinkParameter downlink = null;
                if (null != downlinkParameters)
                {
                    downlink = downlinkParameters[stepIndex];

                    if (null != downlink)
                    {
                        // A missing waveform is filled in on the caller's downlink object from the
                        // signal and the measurement scheme.
                        if (string.IsNullOrEmpty(downlink.Waveform))
                        {
                            //the downlink waveform was not set by the test script, set it's value based on the Measurement Coordination
                            downlink.Waveform = GetWaveformFromMeasurementSetupScheme(downlink.Signal, measurementScheme);
                        }

                        // The generator waveform is set once, by the first non-null downlink. "CW"
                        // selects unmodulated output with no ARB file; any other name is loaded as
                        // an ARB waveform.
                        if (null == downlinkSignalWaveform)
                        {
                            if (downlink.Waveform == "CW")
                            {
                                IRfSignalGeneratorSetWaveform(Modulation.CW, null);
                            }
                            else
                            {
                                IRfSignalGeneratorSetWaveform(Modulation.ARB, downlink.Waveform);
                            }

                            downlinkSignalWaveform = downlink.Waveform;
                        }

                        // A list sweep cannot switch waveforms, so any later step with a different
                        // name aborts before anything is written to the list sequencer.
                        if (downlink.Waveform != downlinkSignalWaveform)
                        {
                            throw new TestSetException(TestSetErrorCode.TestSetEquipmentParameterIsInvalidOrMissing,
                                                        string.Format("Cannot change waveforms in same list measurement sweep.  Initial waveform is '{0}' and new waveform is defined to be '{1}' at step #{2}.", downlinkSignalWaveform, downlink.Waveform, stepIndex),
                                                        TraceEventType.Critical);
                        }

                        // As with the uplink, only a NaN frequency on step 0 is filled in, here
                        // from the generator's current frequency. If step 0 has no downlink, the
                        // first non-null downlink keeps a NaN frequency.
                        if ((0 == stepIndex) && (double.IsNaN(downlink.Frequency)))
                        {
                            downlink.Frequency = this.rfSigGenStateFrequency;
                        }

                        // The first non-null downlink supplies the initial generator frequency and
                        // power set in the band loop below.
                        if (null == firstDownlinkParameters)
                        {
                            firstDownlinkParameters = downlink;
                        }
                    }
                }

                // AddStep is called for every index, even when both uplink and downlink are null,
                // so manager step indexes match result indexes during parsing.
                ListMeasurementManager.AddStep(commonListStepLength, uplink, downlink);
            }

            if (ListMeasurementManager.ShouldGeneratorBeTurnedOff)
            {
                IRfSignalGeneratorSetRfOutputOff();
            }

            if (ListMeasurementManager.ShouldRfCorrectionsBeLoaded)
            {
                // Equipment class wide state only supports a single rf analyzer or signal generatory state
                // so use path modification to support multiple bands used in a list measurement
                // set analyzer
                foreach (KeyValuePair<RfBand, RfLossPath> pair in ListMeasurementManager.UplinkBands)
                {
                    if (null != pair.Value)
                    {
                        // A band whose loss path is null skips the path and port settings but
                        // still has its signal type and band applied. Enum.Parse throws if the
                        // stored port text is not a TxRfPort name.
                        IRfSignalAnalyzerSetPrimaryRfPath(pair.Value.TxRfPath);

                        TxRfPort txRfPort = (TxRfPort)Enum.Parse(typeof(TxRfPort), pair.Value.TxRfPort);
                        IRfSignalAnalyzerSetPrimaryRfPort(txRfPort);
                    }
                    
                    IRfSignalAnalyzerSetSignalType(TestSetCMW500.ConvertRfBandToSignalType(pair.Key.ToString()).ToString());
                    rfSignalAnalyzerSetBand(pair.Key.ToString());

                }

                if (ListMeasurementManager.IsListGeneratorOn)
                {
                    // set signal generator
                    foreach (KeyValuePair<RfBand, RfLossPath> pair in ListMeasurementManager.DownlinkBands)
                    {
                        if (null != pair.Value)
                        {
                            IRfSignalGeneratorSetPrimaryRfPath(pair.Value.RxRfPath);

                            // Enum.Parse throws if the stored port text is not an RxRfPort name.
                            RxRfPort rxRfPort = (RxRfPort)Enum.Parse(typeof(RxRfPort), pair.Value.RxRfPort);
                            IRfSignalGeneratorSetPrimaryRfPort(rxRfPort);
                        }

                        IRfSignalGeneratorSetSignalType(TestSetCMW500.ConvertRfBandToSignalType(pair.Key.ToString()).ToString());
                        IRfSignalGeneratorSetBand(pair.Key.ToString());
                        // set power and frequency of initial setting on signal generator.
                        if (null != firstDownlinkParameters)     
                        {
                            // Initial frequency and power are applied only while handling the
                            // first downlink's band. A NaN power falls back to the lowest output
                            // level allowed for the current generator port.
                            if (pair.Key == firstDownlinkParameters.Band)
                            {
                                double powerToSetInDbm = firstDownlinkParameters.Power;

                                if (double.IsNaN(firstDownlinkParameters.Power))
                                {
                                    powerToSetInDbm = IRfSignalGeneratorGetMinRfOutputAmplitudeAllowed();
                                }

                                IRfSignalGeneratorSetFrequency(firstDownlinkParameters.Frequency);
                                IRfSignalGeneratorSetAmplitudeOutputPower(powerToSetInDbm);
                            }
                        }
                    }

                }
            }

            if (ListMeasurementManager.IsListGeneratorOn)
            {
                // The minimum generator power is stored in a static shared by all
                // ListMeasurementManagement instances. It is taken from the current generator port
                // before BuildSetupCommands runs.
                ListMeasurementManagement.RfSignalGeneratorMinimumPowerAllowed = IRfSignalGeneratorGetMinRfOutputAmplitudeAllowed();
            }

            ListMeasurementManager.BuildSetupCommands(out analyzerSetupCommands, out generatorSetupCommands);

            // record the list measurement setup information
            testapplication.Testapplication.Logger.LogMessage("ListMeas", "List Measurement Parameter Setup:", TraceEventType.Information);
            try
            {
                // Clearing queued instrument errors first means CheckForSystemError after each
                // write reports only errors raised by that setup.
                if (ListMeasurementManager.ShouldSetupBeChecked && this.testSetSystemStateIsSystemErrorCheckingEnabled)
                {
                    ClearSystemErrors();
                }

                if (!analyzerSetupCommands.IsEmpty())
                {
                    // Analyzer list-mode state is recorded as Off, and the GPRF setup stack is
                    // discarded, before the new list configuration is written.
                    this.rfSigAnlzStateListModeState = RfOutputState.Off;
                    this.rfSigAnlzStateGprfSetupScheme = null;
                    Write(analyzerSetupCommands.ToString());

                    if (ListMeasurementManager.ShouldSetupBeChecked && this.testSetSystemStateIsSystemErrorCheckingEnabled)
                    {
                        CheckForSystemError("Setup list sequencer analyzer for list measurement", TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);
                    }
                }

                if (!generatorSetupCommands.IsEmpty())
                {
                    // Generator list-mode state is likewise recorded as Off before its list setup
                    // is written.
                    this.rfSigGenStateListModeState = RfOutputState.Off;

                    Write(generatorSetupCommands.ToString());

                    if (ListMeasurementManager.ShouldSetupBeChecked && this.testSetSystemStateIsSystemErrorCheckingEnabled)
                    {
                        CheckForSystemError("Setup list sequencer generator for list measurement", TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);
                    }
                }

                //Start the list
                if (Trigger.SourceType.IfPower == ListMeasurementManager.TriggerSettings.Source)
                {
                    WriteWithOpcVerify("INIT:GPRF:MEAS:POW", (int)TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);
                }
                else
                {
                    // no achievenet mode set does not stop in-progress measurements on R&S instruments so can not use OPC command without wait cycle.
                    Write("INIT:GPRF:MEAS:POW");
                }

                // This expected time drives both the pre-poll sleep and the completion timeout in
                // ListMeasurementFetch.
                testapplication.Testapplication.Logger.LogMessage("ListMeas", string.Format("Expected list measurement sweep time is {0} msec.", this.ListMeasurementManager.ExpectedMeasurementTime), TraceEventType.Information);

                // The timer restarts right after the start command. ListMeasurementFetch measures
                // elapsed sweep time from this point.
                ListMeasurementManager.Timer.Reset();
                ListMeasurementManager.Timer.Start();
            }

            catch (Exception ex)
            {
                testExceptionFromListMeasurement = ex;
            }
            finally
            {
                //if we were unsucessful, then restore the instrument to non-list mode.
                if (testExceptionFromListMeasurement != null)
                {
                    // On failure, list mode is turned off and the manager is cleared. Only
                    // TestSetException from this cleanup is swallowed; any other exception type
                    // thrown here replaces the original one.
                    try
                    {
                        TurnListModeOff();
                        ListMeasurementManager = null;
                    }
                    catch (TestSetException setException)
                    {
                        //swallow exceptions.  Don't want to continue to balloon exceptions.  This one we don't really
                        //care about...not nearly as much.
                        string errorReport = setException.Message;
                    }
                }
            }

            // The exception saved from setup is raised only after cleanup has finished.
            if (null != testExceptionFromListMeasurement)
            {
                //now throw error.
                throw testExceptionFromListMeasurement;
            }
        }

        /// <summary>
        /// Reads the property below, so the value follows whatever generator port is set at call
        /// time.
        /// </summary>
        private double IRfSignalGeneratorGetMinRfOutputAmplitudeAllowed()
        {
            return rfSigGenStateMinRfOutputAmplitudeAllowed;
        }

        /// <summary>
        /// Computed on each read from the current primary generator port; no instrument query is
        /// made.
        /// </summary>
        public double rfSigGenStateMinRfOutputAmplitudeAllowed
        {
            get
            {
                double minPower;
                double maxPower;
                GetMinMaxRfOutputAmplitudeAllowed(out minPower, out maxPower);
                return minPower;
            }
        }

        /// <summary>
        /// Same calculation as the minimum, returning the upper limit instead.
        /// </summary>
        public double rfSigGenStateMaxRfOutputAmplitudeAllowed
        {
            get
            {
                double minPower;
                double maxPower;
                GetMinMaxRfOutputAmplitudeAllowed(out minPower, out maxPower);
                return maxPower;
            }
        }

        private void GetMinMaxRfOutputAmplitudeAllowed(out double minRfOutputAmplitudeAllowed, out double maxRfOutputAmplitudeAllowed)
        {
            // Both extremes are always overwritten by one of the two branches below.
            minRfOutputAmplitudeAllowed = double.MaxValue; 
            maxRfOutputAmplitudeAllowed = double.MinValue;

            // RF_OUT and RF_IO_1 allow -120 to +13 dBm. Every other port allows -130 to 0 dBm.
            if ((this.rfSigGenStatePrimaryRfPort == RxRfPort.RF_OUT) || (RxRfPort.RF_IO_1 == this.rfSigGenStatePrimaryRfPort)) 
            {
                minRfOutputAmplitudeAllowed = -120.0;
                maxRfOutputAmplitudeAllowed = 13.0 ;                    
            }
            else
            {
                minRfOutputAmplitudeAllowed = -130.0;
                maxRfOutputAmplitudeAllowed = 0.0;                    
            }                      

            
        }


        /// <summary>
        /// Fetch results from the CMW and return any parameters that need to be logged.
        /// </summary>
        private List<object> ListMeasurementFetch()
        {
            // Stays null unless the fetch and parse succeed. Even after a successful parse, a
            // recorded integrity exception is thrown instead of returning these results.
            List<object> results = null;

            Exception exceptionFromListMeasurement = null;

            bool didNotTimeOut = true;

            try
            {
                // poll for measurements completion using this opc wait method.
                if (Trigger.SourceType.IfPower == ListMeasurementManager.TriggerSettings.Source)
                {
                    // With an IF-power trigger, the method first sleeps until 90% of the expected
                    // sweep time has passed since the timer started. It then polls with a timeout
                    // of expected time plus 5000 ms. Example: expected 2000 ms with 500 ms elapsed
                    // means a minimum of 1800, a sleep of 1300 ms, and a wait of up to 7000 ms.
                    long elapsedTime = ListMeasurementManager.Timer.ElapsedMilliseconds;
                    int minimumTime = (int)(ListMeasurementManager.ExpectedMeasurementTime * 0.9);

                    if (elapsedTime < minimumTime)
                    {
                        int sleepTime = (int)(minimumTime - elapsedTime);

                        testapplication.Testapplication.Logger.LogMessage("ListMeas",
                                string.Format("Waiting {0} msec before polling for list measurement completion because have not reach the minimum time for the measurement to complete yet.",
                                sleepTime),
                                TraceEventType.Information);

                        Thread.Sleep(sleepTime);
                    }

                    didNotTimeOut = WaitForOperation(OperationType.GprfPowerMeasurementDone, ListMeasurementManager.ExpectedMeasurementTime + 5000);
                }

                // For other trigger sources there is no wait, so results are fetched right away
                // with didNotTimeOut still true.
                if (didNotTimeOut)
                { 
                    ListMeasurementManager.Timer.Stop();
                    testapplication.Testapplication.Logger.LogMessage("ListMeas", string.Format("List measurement time was {0} msec.", ListMeasurementManager.Timer.ElapsedMilliseconds), TraceEventType.Information);

                    //convert the string to values.   
                    string powerResultsQuery = Query("FETC:GPRF:MEAS:POW:CURR?", (int)TestSetErrorCode.MeasurementIntegrityErrorMeasurementHasTimedOut);
                    // Results hold one entry per manager step, in step order, so
                    // results[stepIndex] lines up with Steps[stepIndex] in the log loop. An empty
                    // step list makes results[0] throw, and that exception is caught below.
                    results = ParseListModePowerResults(powerResultsQuery, ListMeasurementManager);

                    testapplication.Testapplication.Logger.LogMessage("ListMeas", string.Format("{0}\t{1}", ListMeasurementStep.ToLogHeader(), ((ZendaZa_WCDMA.SignalQualityResults)results[0]).ToLogHeader()), TraceEventType.Information);

                    for (int stepIndex = 0; stepIndex < ListMeasurementManager.Steps.Count; stepIndex++)
                    {
                        testapplication.Testapplication.Logger.LogMessage("ListMeas", ListMeasurementManager.Steps[stepIndex].ToLog() + "\t" + ((ZendaZa_WCDMA.SignalQualityResults)results[stepIndex]).ToLog(), TraceEventType.Information);
                    }

                    // Any integrity exception the parser recorded becomes the failure raised after
                    // cleanup. The per-step results are logged, but the caller gets the exception.
                    exceptionFromListMeasurement = ListMeasurementManager.IntegrityErrorException;
                }
                else
                {
                    throw new TestSetException(TestSetErrorCode.MeasurementIntegrityErrorMeasurementHasTimedOut,
                        "ListMeasurementFetch error:  Timed out waiting for list measurement completion.",
                        TraceEventType.Error);
                }

            }
            catch (Exception ex)
            {
                exceptionFromListMeasurement = ex;
            }
            finally
            {
                try
                {
                    // List mode is turned off after every fetch, whether it succeeded or failed.
                    // Only TestSetException from this call is swallowed.
                    TurnListModeOff();
                }
                catch (TestSetException setException)
                {
                    //swallow exceptions.  Don't want to continue to balloon exceptions.  This one we don't really
                    //care about...not nearly as much.
                    string message = setException.Message;
                }
            }

            //Any exceptions detected during this measurement we want to throw here.
            if (exceptionFromListMeasurement != null)
            {
                // Carriage returns and line feeds become colons so the failure text is logged as a
                // single line.
                string filteredErrorMessage = exceptionFromListMeasurement.Message.Replace('\r', ':');
                filteredErrorMessage = filteredErrorMessage.Replace('\n', ':');

                testapplication.Testapplication.Logger.LogMessage("ListMeas", string.Format("List measurement failed.  Failure details: {0}", filteredErrorMessage), TraceEventType.Error);

                throw exceptionFromListMeasurement;
            }

            return results;

        }

        /// <summary>
        /// Parse list mode power results in legacy format (not quite CMW native format because this function pass the status word and
        /// requires color/command to align "1 based" values preset .  modify as needed to conform to native formatting
        /// </summary>
        private double[,] ParseListModePowerResults(string resultsQuery, out TestSetErrorCode integrity)
        {
            // Passed by reference to every ParseValueFromList call in this method, so all reads
            // share the same array.
            string[] queryAsStringArray = null;
            string resultAsString = string.Empty;

            int parserIndex = 1;     // first value in list is query status so start with second value.

            testapplication.Testapplication.Logger.LogMessage("ListMode", "List Mode Power Results:", TraceEventType.Information);

            testapplication.Testapplication.Logger.LogMessage("ListMode", "Channel\tStep\tMeasPower(dBm)\tExpectedPower(dBm)", TraceEventType.Information);

            // Results form a channels-by-steps grid. A step whose expected power is NaN gets NaN
            // but still uses up a reply field, because parserIndex advances regardless.
            double[,] results = new double[rfSigAnlzStateListModeChannels.Length, rfSigAnlzStateListModeExpectedPowerLevels.Length];

            for (int channelIndex = 0; channelIndex < rfSigAnlzStateListModeChannels.Length; channelIndex++)
            {
                for (int stepIndex = 0; stepIndex < rfSigAnlzStateListModeExpectedPowerLevels.Length; stepIndex++)
                {
                    if (double.IsNaN(rfSigAnlzStateListModeExpectedPowerLevels[stepIndex]))
                    {
                        // No measurement step
                        results[channelIndex, stepIndex] = double.NaN;
                    }
                    else
                    {
                        results[channelIndex, stepIndex] = ParseValueFromList(resultsQuery, parserIndex, ref queryAsStringArray);
                    }
                    
                    resultAsString = string.Format("{0}\t{1}\t{2}\t{3}", rfSigAnlzStateListModeChannels[channelIndex], stepIndex, results[channelIndex, stepIndex], rfSigAnlzStateListModeExpectedPowerLevels[stepIndex]);

                    testapplication.Testapplication.Logger.LogMessage("ListMode", resultAsString, TraceEventType.Information);

                    parserIndex++;
                }

                // channel changes add an additional result to account for transition
                if (rfSigAnlzStateListModeAddedStepForChannelChange)
                {
                    parserIndex++;
                }
            }

            // verify the status as last step because result parsing must be performed before checking status.
            int status = (int)ParseValueFromList(resultsQuery, 0, ref queryAsStringArray);
            // The overall integrity returned to the caller comes only from the status field.
            integrity = CheckSignalIntegrity(status, true);

            // Detect possible invalid measurement set.
            for (int channelIndex = 0; channelIndex < rfSigAnlzStateListModeChannels.Length; channelIndex++)
            {
                for (int stepIndex = 0; stepIndex < rfSigAnlzStateListModeExpectedPowerLevels.Length; stepIndex++)
                {
                    // Each measured value is checked against its expected level, but the return
                    // value is discarded. Only the status-based integrity above reaches the
                    // caller.
                    CheckSignalIntegrity(status, results[channelIndex, stepIndex], rfSigAnlzStateListModeExpectedPowerLevels[stepIndex], true);
                }
            }

            return results;
        }


        private double[] ParsePowerResults(string resultsQuery, out TestSetErrorCode integrity)
        {
            string[] queryAsStringArray = null;
            string resultAsString = string.Empty;

            int parserIndex = 1;     // first value in list is query status so start with second value.


            testapplication.Testapplication.Logger.LogMessage("ListMode", "List Mode Power Results:", TraceEventType.Information);

            testapplication.Testapplication.Logger.LogMessage("ListMode", "Step\tMeasPower(dBm)\tExpectedPower(dBm)", TraceEventType.Information);

            // The step count is the field count minus 2. The loop below then fills all stepCount
            // entries.
            int stepCount = resultsQuery.Split(',').Length - 2;

            double[] results = new double[stepCount];

            for (int stepIndex = 0; stepIndex < stepCount; stepIndex++)
            {

                results[stepIndex] = ParseValueFromList(resultsQuery, parserIndex, ref queryAsStringArray);

                resultAsString = string.Format("{0}\t{1}", stepIndex, results[stepIndex]);

                testapplication.Testapplication.Logger.LogMessage("ListMode", resultAsString, TraceEventType.Information);
            
                parserIndex++;

            }

            // verify the status as last step because result parsing must be performed before checking status.
            int status = (int)ParseValueFromList(resultsQuery, 0, ref queryAsStringArray);
            // Integrity is taken from the status in field 0 only; the individual values are not
            // checked against expected power here.
            integrity = CheckSignalIntegrity(status, true);

            return results;
        }



        /// <summary>
        /// This version will take the drudgery out of parsing list results.
        /// </summary>
        private List<object> ParseListModePowerResults(string resultsQuery, ListMeasurementManagement listMeasurementManager)
        {
            string[] queryAsStringArray = null;
            string[] queryAsIntegrityArray = null;

            testapplication.Testapplication.Logger.LogMessage("ListMode", "List Mode Power Results:", TraceEventType.Information);

            testapplication.Testapplication.Logger.LogMessage("ListMode", "Step\tMeasPower(dBm)\tExpectedPower(dBm)", TraceEventType.Information);
            // One entry is added per manager step, in order, including steps that are not
            // measured.
            List<object> results = new List<object>();
            TestSetException errorException = null;
            double results1 = double.NaN;
            ZendaZa_WCDMA.SignalQualityResults signalQualityResults = null;

            // The status in field 0 is checked first with no measured or expected power. A failure
            // there is stored as the manager's exception, and per-step integrity codes are then
            // queried and split for use below.
            int listResult = (int)ParseValueFromList(resultsQuery, 0, ref queryAsStringArray);
            CheckSignalIntegrity(listResult, double.NaN, double.NaN, false, out errorException);

            if (null != errorException)
            {
                listMeasurementManager.IntegrityErrorException = errorException;

                string temp = Query("CALC:GPRF:MEAS:POW:CURR?", (int)TestSetErrorCode.MeasurementIntegrityErrorUnrecognizedIntegrityErrorValue);
               queryAsIntegrityArray = temp.Split(',');
            }

            for (int step = 0; step < listMeasurementManager.Steps.Count; step++)
            {

                // A step with an uplink gets a result object for that uplink's signal type. A step
                // without one gets a WCDMA_HSPA_PLUS placeholder with NaN power.
                if (null != listMeasurementManager.Steps[step].Uplink)
                {
                    signalQualityResults = ZendaZa_WCDMA.SignalQualityResults.Create(listMeasurementManager.Steps[step].Uplink.Signal);

                    // No value is parsed when the uplink power is NaN, or when modulation is off
                    // under the downlink mixed BER scheme. Those steps report NaN power.
                    if (double.IsNaN(listMeasurementManager.Steps[step].Uplink.Power) || (false == listMeasurementManager.Steps[step].Uplink.ModulationOn && MeasurementSetupScheme.DownlinkTestModeMixedScenarioModulationBitErrorRatio == listMeasurementManager.MeasurementScheme))   // use NaN value for steps with no measurement actions
                    {
                        signalQualityResults.CarrierChannelPower = double.NaN;
                    }
                    else
                    {
                        // Field step+1 is read whether or not earlier steps were skipped, so a
                        // step's position in the reply is fixed. Example: step 2 always reads
                        // field 3.
                        results1 = ParseValueFromList(resultsQuery, step + 1, ref queryAsStringArray);
                        signalQualityResults.CarrierChannelPower = results1;

                        string integrityValue = null;
                        // Per-step integrity codes exist only when the status check failed.
                        // Otherwise null is passed, and each step is judged on its measured and
                        // expected power.
                        if (null != queryAsIntegrityArray && (step + 1) < queryAsIntegrityArray.Length)
                        {
                            integrityValue = queryAsIntegrityArray[step + 1];
                        }

                        signalQualityResults.IntegrityError = CheckSignalIntegrity(integrityValue, results1, listMeasurementManager.Steps[step].Uplink.Power, false, out errorException);
                    }
                }
                else
                {
                    signalQualityResults = ZendaZa_WCDMA.SignalQualityResults.Create(ZendaZa.SignalType.WCDMA_HSPA_PLUS);
                    signalQualityResults.CarrierChannelPower = double.NaN;
                }

                results.Add(signalQualityResults);

                // The first failing step sets the manager's exception and step index, but only if
                // no status error was stored first; a status error leaves the step index unset.
                // Every failing step is also added to IntegrityErrors under its step number.
                if (signalQualityResults.IntegrityError != ZendaZa.TestSetErrorCode.NoError)
                {
                    if (null == listMeasurementManager.IntegrityErrorException)
                    {
                        // only first error is set to allow error details to be fetched to log for debug and pareto development
                        listMeasurementManager.IntegrityErrorException = errorException;
                        listMeasurementManager.IntegrityErrorStepIndex = step;
                    }

                    if (null == listMeasurementManager.IntegrityErrors)
                    {
                        // The dictionary is created lazily, so it stays null when no step fails.
                        listMeasurementManager.IntegrityErrors = new Dictionary<int, TestSetException>();
                    }

                    listMeasurementManager.IntegrityErrors.Add(step, errorException);
                }

            }

            // The combined exception message is rebuilt once, after all steps are parsed and every
            // failing step has been recorded.
            if (null != listMeasurementManager.IntegrityErrorException)
            {
                listMeasurementManager.UpdateOverallIntegrityErrorExceptionMessage();
            }

            return results;
        }


    }
}
