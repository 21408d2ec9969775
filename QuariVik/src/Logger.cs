using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using ZendaZa;

namespace QuariVik
{
    public class Logger : ZendaZa.ILog, IDisposable
    {
        private string TAG { get { return this.GetType().FullName; } }
        Stream logStream = null;
        Stream cfcStream = null;
        Thread logThread = null;
        bool stop = false;

        private LogLevel maximumDebugPrint = LogLevel.Verbose;
        private LogLevel maximumFileWrite = LogLevel.Debug;

        const int MAX_MEMORY_LOGS = 1000 * 100;
        const long MAX_LOG_FILE_BYTES = 20000000;
        object locker = new object();
        List<LogEntry> newLogEntries = new List<LogEntry>();
        List<LogEntry> memoryLog = new List<LogEntry>();

        public Logger()
        {
            string logDir = Moto.File.CommonStorageDir;
            var logfilePath = Moto.File.PathJoin(logDir, "moto.log");
            var cfcfilePath = Moto.File.PathJoin(logDir, "motocfc.log");
            // Log files are usually locked for a moment when the program ends, so be ready to try again
            int numTries = 10;
            int tries = 0;
            while ((this.logStream == null || this.cfcStream == null) && tries < numTries)
            {
                this.OpenLogs(logfilePath, cfcfilePath);
                tries++;
                logfilePath = Moto.File.PathJoin(logDir, string.Format("moto_retry{0}.log", tries));
                cfcfilePath = Moto.File.PathJoin(logDir, string.Format("motocfc_retry{0}.log", tries));
            }

            // Kick off background thread to actively print logs
            this.logThread = new Thread(this.LogLoop);
            this.logThread.IsBackground = true;
            this.logThread.Start();
        }

        private void OpenLogs(string motoLogFile, string cfcLogFile)
        {
            var size = Moto.File.FileSize(motoLogFile);
            size = Moto.File.FileSize(cfcLogFile);

            FileMode fileMode = FileMode.Create;
            var beginTime = DateTime.Now;
            var timeout = TimeSpan.FromSeconds(5);
            while (DateTime.Now.Subtract(beginTime).TotalMilliseconds < timeout.TotalMilliseconds)
            {
                try
                {
                    this.logStream = Moto.File.WriteStream(motoLogFile, fileMode);
                    this.cfcStream = Moto.File.WriteStream(cfcLogFile, fileMode);
                }
                catch (Exception)
                {
                    continue;
                }
                break;
            }
        }

        public void Assert(string tag, bool value, string message)
        {
            if (!value)
            {
                this.Warning(tag, string.Format("Assertion failed: {0}", message));
            }
        }

        public void Critical(string tag, string message)
        {
            this.Log(LogLevel.Critical, tag, message);
        }

        public void Error(string tag, string message)
        {
            this.Log(LogLevel.Error, tag, message);
        }

        public void Warning(string tag, string message)
        {
            this.Log(LogLevel.Warning, tag, message);
        }

        public void Info(string tag, string message)
        {
            this.Log(LogLevel.Info, tag, message);
        }

        public void Debug(string tag, string message)
        {
            this.Log(LogLevel.Debug, tag, message);
        }

        public void Verbose(string tag, string message)
        {
            this.Log(LogLevel.Verbose, tag, message);
        }
        
        public void Log(LogLevel level, string tag, string message)
        {
            var timestamp = DateTime.Now;
            var threadId = Thread.CurrentThread.ManagedThreadId.ToString();
            if (threadId == null || threadId == string.Empty)
            {
                threadId = "UNKNOWN";
            }

            // Protect against broken log output
            if (tag.Contains("["))
            {
                throw new NotSupportedException("Cannot have [ in the tag name");
            }

            var entry = new LogEntry(level, tag, message, threadId, timestamp);
            lock (this.locker)
            {   
                if (!entry.Tag.ToLowerInvariant().StartsWith("cfc"))
                {
                    // Remove old entries from the memory log
                    if (this.memoryLog.Count > MAX_MEMORY_LOGS)
                    {
                        this.memoryLog.RemoveAt(0);
                    }
                    this.memoryLog.Add(entry);
                }

                this.newLogEntries.Add(entry);
            }
        }        
        
