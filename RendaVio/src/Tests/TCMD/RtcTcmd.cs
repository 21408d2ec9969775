/*
 * Checks that the real-time clock advances by reading it twice, two seconds apart, and comparing
 * the two readings field by field.
 */
using System;
using System.Linq;

using Moto;
using ZendaZa;

namespace RendaVio.Tests.TCMD
{
    public class RtcTcmd : TcmdTest
    {
        string TAG => GetType().FullName;

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int[] clock = ReadTime(device);
            Thread.Wait(TimeSpan.FromSeconds(2));
            int[] newClock = ReadTime(device);

            // When the writer rollover, the newer value will be smaller
            foreach (int index in Enumerable.Range(0, clock.Length))
            {
                // The test passes as soon as any field of the second reading is larger. For
                // example, {10, 500} followed by {14, 502} passes on index 0, while two equal
                // readings fail.
                if (newClock[index] > clock[index])
                {
                    return ToTestResult(true);
                }
            }

            return ToTestResult(false);
        }

        /// <summary>
        /// Parses the reply: the first 4 hex characters become the half-second count (unsigned
        /// 16-bit) in slot 0, and the next 8 become the seconds count in slot 1. A reply under 12
        /// characters makes Substring throw.
        /// </summary>
        private int[] ReadTime(IDevice device)
        {
            var clocks = new int[2];
            string respStr = tcmd.Rtcc("01");
            string halfSeconds = respStr.Substring(0, 4);
            string seconds = respStr.Substring(halfSeconds.Length, 8);

            byte[] halfSecondBytes = Moto.Convert.HexToBytes(halfSeconds);
            byte[] secondBytes = Moto.Convert.HexToBytes(seconds);

            int halfSecondValue = Moto.Convert.BytesToUShort(halfSecondBytes);
            int secondValue = Moto.Convert.BytesToInt(secondBytes);
            clocks[0] = halfSecondValue;
            clocks[1] = secondValue;

            return clocks;
        }
    }
}
