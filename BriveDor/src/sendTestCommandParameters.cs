using System;
using System.Runtime.Serialization;
using PnPDeviceManagement;

namespace BriveDor
{
    /// <summary>
    /// Parameters of Testapplication_NSFT.sendTestCommand_TEST: one test command, given by name or
    /// by opcode, sent with its data to the phone at a test position over an interface, with the
    /// reply it must give and the spec its overall status is checked against.
    /// </summary>
    [Serializable]
    public class sendTestCommandParameters : TestParameters
    {
        [TestParameter(Name = "COMMAND", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test command name, or its opcode in hex, as COMMAND_NAME_TYPE says.")]
        public string Command { get; set; }

        [TestParameter(Name = "COMMAND_NAME_TYPE", Units = "", DefaultValue = "OpCode", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Whether COMMAND is the test command's name or its opcode.")]
        public TestCommandNameVariableType CommandNameType { get; set; }

        [TestParameter(Name = "SEND_DATA", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "Data sent with the command, in hex.")]
        public string SendData { get; set; }

        [TestParameter(Name = "RESPONSE_DATA", Units = "", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "Expected reply data in hex; empty does not check the reply.")]
        public string ResponseData { get; set; }

        [TestParameter(Name = "TIMEOUT", Units = "sec", DefaultValue = "0", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "Reply timeout in seconds; 0 or less uses the test command's own timeout.")]
        public int Timeout { get; set; }

        [TestParameter(Name = "USB_PORT_NUMBER", Units = "", DefaultValue = "1", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "Test position of the phone.")]
        public int UsbPortNumber { get; set; }

        [TestParameter(Name = "INTERFACE_TYPE", Units = "", DefaultValue = "TEST_COMMAND", SiteParameter = false, Configurable = true, RequiredInDataContainer = false,
            Description = "Interface of the phone the command goes through.")]
        public InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType { get; set; }

        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec OverallStatusSpec { get; set; }

        /// <summary>The same spec under the name the failure path reads it by.</summary>
        public TestSpec StatusSpec { get { return OverallStatusSpec; } set { OverallStatusSpec = value; } }

        public sendTestCommandParameters()
        {
        }

        public sendTestCommandParameters(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
