/*
 * Runs a Bluetooth radiated receive measurement. The RF signal generator is set up with a downlink
 * cal factor, the channel, a GMSK waveform chosen by packet type and the downlink level. The
 * device receiver is put into continuous, non-hopping reception on that single channel through
 * diagnostic commands. MeasureSignal then polls test statistics, feeds each average RSSI into a
 * MeasureProcess until it reports done, and sums bit counts along the way. When the cal factor
 * lookup throws, a default -30.00 factor is written to the cal table and the lookup is repeated.
 */
using System;
using testcommandsharp;

namespace BriveDor
{
    public class QualcommBluetoothRadiatedRx : RadiatedRx
    {
        private QualcommBluetoothRadiatedRxParameters parameters;
        protected QualcommCommands.BluetoothRxBurstConfig BluetoothRxBurstConfigCmd;
        protected QualcommCommands.BluetoothRxBurst BluetoothRxBurstCmd;
        protected QualcommCommands.BluetoothTestStats BluetoothTestStatsCmd;
        protected QualcommCommands.BluetoothHCIReset BluetoothStopCmd;
        protected QualcommCommands.LoggingConfiguration LoggingConfigCmd;
        /// <summary>
        /// Running bit totals, reset at the start of each MeasureSignal call and increased once per
        /// statistics reading.
        /// </summary>
        private uint TotalBitErrors;
        private uint TotalBitsReceived;
        private string LogEquipName = testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING;

        // Constructor
        public QualcommBluetoothRadiatedRx(QualcommBluetoothRadiatedRxParameters inputParameters) : base(inputParameters)
        {
            parameters = inputParameters;
            BluetoothRxBurstConfigCmd = new QualcommCommands.BluetoothRxBurstConfig();
            BluetoothRxBurstCmd = new QualcommCommands.BluetoothRxBurst();
            BluetoothTestStatsCmd = new QualcommCommands.BluetoothTestStats();
            BluetoothStopCmd = new QualcommCommands.BluetoothHCIReset();
            LoggingConfigCmd = new QualcommCommands.LoggingConfiguration();
        }

        private string TAG
        {
            get { return GetType().FullName; }
        }

        public override void EnableModule()
        {
            // Enabling the module means configuring the receiver, so the full receiver setup runs
            // here.
            SetupDeviceReceiver();
        }

        public override void DisableModule()
        {
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Disabling the Bluetooth module...", System.Diagnostics.TraceEventType.Start);
            // The reset command goes out first; only then is the diagnostic logging that
            // SetupDeviceReceiver enabled turned off again, using the same mask.
            BluetoothStopCmd.Execute(devicePortNumber, deviceInterfaceType);
            QualcommTest.DisableDiagnosticLogging(LoggingConfigCmd, QualcommCommands.LoggingConfiguration.LoggingLogMask.WLAN, true);
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Disabling the Bluetooth module completed successfully.", System.Diagnostics.TraceEventType.Stop);
        }

