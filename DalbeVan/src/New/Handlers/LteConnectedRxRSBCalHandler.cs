/*
 * Turns the data set collections of an LTE connected RxRSB calibration test into named result
 * items. Run hands two collections to ParseDscs. The first data set of the parameters collection
 * is captured into _runRxRsbParam and yields no results. The measurements collection emits a pre-
 * and a post-calibration result per data set, and those names borrow items from the captured
 * parameters, so the parameters collection has to be handled first within the same instance.
 */
namespace DalbeVan.New.Handlers
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using DalbeVan.New.Handlers.Base;

    class LteConnectedRxRSBCalHandler : TestHandler, ITestHandler
    {
        /// <summary>
        /// Matches extended names such as LTE_B3_Connected_RxRSB or LTE_B41A_Connected_RxRSB, since
        /// \D* accepts letters after the band digits; the $ anchor rejects anything after RxRSB.
        /// </summary>
        private static Regex _pattern = new Regex(@"LTE_B\d+\D*_Connected_RxRSB$");

        private DsItemList _runRxRsbParam;

        public LteConnectedRxRSBCalHandler(Test test) : base(test)
        {
        }

        public bool IsMatch()
        {
            return _pattern.IsMatch(this._test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            var handlers = new Dictionary<string, DscHandler>() {
                {"PARAMETERS: FD RxRSB Calibration", this._doRunRxRsbParam},
                {"MEASUREMENTS: FD RxRSB Calibration", this._doRxRsbCal}
            };

            this.ParseDscs(handlers, out results);
        }

        private List<ResultItem> _doRxRsbCal (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            NameTemplate dsNameTemplate = new NameTemplate(this._test, dsc, "QSC_LTE_RXRSB_B[[Band]]_SP[[Signal Path]]_RFM[[RFM Device]]_DL[[DL Level]]_GS[[LNA Gain State]]_CH[[Channel]]_BW[[Bandwidth]]");
            // Adds the parameter items captured by _doRunRxRsbParam, so placeholders such as
            // [[Band]] and [[Signal Path]] can be filled from them; the template reads whatever
            // the field holds when this runs.
            dsNameTemplate.AddOtherDataSetItems(this._runRxRsbParam);

            foreach (var ds in dsc.DataSet)
            {
                // Each data set gives two results, from the preCalRSB and postCalRSB columns, both
                // with lsl -100 and no usl.
                results.Add(dsNameTemplate.GetResultItem(ds, "_PRERSB[[preCalRSB]]", lsl: -100));
                results.Add(dsNameTemplate.GetResultItem(ds, "_POSTRSB[[postCalRSB]]", lsl: -100));
            }

            return results;
        }

        private List<ResultItem> _doRunRxRsbParam (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            // An empty parameters collection throws, because every measurement name depends on the
            // items taken from its first data set.
            if (dsc.DataSet.Length == 0)
            {
                throw new ParseErrorException(this._test, "No DataSet in Tx Linearizer: Run Info");
            }

            DataSet ds = dsc.DataSet[0];
            this._runRxRsbParam = DsItem.CreateInputs(this._test, ds, new string[] {
                "Band", "Sub Band", "Signal Path", "RFM Device" , "DL Level", "LNA Gain State"});


            return results;
        }
    }
}
