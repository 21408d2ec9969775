using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DalbeVan;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.QualcommQIA;
using RALNOZA.QSPRSchedulerWrapper;
using Xunit;

namespace Tests.Xtt
{
    /// <summary>The .NET tests of the XTT below (this assembly is their test container).</summary>
    public static class XttSteps
    {
        public static string CalConfig;
        private static double txPower, txPowerMaxLimit;

        public static void SetCalConfig(string calibrationConfigurationName) { CalConfig = calibrationConfigurationName; }

        /// <summary>Measures the NR5G Sub6 Tx power, kept with its max limit for the result XML.</summary>
        public static void TxPower(double txPower = 0, double txPowerMaxLimit = 40) { XttSteps.txPower = txPower; XttSteps.txPowerMaxLimit = txPowerMaxLimit; }

        /// <summary>Writes the run's suite result XML (the Tx power against its max limit) and names it, as QDART's logging step does.</summary>
        public static void FinalizeDataLogging(string resultFolder = "RESULT_FOLDER")
        {
            string file = Path.Combine(resultFolder, "run_" + CalConfig + ".xml");
            string verdict = txPower <= txPowerMaxLimit ? "PASS" : "FAIL";
            File.WriteAllText(file, string.Format(CultureInfo.InvariantCulture,
                "<source><TestCollection><Name>{3}</Name>" +
                "<Time><Start><HH>10</HH><MM>00</MM><SS>00</SS></Start><Stop><HH>10</HH><MM>01</MM><SS>00</SS></Stop><Duration><HH>0</HH><MM>1</MM><SS>0</SS><MS>0</MS></Duration></Time><Date><MM>01</MM><DD>02</DD><YYYY>2024</YYYY></Date>" +
                "<Tester><SWConfigInfo><Versions><DI><N>NR5GSUB6_SFT</N><V>1</V></DI></Versions></SWConfigInfo><EquipmentConfig/><PCConfig><DI><N>HOSTNAME</N><V>ST1</V></DI></PCConfig></Tester>" +
                "<Image><DI><N>Image</N><V>x</V></DI></Image><UUT><ID>SN0042</ID><SWBuildID>B1</SWBuildID></UUT><PassFail><DI><N>PassFail</N><V>{2}</V></DI></PassFail>" +
                "<Test index=\"0\"><Name>NR5G_MaxPower</Name><ExtendedName>NR5G_MaxPower</ExtendedName><PassFail><DI><N>PassFail</N><V>{2}</V></DI></PassFail>" +
                "<DataSetCollection><DataSet><Inputs><DI><N>Band</N><V>n78</V></DI><DI><N>UL_ModulationType</N><V>QPSK</V></DI><DI><N>UL OFDM</N><V>CP</V></DI><DI><N>UL Center Channel ARFCN</N><V>636666</V></DI><DI><N>UL StartRB</N><V>0</V></DI><DI><N>UL NumRB</N><V>10</V></DI></Inputs></DataSet></DataSetCollection>" +
                "<DataSetCollection><Name>Tx Power</Name><DataSet><Outputs><Result><DI><N>Tx Power</N><V>{0}</V></DI><Limits><Min>21</Min><Max>{1}</Max><PassFail><DI><N>PassFail</N><V>{2}</V></DI></PassFail></Limits></Result></Outputs></DataSet></DataSetCollection></Test>" +
                "</TestCollection></source>", txPower, txPowerMaxLimit, verdict, CalConfig));
            Trace.WriteLine("Log file \"file://" + file + "\"");
        }
    }

