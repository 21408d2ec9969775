/*
 * Measures a microphone's frequency response. A chirp is played, the device's sampled audio is
 * fetched five times, and each capture becomes a spectrum. The averaged per-bin levels, in dB
 * against 2^15, are corrected by calibration factors and checked against limits between 300 and
 * 3400 Hz. TestRun runs the work through Torlalio.Thread.RunAndWait. SafeTestRun initializes the
 * test set, reads the two virtual hooks for mode and microphone, and passes them to RunAudioTest.
 * In Correlate mode the capture repeats while playback volume is adjusted; in Normal mode
 * correlation data is written.
 */
using System;
using System.Collections.Generic;
using ZendaZa;
using System.IO;
using testapplication.CorrelationData;
using Pritatro.NexTestEquipment;
using System.Threading;
using Moto;
using Pritatro.DraleBex.ModelInfo;

namespace BriveDor {
    public class AudioTestRf : RfTest {
        private string TAG {
            get { return this.GetType().FullName; }
        }
        /// <summary>
        /// One test set per step instance. SafeTestRun initializes it and stores it as
        /// audioGenerator, which must be assigned before RunAudioTest runs because the final
        /// StopChirpOutput call sits outside the try.
        /// </summary>
        private PortAudioAudioTestSet audioTestSet = new PortAudioAudioTestSet();
        private IAudioSignalGenerator audioGenerator;

        /// <summary>
        /// Writes equipment log messages to the debug log as name_group_message; the event type
        /// argument is dropped.
        /// </summary>
        private void LoggingHandler(string equipmentName, string logGroup, string message, System.Diagnostics.TraceEventType eventType) {
            Torlalio.Log.Debug(TAG, equipmentName + "_" + logGroup + "_" + message);
        }

        protected override StepResult TestRun(IDevice device, ICache cache) {
            return Torlalio.Thread.RunAndWait<StepResult>(() => SafeTestRun(device, cache), true);
        }
        [STAThread]
        protected StepResult SafeTestRun(IDevice device, ICache cache) {
            // PreActivationInit must run before PostActivationInit; only the logging callback is
            // supplied, with a default proxy.
            audioTestSet.PreActivationInit(default(GENDEVPROXY), new Pritatro.NexTestEquipment.LoggingHandler(LoggingHandler));
            audioTestSet.PostActivationInit();
            audioGenerator = audioTestSet;
            CorrelationMode CorrelationMode = SetMode();
            PhoneMicrophoneTypes PhoneMicSelect = SetMicrophone();
            return RunAudioTest(CorrelationMode, PhoneMicSelect, device);
        }

        /// <summary>
        /// Each hook is read once per run; subclasses override these two hooks to pick Correlate
        /// mode or the tertiary microphone.
        /// </summary>
        protected virtual CorrelationMode SetMode() {
            return CorrelationMode.Legacy;
        }

        protected virtual PhoneMicrophoneTypes SetMicrophone() {
            return PhoneMicrophoneTypes.Primary;
        }

