/*
 * Turns the collections of the RFVFS LTE_TxQuality test into result items. The first data set of
 * the LTE_TxQuality collection supplies SigPath Tx, which is stored in _txQualInputs, merged into
 * the later name templates, and yields no results itself. Four measurement collections share
 * _doSimple, which picks the value column and limits from the collection name, while Spectrum
 * Flatness reads four columns separately. A ParseErrorException for one data set or column is
 * caught, so the rest are still processed.
 */
namespace DalbeVan.New.Handlers
{
    using DalbeVan.New.Handlers.Base;
    using System.Collections.Generic;
    using System;

    class LteRfvfsTxQualityHandler : TestHandler, ITestHandler
    {
        private DsItemList _txQualInputs;

        public LteRfvfsTxQualityHandler(Test test) : base(test)
        {
        }

        public bool IsMatch ()
        {
            // Matches only when the owning test collection is flagged RFVFS and the plain name,
            // not the extended name, is exactly LTE_TxQuality.
            return this._test.MyTestCollection.IsRFVFS && this._test.Name == "LTE_TxQuality";
        }

        public void Run (out List<ResultItem> results)
        {
            var handlers = new Dictionary<string, DscHandler>() {
                {"LTE_TxQuality", this._doTxQuality},
                {"Freq Error", this._doSimple},
                {"EVM", this._doSimple},
                {"Origin Offset", this._doSimple},
                {"Spectrum Flatness", this._doSpectrumFlatness},
                {"Inband Emissions", this._doSimple}
            };

            this.ParseDscs(handlers, out results);
        }

        private List<ResultItem> _doTxQuality (DataSetCollection dsc)
        {
            // An empty collection throws, because the SigPath Tx input used in every measurement
            // name comes from its first data set.
            if (dsc.DataSet.Length <= 0)
            {
                throw new ParseErrorException(this._test, "DataSetCollection " + dsc.Name + " does not contain any DataSets");
            }
            DataSet ds = dsc.DataSet[0];

            this._txQualInputs = DsItem.CreateInputs(this._test, ds, new string[] {
                "SigPath Tx"
            });

            return new List<ResultItem>();
        }

        private List<ResultItem> _doSpectrumFlatness (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();

            NameTemplate testNameSuffix = new NameTemplate(this._test, dsc, "LTE_RFVFS_[[UL_Desc]]_SIGPATH_Tx_[[SigPath Tx]]");
            // Without this, the [[SigPath Tx]] placeholder would have only the current
            // collection's own items to draw on.
            testNameSuffix.AddOtherDataSetItems(this._txQualInputs);

            foreach (DataSet ds in dsc.DataSet)
            {
                // Each column sits in its own try, so a data set missing one of R1, R2, R12 or R21
                // still yields results for the others; only an R1 failure is written to the
                // console, and failures on the other three are dropped silently.
                try
                {
                    results.Add(testNameSuffix.GetResultItem(ds, "_SPEC_FLAT_R1[[Spec Flat R1]]",
                        lsl: -200));
                }
                catch (ParseErrorException e)
                {
                    System.Console.WriteLine(e.Message);
                }

                try
                {
                    results.Add(testNameSuffix.GetResultItem(ds, "_SPEC_FLAT_R2[[Spec Flat R2]]",
                        lsl: -200));
                }
                catch (ParseErrorException e)
                {
                }

                try
                {
                    results.Add(testNameSuffix.GetResultItem(ds, "_SPEC_FLAT_R12[[Spec Flat R12]]",
                        lsl: -200));
                }
                catch (ParseErrorException e)
                {
                    
                }

                try
                {
                    results.Add(testNameSuffix.GetResultItem(ds, "_SPEC_FLAT_R21[[Spec Flat R21]]",
                        lsl: -200));
                }
                catch (ParseErrorException e)
                {
                    
                }
            }

            return results;
        }

        private List<ResultItem> _doSimple (DataSetCollection dsc)
        {
            List<ResultItem> results = new List<ResultItem>();
            ResultItem resultWrapper = null;

            NameTemplate testNameSuffix = new NameTemplate(this._test, dsc, "LTE_RFVFS_[[UL_Desc]]_SIGPATH_Tx_[[SigPath Tx]]");
            testNameSuffix.AddOtherDataSetItems(this._txQualInputs);

            // One result per data set; a ParseErrorException skips just that data set after
            // printing its message.
            foreach (DataSet ds in dsc.DataSet)
            {
                try
                {
                    // The collection name chooses the column and limit: Freq Error gets none, EVM
                    // lsl 0, Origin Offset lsl -200, and Inband Emissions usl 200 with a suffix
                    // that has no leading underscore.
                    switch (dsc.Name)
                    {
                        case "Freq Error":
                            resultWrapper = testNameSuffix.GetResultItem(ds, "_AVG_FREQ_ERR[[AvgFreqErr]]");
                            break;
                        case "EVM":
                            resultWrapper = testNameSuffix.GetResultItem(ds, "_AVG_EVM[[AvgEVM]]", lsl: 0);
                            break;
                        case "Origin Offset":
                            resultWrapper = testNameSuffix.GetResultItem(ds, "_AVG_ORIGIN_OFFSET[[AvgOrigOffset]]",
                                lsl: -200);
                            break;
                        case "Inband Emissions":
                            resultWrapper = testNameSuffix.GetResultItem(ds, "IBE_WORST_MARGIN[[IBE_Worst_Margin]]",
                                usl: 200);
                            break;
                    }
                    results.Add(resultWrapper);
                }
                catch (ParseErrorException e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            return results;
        }
    }
}
