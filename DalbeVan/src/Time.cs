/*
 * Groups the start, stop and duration times; ToString joins their own formats, HH:MM:SS for Start
 * and Stop and HH:MM:SS.MS for Duration.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
    public class Time
    {
        [XmlElement()]
        public Start Start;
        [XmlElement()]
        public Stop Stop;
        [XmlElement()]
        public Duration Duration;

        public void AdditionalParsing() { } // no-op

        public override string ToString() { return string.Format("Start = {0}, Stop = {1}, Duration = {2}", Start, Stop, Duration); }
    }
}
