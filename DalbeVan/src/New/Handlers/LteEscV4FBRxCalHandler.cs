/*
 * Parses FBRx gain calibration for tests whose ExtendedName contains text like
 * LTE_B13_FBRxGain_Cal. _doRunInfo keeps Band and Technology from the first Run Info DataSet in
 * _runInfoData2, and _doFBRxGainCal adds that list to its name template, so Run Info must be
 * handled before the measurement collection. Each measurement DataSet yields a power item and an
 * FBRx gain item.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    class LteEscV4FBRxCalHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        static Regex _pattern = new Regex(@"LTE_B\d+\D*_FBRxGain_Cal");

        DsItemList _runInfoData2;

        public LteEscV4FBRxCalHandler(Test test) : base(test)
		{
		}

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            var parseMap = new Dictionary<string, DscHandler> {
                 // DataSetCollections
                { "Run Info"                                , _doRunInfo },
                { "MEASUREMENTS: FBRx Gain Cal"             , _doFBRxGainCal },
            };

            ParseDscs(parseMap, out results);
        }

        List<ResultItem> _doFBRxGainCal(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            var names = new NameTemplate(_test, dsc, 
                "ESC_LTE_B[[Band]]_CH[[Channel]]_FBRX_PA[[PA State]]_TXAGC[[TxAGC]]_GS[[FBRx Gain State]]");
            names.AddOtherDataSetItems(_runInfoData2);

            // Both items share the base name and differ only in the _PWR or _FBGAIN suffix.
            foreach (DataSet ds in dsc.DataSet) {
                results.Add(names.GetResultItem(ds, "_PWR[[Power]]"));
                results.Add(names.GetResultItem(ds, "_FBGAIN[[FBGain]]"));
            }

            return results;
        }

        List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // Only the first DataSet is read; with none, ParseErrorException is thrown before
            // _runInfoData2 is set.
            if (dsc.DataSet.Length == 0) {
                throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            }
            var ds = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, ds, "Band","Technology");

            return results;
        }

    }

}
