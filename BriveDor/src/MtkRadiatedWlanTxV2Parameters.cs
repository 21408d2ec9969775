/*
 * Holds the serializable settings for the MTK radiated WLAN transmit test, each exposed to the
 * test framework through a TestParameter attribute. Band and channel are aliases for the base Band
 * and Channel fields, and both constructors force the signal type to WLAN through
 * CustomInitialize. Validation accepts a band only if its name contains "WLAN". The test class
 * reads these values to tune the power meter and program the device.
 */
using ZendaZa;
using System;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Serializable, with a deserialization constructor, so a parameter set can be stored and
    /// restored.
    /// </summary>
    [global::System.Serializable]
    public class MtkRadiatedWlanTxV2Parameters : RadiatedTxParameters
    {
        
        public MtkRadiatedWlanTxV2Parameters() : base() { CustomInitialize(); }
        /// <summary>
        /// Deserialization also runs CustomInitialize, so a restored object has its signal type
        /// reset to WLAN.
        /// </summary>
        public MtkRadiatedWlanTxV2Parameters(SerializationInfo info, StreamingContext context) : base(info, context) { CustomInitialize(); }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           ValidRangeList = "", DependentParameters = "",
          Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Reads and writes the base Band, so MTK_BAND and the base band setting are always the
        /// same value.
        /// </summary>
        [TestParameter(Name = "MTK_BAND", Units = "", DefaultValue = "",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
       ValidRangeList = "", DependentParameters = "",
      Description = "WLAN.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Pritatro.NexTestEquipment.TestSet.RfBand MtkSelectedBand
        {
            set { this.Band = value; }
            get { return (this.Band); }
        }

        /// <summary>
        /// Aliases the base Channel; the test converts it to a frequency and also uses it as the
        /// cal table key.
        /// </summary>
        [TestParameter(Name = "MTK_WLAN_CHANNEL", Units = "", DefaultValue = "",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
       ValidRangeList = "", DependentParameters = "",
      Description = "WLAN Channel.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkSelectedChannel
        {
            set { this.Channel = value; }
            get { return (this.Channel); }
        }

        /// <summary>
        /// The test doubles this value to get the driver's gain-control setting.
        /// </summary>
        [TestParameter(Name = "MTK_WLAN_POWERLEVEL", Units = "", DefaultValue = "",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
       ValidRangeList = "", DependentParameters = "",
      Description = "WLAN Power level.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkPcl {get; set;}

        /// <summary>
        /// Added in MHz to the channel frequency when tuning the power meter, with -30 as the
        /// default.
        /// </summary>
        [TestParameter(Name = "MTK_WLAN_OFFSET", Units = "MHz", DefaultValue = "-30",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
       ValidRangeList = "", DependentParameters = "",
      Description = "WLAN offset.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkWlanOffset { get; set; }

        /// <summary>
        /// Only 11, 54, 500 and 507 have their own driver rate code in TxOn; other values use the
        /// code for 11.
        /// </summary>
        [TestParameter(Name = "MTK_WLAN_RATE", Units = "", DefaultValue = "",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
       ValidRangeList = "", DependentParameters = "",
      Description = "WLAN Rate.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkWlanRate { get; set; }

        [TestParameter(Name = "MTK_WLAN_ANTENNA", Units = "", DefaultValue = "0",
       SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
       ValidRangeList = "", DependentParameters = "",
      Description = "WLAN Antenna. 0 2.4GHz - 1 5GHz.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkAntenna { get; set; }

        [TestParameter(Name = "MTK_WLAN_TIMEOUT", Units = "ms", DefaultValue = "2000",
      SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
      ValidRangeList = "", DependentParameters = "",
     Description = "Timeout.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkTimeOut { get; set; }

        /// <summary>
        /// Every object, whether built new or deserialized, gets SignalType WLAN.
        /// </summary>
        protected override void CustomInitialize()
        {
            this.Signal = ZendaZa.SignalType.WLAN;
        }

        /// <summary>
        /// Returns Yes only when no error message was set, which depends solely on the band name
        /// containing "WLAN". A band that passes here can still be rejected by InitRfAnalyzer if
        /// its name lacks "WLAN_80211".
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid valid = ParametersValid.No;
            errorMessage = String.Empty;

            if (this.MtkSelectedBand.ToString().Contains("WLAN"))
            {
                errorMessage = String.Empty;
            }
            else
            {
                errorMessage = "BAND not supported - Only a WLAN related band is compatible";
            }

            if (errorMessage.Equals(String.Empty))
            {
                valid = ParametersValid.Yes;
            }

            return valid;
        }
    }
}
