/*
 * Turns the collections of an LTE unconnected Tx linearizer calibration test into result items,
 * with Run mapping collection names to handlers for ParseDscs. Two info collections produce no
 * measurements. Run Info captures Band into _runInfoData2, and Path Info captures Signal Path, Tx
 * Device and Antenna Path into _runPathInfoData2. Each sweep handler adds both captured lists to
 * its name template, so the info collections need to be handled before any sweep collection of the
 * same test. Full-bias sweeps produce names beginning QSC_LTE_FIXED, and APT sweeps names
 * beginning QSC_LTE_APT.
 */
namespace DalbeVan.New.Handlers
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using DalbeVan.New.Handlers.Base;

    class LteUnconnectedCalHandler : TestHandler, ITestHandler
    {
        /// <summary>
        /// Matches extended names such as LTE_B5_UnConnected; the match is case sensitive, so
        /// UnConnected must keep its capital C, and nothing may follow it.
        /// </summary>
        private static Regex _pattern = new Regex(@"LTE_B\d+\D*_UnConnected$");

        /// <summary>
        /// Band from the first Run Info data set; stays null until _doRunInfo runs.
        /// </summary>
        private DsItemList _runInfoData2;
        /// <summary>
        /// Signal Path, Tx Device and Antenna Path from the first Path Info data set, filled by
        /// _doRunPathInfo.
        /// </summary>
        private DsItemList _runPathInfoData2;

        public LteUnconnectedCalHandler(Test test) : base(test)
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
                {"Path Info", this._doRunPathInfo},
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep for", this._doFullBiasSweep},
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Min for", this._doFullBiasSweepMin},
                {"MEASUREMENTS: FULL Bias Tx Linearizer Sweep Max for", this._doFullBiasSweepMax},
                {"MEASUREMENTS: APT Tx Linearizer Sweep for", this._doAptSweep},
                {"MEASUREMENTS: APT Tx Linearizer Sweep Min", this._doAptSweepMin},
                {"MEASUREMENTS: APT Tx Linearizer Sweep Max for", this._doAptSweepMax}
            };

            this.ParseDscs(handlers, out results);
        }

        private List<ResultItem> _doAptSweepMax (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            // Unlike the per-point sweep, the max and min templates carry no Channel or BW
            // placeholders, and the max power gets only usl 40.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_APT_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);
            dsNameTemplate.AddOtherDataSetItems(this._runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_MAX_PWR[[APT Tx Lin Swp Max Power]]", usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doAptSweepMin (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_APT_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);
            dsNameTemplate.AddOtherDataSetItems(this._runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Min power is bounded on both sides, with lsl -100 and usl 40.
                results.Add(dsNameTemplate.GetResultItem(ds, "_MIN_PWR[[APT Tx Lin Swp Min Power]]", lsl: -100, usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doAptSweep (DataSetCollection dsc)
        {
            string dscName = dsc.Name;
            List<ResultItem> results = new List<ResultItem>();

            // Adds Channel and BW (MHz) to the name, so each sweep point of every channel and
            // bandwidth gets its own result name.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_APT_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_CH[[Channel]]_BW[[BW (MHz)]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);
            dsNameTemplate.AddOtherDataSetItems(this._runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // For each data set, the power is checked against -100 to 40, while the delta
                // power result carries no limits.
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[AptPower]]", lsl: -100, usl: 40));
                results.Add(dsNameTemplate.GetResultItem(ds, "_DELTAPWR[[APT RGI Delta Power]]"));
            }

            return results;
        }

        /// <summary>
        /// Mirrors _doAptSweepMax with the FIXED prefix: one result per data set from Tx Lin Swp
        /// Max Power, with only usl 40.
        /// </summary>
        private List<ResultItem> _doFullBiasSweepMax (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_FIXED_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);
            dsNameTemplate.AddOtherDataSetItems(this._runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_MAX_PWR[[Tx Lin Swp Max Power]]", usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doFullBiasSweepMin (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_FIXED_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);
            dsNameTemplate.AddOtherDataSetItems(this._runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_MIN_PWR[[Tx Lin Swp Min Power]]", lsl: -100, usl: 40));
            }

            return results;
        }

        private List<ResultItem> _doFullBiasSweep (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            // Same layout as the APT sweep, but with the FIXED prefix and the Power (Full Bias)
            // and RGI Delta Power columns.
            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_FIXED_TX_LIN_B[[Band]]_SP[[Signal Path]]_DEV[[Tx Device]]_CH[[Channel]]_BW[[BW (MHz)]]_PA[[PA State]]_TXAGC[[TxAGC]]");
            dsNameTemplate.AddOtherDataSetItems(this._runInfoData2);
            dsNameTemplate.AddOtherDataSetItems(this._runPathInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(dsNameTemplate.GetResultItem(ds, "_PWR[[Power (Full Bias)]]", lsl: -100, usl: 40));
                results.Add(dsNameTemplate.GetResultItem(ds, "_DELTAPWR[[RGI Delta Power]]"));
            }

            return results;
        }

        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            // An empty Run Info collection throws, since every sweep name needs its Band.
            if (dsc.DataSet.Length == 0)
            {
                throw new ParseErrorException(this._test, "No DataSet in Tx Linearizer: Run Info");
            }

            // Only the first data set is read; any further data sets in the collection are
            // ignored.
            DataSet ds = dsc.DataSet[0];
            this._runInfoData2 = DsItem.CreateInputs(this._test, ds, new string[] {
                "Band"
            });

            return results;
        }

        private List<ResultItem> _doRunPathInfo(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            // Same guard as Run Info; the first data set is taken as the path description for
            // every sweep of this test.
            if (dsc.DataSet.Length == 0)
            {
                throw new ParseErrorException(this._test, "No DataSet in Path Info");
            }

            DataSet ds = dsc.DataSet[0];

            this._runPathInfoData2 = DsItem.CreateInputs(this._test, ds, new string[] {
                "Signal Path", "Tx Device", "Antenna Path"});

            return results;
        }
    }
}
