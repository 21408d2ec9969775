using System;

namespace BriveDor
{
    /// <summary>
    /// Parameter set for waiting on a device to connect; it is serializable so the framework can
    /// persist and restore it through the serialization constructor below.
    /// </summary>
    [Serializable]
    public class WaitForDeviceArrivalParameters : TestParameters
    {
        [TestParameter(Name = "INTERFACE_TYPE", Units = "", DefaultValue = "", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Device interface type to wait for.")]
        public PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }


        /// <summary>
        /// Timeout is whole seconds; the default of 15 applies only when no configured value is
        /// supplied.
        /// </summary>
        [TestParameter(Name = "TIMEOUT", Units = "Seconds", DefaultValue = "15", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = true, ValidRangeList = "",
            DependentParameters = "", Description = "Wait for device arrival timeout in seconds.")]
        public int Timeout { get; set; }

        /// <summary>
        /// Unsigned, so a negative retry count cannot be stored; zero means the wait runs once with
        /// no retry.
        /// </summary>
        [TestParameter(Name = "RETRIES", Units = "Count", DefaultValue = "8", SiteParameter = false,
            Configurable = true, RequiredInDataContainer = false, ValidRangeList = ">=0",
            DependentParameters = "", Description = "Number of retries to execute wait for device arrival if failing.")]
        public uint Retries { get; set; }

        /// <summary>
        /// Status spec is excluded from statistical analysis, so it records only the overall pass
        /// or fail.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            ValidRangeList = "", SpecGroup = SpecGroup.Status_No_Stat_Analysis,
            DependentParameters = "", Description = "Test overall status spec.")]
        public TestSpec StatusSpec { get; set; }


        [TestParameter(Name = "USE_TORLALIO_USB_NET_PORT", Units = "", DefaultValue = "Yes",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "",
            DependentParameters = "", Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary")]
        public YesNoParameter UseTorlalioUsbNetPortToCommunicateWithPhone { get; set; }

        /// <summary>
        /// Defaults to port 1 when not configured.
        /// </summary>
        [TestParameter(Name = "DEVICE_ASSIGNED_USB_PORT_NUMBER", Units = "", DefaultValue = "1",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            ValidRangeList = "",
            DependentParameters = "", Description = "Socket number for connection.")]
        public int DeviceAssignedUsbPortNumber { get; set; }




        /// <summary>
        /// Default constructor 
        /// </summary>
        public WaitForDeviceArrivalParameters()
        {
            // Both constructors call CustomInitialize so an instance built directly and one
            // restored from serialized data end up in the same state.
            CustomInitialize();
        }

        /// <summary>
        /// Serialization constructor 
        /// </summary>
        /// <param name="info">info</param>
        /// <param name="context">context</param>
        public WaitForDeviceArrivalParameters(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Intentionally empty; this class needs no setup beyond the base class.
        /// </summary>
        protected override void CustomInitialize()
        {
        }


        /// <summary>
        /// Update the array size parameters.  Most of the time the 
        /// array size is driven by the array size parameter itself and 
        /// this method is called from the core when the array size parameter is loaded.
        /// This method is implemented by the user only when specific array sizes need to 
        /// be calculated for arrays that are not driven by the array size parameter.
        /// Notice: test developer still need to update test cases by the new array size in this method
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }


        /// <summary>
        /// Validate all the array size parameters are consistent.
        /// This method is implemented by the user only when array size of 
        /// certain arrays need to be validated bahaviorly.
        /// </summary>
        /// <param name="errorMessage">errorMessage</param>
        /// <returns>True or false whether array sizes are valid</returns>
        public override bool ValidateArraySizes(out string errorMessage)
        {
            // No array parameters exist here, so validation always succeeds with an empty message.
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

        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }
    }
}
