using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;

using testapplication;

namespace BriveDor
{
    #region Required by the qualcom to mediatek common base class
    public class QualcommLteNonsignaling
        : LteNonsignaling
    {
        // Parameter class for current chipset
        protected QualcommLteNonsignalingParameters parameters;

        // Command classes
        protected QualcommCommands.LteNonSignalingStart lteLayer1StartCmd;
        protected QualcommCommands.LteNonSignalingAcquireDownlink acquireDownlinkCmd;
        protected QualcommCommands.LteNonSignalingEstablishDataPath establishDataPathCmd;
        protected QualcommCommands.LteNonSignalingIsConnected isConnectedCmd;
        protected QualcommCommands.LteNonSignalingConfigureUplinkPower configureUplinkPowerCmd;
        protected QualcommCommands.LteNonSignalingConfigureUplinkWaveform configureUplinkWaveformCmd;
        protected QualcommCommands.LteNonSignalingResetDownlinkBlerReport resetDownlinkBlerReportCmd;
        protected QualcommCommands.LteNonSignalingGetDownlinkBlerReport getDownlinkBlerReportCmd;
        protected QualcommCommands.LteNonSignalingGetAllDownlinksBlerReport getAllDownlinksBlerReportCmd;
        protected QualcommCommands.LteNonSignalingGetDownlinkLevel getDownlinkLevelCmd;
        protected QualcommCommands.LteNonSignalingHandoff handoffCmd;
        protected QualcommCommands.LteNonSignalingStop lteLayer1StopCmd;
        protected QualcommCommands.LteNonSignalingEnableSecondaryCell enableSecondaryCellCmd;
        protected QualcommCommands.LteNonSignalingDisableSecondaryCell disableSecondaryCellCmd;
        protected QualcommCommands.SetRxChain setRxChainCmd;
        /// <summary>
        /// These records are static, so every instance of this driver in the process shares them.
        /// They stand for the device state, not for one driver object.
        /// </summary>
        public static QualcommCommands.SetRxChain LastSetRxChainExecuted;
        public static QualcommCommands.LteNonSignalingHandoff LastHandoffExecuted;
        public static QualcommCommands.LteNonSignalingEnableSecondaryCell LastCaSccEnableExecuted;

        /// <summary>
        /// This initializer runs before the constructor body. It reads the static Nonsignaling port
        /// and interface type as they are when the object is created.
        /// </summary>
        protected QualcommTest QualcommTestCommands = new QualcommTest(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

        // BLER parameters
        System.Diagnostics.Stopwatch BlerTimer = new System.Diagnostics.Stopwatch();

        // RSSI parameters
        // These measurements are performed in the instrument so no processing variables needed.

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inputParameters"></param>
        public QualcommLteNonsignaling(
            QualcommLteNonsignalingParameters inputParameters)
            : base(inputParameters
            )
        {
            // Save the parameters for this chipset
            parameters = inputParameters;

            // Create chipset specific commands
            lteLayer1StartCmd = new QualcommCommands.LteNonSignalingStart();
            acquireDownlinkCmd = new QualcommCommands.LteNonSignalingAcquireDownlink();
            establishDataPathCmd = new QualcommCommands.LteNonSignalingEstablishDataPath();
            isConnectedCmd = new QualcommCommands.LteNonSignalingIsConnected();
            configureUplinkPowerCmd = new QualcommCommands.LteNonSignalingConfigureUplinkPower();
            configureUplinkWaveformCmd = new QualcommCommands.LteNonSignalingConfigureUplinkWaveform();
            resetDownlinkBlerReportCmd = new QualcommCommands.LteNonSignalingResetDownlinkBlerReport();
            getDownlinkBlerReportCmd = new QualcommCommands.LteNonSignalingGetDownlinkBlerReport();
            getAllDownlinksBlerReportCmd = new QualcommCommands.LteNonSignalingGetAllDownlinksBlerReport();
            getDownlinkLevelCmd = new QualcommCommands.LteNonSignalingGetDownlinkLevel();
            handoffCmd = new QualcommCommands.LteNonSignalingHandoff();
            lteLayer1StopCmd = new QualcommCommands.LteNonSignalingStop();
            enableSecondaryCellCmd = new QualcommCommands.LteNonSignalingEnableSecondaryCell();
            disableSecondaryCellCmd = new QualcommCommands.LteNonSignalingDisableSecondaryCell();
            setRxChainCmd = new QualcommCommands.SetRxChain(); 
        }


        /// <summary>
        /// Establish non-signaling connection
        /// </summary>
        public override void EstablishConnection()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Establishing non-signaling connection...", TraceEventType.Information);

            // Check if there is any existing connection
            if (CheckLteConnectionState() == QualcommCommands.LteNonSignalingIsConnected.ConnectionStateType.DataConnectedToCell)
            {
                // Terminate any existing connection
                TerminateConnection();
            }

            // Configure Rx Chain to be used
            ConfigureRxChain();

            // Start the physical layer tasks
            StartLteLayer1();

            // Acquire the cell downlink
            AcquireLteCellDownlink();

            // Establish downlink and uplink data paths with cell
            EstablishLteDataPaths();

            // Confirm connected to cell
            CheckLteConnectionState(true);

            // Once the LTE connection is established, there is no guarantee that the device will remain at the
            // current channel/band.  The device may decide to handoff to a different band/channel afterwards.
            // Therefore, update parameters.LastExecutedHandoff to indicate that a handoff has not been performed
            // on the current band and channel, thus ensuring one is executed later when needed.  Do this by
            // updating the handoff command to be executed here (so that it reflects current configuration) and
            // then specifying to save this as the last handoff executed on the current band and channel.

            // Update handoff command with the desired downlink band and channel to see
            handoffCmd.Band = parameters.Band;
            handoffCmd.Channel = (uint)parameters.DownlinkChannel;
            // StartLteLayer1, called above, set this record to null. It is set again here to the
            // band and channel just connected on. A later DoHardHandoff with the same values then
            // skips the handoff.
            LastHandoffExecuted = (QualcommCommands.LteNonSignalingHandoff)handoffCmd.Clone();
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Non-signaling connection completed.", TraceEventType.Information);
        }

        /// <summary>
        /// The Rx chain is set before layer 1 starts, and the command sent is recorded in the
        /// shared static LastSetRxChainExecuted.
        /// </summary>
        private void ConfigureRxChain()
        {
            // Configure the Rx Chain
            setRxChainCmd.Technology = QualcommCommands.CommonModemApiCommand.TechnologySystemMode.LTE;
            setRxChainCmd.Chain = parameters.RxChain;
            Testapplication.Logger.LogMessage(logEquipName, "Connect", string.Format("Configuring Rx chain to {0}...", setRxChainCmd.Chain), TraceEventType.Information);
            setRxChainCmd.Execute(devicePortNumber, deviceInterfaceType);
            LastSetRxChainExecuted = (QualcommCommands.SetRxChain)setRxChainCmd.Clone();
        }

        /// <summary>
        /// Start the LTE physical layer tasks
        /// </summary>
        public void StartLteLayer1()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Starting LTE physical layer 1 tasks...", TraceEventType.Information);

            // Reset record of the last handoff executed
            LastHandoffExecuted = null;

            // Start LTE Nonsignaling
            lteLayer1StartCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Started LTE physical layer 1 tasks.", TraceEventType.Stop);
        }

