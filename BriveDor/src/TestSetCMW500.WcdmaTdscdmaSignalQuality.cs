/*
 * Obtains WCDMA and TD-SCDMA transmitter signal quality results from the instrument over text
 * commands, reading the comma-separated fetch replies by fixed field position into result objects.
 * The public TD-SCDMA entry points parse the action name and retry a failing measurement with an
 * adjusted expected power. They then issue single Read calls until the requested number of
 * readings is collected. The private TD-SCDMA worker sends a channel-power-only request to a list
 * measurement, and any other request to the multi-evaluation path or, when TD-SCDMA testing is
 * unsupported or the modulation is CW, to a separate fallback measurement.
 * ConfigureMultiEvaluationMeasurement builds one command stack for the stored signal type and
 * writes it only when it differs from the stack kept in shared analyzer state. Fetch only queries
 * the instrument, so it relies on an earlier Initiate or Read having configured and started the
 * measurement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment;
using testapplication;

using ZendaZa;
using ZendaZa_WCDMA;
using Pritatro.NexTestEquipment.TestSet;
using WcdmaSignalQualityResults = ZendaZa_WCDMA.WcdmaSignalQualityResults;
using TdscdmaSignalQualityResults = ZendaZa_WCDMA.TdscdmaSignalQualityResults;
using SignalQualityResults = ZendaZa_WCDMA.SignalQualityResults;
using AclrResults = ZendaZa_WCDMA.AclrResults;

namespace BriveDor
{
	public partial class TestSetCMW500 : TestSet, IPowerMeter, IRfSignalGenerator, IRfSignalAnalyzer
	{
		#region WCDMA IRfSignalAnalyzer Methods

		// Gets the signal quality measreutements
		private WcdmaSignalQualityResults measureWcdmaSignalQuality(MeasureAction measureAction, int measureFlags)
		{
			// Get the default 'SignalQualityResults' discriminating union.
			WcdmaSignalQualityResults signalQualityResults = new WcdmaSignalQualityResults();
			// Both reply strings stay empty unless their query runs; the parse blocks below use
			// the same flag tests as the queries, so Read or Fetch never parses a reply that was
			// not fetched.
			string resultsString = string.Empty;
			string aclrResultString = string.Empty;

			// Read configures and starts the measurement and then falls through to the fetch step,
			// so it acts as Initiate plus Fetch in one call. Setup matches none of the branches
			// and returns an empty results object.
			if (measureAction == MeasureAction.Initiate || measureAction == MeasureAction.Read)
			{
				ConfigureMultiEvaluationMeasurement(measureFlags, 1);
				Write("INIT:WCDM:MEAS:MEV");
			}

			if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
			{
				// One averaged modulation query serves every modulation-derived flag, so it runs
				// once when any of the six bits is set.
				if ((measureFlags & (int)UMTSMeasureFlags.MeasureRmsAndPeakEvm) == (int)UMTSMeasureFlags.MeasureRmsAndPeakEvm ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureChannelPower) == (int)UMTSMeasureFlags.MeasureChannelPower ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureFrequencyError) == (int)UMTSMeasureFlags.MeasureFrequencyError ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureIqImbalance) == (int)UMTSMeasureFlags.MeasureIqImbalance ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureIqOriginOffset) == (int)UMTSMeasureFlags.MeasureIqOriginOffset ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasurePhaseError) == (int)UMTSMeasureFlags.MeasurePhaseError)
				{
					resultsString = Query("FETC:WCDM:MEAS:MEV:MOD:AVER?", (int)TestSetErrorCode.MeasureWcdmaSignalQualityFailed);
				}

				if ((measureFlags & (int)UMTSMeasureFlags.MeasureAclr) == (int)UMTSMeasureFlags.MeasureAclr)
				{
					// ACLR comes from a separate spectrum query, so a request with both ACLR and
					// modulation flags sends two queries.
					aclrResultString = Query("FETC:WCDM:MEAS:MEV:SPEC:AVER?", (int)TestSetErrorCode.MeasureWcdmaSignalQualityFailed);
				}
			}

			if (measureAction == MeasureAction.Read || measureAction == MeasureAction.Fetch)
			{
				if ((measureFlags & (int)UMTSMeasureFlags.MeasureRmsAndPeakEvm) == (int)UMTSMeasureFlags.MeasureRmsAndPeakEvm ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureChannelPower) == (int)UMTSMeasureFlags.MeasureChannelPower ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureFrequencyError) == (int)UMTSMeasureFlags.MeasureFrequencyError ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureIqImbalance) == (int)UMTSMeasureFlags.MeasureIqImbalance ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasureIqOriginOffset) == (int)UMTSMeasureFlags.MeasureIqOriginOffset ||
				    (measureFlags & (int)UMTSMeasureFlags.MeasurePhaseError) == (int)UMTSMeasureFlags.MeasurePhaseError)
				{
					// Field 0 of the modulation reply is an integrity code, and it is checked
					// before any other field of the same reply is stored.
					CheckSignalIntegrity((int)ParseValueFromList(resultsString, 0), true);
				}

				// Fields are read by fixed position in the averaged modulation reply: RMS and peak
				// EVM at 1 and 2, phase error at 5, origin offset at 7, imbalance at 8, frequency
				// error at 9 and channel power at 11.
				if ((measureFlags & (int)UMTSMeasureFlags.MeasureRmsAndPeakEvm) == (int)UMTSMeasureFlags.MeasureRmsAndPeakEvm)
				{
					signalQualityResults.RmsEvm = ParseValueFromList(resultsString, 1);
					signalQualityResults.PeakEvm = ParseValueFromList(resultsString, 2);
				}

				if ((measureFlags & (int)UMTSMeasureFlags.MeasureChannelPower) == (int)UMTSMeasureFlags.MeasureChannelPower)
				{
					((SignalQualityResults)signalQualityResults).CarrierChannelPower = ParseValueFromList(resultsString, 11);
				}

				// The ppm value is the Hz error divided by the stored analyzer frequency with no
				// further scaling; for example 97.5 Hz with a stored 1950 gives 0.05.
				if ((measureFlags & (int)UMTSMeasureFlags.MeasureFrequencyError) == (int)UMTSMeasureFlags.MeasureFrequencyError)
				{
					((SignalQualityResults)signalQualityResults).FrequencyErrorInHz = ParseValueFromList(resultsString, 9);
					((SignalQualityResults)signalQualityResults).FrequencyErrorInPpm = ((SignalQualityResults)signalQualityResults).FrequencyErrorInHz / this.rfSigAnlzStateFrequency;
				}

				if ((measureFlags & (int)UMTSMeasureFlags.MeasureIqImbalance) == (int)UMTSMeasureFlags.MeasureIqImbalance)
				{
					signalQualityResults.IqImbalance = ParseValueFromList(resultsString, 8);
				}

				if ((measureFlags & (int)UMTSMeasureFlags.MeasureIqOriginOffset) == (int)UMTSMeasureFlags.MeasureIqOriginOffset)
				{
					signalQualityResults.IqOriginOffset = ParseValueFromList(resultsString, 7);
				}

				if ((measureFlags & (int)UMTSMeasureFlags.MeasurePhaseError) == (int)UMTSMeasureFlags.MeasurePhaseError)
				{
					signalQualityResults.PhaseError = ParseValueFromList(resultsString, 5);
				}

				if ((measureFlags & (int)UMTSMeasureFlags.MeasureAclr) == (int)UMTSMeasureFlags.MeasureAclr)
				{
					// The spectrum reply carries its own integrity code in field 0, so it is
					// checked separately from the modulation reply.
					CheckSignalIntegrity((int)ParseValueFromList(aclrResultString, 0), true);

					AclrResults aclrResults = new AclrResults(2, 0);
					// Each adjacent-channel value is made relative by subtracting the field-1
					// power: with field 1 at 23 and field 3 at -20, the first lower entry becomes
					// -43. The lower pair is taken from fields 3 then 2 and the upper pair from
					// fields 4 then 5.
					double txPower = ParseValueFromList(aclrResultString, 1);

					aclrResults.AclrLowerUtraChannels[0] = ParseValueFromList(aclrResultString, 3) - txPower;
					aclrResults.AclrLowerUtraChannels[1] = ParseValueFromList(aclrResultString, 2) - txPower;
					aclrResults.AclrUpperUtraChannels[0] = ParseValueFromList(aclrResultString, 4) - txPower;
					aclrResults.AclrUpperUtraChannels[1] = ParseValueFromList(aclrResultString, 5) - txPower;
					signalQualityResults.Aclr = aclrResults;
				}
			}

			// Only the fields whose flags were set are filled; the rest keep the values a new
			// results object starts with.
			return signalQualityResults;
		}

		#endregion

		#region TDSCDMA IRfSignalAnalyzer Methods

		// See base-class comments for method description
		public override TdscdmaSignalQualityResults MeasureTdscdmaSignalQuality(
			string strMeasureAction,
			int measureFlags)
		{
		TdscdmaSignalQualityResults signalQualityResults = null;
		
		// Call the 'MeasureTdscdmaSignalQuality' overload, which supports the specification of multiple readings, and that
		// returns a list of results.
		var listSignalQualityResults = 
			this.MeasureTdscdmaSignalQuality(strMeasureAction, measureFlags, 1);
		
		// Null comes back when the list overload returns null or an empty list, as Setup and
		// Initiate on the multi-evaluation path do; otherwise only the first reading is kept.
		if (listSignalQualityResults != null && listSignalQualityResults.Count > 0)
			{
			signalQualityResults = listSignalQualityResults[0];
			}
		
		return signalQualityResults;
		}
		
		/// <summary>
		/// Measures the TDSCDMA signal quality measure action through a text interface.
		/// </summary>
		/// <param name="strMeasureAction">String measureAction that represent the measurement action to be taken
		/// (setup measurement, initiate measurement, fetch measurement results)</param>
		/// <param name="measureFlags">flags that represent which tdma measurements should be made (evm, ...)</param>
		/// <param name="numberOfReadings">the number of readings requested</param>
		/// <returns>The signal quality measurement results.</returns>
		public override List<TdscdmaSignalQualityResults> MeasureTdscdmaSignalQuality(
		  string strMeasureAction,
		  int measureFlags,
		  int numberOfReadings)
		  {
			// Enum.Parse matches the action name case-sensitively and throws ArgumentException for
			// a name that is not a MeasureAction member, before any instrument command is sent.
			MeasureAction measureAction = (MeasureAction)Enum.Parse(typeof(MeasureAction), strMeasureAction);

			List<TdscdmaSignalQualityResults> signalQualityResults = null;
			int loopCount = 0;
			// The first pass plus up to 10 adjusted retries gives at most 11 attempts; a
			// qualifying failure on the eleventh pass is rethrown.
			int maxAdjustCount = 10;
			bool measurementCompleted = false;

			// Only for TX measure power and measure action initiate pass in the number of readings requested to determine how
			// many measurements are expected to be measured.
			int convertedNumberOfReadings = numberOfReadings;

			// reset tried powers so the attempt count is defaulted on every method invocation
			rfSigAnlzStateExpectedPowersTried.Clear();

			// Example: 3 readings with EVM flags becomes 1 here, so the loop gets one reading and
			// the top-up step below adds two Read calls. 3 readings with exactly the channel-power
			// flag stay 3 and go to the list measurement in one call. The test is equality, so
			// channel power combined with any other bit counts as a non-power request.
			if (numberOfReadings > 1 && measureFlags != (int)TDSCDMAMeasureFlags.MeasureChannelPower)
			{
				// For TX power measurements the convertedNumberOfReadings stays the same as the numberOfReadings
				// (i.e. don't do "measureTdscdmaSignalQuality" in a loop.. do it all at once).
				//
				// Otherwise, we do it in blocks of 1... because (EVM measurements) only returns one measurement of results at a time.
				convertedNumberOfReadings = 1;
			}

			// The loop has no count limit of its own; it ends on a completed pass or by the
			// rethrow in the catch block, because every qualifying failure either continues within
			// the retry limit or falls through to that rethrow.
			while (true)
			{
				loopCount++;

				try
				{
					// Only the first pass uses the caller's action; every retry runs Initiate then
					// Fetch, so a retried Setup or Initiate call comes back with fetched results
					// instead of what its first pass would have returned.
					if (loopCount == 1)
					{
						// The first time through the loop try to get the signal quality measurement.
						signalQualityResults = measureTdscdmaSignalQuality(measureAction, measureFlags, convertedNumberOfReadings);
					}
					else
					{
						// Subsequent tries of the loop require initiating and fetching the signal quality measurement.  
						// The number of retries after the first measureTdscdmaSignalQuality is set to 10.
						measureTdscdmaSignalQuality(MeasureAction.Initiate, measureFlags, convertedNumberOfReadings);
						signalQualityResults = measureTdscdmaSignalQuality(MeasureAction.Fetch, measureFlags, convertedNumberOfReadings);
					}

					measurementCompleted = true;
				}
				catch (TestSetException tsex)
				{
					// Handle specific exception types that this particular phone (CMW) might throw.
					if (tsex.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterOutOfRange ||
						tsex.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterInvalidSignalIntegrity ||
						tsex.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterMeasureFailed)
					{
						// Only the three listed codes are retried. Any other TestSetException, and
						// a listed one once loopCount passes 10, falls through to the abort below.
						// Exceptions of other types leave the method without the abort.
						if (loopCount <= maxAdjustCount)
						{
							// Adjust the expected power before the measurement is initiated and fetched again.
							if (tsex.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterMeasureFailed)
							{
								// A measure-failed code also gets a reference check before the
								// expected power is adjusted; the adjustment receives the pass
								// number and the limit of 10.
								Check10MHzReference();
							}

							AdjustExpectedPower(tsex.ErrorCode, loopCount, maxAdjustCount);
							continue;
						}
					}

					// The abort is sent on every path that gives up, and any failure of the abort
					// itself is swallowed, so the original exception is the one that reaches the
					// caller.
					try
					{
						// we've failed to get the measurement for any reason... abort the
						// measurement so we can re-start it
						Write("ABORt:TDSC:MEAS:MEV");
					}
					catch
					{
					}

					// On the give-up path a measure-failed code gets one more reference check
					// after the abort, before the exception is rethrown.
					if (tsex.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterMeasureFailed)
					{
						Check10MHzReference();
					}

					throw tsex;
				}

				if (measurementCompleted == true)
				{
					break;
				}
			}

			// Top-up applies only to Fetch and Read, since Setup and Initiate return no readings.
			// Each extra reading is a full single Read through the worker, outside the retry loop,
			// so a failure here reaches the caller without adjustment or abort.
			if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
			{
				//if the requested number of readings aren't returned, continue to fetch until all readings are returned.
				if (signalQualityResults != null)
				{
					// The count starts from what the loop already returned: if it returned 1 of 3
					// readings, two Read calls follow; if the list already holds 3 or more,
					// nothing is added.
					for (int readingCount = signalQualityResults.Count; readingCount < numberOfReadings; readingCount++)
					{
						List<TdscdmaSignalQualityResults> signalQualityRsultsList = measureTdscdmaSignalQuality(MeasureAction.Read, measureFlags, 1);
						signalQualityResults.Add(signalQualityRsultsList[0]);
					}
				}
			}
			return signalQualityResults;
		}

		/// <summary>
		/// Returns one TD-SCDMA reading, or a list of channel-power readings, as a list. The list
		/// is null when nothing is produced, as for Setup or Initiate on the multi-evaluation path
		/// or a null channel-power result.
		/// </summary>
		private List<TdscdmaSignalQualityResults> measureTdscdmaSignalQuality(MeasureAction measureAction, int measureFlags, int numberOfReadings)
		{
			List<TdscdmaSignalQualityResults> signalQualityResultsList = null;

			// Get the default 'SignalQualityResults' discriminating union.
			TdscdmaSignalQualityResults signalQualityResults = new TdscdmaSignalQualityResults();

			String resultsAverageString = String.Empty;
			String aclrResultString = String.Empty;
			string powerVsTimeResultsCurrentString = string.Empty;

			// The public overload above passes 1 here unless the request is channel power alone,
			// and its top-up calls pass 1, so its calls never reach this throw.
			if (numberOfReadings > 1 && measureFlags != (int)TDSCDMAMeasureFlags.MeasureChannelPower)
			{
				throw new TestSetException((TestSetErrorCode)WirelessTestErrorCode.InvalidParameter, "Number of readings > 1 is not supported in MeasureTdscdmaSignalQuality when measuring more than just power.", TraceEventType.Critical);
			}

			// Channel power alone goes to the list measurement with over/under-range adjustment
			// turned off, so MeasureChannelPower makes a single pass.
			if (measureFlags == (int)TDSCDMAMeasureFlags.MeasureChannelPower)
			{
				List<object> results = this.MeasureChannelPower(measureAction, numberOfReadings, false);
				if (results != null)
				{
					signalQualityResultsList = new List<TdscdmaSignalQualityResults>(results.Count);
					foreach (object o in results)
					{
						// Each returned object is cast to the TD-SCDMA result type, and an element
						// of another type throws InvalidCastException. A null list from the list
						// measurement is returned as null.
						signalQualityResultsList.Add((TdscdmaSignalQualityResults)o);
					}
				}

				return signalQualityResultsList;
			}

			// The multi-evaluation path is used only when TD-SCDMA testing is supported and the
			// stored modulation is not CW; if either condition fails, the request goes to the
			// fallback measurement at the end.
			if (IsTestingSupported(SignalType.TD_SCDMA) && rfSigAnlzStateModulation != Modulation.CW)
			{
				// Turn on all the measurements desired before we initiate the measurement.
				if (measureAction == MeasureAction.Setup || measureAction == MeasureAction.Initiate || measureAction == MeasureAction.Read)
				{
					// Configuration is sent for Setup, Initiate and Read, but only Initiate and
					// Read start the measurement, so Setup leaves the instrument configured
					// without starting it and returns a null list.
					ConfigureMultiEvaluationMeasurement(measureFlags, null, 1);

					if (measureAction != MeasureAction.Setup)
					{
						Write("INIT:TDSC:MEAS:MEV");
					}
				}

				if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
				{
					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm) == (int)TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureChannelPower) == (int)TDSCDMAMeasureFlags.MeasureChannelPower ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureFrequencyError) == (int)TDSCDMAMeasureFlags.MeasureFrequencyError ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureIqImbalance) == (int)TDSCDMAMeasureFlags.MeasureIqImbalance ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureIqOriginOffset) == (int)TDSCDMAMeasureFlags.MeasureIqOriginOffset ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasurePeakChipPowerError) == (int)TDSCDMAMeasureFlags.MeasurePeakChipPowerError ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasurePhaseError) == (int)TDSCDMAMeasureFlags.MeasurePhaseError)
					{
						// These queries pass InvalidParameter as their error code, whereas the
						// WCDMA method passes MeasureWcdmaSignalQualityFailed.
						resultsAverageString = Query("FETC:TDSC:MEAS:MEV:MOD:AVER?", (int)WirelessTestErrorCode.InvalidParameter);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureAclr) == (int)TDSCDMAMeasureFlags.MeasureAclr)
					{
						aclrResultString = Query("FETC:TDSC:MEAS:MEV:SPEC:AVER?", (int)WirelessTestErrorCode.InvalidParameter);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasurePowerVsTime) == (int)TDSCDMAMeasureFlags.MeasurePowerVsTime)
					{
						// This is the limit pass/fail reply. The per-region power values come from
						// a second query issued later, only while the PvT results are parsed.
						powerVsTimeResultsCurrentString = Query("FETC:TDSC:MEAS:MEV:LIM:PVT:FAIL?", (int)WirelessTestErrorCode.InvalidParameter);
					}             
				}

				if (measureAction == MeasureAction.Read || measureAction == MeasureAction.Fetch)
				{
					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm) == (int)TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureChannelPower) == (int)TDSCDMAMeasureFlags.MeasureChannelPower ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureFrequencyError) == (int)TDSCDMAMeasureFlags.MeasureFrequencyError ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureIqImbalance) == (int)TDSCDMAMeasureFlags.MeasureIqImbalance ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasureIqOriginOffset) == (int)TDSCDMAMeasureFlags.MeasureIqOriginOffset ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasurePeakChipPowerError) == (int)TDSCDMAMeasureFlags.MeasurePeakChipPowerError ||
						(measureFlags & (int)TDSCDMAMeasureFlags.MeasurePhaseError) == (int)TDSCDMAMeasureFlags.MeasurePhaseError)
					{
						CheckSignalIntegrity((int)ParseValueFromList(resultsAverageString, 0), true);
					}

					// Field positions match the WCDMA reply except frequency error, which is read
					// from field 10 here instead of 9, and the peak code domain power error, which
					// is read from field 13.
					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm) == (int)TDSCDMAMeasureFlags.MeasureRmsAndPeakEvm)
					{
						signalQualityResults.RmsEvm = ParseValueFromList(resultsAverageString, 1);
						signalQualityResults.PeakEvm = ParseValueFromList(resultsAverageString, 2);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureChannelPower) == (int)TDSCDMAMeasureFlags.MeasureChannelPower)
					{
						((SignalQualityResults)signalQualityResults).CarrierChannelPower = ParseValueFromList(resultsAverageString, 11);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureFrequencyError) == (int)TDSCDMAMeasureFlags.MeasureFrequencyError)
					{
						((SignalQualityResults)signalQualityResults).FrequencyErrorInHz = ParseValueFromList(resultsAverageString, 10);
						((SignalQualityResults)signalQualityResults).FrequencyErrorInPpm = ((SignalQualityResults)signalQualityResults).FrequencyErrorInHz / this.rfSigAnlzStateFrequency;
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureIqImbalance) == (int)TDSCDMAMeasureFlags.MeasureIqImbalance)
					{
						signalQualityResults.IqImbalance = ParseValueFromList(resultsAverageString, 8);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureIqOriginOffset) == (int)TDSCDMAMeasureFlags.MeasureIqOriginOffset)
					{
						signalQualityResults.IqOriginOffset = ParseValueFromList(resultsAverageString, 7);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasurePeakChipPowerError) == (int)TDSCDMAMeasureFlags.MeasurePeakChipPowerError)
					{
						signalQualityResults.PeakCodeDomainPowerError = ParseValueFromList(resultsAverageString, 13);
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasurePhaseError) == (int)TDSCDMAMeasureFlags.MeasurePhaseError)
					{
						signalQualityResults.PhaseError = ParseValueFromList(resultsAverageString, 5);
					}

					// ACLR is built exactly as in the WCDMA method: each of fields 2 to 5 minus
					// the field-1 power.
					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasureAclr) == (int)TDSCDMAMeasureFlags.MeasureAclr)
					{
						CheckSignalIntegrity((int)ParseValueFromList(aclrResultString, 0), true);

						AclrResults aclrResults = new AclrResults(2/*lower*/, 0/*higher*/);
						double txPower = ParseValueFromList(aclrResultString, 1);

						aclrResults.AclrLowerUtraChannels[0] = ParseValueFromList(aclrResultString, 3) - txPower;
						aclrResults.AclrLowerUtraChannels[1] = ParseValueFromList(aclrResultString, 2) - txPower;
						aclrResults.AclrUpperUtraChannels[0] = ParseValueFromList(aclrResultString, 4) - txPower;
						aclrResults.AclrUpperUtraChannels[1] = ParseValueFromList(aclrResultString, 5) - txPower;
						signalQualityResults.Aclr = aclrResults;
					}

					if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasurePowerVsTime) == (int)TDSCDMAMeasureFlags.MeasurePowerVsTime)
					{
						// check signal integrity of currently fetched measurements
						int sigIntCurrent = (int)ParseValueFromList(powerVsTimeResultsCurrentString, 0);

						CheckSignalIntegrity(sigIntCurrent, true);

						// check pass/fail of currently fetched measurements
						// PVT LIST 0 - NAME,SIGINT,OVERALL,MARGIN,MASK  
						//
						// PASS Means the limit checks have passed.
						// FAIL Means the limit checks have failed.
						// MARgin Means the limit checks have passed, but does not allow the PASS limit to occur.
						// NONE Indicates that the value for the specified limit checks is out of the valid range.
						string sPvtStatusCurrent = ParseStringFromList(powerVsTimeResultsCurrentString, 1);
						// The comparisons include the trailing newline, so only a status field
						// exactly equal to PASS or FAIL followed by a newline sets
						// PowerVsTimeStatus. MARgin, NONE or a status without the newline leave it
						// at the value a new results object starts with.
						if (sPvtStatusCurrent == "PASS\n")
						{
							signalQualityResults.PowerVsTimeStatus = ZendaZa.MeasurementStatus.Passed;
						}
						else if (sPvtStatusCurrent == "FAIL\n")
						{
							signalQualityResults.PowerVsTimeStatus = ZendaZa.MeasurementStatus.Failed;
						}

						// PVT CUR - <0> No Errors
						// <1> - Max power in leading transmit off region [dBm]
						// <2> - Max power in leading ramping region [dBm]
						// <3> - Max power in trailing transmit off region [dBm]
						// <4> - Margin value for the PASS limit [dB]
						// <5> - Mask value for the FAIL limit [dB]
						powerVsTimeResultsCurrentString = Query("FETC:TDSC:MEAS:MEV:PVT:CURR?", (int)WirelessTestErrorCode.InvalidParameter);
						string[] listCurrentValue = powerVsTimeResultsCurrentString.Split(new char[] { ',' });
						// Fewer than four fields means the region values are missing, and the
						// method throws MeasureFailed with an empty message.
						if (listCurrentValue.Length >= 4)
						{
							signalQualityResults.PowerVsTimeMaxChipPowerInLeadingTransmitOffRegion = Convert.ToDouble(listCurrentValue[1], CultureInfo.InvariantCulture);
							signalQualityResults.PowerVsTimeMaxChipPowerInLeadingRampingRegion = Convert.ToDouble(listCurrentValue[2], CultureInfo.InvariantCulture);
							signalQualityResults.PowerVsTimeMaxChipPowerInTrailingTransmitOffRegion = Convert.ToDouble(listCurrentValue[3], CultureInfo.InvariantCulture);

							string sPvsChkStatus = "";
							// The thresholds, -65 dBm for both transmit-off regions and -50 dBm
							// for the ramping region, only choose the PASSED or FAILED word
							// written to the log. They do not change PowerVsTimeStatus, which
							// comes from the instrument's limit reply alone; for example, -48.2 in
							// the ramping region logs FAILED even when the instrument reported
							// PASS.
							if (signalQualityResults.PowerVsTimeMaxChipPowerInLeadingTransmitOffRegion <= -65)
							{
								sPvsChkStatus = "PASSED";
							}
							else
							{
								sPvsChkStatus = "FAILED";
							}
							Testapplication.Logger.LogMessage("PowerVsTime", string.Format("PowerVsTimeMaxChipPowerInLeadingTransmitOffRegion = {0:0.00} dBm  {1}", signalQualityResults.PowerVsTimeMaxChipPowerInLeadingTransmitOffRegion,
									 sPvsChkStatus), TraceEventType.Information);

							if (signalQualityResults.PowerVsTimeMaxChipPowerInLeadingRampingRegion <= -50)
							{
								sPvsChkStatus = "PASSED";
							}
							else
							{
								sPvsChkStatus = "FAILED";
							}
							Testapplication.Logger.LogMessage("PowerVsTime", string.Format("PowerVsTimeMaxChipPowerInLeadingRampingRegion = {0:0.00} dBm  {1}",
									 signalQualityResults.PowerVsTimeMaxChipPowerInLeadingRampingRegion,
									 sPvsChkStatus), TraceEventType.Information);

							if (signalQualityResults.PowerVsTimeMaxChipPowerInTrailingTransmitOffRegion <= -65)
							{
								sPvsChkStatus = "PASSED";
							}
							else
							{
								sPvsChkStatus = "FAILED";
							}
							Testapplication.Logger.LogMessage("PowerVsTime", string.Format("PowerVsTimeMaxChipPowerInTrailingTransmitOffRegion = {0:0.00} dBm  {1}",
									 signalQualityResults.PowerVsTimeMaxChipPowerInTrailingTransmitOffRegion,
									 sPvsChkStatus), TraceEventType.Information);
						}
						else
						{
							throw new TestSetException((TestSetErrorCode)WirelessTestErrorCode.MeasureFailed, "", TraceEventType.Error);
						}

						//if PASS, then skip over saving file to decrease latency
						if (signalQualityResults.PowerVsTimeStatus == ZendaZa.MeasurementStatus.Failed)
						{
							//get current results
							powerVsTimeResultsCurrentString = Query("FETC:TDSC:MEAS:MEV:TRAC:PVT:CURR?", (int)WirelessTestErrorCode.InvalidParameter);
							// Only a Failed status leads to the trace query and the file save; a
							// status left unset by the comparison above also skips both. The trace
							// query overwrites the same string a third time.
							SavePowerVsTimeTraceDataToFile(SignalType.TD_SCDMA, rfSigAnlzStateBand, rfSigAnlzStateChannel, powerVsTimeResultsCurrentString, true);
						}
					}

					// numberOfReadings is at most 1 on this path because of the guard above, and
					// the list always holds the single result object.
					signalQualityResultsList = new List<TdscdmaSignalQualityResults>(numberOfReadings);

					signalQualityResultsList.Add(signalQualityResults);
				}
			}
			else
			{
				// In the fallback, the fresh results object is passed to
				// MeasureSignalQualityWithoutMultiEvaluationMeasurementOption along with a state
				// control built from the flags. That same object is returned as the only list
				// element for every action, Setup and Initiate included.
				MeasureSignalQualityWithoutMultiEvaluationMeasurementOption(SignalType.TD_SCDMA,
					measureAction,
					new TdscdmaMeasurementStateControl(measureFlags),
					signalQualityResults);

				signalQualityResultsList = new List<TdscdmaSignalQualityResults>();
				signalQualityResultsList.Add(signalQualityResults);
			}

			return signalQualityResultsList;
		}

		/// <summary>
		/// Runs the channel-power list measurement and initiates it again with an adjusted expected
		/// power when the list manager records an out-of-range or invalid-integrity error. With
		/// adjustment disabled the limit is 0, so exactly one pass runs; with it enabled, passes 1
		/// to 15 may each ask for a retry, giving at most 16 passes. The recorded error is not
		/// thrown here: the list from the last fetch is returned, or null when the action does not
		/// fetch.
		/// </summary>
		private List<object> MeasureChannelPower(MeasureAction measureAction, int numberOfReadings, bool adjustExpectedPowerDueToOverUnderRange)
		{
			List<object> channelPowerResultsList = null;
			int loopCount = 0;

			// By default don't adjust the power if under/over range occurs for Tx Power measurements.
			int overUnderAdjustCount = 15;
			bool overUnderRetry = false;

			if (adjustExpectedPowerDueToOverUnderRange == false)
			{
				overUnderAdjustCount = 0;
			}

			do
			{
				loopCount++;
				// The flag is reset at the start of each pass, so a retry happens only when this
				// pass records a qualifying error within the limit.
				overUnderRetry = false;

				if (measureAction != MeasureAction.Fetch)
				{
					// Every action except Fetch, Setup included, builds uplink parameters from the
					// stored analyzer state with only channel power selected, and then initiates
					// the list measurement.
					var mscMeasurementSelection = (GeneralPurposeMeasurementStateControl)MeasurementStateControl.Create(this.rfSigAnlzStateSignalType);
					mscMeasurementSelection.DoChannelPower = true;
					List<UplinkParameter> uplinkParameters = UplinkParameter.ToList(numberOfReadings,
																	rfSigAnlzStateSignalType,
																	rfSigAnlzStateRfBand,
																	rfSigAnlzStateFrequency,
																	rfSigAnlzStateExpectedPower,
																	rfSigAnlzStateModulation,
																	rfSigAnlzStateSignalBurstingState,
																	mscMeasurementSelection,
																	rfSigAnlzStateBandwidth,
																	rfSigAnlzStateLteTddUplinkDownlinkConfig,
																	rfSigAnlzStateTdscdmaFirstActiveUplinkTimeslot);

					this.ListMeasurementInitiate(uplinkParameters, null, null, MeasurementSetupScheme.NewSchemeMultiEvaluation, this.rfSigAnlzStateMeasurementCoordination);
				}

				if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
				{
					channelPowerResultsList = this.ListMeasurementFetch();//UL, DL, etc
				}

				// The integrity error is read after every pass, including an Initiate-only pass
				// that fetched nothing.
				if (ListMeasurementManager.IntegrityErrorException != null)
				{
					// On each retry adjust the "rfSigAnlzStateExpectedPower" used in the ListMeasurement.  We do this because the uplink power is sometimes
					// reported as being out of range for certain power levels.   This is especially true when the voltage supply is kept too low.
					if (ListMeasurementManager.IntegrityErrorException.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterOutOfRange ||
						ListMeasurementManager.IntegrityErrorException.ErrorCode == (TestSetErrorCode)WirelessTestErrorCode.RfTesterInvalidSignalIntegrity)
					{
						if (loopCount <= overUnderAdjustCount)
						{
							AdjustExpectedPower(ListMeasurementManager.IntegrityErrorException.ErrorCode, loopCount, overUnderAdjustCount);
							overUnderRetry = true;
						}
					}
				}
			}
			while (overUnderRetry == true && loopCount <= overUnderAdjustCount);

			return channelPowerResultsList;
		}

		/// <summary>
		/// Builds one command stack: the measure-state command first, then settings for the stored
		/// signal type. Signal types are tested in the order LTE, CDMA, WCDMA, TD-SCDMA, WLAN, and
		/// the first match wins. The scheme defaults to signal-quality limit checks and switches to
		/// plain multi-evaluation only for an exact single-flag request: spectrum emission mask on
		/// LTE, channel power on the others. WLAN and unmatched types keep error code 0 for the
		/// final write, and an unmatched type sends only the measure-state command.
		/// </summary>
		private void ConfigureMultiEvaluationMeasurement(int measureFlags, MeasurementStateControl measurementStateControl, int numberOfReadings)
		{
			MeasurementSetupScheme multiEvalSetupScheme = MeasurementSetupScheme.NewSchemeSignalQualityLimitChecks;

			CommandStack commandStack = new CommandStack();
			TestSetErrorCode testSetErrCode = 0;

			commandStack.Add(this.BuildConfigureMultiEvaluationMeasureStatesCommand(measureFlags, measurementStateControl));

			if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType))
			{
				// target set errorcode
				testSetErrCode = TestSetErrorCode.MeasureChannelPowerFailed;

				if (measureFlags == (int)LTEMeasureFlags.MeasureSpectrumEmissionMask)
				{
					multiEvalSetupScheme = MeasurementSetupScheme.NewSchemeMultiEvaluation;
				}

				Trigger trigger = new Trigger(rfSigAnlzStateSignalType,
												multiEvalSetupScheme,
												MeasurePowerMode.Average,
												rfSigAnlzStateMeasurementCoordination,
												rfSigAnlzStateModulation,
												rfSigAnlzStateSignalBurstingState,
												0,
												rfSigAnlzStateExpectedPower,
												rfSigAnlzStateExpectedPower,
												UserMarginForExpectedPower);

				commandStack.Add(trigger.ToCommandStack());

				//Even though average counts are set, they aren't used in LTE
				//This behavior could be observed by using the Windows Application 
				//and toggling Average between 1, 2 and 200. The LTE measurements 
				//still take about 20 seconds each
				int averageCounts = -1;

				// Average count is 20 when any of the ACLR, EVM or spectral flatness bits is set,
				// 1 for exactly channel power, and 2 otherwise. The power count below is half of
				// it by integer division, so 20 gives 10, 2 gives 1 and 1 gives 0.
				if ((measureFlags & (int)LTEMeasureFlags.MeasureAclr) == (int)LTEMeasureFlags.MeasureAclr ||
						(measureFlags & (int)LTEMeasureFlags.MeasureEvm) == (int)LTEMeasureFlags.MeasureEvm ||
						(measureFlags & (int)LTEMeasureFlags.MeasureSpectralFlatness) == (int)LTEMeasureFlags.MeasureSpectralFlatness)
				{
					averageCounts = 20; //set 20 average
				}
				else if (measureFlags == (int)LTEMeasureFlags.MeasureChannelPower)
				{
					averageCounts = 1; //set 1 average for Tx power
				}
				else
				{
					averageCounts = 2; //set 2 average for Tx power
				}

				if (rfSigAnlzStateSignalType == SignalType.LTE_FDD)
				{
					// For LTE FDD the reading count goes into the middle of the subframe command
					// unchanged; for example, 3 readings sends MSUB 0,3,0.
					commandStack.Add(string.Format("CONF:LTE:MEAS:MEV:MSUB 0,{0},0", numberOfReadings));
				}
				else if (rfSigAnlzStateSignalType == SignalType.LTE_TDD)
				{
					// total number of uplink subframes
					int totalUplink = Conversion.GetLteTddTotalUplinkSubframesPerFrame(rfSigAnlzStateLteTddUplinkDownlinkConfig);

					// The ceiling test rejects any count above the number of uplink subframes in
					// one frame: with 2 uplink subframes, 2 readings gives 1 and passes, while 3
					// gives 2 and throws NotSupportedException. numberOfReadings must also be at
					// least 1, since index numberOfReadings - 1 is read below.
					if ((int)Math.Ceiling((double)numberOfReadings / totalUplink) > 1)
					{
						throw new NotSupportedException(string.Format("ConfigureMultiEvaluationMeasurement currently does not support number of readings > total active uplink sub-frames in one frame for LTE-TDD.  LTE-TDD uplink/downlink config value is {0} which means there are {1} uplinks in one frame and number of readings is set to {2}.", rfSigAnlzStateLteTddUplinkDownlinkConfig, totalUplink, numberOfReadings));
					}
					else
					{
						// The command takes the last needed uplink index plus 1, then the first
						// index unshifted: if the indexes were 2, 3, 7, 8 and 2 readings were
						// requested, it sends MSUBframes 0,4,2.
						List<int> uplinkSubframeIndexes = Conversion.GetLteTddUplinkSubframeIndexes(rfSigAnlzStateLteTddUplinkDownlinkConfig);

						// CMW500 starts counting sub-frames at 1 where as in the region files within TAP we start counting at 0.  So need to add 1 to match within TAP and CMW500.
						commandStack.Add(string.Format("CONFigure:LTE:MEAS:MEValuation:MSUBframes 0,{0},{1}", uplinkSubframeIndexes[numberOfReadings - 1] + 1, uplinkSubframeIndexes[0]));
					}
				}

				// configure the counts
				commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:SPECtrum:ACLR 2");
				commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:SPECtrum:SEMask 2");
				commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:MODulation " + averageCounts.ToString());
				commandStack.Add("CONFigure:LTE:MEAS:MEValuation:SCOunt:POWer " + (averageCounts / 2).ToString());
			}
			else if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType))
			{
				// target set errorcode
				testSetErrCode = TestSetErrorCode.SetCdmaTxSignalQualityMeasurementFailed;

				// CDMA tests the flags against the UMTS values for both channel power and ACLR.
				if (measureFlags == (int)UMTSMeasureFlags.MeasureChannelPower)
				{
					multiEvalSetupScheme = MeasurementSetupScheme.NewSchemeMultiEvaluation;
				}

				commandStack.Add("CONF:CDMA:MEAS:MEV:SCO:MOD 1");
				commandStack.Add("CONF:CDMA:MEAS:MEV:SCO:SPEC 1");

				Trigger trigger = new Trigger(rfSigAnlzStateSignalType,
								multiEvalSetupScheme,
								MeasurePowerMode.Average,
								this.rfSigAnlzStateMeasurementCoordination,
								this.rfSigAnlzStateModulation,
								this.rfSigAnlzStateSignalBurstingState,
								0,
								this.rfSigAnlzStateExpectedPower,
								this.rfSigAnlzStateExpectedPower,
								UserMarginForExpectedPower);

				commandStack.Add(trigger.ToCommandStack());

				if ((measureFlags & (int)UMTSMeasureFlags.MeasureAclr) == (int)UMTSMeasureFlags.MeasureAclr)
				{
					// Value param list:  2
					// Unit    param list: dB
					// List item 1 - Center to Center offset for first Upper and Lower CDMA Adjacent Channels
					// List item 2 - Center to Center offset for first Upper and Lower Alternate Adjacent Channels
					string cdmaAclrSetting = string.Empty;
					// The band is compared as a string against enum member names, so the stored
					// band must match a name such as Cell or PCS exactly. Any other band throws
					// InvalidFrequency, and nothing from this stack is sent.
					if ((this.rfSigAnlzStateBand == RfBand.Cell.ToString()) ||
						(this.rfSigAnlzStateBand == RfBand.AFCell.ToString()) ||
						(this.rfSigAnlzStateBand == RfBand.MCell.ToString()))
					{
						cdmaAclrSetting = "0.885,1.98,OFF,OFF,OFF,OFF,OFF,OFF,OFF,OFF";
					}
					else if ((this.rfSigAnlzStateBand == RfBand.PCS.ToString()) ||
								(this.rfSigAnlzStateBand == RfBand.AFPCS.ToString()) ||
								(this.rfSigAnlzStateBand == RfBand.MPCS.ToString()) ||
								(this.rfSigAnlzStateBand == RfBand.PAMR.ToString()) ||
								(this.rfSigAnlzStateBand == RfBand.BC15.ToString()))
					{
						cdmaAclrSetting = "1.25,1.98,OFF,OFF,OFF,OFF,OFF,OFF,OFF,OFF";
					}
					else
					{
						throw new TestSetException((TestSetErrorCode)WirelessTestErrorCode.InvalidFrequency, string.Format("RF band '{0}' is not a supported in MeasureAclr.", this.rfSigAnlzStateBand), TraceEventType.Critical);
					}

					commandStack.Add("CONF:CDMA:MEAS:MEV:ACP:FOFFsets " + cdmaAclrSetting);
				}
			}
			else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType))
			{
				// target set errorcode
				testSetErrCode = TestSetErrorCode.SetWcdmaTxSignalQualityMeasurementFailed;

				// WCDMA sets modulation and spectrum statistic counts of 1 and a trigger built
				// from the stored expected power; unlike CDMA, it adds no ACLR offsets.
				if (measureFlags == (int)UMTSMeasureFlags.MeasureChannelPower)
				{
					multiEvalSetupScheme = MeasurementSetupScheme.NewSchemeMultiEvaluation;
				}

				commandStack.Add("CONF:WCDM:MEAS:MEV:SCO:MOD 1");
				commandStack.Add("CONF:WCDM:MEAS:MEV:SCO:SPEC 1");

				Trigger trigger = new Trigger(rfSigAnlzStateSignalType,
								multiEvalSetupScheme,
								MeasurePowerMode.Average,
								this.rfSigAnlzStateMeasurementCoordination,
								this.rfSigAnlzStateModulation,
								this.rfSigAnlzStateSignalBurstingState,
								0,
								this.rfSigAnlzStateExpectedPower,
								this.rfSigAnlzStateExpectedPower,
								UserMarginForExpectedPower);

				commandStack.Add(trigger.ToCommandStack());
			}
			else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
			{
				// target set errorcode
				testSetErrCode = TestSetErrorCode.SetTdscdmaTxSignalQualityMeasurementFailed;

				if (measureFlags == (int)TDSCDMAMeasureFlags.MeasureChannelPower)
				{
					multiEvalSetupScheme = MeasurementSetupScheme.NewSchemeMultiEvaluation;
				}

				// These four statistic counts of 1 are sent whichever flags were requested.
				commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:MOD 1");
				commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:SPEC 1");
				commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:PVT 1");
				commandStack.Add("CONF:TDSC:MEAS:MEV:SCO:BER 1");

				Trigger trigger = new Trigger(rfSigAnlzStateSignalType,
								multiEvalSetupScheme,
								MeasurePowerMode.Average,
								this.rfSigAnlzStateMeasurementCoordination,
								this.rfSigAnlzStateModulation,
								this.rfSigAnlzStateSignalBurstingState,
								0,
								this.rfSigAnlzStateExpectedPower,
								this.rfSigAnlzStateExpectedPower,
								UserMarginForExpectedPower);

				commandStack.Add(trigger.ToCommandStack());

				//HSUPA and High Speed EDCH, need to change number of frame to 1.
				commandStack.Add("CONF:TDSC:MEAS:MEV:NFR 1");        

				commandStack.Add("CONF:TDSC:MEAS:MEV:PSL 2");
				commandStack.Add("CONF:TDSC:MEAS:MEV:SSL 2");

				// The HDAL settings are set to -50 and 50 only when the PvT bit is set, and turned
				// OFF otherwise.
				if ((measureFlags & (int)TDSCDMAMeasureFlags.MeasurePowerVsTime) == (int)TDSCDMAMeasureFlags.MeasurePowerVsTime)
				{
					commandStack.Add("CONF:TDSC:MEAS:MEV:HDAL -50");
					commandStack.Add("CONF:TDSC:MEAS:MEV:HDAL:DIFF 50");
				}
				else
				{
					commandStack.Add("CONF:TDSC:MEAS:MEV:HDAL OFF");
				}
			}
			else if (rfSigAnlzStateSignalType == SignalType.WLAN)
			{
				// WLAN keeps the default limit-check scheme and error code 0, and its own settings
				// do not depend on measureFlags.
				Trigger trigger = new Trigger(rfSigAnlzStateSignalType,
								multiEvalSetupScheme,
								MeasurePowerMode.Average,
								this.rfSigAnlzStateMeasurementCoordination,
								this.rfSigAnlzStateModulation,
								this.rfSigAnlzStateSignalBurstingState,
								0,
								this.rfSigAnlzStateExpectedPower,
								this.rfSigAnlzStateExpectedPower,
								UserMarginForExpectedPower);

				commandStack.Add(trigger.ToCommandStack());

				commandStack.Add("CONF:WLAN:MEAS:MEV:SCO:MOD 1");               //Mod statistical count
				commandStack.Add("CONF:WLAN:MEAS:MEV:COMP:TRAC:PHAS ON");       //phase Traking
				commandStack.Add("CONF:WLAN:MEAS:MEV:COMP:TRAC:TIM ON");        //timing Traking
				commandStack.Add("CONF:WLAN:MEAS:MEV:COMP:TRAC:LEV ON");        //Level Traking
				commandStack.Add("CONF:WLAN:MEAS:MEV:COMP:CEST PAYL");
				commandStack.Add("CONF:WLAN:MEAS:MEV:COMP:SKIP 0, 0");          //skip number of symbol
				commandStack.Add("CONF:WLAN:MEAS:MEV:DEM:FFT:OFFS AUTO");       //Offset mode FFT
				commandStack.Add("CONF:WLAN:MEAS:MEV:SCO:TSM 1");               // count TSM
				commandStack.Add("CONF:WLAN:MEAS:MEV:TSM:TROT 0.0001");         // Timing offset
				commandStack.Add("CONF:WLAN:MEAS:MEV:TSM:AFFT 5");              // adjacent FFT
				commandStack.Add("CONF:WLAN:MEAS:MEV:TSM:OBWP ON");             // Mask Flag
			}

			// The stack is written with OPC verification only when != reports a difference from
			// the last stored stack, and it then becomes the stored stack. A new stack object is
			// built on every call, so a repeated configuration is skipped only if CommandStack's
			// != compares contents.
			if (commandStack != rfSigAnlzStateMultiEvaluationSetupScheme)
			{
				WriteWithOpcVerify(commandStack.ToString(), (int)testSetErrCode);

				rfSigAnlzStateMultiEvaluationSetupScheme = commandStack;
			}
		}
		#endregion

	}
}
