using PnPDeviceManagement;

namespace testcommandsharp
{
    /// <summary>
    /// Test commands to the phone: the device manager they find the phone's interfaces with, and the
    /// interface type the next commands go through.
    /// </summary>
    public partial class testcommandclass
    {
        public static PnPDeviceManager MyManager = new PnPDeviceManager();

        public static InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.NONE;
    }

    /// <summary>
    /// Creating one sets the interface type the test commands use.
    /// </summary>
    public class SetTestCommandClassInterfaceType
    {
        public SetTestCommandClassInterfaceType(InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE type)
        {
            testcommandclass.InterfaceType = type;
        }
    }
}
