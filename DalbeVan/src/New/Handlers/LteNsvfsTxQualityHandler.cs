/*
 * Converts the transmit quality collections of an NSVFS LTE_TxQuality test into result items. The
 * first data set of the "LTE_TxQuality" collection fills _txQualInputs with Band and Ch_BW and
 * adds no results. The spectrum flatness collection and the four simple collections add those
 * inputs to their name templates, so that collection has to be handled first. _doSimple serves
 * four collections and picks the suffix and item by collection name. A ParseErrorException on one
 * item is caught so that only that result is lost.
 */
using System;
using System.Collections.Generic;

namespace DalbeVan.New.Handlers
{
    class LteNsvfsTxQualityHandler : Base.TestHandler, ITestHandler
    {
        private DsItemList _txQualInputs;

        public LteNsvfsTxQualityHandler(Test test) : base(test){}

        public bool IsMatch()
        {
            return _test.MyTestCollection.IsNSVFS && _test.Name == "LTE_TxQuality";
        }

        public void Run(out List<ResultItem> results)
        {
            // Four names share _doSimple, which tells them apart by dsc.Name. A key added here for
            // _doSimple also needs a matching case there, or it yields nothing.
            Dictionary<string, DscHandler> DscHandlers = new Dictionary<string, DscHandler>
            {
                {"LTE_TxQuality", _doTxQuality},
                {"Freq Error", _doSimple},
                {"EVM", _doSimple},
                {"Origin Offset", _doSimple},
                {"Spectrum Flatness", _doSpectrumFlatness},
                {"Inband Emissions", _doSimple},
            };
            ParseDscs(DscHandlers, out results);
        }

        private List<ResultItem> _doTxQuality(DataSetCollection dsc)
        {
            if (dsc.DataSet.Length <= 0)
            {
                throw new ParseErrorException(_test,
                    $"DataSetCollection {dsc.Name} does not contain any DataSets");
            }
            DataSet ds = dsc.DataSet[0];

            // Only the first data set is read, and the saved inputs are shared by every later
            // collection in this test.
            _txQualInputs = DsItem.CreateInputs(_test, ds, new[] { "Band", "Ch_BW" });
            return new List<ResultItem>();
        }

        private List<ResultItem> _doSpectrumFlatness(DataSetCollection dsc)
        {
            ResultItem res = null;
            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc,
                "LTE_NSVFS_B[[Band]]_[[UL_Desc]]");

            // _txQualInputs is null here if LTE_TxQuality has not been handled before this
            // collection.
            nameTemplate.AddOtherDataSetItems(_txQualInputs);

            foreach (DataSet ds in dsc.DataSet)
            {
                // res is reset for each data set so that a result from the previous data set is
                // never added again.
                res = null;
                try
                { 
                    res = nameTemplate.GetResultItem(ds, $"_SPEC_FLAT_R1[[Spec Flat R1]]", -200);
                    if (res != null)
                        results.Add(res);
                    res = null;
                }
                catch (ParseErrorException e)
                {
                    // Only a failure on R1 is printed; failures on R2, R12 and R21 are swallowed
                    // silently.
                    Console.WriteLine(e.Message);
                }
                // Each range found is added as soon as it is read; the last one is added below.
                try
                {
                    res = nameTemplate.GetResultItem(ds, $"_SPEC_FLAT_R2[[Spec Flat R2]]", -200);
                    if (res != null)
                        results.Add(res);
                    res = null;
                }
                catch (ParseErrorException)
                { }

                try
                {
                    res = nameTemplate.GetResultItem(ds, $"_SPEC_FLAT_R12[[Spec Flat R12]]", -200);
                    if (res != null)
                        results.Add(res);
                    // Resetting res after each add keeps the final check from repeating an item.
                    // If R12 is added and R21 then throws, res would otherwise still hold the R12
                    // item, and it would be added twice.
                    res = null;
                }
                catch (ParseErrorException)
                { }

                try
                {
                    res = nameTemplate.GetResultItem(ds, $"_SPEC_FLAT_R21[[Spec Flat R21]]", -200);
                }
                catch (ParseErrorException)
                { }

                // When the last range is not found for this data set, res stays null.
                if (res != null)
                {
                    results.Add(res);
                }
            }
            return results;
        }

        private List<ResultItem> _doSimple(DataSetCollection dsc)
        {
            var results = new List<ResultItem>();
            var nameTemplate = new NameTemplate(_test, dsc, "LTE_NSVFS_B[[Band]]_[[UL_Desc]]");

            // _txQualInputs is null here if LTE_TxQuality has not been handled before this
            // collection.
            nameTemplate.AddOtherDataSetItems(_txQualInputs);

            foreach (DataSet ds in dsc.DataSet)
            {
                ResultItem res = null;
                try
                {
                    // Each case reads a different item and passes its own extra arguments to
                    // GetResultItem.
                    switch (dsc.Name)
                    {
                        case "Freq Error":
                            res = nameTemplate.GetResultItem(ds, $"_AVG_FREQ_ERR[[AvgFreqErr]]", -0.1);
                            break;
                        case "EVM":
                            res = nameTemplate.GetResultItem(ds, $"_AVG_EVM[[AvgEVM]]", 0, null);
                            break;
                        case "Origin Offset":
                            res = nameTemplate.GetResultItem(ds, $"_AVG_ORIGIN_OFFSET[[_AvgOrigOffset_]]", -999);
                            break;
                        // This label matches the "Inband Emissions" key mapped in Run.
                        case "Inband Emissions":
                            res = nameTemplate.GetResultItem(ds, $"IBE_WORST_MARGIN[[_IBE_Worst_Margin_]]", null, 200);
                            break;
                        // An unlisted collection name leaves res null, so that data set gives no
                        // result.
                        default:
                            break;
                    }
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
