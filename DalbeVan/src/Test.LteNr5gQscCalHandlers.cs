/*
 * Turns parsed test-run data, grouped into data set collections under string tags, into named
 * ResultItem lists for LTE, NR5G, CDMA and XO calibration and QC tests. Most handlers follow the
 * same path: GatherCommonTestData on a group tag supplies the TestItem and sometimes an overall
 * result, tryGetInputItem reads inputs used to build result names, and TryGetOutputResult reads
 * the measured values. On a failure a handler usually records a ParseError under ExtendedName and
 * returns a fresh empty list, which drops any results already gathered. The V2 handlers instead
 * describe tags and item names with DscData and DsItemName, pass them to the Generic*Results
 * helpers, and treat a non-empty errorMessage as failure.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace DalbeVan
{
	public partial class Test
	{
		/// <summary>
		/// Builds frequency error, EVM, origin offset, up to four spectrum flatness items, and then
		/// the overall result, all from iteration 0. The band and channel values appear in every
		/// name, for example band 3 and channel 1300 give "QC_LTE_B3_FREQ_ERROR_1300".
		/// </summary>
		public List<ResultItem> LteTxQualityTestHandler(out string errorMessage)
		{
			List<ResultItem> results = new List<ResultItem>();
			errorMessage = string.Empty;
			string tempErrorMessage;
			string groupTag = DalbeVan.DataSetCollection.BuildTag("Run Info",null);
			// When no collection exists under the built Run Info tag, the method switches to the
			// unnamed collection tag. Every later input lookup and the overall result then use
			// whichever tag was chosen here.
			if (NumDataCollections(groupTag) == 0)
			{
				groupTag = "Unnamed DataSetCollection";
				int tempNumCollections = NumDataCollections(groupTag);
			}
			TestItem testItem;
			ResultItem overallResult;
			// A non-null overallResult means the run is reported only through that item, so it is
			// returned on its own and no measurements are read.
			if (!this.GatherCommonTestData(groupTag, 0, out testItem, out overallResult, out errorMessage))
			{
				// Each failure path records the message and returns a new empty list, so earlier
				// items are not returned.
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			if (overallResult != null)
			{
				results.Add(overallResult);
				return results;
			}

			int band;
			// BAND is read as an int here but as a string in the NR5G handler. The UL_MOD string
			// is used as it stands in the EVM name.
			if (!this.tryGetInputItem<int>(groupTag,0,"BAND",out band, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			string modulationType;
			if (!this.tryGetInputItem<string>(groupTag, 0, "UL_MOD", out modulationType, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			string extremeString = string.Empty;

			// Parse the "Freq Error" data
			string key = DalbeVan.DataSetCollection.BuildTag("Freq Error",null);
			Result tempResult;
			// Output values come from their own collections, tagged with BuildTag and a section
			// name, not from groupTag.
			if (!this.TryGetOutputResult(key, 0, "AVGFREQERR", out tempResult, out tempErrorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, tempErrorMessage));
				return new List<ResultItem>();
			}

			// The channel comes from the TestItem filled in by GatherCommonTestData, not from an
			// input item.
			int channel = testItem.Channel;
			results.Add(new ResultItem(this.UniqueName,
				string.Format("QC_LTE_B{0}_FREQ_ERROR_{1}", band, channel),
				tempResult, testItem));

			// Parse the "EVM" data
			key = DalbeVan.DataSetCollection.BuildTag("EVM",null);
			if (!this.TryGetOutputResult(key, 0, "AVGEVM", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			// EVM and flatness pass an extra 0.0, and origin offset passes -1000.0 with two nulls.
			// These choose other ResultItem constructor overloads than the plain frequency error
			// item does.
			results.Add(new ResultItem(this.UniqueName,
				string.Format("QC_LTE_B{0}_EVM_{1}_{2}", band, modulationType, channel),
				tempResult, testItem, 0.0));

			// Parse the "Origin Offset" data
			key = DalbeVan.DataSetCollection.BuildTag("Origin Offset",null);
			if (!this.TryGetOutputResult(key, 0, "AVGORIGOFFSET", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			results.Add(new ResultItem(this.UniqueName,
				string.Format("QC_LTE_B{0}_ORIGIN_OFFSET_{1}", band, channel),
				tempResult, testItem, -1000.0, null, null));


			// Parse the "Spectrum Flatness" data
			key = DalbeVan.DataSetCollection.BuildTag("Spectrum Flatness",null);
			List<string> flatnessValues = new List<string> { "R1", "R2", "R12", "R21" };
			// Each flatness region is optional. A missing output is skipped with continue and no
			// ParseError, so between zero and four flatness items come out.
			foreach (string r in flatnessValues)
			{
				if (!(this.TryGetOutputResult(key, 0, "Spec Flat " + r, out tempResult, out tempErrorMessage)))
					continue;
				results.Add(new ResultItem(this.UniqueName,
					string.Format("QC_LTE_B{0}_SPECTRUM_FLATNESS_{1}_{2}", band, r, channel),
					tempResult, testItem, 0.0));
			}

			// The overall result is always added here, even when a message comes back. That
			// message is merged into errorMessage through util.errorBuilder rather than recorded
			// as a ParseError, so the caller can get both items and an error text.
			overallResult = GetOverallResult(groupTag, out tempErrorMessage);

			results.Add(overallResult);
			if (!String.IsNullOrEmpty(tempErrorMessage))
			{
				errorMessage = util.errorBuilder(errorMessage, tempErrorMessage);
			}
			return results;

		}
		/// <summary>
		/// Reads MP1, MP2 and total Tx power for one beam and channel from an unnamed collection,
		/// which must exist exactly once.
		/// </summary>
		public List<ResultItem> NR5GMaxPowerHandler(out string errorMessage)
		{
			List<ResultItem> results = new List<ResultItem>();
			errorMessage = string.Empty;
			string groupTag = "Unnamed DataSetCollection"; // assumption for this custom handler

			// look for one iteration, as expected
			if (this.NumDataCollections(groupTag) != 1)
			{
				// Here the handler sets its own message and returns the still-empty results list
				// rather than a new one.
				errorMessage = "Unexpected number of unnamed DataSetCollections in NR5G_MaxPower test";
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return results;
			}

			TestItem testItem;
			ResultItem overallResult;
			if (!GatherCommonTestData(groupTag, 0, out testItem, out overallResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			if (overallResult != null)
			{
				results.Add(overallResult);
				return results; // skip everything else
			}

			string bandText;
			// BAND is kept as a string and inserted into the name as read.
			if (!this.tryGetInputItem<string>(groupTag, 0, "BAND", out bandText, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			int txBeamId;
			if (!this.tryGetInputItem<int>(groupTag, 0, "TX BEAM ID", out txBeamId, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			int ptaArfcn;
			if (!this.tryGetInputItem<int>(groupTag, 0, "PTA ARFCN", out ptaArfcn, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			// Module and AG come from test parameters, not from the data set, and go into the name
			// as returned.
			string module = this.GetParameter("Module");
			string ag = this.GetParameter("AG");

			Result tempResult;
			// The output collection tag comes from the beam id: beam 2 gives "Tx Power Beam ID 2".
			// All three outputs are read from iteration 0 of it.
			string groupTagDecoration = String.Format("Tx Power Beam ID {0}", txBeamId);
			if (!this.TryGetOutputResult(groupTagDecoration, 0, "TxPwr_MP1", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			// Index {5} holds the MP label, placed before the beam and channel. For example, band
			// "n77", module "1", AG "0", beam 2 and ARFCN 650000 give
			// "NR5G_n77_MODULE1_AG0_TX_POWER_MP1_BEAM_2_CH_650000".
			string resultName = string.Format("NR5G_{0}_MODULE{1}_AG{2}_TX_POWER_{5}_BEAM_{3}_CH_{4}", bandText, module, ag, txBeamId, ptaArfcn, "MP1");
			results.Add(new ResultItem(this.UniqueName, resultName, tempResult, testItem));

			// A failure on MP2 or on the total returns an empty list without adding a ParseError.
			// The reason is then carried only in errorMessage, and the MP1 item is dropped as
			// well.
			if (!this.TryGetOutputResult(groupTagDecoration, 0, "TxPwr_MP2", out tempResult, out errorMessage))
			{
				return new List<ResultItem>();
			}
			resultName = string.Format("NR5G_{0}_MODULE{1}_AG{2}_TX_POWER_{5}_BEAM_{3}_CH_{4}", bandText, module, ag, txBeamId, ptaArfcn, "MP2");
			results.Add(new ResultItem(this.UniqueName, resultName, tempResult, testItem));

			if (!this.TryGetOutputResult(groupTagDecoration, 0, "TX POWER TOTAL", out tempResult, out errorMessage))
			{
				return new List<ResultItem>();
			}
			resultName = string.Format("NR5G_{0}_MODULE{1}_AG{2}_TX_MAX_POWER_BEAM_{3}_CH_{4}", bandText, module, ag, txBeamId, ptaArfcn);
			results.Add(new ResultItem(this.UniqueName, resultName, tempResult, testItem));

			return results;
		}
		/// <summary>
		/// Builds FBRx path gain, measured power and LSE items for every run of the FBRx Gain
		/// measurement collection.
		/// </summary>
		private List<ResultItem> QscLteConnectedResults(out string errorMessage)
		{
			List<ResultItem> results = new List<ResultItem>();
			errorMessage = string.Empty;
			string groupTag = "PARAMETERS: FBRx Gain";
			TestItem testItem = null;
			int numCollections = NumDataCollections(groupTag);
			// A missing parameters collection is not treated as an error; the method simply
			// returns no items.
			if (numCollections == 0)
			{
				return new List<ResultItem>();
			}

			ResultItem overallResult;
			if (!this.GatherCommonTestData(groupTag, 0, out testItem, out overallResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			int band = -1;
			int signalPath = -1;
			int channel = -1;
			int mode = -1;
			int gain_state = -1;
			// Band and signal path are read only when there is exactly one parameters collection.
			// Otherwise they stay -1 and show up in the names, as in "QSC_B-1_C-1_FBRX_...".
			if (numCollections == 1)
			{
				if (!this.tryGetInputItem<int>(groupTag, 0, "Band", out band, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
				if (!this.tryGetInputItem<int>(groupTag, 0, "Signal Path", out signalPath, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
			}

			// The measurement collection is required. Its absence is reported with a message
			// naming the tag, Name and ExtendedName.
			groupTag = "MEASUREMENTS: FBRx Gain";
			numCollections = NumDataCollections(groupTag);
			if (numCollections == 0)
			{
				errorMessage = "DataSetCollection " + groupTag + " not found in test " + Name + "/" + ExtendedName;
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			var collection = this.DataSetCollectionDictionary[groupTag];
			int numRuns = collection.NumDataSets;
			// Each data set gives three items named from that run's channel, mode and gain state.
			// For example, band 1, path 0, mode 2, channel 18300 and gain state 1 give
			// "QSC_B1_C0_FBRX_PTH_GAIN_MODE2_CH_18300_GS_1". A failure in any run discards every
			// run.
			for (int run = 0; run < numRuns; run++)
			{
				if (!this.tryGetInputItem<int>(groupTag, run, "Channel", out channel, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
				if (!this.tryGetInputItem<int>(groupTag, run, "FBRx Mode", out mode, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
				if (!this.tryGetInputItem<int>(groupTag, run, "FBRx Gain State", out gain_state, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}

				Result tempResult;
				if (!this.TryGetOutputResult(groupTag, run, "FBRx Path Gain", out tempResult, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
				string name = string.Format("QSC_B{0}_C{1}_FBRX_PTH_GAIN_MODE{2}_CH_{3}_GS_{4}",
					band, signalPath, mode, channel, gain_state);
				results.Add(new ResultItem(this.UniqueName, name, tempResult, testItem));
				if (!this.TryGetOutputResult(groupTag, run, "MeasuredTxPwr", out tempResult, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
				name = string.Format("QSC_B{0}_C{1}_FBRX_MEAS_PWR_MODE{2}_CH_{3}_GS_{4}",
					band, signalPath, mode, channel, gain_state);
				results.Add(new ResultItem(this.UniqueName, name, tempResult, testItem));
				if (!this.TryGetOutputResult(groupTag, run, "LSE", out tempResult, out errorMessage))
				{
					ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
					return new List<ResultItem>();
				}
				name = string.Format("QSC_B{0}_C{1}_FBRX_LSE_MODE{2}_CH_{3}_GS_{4}",
					band, signalPath, mode, channel, gain_state);
				results.Add(new ResultItem(this.UniqueName, name, tempResult, testItem, 0.0));

			}

			return results;
		}
		/// <summary>
		/// Describes the FBRx gain and Rx LNA calibration collections for CDMA and passes them to
		/// the generic helpers, one section after the other. Each DsItemName pairs a data set item
		/// name with a short tag string.
		/// </summary>
		private List<ResultItem> CdmaConnectedCalV2(out string errorMessage)
		{
			List<ResultItem> results = new List<ResultItem>();
			errorMessage = "";  // this is required b/c of a a call to GenericFBRxResults

			// handle FBRx Gain test results
			DscData fbRxParameters = new DscData("PARAMETERS: FBRx Gain");
			fbRxParameters.Inputs.Add(new DsItemName("Band", "B"));
			DscData fbRxMeasurements = new DscData("MEASUREMENTS: FBRx Gain");
			fbRxMeasurements.Inputs.Add(new DsItemName("FBRx Mode", "MOD"));
			fbRxMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			fbRxMeasurements.Inputs.Add(new DsItemName("FBRx Gain State", "GS"));
			fbRxMeasurements.Outputs.Add(new DsItemName("FBRx Path Gain", "PTH_GAIN"));
			fbRxMeasurements.Outputs.Add(new DsItemName("MeasuredTxPwr", "MEAS_PWR"));
			// LSE is the only FBRx output given the extra 0 and null arguments.
			fbRxMeasurements.Outputs.Add(new DsItemName("LSE", "LSE", 0, null));
			results.AddRange(this.GenericFBRxResults("CDMA", fbRxParameters, fbRxMeasurements, out errorMessage));
			// The helper's items have already been added to results at this point, but a non-empty
			// message makes the method return a new empty list, so they are discarded.
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			// handle results for RX LNA Calibration
			DscData rxLnaParameters = new DscData("PARAMETERS: Rx Gain Calibration Parameters");
			rxLnaParameters.Inputs.Add(new DsItemName("Band", "B"));
			// The item name is passed with its trailing space as written, and changing it changes
			// the key handed to the helper.
			rxLnaParameters.Inputs.Add(new DsItemName("RFM Device ", "RFM_DEV"));
			DscData rxLnaMeasurements = new DscData("MEASUREMENTS: Rx Gain Calibration Results");
			rxLnaMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			rxLnaMeasurements.Inputs.Add(new DsItemName("LNA State", "LNA"));
			rxLnaMeasurements.Outputs.Add(new DsItemName("AGC Offset", "AGC_OFFSET"));
			results.AddRange(this.GenericRxLnaResults("CDMA", rxLnaParameters, rxLnaMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			return results;
		}
		/// <summary>
		/// Works the same way as the CDMA version, but adds Signal Path with tag "SP" to the FBRx
		/// parameters and uses "LTE" as the technology string.
		/// </summary>
		private List<ResultItem> QscLteConnectedV2Results(out string errorMessage)
		{
			errorMessage = "";
			List<ResultItem> results = new List<ResultItem>();

			// handle FBRx Gain test results
			DscData fbRxParameters = new DscData("PARAMETERS: FBRx Gain");
			fbRxParameters.Inputs.Add(new DsItemName("Band", "B"));
			fbRxParameters.Inputs.Add(new DsItemName("Signal Path", "SP"));
			DscData fbRxMeasurements = new DscData("MEASUREMENTS: FBRx Gain");
			fbRxMeasurements.Inputs.Add(new DsItemName("FBRx Mode", "MOD"));
			fbRxMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			fbRxMeasurements.Inputs.Add(new DsItemName("FBRx Gain State", "GS"));
			fbRxMeasurements.Outputs.Add(new DsItemName("FBRx Path Gain", "PTH_GAIN"));
			fbRxMeasurements.Outputs.Add(new DsItemName("MeasuredTxPwr", "MEAS_PWR"));
			fbRxMeasurements.Outputs.Add(new DsItemName("LSE", "LSE", 0, null));
			results.AddRange(this.GenericFBRxResults("LTE", fbRxParameters, fbRxMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			// handle results for RX LNA Calibration
			DscData rxLnaParameters = new DscData("PARAMETERS: Rx Gain Calibration Parameters");
			rxLnaParameters.Inputs.Add(new DsItemName("Band", "B"));
			rxLnaParameters.Inputs.Add(new DsItemName("RFM Device ", "RFM_DEV"));
			DscData rxLnaMeasurements = new DscData("MEASUREMENTS: Rx Gain Calibration Results");
			rxLnaMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			rxLnaMeasurements.Inputs.Add(new DsItemName("LNA State", "LNA"));
			rxLnaMeasurements.Outputs.Add(new DsItemName("AGC Offset", "AGC_OFFSET"));
			results.AddRange(this.GenericRxLnaResults("LTE", rxLnaParameters, rxLnaMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			return results;
		}
		/// <summary>
		/// Works the same way for NR5G sub-6, adding Sub Band to both parameter sets and Signal
		/// Path to the Rx LNA parameters.
		/// </summary>
		private List<ResultItem> QscNr5gSub6ConnectedCalV2(out string errorMessage)
		{
			errorMessage = "";
			List<ResultItem> results = new List<ResultItem>();

			// handle FBRx Gain test results
			DscData fbRxParameters = new DscData("PARAMETERS: FBRx Gain");
			fbRxParameters.Inputs.Add(new DsItemName("Band", "B"));
			// Sub Band gets an empty tag string, unlike every other input here.
			fbRxParameters.Inputs.Add(new DsItemName("Sub Band", ""));
			DscData fbRxMeasurements = new DscData("MEASUREMENTS: FBRx Gain");
			fbRxMeasurements.Inputs.Add(new DsItemName("FBRx Mode", "MOD"));
			fbRxMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			fbRxMeasurements.Inputs.Add(new DsItemName("FBRx Gain State", "GS"));
			fbRxMeasurements.Outputs.Add(new DsItemName("FBRx Path Gain", "PTH_GAIN"));
			fbRxMeasurements.Outputs.Add(new DsItemName("MeasuredTxPwr", "MEAS_PWR"));
			fbRxMeasurements.Outputs.Add(new DsItemName("LSE", "LSE", 0, null));
			results.AddRange(this.GenericFBRxResults("NR5G_SUB6", fbRxParameters, fbRxMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			// handle results for RX LNA Calibration
			DscData rxLnaParameters = new DscData("PARAMETERS: Rx Gain Calibration Parameters");
			rxLnaParameters.Inputs.Add(new DsItemName("Band", "B"));
			rxLnaParameters.Inputs.Add(new DsItemName("Sub Band", ""));
			rxLnaParameters.Inputs.Add(new DsItemName("Signal Path", "SP"));
			rxLnaParameters.Inputs.Add(new DsItemName("RFM Device ", "RFM_DEV"));
			DscData rxLnaMeasurements = new DscData("MEASUREMENTS: Rx Gain Calibration Results");
			rxLnaMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			rxLnaMeasurements.Inputs.Add(new DsItemName("LNA State", "LNA"));
			rxLnaMeasurements.Outputs.Add(new DsItemName("AGC Offset", "AGC_OFFSET"));
			results.AddRange(this.GenericRxLnaResults("NR5G_SUB6", rxLnaParameters, rxLnaMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			return results;
		}
		/// <summary>
		/// Runs GenericTxLinearizerV2Results twice, once for the full-bias sweep and once for the
		/// APT sweep, with both passes sharing the same run info parameters.
		/// </summary>
		private List<ResultItem> QscNr5gSub6UnconnectedCalV2(out string errorMessage)
		{
			List<ResultItem> results = new List<ResultItem>();
			errorMessage = "";  // this is required b/c of a a call to GenericTxLinearizerV2Results

			// handle Full Bias Sweep results
			DscData runInfoParameters = new DscData("Tx Linearizer: Run Info");
			runInfoParameters.Inputs.Add(new DsItemName("Band", "B"));
			runInfoParameters.Inputs.Add(new DsItemName("Sub Band", ""));
			// The tag holds \d+ in regular-expression syntax in place of the bandwidth and
			// frequency numbers.
			DscData fullBiasMeasurements = new DscData("MEASUREMENTS: FULL Bias Tx Linearizer Sweep for BW \\d+ MHz Frequency \\d+");
			fullBiasMeasurements.Inputs.Add(new DsItemName("PA State", "PA"));
			fullBiasMeasurements.Inputs.Add(new DsItemName("TxAGC", "TXAGC"));
			fullBiasMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			// The full-bias and APT power outputs are the only items in this method given the -100
			// and 40 arguments.
			fullBiasMeasurements.Outputs.Add(new DsItemName("Power (Full Bias)", "PWR_FULL_BIAS", -100, 40));
			fullBiasMeasurements.Outputs.Add(new DsItemName("RGI Delta Power", "RGI_DELTA_PWR"));
			results.AddRange(this.GenericTxLinearizerV2Results("NR5G_SUB6", runInfoParameters, fullBiasMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			// handle Apt Sweep results
			DscData aptMeasurements = new DscData("MEASUREMENTS: APT Tx Linearizer Sweep for BW \\d+ MHz Frequency \\d+");
			aptMeasurements.Inputs.Add(new DsItemName("PA State", "PA"));
			aptMeasurements.Inputs.Add(new DsItemName("TxAGC", "TXAGC"));
			aptMeasurements.Inputs.Add(new DsItemName("Frequency", "F"));
			aptMeasurements.Outputs.Add(new DsItemName("AptPower", "APT_PWR", -100, 40));
			// Both sweeps use the RGI_DELTA_PWR tag even though their data set item names differ.
			aptMeasurements.Outputs.Add(new DsItemName("APT RGI Delta Power", "RGI_DELTA_PWR"));
			results.AddRange(this.GenericTxLinearizerV2Results("NR5G_SUB6", runInfoParameters, aptMeasurements, out errorMessage));
			if (!String.IsNullOrEmpty(errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}


			return results;
		}
		/// <summary>
		/// Reads the band from the XO calibration parameters and six outputs from iteration 0 of
		/// the measurements. Three of these are limit-checked in code, and a test-time item is
		/// added at the end.
		/// </summary>
		private List<ResultItem> QscRFCalXOCalResults(out string errorMessage)
		{
			List<ResultItem> results = new List<ResultItem>();
			errorMessage = string.Empty;
			string groupTag = "PARAMETERS: XO Calibration";
			TestItem testItem = null;
			int band = -1;

			// Set Some Params
			ResultItem overallResult;
			if (!this.GatherCommonTestData(groupTag, 0, out testItem, out overallResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}

			if (!this.tryGetInputItem<int>(groupTag, 0, "Band", out band, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}


			// Get the Measured Items
			groupTag = "MEASUREMENTS: XO Calibration";
			Result tempResult;
			String resultName;

			if (!this.TryGetOutputResult(groupTag, 0, "XO DC Cal State", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			// The first three items have fixed names without the band, and no PASS/FAIL is
			// computed for them.
			resultName = "XO_CAL_CURVE_COURSE_STATE";
			results.Add(new ResultItem(this.UniqueName, resultName,
				tempResult, testItem));

			if (!this.TryGetOutputResult(groupTag, 0, "XO Duty Cycle Cal State", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			resultName = "XO_CAL_DUTY_CYCLE_STATE";
			results.Add(new ResultItem(this.UniqueName, resultName,
				tempResult, testItem));

			if (!this.TryGetOutputResult(groupTag, 0, "XOTempInit", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			resultName = "XO_CAL_INITIAL_COURSE_STATE_TEMP";
			results.Add(new ResultItem(this.UniqueName, resultName,
				tempResult, testItem, 0.1));


			//read in CalCoeffC0
			if (!this.TryGetOutputResult(groupTag, 0, "CalCoeffC0", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			int CoeffC0Low = -8192;
			int CoeffC0High = 8192;
			// Both bounds are inclusive, so 8192 gives PASS and 8193 gives FAIL.
			string C0_LIMITS = tempResult.Value >= CoeffC0Low && tempResult.Value <= CoeffC0High ? "PASS" : "FAIL";
			string descriptor = "QC_B{0}_C0_XO_CAL_CALIBRATED_COEFF_C0";
			resultName = string.Format(descriptor, band);

			// The limits and the computed status string go into the item. Band 5 gives
			// "QC_B5_C0_XO_CAL_CALIBRATED_COEFF_C0".
			results.Add(new ResultItem(UniqueName, resultName, tempResult, testItem, CoeffC0Low, CoeffC0High, null, C0_LIMITS));


			//read in PostDCXOTrim

			if (!this.TryGetOutputResult(groupTag, 0, "PostDCXOTrim", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			int XOTrimLow = 0;
			int XOTrimHigh = 64;
			// The inclusive range is 0 to 64, so a trim of 64 passes and 65 fails.
			string XOTrim_LIMITS_S = tempResult.Value >= XOTrimLow && tempResult.Value <= XOTrimHigh ? "PASS" : "FAIL";
			descriptor = "QC_B{0}_C0_XO_CAL_CALIBRATED_COEFF_XO_TRIM";
			resultName = string.Format(descriptor, band);

			results.Add(new ResultItem(UniqueName, resultName, tempResult, testItem, XOTrimLow, XOTrimHigh, null, XOTrim_LIMITS_S));

			//read in PostDCXODCAdjust
			if (!this.TryGetOutputResult(groupTag, 0, "XO Duty cycle adjustment", out tempResult, out errorMessage))
			{
				ParseErrorList.Add(new ParseError(ExtendedName, errorMessage));
				return new List<ResultItem>();
			}
			int XODCAdjustLo = 0;
			int XODCAdjustHi = 256;
			// The inclusive range is 0 to 256, so 256 passes and 257 fails.
			string XODC_LIMITS_S = tempResult.Value >= XODCAdjustLo && tempResult.Value <= XODCAdjustHi ? "PASS" : "FAIL";
			descriptor = "QC_B{0}_C0_XO_CAL_DUTY_CYCLE_ADJUSTMENT";
			resultName = string.Format(descriptor, band);

			results.Add(new ResultItem(UniqueName, resultName, tempResult, testItem, XODCAdjustLo, XODCAdjustHi, null, XODC_LIMITS_S));

			//Test Time
			double testTimeToUse = this.Time.Duration.ToSeconds();
			int TestTimeLo = 0;
			int TestTimeHi = 100000;
			string TIME_LIMITS = testTimeToUse >= TestTimeLo && testTimeToUse <= TestTimeHi ? "PASS" : "FAIL";
			resultName = "QC_QSC_V5_LTE_INSTANCE_0_TEST_TIME";

			// This overload takes the limits, value and status directly instead of a Result. The
			// name is fixed and does not include the band.
			results.Add(new ResultItem(UniqueName, resultName, TestTimeLo, TestTimeHi, testTimeToUse, TIME_LIMITS, "", null));

			// No overall result is appended by this method.
			return results;

		}
	}
}
