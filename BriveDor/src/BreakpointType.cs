/*
 * Single-bit values: severity levels in the low byte, Start through Transfer above it, and
 * TestSpecFailures at 0x8000; Off is zero.
 */
namespace BriveDor
{
    public enum BreakpointType
    {
        Off = 0x0000,
        Critical = 0x0001,
        Error = 0x0002,
        Warning = 0x0004,
        Information = 0x0008,
        Verbose = 0x0010,
        Start = 0x0100,
        Stop = 0x0200,
        Suspend = 0x0400,
        Resume = 0x0800,
        Transfer = 0x1000,
        TestSpecFailures = 0x8000
    }
}
