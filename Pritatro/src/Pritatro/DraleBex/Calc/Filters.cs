#region Using

using System;
using System.Collections.Generic;

#endregion

namespace Pritatro.DraleBex.Calc
{
    /// <example>
    /// This sample shows how to create and a Filters
    /// <code>
    /// private void FilterInit()
    /// {
    ///     /// This is a 2-pole HighPass Filter
    ///     double CutOffFrequency = 1000;
    ///     double SampleFreq = 22050;
    ///     double XtimesPi = 2 * Math.PI * CutOffFrequency / SampleFreq;
    ///     double Y = (1 - Math.Sin(XtimesPi)) / Math.Cos(XtimesPi);
    /// 
    ///     float inputsample = 0.0f;
    ///     float outputsample = 0.0f;
    ///     float x1History;
    ///     float y1History;
    /// 
    ///      outputsample = (float)((1 - Y) / 2.0f * (inputsample - x1History) + Y * y1History);
    ///      y1History = outputsample;
    ///      x1History = inputsample;
    /// }
    ///</code>
    /// </example>
    public class Filters
    {
        #region Enums

        /// <example>
        /// This sample shows how to use Filter Order.
        /// <code>Filters.HighPassFilterOrder.Sixtenth</code>
        /// </example>
        public enum HighPassFilterOrder
        {
            /// <summary>
            /// This is a Fourth Order High Pass Filter
            /// </summary>
            Fourth = 4,
            /// <summary>
            /// This is a Eighth Order High Pass Filter
            /// </summary>
            Eighth = 8,
            /// <summary>
            /// This is a Sixtenth Order High Pass Filter
            /// </summary>
            Sixtenth = 16,
            /// <summary>
            /// This is a Thirty-Second Order High Pass Filter
            /// </summary>
            ThirtySecond = 32,
            /// <summary>
            /// This is a Sixty-Fourth Order High Pass Filter
            /// </summary>
            SixtyFourth = 64
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a High pass filtered version of the inputted arearm 
        /// using a convolution filter. The first and last Filterorder values
        /// will be values nexto zero.
        /// </summary>
        /// <param name="InputArray">InputArray</param>
        /// <param name="FilterOrder">Filter Order</param>
        /// <returns>Outputarray</returns>
        /// <example>
        /// <code>
        /// private void FilterExample()
        ///{
        ///    double[] TestArray = new double[1000];
        ///
        ///    //This is a simple array as input
        ///    Random aRandomObject = new Random();
        ///    for (int Indx = 0; Indx < TestArray.Length; Indx++)
        ///    { //create some test values
        ///        TestArray[Indx] = (double)aRandomObject.Next(0, 20);
        ///    }
        ///    //Now filter the output array
        ///    double[] ResultArray = Calc.Filters.HighPassFilter(TestArray, Calc.Filters.HighPassFilterOrder.Fourth);
        /// //this ResultArray is the filtered array
        ///}
        /// </code>
        /// </example>
        public static double[] HighPassFilter(double[] InputArray, Filters.HighPassFilterOrder FilterOrder)
        {

            //Creat the output array
            double[] OutputArray = new double[InputArray.Length];

            //Choose the Fourth Order Coefficients
            double[] FourthOrderHighCoefficients = { -.138107691840478,
                -.190860136015744, .657935655712444, -.190860136015744,
                -.138107691840478 };

            //Choose the EIGHTH Order Coefficients
            double[] EighthOrderHighCoefficients = { -.02452773738860321,
                -.06780680915106801, -.12637172807589217,-.17769586352645572,
                .7928042762840383, -.17769586352645572, -.12637172807589217,
                -.06780680915106801, -.02452773738860321};


            //Choose the Sixtenth Order Coefficients
            double[] SixtenthOrderHighCoefficients = {-.013294996883527744,
                -.020315873249396297,-.03291834112519837, -.04765973375767217,
                -.06323330949398911, -.077971676936342, -.09010579529404601,
                -.09810473526736534,.8872089240150741, -.09810473526736534,
                -.09010579529404601, -.077971676936342, -.06323330949398911,
                -.04765973375767217, -.03291834112519837, -.020315873249396297,
                -.013294996883527744 };

            //Choose the Thirty-Second Order Coefficients
            double[] ThirtytwoOrderHighCoefficients = {-.0012124802999456327,
                -.0021144796144015455, -.0037856386901990884, -.006132971824908729,
                -.009236636992274274, -.013135100432099048, -.017810852482031198,
                -.023181988027184144, -.02910015062768423, -.03535364416481968,
                -.04167733818973072, -.04777001593156659, -.05331539964328122,
                -.058008607599399235, -.061576972454368564, -.06380902552849385,
                .9344426050047755, -.06380902552849385, -.061576972454368564,
                -.058008607599399235, -.05331539964328122, -.04777001593156659,
                -.04167733818973072, -.03535364416481968, -.02910015062768423,
                -.023181988027184144, -.017810852482031198, -.013135100432099048,
                -.009236636992274274, -.006132971824908729, -.0037856386901990884,
                -.0021144796144015455, -.0012124802999456327 };

            //Choose the Sixty-Fourth Order Coefficients
            double[] SixtyFourthOrderHighCoefficients = {-.0008142259316692705,
                -.0007201859858003732, -.001023598803833775, -.0013981746739097154,
                -.0018511762882318984, -.0023892423283647262, -.0030181519296928134,
                -.003742777656604264, -.004566149590958269, -.005490516679810099,
                -.006515398112595191, -.007639010210846041, -.00885712160472528,
                -.010164099167248489, -.011551355503144055, -.013008851455110422,
                -.014523736581910097, -.01608192930473611, -.01766718276694132,
                -.0192625979260582, -.020849032412639218, -.022406969743138154,
                -.023916185897908063, -.02535729365854431, -.02670992078126531,
                -.02795486879420638, -.029074189679368687, -.030052090251165887,
                -.03087312344651351, -.03152508439306665, -.031998665482801156,
                -.032285205810174106, .9665762257059637, -.032285205810174106,
                -.031998665482801156, -.03152508439306665, -.03087312344651351,
                -.030052090251165887, -.029074189679368687, -.02795486879420638,
                -.02670992078126531, -.02535729365854431, -.023916185897908063,
                -.022406969743138154, -.020849032412639218, -.0192625979260582,
                -.01766718276694132, -.01608192930473611, -.014523736581910097,
                -.013008851455110422, -.011551355503144055, -.010164099167248489,
                -.00885712160472528, -.007639010210846041, -.006515398112595191,
                -.005490516679810099, -.004566149590958269, -.003742777656604264,
                -.0030181519296928134, -.0023892423283647262, -.0018511762882318984,
                -.0013981746739097154, -.001023598803833775, -.0007201859858003732,
                -.0008142259316692705 };

            //Create the current coefficient array and copy the previously chosen order from above
            double[] CurrentOrderOfCoefficients = new double[(int)FilterOrder + 1];

            // Each order's table holds FilterOrder + 1 coefficients, so CopyTo fills
            // CurrentOrderOfCoefficients exactly. A table longer than that would make CopyTo
            // throw.
            switch (FilterOrder)
            { //Filter
                // Each table is symmetric around its one positive centre tap, and its taps sum to
                // about zero. For order 4, 0.657935655712444 equals twice (0.138107691840478 +
                // 0.190860136015744), so a constant input filters to near zero.
                case HighPassFilterOrder.Fourth:
                    //Copy the coefficients from the high pass fourth order to the current Coefficients
                    FourthOrderHighCoefficients.CopyTo(CurrentOrderOfCoefficients, 0);
                    break;
                case HighPassFilterOrder.Eighth:
                    EighthOrderHighCoefficients.CopyTo(CurrentOrderOfCoefficients, 0);
                    break;
                case HighPassFilterOrder.Sixtenth:
                    SixtenthOrderHighCoefficients.CopyTo(CurrentOrderOfCoefficients, 0);
                    break;
                case HighPassFilterOrder.ThirtySecond:
                    ThirtytwoOrderHighCoefficients.CopyTo(CurrentOrderOfCoefficients, 0);
                    break;
                case HighPassFilterOrder.SixtyFourth:
                    SixtyFourthOrderHighCoefficients.CopyTo(CurrentOrderOfCoefficients, 0);
                    break;
                // Any integer cast to HighPassFilterOrder that is not one of the five named
                // orders, such as 12, ends up here. A cast of -2 or lower fails earlier, when the
                // coefficient array is sized with a negative length.
                default:
                    {
                        throw new ArgumentException("Undefined High Pass Filter Order");
                    }
            }


            //create a counter, and start one at a time for each index
            int Indx = (int)FilterOrder / 2;
            // The sample loop starts at FilterOrder / 2 and stops that many samples before the
            // end, so every Vpos stays inside InputArray. Outputs outside this range keep their
            // default 0. For order 4 and 10 samples, outputs 2 to 7 are computed and 0, 1, 8 and 9
            // stay 0. An input of FilterOrder samples or fewer gives an all-zero output.
            double total = 0;
            int CoeffPos;
            // Vpos centres the coefficient window on Indx. For order 4 at Indx 2, CoeffPos 0 to 4
            // read input samples 0 to 4.
            int Vpos;
            //Loop through each sample in InputArray
            for (; Indx < (InputArray.Length - ((int)FilterOrder / 2)); Indx++)
            {
                //Void anything left over prior
                total = 0;
                //loop through each Coefficient value
                for (CoeffPos = 0; CoeffPos < ((int)FilterOrder + 1); CoeffPos++)
                {
                    //Get the right voltage values to compute
                    Vpos = Indx + CoeffPos - ((int)FilterOrder / 2);

                    //Sum the input voltage * the coefficient
                    total = total + (CurrentOrderOfCoefficients[CoeffPos] * InputArray[Vpos]);
                }
                //Set the current sample to the summed total
                OutputArray[Indx] = total;
            }
            //return the highpassed array
            return OutputArray;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Filter Class
        /// </summary>
        public Filters()
        {

        }
        #endregion


    }
}
