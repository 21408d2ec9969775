/*
 * Drives a device under test through a WCDMA non-signaling connection by sending modem commands,
 * then measures its downlink RSSI and bit error rate and reads its diagnostic logs. A connection
 * is built in a fixed order: select the Rx chain, load the transport format combination, start
 * layer 1, acquire the downlink cell, then run an RMC handoff. Later hard handoffs and uplink
 * power changes reuse the same command objects. Two static fields record the last Rx chain and
 * handoff sent and are shared by every instance, so a repeated handoff is skipped and a changed Rx
 * chain forces a new connection. Measurement methods return failures as Exception values instead
 * of throwing, and the retry and cleanup paths tear down and rebuild that shared state.
 */
using TestSetErrorCode = ZendaZa.TestSetErrorCode;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pritatro.DraleBex.Conversions;
using Pritatro.DraleBex.Calc;

using testapplication;
using testcommandsharp;
using QualcommCommands;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Holds one reusable instance of each device command. Each method sets fields on these
    /// instances and executes them on the device port, so a field the current call does not assign
    /// keeps the value from an earlier call.
    /// </summary>
    public class QualcommWcdmaNonsignaling : WcdmaNonsignaling
    {
        #region Member Declarations
        /// <summary>
        /// Same object that the constructor passes to the base class, so changes made through it,
        /// such as forcing EstablishConnection to Yes, are seen by both.
        /// </summary>
        protected QualcommWcdmaNonsignalingParameters parameters;

        // Connection management
        protected ConfigureTfcs configureTfcsCmd;
        protected StartWcdmaMode startWcdmaModeCmd;
        protected StartWcdmaModeEventLog startWcdmaEventLog;
        protected AcquireWcdmaCell acquireWcdmaCellCmd;
        protected AcquireWcdmaCellEventLog acquireWcdmaCellEventLog;
        protected WcdmaRmcHandoff wcdmaRmcHandoffCmd;
        protected WcdmaPhysicalChannelEstablishedEventLog wcdmaPhysicalChannelEstablishedEventLog;
        protected SingleEndedBerLog wcdmaSingleEndedBerLog;
        protected StopWcdmaMode stopWcdmaModeCmd;
        protected StopWcdmaModeEventLog stopWcdmaModeEventLog;

        protected LoggingConfiguration loggingConfigCmd;

        // Config change commands
        protected SingleEndedBerConfig berConfigCmd;
        protected SingleEndedBerStartLogging berStartLoggingCmd;
        protected SingleEndedBerStopLogging berStopLoggingCmd;
        protected SingleEndedBerLog berLog;
        protected SingleEndedBerClearSyncStatus berClearSyncStatusCmd;
        protected SingleEndedBerGetSyncStatus berGetSyncStatusCmd;
        protected WcdmaAgcEnhancedFtmLog wcdmaAgcFtmLog;
        protected WcdmaSetUplinkPower wcdmaSetUplinkPowerCmd;
        protected WcdmaGetRxLevel wcdmaGetRxLevelCmd;

        protected WcdmaClearEventStatus wcdmaClearEventStatusCmd;
        protected WcdmaNonSignalingWaitForEvent waitForWcdmaEventCmd;
        protected SecondChainTestCall secondChainTestCallCmd;
        protected SetRxChain setRxChainCmd;

        // State tracking
        public static WcdmaRmcHandoff LastHandoffExecuted = null;
        /// <summary>
        /// LastHandoffExecuted above and this field are static, so every instance in the process
        /// shares them. This one snapshots the last Rx chain command sent, and
        /// IsEstablishingConnectionRequired compares it with the requested chain. It is reset only
        /// through ClearStateTracking with a level of 0 or below.
        /// </summary>
        public static SetRxChain LastSetRxChainExecuted = null;

        /// <summary>
        /// Reset and restarted at the start of every MeasureBer run. It drives the 10 s no-bits
        /// limit and the 30 s overall limit, while a local stopwatch in MeasureBer drives the
        /// shorter settling window.
        /// </summary>
        private Stopwatch BerTimer = new Stopwatch();
        /// <summary>
        /// Chosen once in the constructor. EstablishConnection reads it to decide whether to clear
        /// the event status first or to wrap the connection steps in layer 1 FTM logging.
        /// </summary>
        private WcdmaEventDetectionType WcdmaEventDetectionToPerform = WcdmaEventDetectionType.Asynchronous;

        /// <summary>
        /// None skips both event steps in EstablishConnection. Asynchronous enables the layer 1 FTM
        /// log around start, acquisition and handoff. Synchronous clears the event status before
        /// those steps.
        /// </summary>
        public enum WcdmaEventDetectionType
        {
            None,
            Asynchronous,
            Synchronous
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates one instance of each command, and these instances are reused for the lifetime of
        /// this object.
        /// </summary>
        public QualcommWcdmaNonsignaling(QualcommWcdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            // Keeps a derived-type reference to the same object given to the base, then sets the
            // ARB file chipset suffix on that shared object so the base class sees it as well.
            parameters = inputParameters;
            parameters.ArbFileChipsetSuffix = "QC";

            configureTfcsCmd = new ConfigureTfcs();
            startWcdmaModeCmd = new StartWcdmaMode();
            startWcdmaEventLog = new StartWcdmaModeEventLog();
            acquireWcdmaCellCmd = new AcquireWcdmaCell();
            acquireWcdmaCellEventLog = new AcquireWcdmaCellEventLog();
            wcdmaRmcHandoffCmd = new WcdmaRmcHandoff();
            wcdmaPhysicalChannelEstablishedEventLog = new WcdmaPhysicalChannelEstablishedEventLog();
            wcdmaSingleEndedBerLog = new SingleEndedBerLog();
            stopWcdmaModeCmd = new StopWcdmaMode();
            stopWcdmaModeEventLog = new StopWcdmaModeEventLog();

            loggingConfigCmd = new LoggingConfiguration();

            berConfigCmd = new SingleEndedBerConfig();
            berStartLoggingCmd = new SingleEndedBerStartLogging();
            berStopLoggingCmd = new SingleEndedBerStopLogging();
            berLog = new SingleEndedBerLog();
            berClearSyncStatusCmd = new SingleEndedBerClearSyncStatus();
            berGetSyncStatusCmd = new SingleEndedBerGetSyncStatus();

            wcdmaAgcFtmLog = new WcdmaAgcEnhancedFtmLog();
            wcdmaSetUplinkPowerCmd = new WcdmaSetUplinkPower();
            wcdmaGetRxLevelCmd = new WcdmaGetRxLevel();
            wcdmaClearEventStatusCmd = new WcdmaClearEventStatus();
            waitForWcdmaEventCmd = new WcdmaNonSignalingWaitForEvent();
            secondChainTestCallCmd = new SecondChainTestCall();
            setRxChainCmd = new SetRxChain();

            // Wait-for-event timeout. The event log reads elsewhere pass their own value of 5000
            // to ExecuteAsynchronousRead instead of using this field.
            waitForWcdmaEventCmd.Timeout = 5000;

            // When the command router flag is set, no event detection is done during connection
            // setup; otherwise the layer 1 FTM log is used.
            if (QualcommCommand.UsinQPSTCommandRouter)
            {
                WcdmaEventDetectionToPerform = WcdmaEventDetectionType.None;
            }
            else
            {
                WcdmaEventDetectionToPerform = WcdmaEventDetectionType.Asynchronous;
            }
        }
        #endregion

        #region Operation
        /// <summary>
        /// A level of 0 or below forgets both the handoff and Rx chain snapshots, and any higher
        /// level forgets only the handoff. For example, StartWcdmaLayerOneTasks passes 1 so the
        /// chain that ConfigureRxChain recorded just before survives, while TerminateConnection
        /// passes 0 to forget both.
        /// </summary>
        public static void ClearStateTracking(int clearLevel)
        {
            LastHandoffExecuted = null;

            if (clearLevel < 1)
            {
                LastSetRxChainExecuted = null;
            }
        }

        /// <summary>
        /// Returns parameters.EstablishConnection after possibly changing it from No to Yes; this
        /// method never changes a Yes back to No. For example, if the DUT connected on chain 0 and
        /// chain 1 is now requested with EstablishConnection set to No, it logs the change and
        /// returns Yes.
        /// </summary>
        public override YesNoParameter IsEstablishingConnectionRequired()
        {
            // Call method in base class (Nonsignaling).  This is necessary because that method contains
            // logic that compares parameters regardless of embedded technology (e.g. for GSM they are
            // BcchChannel and PowerLevel) and this logic needs to be performed by those methods in 
            // Nonsignaling classes for other embedded technologies.
            base.IsEstablishingConnectionRequired();

            if (parameters.EstablishConnection == YesNoParameter.No)
            {
                // Even though connection between the test set and the phone has already been established (either using
                // the test set used by this instance of non-signaling or a non-signaling of another technology), the phone's
                // Rx chain that was selected at the time the connection was established may not match the current Rx chain
                // parameter being passed.  In that case, we need to re-establish the connection with the new Rx chain value.
                if (LastSetRxChainExecuted != null)
                {
                    // A null snapshot skips this comparison, so on first use or after
                    // TerminateConnection the caller's No is kept as passed in.
                    if (LastSetRxChainExecuted.Chain != parameters.RxChain)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "Connect", String.Format("Need to establish a new connection since DUT Rx chain has changed from the active Rx chain value of {0} to the new value of {1}.", LastSetRxChainExecuted.Chain, parameters.RxChain), TraceEventType.Information);
                        parameters.EstablishConnection = YesNoParameter.Yes;
                    }
                }
            }

            return (parameters.EstablishConnection);
        }

        /// <summary>
        /// The order matters. The Rx chain and TFCS are set before layer 1 starts, and the downlink
        /// cell must be acquired before the RMC handoff. If any step throws, ActiveConnection keeps
        /// its previous value, because it is only assigned at the very end.
        /// </summary>
        public override void EstablishConnection()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Establishing non-signaling connection...", TraceEventType.Information);

            ConfigureRxChain();
            ConfigureTransportFormatCombination();

            if (WcdmaEventDetectionToPerform == WcdmaEventDetectionType.Synchronous)
            {
                wcdmaClearEventStatusCmd.Execute(devicePortNumber, deviceInterfaceType);
            }

            if (WcdmaEventDetectionToPerform == WcdmaEventDetectionType.Asynchronous)
            {
                QualcommTest.EnableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_L1, loggingConfigCmd);
            }

            StartWcdmaLayerOneTasks();
            AcquireWcdmaCellDownlink();
            // Passes false because, in Asynchronous mode, the layer 1 log was already enabled
            // above, and in the other modes it is meant to stay off.
            RmcHandoff(false);

            if (WcdmaEventDetectionToPerform == WcdmaEventDetectionType.Asynchronous)
            {
                // RmcHandoff also disables this log after a handoff it actually executes; this
                // call covers a handoff that the comparison skipped.
                QualcommTest.DisableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_L1, loggingConfigCmd);
            }

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Non-signaling connection completed.", TraceEventType.Information);

            // Marks this instance as the live connection for the shared non-signaling state.
            // TerminateConnection sets it back to null.
            Nonsignaling.ActiveConnection = this;
        }

        private void ConfigureRxChain()
        {
            setRxChainCmd.Technology = CommonModemApiCommand.TechnologySystemMode.WCDMA;
            setRxChainCmd.Chain = parameters.RxChain;

            Testapplication.Logger.LogMessage(logEquipName, "Connect", String.Format("Configuring Rx chain to {0}...", setRxChainCmd.Chain), TraceEventType.Information);

            setRxChainCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Stores a clone rather than the reused command object, because later calls
            // reconfigure that object; the snapshot keeps the chain that was actually sent.
            LastSetRxChainExecuted = (SetRxChain)setRxChainCmd.Clone();
        }

        public void ConfigureTransportFormatCombination()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configuring transport format combination...", TraceEventType.Information);

            // Configure UL
            configureTfcsCmd.TfcsSelect = ConfigureTfcs.TfcsSelectType.UL;
            // The same configuration bytes are sent for the uplink and then the downlink, using
            // one command object whose direction field is switched between the two executions.
            configureTfcsCmd.TfcsConfig = new byte[] { 0, 2, 1, 3 };
            configureTfcsCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Configure DL
            configureTfcsCmd.TfcsSelect = ConfigureTfcs.TfcsSelectType.DL;
            configureTfcsCmd.TfcsConfig = new byte[] { 0, 2, 1, 3 };
            configureTfcsCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configured transport format combination...", TraceEventType.Stop);
        }

        public void StartWcdmaLayerOneTasks()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Starting WCDMA physical layer 1 tasks...", TraceEventType.Information);

            // Forgets only the previous handoff. The Rx chain snapshot set by ConfigureRxChain
            // just before this call in EstablishConnection must survive, so level 0 is not used
            // here.
            ClearStateTracking(1);

            startWcdmaModeCmd.Execute(devicePortNumber, deviceInterfaceType);
            // Waits up to 5000 for the start-mode event log. Its contents are not inspected here,
            // so a slow or missing start shows up only in the later acquisition checks.
            startWcdmaEventLog.ExecuteAsynchronousRead(5000);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Started WCDMA physical layer 1 tasks.", TraceEventType.Stop);
        }

        public void AcquireWcdmaCellDownlink()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Acquiring WCDMA cell downlink...", TraceEventType.Information);

            // Acquisition always targets scrambling code 0 and PN position 0, and the checks below
            // require the event log to report that same channel and code.
            acquireWcdmaCellCmd.DownlinkChannel = parameters.DownlinkChannel;
            acquireWcdmaCellCmd.DownlinkScramblingCode = 0;
            acquireWcdmaCellCmd.PnPosition = 0;
            acquireWcdmaCellCmd.Execute(devicePortNumber, deviceInterfaceType);

            acquireWcdmaCellEventLog.ExecuteAsynchronousRead(5000);

            // A status other than 1 means acquisition failed. The three checks run in order, so a
            // failed status is reported first even if the channel also differs.
            if (acquireWcdmaCellEventLog.Status != 1)
            {
                throw new TestApplicationException(TestAppErrorCode.PhoneFailedWcdmaDownlinkCellAcquistion, "",
                    TraceEventType.Error);
            }

            if (acquireWcdmaCellEventLog.Channel != parameters.DownlinkChannel)
            {
                throw new TestApplicationException(TestAppErrorCode.PhoneAcquiredIncorrectWcdmaDownlinkChannelDuringCellAcquistion,
                    String.Format("Phone acquired incorrect WCDMA downlink channel during cell acquistion.  Phone acquired channel {0}, but expected channel was {1}.",
                    acquireWcdmaCellEventLog.Channel, parameters.DownlinkChannel), TraceEventType.Error);
            }

            if (acquireWcdmaCellEventLog.ScramblingCode != 0)
            {
                throw new TestApplicationException(TestAppErrorCode.PhoneAcquiredIncorrectWcdmaDownlinkScramblingCodeDuringCellAcquistion,
                    String.Format("Phone acquired incorrect WCDMA downlink scrambling code during cell acquistion.  Phone acquired scrambling code {0}, but expected scrambling code was 0.",
                    acquireWcdmaCellEventLog.ScramblingCode), TraceEventType.Error);
            }

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Acquired WCDMA cell downlink.", TraceEventType.Stop);
        }

        public override void DoHardHandoff()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Performing hard handoff to band " + parameters.Band.ToString() +
                ", downlink channel " + parameters.DownlinkChannel.ToString() + " and expected mobile power level of " + parameters.ExpectedMobilePower.ToString() + "dBm...", TraceEventType.Information);

            // Unlike EstablishConnection, this passes true so RmcHandoff enables the layer 1 log
            // itself before executing. A handoff that matches the last one is skipped, but the
            // additional wait below still runs.
            RmcHandoff(true);
            WaitMonitor.Wait(parameters.AdditionalWaitTimeSec, "Additional wait time for " + System.Reflection.MethodBase.GetCurrentMethod().Name);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Hard handoff to band " + parameters.Band.ToString() +
                ", downlink channel " + parameters.DownlinkChannel + " and expected mobile power level of " + parameters.ExpectedMobilePower.ToString() + "dBm completed.", TraceEventType.Stop);
        }

        /// <summary>
        /// Builds the handoff command from the parameters and compares it with the static snapshot
        /// of the last handoff. It executes only when the two differ, then requires a status of 1
        /// from the physical-channel-established log before recording the new snapshot.
        /// </summary>
        private void RmcHandoff(bool turnOnEventLogging)
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Performing RMC handoff to band " + parameters.Band.ToString() + 
                " and downlink channel " + parameters.DownlinkChannel + "...", TraceEventType.Information);

            wcdmaRmcHandoffCmd.BetaC = parameters.BetaC;
            wcdmaRmcHandoffCmd.BetaD = parameters.BetaD;
            wcdmaRmcHandoffCmd.DownlinkChannel = parameters.DownlinkChannel;
            wcdmaRmcHandoffCmd.DownlinkCpichScramblingCode = 0;
            wcdmaRmcHandoffCmd.DownlinkDpchChannelCode = parameters.DpchChannelCode;
            // The offset is derived from the expected mobile power, the downlink power used for
            // connecting and the CPICH level, so changing any of these changes the command and
            // defeats the skip check below.
            wcdmaRmcHandoffCmd.DpcchPowerOffset = Conversion.CalculateWcdmaDpcchPowerOffset(parameters.ExpectedMobilePower, parameters.DownlinkPowerForConnection, parameters.CpichLevel);
            wcdmaRmcHandoffCmd.UplinkDpchScramblingCode = 0;
            wcdmaRmcHandoffCmd.UplinkMaxPower = 30.0;
            // Enum.Parse maps by member name, so the parameter enums for algorithm and step size
            // must use exactly the member names of the handoff command's enums. An unmatched name
            // throws ArgumentException before anything is sent to the device.
            wcdmaRmcHandoffCmd.UplinkPowerControlAlgorithm = (WcdmaRmcHandoff.PwrCtrlAlg)Enum.Parse(typeof(WcdmaRmcHandoff.PwrCtrlAlg), parameters.PowerControlAlgorithm.ToString());
            wcdmaRmcHandoffCmd.UplinkTpcStepSize = (WcdmaRmcHandoff.TpcStepSize)Enum.Parse(typeof(WcdmaRmcHandoff.TpcStepSize), parameters.PowerControlStepSize.ToString());
            
            // Only these three DPCH types set the RMC. Any other type leaves RMC at whatever the
            // reused command held from an earlier call, or at its initial value.
            if (parameters.DpchType == WcdmaDpchType.P1A16Ksps)
            {
                wcdmaRmcHandoffCmd.RMC = WcdmaRmcHandoff.RmcType.RMC_12_2;
            }

            if (parameters.DpchType == WcdmaDpchType.P2N20Ksps)
            {
                wcdmaRmcHandoffCmd.RMC = WcdmaRmcHandoff.RmcType.RMC_144;
            }

            if (parameters.DpchType == WcdmaDpchType.P3N40Ksps)
            {
                wcdmaRmcHandoffCmd.RMC = WcdmaRmcHandoff.RmcType.RMC_384;
            }

            // CompareTo against the shared snapshot decides whether the device needs a new
            // handoff. A DoHardHandoff whose command fields all match the last handoff therefore
            // sends nothing to the device.
            if (wcdmaRmcHandoffCmd.CompareTo(LastHandoffExecuted) != 0)
            {
                if (turnOnEventLogging)
                {
                    // Enabled only for hard handoffs. The disable call below runs after every
                    // executed handoff, whichever path enabled the log.
                    QualcommTest.EnableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_L1, loggingConfigCmd);
                }

                wcdmaRmcHandoffCmd.Execute(devicePortNumber, deviceInterfaceType);

                wcdmaPhysicalChannelEstablishedEventLog.ExecuteAsynchronousRead(5000);

                // A status of 1 is the only accepted result. On failure LastHandoffExecuted is not
                // updated, so the next call compares against the older snapshot and attempts the
                // handoff again.
                if (wcdmaPhysicalChannelEstablishedEventLog.Status != 1)
                {
                    throw new TestApplicationException(TestAppErrorCode.PhoneFailedToEstablishWcdmaPhysicalReferenceMeasurementChannel, "",
                        TraceEventType.Error);
                }

                QualcommTest.DisableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_L1, loggingConfigCmd);

                if (parameters.UplinkPowerControlState == OnOffState.Off)
                {
                    // Without this additional wait this is what I was seeing after this RMC handoff: Immediately after the wait for event to complete a call
                    // was made to uplink power command that configured uplink power to specifc level and then ignored up/down bits, however
                    // there was no change in uplink power seen - presumably because handoff was not complete.
                    // Another thing I discovered today was that if the wait for event functionality is used, instead of the event log functionality, then
                    // the call to the uplink power command is ignored; so I could not avoid this delay by using wait for event.
                    WaitMonitor.Wait(125, "If need to configure uplink power control to AGC set point (ignore power control bits) need to wait a bit after handoff; otherwise, wcdmaSetUplinkPowerCmd command may not be processed by Qualcomm modem software because internally it is still processing handoff");   
                }

                // Recorded only after a successful status and after the optional wait. A clone is
                // stored because the command object is reconfigured on the next call.
                LastHandoffExecuted = (WcdmaRmcHandoff)wcdmaRmcHandoffCmd.Clone();
            }
            else
            {
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Skipped execution of handoff since last handoff's configuration executed matches this handoff's configuration to perform.", TraceEventType.Information);
            }

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "RMC handoff to band " + parameters.Band.ToString() +
                    " and downlink channel " + parameters.DownlinkChannel + " completed.", TraceEventType.Stop);
        }

        public override void ConfigureUplink()
        {
            // Skips all uplink setup when the uplink is not being measured and TerminateConnection
            // is Yes, so no power command or wait is spent on a connection that is about to end.
            if ((parameters.IsUplinkBeingMeasured == false) && (parameters.TerminateConnection == YesNoParameter.Yes))
            {
                return;
            }

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configuring uplink power...", TraceEventType.Information);

            // On uses the device's power control field. Off uses a fixed dBm level offset by the
            // bit pattern: with an expected power of 5 dBm, all bits up gives 15, all bits down
            // gives -5, and any other pattern gives 5. A state other than On or Off leaves both
            // fields as the previous call set them.
            if (parameters.UplinkPowerControlState == OnOffState.On)
            {
                wcdmaSetUplinkPowerCmd.PowerControl = WcdmaSetUplinkPower.PowerControlType.EnableUsingPwrCntlField;
            }
            else if (parameters.UplinkPowerControlState == OnOffState.Off)
            {
                wcdmaSetUplinkPowerCmd.PowerControl = WcdmaSetUplinkPower.PowerControlType.EnableUsingDbmField;

                if (parameters.UplinkPowerControl == PowerControlBitsPattern.AllBitsUp)
                {
                    wcdmaSetUplinkPowerCmd.PowerLevel = (parameters.ExpectedMobilePower + 10);
                }
                else if (parameters.UplinkPowerControl == PowerControlBitsPattern.AllBitsDown)
                {
                    wcdmaSetUplinkPowerCmd.PowerLevel = (parameters.ExpectedMobilePower - 10);
                }
                else
                {
                    wcdmaSetUplinkPowerCmd.PowerLevel = (parameters.ExpectedMobilePower);
                }
            }

            wcdmaSetUplinkPowerCmd.Execute(devicePortNumber, deviceInterfaceType);

            // This settling wait depends only on the bit pattern, so it also runs when power
            // control is On.
            if ((parameters.UplinkPowerControl == PowerControlBitsPattern.AllBitsUp) || (parameters.UplinkPowerControl == PowerControlBitsPattern.AllBitsDown))
            {
                WaitMonitor.Wait(150, "Wait for uplink power command to be completed and power to settle.");
            }

            WaitMonitor.Wait(parameters.AdditionalWaitTimeSec, "Additional wait time for " + System.Reflection.MethodBase.GetCurrentMethod().Name);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configured uplink power.", TraceEventType.Stop);
        }

        public override void TerminateConnection()
        {
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Terminating connection...", TraceEventType.Information);

            // Clears both snapshots and the active connection before sending stop mode, so even if
            // that command throws, the next connection starts with no recorded chain or handoff.
            ClearStateTracking(0);

            Nonsignaling.ActiveConnection = null;

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Stopping WCDMA physical layer 1 tasks...", TraceEventType.Information);

            stopWcdmaModeCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Stopped WCDMA physical layer 1 tasks.", TraceEventType.Stop);

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Terminate connection has completed.", TraceEventType.Stop);
        }
        #endregion

        #region Rx Quality Measurement
        public override void MeasureDownlinkRxQuality()
        {
            // The failure is reset on every run and reported through the property rather than
            // thrown. BER is attempted only when RSSI was not requested or did not fail.
            DownlinkRxQualityMeasurementFailure = null;

            if (parameters.MeasureRssi == YesNoParameter.Yes)
            {
                DownlinkRxQualityMeasurementFailure = MeasureRssi();
            }

            if ((DownlinkRxQualityMeasurementFailure == null) && (parameters.MeasureBer == YesNoParameter.Yes))
            {
                double berFinalReading = 100.0;
                DownlinkRxQualityMeasurementFailure = MeasureBer(parameters.BerBitsToMeasure, parameters.Ber95PctConfidenceState, out berFinalReading);
                // Stored even on failure; the value is then 100.0 unless the loop had already
                // finished before the error.
                MeasurementResults.Ber = berFinalReading;
            }
        }

        /// <summary>
        /// Maps the search mode to a bit count. Coarse stops at 1000 bits and Fine at 10000, both
        /// without the confidence early exit, while Full uses the configured bit count and
        /// confidence setting. Any other mode measures nothing and returns 100.0.
        /// </summary>
        protected override double MeasureRxErrorRate(RxSensitivitySearchModeType rxSensitivitySearchMode)
        {
            double berFinalReading = 100.0;
            Exception berFailure = null;

            if (rxSensitivitySearchMode == RxSensitivitySearchModeType.Coarse)
            {
                berFailure = MeasureBer(1000, OnOffState.Off, out berFinalReading);
            }
            else if (rxSensitivitySearchMode == RxSensitivitySearchModeType.Fine)
            {
                berFailure = MeasureBer(10000, OnOffState.Off, out berFinalReading);
            }
            else if (rxSensitivitySearchMode == RxSensitivitySearchModeType.Full)
            {
                berFailure = MeasureBer(parameters.BerBitsToMeasure, parameters.Ber95PctConfidenceState, out berFinalReading);
            }

            if (berFailure != null)
            {
                // Unlike MeasureDownlinkRxQuality, which only stores failures, this method throws
                // them to its caller.
                throw berFailure;
            }

            return berFinalReading;
        }

        /// <summary>
        /// Loops reading BER until enough bits have been counted or the confidence bound passes,
        /// and returns any exception instead of throwing it. berFinalReading stays 100.0 unless the
        /// loop ends normally. Every limit check uses the BER spec row picked by
        /// parameters.DownlinkPowerIndex.
        /// </summary>
        public Exception MeasureBer(int bitsToMeasure, OnOffState ber95PctConfidenceState, out double berFinalReading)
        {
            Exception berFailure = null;

            // Variables that are used for tracking confidence interval
            double percentError = 100.0;
            berFinalReading = 100.0;
            // Double.MinValue marks bounds that have not been computed yet, and they appear that
            // way in the log until ConfidenceInterval.Get succeeds.
            double lowvalue = Double.MinValue;
            double highvalue = Double.MinValue;
            bool ConfidenceMet = false;
            bool endtest = false;

            int totalBits = 0;
            int totalBitErrors = 0;
            int logPacketNumber = 0;

            Stopwatch btest = new Stopwatch();

            // Window, measured by the local stopwatch, during which an initially failing BER is
            // treated as settling and discarded.
            int maxInitialFailureTimeAllowanceForBerSettling = 500; // in msec

            try
            {
                #region == Configure Parameters ==

                // Configures the device and, in asynchronous mode, starts its log stream. In
                // synchronous mode the device counters are cleared next so the polled totals start
                // at zero.
                ConfigureAndStartSingleEndedBer();

                if (parameters.BerCoordination == EventCoordination.Synchronous)
                {
                    berClearSyncStatusCmd.Execute(devicePortNumber, deviceInterfaceType);
                }

                // BerTimer and btest start together here. BerTimer bounds the whole measurement
                // and btest only the settling window, and neither is restarted by a settling
                // discard.
                BerTimer.Reset();
 
                BerTimer.Start();
                btest.Start();

                #endregion == Configure Parameters ==

                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring BER...", TraceEventType.Information);

                while (endtest == false)
                {
                    #region == Read BER ==

                    // Checked at the top of each pass, so an abort takes effect after at most one
                    // more read.
                    if (DownlinkRxQualityMeasurementAbort == true)
                    {
                        throw new TestApplicationException(TestAppErrorCode.DownlinkRxQualityThreadWasAborted, "", TraceEventType.Critical);
                    }

                    if (parameters.BerCoordination == EventCoordination.Asynchronous)
                    {
                        // Each asynchronous log packet carries counts for that packet only, so
                        // they are added to the running totals. For example, packets of 0/500 and
                        // 2/500 give 2 errors in 1000 bits.
                        berLog.ExecuteAsynchronousRead();
                        totalBitErrors = totalBitErrors + berLog.TotalBitErrors;
                        totalBits = totalBits + berLog.TotalBits;
                    }
                    else if (parameters.BerCoordination == EventCoordination.Synchronous)
                    {
                        // The synchronous status holds the device's running totals since the last
                        // clear, so they replace the local counts instead of being added to them.
                        berGetSyncStatusCmd.Execute(devicePortNumber, deviceInterfaceType);
                        totalBitErrors = (int)berGetSyncStatusCmd.TotalBitErrors;
                        totalBits = (int)berGetSyncStatusCmd.TotalBits;
                    }

                    // Cumulative BER in percent over every bit counted since the last reset, not
                    // just this packet. Example: 3 errors in 1500 bits gives 0.2. Both counters
                    // are int, so each sync-status read is cast down to int before it is used.
                    percentError = ((double)totalBitErrors / (double)totalBits) * 100.0;
                    logPacketNumber++;

                    if (ber95PctConfidenceState == OnOffState.On)
                    {
                        try
                        {
                            // The bounds come back as fractions and are scaled to percent. The
                            // early exit needs only the upper bound at or below the spec high
                            // limit; for example, an upper bound of 0.08% against a 0.1% limit
                            // ends the test. An InvalidOperationException from Get is only logged,
                            // and confidence stays unmet.
                            ConfidenceInterval.Get(out lowvalue, out highvalue, totalBitErrors, totalBits, 0.95);

                            lowvalue = lowvalue * 100.0;

                            highvalue = highvalue * 100.0;

                            if (highvalue <= parameters.BerSpec[parameters.DownlinkPowerIndex].HighLimit)
                            {
                                ConfidenceMet = true;
                            }
                        }
                        catch (InvalidOperationException exc)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BER", "ConfidenceInterval error: " + exc.Message, TraceEventType.Error);
                            ConfidenceMet = false;
                        }

                        Testapplication.Logger.LogMessage(logEquipName, "BER", "BER Cummulative Summary: BER = " + String.Format("{0:0.00}", percentError) + "% | TotalBitErrors = " + totalBitErrors + " | TotalBits = " + totalBits + " | " + "95%ConfidenceBerLowValue = " + String.Format("{0:0.00}", lowvalue) + "% | " + "95%ConfidenceBerHighValue = " + String.Format("{0:0.00}", highvalue) + "% | " + "95%ConfidenceMet = " + ConfidenceMet, TraceEventType.Information);
                    }
                    else
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "BER", "BER Cummulative Summary: BER = " + String.Format("{0:0.00}", percentError) + "% | TotalBitErrors = " + totalBitErrors + " | TotalBits = " + totalBits, TraceEventType.Information);
                    }

                    if (parameters.BerCoordination == EventCoordination.Asynchronous)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "BER", "BER Summary of log packet #" + logPacketNumber + ": " + berLog.ToString(), TraceEventType.Information);
                        Testapplication.Logger.LogMessage(logEquipName, "BER", "Frame#\tSlot#\tBlock#\tPnState\tTotalBitErrors\tTotalBits", TraceEventType.Information);

                        // Writes one row per sample of the latest packet, under the header line
                        // just above.
                        for (int i = 0; i < berLog.NumberOfSamples; i++)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BER", berLog.ToString(i), TraceEventType.Information);
                        }
                    }

                    // Ends on either condition. The bit target counts only bits kept after any
                    // settling discard, so a discard lengthens the run.
                    if ((ConfidenceMet) || (totalBits >= bitsToMeasure))
                    {
                        berFinalReading = percentError;
                        endtest = true;
                    }

                    // Settling discard: within the first 500 ms of btest, a failing BER zeroes the
                    // local totals and, in synchronous mode, the device counters too. With
                    // totalBits at 0 the percent is NaN, which fails this comparison, so empty
                    // reads fall through to the timeout checks.
                    if ((endtest == false) && (percentError > parameters.BerSpec[parameters.DownlinkPowerIndex].HighLimit) &&
                        (btest.ElapsedMilliseconds < maxInitialFailureTimeAllowanceForBerSettling))
                    {
                        // There seems to be Ber bits in the beginning which represent setup/settling time so throw these bits out
                        Testapplication.Logger.LogMessage(logEquipName, "BER", "BER is initially failing and current time of " + btest.ElapsedMilliseconds +
                            "msec is less than max settling time of " + maxInitialFailureTimeAllowanceForBerSettling + " so these bits are considered setup settling bits; so resetting total bits and errors counts to throw these bits out.", TraceEventType.Information);
                        totalBitErrors = 0;
                        totalBits = 0;

                        if (parameters.BerCoordination == EventCoordination.Synchronous)
                        {
                            berClearSyncStatusCmd.Execute(devicePortNumber, deviceInterfaceType);                            
                        }
                    }
                    else
                    {
                        // After 10 s with no bits counted, the DUT is treated as not reporting and
                        // the measurement ends with an error.
                        if ((BerTimer.ElapsedMilliseconds > 10000L) && (totalBits == 0))
                        {
                            throw new TestApplicationException(TestAppErrorCode.NoBerMeasuremenAvailableBecauseDutIsNotReportingAnyBitsMeasured, "", TraceEventType.Error);
                        }

                        // After 30 s without reaching the target, a passing BER raises the timeout
                        // error, while a failing BER is accepted as the final reading.
                        if (BerTimer.ElapsedMilliseconds > 30000L)
                        {
                            if (percentError <= parameters.BerSpec[parameters.DownlinkPowerIndex].HighLimit)
                            {
                                throw new TestApplicationException(TestAppErrorCode.BerTimedOutBecauseDidNotReachSpecifiedBitsToMeasureInSpecifiedTime, "", TraceEventType.Error);
                            }
                            else
                            {
                                // try to take the BER measurement for remaining bits left to reach specified bits to measure for this confidence mode and use that for RX
                                berFinalReading = percentError;
                                endtest = true;
                            }
                        }
                    }

                    #endregion == Read BER ==
                }

                // Runs only when the loop exits normally. CleanUpAfterFail also stops BER logging
                // when BER is measured with asynchronous coordination.
                if (parameters.BerCoordination == EventCoordination.Asynchronous)
                {
                    StopSingleEndedBer();
                }
            }
            catch (Exception exc)
            {
                berFailure = exc;
            }

            return (berFailure);
        }

        /// <summary>
        /// Sends the PN8, non-inverted BER configuration with acquisition thresholds of 20 and 30.
        /// Asynchronous mode also requests 8 reports and turns on the RX_SCH FTM log, while
        /// synchronous mode starts no logging and relies on polling the sync status instead.
        /// </summary>
        public void ConfigureAndStartSingleEndedBer()
        {
            Testapplication.Logger.LogMessage(logEquipName, "BER", "Configuring and starting single-ended BER reporting...", TraceEventType.Information);

            berConfigCmd.PnSequence = SingleEndedBerConfig.PnType.Pn8;
            berConfigCmd.InvertPnSequence = SingleEndedBerConfig.InvertMode.InvertOff;
            berConfigCmd.BerMode = SingleEndedBerConfig.BerModeType.BerMeasRequested;
            berConfigCmd.AcquisitionThreshold = 20;         // Default Value
            berConfigCmd.AcquisitionLostThreshold = 30;     // Default Value
            berConfigCmd.Execute(devicePortNumber, deviceInterfaceType);

            if (parameters.BerCoordination == EventCoordination.Asynchronous)
            {
                berStartLoggingCmd.ReportCount = 8;
                berStartLoggingCmd.Execute(devicePortNumber, deviceInterfaceType);
                QualcommTest.EnableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_RX_SCH, loggingConfigCmd);
            }

            Testapplication.Logger.LogMessage(logEquipName, "BER", "Configured and started single-ended BER reporting.", TraceEventType.Stop);
        }

        /// <summary>
        /// Counterpart of the asynchronous start: it stops BER logging and disables the same FTM
        /// log ID.
        /// </summary>
        public void StopSingleEndedBer()
        {
            Testapplication.Logger.LogMessage(logEquipName, "BER", "Stopping single-ended BER reporting...", TraceEventType.Information);
            berStopLoggingCmd.Execute(devicePortNumber, deviceInterfaceType);
            QualcommTest.DisableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_RX_SCH, loggingConfigCmd);
        }

        /// <summary>
        /// Polls the Rx level until the measure process reports done, and returns any failure
        /// instead of throwing it. MeasurementResults.Rssi is written only when the readings finish
        /// and are stable.
        /// </summary>
        public override Exception MeasureRssi()
        {
            Exception rssiFailure = null;

            try
            {
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring RSSI...", TraceEventType.Information);

                if ((parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec) ||
                    (parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec))
                {
                    // Limits are rebuilt only for the in-spec criteria and only when more than one
                    // spec row exists; otherwise the existing RssiMeasureProcess and its limits
                    // are reused. The row is chosen by LimitIndex, not by the downlink power index
                    // used for BER.
                    if (parameters.RssiSpec.Length > 1)
                    {
                        MeasureProcessing.MeasureProcessParameters parms = parameters.RssiMeasureProcess;
                        parms.LimitMeasCode = parameters.RssiSpec[parameters.LimitIndex].MeasCode;
                        parms.HighLimit = parameters.RssiSpec[parameters.LimitIndex].HighLimit;
                        parms.LowLimit = parameters.RssiSpec[parameters.LimitIndex].LowLimit;

                        RssiMeasureProcess = new MeasureProcessing.MeasureProcess(parms);
                    }
                }

                // Clears earlier readings so the done and stability checks use only this run. The
                // Rx path comes from ReceiverPathForCmd rather than from the RxChain used for the
                // connection.
                RssiMeasureProcess.ClearMeasurement();
                wcdmaGetRxLevelCmd.RxChain = parameters.ReceiverPathForCmd;

                do
                {
                    if (DownlinkRxQualityMeasurementAbort == true)
                    {
                        throw new TestApplicationException(TestAppErrorCode.DownlinkRxQualityThreadWasAborted, "", TraceEventType.Critical);
                    }

                    wcdmaGetRxLevelCmd.Execute(devicePortNumber, deviceInterfaceType);
                    RssiMeasureProcess.ProcessNextReading(wcdmaGetRxLevelCmd.RxLevel);

                } while (RssiMeasureProcess.MeasurementDone == false);

                // A series that finished but was unstable is still a failure, even though the
                // polling loop ended.
                if (RssiMeasureProcess.ReadingsUnstable)
                {
                    throw new TestApplicationException(TestAppErrorCode.UnstableRSSIMeasurementObtained,
                                                  "RSSI measurement is unstable", TraceEventType.Error);
                }

                MeasurementResults.Rssi = RssiMeasureProcess.FinalMeasurement;
            }
            catch (Exception exc)
            {
                rssiFailure = (Exception)exc;
            }

            return (rssiFailure);
        }
        #endregion

        #region DUT Reports
        /// <summary>
        /// Enables the MC idle info FTM log, waits up to 30000 for one enhanced AGC log, writes
        /// five filtered views of it, then disables the log again.
        /// </summary>
        public override void ReadDutReportLogs()
        {
            // Enable logging
            QualcommTest.EnableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_MC_IDLE_INFO, loggingConfigCmd);

            // Send Command
            wcdmaAgcFtmLog.ExecuteAsynchronousRead(30000);

            Testapplication.Logger.LogMessage(logEquipName, "DutReport", wcdmaAgcFtmLog.ToString(FtmLog.LogOutputSpecifier.TimeStampOnly), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", wcdmaAgcFtmLog.ToString(FtmLog.LogOutputSpecifier.UplinkPwrInfoOnly), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", wcdmaAgcFtmLog.ToString(FtmLog.LogOutputSpecifier.PilotPwrInfoOnly), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", wcdmaAgcFtmLog.ToString(FtmLog.LogOutputSpecifier.RssiInfoOnly), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", wcdmaAgcFtmLog.ToString(FtmLog.LogOutputSpecifier.TotalPwrInfoOnly), TraceEventType.Information);

            // Disable logging
            QualcommTest.DisableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_MC_IDLE_INFO, loggingConfigCmd);
        }
        #endregion

        #region Error/retry handling
        /// <summary>
        /// Teardown after a failed test. It terminates only when this test both established the
        /// connection and was set to terminate it, then turns off diagnostic and layer 1 logging
        /// and stops asynchronous BER logging. Any exception is caught and discarded, so cleanup
        /// never fails the caller.
        /// </summary>
        public override void CleanUpAfterFail()
        {
            try
            {
                if ((parameters.TerminateConnection == YesNoParameter.Yes) && (parameters.EstablishConnection == YesNoParameter.Yes))
                {
                    TerminateConnection();
                }

                // Cleared even when the connection stays up, so the next RmcHandoff no longer
                // compares against the handoff recorded before the failure.
                LastHandoffExecuted = null;

                QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, 4476, false);
                QualcommTest.DisableFtmLogging(log_FTM2_id_enum.QC_LOG_ID_GSM_L1, loggingConfigCmd);

                if ((parameters.MeasureBer == YesNoParameter.Yes) && (parameters.BerCoordination == EventCoordination.Asynchronous))
                {
                    StopSingleEndedBer();
                }
            }
            catch (Exception exc)
            {
                string message = exc.Message;
            }
        }

        #region FTM Sequencer
        /***
         * Read all command responses in the queue (clears the queue). Then read the BER and RSSI
         * measurements as desired.
         * 
         * This should read everything currently in the queue. Make sure only the commands you'd like
         * to read are stored in the queue. If you need to separate the commands, then execute the second
         * group, then call this method again to read the results for the second set of commands.
         * 
         * Basically, read the queue, then execute something here and read the queue again.
         * */
        public void ReadVfsResponses(out Dictionary<int, double> rssiReadings, out Dictionary<int, double> berReadings)
        {
            WcdmaGetRxLevel C_WcdmaGetRxLevel = null;
            SingleEndedBerGetSyncStatus C_SingleEndedBerGetSyncStatus = null;
            double _percentError;

            //Commands to read
            QualcommCommand.ReadFtmSequencerResponses();

            rssiReadings = new Dictionary<int, double>();
            berReadings = new Dictionary<int, double>();

            // Collects one reading per queued Rx level or BER status command, keyed by that
            // command's sequencer step index; other queued commands are ignored. A repeated step
            // index within one kind makes Dictionary.Add throw ArgumentException.
            for (int i = 0; i < QualcommCommand.FtmSequencerQueueCount; i++)
            {
                QualcommCommand _qualcommCommand = QualcommCommand.GetFtmSequencerQueueCommand(i);

                if (_qualcommCommand is WcdmaGetRxLevel)
                {
                    C_WcdmaGetRxLevel = _qualcommCommand as WcdmaGetRxLevel;

                    rssiReadings.Add(C_WcdmaGetRxLevel.FtmSequencerStepIndex, C_WcdmaGetRxLevel.RxLevel);
                }
                else if (_qualcommCommand is SingleEndedBerGetSyncStatus)
                {
                    C_SingleEndedBerGetSyncStatus = _qualcommCommand as SingleEndedBerGetSyncStatus;

                    // Each BER value covers only that step's counts. For example, 4 errors in 2000
                    // bits gives 0.2. A step reporting 0 bits gives NaN, or infinity when errors
                    // are nonzero, rather than an exception, because the division is done in
                    // double.
                    _percentError = ((double)C_SingleEndedBerGetSyncStatus.TotalBitErrors / (double)C_SingleEndedBerGetSyncStatus.TotalBits) * 100.0;

                    berReadings.Add(C_SingleEndedBerGetSyncStatus.FtmSequencerStepIndex, _percentError);
                }
            }
        }
        #endregion

        /// <summary>
        /// Retries only for the two listed test set error codes and only on the first execution,
        /// where executionNumber is 1 or less. The retry tears the connection down, re-prepares the
        /// test set and reconnects. It returns true only when that reconnect ran, and exceptions
        /// from it propagate. TerminateConnection clears both snapshots first, so
        /// EstablishConnection has no earlier chain or handoff to match.
        /// </summary>
        protected override bool RetryPerformance(Exception failureException, int executionNumber)
        {
            bool retryActionPerformed = false;

            TestSetException testSetException = failureException as TestSetException;

            if (testSetException != null)
            {
                if ((testSetException.ErrorCode == TestSetErrorCode.LoopbackBerFailed) ||
                    (testSetException.ErrorCode == TestSetErrorCode.MeasurementIntegrityErrorMeasurementHasTimedOut))
                {
                    if (executionNumber <= 1)
                    {
                        // re-connect and then retry using method that is overriden by derived classes
                        Testapplication.Logger.LogMessage(logEquipName, "Retry", "Retry will be attempted due to detection of uplink signal being out of " +
                           "sync with downlink signal.  Re-connection will be performed and then measurement will be re-run...", TraceEventType.Warning);
                        TerminateConnection();
                        SetupTestSetForConnection();
                        EstablishConnection();
                        retryActionPerformed = true;
                    }
                }
            }

            return (retryActionPerformed);
        }
        #endregion
    }
}
