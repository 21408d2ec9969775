using System.Collections.Generic;
using System.IO;

namespace RendaVio
{
    /// <summary>
    /// The results_*.csv files that the power test app writes on the phone and PowerAdb pulls: the
    /// first line of each file names the columns, every later line is one record (scenario, samples,
    /// power, duration, ..., verdict, serial number).
    /// </summary>
    public class CSVPowerTestLog
    {
        public List<string> Headers { get; private set; }
        public List<string[]> Records { get; private set; }

        public CSVPowerTestLog(List<string> files)
        {
            Headers = new List<string>();
            Records = new List<string[]>();
            foreach (string file in files)
            {
                string[] lines = File.ReadAllLines(file);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Trim() == string.Empty)
                        continue;
                    string[] cells = lines[i].Split(',');
                    if (i == 0)
                        Headers = new List<string>(cells);
                    else
                        Records.Add(cells);
                }
            }
        }
    }
}
