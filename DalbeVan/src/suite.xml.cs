/*
 * Turns a suite XML document, whose root element is source, into objects and runs the
 * post-deserialization pass over its TestCollection. Both loaders share one static NameMap of
 * aliases, loaded on the first successful load and reused afterwards. getResults gathers result
 * items from every test, works out the overall outcome and writes it, together with the first
 * failing parameter, into the collection's static TH4 row.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace DalbeVan
{
    [XmlRootAttribute("source", Namespace = "", IsNullable = false)]
    public class SUITE_XML_Schema
    {
        [XmlElement()]
        public TestCollection TestCollection;

        [XmlIgnore()]
        static public NameMap Aliases;

        static public SUITE_XML_Schema LoadDataFromXML(string path)
        {
            SUITE_XML_Schema rslt = null;
            var serializer = new XmlSerializer(typeof(SUITE_XML_Schema));
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                rslt = (SUITE_XML_Schema)serializer.Deserialize(fs);
            }
            // AdditionalParsing runs only after deserialization has finished, because it walks the
            // whole object tree.
            rslt.AdditionalParsing();
            // Later loads keep the first map even if the name map file has since changed.
            if (Aliases == null)
                Aliases = CreateNameMap();
            return rslt;
        }

        static public SUITE_XML_Schema LoadDataFromXMLString(string sXMLData)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SUITE_XML_Schema));

            SUITE_XML_Schema rslt = null;
            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // The writer encodes the string as UTF-8 into memory, and the stream is
                    // rewound so the serializer reads from the start.
                    writer.Write(sXMLData); writer.Flush();
                    stream.Position = 0;
                    rslt = (SUITE_XML_Schema)serializer.Deserialize(stream);
                }
            }

            rslt.AdditionalParsing();
            if (Aliases == null)
                Aliases = CreateNameMap();
            return rslt;
        }

        /// <summary>
        /// NameMap.cfg: the DALBEVAN_NAMEMAP setting, else the program's folder.
        /// </summary>
        static string NameMapFile
        {
            get
            {
                // If the resolved file does not exist, NameMap.Load reads the embedded copy
                // instead.
                return Environment.GetEnvironmentVariable("DALBEVAN_NAMEMAP")
                    ?? Path.Combine(Path.GetDirectoryName(typeof(SUITE_XML_Schema).Assembly.Location), "NameMap.cfg");
            }
        }

        /// <summary>
        /// An explicit fileName overrides both the environment setting and the default path.
        /// </summary>
        static public NameMap CreateNameMap(string fileName = null)
        {
            NameMap aliases = new NameMap();
            aliases.Load(fileName ?? NameMapFile);
            return aliases;
        }

        private void AdditionalParsing()
        {
            TestCollection.AdditionalParsing();
        }


        public List<ResultItem> getResults(out string errorMessage)
        {
            errorMessage = string.Empty;
            List<ResultItem> allRslt = new List<ResultItem>();

            string invalidMsg;
            foreach (Test t in TestCollection.Test == null ? new Test[0] : TestCollection.Test)
            {
                allRslt.AddRange(t.getResults(out invalidMsg));
                // Each non-empty message is prefixed with a newline, so a non-empty errorMessage
                // starts with one.
                if (!String.IsNullOrEmpty(invalidMsg))
                    errorMessage += Environment.NewLine + invalidMsg;
            }
            string failedYieldTestCode;
            string overallResult = this.getOverallResult(allRslt, out failedYieldTestCode);
            // Th4Row is static and was set by the most recently parsed collection.
            if (TestCollection.Th4Row != null)
            {
                TestCollection.Th4Row.Passfail = overallResult;
                TestCollection.Th4Row.FailedTestCode = failedYieldTestCode;
            }
            return allRslt;
        }

        /// <summary>
        /// The first FAIL in list order decides the reported code, and null items are skipped; an
        /// empty list yields PASS.
        /// </summary>
        public string getOverallResult(List<ResultItem> results, out string failedTestCode)
        {
            failedTestCode = "";
            bool passing = true;
            foreach (ResultItem result in results)
            {
                if (result != null && result.Status == "FAIL")
                {
                    passing = false;
                    failedTestCode = result.ParameterName;
                    break;
                }
            }
            return passing ? "PASS" : "FAIL";
        }

        public void SetParameter(string param, string value) 
        {
            // Test here names the type, so the value goes into static storage shared by every test
            // rather than into this object.
            Test.customParams[param] = value;
        }
    }

}
