/*
 * Holds the configurable settings for a power-up checkpoint query test as a serializable subclass
 * of TestParameters. Each property carries TestParameter metadata: the external name, units,
 * default text, valid range, whether it is required in the data container, and a description.
 */
namespace BriveDor
{
    #region NameSpace

    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using static PnPDeviceManagement.InterfaceDescriptorTypeHelper;

    #endregion NameSpace

    /// <summary>
    /// The serialization constructor further down goes with this attribute so that saved parameter
    /// sets can be rebuilt through the base class.
    /// </summary>
    [Serializable]
    public class powerUpCheckpointQueryParameters : TestParameters
    {
        #region Test Parameters

        #region LOCAL SETUP PARAMETERS

        #region LOCAL TEST PARAMETERS

        /// <summary>
        /// The empty ValidRangeList puts no range limit on this spec, and its SpecGroup places it
        /// under status with no statistical analysis.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F"
        , DefaultValue = ""
        , SiteParameter = false
        , Configurable = true
        , RequiredInDataContainer = true
        , ValidRangeList = ""
        , DependentParameters = ""
        , Description = "Test overall status spec."
        , SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// The valid range "&gt;=0" admits zero milliseconds. The default is empty while the value
        /// is marked required in the data container.
        /// </summary>
        [TestParameter(Name = "DELAY_BETWEEN_QUERIES", Units = "milliseconds"
        , DefaultValue = ""
        , SiteParameter = false
        , Configurable = true
        , RequiredInDataContainer = true
        , ValidRangeList = ">=0"
        , DependentParameters = ""
        , Description = "Amount of time to wait between querries of PWR_UP_CHK TCMD")]
        public int DelayBetweenQueries { get; set; }

        /// <summary>
        /// The property name keeps its own spelling, while the external name MAXIMUM_TIME_TO_QUERY
        /// is the one given in the metadata.
        /// </summary>
        [TestParameter(Name = "MAXIMUM_TIME_TO_QUERY", Units = "milliseconds"
        , DefaultValue = ""
        , SiteParameter = false
        , Configurable = true
        , RequiredInDataContainer = true
        , ValidRangeList = ">=0"
        , DependentParameters = ""
        , Description = "Maximum time to Query for Power Up Checkpoint to be reached")]
        public int MaximumTimeToQuerry { get; set; }

        /// <summary>
        /// The enum type comes from the static import of InterfaceDescriptorTypeHelper.
        /// </summary>
        [TestParameter(Name = "INTERFACE_TYPE", Units = ""
        , DefaultValue = ""
        , SiteParameter = false
        , Configurable = true
        , RequiredInDataContainer = true
        , ValidRangeList = ""
        , DependentParameters = ""
        , Description = "Device interface type to connect.")]
        public INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }

        /// <summary>
        /// This is the only parameter here with a non-empty default ("1") and not marked as
        /// required in the data container.
        /// </summary>
        [TestParameter(Name = "DEVICE_ASSIGNED_USB_PORT_NUMBER", Units = ""
        , DefaultValue = "1"
        , SiteParameter = false
        , Configurable = true
        , RequiredInDataContainer = false
        , ValidRangeList = ""
        , DependentParameters = ""
        , Description = "Socket number for connection.")]
        public int DeviceAssignedUsbPortNumber { get; set; }

        #endregion LOCAL TEST PARAMETERS

        #endregion LOCAL SETUP PARAMETERS

        #endregion Test Parameters

        #region Constructors (2)

        public powerUpCheckpointQueryParameters()
            : base()
        {

        }

        /// <summary>
        /// Passes the serialized state straight to the base constructor and adds no handling of its
        /// own.
        /// </summary>
        public powerUpCheckpointQueryParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        #endregion Constructors

    }

}
