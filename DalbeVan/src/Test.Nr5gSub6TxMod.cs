/*
 * Builds result items for a 5G NR sub-6 transmit modulation test. The unnamed collection supplies
 * common data plus band, modulation and OFDM type from data set 0. Five optional measurement
 * groups (EVM, frequency error, spectrum flatness, origin offset and inband emission) then add
 * items for each of their collections. Every item name combines the band, tcr's ARFCN, the OFDM
 * type, the modulation, and tcr's RB count and start. Any failed lookup records a ParseError and
 * returns an empty list, dropping items from earlier groups; no overall item is added.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DalbeVan
{
    public partial class Test
    {
        public List<ResultItem> NR5GSUB6TxModTestHandler(out string errorMessage)
        {
            List<ResultItem> returnList = new List<ResultItem>();
            errorMessage = string.Empty;

            string tag = "Unnamed DataSetCollection";
            int numDataCollection = NumDataCollections(tag);
            // A single unnamed collection is used as is. With more than one, the handler retries
            // with "[0]" appended and needs exactly one match for that tag. Zero collections, or a
            // retry that does not yield exactly one match, is a parse error.
            if(numDataCollection!= 1)
            {
                if(numDataCollection > 1)
                {
                    tag += "[0]";
                    numDataCollection = NumDataCollections(tag);
                    if(numDataCollection!= 1)
                    {
                        errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_TxMod test";
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return returnList;
                    }
                } 
                else
                {
                    errorMessage = "Unexpected number of unnamed DataSetCollections in NR5GSUB6_TxMod test";
                    ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                    return returnList;
                }
            }

            // From here on the tag may carry the "[0]" suffix, so common data and inputs come from
            // that collection.
            TestItem tcr;
            ResultItem ri;
            if (!GatherCommonTestData(tag, 0, out tcr, out ri, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // A non-null item from GatherCommonTestData is returned alone, before any inputs are
            // read.
            if (ri != null)
            {
                returnList.Add(ri);
                return returnList;
            }

            // BAND is read as a string here, so the name holds the input's text as it stands.
            string band;
            if (!tryGetInputItem(tag, 0, "BAND", out band, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            string mod;
            // The modulation type is also read as text and appears in every item name.
            if (!tryGetInputItem(tag, 0, "UL_ModulationType", out mod, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }

            string cpOFDM;
            // UL OFDM is used only as a text segment of every item name.
            if (!tryGetInputItem(tag, 0, "UL OFDM", out cpOFDM, out errorMessage))
            {
                ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                return new List<ResultItem>();
            }
            // Each group is counted up front, and a count of zero skips that group without error.
            string txDataEvmTag = "EVM";
            int numTxDataEvmCollections = NumDataCollections(txDataEvmTag);
            string freqErrorTag = "Freq Error";
            int numFreqError = NumDataCollections(freqErrorTag);
            string spectrumFlatnessTag = "Spectrum Flatness";
            int numSpectrumFlatness = NumDataCollections(spectrumFlatnessTag);
            string txIQTag = "Origin Offset";
            int numTXIQ = NumDataCollections(txIQTag);
            string ibeTag = "Inband Emission";
            int numibe = NumDataCollections(ibeTag);
            if (numTxDataEvmCollections != 0)
            {
                for (int index1 = 0; index1 < numTxDataEvmCollections; index1++)
                {
                    // With one collection in a group the plain tag is used; with several, BuildTag
                    // adds the index.
                    if (numTxDataEvmCollections > 1)
                    {
                        txDataEvmTag = DalbeVan.DataSetCollection.BuildTag(txDataEvmTag, index1);
                    }
                    Result meas;
                    // Each group reads only data set 0 of each of its collections.
                    if (!TryGetOutputResult(txDataEvmTag, 0, "Tx Data EVM", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    // For example, band n78, ARFCN 636666, OFDM text DFT, QPSK and 51 RBs from 0
                    // give NR5GSUB6_n78_EVM_CH636666_DFT_QPSK_RB51_0.
                    string name = $"NR5GSUB6_{band}_EVM_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    // EVM gets only a lower limit of 0.
                    returnList.Add(new ResultItem(this.UniqueName, name, meas, tcr, ll: 0));
                }
            }

            if (numFreqError != 0)
            {
                for (int index1 = 0; index1 < numFreqError; index1++)
                {
                    if (numFreqError > 1)
                    {
                        freqErrorTag = DalbeVan.DataSetCollection.BuildTag(freqErrorTag, index1);
                    }
                    Result meas;
                    // Each frequency error collection gives one item from its Tx Frequency Error
                    // output.
                    if (!TryGetOutputResult(freqErrorTag, 0, "Tx Frequency Error", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    string name = $"NR5GSUB6_{band}_FREQ_ERROR_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    // No limit arguments are passed to ResultItem for frequency error.
                    returnList.Add(new ResultItem(this.UniqueName, name, meas, tcr));
                }
            }

            if (numSpectrumFlatness != 0)
            {
                for (int index1 = 0; index1 < numSpectrumFlatness; index1++)
                {
                    if (numSpectrumFlatness > 1)
                    {
                        spectrumFlatnessTag = DalbeVan.DataSetCollection.BuildTag(spectrumFlatnessTag, index1);
                    }
                    Result meas;
                    // Each flatness collection yields two items, ripple ranges 1 and 2, both with
                    // a lower limit of 0. A missing second range aborts the handler even after the
                    // first was added.
                    if (!TryGetOutputResult(spectrumFlatnessTag, 0, "Ripple_Range_1", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    string name1 = $"NR5GSUB6_{band}_SPEC_FLAT_RR1_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: 0));

                    if (!TryGetOutputResult(spectrumFlatnessTag, 0, "Ripple_Range_2", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_SPEC_FLAT_RR2_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: 0));
                }
            }


            if (numTXIQ != 0)
            {
                for (int index1 = 0; index1 < numTXIQ; index1++)
                {
                    if (numTXIQ > 1)
                    {
                        txIQTag = DalbeVan.DataSetCollection.BuildTag(txIQTag, index1);
                    }
                    Result meas;
                    // Each origin offset collection gives one item from its Tx IQ Offset output,
                    // with a lower limit of -100.
                    if (!TryGetOutputResult(txIQTag, 0, "Tx IQ Offset", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    string name1 = $"NR5GSUB6_{band}_TX_IQ_OFFSET_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: -100));
                }
            }

            if (numibe != 0)
            {
                for (int index1 = 0; index1 < numibe; index1++)
                {
                    if (numibe > 1)
                    {
                        ibeTag = DalbeVan.DataSetCollection.BuildTag(ibeTag, index1);
                    }

                    Result meas;
                    // Each inband emission collection yields seven items in a fixed order, and any
                    // missing output aborts the whole handler.
                    if (!TryGetOutputResult(ibeTag, 0, "IBE Worst Margin", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    string name1 = $"NR5GSUB6_{band}_IBE_WORST_MARGIN_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    // Margin items get upper limits (30 for worst and general, 100 for IQ image
                    // and carrier leakage), while power items get a lower limit of -70.
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ul: 30));

                    if (!TryGetOutputResult(ibeTag, 0, "IBE General Margin", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_IBE_GENERAL_MARGIN_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ul: 30));

                    if (!TryGetOutputResult(ibeTag, 0, "IBE General Power", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_IBE_GENERAL_POWER_CH_{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: -70));

                    // IQ image margin and power follow the same margin-then-power pattern as the
                    // general pair.
                    if (!TryGetOutputResult(ibeTag, 0, "IBE IQImg Margin", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_IBE_IQIMG_MARGIN_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ul: 100));

                    if (!TryGetOutputResult(ibeTag, 0, "IBE IQImg Power", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_IBE_IQIMG_POWER_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: -70));

                    // Carrier leakage closes the group, and its margin and power items are named
                    // with LKG.
                    if (!TryGetOutputResult(ibeTag, 0, "IBE Carr Lkg Margin", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_IBE_LKG_MARGIN_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ul: 100));

                    if (!TryGetOutputResult(ibeTag, 0, "IBE Carr Lkg Power", out meas, out errorMessage))
                    {
                        ParseErrorList.Add(new ParseError(this.ExtendedName, errorMessage));
                        return new List<ResultItem>();
                    }
                    name1 = $"NR5GSUB6_{band}_IBE_LKG_POWER_CH{tcr.Arfcn}_{cpOFDM}_{mod}_RB{tcr.NumRB}_{tcr.StartRB}";
                    returnList.Add(new ResultItem(this.UniqueName, name1, meas, tcr, ll: -70));
                }
            }
            // An empty list with an empty errorMessage here means every measurement group count
            // was zero.
            return returnList;
        }
    }
}
