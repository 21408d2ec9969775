using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DalbeVan;
using Xunit;

namespace Tests.DalbeVan
{
    // One class: the parser keeps its technology, aliases and parameters in static fields.
    public class SuiteXmlTests
    {
        static string Data(string file, [CallerFilePath] string src = "") =>
            Path.Combine(Path.GetDirectoryName(src), "Data", file);

        static List<string> Run(SUITE_XML_Schema s, out string err) =>
            s.getResults(out err).Select(r => $"{r.ParameterName}|{r.LL}|{r.UL}|{r.Result}|{r.Status}").ToList();

        static List<string> Run(string file)
        {
            var items = Run(SUITE_XML_Schema.LoadDataFromXML(Data(file)), out string err);
            Assert.Equal("", err);
            return items;
        }

        [Fact]
        public void Gsm()
        {
            Assert.Equal(new[] { "QC_GSM_0_SENSITIVITY_PS5_CH62|-120|-100|-110.5|PASS", "QC_GSM_SENSITIVITY_PS5_CH62|0|0|0|PASS" }, Run("gsm.xml"));
            Assert.Equal("GSM", TestCollection.Technology);
        }

        [Fact]
        public void Cdma() => Assert.Equal(new[] {
            "QC_CDMA800_0_SENSITIVITY_CH384|-120|2147483647|-119.5|PASS",
            "QC_CDMA800_1_SENSITIVITY_CH384|-120|2147483647|-118.2|PASS",
            "QC_CDMA800_SENSITIVITY_CH384|0|0|0|PASS" }, Run("cdma.xml"));

        [Fact]
        public void Wcdma() => Assert.Equal(new[] { "QC_WCDMA_MAX_POWER_CH9612|20|25|23.5|PASS", "QC_WCDMA_MAX_POWER_CH9612|0|0|0|PASS" }, Run("wcdma.xml"));

        [Fact]
        public void TdScdma() => Assert.Equal(new[] { "QC_TDS_34_MAX_POWER_CH10087|22|26|24.1|PASS", "QC_TDS_34_MAX_POWER_CH10087|0|0|0|PASS" }, Run("tds.xml"));

        // Band, Channel, UL_Mod, ... and AvgTxPwr are found through the NameMap.cfg aliases.
        [Fact]
        public void Lte() => Assert.Equal(new[] { "QC_LTE_B3_TX_MAX_POWER_19575_QPSK_RB50_0|21|25|23.2|PASS", "QC_LTE_B3_MaxPower_19575|0|0|0|PASS" }, Run("lte.xml"));

        [Fact]
        public void Nr5gSub6() => Assert.Equal(new[] { "NR5GSUB6_n78_TX_MAX_POWER_CH636666_CP_QPSK_RB10_0|21|25|22.8|PASS" }, Run("sub6.xml"));

        [Fact]
        public void Nr5gMmwModuleAgBeam()
        {
            var suite = new SUITE_XML_Schema();
            suite.SetParameter("Module", "1");
            suite.SetParameter("AG", "0");
            Assert.Equal("5GMMW_TXPWR_n257_MODULE1_AG0_BEAM_130_CH_2079165_TX_POWER_MP1|5|15|9.5|PASS", Run("mmw.xml")[0]);
            suite.SetParameter("130", "2"); // beam 130 belongs to module 2, AG1 (beams from 128)
            Assert.Equal(new[] {
                "5GMMW_TXPWR_n257_MODULE2_AG1_BEAM_130_CH_2079165_TX_POWER_MP1|5|15|9.5|PASS",
                "5GMMW_TXPWR_n257_MODULE2_AG1_BEAM_130_CH_2079165_TX_POWER_MP2|-99999999|99999999|9.7|PASS",
                "5GMMW_TXPWR_n257_MODULE2_AG1_BEAM_130_CH_2079165_TX_POWER_TOTAL|-99999999|99999999|12.6|PASS" }, Run("mmw.xml"));
            Test.customParams.Remove("130");
        }

        [Fact]
        public void Calibration() => Assert.Equal(new[] {
            "QSC_LTE_RXRSB_B3_SP12_RFM1_DL-50_GS2_CH1575_BW20_PRERSB|-100|99999999|-32.5|PASS",
            "QSC_LTE_RXRSB_B3_SP12_RFM1_DL-50_GS2_CH1575_BW20_POSTRSB|-100|-40|-55.1|PASS" }, Run("cal.xml"));

        [Fact]
        public void Rfvfs()
        {
            Assert.Equal(new[] { "LTE_RFVFS_B7_CH21100_QPSK_RB0_25_SIGPATH_Tx_4_AVG_TX_PWR|21|25|22.9|PASS" }, Run("rfvfs.xml"));
        }

