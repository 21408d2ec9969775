/*
 * Turns the IP2 calibration collections of an LTE unconnected IP2 test into OIP2 delta results.
 * Two info collections each read their first data set into a field and return no results: band
 * items go into _UnconIP2BandParam, and RF device and signal path go into _UnconIP2PathParam. The
 * path summary handler then adds both lists to its name template and makes one result per data
 * set. Both info collections therefore have to be handled before the summary.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    class LteUnconnectedIP2CalHandler : Base.TestHandler, ITestHandler
    {
        public LteUnconnectedIP2CalHandler(Test test) : base(test)
        { }

        /// <summary>
        /// The pattern is anchored only at the end. "LTE_B5_UnConnected_IP2" matches but
        /// "LTE_B5_UnConnected_IP2_X" does not. The match is case-sensitive, so the capital C in
        /// "UnConnected" is required.
        /// </summary>
        private static Regex _pattern = new Regex("LTE_B\\d+\\D*_UnConnected_IP2$");
        private DsItemList _UnconIP2BandParam;
        private DsItemList _UnconIP2PathParam;

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>()
            {
                { "IP2 Calibration: Band Info", _doRunIP2BandParam },
                { "IP2 Calibration: Path Info", _doRunIP2PathParam },
                {"IP2 Calibration: Path Summary", _doIP2Cal }
            };
            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doIP2Cal(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            NameTemplate nameTemplate = new NameTemplate(_test, dsc, $"QSC_LTE_IP2" +
                $"_B[[Band]]" +
                $"_SP[[SigPath]]" +
                $"_RFM[[RFMDev]]" +
                $"_CH[[Channel]]" +
                $"_BW[[Bandwidth]]");
            // Band items are added before path items. Either field is null if its info collection
            // was not handled first.
            nameTemplate.AddOtherDataSetItems(_UnconIP2BandParam);
            nameTemplate.AddOtherDataSetItems(_UnconIP2PathParam);
            foreach (DataSet ds in dsc.DataSet)
            {
                resultItems.Add(nameTemplate.GetResultItem(ds, $"_OIP2_DETAL[[OIP2 Delta dB10]]", null, 1000));
            }
            return resultItems;
        }

        private List<ResultItem> _doRunIP2BandParam(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            // Only the first data set is read, and an empty collection stops parsing with a
            // ParseErrorException.
            if (dsc.DataSet.Length == 0)
            {
                throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            }
            DataSet ds = dsc.DataSet[0];

            _UnconIP2BandParam = DsItem.CreateInputs(_test, ds, new[]
            { "Band", "Sub Band", "Channel" });
            return resultItems;
        }
        private List<ResultItem> _doRunIP2PathParam(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            if (dsc.DataSet.Length == 0)
            {
                throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            }
            DataSet ds = dsc.DataSet[0];

            // These two items pair with the [[RFMDev]] and [[SigPath]] tokens in the path summary
            // template.
            _UnconIP2PathParam = DsItem.CreateInputs(_test, ds, new[]
            { "RFMDev", "SigPath"});
            return resultItems;
        }
    }
}
