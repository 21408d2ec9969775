/*
 * Groups a tester's name, type and configuration sections; AdditionalParsing passes the call on to
 * the software, equipment and PC sections in turn, so all three must be present.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Tester
    {
        [XmlElement()]
        public string Name;
        [XmlElement()]
        public string Type;
        [XmlElement()]
        public SWConfigInfo SWConfigInfo;
        [XmlElement()]
        public EquipmentConfig EquipmentConfig;
        [XmlElement()]
        public PCConfig PCConfig;

        public void AdditionalParsing()
        {
            SWConfigInfo.AdditionalParsing();
            EquipmentConfig.AdditionalParsing();
            PCConfig.AdditionalParsing();
        }
    }
}
