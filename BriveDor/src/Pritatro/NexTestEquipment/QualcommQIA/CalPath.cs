/*
 * Holds one calibration path: its attributes and an array of frequency/loss points. XmlSerializer
 * attributes map it to XML, and ToXmlfile writes the same shape by hand. AddPoint grows the point
 * array. ToXmlfile writes a self-closing element when there are no points. Otherwise it writes an
 * opening tag, then each CalPoint one indent level deeper, then a closing tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    public class CalPath : INumberedPath
    {
        [XmlAttribute]
        public string date;

        [XmlAttribute]
        public string dayLimit;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string number;

        /// <summary>
        /// Stays null until AddPoint or deserialization fills it; XmlElement on an array makes each
        /// point its own CalPoint element with no wrapper element.
        /// </summary>
        [XmlElement]
        public CalPoint[] CalPoint = null;

        public static string Q(object attrValue)
        {
            return CalibrationData.Q(attrValue);
        }

        public void AdditionalParsing()
        {
            if (this.CalPoint != null)
            {
                foreach (CalPoint calPoint in this.CalPoint)
                {
                    calPoint.AdditionalParsing();
                }
            }
        }

        /// <summary>
        /// int.Parse throws ArgumentNullException when number is null and FormatException when it
        /// is not an integer.
        /// </summary>
        public int GetNumber()
        {
            return int.Parse(number);
        }

        public void ToXmlfile(StreamWriter writer, int indentLevel)
        {
            // An indentLevel of -1 selects compact output: no line breaks, and the level is not
            // incremented for children.
            string linefeed = (indentLevel == -1) ? "" : "\r\n";
            string nextIndent = CalibrationData.GetIndent(indentLevel);

            string indent0 = string.Format("{0}<CalPath date={1} dayLimit={2} name={3} number={4}",
                nextIndent, Q(date), Q(dayLimit), Q(name), Q(number));
            // With null or zero points the element closes itself, e.g. <CalPath ... number=.../>,
            // and no </CalPath> is written.
            if (this.CalPoint == null || this.CalPoint.Length == 0)
            {
                indent0 += string.Format("/>{0}", linefeed);
                writer.Write(indent0);
                return;
            }
            indent0 += string.Format(">{0}", linefeed);
            writer.Write(indent0);
            // Children go one level deeper, while the closing tag below reuses nextIndent computed
            // for this element's own level.
            if (indentLevel != -1) indentLevel++;

            foreach (CalPoint calPoint in this.CalPoint)
            {
                calPoint.ToXmlFile(writer, indentLevel);
            }

            writer.Write(string.Format("{0}</CalPath>{1}", nextIndent, linefeed));
        }

        public CalPoint AddPoint(double frequency, double loss)
        {
            CalPoint point = new CalPoint
            {
                freq = frequency,
                loss = loss,
            };

            // The array is rebuilt on every call, so points keep insertion order with no sorting
            // or duplicate check; SortPoints orders them before calling here.
            if (this.CalPoint == null || this.CalPoint.Length == 0)
            {
                this.CalPoint = new CalPoint[] { point };
            }
            else
            {
                List<CalPoint> points = this.CalPoint.ToList();
                points.Add(point);
                this.CalPoint = points.ToArray();
            }

            return point;
        }
    }

    public class CalPoint
    {
        [XmlAttribute]
        public double freq;

        [XmlAttribute]
        public double loss;

        public static string Q(object attrValue)
        {
            return CalibrationData.Q(attrValue);
        }

        /// <summary>
        /// Called by CalPath.AdditionalParsing for each point; a point needs no further work.
        /// </summary>
        public void AdditionalParsing()
        {

        }

        internal void ToXmlFile(StreamWriter writer, int indentLevel)
        {
            string linefeed = (indentLevel == -1) ? "" : "\r\n";
            string nextIndent = CalibrationData.GetIndent(indentLevel);

            // A point is always written as a single self-closing element.
            writer.Write(string.Format("{0}<CalPoint freq={1} loss={2}/>{3}", nextIndent, Q(freq), Q(loss), linefeed));
        }
    }
}
