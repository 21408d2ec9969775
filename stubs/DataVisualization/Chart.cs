// Stand-in for the framework's System.Windows.Forms.DataVisualization.Charting (its Mono build
// leaves Chart.DataManipulator null and Chart.Serializer unimplemented): a chart holding named
// series of points, its statistics and its XML serializer; only the members that are called.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using MathNet.Numerics.Distributions;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart
    {
        public Chart()
        {
            Series = new SeriesCollection();
            DataManipulator = new DataManipulator();
            Serializer = new ChartSerializer(this);
        }

        public SeriesCollection Series { get; private set; }

        public DataManipulator DataManipulator { get; private set; }

        public ChartSerializer Serializer { get; private set; }
    }

    public class SeriesCollection : List<Series>
    {
        public Series this[string name] { get { return this.First(series => series.Name == name); } }

        public Series Add(string name)
        {
            Series series = new Series(name);
            Add(series);
            return series;
        }
    }

    public class Series
    {
        public Series(string name)
        {
            Name = name;
            Points = new DataPointCollection();
        }

        public string Name { get; set; }

        public DataPointCollection Points { get; private set; }
    }

    public class DataPointCollection : List<DataPoint>
    {
        public DataPoint AddXY(double xValue, double yValue)
        {
            DataPoint point = new DataPoint(xValue, yValue);
            Add(point);
            return point;
        }
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new[] { yValue };
        }

        public double XValue { get; set; }

        public double[] YValues { get; set; }
    }

    public class DataManipulator
    {
        public DataManipulator()
        {
            Statistics = new StatisticFormula();
        }

        public StatisticFormula Statistics { get; private set; }
    }

    public class StatisticFormula
    {
        /// <summary>The z whose standard normal lower-tail probability is the given one.</summary>
        public double InverseNormalDistribution(double probability)
        {
            return Normal.InvCDF(0, 1, probability);
        }

        /// <summary>The x whose F-distribution upper-tail probability is the given one.</summary>
        public double InverseFDistribution(double probability, int firstDegreeOfFreedom, int secondDegreeOfFreedom)
        {
            return FisherSnedecor.InvCDF(firstDegreeOfFreedom, secondDegreeOfFreedom, 1 - probability);
        }
    }

    /// <summary>Saves a chart's series and points as XML and loads them back in place of the chart's own.</summary>
    public class ChartSerializer
    {
        private readonly Chart chart;

        internal ChartSerializer(Chart chart)
        {
            this.chart = chart;
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Chart");
            foreach (Series series in chart.Series)
            {
                writer.WriteStartElement("Series");
                writer.WriteAttributeString("Name", series.Name);
                foreach (DataPoint point in series.Points)
                {
                    writer.WriteStartElement("DataPoint");
                    writer.WriteAttributeString("XValue", point.XValue.ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("YValues", string.Join(",", point.YValues.Select(y => y.ToString("R", CultureInfo.InvariantCulture))));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Flush();
        }

        public void Load(XmlReader reader)
        {
            chart.Series.Clear();
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                    continue;
                if (reader.Name == "Series")
                    chart.Series.Add(reader.GetAttribute("Name"));
                else if (reader.Name == "DataPoint")
                    chart.Series[chart.Series.Count - 1].Points.Add(new DataPoint(double.Parse(reader.GetAttribute("XValue"), CultureInfo.InvariantCulture), 0)
                    {
                        YValues = reader.GetAttribute("YValues").Split(',').Select(y => double.Parse(y, CultureInfo.InvariantCulture)).ToArray()
                    });
            }
        }
    }
}
