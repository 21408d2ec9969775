/*
 * Reports the maximum occupied bandwidth, one item per DataSet, for the LTE_OccupiedBandwidth test
 * when its collection is flagged as NSVFS. The handler map is built once in the constructor;
 * _doOBW names items from Band, Channel, uplink modulation, RB settings and the target power
 * Tx_Pwr.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsOBWHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        Dictionary<string, DscHandler> _dscHandlers;
        
        public LteNsvfsOBWHandler(Test test) : base(test)
        {
            _dscHandlers = new Dictionary<string, DscHandler> {
                { "OBW"    , _doOBW },
            };
        }
        
        public bool IsMatch()
        {
            return (_test.MyTestCollection.IsNSVFS && (_test.Name == "LTE_OccupiedBandwidth"));
        }
        
        public void Run(out List<ResultItem> results)
        {
            ParseDscs(_dscHandlers, out results);
        }
        
        List<ResultItem> _doOBW(DataSetCollection dsc)
        {
            ResultItem resultItem = null;
            var results = new List<ResultItem>();
            var names = new NameTemplate(_test, dsc, "LTE_NSVFS_B[[Band]]_CH[[Channel]]_[[UL_Mod]]_RB[[UL_Start_RB]]_[[UL_Num_RB]]_TARGET_PWR[[Tx_Pwr]]");
            foreach (DataSet ds in dsc.DataSet) {
                resultItem = names.GetResultItem(ds, "_OBW[[MaxOccupiedBW]]", -10.0);
                // Null items from GetResultItem are skipped, so a DataSet can contribute nothing.
                if (resultItem != null) {
                    results.Add(resultItem);
                }
            }

            return results;
        }
    }
}
