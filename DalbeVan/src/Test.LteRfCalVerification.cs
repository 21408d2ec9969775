/*
 * Checks an LTE RF calibration by comparing RX AGC readings with the input level and, when RX
 * passes, adding TX error and TX power results. Common data and band come from data set 0 of the
 * "Summary info" collection. Each data set of the "PCC" collection then gives one RXAGC item and,
 * on a pass, a TX error item and a TX power item. The overall item for the summary collection
 * closes the list. Any failed lookup records a ParseError and returns an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> LteRFCalVerificationHandler(out string errorMessage)
        {
            errorMessage = string.Empty;

            List<ResultItem> RIList = new List<ResultItem>();
            string tag = DalbeVan.DataSetCollection.BuildTag("Summary info");

            TestItem tcr;
            ResultItem ri;
            if (!GatherCommonTestData(tag, 0, out tcr, out ri, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            if (ri != null)
            {
                RIList.Add(ri);
                return RIList;
            }
            int BAND;
            if (!tryGetInputItem(tag, 0, "BAND", out BAND, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            string iorDbmTag = DalbeVan.DataSetCollection.BuildTag("PCC");
            int numIorTagDataSets = DataSetCollectionDictionary[iorDbmTag].DataSet.Length;
            // Each PCC data set is handled independently, so a failing RX check in one does not
            // stop TX checks in the next.
            for (int index1 = 0; index1 < numIorTagDataSets; ++index1)
            {
                double IOR;
                if (!tryGetInputItem(iorDbmTag, index1, "IOR", out IOR, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                Result meas;
                if (!TryGetOutputResult(iorDbmTag, index1, "RXERROR0", out meas, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                // Add RXAGC Result
                Result measRXAGC;
                if (!TryGetOutputResult(iorDbmTag, index1, "RXAGC0", out measRXAGC, out errorMessage))
                {
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return new List<ResultItem>();
                }
                double value = measRXAGC.Value;
                string overAllResult = meas.Status;
                // The RX window is the RXERROR limits shifted by the input level: IOR -60 with
                // limits -2 and 2 gives -62 to -58. The RXAGC item keeps the RXERROR status.
                double LL = IOR + meas.LL;
                double UL = IOR + meas.UL;
                int channel = tcr.Channel;
                string name1 = $"QC_LTE_B{BAND}_RXAGC_{IOR}dBm_{channel}";
                RIList.Add(new ResultItem(this.UniqueName, name1, measRXAGC, tcr, LL, UL, null, overAllResult));
                // Add TX Result only if RX error result passed
                if (overAllResult == "PASS")
                {
                    if (!TryGetOutputResult(iorDbmTag, index1, "TXERROR", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    // meas now holds the TXERROR result, and its measured value, not an input,
                    // appears in the name.
                    name1 = $"QC_LTE_B{BAND}_TX_ERROR_{meas.Value.ToString()}dBm_{channel}";
                    RIList.Add(new ResultItem(this.UniqueName, name1, meas, tcr));
                    // Check TxPower values
                    double TX_PWR;
                    if (!tryGetInputItem(iorDbmTag, index1, "TX_PWR", out TX_PWR, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    Result measTxPower;
                    if (!TryGetOutputResult(iorDbmTag, index1, "AVGTXPWR", out measTxPower, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    value = measTxPower.Value;
                    // The TX power window reuses the TXERROR limits around TX_PWR and includes
                    // both ends. For example, TX_PWR 20 with limits -1 and 1 gives 19 to 21, so 21
                    // passes and 21.1 fails.
                    LL = TX_PWR + meas.LL;
                    UL = TX_PWR + meas.UL;
                    overAllResult = (LL <= value && value <= UL) ? "PASS" : "FAIL";
                    name1 = $"QC_LTE_B{BAND}_TX_POWER_{TX_PWR}dBm_{channel}";
                    RIList.Add(new ResultItem(this.UniqueName, name1, LL, UL, value, overAllResult, "", tcr));
                }
            }
            string errorMessageV;
            // GetOverallResult is called with the summary tag; its error is joined onto
            // errorMessage without dropping items.
            RIList.Add(GetOverallResult(tag, out errorMessageV));
            if (!string.IsNullOrEmpty(errorMessageV))
                errorMessage = util.errorBuilder(errorMessage, errorMessageV);
            return RIList;
        }
    }
}
