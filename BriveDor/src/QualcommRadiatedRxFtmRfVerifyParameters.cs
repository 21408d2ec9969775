/*
 * Holds the configurable test parameters for a radiated receive (Rx) check that is driven through
 * FTM RF verification commands. Each value is a property tagged with a TestParameter attribute
 * giving its name, units, default and description. Both constructors, including the
 * deserialization one, end in CustomInitialize. For NR5G signals it turns band and channel into a
 * downlink frequency plus the configured offset, and it throws if the conversion reports an error.
 * DisableParametersNotBeingUsed applies the base rules and then switches dependent parameters on
 * or off from the signal type and the Yes/No and when-to-read choices. The RFFE list strings are
 * parsed into byte arrays on each read by the generic comma-delimited parser, and RxPathIdentifier
 * turns the chosen receiver chain and antenna override into a short path label.
 */
using System;
using System.Linq;
using System.Globalization;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Runtime.Serialization;
using System.Diagnostics;
using Pritatro.DraleBex.Conversions;

namespace BriveDor
{
    #region QualcommRadiatedRxFtmRfVerifyParameters

    /// <summary>
    /// Test parameters for QualcommRadiatedRxFtmRfVerify class; class used to store information regarding 
    /// measuring Rx test parameters for radiated testing via PC Test Application.
    /// </summary>
    [Serializable]
    public class QualcommRadiatedRxFtmRfVerifyParameters : RadiatedRxParameters
    {
        /// <summary>
        /// Constructor to create QualcommRadiatedRxFtmRfVerifyParameters instance.
        /// </summary>
        public QualcommRadiatedRxFtmRfVerifyParameters() { CustomInitialize(); }

        /// <summary>
        /// Constructor to create QualcommRadiatedRxFtmRfVerifyParameters instance.
        /// </summary>
        public QualcommRadiatedRxFtmRfVerifyParameters(SerializationInfo info, StreamingContext context) : base(info, context) { CustomInitialize(); }

