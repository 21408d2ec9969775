/*
 * Builds result items for an LTE estimated sensitivity test from data set 0 of the unnamed
 * collection and of the "PCC Rx Measurements - With Tone" collection. Band comes from the unnamed
 * collection. Five outputs of the second collection become items named with band and channel,
 * followed by the overall items from OverallResultHandler. After the collection count check, any
 * failed lookup records a ParseError and returns an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> LteEstimatedSensitivity(out string errorMessage)
        {
            List<ResultItem> resultItems = new List<ResultItem>();
            errorMessage = string.Empty;

            string tag = "Unnamed DataSetCollection";
            if (NumDataCollections(tag) == 0) return NoData(out errorMessage);
            // A count other than zero or one only sets errorMessage and adds no ParseError.
            if (NumDataCollections(tag) != 1)
            {
                errorMessage = "Unexpected number of unnamed DataSetCollections in LTE_EstimatedSensitivity test";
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

            // BuildTag turns the display name into the dictionary key, and the same key serves all
            // five output lookups below.
            string ctonTag = DalbeVan.DataSetCollection.BuildTag("PCC Rx Measurements - With Tone");

            Result meas;
            if (!TryGetOutputResult(ctonTag, 0, "CTON_MAXTOMIN_DELTA", out meas, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            int channel = tcr.Channel;
            string name1 = $"QC_LTE_B{BAND}_C_TO_N_MAX_MIN_DELTA_{channel}";
            // The C-to-N max-min delta and the sensitivity max-min delta get only a lower limit of
            // 0, while SENSITIVITY gets a lower limit of -120.
            resultItems.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: 0));

            if (!TryGetOutputResult(ctonTag, 0, "SENSITIVITY", out meas, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            name1 = $"QC_LTE_B{BAND}_RX_SENSITIVITY_{channel}";
            resultItems.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: -120));

            if (!TryGetOutputResult(ctonTag, 0, "SENSITIVITY_MIN", out meas, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // MIN and MAX are judged here against local bounds rather than the Result's own
            // status. Both bounds are exclusive: -95 passes, while -120 or 0 fails.
            double value = meas.Value;
            double LL = -120;
            double UL = 0;
            string overAllResult = LL < value && value < UL ? "PASS" : "FAIL";
            name1 = $"QC_LTE_B{BAND}_RX_SENSITIVITY_MIN_{channel}";
            // This constructor takes explicit limits, the value, the status and an empty string
            // instead of a Result.
            resultItems.Add(new ResultItem(this.UniqueName, name1, LL, UL, value, overAllResult, "", tcr));

            if (!TryGetOutputResult(ctonTag, 0, "SENSITIVITY_MAX", out meas, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            value = meas.Value;
            overAllResult = (LL < value && value < UL) ? "PASS" : "FAIL";
            name1 = $"QC_LTE_B{BAND}_RX_SENSITIVITY_MAX_{channel}";
            resultItems.Add(new ResultItem(this.UniqueName, name1, LL, UL, value, overAllResult, "", tcr));

            if (!TryGetOutputResult(ctonTag, 0, "SENSITIVITY_MAXTOMIN_DELTA", out meas, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            name1 = $"QC_LTE_B{BAND}_RX_SENSITIVITY_MAX_MIN_DELTA_{channel}";
            resultItems.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: 0));

            string errorMessageE;
            // The overall items are appended whenever this point is reached; an error from them is
            // only joined onto errorMessage.
            resultItems.AddRange(OverallResultHandler(out errorMessageE));
            if (!string.IsNullOrEmpty(errorMessageE))
                errorMessage = util.errorBuilder(errorMessage, errorMessageE);

            return resultItems;
        }
    }
}
