/*
 * Holds one data set's id, ts and dur attributes with its optional Inputs, Outputs and Exceptions;
 * AdditionalParsing records the set's position and passes the call on to whichever children are
 * present.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
    public class DataSet
    {
        [XmlAttribute()]
        public int    id;
        [XmlAttribute()]
        public int    ts;
        [XmlAttribute()]
        public int    dur;

        [XmlElement()]
        public Inputs  Inputs;
        [XmlElement()]
        public Outputs Outputs;
        [XmlElement()]
        public Exceptions Exceptions;

        [XmlIgnore()]
        private int Index;

        public void AdditionalParsing(int index)
        {
            Index = index;

            // Children absent from the XML stay null and are skipped.
            if (Inputs != null) Inputs.AdditionalParsing();
            if (Outputs != null) Outputs.AdditionalParsing();
            if (Exceptions != null) Exceptions.AdditionalParsing();
        }
    }
}
