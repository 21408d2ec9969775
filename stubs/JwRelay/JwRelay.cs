// Stand-in for the relay module library (jwRelay / jwInfo: the USB relay module that floats and
// engages the phone's USB_ID line). There is no module here: one module is reported, serial from the
// setting JWORKS_MODULE_SERIAL (none when set empty), and its relay states are kept in memory.
// Compiled into brivedor.
using System;
using System.Collections.Generic;

namespace jwInfo.Common
{
    public static class ModuleInfo
    {
        private static string Serial
        {
            get { return Environment.GetEnvironmentVariable("JWORKS_MODULE_SERIAL") ?? "JW000001"; }
        }

        public static byte NumberOfModules() { return (byte)(Serial == string.Empty ? 0 : 1); }

        public static string SerialNumber(int index) { return Serial; }
    }
}

namespace jwRelay
{
    public static class gControl
    {
        /// <summary>Relay states by "serial/relay".</summary>
        public static readonly Dictionary<string, bool> States = new Dictionary<string, bool>();

        public static void RelayState(string serial, int relay, bool state)
        {
            lock (States)
                States[serial + "/" + relay] = state;
        }
    }
}
