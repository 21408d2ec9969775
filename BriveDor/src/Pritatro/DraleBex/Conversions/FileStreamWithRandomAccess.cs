using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pritatro.DraleBex.Conversions
{
    /// <summary>
    /// A delimited text file (one row a line) read by key: Open indexes the line offsets of every
    /// row under the value of its key column, and ReadRowCells reads only the rows of one key.
    /// </summary>
    public class FileStreamWithRandomAccess
    {
        private FileStream Stream;
        private char[] Delimiters;
        private int KeyColumn;
        private Dictionary<string, List<long>> RowOffsets = new Dictionary<string, List<long>>();

        public string FilePath { get; private set; }

        /// <summary>Number of distinct keys in the file.</summary>
        public int Count
        {
            get { return RowOffsets.Count; }
        }

        /// <param name="delimiters">Cell delimiters; null for a tab.</param>
        /// <param name="columnsToIndex">Other columns whose values are gathered in randomAccessColumns; may be null.</param>
        /// <param name="keyColumn">Index of the column the rows are read by.</param>
        public void Open(string path, char[] delimiters, int[] columnsToIndex, int keyColumn,
            out Dictionary<int, Dictionary<string, bool>> randomAccessColumns, out string filePath)
        {
            Close();
            FilePath = filePath = path;
            Delimiters = delimiters ?? new char[] { '\t' };
            KeyColumn = keyColumn;
            RowOffsets.Clear();
            randomAccessColumns = new Dictionary<int, Dictionary<string, bool>>();
            foreach (int column in columnsToIndex ?? new int[] { keyColumn })
            {
                randomAccessColumns[column] = new Dictionary<string, bool>();
            }

            Stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            long offset = 0;
            string line;
            while ((line = ReadLine(ref offset, out long lineStart)) != null)
            {
                string[] cells = line.Split(Delimiters);
                if (cells.Length <= KeyColumn)
                {
                    continue;
                }
                List<long> offsets;
                if (!RowOffsets.TryGetValue(cells[KeyColumn], out offsets))
                {
                    offsets = new List<long>();
                    RowOffsets.Add(cells[KeyColumn], offsets);
                }
                offsets.Add(lineStart);
                foreach (KeyValuePair<int, Dictionary<string, bool>> column in randomAccessColumns)
                {
                    if (column.Key < cells.Length)
                    {
                        column.Value[cells[column.Key]] = true;
                    }
                }
            }
        }

        /// <summary>The cells of every row whose key column holds the key, in file order.</summary>
        public IEnumerable<string[]> ReadRowCells(string key)
        {
            List<long> offsets;
            if (key == null || !RowOffsets.TryGetValue(key, out offsets))
            {
                yield break;
            }
            foreach (long rowOffset in offsets)
            {
                long offset = rowOffset;
                yield return ReadLine(ref offset, out long lineStart).Split(Delimiters);
            }
        }

        public void Close()
        {
            if (Stream != null)
            {
                Stream.Close();
                Stream = null;
            }
        }

        // Reads the line that starts at offset (UTF-8, "\n" or "\r\n" ended) and moves offset past it.
        private string ReadLine(ref long offset, out long lineStart)
        {
            lineStart = offset;
            Stream.Position = offset;
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = Stream.ReadByte()) != -1 && b != '\n')
            {
                bytes.Add((byte)b);
            }
            if (b == -1 && bytes.Count == 0)
            {
                return null;
            }
            offset = Stream.Position;
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }
    }
}