        private void LogLoop()
        {
            Moto.Log.Debug(TAG, "Starting log loop thread");

            while (true)
            {
                // Copy the locked list of new entries into a local list
                List<LogEntry> logEntries = null;
                lock (this.locker)
                {
                    if (this.stop)
                    {
                        break;
                    }
                    if (this.newLogEntries.Count > 0)
                    {
                        logEntries = new List<LogEntry>(this.newLogEntries);
                        this.newLogEntries.Clear();
                    }
                }
                if (logEntries != null)
                {
                    foreach (var entry in logEntries)
                    {
                        var file = entry.ToString() + "\r\n";                            

                        if (entry.Tag.ToLowerInvariant().StartsWith("cfc"))
                        {
                            // Write CFC logs to their own file
                            var bytes = System.Text.Encoding.UTF8.GetBytes(file);
                            this.cfcStream.Write(bytes, 0, bytes.Length);                            
                        }
                        else if (entry.Level <= this.maximumDebugPrint)
                        {
                            if (entry.Level <= this.maximumFileWrite)
                            {
                                  var bytes = System.Text.Encoding.UTF8.GetBytes(file);
                                  this.logStream.Write(bytes, 0, bytes.Length);
                            }
                        }
                    }

                    this.logStream.Flush();
                    this.cfcStream.Flush();
                }

                Thread.Sleep(100);
            }

            Moto.Log.Debug(TAG, "Exiting log loop thread");
        }

        public string OutputMemoryLog()
        {
            lock (this.locker)
            {
                var memoryLogPath = Moto.File.PathJoin(Moto.File.CommonStorageDir, "memory.log");
                using (var stream = Moto.File.WriteStream(memoryLogPath, FileMode.Create))
                {
                    foreach (var logEntry in this.memoryLog)
                    {
                        var file = logEntry.ToString() + "\r\n";                        
                        
                        var bytes = System.Text.Encoding.UTF8.GetBytes(file);
                        stream.Write(bytes, 0, bytes.Length);                        
                    }                
                }

                return memoryLogPath;
            }
        }

        private string LastLog(string memoryLog)
        {
            string searchPattern = " for Device: ";
            int index = memoryLog.LastIndexOf(searchPattern);
            if (index > -1)
            {
                index = memoryLog.LastIndexOf('\n', index);
                if (index > -1)
                {
                    memoryLog = memoryLog.Substring(index);
                }
            }

            searchPattern = " Result: ";
            index = memoryLog.LastIndexOf(searchPattern);
            if (index > -1)
            {
                index = memoryLog.IndexOf('\n', index);
                if (index > -1)
                {
                    memoryLog = memoryLog.Substring(0, index);
                }
            }

            searchPattern = "Running clean up task for CitUser";
            index = memoryLog.LastIndexOf(searchPattern);
            if (index > -1)
            {
                index = memoryLog.IndexOf('\n', index);
                if (index > -1)
                {
                    memoryLog = memoryLog.Substring(0, index);
                }
            }

            return memoryLog;
        }

