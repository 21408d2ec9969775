using System;
using System.Runtime.InteropServices;

namespace SoltaRa
{
    /// <summary>
    /// The Win32 serial structures and constants that the FT_W32_ calls of D2xx_Win32 take.
    /// </summary>
    internal class Win32Com
    {
        internal const uint GENERIC_READ = 0x80000000;
        internal const uint GENERIC_WRITE = 0x40000000;
        internal const uint OPEN_EXISTING = 3;
        internal static readonly IntPtr INVALID_HANDLE_VALUE = (IntPtr)(-1);

        // EscapeCommFunction codes
        internal const uint SETBREAK = 8;
        internal const uint CLRBREAK = 9;

        // DCB flow-control bit fields
        internal const uint fBinary = 0x0001;
        internal const uint fOutxCtsFlow = 0x0004;
        internal const uint fOutxDsrFlow = 0x0008;
        internal const uint DTR_CONTROL_ENABLE = 0x0010;
        internal const uint DTR_CONTROL_HANDSHAKE = 0x0020;
        internal const uint fOutX = 0x0100;
        internal const uint fInX = 0x0200;
        internal const uint RTS_CONTROL_ENABLE = 0x1000;
        internal const uint RTS_CONTROL_HANDSHAKE = 0x2000;

        [StructLayout(LayoutKind.Sequential)]
        internal struct DCB
        {
            internal int DCBlength;
            internal int BaudRate;
            internal uint Flags;
            internal short wReserved;
            internal short XonLim;
            internal short XoffLim;
            internal byte ByteSize;
            internal byte Parity;
            internal byte StopBits;
            internal byte XonChar;
            internal byte XoffChar;
            internal byte ErrorChar;
            internal byte EofChar;
            internal byte EvtChar;
            internal short wReserved1;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct COMMTIMEOUTS
        {
            internal uint ReadIntervalTimeout;
            internal uint ReadTotalTimeoutMultiplier;
            internal uint ReadTotalTimeoutConstant;
            internal uint WriteTotalTimeoutMultiplier;
            internal uint WriteTotalTimeoutConstant;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct COMSTAT
        {
            internal uint Flags;
            internal uint cbInQue;
            internal uint cbOutQue;
        }
    }
}
