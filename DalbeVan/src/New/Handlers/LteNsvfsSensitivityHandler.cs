/*
 * Makes one BLER result per data set for LTE_Sensitivity tests in an NSVFS collection, reading
 * from the collection named "BLER".
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsSensitivityHandler : Base.TestHandler, ITestHandler
    {
        public LteNsvfsSensitivityHandler(Test test) : base(test)
        {
            // The handler map is built once per instance in the constructor and is reused by every
            // Run call.
            _dscHandlers = new Dictionary<string, DscHandler>
            {
                {"BLER", _doBerTest}
            };
        }

        private Dictionary<string, DscHandler> _dscHandlers;

        public bool IsMatch()
        {
            // StartsWith is used, so ExtendedName still matches when any suffix follows
            // "LTE_Sensitivity".
            return _test.MyTestCollection.IsNSVFS && _test.ExtendedName.StartsWith("LTE_Sensitivity");
        }

        public void Run(out List<ResultItem> results)
        {
            ParseDscs(_dscHandlers, out results);
        }
        
        private List<ResultItem> _doBerTest(DataSetCollection dsc)
        {
            ResultItem res = null;
            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, $"LTE_NSVFS_B[[Band]]" +
                $"_CH[[Channel]]" +
                $"_[[DL_Mod]]" +
                $"_RB[[UL_Start_RB]]" +
                $"_[[UL_Num_RB]]");
            foreach (DataSet ds in dsc.DataSet)
            {
                res = nameTemplate.GetResultItem(ds, $"_BLER[[BLER]]");
                // Null results are skipped, so fewer results than data sets may be returned.
                if (res != null)
                    results.Add(res);
            }
            return results;
        }
    }
}
