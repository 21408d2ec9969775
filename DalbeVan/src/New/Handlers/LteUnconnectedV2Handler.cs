/*
 * Turns the collections of an LTE V2 Tx linearizer test into result items, with Run mapping
 * collection names to handlers for ParseDscs. The Run Info handler captures Band from its first
 * data set into _runInfoData2, which each sweep template then merges in, so it needs to run before
 * the sweeps. Per-point sweeps fill BW and Frequency from data set columns. The Min and Max
 * handlers pull those values out of the collection name with GetBwAndFreq and splice them into the
 * result suffix. The linearizer results collection is named with an EPT or ET prefix chosen from
 * the collection name.
 */
namespace DalbeVan.New.Handlers
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using DalbeVan.New.Handlers.Base;

    public class LteUnconnectedV2Handler : TestHandler, ITestHandler
    {
        /// <summary>
        /// Matches extended names containing LTE_B, digits and _V2, for example LTE_B3_V2 or
        /// LTE_B3_V2_Tx; anything may follow _V2.
        /// </summary>
        private static Regex _pattern = new Regex(@"LTE_B\d+_V2.*$");

        /// <summary>
        /// Band from the first Run Info data set, merged into each name template in this class.
        /// </summary>
        private DsItemList _runInfoData2;

        public LteUnconnectedV2Handler(Test test) : base(test)
        {
        }

        public bool IsMatch()
        {
            return _pattern.IsMatch(this._test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            var handlers = new Dictionary<string, DscHandler>() {
                {"Tx Linearizer: Run Info", this._doRunInfo},
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for", this._doFullBiasSweep},
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min", this._doFullBiasSweepMin},
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max", this._doFullBiasSweepMax},
                {"MEASUREMENTS: APT Tx Linearizer Sweep for", this._doAptSweep},
                {"MEASUREMENTS: APT Tx Linearizer Sweep Min", this._doAptSweepMin},
                {"MEASUREMENTS: APT Tx Linearizer Sweep Max", this._doAptSweepMax},
                {"MEASUREMENTS: LINEARIZER Results for E", this._doEptResults}
            };

            this.ParseDscs(handlers, out results);
        }

        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            int dsCnt = dsc.DataSet.Length;
            // Only the first data set supplies Band, and this handler itself emits no results.
            DataSet ds = dsc.DataSet[0];

            this._runInfoData2 = DsItem.CreateInputs(this._test, ds, new string[] {
                "Band"});

            return results;
        }

        private List<ResultItem> _doEptMline(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string prefix = dsc.Name.Contains("for EPT") ? "EPT" : "ET";

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, $"QSC_LTE_{prefix}_MLINE_B[[Band]]_BW[[BW (MHz)]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_RGI[[RGI]]"));
                results.Add(dsNameTemplate.GetResultItem(ds, "_VCC[[Vcc]]"));
                results.Add(dsNameTemplate.GetResultItem(ds, "_IQ_OFFSET[[IQ Offset]]"));
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[Power (dBm) (Mline)]]"));
                results.Add(dsNameTemplate.GetResultItem(ds, "_PIN_PEAK[[Pin Peak (dBm)]]"));
                
            }

            return results;
        }

        private List<ResultItem> _doEptSweep(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string prefix = dsc.Name.Contains("for EPT") ? "EPT" : "ET";

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, $"QSC_LTE_{prefix}_SWEEP0_B[[Band]]_BW[[BW (MHz)]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_BIAS_[[Bias]]_RGI[[RGI]]_ICQ[[Icq]]_CMP[[Compression]]_MLINE_FLG[[Selection Flag for Mline]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[Power (dBm) (Swp0)]]", lsl: null, usl: null));
            }

            return results;
        }

        private List<ResultItem> _doEptRgiDelta(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string prefix = dsc.Name.Contains("for EPT") ? "EPT" : "ET";

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, $"QSC_LTE_{prefix}_RGI_DETA_B[[Band]]_BW[[BW (MHz)]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_RGI[[RGI]]_VCC[[Vcc]]_ICQ[[Icq]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[Power (dBm) (RgiDelta)]]", lsl: -30, usl: 30));
                results.Add(dsNameTemplate.GetResultItem(ds, "_FBRX_GS[[FBRx Gain State]]", lsl: null, usl: null));
                results.Add(dsNameTemplate.GetResultItem(ds, "_FBRX_HWGAIN[[FBRx HW Gain]]", lsl: null, usl: null));
            }

            return results;
        }

        private List<ResultItem> _doEptResults(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            // A collection name containing for EPT gives names starting QSC_LTE_EPT_TX_LIN; any
            // other name gives QSC_LTE_ET_TX_LIN.
            string prefix = dsc.Name.Contains("for EPT") ? "EPT" : "ET";

            // The template carries every linearizer coordinate up to DPD Index, so each row gets
            // its own name; the power result is recorded with both limits null.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, $"QSC_LTE_{prefix}_TX_LIN_B[[Band]]_BW[[BW (MHz)]]_SP_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_RGI_[[RGI]]_VCC_[[Vcc]]_ICQ_[[Icq]]_IQ_OFFSET_[[IQ Offset]]_DPD_IDX_[[DPD Index]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[Power (dBm) (Linearizer)]]", lsl: null, usl: null));
            }

            return results;
        }

        private List<ResultItem> _doAptSweepMax (DataSetCollection dsc)
        {
            string dscName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();

            // For a collection name such as Sweep Max for BW 10 Frequency 18300, bwFreq is
            // BW10_F18300, which gives the suffix _BW10_F18300_MAX_PWR.
            string bwFreq = this.GetBwAndFreq(dscName);
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_APT_TX_LIN_B[[Band]]_PA[[PA State]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Max power here gets both limits, -100 and 40.
                results.Add(dsNameTemplate.GetResultItem(ds, "_" + bwFreq + "_MAX_PWR[[APT Tx Lin Swp Max Power]]", lsl: -100, usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doAptSweepMin (DataSetCollection dsc)
        {
            string dscName = dsc.Name;
            string bwFreq = this.GetBwAndFreq(dscName);

            List<ResultItem> results = new List<ResultItem>();

            // The Min and Max templates name only Band and PA State; BW and frequency reach the
            // name through bwFreq, so collections with different bandwidths or frequencies get
            // different names.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_APT_TX_LIN_B[[Band]]_PA[[PA State]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_" + bwFreq + "_MIN_PWR[[APT Tx Lin Swp Min Power]]", lsl: -100, usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doAptSweep (DataSetCollection dsc)
        {
            string dscName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();

            // Per-point sweeps read BW (MHz) and Frequency from each data set instead of from the
            // collection name.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_BW[[BW (MHz)]]_F[[Frequency]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Power is bounded to -100 through 40, while the RGI delta power carries no
                // limits.
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[AptPower]]", lsl: -100, usl: 40));
                results.Add(dsNameTemplate.GetResultItem(ds, "_RGI_DELTA_PWR[[APT RGI Delta Power]]"));
            }

            return results;
        }

        private List<ResultItem> _doFullBiasSweepMax (DataSetCollection dsc)
        {
            string dscName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();

            string bwFreq = this.GetBwAndFreq(dscName);
            // The full-bias max template also includes TxAGC, which the APT max template does not.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_" + bwFreq + "_MAX_PWR[[Tx Lin Swp Max Power]]", lsl: -100, usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doFullBiasSweepMin (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            string bwFreq = this.GetBwAndFreq(dsc.Name);
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Full-bias min keeps the same -100 to 40 window and bwFreq suffix as the max
                // handler.
                results.Add(dsNameTemplate.GetResultItem(ds, "_" + bwFreq + "_MIN_PWR[[Tx Lin Swp Min Power]]", lsl: -100, usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doFullBiasSweep (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            // Mirrors _doAptSweep with the FULL_BIAS prefix and the Power (Full Bias) and RGI
            // Delta Power columns.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_BW[[BW (MHz)]]_F[[Frequency]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[Power (Full Bias)]]", lsl: -100, usl: 40));
                results.Add(dsNameTemplate.GetResultItem(ds, "_RGI_DELTA_PWR[[RGI Delta Power]]"));
            }

            return results;
        }

        private string GetBwAndFreq(string source)
        {
            // The greedy .* allows text between the BW number and Frequency; for Sweep Max for BW
            // 20 MHz Frequency 2535000, group 1 is 20 and group 2 is 2535000, which gives
            // BW20_F2535000.
            Regex re = new Regex(" BW (\\d+).* Frequency (\\d+)");
            var m = re.Match(source);

            // When the name does not match, the groups capture nothing and the result is just
            // BW_F.
            string bw = m.Groups[1].Value;
            string f = m.Groups[2].Value;
            return "BW" + bw + "_F" + f;
        }
    }
}
