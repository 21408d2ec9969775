/*
 * Makes one average transmit power result per data set for the LTE_MaxPower test of an RFVFS
 * collection. Run maps the "LTE_MaxPower" collection to _doLteMaxPower and hands the map to
 * ParseDscs.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteRfvfsMaxPowerHandler : Base.TestHandler, ITestHandler
    {
        public LteRfvfsMaxPowerHandler(Test test) : base(test) { }

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsRFVFS && _test.Name == "LTE_MaxPower";
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>
            {
                {"LTE_MaxPower", _doLteMaxPower},
            };
            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doLteMaxPower(DataSetCollection dsc)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            NameTemplate nameTemplate = new NameTemplate(_test, dsc, $"LTE_RFVFS_B[[Band]]_CH[[Channel]]_[[UL_Mod]]_RB[[UL_Start_RB]]_[[UL_Num_RB]]_SIGPATH_Tx_[[SigPath Tx]]");
            // Each data set adds one AvgTxPwr result, so the count of results follows
            // dsc.DataSet.Length.
            foreach (DataSet ds in dsc.DataSet)
            {
                resultItems.Add(nameTemplate.GetResultItem(ds, $"_AVG_TX_PWR[[AvgTxPwr]]"));
            }
            return resultItems;
        }
    }
}
