/*
 * Runs an LTE nonsignaling test step on a test set: it prepares calibration factors, sets up the
 * generator and analyzer for a connection and then for measurements, collects uplink signal
 * quality readings, and checks the final values against limits. The constructor builds one
 * MeasureProcess per measured quantity from the parameter object bm. MeasureUplinkQuality feeds
 * instrument readings into those processes until each requested result reports done.
 * EvaluateAndLogResults then reads their FinalMeasurement values, together with the BLER,
 * throughput and spectrum flatness properties, and throws if any limit check did not pass. The
 * calibration helpers temporarily move bm.ChannelIndex, which is shared state for every other
 * method here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using MeasureProcessing;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;
using Calc;
using ZendaZa;
using Moto = ZendaZa;


using Log = Moto.Log;

namespace BriveDor
{
    /// <summary>
    /// LTE variant of Nonsignaling, for both FDD and TDD. All configuration comes from bm. Each
    /// MeasureProcess field keeps its readings and done state between calls until it is cleared.
    /// </summary>
    public class LteNonsignaling : Nonsignaling
    {
        #region --- Private Variables ---
        /// <summary>
        /// Holds the same parameter object passed to the base constructor, typed as
        /// LteNonsignalingParameters so the LTE fields can be reached. Its ChannelIndex,
        /// DownlinkPowerIndex and LimitIndex select the per-channel values and limits used below.
        /// </summary>
        protected LteNonsignalingParameters bm = null;
        // Measurement processes (Filtering, threshold setting, calibration)
        protected MeasureProcess TxPowerMeasProcess;
        /// <summary>
        /// Cleared and checked for instability in MeasureUplinkQuality, but no method here passes
        /// it a reading.
        /// </summary>
        protected MeasureProcess TxCurrentMeasProcess;

        protected MeasureProcess FreqErrorMeasProcess;
        protected MeasureProcess IqOriginOffsetMeasProcess;
        protected MeasureProcess EvmMeasProcess;
        /// <summary>
        /// The six ACLR processes are all built from the same AlcrMeasureProcess parameters, but as
        /// separate instances. That way each adjacent channel, upper or lower and UTRA or EUTRA,
        /// tracks its own readings and its own done state.
        /// </summary>
        protected MeasureProcess AclrUpperUtra1MeasProcess;
        protected MeasureProcess AclrUpperUtra2MeasProcess;
        protected MeasureProcess AclrUpperEutra1MeasProcess;
        protected MeasureProcess AclrLowerUtra1MeasProcess;
        protected MeasureProcess AclrLowerUtra2MeasProcess;
        protected MeasureProcess AclrLowerEutra1MeasProcess;
        /// <summary>
        /// No method here clears this process or gives it readings; EvaluateAndLogResults only
        /// reads its FinalMeasurement.
        /// </summary>
        protected MeasureProcess RssiMeasureProcess;
        #endregion

        #region ---Classes Internal to LteNonsignaling---
        #endregion

        #region ---Internal Classes Accessors---
        /// <summary>
        /// Uses the runtime type's full name, so a derived class logs under its own name rather
        /// than LteNonsignaling.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }
        #endregion

        #region ---Properties---

        /// <summary>
        /// Only read here, by EvaluateAndLogResults when MeasureBler is Yes; the caller has to set
        /// it beforehand.
        /// </summary>
        public double BlerFinalReading { get; set; }
        /// <summary>
        /// Only read here, by EvaluateAndLogResults when MeasureThroughput is Yes; the caller has
        /// to set it beforehand.
        /// </summary>
        public double DownlinkThroughput { get; set; }
        /// <summary>
        /// Receives the whole result struct from the first reading in MeasureUplinkQuality that
        /// still has the SpectrumFlatness flag set. If that flag was never requested, it keeps its
        /// previous value.
        /// </summary>
        public ZendaZa.LteSignalQualityResultsStruct SpectrumFlatnessResults { get; set; }
        #endregion
        #region ---Constructor & Destructor---

        public LteNonsignaling(LteNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            // bm is assigned first because every process below is built from one of its parameter
            // sets.
            bm = inputParameters;
            TxPowerMeasProcess = new MeasureProcess(bm.TxPowerMeasureProcess);
            TxCurrentMeasProcess = new MeasureProcess(bm.TxCurrentMeasureProcess);
            FreqErrorMeasProcess = new MeasureProcess(bm.FreqErrorMeasureProcess);
            IqOriginOffsetMeasProcess = new MeasureProcess(bm.IqOriginOffsetMeasureProcess);
            EvmMeasProcess = new MeasureProcess(bm.EvmMeasureProcess);
            // The same ACLR parameters go to all six ACLR processes, so they share criteria and
            // limits but keep separate reading state.
            AclrUpperUtra1MeasProcess = new MeasureProcess(bm.AlcrMeasureProcess);
            AclrUpperUtra2MeasProcess = new MeasureProcess(bm.AlcrMeasureProcess);
            AclrUpperEutra1MeasProcess = new MeasureProcess(bm.AlcrMeasureProcess);
            AclrLowerUtra1MeasProcess = new MeasureProcess(bm.AlcrMeasureProcess);
            AclrLowerUtra2MeasProcess = new MeasureProcess(bm.AlcrMeasureProcess);
            AclrLowerEutra1MeasProcess = new MeasureProcess(bm.AlcrMeasureProcess);
            RssiMeasureProcess = new MeasureProcess(bm.RssiMeasureProcess);
        }

        #endregion
        #region ---Event Handlers---

        #endregion
        #region ---Events---

        #endregion
        #region ---Methods---

        /// <summary>
        /// Walks bm.ChannelIndex from 0 up to TotalChannels - 1. At each index it looks up the
        /// downlink and uplink cal factors for the channels bm reports, logs them, and writes them
        /// back to the cal table as "model,band,direction,channel,value" lines. After the loop it
        /// fetches the band's SFR and SGA strings into the ref arguments.
        /// </summary>
        protected void ObtainLteCalFactor(ref string SFR, ref string SGA)
        {
            // The loop changes bm.ChannelIndex and reads bm.DownlinkChannel and bm.UplinkChannel
            // after each change, so the caller's index is saved here and restored at the end.
            int oldChannelIndex = bm.ChannelIndex;
            try
            {
                bm.ChannelIndex = 0;
                while (bm.ChannelIndex < bm.TotalChannels)
                {
                    // Both values start at double.MinValue and are filled through ref. Whatever
                    // value is present after the lookups is what gets logged and stored.
                    double uplinkCalFactor = double.MinValue;
                    double downlinkCalFactor = double.MinValue;
                    // Both lookups are keyed with LTE_FDD as the signal type, whatever
                    // bm.SignalType holds, and with strModel. The stored lines use device.Model
                    // instead.
                    rfCalTable.GetCalFactor(strModel, SignalType.LTE_FDD.ToString(), bm.Band.ToString(), (int)bm.DownlinkChannel, RfDirection.Downlink.ToString(), ref downlinkCalFactor);
                    rfCalTable.GetCalFactor(strModel, SignalType.LTE_FDD.ToString(), bm.Band.ToString(), (int)bm.UplinkChannel, RfDirection.Uplink.ToString(), ref uplinkCalFactor);
                    double downlinkCalToLog = downlinkCalFactor;
                    double uplinkCalToLog = uplinkCalFactor;
                    Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + bm.Band.ToString() + ",Downlink," + bm.DownlinkChannel + "," + String.Format("{0:0.00}", downlinkCalToLog), TraceEventType.Information);
                    // The value is written with two decimals, so a factor of -20.456 is stored as
                    // "-20.46". Each pass adds one downlink line and one uplink line.
                    rfCalTable.StoreCalFactor(device.Model + "," + bm.Band.ToString() + ",Downlink," + bm.DownlinkChannel + "," + String.Format("{0:0.00}", downlinkCalToLog));
                    Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + bm.Band.ToString() + ",Uplink," + bm.UplinkChannel + "," + String.Format("{0:0.00}", uplinkCalToLog), TraceEventType.Information);
                    rfCalTable.StoreCalFactor(device.Model + "," + bm.Band.ToString() + ",Uplink," + bm.UplinkChannel + "," + String.Format("{0:0.00}", uplinkCalToLog));
                    bm.ChannelIndex++;
                }
                // Called once, after all channels are done; the strings depend only on model,
                // signal type and band, not on the channel.
                rfCalTable.GetWCDMACalFactor(strModel, SignalType.LTE_FDD.ToString(), bm.Band.ToString(), ref SFR, ref SGA);
            }
            catch (Exception)
            {
                // Rethrows with the original stack. On this path the restore below is skipped, so
                // bm.ChannelIndex stays at the index that failed.
                throw;
            }
            // Restores the index only after a run with no exception.
            bm.ChannelIndex = oldChannelIndex;
        }

        public override void SetupTestSetForConnection()
        {
            string SFR = "";
            string SGA = "";
            if (bm.EnableCalibration == YesNoParameter.Yes)
            {
                // The same -20 default is used for both directions and is stored as "-20.00" for
                // the current downlink and uplink channels.
                double defaultTxCalFactor = -20;
                double defaultRxCalFactor = -20;
                Moto.Log.Info(TAG, "Calibration is Running, give default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, defaultTxCalFactor, defaultRxCalFactor);
            }
            else
            {
                if (bm.EstablishConnection == YesNoParameter.Yes)
                {
                    Moto.Log.Info(TAG, "To Establish Connection, check any cal factor available, if not, use default value to set up Connection.");
                    try
                    {
                        rfCalTable.GetWCDMACalFactor(strModel, bm.SignalType.ToString(), bm.Band.ToString(), ref SFR, ref SGA);
                        Moto.Log.Info(TAG, "Cal factor available in Cal file:" + SFR + "," + SGA);
                    }
                    catch (Exception)
                    {
                       
                        double defaultTxCalFactor = -20;
                        double defaultRxCalFactor = -20;
                        Moto.Log.Info(TAG, "No cal factor available in cal file, build default cal factor to set up connection. defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);
                        BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, defaultTxCalFactor, defaultRxCalFactor);
                    }
                    SFR = string.Empty; SGA = string.Empty;
                }
            }

            // Runs whichever branch was taken, including when neither calibration nor connection
            // is enabled. Any exception it throws leaves this method before the test set is
            // touched.
            rfCalTable.GetWCDMACalFactor(strModel, bm.SignalType.ToString(), bm.Band.ToString(), ref SFR, ref SGA);
            Testapplication.Logger.LogMessage(MethodBase.GetCurrentMethod().Name, String.Format("SFR:{0}, SGA:{1}", SFR, SGA), TraceEventType.Information);
            // The instrument is set up only when a connection is wanted or a direction is
            // measured; otherwise the method only deals with the cal table. The generator is
            // always configured in that case, and the analyzer only for uplink measurements.
            if ((bm.EstablishConnection == YesNoParameter.Yes) || (bm.IsDownlinkBeingMeasured) || (bm.IsUplinkBeingMeasured))
            {
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Setting up test set for connection...", TraceEventType.Information);

                //-- Set up generator (for establishing connection)
                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetSignalType(bm.SignalType.ToString());
                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetWaveform(Modulation.ARB.ToString(), bm.DownlinkARBFile);
                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetBand(bm.Band.ToString(), SFR, SGA);

                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetChannel((int)bm.DownlinkChannel);
                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetAmplitudeOutputPower(bm.DownlinkPowerForConnection);

                //-- Set up analyzer (for establishing connection)
                if (bm.IsUplinkBeingMeasured)
                {
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetSignalType(bm.SignalType.ToString());
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetBand(bm.Band.ToString(), SFR, SGA);
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetChannel((int)bm.UplinkChannel);
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetBandwidth((int)bm.UplinkBandwidth);
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetExpectedPower(bm.UplinkExpectedPower);
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetMeasurementCoordination(MeasurementCoordinationType.Synchronous.ToString());
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetLteCellId(bm.CellId);
                    ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetLteUplinkActiveResourceBlocks(bm.UplinkTotalActiveResourceBlocks, bm.UplinkActiveResourceBlockStartIndex);
                    // Only TDD needs the uplink-downlink and special subframe configuration; FDD
                    // skips it.
                    if (bm.SignalType == SignalType.LTE_TDD)
                    {
                        ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetLteTddConfiguration((bm.UplinkDownlinkConfiguration).ToString(), (bm.SpecialSubframeConfiguration).ToString());
                    }
                }

                // Logged with TraceEventType.Stop to close the block opened by the Information
                // message above.
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Set up test set for connection completed.", TraceEventType.Stop);
            }
        }

        /// <summary>
        /// Writes exactly two cal table lines for the current bm channels: the Rx factor under
        /// Downlink and the Tx factor under Uplink. For example, with -20 the downlink line ends in
        /// ",Downlink,&lt;channel&gt;,-20.00". Each line is also logged before it is stored.
        /// </summary>
        protected void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string model, double defaultTxCalFactor, double defaultRxCalFactor)
        {

            // Entry and exit are logged under TAG, and each stored line is also logged under
            // "RF_CAL".
            Moto.Log.Info(TAG, "In method " + MethodBase.GetCurrentMethod().Name);
            Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", model + "," + bm.Band.ToString() + ",Downlink," + bm.DownlinkChannel + "," + String.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
            rfCalTable.StoreCalFactor(model + "," + bm.Band.ToString() + ",Downlink," + bm.DownlinkChannel + "," + String.Format("{0:0.00}", defaultRxCalFactor));
            Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", model + "," + bm.Band.ToString() + ",Uplink," + bm.UplinkChannel + "," + String.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
            rfCalTable.StoreCalFactor(model + "," + bm.Band.ToString() + ",Uplink," + bm.UplinkChannel + "," + String.Format("{0:0.00}", defaultTxCalFactor));
            Moto.Log.Info(TAG, "End method " + MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Runs after the connection setup, which set the generator's band, channel and connection
        /// power. This step changes only what differs for measuring: an optional carrier
        /// aggregation carrier, the measurement downlink power and, for uplink, expected power and
        /// modulation.
        /// </summary>
        public override void SetupTestSetForMeasurement()
        {
            Testapplication.Logger.LogMessage(logEquipName, "", "Setting up test set for measurement...", TraceEventType.Information);

            // Any band other than NONE moves the generator to the secondary component carrier
            // band and channel. The band is set with empty SFR and SGA strings.
            if (bm.CaSccBand != RfBand.NONE)
            {
                // This message and the one below bracket only the carrier aggregation retune.
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Setting generator to carrier aggregation secondary component carrier...", TraceEventType.Information);
                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetBand(bm.CaSccBand.ToString(), "", "");
                ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetChannel((int)bm.CaSccDownlinkChannel);
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Set generator to carrier aggregation secondary component carrier completed.", TraceEventType.Information);
            }

            ((ZendaZa.IRfSignalGenerator)testSet).IRfSignalGeneratorSetAmplitudeOutputPower(bm.DownlinkPowerForMeasurements);

            // The analyzer is touched only when uplink is measured, matching the connection setup,
            // which configured it under the same condition.
            if (bm.IsUplinkBeingMeasured)
            {
                ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetExpectedPower(bm.UplinkExpectedPower);
                // Converts bm.UplinkModulation to Modulation by name. Enum.Parse throws
                // ArgumentException if that name is not a Modulation member, and the parsed value
                // is only turned back into a string.
                Modulation Modulation = (Modulation)Enum.Parse(typeof(Modulation), bm.UplinkModulation.ToString());
                ((ZendaZa.IRfSignalAnalyzer)testSet).IRfSignalAnalyzerSetModulation(Modulation.ToString());
            }

            // Logged with TraceEventType.Stop to close the block opened at the start of the
            // method.
            Testapplication.Logger.LogMessage(logEquipName, "", "Set up test set for measurement completed.", TraceEventType.Stop);
        }

        /// <summary>
        /// Keeps a bitmask of the uplink results still needed. Each reading goes to the processes
        /// whose bit is still set, and a bit is cleared once its process reports done. The loop
        /// stops when the mask reaches 0, then the method throws for the first process that ended
        /// unstable. Readings come from one batch fetch first, if the batch size is above 1, and
        /// then from single fetches.
        /// </summary>
        public override void MeasureUplinkQuality()
        {
            Moto.Log.Info(TAG, "In Method " + MethodBase.GetCurrentMethod().Name);
            // A local copy, so clearing bits as results finish leaves bm.UplinkMeasurementFlags
            // unchanged for later calls.
            int uplinkMeasurementFlags =bm.UplinkMeasurementFlags;
            Boolean completeMeas = false;
            // If the flags start at 0, the loop runs once with this default struct, feeds no
            // process, and ends at once.
            ZendaZa.LteSignalQualityResultsStruct measurements = new ZendaZa.LteSignalQualityResultsStruct(); ;
            List<ZendaZa.LteSignalQualityResultsStruct> listMeas = null;
            //// Reconfigure power limit if there are interpolation to be performed
            if ((bm.TxPowerMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec) || (bm.TxPowerMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec))
            {
                // Only with more than one spec entry is the Tx power process rebuilt with the
                // limits at bm.LimitIndex. The new process replaces the one from the constructor
                // and stays in the field for later calls. Other criteria skip this step.
                if (bm.TxPowerSpec.Length > 1)
                {
                    MeasureProcessing.MeasureProcessParameters TxPowerMeasParamCopy = bm.TxPowerMeasureProcess;
                    TxPowerMeasParamCopy.LimitMeasCode = bm.TxPowerSpec[bm.LimitIndex].MeasCode;
                    TxPowerMeasParamCopy.HighLimit = bm.TxPowerSpec[bm.LimitIndex].HighLimit;
                    TxPowerMeasParamCopy.LowLimit = bm.TxPowerSpec[bm.LimitIndex].LowLimit;
                    TxPowerMeasProcess = new MeasureProcess(TxPowerMeasParamCopy);
                }
            }

            // Clearing drops readings and done states left from an earlier call, so the loop
            // starts fresh for every result it can feed. The RSSI process is not part of this.
            TxPowerMeasProcess.ClearMeasurement();
            TxCurrentMeasProcess.ClearMeasurement();
            FreqErrorMeasProcess.ClearMeasurement();
            IqOriginOffsetMeasProcess.ClearMeasurement();
            EvmMeasProcess.ClearMeasurement();
            AclrUpperUtra1MeasProcess.ClearMeasurement();
            AclrUpperUtra2MeasProcess.ClearMeasurement();
            AclrUpperEutra1MeasProcess.ClearMeasurement();
            AclrLowerUtra1MeasProcess.ClearMeasurement();
            AclrLowerUtra2MeasProcess.ClearMeasurement();
            AclrLowerEutra1MeasProcess.ClearMeasurement();

            // Batch size: EVM and frequency error take priority, and Tx power and ACLR count only
            // if neither gave a nonzero value. Example: EVM needs 3 and frequency error needs 5,
            // so the size is 5, even if Tx power wants 10. Without those two, Tx power 4 and ACLR
            // 2 give 4.
            int iReadingsToMeetCriteria = 0;

            if ((bm.MeasureEvm == YesNoParameter.Yes) && (bm.EvmMeasureProcess.ReadingsToMeetCriteria > iReadingsToMeetCriteria))
                iReadingsToMeetCriteria = bm.EvmMeasureProcess.ReadingsToMeetCriteria;

            if ((bm.MeasureFreqError == YesNoParameter.Yes) && (bm.FreqErrorMeasureProcess.ReadingsToMeetCriteria > iReadingsToMeetCriteria))
                iReadingsToMeetCriteria = bm.FreqErrorMeasureProcess.ReadingsToMeetCriteria;

            if (iReadingsToMeetCriteria == 0)
            {
                if ((bm.MeasureTxPower == YesNoParameter.Yes) && (bm.TxPowerMeasureProcess.ReadingsToMeetCriteria > iReadingsToMeetCriteria))
                    iReadingsToMeetCriteria = bm.TxPowerMeasureProcess.ReadingsToMeetCriteria;

                if ((bm.MeasureAclr == YesNoParameter.Yes) && (bm.AlcrMeasureProcess.ReadingsToMeetCriteria > iReadingsToMeetCriteria))
                    iReadingsToMeetCriteria = bm.AlcrMeasureProcess.ReadingsToMeetCriteria;
            }

            // A batch of that many readings is requested only when more than one is needed. With 0
            // or 1, every pass of the loop makes its own single request.
            if (iReadingsToMeetCriteria > 1)
            {
                ((ZendaZa.IRfSignalAnalyzer)testSet).MeasureLteSignalQuality(MeasureAction.Initiate.ToString(), uplinkMeasurementFlags, iReadingsToMeetCriteria);
                listMeas = ((ZendaZa.IRfSignalAnalyzer)testSet).MeasureLteSignalQuality(MeasureAction.Fetch.ToString(), uplinkMeasurementFlags, iReadingsToMeetCriteria);
            }

            do
            {
                // Batch readings are taken from the front, one per pass. Once the list is empty,
                // the loop falls back to single requests made with the current, possibly narrowed,
                // flags.
                if ((listMeas != null) && (listMeas.Count > 0))
                {
                    measurements = listMeas[0];
                    listMeas.RemoveAt(0);
                }
                else
                {
                    // With no flags set, which can only happen on the first pass, no request is
                    // sent and the default struct is processed.
                    if (uplinkMeasurementFlags > 0)
                        ((ZendaZa.IRfSignalAnalyzer)testSet).MeasureLteSignalQuality(MeasureAction.Initiate.ToString(), uplinkMeasurementFlags);
                    if (uplinkMeasurementFlags > 0)
                        measurements = ((ZendaZa.IRfSignalAnalyzer)testSet).MeasureLteSignalQuality(MeasureAction.Fetch.ToString(), uplinkMeasurementFlags);
                }

                //Process Tx Power
                if ((uplinkMeasurementFlags & (int)LteSignalQualityMeasurementFlags.CarrierChannelPower) == (int)LteSignalQualityMeasurementFlags.CarrierChannelPower)
                    TxPowerMeasProcess.ProcessNextReading(measurements.CarrierChannelPower);

                //Process Frequency Error
                if ((uplinkMeasurementFlags & (int)LteSignalQualityMeasurementFlags.FrequencyError) == (int)LteSignalQualityMeasurementFlags.FrequencyError)
                    FreqErrorMeasProcess.ProcessNextReading(measurements.FrequencyErrorInPpm);

                //Process IQ Origin Offset
                if ((uplinkMeasurementFlags & (int)LteSignalQualityMeasurementFlags.IqOriginOffset) == (int)LteSignalQualityMeasurementFlags.IqOriginOffset)
                    IqOriginOffsetMeasProcess.ProcessNextReading(measurements.IqOriginOffset);

                //Process EVM
                if ((uplinkMeasurementFlags & (int)LteSignalQualityMeasurementFlags.Evm) == (int)LteSignalQualityMeasurementFlags.Evm)
                    EvmMeasProcess.ProcessNextReading(measurements.RmsEvm);

                //Process ACLR
                if ((uplinkMeasurementFlags & (int)LteSignalQualityMeasurementFlags.Aclr) == (int)LteSignalQualityMeasurementFlags.Aclr)
                {
                    // The Aclr bit stays set until all six ACLR processes are done. These guards
                    // stop a finished process from getting more readings while the others are
                    // still running.
                    if (AclrUpperUtra1MeasProcess.MeasurementDone == false)
                        AclrUpperUtra1MeasProcess.ProcessNextReading(measurements.Aclr.AclrUpperUtraChannels[0]);
                    if (AclrUpperUtra2MeasProcess.MeasurementDone == false)
                        AclrUpperUtra2MeasProcess.ProcessNextReading(measurements.Aclr.AclrUpperUtraChannels[1]);
                    if (AclrUpperEutra1MeasProcess.MeasurementDone == false)
                        AclrUpperEutra1MeasProcess.ProcessNextReading(measurements.Aclr.AclrUpperEutraChannels[0]);
                    if (AclrLowerUtra1MeasProcess.MeasurementDone == false)
                        AclrLowerUtra1MeasProcess.ProcessNextReading(measurements.Aclr.AclrLowerUtraChannels[0]);
                    if (AclrLowerUtra2MeasProcess.MeasurementDone == false)
                        AclrLowerUtra2MeasProcess.ProcessNextReading(measurements.Aclr.AclrLowerUtraChannels[1]);
                    if (AclrLowerEutra1MeasProcess.MeasurementDone == false)
                        AclrLowerEutra1MeasProcess.ProcessNextReading(measurements.Aclr.AclrLowerEutraChannels[0]);
                }

                // filtering here, remove measurement done
                if (TxPowerMeasProcess.MeasurementDone)
                    uplinkMeasurementFlags &= 0x7F & ~((int)LteSignalQualityMeasurementFlags.CarrierChannelPower);
                // Masking with 0x7F & ~flag clears that flag's bit and also every bit above bit 6.
                if (FreqErrorMeasProcess.MeasurementDone)
                    uplinkMeasurementFlags &= 0x7F & ~((int)LteSignalQualityMeasurementFlags.FrequencyError);
                if (IqOriginOffsetMeasProcess.MeasurementDone)
                    uplinkMeasurementFlags &= 0x7F & ~((int)LteSignalQualityMeasurementFlags.IqOriginOffset);
                if (EvmMeasProcess.MeasurementDone)
                    uplinkMeasurementFlags &= 0x7F & ~((int)LteSignalQualityMeasurementFlags.Evm);
                // The single Aclr bit is cleared only when all six ACLR processes are done.
                if (AclrUpperUtra1MeasProcess.MeasurementDone && AclrUpperUtra2MeasProcess.MeasurementDone && AclrUpperEutra1MeasProcess.MeasurementDone && AclrLowerUtra1MeasProcess.MeasurementDone && AclrLowerUtra2MeasProcess.MeasurementDone && AclrLowerEutra1MeasProcess.MeasurementDone)
                    uplinkMeasurementFlags &= 0x7F & ~((int)LteSignalQualityMeasurementFlags.Aclr);
                // Spectrum flatness is not filtered: the first reading with the bit set is kept
                // whole, and the bit is cleared at once, so it never keeps the loop going.
                if ((uplinkMeasurementFlags & (int)LteSignalQualityMeasurementFlags.SpectrumFlatness) == (int)LteSignalQualityMeasurementFlags.SpectrumFlatness)
                {
                    SpectrumFlatnessResults = measurements;
                    uplinkMeasurementFlags &= 0x7F & ~((int)LteSignalQualityMeasurementFlags.SpectrumFlatness);
                }
                // The loop ends when no result flags remain; nothing feeds TxCurrentMeasProcess, so
                // a requested Tx current is not waited on (the call box does not measure it).
                if (uplinkMeasurementFlags == 0)
                {
                    completeMeas = true;
                }
            } while (!completeMeas);

            // The checks run in a fixed order, and only the first unstable result throws; the rest
            // are not examined. A process that got no readings keeps the state left by
            // ClearMeasurement.
            if (TxPowerMeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", TraceEventType.Error);
            if (TxCurrentMeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.CurrentMeasurementIsUnstable, "Tx current measurement is unstable", TraceEventType.Error);
            if (FreqErrorMeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.FrequencyErrorMeasurementIsUnstable, "Frequency error measurement is unstable", TraceEventType.Error);
            if (IqOriginOffsetMeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.IqOriginOffsetMeasurementIsUnstable, "I/Q origin offset measurement is unstable", TraceEventType.Error);
            if (EvmMeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.EvmMeasurementIsUnstable, "EVM measurement is unstable", TraceEventType.Error);
            if (AclrUpperUtra1MeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.AclrUpperUtra1MeasurementUnstable, "ACLR upper UTRA 1 measurement is unstable", TraceEventType.Error);
            if (AclrUpperUtra2MeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.AclrUpperUtra2MeasurementUnstable, "ACLR upper UTRA 2 measurement is unstable", TraceEventType.Error);
            if (AclrUpperEutra1MeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.AclrUpperEutra1MeasurementUnstable, "ACLR upper EUTRA 1 measurement is unstable", TraceEventType.Error);
            if (AclrLowerUtra1MeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.AclrLowerUtra1MeasurementUnstable, "ACLR lower UTRA 1 measurement is unstable", TraceEventType.Error);
            if (AclrLowerUtra2MeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.AclrLowerUtra2MeasurementUnstable, "ACLR lower UTRA 2 measurement is unstable", TraceEventType.Error);
            if (AclrLowerEutra1MeasProcess.ReadingsUnstable)
                throw new TestApplicationException(TestAppErrorCode.AclrLowerEutra1MeasurementUnstable, "ACLR lower EUTRA 1 measurement is unstable", TraceEventType.Error);
        }

        /// <summary>
        /// A connection counts as correct only when the active type and bm.SignalType are both
        /// LTE_FDD or both LTE_TDD. Example: bm is LTE_TDD, the active type is LTE_FDD and
        /// IsConnected is true, which gives ConnectedWithWrongTechnology.
        /// </summary>
        public override ConnectionState ConnectedState
        {
            get
            {
                if ((ActiveConnectionType == SignalType.LTE_FDD) && (bm.SignalType == SignalType.LTE_FDD))
                    return ConnectionState.ConnectedWithCorrectTechnology;
                else if ((ActiveConnectionType == SignalType.LTE_TDD) && (bm.SignalType == SignalType.LTE_TDD))
                    return ConnectionState.ConnectedWithCorrectTechnology;
                else if (IsConnected)
                    return ConnectionState.ConnectedWithWrongTechnology;
                else
                    return ConnectionState.NotConnected;
            }
        }

        /// <summary>
        /// Runs every enabled check even after one fails, so all results get logged.
        /// finalStepResults keeps the most recent result that was not Passed, so with two different
        /// failing results the later one is reported. If any check fails, a
        /// TestApplicationException is thrown at the end.
        /// </summary>
        public override void EvaluateAndLogResults()
        {
            Moto.Log.Info("EvaluateAndLogResults", "In Method " + MethodBase.GetCurrentMethod().Name);

            /// Evaluate limits and get a result
            StepResult finalStepResults = StepResult.Passed;
            StepResult stepResult = StepResult.Passed;
            /// Index to limits must include power level, because each power level have different limits
            int iLimitIndex = (bm.ChannelIndex * bm.DownlinkPowersForMeasurements.Length) + bm.DownlinkPowerIndex;

            // iLimitIndex is used only for the OPEN_LOOP_POWER and RSSI checks, which read
            // explicit limits from spec arrays. Example: ChannelIndex 2, three downlink powers and
            // DownlinkPowerIndex 1 give 2*3+1 = 7.
            if (bm.MeasureTxPower == YesNoParameter.Yes)
            {
                // The process name selects the check. OPEN_LOOP_POWER passes explicit limits from
                // TxPowerSpec under a name built from band, expected power and channel. TX_POWER
                // lets rfTest look up limits by name, band and channel. Any other name means no Tx
                // power check.
                if (bm.TxPowerMeasureProcess.ProcessName == @"OPEN_LOOP_POWER")
                {
                    double powerLevel = bm.UplinkExpectedPower;
                    // With an expected power of 23, the name reads
                    // "<band>_OPEN_LOOP_POWER_AT_23dBm_CH<uplink channel>". The log line repeats
                    // the measurement and both limits.
                    Moto.Log.Debug("EvaluateAndLogResults", bm.Band.ToString() + "_OPEN_LOOP_POWER_AT_" + powerLevel.ToString() + "dBm_CH" + bm.UplinkChannel.ToString() + " Measurement: " + TxPowerMeasProcess.FinalMeasurement.ToString() + " LowLimit: " + bm.TxPowerSpec[iLimitIndex].LowLimit.ToString() + " HighLimit: " + bm.TxPowerSpec[iLimitIndex].HighLimit.ToString());
                    stepResult = rfTest.CheckLimits(device,bm.Band.ToString() + "_OPEN_LOOP_POWER_AT_" + powerLevel.ToString() + "dBm_CH" + bm.UplinkChannel.ToString(), TxPowerMeasProcess.FinalMeasurement, (double)bm.TxPowerSpec[iLimitIndex].LowLimit, (double)bm.TxPowerSpec[iLimitIndex].HighLimit);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                }
                else if (bm.TxPowerMeasureProcess.ProcessName == @"TX_POWER")
                {
                    Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for TX_POWER");
                    stepResult = rfTest.CheckLimits(device,"LTE_TX_POWER", bm.Band.ToString(), bm.UplinkChannel.ToString(), TxPowerMeasProcess.FinalMeasurement);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                }
            }

            ////No limit check for Current. Test purpose only

            if (bm.MeasureFreqError == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for LTE_FREQ_ERROR");
                // Frequency error, IQ offset, EVM and ACLR are checked by name, band and uplink
                // channel, with the limits looked up by rfTest.
                stepResult = rfTest.CheckLimits(device,"LTE_FREQ_ERROR", bm.Band.ToString(), bm.UplinkChannel.ToString(), FreqErrorMeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }

            if (bm.MeasureIqOriginOffset == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for LTE_IQ_OFFSET");
                stepResult = rfTest.CheckLimits(device,"LTE_IQ_OFFSET", bm.Band.ToString(), bm.UplinkChannel.ToString(), IqOriginOffsetMeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }

            if (bm.MeasureEvm == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for LTE_EVM");
                stepResult = rfTest.CheckLimits(device,"LTE_EVM", bm.Band.ToString(), bm.UplinkChannel.ToString(), EvmMeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }
            // Each of the six ACLR results is checked on its own, so one failure does not skip the
            // other five.
            if (bm.MeasureAclr == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for ACLR");
                stepResult = rfTest.CheckLimits(device,"LTE_ACLR_UPPER_UTRA_1", bm.Band.ToString(), bm.UplinkChannel.ToString(), AclrUpperUtra1MeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device, "LTE_ACLR_UPPER_UTRA_2", bm.Band.ToString(), bm.UplinkChannel.ToString(), AclrUpperUtra2MeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device,"LTE_ACLR_UPPER_EUTRA_1", bm.Band.ToString(), bm.UplinkChannel.ToString(), AclrUpperEutra1MeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device,"LTE_ACLR_LOWER_UTRA_1", bm.Band.ToString(), bm.UplinkChannel.ToString(), AclrLowerUtra1MeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device,"LTE_ACLR_LOWER_UTRA_2", bm.Band.ToString(), bm.UplinkChannel.ToString(), AclrLowerUtra2MeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device,"LTE_ACLR_LOWER_EUTRA_1", bm.Band.ToString(), bm.UplinkChannel.ToString(), AclrLowerEutra1MeasProcess.FinalMeasurement);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }

            // Uses the struct captured in MeasureUplinkQuality. Range 1 is always checked, while
            // range 2 and the cross-range differences are checked only when the result marks range
            // 2 as available. The subcarrier indexes are cast to double for CheckLimits.
            if (bm.MeasureSpectrumFlatness == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for SpectrumFlatness");
                stepResult = rfTest.CheckLimits(device,"LTE_SF_R1_RIPPLE", bm.Band.ToString(), bm.UplinkChannel.ToString(), SpectrumFlatnessResults.EvmSpectrumFlatnessRange1SubcarrierPowerRipple);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device,"LTE_SF_R1MAX_SUBCARRIER", bm.Band.ToString(), bm.UplinkChannel.ToString(), (double)SpectrumFlatnessResults.EvmSpectrumFlatnessRange1MaxPowerSubcarrier);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                stepResult = rfTest.CheckLimits(device,"LTE_SF_R1MIN_SUBCARRIER", bm.Band.ToString(), bm.UplinkChannel.ToString(), (double)SpectrumFlatnessResults.EvmSpectrumFlatnessRange1MinPowerSubcarrier);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
                if (SpectrumFlatnessResults.EvmSpectrumFlatnessRange2Available)
                {
                    stepResult = rfTest.CheckLimits(device,"LTE_SF_R2_RIPPLE", bm.Band.ToString(), bm.UplinkChannel.ToString(), SpectrumFlatnessResults.EvmSpectrumFlatnessRange2SubcarrierPowerRipple);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                    stepResult = rfTest.CheckLimits(device, "LTE_SF_R2MAX_SUBCARRIER", bm.Band.ToString(), bm.UplinkChannel.ToString(), (double)SpectrumFlatnessResults.EvmSpectrumFlatnessRange2MaxPowerSubcarrier);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                    stepResult = rfTest.CheckLimits(device,"LTE_SF_R2MIN_SUBCARRIER", bm.Band.ToString(), bm.UplinkChannel.ToString(), (double)SpectrumFlatnessResults.EvmSpectrumFlatnessRange2MinPowerSubcarrier);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                    stepResult = rfTest.CheckLimits(device,"LTE_SF_R1MAX_R2MIN_DIFF", bm.Band.ToString(), bm.UplinkChannel.ToString(), SpectrumFlatnessResults.EvmSpectrumFlatnessRange1MaxPowerRange2MinPowerDifference);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                    stepResult = rfTest.CheckLimits(device,"LTE_SF_R2MAX_R1MIN_DIFF", bm.Band.ToString(), bm.UplinkChannel.ToString(), SpectrumFlatnessResults.EvmSpectrumFlatnessRange2MaxPowerRange1MinPowerDifference);
                    if (stepResult != StepResult.Passed)
                        finalStepResults = stepResult;
                }
            }
            // Limits come from RssiSpec[iLimitIndex], under a name built from band, measurement
            // downlink power and downlink channel, for example
            // "<band>_RSSI_AT_-60dBm_CH<channel>".
            if (bm.MeasureRssi == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for RSSI");

                double powerLevel = bm.DownlinkPowerForMeasurements;
                Moto.Log.Debug("EvaluateAndLogResults", bm.Band.ToString() + "_RSSI_AT_" + powerLevel.ToString() + "dBm_CH" + bm.DownlinkChannel.ToString() + " Measurement: " + RssiMeasureProcess.FinalMeasurement.ToString() + " LowLimit: " + bm.RssiSpec[iLimitIndex].LowLimit.ToString() + " HighLimit: " + bm.RssiSpec[iLimitIndex].HighLimit.ToString());
                stepResult = rfTest.CheckLimits(device,bm.Band.ToString() + "_RSSI_AT_" + powerLevel.ToString() + "dBm_CH" + bm.DownlinkChannel.ToString(), RssiMeasureProcess.FinalMeasurement, (double)bm.RssiSpec[iLimitIndex].LowLimit, (double)bm.RssiSpec[iLimitIndex].HighLimit);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }

            // BLER and throughput are keyed by the downlink channel and use the values the caller
            // placed in the properties.
            if (bm.MeasureBler == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for LTE_BLER");
                stepResult = rfTest.CheckLimits(device,"LTE_BLER", bm.Band.ToString(), bm.DownlinkChannel.ToString(), BlerFinalReading);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }

            if (bm.MeasureThroughput == YesNoParameter.Yes)
            {
                Moto.Log.Debug("EvaluateAndLogResults", "EvaluateAndLogResults for DL_TRHOUGHPUT");
                // The limit is looked up by the literal name shown, together with band and
                // downlink channel.
                stepResult = rfTest.CheckLimits(device,"DL_TRHOUGHPUT", bm.Band.ToString(), bm.DownlinkChannel.ToString(), DownlinkThroughput);
                if (stepResult != StepResult.Passed)
                    finalStepResults = stepResult;
            }

            Moto.Log.Debug("EvaluateAndLogResults", "All limit check done. OverallStatus:" + finalStepResults.ToString());
            // If limits are out of spec, throw TestApplicationException
            if (finalStepResults != StepResult.Passed)
            {
                // The message carries only the overall status, and the error code is
                // UnhandledExceptionError whichever check failed.
                string exceptionMessage = "Test overallStatus:" + finalStepResults.ToString();
                throw new TestApplicationException(TestAppErrorCode.UnhandledExceptionError, exceptionMessage, TraceEventType.Error);
            }
        }
     
        #endregion
    }
}
