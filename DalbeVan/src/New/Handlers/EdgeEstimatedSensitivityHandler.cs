/*
 * Turns the DataSetCollection named EDGE_EstimatedSensitivity into result items, for tests whose
 * ExtendedName is exactly that string. Run hands a one-entry map to the base class's ParseDscs,
 * which calls _doEstSensitivity with the matching collection. Each DataSet yields ten items that
 * share a base name built from Mode, SegmentID, Band and Channel and differ only in their suffix.
 */
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class EdgeEstimatedSensitivityHandler : DalbeVan.New.Handlers.Base.TestHandler, ITestHandler
    {
        public EdgeEstimatedSensitivityHandler(Test test) : base(test)
        {
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> parseMap = new Dictionary<string, DscHandler> {
                { "EDGE_EstimatedSensitivity", _doEstSensitivity },
            };

            ParseDscs(parseMap, out results);
        }

        public bool IsMatch()
        {
            return (_test.ExtendedName == "EDGE_EstimatedSensitivity");
        }     

        private List<ResultItem> _doEstSensitivity(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            // The template is built once per collection and applied to each DataSet through
            // GetResultItem.
            var names = new NameTemplate(_test, dsc, "EDGE_EstSens_[[Mode]]_SegId[[SegmentID]]_[[Band]]_CH[[Channel]]");

            foreach (DataSet ds in dsc.DataSet)
            {
                // Ten items per DataSet are added with no null check, so the list grows by exactly
                // ten for every DataSet in the collection.
                results.Add(names.GetResultItem(ds, "_CTON[[CtoN ]]"));
                results.Add(names.GetResultItem(ds, "_CTON_MAX[[CtoN_Max]]"));
                results.Add(names.GetResultItem(ds, "_CTON_MIN[[CtoN_Min]]"));
                results.Add(names.GetResultItem(ds, "_CTON_MAX_TO_MIN_DELTA[[CtoN_MaxtoMin_Delta]]"));
                results.Add(names.GetResultItem(ds, "_CTON_STD_DEV[[CtoN Std Dev]]"));
                results.Add(names.GetResultItem(ds, "_SENSITIVITY[[Sensitivity]]"));
                results.Add(names.GetResultItem(ds, "_SENSITIVITY_MAX[[Sensitivity_Max]]"));
                results.Add(names.GetResultItem(ds, "_SENSITIVITY_MIN[[Sensitivity_Min]]"));
                results.Add(names.GetResultItem(ds, "_SENSITIVITY_MAX_TO_MIN_DELTA[[Sensitivity_MaxtoMin_Delta ]]"));
                results.Add(names.GetResultItem(ds, "_FREQ_ERR[[Freq Err]]"));
            }

            return results;
        }
    }
}
