namespace BriveDor
{
    using System;
    using System.Diagnostics;
    using ZendaZa;
    using Pritatro.NexTestEquipment.TestSet;
    using QualcommCommands;
    using testapplication;
    using testcommandsharp;

    /// <summary>
    /// Class to control TD-SCDMA non-signaling on a Qualcomm platform.
    /// </summary>
    public class QualcommTdscdmaNonsignaling : TdscdmaNonsignaling
    {
        /// <summary>
        /// Same reference as the base-class parameters; kept typed so Qualcomm-specific fields are
        /// reachable without casts.
        /// </summary>
        protected QualcommTdscdmaNonsignalingParameters parameters;

        #region Commands

        protected TdscdmaNonSignalingAcquireCell acquireCellCmd;
        protected TdscdmaNonSignalingConfigureTfcs configureTfcsCmd;
        protected TdscdmaNonSignalingDropAllRequests dropAllRequestsCmd;
        protected TdscdmaNonSignalingEventStatusClear eventStatusClearCmd;
        protected TdscdmaNonSignalingGetDownlinkLevel getDownlinkLevelCmd;
        protected TdscdmaNonSignalingRmcDchSetup rmcDchSetupCmd;
        protected TdscdmaNonSignalingSetUplinkPower setUplinkPowerCmd;
        protected TdscdmaNonSignalingStart startCmd;
        protected TdscdmaNonSignalingStop stopCmd;
        protected TdscdmaNonSignalingWaitForEvent waitForEventCmd;
        protected QualcommCommands.LoggingConfiguration loggingConfigCmd;
        protected SingleEndedBerConfig berConfigCmd;
        protected SingleEndedBerStartLogging berStartLoggingCmd;
        protected SingleEndedBerStopLogging berStopLoggingCmd;
        protected SingleEndedBerLog berLog;
        protected SingleEndedBerClearSyncStatus berClearSyncStatusCmd;
        protected SingleEndedBerGetSyncStatus berGetSyncStatusCmd;

        #endregion

        /// <summary>
        /// Last handoff executed.  This is to check whether full handoff is required or not.
        /// For example, if just changing power but handoff command was not executed, no handoff is done and will see previous classes
        /// left the device (or other devices [GSM or TD-SCDMA]) in the non-signaling call so power can be changed; however, if previous
        /// call was established then a full handoff is done.
        /// </summary>
        public static TdscdmaNonSignalingRmcDchSetup LastHandoffExecuted = null;
        /// <summary>
        /// Instance field, reset and started at the top of every MeasureBer call; it drives the 10
        /// s no-bits check and the 30 s overall BER timeout.
        /// </summary>
        private Stopwatch BerTimer = new Stopwatch();

        public QualcommTdscdmaNonsignaling(QualcommTdscdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            // Parameters are read unchecked in most methods below, so a null here only survives
            // until the first connect or measure call.
            this.parameters = inputParameters;

            if (this.parameters != null)
            {
                this.parameters.ArbFileChipsetSuffix = "QC";
            }

            this.acquireCellCmd = new TdscdmaNonSignalingAcquireCell();
            this.configureTfcsCmd = new TdscdmaNonSignalingConfigureTfcs();
            this.dropAllRequestsCmd = new TdscdmaNonSignalingDropAllRequests();
            this.eventStatusClearCmd = new TdscdmaNonSignalingEventStatusClear();
            this.getDownlinkLevelCmd = new TdscdmaNonSignalingGetDownlinkLevel();
            this.rmcDchSetupCmd = new TdscdmaNonSignalingRmcDchSetup();
            this.setUplinkPowerCmd = new TdscdmaNonSignalingSetUplinkPower();
            this.startCmd = new TdscdmaNonSignalingStart();
            this.stopCmd = new TdscdmaNonSignalingStop();
            this.waitForEventCmd = new TdscdmaNonSignalingWaitForEvent();
            // Shared by every wait in this class; each caller sets Event before Execute, so the
            // event in use is whatever was set last.
            this.waitForEventCmd.Timeout = 5000;
            this.loggingConfigCmd = new QualcommCommands.LoggingConfiguration();
            this.berConfigCmd = new SingleEndedBerConfig();
            this.berStartLoggingCmd = new SingleEndedBerStartLogging();
            this.berStopLoggingCmd = new SingleEndedBerStopLogging();
            this.berLog = new SingleEndedBerLog();
            this.berClearSyncStatusCmd = new SingleEndedBerClearSyncStatus();
            this.berGetSyncStatusCmd = new SingleEndedBerGetSyncStatus();
        }

