/*
 * Holds a result's Min and Max as text along with an optional pass/fail entry.
 */
using System;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Limits
    {
        [XmlElement()]
        public string Min;
        [XmlElement()]
        public string Max;
        [XmlElement()]
        public PassFail PassFail;

        public void AdditionalParsing()
        {
            // A missing bound becomes the Int32 extreme as text, so later numeric parsing sees an
            // open side; for example, an absent Max reads as 2147483647.
            Min = Min ?? Int32.MinValue.ToString();
            Max = Max ?? Int32.MaxValue.ToString();
            if (PassFail != null) PassFail.AdditionalParsing();
        }
        public override string ToString()
        {
            // With a pass/fail entry the text is, for example, "[0,5]" followed by that entry's "N
            // = V".
            return PassFail == null
                ? string.Format("[{0},{1}]", Min, Max)
                : string.Format("[{0},{1}] {2}", Min, Max, PassFail.ToString());
        }
    }
}
