/*
 * Turns a WLAN transmitter on and off through TLV2 test commands, as the transmit stage of a
 * radiated power measurement. The constructor creates one set of command objects per measurement
 * and copies the command-router choice into each. TxOn sets the physical RF mode for the band,
 * waits, fills the transmit command from the parameters, sends it, and then waits DelayAfterTXOn.
 * TxOff sends the matching off command for the band. TxOn takes the band from the band name, but
 * TxOff takes it from the transmit frequency.
 */
using System;
using QualcommCommands;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using testapplication;

namespace BriveDor
{
    /// <summary>
    /// Overrides TxOn and TxOff; the rest of the measurement, including powerReading, is inherited
    /// from QualcommWlanRadiatedTxAtheros.
    /// </summary>
    public class QualcommWlanRadiatedTxAtherosV2_2 : QualcommWlanRadiatedTxAtheros
    {
        #region "Private Data Members"
        private WlanTlv2SetPhysicalRfMode_2 SetPhysicalRfModeCmd;
        private WlanTlv2TxCommand_2_Off TxOffCmd;
        private WlanTlv2TxStatus TxStatus;
        protected QualcommWlanRadiatedTxAtherosV2_2Parameters parameters;
        private String LogEquipName = Testapplication.EQUIP_NAME_FOR_LOGGING;


        private WlanTlv2TxCommand_2 TxCmdTlv2;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Creates a Qualcomm Wlan radiated power measurement object that uses the Atheros chipset.
        /// </summary>
        /// <param name="inputParameters">Object holding parameters for this measurement.</param>
        public QualcommWlanRadiatedTxAtherosV2_2(QualcommWlanRadiatedTxAtherosV2_2Parameters inputParameters)
            : base(inputParameters)
        {
            // Kept with its V2_2 type so TxOn and TxOff can read DelayAfterTXOn and the other
            // fields; the same object also goes to the base constructor.
            parameters = inputParameters;
            SetPhysicalRfModeCmd = new WlanTlv2SetPhysicalRfMode_2();
            TxOffCmd = new WlanTlv2TxCommand_2_Off();
            TxStatus = new WlanTlv2TxStatus();
            TxCmdTlv2 = new WlanTlv2TxCommand_2();

            // All four commands use the route chosen by the caller's UseP2kTestCommandRouter.
            TxCmdTlv2.UsingP2kTestCommandRouter = parameters.UseP2kTestCommandRouter;
            SetPhysicalRfModeCmd.UsingP2kTestCommandRouter = parameters.UseP2kTestCommandRouter;
            TxOffCmd.UsingP2kTestCommandRouter = parameters.UseP2kTestCommandRouter;
            TxStatus.UsingP2kTestCommandRouter = parameters.UseP2kTestCommandRouter;
        }

        #endregion

        #region "Methods"
        public override void TxOn()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning on the WLAN transmitter...", System.Diagnostics.TraceEventType.Start);
            // Compares the band name as text, so any band other than WLAN_80211_5G, including an
            // unrecognised one, is sent as 2.4 GHz.
            if (parameters.Band.ToString() == "WLAN_80211_5G")
            {
                SetPhysicalRfModeCmd.RfMode = WlanTlv2SetPhysicalRfMode_2.RfModeType_2._11b;
                SetPhysicalRfModeCmd.PhyID = WlanTlv2SetPhysicalRfMode_2.ParmPhyID._5G;
                TxCmdTlv2.PhysicalID = WlanTlv2.PhysicalIdType._5G;

                // Fixed six-byte identifiers, assigned anew on each call.
                TxCmdTlv2.BSSID = new byte[6] { 0xF0, 0xC0, 0xc0, 0xc0, 0x00, 0x00 };
                TxCmdTlv2.TxStationID = new byte[6] { 0xe0, 0xc0, 0xc0, 0xc0, 0x00, 0x00 };
                TxCmdTlv2.RxStationID = new byte[6] { 0xd0, 0xc0, 0xc0, 0xc0, 0x00, 0x00 };

            }
            else
            {
                SetPhysicalRfModeCmd.RfMode = WlanTlv2SetPhysicalRfMode_2.RfModeType_2._11b;
                SetPhysicalRfModeCmd.PhyID = WlanTlv2SetPhysicalRfMode_2.ParmPhyID._24G;
                TxCmdTlv2.PhysicalID = WlanTlv2.PhysicalIdType._24G;

                TxCmdTlv2.BSSID = new byte[6] { 0xc0, 0xc0, 0xc0, 0xc0, 0x00, 0x00 };
                TxCmdTlv2.TxStationID = new byte[6] { 0xb0, 0xc0, 0xc0, 0xc0, 0x00, 0x00 };
                TxCmdTlv2.RxStationID = new byte[6] { 0xa0, 0xc0, 0xc0, 0xc0, 0x00, 0x00 };
            }


