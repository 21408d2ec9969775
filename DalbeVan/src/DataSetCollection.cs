/*
 * Groups a named list of data sets and, after deserialization, gives the collection a display
 * name, tagged with an instance number unless the count passed in is 1, then hands each data set
 * its position.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
    public class DataSetCollection
    {
        public const string unnamed = "Unnamed DataSetCollection";

        private string _Name;
        [XmlElement()]
        public string Name { get { return _Name == null ? unnamed : _Name; } set { _Name = value; } }
        [XmlElement()]
        public DataSet[] DataSet;

        [XmlIgnore()]
        public string UniqueName { get; private set; }
        [XmlIgnore()]
        public int NumDataSets { get { return DataSet == null ? 0 : DataSet.Length; } private set { } }

        /// <summary>
        /// Appends the instance in brackets: ("Tx", 2) gives "Tx[2]"; with no instance the name
        /// comes back unchanged.
        /// </summary>
        public static string BuildTag(string name, int? instance = null)
        {
            if (instance == null) return name;
            return name + "[" + instance + "]";
        }

        public void AdditionalParsing(int totalTestCount, int currentTestCount)
        {
            // A count of 1 keeps the bare trimmed name; any other count tags it with
            // currentTestCount, so "Rx" with 0 becomes "Rx[0]".
            if (totalTestCount == 1) // Unique
                UniqueName = Name.Trim();
            else // Not Unique
                UniqueName = BuildTag(Name.Trim(), currentTestCount);

            for (int i = 0; i < NumDataSets; i++)
                DataSet[i].AdditionalParsing(i);
        }

        public override string ToString()
        {
            // Before AdditionalParsing runs, UniqueName is null, so the plain Name is shown.
            return UniqueName != null ? UniqueName : Name;
        }
    }
}
