/*
 * Holds the settings for a radiated CDMA receive test. It exposes the inherited Signal, Band and
 * Channel values as test parameters and adds the RF path, Samsung antenna, downlink frequency
 * offset, write/read delay and USB network port choice. CustomInitialize sets CommandTimeout to
 * 11000. Parameter checking accepts only bands whose enum name contains "CDMA".
 */
using System;
using System.Runtime.Serialization;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Windows.Forms;
using System.Net.Sockets;
using System.IO;

namespace BriveDor
{
	[Serializable]
	public class SamsungRadiatedCdmaRxParameters : RadiatedRxParameters
	{
		#region Public Properties

		/// <summary>
		/// Temp var for ATC commands that require a delay
		/// </summary>
		public int CommandTimeout;

		#endregion

		#region enumerations

        /// <summary>
        /// The numeric values matter because the system treats path values below 10 as measurement
        /// paths.
        /// </summary>
        public enum RxPath
        {
            Main = 0,
            Diversity = 1,
            SimultaneousVoice = 2,
            SimultaneousVoiceDiversity = 3,
            SimultaneousVoiceForCall = 99 // must be greater than 10 because the system assumes it is a measurement path otherwise
        }

		#endregion

		#region Added Parameters

		/// <summary>
		/// Reads and writes the inherited Signal property directly, so both names always hold the
		/// same value.
		/// </summary>
		[TestParameter("SIGNAL", "", "", false, true, true, "", "", "desired technology ut use")]
		public SignalType _signal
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

		// Forcing this parameter to be RfBand instead of CdmaRfBand
		// This is because when a new UE is created in the FormattedMtkUe, they try to cache RfBand parameter, not CdmaRfBand
		[TestParameter("BAND", "", "", false, true, true, "", "", "band for desired technology")]
		public RfBand _band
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
		/// The property is unsigned, but the base Channel is an int. Each access casts between
		/// them, so a value above int.MaxValue would wrap negative when stored.
		/// </summary>
		[TestParameter("CHANNEL", "", "", false, true, true, "0-30000", "", "Channel to test on.  For bands with duplex channel numbers, use the downlink (RX) channel")]
		public uint _channel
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
        /// This path enum is declared in this class. Its default is "Main" (0).
        /// </summary>
        [TestParameter("UUT_RF_PATH", "", "Main", false, true, true, "", "", "RF Path for phone to use for this test")]
        public RxPath RfPath
        {
            get;
            set;
        }


        // Samsung specifics
        [TestParameter("SAMSUNG_LTE_ANTENNA", "", "0", false, true, true, "", "", "LTE Antenna. 0 - Main. 1 - Diversity.", SpecGroup.Status_No_Stat_Analysis)]
        public int SamsungAntenna
        {
            get;
            set;
        }
        
        /// <summary>
        /// The offset is applied from the channel's center frequency and defaults to 0.0 Mhz.
        /// </summary>
        [TestParameter("DOWNLINK_FREQ_OFFSET", "Mhz", "0.0", false, true, false, "", "", "Frequency offset to apply to downlink signal (from center freq of channel)")]
        public double FreqOffset
        {
            get;
            set;
        }

        [TestParameter("DELAY_BETWEEN_WRITE_AND_READ", "msec", "0", false, true, true, "", "", "Delay between write and read.")]
        public int DelayBetweenWriteAndRead
        {
            get;
            set;
        }

        /// <summary>
        /// When No, communication with the phone falls back to the default COM port.
        /// </summary>
        [TestParameter("USE_TORLALIO_USB_NET_PORT", "", "Yes", false, true, false, "", "", "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary, or will use default COM port communication")]
        public YesNoParameter UseTorlalioUsbNetPortToCommunicateWithPhone
        {
            get;
            set;
        }


		#endregion

		#region Required Functions

		public SamsungRadiatedCdmaRxParameters()
		{
		}

		/// <summary>
		/// Deserialization constructor. All stored state is restored by the base class.
		/// </summary>
		public SamsungRadiatedCdmaRxParameters(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// To be called when arrays are resized (usually resized due to user changing the paramasExpanded control)
		/// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

		/// <summary>
		/// Every array size is accepted, and the error message is always empty.
		/// </summary>
		public override bool ValidateArraySizes(out string errorMessage)
		{
			errorMessage = string.Empty;
			return true;
		}

		protected override void AutoBuildTestSpecMeasCodes()
		{
            base.AutoBuildTestSpecMeasCodes();
		}

		protected override void AutoBuildTestSpecLimits()
		{
            base.AutoBuildTestSpecLimits();
		}

        /// <summary>
        /// Runs as the custom initialization hook. It sets the default delay used by ATC commands
        /// that need one.
        /// </summary>
        protected override void CustomInitialize()
        {
            // default this value
            this.CommandTimeout = 11000;
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            ParametersValid parametersOk = ParametersValid.No;
            errorMessage = string.Empty;

            // The check is a case-sensitive substring match on the enum name. For example, a band
            // named with "CDMA" passes, while a band whose name lacks that text sets the error.
            if (this.Band.ToString().Contains("CDMA"))
            {
                errorMessage = string.Empty;
            }
            else
            {
                errorMessage = "BAND not supported - Only a CDMA related band is compatible";
            }

            // ok?
            if (errorMessage.Equals(string.Empty))
            {
                parametersOk = ParametersValid.Yes;
            }

            return parametersOk;
        }
        
        #endregion
	}
}
