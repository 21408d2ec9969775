/*
 * Declares two tokens through TestParameter attributes: a required pass/fail status spec and an
 * optional Yes/No flag for the USB network port. Both constructors end in the same empty
 * CustomInitialize. Validity checks, array sizing and spec building come from TestParameters.
 */
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Parameter set for the step that creates the RF object. Every override only forwards to the
    /// base class, except array size validation, which always succeeds.
    /// </summary>
    [Serializable]
    public class SamsungRfObjectCreateParameters : TestParameters
    {

        /// <summary>
        /// The default is empty and the token is required in the data container, so the status spec
        /// is expected to come from the configuration.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "", SiteParameter = false, Configurable = true, RequiredInDataContainer = true, Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public TestSpec StatusSpec { get; set; }

        /// <summary>
        /// This token is not required in the data container, and its declared default is Yes. The
        /// auto-property has no initializer, so until a value is assigned it holds the enum's zero
        /// value, whichever member that is.
        /// </summary>
        [TestParameter(Name = "USE_MOTO_USB_NET_PORT", Units = "", DefaultValue = "Yes", SiteParameter = false, Configurable = true, RequiredInDataContainer = false, ValidRangeList = "", DependentParameters = "", Description = "if set to Yes, use Pritatro usb network interface to communicate with phone, and will set the DeviceOpen/Read/Write... function pointer when new the SamsungRFLibrary")]
        public YesNoParameter UseMotoUsbNetPortToCommunicateWithPhone { get; set; }

        public SamsungRfObjectCreateParameters()
        {
            // The deserialization constructor makes the same call, so both ways of building an
            // instance finish the same way.
            CustomInitialize();
        }

        /// <summary>
        /// This class adds no check of its own on the two tokens above. Both the result and the
        /// error message come from the base.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return base.AreAllParameterValuesValid(out errorMessage);
        }

        /// <summary>
        /// The base restores serialized values first, and CustomInitialize runs afterwards, so
        /// anything it set would override restored values.
        /// </summary>
        public SamsungRfObjectCreateParameters(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            CustomInitialize();
        }

        /// <summary>
        /// Nothing is set here, so an instance holds only what the base and the property defaults
        /// give it.
        /// </summary>
        protected override void CustomInitialize()
        {
        }

        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

        /// <summary>
        /// There are no array parameters here, so validation always passes with an empty message.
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

        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }
    }
}
