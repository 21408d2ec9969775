using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Calc
{
    /// <summary>
    /// A container for holding and calculating a DFT from a list passed to the
    /// constructor.
    /// </summary>
    /// <typeparam name="T"> Inherits from a List of any basic data type, double, int, long, string etc</typeparam>
    public class DiscreteFourierTransform<T> where T : IConvertible
    {
        /*********************************************************************
        PUBLIC ACCESSORS
        *********************************************************************/

        #region public accessors

        /// <summary>
        /// public accessor to internal list containing rms aplitude for frequency bands.
        /// See DataSize for the number of bins.
        /// </summary>
        public List<double> RmsAmplitudes { get; private set; }

        /// <summary>
        /// public accessor to internal list containing peak aplitude for frequency bands.
        /// See DataSize for the number of bins.  Legacy.  Fixed data is in RmsAmplitudes
        /// to obtain correct results.
        /// </summary>
        public List<double> PeakAmplitudes { get; private set; }

        /// <summary>
        /// public accessor to internal list containing frequency bands in Hz.
        /// See DataSize for the number of bins.
        /// </summary>
        public List<double> Frequencies { get; private set; }

        /// <summary>
        /// public accessor to the number of bins, DataSize.
        /// </summary>
        public int DataSize { get { return TimeDomainAmplitudes.Count; } private set { } }

        #endregion

        /*********************************************************************
         PUBLIC METHODS
        *********************************************************************/

        #region public methods

        /// <summary>
        /// Constructor for creating a discrete fourier transform from a List of samples
        /// </summary>
        /// <param name="Samples">list</param>
        /// <param name="sampleFrequency">The frequency at which samples were taken</param>
        /// <param name="TimeDomainFilter"></param>
        public DiscreteFourierTransform(List<T> Samples, double sampleFrequency, 
            WindowFunction TimeDomainFilter)
        {
            SampleFrequency = sampleFrequency;
            Magnitudes = new List<double>();
            RmsAmplitudes = new List<double>();
            PeakAmplitudes = new List<double>();
            TimeDomainAmplitudes = new List<double>();
            WindowedAmplitudes = new List<double>();
            DiscreteFourierTransformData = new List<Complex>();
            Frequencies = new List<double>();

            if (Samples.Count == 0)
            {
                throw new ArgumentException(
                    "Data list contains no data, cannot proceed with DFT");
            }

            //convert List to double precision since the Complex class doesn't support
            //single precision (float).
            for (int m = 0; m < Samples.Count; ++m)
                TimeDomainAmplitudes.Add(Convert.ToDouble( Samples[m]));

            // The window is applied in place to TimeDomainAmplitudes before the DFT, so every
            // later result is from windowed data.
            ApplyTimeDomainFilter(TimeDomainFilter);

            //calculate DFT
            for (int k = 0; k < DataSize; ++k)
            {
                DiscreteFourierTransformData.Add(new Complex(0, 0));

                for (int m = 0; m < DataSize; ++m)
                {
                    double angle = (2 * Math.PI) * k * m / DataSize;

                    DiscreteFourierTransformData[k].real +=
                        TimeDomainAmplitudes[m] * Math.Cos(angle);

                    // Subtracting the sine term gives the usual e^(-i2πkm/N) kernel.
                    DiscreteFourierTransformData[k].imaginary -=
                        TimeDomainAmplitudes[m] * Math.Sin(angle);
                }
            }

            //convert complex result to amplitude and frequency
            for (int k = 0; k < DataSize; ++k)
            {
                double temp = DiscreteFourierTransformData[k].real *
                    DiscreteFourierTransformData[k].real +
                    DiscreteFourierTransformData[k].imaginary *
                    DiscreteFourierTransformData[k].imaginary;

                // Dividing by N makes a sine of peak A show as A/2 in each of its two mirror bins.
                Magnitudes.Add(Math.Sqrt(temp) / DataSize);

                //only the first data size/2 peak amplitudes are valid
                if (k < DataSize / 2)
                {
                    // A one-sided bin is doubled to the peak 2·|X|/N; RMS is that peak divided by
                    // √2, which is |X|/N·√2.
                    RmsAmplitudes.Add(Magnitudes[k] * Math.Sqrt(2));
                    PeakAmplitudes.Add(2 * Magnitudes[k]);
                    // Only bins below N/2 are kept, so Frequencies runs from 0 up to just under
                    // SampleFrequency/2.
                    Frequencies.Add(IndexToFrequency(k));
                }
            }
        }

        /// <summary>
        /// calculates the highest amplitude of a frequency then returns the frequency
        /// </summary>
        /// <returns>The frquency with the highest RMS amplitude measured.</returns>
        public double maxAmplitudeFrequency()
        {
            // Passes max first because the overload takes the high bound as its first argument.
            return maxAmplitudeFrequency(Frequencies.Max(), Frequencies.Min());
        }

        /// <summary>
        /// calculates the highest amplitude of a frequency between certain range 
        /// then returns the frequency
        /// </summary>
        /// <param name="lfHighpassFreq"></param>
        /// <param name="lfLowpassFreq"></param>
        /// <returns>The frequency of the greatest amplitude</returns>
        public double maxAmplitudeFrequency(double lfHighpassFreq, double lfLowpassFreq)
        {
            int index = 1;
            // Bin 1 is returned if no bin in the band beats the -999 start value, so an empty band
            // still yields a frequency.
            double maximumAmplitude = -999;

            //don't take into effect the DC portion
            for (int k = 1; k < RmsAmplitudes.Count; ++k)
            {
                if (Frequencies[k] <= lfHighpassFreq &&
                    Frequencies[k] >= lfLowpassFreq &&
                    RmsAmplitudes[k] > maximumAmplitude)
                {
                    maximumAmplitude = RmsAmplitudes[k];
                    index = k;
                }
            }
            return Frequencies[index];
        }

        /// <summary>
        /// calculates the sum off all (RMS) amplitudes from the DFT between the minimum 
        /// and maximum frequencies
        /// </summary>
        /// <returns></returns>
        public double TotalAmplitude()
        {
            return TotalAmplitudeWithinBand(Frequencies.Max(), Frequencies.Min());
        }


        /// <summary>
        /// calculates the sum off all (RMS) amplitudes from the DFT between the range passed in
        /// </summary>
        /// <param name="lfHighpassFreq">highest band of range</param>
        /// <param name="lfLowpassFreq">lowest band of range</param>
        /// <returns>The sum of all RMS amplitudes in the range</returns>
        public double TotalAmplitudeWithinBand(double lfHighpassFreq, double lfLowpassFreq)
        {
            double totalAmplitude = 0;

            //don't take into effect the DC portion
            for (int k = 1; k < RmsAmplitudes.Count; ++k)
            {

                if (Frequencies[k] <= lfHighpassFreq && Frequencies[k] >= lfLowpassFreq)
                    totalAmplitude += RmsAmplitudes[k];
            }

            return totalAmplitude;
        }

        /// <summary>
        /// Get the amplitude at a particular frequency
        /// </summary>
        /// <param name="lfFrequency"></param>
        /// <returns>The amplitude of that frequency, not the index!</returns>
        public double AmplitudeAtFrequency(double lfFrequency)
        {
            // The frequency is truncated to a bin, so a frequency between bins maps to the lower
            // one. A frequency at or above fs/2 has no bin and reads as zero.
            int nIndex = FrequencyToIndex(lfFrequency);
            if (nIndex >= RmsAmplitudes.Count)
                return 0.0;
            return RmsAmplitudes[nIndex];
        }

        /// <summary>
        /// Get the amplitude at a particular index.
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns>amplitude at that frequency index, not the frequency!</returns>
        public double AmplitudeAtIndex(int nIndex)
        {
            nIndex = ((nIndex % DataSize) + DataSize) % DataSize; //make sure we wrap around correctly

            return Magnitudes[nIndex] * Math.Sqrt(2);
        }

        /// <summary>
        /// Computes the THD in percent.
        /// THD = ( sum [i=2 to 5] ( Amplitude[i * lfFrequency] / 2 ) ) / 
        ///       ( Amplitude[lfFrequency] / 2 ) * 100
        /// </summary>
        /// <param name="lfFrequency">The fundamental frequency</param>
        /// <returns>The THD</returns>
        public double THD(double lfFrequency)
        {

            double dividend = 0;
            double divisor = 0;
            double harmonicFreq = 0;

            divisor = AmplitudeAtFrequency(lfFrequency) / 2;
            // The sum starts at the second harmonic, so neither the DC bin nor the fundamental
            // itself is in the dividend.
            for (int i = 2; i <= 5; i++)
            {
                harmonicFreq = i * lfFrequency;
                dividend += AmplitudeAtFrequency(harmonicFreq) / 2;
            }

            // -999.99 marks a zero fundamental amplitude instead of dividing by zero.
            if (0 == divisor)
                return -999.99;

            return dividend / divisor * 100;
        }

        #endregion
        /*********************************************************************
        PRIVATE METHODS AND HELPER MEMBERS
        *********************************************************************/

        #region private methods and helper members

        /// <summary>
        /// Data captured from the DMM in single precision, 
        /// floating point, with more than 2,147,483,647 samples or combinations of 
        /// frequency bins and samples can easily eat through a typical 2GB address space.
        /// </summary>
        private List<double> TimeDomainAmplitudes;

        /// <summary>
        /// Time domain samples after the window function has been applied.
        /// </summary>
        private List<double> WindowedAmplitudes;

        /// <summary>
        /// The magnitude of the FFT bins.
        /// </summary>
        private List<double> Magnitudes;

        /// <summary>
        /// Frequency complex analytics go into this bin.
        /// </summary>
        private List<Complex> DiscreteFourierTransformData;

        /// <summary>
        /// The frequency at which samples were captured. DFT is accurate if the sampling frequency is at least two times
        /// what is being analyzed (nyquist sampling theorem).
        /// </summary>
        private double SampleFrequency;

        /// <summary>
        /// Convert frequency bin index to frequency and take mod such that
        /// index to frequency stays the same regardless of the value of nIndex
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        private double IndexToFrequency(int nIndex)
        {
            nIndex = nIndex % DataSize;//make sure we wrap around correctly
            // With 1000 samples at 48 kHz, bin 10 is 48000·10/1000 = 480 Hz.
            double fl = SampleFrequency * nIndex / DataSize;
            
            //if greater than half the samples then it means it is the negative of this
            //so change the sign of the derived frequency
            if (nIndex > (DataSize / 2))
            {
                //always going to be a negative freq so take it away from sample frequency
                return (fl- SampleFrequency);
            }
            else
            {
                return fl;
            }
             
        }

        /// <summary>
        /// Convert frequency in hz to frequency bin index
        /// </summary>
        /// <returns></returns>
        private int FrequencyToIndex(double lfFreq)
        {
            // Truncation means 485 Hz at 48 kHz with 1000 samples maps to bin 10.
            return (DataSize == 0) ? 0 : (int)(lfFreq * DataSize / SampleFrequency);
        }

        /// <summary>
        /// Time domain filters are used to remove any sudden transients in the time domain which would
        /// cause the measurement of the frequency to be off. They do not distort the amplitude relationships
        /// between the frequencies in the bands.
        /// </summary>
        /// <param name="TimeDomainFilter"></param>
        private void ApplyTimeDomainFilter(WindowFunction TimeDomainFilter)
        {
            int m, k;
            double dtmp = 0;
            double phi = 0, scale = 0;
            List<double> coefficients = new List<double>();

            // An unlisted window leaves coefficients empty, so samples pass through unwindowed.
            switch (TimeDomainFilter)
            {
                case WindowFunction.HANNING: //switch you case based on what filer was selected.
                    scale = 0.5;
                    coefficients.Add( 0.5);
                    coefficients.Add( 0.50 );
                    break;
                case WindowFunction.HAMMING:
                    scale = 0.54;
                    coefficients.Add( 0.54);
                    coefficients.Add( 0.46 );
                    break;
                case WindowFunction.BLACKMAN_HARRIS:
                    scale = 0.42323;
                    coefficients.Add( 0.42323);
                    coefficients.Add( 0.49755);
                    coefficients.Add( 0.07922);
                    break;
                case WindowFunction.EXACT_BLACKMAN:
                    scale = 0.4265907136715391;
                    coefficients.Add( 0.4265907136715391);
                    coefficients.Add( 0.4965606190885641);
                    coefficients.Add( 0.07684866723989682);
                    break;
                case WindowFunction.BLACKMAN:
                    scale = 0.42;
                    coefficients.Add( 0.42);
                    coefficients.Add( 0.5);
                    coefficients.Add( 0.08);
                    break;
                case WindowFunction.FLAPTOP:
                    scale = 0.215578948;
                    coefficients.Add( 0.215578948);
                    coefficients.Add( 0.41663158);
                    coefficients.Add( 0.277263158);
                    coefficients.Add( 0.083578947);
                    coefficients.Add( 0.006947368);
                    break;
                case WindowFunction._4TERM_B_HARRIS:
                    scale = 0.35875;
                    coefficients.Add( 0.35875);
                    coefficients.Add( 0.48829);
                    coefficients.Add( 0.14128);
                    coefficients.Add( 0.01168);
                    break;
                case WindowFunction._7TERM_B_HARRIS:
                    scale = 0.27105140069342415;
                    coefficients.Add(0.27105140069342415);
                    coefficients.Add(0.43329793923448606);
                    coefficients.Add(0.21812299954311062);
                    coefficients.Add(0.0659254463880309);
                    coefficients.Add(0.010811742098372268);
                    coefficients.Add(0.0007765848252250934);
                    coefficients.Add(0.000013887217350903198);
                    break;
                case WindowFunction.LOW_SIDEBAND:
                    scale = 0.323215218;
                    coefficients.Add( 0.323215218);
                    coefficients.Add( 0.471492057);
                    coefficients.Add( 0.17553428);
                    coefficients.Add( 0.028497078);
                    coefficients.Add( 0.001261367);
                    break;
            }

            WindowedAmplitudes.Clear(); //clear out collection 

            if (coefficients.Count > 0)
            {
                for (m = 0; m < DataSize; m++)
                {
                    dtmp = 0;
                    // Dividing by N-1 makes the window symmetric, with both ends at phi 0 and 2π;
                    // a single sample divides by zero.
                    phi = 2 * Math.PI * m / (DataSize - 1);
                    for (k = 0; k < coefficients.Count; k++)
                    {
                        // Alternating signs give a0 - a1·cos φ + a2·cos 2φ - …, the usual
                        // cosine-sum window.
                        dtmp += Math.Pow(-1, k) * coefficients[k] * Math.Cos(k * phi);
                    }

                    // Dividing by scale, the first coefficient, which is the window mean, restores
                    // amplitude lost to windowing; Hanning at its centre gives (x/0.5)·1 = 2x.
                    TimeDomainAmplitudes[m] = (TimeDomainAmplitudes[m] / scale) * dtmp;
                    // WindowedAmplitudes copies the samples that were changed in place above.
                    WindowedAmplitudes.Add(TimeDomainAmplitudes[m]); //let the windowned samples in a new collection
                }
            }
        }
        #endregion
    }
}
