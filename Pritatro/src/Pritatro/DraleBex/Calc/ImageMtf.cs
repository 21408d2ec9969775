/*
 * Measures a frequency response for each black/white block pair in a bitmap using the slanted-edge
 * method. The edge between a dark and a bright block is projected into a 4x supersampled profile,
 * then differentiated, windowed and transformed. calcImageMtf runs a fixed chain: grayscale
 * conversion, quarter-scale OpenCV template matching for rough positions, a widened search window,
 * a variance-based fine search, an optional nudge on small images, a measurement rectangle, and
 * then the per-region edge analysis that ends in mtfCalc. The steps communicate through the shared
 * region array, which aliases the caller's array, so each step depends on fields an earlier one
 * set. Per-region problems are OR-ed into errorCode bits, and the one explicit exception comes
 * from template matching.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Pritatro.DraleBex.Calc
{
    /// <summary>
    /// Wraps one bitmap and writes its results into an MtfRegion array supplied on each call. The
    /// helper methods index the region field directly instead of taking it as a parameter, so two
    /// overlapping calls on one instance would share it.
    /// </summary>
    public class ImageMtf
    {
        /// <summary>
        /// Names for the five slots RoughLocationOpenCV fills. Index 0 is the block nearest the
        /// image centre. Indices 1 to 4 are the blocks above-left, above-right, below-left and
        /// below-right of it, judged by StartX and StartY in image coordinates where Y grows
        /// downward. The declaration order matches those indices.
        /// </summary>
        public enum Regions { Center, UpperLeft, UpperRight, LowerLeft, LowerRight }

        private enum blockColor { White, Black }
        
        // Save bitmap image in class variable
        private Bitmap image;

        /// <summary>
        /// Working view of the caller's regions array, set at the start of calcImageMtf. Its Length
        /// is both the number of regions processed and the number of template matches
        /// RoughLocationOpenCV requires before it accepts the result. Slots above index 4 are never
        /// written by the quadrant logic there.
        /// </summary>
        private MtfRegion[] region;

        // Class constructor 
        public ImageMtf(Bitmap bmImage)
        {
            // Keeps the caller's Bitmap reference rather than a copy, and the finalizer disposes
            // it, so the bitmap's lifetime becomes tied to this object.
            image = bmImage;
        }       
        
        // Class destructor
        ~ImageMtf()
        {
            // Runs when the garbage collector finalizes the instance, at an unpredictable time,
            // and disposes the bitmap passed to the constructor even if the caller still holds a
            // reference to it.
            image.Dispose();
        }

        // Calculate MTF values for each Region. 
        public int calcImageMtf(SearchInfo searchData, double mtfInterpolatePoint, double pixelSizeInMM, ref MtfRegion[] regions)
        {
            // Stays 0 throughout. A failure to locate blocks surfaces as an exception from
            // RoughLocationOpenCV, and everything else is reported per region through errorCode
            // bits.
            int iReturnError = 0;
            bool bImageLandscape;
            byte[,] bytesGrayscale = null;
            // Arrays are reference types, so region and regions are the same array, and every
            // field the helpers write is visible to the caller through regions after the call.
            region = regions;
            int NumberOfRegions = region.Length;

            // Convert Bitmap into a grayscale byte array that will be used for processing from here on out.
            BitMapToGrayscaleByteArray(out bytesGrayscale);

            // Locate the 4 black and white blocks using OpenCV. 
            RoughLocationOpenCV(searchData);

            // Check if black region is adjancent to use which coordinate to find difference in.
            if (Math.Abs(region[0].whiteX - region[0].blackX) < Math.Abs(region[0].whiteY - region[0].blackY))
            {
                // Orientation comes from region[0] only, as RoughLocationOpenCV placed it. In a
                // portrait layout black and white share X and are stacked in Y, so the X gap is
                // the smaller one. For example, whiteX = blackX = 400, whiteY = 560, blackY = 440
                // gives 0 < 120, which is portrait. Equal gaps fall to the else branch and count
                // as landscape.
                bImageLandscape = false;
            }
            else
            {
                bImageLandscape = true;
            }

            // Setup the inputs for detail searching.
            setDetailSearchInput(searchData, bImageLandscape);

            // Perform fine search to accurately find black/white blocks
            FineSearch(bytesGrayscale, searchData);

            // Refuse possible error
            if (searchData.ImageWidth * searchData.ImageHeight < 3840 * 500) //image is smaller than 1920x1000
            {
                // This pass runs only for images below 3840 × 500 = 1,920,000 pixels. A region is
                // re-adjusted when its two blocks have drifted apart across the pairing axis by
                // more than a tenth of the search size. For example, in landscape with Y_Search =
                // 100, whiteY = 300 and blackY = 315 differ by 15 > 10, so MinorLandscapeAdjust
                // runs for that region.
                for (int i = 0; i < NumberOfRegions; i++)
                {
                    if (bImageLandscape)
                    {
                        if (Math.Abs(region[i].whiteY - region[i].blackY) > 0.1 * searchData.Y_Search)
                        {
                            MinorLandscapeAdjust(bytesGrayscale, searchData, i);
                        }
                    }
                    else
                    {
                        if (Math.Abs(region[i].whiteX - region[i].blackX) > 0.1 * searchData.X_Search)
                        {
                            MinorPortraitAdjust(bytesGrayscale, searchData, i);
                        }
                    }
                }
            }

            // Find an appropriate region for measurement
            for (int i = 0; i < NumberOfRegions; i++)
            {
                // Turns each region's refined white/black positions into the mtfStart/mtfEnd
                // rectangle that every later per-region step reads. It has to follow the fine
                // search and the optional adjustment because it consumes their whiteX/Y and
                // blackX/Y.
                FindMtfRegion(searchData, i, bImageLandscape);
            }

            int region_size = 0;
            // X_SIZE and Y_SIZE are four search blocks wide, the longest span FindMtfRegion lets a
            // rectangle keep, and the literal 4 passed below is the oversampling factor. For
            // example, X_Search = 64 gives X_SIZE = 256, a supersampled buffer of 1024 samples and
            // 512 DFT bins. The arrays allocated here are replaced by the ones each step returns.
            int X_SIZE = 4 * searchData.X_Search;
            int Y_SIZE = 4 * searchData.Y_Search;
            Complex[] FFT = new Complex[4 * X_SIZE / 2];
            int[] PEAK = new int[Y_SIZE];
            double[,] DIFF = new double[X_SIZE, Y_SIZE];
            double[] FFT_ABS = new double[4 * X_SIZE / 2];
            double[] SUPER = new double[4 * X_SIZE];
            double[] SUPER_DIF = new double[4 * X_SIZE];

            // Per region, the data flows as follows. findDifference gives pixel-to-pixel
            // differences across the edge, and alignDiffPeaks finds the edge position on each line
            // as PEAK. calcRegionCenter and calcRegionRotation turn PEAK into a centre and a slant
            // angle, and superSample uses that angle to build a 4x profile. The profile is then
            // differentiated, centred and windowed, transformed, normalised, and finally
            // interpolated into mtfCalc.
            for (int index = 0; index < NumberOfRegions; index++)
            {
                // region_size is the supersampled profile length, four times the rectangle's span
                // across the edge (X in landscape, Y in portrait). For example, mtfStartX = 100
                // and mtfEndX = 228 give 512. It is passed on as Window1, so the DFT sums over
                // this many samples.
                if (bImageLandscape)
                    region_size = 4 * (region[index].mtfEndX - region[index].mtfStartX);
                else
                    region_size = 4 * (region[index].mtfEndY - region[index].mtfStartY);

                // Calculate/find the row-by-row difference 
                DIFF = findDifference(bytesGrayscale, bImageLandscape, index, X_SIZE, Y_SIZE);

                // Align all of the data by shifting the data around, so the line pair is straight.
                PEAK = alignDiffPeaks(DIFF, bImageLandscape, index, X_SIZE, Y_SIZE);

                // Determine the center of the mtf region.
                calcRegionCenter(bytesGrayscale, PEAK, searchData, bImageLandscape, index);

                // Calculate rotation to understand how skewed the line pair is
                calcRegionRotation(PEAK, bImageLandscape, index);

                // Super Sampling
                SUPER = superSample(bytesGrayscale, bImageLandscape, index, X_SIZE, Y_SIZE, 4, region_size);

                // Calculate difference after oversampling
                SUPER_DIF = calcDiffSuperSample(SUPER, index, X_SIZE, 4, region_size);

                // Windowing()
                SUPER_DIF = alignDiffPeaksAndHamming(SUPER_DIF, index, X_SIZE, 4, region_size);

                // Performs DFT 
                FFT = fft(SUPER_DIF, index, X_SIZE, 4, region_size);

                // Calculates the absolute value of the DFT array
                FFT_ABS = absFft(FFT, index, X_SIZE, 4);

                // Interpolate the FFT if required
                calcMTFInterPoint(FFT_ABS, mtfInterpolatePoint, pixelSizeInMM, index, X_SIZE, 4);
            }

            return iReturnError;
        }
        /// <summary>
        /// Converts the normalised spectrum into one response value at mtfInterpolatePoint. Bin f
        /// of the OS·X_SIZE-point DFT, over samples spaced pixelSizeInMM/OS apart, sits at f /
        /// (X_SIZE · pixelSizeInMM), so with pixel size in millimetres v is in cycles per
        /// millimetre. The result interpolates in a straight line between the two bins that bracket
        /// the target.
        /// </summary>
        private void calcMTFInterPoint(double[] FFT_ABS, double mtfInterpolatePoint, double pixelSizeInMM, int index, int X_SIZE, int OS)
        {
            // Starts at 1 so that v[i - 1] and FFT_ABS[i - 1] exist when the interpolation runs.
            int i = 1;
            double[] v = new double[OS * X_SIZE / 2];

            for (int f = 0; f < OS * X_SIZE / 2; f++)
            {
                v[f] = f / (X_SIZE * pixelSizeInMM);
            }

            // Finds the first bin at or above the target, up to X_SIZE/2 - 1, the last bin absFft
            // fills. Reaching that bound pins i there and writes the marker 1000.0 into v[i],
            // which ends the loop and tells the code below the target was out of range. For
            // example, with X_SIZE = 256 and pixelSizeInMM = 0.005, bins are 0.78125 apart, and a
            // target of 10 stops at i = 13 (10.156), with v[12] = 9.375.
            while (v[i] < mtfInterpolatePoint)
            {
                i++;
                if (i >= X_SIZE / 2 - 1)
                {
                    i = X_SIZE / 2 - 1;
                    v[i] = 1000.0;
                }
            }

            // An out-of-range target leaves mtfCalc at 0. Continuing the example, the weight is
            // (10 − 9.375) / 0.78125 = 0.8, so mtfCalc = FFT_ABS[12] + 0.8 · (FFT_ABS[13] −
            // FFT_ABS[12]).
            region[index].mtfCalc = 0.0;
            if (v[i] != 1000.0)
            {
                region[index].mtfCalc = (FFT_ABS[i] - FFT_ABS[i - 1]) * (mtfInterpolatePoint - v[i - 1]) / (v[i] - v[i - 1])
                                        + FFT_ABS[i - 1];
            }
        }
        /// <summary>
        /// Divides the magnitude of each bin by the magnitude of bin 0, so the curve starts at 1.0
        /// whenever bin 0 is non-zero. Only bins below X_SIZE/2 are computed. Entries from X_SIZE/2
        /// to the end of the OS·X_SIZE/2 array stay 0, matching the range calcMTFInterPoint
        /// searches.
        /// </summary>
        private double[] absFft(Complex[] FFT, int index, int X_SIZE, int OS)
        {
            //take absolute value while normalizing with zeroth of DFT.
            double fDivide = Complex.abs(FFT[0]);
            double[] FFT_ABS = new double[OS * X_SIZE / 2];

            // A zero bin 0 would make the division undefined; the tiny divisor keeps it defined,
            // and bit 128 marks the region.
            if (fDivide == 0) 
            {
                fDivide = 0.000001;
                region[index].errorCode = region[index].errorCode | 128;
            }
 
            for (int f = 0; f < X_SIZE / 2; f++)
            {
                FFT_ABS[f] = Complex.abs(FFT[f]) / fDivide;
            }
            return FFT_ABS;
        }
        
        /// <summary>
        /// This is a direct discrete Fourier transform, not a fast one. Bin i accumulates
        /// SUPER_DIF[j] times Complex.exp(com00 · i · j) for j below Window1, where com00 = −cj ·
        /// 2π / (OS · X_SIZE). Samples from Window1 on are left out, but the length in the exponent
        /// stays OS · X_SIZE, so the bin spacing depends on X_SIZE alone and not on the region's
        /// span. The cost is bins × Window1 exponentials, for example 512 × 512 = 262,144 for
        /// X_SIZE = 256 and a 512-sample window.
        /// </summary>
        private Complex[] fft(double[] SUPER_DIF, int index, int X_SIZE, int OS, int Window1)
        {
            // This algorithm calculates Discrete Fourier Transform (DFT).
            Complex[] FFT = new Complex[OS * X_SIZE / 2];
            Complex cj = new Complex(0, 1);
            Complex com0 = new Complex(0, 0);
            Complex com1 = new Complex(0, 0);
            Complex com2 = new Complex(0, 0);
            Complex com3 = new Complex(0, 0);
            Complex com = new Complex(0, 0);
            Complex com00 = new Complex(0, 0);
            Complex com01 = new Complex(0, 0);
            Complex com02 = new Complex(0, 0);


            for (int i = 0; i < OS * X_SIZE / 2; i++) 
                FFT[i] = new Complex(0, 0);
            

            // Angular step 2π / (OS · X_SIZE) as a real-valued Complex. Multiplied by −cj, it
            // becomes the purely imaginary exponent rate shared by all bins.
            com3 = new Complex(2 * Math.PI / (OS * X_SIZE), 0);
            com00 = -cj * com3;

            for (int i = 0; i < OS * X_SIZE / 2; i++)
            {
                FFT[i].real = 0;
                FFT[i].imaginary = 0;
                // Only the real part of com0 is set, and its imaginary part stays 0 from
                // construction, so com02 equals com00 scaled by the bin index i. com1 is built the
                // same way for the sample index j.
                com0.real = i;
                com02 = com00 * com0;
                for (int j = 0; j < Window1; j++)
                {
                    com1.real = j;
                    com2.real = SUPER_DIF[j];
                    com = com2 * Complex.exp(com02 * com1);
                    FFT[i] = FFT[i] + com;
                }
            }
            return FFT;
        }
        
        /// <summary>
        /// Centres the derivative profile on its strongest sample and tapers it. The peak search is
        /// limited to the middle half of the window, [Window1/4, 3·Window1/4). Samples are then
        /// moved by new_Peak − Window1/2 so the peak lands at Window1/2, and the result is
        /// multiplied by a Hamming-shaped raised cosine that covers the central 90 % and is zero
        /// outside it. The returned array has OS · X_SIZE entries, all zero beyond Window1.
        /// </summary>
        private double[] alignDiffPeaksAndHamming(double[] SUPER_DIF, int index, int X_SIZE, int OS, int Window1)
        {
            int Peak = 0;
            int new_Peak = 0;
            double maxValue = 0;
            double[] hammingWindow = new double[OS * X_SIZE];
            double[] hammingWindow1 = new double[OS * X_SIZE];
            double[] DIF_new = new double[OS * X_SIZE];

            int startPoint = Window1 / 4;
            int endPoint = 3 * Window1 / 4;

            //Find Max(the darkest spot. for finding edgest spread function)
            for (int i = startPoint; i < endPoint; i++)
            {
                if (Math.Abs(SUPER_DIF[i]) > maxValue)
                {
                    maxValue = Math.Abs(SUPER_DIF[i]);
                    new_Peak = i;
                }
            }

            //Align SUPER_DIF to central
            for (int j = 0; j < OS * X_SIZE; j++)
            {
                DIF_new[j] = 0;
            }
            // For example, with Window1 = 512, a peak found at 300 gives Peak = 44, so
            // SUPER_DIF[300] lands in DIF_new[256]. Samples that would move below index 0 or past
            // the buffer are dropped, and positions nothing moves into stay 0.
            Peak = new_Peak - Window1 / 2;

            for (int j = 0; j < Window1 - 2; j++)
            {
                if (j - Peak >= 0 && j - Peak < OS * X_SIZE)
                {
                    DIF_new[j - Peak] = SUPER_DIF[j];
                }
            }
            //Add hamming window to DIF_new
            int hamWidth = (int)(0.90 * Window1 / 2.0);

            // With Window1 = 512, hamWidth is (int)(0.9 · 256) = 230. Indices below 26 and from
            // 486 up get weight 0. In between, the weight is 0.54 + 0.46·cos(π(i − 256)/230),
            // which is 1.0 at the centre and 0.08 at both ends.
            for (int i = 0; i < (int)(Window1 / 2 - hamWidth); i++)
        {
                hammingWindow[i] = 0.0;
            }
            for (int i = (int)(Window1 / 2 - hamWidth); i < Window1 / 2 + hamWidth; i++)
            {
                hammingWindow[i] = 0.54 + 0.46 * Math.Cos(Math.PI * (i - Window1 / 2) / hamWidth);
            }
            for (int i = (int)(Window1 / 2 + hamWidth); i < Window1; i++)
            {
                hammingWindow[i] = 0.00;
            }
            for (int i = 0; i < Window1; i++)
            {
                hammingWindow1[i] = DIF_new[i] * hammingWindow[i];
            }
            return hammingWindow1;
        }
        
        /// <summary>
        /// Central difference (SUPER[i+1] − SUPER[i−1]) / 2 for 1 ≤ i &lt; Window1 − 1; the first
        /// sample, the last sample, and everything from Window1 on stay 0. For example, SUPER[9] =
        /// 40 and SUPER[11] = 200 give 80 at index 10. Unlike the forward difference in
        /// findDifference, the value is centred on sample i itself.
        /// </summary>
        private double[] calcDiffSuperSample(double[] SUPER, int index, int X_SIZE, int OS, int Window1)
        {
            double[] SUPER_DIF = new double[OS * X_SIZE];

            for (int i = 0; i < OS * X_SIZE; i++)
            {
                SUPER_DIF[i] = 0;
            }

            for (int i = 1; i < Window1 - 1; i++)
            {
                SUPER_DIF[i] = (SUPER[i + 1] - SUPER[i - 1]) / 2;
            }

            return SUPER_DIF;
        }
        
        /// <summary>
        /// Builds the edge profile at OS times the pixel resolution. For each line crossing the
        /// edge (a column in portrait, a row in landscape), the line's distance from the
        /// rectangle's middle times OS·tan(rotation), rounded, gives its shift in sub-pixel bins.
        /// Each pixel on the line lands in bin OS·(its offset from the rectangle start) + shift,
        /// and bins are then averaged. Because lines at different distances are shifted by
        /// different fractions of a pixel, the bins between multiples of OS get filled.
        /// </summary>
        private double[] superSample(byte[,] bytesGrayscale, bool bLandscape, int index, int X_SIZE, int Y_SIZE, int OS, int Window1)
        {
            int MID = 0;
            int shift = 0;
            int[] count = new int[OS * X_SIZE];
            double tan = 0;
            double slope = 0;
            double[] SUPER = new double[OS * X_SIZE];

            if (!bLandscape) //portrait
            {
                MID = (region[index].mtfStartX + region[index].mtfEndX) / 2; //Windowing x coordinate in middle of x start and end

                tan = Math.Tan((Math.PI / 180) * region[index].rotation);
                // tan is exactly 0 for an unrotated edge; the small replacement keeps 1.0 / tan
                // finite in the next check. With so small a slope no line is shifted, so only
                // every OS-th bin receives pixels, and the rest are filled by copying and flagged
                // with bit 512.
                if (tan == 0.0) 
                    tan = 0.000001;

                // Bit 256 marks a slant at which fewer than OS lines pass before the shift grows
                // by a whole pixel. |1/tan| < 4 means an angle above about 14.04 degrees, since
                // atan(0.25) ≈ 14.04°.
                if ((int)Math.Abs(1.0 / tan) < OS)
                    region[index].errorCode = region[index].errorCode | 256;

                slope = OS * tan;

                for (int j = 0; j < OS * Y_SIZE; j++)
                {
                    SUPER[j] = 0;
                    count[j] = 0;
                }

                for (int j = region[index].mtfStartX; j < region[index].mtfEndX; j++)
                {
                    // Reuses tan for this line's shift in bins. For example, rotation 2° gives tan
                    // ≈ 0.0349 and slope ≈ 0.140, so a column 50 pixels from MID shifts by 6.98,
                    // rounded to 7 bins, which is 1.75 pixels.
                    tan = slope * (MID - j);

                    // Rounds to nearest with halves away from zero, because the int cast truncates
                    // toward zero: 2.5 → 3.0 → 3, and −2.6 → −3.1 → −3.
                    if (tan >= 0)
                        shift = (int)(tan + 0.5);
                    else
                        shift = (int)(tan - 0.5);

                    // k walks the profile in steps of OS, so pixel m sits at OS · (m − mtfStartY)
                    // before the shift. Bins pushed below 0 or past the buffer are skipped and not
                    // counted.
                    int k = 0;
                    for (int m = region[index].mtfStartY; m < region[index].mtfEndY; m++)
                    {
                        int n = k + shift;

                        if (n >= 0 && n < OS * Y_SIZE)
                        {
                            SUPER[n] = SUPER[n] + bytesGrayscale[j, m];
                            count[n]++;
                        }
                        k = k + OS;
                    }
                }

                // Divides each bin by its pixel count. An empty bin copies its left neighbour,
                // which is already averaged, and sets bit 512; an empty bin 0 has no neighbour, so
                // it stays 0 and is flagged the same way.
                for (int j = 0; j < Window1; j++)
                {
                    if (count[j] != 0)
                    {
                        SUPER[j] = SUPER[j] / count[j];
                    }
                    else
                    {
                        if (j == 0)
                        {
                            region[index].errorCode = region[index].errorCode | 512;
                        }
                        else
                        {
                            SUPER[j] = SUPER[j - 1];
                            region[index].errorCode = region[index].errorCode | 512;
                        }
                    }
                }
            }
            else //landscape
            {
                // Landscape mirrors the portrait branch with the axes swapped. The profile runs
                // along X, each row k is shifted by its distance from the middle row, and pixels
                // step along the row in increments of OS bins.
                MID = (region[index].mtfStartY + region[index].mtfEndY) / 2; //Windowing y coordinate in middle of y start and end

                tan = Math.Tan((Math.PI / 180) * region[index].rotation);
                if (tan == 0.0)
                    tan = 0.000001;

                if ((int)Math.Abs(1.0 / tan) < OS)
                    region[index].errorCode = region[index].errorCode | 256;

                slope = OS * tan;

                for (int k = 0; k < OS * X_SIZE; k++)
                {
                    SUPER[k] = 0;
                    count[k] = 0;
                }

                for (int k = region[index].mtfStartY; k < region[index].mtfEndY; k++)
                {
                    tan = slope * (MID - k);

                    if (tan >= 0)
                        shift = (int)(tan + 0.5);
                    else
                        shift = (int)(tan - 0.5);

                    int n = 0;
                    for (int j = region[index].mtfStartX; j < region[index].mtfEndX; j++)
                    {
                        int m = n + shift;
                        if (m >= 0 && m < OS * X_SIZE)
                        {
                            SUPER[m] = SUPER[m] + bytesGrayscale[j, k];
                            count[m]++;
                        }
                        n = n + OS;
                    }
                }

                for (int j = 0; j < Window1; j++)
                {
                    if (count[j] != 0)
                    {
                        SUPER[j] = SUPER[j] / count[j];
                    }
                    else
                    {
                        if (j == 0)
                        {
                            region[index].errorCode = region[index].errorCode | 512;
                        }
                        else
                        {
                            SUPER[j] = SUPER[j - 1];
                            region[index].errorCode = region[index].errorCode | 512;
                        }
                    }
                }
            }
            return SUPER;
        }       
        
        /// <summary>
        /// Fits a least-squares line PEAK[k] = a·k + b over the rectangle's lines and stores
        /// atan(a) in degrees as rotation, where a = (r·Σk·PEAK − ΣPEAK·Σk) / (r·Σk² − (Σk)²). For
        /// example, PEAK = 10, 10, 11, 11, 12 for k = 0..4 gives Σk = 10, ΣPEAK = 54, Σk·PEAK = 113
        /// and Σk² = 30. Then a = (565 − 540) / (150 − 100) = 0.5, and rotation ≈ 26.57°.
        /// </summary>
        private void calcRegionRotation(int[] PEAK, bool bLandscape, int index)
        {
            double x = 0, y = 0, xy = 0, n = 0, x2 = 0, x0 = 0;
            int r = 0, k = 0;

            if (!bLandscape)
            {
                r = region[index].mtfEndX - region[index].mtfStartX;
                //linear regression
                for (k = 0; k < region[index].mtfEndX - region[index].mtfStartX; k++)
                {
                    x += k;
                    y += PEAK[k];
                    xy += k * PEAK[k];
                    x2 += k * k;
                }

                // The denominator is zero when fewer than two lines are available. The stored 90
                // then goes through the same atan conversion below, which gives about 89.36
                // degrees.
                if (r * x2 - x * x == 0)
                {
                    region[index].rotation = 90;
                }
                else
                {
                    region[index].rotation = (r * xy - y * x) / (r * x2 - x * x);
                }
                //a*x
                region[index].rotation = (180 / Math.PI) * Math.Atan(region[index].rotation); //convert to angle in degrees
            }
            else
            {
                r = region[index].mtfEndY - region[index].mtfStartY;
                //linear regression
                for (k = 0; k < region[index].mtfEndY - region[index].mtfStartY; k++)
                {
                    x += k;
                    y += PEAK[k];
                    xy += k * PEAK[k];
                    x2 += k * k;
                }

                if (r * x2 - x * x == 0)
                {
                    region[index].rotation = 90;
                }
                else
                {
                    region[index].rotation = (r * xy - y * x) / (r * x2 - x * x);
                }
                //a*x
                region[index].rotation = (180 / Math.PI) * Math.Atan(region[index].rotation); //convert to angle in degrees
            }
        }

        /// <summary>
        /// Estimates the region centre in two ways. Along the profile axis (Y in portrait, X in
        /// landscape), it is the mean of PEAK plus mtfStart plus 1, clamped into the rectangle.
        /// Across that axis, four scans with an 8 × 8 box find the outer side edges of the
        /// black/white pair on lines half a search block either side of that centre, and their
        /// average becomes the other coordinate. In both orientations bit 16 flags X problems and
        /// bit 32 flags Y problems.
        /// </summary>
        private void calcRegionCenter(byte[,] bytesGrayscale, int[] PEAK, SearchInfo searchData, bool bLandscape, int index)
        {
            int box_x = 8;
            int box_y = 8;

            long sum1 = 0;
            long sum2 = 0;
            int lower_limit = 0;
            int upper_limit = 0;
            int sign = 0;
            int NewX_Search = searchData.X_Search / 2;
            int NewY_Search = searchData.Y_Search / 2;
            int wBoxHeight = 0;
            int wBoxWidth = 0;
            int newX = 256;
            int newY = 0;
            int YverticalX = 0;
            int XVerticalY = 0;
            // Minimum box response treated as a real edge; a scan whose best |sum| stays below
            // this sets the error bit. Each half of the box covers 32 pixels, so a uniform step of
            // 8 grey levels across the box already reaches 32 × 8 = 256.
            long sum = 256; // calculate the sum of pixel values for each squarevalue

            sum1 = 0;
            sum2 = 0;


            sum1 = 0;
            if (!bLandscape)
            {
                for (int i = 0; i < region[index].mtfEndX - region[index].mtfStartX; i++)
                {
                    sum1 = sum1 + PEAK[i];
                }

                sum1 = sum1 / (region[index].mtfEndX - region[index].mtfStartX);

                // Integer mean of the edge positions. For example, PEAK values summing to 1234
                // over 40 columns give 30, so centerY = mtfStartY + 31.
                region[index].centerY = (int)(sum1 + region[index].mtfStartY + 1);

                if (region[index].centerY < region[index].mtfStartY)
                {
                    region[index].centerY = (region[index].mtfEndY + region[index].mtfStartY) / 2;
                    region[index].errorCode = region[index].errorCode | 32;
                }
                if (region[index].centerY > region[index].mtfEndY)
                {
                    region[index].centerY = (region[index].mtfEndY + region[index].mtfStartY) / 2;
                    region[index].errorCode = region[index].errorCode | 32;
                }

                sum2 = 0;
                // lower_limit and upper_limit are the smaller and larger of whiteX and blackX, the
                // left ends of the two patches. The outer edges being sought therefore lie near
                // lower_limit and upper_limit + X_Search.
                if (region[index].whiteX <= region[index].blackX)
                {
                    lower_limit = region[index].whiteX;
                    upper_limit = region[index].blackX;
                }
                else
                {
                    lower_limit = region[index].blackX;
                    upper_limit = region[index].whiteX;
                }

                // The first scan walks leftward from lower_limit + X_Search/2 to just above
                // lower_limit − X_Search/2, clipped to the image, on rows starting at centerY +
                // Y_Search/2. Here wBoxWidth holds the scan's start and wBoxHeight its end.
                wBoxWidth = lower_limit + searchData.X_Search / 2;
                if (wBoxWidth >= searchData.ImageWidth - box_x)
                {
                    wBoxWidth = searchData.ImageWidth - box_x - 1;
                }
                wBoxHeight = lower_limit - searchData.X_Search / 2;
                if (wBoxHeight < 0)
                {
                    wBoxHeight = 0;
                }
                // The box sums its right four columns minus its left four over 8 rows, so its
                // magnitude peaks where a vertical boundary sits in the box middle. Each new
                // maximum records x + 4. Once the response stops rising after the maximum has
                // passed 256, the loop records x − 1 + 4 and stops; for example, responses 100,
                // 400, 900, 700 stop on the fourth step.
                for (int x = wBoxWidth; x > wBoxHeight; x--)
                {
                    sum1 = 0;
                    sign = +1;
                    for (int i = 0; i < box_x; i++)
                    {
                        if (i < box_x / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = +1;
                        }
                        for (int j = 0; j < box_y; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[x + i, j + region[index].centerY + NewY_Search];
                        }
                    }
                    // Abs lets both dark-to-bright and bright-to-dark boundaries register as
                    // strong responses.
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        YverticalX = x + box_x / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        YverticalX = x - 1 + box_x / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 16;
                }
                // newX accumulates the four edge positions; the division by 4 after the last scan
                // averages them.
                newX = YverticalX;
                sum2 = 0;

                // The second scan walks rightward from upper_limit + X_Search/2 toward upper_limit
                // + 3·X_Search/2 on the same rows, looking for the outer edge of the right-hand
                // patch. Both bounds are clipped so the 8-pixel box stays inside the image width.
                wBoxWidth = upper_limit + searchData.X_Search / 2;
                if (wBoxWidth >= searchData.ImageWidth - box_x)
                {
                    wBoxWidth = searchData.ImageWidth - box_x - 1;
                }
                wBoxHeight = upper_limit + 3 * searchData.X_Search / 2;
                if (wBoxHeight >= searchData.ImageWidth - box_x)
                {
                    wBoxHeight = searchData.ImageWidth - box_x - 1;
                }
                for (int x = wBoxWidth; x < wBoxHeight; x++)
                {
                    sum1 = 0;
                    sign = +1;
                    for (int i = 0; i < box_x; i++)
                    {
                        if (i < box_x / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = +1;
                        }
                        for (int j = 0; j < box_y; j++)
                       {
                            sum1 = sum1 + sign * bytesGrayscale[x + i, j + region[index].centerY + NewY_Search];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        YverticalX = x + box_x / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        YverticalX = x - 1 + box_x / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 16;
                }
                newX = newX + YverticalX;
                sum2 = 0;

                // The third and fourth scans repeat the first two on rows starting at centerY −
                // Y_Search/2. For a straight slanted edge, the offsets of the two rows cancel in
                // the average.
                wBoxWidth = lower_limit + searchData.X_Search / 2;
                if (wBoxWidth >= searchData.ImageWidth - box_x)
                {
                    wBoxWidth = searchData.ImageWidth - box_x - 1;
                }
                wBoxHeight = lower_limit - searchData.X_Search / 2;
                if (wBoxHeight < 0)
                {
                    wBoxHeight = 0;
                }
                for (int x = wBoxWidth; x > wBoxHeight; x--)
                {
                    sum1 = 0;
                    sign = +1;
                    for (int i = 0; i < box_x; i++)
                    {
                        if (i < box_x / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = +1;
                        }
                        for (int j = 0; j < box_y; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[x + i, j + region[index].centerY - NewY_Search];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        YverticalX = x + box_x / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        YverticalX = x - 1 + box_x / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 16;
                }
                newX = newX + YverticalX;
                sum2 = 0;

                wBoxWidth = upper_limit + searchData.X_Search / 2;
                if (wBoxWidth >= searchData.ImageWidth - box_x)
                {
                    wBoxWidth = searchData.ImageWidth - box_x - 1;
                }
                wBoxHeight = upper_limit + 3 * searchData.X_Search / 2;
                if (wBoxHeight >= searchData.ImageWidth - box_x)
                {
                    wBoxHeight = searchData.ImageWidth - box_x - 1;
                }
                for (int x = wBoxWidth; x < wBoxHeight; x++)
                {
                    sum1 = 0;
                    for (int i = 0; i < box_x; i++)
                    {
                        sign = +1;
                        if (i < box_x / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = +1;
                        }
                        for (int j = 0; j < box_y; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[x + i, j + region[index].centerY - NewY_Search];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        YverticalX = x + box_x / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        YverticalX = x - 1 + box_x / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 16;
                }
                newX = newX + YverticalX;

                // Averages the four edges. For example, left edges 398 and 402 and right edges 598
                // and 602 give (398 + 598 + 402 + 602) / 4 = 500. A result outside [lower_limit,
                // upper_limit + X_Search] falls back to the midpoint of that span and sets bit 16.
                region[index].centerX = newX / 4; //Middle value of boundaries calculated in the previous lines

                if (region[index].centerX < lower_limit)
                {
                    region[index].centerX = (lower_limit + upper_limit + searchData.X_Search) / 2;
                    region[index].errorCode = region[index].errorCode | 16;
                }
                if (region[index].centerX > upper_limit + searchData.X_Search)
                {
                    region[index].centerX = (lower_limit + upper_limit + searchData.X_Search) / 2;
                    region[index].errorCode = region[index].errorCode | 16;
                }
            }
            else
            {
                // Landscape repeats the procedure with the axes swapped. centerX comes from the
                // mean PEAK, clamped into the X range with bit 16. Four vertical scans then run in
                // columns centerX ± X_Search/2 to locate the top and bottom outer edges, which are
                // averaged into centerY and flagged with bit 32.
                sum1 = 0;
                for (int i = 0; i < region[index].mtfEndY - region[index].mtfStartY; i++)
                    {
                    sum1 += PEAK[i];
                }

                // The long cast keeps the division in 64 bits, and the result truncates like the
                // portrait mean.
                sum1 = sum1 / ((long)region[index].mtfEndY - region[index].mtfStartY);

                region[index].centerX = (int)(sum1 + region[index].mtfStartX + 1);

                if (region[index].centerX < region[index].mtfStartX)
                {
                    region[index].centerX = (region[index].mtfEndX + region[index].mtfStartX) / 2;
                    region[index].errorCode = region[index].errorCode | 16;
                }
                if (region[index].centerX > region[index].mtfEndX)
                {
                    region[index].centerX = (region[index].mtfEndX + region[index].mtfStartX) / 2;
                    region[index].errorCode = region[index].errorCode | 16;
                }

                sum2 = 0;

                if (region[index].whiteY <= region[index].blackY)
                {
                    lower_limit = region[index].whiteY;
                    upper_limit = region[index].blackY;
                }
                else
                {
                    lower_limit = region[index].blackY;
                    upper_limit = region[index].whiteY;
                }

                wBoxWidth = lower_limit + searchData.Y_Search / 2;
                if (wBoxWidth >= searchData.ImageHeight - box_y)
                {
                    wBoxWidth = searchData.ImageHeight - box_y - 1;
                }
                wBoxHeight = lower_limit - searchData.Y_Search / 2;
                if (wBoxHeight < 0)
                {
                    wBoxHeight = 0;
                }
                for (int y = wBoxWidth; y > wBoxHeight; y--)
                {
                    sum1 = 0;
                    for (int i = 0; i < box_y; i++)
                    {
                        if (i < box_y / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = 1;
                        }
                        for (int j = 0; j < box_x; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[j + region[index].centerX + NewX_Search, i + y];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        XVerticalY = y + box_y / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        XVerticalY = y + 1 + box_y / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 32;
                }
                newY = XVerticalY;
                sum2 = 0;

                wBoxWidth = upper_limit + searchData.Y_Search / 2;
                if (wBoxWidth >= searchData.ImageHeight - box_y)
                {
                    wBoxWidth = searchData.ImageHeight - box_y - 1;
                }
                wBoxHeight = upper_limit + 3 * searchData.Y_Search / 2;
                if (wBoxHeight >= searchData.ImageHeight - box_y)
                {
                    wBoxHeight = searchData.ImageHeight - box_y - 1;
                }
                for (int y = wBoxWidth; y < wBoxHeight; y++)
                {
                    sum1 = 0;
                    for (int i = 0; i < box_y; i++)
                    {
                        if (i < box_y / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = 1;
                        }
                        for (int j = 0; j < box_x; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[j + region[index].centerX + NewX_Search, i + y];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        XVerticalY = y + box_y / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        XVerticalY = y - 1 + box_y / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 32;
                }
                newY = newY + XVerticalY;
                sum2 = 0;

                wBoxWidth = lower_limit + searchData.Y_Search / 2;
                if (wBoxWidth >= searchData.ImageHeight - box_y)
                {
                    wBoxWidth = searchData.ImageHeight - box_y - 1;
                }
                wBoxHeight = lower_limit - searchData.Y_Search / 2;
                if (wBoxHeight < 0)
                {
                    wBoxHeight = 0;
                }
                for (int y = wBoxWidth; y > wBoxHeight; y--)
                {
                    sum1 = 0;
                    for (int i = 0; i < box_y; i++)
                    {
                        if (i < box_y / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = 1;
                        }
                        for (int j = 0; j < box_x; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[j + region[index].centerX - NewX_Search, i + y];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        XVerticalY = y + box_y / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        XVerticalY = y + 1 + box_y / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 32;
                }
                newY = newY + XVerticalY;
                sum2 = 0;

                wBoxWidth = upper_limit + searchData.Y_Search / 2;
                if (wBoxWidth >= searchData.ImageHeight - box_y)
                {
                    wBoxWidth = searchData.ImageHeight - box_y - 1;
                }
                wBoxHeight = upper_limit + 3 * searchData.Y_Search / 2;
                if (wBoxHeight >= searchData.ImageHeight - box_y)
                {
                    wBoxHeight = searchData.ImageHeight - box_y - 1;
                }
                for (int y = wBoxWidth; y < wBoxHeight; y++)
                {
                    sum1 = 0;
                    for (int i = 0; i < box_y; i++)
                    {
                        if (i < box_y / 2)
                        {
                            sign = -1;
                        }
                        else
                        {
                            sign = 1;
                        }
                        for (int j = 0; j < box_x; j++)
                        {
                            sum1 = sum1 + sign * bytesGrayscale[j + region[index].centerX - NewX_Search, i + y];
                        }
                    }
                    sum1 = Math.Abs(sum1);
                    if (sum1 > sum2)
                    {
                        sum2 = sum1;
                        XVerticalY = y + box_y / 2;
                    }
                    else
                        if (sum2 > sum)
                    {
                        XVerticalY = y - 1 + box_y / 2;
                        break;
                    }
                }
                if (sum2 < sum)
                {
                    region[index].errorCode = region[index].errorCode | 32;
                }
                newY = newY + XVerticalY;

                region[index].centerY = newY / 4; //Middle value of boundaries calculated in the previous lines

                if (region[index].centerY < lower_limit)
                {
                    region[index].centerY = (lower_limit + upper_limit + searchData.Y_Search) / 2;
                    region[index].errorCode = region[index].errorCode | 32;
                }
                if (region[index].centerY > upper_limit + searchData.Y_Search)
                {
                    region[index].centerY = (lower_limit + upper_limit + searchData.Y_Search) / 2;
                    region[index].errorCode = region[index].errorCode | 32;
                }
            }
        }
        
        /// <summary>
        /// For each line across the edge, this smooths the differences with a symmetric six-tap
        /// filter whose weights sum to 2 × 0.5 = 1. It takes the index of the largest magnitude as
        /// that line's edge position, then shifts the line so the edge sits mid-buffer. The
        /// returned PEAK holds the unshifted positions relative to the rectangle start, which
        /// calcRegionCenter averages and calcRegionRotation regresses. Suspicious positions or
        /// shifts set bit 8.
        /// </summary>
        private int[] alignDiffPeaks(double[,] DIFF, bool bLandscape, int index, int X_SIZE, int Y_SIZE)
        {
            int[] PEAK = new int[Y_SIZE];
            double[] PEAK_CO = new double[Y_SIZE];
            double[] DIFFT = new double[X_SIZE];
            double[] DIFFF = new double[X_SIZE];
            int shift;
            
            if (!bLandscape)
            {
                for (int i = 0; i < region[index].mtfEndX - region[index].mtfStartX; i++)
                {
                    PEAK_CO[i] = 0;
                    PEAK[i] = 0;
                    for (int j = 2; j < region[index].mtfEndY - region[index].mtfStartY - 3; j++)
                    {
                        // Taps j − 2 … j + 3 are symmetric about j + 0.5, so the smoothed value at
                        // j sits halfway between samples j and j + 1.
                        DIFFF[j] = 0.109577115101886 * (DIFF[i, j - 2] + DIFF[i, j + 3]) +
                                        0.169226526291471 * (DIFF[i, j - 1] + DIFF[i, j + 2]) +
                                        0.221196358606643 * (DIFF[i, j] + DIFF[i, j + 1]);
                    }
                    for (int j = 0; j < region[index].mtfEndY - region[index].mtfStartY - 1; j++)
                    {
                        if (Math.Abs(DIFFF[j]) > Math.Abs(PEAK_CO[i]))
                        {
                            PEAK_CO[i] = DIFFF[j];
                            PEAK[i] = j;
                        }
                    }
                    //to locate a peak between 1/8 and 1/2 of the diff window
                    if (PEAK[i] < Y_SIZE / 8 || PEAK[i] > Y_SIZE / 2)
                    {
                        // A peak outside [Y_SIZE/8, Y_SIZE/2] is replaced by Y_SIZE/4 and flagged
                        // with bit 8. For example, Y_SIZE = 256 accepts positions 32 to 128.
                        PEAK[i] = Y_SIZE / 4;
                        region[index].errorCode = region[index].errorCode | 8;
                    }
                    //locate a peak at the center.   x_start --a1--- MAX--b1-- y  
                    shift = Y_SIZE / 2 - PEAK[i]; // b =half diff window----a1 part 
                    //to prevent overflow.
                    if (shift + (region[index].mtfEndY - region[index].mtfStartY) >= Y_SIZE)
                    {
                        // The shift Y_SIZE/2 − PEAK moves the peak to mid-buffer; if the shifted
                        // line would run past the buffer, it stays unshifted and bit 8 is set. For
                        // example, peak 70 gives shift 58, and a 120-pixel span then ends at 178 <
                        // 256, so it is kept.
                        shift = 0;
                        region[index].errorCode = region[index].errorCode | 8;
                    }
                    //align DIFF to central
                    for (int j = 0; j < region[index].mtfEndY - region[index].mtfStartY - 1; j++)
                    {
                        // The aligned line is written back into DIFF in place through DIFFT, so
                        // the array the caller passed in is modified.
                        DIFFT[j + shift] = DIFF[i, j];
                    }
                    for (int j = 0; j < Y_SIZE; j++)
                    {
                        DIFF[i, j] = DIFFT[j];
                    }
                }
            }
            else//LANDSCAPE
            {
                for (int i = 0; i < region[index].mtfEndY - region[index].mtfStartY; i++)
                {
                    PEAK_CO[i] = 0;
                    PEAK[i] = 0;
                    for (int j = 2; j < region[index].mtfEndX - region[index].mtfStartX - 3; j++)
                    {
                        DIFFF[j] = 0.109577115101886 * (DIFF[j - 2, i] + DIFF[j + 3, i]) +
                                        0.169226526291471 * (DIFF[j - 1, i] + DIFF[j + 2, i]) +
                                        0.221196358606643 * (DIFF[j, i] + DIFF[j + 1, i]);
                    }

                    for (int j = 0; j < region[index].mtfEndX - region[index].mtfStartX - 1; j++)
                    {
                        if (Math.Abs(DIFFF[j]) > Math.Abs(PEAK_CO[i]))
                        {
                            PEAK_CO[i] = DIFFF[j];
                            PEAK[i] = j;
                        }
                    }

                    //to locate a peak between 1/8 and 1/2 of the diff window
                    if (PEAK[i] < X_SIZE / 8 || PEAK[i] > X_SIZE / 2)
                    {
                        PEAK[i] = X_SIZE / 4;
                        region[index].errorCode = region[index].errorCode | 8;
                    }

                    //locate a peak at the center.   x_start --a1--- MAX--b1-- y   
                    shift = X_SIZE / 2 - PEAK[i]; // b1 =half diff window-  a1 part 
                    
                    //to prevent overflow.
                    if (shift + (region[index].mtfEndX - region[index].mtfStartX) >= X_SIZE)
                    {
                        shift = 0;
                        region[index].errorCode = region[index].errorCode | 8;
                    }
                    //align DIFF to central
                    for (int j = 0; j < region[index].mtfEndX - region[index].mtfStartX - 1; j++)
                    {
                        DIFFT[j + shift] = DIFF[j, i];
                    }
                    for (int j = 0; j < X_SIZE; j++)
                    {
                        DIFF[j, i] = DIFFT[j];
                    }
                }
            }
            return PEAK;
        }
        
        /// <summary>
        /// Forward difference across the edge within the measurement rectangle, indexed from its
        /// corner. In portrait, DIFF[x, y] = pixel(x, y + 1) − pixel(x, y); in landscape the
        /// difference is taken along X instead. Byte operands promote to int, so values range from
        /// −255 to 255, and a step from 30 to 200 gives +170. The last line along the difference
        /// axis stays 0.
        /// </summary>
        private double[,] findDifference(byte[,] bytesGrayscale, bool bLandscape, int index, int X_SIZE, int Y_SIZE)
        {
            // This function is going to calculate/find the row-by-row difference 

            double[,] DIFF = new double[X_SIZE, Y_SIZE];
            if (!bLandscape)
            {
                for (int i = 0; i < region[index].mtfEndY - region[index].mtfStartY - 1; i++)
                {
                    for (int j = 0; j < region[index].mtfEndX - region[index].mtfStartX; j++)
                    {
                        DIFF[j, i] = bytesGrayscale[j + region[index].mtfStartX, i + region[index].mtfStartY + 1] -
                                        bytesGrayscale[j + region[index].mtfStartX, i + region[index].mtfStartY];
                    }
                }
            }
            else
            {
                for (int i = 0; i < region[index].mtfEndY - region[index].mtfStartY; i++)
                {
                    for (int j = 0; j < region[index].mtfEndX - region[index].mtfStartX - 1; j++)
                    {
                        DIFF[j, i] = bytesGrayscale[j + region[index].mtfStartX + 1, i + region[index].mtfStartY] -
                                        bytesGrayscale[j + region[index].mtfStartX, i + region[index].mtfStartY];
                    }
                }
            }
            return DIFF;
        }

        /// <summary>
        /// Sets the measurement rectangle from the refined block positions. Along the axis that
        /// separates the blocks (Y in portrait, X in landscape), it takes the union of both
        /// patches: from the minimum to the maximum + Search − 1. Along the other axis it takes
        /// their overlap: from the larger start to the smaller start + Search − 1. For example, in
        /// portrait with whiteY = 560, blackY = 440 and Y_Search = 100, Y runs 440 to 659; with
        /// whiteX = 410, blackX = 400 and X_Search = 100, X runs 410 to 499.
        /// </summary>
        private void FindMtfRegion(SearchInfo searchData, int regionIndex, bool bLandscape)
        {
            int maxXsize = 4 * searchData.X_Search;
            int maxYsize = 4 * searchData.Y_Search;
            int shift;
            if (!bLandscape)
            {
                //find t start and t end
                if (region[regionIndex].blackX < region[regionIndex].whiteX)
                {
                    region[regionIndex].mtfStartX = region[regionIndex].whiteX;
                    region[regionIndex].mtfEndX = region[regionIndex].blackX + searchData.X_Search - 1;
                }
                else
                {
                    region[regionIndex].mtfStartX = region[regionIndex].blackX;
                    region[regionIndex].mtfEndX = region[regionIndex].whiteX + searchData.X_Search - 1;
                }

                // A span longer than 4 · X_Search is recentred and cut to three quarters of that
                // length, with bit 1 for X (bit 4 for Y below). For example, with X_Search = 64, a
                // span from 500 to 800 has midpoint 650, so it becomes 522 to 714.
                if ((region[regionIndex].mtfEndX - region[regionIndex].mtfStartX) > maxXsize)
                {
                    region[regionIndex].mtfStartX = (region[regionIndex].mtfEndX + region[regionIndex].mtfStartX) / 2 - maxXsize / 2;
                    region[regionIndex].mtfEndX = region[regionIndex].mtfStartX + (int)(0.75 * maxXsize);
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 1;
                }
                //find t start and t end
                if (region[regionIndex].blackY > region[regionIndex].whiteY)
                {
                    region[regionIndex].mtfStartY = region[regionIndex].whiteY;
                    region[regionIndex].mtfEndY = region[regionIndex].blackY + searchData.Y_Search - 1;
                }
                else
                {
                    region[regionIndex].mtfStartY = region[regionIndex].blackY;
                    region[regionIndex].mtfEndY = region[regionIndex].whiteY + searchData.Y_Search - 1;
                }

                // An inverted or empty Y range is widened by half a search block on each side and
                // flagged with bit 2.
                if (region[regionIndex].mtfEndY < region[regionIndex].mtfStartY)
                {
                    shift = region[regionIndex].mtfStartY;
                    region[regionIndex].mtfStartY = region[regionIndex].mtfEndY - searchData.Y_Search / 2;
                    region[regionIndex].mtfEndY = shift + searchData.Y_Search / 2;
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 2;
                }
                if (region[regionIndex].mtfEndY == region[regionIndex].mtfStartY)
                {
                    region[regionIndex].mtfStartY -= searchData.Y_Search / 2;
                    region[regionIndex].mtfEndY += searchData.Y_Search / 2;
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 2;
                }
                // A Y span under half a search block is widened the same way, and the length cap
                // right after can still shorten the result.
                if (region[regionIndex].mtfEndY - region[regionIndex].mtfStartY < searchData.Y_Search / 2)
                {
                    region[regionIndex].mtfStartY -= searchData.Y_Search / 2;
                    region[regionIndex].mtfEndY += searchData.Y_Search / 2;
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 2;
                }

                if ((region[regionIndex].mtfEndY - region[regionIndex].mtfStartY) > maxYsize)
                {
                    region[regionIndex].mtfStartY = (region[regionIndex].mtfEndY + region[regionIndex].mtfStartY) / 2 - maxYsize / 2;
                    region[regionIndex].mtfEndY = region[regionIndex].mtfStartY + (int)(0.75 * maxYsize);
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 4;
                }
            }
            else//Landscape
            {
                //find t start and t end
                if (region[regionIndex].blackX < region[regionIndex].whiteX)
                {
                    region[regionIndex].mtfStartX = region[regionIndex].blackX;
                    region[regionIndex].mtfEndX = region[regionIndex].whiteX + searchData.X_Search - 1;
                }
                else
                {
                    region[regionIndex].mtfStartX = region[regionIndex].whiteX;
                    region[regionIndex].mtfEndX = region[regionIndex].blackX + searchData.X_Search - 1;
                }

                if ((region[regionIndex].mtfEndX - region[regionIndex].mtfStartX) > maxXsize)
                {
                    region[regionIndex].mtfStartX = (region[regionIndex].mtfEndX + region[regionIndex].mtfStartX) / 2 - maxXsize / 2;
                    region[regionIndex].mtfEndX = region[regionIndex].mtfStartX + (int)(0.75 * maxXsize);
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 1;
                }
                //find t start and t end
                if (region[regionIndex].blackY > region[regionIndex].whiteY)
                {
                    region[regionIndex].mtfStartY = region[regionIndex].blackY;
                    region[regionIndex].mtfEndY = region[regionIndex].whiteY + searchData.Y_Search - 1;
                }
                else
                {
                    region[regionIndex].mtfStartY = region[regionIndex].whiteY;
                    region[regionIndex].mtfEndY = region[regionIndex].blackY + searchData.Y_Search - 1;
                }

                // For example, in landscape with whiteY = 300, blackY = 420 and Y_Search = 100,
                // the overlap runs from 420 to 399. That becomes 349 to 470 with bit 2.
                if (region[regionIndex].mtfEndY < region[regionIndex].mtfStartY)
                {
                    shift = region[regionIndex].mtfStartY;
                    region[regionIndex].mtfStartY = region[regionIndex].mtfEndY - searchData.Y_Search / 2;
                    region[regionIndex].mtfEndY = shift + searchData.Y_Search / 2;
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 2;
                }
                if (region[regionIndex].mtfEndY == region[regionIndex].mtfStartY)
                {
                    region[regionIndex].mtfStartY -= searchData.Y_Search / 2;
                    region[regionIndex].mtfEndY += searchData.Y_Search / 2;
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 2;
                }
                if (region[regionIndex].mtfEndY - region[regionIndex].mtfStartY < searchData.Y_Search / 2)
                {
                    region[regionIndex].mtfStartY -= searchData.Y_Search / 2;
                    region[regionIndex].mtfEndY += searchData.Y_Search / 2;
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 2;
                }

                if ((region[regionIndex].mtfEndY - region[regionIndex].mtfStartY) > maxYsize)
                {
                    region[regionIndex].mtfStartY = (region[regionIndex].mtfEndY + region[regionIndex].mtfStartY) / 2 - maxYsize / 2;
                    region[regionIndex].mtfEndY = region[regionIndex].mtfStartY + (int)(0.75 * maxYsize);
                    region[regionIndex].errorCode = region[regionIndex].errorCode | 4;
                }
            }
        }

        /// <summary>
        /// Realigns a portrait pair whose X positions have drifted apart, then re-searches Y. The
        /// do-while moves whiteX and blackX toward each other one pixel each until they differ by
        /// at most a tenth of X_Search. For example, 430 and 400 with X_Search = 100 end at 420 and
        /// 410 after ten steps. Both Y positions then move up half a search block, and candidate
        /// patches are scanned downward from there.
        /// </summary>
        private void MinorPortraitAdjust(byte[,] bytesGrayscale, SearchInfo searchData, int index)
        {
            // This function refuses possible error with boundary
            int incY = (int)(searchData.Y_Search / 32.01) + 1;

            do
            {
                if (region[index].whiteX > region[index].blackX)
                {
                    region[index].whiteX--;
                    region[index].blackX++;
                }
                else
                {
                    region[index].whiteX++;
                    region[index].blackX--;
                }
            } while (Math.Abs(region[index].whiteX - region[index].blackX) > 0.1 * searchData.X_Search); //repeat while the two X differ by more than 0.1 x size.

            region[index].whiteY -= (int)(0.5 * searchData.Y_Search);
            region[index].blackY -= (int)(0.5 * searchData.Y_Search);

            int x = 0;
            int y = 0;
            int xi = 0;
            int yi = 0;
            double Pixel_NetSum = 0.0;
            double Pixel_SquareSum = 0.0;
            double Pixel_Average = 0.0;
            double Pixel_Sdt = 0.0;

            region[index].whiteStDev = 256.0;
            region[index].averageWhite = 0.0;

            int StartWhiteY = region[index].whiteY;
            // Candidate top rows run over two search heights from the raised whiteY, in steps of
            // incY, and are capped at ImageHeight − Y_Search − 2. Patches are still cut at the
            // image edges by the breaks in the loops below.
            int EndWhiteY = region[index].whiteY + 2 * searchData.Y_Search;
            if (EndWhiteY > searchData.ImageHeight - (searchData.Y_Search + 1))
                EndWhiteY = searchData.ImageHeight - 1 - (searchData.Y_Search + 1);


            for (yi = StartWhiteY; yi <= EndWhiteY; yi += incY)
            {
                xi = region[index].whiteX;
                Pixel_NetSum = 0.0;
                Pixel_SquareSum = 0.0;

                for (y = 0; y < searchData.Y_Search; y++)
                {
                    if (y + yi >= searchData.ImageHeight)
                        break;

                    for (x = 0; x < searchData.X_Search; x++)
                    {
                        if (x + xi >= searchData.ImageWidth)
                            break;

                        var bwTemp = bytesGrayscale[x + xi, y + yi];
                        Pixel_NetSum += bwTemp;
                        Pixel_SquareSum += bwTemp * bwTemp;
                    }
                }

                Pixel_Average = Pixel_NetSum / (searchData.X_Search * searchData.Y_Search);
                // The spread is the square root of E[p²] − mean², with Abs guarding against a tiny
                // negative from rounding. Both sums are divided by the full X_Search · Y_Search
                // count.
                Pixel_Sdt = Math.Sqrt(Math.Abs(Pixel_SquareSum / (searchData.X_Search * searchData.Y_Search) - Pixel_Average * Pixel_Average));

                // A candidate becomes the white patch when its mean exceeds 98 % of the best white
                // mean so far and its spread is lower. For example, a best mean of 200 needs over
                // 196. Starting from mean 0 and spread 256, the first patch with a non-zero mean
                // qualifies.
                if (Pixel_Average > region[index].averageWhite * 0.98 && Pixel_Sdt < region[index].whiteStDev)
                {
                    region[index].whiteStDev = Pixel_Sdt;
                    region[index].averageWhite = Pixel_Average;

                    region[index].whiteY = yi;
                }
            }


            region[index].blackStDev = 256;
            region[index].averageBlack = 256;

            int BlackStartY = region[index].blackY;
            EndWhiteY = region[index].blackY + 2 * searchData.Y_Search;
            if (EndWhiteY > searchData.ImageHeight - (searchData.Y_Search + 1))
                EndWhiteY = searchData.ImageHeight - 1 - (searchData.Y_Search + 1);

            for (yi = BlackStartY; yi <= EndWhiteY; yi += incY)
            {
                Pixel_Sdt = 256.0;
                Pixel_Average = 0.0;
                xi = region[index].blackX;
                Pixel_NetSum = 0.0;
                Pixel_SquareSum = 0.0;

                for (y = 0; y < searchData.Y_Search; y++)
                {
                    if (y + yi >= searchData.ImageHeight)
                        break;

                    for (x = 0; x < searchData.X_Search; x++)
                    {
                        if (x + xi >= searchData.ImageWidth)
                            break;

                        var bwTemp = bytesGrayscale[x + xi, y + yi];
                        Pixel_NetSum += bwTemp;
                        Pixel_SquareSum += bwTemp * bwTemp;
                    }
                }

                Pixel_Average = Pixel_NetSum / (searchData.X_Search * searchData.Y_Search);
                Pixel_Sdt = Math.Sqrt(Math.Abs(Pixel_SquareSum / (searchData.X_Search * searchData.Y_Search) - Pixel_Average * Pixel_Average));

                // Black mirrors this: the mean must be below 102 % of the best black mean and the
                // spread must be lower. With both start values at 256, the first patch qualifies,
                // since byte means stay at or below 255 and spreads stay below 256.
                if (Pixel_Average < region[index].averageBlack*1.02 && Pixel_Sdt < region[index].blackStDev)
                {
                    region[index].blackStDev = Pixel_Sdt;
                    region[index].averageBlack = Pixel_Average;
                    region[index].blackY = yi;
                }
            }
        }
        
        /// <summary>
        /// Landscape counterpart. It brings whiteY and blackY within a tenth of Y_Search, shifts
        /// both X positions left by half a search block, and then scans candidates rightward along
        /// the fixed rows whiteY and blackY with the same acceptance rules. The step size here is
        /// derived from X_Search.
        /// </summary>
        private void MinorLandscapeAdjust(byte[,] bytesGrayscale, SearchInfo searchData, int index)
        {
            // This function refuses possible error with boundary
            int incY = (int)(searchData.X_Search / 32.01) + 1;
            int incX = incY;

            do
            {
                if (region[index].whiteY > region[index].blackY)
                {
                    region[index].whiteY--;
                    region[index].blackY++;
                }
                else
                {
                    region[index].whiteY++;
                    region[index].blackY--;
                }
            } while (Math.Abs(region[index].whiteY - region[index].blackY) > (0.1 * searchData.Y_Search));

            region[index].whiteX -= (int)(0.5 * searchData.X_Search);
            region[index].blackX -= (int)(0.5 * searchData.X_Search);

            int x = 0;
            int y = 0;
            int xi = 0;
            int yi = 0;
            int minPixelValue = 0;
            double Pixel_NetSum = 0.0;
            double Pixel_SquareSum = 0.0;
            double Pixel_Average = 0.0;
            double Pixel_Sdt = 0.0;

            region[index].averageWhite = 0.0;
            region[index].whiteStDev = 256.0;

            int StartWhiteX = region[index].whiteX;
            int EndWhiteX = region[index].whiteX + 2 * searchData.X_Search;
            if (EndWhiteX > searchData.ImageWidth - (searchData.X_Search + 1))
                EndWhiteX = searchData.ImageWidth - 1 - (searchData.X_Search + 1);
            
            yi = region[index].whiteY;
            // Only X varies in this scan; the row stays at whiteY, and later at blackY for the
            // black scan.
            for (xi = StartWhiteX; xi <= EndWhiteX; xi += incX)
            {
                Pixel_NetSum = 0.0;
                Pixel_SquareSum = 0.0;

                for (y = 0; y < searchData.Y_Search; y++)
                {
                    if (y + yi >= searchData.ImageHeight)
                        break;

                    for (x = 0; x < searchData.X_Search; x++)
                    {
                        if (x + xi >= searchData.ImageWidth)
                            break;

                        minPixelValue = bytesGrayscale[x + xi, y + yi];
                        Pixel_NetSum += minPixelValue;
                        Pixel_SquareSum += minPixelValue * minPixelValue;
                    }
                }

                Pixel_Average = Pixel_NetSum / (searchData.X_Search * searchData.Y_Search);
                Pixel_Sdt = Math.Sqrt(Math.Abs(Pixel_SquareSum / (searchData.X_Search * searchData.Y_Search) - Pixel_Average * Pixel_Average));

                if (Pixel_Average > region[index].averageWhite*0.98 && Pixel_Sdt < region[index].whiteStDev)
                {
                    region[index].whiteStDev = Pixel_Sdt;
                    region[index].averageWhite = Pixel_Average;
                    region[index].whiteX = xi;
                }
            }

            region[index].averageBlack = 256.0;
            region[index].blackStDev = 256.0;

            int startBlackX = region[index].blackX;
            EndWhiteX = region[index].blackX + 2 * searchData.X_Search;
            if (EndWhiteX > searchData.ImageWidth - (searchData.X_Search + 1))
                EndWhiteX = searchData.ImageWidth - 1 - (searchData.X_Search + 1);
            
            yi = region[index].blackY;

            for (xi = startBlackX; xi <= EndWhiteX; xi += incX)
            {
                Pixel_NetSum = 0.0;
                Pixel_SquareSum = 0.0;

                for (y = 0; y < searchData.Y_Search; y++)
                {
                    if (y + yi >= searchData.ImageHeight)
                        break;

                    for (x = 0; x < searchData.X_Search; x++)
                    {
                        if (x + xi >= searchData.ImageWidth)
                            break;

                        minPixelValue = bytesGrayscale[x + xi, y + yi];
                        Pixel_NetSum += minPixelValue;
                        Pixel_SquareSum += minPixelValue * minPixelValue;
                    }
                }

                Pixel_Average = Pixel_NetSum / (searchData.X_Search * searchData.Y_Search);
                Pixel_Sdt = Math.Sqrt(Math.Abs(Pixel_SquareSum / (searchData.X_Search * searchData.Y_Search) - Pixel_Average * Pixel_Average));

                if (Pixel_Average < region[index].averageBlack*1.02 && Pixel_Sdt < region[index].blackStDev)
                {
                    region[index].blackStDev = Pixel_Sdt;
                    region[index].averageBlack = Pixel_Average;
                    region[index].blackX = xi;
                }
            }
        }

        private void FineSearch(byte[,] bytesGrayscale, SearchInfo searchData)
        {
            // Steps come to ceil(Search / 32) for search sizes below about 3200; for example, 64
            // gives 2 and 65 gives 3. Dividing by exactly 32 would instead give 64 a step of 3.
            int incX = (int)(searchData.X_Search / 32.01) + 1;
            int incY = (int)(searchData.Y_Search / 32.01) + 1;
            int NumberOfRegions = region.Length;

            // Set double variables
            double sizeInPixels = searchData.X_Search * searchData.Y_Search;

            // Refines each region's white and black positions inside the window that
            // setDetailSearchInput built. Patches of X_Search × Y_Search slide through it, and
            // each patch's mean and standard deviation decide whether it becomes the white or the
            // black candidate.
            for (int i = 0; i < NumberOfRegions; i++)
            {
                region[i].whiteStDev = 256.0;
                region[i].blackStDev = 256.0;
                region[i].averageWhite = 0.0;
                region[i].averageBlack = 256.0;
                double Pixel_Temp = 0.0;
                double Pixel_Average_Temp = 0.0;
                int tempX = 0;
                int tempY = 0;
                int x = 0;
                int y = 0;
                bool flag_Begin = true;
                bool flag_foundWhite = false;
                bool flag_foundBlack = false;

                // The loop bounds include the last position where a whole patch fits. For example,
                // StartY = 0, EndY = 300, Y_Search = 100 and incY = 4 visit 0, 4, … 200.
                for (y = region[i].StartY; y <= region[i].EndY - searchData.Y_Search; y += incY)
                {
                    Pixel_Temp = 255.0;
                    Pixel_Average_Temp = 0.0;

                    for (x = region[i].StartX; x <= region[i].EndX - searchData.X_Search; x += incX)
                    {
                        double partial_Sum = 0.0;
                        double partial_Square_Sum = 0.0;

                        for (tempY = 0; tempY < searchData.Y_Search; tempY++)
                        {
                            for (tempX = 0; tempX < searchData.X_Search; tempX++)
                            {
                                var bwTemp = bytesGrayscale[tempX + x, tempY + y];
                                partial_Sum += bwTemp;
                                partial_Square_Sum += bwTemp * bwTemp;
                            }
                        }

                        Pixel_Average_Temp = partial_Sum / sizeInPixels;
                        // The spread is the square root of E[p²] − mean², with Abs keeping
                        // rounding from producing a negative under the root.
                        Pixel_Temp = Math.Sqrt(Math.Abs(partial_Square_Sum / sizeInPixels - Pixel_Average_Temp * Pixel_Average_Temp));

                        // The first patch seeds both candidates. Until a patch differs from the
                        // seed mean by more than 10 grey levels, the lowest-spread patch seen
                        // becomes the seed for both. The first patch more than 10 below the seed
                        // becomes black, or the first more than 10 above becomes white. From then
                        // on, patches are classed against the midpoint of the two means.
                        if (flag_Begin)
                        {
                            flag_Begin = false;

                            region[i].averageBlack = Pixel_Average_Temp;
                            region[i].blackStDev = Pixel_Temp;
                            region[i].blackX = x;
                            region[i].blackY = y;
                            region[i].averageWhite = Pixel_Average_Temp;
                            region[i].whiteStDev = Pixel_Temp;
                            region[i].whiteX = x;
                            region[i].whiteY = y;
                        }
                        else if (!flag_foundWhite && !flag_foundBlack)//compare to default: black
                        {
                            if (Pixel_Average_Temp < region[i].averageWhite - 10)//found black
                            {
                                flag_foundBlack = true;
                                region[i].averageBlack = Pixel_Average_Temp;
                                region[i].blackStDev = Pixel_Temp;
                                region[i].blackX = x;
                                region[i].blackY = y;
                            }
                            else if (Pixel_Average_Temp > region[i].averageWhite + 10)
                            {
                                flag_foundWhite = true;
                                region[i].averageWhite = Pixel_Average_Temp;
                                region[i].whiteStDev = Pixel_Temp;
                                region[i].whiteX = x;
                                region[i].whiteY = y;
                            }
                            else
                            {
                                if (Pixel_Temp < region[i].whiteStDev)
                                {
                                    region[i].averageBlack = Pixel_Average_Temp;
                                    region[i].blackStDev = Pixel_Temp;
                                    region[i].blackX = x;
                                    region[i].blackY = y;
                                    region[i].averageWhite = Pixel_Average_Temp;
                                    region[i].whiteStDev = Pixel_Temp;
                                    region[i].whiteX = x;
                                    region[i].whiteY = y;
                                }
                            }
                            //always instrested in the low standard deviation.                           
                         }
                       else if (Pixel_Average_Temp > (region[i].averageBlack + region[i].averageWhite) / 2.0 + 2)
                       {
                            // Patches more than 2 above the midpoint of the black and white means
                            // compete for white, and those more than 2 below compete for black;
                            // patches within ±2 are ignored. In each case, the lower spread wins.
                            // For example, black 60 and white 120 give midpoint 90, so a patch
                            // with mean 200 replaces white only if its spread is lower than
                            // white's.
                            if (Pixel_Temp < region[i].whiteStDev)
                            {
                                region[i].averageWhite = Pixel_Average_Temp;
                                region[i].whiteStDev = Pixel_Temp;
                                region[i].whiteX = x;
                                region[i].whiteY = y;
                            }
                        }
                       else if (Pixel_Average_Temp < (region[i].averageBlack + region[i].averageWhite) / 2.0 - 2)
                       {
                           if (Pixel_Temp < region[i].blackStDev)
                           {
                               region[i].averageBlack = Pixel_Average_Temp;
                               region[i].blackStDev = Pixel_Temp;
                               region[i].blackX = x;
                               region[i].blackY = y;
                           }
                       }
                    }
                }
            }
        }

        /// <summary>
        /// Builds each region's fine-search window around its rough positions. X runs from the
        /// smaller of whiteX/blackX minus a third of the search size to the larger plus a full
        /// patch plus a third, and Y likewise. X_BlockShift is added on both X sides in landscape,
        /// or Y_BlockShift on both Y sides in portrait, and the window is then clamped into the
        /// image. For example, in landscape with X_Search = 100, whiteX = 500, blackX = 380 and
        /// X_BlockShift = 20, StartX = 327 and EndX = 653.
        /// </summary>
        private void setDetailSearchInput(SearchInfo searchData, bool bImageLandscape)
        {
            double xScalar = 0.33;
            double yScalar = 0.33;
            int xPad = 0;
            int yPad = 0;
            int NumberOfRegions = region.Length;

            if (bImageLandscape)
            {
                xPad = searchData.X_BlockShift;
            }
            else
            {
                yPad = searchData.Y_BlockShift;
            }

            for (int i = 0; i < NumberOfRegions; i++) // for 5 B/W region
            {
                // Calculate scaled Search region.
                int xExtend = (int)(xScalar * searchData.X_Search);
                int yExtend = (int)(yScalar * searchData.Y_Search);
                
                if (region[i].whiteX < region[i].blackX)
                {
                    region[i].StartX = region[i].whiteX - xExtend - xPad;
                    region[i].EndX = region[i].blackX + xExtend + searchData.X_Search + xPad;
                }
                else
                {
                    region[i].StartX = region[i].blackX - xExtend - xPad;
                    region[i].EndX = region[i].whiteX + xExtend + searchData.X_Search + xPad;
                }
                
                if (region[i].whiteY < region[i].blackY)
                {
                    region[i].StartY = region[i].whiteY - yExtend - yPad;
                    region[i].EndY = region[i].blackY + yExtend + searchData.Y_Search + yPad;
                }
                else
                {
                    region[i].StartY = region[i].blackY - yExtend - yPad;
                    region[i].EndY = region[i].whiteY + yExtend + searchData.Y_Search + yPad;
                }
                
                // refuse boundary error
                if (region[i].StartX < 0)
                    region[i].StartX = 0;
                if (region[i].StartY < 0)
                    region[i].StartY = 0;

                // Bounds Check
                if (region[i].StartX + searchData.X_Search >= searchData.ImageWidth)
                {
                    // A start too close to the right edge is pulled back so that one full patch
                    // still fits, ending at column ImageWidth − 2.
                    region[i].StartX = searchData.ImageWidth - searchData.X_Search - 1;
                }
                if (region[i].StartY + searchData.Y_Search >= searchData.ImageHeight)
                {
                    region[i].StartY = searchData.ImageHeight - searchData.Y_Search - 1;
                }
                
                if (region[i].EndX < 0)
                    region[i].EndX = 0;
                if (region[i].EndY < 0)
                    region[i].EndY = 0;

                // End coordinates are clamped to the last valid pixel index, so FineSearch's
                // patches, which end at column EndX − 1, stay inside the image.
                if (region[i].EndX >= searchData.ImageWidth)
                    region[i].EndX = searchData.ImageWidth - 1;
                if (region[i].EndY >= searchData.ImageHeight)
                    region[i].EndY = searchData.ImageHeight - 1;
            }
        }

        // In case of 24bit color depth.
        private void BitMapToGrayscaleByteArray(out byte[,] byteArray)
        {
            // Draws the bitmap through a ColorMatrix into a new Bitmap. The matrix rows are input
            // R, G and B and its columns are output channels, so each output colour channel
            // becomes 0.299R + 0.587G + 0.114B, while alpha passes through. For example, pure red
            // 255 gives about 76 in all three channels.
            Bitmap grayImg = new Bitmap(image.Width, image.Height);
            Graphics g = Graphics.FromImage(grayImg);
            System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(new float[][]
            {
                new float[] { 0.299f, 0.299f, 0.299f, 0, 0 },
                new float[] { 0.587f, 0.587f, 0.587f, 0, 0 },
                new float[] { 0.114f, 0.114f, 0.114f, 0, 0 },
                new float[] {0, 0, 0, 1, 0 }, 
                new float[] {0, 0, 0, 0, 1 }
            });
            System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
            ia.SetColorMatrix(cm);
            g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
            g.Dispose();

            int i = 0;
            int j = 0;
            Rectangle rect = new Rectangle(0, 0, grayImg.Width, grayImg.Height);
            // LockBits exposes the pixel buffer. Stride is the padded byte length of one row, so
            // Stride × Height bytes cover the whole image including row padding.
            System.Drawing.Imaging.BitmapData bmpData = grayImg.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, grayImg.PixelFormat);
            IntPtr ptr = bmpData.Scan0;

            // Declare an array to hold the bytes of the bitmap. 
            int bytes = bmpData.Stride * grayImg.Height;
            byte[] rgbValues = new byte[bytes];
            

            // Copy the RGB values into the array.
            Marshal.Copy(ptr, rgbValues, 0, bytes);

            // Bytes per pixel of grayImg's format. The first byte of each pixel is taken below,
            // and since all three colour bytes carry the same luma, it serves as the grey value.
            int iPixelSize = System.Drawing.Image.GetPixelFormatSize(grayImg.PixelFormat) / 8;
            grayImg.UnlockBits(bmpData);

            byteArray = new byte[grayImg.Width, grayImg.Height];
            for (j = 0; j < grayImg.Height; j++)
            {
                for (i = 0; i < grayImg.Width; i++)
                {
                    // Index of the first byte of pixel (i, j). For example, i = 10 and j = 2 with
                    // 4-byte pixels and a 4000-byte stride give 40 + 8000 = 8040. The result is
                    // indexed [x, y], the layout the other methods read.
                    byteArray[i, j] = rgbValues[(i * iPixelSize) + (j * bmpData.Stride)];
                }
            }
            grayImg.Dispose();
            ia.Dispose();
        }

        // Locate the 4 B/W blocks test area 
        private void RoughLocationOpenCV(SearchInfo searchData)
        {
            // Finds the blocks roughly. The bitmap and a grayscale template read from
            // searchData.TemplatePath are matched at a quarter of full size, once with the
            // template as loaded and once flipped on both axes, and the contours of strong matches
            // become block rectangles. The block nearest the image centre goes to region[0], and
            // the others go to slots 1–4 by quadrant. If fewer matches than region.Length remain
            // after the threshold has been lowered, an exception is thrown.
            OpenCvSharp.IplImage ipl_Original = OpenCvSharp.BitmapConverter.ToIplImage(image);
            OpenCvSharp.IplImage ipl_OriginalGray = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_Original.Width, ipl_Original.Height),
                                                                                 ipl_Original.Depth, 1);
            OpenCvSharp.Cv.CvtColor(ipl_Original, ipl_OriginalGray, OpenCvSharp.ColorConversion.RgbToGray);   // Convert to Gray.

            OpenCvSharp.IplImage ipl_Template = null;  // Template image that will be used for matching. 
            OpenCvSharp.IplImage ipl_TemplateFlip = null;
            ipl_Template = OpenCvSharp.Cv.LoadImage(searchData.TemplatePath, OpenCvSharp.LoadMode.GrayScale);
            ipl_TemplateFlip = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_Template.Width, ipl_Template.Height),
                                                                                ipl_Template.Depth, ipl_Template.NChannels);

            // Flipping around both axes turns the template by 180 degrees. Both versions are
            // matched separately and their hits merged, with the inline comments below naming them
            // the white and the black block.
            OpenCvSharp.Cv.Flip(ipl_Template, ipl_TemplateFlip, OpenCvSharp.FlipMode.XY);

            OpenCvSharp.IplImage ipl_TemplateResize =
                OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size((int)(2.914 * searchData.Y_Search), (int)(1.54 * searchData.X_Search)),   // We need to scale the template so that it's 
                                                                                                                                          // roughly the same size as the images we will be scanning.
                ipl_Template.Depth, ipl_Template.NChannels);

            OpenCvSharp.Cv.Resize(ipl_Template, ipl_TemplateResize, OpenCvSharp.Interpolation.Area);  // If it's too big or too small, it will negatively affect template matching.

            OpenCvSharp.CvMemStorage storage = OpenCvSharp.Cv.CreateMemStorage(0);
            OpenCvSharp.CvSeq<OpenCvSharp.CvPoint> con = OpenCvSharp.Cv.CreateSeq<OpenCvSharp.CvPoint>(OpenCvSharp.SeqType.Zero, OpenCvSharp.CvSeq.SizeOf, storage);   // Contains the points for the contours that get captured.

            // Matching runs on images shrunk by Shift in each dimension, a sixteenth of the
            // pixels. Found coordinates are multiplied back by Shift, so rough positions have a
            // 4-pixel granularity that FineSearch then refines.
            int Shift = 4;                      // Shift factor to improve processing speed.
            double MatchingThreshold = .95;     // What we consider to be a good match.
            int MatchingNumber = region.Length; // This is the number of blocks we are looking for.

            OpenCvSharp.IplImage ipl_OriginalGrayResize = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_OriginalGray.Width / Shift, ipl_OriginalGray.Height / Shift),
                                                                                           ipl_OriginalGray.Depth, ipl_OriginalGray.NChannels);

            // Declare/create the template images. 
            OpenCvSharp.IplImage ipl_Template_Resized = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_TemplateResize.Width / Shift, ipl_TemplateResize.Height / Shift),
                                                                                    ipl_Template.Depth, ipl_Template.NChannels);

            OpenCvSharp.IplImage ipl_TemplateResized = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_TemplateResize.Width / Shift, ipl_TemplateResize.Height / Shift),
                                                                                    ipl_Template.Depth, ipl_Template.NChannels);
            OpenCvSharp.Cv.Resize(ipl_OriginalGray, ipl_OriginalGrayResize, OpenCvSharp.Interpolation.Area);
            OpenCvSharp.Cv.Resize(ipl_TemplateResize, ipl_Template_Resized, OpenCvSharp.Interpolation.Area);
            OpenCvSharp.Cv.Resize(ipl_TemplateFlip, ipl_TemplateResized, OpenCvSharp.Interpolation.Area);

            int MatchCounter = 0;
            int iContourCount = 0;
            OpenCvSharp.IplImage imageMatchLandscape, imageMatchLandscapeFlip;
            OpenCvSharp.IplImage Match32FLandscape, Match32FLandscape_Flip, Match32FLandscape_Flip_Black, MatchLandscapeBlackAndWhiteFlip;

            // Declare/create images that will be used for processing.
            OpenCvSharp.IplImage image_Match = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_Template_Resized.Height, ipl_Template_Resized.Width),
                                                                            ipl_Template_Resized.Depth, 1);

            OpenCvSharp.IplImage image_Match_Flip = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(ipl_Template_Resized.Height, ipl_Template_Resized.Width),
                                                                                ipl_Template_Resized.Depth, 1);
            // Repeats matching until at least region.Length contours appear or the threshold falls
            // to 0.85 or below. Each pass thresholds both normalised cross-correlation maps at
            // MatchingThreshold into 0/255 maps, ORs them, converts the result to 8-bit, and
            // counts contours with FindContours.
            do
            {
                // If the first pass found nothing, the second pass starts by transposing and
                // flipping both templates, which swaps their width and height so a block laid out
                // the other way can match. This happens only when MatchCounter is 1, and the
                // templates stay in that form afterwards.
                if (iContourCount == 0 && MatchCounter == 1)
                {
                    // Switch height and width
                    OpenCvSharp.Cv.Transpose(ipl_Template_Resized, image_Match);

                    // Also, need to flip it pixel ordering around.
                    OpenCvSharp.Cv.Flip(image_Match, image_Match, OpenCvSharp.FlipMode.XY);
                    ipl_Template_Resized = image_Match;

                    OpenCvSharp.Cv.Transpose(ipl_TemplateResized, image_Match_Flip);
                    OpenCvSharp.Cv.Flip(image_Match_Flip, image_Match_Flip, OpenCvSharp.FlipMode.XY);
                    ipl_TemplateResized = image_Match_Flip;
                }

                // Declare destination image.
                int WidthDst = ipl_OriginalGrayResize.Width - ipl_Template_Resized.Width + 1;
                int HeightDst = ipl_OriginalGrayResize.Height - ipl_Template_Resized.Height + 1;
                imageMatchLandscape = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(WidthDst, HeightDst), OpenCvSharp.BitDepth.F32, 1);
                imageMatchLandscapeFlip = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(WidthDst, HeightDst), OpenCvSharp.BitDepth.F32, 1);

                // Used to hold the results of the match.
                Match32FLandscape = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(WidthDst, HeightDst), OpenCvSharp.BitDepth.F32, 1);
                Match32FLandscape_Flip_Black = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(WidthDst, HeightDst), OpenCvSharp.BitDepth.F32, 1);
                Match32FLandscape_Flip = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(WidthDst, HeightDst), OpenCvSharp.BitDepth.F32, 1);
                MatchLandscapeBlackAndWhiteFlip = OpenCvSharp.Cv.CreateImage(OpenCvSharp.Cv.Size(Match32FLandscape_Flip_Black.Width, Match32FLandscape_Flip_Black.Height), OpenCvSharp.BitDepth.U8, Match32FLandscape_Flip_Black.NChannels);

                OpenCvSharp.Cv.MatchTemplate(ipl_OriginalGrayResize, ipl_Template_Resized, imageMatchLandscape, OpenCvSharp.MatchTemplateMethod.CCorrNormed);     // Match the white block. 
                OpenCvSharp.Cv.MatchTemplate(ipl_OriginalGrayResize, ipl_TemplateResized, imageMatchLandscapeFlip, OpenCvSharp.MatchTemplateMethod.CCorrNormed); // Match the black block. 
                OpenCvSharp.Cv.Threshold(imageMatchLandscape, Match32FLandscape, MatchingThreshold, 255, OpenCvSharp.ThresholdType.Binary);
                OpenCvSharp.Cv.Threshold(imageMatchLandscapeFlip, Match32FLandscape_Flip_Black, MatchingThreshold, 255, OpenCvSharp.ThresholdType.Binary);
                OpenCvSharp.Cv.Or(Match32FLandscape_Flip_Black, Match32FLandscape, Match32FLandscape_Flip);
                Match32FLandscape_Flip.Convert(MatchLandscapeBlackAndWhiteFlip);

                iContourCount = OpenCvSharp.Cv.FindContours(MatchLandscapeBlackAndWhiteFlip, storage, out con, OpenCvSharp.CvContour.SizeOf,   // Capture the contours in the image. 
                                                                OpenCvSharp.ContourRetrieval.CComp, OpenCvSharp.ContourChain.ApproxSimple);

                // && binds tighter than ||, so the threshold drops by 1 % when some but too few
                // contours were found, or when none were found after the first pass. Starting at
                // 0.95, the eleventh drop leaves about 0.8506, and the twelfth gives about 0.8421,
                // which ends the loop.
                if (iContourCount > 0 && iContourCount < MatchingNumber || iContourCount == 0 && MatchCounter > 0)
                {
                    MatchingThreshold = MatchingThreshold * 0.99;                                              // Decrease the threshold by (x to the n), if not enough contours were captured.
                }
                MatchCounter = MatchCounter + 1;
            } while (iContourCount < MatchingNumber && MatchingThreshold > 0.85);

            if (iContourCount < MatchingNumber)
            {
                // The exception propagates out of calcImageMtf, so no region gets further
                // processing when blocks are missing.
                throw new Exception("Cannot find any or all regions");
            }

            // Locate the 5 regions and save. 
            MtfRegion[] mtfRegions = new MtfRegion[iContourCount];  // Used to store the regions that we are interested in. 
            for (int n = 0; n < iContourCount; n++)
            {
                mtfRegions[n] = new MtfRegion(image.Width, image.Height);
            }

            OpenCvSharp.CvRect[] Rect = new OpenCvSharp.CvRect[iContourCount];          // Declate a rectangle array. 
            // Locate the 5 regions and save. 
            for (int c = 0; c < iContourCount; c++)
            {
                // Find the bounding rectangle for each 
                OpenCvSharp.CvRect r = OpenCvSharp.Cv.BoundingRect(con);
                Rect[c] = r;
                double minc, maxc;
                OpenCvSharp.CvPoint minLoc, maxLoc;

                OpenCvSharp.Cv.SetImageROI(Match32FLandscape_Flip, r); // Set the image region of interest
                OpenCvSharp.Cv.MinMaxLoc(Match32FLandscape_Flip, out minc, out maxc, out minLoc, out maxLoc);   // Find the max
                OpenCvSharp.Cv.ResetImageROI(Match32FLandscape_Flip);          // Reset the ROI
                // Within each contour's bounding box, the maximum of the merged 0/255 map gives
                // the match's top-left in the reduced image. Adding the box origin and multiplying
                // by Shift returns full-size coordinates. For example, r.X = 100, maxLoc.X = 3 and
                // a 36-pixel template give StartX = 412 and EndX = 556.
                mtfRegions[c].StartX = (r.X + maxLoc.X) * Shift;
                mtfRegions[c].StartY = (r.Y + maxLoc.Y) * Shift;
                mtfRegions[c].EndX = (r.X + maxLoc.X + ipl_Template_Resized.Width) * Shift;
                mtfRegions[c].EndY = (r.Y + maxLoc.Y + ipl_Template_Resized.Height) * Shift;
                OpenCvSharp.Cv.Rectangle(ipl_OriginalGray, OpenCvSharp.Cv.Point(mtfRegions[c].StartX, mtfRegions[c].StartY),
                                                        OpenCvSharp.Cv.Point(mtfRegions[c].EndX, mtfRegions[c].EndY),
                                                         OpenCvSharp.CvScalar.ScalarAll(0), 4, OpenCvSharp.LineType.Link4, 0);
                // Advances to the next contour in the horizontal list that FindContours returned.
                con = con.HNext;
            }

            // The contour sequence lives in storage, so storage is released only after the last
            // use of con.
            OpenCvSharp.Cv.ReleaseMemStorage(storage);     // Release memory storage.

            // Find the block closest to the image center and use it as the reference
            bool bLandscape = true;
            // NowDis starts high so the first block is accepted. is_c ends as the index of the
            // block whose centre is closest to the image centre, and on ties the first such block
            // is kept.
            double NearDist = 0.0, NowDis = 999999.0;
            int is_c = 0;
            for (int i = 0; i < iContourCount; i++)
            {
                double distX = (image.Width * 0.5) - ((mtfRegions[i].StartX + mtfRegions[i].EndX) * 0.5);
                double distY = (image.Height * 0.5) - ((mtfRegions[i].StartY + mtfRegions[i].EndY) * 0.5);
                NearDist = Math.Sqrt(distX * distX + distY * distY);
                if (NearDist < NowDis)
                {
                    NowDis = NearDist;
                    is_c = i;
                }
            }

            // A block no wider than it is tall marks portrait. In portrait, both patches get the
            // block's centre X minus half a patch; black sits one patch height above the centre Y
            // and white Y_BlockShift/2 below it. For example, a centre of (500, 500), Search 100 ×
            // 100 and Y_BlockShift 40 give blackX = whiteX = 450, blackY = 400 and whiteY = 520.
            // Landscape does the same along X, with both Ys at the centre minus half a patch.
            if ((mtfRegions[is_c].EndX - mtfRegions[is_c].StartX) <= (mtfRegions[is_c].EndY - mtfRegions[is_c].StartY))
            {                                                                                              // PORTRAIT **********
                bLandscape = false;
                region[0].blackX = (int)((mtfRegions[is_c].StartX + mtfRegions[is_c].EndX) * 0.5 - (searchData.X_Search * 0.5));
                region[0].whiteX = region[0].blackX;

                region[0].blackY = (int)((mtfRegions[is_c].StartY + mtfRegions[is_c].EndY) * 0.5 - (searchData.Y_Search));
                region[0].whiteY = (int)((mtfRegions[is_c].StartY + mtfRegions[is_c].EndY) * 0.5 + (searchData.Y_BlockShift * 0.5));
            }
            else
            {                                                                                              // LANDSCAPE **********
                bLandscape = true;
                region[0].blackX = (int)((mtfRegions[is_c].StartX + mtfRegions[is_c].EndX) * 0.5 - searchData.X_Search);
                region[0].whiteX = (int)((mtfRegions[is_c].StartX + mtfRegions[is_c].EndX) * 0.5 + (searchData.X_BlockShift * 0.5));

                region[0].blackY = (int)((mtfRegions[is_c].StartY + mtfRegions[is_c].EndY) * 0.5 - (searchData.Y_Search * 0.5));
                region[0].whiteY = region[0].blackY;
            }
            // Each other block goes to a slot by quadrant, relative to the centre block's StartX
            // and StartY: above-left 1, above-right 2, below-left 3, below-right 4. Ties on Y
            // count as below and ties on X as right. Slots at or beyond region.Length are skipped,
            // and two blocks in the same quadrant write the same slot, so the later contour wins.
            int Actidx = -1;
            for (int i = 0; i < iContourCount; i++)
            {
                if (i != is_c)
                {
                    if (mtfRegions[i].StartY < mtfRegions[is_c].StartY)
                    {
                        if (mtfRegions[i].StartX < mtfRegions[is_c].StartX)
                        {
                            Actidx = 1;
                        }
                        else
                        {
                            Actidx = 2;
                        }
                    }
                    else
                    {
                        if (mtfRegions[i].StartX < mtfRegions[is_c].StartX)
                        {
                            Actidx = 3;
                        }
                        else
                        {
                            Actidx = 4;
                        }
                    }

                    if (Actidx < MatchingNumber)
                    {
                        if (bLandscape)
                        {
                            region[Actidx].blackX = (int)((mtfRegions[i].StartX + mtfRegions[i].EndX) * 0.5 - searchData.X_Search);
                            region[Actidx].whiteX = (int)((mtfRegions[i].StartX + mtfRegions[i].EndX) * 0.5 + (searchData.X_BlockShift * 0.5));
                            // In landscape, blackY here is offset by half of Y_Search, as for the
                            // centre block.
                            region[Actidx].blackY = (int)((mtfRegions[i].StartY + mtfRegions[i].EndY) * 0.5 - (searchData.Y_Search * 0.5));
                            region[Actidx].whiteY = region[Actidx].blackY;
                        }
                        else
                        {
                            region[Actidx].blackX = (int)((mtfRegions[i].StartX + mtfRegions[i].EndX) * 0.5 - (searchData.X_Search * 0.5));
                            region[Actidx].whiteX = region[Actidx].blackX;
                            region[Actidx].blackY = (int)((mtfRegions[i].StartY + mtfRegions[i].EndY) * 0.5 - (searchData.Y_Search));
                            region[Actidx].whiteY = (int)((mtfRegions[i].StartY + mtfRegions[i].EndY) * 0.5 + (searchData.Y_BlockShift * 0.5));
                        }
                    }
                }
                
            }

            // Releases the native OpenCV images held by these variables at the end of the method.
            ipl_Original.Dispose();
            ipl_OriginalGray.Dispose();
            ipl_Template.Dispose();
            ipl_TemplateFlip.Dispose();
            ipl_TemplateResize.Dispose();
            ipl_OriginalGrayResize.Dispose();
            ipl_Template_Resized.Dispose();
            ipl_TemplateResized.Dispose();
            imageMatchLandscape.Dispose();
            imageMatchLandscapeFlip.Dispose();
            Match32FLandscape.Dispose();
            Match32FLandscape_Flip_Black.Dispose();
            Match32FLandscape_Flip.Dispose();
            MatchLandscapeBlackAndWhiteFlip.Dispose();
            image_Match.Dispose();
            image_Match_Flip.Dispose();
            storage.Dispose();
            
        }
    }
}
