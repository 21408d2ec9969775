/*
 * Provides the shared logic for Sub6 IDC RSB calibration handlers, in two steps. The band-config
 * step reads Band and SUB-BAND from the first data set and uses CALStatus to decide whether
 * calibration is required. The cal-data step then turns each data set into one error-code result,
 * named with those band items. Order matters: _doBandConfig must run before _doRsbCalData, because
 * cal data is only reported while _calRequired is set and it throws if _bandConfigItems is still
 * null. When no cal is required, a single status result is reported instead.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers.Base
{
    public class Sub6IdcRsbHandler : TestHandler
    {
        /// <summary>
        /// Band and SUB-BAND inputs from the band-config collection's first data set; every
        /// cal-data result name is extended with them.
        /// </summary>
        protected DsItemList _bandConfigItems;
        protected bool _calRequired;

        protected Sub6IdcRsbHandler(Test test) : base(test)
        {

        }
        protected List<ResultItem> _doRsbCalData(DataSetCollection dsc, string rsbtype)
        {
            var results = new List<ResultItem>();

            if (_calRequired)
            {
                // A "TX" rsbtype ends the name with the LUT index; any other value, such as "RX",
                // ends it with the LNA state.
                string test = string.Equals(rsbtype, "TX") ? "LUT[[LUT]]" : "LNA_STATE[[LNA_State]]";
                var name = new NameTemplate(_test, dsc, $@"QSC_SUB6_{rsbtype}RSB_N[[Band]]_[[SUB-BAND]]_BW[[Bandwidth]]_F[[Frequency]]_{test}");
                if(_bandConfigItems == null)
                {
                    throw new ParseErrorException(_test, "_bandConfigItems == null - missing DataSetCollection?");
                }
                name.AddOtherDataSetItems(_bandConfigItems);
                foreach (var ds in dsc.DataSet)
                {
                    // Each data set becomes one result, named by its Error_Code and carrying its
                    // Error_Description text as the message.
                    var desc = DsItem.CreateOutput(_test, ds, "Error_Description");
                    var item = name.GetResultItem(ds, $@"_ErrorCode[[Error_Code]]", 0);
                    item.Message = desc.Value;
                    results.Add(item);
                }
            }
            return results;
        }

        protected List<ResultItem> _doBandConfig(DataSetCollection dsc, string rsbtype)
        {
            var results = new List<ResultItem>();
            if (dsc.DataSet.Length <= 0)
            {
                throw new ParseErrorException(_test, "No DataSets in " + dsc.Name);
            }

            var ds = dsc.DataSet[0];
            _bandConfigItems = DsItem.CreateInputs(_test, ds, new string[] { "Band", "SUB-BAND" });

            try
            {
                // now try to find the CAL status
                var cal_status = DsItem.CreateOutput(_test, dsc.DataSet[0], "CALStatus");
                // Only the exact text NO_CAL_REQUIRED clears the flag; any other CALStatus value
                // keeps calibration required.
                if (cal_status.Value == "NO_CAL_REQUIRED")
                {
                    _calRequired = false;
                }
                else
                {
                    _calRequired = true;
                }
            }
            catch (ParseErrorException e) when (e.ParseError.Message.Contains("CALStatus"))
            {
                // we know this test should have a cal status, so always set to true
                _calRequired = true;
            }

            // if cal required, don't report this result
            if (!_calRequired)
            {
                // This name has no frequency or bandwidth part: it reports one status per band and
                // sub-band, taken from the first data set.
                var name = new NameTemplate(_test, dsc, $@"QSC_SUB6_{rsbtype}RSB_N[[Band]]_[[SUB-BAND]]");
                var item = name.GetResultItem(ds, "_STATUS[[Status]]", null, 1);
                item.Message = "No Cal Required";
                results.Add(item);
            }
            return results;
        }
    }
}