        public override void EstablishConnection()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Establishing non-signaling connection...", TraceEventType.Information);

            // Order matters: layer 1 must be running before cell acquisition, and the cell must be
            // acquired before the RMC channel setup waits for PRACH.
            this.StartTdscdmaLayerOneTasks();
            this.AcquireTdscdmaCellDownlink();
            // Channel 0 marks the setup that follows acquisition; EstablishPhysicalChannel then
            // records the configured downlink channel instead of 0 in LastHandoffExecuted.
            this.EstablishPhysicalChannel(0);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Non-signaling connection completed.", TraceEventType.Information);

            // Set only after all three steps succeed; any exception above leaves the previous
            // ActiveConnection in place.
            Nonsignaling.ActiveConnection = this;
        }

        private void StartTdscdmaLayerOneTasks()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Starting TD-SCDMA physical layer 1 tasks...", TraceEventType.Information);

            // Cleared so the channel setup that follows always runs a full handoff after layer 1
            // restarts.
            LastHandoffExecuted = null;

            bool retryTestCommand = false;

            try
            {
                this.startCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
            }
            catch (TestCommandException e)
            {
                // Only this response code triggers the stop/start retry; any other
                // TestCommandException is swallowed and the code goes on to wait for
                // LAYER_1_COMMAND_COMPLETE.
                if (e.ResponseCode == QualcommCommands.ResponseCode.TestCommandError) //148
                {
                    retryTestCommand = true;
                }
            }

            if (retryTestCommand == true) // Retry a stop/start commands exchange.  Do this when the radio was already in a call; see the ResponseCode check above.
            {
                Testapplication.Logger.LogMessage(logEquipName, "Connect", "Start TD-SCDMA physical layer 1 command respone status byte indicated command failed which happens if TD-SCDMA layer 1 was already running; so will stop TD-SCDMA layer 1 first and then restart TD-SCDMA layer 1.", TraceEventType.Warning);

                // TerminateConnection also clears ActiveConnection and LastHandoffExecuted and
                // waits for ACTION_TIME_COMPLETE before the restart.
                this.TerminateConnection(); //Stop Tdscdma layer 1 so can Start TD-SCDMA layer 1 again below

                WaitMonitor.Wait(50, "Delay after stopping TD-SCDMA layer 1 and just before restarting layer 1 again.");  

                // Not wrapped in a try; a second failure propagates to the caller.
                this.startCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType); //Restart layer 1

