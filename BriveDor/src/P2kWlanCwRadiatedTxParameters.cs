/*
 * Holds the settings for a WLAN continuous-wave radiated transmit test, adding WLAN-specific
 * configurable parameters to those of RadiatedTxParameters. The channel and band properties read
 * and write the inherited Channel and Band, so the base class sees whatever is configured here.
 * The default constructor fixes the signal type to WLAN. TX_PATH is enabled or disabled depending
 * on whether BAND_AND_PATH_IN_SEND_COMMAND is Yes or No.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// The serialization constructor below passes its data to the base constructor, so this class's
    /// inherited state is restored there.
    /// </summary>
    [Serializable()]
    public class P2kWlanCwRadiatedTxParameters : RadiatedTxParameters
    {
        /// <summary>
        /// Stores nothing of its own: setting this writes the inherited Channel, and the declared
        /// valid range is 1 to 14.
        /// </summary>
        [TestParameter(
        Name = "CHANNEL",
        Units = "",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "1-14",
        DependentParameters = "",
        Description = "WLAN Channel value range 1 to 14")]
        public int WlanChannel
        {
            get
            {
                return Channel;
            }
            set
            {
                Channel = value;
            }
        }

        /// <summary>
        /// Like WlanChannel, this forwards to the inherited Band property.
        /// </summary>
        [TestParameter(
        Name = "BAND",
        Units = "",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = true,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "WLAN Band to use (2.4 Ghz, 3.6 Ghz or 5 Ghz")]
        public Pritatro.NexTestEquipment.TestSet.RfBand WlanBand
        {
            get
            {
                return Band;
            }
            set
            {
                Band = value;
            }
        }

        [TestParameter(
         Name = "OUTPUT_POWER",
         Units = "",
         DefaultValue = "18",
         SiteParameter = false,
         Configurable = true,
         RequiredInDataContainer = false,
         ValidRangeList = "",
         DependentParameters = "",
         Description = "Indicate the Output Power for TX")]
        public int OutputPower { get; set; }

        [TestParameter(
        Name = "DUTY_CYCLE",
        Units = "",
        DefaultValue = "90",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = false,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Burst Duty Cycle Percent")]
        public ushort DutyCycle { get; set; }

        [TestParameter(
        Name = "DATA_RATE",
        Units = "",
        DefaultValue = "3",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = false,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Data Rate")]
        public ushort DataRate { get; set; }

        /// <summary>
        /// Its value decides whether the TX_PATH parameter is in use; see
        /// DisableParametersNotBeingUsed.
        /// </summary>
        [TestParameter(
        Name = "BAND_AND_PATH_IN_SEND_COMMAND",
        Units = "",
        DefaultValue = "No",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = false,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Data Rate")]
        public YesNoParameter IsBandAndPathInSendCommand { get; set; }

        [TestParameter(
        Name = "TX_PATH",
        Units = "",
        DefaultValue = "",
        SiteParameter = false,
        Configurable = true,
        RequiredInDataContainer = false,
        ValidRangeList = "",
        DependentParameters = "",
        Description = "Data Rate")]
        public TxPath Path { get; set; }

        /// <summary>
        /// Signal is assigned after base() has run, so WLAN replaces anything the base constructor
        /// set.
        /// </summary>
        public P2kWlanCwRadiatedTxParameters()
            : base()
        {
            Signal = ZendaZa.SignalType.WLAN;
        }

        /// <summary>
        /// Does not assign Signal, so the value restored by base(info, context) is kept.
        /// </summary>
        public P2kWlanCwRadiatedTxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// Any value other than Yes or No leaves the TX_PATH parameter's enabled state unchanged.
        /// The name is taken from the Path property expression, so it follows a rename of Path.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            if(IsBandAndPathInSendCommand == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName<TxPath>(() => Path));
            }
            else if (IsBandAndPathInSendCommand == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName<TxPath>(() => Path));
            }
        }

        public enum TxPath
        {
            /// <summary>
            /// An unset TxPath value is 0, which is Primary; MIMO is implicitly 1.
            /// </summary>
            Primary = 0,
            MIMO

        }

        /// <summary>The DATA_RATE values the steps set, in the 802.11 rate unit of 500 kbit/s.</summary>
        public enum DataRateType
        {
            CCK_2Mbps = 4,
            OFDM_6Mbps = 12,
        }
    }
}
