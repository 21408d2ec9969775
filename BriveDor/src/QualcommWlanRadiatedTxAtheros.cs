using System;

using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Radiated WLAN Tx power test for Qualcomm Atheros based devices.
    /// </summary>
    public class QualcommWlanRadiatedTxAtheros : RadiatedTx
    {
        /// <summary>
        /// The WLAN Tx command used to turn the transmitter on and off.
        /// </summary>
        protected QualcommCommands.WlanTlvTxCommand WlanTlvTxSetupAndTurnOnOffCmd;

        /// <summary>
        /// The test parameters.
        /// </summary>
        protected QualcommWlanRadiatedTxAtherosParameters wlanParameters;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inputParameters">The test parameters.</param>
        public QualcommWlanRadiatedTxAtheros(QualcommWlanRadiatedTxAtherosParameters inputParameters)
            : base(inputParameters)
        {
            // Kept with the derived parameter type so the WLAN-only settings can be read without
            // casting.
            wlanParameters = inputParameters;
            WlanTlvTxSetupAndTurnOnOffCmd = new QualcommCommands.WlanTlvTxCommand();
            // Decides how the command is routed to the device, so it has to be set before TxOn or
            // TxOff first runs the command.
            WlanTlvTxSetupAndTurnOnOffCmd.UsingP2kTestCommandRouter = wlanParameters.UseP2kTestCommandRouter;
        }

        /// <summary>
        /// Sets up the power meter for the current band and channel.
        /// </summary>
        public override void InitRfAnalyzer()
        {
            Torlalio.Log.Info("WLAN", "Setting up the RF analyzer (power meter)...");
            // The signal type is set first, because the band and cal factor set next belong to
            // that signal type.
            this.PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());

            // Placeholder value; LoadCalFactorForCurrentChannel always overwrites it.
            double calFactor = double.MinValue;
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN, wlanParameters.WlanBand.ToString(), wlanParameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, ref calFactor);

            // Band and channel are passed as their enum and int names, the same strings used for
            // the cal table lookup above.
            this.PowerMeter.PowerMeterSetBandAndCalFactor(wlanParameters.WlanBand.ToString(), wlanParameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, calFactor);
            this.PowerMeter.PowerMeterSetFrequency(wlanParameters.TxFrequency);
            // OutputPower is the same level the phone is commanded to transmit, so the meter is
            // told to expect it.
            this.PowerMeter.PowerMeterSetExpectedPower((double)wlanParameters.OutputPower);
            Torlalio.Log.Info("WLAN", "Setting up the RF analyzer (power meter) has completed successfully.");
        }

        /// <summary>
        /// Loads the cal factor of the current model for the given band and channel.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            // The channel string comes from the int WlanChannel, so Convert.ToInt32 turns it back
            // into the same number.
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel), null);
            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Reads the power meter until the measure process criteria are met.
        /// </summary>
        /// <returns>The final power measurement.</returns>
        public override double MeasurePower()
        {
            Torlalio.Log.Info("WLAN", "Starting the WLAN Tx power measurement...");

            double power = double.NaN;
            // A new process is made for each call, so readings from an earlier measurement never
            // count toward this one.
            MeasureProcessing.MeasureProcess measureProcess = new MeasureProcessing.MeasureProcess(wlanParameters.MeasureProcessTxPower);
            // Keeps reading with no delay of its own; the loop ends only when the process reports
            // that it is done.
            do
            {
                power = this.PowerMeter.PowerMeterMeasureChannelPower();
                measureProcess.ProcessNextReading(power);
            }
            while (!measureProcess.MeasurementDone);

            power = measureProcess.FinalMeasurement;
            // The final value is read before this check, but an unstable run throws and that value
            // is never returned.
            if (measureProcess.ReadingsUnstable)
            {
                throw new Exception("Power measurement is unstable");
            }

            Torlalio.Log.Info("WLAN", "WLAN Tx power measurement completed.");
            return power;
        }

        /// <summary>
        /// Enables the WLAN module.
        /// </summary>
        public override void EnableModule()
        {
            Torlalio.Log.Info("WLAN", "Enabling the WLAN module...");
            Torlalio.Log.Info("WLAN", "Enabling the WLAN module completed successfully.");
        }

        /// <summary>
        /// Disables the WLAN module.
        /// </summary>
        public override void DisableModule()
        {
            Torlalio.Log.Info("WLAN", "Disabling the WLAN module...");
            Torlalio.Log.Info("WLAN", "Disabling the WLAN module completed successfully.");
        }

        /// <summary>
        /// Fills the WLAN Tx command from the test parameters.
        /// </summary>
        private void SetWlanTxCommandParameters()
        {
            // The frequency in MHz is cut to a whole number; TxOff treats a value of 0 here as
            // meaning this method has not run yet.
            WlanTlvTxSetupAndTurnOnOffCmd.Frequency = (uint)wlanParameters.TxFrequency;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableBroadcast = QualcommCommands.WlanTlv.YesNo.No;
            WlanTlvTxSetupAndTurnOnOffCmd.BSSID = 0x055555555550ul;
            WlanTlvTxSetupAndTurnOnOffCmd.TxStationID = 0x022222222220ul;
            WlanTlvTxSetupAndTurnOnOffCmd.RxStationID = 0xFFFFFFFFFFFFul;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableDPD = QualcommCommands.WlanTlv.YesNo.No;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableLDPC = QualcommCommands.WlanTlv.YesNo.No;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableMPS = QualcommCommands.WlanTlv.YesNo.No;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableProcessRateOrder = QualcommCommands.WlanTlv.YesNo.Yes;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableSTBC = QualcommCommands.WlanTlv.YesNo.No;
            WlanTlvTxSetupAndTurnOnOffCmd.EnableTxStatusPerRate = QualcommCommands.WlanTlv.YesNo.Yes;
            WlanTlvTxSetupAndTurnOnOffCmd.WlanMode = wlanParameters.WlanTxMode;
            WlanTlvTxSetupAndTurnOnOffCmd.TxMode = wlanParameters.TxMode;
            WlanTlvTxSetupAndTurnOnOffCmd.Aifsn = 1;
            WlanTlvTxSetupAndTurnOnOffCmd.DataRate = wlanParameters.DataRate;
            WlanTlvTxSetupAndTurnOnOffCmd.PacketLength = wlanParameters.PacketSize;
            WlanTlvTxSetupAndTurnOnOffCmd.TxChain0 = wlanParameters.Path;
            WlanTlvTxSetupAndTurnOnOffCmd.IR = 1;
            // The requested power in dBm is cast to ushort, so a negative OutputPower wraps around
            // to a large value.
            WlanTlvTxSetupAndTurnOnOffCmd.TxPower0 = (ushort)wlanParameters.OutputPower;
            WlanTlvTxSetupAndTurnOnOffCmd.PaConfig = 0;
        }

        /// <summary>
        /// Turns on the WLAN transmitter.
        /// </summary>
        public override void TxOn()
        {
            Torlalio.Log.Info("WLAN", "Turning on the WLAN transmitter...");
            SetWlanTxCommandParameters();
            // Every command parameter is refilled first, so each TxOn sends the current test
            // parameter values.
            WlanTlvTxSetupAndTurnOnOffCmd.Execute(devicePortNumber, deviceInterfaceType);
            Torlalio.Log.Info("WLAN", "Turning on the WLAN transmitter completed successfully.");
        }

        /// <summary>
        /// Turns off the WLAN transmitter.
        /// </summary>
        public override void TxOff()
        {
            Torlalio.Log.Info("WLAN", "Turning off the WLAN transmitter...");

            // The command has not been set up yet if the transmitter was never turned on
            if (WlanTlvTxSetupAndTurnOnOffCmd.Frequency == 0)
            {
                SetWlanTxCommandParameters();
            }

            // Only the mode changes to Off; all other fields keep the values from the last setup.
            WlanTlvTxSetupAndTurnOnOffCmd.TxMode = QualcommCommands.WlanTlvTxCommand.TxModeType.Off;
            WlanTlvTxSetupAndTurnOnOffCmd.Execute(devicePortNumber, deviceInterfaceType);
            Torlalio.Log.Info("WLAN", "Turning off the WLAN transmitter completed successfully.");
        }

        /// <summary>
        /// The Tx path as the device names it.
        /// </summary>
        public override string TxPathUutString()
        {
            // Gives the upper-case enum name, for example "PRIMARY" for the default path.
            return wlanParameters.Path.ToString().ToUpper();
        }
    }
}
