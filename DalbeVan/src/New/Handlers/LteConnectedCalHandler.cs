/*
 * Parses two pairs of collections, FBRx gain and Multi-Rx calibration, for tests whose
 * ExtendedName ends in text like LTE_B25_Connected. Each PARAMETERS handler reads its first
 * DataSet into a field and returns no items, and the matching measurement handler adds that field
 * to its NameTemplate, so parameters must be handled before their measurements. FBRx measurements
 * give three items per DataSet and Multi-Rx results give one.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    class LteConnectedCalHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        /// <summary>
        /// \D* allows non-digit text after the band, so LTE_B25_Connected and LTE_B25A_Connected
        /// both match, while LTE_B25_Connected_2 fails the $ anchor.
        /// </summary>
        static Regex _pattern = new Regex(@"LTE_B\d+\D*_Connected$");

        /// <summary>
        /// Set by the PARAMETERS handlers and read by the measurement handlers; null until the
        /// parameters collection has been handled.
        /// </summary>
        DsItemList _fbrxGainParams;
        DsItemList _rxGainCalParams;

        public LteConnectedCalHandler(Test test) : base(test)
		{
		}

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // The Multi-Rx result key is written with \d+ in place of the band and sub-band
            // numbers, while Tech stays fixed at 10.
            var parseMap = new Dictionary<string, DscHandler> {
                { "PARAMETERS: FBRx Gain"      , _doFbrxGainParams },
                { "MEASUREMENTS: FBRx Gain"    , _doFbrxGainMeas },

                { "PARAMETERS: Multi-Rx Calibration"  , _doRxGainCalParams },
                { @"Multi-Rx Result Tech: 10, Band: \d+, Sub-Band: \d+", _doRxGainCalResults },
            };

            ParseDscs(parseMap, out results);
        }

        List<ResultItem> _doRxGainCalResults(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, "QSC_LTE_B[[Band]]_SP[[Signal Path]]_DEV[[Device ID]]_NVC[[NV Container]]_CH[[Channel]]_LNA[[LNA State]]_DLP[[DL Power]]");
            names.AddOtherDataSetItems(_rxGainCalParams);

            foreach (DataSet ds in dsc.DataSet)
            {
                // QSC_LTE_B25_SPlgu_DEV1_NVC27650_CH20400_LNA3_DLP0_RX_AGC_OFFSET 5.0
                // QSC_LTE_B25_SPlgu_DEV1_NVC27650_CH20400_LNA4_DLP0_RX_AGC_OFFSET 10.0
                // QSC_LTE_B25_SPlgu_DEV1_NVC27650_CH20400_LNA5_DLP0_RX_AGC_OFFSET 15.0

                results.Add(names.GetResultItem(ds, "_RX_AGC_OFFSET[[AGC Offset]]"));
            }

            return results;
        }

        // LNA transition band crossing values not needed
        List<ResultItem> _doRxGainCalParams(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // An empty parameters collection is a parse error, since the result names need its
            // Band.
            if (dsc.DataSet.Length < 1) {
                throw new ParseErrorException(_test, "0 DataSets for collection " + dsc.Name);
            }

            var ds = dsc.DataSet[0];

            _rxGainCalParams = DsItem.CreateInputs(_test, ds, "Band");

            return results;
        }

        List<ResultItem> _doFbrxGainMeas(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // FBRx Gain Cal - PARAMETERS: FBRx Gain dsc

            var names = new NameTemplate(_test, dsc,
                "QSC_LTE_FBRX_B[[Band]]_SP[[Signal Path]]_RFM[[RFM Device]]_NVC[[NV Container ID]]_CH[[Channel]]_GS[[FBRx Gain State]]_PA[[PA State]]_RGI[[RGI]]");
            // Band, Signal Path, RFM Device and NV Container ID in this template are the four
            // inputs captured by _doFbrxGainParams.
            names.AddOtherDataSetItems(_fbrxGainParams);

            foreach (DataSet ds in dsc.DataSet)
            {
                results.Add(names.GetResultItem(ds, "_PATH_GAIN[[FBRx Path Gain]]"));
                results.Add(names.GetResultItem(ds, "_MEAS_PWR[[MeasuredTxPwr]]"));
                results.Add(names.GetResultItem(ds, "_LSE[[LSE]]"));
            }

            return results;
        }

        List<ResultItem> _doFbrxGainParams(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            if (dsc.DataSet.Length < 1) {
                throw new ParseErrorException(_test, "0 DataSets for collection "+dsc.Name);
            }

            var ds = dsc.DataSet[0];
            _fbrxGainParams = DsItem.CreateInputs(_test, ds, "Band", "Signal Path", "RFM Device", "NV Container ID");

            return results;
        }
    }

}