                WaitMonitor.Wait(50, "Delay after restarting TD-SCDMA layer 1 and just before acquiring the downlink.");
            }

            this.waitForEventCmd.Event = FTM_TDSCDMA_BER_EVENT_STATUS_Enum.LAYER_1_COMMAND_COMPLETE;
            this.waitForEventCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Started TD-SCDMA physical layer 1 tasks.", TraceEventType.Stop);
        }

        private void AcquireTdscdmaCellDownlink()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Acquiring TD-SCDMA cell downlink for DL channel:" + this.parameters.DownlinkChannel, TraceEventType.Information);

            this.acquireCellCmd.DownlinkChannel = this.parameters.DownlinkChannel;
            this.acquireCellCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
   
            this.waitForEventCmd.Event = FTM_TDSCDMA_BER_EVENT_STATUS_Enum.MAIN_EVENT_RX_CHAIN_CONFIG_COMPLETE;
            this.waitForEventCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Acquired TD-SCDMA cell downlink.", TraceEventType.Stop);
        }
       
        private void EstablishPhysicalChannel(ushort downlinkChannel)
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Establishing TD-SCDMA physical channel...", TraceEventType.Information);

            this.rmcDchSetupCmd.DownlinkChannel = downlinkChannel;

            // Any other DpchType leaves RMC at whatever value the command already held.
            if (this.parameters.DpchType == Pritatro.NexTestEquipment.TestSet.TdscdmaChannelType.TestLoop1)
            {
                this.rmcDchSetupCmd.RMC = TdscdmaNonSignalingRmcDchSetup.RmcType.TestLoop1;
            }
            else if (this.parameters.DpchType == Pritatro.NexTestEquipment.TestSet.TdscdmaChannelType.TestLoop2)
            {
                this.rmcDchSetupCmd.RMC = TdscdmaNonSignalingRmcDchSetup.RmcType.TestLoop2;
            }

            this.rmcDchSetupCmd.DownlinkTimeslot = (byte)this.parameters.DownlinkTimeslot;
            this.rmcDchSetupCmd.UplinkTimeslot = (byte)this.parameters.UplinkTimeslot;
            this.rmcDchSetupCmd.UplinkMaxPower = 30; //Full power
            this.rmcDchSetupCmd.UplinkTpcStepSize = (TdscdmaNonSignalingRmcDchSetup.TpcStepSize)this.parameters.PowerControlStepSize;

            //Only do complete handoff if current settings are different than last handoff command executed
            if (rmcDchSetupCmd.CompareTo(QualcommTdscdmaNonsignaling.LastHandoffExecuted) != 0)
            {
                this.rmcDchSetupCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType); 
                this.waitForEventCmd.Event = FTM_TDSCDMA_BER_EVENT_STATUS_Enum.PRACH_INIT_TX_COMPLETE;
                this.waitForEventCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

                if (downlinkChannel == 0) //If acquire (was 0 since just acquired) then record the configured downlink channel for the RMC setup
                {
                    // Done after Execute, so the stored copy matches what a later DoHardHandoff to
                    // the same channel builds, and that handoff compares equal and is skipped.
                    this.rmcDchSetupCmd.DownlinkChannel = this.parameters.DownlinkChannel;
                }

                // Cloned because rmcDchSetupCmd is reused and changed on the next call; storing
                // the reference would make the comparison always equal.
                QualcommTdscdmaNonsignaling.LastHandoffExecuted = (TdscdmaNonSignalingRmcDchSetup)this.rmcDchSetupCmd.Clone();

                WaitMonitor.Wait(100, "Wait after handoff"); // The layer 1 that handled the handoff acknowledgement does more processing after sending the event; so wait a little bit
            }

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Established TD-SCDMA physical channel.", TraceEventType.Stop);
        }

        public override void DoHardHandoff()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Performing hard handoff to band " + this.parameters.Band.ToString() + ", downlink channel " + this.parameters.DownlinkChannel.ToString() + "...", TraceEventType.Information);

            this.EstablishPhysicalChannel(this.parameters.DownlinkChannel);

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Hard handoff to band " + parameters.Band.ToString() + ", downlink channel " + parameters.DownlinkChannel + " completed.", TraceEventType.Stop);
        }

        public override void TerminateConnection()
        {
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Terminating connection...", TraceEventType.Information);
            // Cleared before the stop command so a failed stop still forces a full handoff next
            // time.
            QualcommTdscdmaNonsignaling.LastHandoffExecuted = null;

            Nonsignaling.ActiveConnection = null;

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Stopping TD-SCDMA physical layer 1 tasks...", TraceEventType.Information);
            this.stopCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
            // Timeout is set again here; the constructor's 5000 is the only other place it is set.
            this.waitForEventCmd.Timeout = 5000;
            this.waitForEventCmd.Event = FTM_TDSCDMA_BER_EVENT_STATUS_Enum.ACTION_TIME_COMPLETE;
            this.waitForEventCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Stopped TD-SCDMA physical layer 1 tasks.", TraceEventType.Stop);

            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Connect", "Terminate connection has completed.", TraceEventType.Stop);
        }

        public override void ConfigureUplink()
        {
            ConfigureUplinkPower();
        }
        
        public void ConfigureUplinkPower()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", string.Format("Configuring uplink power to uplink power control state '{0}' and level '{1}'...", parameters.UplinkPowerControlState, parameters.ExpectedUplinkMobilePower), TraceEventType.Information);

            // A state other than On or Off leaves PowerControlMode unchanged from the previous
            // call.
            if (parameters.UplinkPowerControlState == OnOffState.On)
            {
                this.setUplinkPowerCmd.PowerControlMode = TdscdmaNonSignalingSetUplinkPower.PowerControlModeType.Closed;
            }
            else if (parameters.UplinkPowerControlState == OnOffState.Off)
            {
                this.setUplinkPowerCmd.PowerControlMode = TdscdmaNonSignalingSetUplinkPower.PowerControlModeType.Open;
            }

            // Bit-pattern overrides apply only in open loop; in closed loop the expected uplink
            // power is always used.
            if ((parameters.UplinkPowerControlState == OnOffState.Off) && (parameters.UplinkPowerControl == PowerControlBitsPattern.AllUpCommands)) // If open loop setting AND power up all bits pattern ('1's) then use max power (30 dBm)
            {
                this.setUplinkPowerCmd.PowerLevel = 30;
            }
            else if ((parameters.UplinkPowerControlState == OnOffState.Off) && (parameters.UplinkPowerControl == PowerControlBitsPattern.AllDownCommands)) // If open loop setting AND power down all bits pattern ('0's) then use min power (-60 dBm)
            {
                this.setUplinkPowerCmd.PowerLevel = -60; 
            }
            else
            {
                this.setUplinkPowerCmd.PowerLevel = parameters.ExpectedUplinkMobilePower;
            }
            
            this.setUplinkPowerCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

            WaitMonitor.Wait(75, "Allow for settling of the uplink config; cannot use power polling because there can be energy outside channel bandwidth that needs to still settle (which can affect ACLR)");

            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Configured uplink power completed.", TraceEventType.Stop);
        }
        
        public override void ReadDutReportLogs()
        {
            QualcommCommands.TdscdmaAgcFtmLog dutReportLog = new QualcommCommands.TdscdmaAgcFtmLog();
            QualcommTest.EnableFtmLogging(log_FTM2_id_enum.UMTS_AGC_LOG, loggingConfigCmd);

            // Blocks up to 30000 ms for the AGC log packet; FTM logging is enabled just before so
            // the packet is produced.
            dutReportLog.ExecuteAsynchronousRead(30000);

            Testapplication.Logger.LogMessage(logEquipName, "DutReport", dutReportLog.ToString(QualcommCommands.FtmLog.LogOutputSpecifier.DutReportLogPacket), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", dutReportLog.ToString(QualcommCommands.FtmLog.LogOutputSpecifier.AgcLogPacket), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", dutReportLog.ToString(QualcommCommands.FtmLog.LogOutputSpecifier.LogPacketSummary), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", dutReportLog.ToString(QualcommCommands.FtmLog.LogOutputSpecifier.TransmitterRelatedParameters), TraceEventType.Information);
            Testapplication.Logger.LogMessage(logEquipName, "DutReport", dutReportLog.ToString(QualcommCommands.FtmLog.LogOutputSpecifier.ReceiverRelatedParameters), TraceEventType.Information);

            // Not reached if the read throws, so UMTS_AGC_LOG logging would stay enabled.
            QualcommTest.DisableFtmLogging(log_FTM2_id_enum.UMTS_AGC_LOG, loggingConfigCmd);
        }
        
        public override void MeasureDownlinkRxQuality()
        {
            this.DownlinkRxQualityMeasurementFailure = null;

            if (this.parameters.MeasureRssi == YesNoParameter.Yes)
            {
                this.DownlinkRxQualityMeasurementFailure = this.MeasureRssi();
            }

            // BER runs only when RSSI passed or was skipped; an RSSI failure leaves
            // BerFinalReading unchanged.
            if ((this.DownlinkRxQualityMeasurementFailure == null) && (this.parameters.MeasureBer == YesNoParameter.Yes))
            {
                double berFinalReading = 100.0;
                this.DownlinkRxQualityMeasurementFailure = MeasureBer(this.parameters.BerBitsToMeasure, this.parameters.Ber95PctConfidenceState, out berFinalReading);
                this.BerFinalReading = berFinalReading;
            }
        }

        /// <summary>
        /// Returns the failure instead of throwing. berFinalReading stays 100.0 (fail) unless the
        /// loop completes; for example, 12 errors in 10000 bits gives 0.12.
        /// </summary>
        public Exception MeasureBer(int bitsToMeasure, OnOffState ber95PctConfidenceState, out double berFinalReading)
        {
            Exception failureException = null;
            double berInPercent = 100.0;
            berFinalReading = 100.0; // Default to 100.0 (100% errors; i.e. fail)
            double confidenceIntervalLowBound = Double.MinValue;
            // MinValue marks bounds not yet computed; the log shows it when the confidence
            // calculation throws on the first pass.
            double confidenceIntervalHighBound = Double.MinValue;
            bool confidenceMet = false;
            bool measurementComplete = false;
            int totalBitsMeasured = 0;
            int totalBitsErrored = 0;
            int logCount = 0;
            Stopwatch BerInitSettlingTimer = new Stopwatch();
            int maxBerInitTimeInMsec = 500; // Started with 150msec (just above spec or 125msec + 20msec to allow for margin and time spent reading and testing just after first being in this loop) but then expanded to account for extra & variable time needed to first switch expectd channels broadband power into the external LPF module (that can add a second to the settle time so time it differently).

            try
            {
                // Start reporting of BER
                ConfigureAndStartSingleEndedBer();

                // Clear out the Sync Status Data counts if the log packet is being used to coordinate reading.
                if (this.parameters.BerCoordination == EventCoordination.Synchronous)
                {
                    // Synchronous mode reads running counters from the device, so they are zeroed
                    // before the first read.
                    this.berClearSyncStatusCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
                }

                // Start the BER timeout stopwath
                BerTimer.Reset();
                BerTimer.Start();

                // Start BER Hysteresis setup timing (due to filters, etc.)
                BerInitSettlingTimer.Start();

                // Start reading the reporting
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring BER...", TraceEventType.Information);
                while (measurementComplete == false)
                {
                    if (this.DownlinkRxQualityMeasurementAbort)
                    {
                        throw new TestApplicationException(TestAppErrorCode.DownlinkRxQualityThreadWasAborted, "", TraceEventType.Critical);
                    }

                    if (this.parameters.BerCoordination == EventCoordination.Asynchronous)
                    {
                        this.berLog.ExecuteAsynchronousRead();
                        totalBitsErrored += this.berLog.TotalBitErrors;
                        totalBitsMeasured += this.berLog.TotalBits;
                    }
                    else if (this.parameters.BerCoordination == EventCoordination.Synchronous)
                    {
                        this.berGetSyncStatusCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
                        totalBitsErrored = (int)this.berGetSyncStatusCmd.TotalBitErrors;
                        totalBitsMeasured = (int)this.berGetSyncStatusCmd.TotalBits;
                    }

                    // On the first reads totalBitsMeasured may be 0, giving NaN (0/0) or Infinity;
                    // NaN fails every limit comparison below and Infinity exceeds the limit.
                    berInPercent = (((double)totalBitsErrored / (double)totalBitsMeasured) * 100.0);

                    logCount++;

                    if (ber95PctConfidenceState == OnOffState.On)
                    {
                        try
                        {
                            // Uses the cumulative counts, so the interval narrows as bits
                            // accumulate; ending early on an upper bound at or under the limit can
                            // stop well before bitsToMeasure.
                            Pritatro.DraleBex.Calc.ConfidenceInterval.Get(out confidenceIntervalLowBound, out confidenceIntervalHighBound, totalBitsErrored, totalBitsMeasured, 0.95); // Get the 95% Confidence interval range
                            confidenceIntervalLowBound = confidenceIntervalLowBound * 100; // Convert from fractional to percent
                            confidenceIntervalHighBound = confidenceIntervalHighBound * 100; // Convert from fractional to percent

                            // If the 95% Confidence probability upper bound is under or at the Pass / Fail Limit, then the measurement is done
                            if (confidenceIntervalHighBound <= this.parameters.BerSpec[this.parameters.DownlinkPowerIndex].HighLimit)
                            {
                                confidenceMet = true;
                            }
                        }
                        catch (System.InvalidOperationException ex)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BER", string.Format("ConfidenceInterval error: {0}", ex.Message), TraceEventType.Error);
                            confidenceMet = false;
                        }

                        Testapplication.Logger.LogMessage(logEquipName, "BER", string.Format("BER Cummulative Summary: BER = {0:0.00}% | TotalBitErrors = {1} | TotalBits = {2} | 95%ConfidenceBerLowValue = {3:0.00}% | 95%ConfidenceBerHighValue = {4:0.00}% | 95%ConfidenceMet = {5}", berInPercent, totalBitsErrored, totalBitsMeasured, confidenceIntervalLowBound, confidenceIntervalHighBound, confidenceMet), TraceEventType.Information);
                    }
                    else
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "BER", string.Format("BER Cummulative Summary: BER = {0:0.00}% | TotalBitErrors = {1} | TotalBits = {2}", berInPercent, totalBitsErrored, totalBitsMeasured), TraceEventType.Information);
                    }

                    if (this.parameters.BerCoordination == EventCoordination.Asynchronous)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "BER", "BER Summary of log packet #" + logCount.ToString() + ": " + this.berLog.ToString(), TraceEventType.Information);
                        Testapplication.Logger.LogMessage(logEquipName, "BER", "Frame#\tSlot#\tBlock#\tPnState\tTotalBitErrors\tTotalBits", TraceEventType.Information);
                        for (int i = 0; i < this.berLog.NumberOfSamples; i++)
                        {
                            Testapplication.Logger.LogMessage(logEquipName, "BER", this.berLog.ToString(i), TraceEventType.Information);
                        }
                    }

                    // Either the confidence bound passed or enough bits were read; for example,
                    // 10000 bits at 1.5% ends with berFinalReading 1.5.
                    if ((confidenceMet == true) || (totalBitsMeasured >= bitsToMeasure))
                    {
                        measurementComplete = true;
                        berFinalReading = berInPercent;
                    }

                    // ALWAYS TO THIS LAST: Don't consider an extreme + out of spec early reading for "failed", check if this is an initial (less than max hysteresis time) and re-set the measurement if so
                    // Use case: this is needed in case the DUT is reports an extreme BER only at the very beginning as the CMW filters & establishes & settles a received signal.
                    // Throw out these early, out-of-PASS-limit & extreme readings and re-start totals
                    if ((measurementComplete == false) && (berInPercent > this.parameters.BerSpec[this.parameters.DownlinkPowerIndex].HighLimit) && (BerInitSettlingTimer.ElapsedMilliseconds < maxBerInitTimeInMsec))
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "BER", string.Format("BER is initially failing and current time of {0}msec is less than max settling time of {1} so these bits are considered setup settling bits; so resetting total bits and errors counts to throw these bits out.", BerInitSettlingTimer.ElapsedMilliseconds, maxBerInitTimeInMsec), TraceEventType.Information);

                        totalBitsErrored = 0;
                        totalBitsMeasured = 0;

                        // Re-clear the Sync Status Data counts if the log packet is being used to coordinate reading
                        if (this.parameters.BerCoordination == EventCoordination.Synchronous)
                        {
                            this.berClearSyncStatusCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
                        }
                    }
                    else
                    {
                        // Checked only when no settling reset happened on this pass.
                        if ((BerTimer.ElapsedMilliseconds > 10000) && (totalBitsMeasured == 0)) // Total bits in 10 seconds not updating so throw error  DUT is not responding with BER log updates!
                        {
                            throw new TestApplicationException(TestAppErrorCode.NoBerMeasuremenAvailableBecauseDutIsNotReportingAnyBitsMeasured, "", TraceEventType.Error);    
                        }   
                        else if (BerTimer.ElapsedMilliseconds > 30000) // 30 sec timeout and bits to measure never met (a.k.a "timer expired")
                        {
                            // A passing BER on timeout is an error because too few bits were
                            // measured; a failing BER on timeout is a real result.
                            if (berInPercent <= this.parameters.BerSpec[this.parameters.DownlinkPowerIndex].HighLimit) // If BER in PASS, throw error because didnt't get enough bits in time
                            {
                                throw new TestApplicationException(TestAppErrorCode.BerTimedOutBecauseDidNotReachSpecifiedBitsToMeasureInSpecifiedTime, "", TraceEventType.Error);
                            }
                            else // BER is bad (above limit) and timer has run out so call it FAIL
                            {
                                berFinalReading = berInPercent;
                                measurementComplete = true;
                            }
                        }
                    }
                }

                // Not reached when an exception is thrown, so async BER logging can remain enabled
                // after a failure or abort.
                if (this.parameters.BerCoordination == EventCoordination.Asynchronous)
                {
                    // Disable BER log reporting
                    StopSingleEndedBer();
                }
            }
            catch (Exception e)
            {
                failureException = e;
            }

            return failureException;
        }

        public void ConfigureAndStartSingleEndedBer()
        {
            Testapplication.Logger.LogMessage(logEquipName, "BER", "Configuring and starting single-ended BER reporting...", TraceEventType.Information);

            // Configure single-ended BER
            this.berConfigCmd.PnSequence = SingleEndedBerConfig.PnType.Pn15; 
            this.berConfigCmd.InvertPnSequence = SingleEndedBerConfig.InvertMode.InvertOff;
            this.berConfigCmd.BerMode = SingleEndedBerConfig.BerModeType.FTM;
            this.berConfigCmd.AcquisitionThreshold = 20;
            this.berConfigCmd.AcquisitionLostThreshold = 30;

            this.berConfigCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

            // Start single-ended BER reporting
            if (this.parameters.BerCoordination == EventCoordination.Asynchronous)
            {
                // Only asynchronous mode uses the log packets; synchronous mode polls the sync
                // status command instead.
                this.berStartLoggingCmd.ReportCount = 8;
                this.berStartLoggingCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType); 
                
                QualcommTest.EnableFtmLogging(log_FTM2_id_enum.UMTS_BER_LOG, loggingConfigCmd);
            }
            Testapplication.Logger.LogMessage(logEquipName, "BER", "Configured and started single-ended BER reporting.", TraceEventType.Stop);
        }

        public void StopSingleEndedBer()
        {
            Testapplication.Logger.LogMessage(logEquipName, "BER", "Stopping single-ended BER reporting...", TraceEventType.Information);
            this.berStopLoggingCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);

            QualcommTest.DisableFtmLogging(log_FTM2_id_enum.UMTS_BER_LOG, loggingConfigCmd);
        }
        
        #region MeasureMethods
        /// <summary>
        /// Perform "Measure RSSI" test.
        /// </summary>
        public override Exception MeasureRssi()
        {
            Exception failureException = null;
            try
            {
                Testapplication.Logger.LogMessage(logEquipName, "Measure", "Measuring RSSI...", TraceEventType.Information);
                //Set measure process limits
                if (parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.InSpec || parameters.RssiMeasureProcess.MeasureCriteria == MeasureProcessing.MeasureCriteria.StableInSpec)
                {
                    // The alternate-limit override applies only when more than one limit exists;
                    // with a single limit the process built elsewhere is kept.
                    if (parameters.RssiSpec.Length > 1)
                    {
                        // If MeasureProcessParameters is a struct, this is a copy and the
                        // parameters object is not changed.
                        MeasureProcessing.MeasureProcessParameters newParameters = parameters.RssiMeasureProcess;
                        newParameters.LimitMeasCode = parameters.RssiSpec[parameters.LimitIndex].MeasCode;
                        newParameters.HighLimit = parameters.RssiSpec[parameters.LimitIndex].HighLimit;
                        newParameters.LowLimit = parameters.RssiSpec[parameters.LimitIndex].LowLimit;
                        RssiMeasureProcess = new MeasureProcessing.MeasureProcess(newParameters);
                    }
                }
                RssiMeasureProcess.ClearMeasurement();

                //Setup the RX chain:
                if (parameters.ReceiverPath == ReceiverPath.Main || parameters.ReceiverPath == ReceiverPath.MainWithNoDiversity)
                {
                    this.getDownlinkLevelCmd.RxChain = TdscdmaNonSignalingGetDownlinkLevel.RxChainType.Primary;
                }
                else if (parameters.ReceiverPath == ReceiverPath.Diversity)
                {
                    this.getDownlinkLevelCmd.RxChain = TdscdmaNonSignalingGetDownlinkLevel.RxChainType.Diversity;
                }

                do // Measure RSSI until conditions to end measurement are met
                {
                    if (this.DownlinkRxQualityMeasurementAbort)
                    {
                        throw new TestApplicationException(TestAppErrorCode.DownlinkRxQualityThreadWasAborted, "", TraceEventType.Critical);
                    }

                    this.getDownlinkLevelCmd.Execute(Nonsignaling.devicePortNumber, Nonsignaling.deviceInterfaceType);
                    RssiMeasureProcess.ProcessNextReading(getDownlinkLevelCmd.RxLevel);
                    
                } while (RssiMeasureProcess.MeasurementDone == false);

                // Kept even when readings are unstable, so the reading is logged alongside the
                // failure.
                RssiFinalReading = RssiMeasureProcess.FinalMeasurement;

                if (RssiMeasureProcess.ReadingsUnstable)
                {
                    throw new TestApplicationException(TestAppErrorCode.UnstableRSSIMeasurementObtained, "RSSI measurement is unstable", TraceEventType.Error);
                }
            }
            catch (Exception e)
            {
                failureException = e;
            }

            return failureException;
        }
        #endregion
        
        public override void CleanUpAfterFail(Exception failureException)
        {
            try
            {
                // If the particular reason for getting here was a test limit failure AND the user wants to test the power level attempted at an alternate limit then do not tear down the test equipment as the subtest may do another measurement at a different limit after this one fails (this is normal, expected and what the subtest is designed to do!) This pertains to power level alternate limit implementation. This also pertains to mRSSI self-escalation self-alternate limit.
                if (!IsFailureExceptionOnlyLimitFailure(failureException))
                {
                    // Clean up the instrument.
                    Nonsignaling.ActiveConnection = null;

                    // Last handoff executed
                    LastHandoffExecuted = null;
                }
            }
            catch (Exception e)
            { 
                //Ignore failures from CleanUpAfterFail (The way the Arb code works it should not cause measurement artifacts and the device is just power cycled anyways);
                //Just log that this warning occured for debugging need.
                Testapplication.Logger.LogMessage(logEquipName, "CleanUpAfterFail", "Warning - following error occurred during CleanUpAfterFail: " + e.Message, TraceEventType.Warning);
            }
        }
    }
}
