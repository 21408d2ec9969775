/*
 * Makes UTRA and E-UTRA ACLR results for the LTE_ACLR test of an RFVFS collection from its "UTRA
 * ACLR" collection. The handler map is built once in the constructor.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteRfvfsAclrHandler : Base.TestHandler, ITestHandler
    {
        public LteRfvfsAclrHandler(Test test) : base(test)
        {
            _dscHandlers = new Dictionary<string, DscHandler>
            {
                {"UTRA ACLR", _doAclr}
            };
        }

        private Dictionary<string, DscHandler> _dscHandlers;

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsRFVFS && _test.Name == "LTE_ACLR";
        }

        public void Run(out List<ResultItem> results)
        {
            ParseDscs(_dscHandlers, out results);
        }

        private List<ResultItem> _doAclr(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, $"LTE_RFVFS_B[[Band]]" +
                $"_CH[[Channel]]" +
                $"_[[UL_Mod]]" +
                $"_RB[[UL_Start_RB]]" +
                $"_[[UL_Num_RB]]" +
                $"_OFFSET[[Offset]]" +
                $"_SIGPATH_Tx_[[SigPath Tx]]");

            foreach (DataSet ds in dsc.DataSet)
            {
                // A ParseErrorException for UTRA ACLR leaves _doAclr and loses the whole
                // collection's results. One for E-UTRA ACLR is swallowed, so that data set keeps
                // only its UTRA result. Two data sets that both have E-UTRA give four results.
                results.Add(nameTemplate.GetResultItem(ds, $"_UTRA_ACLR[[UTRA ACLR]]", null, 400));
                try {
                    results.Add(nameTemplate.GetResultItem(ds, $"_E_UTRA_ACLR[[E-UTRA ACLR]]", null, 400));
                }
                catch (ParseErrorException) { }
            }

            return results;
        }
    }
}
