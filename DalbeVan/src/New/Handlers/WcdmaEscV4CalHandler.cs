/*
 * Converts the data-set collections of a WCDMA ESC calibration test into named result items, some
 * with spec limits. Run pairs collection names with handler methods and passes them to the
 * inherited ParseDscs. _doRunInfo yields no results; it stores Band and Technology from the first
 * Run Info data set in _runInfoData2. Every measurement handler attaches that list to its name
 * template, so Run Info has to be handled before the measurement collections. Each measurement
 * handler builds one template per collection and emits one or two items per data set.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    internal class WcdmaEscV4CalHandler : Base.TestHandler, ITestHandler
    {
        public WcdmaEscV4CalHandler(Test test) : base(test)
        {
        }
        /// <summary>
        /// The pattern is unanchored, so it may sit anywhere in the extended name;
        /// "WCDMA_B8_ESC_V4" matches, for example.
        /// </summary>
        private static Regex _pattern = new Regex(@"WCDMA_B\d+_ESC");
        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // Each Min and Max key starts with the full text of its plain sweep key. The last two
            // keys carry \d+ for the device number. How ParseDscs compares collection names with
            // these keys therefore decides which handler receives a Min or Max collection.
            var dscHandlers = new Dictionary<string, DscHandler>
            {
                { "Run Info" , _doRunInfo},
                { "MEASUREMENTS: Tx Linearizer Sweep Min" , _doFullBiasSweepMin },
                { "MEASUREMENTS: Tx Linearizer Sweep Max" , _doFullBiasSweepMax },
                { "MEASUREMENTS: Tx Linearizer Sweep" , _doFullBiasSweep },
                { "MEASUREMENTS: APT Tx Linearizer Sweep Min" , _doAptSweepMin },
                { "MEASUREMENTS: APT Tx Linearizer Sweep Max" , _doAptSweepMax },
                { "MEASUREMENTS: APT Tx Linearizer Sweep" , _doAptSweep },
                { "MEASUREMENTS: Tx Linearizer Primary Freq Comp" , _doTxLinFreqComp },
                { "MEASUREMENTS: Tx Limiting Freq Comp" , _doTxLimFreqComp },
                { "MEASUREMENTS: LNA Offset Freq Comp Device: \\d+" , _doRxFCompLNAOffset },
                { "MEASUREMENTS: DC LNA Offset Freq Comp Device: \\d+" , _doDcRxFCompLNAOffset },
            };

            ParseDscs(dscHandlers, out results);
        }

        private List<ResultItem> _doAptSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_APT_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Only an upper limit of 40 is set here, while the APT Min handler also sets a
                // lower limit of -100.
                results.Add(nt.GetResultItem(ds, "_MAX_PWR[[APT Tx Lin Swp Max Power]]", null, 40, null, null));
            }
            return results;
        }

        private List<ResultItem> _doAptSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_APT_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // The third and fourth arguments are the lower and upper limits, the same
                // parameters that _doAptSweep passes by the names lsl and usl.
                results.Add(nt.GetResultItem(ds, "_MIN_PWR[[APT Tx Lin Swp Min Power]]", -100, 40, null, null));
            }
            return results;
        }        

        private List<ResultItem> _doTxLinFreqComp(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_CH[[Channel]]_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // No limits are set. This handler and _doTxLimFreqComp share the same template and
                // differ only in the suffix and the source field.
                results.Add(nt.GetResultItem(ds, "_TXLINFCOMPPOWER[[TxLinFCompPower]]", null, null, null, null));
            }
            return results;
        }       

        private List<ResultItem> _doTxLimFreqComp(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_CH[[Channel]]_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_TXLIMFCOMPPOWER[[TxLimFCompPowerNvIn]]", null, null, null, null));
            }
            return results;
        }       

        private List<ResultItem> _doRxFCompLNAOffset(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // The device number comes from the collection name rather than the template. This lets
            // results from different device collections get distinct names.
            var dev = _getDevId(dsc.Name);
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_CH[[Channel]]_RXLEV[[RxLevel]]_LNA[[LNARange]]_RXPM[[RxPM]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // For a collection named "MEASUREMENTS: LNA Offset Freq Comp Device: 2", the
                // suffix begins "_DEV2_RXFCOMPLNAOffSET".
                results.Add(nt.GetResultItem(ds, "_DEV" + dev + "_RXFCOMPLNAOffSET[[RxFCompLNAOffset]]", null, null, null, null));
            }
            return results;
        }     

        private List<ResultItem> _doDcRxFCompLNAOffset(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var dev = _getDevId(dsc.Name);
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_CH[[Channel]]_RXLEV[[RxLevel]]_LNA[[LNARange]]_RXPM[[RxPM]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_DEV" + dev + "_DCRXFCOMPLNAOffSET[[DCRxFCompLNAOffset]]", null, null, null, null));
            }
            return results;
        }     

        private List<ResultItem> _doAptSweep(DataSetCollection dsc)
        {
            var dscName = dsc.Name;
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_APT_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Power is limited to the range -100 to 40, while the delta item below gets no
                // limits.
                results.Add(nt.GetResultItem(ds, "_PWR[[AptPower]]", lsl: -100, usl: 40));
                results.Add(nt.GetResultItem(ds, "_DELTA_PWR[[AptDeltaPwr]]"));
                
            }
            return results;
        }        

        private List<ResultItem> _doFullBiasSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_FIXED_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Unlike the APT Max handler, the fixed-bias Max handler sets both the -100 lower
                // and the 40 upper limit.
                results.Add(nt.GetResultItem(ds, "_MAX_PWR[[Tx Lin Swp Max Power]]", -100, 40));
            }
            return results;
        }       

        private List<ResultItem> _doFullBiasSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_FIXED_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_MIN_PWR[[Tx Lin Swp Min Power]]", -100, 40));
            }
            return results;
        }        

        private List<ResultItem> _doFullBiasSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_FIXED_TX_LIN_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // The fixed-bias sweep emits two items per data set: power limited to -100 to 40,
                // and the delta power with no limits.
                results.Add(nt.GetResultItem(ds, "_PWR[[Power]]", -100, 40));
                results.Add(nt.GetResultItem(ds, "_DELTA_PWR[[DeltaPwr]]"));
                
            }
            return results;
        }   

        /// <summary>
        /// Returns an empty list; its only effect is setting _runInfoData2 for the measurement
        /// handlers above.
        /// </summary>
        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Only DataSet[0] is read. An empty collection raises a parse error instead of leaving
            // _runInfoData2 unset.
            if (dsc.DataSet.Length == 0) throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            var ds = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, ds, "Band", "Technology");
            return results;
        }
        DsItemList _runInfoData2;
        private string _getDevId(string source)
        {
            // Captures the digits after "Device: ", so "MEASUREMENTS: DC LNA Offset Freq Comp
            // Device: 3" gives "3". The regex is built on every call rather than held in a static
            // field like _pattern.
            var rx = new Regex(@"Device\: (\d+)");
            return rx.Match(source).Groups[1].Value ?? "";
        }
    }
}
