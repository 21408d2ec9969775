/*
 * Holds the per-test context values passed to one constructor, read-only afterwards, and a helper
 * that joins messages line by line.
 */
using System;
using DalbeVan.New;

namespace DalbeVan
{
    public class TestItem
    {
        public string UutId { get; private set; }
        public string Datetime { get; private set; }
        public string Starttime { get; private set; }
        public string Stoptime { get; private set; }
        public string Errorcode { get; private set; }
        public string Swversion { get; private set; }
        public string Duration { get; private set; }
        public int Channel { get; private set; }
        public double Frequency { get; private set; }
        public double Voltage { get; private set; }
        public Int32 Arfcn { get; private set; }
        public int StartRB { get; private set; }
        public int NumRB { get; private set; }

        /// <summary>
        /// trackId is stored as UutId; the other arguments map to the properties of matching name.
        /// </summary>
        public TestItem(string trackId, string datetime, string duration, int channel, double frequency, double voltage, string starttime, string stoptime, string errorcode, string swversion, Int32 arfcn, int startRB, int numRB)
        {
            UutId = trackId;
            Datetime = datetime;
            Duration = duration;
            Channel = channel;
            Frequency = frequency;
            Voltage = voltage;
            Starttime = starttime;
            Stoptime = stoptime;
            Errorcode = errorcode;
            Swversion = swversion;
            Arfcn = arfcn;
            StartRB = startRB;
            NumRB = numRB;
        }
    }

    public static class util
    {
        /// <summary>
        /// A null or empty current message returns the addition alone. Otherwise the two are joined
        /// with Environment.NewLine, so "A" and "B" give "A", a newline, then "B". An empty
        /// addition still appends a newline.
        /// </summary>
        public static string errorBuilder(string currentMessage, string additionalMessage)
        {
            if (String.IsNullOrEmpty(currentMessage))
            {
                return additionalMessage;
            }

            return currentMessage + Environment.NewLine + additionalMessage;
        }
    }
}
