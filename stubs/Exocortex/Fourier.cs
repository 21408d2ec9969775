// Stand-in for the Exocortex.DSP library's Fourier class (not served): only the called
// FFT(float[], int, FourierDirection) overload, handing the transform on to FftSharp.
using System.Numerics;

namespace Exocortex.DSP
{
    public static class Fourier
    {
        /// <summary>
        /// In-place complex FFT of interleaved [re0, im0, re1, im1, ...] data; length is the number
        /// of complex values and must be a power of two. Neither direction is scaled.
        /// </summary>
        public static void FFT(float[] data, int length, FourierDirection direction)
        {
            // The backward transform is the conjugate of the forward transform of the conjugate.
            float sign = direction == FourierDirection.Forward ? 1 : -1;
            Complex[] values = new Complex[length];
            for (int i = 0; i < length; i++)
                values[i] = new Complex(data[2 * i], sign * data[2 * i + 1]);
            FftSharp.FFT.Forward(values);
            for (int i = 0; i < length; i++)
            {
                data[2 * i] = (float)values[i].Real;
                data[2 * i + 1] = (float)(sign * values[i].Imaginary);
            }
        }
    }
}
