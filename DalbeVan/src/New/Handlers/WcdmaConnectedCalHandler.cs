/*
 * Turns the data-set collections of a WCDMA connected calibration test into named result items.
 * Run maps collection names to handler methods and hands the map to the inherited ParseDscs, which
 * fills the result list. The two PARAMETERS handlers return no results. Each one stores chosen
 * inputs from its collection's first data set in a field, and the matching measurement handler
 * later attaches that field to its name template. So each parameters collection must be handled
 * before its measurement collection.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    internal class WcdmaConnectedCalHandler : Base.TestHandler, ITestHandler
    {
        public WcdmaConnectedCalHandler(Test test) : base(test)
        {
        }
        /// <summary>
        /// The match is case-sensitive and anchored only at the end. "X_WCDMA_B1_Connected"
        /// matches, while "WCDMA_B1_UnConnected" and "WCDMA_B1_Connected_2" do not.
        /// </summary>
        private static Regex _pattern = new Regex(@"WCDMA_B\d+_Connected$");
        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // The last key carries \d+ as a regex token, so it is written to cover any band and
            // sub-band number in the collection name.
            var dscHandlers = new Dictionary<string, DscHandler>
            {
                { "PARAMETERS: FBRx Gain" , _doFbrxGainParams},
                { "MEASUREMENTS: FBRx Gain" , _doFbrxGainMeas },
                { "PARAMETERS: Multi-Rx Calibration" , _doRxGainCalParams }, 
                { "Multi-Rx Result Tech: 1, Band: \\d+, Sub-Band: \\d+" , _doRxGainCalResults }, 
            };

            ParseDscs(dscHandlers, out results);
        }

        private List<ResultItem> _doRxGainCalResults(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_B[[Band]]_SP[[Signal Path]]_DEV[[Device ID]]_NVC[[NV Container]]_CH[[Channel]]_LNA[[LNA State]]_DLP[[DL Power]]");
            // Only _doRxGainCalParams sets _rxGainCalParams; until that collection has been
            // handled, the field still holds its default null.
            nt.AddOtherDataSetItems(_rxGainCalParams);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_RX_AGC_OFFSET[[AGC Offset]]", null, null, null, null));
            }
            return results;
        }

        private List<ResultItem> _doRxGainCalParams(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // Only the first data set is read. An empty collection is reported as a parse error,
            // so the field is never left unset silently.
            if (dsc.DataSet.Length < 1) throw new ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            var ds = dsc.DataSet[0];
            _rxGainCalParams = DsItem.CreateInputs(_test, ds, "Band");
            return results;
        }

        DsItemList _fbrxGainParams;
        DsItemList _rxGainCalParams;

        private List<ResultItem> _doFbrxGainMeas(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "QSC_WCDMA_FBRX_B[[Band]]_SP[[Signal Path]]_RFM[[RFM Device]]_NVC[[NV Container ID]]_CH[[Channel]]_GS[[FBRx Gain State]]_PA[[PA State]]_RGI[[RGI]]");

            nt.AddOtherDataSetItems(_fbrxGainParams);

            foreach (var ds in dsc.DataSet)
            {
                results.Add(nt.GetResultItem(ds, "_PATH_GAIN[[FBRx Path Gain]]", null, null, null, null));
                // Three items are added per data set, so a collection with 4 data sets yields 12
                // results.
                results.Add(nt.GetResultItem(ds, "_MEAS_PWR[[MeasuredTxPwr]]", null, null, null, null));
                results.Add(nt.GetResultItem(ds, "_LSE[[LSE]]", null, null, null, null));
            }
            return results;
        }

        private List<ResultItem> _doFbrxGainParams(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            if (dsc.DataSet.Length < 1) throw new ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            var ds = dsc.DataSet[0];
            // These four inputs are the ones _doFbrxGainMeas attaches to its name template.
            _fbrxGainParams = DsItem.CreateInputs(_test, ds, "Band", "Signal Path", "RFM Device", "NV Container ID");

            return results;
        }
    }
}
