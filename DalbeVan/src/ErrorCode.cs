/*
 * Pairs an error's DI with a numeric value parsed from that DI's V text.
 */
using System;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class ErrorCode
    {
        [XmlElement()]
        public DI DI;

        [XmlIgnore()]
        public string Name { get { return DI.N; } }
        [XmlIgnore()]
        public double Value { get; private set; }

        public void AdditionalParsing() {
            // A trailing L in either case is dropped before parsing, so "42L" gives 42; text that
            // still fails to parse leaves -1, which means -1 marks both a failed parse and a
            // literal -1.
            Value = -1;
            int valueLength = DI.V.Length;
            if (DI.V.EndsWith("L", StringComparison.OrdinalIgnoreCase))
                valueLength--;

            double newValue;
            if (Double.TryParse(DI.V.Substring(0, valueLength), out newValue))
                Value = newValue;
            else
                Value = -1;
            DI.AdditionalParsing();
        }
        public override string ToString() { return string.Format("Error Name:{0}, Error Code:{1}", DI.N, DI.V); }
    }
}
