using System;
using System.Text;

namespace testcommandsharp
{
    /// <summary>
    /// Runs a batch file of test commands stored on the phone (opcode 0C2F). The data is the action,
    /// the log action, two zero bytes, the repeat count (2 bytes) and the file name in UTF-16 ended by
    /// a zero character, as BLAN.FuelGaugeBatch sends it.
    /// </summary>
    public class Batch : testcommandclass
    {
        public const string Opcode = "0C2F";

        public enum BatchAction { NewAndMerge }

        public enum BatchLogAction { CommandLog }

        public BatchAction Action { get; set; }
        public BatchLogAction LogAction { get; set; }
        public int RepeatCount { get; set; }
        public string FileName { get; set; }

        public override void Build()
        {
            StringBuilder data = new StringBuilder(((int)Action).ToString("X2") + ((int)LogAction).ToString("X2") + "0000" + RepeatCount.ToString("X4"));
            foreach (char c in FileName + "\0")
            {
                data.Append(((int)c).ToString("X4"));
            }
            Build(Opcode, data.ToString());
        }
    }

    /// <summary>
    /// The fuel gauge batch (Fuel_Gauge.bat): the phone answers the battery current, voltage (mV) and
    /// temperature (0.1 C) and the interrupt counts before and after, 2 bytes each, high byte first.
    /// </summary>
    public class BatchFuelGauge : Batch
    {
        public enum ParseMethod { CurrentVolatgeTemperature }

        public ParseMethod ResultParse { get; set; }

        private uint Field(int index)
        {
            string reply = GetTestCommandDataStringHex() ?? string.Empty;
            if (reply.Length < 4 * (index + 1))
            {
                throw new TestCommandException("Fuel gauge batch response incomplete: " + reply, QualcommCommands.ResponseCode.TestCommandError);
            }
            return Convert.ToUInt32(reply.Substring(4 * index, 4), 16);
        }

        public uint BatteryCurrent { get { return Field(0); } }
        public uint BatteryVoltage { get { return Field(1); } }
        public uint BatteryTemperature { get { return Field(2); } }
        public uint InterutptBefore { get { return Field(3); } }
        public uint InteruptAfter { get { return Field(4); } }
    }
}
