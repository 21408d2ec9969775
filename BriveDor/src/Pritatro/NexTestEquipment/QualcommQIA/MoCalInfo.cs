using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    /// <summary>
    /// Reads the station's calinfo file: the cal factors measured per test set, station,
    /// technology, path and frequency.
    /// </summary>
    public class MoCalInfo
    {
        public MoCalInfoSchema Parse(string moCalInfoName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(MoCalInfoSchema));
            using (FileStream fs = new FileStream(moCalInfoName, FileMode.Open, FileAccess.Read))
            {
                MoCalInfoSchema schema = (MoCalInfoSchema)serializer.Deserialize(fs);
                schema.ChannelCalFactorArray = schema.ChannelCalFactorArray ?? new ChannelCalFactors[0];
                return schema;
            }
        }
    }

    /// <summary>
    /// The contents of a calinfo file.
    /// </summary>
    [XmlRoot("MoCalInfo", Namespace = "", IsNullable = false)]
    public class MoCalInfoSchema
    {
        [XmlElement("Station")]
        public StationCalName[] Stations = null;

        [XmlElement("ChannelCalFactors")]
        public ChannelCalFactors[] ChannelCalFactorArray = null;

        /// <summary>
        /// The name under which the station's factors are stored; a station not listed keeps its own number.
        /// </summary>
        public string getStationCalName(string stationNumber)
        {
            StationCalName station = (Stations ?? new StationCalName[0]).FirstOrDefault(s => s.Number == stationNumber);
            return station != null ? station.CalName : stationNumber;
        }
    }

    public class StationCalName
    {
        [XmlAttribute] public string Number;
        [XmlAttribute] public string CalName;
    }

    /// <summary>
    /// One cal factor: CalFactorType "DownLink" is test set to phone, anything else phone to test set.
    /// </summary>
    public class ChannelCalFactors
    {
        [XmlAttribute] public string SerialNumber;
        [XmlAttribute] public string Station;
        [XmlAttribute] public string Technology;
        [XmlAttribute] public string Path;
        [XmlAttribute] public string CalFactorType;
        [XmlAttribute] public double Frequency;
        [XmlAttribute] public double CalFactor;
    }
}
