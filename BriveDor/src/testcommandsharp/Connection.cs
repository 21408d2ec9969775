using System;
using System.Collections.Generic;
using PnPDeviceManagement;

namespace testcommandsharp
{
    /// <summary>
    /// Connects to the phone at a test position through one of its interfaces: the phone must show
    /// the interface and answer a test command. Options (all text): Timeout (ms a try waits for the
    /// interface), Attempts, DelayBetweenAttempts (ms); on failure ErrorMessage and ErrorCode are
    /// written back into them.
    /// </summary>
    public class ConnectToDevice
    {
        public const int NotConnected = 1;

        public int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, Dictionary<string, string> options)
        {
            int timeout = Option(options, "Timeout", 5000), attempts = Math.Max(1, Option(options, "Attempts", 1)), delay = Option(options, "DelayBetweenAttempts", 0);
            string error = string.Empty;
            for (int attempt = 1; attempt <= attempts; attempt++)
            {
                if (attempt > 1)
                {
                    System.Threading.Thread.Sleep(Math.Max(0, delay));
                }
                if (!testcommandclass.MyManager.WaitForArrival(portNumber, interfaceType, timeout))
                {
                    error = string.Format("No phone with a {0} interface on port {1}", interfaceType, portNumber);
                    continue;
                }
                try
                {
                    PWR_UP_CHK check = new PWR_UP_CHK();
                    check.Build();
                    check.Execute(portNumber, interfaceType);
                    return 0;
                }
                catch (Exception e)
                {
                    error = string.Format("The phone on port {0} does not answer test commands: {1}", portNumber, e.Message);
                }
            }
            options["ErrorMessage"] = error;
            options["ErrorCode"] = NotConnected.ToString();
            return NotConnected;
        }

        private static int Option(Dictionary<string, string> options, string name, int fallback)
        {
            string text;
            int value;
            return options.TryGetValue(name, out text) && int.TryParse(text, out value) ? value : fallback;
        }
    }

    /// <summary>
    /// Lets go of the phone at a test position. Each test command opens and closes its own link,
    /// so no link is held: this only tells whether the phone is still there to let go of.
    /// </summary>
    public class DisconnectFromDevice
    {
        public int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType)
        {
            return PnPDeviceManager.FindPhone(portNumber) == null ? ConnectToDevice.NotConnected : 0;
        }
    }

    /// <summary>Asks the phone whether its power-up has reached the checkpoint (booted far enough for testing).</summary>
    public class PWR_UP_CHK : testcommandclass
    {
        public const string Opcode = "0114";

        public enum Action { QUERY }
        public enum Power_Up_Checkpoint_Status { NOT_REACHED, REACHED }

        public Action PWR_UP_CHKAction { get; set; }

        /// <summary>The status the phone answered the last query with.</summary>
        public Power_Up_Checkpoint_Status Power_Up_Checkpoint_Response_Status { get; private set; }

        public override void Build()
        {
            Build(Opcode, Opcodes.Hex((int)PWR_UP_CHKAction, 1));
        }

        public override int Execute(int portNumber, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE interfaceType, int timeoutMs)
        {
            int status = base.Execute(portNumber, interfaceType, timeoutMs);
            Power_Up_Checkpoint_Response_Status = GetTestCommandDataStringHex() == "01" ? Power_Up_Checkpoint_Status.REACHED : Power_Up_Checkpoint_Status.NOT_REACHED;
            return status;
        }
    }
}
