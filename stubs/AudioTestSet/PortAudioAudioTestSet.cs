// Stand-in for the PortAudio-based audio test set (the station's sound card driving the speaker that
// plays the stimulus to the phone's microphone). There is no sound device here: the outputs are only
// recorded (Playing). The microphone calibration file (<program>/Resources/RFFiles/nextest2010audiocal.cfg,
// lines <Mic>_Volume=, <Mic>_<Hz>= or <Mic>_Factor= in dB) and the correlation file are read and written
// for real. Compiled into brivedor (it uses BriveDor's GENDEVPROXY, LoggingHandler and CorrelationData).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using testapplication.CorrelationData;

namespace Pritatro.NexTestEquipment
{
    public enum StimulusSource { SpeakerOut, None }

    public enum MicSoundTypes { Chirp, Tone, ABTONEProper }

    public interface IAudioSignalGenerator
    {
        void Initialize(PhoneMicrophoneTypes mic, StimulusSource source);
        double GetMicVolumeFromCalFile(PhoneMicrophoneTypes mic);
        double GetTotalAmplitudeFromCorrelationFile(CorrelationInformation correlation);
        double GetMicCalFactor(PhoneMicrophoneTypes mic, int frequency);
        void SetPlayingVolume(double volume);
        void SetPlayWaveFileName(string fileName);
        void StartWav();
        void SetSignalOutParameters(int amplitude, int channel);
        void StartSoundCardOutput();
        void SetChirpParameters(double amplitude, int lowFrequency, int highFrequency, double seconds);
        void StartChirpOutput();
        void StopChirpOutput();
        void NormalizeVolume(double measured, double reference, ref double volume, out bool normalized);
        void UpdateMicVolume(double volume, PhoneMicrophoneTypes mic);
        void NormalizeFrequencyResponse(CorrelationInformation correlation, PhoneMicrophoneTypes mic, List<double> frequencies, ref List<double> results);
        void GenerateCorrelation(CorrelationInformation correlation, double totalAmplitude, List<double> frequencies, List<double> results);
    }

    public class PortAudioAudioTestSet : IAudioSignalGenerator
    {
        private LoggingHandler log;
        private double volume;
        /// <summary>What the sound card would play now ("" when stopped).</summary>
        public string Playing = string.Empty;

        public void PreActivationInit(GENDEVPROXY proxy, LoggingHandler handler) { log = handler; }

        public void PostActivationInit() { }

        public void Initialize(PhoneMicrophoneTypes mic, StimulusSource source) { Playing = string.Empty; }

        private static string CalFile
        {
            get { return ZendaZa.Moto.File.ResourceNameToFilePath("RfFiles.nextest2010audiocal", ".cfg"); }
        }

        /// <summary>The file's lines, none when it is not there (opened, not probed: MONO_IOMAP maps the folder's case on open).</summary>
        private static string[] Lines(string path)
        {
            try
            {
                return File.ReadAllLines(path);
            }
            catch (IOException)
            {
                return new string[0];
            }
        }

        private static Dictionary<string, string> Read(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in Lines(path).Where(l => l.Contains('=') || l.Contains(',')))
            {
                string[] pair = line.Split(new[] { '=', ',' }, 2);
                values[pair[0].Trim()] = pair[1].Trim();
            }
            return values;
        }

        private static double Get(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? double.Parse(value, CultureInfo.InvariantCulture) : double.NaN;
        }

        public double GetMicVolumeFromCalFile(PhoneMicrophoneTypes mic) { return Get(Read(CalFile), mic + "_Volume"); }

        public double GetMicCalFactor(PhoneMicrophoneTypes mic, int frequency)
        {
            Dictionary<string, string> cal = Read(CalFile);
            double factor = Get(cal, mic + "_" + frequency);
            return double.IsNaN(factor) ? Get(cal, mic + "_Factor") : factor;
        }

        public void UpdateMicVolume(double volume, PhoneMicrophoneTypes mic)
        {
            List<string> lines = Lines(CalFile).Where(l => !l.StartsWith(mic + "_Volume=")).ToList();
            lines.Add(mic + "_Volume=" + volume.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(CalFile, lines);
        }

        public double GetTotalAmplitudeFromCorrelationFile(CorrelationInformation correlation) { return Get(Read(correlation.FileName), "Total"); }

        /// <summary>The volume moves by the dB the measurement misses the reference by; within 0.5 dB it is normalized, above full scale -1.</summary>
        public void NormalizeVolume(double measured, double reference, ref double volume, out bool normalized)
        {
            normalized = Math.Abs(measured - reference) <= 0.5;
            if (!normalized)
            {
                volume *= Math.Pow(10, (reference - measured) / 20);
                if (volume > 1)
                {
                    volume = -1;
                    normalized = true;
                }
            }
        }

        /// <summary>Each bin's result less the correlation file's for that frequency.</summary>
        public void NormalizeFrequencyResponse(CorrelationInformation correlation, PhoneMicrophoneTypes mic, List<double> frequencies, ref List<double> results)
        {
            Dictionary<string, string> reference = Read(correlation.FileName);
            for (int i = 0; i < frequencies.Count; i++)
            {
                double value = Get(reference, frequencies[i].ToString(CultureInfo.InvariantCulture));
                if (!double.IsNaN(value))
                    results[i] -= value;
            }
        }

        public void GenerateCorrelation(CorrelationInformation correlation, double totalAmplitude, List<double> frequencies, List<double> results)
        {
            Directory.CreateDirectory(correlation.FilePath);
            File.WriteAllLines(correlation.FileName, new[] { "Total," + totalAmplitude.ToString(CultureInfo.InvariantCulture) }
                .Concat(frequencies.Select((f, i) => f.ToString(CultureInfo.InvariantCulture) + "," + results[i].ToString(CultureInfo.InvariantCulture))));
        }

        public void SetPlayingVolume(double volume) { this.volume = volume; }

        public void SetPlayWaveFileName(string fileName) { Playing = fileName; }

        public void StartWav() { Play("wave " + Playing); }

        public void SetSignalOutParameters(int amplitude, int channel) { Playing = "tone " + amplitude + " channel " + channel; }

        public void StartSoundCardOutput() { Play(Playing); }

        public void SetChirpParameters(double amplitude, int lowFrequency, int highFrequency, double seconds) { Playing = string.Format("chirp {0}..{1} Hz {2} s", lowFrequency, highFrequency, seconds); }

        public void StartChirpOutput() { Play(Playing); }

        public void StopChirpOutput() { Playing = string.Empty; }

        private void Play(string what)
        {
            Playing = what + " at volume " + volume;
            if (log != null)
                log("PortAudioAudioTestSet", "Output", Playing, System.Diagnostics.TraceEventType.Information);
        }
    }
}