        // NSVFS Tx quality: each spectrum flatness range of a data set and the inband emission margin are reported.
        [Fact]
        public void NsvfsTxQuality()
        {
            string rfvfs = File.ReadAllText(Data("rfvfs.xml")).Replace("LTE_RFVFS", "LTE_NSVFS");
            string ds(string dsc, string input, string outputs) => $"<DataSetCollection><Name>{dsc}</Name><DataSet><Inputs>{input}</Inputs><Outputs>{outputs}</Outputs></DataSet></DataSetCollection>";
            string di(string n, string v) => $"<DI><N>{n}</N><V>{v}</V></DI>";
            string result(string n, string v) => $"<Result>{di(n, v)}</Result>";
            string ul = di("UL_Desc", "QPSK");
            string xml = rfvfs.Substring(0, rfvfs.IndexOf("<Test ")) + "<Test index=\"0\"><Name>LTE_TxQuality</Name><ExtendedName>LTE_TxQuality</ExtendedName>"
                + ds("LTE_TxQuality", di("Band", "7") + di("Ch_BW", "10"), "") + ds("Spectrum Flatness", ul, result("Spec Flat R1", "-3.5") + result("Spec Flat R2", "-4.5"))
                + ds("Inband Emissions", ul, result("_IBE_Worst_Margin_", "12")) + "</Test></TestCollection></source>";
            Assert.Equal(new[] { "LTE_NSVFS_B7_QPSK_SPEC_FLAT_R1|-200|99999999|-3.5|PASS", "LTE_NSVFS_B7_QPSK_SPEC_FLAT_R2|-200|99999999|-4.5|PASS",
                "LTE_NSVFS_B7_QPSKIBE_WORST_MARGIN|-99999999|200|12|PASS" }, Run(SUITE_XML_Schema.LoadDataFromXMLString(xml), out string err));
        }

        // No limits in the file: the handler's lower limit of -120 decides, and one FAIL fails the run.
        [Fact]
        public void ValueOutsideLimitsFailsOverall()
        {
            var s = SUITE_XML_Schema.LoadDataFromXMLString(File.ReadAllText(Data("cdma.xml")).Replace("-119.5", "-124.5"));
            var results = s.getResults(out string err);
            Assert.Equal("FAIL", results[0].Status);
            Assert.Equal("PASS", results[1].Status);
            Assert.Equal("FAIL", s.getOverallResult(results, out string failed));
            Assert.Equal("QC_CDMA800_0_SENSITIVITY_CH384", failed);
            Assert.Equal("F", TestCollection.Th4Row.Passfail);
        }

        [Fact]
        public void MissingItemGivesParseError()
        {
            var s = SUITE_XML_Schema.LoadDataFromXMLString(File.ReadAllText(Data("rfvfs.xml")).Replace("SigPath Tx", "SigPath"));
            Assert.Empty(Run(s, out string err));
            Assert.Equal("Unable to find SigPath Tx in DataSetCollection LTE_MaxPower", err.Trim());
        }

        // An Exception element drops its collection and its text becomes the test's overall FAIL message.
        [Fact]
        public void QsprExceptionGivesOverallFail()
        {
            string xml = File.ReadAllText(Data("wcdma.xml")).Replace("<V>PASS</V>", "<V>FAIL</V>").Replace("</Outputs></DataSet>",
                "</Outputs><Exceptions><Exception Name=\"Timeout\"><Description>no signal</Description></Exception></Exceptions></DataSet>");
            var results = SUITE_XML_Schema.LoadDataFromXMLString(xml).getResults(out string err);
            Assert.Equal("QC_WCDMA_MaxOutputPower|0|0|-1|FAIL|Timeout : no signal",
                string.Join(",", results.Select(r => $"{r.ParameterName}|{r.LL}|{r.UL}|{r.Result}|{r.Status}|{r.Message}")));
        }

        // A failed test followed by a passing retry of it turns the earlier failure into a PASS.
        [Fact]
        public void RetryPassClearsEarlierFailure()
        {
            string xml = File.ReadAllText(Data("wcdma.xml"));
            int a = xml.IndexOf("<Test "), b = xml.IndexOf("</Test>") + 7;
            string failed = xml.Substring(a, b - a).Replace("<V>PASS</V>", "<V>FAIL</V>").Replace("</PassFail>", "</PassFail><ErrorCode><DI><N>PwrLow</N><V>12</V></DI></ErrorCode>");
            var results = SUITE_XML_Schema.LoadDataFromXMLString(xml.Insert(a, failed)).getResults(out string err);
            Assert.Equal(4, results.Count);
            Assert.Equal("PASS", results[1].Status);
            Assert.Equal("Retry succeeded: PwrLow", results[1].Message);
        }

        [Fact]
        public void NameMapFallsBackToEmbeddedResource()
        {
            var map = new NameMap();
            map.Load(Path.Combine(Path.GetTempPath(), "no-such-NameMap.cfg"));
            Assert.Equal(new[] { "BAND", "Band" }, map["BAND"]);
            Assert.Equal(new[] { "Tx Power" }, map["Tx Power"]);
            Assert.Throws<System.ArgumentException>(() => map.Add("BAND Band"));
        }

        // The XML results joined into a TH4/TR1 CSV: checked, stored under its track-id name and read back.
        [Fact]
        public void CsvStoreAndLoad()
        {
            var s = SUITE_XML_Schema.LoadDataFromXML(Data("wcdma.xml"));
            var csv = new CsvFile { TestCollection.Th4Row };
            foreach (var r in s.getResults(out string err))
                csv.Add(CsvRow.MakeCsvRow(r));
            Assert.True(csv.IsValid());
            string dir = Path.Combine(Path.GetTempPath(), "dalbevan_csv");
            Directory.CreateDirectory(dir);
            csv.Store(dir);
            Assert.Equal(Path.Combine(dir, "N123456789.rslt.01-02-2024.10.00.00"), csv.Path);

            var back = new CsvFile();
            back.Load(csv.Path);
            Assert.Equal(csv.Select(r => r.ToString()), back.Select(r => r.ToString()));
            Assert.IsType<TR1Record>(back[1]);
            Assert.True(back.IsValid());
            back[1][CsvRow.TR1_PASSFAIL] = "X";
            Assert.False(back.IsValid());
        }
    }
}
