using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using Pritatro.DraleBex.Calc;
using Pritatro.DraleBex.Calc.Charts;
using Xunit;

namespace Tests.Pritatro
{
    public class ImageAndChartTests
    {
        private const int S = 40, Width = 800, Height = 600;
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "pritatro-tests");

        private static double Phi(double z)
        {
            // Normal distribution through the Abramowitz-Stegun erf, error below 2e-7.
            double x = Math.Abs(z) / Math.Sqrt(2), t = 1 / (1 + 0.3275911 * x);
            double erf = 1 - ((((1.061405429 * t - 1.453152027) * t + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return 0.5 * (1 + (z < 0 ? -erf : erf));
        }

        // A test chart on 128 grey: at each centre a black and a white S x S block side by side,
        // their edge tilted 5 degrees and blurred by a Gaussian of sigma pixels. The template is
        // the same pair, untilted, at the size ImageMtf scales it to.
        private static Bitmap Chart(double sigma, params Point[] centres)
        {
            Directory.CreateDirectory(Folder);
            var chart = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
            double tan = Math.Tan(5 * Math.PI / 180), cos = Math.Cos(5 * Math.PI / 180);
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    double v = 128;
                    foreach (Point c in centres)
                        if (x >= c.X - S && x < c.X + S && y >= c.Y - S / 2 && y < c.Y + S / 2)
                            v = 20 + 215 * Phi((x - c.X - tan * (y - c.Y)) * cos / sigma);
                    int g = (int)Math.Round(v);
                    chart.SetPixel(x, y, Color.FromArgb(g, g, g));
                }
            int w = (int)(2.914 * S), h = (int)(1.54 * S);
            using (var template = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int dx = x - w / 2, dy = y - h / 2;
                        template.SetPixel(x, y, dx < -S || dx >= S || dy < -S / 2 || dy >= S / 2 ? Color.Gray : dx < 0 ? Color.Black : Color.White);
                    }
                template.Save(Path.Combine(Folder, "template.png"), ImageFormat.Png);
            }
            return chart;
        }

        private static MtfRegion[] Measure(Bitmap chart, int count, double cyclesPerPixel)
        {
            var search = new SearchInfo { X_Search = S, Y_Search = S, ImageWidth = Width, ImageHeight = Height, TemplatePath = Path.Combine(Folder, "template.png") };
            var regions = new MtfRegion[count];
            for (int i = 0; i < count; i++)
                regions[i] = new MtfRegion(Width, Height);
            Assert.Equal(0, new ImageMtf(chart).calcImageMtf(search, cyclesPerPixel, 1.0, ref regions));
            return regions;
        }

        [Fact]
        public void MtfOfFiveBlurredEdges()
        {
            var centre = new Point(400, 300);
            var regions = Measure(Chart(1.5, new Point(150, 480), new Point(650, 120), centre, new Point(150, 120), new Point(650, 480)), 5, 0.1);
            // A Gaussian blur has MTF exp(-2 pi^2 sigma^2 f^2): 0.641 at sigma 1.5 px and 0.1 cycles/px.
            double expected = Math.Exp(-2 * Math.PI * Math.PI * 1.5 * 1.5 * 0.01);
            foreach (MtfRegion r in regions)
            {
                Assert.InRange(r.mtfCalc, expected - 0.02, expected + 0.02);
                Assert.InRange(r.rotation, 4, 6);
                Assert.Equal(0, r.errorCode);
            }
            // Slots follow the Regions enum: centre, upper left, upper right, lower left, lower right.
            int[] xs = { 400, 150, 650, 150, 650 }, ys = { 300, 120, 120, 480, 480 };
            for (int i = 0; i < 5; i++)
            {
                Assert.InRange(regions[i].blackX, xs[i] - S - 5, xs[i] - S + 5);
                Assert.InRange(regions[i].whiteX, xs[i] - 5, xs[i] + 5);
                Assert.InRange(regions[i].blackY, ys[i] - S / 2 - 5, ys[i] - S / 2 + 5);
            }
        }

        [Fact]
        public void SharperEdgeGivesHigherMtfAndAMissingChartThrows()
        {
            double sharp = Measure(Chart(0.8, new Point(400, 300)), 1, 0.1)[0].mtfCalc;
            Assert.InRange(sharp, 0.86, 0.90);
            Assert.Throws<Exception>(() => Measure(Chart(1, new Point[0]), 1, 0.1));
        }

        [Fact]
        public void ChartSavedToXmlAndLoadedBack()
        {
            Environment.SetEnvironmentVariable("PRITATRO_CHARTS", Folder);
            var chart = new Chart();
            chart.Series.Add("loss").Points.AddXY(1850.5, -0.25);
            ChartXmlSerializer.SerializeChart(chart, "losses");
            Assert.True(File.Exists(Path.Combine(Folder, "losses.xml")));

            var loaded = new Chart();
            ChartXmlSerializer.DeserializeChart(ref loaded, "losses");
            Assert.Equal("loss", loaded.Series[0].Name);
            Assert.Equal(1850.5, loaded.Series[0].Points[0].XValue);
            Assert.Equal(-0.25, loaded.Series[0].Points[0].YValues[0]);
        }
    }
}
