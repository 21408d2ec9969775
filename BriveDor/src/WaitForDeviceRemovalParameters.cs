/*
 * Declares the configurable settings for a wait-for-removal test: a pass/fail status spec, a
 * timeout in seconds and a USB port number. Each property carries TestParameter metadata giving
 * its name, units, default and valid range.
 */
using System;
using System.Runtime.Serialization;


namespace BriveDor
{
    [Serializable()]
    public class WaitForDeviceRemovalParameters : TestParameters
    {
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, ValidRangeList = "", DependentParameters = "", Description = "Test overall status spec.", SpecGroup = SpecGroup.Status_No_Stat_Analysis)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// The range "&gt;=0" and the default of "60" seconds are stated only as metadata. The int
        /// property itself accepts any value.
        /// </summary>
        [TestParameter(Name = "TIMEOUT", Units = "Seconds", DefaultValue = "60", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = ">=0", DependentParameters = "", Description = "wait for removal timeout.")]
        public int Timeout { get; set; }

        [TestParameter(Name = "DEVICE_ASSIGNED_USB_PORT_NUMBER", Units = "", DefaultValue = "1", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "Socket number for connection.")]
        public int DeviceAssignedUsbPortNumber { get; set; }


        public WaitForDeviceRemovalParameters() { }

        /// <summary>
        /// The deserialization constructor passes info and context to TestParameters and reads
        /// nothing itself.
        /// </summary>
        public WaitForDeviceRemovalParameters(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }
}
