using PnPDeviceManagement;

namespace testcommandsharp
{
    /// <summary>
    /// Reads an element of the phone's nonvolatile data: Build(data) gives element (2 bytes), record
    /// (2 bytes) and length (4 bytes); the reply is the element's bytes.
    /// </summary>
    public class Rdelem : testcommandclass
    {
        public const string Opcode = "000F";

        public Rdelem()
        {
            CommandOpCode = Opcode;
        }

        /// <summary>responseDataSize: the most reply bytes kept.</summary>
        public int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutMs, int responseDataSize)
        {
            int status = Execute(portNumber, interfaceType, timeoutMs);
            if (ResponseData.Length > responseDataSize * 2)
            {
                ResponseData = ResponseData.Substring(0, responseDataSize * 2);
            }
            return status;
        }
    }

    public partial class testcommandclass
    {
        /// <summary>The reply in hex from the given number of hex characters on.</summary>
        public string GetTestCommandDataStringHex(int offset)
        {
            return ResponseData.Length > offset ? ResponseData.Substring(offset) : string.Empty;
        }
    }
}
