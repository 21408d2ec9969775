using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Exocortex.DSP;

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// Same windowing and spectrum as DiscreteFourierTransform, but it uses the Exocortex FFT in
    /// single precision. The FFT call needs a power-of-two sample count.
    /// </summary>
    public class FastFourierTransform<T> where T : IConvertible
    {
        /// <summary>
        /// Gets or sets the RMS amplitude.
        /// </summary>
        /// <value>
        /// The RMS amplitude.
        /// </value>
        public List<float> RMSAmplitude { get; private set; }

        /// <summary>
        /// Gets or sets the frequencies.
        /// </summary>
        /// <value>
        /// The frequencies.
        /// </value>
        public List<float> Frequencies { get; private set; }

        private float SampleFrequency;

        private List<double> SampleList;

        private List<float> WindowedSampleList;

        // All N bin magnitudes (/N), of which RMSAmplitude keeps the first N/2.
        private float[] Magnitudes;

        /// <summary>
        /// Gets the size of the data.
        /// </summary>
        /// <value>
        /// The size of the data.
        /// </value>
        public int DataSize { get { return SampleList.Count; } private set { } }

        /// <summary>
        /// Gets the equiv noise bandwidth.
        /// </summary>
        /// <param name="Filter">The filter.</param>
        public static double GetEquivNoiseBandwidth(WindowFunction Filter)
        {
            // Must match the window cases in applyTimeDomainFilter. An unknown window returns 0.0,
            // not 1.0.
            switch (Filter)
            {
                case WindowFunction.HANNING:
                    return 1.5; 
                case WindowFunction.HAMMING:
                    return 1.362826;
                case WindowFunction.BLACKMAN_HARRIS:
                    return 1.708538;
                case WindowFunction.EXACT_BLACKMAN:
                    return 1.693699;
                case WindowFunction.BLACKMAN:
                    return 1.726757;
                case WindowFunction.FLAPTOP:
                    return 	3.770246506303;
                case WindowFunction._4TERM_B_HARRIS:
                    return 2.004353;
                case WindowFunction._7TERM_B_HARRIS:
                    return 2.631905;
                case WindowFunction.LOW_SIDEBAND:
                    return 2.215350782519;
                default:
                    return 0.0;
            }
        }
        /// <summary>
        /// Creates a new FastFourierTransform object
        /// </summary>
        /// <param name="Samples">A list containing the samples</param>
        /// <param name="sampleFrequency">Frequency samples were sampled at.</param>
        /// <param name="TimeDomainFilter">Window function to perform across the data</param>
        public FastFourierTransform(List<T> Samples, int sampleFrequency, WindowFunction TimeDomainFilter)
        {
            SampleList = new List<double>();
            SampleFrequency = sampleFrequency;
            foreach (T sample in Samples)
            {
                SampleList.Add(Convert.ToDouble(sample, CultureInfo.InvariantCulture));
            }
            Frequencies = new List<float>();
            // The window has to run first: ConvertToFrequencyDomain reads WindowedSampleList.
            this.applyTimeDomainFilter(TimeDomainFilter);
            this.ConvertToFrequencyDomain();
        }
        private void applyTimeDomainFilter(WindowFunction TimeDomainFilter)
        {
            int i, j;
            double scale = 0.0;
            List<double> coefs = new List<double>();
            double win=0, summingterm=0;
            switch (TimeDomainFilter)
            {
                case WindowFunction.HANNING:
                    scale = 0.5;
                    coefs.Add(0.5);
                    coefs.Add(0.5);
                    break;
                case WindowFunction.HAMMING:
                    scale = 0.54;
                    coefs.Add(0.54); 
                    coefs.Add(0.46);
                    break;
                case WindowFunction.BLACKMAN_HARRIS:
                    scale = 0.42323;
                    coefs.Add(0.42323);
                    coefs.Add(0.49755);
                    coefs.Add(0.07922);
                    break;
                case WindowFunction.EXACT_BLACKMAN:
                    scale = 0.4265907136715391;
                    coefs.Add(0.4265907136715391);
                    coefs.Add(0.4965606190885641);
                    coefs.Add(0.07684866723989682);
                    break;
                case WindowFunction.BLACKMAN:
                    scale = 0.42;
                    coefs.Add(0.42);
                    coefs.Add(0.5);
                    coefs.Add(0.08);
                    break;
                case WindowFunction.FLAPTOP:
                    scale = 0.215578948;
                    coefs.Add(0.215578948);
                    coefs.Add(0.41663158);
                    coefs.Add(0.277263158);
                    coefs.Add(0.083578947);
                    coefs.Add(0.006947368);
                    break;
                case WindowFunction._4TERM_B_HARRIS:
                    scale = 0.35875;
                    coefs.Add(0.35875);
                    coefs.Add(0.48829);
                    coefs.Add(0.14128);
                    coefs.Add(0.01168);
                    break;
                case WindowFunction._7TERM_B_HARRIS:
                    scale = 0.271051400693424161;
                    coefs.Add(0.27105140069342415);
                    coefs.Add(0.43329793923448606);
                    coefs.Add(0.21812299954311062);
                    coefs.Add(0.0659254463880309);
                    coefs.Add(0.010811742098372268);
                    coefs.Add(0.0007765848252250934);
                    coefs.Add(0.000013887217350903198);
                    break;
                case WindowFunction.LOW_SIDEBAND:
                    scale = 0.323215218;
                    coefs.Add(0.323215218);
                    coefs.Add(0.471492057);
                    coefs.Add(0.17553428);
                    coefs.Add(0.028497078);
                    coefs.Add(0.001261367);
                    break;
            }
            this.WindowedSampleList = new List<float>();
            if (coefs.Count > 0)
            {
                for (i = 0; i < this.DataSize; i++)
                {
                    
                    summingterm = 0.0;
                    // Symmetric window over N-1 intervals. One sample divides by zero.
                    win = 2 * Math.PI * i / (DataSize - 1);

                    for (j = 0; j < coefs.Count; j++)
                    {
                        summingterm += Math.Pow(-1,j) * coefs[j] * Math.Cos((j) * win);
                    }

                    // Normalising by a0 keeps a tone's amplitude unchanged after windowing.
                    SampleList[i] = (SampleList[i] / scale) * summingterm;
                    WindowedSampleList.Add((float)SampleList[i]);
                }
            }
            else
            {
                // No window (NONE): the samples are transformed as they are, as in the DFT class.
                SampleList.ForEach(sample => WindowedSampleList.Add((float)sample));
            }
        }

        /// <summary>
        /// Gets the frequency of the maximum amplitude wave
        /// </summary>
        /// <returns>The frequency of the maximum amplitude wave</returns>
        public double maxAmplitudeFrequency()
        {
            return maxAmplitudeFrequency(Frequencies.Max(), Frequencies.Min());
        }

        /// <summary>
        /// Gets the frequency of the maximum amplitude wave between frequency limits
        /// </summary>
        /// <param name="lfHighpassFreq">The maximum frequency to consider</param>
        /// <param name="lfLowpassFreq">The minimum frequency to consider</param>
        /// <returns>The frequency of the maximum amplitude wave</returns>
        public double maxAmplitudeFrequency(double lfHighpassFreq, double lfLowpassFreq)
        {
            // DC is skipped. If no bin is in the band, bin 1 is returned.
            int maxFreqIdx = 1;
            double maxAmp = -999;

            for (int i = 1; i < RMSAmplitude.Count; ++i)
            {
                if ((Frequencies[i] <= lfHighpassFreq) && (Frequencies[i] >= lfLowpassFreq))
                    if (RMSAmplitude[i] > maxAmp)
                    {
                        maxAmp = RMSAmplitude[i];
                        maxFreqIdx = i;
                    }
            }
            return Frequencies[maxFreqIdx];
        }

        private void ConvertToFrequencyDomain()
        {
            RMSAmplitude = new List<float>();
            Frequencies = new List<float>();
            float[] newMag = this.realFFTmag(WindowedSampleList);
            Magnitudes = newMag;
            for (int i = 0; i < (WindowedSampleList.Count / 2); ++i)
            {
                // The /N magnitude times √2 gives the RMS of a sine, as in the DFT class. Only the
                // first N/2 bins are kept.
                RMSAmplitude.Add((float)Math.Sqrt(2) * newMag[i]);
                Frequencies.Add(IndexToFrequency(i));
            }
        }



        /// <summary>
        /// USed to perform real fast fourier transform
        /// </summary>
        /// <param name="samples">a list of data</param>
        /// <returns>an array that contians the frequency coefficents</returns>
        private float[] realFFTmag(List<float> samples)
        {
            // Exocortex expects interleaved pairs [re0, im0, re1, im1, ...]. The imaginary parts
            // are zero because the input is real.
            float[] complexArray = new float[samples.Count * 2];
            float[] returnArray = new float[samples.Count];
            //converting samples to required input for FFT.FFT() 
            for (int count = 0; count < samples.Count; count++)
            {
                complexArray[count * 2] = samples[count];
                complexArray[count * 2 + 1] = 0;
            }


            // Transforms in place, so complexArray holds the spectrum afterwards.
            Exocortex.DSP.Fourier.FFT(complexArray, samples.Count, FourierDirection.Forward);
            for (int count = 0; count < samples.Count; count++)
            {
                returnArray[count] = (float)Math.Sqrt(complexArray[count * 2] * complexArray[count * 2] + complexArray[count * 2 + 1] * complexArray[count * 2 + 1]) / samples.Count;
            }

            return returnArray;
        }

        /// <summary>
        /// Converts an index to a frequency.
        /// </summary>
        /// <param name="nIndex">The index.</param>
        /// <returns>The frequency</returns>
        private float IndexToFrequency(int nIndex)
        {
            nIndex %= this.SampleList.Count;
            // The frequency step is fs/N: at 1000 Hz with 1024 samples it is about 0.977 Hz.
            float frequency = (float)(SampleFrequency * nIndex) / (SampleList.Count);
            if (nIndex > (SampleList.Count / 2)) // Nyquist limit, the 'negative' frequencies..
            {
                return (frequency - SampleFrequency);
            }
            return frequency;
        }

        /// <summary>
        /// Converts frequency to an index
        /// </summary>
        /// <param name="lfFreq">The frequency</param>
        /// <returns>The inxex from the frequency</returns>
        public int FrequencyToIndex(double lfFreq)
        {
            if (DataSize == 0)
            {
                return 0;
            }
            // Truncates to the lower bin. At or above fs/2 the index goes past the end of
            // RMSAmplitude.
            return (int)((lfFreq * DataSize) / SampleFrequency);
        }
        
        /// <summary>
        /// Gets the amplitude at a frequency
        /// </summary>
        /// <param name="lfFrequency">The frequency that was sampled</param>
        /// <returns>The rms amplitude at that frequency</returns>
        public double AmplitudeAtFrequency(double lfFrequency)
        {
            int rmsIndex = FrequencyToIndex(lfFrequency);
            return RMSAmplitude[rmsIndex];
        }

        /// <summary>
        /// Gets the amplitude at an index
        /// </summary>
        /// <param name="nIndex">The index of the value to check</param>
        /// <returns>The amplitude at that index</returns>
        public double AmplitudeAtIndex(int nIndex)
        {
            // RMSAmplitude has only N/2 entries, so the wrapped index reads all N magnitudes.
            nIndex %= DataSize;
            return (float)Math.Sqrt(2) * Magnitudes[nIndex];
        }
    }
}
