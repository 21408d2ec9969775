/*
 * Drives a Qualcomm WLAN transmitter through TLV2 commands and sets up the power meter for a
 * radiated transmit-power measurement, overriding hooks of QualcommWlanRadiatedTxAtheros. The
 * constructor keeps the parameters and builds the command objects, each given the P2k router flag.
 * InitRfAnalyzer configures the meter from the parameters and a cal-table factor, and TxOn first
 * resets the physical RF mode, then starts transmission with settings from the same parameters.
 * TxOff sends a separate off command, while EnableModule and DisableModule only write log entries.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using QualcommCommands;
using System.Diagnostics;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// A subclass of the standard WLAN test.
    /// This module does not include the LoadTestParameters (opening a file) method
    /// This module also has the capability to use the p2k test command routing to send commands to the p2k phones over the Gobi queue
    /// </summary>
    public class QualcommWlanRadiatedTxAtherosV2 : QualcommWlanRadiatedTxAtheros
    {
        #region variables

        /// <summary>
        /// TxCmd and TxOffCmd are separate instances, so the off command never carries the on
        /// command's settings; each is reused on later calls.
        /// </summary>
        private WlanTlv2TxCommand TxCmd;
        private WlanTlv2SetPhysicalRfMode SetPhysicalRfModeCmd;
        private WlanTlv2TxCommand TxOffCmd;
        private WlanTlv2TxStatus TxStatus;
        protected QualcommWlanRadiatedTxAtherosV2Parameters parameters;
        ZendaZa_WCDMA.WlanSignalQualityResults Results;
        private string LogEquipName = Testapplication.EQUIP_NAME_FOR_LOGGING;

        #endregion

        /// <summary>
        /// The router flag is read once here into all four commands; later changes to the
        /// parameters are not re-read by this class.
        /// </summary>
        public QualcommWlanRadiatedTxAtherosV2(QualcommWlanRadiatedTxAtherosV2Parameters inputParameters) : base(inputParameters)
        {
            parameters = inputParameters;
            TxCmd = new WlanTlv2TxCommand();
            SetPhysicalRfModeCmd = new WlanTlv2SetPhysicalRfMode();
            TxOffCmd = new WlanTlv2TxCommand();
            TxStatus = new WlanTlv2TxStatus();
            this.TxCmd.UsingP2kTestCommandRouter = this.parameters.UseP2kTestCommandRouter;
            this.SetPhysicalRfModeCmd.UsingP2kTestCommandRouter = this.parameters.UseP2kTestCommandRouter;
            this.TxOffCmd.UsingP2kTestCommandRouter = this.parameters.UseP2kTestCommandRouter;
            this.TxStatus.UsingP2kTestCommandRouter = this.parameters.UseP2kTestCommandRouter;
        }
        /// <summary>
        /// Configures the meter in a fixed order: signal type, band with the channel's cal factor,
        /// frequency, expected power, modulation, then bursting state off.
        /// </summary>
        public override void InitRfAnalyzer()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Setting up the RF analyzer (power meter)...", TraceEventType.Start);
            PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.WLAN.ToString());
            // Placeholder only; LoadCalFactorForCurrentChannel assigns the looked-up value before
            // the meter receives it.
            double factor = double.MinValue;
            LoadCalFactorForCurrentChannel(ZendaZa.SignalType.WLAN, parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, ref factor);
            PowerMeter.PowerMeterSetBandAndCalFactor(parameters.WlanBand.ToString(), parameters.WlanChannel.ToString(), ZendaZa.RfDirection.Uplink, factor);
            PowerMeter.PowerMeterSetFrequency(parameters.TxFrequency);
            PowerMeter.PowerMeterSetExpectedPower(parameters.OutputPower);
            // Only the Tone mode gets CW modulation; every other mode, including TX99 as selected
            // by the tests, uses ON_WITH_DEFAULT_MODULATION.
            if (parameters.TxMode == WlanTlvTxCommand.TxModeType.Tone)
            {
                PowerMeter.PowerMeterSetModulation(ZendaZa.Modulation.CW.ToString());
            }
            else
            {
                PowerMeter.PowerMeterSetModulation(ZendaZa.Modulation.ON_WITH_DEFAULT_MODULATION.ToString());
            }
            PowerMeter.PowerMeterSetSignalBurstingState(ZendaZa.SignalBurstingStateType.Off.ToString());
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Setting up the RF analyzer (power meter) has completed successfully.", TraceEventType.Stop);
        }

        /// <summary>
        /// Looks up the factor in rfCalTable for strModel with an empty fourth argument; the
        /// channel string must parse as an integer, e.g. "36" gives 36, or Convert.ToInt32 throws.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(ZendaZa.SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, ref double factor)
        {
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel), null);
            Moto.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Sends no command to the device; only start and stop log messages are written, as in
        /// DisableModule below.
        /// </summary>
        public override void EnableModule()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Enabling the WLAN module...", TraceEventType.Start);
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Enabling the WLAN module completed successfully.", TraceEventType.Stop);
        }

        public override void DisableModule()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Disabling the WLAN module...", TraceEventType.Start);
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Disabling the WLAN module completed successfully.", TraceEventType.Stop);
        }


        /// <summary>
        /// Sends two commands in order, the RF mode reset to Zero and then the transmit command,
        /// each executed with 18000 for both numeric arguments.
        /// </summary>
        public override void TxOn()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning on the WLAN transmitter...", TraceEventType.Start);
            //Explicitly setting the RF mode to 'Zero' demonstrated that RESET is not enough to force the RF mode to '0'.  I don't believe it is an issue with the Zero command, though.
            //It just takes some time for the value of the RF mode to settle around Zero.  It does settle around 0, though.
            SetPhysicalRfModeCmd.RfMode = WlanTlv2SetPhysicalRfMode.RfModeType.Zero;
            SetPhysicalRfModeCmd.Execute(this.devicePortNumber, this.deviceInterfaceType, 18000, 18000);

            //TLV2 specific code
            TxCmd.PhysicalID = WlanTlv2.PhysicalIdType._24G;
            // Narrowing cast: TxFrequency must lie within 0 to 65535 to reach the command
            // unchanged.
            TxCmd.Frequency = (ushort)parameters.TxFrequency;
            // TLV1 enum values from the parameters are mapped to TLV2 by
            // ConvertTlv1ParameterToTlv2Parameter, given the target enum type, and then cast;
            // DataRate below is passed through without mapping.
            TxCmd.TxMode = (WlanTlv2TxCommand.TxModeType)WlanTlv2.ConvertTlv1ParameterToTlv2Parameter(parameters.TxMode, typeof(WlanTlv2TxCommand.TxModeType));
            TxCmd.WlanMode = (WlanTlv2.WlanModeType)WlanTlv2.ConvertTlv1ParameterToTlv2Parameter(parameters.WlanTxMode, typeof(WlanTlv2.WlanModeType));
            TxCmd.Bandwidth = WlanTlv2.BandwidthType._20Mhz;
            TxCmd.Antenna = WlanTlv.AntennaType.Main;
            TxCmd.TxDataPattern = WlanTlv2TxCommand.TxDataPatternType.Scrambled;
            TxCmd.PacketSize = (uint)parameters.PacketSize;
            TxCmd.NumberOfTransmitPackets = (ushort)0;
            // Manual power control with TxPower taken from OutputPower, the same value
            // InitRfAnalyzer gives the meter as expected power.
            TxCmd.TxPowerControlMode = WlanTlv2TxCommand.TxPowerControlModeType.ManualTxPower;
            TxCmd.TxPower = (double)parameters.OutputPower;
            TxCmd.BSSID = new byte[6] { 0x05, 0x55, 0x55, 0x55, 0x55, 0x50 };
            TxCmd.TxStationID = new byte[6] { 0x02, 0x22, 0x22, 0x22, 0x22, 0x20 };
            TxCmd.RxStationID = new byte[6] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };
            TxCmd.DataRate = parameters.DataRate;

            // Only Primary and Secondary map to chains Zero and One; any other path leaves
            // TxChainPath at whatever TxCmd already held.
            if (parameters.Path == WlanTlvTxCommand.TxPathType.Primary)
            {
                TxCmd.TxChainPath = WlanTlv2TxCommand.TxChain.Zero;
            }
            else if (parameters.Path == WlanTlvTxCommand.TxPathType.Secondary)
            {
                TxCmd.TxChainPath = WlanTlv2TxCommand.TxChain.One;
            }
            TxCmd.Execute(this.devicePortNumber, this.deviceInterfaceType, 18000, 18000);
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning on the WLAN transmitter completed successfully.", TraceEventType.Stop);
        }

        /// <summary>
        /// Uses its own TxOffCmd with only PhysicalID and TxMode set, so none of TxOn's settings
        /// are applied to this command object.
        /// </summary>
        public override void TxOff()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning off the WLAN transmitter...", TraceEventType.Start);
            TxOffCmd.PhysicalID = WlanTlv2.PhysicalIdType._24G;
            TxOffCmd.TxMode = WlanTlv2TxCommand.TxModeType.Off;
            TxOffCmd.Execute(this.devicePortNumber, this.deviceInterfaceType, 18000, 18000);
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning off the WLAN transmitter completed successfully.", TraceEventType.Stop);
        }
    }
}
