/*
 * Holds the test being parsed and routes each of its data set collections to a handler. For every
 * collection, any QSPR exceptions in its data sets are reported first. Then the first handler
 * whose regex key matches the collection name adds its own results. _getMimo and
 * GetRxNumberFromTestName pull suffixes out of the test name for subclasses.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DalbeVan.New.Handlers.Base
{
    public class TestHandler
    {
        protected delegate List<ResultItem> DscHandler(DataSetCollection dsc);
        protected TestHandler(Test test)
        {
            _test = test;
        }
        protected Test _test;

        protected void ParseDscs(Dictionary<string, DscHandler> handlers, out List<ResultItem> results)
        {
            results = new List<ResultItem>();
            // A null collection array is treated as empty, so results stays an empty list.
            foreach (var dsc in _test.DataSetCollection ?? new DataSetCollection[] { })
            {
                results.AddRange(CheckQsprException(dsc));
                // Keys are regex patterns matched anywhere in the collection name. Only the first
                // matching key in enumeration order handles it; a collection matching no key
                // contributes only exception results.
                foreach (var key in handlers.Keys)
                {
                    var r = new Regex(key);
                    if (r.IsMatch(dsc.Name))
                    {
                        results.AddRange(handlers[key](dsc));
                        break;
                    }
                }
            }
        }

        private List<ResultItem> CheckQsprException(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            foreach (var ds in dsc.DataSet ?? new DataSet[] { })
            {
                // Only the first exception of each data set is reported, as a FAIL item named like
                // QSPR_<exception>_IN_<collection>.
                if (ds.Exceptions == null || ds.Exceptions.Exception == null)
                {
                    continue;
                }
                string name = $@"QSPR_{ds.Exceptions.Exception[0].Name}_IN_{dsc.Name}";


                var result = new ResultItem(_test.UniqueName, name, "0", "0", "1", "FAIL", ds.Exceptions.Exception[0].Description, false);
                results.Add(result);
            }
            return results;
        }

        protected string _getMimo()
        {
            // The last underscore-separated part counts only if it starts with MIMO: "X_Y_MIMO2"
            // gives "MIMO2", "X_Y" gives "".
            string[] a = _test.ExtendedName.Split('_');
            int last_index = a.Length - 1;
            if (a[last_index].StartsWith("MIMO"))
            {
                return a[last_index];
            }
            return "";
        }

        /// <summary>
        /// Exactly one digit must sit between _Rx and the end of the name.
        /// </summary>
        static Regex _rxPattern = new Regex(@"_Rx(\d)$");

        /// <summary>
        /// Usually right at the end of the test name
        /// </summary>
        /// <returns></returns>
        protected string GetRxNumberFromTestName()
        {
            // ExtendedName is used when set, otherwise Name. "Tx_Rx3" gives "3", while "Tx_Rx12"
            // gives "" because only one digit may follow _Rx.
            var m = _rxPattern.Match(_test.ExtendedName ?? _test.Name);
            if (m.Success)
            {
                return m.Groups[1].ToString();
            }
            return "";
        }
    }
}
