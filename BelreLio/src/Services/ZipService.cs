using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Zip files and gzip data.
    /// </summary>
    public class ZipService : IZip
    {
        public void Compress(string zipFile, List<string> filesToCompress)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFile)));
            using (var archive = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                foreach (string file in filesToCompress)
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }
        }

        public void Extract(string zipFile, string destinationPath)
        {
            Extract(zipFile, destinationPath, false);
        }

        /// <summary>
        /// With IgnoreException, an entry that cannot be written is skipped.
        /// </summary>
        public void Extract(string zipFile, string destinationPath, bool IgnoreException)
        {
            using (var archive = ZipFile.OpenRead(zipFile))
            {
                foreach (var entry in archive.Entries)
                {
                    string path = Path.Combine(destinationPath, entry.FullName);
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        if (entry.Name != string.Empty)
                            entry.ExtractToFile(path, true);
                    }
                    catch (Exception)
                    {
                        if (!IgnoreException)
                            throw;
                    }
                }
            }
        }

        public ITempZip ExtractTemp(string zipFile)
        {
            var temp = new TempZip(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            Extract(zipFile, temp.Folder);
            return temp;
        }

        public void GZipDecompress(string gzFile, string destinationPath)
        {
            using (var input = new GZipStream(File.OpenRead(gzFile), CompressionMode.Decompress))
            using (var output = File.Create(destinationPath))
                input.CopyTo(output);
        }

        public byte[] Compress(byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                    gzip.Write(bytes, 0, bytes.Length);
                return output.ToArray();
            }
        }

        public byte[] Extract(byte[] bytes)
        {
            using (var input = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        private class TempZip : ITempZip
        {
            public TempZip(string folder)
            {
                Folder = folder;
                Directory.CreateDirectory(folder);
            }

            public string Folder { get; private set; }

            public void Dispose()
            {
                if (Directory.Exists(Folder))
                    Directory.Delete(Folder, true);
            }
        }
    }
}
