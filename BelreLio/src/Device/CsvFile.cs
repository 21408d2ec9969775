using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// A comma separated table: the first line holds the headers, each later line a row. A row
    /// reads as a header-to-value map.
    /// </summary>
    public class CsvFile : ICsvFile
    {
        public List<string> Headers { get; set; } = new List<string>();
        public List<List<string>> Rows { get; private set; } = new List<List<string>>();

        public void LoadFile(string fileName)
        {
            Load(File.ReadAllText(fileName));
        }

        public void Load(string csvText)
        {
            List<List<string>> lines = csvText.Replace("\r", string.Empty).Split('\n')
                .Where(line => line.Trim() != string.Empty)
                .Select(line => line.Split(',').Select(cell => cell.Trim()).ToList()).ToList();
            Headers = lines.Count > 0 ? lines[0] : new List<string>();
            Rows = lines.Skip(1).ToList();
        }

        public void SaveFile(string fileName)
        {
            SaveFile(fileName, true);
        }

        public void SaveFile(string fileName, bool writeHeaders)
        {
            IEnumerable<List<string>> lines = writeHeaders ? new[] { Headers }.Concat(Rows) : Rows;
            File.WriteAllLines(fileName, lines.Select(line => string.Join(",", line)));
        }

        /// <summary>A cell missing at the end of a row reads as empty.</summary>
        public SortedList<string, string> this[int index]
        {
            get
            {
                SortedList<string, string> row = new SortedList<string, string>();
                for (int i = 0; i < Headers.Count; i++)
                    row[Headers[i]] = i < Rows[index].Count ? Rows[index][i] : string.Empty;
                return row;
            }
        }

        public IEnumerator<SortedList<string, string>> GetEnumerator()
        {
            for (int i = 0; i < Rows.Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
