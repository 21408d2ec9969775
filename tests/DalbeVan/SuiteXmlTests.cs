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
            string ul = Di("UL_Desc", "QPSK");
            string xml = rfvfs.Substring(0, rfvfs.IndexOf("<Test ")) + "<Test index=\"0\"><Name>LTE_TxQuality</Name><ExtendedName>LTE_TxQuality</ExtendedName>"
                + Ds("LTE_TxQuality", Row(Di("Band", "7") + Di("Ch_BW", "10"))) + Ds("Spectrum Flatness", Row(ul, Res("Spec Flat R1", "-3.5") + Res("Spec Flat R2", "-4.5")))
                + Ds("Inband Emissions", Row(ul, Res("_IBE_Worst_Margin_", "12"))) + "</Test></TestCollection></source>";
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

        // The header of a data file (its "_SFT" version renamed to mode) with one passing test made of the given
        // collections; Ds(null, ...) is the unnamed collection.
        static List<string> RunTest(string file, string name, string ext, string collections, string mode = "SFT")
        {
            string xml = File.ReadAllText(Data(file)).Replace("_SFT</N>", $"_{mode}</N>");
            xml = xml.Substring(0, xml.IndexOf("<Test ")) + $"<Test index=\"0\"><Name>{name}</Name><ExtendedName>{ext}</ExtendedName>"
                + $"<PassFail>{Di("PassFail", "PASS")}</PassFail>{collections}</Test></TestCollection></source>";
            var items = Run(SUITE_XML_Schema.LoadDataFromXMLString(xml), out string err);
            Assert.Equal("", err);
            return items;
        }
        static string Di(string n, object v) => $"<DI><N>{n}</N><V>{v}</V></DI>";
        static string Res(string n, object v) => $"<Result>{Di(n, v)}</Result>";
        static string Row(string inputs, string outputs = "") => $"<DataSet><Inputs>{inputs}</Inputs><Outputs>{outputs}</Outputs></DataSet>";
        static string Ds(string name, params string[] rows) => "<DataSetCollection>" + (name == null ? "" : $"<Name>{name}</Name>") + string.Concat(rows) + "</DataSetCollection>";
        const string NoLimits = "|-2147483648|2147483647|";

        // Connected Rx gain calibration: each results collection row gives a QSC_..._RX_LNA_..._FREQ_... item.
        [Fact]
        public void QscConnectedRxGainCal()
        {
            string par = "PARAMETERS: Rx Gain Calibration Parameters", mes = "MEASUREMENTS: Rx Gain Calibration Results";
            string m(int freq, double agc) => Row(Di("Frequency", freq) + Di("LNA State", 1), Res("AGC Offset", agc));
            Assert.Equal(new[] { "QSC_78_0_C_2_RX_LNA_1_FREQ_3500" + NoLimits + "12.5|PASS", "QSC_78_0_C_2_RX_LNA_1_FREQ_3600" + NoLimits + "13.5|PASS",
                "NR5G_Sub6_N78_0_Connected|0|0|0|PASS" }, RunTest("sub6.xml", "QSC", "Sub6_N78_0_Connected",
                Ds("PARAMETERS: FBRx Gain", Row(Di("Band", 78))) + Ds(par, Row(Di("Band", 78) + Di("Sub Band", 0) + Di("Signal Path", 2))) + Ds(mes, m(3500, 12.5), m(3600, 13.5))));
        }

        // NR5G SUB6 estimated sensitivity: the overall item and one item per receiver RX0..RX3.
        [Fact]
        public void Nr5gSub6EstimatedSensitivity()
        {
            string setup = Di("Band", "n78") + Di("TX BEAM ID", 0) + Di("UL_ModulationType", "QPSK") + Di("UL OFDM", "CP")
                + Di("UL Center Channel ARFCN", 636666) + Di("UL StartRB", 0) + Di("UL NumRB", 10);
            string rx = string.Concat(Enumerable.Range(0, 4).Select(i => Res($"Est Sensitivity RX {i}", -95 - i)));
            Assert.Equal(new[] { "NR5G_EstimatedSensitivity|0|0|0|PASS" }.Concat(Enumerable.Range(0, 4).Select(i =>
                $"NR5GSUB6_n78_EST_SENSITIVITY_RX{i}_CH636666_CP_QPSK_RB10_0|-120|2147483647|{-95 - i}|PASS")),
                RunTest("sub6.xml", "NR5G_EstimatedSensitivity", "NR5G_EstimatedSensitivity", Ds(null, Row(setup)) + Ds("Rx Measurements Beam ID 0", Row("", rx))));
        }

        // CDMA sensitivity: each setup row names its items with its own channel, the overall item with the last row's.
        [Fact]
        public void CdmaSensitivityChannelPerRow() => Assert.Equal(new[] {
            "QC_CDMA800_0_SENSITIVITY_CH384|-120|2147483647|-119.5|PASS", "QC_CDMA800_1_SENSITIVITY_CH384|-120|2147483647|-118.2|PASS",
            "QC_CDMA800_0_SENSITIVITY_CH777|-120|2147483647|-119.5|PASS", "QC_CDMA800_1_SENSITIVITY_CH777|-120|2147483647|-118.2|PASS",
            "QC_CDMA800_SENSITIVITY_CH777|0|0|0|PASS" }, Run(SUITE_XML_Schema.LoadDataFromXMLString(File.ReadAllText(Data("cdma.xml"))
                .Replace("</Inputs></DataSet></DataSetCollection>", "</Inputs></DataSet>" + Row(Di("BAND", "BC0 800") + Di("CHANNEL", 777)) + "</DataSetCollection>")), out string err));

        // GSM phase/frequency error without a "GSMPhaseAndFreqErr" collection: inputs and outputs come from the unnamed one.
        [Fact]
        public void GsmPhaseAndFreqErrUnnamedCollection() => Assert.Equal(new[] {
            "QC_GSM_FREQ_ERROR_PS5_CH62|0|2147483647|45|PASS", "QC_GSM_RMS_ERROR_5_CH62|0|2147483647|1.5|PASS", "QC_GSM_PHASE_FREQ_ERROR_PS5_CH62|0|0|0|PASS" },
            RunTest("gsm.xml", "GSMPhaseAndFreqErr", "GSM PhaseAndFreqErr", Ds(null, Row(Di("Channel", 62) + Di("Tx Level", 5), Res("maxFreqErr", 45) + Res("avgRMSPhErr", 1.5)))));

        // CDMA RFVFS ACPR: the four detail powers of a row are each reported once.
        [Fact]
        public void CdmaRfvfsAcprItemsOnce() => Assert.Equal(new[] { "LOWER_ALT_CH_PWR|-60", "LOWER_ADJ_CH_PWR|-45", "UPPER_ADJ_CH_PWR|-46", "UPPER_ALT_CH_PWR|-61" }
            .Select(s => "CDMA_RFVFS_BC0_CH384_CELL_PWR-80_" + s.Replace("|", "|-999|2147483647|") + "|PASS"),
            RunTest("cdma.xml", "CDMA2000ACPR", "CDMA2000ACPR", Ds("ACPR_Summary", Row(Di("Band", "BC0") + Di("Channel", 384) + Di("Cell Power", -80)))
                + Ds("ACPR_Detail", Row("", Res("Lower Alternate channel power", -60) + Res("Lower Adjacent channel Power", -45)
                + Res("Upper Adjacent Channel Power", -46) + Res("Upper Alternate channel Power", -61))), "RFVFS"));

        // TD-SCDMA RFVFS uplink CLPC: the item is named with the TD-SCDMA tag (no Status item here: FAIL, 1).
        [Fact]
        public void TdsRfvfsUplinkClpcNamedTdscdma() => Assert.Equal(new[] { "TDSCDMA_RFVFS_34_CH10087_UPLINK_CLPC_E|0|0|1|FAIL" },
            RunTest("tds.xml", "TDSCDMA_TxCLPC", "TDS TxCLPC", Ds("Conditions", Row(Di("Band", 34) + Di("Channel", 10087))), "RFVFS"));

        // RFVFS BER (EDGE, TD-SCDMA): a failing 0 becomes -9999 only where its own row counted no bits, whichever row that is.
        [Fact]
        public void BerZeroJudgedByTheBitsOfItsOwnRow()
        {
            string zero = $"<Result>{Di("BER", 0)}<Limits><Min>0</Min><Max>2</Max><PassFail>{Di("PassFail", "FAIL")}</PassFail></Limits></Result>";
            string edge(int ch) => Di("Mode", "EDGE") + Di("Band", "900") + Di("Channel", ch) + Di("Coding Scheme", "MCS5") + Di("Fwd Link Power", -102);
            Assert.Equal(new[] { "EDGE_RFVFS_900_CH62_MCS5_FWD_LINK_PWR-102_BER|0|2|0|FAIL", "EDGE_RFVFS_900_CH975_MCS5_FWD_LINK_PWR-102_BER|0|2|-9999|FAIL" },
                RunTest("gsm.xml", "EDGEReferenceSensitivity", "EDGE RefSens", Ds("SER", Row(edge(62), zero), Row(edge(975), zero))
                    + Ds("BER", Row("", Res("Total Bits", 500)), Row("", Res("Total Bits", 0))), "RFVFS"));
            string tds(int ch) => Di("Band", 34) + Di("Channel", ch) + Di("DL_Mod", "QPSK") + Di("DL Pwr", -108);
            Assert.Equal(new[] { "TDSCDMA_RFVFS_B34_CH10055_QPSK_DL_PWR-108_BER|0|2|0|FAIL", "TDSCDMA_RFVFS_B34_CH10087_QPSK_DL_PWR-108_BER|0|2|-9999|FAIL" },
                RunTest("tds.xml", "TDSCDMA_RxSens", "TDS RxSens", Ds("BER", Row(tds(10055), zero + Res("Total Bits", 500)), Row(tds(10087), zero + Res("Total Bits", 0))), "RFVFS"));
        }
    }
}