        protected virtual StepResult RunAudioTest(CorrelationMode CorrelationMode, PhoneMicrophoneTypes PhoneMicSelect, IDevice device) {
            StepResult TestResult = default(StepResult);
            bool IsNormalCorrel = false;

            //local variables
            int i = 0;
            int voiceLength = 0;
            int HalfLength = 0;
            int Times = 0;
            double HzPerBinReal = 0;
            double VoltUsingFFT1 = 0;
            double VoltUsingFFT2 = 0;
            double micOriginalVol = 0.05;
            double TotalAmplitudesAllMic = 0;
            double corrFactor = double.NaN;
            string DUTSerialNumber = string.Empty;
            string waveFileName = @"AudioSample";
            int chirpSampleRate = 16000;
            int signalLength = 20;
            StimulusSource stimulusSource = StimulusSource.SpeakerOut;
            MicSoundTypes soundType = MicSoundTypes.Chirp;
            int lowFreq = 1;
            int toneLowPassFrequency = 100;
            int toneHighPassFrequency = 3900;
            int outputDurationSeconds = 20;
            // Full scale for the dB conversions below is 2^15 = 32768. An average amplitude of
            // 3276.8 gives 20*log10(0.1) = -20 dB.
            int BitsPerSample = 15;
            int channel = 0;
            string playWaveFileName = "";
            // Number of captures averaged per pass; each running sum is divided by this count.
            int SampleTimes = 5;
            // Only bins from 300 to 3400 Hz inclusive are limit-checked, but every bin is logged.
            string lowRegion = "300";
            string hiRegion = "3400";

            try {
                //setting GetModelInfo instance
                ModelInfoApi.SetModelInfo(device.Model);
                //common strings
                DUTSerialNumber = device.SerialNumber;

                //variables for tone parameters
                Pritatro.DraleBex.Calc.DiscreteFourierTransform<Int16> returnData;
                string DataBuffAll = "";

                String FilePath = Torlalio.File.PathJoin(Torlalio.File.CommonStorageDir, @"RfFiles");
                String UnitID = "Normalize_Default";
                String CorrelationTestName = "PrimaryExternalSource";
                String SystemStationNumber = "LSRVCA";
                CorrelationInformation audioCorrelation = new CorrelationInformation();

                //set the FilePath
                audioCorrelation.FilePath = FilePath;
                audioCorrelation.UnitID = UnitID;
                audioCorrelation.CorrelationTestName = CorrelationTestName;
                audioCorrelation.SystemStationNumber = SystemStationNumber;

                //local variables calculated in RunAudioTest
                voiceLength = chirpSampleRate * signalLength / 1000;
                // With 16000 Hz and 20 ms, voiceLength is 320 samples, HalfLength is 160 and
                // HzPerBinReal is 16000/320 = 50. The division is done on integers before the
                // result becomes a double.
                HalfLength = voiceLength / 2;
                HzPerBinReal = chirpSampleRate / voiceLength;
                List<double> FreqRMSAmplitudes = new List<double>();
                List<double> TestResultList = new List<double>();
                List<double> TempTestResultList = new List<double>();
                List<double> CalibrationResultList = new List<double>();

                // The four lists are pre-filled with 160 zeros because later loops write by index
                // up to returnData.Frequencies.Count. That count therefore must not exceed
                // HalfLength.
                for (i = 0; i < HalfLength; i++) {
                    TempTestResultList.Add(0);
                    TestResultList.Add(0);
                    CalibrationResultList.Add(0);
                    FreqRMSAmplitudes.Add(0);
                }

                //Initial the Local Paramter
                audioGenerator.Initialize(PhoneMicSelect, stimulusSource);
                // Runs once unless the mode is Correlate. In that mode it repeats until
                // NormalizeVolume sets IsNormalCorrel, and each pass restarts the stimulus at the
                // current micOriginalVol.
                do {
                    #region SampleAudioData
                    //Start audio signal generation based on the selected mode
                    if (stimulusSource == StimulusSource.SpeakerOut) {
                        Log.Debug(TAG, waveFileName + " generate a tone through external speaker");
                        #region StartGenStimulus
                        // Outside Correlate mode, the playback volume comes from the calibration
                        // file. In Correlate mode the volume keeps its start value of 0.05 or its
                        // last adjustment, and VoltUsingFFT2 gets the target total level from the
                        // correlation file.
                        if (CorrelationMode != CorrelationMode.Correlate) {
                            micOriginalVol = audioGenerator.GetMicVolumeFromCalFile(PhoneMicSelect);
                        } else {
                            VoltUsingFFT2 = audioGenerator.GetTotalAmplitudeFromCorrelationFile(audioCorrelation);
                        }

                        // soundType is set to Chirp above and never changed, so the last branch
                        // runs: amplitude 1*32767, 100 to 3900 Hz, for 20 seconds.
                        if (soundType == MicSoundTypes.ABTONEProper) {
                            audioGenerator.SetPlayingVolume(micOriginalVol);
                            audioGenerator.SetPlayWaveFileName(playWaveFileName);
                            audioGenerator.StartWav();
                        } else if (soundType == MicSoundTypes.Tone) {
                            audioGenerator.SetPlayingVolume(micOriginalVol);
                            audioGenerator.SetSignalOutParameters((int)(lowFreq * 32767.0), channel);
                            audioGenerator.StartSoundCardOutput();
                        } else {
                            audioGenerator.SetPlayingVolume(micOriginalVol);
                            audioGenerator.SetChirpParameters(lowFreq * 32767.0, toneLowPassFrequency, toneHighPassFrequency, (double)outputDurationSeconds);
                            audioGenerator.StartChirpOutput();
                        }
                        #endregion
                    }
                    //End Start Audio Signal Generation

                    do {
                        // Each inner pass fetches one capture and adds its per-bin RMS amplitudes
                        // and its total amplitude to running sums.
                        DataBuffAll = blan.SampleAudio();
                        List<Int16> ReceivedData = new List<Int16>();
                        // The parse loop below reads a fixed 320 samples at four hex characters
                        // each, starting at offset 2, so a shorter buffer is rejected.
                        int count = (DataBuffAll.Length / 2 - 1);
                        Log.Debug(TAG, "SampledAudio Length: " + count);
                        // With 320 samples the buffer needs at least 4*320+2 = 1282 characters.
                        // The count logged above is half the length minus one.
                        if (DataBuffAll.Length < 4 * voiceLength + 2) {
                            throw new Exception("Sampled audio buffer is shorter than expected: " + DataBuffAll.Length);
                        }
                        for (i = 0; i < voiceLength; i++) {
                            // Each four-digit hex group is read as a signed 16-bit value, so
                            // "7FFF" is 32767 and "FFFF" is -1.
                            ReceivedData.Add(Convert.ToInt16(GetTestCommandDataStringHex(DataBuffAll, 4 * i + 2, 4), 16));
                        }
                        returnData = new Pritatro.DraleBex.Calc.DiscreteFourierTransform<short>(ReceivedData, chirpSampleRate, Pritatro.DraleBex.Calc.WindowFunction.NONE);

                        for (i = 0; i < returnData.Frequencies.Count; i++) {
                            FreqRMSAmplitudes[i] = FreqRMSAmplitudes[i] + returnData.RmsAmplitudes[i];
                        }
                        TotalAmplitudesAllMic += returnData.TotalAmplitude();
                        Times++;
                    } while (Times < SampleTimes);
                    // Reset so the next outer pass, if there is one, takes a full five captures
                    // again.
                    Times = 0;
                    //end for times
                    #endregion
                    Log.Debug(TAG, waveFileName + " Frequency(Hz)\tNormalized Amplitude\tNot Normalized Amplitude");
                    #region dB_calculation
                    //calculate VoltUsingFFT1 and TestResultList
                    VoltUsingFFT1 = Math.Round(20 * Math.Log10(TotalAmplitudesAllMic / SampleTimes / Math.Pow(2, BitsPerSample)), 2);
                    // Cleared only after VoltUsingFFT1 has used it. That value is 20*log10(mean
                    // total / 32768), rounded to two decimals.
                    TotalAmplitudesAllMic = 0.0;

                    //calculation for each bin is enabled and compare to limit
                    for (i = 0; i < returnData.Frequencies.Count; i++) {
                        // The per-bin dB level of the five-capture mean is shifted by that
                        // frequency's calibration factor into CalibrationResultList. Clearing the
                        // bin's sum afterwards makes a repeated Correlate pass average only its
                        // own captures.
                        TestResultList[i] = 20 * Math.Log10(FreqRMSAmplitudes[i] / SampleTimes / Math.Pow(2, BitsPerSample));
                        corrFactor = audioGenerator.GetMicCalFactor(PhoneMicSelect, (int)returnData.Frequencies[i]);
                        //if we're in normalize mode, then failing to get something isn't a fatal error
                        if (Double.IsNaN(corrFactor) && CorrelationMode == CorrelationMode.Correlate)
                            corrFactor = 0;
                        CalibrationResultList[i] = TestResultList[i] + corrFactor;
                        FreqRMSAmplitudes[i] = 0;
                    }
                    #endregion
                    #region Adjust the microphone origical value for correlation only in LP mode
                    if (CorrelationMode == CorrelationMode.Correlate) {
                        #region //END CONDITION
                        if (stimulusSource == StimulusSource.SpeakerOut) {
                            // Hands over the measured level VoltUsingFFT1 and the target
                            // VoltUsingFFT2. The call may change micOriginalVol through ref and
                            // reports through IsNormalCorrel whether the loop can stop.
                            audioGenerator.NormalizeVolume(VoltUsingFFT1, VoltUsingFFT2, ref micOriginalVol, out IsNormalCorrel);
                        } else {
                            micOriginalVol = 0;
                            IsNormalCorrel = true;
                        }
                        if (IsNormalCorrel) {
                            // A volume of -1 after normalization is treated as fatal; the
                            // exception is caught below and the step fails.
                            if (micOriginalVol == -1) {
                                throw new Exception("TestAppErrorCode.MicVolumeHasReachedMaxValue, Volume setting has reached 100, TraceEventType.Information);");
                            }
                            audioGenerator.UpdateMicVolume(micOriginalVol, PhoneMicSelect);
                        }
                        #endregion
                    }
                    #endregion
                } while (CorrelationMode == CorrelationMode.Correlate && !IsNormalCorrel);
                #region do Normalization
                if (CorrelationMode == CorrelationMode.Correlate) {
                    // The calibrated levels are adjusted in place through ref before the limit
                    // checks read them.
                    audioGenerator.NormalizeFrequencyResponse(audioCorrelation, PhoneMicSelect, returnData.Frequencies, ref CalibrationResultList);
                }
                // Starts as Passed and checks every in-range bin without stopping early. One
                // failing bin fails the step, but all limits are still evaluated.
                TestResult = StepResult.Passed;
                for (i = 0; i < returnData.Frequencies.Count; i++) {
                    if (returnData.Frequencies[i] >= Convert.ToInt32(lowRegion) && returnData.Frequencies[i] <= Convert.ToInt32(hiRegion)) {
                        string tempF = returnData.Frequencies[i].ToString();
                        if (CheckLimits(device, "Audio_Primary_Mic", Convert.ToDouble(tempF), CalibrationResultList[i]) != StepResult.Passed) {
                            TestResult = StepResult.Failed;
                        }
                    }
                }
                for (i = 0; i < returnData.Frequencies.Count; i++) {
                    Log.Debug(TAG, "TEST RESULTS " + returnData.Frequencies[i].ToString("F") + "\t" + TestResultList[i].ToString("F") + "\t" + CalibrationResultList[i].ToString("F"));
                }

                #endregion
                if (CorrelationMode == CorrelationMode.Normal) {
                    // Only Normal mode calls GenerateCorrelation, using this run's total level and
                    // calibrated spectrum.
                    audioGenerator.GenerateCorrelation(audioCorrelation, VoltUsingFFT1, returnData.Frequencies, CalibrationResultList);
                }

            }
            catch (Exception e) {
                // Any failure, such as a short buffer, bad hex, the -1 volume or a test-set error,
                // is logged, and the step fails instead of throwing.
                Torlalio.Log.Debug(TAG, "Exception found while executing AudioTestRf->RunAudioTest");
                Torlalio.Log.Debug(TAG, "Ex " + e.Message);
                TestResult = StepResult.Failed;
            }
            // Reached after both success and a caught failure, so output is stopped either way.
            audioGenerator.StopChirpOutput();
            return TestResult;
        }//End RunAudioTest

        /// <summary>
        /// Returns the rest of Response from a character offset. It returns null when Response is
        /// null or empty, or when the offset is at or past the end. For example, "AB12" at offset 2
        /// gives "12", and at offset 4 gives null.
        /// </summary>
        public string GetTestCommandDataStringHex(string Response, int offset) //offset here is number of characters into response. (a char is 1/2 a byte)
        {
            if (Response != null && !String.IsNullOrEmpty(Response) && Response.Length > offset) {
                return Response.Substring(offset);
            }
            return null;
        }

        /// <summary>
        /// Returns exactly length characters from offset, or null if they do not all fit. "00FFFF"
        /// with offset 2 and length 4 gives "FFFF"; with length 5 it gives null.
        /// </summary>
        public string GetTestCommandDataStringHex(string Response, int offset, int length) {
            if (Response != null && !String.IsNullOrEmpty(Response) && Response.Length >= (offset + length)) {
                return Response.Substring(offset, length);
            }
            return null;
        }
    }
}
