using System.Collections.Generic;

namespace ZendaZa
{
    /// <summary>
    /// File calls RendaVio makes (PowerAdb, MicSealAdb).
    /// </summary>
    public partial interface IFile
    {
        /// <summary>A new empty folder under the system temp folder.</summary>
        string TempFolder();
        /// <summary>Files in folder (and its sub folders when recursive) whose names match pattern.</summary>
        List<string> FindFiles(string pattern, string folder, bool recursive);
        void FileCopy(string source, string destination, bool overwrite);
        /// <summary>Deletes a file, or a folder with all it holds.</summary>
        void Remove(string path);
    }
}