        public override void SetupDeviceReceiver()
        {
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Setting up the DUT receiver...", System.Diagnostics.TraceEventType.Start);
            // Logging is turned on before any burst command is sent, and DisableModule turns it
            // off with the same mask.
            QualcommTest.EnableDiagnosticLogging(LoggingConfigCmd, QualcommCommands.LoggingConfiguration.LoggingLogMask.WLAN, true);

            // Configure Rx burst parameters to receive continuously.
            BluetoothRxBurstConfigCmd.NumberOfPackets = 0;
            BluetoothRxBurstConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
            testapplication.WaitMonitor.Wait(100, "Wait after Bluetooth Rx burst config command.");

            // Set up hopping channels to just be the current channel.
            for (int index = 0; index < BluetoothRxBurstCmd.HopChannels.Length; index++)
            {
                BluetoothRxBurstCmd.HopChannels[index] = (byte)parameters.Channel;
            }

            // Configure other parameters
            BluetoothRxBurstCmd.PacketType = parameters.PacketType;
            BluetoothRxBurstCmd.DataWhitening = testcommandsharp.OnOff.Off;
            BluetoothRxBurstCmd.TransmitTxPower = 9;
            BluetoothRxBurstCmd.ReceiverGain = 1;
            // The receiver targets the signal generator's Bluetooth address, so it accepts the
            // packets that generator sends.
            BluetoothRxBurstCmd.TargetDeviceAddress = RfSignalGenerator.IRfSignalGeneratorGetBluetoothMacAddress();
            BluetoothRxBurstCmd.HopingFunctionality = QualcommCommands.BluetoothRxBurst.HopingFunctionalityType.OFF;

            // Issue the command.
            BluetoothRxBurstCmd.Execute(devicePortNumber, deviceInterfaceType);
            testapplication.WaitMonitor.Wait(100, "Wait after Bluetooth Rx burst on command.");
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Setting up the DUT receiver completed successfully.", System.Diagnostics.TraceEventType.Stop);
        }

        public override void InitRfGenerator()
        {
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Initializing the RF signal generator...", System.Diagnostics.TraceEventType.Start);
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(parameters.Signal.ToString());

            // Starts as Double.MinValue and is replaced by reference in
            // LoadCalFactorForCurrentChannel; a failed load throws rather than leaving this value.
            var factor = Double.MinValue;
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.BLUETOOTH, parameters._band.ToString(), parameters._channel.ToString(), ZendaZa.RfDirection.Downlink, ref factor);
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters._band.ToString(), parameters._channel.ToString(), ZendaZa.RfDirection.Downlink, factor);

