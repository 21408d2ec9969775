/*
 * Holds the settings for a radiated WCDMA receive test as tagged test parameters that the
 * framework fills in and checks. The signal, band and channel properties re-expose inherited
 * values under their own parameter attributes and forward reads and writes to the base members.
 * CustomInitialize sets the command timeout, and AreAllParameterValuesValid accepts only bands
 * whose name contains "WCDMA". The array-size, measurement-code and limit hooks defer to the base
 * class, while ValidateArraySizes accepts any configuration.
 */
using System;
using System.IO;

using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// These parameters define a rx test case.
    /// </summary>

    [Serializable]
    public class SamsungRadiatedWCDMARxParameters : RadiatedRxParameters
    {
        /// <summary>
        /// Stays 0 until CustomInitialize assigns 11000.
        /// </summary>
        public int CommandTimeout;

        #region Parameters

        #region Public Parameters (Visible to Tuner)
        /// <summary>
        /// Declared with new to hide the inherited member of the same name, so the SIGNAL parameter
        /// binds here while the value itself is stored in Signal.
        /// </summary>
        [TestParameter(Name = "SIGNAL", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "desired technology ut use")]
        new public ZendaZa.SignalType _signal
        {
            get
            {
                return this.Signal;
            }
            set
            {
                this.Signal = value;
            }
        }
        /// <summary>
        /// Forwards to the inherited Band, which AreAllParameterValuesValid later checks by name.
        /// </summary>
        [TestParameter(Name = "BAND", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "band for desired technology")]
        new public Pritatro.NexTestEquipment.TestSet.RfBand _band
        {
            get
            {
                return this.Band;
            }
            set
            {
                this.Band = value;
            }
        }

        /// <summary>
        /// Written values are cast from uint to the inherited int Channel and cast back on read;
        /// the allowed 0-30000 range fits in int.
        /// </summary>
        [TestParameter(Name = "CHANNEL", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
        ValidRangeList = "0-30000",
        Description = "Channel to test on.  For bands with duplex channel numbers, use the downlink (RX) channel")]
        new public uint _channel
        {
            get
            {
                return (uint)this.Channel;
            }
            set
            {
                this.Channel = (int)value;
            }
        }

        /// <summary>
        /// Defaults to Main, the first RxPath value.
        /// </summary>
        [TestParameter(Name = "UUT_RF_PATH", SiteParameter = false, Configurable = true,RequiredInDataContainer = true, DefaultValue = "Main", Description = "RF Path for phone to use for this test")]
        public RxPath RfPath
        {
            get;
            set;
        }

        /// <summary>
        /// The default of 0 matches SamAntenna.DEFAULT, the main antenna.
        /// </summary>
        [TestParameter(Name = "SAMSUNG_LTE_ANTENNA", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "LTE Antenna. 0 - Main. 1 - Diversity.", SpecGroup = SpecGroup.Status_No_Stat_Analysis, DefaultValue = "0")]
        public int SamsungAntenna
        {
            get;
            set;
        }

        /// <summary>
        /// Offset in MHz from the channel's center frequency; 0.0 leaves the downlink on center.
        /// </summary>
        [TestParameter(Name = "DOWNLINK_FREQ_OFFSET", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "Frequency offset to apply to downlink signal (from center freq of channel)", Units = "Mhz", DefaultValue = "0.0")]
        public double FreqOffset { get; set; }

        [TestParameter(Name = "DELAY_BETWEEN_WRITE_AND_READ", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Delay between write and read.", Units = "msec", DefaultValue = "0")]
        public int DelayBetweenWriteAndRead { get; set; }

        /// <summary>
        /// Defaults to Yes; not required in the data container.
        /// </summary>
        [TestParameter(Name = "USE_MOTO_USB_NET_PORT", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, DefaultValue = "Yes", Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary, or will use default COM port communication")]
        public YesNoParameter UseMotoUsbNetPortToCommunicateWithPhone { get; set; }


        #endregion
        #endregion

        #region Constructors

        public SamsungRadiatedWCDMARxParameters()
            : base()
        {
            // This constructor left intentionally blank (used by framework) //
        }

        public SamsungRadiatedWCDMARxParameters(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // This constructor left intentionally blank (used by framework) //
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Updates all array sizes in parameters to appropriate size corresponding to the number
        /// of triggers.
        /// </summary>
        public override void UpdateArraySizes()
        {
            // Adds nothing beyond the base behaviour.
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Validates the size of parameter arrays to ensure that they are all of equivalent size.
        /// </summary>
        /// <param name="errorMessage">Reason validation failed.</param>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Reports valid with an empty message, so parameter arrays are not size-checked for
            // this test.
            errorMessage = string.Empty;
            return true;
        }


        #endregion

        #region Helper Methods

        /// <summary>
        /// Adds and sets test measurement and limit information.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            // Measurement codes come entirely from the base class.
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// Adds and sets test limit information.
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            // Limits come entirely from the base class.
            base.AutoBuildTestSpecLimits();
        }

        protected override void CustomInitialize()
        {
            CommandTimeout = 11000;
        }

        /// <summary>
        /// Starts from No and switches to Yes only when no error message has been set.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid retval = ParametersValid.No;
            errorMessage = string.Empty;

            // string.Contains is ordinal and case-sensitive, so the band's enum name must include
            // "WCDMA" in capitals to pass.
            if (this.Band.ToString().Contains("WCDMA"))
            {
                errorMessage = string.Empty;
            }
            else
            {
                errorMessage = "BAND not supported - Only a WCDMA related band is compatible";
            }

            // The result is derived from the message, so any check that sets a non-empty message
            // yields No.
            if (errorMessage.Equals(string.Empty))
            {
                retval = ParametersValid.Yes;
            }
            return retval;
        }

        /// <summary>
        /// The first four values number 0 to 3 implicitly; SimultaneousVoiceForCall is fixed at 99
        /// and stays there even if values are added before it.
        /// </summary>
        public enum RxPath
        {
            Main,
            Diversity,
            SimultaneousVoice,
            SimultaneousVoiceDiversity,
            SimultaneousVoiceForCall = 99
        }

        /// <summary>
        /// The values of SamsungAntenna (SAMSUNG_LTE_ANTENNA): 0, the main antenna, is the default.
        /// </summary>
        public static class SamAntenna
        {
            public const int DEFAULT = 0;
        }
        #endregion
    }
}
