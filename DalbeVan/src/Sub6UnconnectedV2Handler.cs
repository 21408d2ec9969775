/*
 * Turns the data-set collections of a Sub6 unconnected V2 test into result items. IsMatch accepts
 * a test whose extended name fits _pattern, and Run maps section-title strings to per-section
 * methods and hands that map to the inherited ParseDscs. The run-info method adds no results of
 * its own. Instead it stores the inputs of the first data set in _runInfoData2. Every other
 * section method adds those stored items to its NameTemplate, so a section's results carry
 * whatever run info was stored before that section was handled. Each section method builds one
 * template per collection and emits one or more result items per data set, most of them with
 * bandwidth and frequency parsed from the collection name.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DalbeVan.New;
using DalbeVan.New.Handlers;
using DalbeVan.New.Handlers.Base;
using ResultItem = DalbeVan.ResultItem;

namespace DalbeVan
{
    class Sub6UnconnectedV2Handler : TestHandler, ITestHandler
    {
        public Sub6UnconnectedV2Handler(Test test) : base(test)
        {
        }

        /// <summary>
        /// Inputs taken from the first run-info data set. It is null until _doRunInfo runs, and
        /// each later run-info section replaces it.
        /// </summary>
        DsItemList _runInfoData2;
        /// <summary>
        /// The inline (?i) makes the match case-insensitive. It needs "Sub6_n" and at least one
        /// digit at the start, and "_UnConnected_V2" later on, so "sub6_n78_unconnected_v2_x"
        /// matches but "Sub6_78_UnConnected_V2" does not.
        /// </summary>
        static Regex _pattern = new Regex(@"^(?i)Sub6_n\d+.*_UnConnected_V2.*$");
        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        /// <summary>
        /// The title table is rebuilt on each call. _doEptResults serves both EPT and ET linearizer
        /// titles and tells them apart from the collection name itself.
        /// </summary>
        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> handlers = new Dictionary<string, DscHandler>()
            {
                {"Tx Linearizer: Run Info", _doRunInfo },
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for", _doFullBiasSweep },
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min", _doFullBiasSweepMin },
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max", _doFullBiasSweepMax },
                {"MEASUREMENTS: APT Tx Linearizer Sweep for", _doAptSweep },
                {"MEASUREMENTS: APT Tx Linearizer Sweep Min", _doAptSweepMin },
                {"MEASUREMENTS: APT Tx Linearizer Sweep Max", _doAptSweepMax },
                {"MEASUREMENTS: LINEARIZER Results for E", _doEptResults }
            };

            ParseDscs(handlers, out results);
        }

        /// <summary>
        /// Emits two items per data set, the full-bias power and the RGI delta power. Both carry
        /// the bandwidth/frequency tag, so a collection named "... BW 100 ... Frequency 3500" gives
        /// suffixes starting "_BW100_F3500_". Only the power item passes the extra -100 and 40
        /// arguments.
        /// </summary>
        private List<ResultItem> _doFullBiasSweep(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            string testName = dsc.Name;
            string bwAndFreq = GetBwAndFreq(testName);
            NameTemplate template = new NameTemplate(_test, dsc,
                "QSC_SUB6_FULL_BIAS_TX_LIN_N[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_PWR[[Power (Full Bias)]]", -100, 40));
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_RGI_DELTA_PWR[[RGI Delta Power]]"));
            }
     
            return results;
        }
        /// <summary>
        /// Emits one minimum-power item per data set, using the same base template and the same
        /// extra arguments as the full-bias power item.
        /// </summary>
        private List<ResultItem> _doFullBiasSweepMin(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            string testName = dsc.Name;
            string bwAndFreq = GetBwAndFreq(testName);
            NameTemplate template = new NameTemplate(_test, dsc, 
                "QSC_SUB6_FULL_BIAS_TX_LIN_N[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_" + bwAndFreq + "_MIN_PWR[[Tx Lin Swp Min Power]]", -100, 40));
            }

            return results;
        }
        /// <summary>
        /// Same as the Min variant, except that null is passed in place of -100 and 40 is kept.
        /// </summary>
        private List<ResultItem> _doFullBiasSweepMax(DataSetCollection dsc)
        {
            string testName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();

            string bwAndFreq = GetBwAndFreq(testName);

            NameTemplate template = new NameTemplate(_test, dsc, 
                "QSC_SUB6_FULL_BIAS_TX_LIN_N[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_" + bwAndFreq + "_MAX_PWR[[Tx Lin Swp Max Power]]", null, 40));
            }

            return results;
        }
        /// <summary>
        /// Bandwidth and frequency are not taken from the collection name here. Frequency comes
        /// from the template's own Frequency field, together with the FBRx gain state, and emits
        /// power and RGI delta items per data set.
        /// </summary>
        private List<ResultItem> _doAptSweep(DataSetCollection dsc)
        {
            string testName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();
            NameTemplate template = new NameTemplate(_test, dsc,
                "QSC_SUB6_APT_TX_LIN_N[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_GS[[APT FBRx Gain State]]_F[[Frequency]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_PWR[[AptPower]]", -100, 40));
                results.Add(template.GetResultItem(dataItem, "_RGI_DELTA_PWR[[APT RGI Delta Power]]"));
            }

            return results;
        }
        /// <summary>
        /// The template stops at PA state, without TxAGC, so items for different data sets differ
        /// only where the template fields or the name tag differ.
        /// </summary>
        private List<ResultItem> _doAptSweepMin(DataSetCollection dsc)
        {
            string testName = dsc.Name;
            string bwAndFreq = GetBwAndFreq(testName);
            List<ResultItem> results = new List<ResultItem>();
            NameTemplate template = new NameTemplate(_test, dsc,
                "QSC_SUB6_APT_TX_LIN_N[[Band]]_PA[[PA State]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_MIN_PWR[[APT Tx Lin Swp Min Power]]", -100, 40));
            }

            return results;
        }
        private List<ResultItem> _doAptSweepMax(DataSetCollection dsc)
        {
            string testName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();
            string bwAndFreq = GetBwAndFreq(dsc.Name);
            NameTemplate template = new NameTemplate(_test, dsc,
                "QSC_SUB6_APT_TX_LIN_N[[Band]]_PA[[PA State]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_MAX_PWR[[APT Tx Lin Swp Max Power]]", null, 40));
            }

            return results;
        }
        /// <summary>
        /// A collection name containing "for EPT" gives "QSC_SUB6_EPT_..." names, and any other
        /// name, such as one containing "for ET", gives "QSC_SUB6_ET_...". Emits one linearizer
        /// power item per data set.
        /// </summary>
        private List<ResultItem> _doEptResults(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string ptType = dsc.Name.Contains("for EPT") ? "EPT" : "ET";
            string bwAndFreq = GetBwAndFreq(dsc.Name);
            NameTemplate template = new NameTemplate(_test, dsc,
                $"QSC_SUB6_{ptType}_TX_LIN_N[[Band]]_SP_[[SigPath]]_PA[[PA State]]_" +
                "RGI_[[RGI]]_VCC_[[Vcc]]_ICQ_[[Icq]]_IQ_OFFSET_[[IQ Offset]]_DPD_IDX_[[DPD Index]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_PWR[[Power (dBm) (Linearizer)]]"));
            }

            return results;
        }
        /// <summary>
        /// Emits three items per data set: power with extra arguments -30 and 30, then the FBRx
        /// gain state and the FBRx hardware gain. All three share the bandwidth/frequency tag.
        /// </summary>
        private List<ResultItem> _doEptRgiDelta(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string ptType = dsc.Name.Contains("for EPT") ? "EPT" : "ET";
            string bwAndFreq = GetBwAndFreq(dsc.Name);
            NameTemplate template = new NameTemplate(_test, dsc,
                $"QSC_SUB6_{ptType}_RGI_DETA_N[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_RGI[[RGI]]_VCC[[Vcc]]_ICQ[[Icq]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_PWR[[Power (dBm) (RgiDelta)]]", -30, 30));
                results.Add(template.GetResultItem(dataItem, "_"+ bwAndFreq + "_FBRX_GS[[FBRx Gain State]]"));
                results.Add(template.GetResultItem(dataItem, "_" + bwAndFreq + "_FBRX_HWGAIN[[FBRx HW Gain]]"));

            }

            return results;
        }
        /// <summary>
        /// Bandwidth and frequency come from the template fields rather than the collection name.
        /// Emits one sweep power item per data set.
        /// </summary>
        private List<ResultItem> _doEptSweep(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string ptType = dsc.Name.Contains("for EPT") ? "EPT" : "ET";

            NameTemplate template = new NameTemplate(_test, dsc,
                $"QSC_SUB6_{ptType}_SWEEP0_N[[Band]]_BW[[BW (MHz)]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_BIAS_[[Bias]]_RGI[[RGI]]_ICQ[[Icq]]_CMP[[Compression]]_MLINE_FLG[[Selection Flag for Mline]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_PWR[[Power (dBm) (Swp0)]]"));
            }

            return results;
        }
        /// <summary>
        /// Only DataSet[0] is read. An empty DataSet array throws IndexOutOfRangeException here.
        /// The returned list is always empty, and the method's effect is the stored _runInfoData2.
        /// </summary>
        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            int count = dsc.DataSet.Length;
            DataSet dataItem = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, dataItem, "Band");
            return results;
        }
        /// <summary>
        /// Emits five items per data set (RGI, Vcc, IQ offset, power and peak input power) under
        /// one template without a bandwidth/frequency tag.
        /// </summary>
        private List<ResultItem> _doEptMline(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            string ptType = dsc.Name.Contains("for EPT") ? "EPT" : "ET";

            NameTemplate template = new NameTemplate(_test, dsc,
                $"QSC_SUB6_{ptType}_MLINE_N[[Band]]_BW[[BW (MHz)]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]");
            template.AddOtherDataSetItems(_runInfoData2);

            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_RGI[[RGI]]"));
                results.Add(template.GetResultItem(dataItem, "_VCC[[Vcc]]"));
                results.Add(template.GetResultItem(dataItem, "_IQ_OFFSET[[IQ Offset]]"));
                results.Add(template.GetResultItem(dataItem, "_PWR[[Power (dBm) (Mline)]]"));
                results.Add(template.GetResultItem(dataItem, "_PIN_PEAK[[Pin Peak (dBm)]]"));
            }

            return results;
        }
        /// <summary>
        /// The two captured digit runs are joined, so " BW 20 x Frequency 1950" gives "BW20_F1950".
        /// The greedy ".*" binds to the last " Frequency " in the name. If there is no match, both
        /// groups are empty and the result is "BW_F".
        /// </summary>
        private string GetBwAndFreq(string source)
        {
            Regex reFreq = new Regex(" BW (\\d+).* Frequency (\\d+)");
            Match mFreq = reFreq.Match(source);

            string bw = mFreq.Groups[1].Value;
            string freq = mFreq.Groups[2].Value;
            return $"BW{bw}_F{freq}";
        }

    }
}
