using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Pritatro.DraleBex.Conversions
{
    /// <summary>
    /// Conversions the Samsung RF library and the MediaTek driver startup call.
    /// </summary>
    public static partial class Conversion
    {
        /// <summary>
        /// The first length bytes as upper-case hex, two digits a byte: "AT" gives "4154".
        /// </summary>
        public static string AsciiBytesToHexString(byte[] bytes, int length)
        {
            StringBuilder hex = new StringBuilder(length * 2);
            for (int i = 0; i < length; i++)
            {
                hex.Append(bytes[i].ToString("X2"));
            }
            return hex.ToString();
        }

        /// <summary>
        /// Registers a COM DLL of the program folder with regsvr32; false when it cannot be
        /// registered (regsvr32 fails or is not on this machine).
        /// </summary>
        public static bool RegisterComDLL(string dllName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo("regsvr32", "/s \"" + path + "\"") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }
    }
}
