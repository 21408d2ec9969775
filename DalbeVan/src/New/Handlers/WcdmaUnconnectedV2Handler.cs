/*
 * Handles WCDMA unconnected V2 Tx linearizer tests. The run-info collection stores the Band input
 * in _runInfoData2, and each measurement handler adds it to its result names. It therefore has to
 * be parsed before the measurement collections. Min and Max sweep handlers take the frequency from
 * the collection name rather than the data set, so all their results share one frequency. Other
 * handlers read frequency per data set through the template. Power results carry fixed limits
 * where the calls give them: mostly -100 to 40, and -30 to 30 for RGI delta.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DalbeVan.New.Handlers.Base;

namespace DalbeVan.New.Handlers
{
    class WcdmaUnconnectedV2Handler : TestHandler, ITestHandler
    {
        /// <summary>
        /// Not anchored, so the pattern may appear anywhere in ExtendedName, for example
        /// "WCDMA_B1_UnConnected_V2".
        /// </summary>
        private static Regex _pattern = new Regex(@"WCDMA_B\d+_UnConnected_V2");

        public WcdmaUnconnectedV2Handler(Test test) : base(test) { }

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // Keys are matched as substrings of the collection name. "Sweep for", "Sweep Min" and
            // "Sweep Max" keep the full-bias and APT variants apart.
            var handlers = new Dictionary<string, DscHandler>()
            {
                { @"Tx Linearizer: Run Info", _doRunInfo},
                { @"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for", _doFullBiasSweep },
                { @"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min", _doFullBiasSweepMin },
                { @"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max", _doFullBiasSweepMax },
                { @"MEASUREMENTS: APT Tx Linearizer Sweep for", _doAptSweep },
                { @"MEASUREMENTS: APT Tx Linearizer Sweep Min", _doAptSweepMin },
                { @"MEASUREMENTS: APT Tx Linearizer Sweep Max", _doAptSweepMax },
                { @"MEASUREMENTS: LINEARIZER Results for ET", _doEtResults },
            };
            ParseDscs(handlers, out results);
        }
        /// <summary>
        /// Band input taken from the first data set of the run-info collection; stays null until
        /// _doRunInfo has run.
        /// </summary>
        DsItemList _runInfoData2;
        private List<ResultItem> _doAptSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // For a name such as "... Sweep Max Frequency 10700", freq is "10700" and is embedded
            // as _F10700_MAX_PWR.
            string freq = _getFreq(dsc.Name);
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                // Only an upper limit of 40 is given here, unlike the min and full-bias sweeps,
                // which also set -100 as a lower limit.
                results.Add(name.GetResultItem(ds, $@"_F{freq}_MAX_PWR[[APT Tx Lin Swp Max Power]]", usl: 40));
            }
            return results;
        }

        private List<ResultItem> _doAptSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            string freq = _getFreq(dsc.Name);
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_F{freq}_MIN_PWR[[APT Tx Lin Swp Min Power]]", lsl: -100, usl: 40));
            }
            return results;
        }

        private List<ResultItem> _doEtResults(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // One power result per data set, keyed by every ET linearizer setting in the name.
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_ET_TX_LIN_B[[Band]]_SP_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_RGI_[[RGI]]_VCC_[[Vcc]]_ICQ_[[Icq]]_IQ_OFFSET_[[IQ Offset]]_DPD_IDX_[[DPD Index]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_PWR[[Power (dBm) (Linearizer)]]"));
            }
            return results;
        }

        private List<ResultItem> _doEtMline(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Each data set yields five results (RGI, Vcc, IQ offset, Mline power and peak input
            // power) that share one name prefix.
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_ET_MLINE_B[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_RGI[[RGI]]"));
                results.Add(name.GetResultItem(ds, $@"_VCC[[Vcc]]"));
                results.Add(name.GetResultItem(ds, $@"_IQ_OFFSET[[IQ Offset]]"));
                results.Add(name.GetResultItem(ds, $@"_PWR[[Power (dBm) (Mline)]]"));
                results.Add(name.GetResultItem(ds, $@"_PIN_PEAK[[Pin Peak (dBm)]]"));
            }
            return results;
        }

        private List<ResultItem> _doEtSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_ET_SWEEP0_B[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_BIAS_[[Bias]]_RGI[[RGI]]_IQ_OFFSET[[IQ Offset]]_CMP[[Compression]]_MLINE_FLG[[Selection Flag for Mline]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_PWR[[Power (dBm) (Swp0)]]"));
            }
            return results;
        }

        private List<ResultItem> _doEtRgiDelta(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // The power delta is limited to -30 through 30; the two FBRx gain results have no
            // limits.
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_ET_RGI_DELTA_B[[Band]]_SIGPATH_[[SigPath]]_PA[[PA State]]_F[[Frequency]]_RGI[[RGI]]_VCC[[Vcc]]_ICQ[[Icq]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_PWR[[Power (dBm) (RgiDelta)]]", lsl: -30, usl: 30));
                results.Add(name.GetResultItem(ds, $@"_FBRX_GS[[FBRx Gain State]]"));
                results.Add(name.GetResultItem(ds, $@"_FBRX_HWGAIN[[FBRx HW Gain]]"));
            }
            return results;
        }
        private List<ResultItem> _doAptSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Each data set yields an APT power result limited to -100 through 40 and an RGI delta
            // power result without limits.
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_APT_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_VCC_[[AptVcc]]_ICQ_[[AptIcq]]_GS[[APT FBRx Gain State]]_F[[Frequency]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_PWR[[AptPower]]", lsl: -100, usl: 40));
                results.Add(name.GetResultItem(ds, $@"_RGI_DELTA_PWR[[APT RGI Delta Power]]"));
            }
            return results;
        }

        private List<ResultItem> _doFullBiasSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            string freq = _getFreq(dsc.Name);
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_F{freq}_MAX_PWR[[Tx Lin Swp Max Power]]", lsl: -100, usl: 40));
            }
            return results;
        }

        private List<ResultItem> _doFullBiasSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            string freq = _getFreq(dsc.Name);
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_F{freq}_MIN_PWR[[Tx Lin Swp Min Power]]", lsl: -100, usl: 40));
            }
            return results;
        }

        private List<ResultItem> _doFullBiasSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Like the APT sweep, but named by the full-bias Vcc and Icq columns.
            var name = new NameTemplate(_test, dsc, "QSC_WCDMA_FULL_BIAS_TX_LIN_B[[Band]]_PA[[PA State]]_TXAGC[[TxAGC]]_VCC_[[Vcc (Full Bias)]]_ICQ_[[Icq (Full Bias)]]_F[[Frequency]]");
            name.AddOtherDataSetItems(_runInfoData2);
            foreach (var ds in dsc.DataSet)
            {
                results.Add(name.GetResultItem(ds, $@"_PWR[[Power (Full Bias)]]", lsl: -100, usl: 40));
                results.Add(name.GetResultItem(ds, $@"_RGI_DELTA_PWR[[RGI Delta Power]]"));
            }
            return results;
        }

        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Throws instead of returning, because the later handlers rely on the Band input set
            // here.
            if (dsc.DataSet.Length == 0)
            {
                throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            }
            var ds = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, ds, new string[] { "Band" });
            // Run info adds no results of its own; it only prepares the Band item.
            return results;
        }
        private string _getFreq(string source)
        {
            // Regex.Match never returns null; on no match Groups[1].Value is "", so the name then
            // lacks a number after _F.
            var r = new Regex(@" Frequency (\d+)");
            return r.Match(source)?.Groups[1].Value ?? "";
        }
    }
}
