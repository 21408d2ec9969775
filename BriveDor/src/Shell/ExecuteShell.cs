using System;
using System.Diagnostics;
using System.IO;

namespace BriveDor
{
    /// <summary>
    /// Runs a program the station starts (adb.exe, shell.exe, TestUserInterface.exe ...) with its
    /// arguments and keeps what it writes to its standard output and error. The program is found
    /// through a setting: the environment variable STATION_PROGRAM_&lt;NAME&gt; (the file name without its
    /// folder and extension, in capitals, other signs as _: STATION_PROGRAM_ADB for adb.exe), else the
    /// file in the program folder, else the name without ".exe" on the PATH (adb).
    /// </summary>
    public class ExecuteShell
    {
        public string ProcessStartInfoFileName = string.Empty;
        public string ProcessStartInfoArguments = string.Empty;
        public int WaitTimeoutInMilliSeconds = 30000;
        public string standardOutputString = string.Empty;
        public string errorOutputString = string.Empty;

        public static string ResolveProgram(string fileName)
        {
            fileName = fileName.Substring(fileName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            string setting = Environment.GetEnvironmentVariable("STATION_PROGRAM_" + System.Text.RegularExpressions.Regex.Replace(Path.GetFileNameWithoutExtension(fileName).ToUpperInvariant(), "[^A-Z0-9]", "_"));
            if (!string.IsNullOrEmpty(setting))
            {
                return setting;
            }
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(local))
            {
                return local;
            }
            return Path.GetExtension(fileName).Equals(".exe", StringComparison.OrdinalIgnoreCase) ? Path.GetFileNameWithoutExtension(fileName) : fileName;
        }

        /// <summary>Runs the program to its end, or kills it after the timeout (which throws).</summary>
        public void Run()
        {
            ProcessStartInfo start = new ProcessStartInfo(ResolveProgram(ProcessStartInfoFileName), ProcessStartInfoArguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            using (Process process = Process.Start(start))
            {
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(WaitTimeoutInMilliSeconds))
                {
                    process.Kill();
                    throw new TimeoutException(string.Format("{0} {1} did not end within {2} ms", start.FileName, ProcessStartInfoArguments, WaitTimeoutInMilliSeconds));
                }
                process.WaitForExit();
                standardOutputString = output.Result;
                errorOutputString = error.Result;
            }
        }
    }
}
