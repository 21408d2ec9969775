/*
 * Holds a clock time as hour, minute and second strings from the XML and prints them as HH:MM:SS.
 */
using System;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Start
    {
	    [XmlElement()]
	    public string HH;
	    [XmlElement()]
	    public string MM;
	    [XmlElement()]
	    public string SS;

        public void AdditionalParsing() { } // no-op

        public override string ToString() { return String.Format("{0}:{1}:{2}", HH, MM, SS); }
    }
}
