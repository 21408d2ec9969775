/*
 * Produces Rx error and Rx AGC results for the LTE_RFCalVerification test of an RFVFS collection.
 * Unlike the NSVFS form, its base template also carries Ior and the Rx signal path. The Rx number
 * taken from the test name picks both the item keys and the suffix text.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteRfvfsRFCalVerificationHandler : Base.TestHandler, ITestHandler
    {
        public LteRfvfsRFCalVerificationHandler(Test test) : base(test) { }

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsRFVFS && _test.Name == "LTE_RFCalVerification";
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>
            {
                {"LTE_RFCalVerification", _doLteRFCalVer},
            };
            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doLteRFCalVer(DataSetCollection dsc)
        {
            string rxNum = GetRxNumberFromTestName();
            // An empty Rx number would leave the keys without their digit, so parsing stops here.
            if (rxNum == "")
            {
                throw new ParseErrorException(_test, "Unable to find Rx number from test.ExtendedName");
            }

            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, $"LTE_RFVFS_B[[Band]]" +
                $"_CH[[Channel]]" +
                $"_[[DL_Mod]]" +
                $"_RB[[UL_Start_RB]]" +
                $"_[[UL_Num_RB]]" +
                $"_IOR[[Ior]]" +
                $"_SIGPATH_Rx{rxNum}" +
                $"_[[SigPath Rx{rxNum}]]");

            foreach (DataSet ds in dsc.DataSet)
            {
                // With rxNum "0" this reads RxError0 and RxAGC0 under the suffixes _RX_ERROR1_Rx0
                // and _RxAGC1_Rx0. The 1 in each suffix is fixed text.
                results.Add(nameTemplate.GetResultItem(ds, $"_RX_ERROR1_Rx{rxNum}[[RxError{rxNum}]]"));
                results.Add(nameTemplate.GetResultItem(ds, $"_RxAGC1_Rx{rxNum}[[RxAGC{rxNum}]]"));
            }

            return results;
        }
    }
}
