using System;
using System.IO;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    /// <summary>
    /// The fixed Windows folders of the Qualcomm tools (C:\Qualcomm\..., C:\prod\...) on this machine.
    /// On Windows a path stays as it is. Elsewhere "C:\" becomes the folder the STATION_DRIVE_C
    /// setting (an environment variable) names, else the folder "C" in the program's folder.
    /// </summary>
    public static class FixedPath
    {
        public static string Local(string windowsPath)
        {
            if (Path.DirectorySeparatorChar == '\\' || !windowsPath.StartsWith(@"C:\", StringComparison.OrdinalIgnoreCase))
            {
                return windowsPath;
            }
            string root = Environment.GetEnvironmentVariable("STATION_DRIVE_C");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C");
            }
            return Path.Combine(root, windowsPath.Substring(3).Replace('\\', '/'));
        }
    }
}
