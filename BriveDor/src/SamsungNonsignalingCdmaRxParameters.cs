/*
 * Holds the settings for one non-signalling CDMA receive measurement: band, channel, four
 * measurement on/off flags and an overall status spec, each tagged with TestParameter metadata.
 * The receive tests create one object per SetSpecialParameters call. They overwrite the channels,
 * flags, status spec and test name on every channel before passing the object to the test
 * application. Most overrides defer to TestParameters, but array sizes always validate and the
 * test always reports that it should run.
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
    public class SamsungNonsignalingCdmaRxParameters : TestParameters
    {
        /// <summary>
        /// Marked as required in the data container; the receive tests fill it with the RfBand
        /// chosen in SetSpecialParameters.
        /// </summary>
        [TestParameter(Name = "BAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "GSM900, GSM1800, GSM1900, GSM850, GSM400, GSMGT800", DependentParameters = "", Description = "")]
        public RfBand Band { get; set; }
        /// <summary>
        /// A UInt16, so channel numbers cast into it keep only their low 16 bits; the valid range
        /// is given as &gt;0.
        /// </summary>
        [TestParameter(Name = "TX_CHANNEL", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = ">0", DependentParameters = "", Description = "")]
        public UInt16 TxChannel { get; set; }
        /// <summary>
        /// The receive tests set all four flags right before each attempt, so the values used come
        /// from that code.
        /// </summary>
        [TestParameter(Name = "ENABLE_RSSI_1", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_rssi1 { get; set; }
        [TestParameter(Name = "ENABLE_RSSI_2", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_rssi2 { get; set; }
        [TestParameter(Name = "ENABLE_FER", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_fer { get; set; }
        [TestParameter(Name = "ENABLE_LOOP_RSSI", Units = "", DefaultValue = "true", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "")]
        public bool b_loopRssi { get; set; }

        /// <summary>
        /// Grouped as the status spec; the receive tests assign a new TestSpec with limits 0 and 0
        /// for every channel.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// Default constructor that sets parameter defaults.
        /// </summary>
        public SamsungNonsignalingCdmaRxParameters()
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
        public SamsungNonsignalingCdmaRxParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Runs after the base deserialization constructor, so both construction paths go
            // through the same initialization.
            CustomInitialize();
        }

        /// <summary>
        /// Empty, so neither constructor sets any value of its own.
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
            // Always reports valid sizes with an empty message.
            errorMessage = "";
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
