// Stand-in for the phone's FTM RF test commands of the radiated LTE/NR steps (BriveDor's RecommendedRadioAllocation,
// RadioConfig, RxMeasure). A request is a technology, a subscription and property collections
// ("Name=Value;..."); the answer is, per collection, the properties the phone fills:
//   RecommendedRadioAllocation  RfmDevice, SignalPath, AntennaPath (the collection's index), PLLID 0
//   RadioConfig                 CenterFrequency (kHz) of a 5G NR channel (NR-ARFCN global raster)
//   RxMeasure                   RxAgc = the phone's ftm.rxlevel setting (dBm, default -70), EstimatedSensitivity
//                               30 dB below it, LnaGainState 2, PeakFrequency 0
// Other FTM RF test commands (TxControl) are done with nothing to answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PhoneStandIn
{
    public static class PhoneRadiated
    {
        public static void Answer(Phone phone, string name, BinaryReader r, BinaryWriter w)
        {
            if (name != "RecommendedRadioAllocation" && name != "RadioConfig" && name != "RxMeasure")
                return;
            r.ReadInt32();
            r.ReadByte();
            int count = r.ReadByte();
            w.Write((byte)count);
            for (int i = 0; i < count; i++)
            {
                Dictionary<string, string> fields = r.ReadString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]);
                string answer = string.Empty;
                if (name == "RecommendedRadioAllocation")
                    answer = string.Format("RfmDevice={0};SignalPath={0};AntennaPath={0};PLLID=0", i);
                else if (name == "RadioConfig" && fields.ContainsKey("Channel") && fields.ContainsKey("Band") && fields["Band"].StartsWith("NR_"))
                    answer = "CenterFrequency=" + NrCenterFrequencyKhz(long.Parse(fields["Channel"]));
                else if (name == "RxMeasure")
                {
                    double level;
                    if (!double.TryParse(phone.Prop("ftm.rxlevel"), NumberStyles.Float, CultureInfo.InvariantCulture, out level))
                        level = -70;
                    answer = string.Format(CultureInfo.InvariantCulture, "RxAgc={0};EstimatedSensitivity={1};LnaGainState=2;PeakFrequency=0", level, level - 30);
                }
                w.Write(answer);
            }
        }

        /// <summary>3GPP TS 38.104 global frequency raster: 5 kHz steps to 3 GHz, then 15 kHz steps to 24.25 GHz, then 60 kHz.</summary>
        static long NrCenterFrequencyKhz(long arfcn)
        {
            if (arfcn < 600000)
                return arfcn * 5;
            if (arfcn < 2016667)
                return 3000000 + (arfcn - 600000) * 15;
            return 24250080 + (arfcn - 2016667) * 60;
        }
    }
}
