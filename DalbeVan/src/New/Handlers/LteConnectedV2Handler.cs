/*
 * Turns the parameter and measurement collections of an LTE connected V2 test into result items
 * for FBRx gain and Rx gain calibration. Run maps four collection names to handlers and passes
 * that map to ParseDscs. Each parameters handler reads only the first data set of its collection
 * into a field and returns no results. The matching measurements handler then adds those saved
 * items to its NameTemplate. The parameters collection therefore has to be handled before its
 * measurements.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    class LteConnectedV2Handler : Base.TestHandler, ITestHandler
    {
        public LteConnectedV2Handler(Test test) : base(test)
        { }

        /// <summary>
        /// The pattern is not anchored at the start, so it can match anywhere in ExtendedName, and
        /// anything may follow "V2". For example, "LTE_B41A_Connected_V2" matches, with \D* taking
        /// the "A".
        /// </summary>
        private static Regex _pattern = new Regex("LTE_B\\d+\\D*_Connected_V2.*$");
        private DsItemList _fbrxGainParams;
        private DsItemList _rxGainCalParams;

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>()
            {
                {"PARAMETERS: FBRx Gain", _doFbrxGainParams },
                {"MEASUREMENTS: FBRx Gain", _doFbrxGainMeas },
                {"PARAMETERS: Rx Gain Calibration Parameters", _doRxGainCalParams },
                {"MEASUREMENTS: Rx Gain Calibration Results", _doRxGainCalResults }
            };

            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doRxGainCalResults(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            NameTemplate nameTemplate = new NameTemplate(_test, dsc, $"QSC_LTE_RXGAIN" +
                $"_B[[Band]]" +
                $"_SP[[Signal Path]]" +
                $"_RFM_DEV[[RFM Device ]]" +
                $"_F[[Frequency]]" +
                $"_LNA[[LNA State]]");
            // _rxGainCalParams is still null here unless _doRxGainCalParams has already run for
            // this handler.
            nameTemplate.AddOtherDataSetItems(_rxGainCalParams);

            foreach (DataSet ds in dsc.DataSet)
            {
                // Each data set adds one result, so five data sets give five results.
                resultItems.Add(nameTemplate.GetResultItem(ds, $"_AGC_OFFSET[[AGC Offset]]"));
            }

            return resultItems;
        }

        private List<ResultItem> _doRxGainCalParams(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            // Only the first data set is read and any later ones are ignored. An empty collection
            // stops parsing with a ParseErrorException.
            if (dsc.DataSet.Length < 1)
            {
                throw new ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            }
            DataSet ds = dsc.DataSet[0];

            // The "RFM Device " key keeps its trailing space, which matches the [[RFM Device ]]
            // token in _doRxGainCalResults. The FBRx list uses "RFM Device" without the space.
            _rxGainCalParams = DsItem.CreateInputs(_test, ds, new[]
            { "Band", "Signal Path", "RFM Device "});
            return resultItems;
        }

        private List<ResultItem> _doFbrxGainMeas(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            NameTemplate nameTemplate = new NameTemplate(_test, dsc, $"QSC_LTE_FBRX" +
                $"_B[[Band]]" +
                $"_SP[[Signal Path]]" +
                $"_MOD[[FBRx Mode]]" +
                $"_F[[Frequency]]" +
                $"_GS[[FBRx Gain State]]");
            nameTemplate.AddOtherDataSetItems(_fbrxGainParams);

            // Each data set adds three results, in the order path gain, measured power, LSE. Four
            // data sets give twelve.
            foreach (DataSet ds in dsc.DataSet)
            {
                resultItems.Add(nameTemplate.GetResultItem(ds, $"_PATH_GAIN[[FBRx Path Gain]]"));
                resultItems.Add(nameTemplate.GetResultItem(ds, $"_MEAS_PWR[[MeasuredTxPwr]]"));
                resultItems.Add(nameTemplate.GetResultItem(ds, $"_LSE[[LSE]]"));
            }

            return resultItems;
        }

        private List<ResultItem> _doFbrxGainParams(DataSetCollection dsc)
        {
            var resultItems = new List<ResultItem>();
            if (dsc.DataSet.Length < 1)
            {
                throw new ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            }

            DataSet ds = dsc.DataSet[0];

            // These items are read back by _doFbrxGainMeas through AddOtherDataSetItems.
            _fbrxGainParams = DsItem.CreateInputs(_test, ds, new[]
            { "Band", "Signal Path", "RFM Device" });

            return resultItems;
        }
    }
}
