/*
 * Parses the ESC calibration collections of tests whose ExtendedName contains text like
 * LTE_B4_ESC. _doRunInfo stores Band and Technology from the first Run Info DataSet in
 * _runInfoData2. Each of the ten measurement handlers adds that list to its NameTemplate and emits
 * one or two items per DataSet. The handlers cover fixed-bias sweeps, APT sweeps, Tx linearizer
 * and limiting frequency compensation, and Rx LNA offsets per device. Run Info must be handled
 * before any measurement collection, or _runInfoData2 is still null when the templates are built.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    class LteEscV4CalHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        /// <summary>
        /// The pattern is unanchored, so LTE_B4_ESC and LTE_B41XYZ_ESC_V4 both match, while
        /// LTE_B4_2_ESC does not, since \D* cannot span the digit 2.
        /// </summary>
        static Regex _pattern = new Regex(@"LTE_B\d+\D*_ESC");

        /// <summary>
        /// Band and Technology from the Run Info collection, shared by every measurement handler's
        /// name template; null until _doRunInfo has run.
        /// </summary>
        DsItemList _runInfoData2;

        public LteEscV4CalHandler(Test test) : base(test)
		{
		}

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // Several keys overlap: MEASUREMENTS: Tx Linearizer Sweep is a prefix of the Min and
            // Max names and is contained in the APT names, so how ParseDscs matches keys decides
            // which handler a collection reaches.
            var parseMap = new Dictionary<string, DscHandler> {
                 // DataSetCollections
                { "Run Info"                                , _doRunInfo },

                // LTE_ZERO_INPUT
                { @"MEASUREMENTS: Tx Linearizer Sweep Min"   , _doFullBiasSweepMin },

                // LTE_MAX_POWER_INPUT
                { @"MEASUREMENTS: Tx Linearizer Sweep Max"   , _doFullBiasSweepMax },

                // LTE_SWEEP_INPUT
                { @"MEASUREMENTS: Tx Linearizer Sweep"       , _doFullBiasSweep },

                { @"MEASUREMENTS: APT Tx Linearizer Sweep Min", _doAptSweepMin },
                { @"MEASUREMENTS: APT Tx Linearizer Sweep Max", _doAptSweepMax },
                { @"MEASUREMENTS: APT Tx Linearizer Sweep", _doAptSweep },

                // LTE_PRI_FREQ_COMP_INPUT
                { @"MEASUREMENTS: Tx Linearizer Primary Freq Comp"      , _doTxLinFreqComp },

                // LTE_LIM_FREQ_COMP_INPUT
                { @"MEASUREMENTS: Tx Limiting Freq Comp"     , _doTxLimFreqComp },

                { @"MEASUREMENTS: LNA Offset Freq Comp Device: \d+" , _doRxFCompLNAOffset },

                { @"MEASUREMENTS: DC LNA Offset Freq Comp Device: \d+" , _doDcRxFCompLNAOffset },
            };

            ParseDscs(parseMap, out results);
        }

        List<ResultItem> _doAptSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // APT results use APT_TX_LIN in the base name and fixed-bias results use FIXED_TX_LIN,
            // so the same PA State and TxAGC values still give distinct names.
            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_APT_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_MAX_PWR[[APT Tx Lin Swp Max Power]]", null, 40));
            }

            return results;
        }

        List<ResultItem> _doAptSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_APT_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_MIN_PWR[[APT Tx Lin Swp Min Power]]", -100.0, 40));
            }

            return results;
        }

        List<ResultItem> _doTxLinFreqComp(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // The Tx linearizer and Tx limiting frequency compensation handlers share this
            // template, TX_LIN included; only the suffix TXLINFCOMPPOWER or TXLIMFCOMPPOWER tells
            // their items apart.
            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_CH[[Channel]]_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) 
            {
                results.Add(names.GetResultItem(ds, "_TXLINFCOMPPOWER[[TxLinFCompPower]]"));
            }

            return results;
        }

        List<ResultItem> _doTxLimFreqComp(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_CH[[Channel]]_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_TXLIMFCOMPPOWER[[TxLimFCompPowerNvIn]]"));
            }

            return results;
        }

        List<ResultItem> _doRxFCompLNAOffset(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // The device number comes from the collection name, not from a DataSet: MEASUREMENTS:
            // LNA Offset Freq Comp Device: 2 gives 2 and thus the suffix _DEV2_RXFCOMPLNAOffSET.
            var devId = _getDevId(dsc.Name);

            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_CH[[Channel]]_RXLEV[[RxLevel]]_LNA[[LNARange]]_RXPM[[RxPM]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_DEV"+devId+"_RXFCOMPLNAOffSET[[RxFCompLNAOffset]]"));
            }

            return results;
        }

        List<ResultItem> _doDcRxFCompLNAOffset(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // Same scheme as _doRxFCompLNAOffset, with DCRXFCOMP in the suffix so DC and non-DC
            // offsets for the same device and channel stay distinct.
            var devId = _getDevId(dsc.Name);

            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_CH[[Channel]]_RXLEV[[RxLevel]]_LNA[[LNARange]]_RXPM[[RxPM]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_DEV"+devId+"_DCRXFCOMPLNAOffSET[[DCRxFCompLNAOffset]]"));
            }

            return results;
        }

        List<ResultItem> _doAptSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, "ESC_LTE_B[[Band]]_APT_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                // Two items per DataSet: the power, and its delta under a separate suffix with no
                // extra arguments.
                results.Add(names.GetResultItem(ds, "_PWR[[AptPower]]", -100.0, 40));
                results.Add(names.GetResultItem(ds, "_DELTA_PWR[[AptDeltaPwr]]"));
            }

            return results;
        }

        List<ResultItem> _doFullBiasSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, 
                "ESC_LTE_B[[Band]]_FIXED_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_MAX_PWR[[Tx Lin Swp Max Power]]", -100.0, 40));
            }

            return results;
        }

        List<ResultItem> _doFullBiasSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, 
                "ESC_LTE_B[[Band]]_FIXED_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_MIN_PWR[[Tx Lin Swp Min Power]]", -100.0, 40));
            }

            return results;
        }

        List<ResultItem> _doFullBiasSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, 
                "ESC_LTE_B[[Band]]_FIXED_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");
            names.AddOtherDataSetItems(_runInfoData2);

            // Mirrors _doAptSweep for the fixed-bias sweep: one power item and one delta item per
            // DataSet.
            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_PWR[[Power]]", -100.0, 40));
                results.Add(names.GetResultItem(ds, "_DELTA_PWR[[DeltaPwr]]"));
            }

            return results;
        }

        List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // Only the first DataSet is read, and an empty collection is a parse error rather than
            // silently leaving _runInfoData2 null.
            if (dsc.DataSet.Length == 0) {
                throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            }
            var ds = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, ds, "Band","Technology");

            return results;
        }  

        /// <summary>
        /// Pulls the digits after Device: from a collection name; the first match wins.
        /// </summary>
        string _getDevId(string source)
        {
            var pattern = new Regex(@"Device\: (\d+)");
            return pattern.Match(source).Groups[1].Value ?? "";
        }
    }

}
