/*
 * Converts the collections of a WCDMA FBRx gain calibration test into named result items. Run
 * hands two name-to-handler pairs to the inherited ParseDscs. _doRunInfo returns nothing but
 * stores Band and Technology from the first Run Info data set in _runInfoData2. _doFBRxGainCal
 * adds that list to its name template, so Run Info must be handled first.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers
{
    internal class WcdmaEscV4FBRxCalHandler : Base.TestHandler, ITestHandler
    {
        public WcdmaEscV4FBRxCalHandler(Test test) : base(test)
        {
        }
        /// <summary>
        /// The pattern is unanchored, so "WCDMA_B1_FBRxGain_Cal_2" also matches.
        /// </summary>
        private static Regex _pattern = new Regex(@"WCDMA_B\d+_FBRxGain_Cal");
        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            var dscHandlers = new Dictionary<string, DscHandler> 
            {
                { "Run Info" , _doRunInfo },                
                { "MEASUREMENTS: FBRx Gain Cal" , _doFBRxGainCal },
            };

            ParseDscs(dscHandlers, out results);
        }

        private List<ResultItem> _doFBRxGainCal(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nt = new NameTemplate(_test, dsc, "ESC_WCDMA_B[[Band]]_CH[[Channel]]_FBRX_PA[[PA State]]_TXAGC[[TxAGC]]_GS[[FBRx Gain State]]");

            nt.AddOtherDataSetItems(_runInfoData2);

            foreach (var ds in dsc.DataSet)
            {
                // Two items are added per data set, power and FBRx gain, both without limits.
                results.Add(nt.GetResultItem(ds, "_PWR[[Power]]"));
                results.Add(nt.GetResultItem(ds, "_FBGAIN[[FBGain]]"));                
            }
            return results;
        }


        private List<ResultItem> _doRunInfo(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // An empty Run Info collection is a parse error; only its first data set is used.
            if (dsc.DataSet.Length == 0) throw new ParseErrorException(_test, "No DataSet in Tx Linearizer: Run Info");
            var ds = dsc.DataSet[0];
            _runInfoData2 = DsItem.CreateInputs(_test, ds, "Band", "Technology");
            return results;
        }
        DsItemList _runInfoData2;
    }
}
