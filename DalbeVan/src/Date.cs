/*
 * Holds a date as three unparsed strings from the XML and prints them in month/day/year order,
 * joined by slashes.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Date
    {
        [XmlElement()]
        public string MM;
        [XmlElement()]
        public string DD;
        [XmlElement()]
        public string YYYY;

        public void AdditionalParsing() { } // no-op

        public override string ToString() { return string.Format("{0}/{1}/{2}", MM, DD, YYYY); }
    }
}
