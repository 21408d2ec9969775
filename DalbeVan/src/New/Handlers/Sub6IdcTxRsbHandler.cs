/*
 * Handles Sub6 IDC Tx RSB tests. The band-config collections and the Tx RSB cal-data collection
 * are routed to the shared base steps, always with rsbtype "TX". Band config must come first in
 * collection order so the cal-data step has its band items.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DalbeVan.New.Handlers.Base;

namespace DalbeVan.New.Handlers
{
    class Sub6IdcTxRsbHandler : Sub6IdcRsbHandler, ITestHandler
    {
        /// <summary>
        /// Anchored at both ends, so for example "Sub6_N77_1_IDC_TxRSB" matches but the same name
        /// with a suffix does not.
        /// </summary>
        private static Regex _pattern = new Regex(@"^Sub6_N\d+_\d+_IDC_TxRSB$");

        public Sub6IdcTxRsbHandler(Test test) : base(test)
        {
            // Calibration counts as required until a band-config collection reports
            // NO_CAL_REQUIRED.
            _calRequired = true;
        }

        public bool IsMatch()
        {
            return _pattern.IsMatch(_test.ExtendedName);
        }

        public void Run(out List<ResultItem> results)
        {
            // Both config names go to the same handler; only the cal-data collection produces
            // error-code results.
            var handlers = new Dictionary<string, DscHandler>()
            {
                { "IDC Band Config", _doIdcBandConfig },
                { "IDC Config", _doIdcBandConfig },
                { "Tx RSB Cal Data", _doTxRsbCalData },
            };
            ParseDscs(handlers, out results);
        }

        List<ResultItem> _doTxRsbCalData(DataSetCollection dsc)
        {
            return _doRsbCalData(dsc, "TX");
        }

        List<ResultItem> _doIdcBandConfig(DataSetCollection dsc)
        {
            return _doBandConfig(dsc, "TX");
        }
    }
}
