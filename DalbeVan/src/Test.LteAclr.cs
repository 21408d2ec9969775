/*
 * Turns the single unnamed data set collection of an LTE ACLR test into result items. Each data
 * set supplies band, resource-block start and count, and a signed offset. From these it builds a
 * UTRA ACLR item and, when the E-UTRA value is present and not NaN, an E-UTRA ACLR item. After the
 * loop, an overall item from GetOverallResult is appended, named with the values of the last data
 * set read. Any failed lookup records a ParseError and returns an empty list, which drops the
 * items already gathered.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> LteAclrTestHandler(out string errorMessage)
        {
            List<ResultItem> ListResultData = new List<ResultItem>();
            errorMessage = string.Empty;

            string tag = "Unnamed DataSetCollection";
            int numDataCollection = NumDataCollections(tag);
            // Zero collections are handed to NoData; any count other than one is treated as a
            // parse error.
            if (numDataCollection == 0) return NoData(out errorMessage);
            if (numDataCollection != 1)
            {
                errorMessage = $"Unexpected number of \"{tag}\" DataSetCollections in LTE_ACLR test";
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            int numDataSets = DataSetCollectionDictionary[tag].DataSet.Length;

            // These start at -1 because they outlive the loop and feed the overall item's name;
            // with no data sets that name becomes QC_LTE_B-1_ACLR_-1_RB-1_-1.
            int BAND = -1;
            int channel = -1;
            int UL_START_RB = -1;
            int UL_NUM_RB = -1;
            string name = "";
            string errorMessageE;

            for (int index1 = 0; index1 < numDataSets; index1++)
            {
                TestItem tcr;
                ResultItem ri;
                if (!GatherCommonTestData(tag, index1, out tcr, out ri, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // A non-null item from GatherCommonTestData ends the handler at once. It is
                // appended after any items from earlier data sets, and no overall item is added.
                if (ri != null)
                {
                    ListResultData.Add(ri);
                    return ListResultData;
                }

                if (!tryGetInputItem(tag, index1, "BAND", out BAND, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(tag, index1, "UL_START_RB", out UL_START_RB, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                if (!tryGetInputItem(tag, index1, "UL_NUM_RB", out UL_NUM_RB, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                int rawOffset;
                if (!tryGetInputItem(tag, index1, "OFFSET", out rawOffset, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // The sign chooses the side and the magnitude goes in the name: -5 gives LOWER and
                // 5, while 0 or 5 gives UPPER.
                int OFFSET = Math.Abs(rawOffset);
                string AdjTag = rawOffset < 0 ? "LOWER" : "UPPER";

                string measItem = $"UTRA ACLR";
                Result meas;
                if (!TryGetOutputResult(tag, index1, measItem, out meas, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                
                channel = tcr.Channel;
                // For example, band 3, channel 19300, offset -5 and 50 RBs starting at 0 give
                // QC_LTE_B3_ACLR_19300_LOWER_UTRA_5_RB50_0.
                name = $"QC_LTE_B{BAND}_ACLR_{channel}_{AdjTag}_UTRA_{OFFSET}_RB{UL_NUM_RB}_{UL_START_RB}";
                ListResultData.Add(new ResultItem(this.UniqueName, name, meas, tcr, ul: 1000));

                measItem = $"E-UTRA ACLR";
                // The E-UTRA value is optional. A failure whose message starts with the
                // missing-key prefix is ignored, while any other failure aborts the same way as
                // the UTRA lookup.
                if (!TryGetOutputResult(tag, index1, measItem, out meas, out errorMessageE))
                {
                    if (!errorMessageE.StartsWith("Outputs.ResultDictionary does not contain "))
                    {
                        errorMessage = errorMessageE;
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                }
                else if (!double.IsNaN(meas.Value))
                {
                    name = $"QC_LTE_B{BAND}_ACLR_{channel}_{AdjTag}_EUTRA_{OFFSET}_RB{UL_NUM_RB}_{UL_START_RB}";
                    ListResultData.Add(new ResultItem(this.UniqueName, name, meas, tcr, ul: 1000));
                }
            }
            // need to add overall result
            name = $"QC_LTE_B{BAND}_ACLR_{channel}_RB{UL_NUM_RB}_{UL_START_RB}";
            // An error from the overall lookup does not discard the items; it is joined onto
            // errorMessage and the list is still returned.
            ListResultData.Add(GetOverallResult(tag, out errorMessageE, name));
            if (!string.IsNullOrEmpty(errorMessageE))
                errorMessage = util.errorBuilder(errorMessage, errorMessageE);

            return ListResultData;
        }
    }
}
