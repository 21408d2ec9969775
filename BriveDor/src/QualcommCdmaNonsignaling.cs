/*
 * Drives a device under test through a CDMA non-signaling connection by sending chipset diagnostic
 * commands. It acquires the pilot, then sync, then the forward and reverse fundamental channels,
 * and it also handles hard handoffs, uplink power and RSSI, SER and FER measurements. After each
 * connection step, PollCdmaSearcherState reads the searcher status log until the state, band and
 * channel match the parameters, or until a 10 second timeout throws. Two static fields, shared by
 * every instance, remember the last handoff and the last Rx chain: repeated handoffs are skipped
 * and a chain change forces a new connection. The measurement methods report failure by returning
 * an exception instead of throwing it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using testapplication;
using QualcommCommands;
using Pritatro.NexTestEquipment.TestSet;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    public class QualcommCdmaNonsignaling : CdmaNonsignaling
    {
        /// <summary>
        /// This is the same object handed to the base constructor. The class writes back into it
        /// (ArbFileChipsetSuffix and EstablishConnection), so those changes are seen by anything
        /// else holding the parameters.
        /// </summary>
        protected QualcommCdmaNonsignalingParameters parameters;

        /// <summary>
        /// Each command object is created once in the constructor and reused on every call. A
        /// method sets only the fields it needs before Execute, so any field a method does not set
        /// keeps whatever value an earlier call left there.
        /// </summary>
        protected QualcommCommands.SecondChainTestCall secondChainTestCallCmd;
        protected QualcommCommands.SetSecondaryChain setSecondaryChainCmd;
        protected QualcommCommands.AcquireCdmaForwardPilot acquireForwardPilotCmd;
        protected QualcommCommands.AcquireCdmaSyncChannel acquireSyncChannelCmd;
        protected QualcommCommands.AssignCdmaForwardFCH assignForwardFchCmd;
        protected QualcommCommands.AssignCdmaReverseFCH assignReverseFchCmd;
        protected QualcommCommands.EnableCdmaFchLoopback enableFchLoopbackCmd;
        protected QualcommCommands.CdmaHardHandoff cdmaHardHandoffCmd;
        protected QualcommCommands.DeassignAllCdmaTrafficChannels deassignAllCdmaTrafficChannelsCmd;
        protected QualcommCommands.LoggingConfiguration loggingConfigCmd;
        /// <summary>
        /// PollCdmaSearcherState reads this log. EstablishConnection and DoHardHandoff enable the
        /// searcher status diagnostic log just before the polls that read it and disable it
        /// afterwards.
        /// </summary>
        protected QualcommCommands.CdmaSearcherTngStatusLog cdmaSearcherTngLog;
        /// <summary>
        /// Declared as the base log type, but the constructor may place the diversity variant here.
        /// ReadDutReportLogs reads whichever instance was chosen.
        /// </summary>
        protected QualcommCommands.CdmaAgcFtmLog cdmaAgcFtmLog;
        /// <summary>
        /// serLog and ferLog are read only by the obsolete MeasureSerFerAsync. MeasureSerFer takes
        /// its counts from getCdmaFchStatsCmd instead.
        /// </summary>
        protected QualcommCommands.RateDeterminationAlgFrameInfoLog serLog;
        protected QualcommCommands.ForwardCrcSummaryLog ferLog;
        protected QualcommCommands.SetReverseLinkPower setReverseLinkPowerCmd;
        protected QualcommCommands.ResetCdmaFchStats resetCdmaFchStatsCmd;
        protected QualcommCommands.GetCdmaFchStats getCdmaFchStatsCmd;
        protected QualcommCommands.CdmaGetRxLevel getCdmaRxLevelCmd;
        protected QualcommCommands.SetRxChain setRxChainCmd;
        protected QualcommCommands.SRCH1X_RX_CHAIN_SELECT srch1xRxChainSelectCmd;

        protected QualcommTest QualcommTestCommands = new QualcommTest(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
        /// <summary>
        /// When false, every searcher poll is replaced by a fixed wait and the searcher log is
        /// never enabled. The constructor sets the final value.
        /// </summary>
        private bool DoCdmaEventDetection = true;
        /// <summary>
        /// Static, so the value outlives any one instance and any one test. DoHardHandoff compares
        /// the next handoff against it to skip a repeat. ClearStateTracking and CleanUpAfterFail
        /// reset it to null so the next handoff always runs.
        /// </summary>
        public static QualcommCommands.CdmaHardHandoff LastHandoffExecuted = null;
        /// <summary>
        /// Null means no Rx chain command has been recorded since the last full clear.
        /// IsEstablishingConnectionRequired compares its Chain with the requested chain to decide
        /// whether a reconnection is needed.
        /// </summary>
        public static QualcommCommands.SetRxChain LastSetRxChainExecuted = null;

        /// <summary>
        /// Builds all reusable command and log objects and fixes whether searcher event detection
        /// is used for this instance's lifetime.
        /// </summary>
        public QualcommCdmaNonsignaling(QualcommCdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            parameters = inputParameters;
            // The literal "QC" is written into the shared parameters, so later ARB file selection
            // elsewhere uses this suffix.
            parameters.ArbFileChipsetSuffix = "QC";

            secondChainTestCallCmd = new SecondChainTestCall();
            setSecondaryChainCmd = new SetSecondaryChain();
            acquireForwardPilotCmd = new AcquireCdmaForwardPilot();
            acquireSyncChannelCmd = new AcquireCdmaSyncChannel();
            assignForwardFchCmd = new AssignCdmaForwardFCH();
            assignReverseFchCmd = new AssignCdmaReverseFCH();
            enableFchLoopbackCmd = new EnableCdmaFchLoopback();
            cdmaHardHandoffCmd = new CdmaHardHandoff();
            deassignAllCdmaTrafficChannelsCmd = new DeassignAllCdmaTrafficChannels();
            loggingConfigCmd = new LoggingConfiguration();
            cdmaSearcherTngLog = new CdmaSearcherTngStatusLog();
            // The AGC log type follows the receiver path: Diversity gets the diversity AGC log and
            // every other path, or null parameters, gets the plain AGC log. ReadDutReportLogs
            // enables the matching log id by the same rule.
            if (parameters != null)
            {
                if(parameters.ReceiverPath == ReceiverPath.Diversity)
                    cdmaAgcFtmLog = new QualcommCommands.CdmaAgcDiversityFtmLog();
                else
                    cdmaAgcFtmLog = new CdmaAgcFtmLog();
            }
            else
                cdmaAgcFtmLog = new CdmaAgcFtmLog();

            serLog = new RateDeterminationAlgFrameInfoLog();
            ferLog = new ForwardCrcSummaryLog();
            setReverseLinkPowerCmd = new SetReverseLinkPower();
            resetCdmaFchStatsCmd = new ResetCdmaFchStats();
            getCdmaFchStatsCmd = new GetCdmaFchStats();
            getCdmaRxLevelCmd = new CdmaGetRxLevel();
            setRxChainCmd = new SetRxChain();
            srch1xRxChainSelectCmd = new SRCH1X_RX_CHAIN_SELECT();

            // Detection is on only if the command router flag is off and the parameters also ask
            // for it. For example, router off plus DoCdmaEventDetection false gives false. The
            // second line reads parameters without a null check.
            DoCdmaEventDetection = !QualcommCommand.UsinQPSTCommandRouter;
            DoCdmaEventDetection &= parameters.DoCdmaEventDetection;
        }

        /// <summary>
        /// clearLevel 0 (or any negative value) clears both records. Level 1 or higher clears only
        /// the handoff record and keeps the Rx chain record. EstablishConnection passes 1 so a
        /// reconnection still remembers the chain; TerminateConnection passes 0.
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
        /// Returns the parameters' EstablishConnection value after possibly raising it from No to
        /// Yes. It does not lower a Yes.
        /// </summary>
        public override YesNoParameter IsEstablishingConnectionRequired()
        {
            // The base method is called for its side effects only; its return value is discarded
            // and the answer comes from parameters.EstablishConnection.
            base.IsEstablishingConnectionRequired();

            if (parameters.EstablishConnection == YesNoParameter.No)
            {
                // Only the two modes where the DUT itself controls the chain can force a
                // reconnection. In the ControllableViaNonsignaling mode, ConfigureRxChain runs
                // after the connection instead.
                if (parameters.ReceiverPathControl == ReceiverPathControlType.ControllableByMsOnSameConnection ||
                    parameters.ReceiverPathControl == ReceiverPathControlType.ControllableByMsFromNewConnection)
                {
                    // With no chain recorded (null) nothing is forced. For example, a recorded
                    // chain of one value against a new RxChain of another value logs the change
                    // and forces a new connection.
                    if (LastSetRxChainExecuted != null &&
                        LastSetRxChainExecuted.Chain != parameters.RxChain)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, String.Format("Need to establish a new connection since DUT Rx chain has changed from the active Rx chain value of {0} to the new value of {1}.", LastSetRxChainExecuted.Chain,
                            parameters.RxChain), System.Diagnostics.TraceEventType.Information);

                        // The Yes is stored in the shared parameters object, so it stays in effect
                        // after this method returns.
                        parameters.EstablishConnection = YesNoParameter.Yes;
                    }
                }
            }
            return parameters.EstablishConnection;
        }

        /// <summary>
        /// First acquisition step: tunes the DUT to the parameters' band and channel, then blocks
        /// until the searcher reports pilot acquisition on them.
        /// </summary>
        public void AcquireForwardLinkPilot()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Acquiring forward link pilot...", System.Diagnostics.TraceEventType.Information);

            // Set up and execute the AcquireCdmaForwardPilot command
            acquireForwardPilotCmd.Channel = parameters.Channel;
            acquireForwardPilotCmd.Band = parameters.Band;
            acquireForwardPilotCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Throws a TestApplicationException if the state, band or channel is not reached
            // within 10 seconds. When event detection is off it only waits.
            PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.PILOT_ACQUISITION_STATE);

            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Acquired forward link pilot.", System.Diagnostics.TraceEventType.Stop);

        }

        /// <summary>
        /// Second step, run after AcquireForwardLinkPilot. The command carries no fields of its
        /// own, so the band and channel come from the earlier pilot acquisition on the DUT.
        /// </summary>
        public void AcquireSyncChannel()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Acquiring sync channel...", System.Diagnostics.TraceEventType.Information);

            // Set up and execute the AcquireCdmaSyncChannel command
            acquireSyncChannelCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Band and channel are checked again against the parameters, together with the sync
            // reception state.
            PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.RECEPTION_OF_SYNC_STATE);
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Acquired sync channel.", System.Diagnostics.TraceEventType.Stop);

        }

        /// <summary>
        /// Third step: assigns the forward FCH with the configured radio configuration and waits
        /// for the searcher to reach traffic state.
        /// </summary>
        public void AssignForwardFCH()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Assigning forward FCH...", System.Diagnostics.TraceEventType.Information);

            assignForwardFchCmd.RadioConfig = parameters.RadioConfiguration;
            // BypassLC follows the signal generator's long code setting: 0x1 when the generator
            // reports bypassing the long code, otherwise 0x0. This keeps the DUT's forward-channel
            // decoding consistent with what the generator transmits.
            if (RfSignalGenerator.IRfSignalGeneratorBypassCdmaLongCode() == true)
            {
                assignForwardFchCmd.BypassLC = 0x1;
            }
            else
            {
                assignForwardFchCmd.BypassLC = 0x0;
            }

            // Set up and execute the AssignCdmaForwardFCH command
            
            assignForwardFchCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Traffic state on the expected band and channel confirms the forward channel
            // assignment took effect.
            PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.TRAFFIC_STATE);
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Assigned forward FCH.", System.Diagnostics.TraceEventType.Stop);

        }

        /// <summary>
        /// Assigns the reverse FCH. ModulateReverseLink calls it; it is not called directly from
        /// EstablishConnection.
        /// </summary>
        public void AssignReverseFCH()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Assigning reverse FCH...", System.Diagnostics.TraceEventType.Information);

            // Set up and execute the AssignCdmaReverseFCH command
            assignReverseFchCmd.RadioConfig = parameters.RadioConfiguration;
            // Reverse power control is a plain On/Off mapping from the parameters. DoHardHandoff
            // applies the same mapping so a handoff keeps the same setting.
            if (parameters.ReversePowerControlState == BriveDor.OnOffState.On)
            {
                assignReverseFchCmd.ReversePowerControl = AssignCdmaReverseFCH.ReversePowerControlState.Enabled;
            }
            else
            {
                assignReverseFchCmd.ReversePowerControl = AssignCdmaReverseFCH.ReversePowerControlState.Disabled;
            }
            // The reverse rate is always full rate of rate set 1, whatever the radio
            // configuration.
            assignReverseFchCmd.Rate = QualcommCommands.FTM_CDMA2000_NS_REV_FCH_Rates_Enum.RATE_SET_1_FULL;
            assignReverseFchCmd.Execute(devicePortNumber, deviceInterfaceType);

            PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.TRAFFIC_STATE);
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Assigned reverse FCH.", System.Diagnostics.TraceEventType.Stop);

        }

        /// <summary>
        /// Fourth and last step of EstablishConnection. It assigns the reverse FCH, which polls for
        /// traffic state itself, and only then enables FCH loopback.
        /// </summary>
        public void ModulateReverseLink()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Modulating reverse link...", System.Diagnostics.TraceEventType.Information);

            // Set up and execute the AssignCdmaReverseFCH and EnableCdmaFchLoopback commands
            AssignReverseFCH();
            // Loopback is enabled only after the reverse channel exists. The second traffic-state
            // poll that follows confirms the DUT is still in traffic on the expected band and
            // channel.
            enableFchLoopbackCmd.Execute(devicePortNumber, deviceInterfaceType);

            PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.TRAFFIC_STATE);

            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Reverse link completed.  You should be able to make reverse (uplink) measurements.", System.Diagnostics.TraceEventType.Stop);

        }

        /// <summary>
        /// Sets up the full non-signaling link. It deassigns traffic channels, configures the chain
        /// where the mode allows it beforehand, then runs the four acquisition steps in order, and
        /// finally registers this instance as the active connection.
        /// </summary>
        public override void EstablishConnection()
        {
            // Level 1 clears only the handoff record, so the first DoHardHandoff after connecting
            // always executes. The Rx chain record survives.
            ClearStateTracking(1);
            // Deassigning all traffic channels first starts the acquisition sequence from no
            // active traffic channel, even if a previous connection was left up.
            deassignAllCdmaTrafficChannelsCmd.Execute(devicePortNumber, deviceInterfaceType);


            // DUT-controlled chain modes are configured before acquisition. The
            // ControllableViaNonsignaling mode is configured only after the link is up (see
            // below).
            if (parameters.ReceiverPathControl != ReceiverPathControlType.ControllableViaNonsignaling)
                ConfigureRxChain();


            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Establishing non-signaling connection...",
                System.Diagnostics.TraceEventType.Information);

            // The searcher status log must be running while the four steps poll it. The matching
            // disable follows the last step.
            if (DoCdmaEventDetection)
                QualcommTest.EnableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_CDMA_SEARCHER_TNG_STATUS_LOG, true);

            // The order matters: each step polls for the searcher state that the next step builds
            // on. A step that times out throws, so the steps after it never run and the searcher
            // log stays enabled.
            AcquireForwardLinkPilot();
            AcquireSyncChannel();
            AssignForwardFCH();
            ModulateReverseLink();

            if (DoCdmaEventDetection)
                QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_CDMA_SEARCHER_TNG_STATUS_LOG, true);


            // The ControllableViaNonsignaling mode selects the search chain on the established
            // traffic link, so it is done only after the connection steps succeed.
            if (parameters.ReceiverPathControl == ReceiverPathControlType.ControllableViaNonsignaling)
                ConfigureRxChain();


            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Non-signaling connection completed.", System.Diagnostics.TraceEventType.Information);
            // Set only on success; TerminateConnection sets it back to null.
            Nonsignaling.ActiveConnection = this;

        }

        /// <summary>
        /// Sends the command that matches the chain control mode: SetRxChain, SecondChainTestCall
        /// or SRCH1X_RX_CHAIN_SELECT. Whichever is sent, it then records the requested chain in
        /// LastSetRxChainExecuted.
        /// </summary>
        private void ConfigureRxChain()
        {
            setRxChainCmd.Technology = QualcommCommands.CommonModemApiCommand.TechnologySystemMode.Cdma2000;
            setRxChainCmd.Chain = parameters.RxChain;

            // Nothing is sent when no chain is recorded and the modem is allowed to decide. For
            // example, a first connection with AllowModemDecide sends no command and leaves the
            // record null, while a later request for a specific chain does send one.
            if (LastSetRxChainExecuted != null ||
                parameters.RxChain != QualcommCommands.SetRxChain.ChainType.AllowModemDecide)
            {
                // Same-connection mode switches the chain directly with SetRxChain, whose Chain
                // was set from parameters just above.
                if (parameters.ReceiverPathControl == ReceiverPathControlType.ControllableByMsOnSameConnection)
                {
                    Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, string.Format("Configuring Rx chain to {0}...", setRxChainCmd.Chain), System.Diagnostics.TraceEventType.Information);
                    setRxChainCmd.Execute(devicePortNumber, deviceInterfaceType);
                }
                else if (parameters.ReceiverPathControl == ReceiverPathControlType.ControllableByMsFromNewConnection)
                {
                    // New-connection mode maps the receiver path to a dual-Rx mode.
                    // MainWithNoDiversity gives main only; Both and SimultaneousVoice give both;
                    // Diversity gives diversity only. Any other path leaves RxChainMode as it was
                    // from an earlier call.
                    if (parameters.ReceiverPath == ReceiverPath.MainWithNoDiversity)
                        secondChainTestCallCmd.RxChainMode = QualcommCommands.SecondChainTestCall.RxChainModeType.DualRxMainRxEnabled;
                    else if ((parameters.ReceiverPath == ReceiverPath.Both) || (parameters.ReceiverPath == ReceiverPath.Both) || (parameters.ReceiverPath == ReceiverPath.SimultaneousVoice))
                        secondChainTestCallCmd.RxChainMode = QualcommCommands.SecondChainTestCall.RxChainModeType.DualRxBothEnabled;
                    else if (parameters.ReceiverPath == ReceiverPath.Diversity)
                        secondChainTestCallCmd.RxChainMode = QualcommCommands.SecondChainTestCall.RxChainModeType.DualRxDiversityEnabled;

                    if (LastSetRxChainExecuted != null ||
                        parameters.RxChain != QualcommCommands.SetRxChain.ChainType.AllowModemDecide)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, string.Format("Configuring Rx chain to {0}...", secondChainTestCallCmd.RxChainMode), System.Diagnostics.TraceEventType.Information);
                        secondChainTestCallCmd.Execute(devicePortNumber, deviceInterfaceType);
                    }
                }
                else if (parameters.ReceiverPathControl == ReceiverPathControlType.ControllableViaNonsignaling)
                {
                    // Nonsignaling mode maps MainWithNoDiversity to chain 0, Diversity to chain 1
                    // and every other path to Default.
                    if (parameters.ReceiverPath == ReceiverPath.MainWithNoDiversity)
                        srch1xRxChainSelectCmd.RxChain = SRCH1X_RX_CHAIN_SELECT.RxChainType.RxChain0;
                    else if (parameters.ReceiverPath == ReceiverPath.Diversity)
                        srch1xRxChainSelectCmd.RxChain = SRCH1X_RX_CHAIN_SELECT.RxChainType.RxChain1;
                    else
                        srch1xRxChainSelectCmd.RxChain = SRCH1X_RX_CHAIN_SELECT.RxChainType.Default;

                    Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, string.Format("Configuring Rx chain to {0}...", srch1xRxChainSelectCmd.RxChain), System.Diagnostics.TraceEventType.Information);
                    srch1xRxChainSelectCmd.Execute(devicePortNumber, deviceInterfaceType);
                }

                // The record is always built from setRxChainCmd, whose Chain equals
                // parameters.RxChain, even when a different command was sent.
                // IsEstablishingConnectionRequired compares against that Chain. A clone is stored
                // so the record is a separate object from the reused command.
                LastSetRxChainExecuted = (SetRxChain)setRxChainCmd.Clone();
            }
        }

        /// <summary>
        /// Performs the handoff only at downlink power index 0, so later power indices of the same
        /// setup reuse the existing channel. Every call ends with the configured additional wait.
        /// </summary>
        public override void DoHardHandoff()
        {
            if (parameters.DownlinkPowerIndex == 0)
            {
                Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Performing hard handoff to band " +
                    parameters.Band.ToString() + " and channel " + parameters.Channel + "...", System.Diagnostics.TraceEventType.Information);
                
                // If the test set cannot hand off in non-signaling mode on this band, the link is
                // torn down and re-established on the new band and channel instead.
                if (testSet.IsNonsignalingHandoffSupported())
                {
                    // Set up and execute the CdmaHardHandoff command
                    cdmaHardHandoffCmd.Band = parameters.Band;
                    cdmaHardHandoffCmd.Channel = parameters.Channel;
                    if (parameters.ReversePowerControlState == BriveDor.OnOffState.On)
                    {
                        cdmaHardHandoffCmd.ReversePowerControl = CdmaHardHandoff.ReversePowerControlState.Enabled;
                    }
                    else
                    {
                        cdmaHardHandoffCmd.ReversePowerControl = CdmaHardHandoff.ReversePowerControlState.Disabled;
                    }

                    // A handoff identical to the last executed one is skipped. LastHandoffExecuted
                    // is null after any clear, and a compare against null is expected to be
                    // non-zero so the handoff runs; that depends on CdmaHardHandoff.CompareTo.
                    if (cdmaHardHandoffCmd.CompareTo(LastHandoffExecuted) != 0)
                    {
                        cdmaHardHandoffCmd.Execute(devicePortNumber, deviceInterfaceType);

                        // The searcher log is enabled only around this one poll, which waits for
                        // traffic state on the new band and channel. Without event detection, a
                        // fixed wait stands in for the poll.
                        if (DoCdmaEventDetection)
                        {
                            QualcommTest.EnableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_CDMA_SEARCHER_TNG_STATUS_LOG, true);
                            PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.TRAFFIC_STATE);
                            QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_CDMA_SEARCHER_TNG_STATUS_LOG, true);
                        }
                        else
                            WaitMonitor.Wait(100, "Wait for CDMA handoff event because event detection is disabled.");

                        // Recorded only after a successful execute and poll; a poll timeout throws
                        // before this line, so a failed handoff is not treated as done.
                        LastHandoffExecuted = (CdmaHardHandoff)cdmaHardHandoffCmd.Clone();
                    }
                    else
                    {
                        Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Skipped execution of handoff since last handoff's configuration executed matches this handoff's configuration to perform.", System.Diagnostics.TraceEventType.Information);
                    }
                }
                else
                {
                    Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, string.Format("Need to terminate and then re-establish connection because test set does not support non-signaling handoff for band {0}.", parameters.Band), System.Diagnostics.TraceEventType.Information);

                    // TerminateConnection clears both static records (level 0).
                    // EstablishConnection then rebuilds the link using the current band and
                    // channel from the parameters.
                    TerminateConnection();
                    EstablishConnection();
                }

                // In nonsignaling chain mode the search chain is reselected after every handoff
                // path, including the skipped one and the reconnect path.
                if (parameters.ReceiverPathControl == ReceiverPathControlType.ControllableViaNonsignaling)
                    ConfigureRxChain();

                Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Hard handoff to band " +
                    parameters.Band.ToString() + " and channel " + parameters.Channel + " completed."
                    , System.Diagnostics.TraceEventType.Stop);
            }

            // Applies on every call, including non-zero power indices where no handoff was
            // attempted. The wait is given as AdditionalWaitTimeSec from the parameters.
            WaitMonitor.Wait(parameters.AdditionalWaitTimeSec,
                "Additional wait time for " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Sets the DUT's reverse link power: closed loop with a computed level when override is
        /// on, otherwise open loop at the expected uplink power.
        /// </summary>
        public override void ConfigureUplink()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Configuring uplink power...", System.Diagnostics.TraceEventType.Information);

            // Set up and execute the SetReverseLinkPower command
            if (parameters.UplinkPowerControlOverride == YesNoParameter.Yes)
            {
                // With power control on, an all-up pattern targets 10 dB above the expected power
                // and all-down 10 dB below. For example, expected -20 gives -10 for AllUp1s and
                // -30 for AllDown0s. With power control off, the level is the band's open-loop
                // turnaround constant minus the downlink measurement power; for a downlink power
                // of -60 that is the constant plus 60.
                double reverseLinkPowerSetValue = 0;

                //Check if reverse power control is on or off
                if (parameters.ReversePowerControlState == OnOffState.On)
                {
                    if (parameters.UplinkPowerControl == PowerControlBitsPattern.AllUp1s)
                    {
                        reverseLinkPowerSetValue = parameters.ExpectedUplinkPower + 10;
                    }
                    else if (parameters.UplinkPowerControl == PowerControlBitsPattern.AllDown0s)
                    {
                        reverseLinkPowerSetValue = parameters.ExpectedUplinkPower - 10;
                    }
                    else
                    {
                        reverseLinkPowerSetValue = parameters.ExpectedUplinkPower;
                    }
                }
                else
                {
                    reverseLinkPowerSetValue = Conversion.GetCdmaOpenLoopTurnAroundConstant(parameters.Band) - parameters.DownlinkPowerForMeasurements;
                }

                Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, string.Format("Configured to override power control so setting DUT reverse link power level to {0}dBm.", reverseLinkPowerSetValue), System.Diagnostics.TraceEventType.Information);
                setReverseLinkPowerCmd.PowerLevel = reverseLinkPowerSetValue;
                // In override mode the computed level is always sent as CLOSED_LOOP, whichever way
                // the level was derived.
                setReverseLinkPowerCmd.PowerType = QualcommCommands.FTM_CDMA2000_NS_Set_Rev_Power_Type_Enum.CLOSED_LOOP;
                setReverseLinkPowerCmd.Execute(devicePortNumber, deviceInterfaceType);

                //Wait to ensure ramp up/down is complete. It takes up to 3-5 frames to transmit at required power level.
                if (parameters.UplinkPowerControl == PowerControlBitsPattern.AllUp1s || parameters.UplinkPowerControl == PowerControlBitsPattern.AllDown0s)
                {
                    // The extra wait is added only for the all-up and all-down patterns, whose
                    // targets are 10 dB away from the expected level.
                    WaitMonitor.Wait(150, "Wait for reverse link power command to be complete");
                }

            }
            else
            {
                // Without override the DUT is left in open loop at the expected uplink power, and
                // no ramp wait is added.
                setReverseLinkPowerCmd.PowerLevel = parameters.ExpectedUplinkPower;
                setReverseLinkPowerCmd.PowerType = QualcommCommands.FTM_CDMA2000_NS_Set_Rev_Power_Type_Enum.OPEN_LOOP;
                setReverseLinkPowerCmd.Execute(devicePortNumber, deviceInterfaceType);
            }

            WaitMonitor.Wait(parameters.AdditionalWaitTimeSec,
                "Additional wait time for " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Clears both static records, drops the active connection and deassigns every traffic
        /// channel on the DUT.
        /// </summary>
        public override void TerminateConnection()
        {
            Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Connect, "Terminating connection...", System.Diagnostics.TraceEventType.Information);

            // Set-up and execute the DeassignAllCdmaTrafficChannels command.
            ClearStateTracking(0);

            // Cleared before the deassign command, so it is already null even if that command
            // throws.
            Nonsignaling.ActiveConnection = null;

            deassignAllCdmaTrafficChannelsCmd.Execute(devicePortNumber, deviceInterfaceType);
        }

        /// <summary>
        /// Only turns AWGN off, and only when the parameters had it on; the connection stays up
        /// after a pass.
        /// </summary>
        public override void CleanUpAfterPass()
        {
            // Clean-up and restore test conditions in the event of a passing condition.
            if (parameters.AwgnState == OnOffState.On)
            {
                RfSignalGenerator.IRfSignalGeneratorSetAwgnOutputOff();
            }
        }

        /// <summary>
        /// Resets the handoff record so the next handoff always runs, switches off AWGN and
        /// disables the searcher status and AGC logs. Every exception raised inside is caught here
        /// and not passed to the caller.
        /// </summary>
        public override void CleanUpAfterFail()
        {
            // Clean-up and restore test conditions in the event of a failing measurement.
            try
            {
                LastHandoffExecuted = null;


                if (parameters.AwgnState == OnOffState.On)
                {
                    RfSignalGenerator.IRfSignalGeneratorSetAwgnOutputOff();
                }

                QualcommTest.DisableDiagnosticLogging(this.loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_CDMA_SEARCHER_TNG_STATUS_LOG, false);

                // The AGC log id follows the receiver path. MainWithNoDiversity, Both and
                // SimultaneousVoice disable the plain AGC log; Diversity disables the diversity
                // log. Any other path disables neither.
                if (parameters.ReceiverPath == ReceiverPath.Both || parameters.ReceiverPath == ReceiverPath.SimultaneousVoice || parameters.ReceiverPath == ReceiverPath.MainWithNoDiversity)
                {
                    QualcommTest.DisableFtmLogging(log_FTM2_id_enum.LOG_FTM_AGC_LOG, this.loggingConfigCmd);
                }
                else if (parameters.ReceiverPath == ReceiverPath.Diversity)
                {
                    QualcommTest.DisableFtmLogging(log_FTM2_id_enum.LOG_FTM_AGC_DIVERSITY_LOG, this.loggingConfigCmd);
                }
            }
            catch (Exception ex)
            {
                // The message is only copied into a local, so a cleanup failure leaves no trace
                // beyond this point.
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Blocks until the searcher log shows the expected state on the parameters' band and
        /// channel, or 10 seconds pass. On timeout it throws, choosing the error from the last
        /// reading checked in the order state, then band, then channel. Every path that does not
        /// throw returns NoError.
        /// </summary>
        private TestAppErrorCode PollCdmaSearcherState(QualcommCommands.FTM_CDMA2000_SearcherStates_Enum expectedSearcherState)
        {
            TestAppErrorCode pollStatus = TestAppErrorCode.NoError;
            bool correctState = false;
            bool correctBand = false;
            bool correctChannel = false;
            bool receivedExpectedResponse = false;
            int observedChannel = -1;
            RfBand observedBand = RfBand.NONE;
            Stopwatch stopwatch = new Stopwatch();

            // With detection off, nothing is read: a fixed 100 wait stands in and success is
            // reported.
            if (DoCdmaEventDetection == false)
            {
                WaitMonitor.Wait(100, "Wait for CDMA " + expectedSearcherState + " event because event detection is disabled.");
                return TestAppErrorCode.NoError;
            }

            Testapplication.Logger.LogMessage(logEquipName, "Searcher", String.Format("Polling CDMA searcher for expected state = {0}, band = {1}, channel = {2}, path = {3} ",
                expectedSearcherState, parameters.Band, parameters.Channel, parameters.ReceiverPath),
                System.Diagnostics.TraceEventType.Information);

            stopwatch.Start();
            // Each pass performs one asynchronous log read and re-evaluates all three conditions
            // from that read only, so an earlier matching reading does not count. The timeout is
            // tested only between reads, so a slow read can extend the total time past 10 seconds.
            while (receivedExpectedResponse == false && stopwatch.ElapsedMilliseconds < 10000)
            {
                cdmaSearcherTngLog.ExecuteAsynchronousRead();

                if (cdmaSearcherTngLog.SearcherState == expectedSearcherState)
                    correctState = true;
                else
                    correctState = false;

                // The diversity path is checked on the Rx1 band and channel; every other path uses
                // Rx0.
                if (parameters.ReceiverPath == ReceiverPath.Diversity)
                {
                    observedBand = cdmaSearcherTngLog.Rx1Band;
                    observedChannel = cdmaSearcherTngLog.Rx1Channel;
                }
                else
                {
                    observedBand = cdmaSearcherTngLog.Rx0Band;
                    observedChannel = cdmaSearcherTngLog.Rx0Channel;
                }
                
                if (observedBand == parameters.Band)
                    correctBand = true;
                else
                    correctBand = false;

                if (observedChannel == parameters.Channel)
                    correctChannel = true;
                else
                    correctChannel = false;

                // All three conditions must hold on the same reading. For example, the right state
                // on the wrong channel keeps the loop going.
                if (correctState && correctBand && correctChannel)
                    receivedExpectedResponse = true;
                else
                    receivedExpectedResponse = false;

                Testapplication.Logger.LogMessage(logEquipName, "Searcher",
                    "CDMA Searcher Log: " + cdmaSearcherTngLog.ToString(), 
                    System.Diagnostics.TraceEventType.Information);
            }

            // Reached with receivedExpectedResponse false, so at least one condition failed. The
            // first failed condition in state, band, channel order decides the exception, which is
            // always thrown.
            if (!receivedExpectedResponse)
            {
                // The error code names the expected state. A state other than the three connection
                // states is reported as TestFailed.
                if (correctState == false)
                {
                    if (expectedSearcherState == QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.PILOT_ACQUISITION_STATE)
                        pollStatus = TestAppErrorCode.CdmaSearcherNotInPilotAcquistionState;
                    else if (expectedSearcherState == QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.RECEPTION_OF_SYNC_STATE)
                        pollStatus = TestAppErrorCode.CdmaSearcherNotInReceptionOfSyncState;
                    else if (expectedSearcherState == QualcommCommands.FTM_CDMA2000_SearcherStates_Enum.TRAFFIC_STATE)
                        pollStatus = TestAppErrorCode.CdmaSearcherNotInTrafficState;
                    else
                        pollStatus = TestAppErrorCode.TestFailed;

                    throw new TestApplicationException(pollStatus, "Timed out attempting to wait for CDMA searcher to " +
                        "reach expected state of '" + expectedSearcherState + "'.  Searcher state = '" + cdmaSearcherTngLog.SearcherState + "'.", System.Diagnostics.TraceEventType.Error);
                }
                else if (correctBand == false)
                {
                    pollStatus = TestAppErrorCode.CdmaSearcherNotOnCorrectBand;

                    throw new TestApplicationException(pollStatus, "Timed out attempting to wait for CDMA searcher to " +
                        "reach correct CDMA band of " + parameters.Band + ".  Searcher band = " + observedBand, System.Diagnostics.TraceEventType.Error);
                }
                else if (correctChannel == false)
                {
                    pollStatus = TestAppErrorCode.CdmaSearcherNotOnCorrectChannel;

                    throw new TestApplicationException(pollStatus, "Timed out attempting to wait for CDMA searcher to " +
                        "reach correct CDMA channel of " + parameters.Channel + ".  Searcher channel = " + observedChannel, System.Diagnostics.TraceEventType.Error);
                }
            }

            // Always NoError here, because every failing branch above throws. The connection
            // methods ignore this value.
            return pollStatus;
        }

        /// <summary>
        /// Runs RSSI first and SER/FER only if RSSI did not fail. Any failure is kept in
        /// DownlinkRxQualityMeasurementFailure instead of being thrown.
        /// </summary>
        public override void MeasureDownlinkRxQuality()
        {
            // A 2 ms sleep precedes every measurement.
            Thread.Sleep(2);
            // Reset at the start so a failure from an earlier run is not reported again.
            this.DownlinkRxQualityMeasurementFailure = null;

            if (parameters.MeasureRssi == YesNoParameter.Yes)
            {
                DownlinkRxQualityMeasurementFailure = MeasureRssi();
            }

            // Also true when RSSI was not requested, so SER/FER can run on its own.
            if (DownlinkRxQualityMeasurementFailure == null)
            {
                if ((parameters.MeasureSer == YesNoParameter.Yes) || (parameters.MeasureFer == YesNoParameter.Yes))
                {
                    // 100 means 100 percent error. MeasureSerFer also sets its outputs to 100
                    // first, so a failed run reports 100 unless it had already finished that
                    // measurement.
                    double serFinalReading = 100;
                    double ferFinalReading = 100;
                    DownlinkRxQualityMeasurementFailure =
                        MeasureSerFer(parameters.SerFramesToMeasure, parameters.FerFramesToMeasure,
                        parameters.Ser95PctConfidenceState, parameters.Fer95PctConfidenceState,
                        out serFinalReading, out ferFinalReading);

                    // Copied back even when MeasureSerFer returned an exception, so the properties
                    // may hold 100 or a reading taken before the failure.
                    SerFinalReading = serFinalReading;
                    FerFinalReading = ferFinalReading;
                }
            }
        }

        /// <summary>
        /// Returns null on success, or the exception caught while measuring; it does not throw.
        /// </summary>
        public override System.Exception MeasureRssi()
        {
            System.Exception exc = null;

            try
            {
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring RSSI...", System.Diagnostics.TraceEventType.Information);

                // The measure process is rebuilt with spec limits only for the in-spec criteria
                // and only when RssiSpec has more than one entry. Otherwise the existing
                // RssiMeasureProcess is used unchanged.
                if (parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec ||
                    parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec)
                {
                    // The limits come from the entry at LimitIndex, which must be within RssiSpec.
                    if (parameters.RssiSpec.Length > 1)
                    {
                        MeasureProcessing.MeasureProcessParameters measureParameters =
                            parameters.RssiMeasureProcess;
                        measureParameters.LimitMeasCode = parameters.RssiSpec[parameters.LimitIndex].MeasCode;
                        measureParameters.HighLimit = parameters.RssiSpec[parameters.LimitIndex].HighLimit;
                        measureParameters.LowLimit = parameters.RssiSpec[parameters.LimitIndex].LowLimit;
                        RssiMeasureProcess = new MeasureProcessing.MeasureProcess(measureParameters);
                    }
                }

                // Set up and execute the CdmaGetRxLevel command
                if (parameters.ReceiverPath == ReceiverPath.Diversity)
                    getCdmaRxLevelCmd.RxChain = CdmaGetRxLevel.RxChainType.RxChain1;
                else
                    getCdmaRxLevelCmd.RxChain = CdmaGetRxLevel.RxChainType.RxChain0;

                // Clearing first keeps readings from an earlier measurement out of this one. The
                // loop then feeds one Rx level per command until the process reports it is done.
                RssiMeasureProcess.ClearMeasurement();
                do
                {
                    getCdmaRxLevelCmd.Execute(devicePortNumber, deviceInterfaceType);
                    RssiMeasureProcess.ProcessNextReading(getCdmaRxLevelCmd.RxLevel);
                }
                while (RssiMeasureProcess.MeasurementDone == false);

                // A finished but unstable series is turned into an exception. The catch below
                // turns it into the return value.
                if (RssiMeasureProcess.ReadingsUnstable)
                {
                    throw new TestApplicationException(TestAppErrorCode.UnstableRSSIMeasurementObtained,
                        "RSSI measurement is unstable", System.Diagnostics.TraceEventType.Error);
                }
            }
            catch (System.Exception ex)
            {
                exc = ex;
            }

            return exc;
        }

        /// <summary>
        /// Polls the cumulative FCH statistics until each requested measurement finishes, either
        /// because the 95 percent confidence limit is met or because enough frames have been
        /// counted. It returns the first exception instead of throwing, and reports each final
        /// reading through an out parameter.
        /// </summary>
        public System.Exception MeasureSerFer(int serFramesToMeasure,
            int ferFramesToMeasure, OnOffState ser95PctConfidenceState,
            OnOffState fer95PctConfidenceState, out double serFinalReading, out double ferFinalReading)
        {
            System.Exception exc = null;
            double serReading = 100.0;
            serFinalReading = 100.0;
            double ferReading = 100;
            ferFinalReading = 100.0;
            // A measurement that was not requested starts as done, so the loop waits only for the
            // requested ones. If neither is requested, the loop never runs and both outputs stay
            // at 100.
            bool serMeasDone = true;
            bool ferMeasDone = true;
            double ser95PctConfidenceLowValue = Double.NaN;
            double ser95PctConfidenceHighValue = Double.NaN;
            bool serConfidenceMet = false;
            double fer95PctConfidenceLowValue = Double.NaN;
            double fer95PctConfidenceHighValue = Double.NaN;
            bool ferConfidenceMet = false;
            Stopwatch stopwatch = new Stopwatch();
            // Only used to decide whether early failing SER frames count as setup settling (see
            // below).
            int maxSerSetupSettlingTimeMsec = 1000;

            try
            {
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring SER/FER...", System.Diagnostics.TraceEventType.Information);

                // Tab-separated header; each loop pass writes one row with the same columns in the
                // same order.
                Testapplication.Logger.LogMessage(logEquipName, "SER/FER",
                                                "SER" + "\t" + "FER" + "\t" +
                                                "TotalSymbolErrors" + "\t" + "TotalSymbols" + "\t" +
                                                "TotalFrameErrors" + "\t" + "TotalFrames" + "\t" +
                                                "95%ConfidenceSerLowValue" + "\t" + "95%ConfidenceSerHighValue" + "\t" + "Ser95%ConfidenceMet" + "\t" +
                                                "95%ConfidenceFerLowValue" + "\t" + "95%ConfidenceFerHighValue" + "\t" + "Fer95%ConfidenceMet",
                                                System.Diagnostics.TraceEventType.Information);

                if (parameters.MeasureSer == YesNoParameter.Yes)
                    serMeasDone = false;

                if (parameters.MeasureFer == YesNoParameter.Yes)
                    ferMeasDone = false;

                // The counters are reset before timing starts, so totals cover only this
                // measurement.
                resetCdmaFchStatsCmd.Execute(devicePortNumber, deviceInterfaceType);
                stopwatch.Start();
                while ((serMeasDone == false) || (ferMeasDone == false))
                {
                    // Checked once per pass, so an abort takes effect before the next statistics
                    // read.
                    if (DownlinkRxQualityMeasurementAbort == true)
                    {
                        throw new TestApplicationException(TestAppErrorCode.DownlinkRxQualityThreadWasAborted,
                            "", System.Diagnostics.TraceEventType.Critical);
                    }

                    getCdmaFchStatsCmd.Execute(devicePortNumber, deviceInterfaceType); //Not valid for 32 bit FER modems. Use Rate Determ Log instead. 

                    // The totals are cumulative since the last reset, so each reading covers all
                    // frames so far. For example, 30 symbol errors in 3000 symbols gives 1.00
                    // percent.
                    serReading = ((double)(getCdmaFchStatsCmd.TotalSymbolErrors)
                        / (double)(getCdmaFchStatsCmd.TotalSymbols)) * 100;

                    ferReading = ((double)(getCdmaFchStatsCmd.TotalFrameErrors)
                        / (double)(getCdmaFchStatsCmd.TotalFrames)) * 100;

                    if (serMeasDone == false)
                    {
                        if (ser95PctConfidenceState == OnOffState.On)
                        {
                            try
                            {
                                // The 95 percent interval is computed from the cumulative counts
                                // cast to int and scaled from a fraction to percent. For example,
                                // a high value of 0.012 becomes 1.2 percent. An
                                // InvalidOperationException from the calculation is logged and
                                // leaves confidence unmet for this pass.
                                Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out ser95PctConfidenceLowValue,
                                    out ser95PctConfidenceHighValue,
                                    (int)(getCdmaFchStatsCmd.TotalSymbolErrors),
                                    (int)(getCdmaFchStatsCmd.TotalSymbols),
                                    0.95);

                                ser95PctConfidenceLowValue *= 100;
                                ser95PctConfidenceHighValue *= 100;

                                // SER confidence is met once the upper bound is at or below
                                // Ser3gpp2HighLimit. Once met, the flag stays true for the rest of
                                // the run.
                                if (ser95PctConfidenceHighValue <= parameters.Ser3gpp2HighLimit)
                                {
                                    serConfidenceMet = true;
                                }
                            }
                            catch (InvalidOperationException invOperationExc)
                            {
                                Testapplication.Logger.LogMessage(logEquipName, "SER",
                                    String.Format("ConfidenceInterval error: {0}", invOperationExc.Message),
                                    System.Diagnostics.TraceEventType.Error);

                                serConfidenceMet = false;
                            }
                        }

                        // The SER frame target is compared with the FCH frame total, not with a
                        // symbol count.
                        if (serConfidenceMet || (getCdmaFchStatsCmd.TotalFrames >= serFramesToMeasure))
                        {
                            serFinalReading = serReading;
                            serMeasDone = true;
                        }

                        if (!serMeasDone)
                        {
                            // Within the first 1000 ms of the stopwatch, a SER above the spec high
                            // limit for this downlink power index is treated as setup settling and
                            // the counters are reset. The stopwatch itself keeps running, so after
                            // 1000 ms failing frames are kept.
                            if (serReading > parameters.SerSpec[parameters.DownlinkPowerIndex].HighLimit &&
                                (stopwatch.ElapsedMilliseconds <= maxSerSetupSettlingTimeMsec))
                            {
                                Testapplication.Logger.LogMessage(logEquipName, "SER/FER",
                                    String.Format("SER is initially failing and current time of {0}msec is less than max settling time of {1}msec so " +
                                    "these frames are considered setup settling frames; so resetting total symbols and errors counts to throw these frames out.",
                                    stopwatch.ElapsedMilliseconds, maxSerSetupSettlingTimeMsec), System.Diagnostics.TraceEventType.Information);

                                // The same reset command as before the loop, so the FER totals
                                // read on later passes also restart from this point.
                                resetCdmaFchStatsCmd.Execute(devicePortNumber, deviceInterfaceType);
                            }
                        }
                    }

                    if (ferMeasDone == false)
                    {
                        if (fer95PctConfidenceState == OnOffState.On)
                        {
                            try
                            {
                                Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out fer95PctConfidenceLowValue,
                                    out fer95PctConfidenceHighValue,
                                    (int)(getCdmaFchStatsCmd.TotalFrameErrors),
                                    (int)(getCdmaFchStatsCmd.TotalFrames),
                                    0.95);

                                fer95PctConfidenceLowValue *= 100;
                                fer95PctConfidenceHighValue *= 100;

                                if (fer95PctConfidenceHighValue <= parameters.Fer3gpp2HighLimit)
                                {
                                    ferConfidenceMet = true;
                                }
                            }
                            catch (InvalidOperationException invOperationExc)
                            {
                                Testapplication.Logger.LogMessage(logEquipName, "FER",
                                    String.Format("ConfidenceInterval error: {0}", invOperationExc.Message),
                                    System.Diagnostics.TraceEventType.Error);

                                ferConfidenceMet = false;
                            }
                        }

                        // FER finishes when its confidence bound is at or below Fer3gpp2HighLimit,
                        // or when the frame total reaches ferFramesToMeasure.
                        if (ferConfidenceMet || (getCdmaFchStatsCmd.TotalFrames >= ferFramesToMeasure))
                        {
                            ferFinalReading = ferReading;
                            ferMeasDone = true;
                        }
                    }
                    // Confidence columns stay NaN when confidence checking is off for that
                    // measurement.
                    string statusDisplayLine = String.Format("{0:0.00}%" + "\t" + "{1:0.00}%" + "\t" +
                                getCdmaFchStatsCmd.TotalSymbolErrors + "\t" + getCdmaFchStatsCmd.TotalSymbols + "\t" +
                                getCdmaFchStatsCmd.TotalFrameErrors + "\t" + getCdmaFchStatsCmd.TotalFrames + "\t" +
                                "{2:0.00}%" + "\t" + "{3:0.00}%" + "\t" + serConfidenceMet + "\t" +
                                "{4:0.00}%" + "\t" + "{5:0.00}%" + "\t" + ferConfidenceMet,
                                serReading, ferReading, ser95PctConfidenceLowValue, ser95PctConfidenceHighValue,
                                fer95PctConfidenceLowValue, fer95PctConfidenceHighValue);

                    Testapplication.Logger.LogMessage(logEquipName, "SER/FER",
                                        statusDisplayLine, System.Diagnostics.TraceEventType.Information);
                }
            }
            catch (System.Exception ex)
            {
                exc = ex;
            }

            return exc;
        }

        /// <summary>
        /// Measures SER and FER from diagnostic log packets instead of the FCH statistics command.
        /// It writes SerFinalReading and FerFinalReading directly and returns the caught exception
        /// instead of throwing.
        /// </summary>
        [Obsolete]
        public System.Exception MeasureSerFerAsync()
        {
            System.Exception exc = null;
            uint totalSymbolErrors = 0;
            uint totalSymbols = 0;
            int totalSerFrames = 0;
            double serReading = 100.0;
            double ferReading = 100.0;
            bool serMeasDone = true;
            bool ferMeasDone = true;
            int packetNumber = 0;
            double ser95PctConfidenceLowValue = Double.MinValue;
            double ser95PctConfidenceHighValue = Double.MinValue;
            bool serConfidenceMet = false;
            double fer95PctConfidenceLowValue = Double.MinValue;
            double fer95PctConfidenceHighValue = Double.MinValue;
            bool ferConfidenceMet = false;
            // The settling limit here is a frame count instead of a time. With 4 frames per
            // packet, packets numbered up to 18 (72 frames) can still be discarded, and packet 19
            // (76 frames) cannot.
            int serSetupSettlingFrames = 75;

            try
            {
                Testapplication.Logger.LogMessage(logEquipName, LoggingMethodNames.Measure, "Measuring SER/FER...", System.Diagnostics.TraceEventType.Information);

                // Each requested measurement enables its own diagnostic log. Both are disabled
                // only after the loop ends normally.
                if (parameters.MeasureSer == YesNoParameter.Yes)
                {
                    serMeasDone = false;
                    QualcommTest.EnableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_RATE_DETERMINATION_ALGORITHM_FRAME_INFO, true);
                }

                if (parameters.MeasureFer == YesNoParameter.Yes)
                {
                    ferMeasDone = false;
                    QualcommTest.EnableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_FORWARD_CRC_SUMMARY, true);
                }

                while ((serMeasDone == false) || (ferMeasDone == false))
                {
                    if (serMeasDone == false)
                    {
                        serLog.ExecuteAsynchronousRead();
                        // SER totals are summed here from each packet's counts, whereas FER below
                        // uses the totals reported in the log itself.
                        totalSymbolErrors += serLog.TotalSymbolErrors;
                        totalSymbols += serLog.TotalSymbols;
                        serReading = ((double)(totalSymbolErrors) / (double)(totalSymbols)) * 100;
                        totalSerFrames += serLog.NumberOfFramesLogged;

                        if (parameters.Ser95PctConfidenceState == OnOffState.On)
                        {
                            try
                            {
                                Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out ser95PctConfidenceLowValue,
                                    out ser95PctConfidenceHighValue,
                                    (int)(totalSymbolErrors),
                                    (int)(totalSymbols),
                                    0.95);

                                ser95PctConfidenceLowValue *= 100;
                                ser95PctConfidenceHighValue *= 100;

                                // Here the confidence bound is checked against the SerSpec high
                                // limit for the downlink power index, not against
                                // Ser3gpp2HighLimit.
                                if (ser95PctConfidenceHighValue <= parameters.SerSpec[parameters.DownlinkPowerIndex].HighLimit)
                                {
                                    serConfidenceMet = true;
                                }
                            }
                            catch (InvalidOperationException invOperationExc)
                            {
                                Testapplication.Logger.LogMessage(logEquipName, "SER",
                                    String.Format("ConfidenceInterval error: {0}", invOperationExc.Message),
                                    System.Diagnostics.TraceEventType.Error);

                                serConfidenceMet = false;
                            }

                            Testapplication.Logger.LogMessage(logEquipName, "SER",
                                String.Format("SER Cummulative Summary: SER = {0:0.00}% | TotalSymbolErrors = {1} | TotalSymbols = {2} | 95%ConfidenceSerLowValue = {3:0.00}% | 95%ConfidenceSerHighValue = {4:0.00}% | 95%ConfidenceMet = {5}",
                                serReading, totalSymbolErrors, totalSymbols, ser95PctConfidenceLowValue, ser95PctConfidenceHighValue, serConfidenceMet),
                                System.Diagnostics.TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "SER",
                                String.Format("SER Cummulative Summary: SER = {0:0.00}% | TotalSymbolErrors = {1} | TotalSymbols = {2}",
                                serReading, totalSymbolErrors, totalSymbols),
                                System.Diagnostics.TraceEventType.Information);
                        }

                        Testapplication.Logger.LogMessage(logEquipName, "SER",
                            "SER Summary of Packet#" + packetNumber.ToString() + ": " + serLog.ToString(),
                            System.Diagnostics.TraceEventType.Information);

                        Testapplication.Logger.LogMessage(logEquipName, "SER",
                            "Packet#" + "\t" + "Frame#" + "\t" + "DataRate" + "\t" + "SymbolErrors" + "\t" + "TotalSymbols" + "\t" + "SER%",
                            System.Diagnostics.TraceEventType.Information);

                        for (int i = 0; i < serLog.NumberOfFramesLogged; i++)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "SER",
                                String.Format("{0}" + "\t" + "{1}", packetNumber, serLog.ToString(i)),
                                System.Diagnostics.TraceEventType.Information);
                        }

                        packetNumber++;

                        // SER finishes on confidence or when the summed frames reach
                        // SerFramesToMeasure. The result goes straight into SerFinalReading.
                        if (serConfidenceMet || (totalSerFrames >= parameters.SerFramesToMeasure))
                        {
                            SerFinalReading = serReading;
                            serMeasDone = true;
                        }

                        if (serMeasDone == false)
                        {
                            // The settling check uses packet count times the current packet's
                            // frame count. On reset, the local totals go back to zero, but
                            // packetNumber keeps counting.
                            if (serReading > parameters.SerSpec[parameters.DownlinkPowerIndex].HighLimit &&
                                (packetNumber * serLog.NumberOfFramesLogged <= serSetupSettlingFrames))
                            {
                                totalSymbolErrors = 0;
                                totalSymbols = 0;
                                totalSerFrames = 0;

                                Testapplication.Logger.LogMessage(logEquipName, "SER",
                                    String.Format("SER is initially failing and current frame count of {0} is less than max settling frame count of {1} so " +
                                    "these frames are considered setup settling frames; so resetting total symbols and errors counts to throw these frames out.",
                                    (packetNumber * serLog.NumberOfFramesLogged), serSetupSettlingFrames), System.Diagnostics.TraceEventType.Information);
                            }
                        }
                    }

                    if (ferMeasDone == false)
                    {
                        ferLog.ExecuteAsynchronousRead();
                        // FER is computed from the totals carried in the latest log packet,
                        // without accumulating across packets.
                        ferReading = ((double)ferLog.TotalFchFrameErrors / (double)ferLog.TotalFchFrames) * 100;

                        if (parameters.Fer95PctConfidenceState == OnOffState.On)
                        {
                            try
                            {
                                Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out fer95PctConfidenceLowValue,
                                    out fer95PctConfidenceHighValue,
                                    (int)(ferLog.TotalFchFrameErrors),
                                    (int)(ferLog.TotalFchFrames),
                                    0.95);

                                fer95PctConfidenceLowValue *= 100;
                                fer95PctConfidenceHighValue *= 100;

                                if (fer95PctConfidenceHighValue <= parameters.FerSpec[parameters.DownlinkPowerIndex].HighLimit)
                                {
                                    ferConfidenceMet = true;
                                }
                            }
                            catch (InvalidOperationException invOperationExc)
                            {
                                Testapplication.Logger.LogMessage(logEquipName, "FER",
                                    String.Format("ConfidenceInterval error: {0}", invOperationExc.Message),
                                    System.Diagnostics.TraceEventType.Error);

                                ferConfidenceMet = false;
                            }

                            Testapplication.Logger.LogMessage(logEquipName, "FER",
                                String.Format("FER Summary: FER = {0:0.00}% | TotalFrameErrors = {1} | TotalFrames = {2} | 95%ConfidenceFerLowValue = {3:0.00}% | 95%ConfidenceFerHighValue = {4:0.00}% | 95%ConfidenceMet = {5}",
                                ferReading, ferLog.TotalFchFrameErrors, ferLog.TotalFchFrames, fer95PctConfidenceLowValue, fer95PctConfidenceHighValue, ferConfidenceMet),
                                System.Diagnostics.TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "FER",
                                String.Format("FER Summary: FER = {0:0.00}% | TotalFrameErrors = {1} | TotalFrames = {2}",
                                ferReading, ferLog.TotalFchFrameErrors, ferLog.TotalFchFrames),
                                System.Diagnostics.TraceEventType.Information);
                        }

                        // FER finishes on confidence against FerSpec or when the log's frame total
                        // reaches FerFramesToMeasure.
                        if (ferConfidenceMet || (ferLog.TotalFchFrames >= parameters.FerFramesToMeasure))
                        {
                            FerFinalReading = ferReading;
                            ferMeasDone = true;
                        }
                    }
                }

                if (parameters.MeasureSer == YesNoParameter.Yes)
                    QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_RATE_DETERMINATION_ALGORITHM_FRAME_INFO, true);

                if (parameters.MeasureFer == YesNoParameter.Yes)
                    QualcommTest.DisableDiagnosticLogging(loggingConfigCmd, (uint)testDLFLHelper.log_diag_id_enum.LOG_FTM_NS_3G_FORWARD_CRC_SUMMARY, true);
            }
            catch (System.Exception ex)
            {
                exc = ex;
            }

            return exc;
        }

        /// <summary>
        /// Passes the ESN string held in strESN to the test set.
        /// </summary>
        public override void SetRfSignalGeneratorEsn()
        {
            Testapplication.Logger.LogMessage(logEquipName, "ESN", 
                "ESN from DUT is '" + strESN + "'.", System.Diagnostics.TraceEventType.Information);

            testSet.IRfSignalGeneratorSetCdmaEsn(strESN);

        }

        /// <summary>
        /// Enables the AGC log for the receiver path only for the duration of one blocking read,
        /// then disables it again.
        /// </summary>
        public override void ReadDutReportLogs()
        {
            //Enable CDMA AGC FTM Log
            QualcommTest.EnableFtmLogging(parameters.ReceiverPath == ReceiverPath.Diversity ? log_FTM2_id_enum.LOG_FTM_AGC_DIVERSITY_LOG : log_FTM2_id_enum.LOG_FTM_AGC_LOG, this.loggingConfigCmd);

            // The AGC log read waits up to 30000, presumably milliseconds. The AGC log enabled
            // here follows the receiver path, matching the log type the constructor picks for
            // the diversity path.
            cdmaAgcFtmLog.ExecuteAsynchronousRead(30000);

            //Disable CDMA AGC FTM Log
            QualcommTest.DisableFtmLogging(parameters.ReceiverPath == ReceiverPath.Diversity ? log_FTM2_id_enum.LOG_FTM_AGC_DIVERSITY_LOG : log_FTM2_id_enum.LOG_FTM_AGC_LOG, this.loggingConfigCmd);
        }

        /// <summary>
        /// Allows one retry, and only for the test set's under-range uplink power error at
        /// execution number 1 or lower. Before agreeing, it rebuilds the full connection.
        /// </summary>
        protected override bool RetryPerformance(Exception failureException, int executionNumber)
        {
            bool retry = false;

            TestSetException tsException = failureException as TestSetException;

            // Any other exception type, or a later execution number, returns false and leaves the
            // connection as it is.
            if (tsException != null && tsException.ErrorCode ==
                TestSetException.TestSetExceptionErrorCode.UnableToTurnOnUplinkTxPowerDueToALPCInputUnderrange &&
                executionNumber <= 1)
            {
                Testapplication.Logger.LogMessage(logEquipName, "Retry", "Retry will be attempted due to detection of " +
                    "uplink signal being under-range.  Re-connection will be performed and then " +
                    "measurement will be re-run...", System.Diagnostics.TraceEventType.Warning);

                // Terminate clears both static records. The test set is then set up again before
                // EstablishConnection repeats the whole acquisition sequence.
                TerminateConnection();
                SetupTestSetForConnection();
                EstablishConnection();

                retry = true;
            }

            return retry;
        }
    }

}
