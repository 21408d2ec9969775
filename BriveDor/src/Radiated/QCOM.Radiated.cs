using System;
using System.IO;
using QualcommCommands;
using testcommandsharp;
using ZendaZa;

namespace BriveDor
{
    // The WLAN and GPS calls of the older radiated steps (WlanRadiatedTestRf, Wlan5GhzRadiatedTestRf, GpsVerifyRf):
    // each sends the phone's FTM command of the same job through this link.
    public partial class QCOM
    {
        /// <summary>The band's frame (rate, preamble) and the gains and target power the WLAN calls set.</summary>
        private const ushort WlanRfGain = 20, WlanDigitalGain = 15;
        private const double WlanTargetPower = 15;

        /// <summary>The diagnostic log code of the GPS receiver's reports.</summary>
        private const uint GpsLogCode = 0x1476;

        /// <summary>Sends a command; returns the answer's fields. A refused command throws.</summary>
        private BinaryReader Send(QualcommCommand command)
        {
            byte[] reply = SendFtm(command.Request());
            if (reply.Length == 0 || reply[0] != (byte)ResponseCode.Success)
                throw new TestCommandException(command.Name + ": the phone refused the command", reply.Length == 0 ? ResponseCode.TestCommandError : (ResponseCode)reply[0]);
            return new BinaryReader(new MemoryStream(reply, 1, reply.Length - 1));
        }

        public void SetFTM()
        {
            tcmd.SwitchMode(Mode.Ftm);
        }

        public void SetSARFVerifyMode()
        {
            Send(new CGpsSaRfVerifModeSwitch { flag = CGpsSaRfVerifModeSwitch.flags.ModeEnter });
        }

        public void GPSExitSA()
        {
            Send(new CGpsSaRfVerifModeSwitch { flag = CGpsSaRfVerifModeSwitch.flags.ModeExit });
        }

        public void EnableGPSLogging()
        {
            Send(new LoggingConfiguration { LogCode = GpsLogCode, Diagnostic = true, Enable = true });
        }

        public void DisableGPSLogging()
        {
            Send(new LoggingConfiguration { LogCode = GpsLogCode, Diagnostic = true, Enable = false });
        }

        /// <summary>The GPS carrier-to-noise report: C/N0 in dB-Hz and the frequency offset.</summary>
        public void GetGPSCN0(ref int CN0, ref int FreqOffset)
        {
            BinaryReader r = Send(new GpsCarrierToNoiseLog());
            CN0 = (int)Math.Round(r.ReadInt32() / 10.0);
            FreqOffset = r.ReadInt32();
        }

        public void WLAN_Enable_CW()
        {
            Send(new WlanStart());
        }

        /// <summary>Tunes the transmitter to the channel (its number as text).</summary>
        public void WLAN_Turn_on_transmitter(string channel)
        {
            Send(new WlanSetChannel { Channel = uint.Parse(channel), ChanBondState = WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED });
        }

        public void WLAN_Enable_Chains()
        {
            Send(new WlanEnableChains { ChainSelect = WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0_T0_ON });
        }

        /// <summary>The frame of the band ("2.4GHZ" or "5GHZ").</summary>
        public void WLAN_Set_TX_Frame(string band)
        {
            if (band == "2.4GHZ")
                Send(new WlanSetTxFrame { DataRate = WlanSetTxFrame.DataRateType._80211b_11Mbps, Preamble = 4 });
            else
                Send(new WlanSetTxFrame { DataRate = WlanSetTxFrame.DataRateType._80211n_MCS3_26Mbps, Preamble = 0 });
        }

        public void WLAN_Set_TX_Waveform_Gain()
        {
            Send(new WlanSetTxRfWaveformGain { rfGain = WlanRfGain, digitalGain = WlanDigitalGain });
        }

        public void WLAN_Set_Closed_Loop_Power()
        {
            Send(new WlanPowerControlMode { PowerControlMode = WlanPowerControlMode.PowerControlModeType.ClosedLoop });
        }

        public void WLAN_Set_TX_Target_Power()
        {
            Send(new WlanSetTxTargetPower { TargetTxPower = WlanTargetPower });
        }

        public void WLAN_Enable_Transmitter()
        {
            Send(new WlanTxPacketTransmissionStartStop { PacketTransmission = StartStop.Start });
        }

        public void WLAN_Disable_Transmitter()
        {
            Send(new WlanTxPacketTransmissionStartStop { PacketTransmission = StartStop.Stop });
        }

        public void WLAN_Disable_Module()
        {
            Send(new WlanStop());
        }
    }
}
