/*
 * Drives the CMW test set's RF signal analyzer: it sets the channel and frequency, TD-SCDMA
 * timeslots, LTE TDD configuration, modulation, RF port and path, and takes LTE signal-quality
 * readings. Each setter compares the request with a cached rfSigAnlzState* field and sends
 * instrument commands only when the value changes, so these fields must mirror the instrument for
 * later calls to behave. A channel number flows through Conversion.ChannelToFrequency, using the
 * cached signal type and band, into signalAnalyzerSetFrequency. That method writes the
 * general-purpose frequency and then at most one technology-specific frequency. The list overload
 * of MeasureLteSignalQuality clears the tried-expected-power history and then calls the
 * single-reading overload, which retries integrity failures through AdjustExpectedPower.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Diagnostics;

using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;
using testapplication;
using ZendaZa;

namespace BriveDor
{
   public partial class TestSetCMW500 : TestSet, ZendaZa.IPowerMeter, ZendaZa.IRfSignalGenerator, ZendaZa.IRfSignalAnalyzer
   {
      #region IRfSignalAnalyzer

      /// <summary>
      /// Converts the channel to an uplink frequency using the cached signal type and band, so both
      /// must be set before this is called. The channel is cached only after the frequency has been
      /// applied; if conversion or writing throws, rfSigAnlzStateChannel keeps its old value.
      /// </summary>
      public override void IRfSignalAnalyzerSetChannel(int channel)
      {
         Torlalio.Log.Debug("MethodStart", "Start ZendaZa.IRfSignalAnalyzer.SetChannel with channel = " + channel + TraceEventType.Information);

         string errorMessage;
         SignalType st = rfSigAnlzStateSignalType;

         double frequency = Conversion.ChannelToFrequency(st.ToString(), rfSigAnlzStateBand, channel,
             RfDirection.Uplink, out errorMessage);

         // Any non-empty error text aborts with a critical TestSetException before any command is
         // sent or any state changes.
         if (errorMessage != "")
         {
            throw new TestSetException(TestSetErrorCode.ChannelToFrequencyConversionFailed, errorMessage, TraceEventType.Critical);
         }

         string message = "Channel: " + Convert.ToString(channel) + "\t\tFreq: " + Convert.ToString(frequency);
         Console.WriteLine(ReplaceCommonEscapeSequences(message) + Environment.NewLine);

         // Goes through the cached-frequency check, so a channel that maps to the frequency
         // already set sends nothing to the instrument.
         signalAnalyzerSetFrequency(frequency);

         rfSigAnlzStateChannel = channel;

         Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.SetChannel" + TraceEventType.Information);
      }

      /// <summary>
      /// This is a private function to make the CMW set the frequency to environment. 
      /// </summary>
      /// <param name="frequency">a double type of the target frequency.</param>
      private void signalAnalyzerSetFrequency(double frequency)
      {
         Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.SetFrequency with frequency = {0} MHz", frequency) + TraceEventType.Information);

         // Exact double comparison against the cache: calling twice with 1950.0 writes commands
         // only on the first call. Any rounding difference in the converted value counts as a
         // change.
         if (frequency != rfSigAnlzStateFrequency)
         {
            // The general-purpose measurement always gets the new frequency. Each write is
            // followed by ReadOPC so the instrument finishes before the next command.
            Write("CONF:GPRF:MEAS:RFS:FREQ " + frequency + " MHz");
            ReadOPC();

            // Only the first matching branch runs. If a signal type passed more than one
            // DoesSignalTypeHave check, the earlier technology, starting with LTE, would win. LTE
            // accepts either FDD or TDD support.
            if ((DoesSignalTypeHaveLte(rfSigAnlzStateSignalType)) &&
                 ((IsTestingSupported(SignalType.LTE_FDD)) || (IsTestingSupported(SignalType.LTE_TDD))))
            {
               Write("CONF:LTE:MEAS:RFS:FREQ " + frequency + " MHz");
               ReadOPC();
            }
            else if ((DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType)) &&
               (IsTestingSupported(SignalType.CDMA)))
            {
               Write("CONF:CDMA:MEAS:RFS:FREQ " + frequency + " MHz");
               ReadOPC();
            }
            else if ((DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType)) &&
                     (IsTestingSupported(SignalType.WCDMA)))
            {
               Write("CONF:WCDM:MEAS:RFS:FREQ " + frequency + " MHz");
               ReadOPC();
            }
            else if ((DoesSignalTypeHaveGsm(rfSigAnlzStateSignalType)) &&
                     (IsTestingSupported(SignalType.GSM)))
            {
               Write("CONF:GSM:MEAS:RFS:FREQ " + frequency + " MHz");
               ReadOPC();
            }
            else if ((DoesSignalTypeHaveEdge(rfSigAnlzStateSignalType)) &&
                     (IsTestingSupported(SignalType.EDGE)))
            {
               // EDGE reuses the GSM measurement subsystem, so it sends the same command as the
               // GSM branch.
               Write("CONF:GSM:MEAS:RFS:FREQ " + frequency + " MHz");
               ReadOPC();
            }
            else if ((rfSigAnlzStateSignalType == SignalType.TD_SCDMA) &&
                     (IsTestingSupported(SignalType.TD_SCDMA)))
            {
               Write("CONF:TDSC:MEAS:RFS:FREQ " + frequency + " MHz");
               ReadOPC();
            }

            // Both caches are updated even when no technology branch matched and only the
            // general-purpose frequency was written.
            rfSigAnlzStateFrequency = frequency;
            this.frequency = frequency;
         }

         Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.SetFrequency" + TraceEventType.Information);
      }

      public override void IRfSignalAnalyzerSetSignalBurstingState(string burstingState)
      {
         // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name. Nothing
         // is sent to the instrument here; the value is only cached.
         rfSigAnlzStateSignalBurstingState = (SignalBurstingStateType)Enum.Parse(typeof(SignalBurstingStateType), burstingState);
      }

      public override void IRfSignalAnalyzerSetTdscdmaConfiguration(string strFirstActiveUplinkTimeslot, string strDuplexSwitchPointTimeslot)
      {
         // Both names are parsed before logging or any state change, so an invalid name throws
         // with the cache untouched.
         TdscdmaTimeslot newFirstActiveUplinkTimeslot = (TdscdmaTimeslot)Enum.Parse(typeof(TdscdmaTimeslot), strFirstActiveUplinkTimeslot);
         TdscdmaTimeslot newDuplexSwitchPointTimeslot = (TdscdmaTimeslot)Enum.Parse(typeof(TdscdmaTimeslot), strDuplexSwitchPointTimeslot);

         testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalAnalyzer.SetTdscdmaConfiguration with firstActiveUplinkTimeslot = {0}, duplexSwitchPointTimeslot = {1}", newFirstActiveUplinkTimeslot, newDuplexSwitchPointTimeslot), TraceEventType.Information);

         // Changed settings are collected in a CommandStack so they go out in a single Write, and
         // nothing is written when neither value differs from the cache.
         CommandStack cs = new CommandStack();

         if (newFirstActiveUplinkTimeslot != rfSigAnlzStateTdscdmaFirstActiveUplinkTimeslot)
         {
            // The timeslot is sent as its enum's integer value, so a value of 2 produces "SL2".
            // The cache is updated as soon as the command is queued, before the Write.
            cs.Add(string.Format("CONF:TDSC:MEAS:UES:FAUS SL{0}", (int)newFirstActiveUplinkTimeslot));
            rfSigAnlzStateTdscdmaFirstActiveUplinkTimeslot = newFirstActiveUplinkTimeslot;
         }

         if (newDuplexSwitchPointTimeslot != rfSigAnlzStateTdscdmaDuplexSwitchPointTimeslot)
         {
            cs.Add(string.Format("CONF:TDSC:MEAS:UES:SPO TS{0}", (int)newDuplexSwitchPointTimeslot));
            rfSigAnlzStateTdscdmaDuplexSwitchPointTimeslot = newDuplexSwitchPointTimeslot;
         }

         if (!cs.IsEmpty())
         {
            Write(cs.ToString());
         }

         testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalAnalyzer.SetTdscdmaConfiguration", TraceEventType.Information);
      }

      /// <summary>
      /// Modifies the specified expectedPower if it is out of the allowable range.
      /// </summary>
      /// <param name="expectedPower">The expectedPower to validate</param>
      /// <param name="minAllowedExpectedPowerWithNoUserMargin">Minimum allowable expectedPower without using UserMarginForExpectedPower</param>
      /// <param name="maxAllowedExpectedPowerWithNoUserMargin">Maximum allowable expectedPower without using UserMarginForExpectedPower</param>
      /// <returns>A possibly modified expectedPower which takes into account the UserMarginForExpectedPower</returns>
      private double EnsureExpectedPowerIsWithinAllowableRange(double expectedPower, double minAllowedExpectedPowerWithNoUserMargin, double maxAllowedExpectedPowerWithNoUserMargin)
      {
         // Both limits are lowered by the per-signal-type margin. Values between min−margin and
         // max−margin come back unchanged. Example with LTE (margin 12), max 30 and min −50: an
         // input of 20 exceeds 18 and becomes 17.9, while an input of −70 is below −62 and becomes
         // −61.9.
         double newExpectedPower = expectedPower;

         if (expectedPower > maxAllowedExpectedPowerWithNoUserMargin - UserMarginForExpectedPower)
         {
            newExpectedPower = maxAllowedExpectedPowerWithNoUserMargin - UserMarginForExpectedPower - 0.1; // To avoid rounding issues
         }
         else if (expectedPower < minAllowedExpectedPowerWithNoUserMargin - UserMarginForExpectedPower)
         {
            newExpectedPower = minAllowedExpectedPowerWithNoUserMargin - UserMarginForExpectedPower + 0.1; // To avoid rounding issues
         }
         return newExpectedPower;
      }

      /// <summary>
      /// Picks the margin used by EnsureExpectedPowerIsWithinAllowableRange from the cached signal
      /// type. The checks run in order, so the CDMA check wins over the WCDMA and LTE checks. GSM,
      /// EDGE and TD_SCDMA are matched by equality, and any type matching none of the checks gets
      /// 10.
      /// </summary>
      private double UserMarginForExpectedPower
      {
         get
         {
            if (DoesSignalTypeHaveCdma(rfSigAnlzStateSignalType))
            {
               return 8;
            }
            else if (DoesSignalTypeHaveWcdma(rfSigAnlzStateSignalType))
            {
               return 9;
            }
            else if (DoesSignalTypeHaveLte(rfSigAnlzStateSignalType))
            {
               return 12;
            }
            else if (rfSigAnlzStateSignalType == SignalType.GSM)
            {
               return 5;
            }
            else if (rfSigAnlzStateSignalType == SignalType.EDGE)
            {
               return 7.5;
            }
            else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA)
            {
               return 6;
            }
            else
            {
               return 10;
            }
         }
      }


      public override void IRfSignalAnalyzerSetMeasurementCoordination(string strMeasurementCoordination)
      {
         // Matching is exact and case-sensitive. Any unrecognised string leaves the Asynchronous
         // default rather than throwing.
         MeasurementCoordinationType newMeasurementCoordination = MeasurementCoordinationType.Asynchronous;

         if (strMeasurementCoordination.Equals("Asynchronous"))
            newMeasurementCoordination = MeasurementCoordinationType.Asynchronous;
         else if (strMeasurementCoordination.Equals("Synchronous"))
            newMeasurementCoordination = MeasurementCoordinationType.Synchronous;
         else if (strMeasurementCoordination.Equals("SynchronousVfs"))
            newMeasurementCoordination = MeasurementCoordinationType.SynchronousVfs;

         Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetMeasurementCoordination with measurementCoordination = {0}", newMeasurementCoordination) + TraceEventType.Information);

         // Only the cache changes; no instrument command is sent here.
         if (newMeasurementCoordination != rfSigAnlzStateMeasurementCoordination)
         {
            rfSigAnlzStateMeasurementCoordination = newMeasurementCoordination;
         }
         Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetMeasurementCoordination" + TraceEventType.Information);
      }


      public override void IRfSignalAnalyzerSetLteUplinkActiveResourceBlocks(int numberOfActiveResourceBlocks, int activeResourceBlockStartIndex)
      {
         Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetLteUplinkActiveResourceBlocks with numberOfActiveResourceBlocks = {0}, activeResourceBlockStartIndex = {1} ", numberOfActiveResourceBlocks, activeResourceBlockStartIndex) + TraceEventType.Information);

         // Only the number of blocks is cached; no command is written.
         rfSigAnlzStateLteUpLinkNumberOfActiveResourceBlocks = numberOfActiveResourceBlocks;

         Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetLteUplinkActiveResourceBlocks" + TraceEventType.Information);
      }


      public override void IRfSignalAnalyzerSetLteTddConfiguration(string strUplinkDownlinkConfiguration, string strSpecialSubframeConfiguration)
      {
         // Both settings start at Config0, so an unrecognised name for either argument quietly
         // selects Config0 instead of throwing.
         LteTddUplinkDownlinkConfiguration newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_0;
         LteTddSpecialSubframeConfiguration newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_0;

         if (strUplinkDownlinkConfiguration.Equals("Config0"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_0;
         }
         else if (strUplinkDownlinkConfiguration.Equals("Config1"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
         }
         else if (strUplinkDownlinkConfiguration.Equals("Config2"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_2;
         }
         else if (strUplinkDownlinkConfiguration.Equals("Config3"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_3;
         }
         else if (strUplinkDownlinkConfiguration.Equals("Config4"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_4;
         }
         else if (strUplinkDownlinkConfiguration.Equals("Config5"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_5;
         }
         else if (strUplinkDownlinkConfiguration.Equals("Config6"))
         {
            newUplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_6;
         }

         if (strSpecialSubframeConfiguration.Equals("Config0"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_0;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config1"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_1;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config2"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_2;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config3"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_3;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config4"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config5"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_5;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config6"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_6;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config7"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_7;
         }
         else if (strSpecialSubframeConfiguration.Equals("Config8"))
         {
            newSpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_8;
         }

         Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetLteTddConfiguration with uplinkDownlinkConfiguration = {0}, specialSubframeConfiguration = {1}", newUplinkDownlinkConfiguration, newSpecialSubframeConfiguration) + TraceEventType.Information);

         // Each setting is written on its own and only when it differs from the cache; the enum's
         // integer value is what goes into the command.
         if (rfSigAnlzStateLteTddUplinkDownlinkConfig != newUplinkDownlinkConfiguration)
         {
            Write(string.Format("CONF:LTE:MEAS:MEV:ULDL {0}", (int)newUplinkDownlinkConfiguration));
            rfSigAnlzStateLteTddUplinkDownlinkConfig = newUplinkDownlinkConfiguration;
         }

         if (rfSigAnlzStateLteTddSpecialSubframeConfig != newSpecialSubframeConfiguration)
         {
            Write(string.Format("CONF:LTE:MEAS:MEV:SSUB {0}", (int)newSpecialSubframeConfiguration));
            rfSigAnlzStateLteTddSpecialSubframeConfig = newSpecialSubframeConfiguration;
         }

         Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.IRfSignalAnalyzerSetLteTddConfiguration" + TraceEventType.Information);
      }

      public override void IRfSignalAnalyzerSetModulation(string strModulation)
      {
         // The initial _16QAM value is always overwritten by ToModulation.
         Modulation newModulation = Modulation._16QAM;
         newModulation = ToModulation(strModulation);
         string strLteModulationScheme = String.Empty;
         string strTdScdmaModulationType = string.Empty;

         Torlalio.Log.Debug("MethodStart", string.Format("Start ZendaZa.IRfSignalAnalyzer.SetModulation with modulation = {0}", newModulation) + TraceEventType.Information);

         // The cache is updated whenever the modulation changes, even if no command was written.
         // That happens when the signal type is neither LTE nor TD-SCDMA, or when the modulation
         // has no mapping, such as _8PSK on LTE.
         if (newModulation != rfSigAnlzStateModulation)
         {
            if ((DoesSignalTypeHaveLte(rfSigAnlzStateSignalType)) &&
                     ((IsTestingSupported(SignalType.LTE_FDD)) || (IsTestingSupported(SignalType.LTE_TDD))))
            {
               // SixteenQAMshiftQPSK is sent to the LTE analyzer as plain QPSK.
               if (newModulation == Modulation.QPSK || newModulation == Modulation.SixteenQAMshiftQPSK)
               {
                  strLteModulationScheme = "QPSK";
               }
               else if (newModulation == Modulation._16QAM)
               {
                  strLteModulationScheme = "Q16";
               }
               else if (newModulation == Modulation._64QAM)
               {
                  strLteModulationScheme = "Q64";
               }

               // An empty scheme means the modulation has no LTE mapping, so nothing is written.
               if (!String.IsNullOrEmpty(strLteModulationScheme))
               {
                  Write("CONFigure:LTE:MEAS:MEValuation:MODulation:MSCHeme " + strLteModulationScheme);
               }
            }
            else if (rfSigAnlzStateSignalType == SignalType.TD_SCDMA &&
                     IsTestingSupported(SignalType.TD_SCDMA) && IsTdscdmaHspaTestingSupported)
            {

               if (newModulation == Modulation.QPSK || newModulation == Modulation.SixteenQAMshiftQPSK)
               {
                  // As with LTE, SixteenQAMshiftQPSK maps to QPSK. _64QAM has no TD-SCDMA mapping
                  // and leaves the string empty.
                  strTdScdmaModulationType = "QPSK";
               }
               else if (newModulation == Modulation._8PSK)
               {
                  strTdScdmaModulationType = "EPSK";
               }
               else if (newModulation == Modulation._16QAM)
               {
                  strTdScdmaModulationType = "QAM";
               }

               if (!String.IsNullOrEmpty(strTdScdmaModulationType))
               {
                  Write("CONF:TDSC:MEAS:UES:MTYP " + strTdScdmaModulationType);
               }
            }

            rfSigAnlzStateModulation = newModulation;
         }

         Torlalio.Log.Debug("MethodEnd", "End ZendaZa.IRfSignalAnalyzer.SetModulation" + TraceEventType.Information);
      }

      public override void IRfSignalAnalyzerSetPrimaryRfPort(ZendaZa.TxRfPort rfPort)
      {
         testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalAnalyzer.SetPrimaryRfPort with rfPort = {0}", rfPort), TraceEventType.Information);

         // When the port matches the cache, no routing is sent and only a skip message is logged.
         if ((rfPort != rfSigAnlzStatePrimaryRfPort))
         {
            // Unlike frequency, routing is applied to the general-purpose measurement and then to
            // every supported technology, not only the current signal type. Each write is verified
            // with OPC and fails with the port error code. The LTE route is checked only against
            // LTE_FDD support.
            WriteWithOpcVerify("ROUT:GPRF:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);

            if (IsTestingSupported(SignalType.LTE_FDD))
            {
               WriteWithOpcVerify("ROUT:LTE:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);
            }
            if (IsTestingSupported(SignalType.CDMA))
            {
               WriteWithOpcVerify("ROUT:CDMA:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);
            }
            if (IsTestingSupported(SignalType.WCDMA))
            {
               WriteWithOpcVerify("ROUT:WCDM:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);
            }
            if (IsTestingSupported(SignalType.GSM))
            {
               WriteWithOpcVerify("ROUT:GSM:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);
            }
            if (IsTestingSupported(SignalType.TD_SCDMA))
            {
               WriteWithOpcVerify("ROUT:TDSC:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);
            }
            if (IsTestingSupported(SignalType.WLAN))
            {
               WriteWithOpcVerify("ROUT:WLAN:MEAS:SCEN:SAL " + ToCommandString(rfPort) + ",RX1", (int)TestSetErrorCode.SetRfSignalAnalyzerPrimaryRfPortFailed);
            }

            // After a real port change the cached band is cleared along with the port update.
            rfSigAnlzStatePrimaryRfPort = rfPort;
            rfSigAnlzStateBand = string.Empty;
         }
         else
         {
            testapplication.Testapplication.Logger.LogMessage(TAG, string.Format("rfPort {0} == rfSigAnlzStatePrimaryRfPort {1}, skip setting the RF connector.", rfPort, rfSigAnlzStatePrimaryRfPort), TraceEventType.Information);
         }

         testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalAnalyzer.SetPrimaryRfPort", TraceEventType.Information);
      }
      public override void IRfSignalAnalyzerSetPrimaryRfPath(string rfPath)
      {
         testapplication.Testapplication.Logger.LogMessage("MethodStart", string.Format("Start IRfSignalAnalyzer.SetPrimaryRfPath with rfPath = {0}", rfPath), TraceEventType.Information);

         // Corrections are cleared for the old path and port, so this must run before the path
         // field is replaced.
         clearRfCorrections(rfSigAnlzStatePrimaryRfPath, (int)rfSigAnlzStatePrimaryRfPort, RfDirection.Uplink);

         rfSigAnlzStatePrimaryRfPath = rfPath;
         // Changing the path also clears the cached band, the same as a port change does.
         rfSigAnlzStateBand = string.Empty;

         testapplication.Testapplication.Logger.LogMessage("MethodEnd", "End IRfSignalAnalyzer.SetPrimaryRfPath", TraceEventType.Information);
      }

      public override double IRfSignalAnalyzerMeasureFrequencyError()
      {
         throw new Exception("Functions IRfSignalAnalyzerMeasureFrequencyError doesn't implemented!");
      }

      public override List<ZendaZa.LteSignalQualityResultsStruct> MeasureLteSignalQuality(string strMeasureAction, int measureFlags, int numberOfReadings)
      {
         // Same parsing as the single-reading overload: an unknown action string falls back to
         // Fetch.
         MeasureAction measureAction = MeasureAction.Fetch;

         if (strMeasureAction.Equals("Fetch"))
            measureAction = MeasureAction.Fetch;
         else if (strMeasureAction.Equals("Initiate"))
            measureAction = MeasureAction.Initiate;
         else if (strMeasureAction.Equals("Read"))
            measureAction = MeasureAction.Read;
         else if (strMeasureAction.Equals("Setup"))
            measureAction = MeasureAction.Setup;

         rfSigAnlzStateExpectedPowersTried.Clear(); // Seems odd, but CMW has separate setup and read commands which need to be called in succession under certain conditions, so this is the best way to ensure setup and read are called correctly

         // Stays null unless the action is Fetch or Read. Initiate runs one measurement and
         // returns null, and Setup does nothing here and returns null.
         List<ZendaZa.LteSignalQualityResultsStruct> results = null;
         ZendaZa.LteSignalQualityResultsStruct result = new ZendaZa.LteSignalQualityResultsStruct();

         // With Read, this first reading is discarded: its result is overwritten in the block
         // below, which runs Read again. For example, Read with numberOfReadings = 3 performs four
         // Reads and returns three results.
         if (measureAction == MeasureAction.Initiate || measureAction == MeasureAction.Read)
         {
            result = MeasureLteSignalQuality(measureAction.ToString(), measureFlags);
         }

         if (measureAction == MeasureAction.Fetch || measureAction == MeasureAction.Read)
         {
            // The count is only a capacity hint. A value of 0 or 1 still yields one result, while
            // a negative value makes the List constructor throw ArgumentOutOfRangeException.
            results = new List<ZendaZa.LteSignalQualityResultsStruct>(numberOfReadings);

            result = MeasureLteSignalQuality(measureAction.ToString(), measureFlags);
            results.Add(result);

            // Readings after the first always use Read, whatever action was requested, so Fetch
            // with 3 readings means one Fetch followed by two Reads.
            for (int i = 1; i < numberOfReadings; i++)
            {
               result = MeasureLteSignalQuality(MeasureAction.Read.ToString(), measureFlags);
               results.Add(result);
            }
         }

         return results;
      }

      public override ZendaZa.LteSignalQualityResultsStruct MeasureLteSignalQuality(string strMeasureAction, int measureFlags)
      {
         MeasureAction measureAction = MeasureAction.Fetch;

         if (strMeasureAction.Equals("Fetch"))
            measureAction = MeasureAction.Fetch;
         else if (strMeasureAction.Equals("Initiate"))
            measureAction = MeasureAction.Initiate;
         else if (strMeasureAction.Equals("Read"))
            measureAction = MeasureAction.Read;
         else if (strMeasureAction.Equals("Setup"))
            measureAction = MeasureAction.Setup;

         ZendaZa.LteSignalQualityResultsStruct result = new ZendaZa.LteSignalQualityResultsStruct();

         // The loop ends only when a measurement returns without throwing; the flag set after a
         // successful call is the exit signal.
         int numAttempts = 0;
         int maxNumAttempts = 10;
         bool failed = false;
         while (!failed)
         {
            try
            {
               // The first attempt uses the requested action. Retries run Initiate then Fetch, so
               // each retry produces a fresh measurement after the expected power has been
               // adjusted.
               if (numAttempts == 0)
               {
                  result = measureLteSignalQuality(measureAction, measureFlags);
               }
               else
               {
                  measureLteSignalQuality(MeasureAction.Initiate, measureFlags);
                  result = measureLteSignalQuality(MeasureAction.Fetch, measureFlags);
               }
               failed = true; // no error reported in MeasureLteSignalQuality, so jump out of the loop
            }
            catch (TestSetException e)
            {
               // Only under-driven, over-driven and demodulation integrity errors are retried, and
               // only while numAttempts ≤ 10. Attempts are numbered 0 through 11, so up to 12
               // measurements run before the last failure is rethrown.
               if ((e.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsUnderdriven ||
                    e.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorSignalIsOverdriven ||
                    e.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorDemodulationError) &&
                     numAttempts <= maxNumAttempts)
               {
                  // Receives the error code together with the current and maximum attempt counts
                  // before the next pass.
                  AdjustExpectedPower(e.ErrorCode, numAttempts, maxNumAttempts);
               }
               else
               {
                  // Callers see a plain Exception carrying only the message, not the
                  // TestSetException or its ErrorCode. Exceptions that are not TestSetException
                  // propagate unchanged.
                  throw new Exception(e.Message);
               }
            }
            numAttempts++;
         }

         return result;
      }
      #endregion IRfSignalAnalyzer
   }
}