        /// <summary>
        /// Custom initialize method where class constants can be initialized.
        /// </summary>
        protected override void CustomInitialize()
        {
            // Only the two NR5G signal types get a precomputed receive frequency; for every other
            // signal this method leaves NR5G_RxFrequency unchanged. In the deserialization
            // constructor this runs after the base constructor, because C# always runs the base
            // constructor before the derived constructor body.
            if (Signal == SignalType.Nr5g_A || Signal == SignalType.Nr5g_B)
            {
                // The conversion's out argument overwrites this value; only a non-empty result
                // afterwards is treated as a failure.
                string errorMsg = string.Empty;
                // The signal and band enum names are passed as strings along with the channel,
                // converted in the downlink direction, and FreqOffset is then added as is. For
                // example, if the channel maps to F and DOWNLINK_FREQ_OFFSET is 0.5, the stored
                // value is F + 0.5.
                double frequency = Conversion.ChannelToFrequency(Signal.ToString(), Band.ToString(), Channel, RfDirection.Downlink, out errorMsg) + FreqOffset;
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    // A failed conversion is raised as a critical TestApplicationException
                    // carrying the conversion's own message. A band and channel pair that cannot
                    // be converted therefore stops construction of the parameter object instead of
                    // leaving a frequency behind.
                    throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, errorMsg, TraceEventType.Critical);
                }
                // Stored once here. None of the setters in this class recompute it, so later
                // changes to channel, band or offset through them do not update this field.
                this.NR5G_RxFrequency = frequency;
            }
        }
        /// <summary>
        /// Public parameter NR5G_RxFrequency.
        /// </summary>
        public double NR5G_RxFrequency;
        /// <summary>
        /// Public property for SIGNAL.
        /// </summary>
        [TestParameter(Name = "SIGNAL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Signal type (technology) being tested.")]
        public new SignalType SignalType
        {
            // Reads and writes the inherited Signal value under the SIGNAL parameter name. The new
            // modifier hides the base member of the same name, so code holding a base-class
            // reference reaches the base member instead of this attributed one.
            get { return Signal; }
            set { Signal = value; }
        }

        /// <summary>
        /// Public property for BAND.
        /// </summary>
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "RF band being tested.")]
        public new RfBand RfBand
        {
            // Same pattern as SignalType: exposes the inherited Band under the BAND parameter
            // name.
            get { return Band; }
            set { Band = value; }
        }

        /// <summary>
        /// Public property for CHANNEL.
        /// </summary>
        [TestParameter(Name = "CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Rx channel (ARFCN) to test on.")]
        public new int RxChannel
        {
            // Maps the CHANNEL parameter onto the inherited Channel, which CustomInitialize reads
            // to compute the NR5G receive frequency.
            get { return Channel; }
            set { Channel = value; }
        }

        /// <summary>
        /// Public DOWNLINK_FREQ_OFFSET parameter.
        /// </summary>
        [TestParameter(Name = "DOWNLINK_FREQ_OFFSET", Units = "MHz", DefaultValue = "0.0", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "Frequency offset to apply to downlink signal (from center freq of channel).  This is usually used for CW signal type.")]
        public double FreqOffset { get; set; }

        // DUT receiver path to use for this test
        [TestParameter(Name = "DUT_RECEIVER_PATH", Units = "", DefaultValue = "Main", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "DUT receiver path to use for this test.")]
        public QualcommCommands.RecommendedRadioAllocation.RfChainType DutReceiverPath { get; set; }

        /// <summary>
        /// Public SIGNAL_BANDWIDTH parameter.
        /// </summary>
        [TestParameter(Name = "SIGNAL_BANDWIDTH", Units = "MHz", DefaultValue = "_10MHz", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Bandwidth of the downlink (Rx) signal; used for LTE signal types only.")]
        public QualcommCommands.FtmRfTestCommand.LteBandwidthType SignalBandwidth { get; set; }

        /// <summary>
        /// Public SIGNAL_BANDWIDTH5G parameter.
        /// </summary>
        [TestParameter(Name = "SIGNAL_BANDWIDTH5G", Units = "MHz", DefaultValue = "_40MHz", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Bandwidth of the downlink (Rx) signal; used for NR5G signal types only.")]
        public QualcommCommands.FtmRfTestCommand.Nr5gBandwidthType SignalBandwidth5G { get; set; }

        /// <summary>
        /// Public MEASURE_RX_SENSITIVITY parameter.
        /// </summary>
        [TestParameter(Name = "MEASURE_RX_SENSITIVITY", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Measure Rx sensitivity estimated by the DUT.")]
        public YesNoParameter MeasureRxSensitivity { get; set; }

        /// <summary>
        /// Public MEASURE_RX_PEAK_FREQUENCY parameter.
        /// </summary>
        [TestParameter(Name = "MEASURE_RX_PEAK_FREQUENCY", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Measure Rx peak frequency.")]
        public YesNoParameter MeasureRxPeakFrequency { get; set; }

        /// <summary>
        /// Public REPORT_RX_LNA_GAIN_STATE parameter.
        /// </summary>
        [TestParameter(Name = "REPORT_RX_LNA_GAIN_STATE", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Report the DUT receiver LNA (low noise amplifier) gain state.")]
        public YesNoParameter ReportRxLnaGainState { get; set; }

        /// <summary>
        /// Public RX_SENSITIVITY parameter.
        /// </summary>
        [TestParameter(Name = "RX_SENSITIVITY", Units = "dBm", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Rx estimated sensitivity spec.", SpecGroup = SpecGroup.RF_Stat_Analysis_High)]
        public TestSpec RxSensitivitySpec { get; set; }

        /// <summary>
        /// Public RX_PEAK_FREQUENCY_ERROR parameter.
        /// </summary>
        [TestParameter(Name = "RX_PEAK_FREQUENCY_ERROR", Units = "ppm", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Rx peak frequency error spec.", SpecGroup = SpecGroup.RF_Stat_Analysis)]
        public TestSpec RxPeakFrequencyErrorSpec { get; set; }

        /// <summary>
        /// Public DELAY_AFTER_RECOMMENDED_RADIO_ALLOCATION_CMD parameter.
        /// </summary>
        [TestParameter(Name = "DELAY_AFTER_RECOMMENDED_RADIO_ALLOCATION_CMD", Units = "msec", DefaultValue = "25", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "Delay in msec to wait after executing the recommended radio allocation command to the DUT.")]
        public int DelayAfterRecommendedRadioAllocationCommand { get; set; }

        /// <summary>
        /// Public DELAY_AFTER_DUT_SETUP parameter.
        /// </summary>
        [TestParameter(Name = "DELAY_AFTER_DUT_SETUP", Units = "msec", DefaultValue = "50", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "Delay in msec to wait after completing all DUT setups (configurations).")]
        public int DelayAfterDutSetup { get; set; }

        /// <summary>
        /// Public WHEN_TO_READ_RFFE_SWITCH_STATES parameter.
        /// </summary>
        [TestParameter(Name = "WHEN_TO_READ_RFFE_SWITCH_STATES", Units = "", DefaultValue = "Never", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "When to read the RF front-end (RFFE) switch states such as read when a failure occurs.  The switch states are shown in the log file only.")]
        public testapplication.WhenToDoAction WhenToReadRfFrontEndSwitchStates { get; set; }

        /// <summary>
        /// Public RFFE_CHANNEL_LIST parameter.
        /// </summary>
        [TestParameter(Name = "RFFE_CHANNEL_LIST", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "If reading the RF front-end (RFFE) switch states, this is the comma delimited list of channels to read.")]
        public string RffeChannelListToRead { get; set; }

        /// <summary>
        /// Public RFFE_SLAVE_ID_LIST parameter.
        /// </summary>
        [TestParameter(Name = "RFFE_SLAVE_ID_LIST", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "If reading the RF front-end (RFFE) switch states, this is the comma delimited list of slave ID's to read.")]
        public string RffeSlaveIdListToRead { get; set; }

        /// <summary>
        /// Public RFFE_ADDRESS_LIST parameter.
        /// </summary>
        [TestParameter(Name = "RFFE_ADDRESS_LIST", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "If reading the RF front-end (RFFE) switch states, this is the comma delimited list of addresses to read.")]
        public string RffeAddressListToRead { get; set; }

        /// <summary>
        /// Public OVERRIDE_RX_LNA_GAIN_STATE parameter.
        /// </summary>
        [TestParameter(Name = "OVERRIDE_RX_LNA_GAIN_STATE", Units = "", DefaultValue = "No", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "Over-ride the DUT receiver LNA (low noise amplifier) gain state with a specified gain state value instead of having the DUT auto set the LNA gain state based on the input downlink level.  This should only be set to Yes for debug purposes; normal production should have this set to No.")]
        public YesNoParameter OverrideRxLnaGainState { get; set; }

        /// <summary>
        /// Public RX_LNA_GAIN_STATE parameter.
        /// </summary>
        [TestParameter(Name = "RX_LNA_GAIN_STATE", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Over-riding DUT receiver LNA (low noise amplifier) gain state value used when OVERRIDE_RX_LNA_GAIN_STATE is set to Yes.  The DUT will be forced to use this LNA gain state regardless on the downlink level setting.  This should only be used for debug purposes.")]
        public int RxLnaGainState { get; set; }

        /// <summary>
        /// Public PRIMARY_ANTENNA_PATH parameter.
        /// </summary>
        [TestParameter(Name = "PRIMARY_ANTENNA_PATH", Units = "", DefaultValue = "Use_RRA_CommandResponse", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Use this to over-ride the primary antenna path to use.  " +
            "Set to 'Use_RRA_CommandResponse' to use the RRA command response for the antenna path which is the typical setting.")]
        public QualcommCommands.FtmRfTestCommand.AntennaPathType PrimaryAntennaPath { get; set; }

        /// <summary>
        /// Public DIVERSITY_ANTENNA_PATH parameter.
        /// </summary>
        [TestParameter(Name = "DIVERSITY_ANTENNA_PATH", Units = "", DefaultValue = "Use_RRA_CommandResponse", SiteParameter = false, Configurable = true,
            RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "",
            Description = "Use this to over-ride the diversity antenna path to use.  " +
            "Set to 'Use_RRA_CommandResponse' to use the RRA command response for the antenna path which is the typical setting.")]
        public QualcommCommands.FtmRfTestCommand.AntennaPathType DiversityAntennaPath { get; set; }

        /// <summary>
        /// Public SIGNAL_SUBCARRIERSPACE parameter.
        /// </summary>
        [TestParameter(Name = "SIGNAL_SUBCARRIERSPACE", Units = "kHz", DefaultValue = "_30kHz", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Bandwidth of the uplink (Tx) signal; used for NR5G signal types only.")]
        public QualcommCommands.FtmRfTestCommand.Nr5gSubCarrierSpace SignalSubCarrierSpace { get; set; }

        /// <summary>
        /// Public FTM_RF_VERIFICATION_VERSION parameter.
        /// </summary>
        [TestParameter(Name = "FTM_RF_VERIFICATION_VERSION", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, Description = "FTM_RF_VERIFICATION_VERSION")]
        public string FTM_RF_VERIFICATION_VERSION { get; set; }

        /// <summary>
        /// Auto build test spec meas codes.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            //Placeholder
        }

        /// <summary>
        /// Auto build test spec limits.
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            //Placeholder
        }

        #region update array sizes methods (used to size arrays up to Overall sequence steps)

        /// <summary>
        /// Update array sizes.
        /// </summary>
        public override void UpdateArraySizes()
        {
            // Adds no sizing of its own; all array sizing comes from the base implementation.
            base.UpdateArraySizes();
        }

        /// <summary>
        /// Validate array sizes.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public override bool ValidateArraySizes(out String errorMessage)
        {
            // Accepts any state: the message is set empty and true is returned without checking
            // any array length.
            errorMessage = string.Empty;
            return true;
        }

        #endregion

        /// <summary>
        /// Disables a TestParameter if it is not being used for the current plugin specific context
        /// i.e. 2G, 3G with DCHS, Doppler GPS or Hybrid, GPS instead of normal WCDMA_800 3G without DCHS, etc.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            // The base class rules are applied first; the calls below then act on this class's own
            // dependent parameters.
            base.DisableParametersNotBeingUsed();

            // At most one bandwidth parameter stays active. LTE FDD/TDD keeps the LTE one, the two
            // NR5G types keep the NR5G one, and any other signal type disables both.
            if (SignalType == SignalType.LTE_FDD || SignalType == SignalType.LTE_TDD)
            {
                EnableParameter(Parameters.GetPropertyName(() => this.SignalBandwidth));
                DisableParameter(Parameters.GetPropertyName(() => this.SignalBandwidth5G));
            }
            else if (SignalType == SignalType.Nr5g_A || SignalType == SignalType.Nr5g_B)
            {
                EnableParameter(Parameters.GetPropertyName(() => this.SignalBandwidth5G));
                DisableParameter(Parameters.GetPropertyName(() => this.SignalBandwidth));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => this.SignalBandwidth));
                DisableParameter(Parameters.GetPropertyName(() => this.SignalBandwidth5G));
            }

            // The sensitivity spec is enabled only when its matching measurement is set to Yes,
            // and is disabled for No or any other value.
            if (MeasureRxSensitivity == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => this.RxSensitivitySpec));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => this.RxSensitivitySpec));
            }

            // Same rule for the peak frequency error spec: enabled only for Yes.
            if (MeasureRxPeakFrequency == YesNoParameter.Yes)
            {
                EnableParameter(Parameters.GetPropertyName(() => this.RxPeakFrequencyErrorSpec));
            }
            else
            {
                DisableParameter(Parameters.GetPropertyName(() => this.RxPeakFrequencyErrorSpec));
            }

            // The three RFFE lists are enabled and disabled as a group. Any choice other than
            // Never turns all of them on.
            if (this.WhenToReadRfFrontEndSwitchStates == testapplication.WhenToDoAction.Never)
            {
                DisableParameter(Parameters.GetPropertyName(() => this.RffeChannelListToRead));
                DisableParameter(Parameters.GetPropertyName(() => this.RffeSlaveIdListToRead));
                DisableParameter(Parameters.GetPropertyName(() => this.RffeAddressListToRead));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => this.RffeChannelListToRead));
                EnableParameter(Parameters.GetPropertyName(() => this.RffeSlaveIdListToRead));
                EnableParameter(Parameters.GetPropertyName(() => this.RffeAddressListToRead));
            }

            // The explicit gain state value is disabled only for No; any other override value
            // enables it.
            if (this.OverrideRxLnaGainState == YesNoParameter.No)
            {
                DisableParameter(Parameters.GetPropertyName(() => this.RxLnaGainState));
            }
            else
            {
                EnableParameter(Parameters.GetPropertyName(() => this.RxLnaGainState));
            }
        }

        /// <summary>
        /// Returns the RFFE channels to read; returns null if no channels to read.
        /// </summary>
        public byte[] RffeChannelsToRead
        {
            // Parses the string again on every read and returns a new array. The element count
            // from the parser is not used, because the array length carries the same number.
            get
            {
                int numChannels = 0;
                byte[] bytes = null;
                // With an empty or undefined list the parser returns without assigning, so bytes
                // stays null and null is returned. For example, "16,32" yields { 16, 32 }.
                CommaDelimitedStringToArray(this.RffeChannelListToRead, ref bytes, out numChannels);
                return bytes;
            }
        }

        /// <summary>
        /// Returns the RFFE slave ID's to read; returns null if no ID's to read.
        /// </summary>
        public byte[] RffeSlaveIdsToRead
        {
            get
            {
                int numIds = 0;
                byte[] bytes = null;
                // Same parsing as RffeChannelsToRead, applied to the slave ID list; an empty or
                // undefined list gives null.
                CommaDelimitedStringToArray(this.RffeSlaveIdListToRead, ref bytes, out numIds);
                return bytes;
            }
        }

        /// <summary>
        /// Returns the RFFE addresses to read; returns null if no addresses to read.
        /// </summary>
        public byte[] RffeAddressesToRead
        {
            get
            {
                int numAddresses = 0;
                byte[] bytes = null;
                // Same parsing as RffeChannelsToRead, applied to the address list; an empty or
                // undefined list gives null.
                CommaDelimitedStringToArray(this.RffeAddressListToRead, ref bytes, out numAddresses);
                return bytes;
            }
        }

        /// <summary>
        /// Converts a comma delimited string list to an array of type T (type should be simple value type such as int, uint, etc.).
        /// </summary>
        /// <typeparam name="T">Input simple value type.</typeparam>
        /// <param name="szNonParsedData">Comma delimited string list.</param>
        /// <param name="passedArray">Reference to an output array of simple value type T.</param>
        /// <param name="nNumberOfElement">The number of elements in the returned array.</param>
        /// <returns>Returns a 0 for success; throws an exception on failure.</returns>
        public static int CommaDelimitedStringToArray<T>(string szNonParsedData, ref T[] passedArray, out int nNumberOfElement) where T : IConvertible
        {
            // Only ArgumentException is caught below. Other exceptions from conversion propagate
            // to the caller unchanged, such as a FormatException for "abc" or an OverflowException
            // for "300" when T is byte.
            try
            {
                // The out count must be assigned on every path, including the early return, so it
                // is set to zero before anything else.
                nNumberOfElement = 0;

                // A null, empty or UNDEFINED_STRING_VALUE input returns success with zero elements
                // and leaves passedArray as the caller passed it.
                if (string.IsNullOrEmpty(szNonParsedData) || szNonParsedData == UNDEFINED_STRING_VALUE)
                    return 0;

                // Both commas and newlines separate entries, so "1,2\n3" gives three entries.
                // Entries are not trimmed or removed when empty, so two adjacent commas produce an
                // empty entry that then fails to convert.
                String[] splitData = szNonParsedData.Split(new char[] { ',', '\n' });

                if (splitData == null)
                    throw new TestApplicationException(TestAppErrorCode.CommaDelimitedStringToArrayCanNotParseData, "", TraceEventType.Critical);

                // A new array sized to the number of entries replaces whatever was passed by ref,
                // so an existing array is discarded rather than filled.
                passedArray = new T[splitData.Length];

                int dataCount = 0;
                foreach (var data in splitData)
                {
                    // Enum types are parsed by member name ignoring case, so "main" matches a
                    // member named Main. Every other type goes through Convert.ChangeType with the
                    // invariant culture, so a decimal point is always '.' whatever the machine's
                    // locale.
                    if (typeof(T).IsEnum == true)
                        passedArray[dataCount++] = (T)Enum.Parse(typeof(T), data, true);
                    else
                        passedArray[dataCount++] = (T)Convert.ChangeType(data, typeof(T), CultureInfo.InvariantCulture);
                }

                // Every entry is either stored or an exception ends the method, so the count here
                // always equals the array length.
                nNumberOfElement = passedArray.Length;
            }
            catch (ArgumentException e)
            {
                // The rebuilt message quotes the whole input list, the target type's name and the
                // original exception text, followed by a heading for the possible values.
                var szPossibleValueList = "CommaDelimitedStringToArray error: A value in string list '" + szNonParsedData +
                                          "' is invalid for the return array type of '" + typeof(T).Name + ".  " + e.Message + "\nPossible values are:\n";
                foreach (var enumValue in Enum.GetNames(typeof(T)))
                {
                    szPossibleValueList += enumValue + "\n";
                }
                // The ArgumentException is replaced by a critical TestApplicationException with
                // the invalid test parameter code, so callers see a parameter error rather than a
                // raw parsing error.
                throw new TestApplicationException(TestAppErrorCode.TestParameterIsInvalid, szPossibleValueList, TraceEventType.Critical);
            }

            // Success always returns zero; failures are reported only by exception, never through
            // the return value.
            return 0;
        }

        /// <summary>
        /// Returns RxPathIdentifier for diversity or PRx based upon DutReceiverPath.
        /// </summary>
        public string RxPathIdentifier
        {
            get
            {
                // Main and Diversity honour their antenna path overrides. The two extra chain
                // indices map straight to fixed labels, and any other chain value yields
                // NOT_DEFINED.
                if (this.DutReceiverPath == QualcommCommands.RecommendedRadioAllocation.RfChainType.Main)
                {
                    // With the default Use_RRA_CommandResponse the label is C0. Otherwise the
                    // override's integer enum value is appended, so a value whose integer is 2
                    // gives PRXtoC2.
                    return this.PrimaryAntennaPath == QualcommCommands.FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse ? "C0" : string.Format("PRXtoC{0}", (int)(this.PrimaryAntennaPath));
                }
                else if (this.DutReceiverPath == QualcommCommands.RecommendedRadioAllocation.RfChainType.Diversity)
                {
                    // Mirrors the Main case using the diversity override: C1 by default, otherwise
                    // DRXtoC followed by the override's integer value.
                    return this.DiversityAntennaPath == QualcommCommands.FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse ? "C1" : string.Format("DRXtoC{0}", (int)(this.DiversityAntennaPath));
                }
                else if (this.DutReceiverPath == QualcommCommands.RecommendedRadioAllocation.RfChainType.ChainIndex2)
                {
                    // Chain index 2 ignores both antenna path parameters and always reports C2.
                    return "C2";
                }
                else if (this.DutReceiverPath == QualcommCommands.RecommendedRadioAllocation.RfChainType.ChainIndex3)
                {
                    // Chain index 3 likewise ignores the antenna overrides and always reports C3.
                    return "C3";
                }
                else
                {
                    // Returned as a label for any chain type not matched above, instead of
                    // throwing.
                    return "NOT_DEFINED";
                }
            }
        }
    }
    #endregion
}
