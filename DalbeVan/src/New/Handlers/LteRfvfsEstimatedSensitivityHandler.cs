/*
 * Produces Rx level, C/N, C/N delta and sensitivity results for RFVFS tests whose ExtendedName
 * starts with LTE_EstimatedSensitivity. The Rx number from the test name goes into the signal path
 * part of the base template and into every result suffix.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteRfvfsEstimatedSensitivityHandler : Base.TestHandler, ITestHandler
    {
        public LteRfvfsEstimatedSensitivityHandler(Test test) : base(test)
        {
            _dscHandlers = new Dictionary<string, DscHandler>
            {
                {"LTE_EstimatedSensitivity", _doLteEstSens }
            };
        }

        private Dictionary<string, DscHandler> _dscHandlers;

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsRFVFS && _test.ExtendedName.StartsWith("LTE_EstimatedSensitivity");
        }

        public void Run(out List<ResultItem> results)
        {
            ParseDscs(_dscHandlers, out results);
        }

        private List<ResultItem> _doLteEstSens(DataSetCollection dsc)
        {
            // With rxNum "2", the template reads the item "SigPath Rx2", and every suffix ends its
            // name part in Rx2.
            string rxNum = GetRxNumberFromTestName();
            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, $"LTE_RFVFS_B[[Band]]" +
                $"_CH[[Channel]]" +
                $"_[[DL_Mod]]" +
                $"_RB[[UL_Start_RB]]" +
                $"_[[UL_Num_RB]]" +
                $"_SIGPATH_RX{rxNum}" +
                $"_[[SigPath Rx{rxNum}]]");
            // Each data set adds four results, so three data sets give twelve. The CtoN call reads
            // a key with a trailing space, "CtoN ".
            foreach (DataSet ds in dsc.DataSet)
            {
                results.Add(nameTemplate.GetResultItem(ds, $"_RX_LEVEL_Rx{rxNum}[[Rx Level]]"));
                results.Add(nameTemplate.GetResultItem(ds, $"_CTON_Rx{rxNum}[[CtoN ]]", null, 100));
                results.Add(nameTemplate.GetResultItem(ds, $"_CTON_DELTA_Rx{rxNum}[[CtoN_MaxtoMin_Delta]]", 0));
                results.Add(nameTemplate.GetResultItem(ds, $"_SENSITIVITY_Rx{rxNum}[[Sensitivity]]", -200));
            }
            return results;
        }
    }
}
