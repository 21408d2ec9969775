/*
 * Turns the data set collections of a CDMA BC unconnected V2 test into named result items. Run
 * gives ParseDscs a table that maps collection titles to handler methods. Each measurement handler
 * in that table builds a NameTemplate for its collection, attaches the run-info items held in
 * _runInfoData2, and emits result items for each data set. _doRunInfo is the only handler that
 * writes _runInfoData2, so the others see those items only if it has run before them, and it adds
 * no results of its own.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan
{
    class CdmaUnconnectedV2Handler : New.Handlers.Base.TestHandler, New.Handlers.ITestHandler
    {
        /// <summary>
        /// Anchored at the start and case-sensitive, with any text allowed after V2:
        /// CDMA_BC10_UnConnected_V2_Low matches, while CDMA_BC10_Unconnected_V2 fails on the
        /// lower-case c.
        /// </summary>
        static Regex _pattern = new Regex(@"^CDMA_BC\d+_UnConnected_V2");

        public CdmaUnconnectedV2Handler(Test test) : base(test)
        {

        }

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        /// <summary>
        /// Items from the first data set of the Run Info collection. It stays null until _doRunInfo
        /// runs and is replaced if that handler runs again.
        /// </summary>
        New.DsItemList _runInfoData2 = null;

        /// <summary>
        /// Declared with new, so it hides the base Run rather than overriding it, and the static
        /// type of the reference decides which body runs.
        /// </summary>
        public new void Run(out List<ResultItem> results)
        {
            // Keys are collection titles paired with their handlers. The Min and Max handlers take
            // the frequency from the collection name, while the full sweeps read it from each data
            // set's Frequency column.
            var map = new Dictionary<string, DscHandler>()
            {
                {"Tx Linearizer: Run Info", _doRunInfo },
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for", _doFullBiasSweep },
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min", _doFullBiasSweepMin },
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max", _doFullBiasSweepMax },
                {"MEASUREMENTS: APT Tx Linearizer Sweep for", _doAptSweep },
                {"MEASUREMENTS: APT Tx Linearizer Sweep Min", _doAptSweepMin },
                {"MEASUREMENTS: APT Tx Linearizer Sweep Max", _doAptSweepMax },
                {"MEASUREMENTS: LINEARIZER Results for ET", _doEtResults },
            };
            ParseDscs(map, out results);
        }

        List<ResultItem> _doEtResults(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            // Each [[...]] slot is filled from the data set, or from the attached run-info items,
            // to form the name prefix; the suffix given below completes it.
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_ET_LIN_B[[Band]]_SP_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_RGI_[[RGI]]_VCC_[[Vcc]]_ICQ_[[Icq]]_IQ_OFFSET_[[IQ Offset]]_DPD_IDX_[[DPD Index]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_PWR[[Power (dBm) (Linearizer)]]", null, null, null));
            }
            return r;
        }

        List<ResultItem> _doEtMline(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_ET_MLINE_B[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_RGI[[RGI]]"));
                r.Add(nt.GetResultItem(ds, "_VCC[[Vcc]]"));
                r.Add(nt.GetResultItem(ds, "_IQ_OFFSET[[IQ Offset]]"));
                r.Add(nt.GetResultItem(ds, "_PWR[[Power (dBm) (Mline)]]"));
                r.Add(nt.GetResultItem(ds, "_PIN_PEAK[[Pin Peak (dBm)]]"));
            }
            return r;
        }

        List<ResultItem> _doEtSweep(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_ET_SWEEP0_B[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_BIAS_[[Bias]]_RGI[[RGI]]_IQ_OFFSET[[IQ Offset]]_CMP[[Compression]]_MLINE_FLG[[Selection Flag for Mline]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_PWR[[Power (dBm) (Swp0)]]"));
            }
            return r;
        }

        List<ResultItem> _doEtRgiDelta(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_ET_RGI_DELTA_B[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_RGI[[RGI]]_VCC[[Vcc]]_ICQ[[Icq]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_PWR[[Power (dBm) (RgiDelta)]]", -30, 30, null));
                r.Add(nt.GetResultItem(ds, "_FBRX_GS[[FBRx Gain State]]"));
                r.Add(nt.GetResultItem(ds, "_FBRX_HWGAIN[[FBRx HW Gain]]"));
            }
            return r;
        }

        List<ResultItem> _doAptSweepMax(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var freq = _getFreq(dsc.Name);
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // The frequency text comes from the collection name, so a name containing "
                // Frequency 1200" gives the suffix _F1200_MAX_PWR. Unlike the Min handler, the
                // first numeric argument is null here.
                r.Add(nt.GetResultItem(ds, "_F" + freq + "_MAX_PWR[[APT Tx Lin Swp Max Power]]", null, 40, null));
            }
            return r;
        }

        List<ResultItem> _doAptSweepMin(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var freq = _getFreq(dsc.Name);
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Passes -100 and 40 in the numeric slots, the same pair used for the per-point
                // sweep powers.
                r.Add(nt.GetResultItem(ds, "_F" + freq + "_MIN_PWR[[APT Tx Lin Swp Min Power]]", -100, 40, null));
            }
            return r;
        }

        List<ResultItem> _doAptSweep(DataSetCollection dsc)
        {
            var name = dsc.Name;
            var r = new List<ResultItem>();
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_VCC_[[AptVcc]]_ICQ_[[AptIcq]]_GS[[APT FBRx Gain State]]_F[[Frequency]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Emits two items per data set: the power with -100 and 40, and the RGI delta
                // power with no numeric arguments.
                r.Add(nt.GetResultItem(ds, "_PWR[[AptPower]]", -100, 40, null));
                r.Add(nt.GetResultItem(ds, "_RGI_DELTA_PWR[[APT RGI Delta Power]]"));
            }
            return r;
        }

        List<ResultItem> _doFullBiasSweepMax(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var freq = _getFreq(dsc.Name);
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_F" + freq + "_MAX_PWR[[Tx Lin Swp Max Power]]", null, 40, null));
            }
            return r;
        }

        List<ResultItem> _doFullBiasSweepMin(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var freq = _getFreq(dsc.Name);
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_F" + freq + "_MIN_PWR[[Tx Lin Swp Min Power]]", -100, 40, null));
            }
            return r;
        }

        List<ResultItem> _doFullBiasSweep(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            // The frequency fills the [[Frequency]] slot for each data set, so every name carries
            // that data set's own value.
            var nt = new New.NameTemplate(_test, dsc, "QSC_CDMA_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_VCC_[[Vcc (Full Bias)]]_ICQ_[[Icq (Full Bias)]]_FBRXGAIN_[[FBRx HW Gain]]_GS[[FBRx Gain State]]_F[[Frequency]]");
            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_PWR[[Power (Full Bias)]]", -100, 40, null));
                r.Add(nt.GetResultItem(ds, "_RGI_DELTA_PWR[[RGI Delta Power]]"));
            }
            return r;
        }

        List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            // An empty Run Info collection raises a parse error instead of leaving _runInfoData2
            // unset.
            if (dsc.DataSet.Length == 0)
            {
                throw new New.ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            }
            DataSet ds;
            // Only the first data set is read, and any others in the collection are ignored.
            ds = dsc.DataSet[0];

            _runInfoData2 = New.DsItem.CreateInputs(_test, ds, new string[] { "Band" });
            // Returns an empty list, so this collection adds no results.
            return r;
        }

        string _getFreq(string source)
        {
            // Needs a space before Frequency and captures only the digits right after it, so "
            // Frequency 836 MHz" yields 836. With no match, the group's Value is an empty string,
            // which gives suffixes such as _F_MAX_PWR.
            var re = new Regex(@" Frequency (\d+)");
            return re.Match(source).Groups[1].Value ?? "";
        }
    }
}
