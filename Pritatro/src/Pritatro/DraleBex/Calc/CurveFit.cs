/*
 * Fits or interpolates measured (x, y) points and evaluates the result at requested x values. It
 * offers least-squares polynomials, an exponential fit done as a straight-line fit of ln y,
 * piecewise-linear and natural cubic spline interpolation, and a step lookup. The interpolating
 * methods first pair the points and sort them by x through sortLists. They then use findIndex to
 * pick the bracketing pair for each request, so requests outside the data reuse the first or last
 * interval. The polynomial paths solve normal equations in curveFitCoefficients and return
 * coefficients lowest power first, which getPolynomialSlopes and exponential read back by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pritatro.DraleBex.Calc
{
    public class CurveFit
    {
        /// <summary>
        /// findIndex adds these members to indices as 0 or 1, so their numeric values matter.
        /// </summary>
        private enum lh { lower = 0, higher = 1 };   
        /// <summary>
        /// Keeps each x with its y so that sorting by x carries the matching y along.
        /// </summary>
        public class sortXY
        {
            public double x { get; set; }
            public double y { get; set; }
            public sortXY(double x, double y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Returns coefficients c0..cOrder and fills calcY with c0 + c1·x + ... + cOrder·x^order
        /// for each requested x; e.g. order 1 with coefficients {1, 2} gives 7 at x = 3.
        /// </summary>
        public static List<double> polynomial(List<double> measX, List<double> measY, List<double> requestX, out List<double> calcY, int order)
        {
            List<double> ls_coeffs = null;
            calcY = new List<double>();
            curveFitCoefficients(order, measX, measY, out ls_coeffs);
            double temp_y = 0;
            foreach (var requestXpoint in requestX)
            {
                temp_y = 0;
                for (int i = 0; i <= order; i++)
                {
                    temp_y += ls_coeffs[i] * Math.Pow(requestXpoint, i);
                }
                calcY.Add(temp_y);
            }
            return ls_coeffs;
        }

        public static List<double> polynomial(List<double> measX, List<double> measY, double requestX, out double calcY, int order)
        {
            List<double> requestXList = new List<double>();
            requestXList.Add(requestX);
            List<double> calcYList;
            var coefficients =  polynomial(measX, measY, requestXList, out calcYList, order);
            calcY = calcYList[0];
            return coefficients;
        }

        /// <summary>
        /// Differentiates the polynomial term by term, so coeffs must be lowest power first, as
        /// polynomial returns them; e.g. {1, 2, 3} gives 2 + 6x, which is 8 at x = 1.
        /// </summary>
        public static void getPolynomialSlopes(List<double> coeffs, List<double> requestX, out List<double> calcSlopes)
        {
            double temp_y = 0;
            calcSlopes = new List<double>();
            foreach (var requestXpoint in requestX)
            {
                temp_y = 0;
                for (int i = 1; i < coeffs.Count; i++)
                {
                    // The i = 0 term is constant with zero slope, so it is skipped; x^-1 is
                    // never evaluated, which keeps x = 0 well defined.
                    temp_y += coeffs[i] * i * Math.Pow(requestXpoint, (i-1));
                }
                calcSlopes.Add(temp_y);
            }

        }
        /// <summary>
        /// Fits y = a·e^(b·x) by a first-order fit of ln y against x, so a = e^c0 and b = c1. Every
        /// measured y must be positive, since Math.Log gives negative infinity at zero and NaN
        /// below it.
        /// </summary>
        public static void exponential(List<double> measX, List<double> measY, List<double> requestX, out List<double> calcY, out double aParam, out double bParam)
        {
            List<double> Linear = new List<double>();
            List<double> temp_array = null;
            List<double> temp_lin;
            foreach (var measPoint in measY)
                Linear.Add(Math.Log(measPoint));
            temp_lin = polynomial(measX, Linear, requestX, out temp_array, 1);
            aParam = Math.Exp(temp_lin[0]);
            bParam = temp_lin[1];
            calcY = new List<double>();
            foreach (var temp_lin_point in temp_array)
                calcY.Add(Math.Exp(temp_lin_point));
        }
        public static void exponential(List<double> measX, List<double> measY, double requestX, out double calcY, out double aParam, out double bParam)
        {
            List<double> requestXList = new List<double>();
            requestXList.Add(requestX);
            List<double> calcYList;
             exponential(measX, measY, requestXList, out calcYList, out aParam, out bParam);
             calcY = calcYList[0];
             return;
        }

        /// <summary>
        /// Throws when the lengths differ. Array.Sort is not stable, so points with equal x may
        /// come back in any order.
        /// </summary>
        public static void sortLists(List<double> X, List<double> Y, out List<double> sortX, out List<double> sortY)
        {
            if(X.Count != Y.Count)
                throw new System.ArgumentException("Lists must be same length");
            List<sortXY> sXY = new List<sortXY>();
            List<double> tmpX = new List<double>();
            List<double> tmpY = new List<double>();

            for (int i = 0; i < X.Count; i++)
                sXY.Add(new sortXY(X[i], Y[i]));

            sortXY[] SXY = sXY.ToArray();

            Array.Sort(SXY, (a, b) => a.x.CompareTo(b.x) ); //Based On X

            //Reload the output lists.
            for(int i = 0; i < X.Count; i++)
            {
                tmpX.Add(SXY[i].x);
                tmpY.Add(SXY[i].y);
            }
            sortX = tmpX;
            sortY = tmpY;      
        }
        /// <summary>
        /// Needs at least two points. A request outside the data extends the first or last segment.
        /// If the bracketing pair shares one x value, X2 − X1 is zero in linearInterpolate.
        /// </summary>
        public static void piecewiseLinear(List<double> measX, List<double> measY, List<double> requestX, out List<double> calcY)
        {
            calcY = new List<double>();
            double X1, X2, Y1, Y2;
            List<double> sortX = new List<double>();
            List<double> sortY = new List<double>();
            sortLists(measX, measY, out sortX, out sortY);
            for (int i = 0; i < requestX.Count(); i++)
            {
                X1 = sortX[findIndex(lh.lower, sortX, requestX[i]) ];
                X2 = sortX[findIndex(lh.higher, sortX, requestX[i])];
                Y1 = sortY[findIndex(lh.lower, sortX, requestX[i])];
                Y2 = sortY[findIndex(lh.higher, sortX, requestX[i])];
                calcY.Add(linearInterpolate(X1, Y1, X2, Y2, requestX[i]));
            }
        }

        public static void piecewiseLinear(List<double> measX, List<double> measY, double requestX, out double calcY)
        {
            List<double> ls_temp = new List<double>();
            ls_temp.Add(requestX);
            List<double> ls_temp2;
            piecewiseLinear(measX, measY, ls_temp, out ls_temp2);
            calcY = ls_temp2[0];
            return;
        }

        /// <summary>
        /// Natural cubic spline through the sorted points: second derivatives are zero at both
        /// ends, and outside the data the end pieces are extended. Needs at least two points.
        /// </summary>
        public static void spline(List<double> measX, List<double> measY, List<double> requestX, out List<double> calcY)
        {
            calcY = new List<double>();
            List<double> x, y;
            sortLists(measX, measY, out x, out y);
            int n = x.Count;
            // Second derivatives m from the tridiagonal system h[i-1]m[i-1] + 2(h[i-1]+h[i])m[i] + h[i]m[i+1] = 6(d[i]-d[i-1]).
            double[] m = new double[n], c = new double[n], r = new double[n];
            // Forward sweep of the Thomas algorithm: c holds the reduced superdiagonal and r the
            // reduced right side. Index 0 of both stays zero, which encodes the natural end
            // condition m[0] = 0.
            for (int i = 1; i < n - 1; i++)
            {
                double h0 = x[i] - x[i - 1], h1 = x[i + 1] - x[i];
                double diag = 2 * (h0 + h1) - h0 * c[i - 1];
                c[i] = h1 / diag;
                r[i] = (6 * ((y[i + 1] - y[i]) / h1 - (y[i] - y[i - 1]) / h0) - h0 * r[i - 1]) / diag;
            }
            // Back substitution. m[n-1] is never written and stays zero, the other natural end
            // condition. With two points neither loop runs, all m are zero and the result is a
            // straight line.
            for (int i = n - 2; i > 0; i--)
                m[i] = r[i] - c[i] * m[i + 1];
            foreach (double X in requestX)
            {
                // findIndex limits k to 0..n−2, so outside the data a or b falls outside 0..1 and
                // the end cubic is extended.
                int k = findIndex(lh.lower, x, X);
                double h = x[k + 1] - x[k], a = (x[k + 1] - X) / h, b = (X - x[k]) / h;
                calcY.Add(a * y[k] + b * y[k + 1] + ((a * a * a - a) * m[k] + (b * b * b - b) * m[k + 1]) * h * h / 6);
            }
        }

        public static void spline(List<double> measX, List<double> measY, double requestX, out double calcY)
        {
            List<double> ls_temp = new List<double>();
            ls_temp.Add(requestX);
            List<double> ls_temp2;
            spline(measX, measY, ls_temp, out ls_temp2);
            calcY = ls_temp2[0];
            return;
        }

        /// <summary>
        /// Straight line through (X1, Y1) and (X2, Y2): points (0, 0) and (2, 4) give 2 at Xint =
        /// 1. Equal X1 and X2 divide by zero.
        /// </summary>
        public static double linearInterpolate(double X1, double Y1, double X2, double Y2, double Xint)
        {
            return ((Xint - (X1)) * ((Y2) - (Y1))) / ((X2) - (X1)) + (Y1);
        }

        /// <summary>
        /// Expects Xlist sorted ascending with two or more points. For interior values it finds the
        /// first i with XValue &lt;= Xlist[i] and returns i − 1 or i; e.g. {0, 1, 2, 3} with 1.5
        /// gives 1 (lower) and 2 (higher). Values at or beyond the ends return the first pair (0/1)
        /// or the last pair (n−2/n−1). The final -1 is reached only when no comparison holds, as
        /// with NaN.
        /// </summary>
        private static int findIndex(lh whichIndex, List<double> Xlist, double XValue) //XValue is between whichIndex and whichIndex+1
        {         
            if(XValue <= Xlist[0] )
                return (int)whichIndex;
            if (XValue >= Xlist[Xlist.Count() -1])
                return (Xlist.Count() - 2) + (int)whichIndex;
            for (int i = 0; i < Xlist.Count(); i++)
            {
                if (XValue <= Xlist[i])
                {
                    return i + (int)whichIndex - 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Requires more points than the order. Each row of matXTj is 1, x, x², ... up to x^nOrder.
        /// XᵀX is joined with Xᵀy, the result is reduced, and column nOrder + 1 is read as the
        /// coefficients, lowest power first.
        /// </summary>
        private static void curveFitCoefficients(int nOrder, List<double> rawXs, List<double> rawYs, out List<double> coeffs)
        {
            double cur = -1;
            if ((rawXs.Count() != rawYs.Count()) || (rawXs.Count() <= nOrder))
            {
                throw new System.ArgumentException("Length of X & Y lists do not match, or are less than the specified curve fit order");
            }
            Matrix matXTj = new Matrix(rawXs.Count(), nOrder + 1);
            coeffs = new List<double>();

            for (int i = 0; i < rawXs.Count(); i++)
            {
                cur = 1;
                matXTj[i, 0] = cur;
                for (int j = 1; j < nOrder + 1; j++)
                {
                    cur = cur * rawXs[i];
                    matXTj[i, j] = cur;
                }
            }
            matXTj = Matrix.Concatenate((matXTj.Transpose() * matXTj), (matXTj.Transpose() * new Matrix(rawYs.ToArray())));
            matXTj = matXTj.ReducedEchelonForm();
            //Output line of best fit coefficients.

            for (int i = 0; i < nOrder + 1; i++)
            {
                coeffs.Add(matXTj[i, nOrder + 1]);
            }
        }

        private static void calculateErrors()
        {

        }

        /// <summary>
        /// Returns the y of the higher bracketing point, a step that takes the next sample's value.
        /// An x between x[i−1] and x[i] gets y[i], an x at or below the first point gets y[1], and
        /// one at or above the last point gets the last y.
        /// </summary>
        public static void ceilingFit(List<double> measX, List<double> measY, List<double> requestX, out List<double> calcY)
        {
            calcY = new List<double>();
            List<double> sortX = new List<double>();
            List<double> sortY = new List<double>();
            sortLists(measX, measY, out sortX, out sortY);
            for (int i = 0; i < requestX.Count(); i++)
            {
                calcY.Add(sortY[findIndex(lh.higher, sortX, requestX[i])]);
            }
        }
    }
}
