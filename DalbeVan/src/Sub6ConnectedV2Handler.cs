/*
 * Converts the FBRx gain and Rx gain calibration collections of an NR5G Sub6 connected V2 test
 * into named result items. Run maps four collection titles to handlers. Each PARAMETERS handler
 * stores items from its first data set in a field and returns no results. The matching
 * MEASUREMENTS handler attaches that field to its NameTemplate, so parameters must be parsed
 * before their measurements for those items to appear.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan
{
    class Sub6ConnectedV2Handler : New.Handlers.Base.TestHandler, New.Handlers.ITestHandler
    {
        /// <summary>
        /// The inline (?i) makes the whole match case-insensitive, so SUB6_N78_x_connected_v2
        /// matches, and the .* parts allow text before _Connected_V2 and after it.
        /// </summary>
        static Regex _pattern = new Regex(@"^(?i)Sub6_n\d+.*_Connected_V2.*$");

        public Sub6ConnectedV2Handler(Test test) : base(test)
        {

        }

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        /// <summary>
        /// Written by _doFbrxGainParams and read by _doFbrxGainMeas; null until the former runs.
        /// </summary>
        New.DsItemList _fbrxGainParams = null;
        /// <summary>
        /// Written by _doRxGainCalParams and read by _doRxGainCalResults; null until the former
        /// runs.
        /// </summary>
        New.DsItemList _rxGainCalParams = null;

        public new void Run(out List<ResultItem> results)
        {
            var map = new Dictionary<string, DscHandler>()
            {
                {"PARAMETERS: FBRx Gain", _doFbrxGainParams },
                {"MEASUREMENTS: FBRx Gain", _doFbrxGainMeas },
                {"PARAMETERS: Rx Gain Calibration Parameters", _doRxGainCalParams },
                {"MEASUREMENTS: Rx Gain Calibration Results", _doRxGainCalResults },
            };
            ParseDscs(map, out results);
        }

        List<ResultItem> _doRxGainCalResults(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            // "RFM Device " keeps its trailing space both here and in the list built by
            // _doRxGainCalParams, so the two must change together.
            var nt = new New.NameTemplate(_test, dsc, "QSC_NR5G_SUB6_RXGAIN_N[[Band]]_[[Sub Band]]_SP[[Signal Path]]_RFM_DEV[[RFM Device ]]_F[[Frequency]]_LNA[[LNA State]]");
            nt.AddOtherDataSetItems(_rxGainCalParams);

            foreach (var ds in dsc.DataSet)
            {
                r.Add(nt.GetResultItem(ds, "_AGC_OFFSET[[AGC Offset]]"));
            }
            return r;
        }

        List<ResultItem> _doRxGainCalParams(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            if (dsc.DataSet.Length < 1)
            {
                throw new New.ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            }
            DataSet ds;
            ds = dsc.DataSet[0];

            _rxGainCalParams = New.DsItem.CreateInputs(_test, ds, new string[] { "Band", "Sub Band", "Signal Path", "RFM Device " });
            return r;
        }

        List<ResultItem> _doFbrxGainMeas(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            var nt = new New.NameTemplate(_test, dsc, "QSC_NR5G_SUB6_FBRX_N[[Band]]_[[Sub Band]]_MOD[[FBRx Mode]]_F[[Frequency]]_GS[[FBRx Gain State]]");
            nt.AddOtherDataSetItems(_fbrxGainParams);

            foreach (var ds in dsc.DataSet)
            {
                // Emits three items per data set, all sharing the FBRx name prefix and passing no
                // numeric arguments.
                r.Add(nt.GetResultItem(ds, "_PATH_GAIN[[FBRx Path Gain]]"));
                r.Add(nt.GetResultItem(ds, "_MEAS_PWR[[MeasuredTxPwr]]"));
                r.Add(nt.GetResultItem(ds, "_LSE[[LSE]]"));
            }
            return r;
        }

        List<ResultItem> _doFbrxGainParams(DataSetCollection dsc)
        {
            var r = new List<ResultItem>();
            if (dsc.DataSet.Length < 1)
            {
                throw new New.ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            }
            DataSet ds;
            ds = dsc.DataSet[0];

            // Only the first data set is read; an empty collection throws above instead.
            _fbrxGainParams = New.DsItem.CreateInputs(_test, ds, new string[] { "Band", "Sub Band" });
            return r;
        }
    }
}
