/*
 * Holds the settings for a radiated WLAN transmit test run in open loop. Channel and band get
 * their own test-parameter names but are stored in the inherited Channel and Band members, so both
 * views always agree. Output power, data rate, transmit mode, packet size and path are kept here
 * as auto-properties. The parameterless constructor fixes the signal type to WLAN, and the
 * serialization constructor hands everything to the base.
 */
#region Using Directives

using System;
using System.IO;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

#endregion

namespace BriveDor
{
    [Serializable]
    public class QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters : RadiatedTxParameters
    {
        /// <summary>
        /// Reads and writes pass straight through to the inherited Channel with int casts, so
        /// nothing is stored here; the 1 to 14 range appears only in the attribute and the setter
        /// does not check it.
        /// </summary>
        [TestParameter(Name = "CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "1-14", DependentParameters = "",
            Description = "WLAN Channel value range 1 to 14")]
        public int WlanChannel
        {
            get { return (int)this.Channel; }
            set { this.Channel = (int)value; }
        }

        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
        Description = "WLAN Band to use (2.4 Ghz, 3.6 Ghz or 5 Ghz")]
        public RfBand WlanBand
        {
            // Like WlanChannel, this passes straight through to the inherited Band.
            get { return Band; }
            set { Band = value; }
        }

        [TestParameter(Name = "OUTPUT_POWER", Units = "", DefaultValue = "18", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
                Description = "Indicate the Output Power for TX")]
        public int OutputPower { get; set; }


        [TestParameter(Name = "DATA_RATE", Units = "", DefaultValue = "3", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
                Description = "Data Rate")]
        public ushort DataRate { get; set; }

        /// <summary>
        /// The members have explicit values that are not consecutive, so a cast such as (txMode)1
        /// gives a value that matches no name.
        /// </summary>
        public enum txMode
        {
            no_HT=0,
            HT_20 = 2,
            CCK=4,
            HT_80=8

        }

        [TestParameter(Name = "TX_MODE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
              Description = "TX Mode")]
        public txMode modeOfTx
        {
            get;
            set;
        }

        [TestParameter(Name = "PACKET_SIZE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
             Description = "Packet Size for TX")]
        public ushort packetSize
        {
            get;
            set;
        }

        /// <summary>
        /// Numbering starts at 1, so a Path left at its default of 0 matches neither member.
        /// </summary>
        public enum TxPath
        { 
            Primary = 1,
            MIMO = 2,
        }

        [TestParameter(Name = "TX_PATH", Units = "", DefaultValue = "Primary", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "",
        Description = "Data Rate")]
        public TxPath Path
        {
            get;
            set;
        }

        public QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters()
        {
            // Only this constructor sets Signal; the deserializing constructor below does not set
            // it itself.
            Signal = SignalType.WLAN;
        }
        public QualcommWlanRadiatedTxOpenLoopTCMDRouteParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
