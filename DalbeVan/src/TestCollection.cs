/*
 * Holds one test run read from XML: its header data, its tests and their overall pass/fail. After
 * deserialization, AdditionalParsing prepares the header parts, gives every test a unique name
 * with an entry in TestDictionary and TestOrder, sets the technology from the software version
 * names, and builds a TH4 row. Technology and Th4Row are static, so each parse replaces the values
 * left by the previous collection. Several read-only properties turn missing header parts into
 * fixed fallbacks instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public class TestCollection
    {
        [XmlElement()]
        public string Name { get; set; }
        [XmlElement()]
        public Time Time { get; set; }
        [XmlElement()]
        public Date Date { get; set; }
        [XmlElement()]
        public Tester Tester { get; set; }
        [XmlElement("Test")]
        public Test[] Test { get; set; }
        [XmlElement()]
        public Image Image { get; set; }
        [XmlElement()]
        public UUT UUT { get; set; }
        [XmlElement()]
        public PassFail PassFail { get; set; }
        [XmlElement()]
        public string Transformed { get; set; }

        [XmlIgnore()]
        public Dictionary<string, Test> TestDictionary { get; private set; }
        [XmlIgnore()]
        public Dictionary<string, ResultItem> FailedResultDictionary { get; private set; }
        [XmlIgnore()]
        public string TrackId { get { return UUT == null ? "" : (UUT.ID == null ? "" : UUT.ID); } }
        [XmlIgnore()]
        public string SWBuildID { get { return UUT == null ? "UNKNOWN" : UUT.SWBuildID; } }
        [XmlIgnore()]
        public string StartTime { get { return Date != null && Time != null && Time.Start != null ? Date + " " + Time.Start : ""; } }
        [XmlIgnore()]
        public string StopTime { get { return Date != null && Time != null && Time.Stop != null ? Date + " " + Time.Stop : ""; } }
        [XmlIgnore()]
        public string Duration { get { return Time == null || Time.Duration == null ? "" : Time.Duration.Seconds; } }
        /// <summary>
        /// A missing pass/fail value reads as FAIL.
        /// </summary>
        [XmlIgnore()]
        public string Result { get { return PassFail == null || PassFail.DI == null || PassFail.DI.V == null ? "FAIL" : PassFail.DI.V; } }
        [XmlIgnore()]
        public List<string> TestOrder { get; private set; }
        [XmlIgnore()]
        public bool SeenAnyQsprException { get; set; }
        [XmlIgnore()]
        public static TH4Record Th4Row { get; private set; }
        [XmlIgnore()]
        public static string Technology { get; private set; }
        /// <summary>
        /// Only the name of the first version entry is used; reading this throws if Tester, its
        /// version list or that entry is absent.
        /// </summary>
        [XmlIgnore()]
        public string SWConfigVersion { get { return Tester.SWConfigInfo.Versions.DI[0].N.ToString(); } }

        /// <summary>
        /// Checks run in order and the first match wins, so WCDMA and TDSCDMA are tested before
        /// CDMA, which both names contain; a version name containing TDSCDMA therefore yields
        /// TDSCDMA, not CDMA. The RFVFS_SUB6 fallback scans every version entry, not only the
        /// first.
        /// </summary>
        public void SetTechnology()
        {
            if (SWConfigVersion.Contains("LTE")) { Technology = "LTE"; return; }
            if (SWConfigVersion.Contains("NR5GMMW")) { Technology = "NR5GMMW"; return; }
            if (SWConfigVersion.Contains("NR5GSUB6")) { Technology = "NR5GSUB6"; return; }
            if (SWConfigVersion.Contains("WCDMA")) { Technology = "WCDMA"; return; }
            if (SWConfigVersion.Contains("TDSCDMA")) { Technology = "TDSCDMA"; return; }
            if (SWConfigVersion.Contains("CDMA")) { Technology = "CDMA"; return; }
            if (SWConfigVersion.Contains("GSM")) { Technology = "GSM"; return; }
            if (IsRfvfsSub6()) { Technology = "NR5GSUB6_RFVFS"; return; }

            // No match sets an empty technology instead of keeping the previous run's value.
            Technology = "";
        }

        private bool IsRfvfsSub6()
        {
            foreach (DI versions in this.Tester.SWConfigInfo.Versions.DI)
            {
                if (versions.N.Contains("RFVFS_SUB6"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Expects Date, Image, PassFail, Tester, Time and UUT all to be present.
        /// </summary>
        public void AdditionalParsing()
        {
            TestDictionary = new Dictionary<string, Test>();
            FailedResultDictionary = new Dictionary<string, ResultItem>();
            Date.AdditionalParsing();
            Image.AdditionalParsing();
            PassFail.AdditionalParsing();
            Tester.AdditionalParsing();
            Time.AdditionalParsing();
            UUT.AdditionalParsing();
            Dictionary<string, int[]> dupes = new Dictionary<string, int[]>(); // 0: count, 1: key#
            TestOrder = new List<string>();
            foreach (Test test in Test ?? new Test[0])
            {
                // Tests without an ExtendedName take their Name, so both cases are grouped by the
                // same key.
                if (test.ExtendedName == null) test.ExtendedName = test.Name;
                if (dupes.ContainsKey(test.ExtendedName)) dupes[test.ExtendedName][0]++;
                else dupes.Add(test.ExtendedName, new int[] { 1, 0 });
            }
            // Technology is set before the second loop, so it already holds this run's value while
            // each test is parsed.
            SetTechnology();
            foreach (Test test in Test ?? new Test[0])
            {
                test.MyTestCollection = this;
                test.registerResultHandler();
                // Passes how many tests share this ExtendedName and this test's running index;
                // three tests named T get 3 with 0, then 1, then 2.
                test.AdditionalParsing(dupes[test.ExtendedName][0], dupes[test.ExtendedName][1]);
                dupes[test.ExtendedName][1]++;
                // Add throws if two tests end up with the same UniqueName; TestOrder keeps
                // document order, which the dictionary does not promise.
                TestDictionary.Add(test.UniqueName, test);
                TestOrder.Add(test.UniqueName);
            }

            Th4Row = GetTh4Row();
        }

        public TH4Record GetTh4Row()
        {
            // Reads UUT, Date, Time.Start and Time.Duration without checks, so each of them must
            // be present.
            string trackId = UUT.ID;
            string timeStamp = Date.ToString() + " " + Time.Start.ToString();
            string testDuration = Time.Duration.ToSeconds().ToString();
            string testProgram = "SFT";

            string server = "";
            // The first PCConfig entry named HOSTNAME supplies the server; without such an entry
            // the server stays empty.
            foreach (DI di in this.Tester.PCConfig.DI)
                if (di.N.ToString() == "HOSTNAME")
                {
                    server = di.V.ToString();
                    break;
                }
            string socket = "TBD";

            return TH4Record.MakeTH4Row(trackId, timeStamp, testProgram, server, socket, testDuration);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// True when any version name contains RFVFS, which includes RFVFS_SUB6 names.
        /// </summary>
        public bool IsRFVFS
        {
            get
            {
                foreach (DI versions in Tester.SWConfigInfo.Versions.DI)
                {
                    if (versions.N.Contains("RFVFS"))
                        return true;
                }
                return false;
            }
        }

        public bool IsNSVFS
        {
            get
            {
                foreach (DI versions in Tester.SWConfigInfo.Versions.DI)
                {
                    if (versions.N.Contains("NSVFS"))
                        return true;
                }
                return false;
            }
        }
    }
}
