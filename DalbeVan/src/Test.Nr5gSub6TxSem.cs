/*
 * Builds one result item per "SEM Detail" data set of a 5G NR sub-6 spectrum emission mask test.
 * Each item is named with band, mask area, channel, OFDM type, modulation and RBs. Common data and
 * name inputs come from data set 0 of the single unnamed collection. Failures set only
 * errorMessage and return an empty list; no ParseError is recorded.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> NR5GSUB6TxSEMTestHandler(out string errorMessage)
        {
            List<ResultItem> returnList = new List<ResultItem>();
            errorMessage = string.Empty;

            string tag = "Unnamed DataSetCollection";
            int numDataCollection = NumDataCollections(tag);
            // Zero and several unnamed collections both end here, with no separate NoData path.
            if (numDataCollection != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_TxSEM test";
                return returnList;
            }

            TestItem tcr;
            ResultItem ri;
            if (!GatherCommonTestData(tag, 0, out tcr, out ri, out errorMessage))
            {
                return new List<ResultItem>();
            }
            if (ri != null)
            {
                returnList.Add(ri);
                return returnList;
            }

            string band;
            if (!tryGetInputItem(tag, 0, "BAND", out band, out errorMessage))
            {
                return new List<ResultItem>();
            }
            string mod;
            if (!tryGetInputItem(tag, 0, "UL_ModulationType", out mod, out errorMessage))
            {
                return new List<ResultItem>();
            }
            string cpOFDM;
            if (!tryGetInputItem(tag, 0, "UL OFDM", out cpOFDM, out errorMessage))
            {
                return new List<ResultItem>();
            }
            
            string semDetailTag = "SEM Detail";
            int numSemDetailDataSets = 0;
            // The SEM Detail data sets are counted by enumerating the array, and the loop below
            // visits each of them by index.
            foreach (var data in DataSetCollectionDictionary[semDetailTag].DataSet)
            {
                ++numSemDetailDataSets;
            }
            
            for (int index2 = 0; index2 < numSemDetailDataSets; ++index2)
            {
                string tag3 = semDetailTag;
                int maskArea;
                // Each data set carries its own integer Mask Area, which becomes MASK followed by
                // that number in the name; mask area 2 gives ..._TXSEM_MASK2_CH....
                if (!tryGetInputItem(tag3, index2, "Mask Area", out maskArea, out errorMessage))
                {
                    return new List<ResultItem>();
                }
                Result meas;
                if (!TryGetOutputResult(tag3, index2, "OOB Power", out meas, out errorMessage))
                {
                    return new List<ResultItem>();
                }
                string name = $"NR5GSUB6_{band}_TXSEM_MASK{maskArea}_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                // The OOB power item gets a lower limit of -100.
                returnList.Add(new ResultItem(this.UniqueName, name, meas, tcr, ll: -100));
            }
            
            return returnList;
        }
    }
}