        private string ErrorLines(string memoryLog)
        {
            string linesWithErrors = memoryLog;
            var lastIndex = linesWithErrors.LastIndexOf('\n');
            if( lastIndex > -1)
            {
                linesWithErrors = linesWithErrors.Substring(0, lastIndex); // Always remove the last line that caused the error
            }

            string searchPattern = " Result: Passed ";
            int index = linesWithErrors.LastIndexOf(searchPattern);
            if (index > -1)
            {
                index = linesWithErrors.IndexOf('\n', index);
                if (index > -1)
                {
                    linesWithErrors = linesWithErrors.Substring(index);
                }
            }

            searchPattern = " Result: ";
            index = linesWithErrors.LastIndexOf(searchPattern);  // Remove the tail off after the Result: line of the last test
            if (index > -1)
            {
                index = linesWithErrors.IndexOf('\n', index);
                if (index > -1)
                {
                    linesWithErrors = linesWithErrors.Substring(0, index);
                }
            }

            lastIndex = linesWithErrors.LastIndexOf('\n');
            if( lastIndex > -1 )
            {
                index = linesWithErrors.LastIndexOf(" Result: ", lastIndex);
                if (index > -1)
                {
                    index = linesWithErrors.IndexOf('\n', index);
                    if (index > -1)
                    {
                        linesWithErrors = linesWithErrors.Substring(index);
                    }
                }
            }

            return linesWithErrors;
        }

        private void AddExtraLogs(System.Collections.Generic.List<string> files)
        {
            var memoryLogPath = OutputMemoryLog();
            files.Add(memoryLogPath);
            try
            {
                var memoryLog = Moto.File.ReadText(memoryLogPath);
                var lastLog = LastLog(memoryLog);
                var lastLogPath = Moto.File.PathJoin(Moto.File.CommonStorageDir, "last.log");
                Moto.File.WriteText(lastLogPath, lastLog);
                files.Add(lastLogPath);

                var errorLines = ErrorLines(lastLog);
                var errorLinesPath = Moto.File.PathJoin(Moto.File.CommonStorageDir, "errorlines.log");
                Moto.File.WriteText(errorLinesPath, errorLines);
                files.Add(errorLinesPath);
            }
            catch (Exception ex)
            {
                Moto.Log.Error(TAG, "Error generating extra logs: " + ex.Message);
                Moto.Log.Verbose(TAG, ex.ToString());
            }
        }

        public string GenerateErrorReport(string folder, string tag)
        {
            var storageDir = new DirectoryInfo(Moto.File.CommonStorageDir);
            List<string> files = new List<string>();

            var screenshot = Moto.Graphics.ScreenShot();
            var screenshotPath = Moto.File.PathJoin(storageDir.FullName, "screenshot.png");
            files.Add(screenshotPath);
            screenshot.Save(screenshotPath);

            var extraLogs = new System.Collections.Generic.List<string>();
            this.AddExtraLogs(extraLogs);
            files.AddRange(extraLogs);

            var logFiles = storageDir.GetFiles("*.log", SearchOption.TopDirectoryOnly);
            foreach (var logFile in logFiles)
            {
                if (!files.Contains(logFile.FullName))
                {
                    files.Add(logFile.FullName);
                }
            }

            lock (this.locker)
            {
                var zipFileName = tag + "_ErrorReport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";
                var zipFilePath = Moto.File.PathJoin(folder, zipFileName);
                Moto.Zip.Compress(zipFilePath, files);

                foreach (var extraLog in extraLogs)
                {
                    Moto.File.Delete(extraLog);
                    Moto.Log.Info(TAG, string.Format("Deleted file {0}", extraLog));
                }

                return zipFilePath;
            }
        }

        public void ShowLogViewer()
        {
            this.LogView();
        }

        private void LogView()
        {
            using (var logView = new LogViewForm())
            {
                logView.ShowDialog();
            }
        }

        public void Dispose()
        {
            if (this.logStream != null)
            {
                lock (this.locker)
                {
                    this.stop = true;
                }

                // Wait up to 10 seconds
                if (this.logThread != null)
                {
                    this.logThread.Join(TimeSpan.FromSeconds(10.0));
                    this.logThread = null;
                }

                this.logStream.Flush();
                this.logStream.Close();
                this.logStream = null;

                this.cfcStream.Flush();
                this.cfcStream.Close();
                this.cfcStream = null;
            }
        }

        public struct LogEntry : IComparable
        {
            public const string LineFormat = "{0}~{1}-{2}[{3}]** {4} **";
            public const string DateFormat = "yyyyMMdd:HHmmss:ffff";
            private static string RegexString = string.Empty;

