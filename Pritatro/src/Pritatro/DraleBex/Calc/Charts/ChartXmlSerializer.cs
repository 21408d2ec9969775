using System.Linq;
using System.Text;
using System.IO;
using System.Xml; 
using System.Windows.Forms.DataVisualization.Charting;

namespace Pritatro.DraleBex.Calc.Charts
{
    /// <summary>
    /// XML Serializer for .Net Windows Forms Dataviusalization "Chart"
    /// </summary>
    public static class ChartXmlSerializer
    {
        /// <summary>
        /// The default directory: the PRITATRO_CHARTS environment variable where it is set, else
        /// the charts folder in the program's folder; it always ends with a path separator.
        /// </summary>
        private static string DefaultDirectory
        {
            get
            {
                string directory = System.Environment.GetEnvironmentVariable("PRITATRO_CHARTS") ?? Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "charts");
                return directory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Saves the Chart to an XML File in the default directory.
        /// </summary>
        /// <param name="chartToSerialize">Windows Forms Chart type.</param>
        /// <param name="chartFileName">XML file to be saved to, without the extension.</param>
        public static void SerializeChart(Chart chartToSerialize, string chartFileName)
        {
            //Default location.
            SerializeChart(chartToSerialize, chartFileName, DefaultDirectory);
        }

        /// <summary>
        /// Saves the Chart to an XML File, creating the directory if it does not exist.
        /// </summary>
        /// <param name="chartToSerialize">Windows Forms Chart type.</param>
        /// <param name="chartFileName">XML file to be saved to, without the extension.</param>
        /// <param name="directory">The directory to save the file to.</param>
        public static void SerializeChart(Chart chartToSerialize, string chartFileName, string directory)
        {
            // The directory name is joined directly to the file name, so it must end with a path
            // separator.
            if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }
            // The file is written with UTF-8 encoding, so non-ASCII characters in the chart data
            // are kept.
            using (XmlTextWriter xmlWriter = new XmlTextWriter(directory + chartFileName + ".xml", System.Text.Encoding.UTF8))
            {
                // An existing file of the same name is overwritten.
                chartToSerialize.Serializer.Save(xmlWriter);
            }
        }

        /// <summary>
        /// Loads the Chart from an XML File in the default directory.
        /// </summary>
        /// <param name="chartToLoad">This gets loaded with the serialized XML values</param>
        /// <param name="chartXMLFilename">This is the filename of the XML file.</param>
        public static void DeserializeChart(ref Chart chartToLoad, string chartXMLFilename)
        {
            //Default location.
            DeserializeChart(ref chartToLoad, chartXMLFilename, DefaultDirectory);
        }

        /// <summary>
        /// Loads the Chart from an XML File, creating the directory if it does not exist.
        /// </summary>
        /// <param name="chartToLoad">This gets loaded with the serialized XML values</param>
        /// <param name="chartXMLFilename">This is the filename of the XML file.</param>
        /// <param name="directory">Where the file resides.</param>
        public static void DeserializeChart(ref Chart chartToLoad, string chartXMLFilename, string directory)
        {
            // Creating the directory does not create the file; a missing file still makes the
            // reader fail.
            if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }
            using (XmlTextReader xmlReader = new XmlTextReader(directory + chartXMLFilename + ".xml"))
            {
                // Disables resolution of external entities and DTDs referenced by the file.
                xmlReader.XmlResolver = null;
                // The loaded values are applied to the chart passed in; the ref parameter itself
                // is not reassigned.
                chartToLoad.Serializer.Load(xmlReader);
            }
        }

        /// <summary>
        /// Deserializes Windows GDI+ Dataviusalization Chart object that was serialized to XML,
        /// and this actually requires a stream.  Currently I'm using it in demos and examples in
        /// using System.IO.File.Open and the file is the static file deployed in the distrubution,
        /// but then it could be quite easily be susceptible to tampering, which we currently do not
        /// have an issue with currently, but it could easily be improved to reduce the chance of
        /// misuse.
        /// See: http://msdn.microsoft.com/en-us/library/system.web.ui.datavisualization.charting.chart.serializer.aspx
        /// </summary>
        /// <param name="chartToLoad">The object to load.</param>
        /// <param name="chartStream">The stream used to open the reader.</param>
        public static void DeserializeChart(ref Chart chartToLoad, Stream chartStream)
        {
            // The stream is read as XML; closing the reader may also close the stream.
            using (XmlTextReader xmlReader = new XmlTextReader(chartStream))
            {
                xmlReader.XmlResolver = null;
                // The same load path as the file overload, with external resolution turned off.
                chartToLoad.Serializer.Load(xmlReader);
            }
        }
    }
}
