// Stand-in for the Druck 8100 barometer (the reference pressure sensor) on the station's serial port,
// which Druck8100BarometerControl opens as "COM<n>" (Default_Druck8100_ComPort). Mono opens a port
// name as a device path, relative to the station's working folder, so this program makes a
// pseudo-terminal and links it there under that name. It answers what the driver sends, each a line
// ending in CR: " *R" -> "<pressure> <unit>" (the pressure in the unit last set), "*I" -> its serial
// number, " U,<code>" -> sets the unit by the driver's PressureUnits code and echoes "U,<code>";
// unknown commands get "ERR".
// Run: mono Druck8100StandIn.exe [-port COM7] [-pa 101325.4] [-sn 8100-STANDIN]
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Druck8100StandIn
{
    public static class Program
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int unlink(string path);

        const int O_RDWR = 2, O_NOCTTY = 0x100;

        // Pa per unit, by the driver's PressureUnits code (mbar 0, Pa 1, kPa 2, MPa 3, hPa 4, bar 5, mmHg 8, torr 14, atm 15, psi 16, inHg 18).
        static readonly string[] Names = { "mbar", "Pa", "kPa", "MPa", "hPa", "bar", "", "", "mmHg", "", "", "", "", "", "torr", "atm", "psi", "", "inHg" };
        static readonly double[] PaPer = { 100, 1, 1000, 1e6, 100, 1e5, 0, 0, 133.322, 0, 0, 0, 0, 0, 133.322, 101325, 6894.76, 0, 3386.39 };

        static int master;

        public static void Main(string[] args)
        {
            string port = "COM7", sn = "8100-STANDIN";
            double pa = 101325.4;
            int unit = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "-port") port = args[i + 1];
                else if (args[i] == "-pa") pa = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "-sn") sn = args[i + 1];
            }
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            string slave = Marshal.PtrToStringAnsi(ptsname(master));
            // Kept open so the line stays up between the driver's open and close; raw, so nothing is echoed.
            int keep = open(slave, O_RDWR | O_NOCTTY);
            byte[] tio = new byte[256];
            tcgetattr(keep, tio);
            cfmakeraw(tio);
            tcsetattr(keep, 0, tio);
            unlink(port);   // a link left by an earlier run
            if (symlink(slave, port) != 0)
                throw new IOException("cannot link " + port + ": errno " + Marshal.GetLastWin32Error());
            Console.WriteLine("Druck 8100 stand-in on {0} -> {1}, {2} Pa", Path.GetFullPath(port), slave, pa.ToString(CultureInfo.InvariantCulture));

            Func<string> reading = () => (pa / PaPer[unit]).ToString("0.00", CultureInfo.InvariantCulture) + " " + Names[unit];
            StringBuilder line = new StringBuilder();
            byte[] buf = new byte[256];
            while (true)
            {
                int n = read(master, buf, (IntPtr)buf.Length);
                if (n <= 0) { Thread.Sleep(50); continue; }
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buf[i];
                    if (c != '\r' && c != '\n') { line.Append(c); continue; }
                    string cmd = line.ToString().Trim();
                    line.Clear();
                    if (cmd.Length == 0) continue;
                    int code;
                    if (cmd == "*R")
                        Send(reading());
                    else if (cmd == "*I")
                        Send(sn);
                    else if (cmd.StartsWith("U,") && int.TryParse(cmd.Substring(2), out code) && code >= 0 && code < Names.Length && Names[code] != "")
                    {
                        unit = code;
                        Send("U," + code);
                    }
                    else
                        Send("ERR");
                }
            }
        }

        static void Send(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text + "\r\n");
            write(master, data, (IntPtr)data.Length);
        }
    }
}
