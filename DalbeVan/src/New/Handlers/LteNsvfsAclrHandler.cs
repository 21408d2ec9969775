/*
 * Reports UTRA and E-UTRA ACLR items for the LTE_ACLR test, but only when its collection is
 * flagged as NSVFS. The one-entry handler map is built in the constructor and reused by each Run.
 * _doAclr names each item from Band, Channel, UL_Mod, UL_Start_RB, UL_Num_RB and Offset.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsAclrHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        Dictionary<string, DscHandler> _dscHandlers;

        public LteNsvfsAclrHandler(Test test) : base(test)
        {
            _dscHandlers = new Dictionary<string, DscHandler> {
                { "UTRA ACLR"    , _doAclr },
            };
        }

        public bool IsMatch()
        {
            return (_test.MyTestCollection.IsNSVFS && (_test.Name == "LTE_ACLR"));
        }

        public void Run(out List<ResultItem> results)
        {
            ParseDscs(_dscHandlers, out results);
        }

        List<ResultItem> _doAclr(DataSetCollection dsc)
        {
            ResultItem resultItem = null;
            var results = new List<ResultItem>();
            var names = new NameTemplate(_test, dsc, "LTE_NSVFS_B[[Band]]_CH[[Channel]]_[[UL_Mod]]_RB[[UL_Start_RB]]_[[UL_Num_RB]]_OFFSET[[Offset]]");
            foreach (DataSet ds in dsc.DataSet) {
                resultItem = names.GetResultItem(ds, "_UTRA_ACLR[[UTRA ACLR]]", null, 400);
                if (resultItem != null) {
                    results.Add(resultItem);
                }
                // E-UTRA ACLR is optional: a ParseErrorException for it is dropped and the DataSet
                // keeps its UTRA item, whereas the UTRA lookup above has no such guard.
                try {
                    resultItem = names.GetResultItem(ds, "_E_UTRA_ACLR[[E-UTRA ACLR]]", null, 400);
                    if (resultItem != null) {
                        results.Add(resultItem);
                    }
                } catch (ParseErrorException) {
                }
            }

            return results;
        }
    }
}
