using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Serialization;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    /// <summary>
    /// The calibration database file (CalDB_NET.xml): CalibrationData/CalConfig[@name]/CalPath[@name,@number]/CalPoint[@freq,@loss].
    /// </summary>
    [XmlRoot("CalibrationData", Namespace = "", IsNullable = false)]
    public class CalibrationData
    {
        [XmlElement]
        public CalConfig[] CalConfig = null;

        /// <summary>
        /// An attribute value in double quotes, numbers in invariant form.
        /// </summary>
        public static string Q(object attrValue)
        {
            string text = attrValue is IFormattable ? ((IFormattable)attrValue).ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(attrValue);
            return "\"" + SecurityElement.Escape(text ?? "") + "\"";
        }

        /// <summary>
        /// Two spaces a level; -1 (compact output) gives none.
        /// </summary>
        public static string GetIndent(int indentLevel)
        {
            return indentLevel <= 0 ? "" : new string(' ', 2 * indentLevel);
        }

        public void ToXmlFile(StreamWriter writer, int indentLevel)
        {
            string linefeed = (indentLevel == -1) ? "" : "\r\n";
            writer.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + linefeed);
            writer.Write(GetIndent(indentLevel) + "<CalibrationData>" + linefeed);
            foreach (CalConfig config in CalConfig ?? new CalConfig[0])
            {
                config.ToXmlfile(writer, indentLevel == -1 ? -1 : indentLevel + 1);
            }
            writer.Write(GetIndent(indentLevel) + "</CalibrationData>" + linefeed);
        }
    }

    /// <summary>
    /// The loss tables of one station, technology and path, one CalPath per signal direction.
    /// </summary>
    public class CalConfig
    {
        [XmlAttribute]
        public string name;

        [XmlElement]
        public CalPath[] CalPath = null;

        public static string MakeName(string station, string technology, string path)
        {
            return string.Format("{0}_{1}_{2}", station, technology, path);
        }

        public CalPath AddPath(string name, string number, string dayLimit, string date)
        {
            CalPath path = new CalPath { name = name, number = number, dayLimit = dayLimit, date = date };
            CalPath = (CalPath ?? new CalPath[0]).Concat(new[] { path }).ToArray();
            return path;
        }

        public void ToXmlfile(StreamWriter writer, int indentLevel)
        {
            string linefeed = (indentLevel == -1) ? "" : "\r\n";
            writer.Write(string.Format("{0}<CalConfig name={1}>{2}", CalibrationData.GetIndent(indentLevel), CalibrationData.Q(name), linefeed));
            foreach (CalPath path in CalPath ?? new CalPath[0])
            {
                path.ToXmlfile(writer, indentLevel == -1 ? -1 : indentLevel + 1);
            }
            writer.Write(string.Format("{0}</CalConfig>{1}", CalibrationData.GetIndent(indentLevel), linefeed));
        }
    }

    /// <summary>
    /// A loss at a frequency, before it goes into a CalPath.
    /// </summary>
    public class PointData
    {
        public double frequency;
        public double loss;
    }
}
