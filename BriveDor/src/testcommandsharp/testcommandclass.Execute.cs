using System;
using System.Linq;
using PnPDeviceManagement;

namespace testcommandsharp
{
    /// <summary>
    /// One test command: an opcode and its data (hex), built by the caller or by a named command's
    /// Build(), sent to the phone at a test position through the program's device layer (the phone's
    /// test command link); the phone's reply data is kept for GetTestCommandDataStringHex.
    /// </summary>
    public partial class testcommandclass
    {
        /// <summary>True: Execute() sends to this command's PortNumber instead of the monitored position.</summary>
        public static bool IgnoreStaticPortNumber = false;

        public string CommandOpCode = string.Empty;
        public string CommandData = string.Empty;
        public int PortNumber = MyManager.PortNumberToMonitor;
        protected string ResponseData = string.Empty;

        /// <summary>
        /// Watches the phone at the position from now on; handler is told when a wait sees it arrive
        /// or leave.
        /// </summary>
        public static void InitializePNPManager(int portNumber, PnPDeviceManager.PublishPnPEvent handler = null)
        {
            MyManager.PortNumberToMonitor = portNumber;
            MyManager.PnPEventHandler = handler;
        }

        /// <summary>The command of that name (BT, WLAN, TCMD_FTM ...), or null when there is none.</summary>
        public static testcommandclass CreateTestCommand(string name)
        {
            Type type = typeof(testcommandclass).Assembly.GetTypes().FirstOrDefault(t => t.Namespace == typeof(testcommandclass).Namespace &&
                typeof(testcommandclass).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            return type == null ? null : (testcommandclass)Activator.CreateInstance(type);
        }

        public void Build(string opcode, string data)
        {
            CommandOpCode = opcode;
            CommandData = data ?? string.Empty;
        }

        /// <summary>The data of a named command, given as it is sent.</summary>
        public void Build(string data)
        {
            CommandData = data ?? string.Empty;
        }

        /// <summary>A named command puts its settings into its data here.</summary>
        public virtual void Build()
        {
        }

        public int Execute()
        {
            return Execute(IgnoreStaticPortNumber ? PortNumber : MyManager.PortNumberToMonitor, InterfaceType);
        }

        public int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType)
        {
            return Execute(portNumber, interfaceType, 30000);
        }

        /// <summary>
        /// Sends the command to the phone at the position; 0 when the phone carried it out. A phone
        /// that is not there, or that refuses the command, throws.
        /// </summary>
        public virtual int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutMs)
        {
            ZendaZa.IDevice device = PnPDeviceManager.FindPhone(portNumber);
            if (device == null)
            {
                throw new TestCommandException(string.Format("No phone on port {0} for test command {1}", portNumber, CommandOpCode), QualcommCommands.ResponseCode.TestCommandError);
            }
            ResponseData = Send(device, CommandOpCode, CommandData);
            return 0;
        }

        /// <summary>One opcode to the phone over its test command link; the reply data in hex.</summary>
        protected static string Send(ZendaZa.IDevice device, string opcode, string data)
        {
            using (ZendaZa.IComm comm = device.Comm())
            {
                try
                {
                    return comm.SendTestCommand(opcode, data);
                }
                catch (System.IO.IOException e)
                {
                    throw new TestCommandException(e.Message, QualcommCommands.ResponseCode.TestCommandError);
                }
            }
        }

        /// <summary>The phone's reply to the last Execute, in hex.</summary>
        public string GetTestCommandDataStringHex()
        {
            return ResponseData;
        }
    }
}
