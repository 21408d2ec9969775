namespace ZendaZa
{
    /// <summary>
    /// The station log; QuariVik.Logger implements it. Each call records a message under a tag.
    /// </summary>
    public partial interface ILog
    {
        void Assert(string tag, bool value, string message);
        void Critical(string tag, string message);
        void Error(string tag, string message);
        void Warning(string tag, string message);
        void Info(string tag, string message);
        void Debug(string tag, string message);
        void Verbose(string tag, string message);
        void Log(LogLevel level, string tag, string message);
        string OutputMemoryLog();
        string GenerateErrorReport(string folder, string tag);
        void ShowLogViewer();
    }
}
