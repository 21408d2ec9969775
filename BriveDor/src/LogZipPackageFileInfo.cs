/*
 * Pairs a file with the folder it belongs under inside a log zip, and derives one combined key
 * from the two.
 */
using System.IO;
using Moto;

namespace BriveDor
{
    public class LogZipPackageFileInfo
    {
        public FileInfo FileToAddInfo
        {
            get;
            set;
        }
        public string ZipFolder
        {
            get;
            set;
        }

        /// <summary>
        /// Joins the file's full path and the zip folder with '|', e.g. C:\logs\a.txt and "diag"
        /// give "C:\logs\a.txt|diag"; null when either part is missing.
        /// </summary>
        public string Key
        {
            get
            {
                if (FileToAddInfo != null && ZipFolder != null)
                {
                    return string.Format("{0}|{1}", FileToAddInfo.FullName, ZipFolder);
                }

                return null;
            }
        }

        public LogZipPackageFileInfo(FileInfo fileToAddInfo, string zipFolder)
        {
            this.FileToAddInfo = fileToAddInfo;
            this.ZipFolder = zipFolder;
        }
    }

}
