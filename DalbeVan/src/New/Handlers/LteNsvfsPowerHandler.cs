/*
 * Reports average Tx power for the LTE_Power test when its collection is flagged as NSVFS. The
 * LTE_MaxPower collection produces no items; its first DataSet supplies Band and Ch_BW, kept in
 * _txPwrInputs, which _doSimple adds to the template for the Tx Power collection, so LTE_MaxPower
 * has to be handled first.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsPowerHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        DsItemList _txPwrInputs;
        
        public LteNsvfsPowerHandler(Test test) : base(test)
        {
        }
        
        public bool IsMatch()
        {
            return (_test.MyTestCollection.IsNSVFS && (_test.Name == "LTE_Power"));
        }
        
        public void Run(out List<ResultItem> results)
        {
            var parseMap = new Dictionary<string, DscHandler> {
                { "LTE_MaxPower"            , _doTxPwr },
                { "Tx Power"                  , _doSimple },
            };

            ParseDscs(parseMap, out results);
        }

        List<ResultItem> _doTxPwr(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // Length cannot be negative, so this throws only for an empty collection.
            if (dsc.DataSet.Length <= 0) {
                throw new ParseErrorException(_test, "DataSetCollection " + dsc.Name + " does not contain any DataSets");
            }
            var ds = dsc.DataSet[0];
            _txPwrInputs = DsItem.CreateInputs(_test, ds, "Band", "Ch_BW");

            return results;
        }
        
        List<ResultItem> _doSimple(DataSetCollection dsc)
        {
            ResultItem resultItem = null;
            var results = new List<ResultItem>();
            var names = new NameTemplate(_test, dsc, "LTE_NSVFS_B[[Band]]_[[UL_Desc]]");
            names.AddOtherDataSetItems(_txPwrInputs);
            foreach (DataSet ds in dsc.DataSet) {
                // A ParseErrorException for one DataSet is written to the console and that DataSet
                // is skipped, so the other DataSets still produce their items.
                try {
                    resultItem = names.GetResultItem(ds, "_POWER[[AvgTxPwr]]");
                    if (resultItem != null) {
                        results.Add(resultItem);
                    }
                } catch (ParseErrorException e) {
                    Console.WriteLine(e.Message);
                }
            }

            return results;
        }
    }
}
