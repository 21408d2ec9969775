/*
 * Holds the configurable settings for a WCDMA radiated transmit test step on top of the radiated
 * transmit base parameters. Each property's TestParameter attribute supplies its configuration
 * name, units, default and spec group. The band and channel properties read and write the base
 * Band and Channel. Both constructors call CustomInitialize, which sets the signal type to WCDMA,
 * and validation accepts a band only when its enum name contains "WCDMA".
 */
using System;
using System.Linq;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Runtime.Serialization;

namespace BriveDor
{
    [Serializable]
    public class MtkRadiatedWCDMATxV2Parameters : RadiatedTxParameters
    {
        /// <summary>
        /// Same values as the receive set's RxPath, but a separate type, so values from one cannot
        /// be assigned to the other without a cast.
        /// </summary>
        public enum RxPath
        {
            Main = 0,
            Diversity = 1,
            SimultaneousVoice = 2,
            SimultaneousVoiceDiversity = 3,
            /// <summary>
            /// 99 breaks the 0 to 3 run, so code that maps paths by value must handle it apart; the
            /// receive step's path string gives "NOT_DEFINED" for anything outside 0 to 3.
            /// </summary>
            SimultaneousVoiceForCall = 99,
        }

        #region Non-configurable properties

        #endregion Non-configurable properties

        #region Un-assigned configurable properties (set/validate in UpdateArraySizes(), ValidateArraySizes)

        #endregion Un-assigned configurable properties

        #region Assigned configurable properties

        /// <summary>
        /// Overall pass/fail spec token for the transmit step.
        /// </summary>
        [TestParameter(
            Name = "STATUS",
            Units = "P/F",
            DefaultValue = "",
            SiteParameter = false,
            Configurable = true,
            RequiredInDataContainer = true,
            ValidRangeList = "",
            DependentParameters = "",
            Description = "Test overall status spec.",
            SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }


        /// <summary>
        /// Aliases over the base Band and Channel, just like the receive parameters.
        /// </summary>
        [TestParameter(
            Name = "MTK_BAND",
            Units = "",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Band.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public RfBand MtkSelectedBand { get { return Band; } set { Band = value; } }

        [TestParameter(
            Name = "MTK_WCDMA_CHANNEL",
            Units = "",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Channel.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 MtkSelectedChannel { get { return Channel; } set { Channel = value; } }

        [TestParameter(
            Name = "MTK_WCDMA_idx",
            Units = "",
            DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "WCDMA Power control level.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public Int32 Mtkidx { get; set; }

        /// <summary>
        /// 0, the default, has the step read the DAC value from the unit (MtkRadiatedWCDMATxV2).
        /// </summary>
        [TestParameter(
            Name = "MTK_DAC",
            Units = "",
            DefaultValue = "0",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Unit's DAC value. Set 0 to get from unit.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public UInt16 MtkDac { get; set; }

        /// <summary>
        /// Typed int in milliseconds, unlike the receive set's uint TestTimeout, so the type itself
        /// does not reject a negative value.
        /// </summary>
        [TestParameter(
            Name = "MTK_WCDMA_TIMEOUT",
            Units = "ms",
            DefaultValue = "2000",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Timeout.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public int MtkTimeOut { get; set; }

        /// <summary>
        /// The default "Main" is value 0 of this class's RxPath; the receive step turns the same
        /// names into the codes C0 to C3.
        /// </summary>
        [TestParameter(
            Name = "UUT_RF_PATH",
            Units = "",
            DefaultValue = "Main",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Path selector on PCB... for C0, C1, C2, etc.")]
        public RxPath RfPath { get; set; }


        #endregion Assigned configurable properties

        #region Constructors

        public MtkRadiatedWCDMATxV2Parameters()
        {
            CustomInitialize();
        }

        public MtkRadiatedWCDMATxV2Parameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The base deserialization constructor runs first, so the WCDMA assignment here comes
            // after anything it sets.
            CustomInitialize();
        }

        #endregion Constructors

        #region Overriden methods

        /// <summary>
        /// Forces WCDMA on every construction, including deserialization, overriding any stored
        /// Signal value.
        /// </summary>
        protected override void CustomInitialize()
        {
            Signal = SignalType.WCDMA;
        }

        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            // The result starts as No and only changes to Yes when errorMessage is still empty
            // after the checks, so an unsupported band such as a GSM one returns No with its
            // message.
            var validStatus = ParametersValid.No;
            errorMessage = string.Empty;
            // Only the band name is checked: any RfBand containing "WCDMA" passes and any other
            // returns No with the message set.
            if (MtkSelectedBand.ToString().Contains("WCDMA"))
                errorMessage = string.Empty;
            else
                errorMessage = "BAND not supported - Only a WCDMA related band is compatible";
            // The message alone decides the result, so a new check fails validation just by
            // setting errorMessage to any non-empty text.
            if (errorMessage.Equals(string.Empty))
            {
                validStatus = ParametersValid.Yes;
            }
            return validStatus;
        }
        #endregion Overriden methods
    }

}