            // The RF mode is set and given 1 s before the transmit command is filled and sent.
            SetPhysicalRfModeCmd.Execute(this.devicePortNumber, this.deviceInterfaceType, 18000, 18000);
            System.Threading.Thread.Sleep(1000);

            // Primary sends PARM_RATE 1; Secondary and any other path send 2.
            if (parameters.Path.ToString() == "Primary")
            {
                TxCmdTlv2.PARM_RATE = 0x01;

            }
            else
            {
                TxCmdTlv2.PARM_RATE = 0x02;
            }


            // Cast to UInt16; TxOff applies the same cast before comparing the frequency.
            TxCmdTlv2.Frequency = (UInt16)parameters.TxFrequency;
            // TLV1 enum values from the parameters are mapped to their TLV2 equivalents by target
            // type.
            TxCmdTlv2.TxMode = (WlanTlv2TxCommand_2.TxModeType)WlanTlv2.ConvertTlv1ParameterToTlv2Parameter(parameters.TxMode, typeof(WlanTlv2TxCommand_2.TxModeType));
            TxCmdTlv2.WlanMode = (WlanTlv2.WlanModeType)WlanTlv2.ConvertTlv1ParameterToTlv2Parameter(parameters.WlanTxMode, typeof(WlanTlv2.WlanModeType));

            TxCmdTlv2.Bandwidth = WlanTlv2.BandwidthType._20Mhz;
            TxCmdTlv2.Antenna = WlanTlv.AntennaType.Main;
            TxCmdTlv2.TxDataPattern = WlanTlv2TxCommand_2.TxDataPatternType.PayloadTypeNONE;
            TxCmdTlv2.PacketSize = (UInt32)parameters.PacketSize;
            TxCmdTlv2.NumberOfTransmitPackets = 0;
            TxCmdTlv2.TxPowerControlMode = WlanTlv2TxCommand_2.TxPowerControlModeType.SETPOWER;
            TxCmdTlv2.TxPower = parameters.OutputPower;
            TxCmdTlv2.DataRate = parameters.DataRate;

            TxCmdTlv2.RateBitIndex = new byte[] { 27 };

            // A path other than Primary or Secondary leaves TxChainPath unchanged: the command's
            // default on the first call, or the value from an earlier call.
            if (parameters.Path == WlanTlvTxCommand.TxPathType.Primary)
            {
                TxCmdTlv2.TxChainPath = WlanTlv2TxCommand_2.TxChain.Chain0;
            }
            else if (parameters.Path == WlanTlvTxCommand.TxPathType.Secondary)
            {
                TxCmdTlv2.TxChainPath = WlanTlv2TxCommand_2.TxChain.Chain1;
            }

            // A fresh 40-byte pattern on each call, all zeros.
            TxCmdTlv2.DataPattern = new byte[40];

            // The PA may have to turn on so give it a while doing its transmit on task.
            TxCmdTlv2.Execute(this.devicePortNumber, this.deviceInterfaceType, 18000, 18000);
            // DelayAfterTXOn defaults to 0, and TestRun sets 0, so normally there is no wait here.
            WaitMonitor.Wait(parameters.DelayAfterTXOn, "Wait after enabling the transmitter.");

            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning on the WLAN transmitter completed successfully.", System.Diagnostics.TraceEventType.Stop);

        }

        public override void TxOff()
        {
            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning off the WLAN transmitter...", System.Diagnostics.TraceEventType.Start);

            // The band comes from the frequency: 5180 is above 2500 and selects 5G, while 2412
            // selects 2.4G.
            if ((ushort)parameters.TxFrequency > 2500)
            {
                TxOffCmd.PhysicalID = WlanTlv2.PhysicalIdType._5G;
            }
            else
            {
                TxOffCmd.PhysicalID = WlanTlv2.PhysicalIdType._24G;
            }

            TxOffCmd.Execute(this.devicePortNumber, this.deviceInterfaceType, 18000, 18000);

            Testapplication.Logger.LogMessage(LogEquipName, "WLAN", "Turning off the WLAN transmitter completed successfully.", System.Diagnostics.TraceEventType.Stop);

        }


        #endregion

        

    }
}
