using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Files of the station. CommonStorageDir is the folder the STATION_STORAGE setting (an
    /// environment variable) names, else the user's local application data folder; resources
    /// ("DeviceImages.defaultdevice") are files under the program folder's Resources folder.
    /// </summary>
    public class FileService : IFile
    {
        public string CommonStorageDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("STATION_STORAGE");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelreLio");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public string PathJoin(params string[] parts) { return Path.Combine(parts); }

        public bool Exists(string path) { return File.Exists(path) || Directory.Exists(path); }

        public void Delete(string path) { Remove(path); }

        public void Remove(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else if (File.Exists(path))
                File.Delete(path);
        }

        public long FileSize(string path) { return File.Exists(path) ? new FileInfo(path).Length : 0; }

        public string ReadText(string path) { return File.ReadAllText(path); }

        public void WriteText(string path, string text)
        {
            CreateParent(path);
            File.WriteAllText(path, text);
        }

        public Stream WriteStream(string path, FileMode mode)
        {
            CreateParent(path);
            return new FileStream(path, mode, FileAccess.Write, FileShare.ReadWrite);
        }

        public string ResourceNameToFilePath(string resourceName, string extension)
        {
            if (!extension.StartsWith("."))
                extension = "." + extension;
            string[] parts = new[] { AppDomain.CurrentDomain.BaseDirectory, "Resources" }.Concat(resourceName.Split('.')).ToArray();
            return Path.Combine(parts) + extension;
        }

        public string Uuid() { return Guid.NewGuid().ToString(); }

        public string TempFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Uuid());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public List<string> FindFiles(string pattern, string folder, bool recursive)
        {
            return Directory.GetFiles(folder, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).ToList();
        }

        public void FileCopy(string source, string destination, bool overwrite)
        {
            CreateParent(destination);
            File.Copy(source, destination, overwrite);
        }

        private static void CreateParent(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
        }
    }
}
