/*
 * Declares CSV content that loads from a file or a text string and saves with or without headers.
 * Rows can be read raw, or as header-keyed lists by index or by enumeration.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface ICsvFile: IEnumerable<SortedList<string, string>>
    {
        void LoadFile(string fileName);
        void Load(string csvText);
        void SaveFile(string fileName);
        void SaveFile(string fileName, bool writeHeaders);

        List<string> Headers { get; set; }
        List<List<string>> Rows { get; }

        SortedList<string, string> this[int index] { get; }
    }
}
