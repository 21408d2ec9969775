using System.IO;
using System.Xml.Serialization;
using Pritatro.NexTestEquipment.QualcommQIA;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Checks the mmWave path losses of the final Cal DB that _5G_MMW_CREATE_FINAL_CAL_FILE_FROM_CACHE
    /// stores (the same mmWave_generated_CalFile_Stored_Location default): every cal point's loss of
    /// every config and path must lie within the model's Limit_MmWaveCalLoss_Min/Max, else within
    /// the cal factor range a loss table allows.
    /// </summary>
    public class ValidateMmWaveCalLossRf : RfTest
    {
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string file = GetDefaultString(device, "mmWave_generated_CalFile_Stored_Location", Path.Combine(Torlalio.File.CommonStorageDir, "RFFiles\\" + device.Model + "_CalDB_NET.xml"));
            CalibrationData data;
            using (FileStream stream = File.OpenRead(file))
            {
                data = (CalibrationData)new XmlSerializer(typeof(CalibrationData)).Deserialize(stream);
            }

            RFCalTable table = new RFCalTable();
            double min = device.ModelDetails.ContainsKey("Limit_MmWaveCalLoss_Min") ? GetLSL(device, "MmWaveCalLoss") : table.MIN_ALLOWED_CAL_FACTOR;
            double max = device.ModelDetails.ContainsKey("Limit_MmWaveCalLoss_Max") ? GetUSL(device, "MmWaveCalLoss") : table.MAX_ALLOWED_CAL_FACTOR;

            StepResult result = data.CalConfig == null || data.CalConfig.Length == 0 ? StepResult.Failed : StepResult.Passed;
            foreach (CalConfig config in data.CalConfig ?? new CalConfig[0])
            {
                foreach (CalPath path in config.CalPath ?? new CalPath[0])
                {
                    foreach (CalPoint point in path.CalPoint ?? new CalPoint[0])
                    {
                        if (CheckLimits(device, config.name + "_" + path.number + "_" + point.freq, "MmWaveCalLoss", point.loss, min, max) != StepResult.Passed)
                        {
                            result = StepResult.Failed;
                        }
                    }
                }
            }
            return result;
        }
    }
}
