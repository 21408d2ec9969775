using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Pritatro.NexTestEquipment.QualcommQIA;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Writes the cached loss table (rfCalTable, as CalFileLoadForQcXttRf loads it) into the station's
    /// calinfo file, C:\prod\config\calinfo_2010.cfg, which CalinfoToCalDB and QcCalWriter read: each
    /// row of the phone's model becomes a channel cal factor of this station (technology = the band's
    /// prefix, path = the DUT path column, frequency = the channel's). The station's earlier factors
    /// are replaced; other stations' stay.
    /// </summary>
    public class WriteLossToCalinfo2010Rf : RfTest
    {
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string calinfoFile = FixedPath.Local(@"C:\prod\config\calinfo_2010.cfg");
            string station = testapplication.Testapplication.StationNumber;
            MoCalInfoSchema calinfo = File.Exists(calinfoFile) ? new MoCalInfo().Parse(calinfoFile) : new MoCalInfoSchema();
            List<ChannelCalFactors> factors = (calinfo.ChannelCalFactorArray ?? new ChannelCalFactors[0]).Where(f => f.Station != station).ToList();

            ICsvFile table = Moto.NewCsvFile();
            table.LoadFile(rfCalTable.CalFilePath);
            foreach (SortedList<string, string> row in table)
            {
                if (row["product"] != device.Model)
                {
                    continue;
                }
                string error;
                RfDirection direction = (RfDirection)Enum.Parse(typeof(RfDirection), row["type"], true);
                string technology = row["band"].Split('_')[0];
                double frequency = Pritatro.DraleBex.Conversions.Conversion.ChannelToFrequency(technology, row["band"], int.Parse(row["channel"]), direction, out error);
                if (!string.IsNullOrEmpty(error))
                {
                    throw new InvalidDataException(error);
                }
                factors.Add(new ChannelCalFactors
                {
                    SerialNumber = device.SerialNumber,
                    Station = station,
                    Technology = technology,
                    Path = row.ContainsKey("Diversity") ? row["Diversity"] : direction == RfDirection.Downlink ? rfCalTable.DefaultDutRxPath : rfCalTable.DefaultDutTxPath,
                    CalFactorType = direction == RfDirection.Downlink ? "DownLink" : "UpLink",
                    Frequency = frequency,
                    CalFactor = double.Parse(row["calValue"]),
                });
            }

            calinfo.ChannelCalFactorArray = factors.ToArray();
            Directory.CreateDirectory(Path.GetDirectoryName(calinfoFile));
            using (FileStream stream = File.Create(calinfoFile))
            {
                new XmlSerializer(typeof(MoCalInfoSchema)).Serialize(stream, calinfo);
            }
            Torlalio.Log.Info(Name, string.Format("{0} cal factors of station {1} written to {2}", factors.Count(f => f.Station == station), station, calinfoFile));
            return StepResult.Passed;
        }
    }
}
