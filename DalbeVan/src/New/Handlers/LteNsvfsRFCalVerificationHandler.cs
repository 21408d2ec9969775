/*
 * Produces Rx error and Rx AGC results for the LTE_RFCalVerification test of an NSVFS collection.
 * Run sends the single collection of that name to _doLteRFCalVer. That method puts the Rx number
 * taken from the test name into every result suffix and item key.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsRFCalVerificationHandler : Base.TestHandler, ITestHandler
    {
        public LteNsvfsRFCalVerificationHandler(Test test) : base(test){}

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsNSVFS && _test.Name == "LTE_RFCalVerification";
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>
            {
                {"LTE_RFCalVerification", _doLteRFCalVer}
            };
            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doLteRFCalVer(DataSetCollection dsc)
        {
            string rxNum = GetRxNumberFromTestName();
            // Without an Rx number the suffixes and item keys below would lack it, so parsing
            // stops here instead.
            if (rxNum == "")
            {
                throw new ParseErrorException(_test,
                    "Unable to find Rx number from test.ExtendedName");
            }

            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, $"LTE_NSVFS_B[[Band]]" +
                $"_CH[[Channel]]" +
                $"_[[DL_Mod]]" +
                $"_RB[[UL_Start_RB]]" +
                $"_[[UL_Num_RB]]" +
                $"_IOR[[Ior]]");

            foreach (DataSet ds in dsc.DataSet)
            {
                // With rxNum "1" the keys read are RxError1 and RxAGC1. Each data set yields two
                // results.
                results.Add(nameTemplate.GetResultItem(ds, $"_RX{rxNum}_ERROR[[RxError{rxNum}]]"));
                results.Add(nameTemplate.GetResultItem(ds, $"_Rx{rxNum}AGC[[RxAGC{rxNum}]]"));
            }

            return results;
        }
    }
}