        /// <summary>
        /// Acquire downlink on LTE cell
        /// </summary>
        public void AcquireLteCellDownlink()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Acquiring LTE cell downlink...", TraceEventType.Information);

            // Specify which downlink EARFCN to acquire
            acquireDownlinkCmd.Band = parameters.Band;
            acquireDownlinkCmd.DownlinkEARFCN = (uint)parameters.DownlinkChannel;

            // Acquire the cell downlink
            acquireDownlinkCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Wait the specified period of time
            WaitMonitor.Wait(50, "Wait after acquiring LTE cell downlink");

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Acquired LTE cell downlink.", TraceEventType.Stop);
        }

        /// <summary>
        /// Establish downlink and uplink data paths with cell
        /// </summary>
        public void EstablishLteDataPaths()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Establishing LTE downlink/uplink data paths...", TraceEventType.Information);

            // Assign the cell-radio-network-temporary-identity according to 3GPP standard
            establishDataPathCmd.C_RNTI = (ushort)RfSignalGenerator.IRfSignalGeneratorGetLteCrnti(); 
            // These channel ids, emission value and P_MAX are fixed and sent on every connection,
            // whatever the test parameters are.
            establishDataPathCmd.DownlinkLogicalChannelId = 1;
            establishDataPathCmd.UplinkLogicalChannelId = 2;
            establishDataPathCmd.AdditionalSpectrumEmission = 1;
            establishDataPathCmd.P_MAX = 30;

            // Establish data paths
            establishDataPathCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Established LTE downlink/uplink data paths.", TraceEventType.Stop);
        }

        /// <summary>
        /// Check current LTE connection state (and optionally throw a test user exception if state is not connected)
        /// </summary>
        /// <param name="throwExceptionIfNotConnected">boolean parameter for whether to throw exception</param>
        /// <returns>Enum indicating connection state</returns>
        public QualcommCommands.LteNonSignalingIsConnected.ConnectionStateType CheckLteConnectionState(
            bool throwExceptionIfNotConnected)
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Checking LTE connection state...", TraceEventType.Information);
            isConnectedCmd.Execute(devicePortNumber, deviceInterfaceType);
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "LTE connection state of the DUT = '" + isConnectedCmd.ConnectionState.ToString() + "'", TraceEventType.Information);

            // Check if requested to throw exception if not connected and if currently not connected
            if ((throwExceptionIfNotConnected) &&
                (isConnectedCmd.ConnectionState != QualcommCommands.LteNonSignalingIsConnected.ConnectionStateType.DataConnectedToCell))
            {
                // Throw an exception if the DUT is not connected to the cell
                throw new TestApplicationException(TestAppErrorCode.PhoneFailedToEstablishLteConnection);
            }

            // Return connection state
            return isConnectedCmd.ConnectionState;
        }

        /// <summary>
        /// Check current LTE connection state
        /// </summary>
        /// <returns></returns>
        public QualcommCommands.LteNonSignalingIsConnected.ConnectionStateType CheckLteConnectionState()
        {
            // This form never throws for a disconnected state. It only returns the state.
            return CheckLteConnectionState(false);
        }

        public override void DoHardHandoff()
        {
            // Disable Carrier Aggregation if making a single carrier measurement; otherwise LTE connection status will not be ready,
            // so then throwing off the establishConnection operation in next step.
            if (parameters.CaSccBand == RfBand.NONE && LastCaSccEnableExecuted != null)
            {
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Disabling DUT carrier aggregation secondary component carrier...", TraceEventType.Information);
                // The record is cleared before the device calls. If a connection check or the
                // disable throws, the next call will not try the disable again.
                LastCaSccEnableExecuted = null;
                // The connection is checked before and after the disable. Each check throws
                // PhoneFailedToEstablishLteConnection if the device is not DataConnectedToCell, so
                // a dropped link stops the step here.
                this.CheckLteConnectionState(true);
                disableSecondaryCellCmd.Execute(devicePortNumber, deviceInterfaceType);
                this.CheckLteConnectionState(true);
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Disabled DUT carrier aggregation secondary component carrier.", TraceEventType.Information);
            }

            // Update handoff command to be executed
            handoffCmd.Band = parameters.Band;
            handoffCmd.Channel = (uint)parameters.DownlinkChannel;

            // Check if the desired parameters for performing hard handoff differ from the last executed command
            if (handoffCmd.CompareTo(QualcommLteNonsignaling.LastHandoffExecuted) != 0)
            {
                // Log desired handoff band and channel
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Performing hard handoff to band " + parameters.Band.ToString() + ", downlink channel " + parameters.DownlinkChannel.ToString() + " and expected mobile power level of " + parameters.UplinkExpectedPower.ToString() + "dBm...", TraceEventType.Information); 

                // Check if currently signaling (i.e. that using a test set)
                if (this.parameters.SignalType == SignalType.Signaling)
                {
                    // Confirm still connected to cell
                    this.CheckLteConnectionState(true);

                    // Execute handoff
                    handoffCmd.Execute(devicePortNumber, deviceInterfaceType);

                    // Confirm still connected to cell
                    this.CheckLteConnectionState(true);
                }
                else if (this.parameters.SignalType == SignalType.Nonsignaling)
                {
                    // If connected to cell, then terminate the existing connection first
                    if (this.CheckLteConnectionState() == QualcommCommands.LteNonSignalingIsConnected.ConnectionStateType.DataConnectedToCell)
                    {
                        // Terminate any existing connection
                        this.TerminateConnection();
                    }

                    // Establish connection
                    this.EstablishConnection();
                }

                // Record that the specified handoff was executed for the current equipment (need to clone object because
                // each call to execute() has the potential of modifying the object)
                LastHandoffExecuted = (QualcommCommands.LteNonSignalingHandoff)handoffCmd.Clone();
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Hard handoff to band " + parameters.Band.ToString() + ", downlink channel " + parameters.DownlinkChannel + " and expected mobile power level of " + parameters.UplinkExpectedPower.ToString() + "dBm completed.", TraceEventType.Stop); 
            }

            // Enable Carrier Aggregation SCC if performing measurement with carrier aggregation
            if (parameters.CaSccBand != RfBand.NONE)
            {
                // The secondary carrier is set up only after the handoff. The primary cell must
                // already be connected, which the checks around the enable confirm.
                enableSecondaryCellCmd.Band = parameters.CaSccBand;
                enableSecondaryCellCmd.DownlinkEARFCN = (uint)parameters.CaSccDownlinkChannel;
                enableSecondaryCellCmd.LteCellId = (ushort)parameters.CellId;

                // Check if the desired parameters for enabling carrier aggregation differ from the last executed command
                if (enableSecondaryCellCmd.CompareTo(QualcommLteNonsignaling.LastCaSccEnableExecuted) != 0)
                {
                    Testapplication.Logger.LogMessage(logEquipName, "Connect", "Enabling DUT for carrier aggregation secondary component carrier on band " + parameters.CaSccBand.ToString() + "and downlink channel " + parameters.CaSccDownlinkChannel.ToString() + 
                        "...", TraceEventType.Information);
                    this.CheckLteConnectionState(true);
                    enableSecondaryCellCmd.Execute(devicePortNumber, deviceInterfaceType);
                    this.CheckLteConnectionState(true);
                    LastCaSccEnableExecuted = (QualcommCommands.LteNonSignalingEnableSecondaryCell)enableSecondaryCellCmd.Clone();
                    Testapplication.Logger.LogMessage(logEquipName, "Connect", "Enabled DUT for carrier aggregation secondary component carrier.", TraceEventType.Information);
                }
            }
        }

        public override void ConfigureUplink()
        {
            this.ConfigureUplinkWaveform();
            this.ConfigureUplinkPower();
            Thread.Sleep(50);
            WaitMonitor.Wait(parameters.AdditionalWaitTimeSec, "Additional wait time for " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }


        /// <summary>
        /// Configure the LTE uplink waveform
        /// </summary>
        public void ConfigureUplinkWaveform()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configuring uplink waveform...", TraceEventType.Information);

            // Configure parameters needed for LTE Uplink waveform
            configureUplinkWaveformCmd.GrantOverride = 1;
            configureUplinkWaveformCmd.ModulationType = parameters.UplinkModulation;
            configureUplinkWaveformCmd.NumberOfActiveResourceBlocks =
                (byte)parameters.UplinkTotalActiveResourceBlocks;
            configureUplinkWaveformCmd.StartResourceBlockIndex =
                (byte)parameters.UplinkActiveResourceBlockStartIndex;
            configureUplinkWaveformCmd.TxChain = (byte)parameters.TransmitterPath;

            // Configure the LTE uplink waveform
            configureUplinkWaveformCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configured uplink waveform.", TraceEventType.Stop);
        }

        /// <summary>
        /// Configure the expected power/uplink power control
        /// </summary>
        public void ConfigureUplinkPower()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configuring uplink power...", TraceEventType.Information);

            // Set the power level target
            if (parameters.UplinkPowerControlState == OnOffState.On)
            {
                // "Normal" mobile output power
                configureUplinkPowerCmd.PowerControlMode =
                    QualcommCommands.LteNonSignalingConfigureUplinkPower.PowerControlModeType.normalMode;
            }
            else if (parameters.UplinkPowerControlState == OnOffState.Off)
            {
                // Transmit Open Loop Power
                configureUplinkPowerCmd.PowerControlMode =
                    QualcommCommands.LteNonSignalingConfigureUplinkPower.PowerControlModeType.openLoopMode;
            }
            configureUplinkPowerCmd.PowerLevel = parameters.UplinkExpectedPower;
            configureUplinkPowerCmd.TxChain = (byte)parameters.TransmitterPath;

            // Configure the uplink power
            configureUplinkPowerCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configured uplink power.", TraceEventType.Stop);
        }

        /// <summary>
        /// Terminate a non signaling connection
        /// </summary>
        public override void TerminateConnection()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Terminating connection...", TraceEventType.Information);

            // Simply stop the LTE physical layer 1 tasks
            StopLteLayer1();
        }

        /// <summary>
        /// Stop the LTE physical layer tasks
        /// </summary>
        public void StopLteLayer1()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Stopping LTE physical layer 1 tasks...", TraceEventType.Information);

            // Reset the record of the last handoff executed
            LastHandoffExecuted = null;

            // Reset the record of whether any SCC has been activated
            LastCaSccEnableExecuted = null;

            // Stop LTE Nonsignaling
            lteLayer1StopCmd.Execute(devicePortNumber, deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Stopped LTE physical layer 1 tasks.", TraceEventType.Stop);
        }

        /// <summary>
        /// Measure downlink Rx quality
        /// </summary>
        public override void MeasureDownlinkRxQuality()
        {
            // This is cleared first so that a result from an earlier call is never reported for
            // this one.
            DownlinkRxQualityMeasurementFailure = null;

            // Measure RSSI if requested
            if (parameters.MeasureRssi == YesNoParameter.Yes)
            {
                // A failed RSSI measurement leaves a non-null failure, which skips the BLER
                // measurement below.
                DownlinkRxQualityMeasurementFailure = this.MeasureRssi();
            }
            // Only make BLER measurement if permitted to do so but only if
            // the RSSI measurement (if requested) did not fail
            if (DownlinkRxQualityMeasurementFailure == null && 
                parameters.MeasureBler == YesNoParameter.Yes)
            {
                double BlerMeas = 100; 
                // The out value replaces the initial 100 only through MeasureBler, which sets it
                // to 100 itself unless it saves a reading.
                DownlinkRxQualityMeasurementFailure = MeasureBler(parameters.BlerBlocksToMeasure, parameters.Bler95PctConfidenceState, out BlerMeas);
                this.BlerFinalReading = BlerMeas;
                Debug.Print("BlerFinalReading = " + this.BlerFinalReading.ToString());
            }
        }

        /// <summary>
        /// Reset the current BLER report
        /// </summary>
        public void ResetBlerReport()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Measure", "Resetting BLER report...", TraceEventType.Information);

            // Reset the BLER report
            resetDownlinkBlerReportCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Stop the blerTimer (for BLER time out evaluations)
            BlerTimer.Reset();

            // Start the blerTimer (for BLER time out evaluations)
            BlerTimer.Start();

            Testapplication.Logger.LogMessage(logEquipName, "Measure", "Reset BLER report.", TraceEventType.Stop);
        }

        /// <summary>
        /// Generic MeasureBLER functionality taking a BLER blocks and 95% confidence measurements directly
        /// </summary>
        /// <param name="blocksToMeasure"></param>
        /// <param name="bler95PctConfidenceState"></param>
        /// <param name="blerFinalReading"></param>
        /// <returns>measurement failure, if any</returns>
        public Exception MeasureBler(double blocksToMeasure, OnOffState bler95PctConfidenceState, out double blerFinalReading)
        {
            // Declare local variable for communication status
            Exception measurementFailure = null;
            // 100 percent is the value reported when the loop ends without saving a reading.
            blerFinalReading = 100.00;

            // Declare variables
            double blerCurrentRaw = 100.00;
            double blerLowLimit95Pct = double.MinValue;
            double blerHighLimit95Pct = double.MinValue;
            bool meets95PctConfidenceLimit = false;
            bool completedMeasurements = false;
            uint totalBlockErrors = 0;
            uint totalBlocksReceived = 0;
            int totalReadingCount = 0;
            // This value is a time in milliseconds compared with BlerTimer, not a block count.
            int maxInitialPhoneSetupSettlingTime_msec = 400;
            bool previouslyResetBlerTimerDueInitialFailure = false;
            int carrierIndex = 1;
            try
            {
                // Reset report and timers to start measurements
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring BLER...", TraceEventType.Information);
                this.ResetBlerReport();

                // BLER measurement loop
                while (completedMeasurements == false)
                {
                    // Check thread abort flag
                    if (DownlinkRxQualityMeasurementAbort)
                    {
                        throw new TestApplicationException(TestAppErrorCode.DownlinkRxQualityThreadWasAborted, "", TraceEventType.Critical);
                    }
                    if (parameters.CaSccBand == RfBand.NONE)
                    {
                        // Single Carrier scenario to get simple single carrier numbers.
                        getDownlinkBlerReportCmd.Execute(devicePortNumber, deviceInterfaceType);
                        totalBlockErrors = getDownlinkBlerReportCmd.TotalBlockErrors;
                        totalBlocksReceived = getDownlinkBlerReportCmd.TotalBlocksReceived;
                    }
                    else
                    {
                        // Carrier Aggregation scenario to get single carrier numbers from single carrier results that are returned in a multi-carrier format.
                        getAllDownlinksBlerReportCmd.Execute(devicePortNumber, deviceInterfaceType);
                        
                        // Normally dump the Multi-carrier summaries to the log file along with the single carrier outputs; so still need to log Multi-carrier results Below.
                        // But note that normally the below log entries are printed, so these are NOT verbose and NOT debug only since they show the carrier info that we normally want to see.
                        Testapplication.Logger.LogMessage(logEquipName, "BLER", "CarrierIndex\tCarrierID#\tTotalBlockErrors\tTotalBlocks\tThroughput(bps)", TraceEventType.Information);
                        for (int it = 0; it < getAllDownlinksBlerReportCmd.MaximumNumberOfCarriers; it++)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                                it, getAllDownlinksBlerReportCmd.CarrierId[it], getAllDownlinksBlerReportCmd.TotalBlockErrors[it], getAllDownlinksBlerReportCmd.TotalBlocksReceived[it], getAllDownlinksBlerReportCmd.Throughput[it]), TraceEventType.Information);

                        }
                        // carrierIndex is 1, so the BLER and throughput come from the second entry
                        // of the multi-carrier arrays. The table logged above lists every entry up
                        // to MaximumNumberOfCarriers.
                        totalBlockErrors = getAllDownlinksBlerReportCmd.TotalBlockErrors[carrierIndex];
                        totalBlocksReceived = getAllDownlinksBlerReportCmd.TotalBlocksReceived[carrierIndex];
                    }

                    // Calculate the current BLER
                    blerCurrentRaw = ((double)totalBlockErrors / (double)totalBlocksReceived) * 100;
                    // blerCurrentRaw is a percentage. For example, 3 block errors out of 600
                    // blocks received gives (3 / 600) * 100 = 0.5.
                    totalReadingCount++; //start with totalReadingCount =1 as first reading

                    // Check if measuring confidence interval
                    if (bler95PctConfidenceState == OnOffState.On)
                    {
                        // Calculate the confidence interval
                        try
                        {
                            // The confidence bounds come back as fractions and are scaled to
                            // percent below. The loop may stop early only when the upper bound is
                            // at or under HighLimit for the current DownlinkPowerIndex.
                            Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out blerLowLimit95Pct, out blerHighLimit95Pct, (int)totalBlockErrors, (int)totalBlocksReceived, 0.95);
                            blerLowLimit95Pct = blerLowLimit95Pct * 100.0; //scale to BLER % limits (i.e. 0.005 scaled to 0.5%)
                            blerHighLimit95Pct = blerHighLimit95Pct * 100.0; //scale to BLER % limits (i.e. 0.005 scaled to 0.5%)

                            // Check if certain high limit of interval meets BLER upper spec limit
                            if (blerHighLimit95Pct <= parameters.BlerSpec[parameters.DownlinkPowerIndex].HighLimit)
                            {
                                meets95PctConfidenceLimit = true;
                            }
                        }
                        catch (System.InvalidOperationException hardwareEx)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("ConfidenceInterval error: {0}", hardwareEx.Message), TraceEventType.Error);
                            meets95PctConfidenceLimit = false;
                        }

                        // Log BLER measurement information
                        if (parameters.CaSccBand == RfBand.NONE)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1} | 95%ConfidenceBlerLowValue = {2:0.00}% | 95%ConfidenceBlerHighValue = {3:0.00}% | 95%ConfidenceMet = {4}",
                                blerCurrentRaw, getDownlinkBlerReportCmd.ToString(), blerLowLimit95Pct, blerHighLimit95Pct, meets95PctConfidenceLimit), TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1} | 95%ConfidenceBlerLowValue = {2:0.00}% | 95%ConfidenceBlerHighValue = {3:0.00}% | 95%ConfidenceMet = {4}",
                                blerCurrentRaw, getAllDownlinksBlerReportCmd.ToString(carrierIndex), blerLowLimit95Pct, blerHighLimit95Pct, meets95PctConfidenceLimit), TraceEventType.Information);
                        }
                    }
                    else //if not 95% confidence, then show blers without 95% confidence values.  Used mainly for debug purposes...
                    {
                        if (parameters.CaSccBand == RfBand.NONE)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1}", blerCurrentRaw, getDownlinkBlerReportCmd.ToString()), TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1}", blerCurrentRaw, getAllDownlinksBlerReportCmd.ToString(carrierIndex)), TraceEventType.Information);
                        }
                    }

                    // Check if BLER does not exceed the specification and thus BLER measurement is complete
                    if (meets95PctConfidenceLimit || totalBlocksReceived >= blocksToMeasure)
                    {
                        // Save BLER result
                        blerFinalReading = blerCurrentRaw;

                        // Update single carrier or carrier aggregation throughput states
                        if (parameters.CaSccBand == RfBand.NONE)
                        {
                            this.DownlinkThroughput = this.getDownlinkBlerReportCmd.Throughput;
                        }
                        else if (this.getAllDownlinksBlerReportCmd.NumberOfCarriers > carrierIndex)
                        {
                            this.DownlinkThroughput = this.getAllDownlinksBlerReportCmd.Throughput[carrierIndex];
                        }

                        // Exit from BLER measurement loop
                        completedMeasurements = true;
                    }

                    // Guard against continuing to measure BLER if BLER is failing by reading where BLER already exceeds high BLER limit and has been failing for certain amount of time.  Just a gut feeling that if BLER keeps failing for 1 second, that the phone will not automatically pass if we keep measuring it for other cases.
                    long totalRuntime_ms = BlerTimer.ElapsedMilliseconds;

                    // First handle initial "settling" time (one time only) in which BLER exceeds the Base (and NOT the higher max signalling power case).
                    if (!previouslyResetBlerTimerDueInitialFailure &&
                        !completedMeasurements &&
                        blerCurrentRaw > parameters.BlerSpec[parameters.DownlinkPowerIndex].BaseHighLimit &&
                        totalRuntime_ms > maxInitialPhoneSetupSettlingTime_msec)
                    {
                        //if current reading is failing and BLER test is getting to or beyond the specified max settling time (i.e. BaseHighLimit reading after maxInitialSettlingTimeReached(400ms)), then result will be considered a settling reading; so initiate reset BLER timer as per below before going further in poll loop to test for failing BLER that is not transient.
                        Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER is initially failing at block count of {0} and elapsed time of {1}msec which is just after the max settling time allowed of {2}msec; so these initial blocks are considered as phone setup settling blocks; so resetting block count.",
                            totalBlocksReceived, totalRuntime_ms, maxInitialPhoneSetupSettlingTime_msec), TraceEventType.Information);
                        this.ResetBlerReport();

                        // Make sure this reset only occurs once in certain period when test is initially settling in.
                        previouslyResetBlerTimerDueInitialFailure = true;
                    }
                    else // go again
                    {
                        // Check if BLER has been running for 15 seconds and no blocks have been measured
                        if (this.BlerTimer.ElapsedMilliseconds > 15 * 1000 && totalBlocksReceived == 0)
                        {
                            throw new TestApplicationException(TestAppErrorCode.NoBlerMeasuremenAvailableBecauseDutIsNotReportingAnyBlocksMeasured);
                        }

                        // Check if BLER has been running for 30 seconds
                        else if (this.BlerTimer.ElapsedMilliseconds > 30 * 1000)
                        {
                            // Check if BLER does not exceed the specification and thus BLER measurement is complete
                            if (blerCurrentRaw <= parameters.BlerSpec[parameters.DownlinkPowerIndex].HighLimit)
                            {
                                throw new TestApplicationException(TestAppErrorCode.BlerTimedOutBecauseDidNotReachSpecifiedBlocksToMeasureInSpecifiedTime);
                            }
                            else
                            {
                                // Save BLER result
                                blerFinalReading = blerCurrentRaw;

                                // Update single carrier or carrier aggregation throughput states
                                if (parameters.CaSccBand == RfBand.NONE)
                                {
                                    this.DownlinkThroughput = this.getDownlinkBlerReportCmd.Throughput;
                                }
                                else if (this.getAllDownlinksBlerReportCmd.NumberOfCarriers > carrierIndex)
                                {
                                    this.DownlinkThroughput = this.getAllDownlinksBlerReportCmd.Throughput[carrierIndex];
                                }

                                // Exit from BLER measurement loop
                                completedMeasurements = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                measurementFailure = ex;
            }

            return measurementFailure;
        }

        /// <summary>
        /// Measure the BLER
        /// </summary>
        /// <returns></returns>
        public Exception MeasureBler()
        {
            // Declare local variable for communication status
            Exception measurementFailure = null;

            // Declare variables
            double blerCurrentRaw = 100.00;
            double blerLowLimit95Pct = double.MinValue;
            double blerHighLimit95Pct = double.MinValue;
            bool meets95PctConfidenceLimit = false;
            bool completedMeasurements = false;
            uint totalBlockErrors = 0;
            uint totalBlocksReceived = 0;
            int totalReadingCount = 0;
            // This value is a block count, compared with totalBlocksReceived, not a time.
            int maxInitialPhoneSetupSettlingCount = 100;
            bool previouslyResetBlerTimerDueInitialFailure = false;
            int carrierIndex = 1;
            try
            {
                // Reset report and timers to start measurements
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring BLER...", TraceEventType.Information);
                this.ResetBlerReport();

                // BLER measurement loop
                while (completedMeasurements == false)
                {
                    if (parameters.CaSccBand == RfBand.NONE)
                    {
                        // Single Carrier scenario to get simple single carrier numbers.
                        getDownlinkBlerReportCmd.Execute(devicePortNumber, deviceInterfaceType);
                        totalBlockErrors = getDownlinkBlerReportCmd.TotalBlockErrors;
                        totalBlocksReceived = getDownlinkBlerReportCmd.TotalBlocksReceived;
                    }
                    else
                    {
                        // Carrier Aggregation scenario to get single carrier numbers from single carrier results that are returned in a multi-carrier format.
                        getAllDownlinksBlerReportCmd.Execute(devicePortNumber, deviceInterfaceType);

                        // Normally dump the Multi-carrier summaries to the log file along with the single carrier outputs; so still need to log Multi-carrier results Below.
                        // But note that normally the below log entries are printed, so these are NOT verbose and NOT debug only since they show the carrier info that we normally want to see.
                        Testapplication.Logger.LogMessage(logEquipName, "BLER", "CarrierIndex\tCarrierID#\tTotalBlockErrors\tTotalBlocks\tThroughput(bps)", TraceEventType.Information);
                        for (int it = 0; it < getAllDownlinksBlerReportCmd.MaximumNumberOfCarriers; it++)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                                it, getAllDownlinksBlerReportCmd.CarrierId[it], getAllDownlinksBlerReportCmd.TotalBlockErrors[it], getAllDownlinksBlerReportCmd.TotalBlocksReceived[it], getAllDownlinksBlerReportCmd.Throughput[it]), TraceEventType.Information);

                        }
                        totalBlockErrors = getAllDownlinksBlerReportCmd.TotalBlockErrors[carrierIndex];
                        totalBlocksReceived = getAllDownlinksBlerReportCmd.TotalBlocksReceived[carrierIndex];
                    }

                    // Calculate the current BLER
                    blerCurrentRaw = ((double)totalBlockErrors / (double)totalBlocksReceived) * 100;
                    totalReadingCount++; //start with totalReadingCount =1 as first reading

                    // Check if measuring confidence interval
                    if (parameters.Bler95PctConfidenceState == OnOffState.On)
                    {
                        // Calculate the confidence interval
                        try
                        {
                            Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out blerLowLimit95Pct, out blerHighLimit95Pct, (int)totalBlockErrors, (int)totalBlocksReceived, 0.95);
                            blerLowLimit95Pct = blerLowLimit95Pct * 100.0; //scale to BLER % limits (i.e. 0.005 scaled to 0.5%)
                            blerHighLimit95Pct = blerHighLimit95Pct * 100.0; //scale to BLER % limits (i.e. 0.005 scaled to 0.5%)

                            // Check if certain high limit of interval meets BLER upper spec limit
                            if (blerHighLimit95Pct <= parameters.BlerSpec[parameters.DownlinkPowerIndex].HighLimit)
                            {
                                meets95PctConfidenceLimit = true;
                            }
                        }
                        catch (System.InvalidOperationException hardwareEx)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("ConfidenceInterval error: {0}", hardwareEx.Message), TraceEventType.Error);
                            meets95PctConfidenceLimit = false;
                        }

                        // Log BLER measurement information
                        if (parameters.CaSccBand == RfBand.NONE)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1} | 95%ConfidenceBlerLowValue = {2:0.00}% | 95%ConfidenceBlerHighValue = {3:0.00}% | 95%ConfidenceMet = {4}",
                                blerCurrentRaw, getDownlinkBlerReportCmd.ToString(), blerLowLimit95Pct, blerHighLimit95Pct, meets95PctConfidenceLimit), TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1} | 95%ConfidenceBlerLowValue = {2:0.00}% | 95%ConfidenceBlerHighValue = {3:0.00}% | 95%ConfidenceMet = {4}",
                                blerCurrentRaw, getAllDownlinksBlerReportCmd.ToString(carrierIndex), blerLowLimit95Pct, blerHighLimit95Pct, meets95PctConfidenceLimit), TraceEventType.Information);
                        }
                    }
                    else //if not 95% confidence, then show blers without 95% confidence values.  Used mainly for debug purposes...
                    {
                        if (parameters.CaSccBand == RfBand.NONE)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1}", blerCurrentRaw, getDownlinkBlerReportCmd.ToString()), TraceEventType.Information);
                        }
                        else
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER Summary: BLER = {0:0.00}% | {1}", blerCurrentRaw, getAllDownlinksBlerReportCmd.ToString(carrierIndex)), TraceEventType.Information);
                        }
                    }

                    // Check if BLER does not exceed the specification and thus BLER measurement is complete
                    if (meets95PctConfidenceLimit || totalBlocksReceived >= parameters.BlerBlocksToMeasure)
                    {
                        // Save BLER result
                        BlerFinalReading = blerCurrentRaw;

                        // Update single carrier or carrier aggregation throughput states
                        if (parameters.CaSccBand == RfBand.NONE)
                        {
                            this.DownlinkThroughput = this.getDownlinkBlerReportCmd.Throughput;
                        }
                        else if (this.getAllDownlinksBlerReportCmd.NumberOfCarriers > carrierIndex)
                        {
                            this.DownlinkThroughput = this.getAllDownlinksBlerReportCmd.Throughput[carrierIndex];
                        }

                        // Exit from BLER measurement loop
                        completedMeasurements = true;
                    }

                    // First handle initial "settling" blocks (one time only) in which BLER exceeds the high limit.
                    if (!previouslyResetBlerTimerDueInitialFailure && 
                        !completedMeasurements && 
                        blerCurrentRaw > parameters.BlerSpec[parameters.DownlinkPowerIndex].HighLimit && 
                        totalBlocksReceived >= maxInitialPhoneSetupSettlingCount)
                    {
                        //if current reading is failing and BLER test is getting to or beyond the specified max settling blocks (i.e. 100 blocks), then result will be considered a settling reading; so initiate reset BLER timer as per below before going further in poll loop to test for failing BLER that is not transient.
                        Testapplication.Logger.LogMessage(logEquipName, "BLER", string.Format("BLER is initially failing at block count of {0} which is just after the max settling block count of {1} so these initial blocks are considered for phone setup settling blocks; so resetting block count.",
                            totalBlocksReceived, maxInitialPhoneSetupSettlingCount), TraceEventType.Information);
                        this.ResetBlerReport();

                        // Make sure this reset only occurs once in certain period when test is initially settling in.
                        previouslyResetBlerTimerDueInitialFailure = true;
                    }
                    else // go again
                    {
                        // Check if BLER has been running for 15 seconds and no blocks have been measured
                        if (this.BlerTimer.ElapsedMilliseconds > 15 * 1000 && totalBlocksReceived == 0)
                        {
                            throw new TestApplicationException(TestAppErrorCode.NoBlerMeasuremenAvailableBecauseDutIsNotReportingAnyBlocksMeasured);
                        }

                        // Check if BLER has been running for 30 seconds
                        else if (this.BlerTimer.ElapsedMilliseconds > 30 * 1000)
                        {
                            // Check if BLER does not exceed the specification and thus BLER measurement is complete
                            if (blerCurrentRaw <= parameters.BlerSpec[parameters.DownlinkPowerIndex].HighLimit)
                            {
                                throw new TestApplicationException(TestAppErrorCode.BlerTimedOutBecauseDidNotReachSpecifiedBlocksToMeasureInSpecifiedTime);
                            }
                            else
                            {
                                // Save BLER result
                                BlerFinalReading = blerCurrentRaw;

                                // Update single carrier or carrier aggregation throughput states
                                if (parameters.CaSccBand == RfBand.NONE)
                                {
                                    this.DownlinkThroughput = this.getDownlinkBlerReportCmd.Throughput;
                                }
                                else if (this.getAllDownlinksBlerReportCmd.NumberOfCarriers > carrierIndex)
                                {
                                    this.DownlinkThroughput = this.getAllDownlinksBlerReportCmd.Throughput[carrierIndex];
                                }

                                // Exit from BLER measurement loop
                                completedMeasurements = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                measurementFailure = ex;
            }

            return measurementFailure;
        }

        /// <summary>
        /// RSSI measurement methods
        /// </summary>
        /// <returns></returns>
        public override Exception MeasureRssi()
        {
            // Declare local variables
            Exception measurementFailure = null;

            try
            {
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring RSSI...", TraceEventType.Information);

                // Enhance processing of measured readings, if needed
                if (parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec ||
                    parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec)
                {
                    // The limits are replaced only when the criteria check against a spec and more
                    // than one RSSI spec entry exists. Otherwise the existing RssiMeasureProcess
                    // and its limits are used as they are.
                    if (parameters.RssiSpec.Length > 1)
                    {
                        // Update the parameters with correct high/low limits
                        MeasureProcessing.MeasureProcessParameters rssiMeasureProcessParams = parameters.RssiMeasureProcess;
#pragma warning disable 0618
                        Torlalio.Log.Critical(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("get RssiSpec[{0}]", parameters.LimitIndex));
#pragma warning restore 0618
                        rssiMeasureProcessParams.LimitMeasCode = parameters.RssiSpec[parameters.LimitIndex].MeasCode;
                        rssiMeasureProcessParams.HighLimit = parameters.RssiSpec[parameters.LimitIndex].HighLimit;
                        rssiMeasureProcessParams.LowLimit = parameters.RssiSpec[parameters.LimitIndex].LowLimit;

                        // Recreate the measurement processing object
                        RssiMeasureProcess = new MeasureProcessing.MeasureProcess(rssiMeasureProcessParams);
                    }
                }

                // Select which Rx chain to use for RSSI measurement
                if (parameters.CaSccBand == RfBand.NONE)
                {
                    // Rx chain 0 is used for main and 1 for diversity. Any other ReceiverPath
                    // leaves RxChain at the value from the previous call.
                    if ((parameters.ReceiverPath == ReceiverPath.Main) || (parameters.ReceiverPath == ReceiverPath.MainWithNoDiversity))
                    {
                        getDownlinkLevelCmd.RxChain = 0x00;
                    }
                    else if (parameters.ReceiverPath == ReceiverPath.Diversity)
                    {
                        getDownlinkLevelCmd.RxChain = 0x01;
                    }
                }
                else  // Carrier Aggregation uses Main
                {
                    // With a secondary carrier configured, RSSI is always read on chain 0,
                    // whatever ReceiverPath says.
                    getDownlinkLevelCmd.RxChain = 0x00;
                }

                // Clear the measurement
                RssiMeasureProcess.ClearMeasurement();

                // Start the measurement
                do
                {
                    // Measure the response from the mobile
                    getDownlinkLevelCmd.Execute(devicePortNumber, deviceInterfaceType);
                    RssiMeasureProcess.ProcessNextReading(getDownlinkLevelCmd.RxLevel);
                } while (!RssiMeasureProcess.MeasurementDone);

                // Check for unstable readings
                if (RssiMeasureProcess.ReadingsUnstable)
                {
                    throw new TestApplicationException(TestAppErrorCode.UnstableRSSIMeasurementObtained, "RSSI measurement is unstable");
                }
            }
            catch (Exception ex)
            {
                measurementFailure = ex;
            }

            return measurementFailure;
        }
        #endregion

        /// <summary>
        /// The connection and Rx chain are left in place. Only the handoff record and any secondary
        /// carrier are undone, so the next DoHardHandoff performs a fresh handoff on the live
        /// connection.
        /// </summary>
        public override void CleanUpAfterFail()
        {
            try
            {
                // Clean up SCC, if activated
                // Leave Set Rx Chain as is & keep LTE connection.
                LastHandoffExecuted = null;

                if (LastCaSccEnableExecuted != null)
                {
                    Testapplication.Logger.LogMessage(logEquipName, "Connect", "Disabling DUT carrier aggregation secondary component carrier...", TraceEventType.Information);
                    // The record is cleared before the disable, so a failed disable is not tried
                    // again on the next cleanup.
                    LastCaSccEnableExecuted = null;
                    disableSecondaryCellCmd.Execute(devicePortNumber, deviceInterfaceType);
                    Testapplication.Logger.LogMessage(logEquipName, "Connect", "Disabled DUT carrier aggregation secondary component carrier.", TraceEventType.Information);
                }
            }
            catch (Exception ex)
            {
                Testapplication.Logger.LogMessage(logEquipName, "CleanUpAfterFail", "Warning - following error occurred during CleanUpAfterFail: " + ex.Message, TraceEventType.Warning);
            }
        }

    }
}
