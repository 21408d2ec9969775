namespace BriveDor
{
    using System.Runtime.Serialization;
    using Pritatro.NexTestEquipment.TestSet;
    using ZendaZa;
    using System;

    /// <summary>
    /// This class is responsible for the parameters used in the QuavilorRadiatedWCDMATx tests
    /// </summary>
    [Serializable]
    public class QuavilorRadiatedWCDMATxParameters : RadiatedTxParameters
    {
        /// <summary>
        /// Enumeration of the decision on Rx Path of a Phone
        /// </summary>
        public enum RxPath
        {
            /// <summary>
            /// The numeric values match the C-index that TxPathUutString returns for each path.
            /// </summary>
            Main = 0,
            Diversity = 1,
            SimultaneousVoice = 2,
            SimultaneousVoiceDiversity = 3,
            SimultaneousVoiceForCall = 99,
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the command response timeout, by default 11000
        /// </summary>
        public int CommandTimeout;

        /// <summary>
        /// This value is the flag for wcdma line for filter measurement
        /// </summary>
        public bool Quavilor_Txon;
        #endregion

        #region TestParameter - Site Variables

        /// <summary>
        /// Gets or sets the Tx Channel to test on
        /// </summary>
        [TestParameter(Name = "CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "0-30000", DependentParameters = "", Description = "TX Channel to test on")]
        public int TxChannel
        {
            // TxChannel is an alias for the base Channel, so setting either one changes both.
            get { return this.Channel; }
            set { this.Channel = value; }
        }

        /// <summary>
        /// Gets or sets the TX power target
        /// </summary>
        [TestParameter(Name = "POWER_TARGET", Units = "24", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "TX power the phone is to put out for the test")]
        public double TxPowerTargetDbm { get; set; }


        /// <summary>
        /// Gets or sets the RX Path of the Device
        /// </summary>
        [TestParameter(Name = "UUT_RF_PATH", Units = "", DefaultValue = "Main", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Path selector on PCB... for C0, C1, C2, etc.")]
        public RxPath RfPath { get; set; }

        /// <summary>
        /// Gets or sets the DelayBetweenWriteAndRead of the Device
        /// </summary>
        [TestParameter(Name = "DELAY_BETWEEN_WRITE_AND_READ", Units = "msec", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Delay between write and read.")]
        public int DelayBetweenWriteAndRead { get; set; }
		
		/// <summary>
        /// Gets or sets the Band being tested
        /// </summary>
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Band being tested - must be a valid CDMA or WCDMA band")]
        public RfBand RfBandTestParameter
        {
            // An alias for the base Band, which is used for the cal table key and for validation.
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
        /// Gets or sets the Signal Type being used
        /// </summary>
        [TestParameter(Name = "SIGNAL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Type of signa being used - must be a valid CDMA or WCDMA signal")]
        public SignalType RfSignalTypeTestParameter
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
        /// Gets or sets cache parameter.
        /// </summary>
        [TestParameter(Name = "CACHE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Cache to store device information.", SpecGroup = SpecGroup.Status)]
        public global::ZendaZa.ICache Cache { get; set; }

        /// <summary>
        /// Gets or sets state of "use pritatro usb network interface to communicate with phone" indicator.
        /// </summary>
        [TestParameter(Name = "USE_TORLALIO_USB_NET_PORT", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the QuavilorRFLibrary, or will use default COM port communication")]
        public YesNoParameter UseTorlalioUsbNetPortToCommunicateWithPhone { get; set; }
        #endregion

        #region Initialize

        /// <summary>
        /// Initializes a new instance of the QuavilorRadiatedWCDMATxParameters class
        /// </summary>
        public QuavilorRadiatedWCDMATxParameters()
        {
            // Both the default and the deserialization constructors apply these defaults. After
            // deserialization, CustomInitialize runs after the base constructor has restored its
            // state.
            this.CustomInitialize();
        }

        /// <summary>
        /// Initializes a new instance of the QuavilorRadiatedWCDMATxParameters class
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public QuavilorRadiatedWCDMATxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.CustomInitialize();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Set the Default Values
        /// </summary>
        protected override void CustomInitialize()
        {
            // The command timeout is passed to every send and receive. With no other setter it
            // always stays 11000.
            CommandTimeout = 11000;
            Quavilor_Txon = false;

        }

        #endregion

        /// <summary>
        /// Method to verify if all parameters are valid
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid validParams = ParametersValid.No;
            errorMessage = string.Empty;

            // Validation only checks that the band name contains "WCDMA". Signal, channel and
            // power limits are not checked here.
            if (this.RfBandTestParameter.ToString().Contains("WCDMA"))
            {
                errorMessage = string.Empty;
            }
            else
            {
                errorMessage = "BAND not supported - Only a WCDMA related band is compatible";
            }

            // no other validation right now
            if (errorMessage.Equals(string.Empty))
            {
                validParams = ParametersValid.Yes;
            }

            return validParams;
        }
    }
}
