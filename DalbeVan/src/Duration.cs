/*
 * Holds an elapsed time as four numeric strings and converts it to seconds.
 */
using System.Xml.Serialization;

namespace DalbeVan
{
	public class Duration
	{
	    [XmlElement()]
	    public string MS;
	    [XmlElement()]
	    public string SS;
	    [XmlElement()]
	    public string MM;
	    [XmlElement()]
	    public string HH;

        [XmlIgnore()]
        public string Seconds { get { return ToSeconds().ToString(); } }

        public void AdditionalParsing() { } // no-op

        public override string ToString() { return string.Format("{0}:{1}:{2}.{3}", HH, MM, SS, MS); }

        /// <summary>
        /// Every part must parse as an integer or int.Parse throws; MS counts milliseconds, so HH
        /// 01, MM 02, SS 03 and MS 450 give 3723450 ms, which is 3723.45 s.
        /// </summary>
        public double ToSeconds()
        {
            int hr_to_ms = int.Parse(HH) * 60 * 60 * 1000;
            int min_to_ms = int.Parse(MM) * 60 * 1000;
            int sec_to_ms = int.Parse(SS) * 1000;
            int ms_to_ms = int.Parse(MS);
            return (hr_to_ms + min_to_ms + sec_to_ms + ms_to_ms) / 1000.0;
        }
	}
}
