using System.IO;

namespace ZendaZa
{
    /// <summary>
    /// File helpers; CommonStorageDir is the station's own data folder.
    /// </summary>
    public partial interface IFile
    {
        string CommonStorageDir { get; }
        string PathJoin(params string[] parts);
        bool Exists(string path);
        void Delete(string path);
        long FileSize(string path);
        string ReadText(string path);
        void WriteText(string path, string text);
        Stream WriteStream(string path, FileMode mode);
        /// <summary>
        /// Maps a resource name such as "DeviceImages.defaultdevice" to the file that holds it.
        /// </summary>
        string ResourceNameToFilePath(string resourceName, string extension);
        string Uuid();
    }
}
