/*
 * Wraps one DI whose V holds the pass/fail text; Status reads and writes that V directly.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
    public class PassFail
    {
        [XmlElement()]
        public DI DI;

        [XmlIgnore()]
        public string Status { get { return DI.V; } set { DI.V = value; } }

        public void AdditionalParsing()
        {
            DI.AdditionalParsing();
        }
        public override string ToString() { return string.Format("{0} = {1}", DI.N, DI.V); }
    }
}
