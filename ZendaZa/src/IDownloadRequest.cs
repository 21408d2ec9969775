/*
 * Declares a download request that carries credentials and app, format and request details.
 * Entries are added by name, remote URL and local file with unzip and folder flags, and the
 * request can be loaded from JSON, sent, and checked for availability.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface IDownloadRequest
    {
        Login Credentials { get; }
        string AppName { get; }
        string AppVersion { get; }
        string FormatVersion { get; }
        string RequestType { get; }
        void Send();
        string Json { get; }
        bool Available { get; }
        List<SortedList<string, string>> Downloads { get; }
        void AddDownload(string name, string remoteUrl, string localFile, bool unzip, bool createFolder);
        void Load(string jsonContent);
    }
}
