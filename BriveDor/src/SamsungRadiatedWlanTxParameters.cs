/*
 * Holds the configurable parameters for a radiated WLAN transmit test. The channel and band tokens
 * are views over the inherited Channel and Band fields, so configuring them writes the base
 * values. Both constructors run CustomInitialize, which fixes the signal type to WLAN and sets the
 * command timeout.
 */
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;

namespace BriveDor
{
    [System.Serializable]
    public class SamsungRadiatedWlanTxParameters : RadiatedTxParameters
    {
        /// <summary>
        /// Has no TestParameter attribute, so it is not exposed as a configuration token;
        /// CustomInitialize sets it to 11000.
        /// </summary>
        public int CommandTimeout;

        /// <summary>
        /// Exposes the inherited Channel under the CHANNEL token; the declared valid range is 1 to
        /// 14.
        /// </summary>
        [TestParameter(Name = "CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "1-14", DependentParameters = "", Description = "WLAN Channel value range 1 to 14")]
        public int WlanChannel
        {
            get { return Channel; }
            set { Channel = value; }
        }

        /// <summary>
        /// Exposes the inherited Band under the BAND token, so reading or writing either name
        /// affects the same value.
        /// </summary>
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "WLAN Band to use (2.4 Ghz, 3.6 Ghz or 5 Ghz")]
        public RfBand WlanBand
        {
            get { return Band; }
            set { Band = value; }
        }

        [TestParameter(Name = "ENABLE_TX_OFF", Units = "Y/N", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Enable the execution of BT TX Off.")]
        public YesNoParameter EnableTxOff { get; set; }

        [TestParameter(Name = "DELAY_BETWEEN_WRITE_AND_READ", Units = "msec", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Delay between write and read.")]
        public int DelayBetweenWriteAndRead { get; set; }

        [TestParameter(Name = "ENABLE_MODULE", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "Set to Yes to disable the device module at the end of the test.  Set to No to NOT disable the module; this is used when multiple tests are run so the module does not have to be enabled for each test.")]
        public YesNoParameter EnableModule { get; set; }

        /// <summary>
        /// Marked as a status-group parameter so the test can reach the device cache through its
        /// parameters.
        /// </summary>
        [TestParameter(Name = "CACHE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Cache to store device information.", SpecGroup = SpecGroup.Status)]
        public ICache Cache { get; set; }

        [TestParameter(Name = "USE_MOTO_USB_NET_PORT", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary, or will use default COM port communication")]
        public YesNoParameter UseMotoUsbNetPortToCommunicateWithPhone { get; set; }

        public SamsungRadiatedWlanTxParameters()
        {
            CustomInitialize();
        }

        /// <summary>
        /// Deserialization restores base state first, and then CustomInitialize overwrites Signal
        /// and CommandTimeout, so a serialized timeout value is not kept.
        /// </summary>
        public SamsungRadiatedWlanTxParameters(SerializationInfo info, StreamingContext context)
        : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Signal is forced to WLAN whatever value the base state held.
        /// </summary>
        protected override void CustomInitialize()
        {
            Signal = SignalType.WLAN;
            CommandTimeout = 11000;
        }

    }
}
