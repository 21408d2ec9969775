using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// This class handles all processing for DSP.
    /// </summary>
    /// <typeparam name="T">Any data type that can be converted to double</typeparam>
    public class DiscreteFourierTransform<T> where T : IConvertible
    {

        /// <summary>
        /// Gets or sets the RMS amplitudes.
        /// </summary>
        /// <value>
        /// The RMS amplitudes.
        /// </value>
        public List<double> RmsAmplitudes { get; private set; }

        /// <summary>
        /// Gets or sets the peak amplitudes.
        /// </summary>
        /// <value>
        /// The peak amplitudes.
        /// </value>
        public List<double> PeakAmplitudes { get; private set; }

        /// <summary>
        /// Gets or sets the frequencies.
        /// </summary>
        /// <value>
        /// The frequencies.
        /// </value>
        public List<double> Frequencies { get; private set; }

        private List<double> Magnitudes;
        private List<Complex> DiscreteFourierTransformData;
        private List<double> TimeDomainAmplitudes;
        private List<double> WindowedAmplitudes;
        private double SampleFrequency;

        /// <summary>
        /// Gets the size of the data.
        /// </summary>
        /// <value>
        /// The size of the data.
        /// </value>
        public int DataSize { get { return TimeDomainAmplitudes.Count; } private set { } }

        /// <summary>
        /// Creates the specified samples.
        /// </summary>
        /// <param name="samples">The samples.</param>
        /// <param name="sampleFrequency">The sample frequency.</param>
        /// <param name="timeDomainFilter">The time domain filter.</param>
        public static DiscreteFourierTransform<T> Create(T[] samples, double sampleFrequency, int timeDomainFilter)
        {
            //convert the T arrary to a List<T>
            List<T> samplesList = new List<T>();
            for (int i = 0; i < samples.Length; i++)
            {
                samplesList.Add(samples[i]);
            }
            WindowFunction filter = (WindowFunction)timeDomainFilter;            
            return new DiscreteFourierTransform<T>(samplesList, sampleFrequency, filter);
        }

        /// <summary>
        /// Set by ApplyTimeDomainFilter when a known window is used; it stays 1.0 with no window.
        /// </summary>
        public double EquivNoiseBandwidth = 1.0;
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteFourierTransform{T}"/> class.
        /// </summary>
        /// <param name="Samples">The samples.</param>
        /// <param name="sampleFrequency">The sample frequency.</param>
        /// <param name="TimeDomainFilter">The time domain filter.</param>
        public DiscreteFourierTransform(List<T> Samples, double sampleFrequency, WindowFunction TimeDomainFilter)
        {
            //initialize resources
            SampleFrequency = sampleFrequency;
            Magnitudes = new List<double>();
            RmsAmplitudes = new List<double>();
            PeakAmplitudes = new List<double>();
            TimeDomainAmplitudes = new List<double>();
            WindowedAmplitudes = new List<double>();
            DiscreteFourierTransformData = new List<Complex>();
            Frequencies = new List<double>();

            //verify samples are available
            if (Samples.Count == 0)
            {
                // With no samples every list is empty. Max/Min-based methods then throw, and
                // IndexToFrequency divides by zero.
                return;
            }

            //convert Samples of type T to double
            for (int idx = 0; idx < Samples.Count; ++idx)
            {
                TimeDomainAmplitudes.Add(Convert.ToDouble(Samples[idx], CultureInfo.InvariantCulture));
            }

            //apply time domain filters
            ApplyTimeDomainFilter(TimeDomainFilter);

            //perform DFT
            for(int frequencyCount = 0; frequencyCount < DataSize; frequencyCount++)
            {
                DiscreteFourierTransformData.Add(new Complex(0, 0));
                for(int timeCount = 0; timeCount < DataSize; timeCount++)
                {
                    double expVal = 2 * Math.PI * frequencyCount * timeCount / (DataSize);
                    DiscreteFourierTransformData[frequencyCount].real += TimeDomainAmplitudes[timeCount] * Math.Cos(expVal);
                    DiscreteFourierTransformData[frequencyCount].imaginary -= TimeDomainAmplitudes[timeCount] * Math.Sin(expVal);
                }
            }

            //convert to frequency domain
            for (int frequencyCount = 0; frequencyCount < DataSize; frequencyCount++)
            {
                double magSquared = DiscreteFourierTransformData[frequencyCount].real * DiscreteFourierTransformData[frequencyCount].real + DiscreteFourierTransformData[frequencyCount].imaginary * DiscreteFourierTransformData[frequencyCount].imaginary;
                // Dividing by N gives amplitude per bin. A real sine of peak A shows as A/2 in
                // each of the two mirrored bins.
                Magnitudes.Add(Math.Sqrt(magSquared) / DataSize);

                // Only bins below N/2 are kept, because the upper half mirrors them for real
                // input.
                if(frequencyCount < DataSize/2)
                {
                    // Magnitude*√2 equals peak/√2, which is the RMS of a sine. Doubling gives the
                    // peak. Bin 0 (DC) gets the same factors.
                    RmsAmplitudes.Add(Magnitudes[frequencyCount]*Math.Sqrt(2));
                    PeakAmplitudes.Add(2*Magnitudes[frequencyCount]);
                    Frequencies.Add(IndexToFrequency(frequencyCount));
                }
            }
        }

        /// <summary>
        /// Maxes the amplitude frequency.
        /// </summary>
        public double maxAmplitudeFrequency()
        {
            // The arguments are (upper, lower) in that order, despite the parameter names.
            return maxAmplitudeFrequency(Frequencies.Max(), Frequencies.Min());
                                                                                           
        }

        /// <summary>
        /// Maxes the amplitude frequency.
        /// </summary>
        /// <param name="lfHighpassFreq">The hpf frequency.</param>
        /// <param name="lfLowpassFreq">The lpf frequency.</param>
        public double maxAmplitudeFrequency(double lfHighpassFreq, double lfLowpassFreq)
        {
            // The loop starts at 1 so DC is skipped. If no bin lies in the band, bin 1 is
            // returned.
            int maxFreqIdx = 1;
            double maxAmp = -999;

            for (int i = 1; i < RmsAmplitudes.Count; ++i)
            {
                if ((Frequencies[i] <= lfHighpassFreq) && (Frequencies[i] >= lfLowpassFreq))
                    if (RmsAmplitudes[i] > maxAmp)
                    {
                        maxAmp = RmsAmplitudes[i];
                        maxFreqIdx = i;
                    }
            }
            return Frequencies[maxFreqIdx];
        }

        /// <summary>
        /// Totals the amplitude.
        /// </summary>
        public double TotalAmplitude()
        {
            return TotalAmplitudeWithinBand(Frequencies.Max(), Frequencies.Min());
        }


        /// <summary>
        /// Totals the amplitude.
        /// </summary>
        /// <param name="lfHighpassFreq">The hpf frequency.</param>
        /// <param name="lfLowpassFreq">The lpf frequency.</param>
        public double TotalAmplitudeWithinBand(double lfHighpassFreq, double lfLowpassFreq)
        {
             // Arithmetic sum of per-bin RMS values, not a root-sum-square, and bin 0 is excluded.
             double TotalAmi = 0;
            for (int i = 1; i < RmsAmplitudes.Count; ++i)
            {
              if ((Frequencies[i] <= lfHighpassFreq) && (Frequencies[i] >= lfLowpassFreq))
                {
                    TotalAmi += RmsAmplitudes[i];
                }
            }
            return TotalAmi;
        }

       
        /// <summary>
        /// Converts index to frequency.
        /// </summary>
        /// <param name="nIndex">Index of the n.</param>
        public double IndexToFrequency(int nIndex)
        {
            
            // Bins above N/2 map to negative frequencies. With fs = 1000 and N = 8, bin 6 gives
            // 750 - 1000 = -250.
            nIndex %= DataSize;
            double frequency = SampleFrequency * nIndex / (DataSize);
            if (nIndex > (DataSize / 2)) // Nyquist limit, the 'negative' frequencies..
            {
                return (frequency - SampleFrequency);
            }
            return frequency;
        }

        /// <summary>
        /// Converts frequency to an index
        /// </summary>
        /// <param name="lfFreq">The frequency</param>
        /// <returns>The index from the frequency</returns>
        public int FrequencyToIndex(double lfFreq)
        {
            if (DataSize == 0)
            {
                return 0;
            }
            // Truncates toward zero, so frequencies between bins fall to the lower bin. At or
            // above fs/2 the index goes past the end of RmsAmplitudes.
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
            if (rmsIndex >= RmsAmplitudes.Count) { return 0.0; }
            return RmsAmplitudes[rmsIndex];
        }

        /// <summary>
        /// Gets the amplitude at an index
        /// </summary>
        /// <param name="nIndex">The index of the value to check</param>
        /// <returns>The amplitude at that index</returns>
        public double AmplitudeAtIndex(int nIndex)
        {
            // The modulo uses DataSize, so the amplitude is taken from all N magnitudes:
            // RmsAmplitudes only has the first N/2 of them.
            nIndex %= DataSize;
            return Magnitudes[nIndex] * Math.Sqrt(2);
        }

        /// <summary>
        /// Calculates DC error and applies to complex domain. Also gets coefficients to apply time domain filters.
        /// </summary>
        /// <param name="TimeDomainFilter">The time domain filter.</param>
        private void ApplyTimeDomainFilter(WindowFunction TimeDomainFilter)
        {
            int i, j;
            double scale = 0.0;
            List<double> coefs = new List<double>();
            double win = 0, summingterm = 0;

            // Each window is a cosine sum w(i) = Σ (-1)^j a_j cos(j·2πi/(N-1)). Window values
            // outside the listed cases leave the samples unchanged.
            switch (TimeDomainFilter)
            {
                case WindowFunction.HANNING:
                    scale = 0.5;
                    coefs.Add(0.5);
                    coefs.Add(0.5);
                    EquivNoiseBandwidth = 1.5;
                    break;
                case WindowFunction.HAMMING:
                    scale = 0.54;
                    coefs.Add(0.54);
                    coefs.Add(0.46);
                    EquivNoiseBandwidth = 1.362826;
                    break;
                case WindowFunction.BLACKMAN_HARRIS:
                    scale = 0.42323;
                    coefs.Add(0.42323);
                    coefs.Add(0.49755);
                    coefs.Add(0.07922);
                    EquivNoiseBandwidth = 1.708538;
                    break;
                case WindowFunction.EXACT_BLACKMAN:
                    scale = 0.4265907136715391;
                    coefs.Add(0.4265907136715391);
                    coefs.Add(0.4965606190885641);
                    coefs.Add(0.07684866723989682);
                    EquivNoiseBandwidth = 1.693699;
                    break;
                case WindowFunction.BLACKMAN:
                    scale = 0.42;
                    coefs.Add(0.42);
                    coefs.Add(0.5);
                    coefs.Add(0.08);
                    EquivNoiseBandwidth = 1.726757;
                    break;
                case WindowFunction.FLAPTOP:
                    scale = 0.215578948;
                    coefs.Add(0.215578948);
                    coefs.Add(0.41663158);
                    coefs.Add(0.277263158);
                    coefs.Add(0.083578947);
                    coefs.Add(0.006947368);
                    EquivNoiseBandwidth = 3.770246506303;
                    break;
                case WindowFunction._4TERM_B_HARRIS:
                    scale = 0.35875;
                    coefs.Add(0.35875);
                    coefs.Add(0.48829);
                    coefs.Add(0.14128);
                    coefs.Add(0.01168);
                    EquivNoiseBandwidth = 2.004353;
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
                    EquivNoiseBandwidth = 2.631905;
                    break;
                case WindowFunction.LOW_SIDEBAND:
                    scale = 0.323215218;
                    coefs.Add(0.323215218);
                    coefs.Add(0.471492057);
                    coefs.Add(0.17553428);
                    coefs.Add(0.028497078);
                    coefs.Add(0.001261367);
                    EquivNoiseBandwidth = 2.215350782519;
                    break;
            }

            WindowedAmplitudes.Clear();
            if (coefs.Count > 0)
            {
                for (i = 0; i < DataSize; i++)
                {

                    summingterm = 0.0;
                    // Uses N-1, so the window is symmetric and both end samples get the edge
                    // value. A single sample divides by zero.
                    win = 2 * Math.PI * i / (DataSize - 1);

                    for (j = 0; j < coefs.Count; j++)
                    {
                        summingterm += Math.Pow(-1, j) * coefs[j] * Math.Cos((j) * win);
                    }

                    // Dividing by a0 (the window's mean) keeps the amplitude of a tone at its
                    // unwindowed level. Samples are overwritten in place before the transform.
                    TimeDomainAmplitudes[i] = (TimeDomainAmplitudes[i] / scale) * summingterm;
                    WindowedAmplitudes.Add(TimeDomainAmplitudes[i]);
                }
            }
        }

        /// <summary>
        /// THD up to five times F0
        /// </summary>
        /// <param name="lfFrequency">The frequency</param>
        /// <returns>The percent difference in amplitude between the THDs and the amplitudes at the frequency</returns>
        public double THD(double lfFrequency)
        {
            double dTotal = 0.0;
            double F0 = 0.0;
            double dNextFreq = 0.0;
            // The /2 cancels in the ratio. Harmonics at or above fs/2 read as zero.
            F0 = AmplitudeAtFrequency(lfFrequency) / 2;
            // The loop starts at the second harmonic, so neither the DC bin nor the fundamental is
            // in the total.
            for (int i = 2; i <= 5; i++)
            {
                dNextFreq = i * lfFrequency;
                dTotal += (AmplitudeAtFrequency(dNextFreq) / 2);
            }
            // -999.99 means there is no fundamental amplitude to compare against.
            if ( 0 == F0 ) { return -999.99; }
            return ((dTotal / F0) * 100);
        }
    }
}