            public LogLevel Level { get; private set; }
            public string Tag { get; private set; }
            public string Message { get; private set; }
            public string ThreadId { get; private set; }
            public DateTime Timestamp { get; private set; }

            public LogEntry(LogLevel level, string tag, string message, string threadId, DateTime timestamp) : this()
            {
                this.Level = level;
                this.Tag = tag;
                this.Message = message;
                this.ThreadId = threadId;
                this.Timestamp = timestamp;
            }

            public static string Regex
            {
                get
                {
                    if (RegexString == string.Empty)
                    {

                        string yearPattern = @"(?<year>\d{4})";
                        string monthPattern = @"(?<month>\d{2})";
                        string dayPattern = @"(?<day>\d{2})";

                        string hourPattern = @"(?<hour>\d{2})";
                        string minutePattern = @"(?<minute>\d{2})";
                        string secondPattern = @"(?<second>\d{2})";
                        string millisecondPattern = @"(?<millisecond>\d{4})";

                        string timestampPattern = string.Format("{0}{1}{2}:{3}{4}{5}:{6}", yearPattern, monthPattern, dayPattern, hourPattern, minutePattern, secondPattern, millisecondPattern);

                        string threadIdPattern = @"(?<threadid>[^-]+)";
                        string tagPattern = @"(?<tag>[^\[]+)";
                        string levelPattern = @"(?<level>[^\]]+)";

                        string messagePattern = "(?<message>((?! \\*\\*).)+)";

                        RegexString = string.Format("^{0}~{1}-{2}\\[{3}\\]\\*\\* {4} \\*\\*[\n\r]*$", timestampPattern, threadIdPattern, tagPattern, levelPattern, messagePattern);
                    }

                    return RegexString;
                }
            }

            public static LogEntry Parse(string entryText)
            {
                Match match = System.Text.RegularExpressions.Regex.Match(entryText, Regex, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
                if (!match.Success)
                {
                    throw new ArgumentException("Entry text for log entry was invalid");
                }

                int year = int.Parse(match.Groups["year"].Value);
                int month = int.Parse(match.Groups["month"].Value);
                int day = int.Parse(match.Groups["day"].Value);
                int hour = int.Parse(match.Groups["hour"].Value);
                int minute = int.Parse(match.Groups["minute"].Value);
                int second = int.Parse(match.Groups["second"].Value);
                int millisecond = int.Parse(match.Groups["millisecond"].Value);
                var timestamp = new DateTime(year, month, day, hour, minute, second);
                var preciseTimestamp = new DateTime(timestamp.Ticks + millisecond * 1000);
                var threadId = match.Groups["threadid"].Value;
                var tag = match.Groups["tag"].Value;
                var levelString = match.Groups["level"].Value;
                var level = (LogLevel)Enum.Parse(typeof(LogLevel), levelString);
                var message = match.Groups["message"].Value;
                return new LogEntry(level, tag, message, threadId, preciseTimestamp);
            }

            public static List<LogEntry> ParseAll(string fullLogText)
            {
                List<LogEntry> logEntries = new List<LogEntry>();
                MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(fullLogText, Regex, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
                foreach (Match m in matches)
                {
                    LogEntry logEntry = LogEntry.Parse(m.Value);
                    logEntries.Add(logEntry);
                }
                return logEntries;
            }

            public override string ToString()
            {
                var datestring = Timestamp.ToString(DateFormat);
                return String.Format(LineFormat, datestring, ThreadId, Tag, Level.ToString(), this.Message.Replace(" **", " \\*\\*"));
            }

            public override bool Equals(object obj)
            {
                return obj != null && this.ToString().Equals(obj.ToString());
            }

            public override int GetHashCode()
            {
                return ToString().GetHashCode();
            }

            public int CompareTo(object obj)
            {
                return this.ToString().CompareTo(obj.ToString());
            }
        }
    }

}