            RfSignalGenerator.IRfSignalGeneratorSetChannel(parameters.Channel);
            // The waveform name is "Bluetooth_" followed by the packet type enum name, so it must
            // match a waveform the generator knows.
            RfSignalGenerator.IRfSignalGeneratorSetWaveform(ZendaZa.Modulation.GMSK.ToString(), string.Format("Bluetooth_{0}", parameters.PacketType));
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Initializing the RF signal generator completed successfully.", System.Diagnostics.TraceEventType.Stop);
        }

        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            // The channel arrives as a string and is parsed back to int, so a non-numeric channel
            // throws FormatException here.
            factor = this.loadRfCorrections(signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel));
            Moto.Log.Info(this.TAG, "Loaded cal factor :" + factor);
        }

        private double loadRfCorrections(string technology, string band, string rfPath, ZendaZa.RfDirection rfDirection, int channel)
        {
            System.Collections.Generic.List<string> resultSets = new System.Collections.Generic.List<string>();

            try
            {
                // The first lookup only tests whether a factor exists; a throw here leads to
                // writing a default before the retry below.
                resultSets = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);
            }
            catch (Exception ex)
            {
                double defaultTxCalFactor = -30.0;
                double defaultRxCalFactor = -30.0;

                Moto.Log.Error(this.TAG, ex.Message);

                Moto.Log.Info(this.TAG, "No cal factor available in cal file, build default cal factor to set up connection. "
                    + "defaultTxCalFactor:" + defaultTxCalFactor + ",defaultRxCalFactor:" + defaultRxCalFactor);

                // Writes a default only for the requested direction, using the -30.0 value for
                // that direction.
                this.BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, technology, band, channel, rfDirection, defaultTxCalFactor, defaultRxCalFactor);
            }

            resultSets.Clear();

            // The retry is outside the try, so if it still throws, the exception reaches the
            // caller of InitRfGenerator.
            resultSets = this.rfCalTable.GetAllCalFactorForSpecifiedTechAndBandAndChannel(strModel, technology.ToString(), band, (ZendaZa.RfDirection)Enum.Parse(typeof(ZendaZa.RfDirection), rfDirection.ToString()), channel.ToString(), null);

            foreach (var resultItem in resultSets)
            {
                Moto.Log.Info(this.TAG, "Loaded cal factors from cal table for " + band + " " + channel + " is " + resultItem);
            }

            // Uses the second comma field of the first entry; an empty list throws
            // ArgumentOutOfRangeException.
            double factor = Convert.ToDouble(resultSets[0].Split(',')[1]);
            Moto.Log.Info(this.TAG, "First loaded cal factor is " + factor);

            return factor;
        }

        private void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string strModel, string technology, string band, int channel, ZendaZa.RfDirection rfDirection, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Moto.Log.Info(this.TAG, "In method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Records are "model,band,direction,channel,value" with two decimals, for example
            // "...,Downlink,39,-30.00"; the technology is not part of the stored text.
            if (rfDirection == ZendaZa.RfDirection.Downlink)
            {
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL", strModel
                        + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor),
                    System.Diagnostics.TraceEventType.Information);
                this.rfCalTable.StoreCalFactor(strModel
                        + "," + band + "," + rfDirection.ToString() + "," + channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
            }
            // Only the branch matching rfDirection runs, so one call stores at most one default
            // record.
            if (rfDirection == ZendaZa.RfDirection.Uplink)
            {
                testapplication.Testapplication.Logger.LogMessage(this.logEquipName, "RF_CAL", strModel
                        + "," + band + ",Uplink," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor),
                    System.Diagnostics.TraceEventType.Information);
                this.rfCalTable.StoreCalFactor(strModel
                        + "," + band + ",Uplink," + channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
            }
            Moto.Log.Info(this.TAG, "End method " + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        public override void DisableRfGenerator()
        {
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Disabling the RF signal generator...", System.Diagnostics.TraceEventType.Start);
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Disabling the RF signal generator has completed successfully.", System.Diagnostics.TraceEventType.Stop);
        }

        public override void SetDownlinkLevel()
        {
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Setting the RF signal generator downlink level...", System.Diagnostics.TraceEventType.Start);
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
            testapplication.Testapplication.Logger.LogMessage(LogEquipName, "Bluetooth", "Setting the RF signal generator downlink level has completed successfully.", System.Diagnostics.TraceEventType.Stop);
        }

        public override double MeasureSignal()
        {
            // Cleared first, so the totals describe only this measurement.
            TotalBitErrors = 0;
            TotalBitsReceived = 0;
            MeasureProcessing.MeasureProcess rssiMeasureProcess = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessRxSignal);

            // Read signal level, while other parameters are being measured.
            do
            {
                int loopCount = 0;
                // Polls up to three times while no bits have been received; after the third try,
                // the statistics are used even if the count is still zero.
                do
                {
                    BluetoothTestStatsCmd.Execute(devicePortNumber, deviceInterfaceType);
                    loopCount += 1;
                } while (BluetoothTestStatsCmd.BluetoothTestStatistics.TotalBitsReceived == 0 && loopCount < 3);

                TotalBitsReceived += BluetoothTestStatsCmd.BluetoothTestStatistics.TotalBitsReceived;
                TotalBitErrors += BluetoothTestStatsCmd.BluetoothTestStatistics.TotalBitErrors;

                // Each statistics read gives one RSSI reading, and the outer loop repeats until
                // the process's criteria mark the measurement done.
                rssiMeasureProcess.ProcessNextReading(BluetoothTestStatsCmd.BluetoothTestStatistics.AverageRssi);
            }
            while (rssiMeasureProcess.MeasurementDone == false);

            // Reaching done with unstable readings is a failure and throws, so no value is
            // returned for that case.
            if (rssiMeasureProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.UnstableRSSIMeasurementObtained, "RSSI measurement is unstable", System.Diagnostics.TraceEventType.Error);
            }

            // The value is computed according to the MeasureProcessRxSignal settings, for example
            // an average when that return type is chosen.
            return rssiMeasureProcess.FinalMeasurement;
        }

        public override string RxPathUutString()
        {
            return "PRIMARY";
        }
    }
}
