// Stand-in for the OpenCvSharp 2.x API (OpenCV's C interface): the served OpenCvSharp4 dropped
// this API and ships its native part for x64 only. Plain managed code with only the members that
// ImageMtf calls; images keep their pixels as floats whatever their depth.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace OpenCvSharp
{
    public enum BitDepth { U8 = 8, F32 = 32 }
    public enum ColorConversion { RgbToGray }
    public enum LoadMode { GrayScale }
    public enum FlipMode { XY = -1 }
    public enum Interpolation { Area }
    public enum SeqType { Zero = 0 }
    public enum MatchTemplateMethod { CCorrNormed }
    public enum ThresholdType { Binary }
    public enum ContourRetrieval { CComp }
    public enum ContourChain { ApproxSimple }
    public enum LineType { Link4 = 4 }

    public struct CvSize
    {
        public int Width, Height;
        public CvSize(int width, int height) { Width = width; Height = height; }
    }

    public struct CvPoint
    {
        public int X, Y;
        public CvPoint(int x, int y) { X = x; Y = y; }
    }

    public struct CvRect
    {
        public int X, Y, Width, Height;
        public CvRect(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public struct CvScalar
    {
        public double Val0;
        public static CvScalar ScalarAll(double value) { return new CvScalar { Val0 = value }; }
    }

    public class IplImage : IDisposable
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public BitDepth Depth { get; private set; }
        public int NChannels { get; private set; }
        internal float[] Data;
        internal CvRect? Roi;

        public IplImage(CvSize size, BitDepth depth, int channels)
        {
            Width = size.Width;
            Height = size.Height;
            Depth = depth;
            NChannels = channels;
            Data = new float[Width * Height * channels];
        }

        internal float this[int x, int y, int c = 0]
        {
            get { return Data[(y * Width + x) * NChannels + c]; }
            set { Data[(y * Width + x) * NChannels + c] = Depth == BitDepth.U8 ? (float)Math.Max(0, Math.Min(255, Math.Round(value))) : value; }
        }

        /// <summary>Copies the pixels into dst, rounding and saturating to dst's depth.</summary>
        public void Convert(IplImage dst)
        {
            for (int i = 0; i < Data.Length; i++)
                dst.Data[i] = dst.Depth == BitDepth.U8 ? (float)Math.Max(0, Math.Min(255, Math.Round(Data[i]))) : Data[i];
        }

        public void Dispose() { }
    }

    public class CvMemStorage : IDisposable
    {
        public void Dispose() { }
    }

    public class CvSeq
    {
        public const int SizeOf = 96;
    }

    /// <summary>A sequence of elements; contours are linked through HNext.</summary>
    public class CvSeq<T> : CvSeq
    {
        internal readonly List<T> Items = new List<T>();
        public CvSeq<T> HNext { get; internal set; }
    }

    public class CvContour
    {
        public const int SizeOf = 128;
    }

    public static class BitmapConverter
    {
        /// <summary>An 8-bit, 3-channel image in B, G, R order, as OpenCV keeps colour images.</summary>
        public static IplImage ToIplImage(Bitmap bitmap)
        {
            IplImage img = new IplImage(new CvSize(bitmap.Width, bitmap.Height), BitDepth.U8, 3);
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    img[x, y, 0] = c.B;
                    img[x, y, 1] = c.G;
                    img[x, y, 2] = c.R;
                }
            return img;
        }
    }

    public static class Cv
    {
        public static CvSize Size(int width, int height) { return new CvSize(width, height); }

        public static CvPoint Point(int x, int y) { return new CvPoint(x, y); }

        public static IplImage CreateImage(CvSize size, BitDepth depth, int channels) { return new IplImage(size, depth, channels); }

        public static CvMemStorage CreateMemStorage(int blockSize) { return new CvMemStorage(); }

        public static void ReleaseMemStorage(CvMemStorage storage) { }

        public static CvSeq<T> CreateSeq<T>(SeqType seqFlags, int headerSize, CvMemStorage storage) { return new CvSeq<T>(); }

        /// <summary>Loads an image file as 8-bit grey; null when it cannot be read.</summary>
        public static IplImage LoadImage(string fileName, LoadMode mode)
        {
            if (!System.IO.File.Exists(fileName))
                return null;
            using (Bitmap bitmap = new Bitmap(fileName))
            {
                IplImage colour = BitmapConverter.ToIplImage(bitmap);
                IplImage gray = CreateImage(Size(colour.Width, colour.Height), BitDepth.U8, 1);
                CvtColor(colour, gray, ColorConversion.RgbToGray);
                return gray;
            }
        }

        /// <summary>Y = 0.299 R + 0.587 G + 0.114 B, with R read from the first channel as the name says.</summary>
        public static void CvtColor(IplImage src, IplImage dst, ColorConversion code)
        {
            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                    dst[x, y] = 0.299f * src[x, y, 0] + 0.587f * src[x, y, 1] + 0.114f * src[x, y, 2];
        }

        /// <summary>Flips around both axes; src and dst may be the same image.</summary>
        public static void Flip(IplImage src, IplImage dst, FlipMode mode)
        {
            float[] copy = (float[])src.Data.Clone();
            int n = src.NChannels;
            for (int i = 0; i < src.Width * src.Height; i++)
                for (int c = 0; c < n; c++)
                    dst.Data[(src.Width * src.Height - 1 - i) * n + c] = copy[i * n + c];
        }

        public static void Transpose(IplImage src, IplImage dst)
        {
            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                    for (int c = 0; c < src.NChannels; c++)
                        dst[y, x, c] = src[x, y, c];
        }

        /// <summary>Each destination pixel is the mean of the source area it covers, weighted by overlap.</summary>
        public static void Resize(IplImage src, IplImage dst, Interpolation interpolation)
        {
            List<KeyValuePair<int, double>>[] wx = AreaWeights(src.Width, dst.Width);
            List<KeyValuePair<int, double>>[] wy = AreaWeights(src.Height, dst.Height);
            for (int y = 0; y < dst.Height; y++)
                for (int x = 0; x < dst.Width; x++)
                    for (int c = 0; c < src.NChannels; c++)
                    {
                        double sum = 0;
                        foreach (var py in wy[y])
                            foreach (var px in wx[x])
                                sum += py.Value * px.Value * src[px.Key, py.Key, c];
                        dst[x, y, c] = (float)sum;
                    }
        }

        private static List<KeyValuePair<int, double>>[] AreaWeights(int srcSize, int dstSize)
        {
            var weights = new List<KeyValuePair<int, double>>[dstSize];
            double scale = (double)srcSize / dstSize;
            for (int d = 0; d < dstSize; d++)
            {
                weights[d] = new List<KeyValuePair<int, double>>();
                double start = d * scale, end = start + scale;
                for (int s = (int)Math.Floor(start); s < end && s < srcSize; s++)
                {
                    double overlap = Math.Min(end, s + 1) - Math.Max(start, s);
                    if (overlap > 0)
                        weights[d].Add(new KeyValuePair<int, double>(s, overlap / scale));
                }
            }
            return weights;
        }

        /// <summary>Normalised cross-correlation: sum(T*I) / sqrt(sum(T*T) * sum(I*I)) at each offset.</summary>
        public static void MatchTemplate(IplImage image, IplImage templ, IplImage result, MatchTemplateMethod method)
        {
            double templNorm = 0;
            for (int i = 0; i < templ.Data.Length; i++)
                templNorm += (double)templ.Data[i] * templ.Data[i];
            for (int y = 0; y <= image.Height - templ.Height; y++)
                for (int x = 0; x <= image.Width - templ.Width; x++)
                {
                    double cross = 0, imageNorm = 0;
                    for (int ty = 0; ty < templ.Height; ty++)
                        for (int tx = 0; tx < templ.Width; tx++)
                        {
                            double v = image[x + tx, y + ty];
                            cross += v * templ[tx, ty];
                            imageNorm += v * v;
                        }
                    double denominator = Math.Sqrt(templNorm * imageNorm);
                    result[x, y] = denominator > 0 ? (float)(cross / denominator) : 0f;
                }
        }

        public static double Threshold(IplImage src, IplImage dst, double threshold, double maxValue, ThresholdType type)
        {
            for (int i = 0; i < src.Data.Length; i++)
                dst.Data[i] = src.Data[i] > threshold ? (float)maxValue : 0f;
            return threshold;
        }

        /// <summary>Bitwise or of the pixel values taken as integers.</summary>
        public static void Or(IplImage src1, IplImage src2, IplImage dst)
        {
            for (int i = 0; i < src1.Data.Length; i++)
                dst.Data[i] = (int)src1.Data[i] | (int)src2.Data[i];
        }

        /// <summary>
        /// Finds the outer border of each 8-connected group of non-zero pixels; the contours are
        /// linked through HNext and their number is returned. Holes are not retrieved.
        /// </summary>
        public static int FindContours(IplImage image, CvMemStorage storage, out CvSeq<CvPoint> firstContour, int headerSize, ContourRetrieval mode, ContourChain method)
        {
            firstContour = null;
            CvSeq<CvPoint> last = null;
            int count = 0;
            bool[] seen = new bool[image.Width * image.Height];
            Func<int, int, bool> on = (x, y) => x >= 0 && y >= 0 && x < image.Width && y < image.Height && image[x, y] != 0;
            for (int y0 = 0; y0 < image.Height; y0++)
                for (int x0 = 0; x0 < image.Width; x0++)
                {
                    if (!on(x0, y0) || seen[y0 * image.Width + x0])
                        continue;
                    CvSeq<CvPoint> contour = new CvSeq<CvPoint>();
                    Stack<CvPoint> open = new Stack<CvPoint>();
                    open.Push(new CvPoint(x0, y0));
                    seen[y0 * image.Width + x0] = true;
                    while (open.Count > 0)
                    {
                        CvPoint p = open.Pop();
                        if (!on(p.X - 1, p.Y) || !on(p.X + 1, p.Y) || !on(p.X, p.Y - 1) || !on(p.X, p.Y + 1))
                            contour.Items.Add(p);
                        for (int dy = -1; dy <= 1; dy++)
                            for (int dx = -1; dx <= 1; dx++)
                            {
                                int x = p.X + dx, y = p.Y + dy;
                                if (on(x, y) && !seen[y * image.Width + x])
                                {
                                    seen[y * image.Width + x] = true;
                                    open.Push(new CvPoint(x, y));
                                }
                            }
                    }
                    if (last == null)
                        firstContour = contour;
                    else
                        last.HNext = contour;
                    last = contour;
                    count++;
                }
            return count;
        }

        public static CvRect BoundingRect(CvSeq<CvPoint> points)
        {
            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            foreach (CvPoint p in points.Items)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            return new CvRect(minX, minY, maxX - minX + 1, maxY - minY + 1);
        }

        public static void SetImageROI(IplImage image, CvRect rect) { image.Roi = rect; }

        public static void ResetImageROI(IplImage image) { image.Roi = null; }

        /// <summary>Smallest and largest value of a one-channel image within its ROI; locations are relative to the ROI and the first one found wins.</summary>
        public static void MinMaxLoc(IplImage image, out double minVal, out double maxVal, out CvPoint minLoc, out CvPoint maxLoc)
        {
            CvRect r = image.Roi ?? new CvRect(0, 0, image.Width, image.Height);
            minVal = double.MaxValue;
            maxVal = double.MinValue;
            minLoc = maxLoc = new CvPoint();
            for (int y = 0; y < r.Height; y++)
                for (int x = 0; x < r.Width; x++)
                {
                    double v = image[r.X + x, r.Y + y];
                    if (v < minVal) { minVal = v; minLoc = new CvPoint(x, y); }
                    if (v > maxVal) { maxVal = v; maxLoc = new CvPoint(x, y); }
                }
        }

        /// <summary>Draws the outline of the rectangle with corners pt1 and pt2, thickness pixels wide, clipped to the image.</summary>
        public static void Rectangle(IplImage img, CvPoint pt1, CvPoint pt2, CvScalar color, int thickness, LineType lineType, int shift)
        {
            int half = thickness / 2;
            int left = Math.Min(pt1.X, pt2.X), right = Math.Max(pt1.X, pt2.X);
            int top = Math.Min(pt1.Y, pt2.Y), bottom = Math.Max(pt1.Y, pt2.Y);
            for (int y = Math.Max(0, top - half); y <= Math.Min(img.Height - 1, bottom + half); y++)
                for (int x = Math.Max(0, left - half); x <= Math.Min(img.Width - 1, right + half); x++)
                    if (Math.Abs(x - left) <= half || Math.Abs(x - right) <= half || Math.Abs(y - top) <= half || Math.Abs(y - bottom) <= half)
                        for (int c = 0; c < img.NChannels; c++)
                            img[x, y, c] = (float)color.Val0;
        }
    }
}
