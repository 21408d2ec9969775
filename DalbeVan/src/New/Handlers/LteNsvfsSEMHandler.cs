/*
 * Builds spectrum emission mask results for the LTE_SpectrumEmissionMask test of an NSVFS
 * collection. The first data set of the "SEM" collection supplies Band and Ch_BW into
 * _txSemInputs. The "SEM_Detail" collection then combines those with its own items to make one OOB
 * power result per data set. _doSimple therefore depends on _doSem having run first.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsSEMHandler : Base.TestHandler, ITestHandler
    {
        private DsItemList _txSemInputs;

        public LteNsvfsSEMHandler(Test test) : base(test){}

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsNSVFS && _test.Name == "LTE_SpectrumEmissionMask";
        }

        public void Run(out List<ResultItem> results)
        {
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>
            {
                {"SEM_Detail", _doSimple},
                {"SEM", _doSem }
            };
            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doSem(DataSetCollection dsc)
        {
            // Only the first data set is read; an empty collection stops parsing.
            if (dsc.DataSet.Length <= 0)
            {
                throw new ParseErrorException(_test,
                    $"DataSetCollection {dsc.Name} does not contain any DataSets");
            }
            DataSet ds = dsc.DataSet[0];

            _txSemInputs = DsItem.CreateInputs(_test, ds, new[] { "Band", "Ch_BW" });
            return new List<ResultItem>();
        }

        private List<ResultItem> _doSimple(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, "LTE_NSVFS_B[[Band]]" +
                $"_[[UL_Desc]]" +
                $"_AREA[[Mask Area]]");

            // _txSemInputs is null here if the SEM collection has not been handled yet.
            nameTemplate.AddOtherDataSetItems(_txSemInputs);

            foreach (DataSet ds in dsc.DataSet)
            {
                ResultItem res = null;
                // A ParseErrorException skips only the current data set, after its message is
                // printed, while other exceptions still propagate. A null result is dropped.
                try
                {
                    res = nameTemplate.GetResultItem(ds, $"_SEM[[OOB Power]]", -100);

                    if (res != null)
                        results.Add(res);
                }
                catch (ParseErrorException e)
                {
                    //Not enough info to generate ResultItem, move on
                    Console.WriteLine(e.Message);
                }
            }
            return results;
        }
    }
}
