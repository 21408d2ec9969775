/*
 * Builds result items for an LTE maximum power test. Band, channel range, RB start and count, and
 * uplink modulation are read from data set 0 of the single unnamed collection. Each "Tx Power"
 * collection then yields an AVGTXPWR item, and the overall items from OverallResultHandler are
 * appended. Any failed lookup records a ParseError and returns an empty list, dropping earlier
 * items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> LteMaxPowerTestHandler(out string errorMessage)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            errorMessage = string.Empty;
            string tag = "Unnamed DataSetCollection";
            int numDataCollection = NumDataCollections(tag);
            // No unnamed collection goes to NoData; more than one is a parse error.
            if (numDataCollection == 0) return NoData(out errorMessage);
            if (numDataCollection != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in LTE_MaxPower test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return resultItems;
            }

            TestItem tcr;
            ResultItem ri;
            if (!GatherCommonTestData(tag, 0, out tcr, out ri, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (ri != null)
            {
                resultItems.Add(ri);
                return resultItems;
            }

            int BAND;
            if (!tryGetInputItem(tag, 0, "BAND", out BAND, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string channelRange;
            // CHANNEL RANGE must be present as a string, and a missing entry aborts the handler in
            // the same way as the other inputs.
            if (!tryGetInputItem(tag, 0, "CHANNEL RANGE", out channelRange, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            int UL_START_RB;
            if (!tryGetInputItem(tag, 0, "UL_START_RB", out UL_START_RB, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            int UL_NUM_RB;
            if (!tryGetInputItem(tag, 0, "UL_NUM_RB", out UL_NUM_RB, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            string UL_MOD;
            if (!tryGetInputItem(tag, 0, "UL_MOD", out UL_MOD, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            string ctonTag = "Tx Power";
            // With zero "Tx Power" collections the loop does not run, and only the overall items
            // are returned.
            int numCtonCollections = NumDataCollections(ctonTag);
            for (int index1 = 0; index1 < numCtonCollections; ++index1)
            {
                string ctonTag1 = ctonTag;
                // A single collection is looked up by the plain tag; with several, BuildTag adds
                // the index to reach each one.
                if (numCtonCollections > 1)
                {
                    ctonTag1 = DalbeVan.DataSetCollection.BuildTag(ctonTag, index1);
                }
                Result meas;
                // Only data set 0 of each Tx Power collection is read.
                if (!TryGetOutputResult(ctonTag1, 0, "AVGTXPWR", out meas, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                int channel = tcr.Channel;
                // Every part of the name comes from data set 0 of the unnamed collection or from
                // tcr. For example, band 1, channel 18300, QPSK and 50 RBs at 0 give
                // QC_LTE_B1_TX_MAX_POWER_18300_QPSK_RB50_0.
                string name = $"QC_LTE_B{BAND}_TX_MAX_POWER_{channel}_{UL_MOD}_RB{UL_NUM_RB}_{UL_START_RB}";
                resultItems.Add(new ResultItem(this.UniqueName, name, meas, tcr));
            }
            string errorMessageV;
            // Errors from the overall items are joined onto errorMessage without dropping the
            // list.
            resultItems.AddRange(OverallResultHandler(out errorMessageV));
            if (!string.IsNullOrEmpty(errorMessageV))
                errorMessage = util.errorBuilder(errorMessage, errorMessageV);
                
            return resultItems;
        }
    }
}
