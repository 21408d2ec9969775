using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Pritatro.NexTestEquipment.QualcommQIA;
using Xunit;

namespace Tests.Xtt
{
    [Collection("Station")]
    public class CalDbTests
    {
        private static CalibrationData Read(string file)
        {
            using (var stream = File.OpenRead(file))
                return (CalibrationData)new XmlSerializer(typeof(CalibrationData)).Deserialize(stream);
        }

        private static string Points(CalPath path)
        {
            return string.Join(" ", path.CalPoint.Select(p => p.freq + ":" + p.loss));
        }

        [Fact]
        public void CalDbWrittenFromPolCsvs_KeepsLowerLoss_ThenUpdatesDefaultByBand()
        {
            string temp = FixedPath.Local(@"C:\Qualcomm\QDART\Temp\");
            Directory.CreateDirectory(temp);
            File.WriteAllLines(Path.Combine(temp, "Pol0.csv"), new[] { "Freq,Loss", "24250,1.8", "28000,2.5" });
            File.WriteAllLines(Path.Combine(temp, "Pol1.csv"), new[] { "Freq,Loss", "24250,2.1", "28000,2.4" });

            Assert.True(ConvertCSVToCalDB.Convert("T1", out string error), error);
            string newFile = FixedPath.Local(@"c:\prod\temp\Qualcomm\Cal\T1_CalDB_NET.xml");
            CalConfig config = Read(newFile).CalConfig.Single();
            Assert.Equal("NR5G_T1", config.name);
            Assert.Equal(new[] { "1514", "1515", "1524", "1525" }, config.CalPath.Select(p => p.number).OrderBy(n => n));
            Assert.Equal("24250:1.8 28000:2.4", Points(config.CalPath[0]));
            Assert.True(File.Exists(Path.Combine(temp, "T1_Pol0.bak")));
            Assert.False(File.Exists(Path.Combine(temp, "Pol0.csv")));
            Assert.False(ConvertCSVToCalDB.Convert("T1", out error));

            // The default file (-39.5 dB everywhere) takes the new losses: interpolated inside the
            // 24-30 GHz band, and the nearest point for the 37-40 GHz band, which has none.
            string current = Path.Combine(temp, "CalDB_NET.xml");
            Assert.True(ConvertCSVToCalDB.CreateDefault(current, -39.5, out error), error);
            Assert.True(ConvertCSVToCalDB.updateCurrent(current, "NR5G", newFile, "NR5G_T1", out error), error);
            CalPath updated = Read(current).CalConfig.Single().CalPath[0];
            Assert.Equal(29, updated.CalPoint.Length);
            Assert.Equal(-37.7, updated.CalPoint[0].loss, 6);
            Assert.Equal(-39.5 + 1.8 + 0.6 * 350 / 3750, updated.CalPoint[1].loss, 6);
            Assert.Equal(-37.1, updated.CalPoint.Single(p => p.freq == 37000).loss, 6);
            Assert.False(ConvertCSVToCalDB.updateCurrent(current, "LTE", newFile, "NR5G_T1", out error));
        }
    }
}
