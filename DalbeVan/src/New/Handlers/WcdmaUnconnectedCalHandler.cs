/*
 * Converts the data-set collections of a WCDMA unconnected calibration test into named result
 * items, with limits on the power items. Run maps collection names, several ending in a \d+
 * channel number, to handlers and passes the map to the inherited ParseDscs. Two info handlers
 * return no results, and each reads the first data set of its collection. _doRunInfo stores Band,
 * and _doRunPathInfo stores Signal Path, Tx Device and Antenna Path. Every sweep handler attaches
 * both stored lists to its template, so both info collections must be handled before any sweep.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    internal class WcdmaUnconnectedCalHandler : Base.TestHandler, ITestHandler
    {
        public WcdmaUnconnectedCalHandler(Test test) : base(test)
        {
        }
        /// <summary>
        /// The match is anchored at the end and case-sensitive. "WCDMA_B2_UnConnected" matches, but
        /// "WCDMA_B2_Unconnected" and "WCDMA_B2_Connected" do not.
        /// </summary>
        private static Regex _pattern = new Regex(@"WCDMA_B\d+_UnConnected$");
        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // None of the plain sweep keys is a prefix of its Min or Max key, because " for
            // Channel" follows "Sweep" directly. So the text of each sweep collection name fits
            // only one key.
            var dscHandlers = new Dictionary<string, DscHandler>
            {
                { "Tx Linearizer: Run Info" , _doRunInfo },
                { "Path Info" , _doRunPathInfo },
                { "MEASUREMENTS: FULL Bias Tx Linearizer Sweep for Channel \\d+" , _doFullBiasSweep },
                { "MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min for Channel \\d+" , _doFullBiasSweepMin },
                { "MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max for Channel \\d+" , _doFullBiasSweepMax },
                { "MEASUREMENTS: APT Tx Linearizer Sweep for Channel \\d+" , _doAptSweep },
                { "MEASUREMENTS: APT Tx Linearizer Sweep Min for Channel \\d+" , _doAptSweepMin },
                { "MEASUREMENTS: APT Tx Linearizer Sweep Max for Channel \\d+" , _doAptSweepMax },
            };

            ParseDscs(dscHandlers, out results);
        }

        private List<ResultItem> _doAptSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Unlike the plain sweep templates, the Min and Max templates carry no [[Channel]]
            // field.
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_APT_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);
            // _doRunPathInfo stores Signal Path and Tx Device, which this template names; the
            // field is null until that collection has been handled.
            nt.AddOtherDataSetItems(_runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Only the upper limit of 40 is set; the Min handlers add a lower limit of -100.
                results.Add(nt.GetResultItem(ds, "_MAX_PWR[[APT Tx Lin Swp Max Power]]", null, 40));
            }
            return results;
        }

        private List<ResultItem> _doAptSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_APT_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);
            nt.AddOtherDataSetItems(_runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_MIN_PWR[[APT Tx Lin Swp Min Power]]", -100, 40));
            }
            return results;
        }

        private List<ResultItem> _doAptSweep(DataSetCollection dsc)
        {
            var dscName = dsc.Name;
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_APT_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_CH[[Channel]]_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);
            nt.AddOtherDataSetItems(_runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Two items are added per data set: power limited to -100 to 40, and the RGI delta
                // power with no limits.
                results.Add(nt.GetResultItem(ds, "_PWR[[AptPower]]", -100, 40));
                results.Add(nt.GetResultItem(ds, "_DELTAPWR[[APT RGI Delta Power]]"));
                
            }
            return results;
        }

        private List<ResultItem> _doFullBiasSweepMax(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_FIXED_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);
            nt.AddOtherDataSetItems(_runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // The named arguments make the missing lower limit explicit; the upper limit
                // matches the APT Max handler.
                results.Add(nt.GetResultItem(ds, "_MAX_PWR[[Tx Lin Swp Max Power]]", lsl: null, usl: 40));
            }
            return results;
        }
        private List<ResultItem> _doFullBiasSweepMin(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_FIXED_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);
            nt.AddOtherDataSetItems(_runPathInfoData2);
            

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_MIN_PWR[[Tx Lin Swp Min Power]]", -100, 40));
            }
            return results;
        }

        private List<ResultItem> _doFullBiasSweep(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_FIXED_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_CH[[Channel]]_PA[[PA State]]_TXAGC[[TxAGC]]");

            nt.AddOtherDataSetItems(_runInfoData2);
            nt.AddOtherDataSetItems(_runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_PWR[[Power (Full Bias)]]", -100, 40));
                results.Add(nt.GetResultItem(ds, "_DELTAPWR[[RGI Delta Power]]"));
                
            }
            return results;
        }

        /// <summary>
        /// Both lists are shared by every handler call in one Run. Each is replaced whenever its
        /// info collection is handled.
        /// </summary>
        private DsItemList _runInfoData2;
        private DsItemList _runPathInfoData2;

        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Only DataSet[0] is read. An empty collection raises a parse error rather than
            // leaving _runInfoData2 null.
            if (dsc.DataSet.Length == 0) throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            var ds = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, ds, "Band");
            return results;
        }

        private List<ResultItem> _doRunPathInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            if (dsc.DataSet.Length == 0) throw new ParseErrorException(_test, "No DataSet in Path Info");
            var ds = dsc.DataSet[0];
            // This follows the same first-data-set rule as _doRunInfo. The three inputs become
            // _runPathInfoData2, which every sweep handler uses.
            _runPathInfoData2 = DsItem.CreateInputs(_test, ds, "Signal Path", "Tx Device", "Antenna Path");
            return results;
        }
    }
}