    [Collection("Station")]
    public class XttTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "xtt_" + Guid.NewGuid().ToString("N"));

        public XttTests() { Directory.CreateDirectory(Path.Combine(dir, "plugins")); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>An XTT of three .NET tests: NR5G_UTIL_SetCalConfig, TxPower_OuterFull_QPSK, FinalizeDataLogging.</summary>
        internal static string MakeXtt(string dir)
        {
            QSPRTestTree tree = new QSPRScheduler(Path.Combine(dir, "plugins")).NewXTT();
            tree.AddDotNetDll(typeof(XttSteps).Assembly.Location);
            tree.GetTestNode("StartUp").AddTest("SetCalConfig", "NR5G_UTIL_SetCalConfig");
            tree.GetTestNode("StartUp").AddTest("TxPower", "TxPower_OuterFull_QPSK");
            tree.GetTestNode("StartUp").AddTest("FinalizeDataLogging", "FinalizeDataLogging");
            string file = Path.Combine(dir, "cal.xtt");
            tree.SaveAs(file);
            return file;
        }

        private QualcommQiaInterface StartQia()
        {
            string workspace = Path.Combine(dir, "workspace.config");
            File.WriteAllText(workspace, "<WorkspaceConfig />");
            var proxy = new GENDEVPROXY { name = "QC_QIA_INTERFACE", list = new List<PARAMETERSPROXY> {
                new PARAMETERSPROXY { token = "QSPR_PLUGIN_DIRECTORY", value = Path.Combine(dir, "plugins") },
                new PARAMETERSPROXY { token = "QSPR_WORKSPACE_CONFIG", value = workspace } } };
            var qia = new QualcommQiaInterface();
            Assert.Equal(Status.OKAY, qia.PreActivationInit(proxy, (equipment, group, message, level) => { }));
            Assert.Equal(Status.OKAY, qia.PostActivationInit());
            return qia;
        }

        private static string Verdict(string resultXml)
        {
            SUITE_XML_Schema schema = SUITE_XML_Schema.LoadDataFromXML(resultXml);
            List<ResultItem> items = schema.getResults(out string error);
            Assert.Equal("", error);
            Assert.Equal("NR5GSUB6_n78_TX_MAX_POWER_CH636666_CP_QPSK_RB10_0", items.Single().ParameterName);
            return schema.getOverallResult(items, out string failed);
        }

        [Fact]
        public void XttLoadedUpdatedAndRun_ResultXmlPassesThenFailsOnLoweredLimit()
        {
            QualcommQiaInterface qia = StartQia();
            var reported = new List<string>();
            Assert.True(qia.LoadXtt("QC_QIA_EXECUTE_5G_CAL_XTT", MakeXtt(dir),
                (string test, global::BriveDor.TestSpec spec, double result, out int status, string time, string m1, string m2) => { reported.Add(spec.MeasCode + " " + spec.MeasCodeDescription + " " + result); status = 0; return 0; }, 1));
            Assert.True(qia.UpdateTestParameter("NR5G_UTIL_SetCalConfig", "calibrationConfigurationName", "NR5G"));
            Assert.True(qia.UpdateTestParameter("TxPower_OuterFull_QPSK", "txPower", 23.5));
            Assert.True(qia.UpdateTestParameter("TxPower_OuterFull_QPSK", "txPowerMaxLimit", 25.0));
            Assert.True(qia.UpdateTestParameter("FinalizeDataLogging", "resultFolder", dir));
            Assert.False(qia.UpdateTestParameter("NoSuchTest", "txPower", 1));

            Assert.True(qia.runTree("QC_QIA_EXECUTE_5G_CAL_XTT", "SN0042"));
            Assert.Equal(Path.Combine(dir, "run_NR5G.xml"), qia.outputXmlFile);
            Assert.Equal(new[] { "QIAR010000 NR5G_UTIL_SETCALCONFIG 0", "QIAR010001 TXPOWER_OUTERFULL_QPSK 0", "QIAR010002 FINALIZEDATALOGGING 0" }, reported);
            Assert.Equal("PASS", Verdict(qia.outputXmlFile));

            Assert.True(qia.UpdateTestParameter("TxPower_OuterFull_QPSK", "txPowerMaxLimit", 23.0));
            Assert.True(qia.runTree("QC_QIA_EXECUTE_5G_CAL_XTT", "SN0042"));
            Assert.Equal("FAIL", Verdict(qia.outputXmlFile));
            qia.closeEquipment();
        }

        [Fact]
        public void LoadingMissingXttThrowsItsErrorCode()
        {
            var ex = Assert.ThrowsAny<System.Exception>(() => StartQia().LoadXtt("T", Path.Combine(dir, "none.xtt"), (string t, global::BriveDor.TestSpec s, double r, out int st, string a, string b, string c) => { st = 0; return 0; }));
            Assert.Equal(-799997, ex.HResult);
        }
    }
}
