/*
 * Holds the settings for one non-signalling CDMA transmit measurement: band, channel, ten
 * measurement on/off flags and an overall status spec. Each is tagged with TestParameter metadata
 * naming it, its default and whether it is configurable. Sam_Rad_Cdma_800_Tx_Test and its subclass
 * build one object per SetSpecialParameters call. For every channel they set nine flags,
 * TxChannel, StatusSpec and TestName before handing it to the test application, and
 * UpdateTestBandsInfoInParamFile reads only Band. The remaining overrides pass through to
 * TestParameters, except that array sizes always validate and CheckIfTestShouldRun always returns
 * true.
 */
using System;
using System.Runtime.Serialization;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    /// <summary>
    /// Description of the parameters used in this test.
    /// </summary>
    [Serializable]
    public class SamsungNonsignalingCdmaTxParameters : TestParameters
    {
        /// <summary>
        /// UpdateTestBandsInfoInParamFile takes the part of this enum name after its first
        /// underscore, so any band used with it needs an underscore in its name.
        /// </summary>
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "GSM900, GSM1800, GSM1900, GSM850, GSM400, GSMGT800", DependentParameters = "", Description = "RF band to perform calibration for.")]
        public RfBand Band { get; set; }
        /// <summary>
        /// The only channel field the transmit test sets. It is a UInt16, so larger channel numbers
        /// lose their high bits in the cast.
        /// </summary>
        [TestParameter(Name = "TX_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = ">0", DependentParameters = "", Description = "Array of downlink channels to perform testing on.  Each channel is tested at the same specified downlink levels and measurements.")]
        public UInt16 TxChannel { get; set; }
        /// <summary>
        /// In calibration the transmit test turns this off, along with EVM, rho, frequency error,
        /// minimum power, splatter and spurious emission.
        /// </summary>
        [TestParameter(Name = "ENABLE_TIMING_ERROR", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_TimingErr { get; set; }
        /// <summary>
        /// Off only in calibration runs; normal runs turn on every flag the transmit test sets.
        /// </summary>
        [TestParameter(Name = "ENABLE_MIN_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_minpower { get; set; }
        [TestParameter(Name = "ENABLE_MAX_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_maxpower { get; set; }
        [TestParameter(Name = "ENABLE_EVM", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_evm { get; set; }
        [TestParameter(Name = "ENABLE_RHO", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_rho { get; set; }
        [TestParameter(Name = "ENABLE_FREQ_ERROR", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_FreqErr { get; set; }
        [TestParameter(Name = "ENABLE_SPURIOUS_EMISSION", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_SpuriousEmmision { get; set; }
        /// <summary>
        /// The transmit test sets this flag in neither branch, so it keeps the value the object had
        /// when it was created.
        /// </summary>
        [TestParameter(Name = "ENABLE_MAX_POWER_CURRENT", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_maxpowercurrent { get; set; }
        /// <summary>
        /// Loop power and maximum power stay on in both calibration and normal runs.
        /// </summary>
        [TestParameter(Name = "ENABLE_LOOP_POWER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_looppower { get; set; }
        [TestParameter(Name = "ENABLE_SPLATTER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_Splatter { get; set; }


        /// <summary>
        /// Replaced with a new TestSpec limited to 0 and 0 for each channel.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Default constructor that sets parameter defaults.
        /// </summary>
        public SamsungNonsignalingCdmaTxParameters()
        {
            // Shares its initialization with the deserialization constructor below.
            CustomInitialize();
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// Constructor used by .NET deserialization
        /// </summary>
        public SamsungNonsignalingCdmaTxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Runs after the base deserialization constructor, so a restored object goes through
            // the same initialization as a new one.
            CustomInitialize();
        }

        /// <summary>
        /// Empty, so construction sets nothing beyond what the base class and property defaults
        /// give.
        /// </summary>
        protected override void CustomInitialize()
        {

        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        public override bool ValidateArraySizes(out string errorMessage)
        {
            // Always reports valid sizes with an empty message; none of the properties declared
            // here is an array.
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Passes straight to the base class, as do the limit and disable overrides below.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        protected override void AutoBuildTestSpecLimits()
        {

            base.AutoBuildTestSpecLimits();
        }


        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }

        /// <summary>
        /// Always true, so this object never blocks the test on its own.
        /// </summary>
        public override bool CheckIfTestShouldRun()
        {
            return true;
        }
    }
}
