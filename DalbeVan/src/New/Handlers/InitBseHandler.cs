/*
 * Reports the tester's software versions as pass items for the NR5G_InitBSE test. The handler for
 * the collection named Unnamed DataSetCollection never reads that collection; it walks
 * Tester.SWConfigInfo.Versions.DI of the test's collection and turns each entry into one item.
 */
using System;
using System.Collections.Generic;


namespace DalbeVan.New.Handlers
{
    public class InitBseHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        public InitBseHandler(Test test) : base(test) { }

        public bool IsMatch()
        {
            return _test.ExtendedName == "NR5G_InitBSE";
        }

        public void Run(out List<ResultItem> results)
        {
            var map = new Dictionary<string, DscHandler> {
                { "Unnamed DataSetCollection", _doUnamedDsc },
            };

            ParseDscs(map, out results);
        }

        List<ResultItem> _doUnamedDsc(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();

            // A missing tester, config or version list yields an empty list rather than an error.
            if (_test.MyTestCollection.Tester != null) {
                var tester = _test.MyTestCollection.Tester;
                if (tester.SWConfigInfo != null) {
                    var swConfigInfo = tester.SWConfigInfo;
                    if (swConfigInfo.Versions != null && swConfigInfo.Versions.DI != null) {
                        foreach (DI versionInfoItem in swConfigInfo.Versions.DI) {
                            string name = versionInfoItem.N;
                            // Commas in the version become dots: N Core with V 2,1,0 gives the
                            // item name Core_V2.1.0.
                            string version = versionInfoItem.V.Replace(',', '.');
                            string itemName = name + "_V" + version;
                            ResultItem item = new ResultItem(_test.Name, itemName, 0, 0, 0, "PASS", "", null, false);
                            results.Add(item);
                        }
                    }
                }
            }

            return results;
        }
    }
}
