/*
 * Handles the WCDMA power-sweep test. IsMatch needs an exact, case-sensitive extended name of
 * "WCDMA_Power Sweep". Run sends the uplink power-sweep section to _doPowerSweep, which emits one
 * one-slot-delta item per data set, named from slot, channel and slot power.
 */
using DalbeVan.New;
using DalbeVan.New.Handlers;
using DalbeVan.New.Handlers.Base;
using System.Collections.Generic;
using ResultItem = DalbeVan.ResultItem;

namespace DalbeVan
{
    class WcdmaRfvfsSlotPowerHandler : TestHandler, ITestHandler
    {
        public WcdmaRfvfsSlotPowerHandler(Test test) : base(test)
        {
        }

        public bool IsMatch()
        {
            return _test.ExtendedName == "WCDMA_Power Sweep";
        }


        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> handlers = new Dictionary<string, DscHandler>()
            {
                {"Uplink Power Sweep Measurements", _doPowerSweep }
            };

            ParseDscs(handlers, out results);
        }
        private List<ResultItem> _doPowerSweep(DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            // No run-info items are added to this template, so names come only from this
            // collection's data.
            NameTemplate template = new NameTemplate(_test, dsc,
                "WCDMA_RFVFS_POWER_SWEEP_SLOT[[Slot]]_CH[[Channel]]_SLOT_PWR_[[Slot Power]]");
            foreach (var dataItem in dsc.DataSet)
            {
                results.Add(template.GetResultItem(dataItem, "_ONE_SLOT_DELTA[[1 Slot Delta]]"));
            }
            return results;
        }

    }
}
