using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// An MQS (manufacturing quality) log: header lines "NAME=VALUE", an empty line, then one line
    /// per result. ToString gives back the text it was parsed from.
    /// </summary>
    public class MqsLog
    {
        public List<KeyValuePair<string, string>> Header { get; set; }
        public List<string> Lines { get; set; }

        public MqsLog()
        {
            Header = new List<KeyValuePair<string, string>>();
            Lines = new List<string>();
        }

        public MqsLog(string text) : this()
        {
            var lines = text.Replace("\r\n", "\n").Split('\n').ToList();
            int i = 0;
            for (; i < lines.Count && lines[i] != string.Empty; i++)
            {
                int split = lines[i].IndexOf('=');
                if (split < 0)
                {
                    throw new InvalidDataException("MQS header line without '=': " + lines[i]);
                }
                Header.Add(new KeyValuePair<string, string>(lines[i].Substring(0, split), lines[i].Substring(split + 1)));
            }
            Lines = lines.Skip(i + 1).ToList();
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var pair in Header)
            {
                text.Append(pair.Key).Append('=').Append(pair.Value).Append("\r\n");
            }
            text.Append("\r\n");
            return text.Append(string.Join("\r\n", Lines)).ToString();
        }
    }

    /// <summary>
    /// Writes a use case's results as an MQS log into the log folder when the last step is logged.
    /// </summary>
    public class MqsLogger : IResultLogger
    {
        private string TAG { get { return GetType().FullName; } }
        private MqsLog log;
        private IDevice device;
        private UseCase useCase;
        private string directory;

        public string Name { get { return "MQS"; } }

        public bool IsOpen { get { return log != null; } }

        public void Open(UseCase useCase, IDevice device, string logDirectory)
        {
            this.useCase = useCase;
            this.device = device;
            directory = logDirectory;
            log = new MqsLog();
            log.Header.Add(new KeyValuePair<string, string>("PROCESS", useCase.ToString()));
            log.Header.Add(new KeyValuePair<string, string>("STATION", Environment.MachineName));
            log.Header.Add(new KeyValuePair<string, string>("FIXTURE", Environment.MachineName + "-" + device.PortNumber));
            log.Header.Add(new KeyValuePair<string, string>("START", DateTime.Now.ToString("yyyyMMddHHmmss")));
        }

        public void LogResult(StepInfo step, StepResult result, int stepNumber, int totalSteps)
        {
            if (!IsOpen)
            {
                throw new NotSupportedException("MQS log is not open for writing");
            }

            if (stepNumber != totalSteps)
            {
                log.Lines.Add(string.Join(",", step.StepName, result, step.LowLimit, step.HighLimit, step.TestValue));
                return;
            }

            log.Header.Add(new KeyValuePair<string, string>("SERIAL", device.SerialNumber));
            log.Header.Add(new KeyValuePair<string, string>("MODEL", device.Model));
            log.Header.Add(new KeyValuePair<string, string>("RESULT", result.ToString()));
            Directory.CreateDirectory(directory);
            string fileName = string.Format("{0}-{1:yyyyMMddHHmmss}.mqs", device.SerialNumber, DateTime.Now);
            string path = Path.Combine(directory, fileName);
            Moto.File.WriteText(path, log.ToString());
            Moto.Log.Info(TAG, "MQS log written to " + path);
            if (!Moto.Rsd.UploadMQSLog(directory, fileName))
            {
                Moto.Log.Warning(TAG, "MQS log not uploaded: " + path);
            }
        }

        public void LogData(string dataName, string dataValue)
        {
            if (IsOpen)
            {
                log.Lines.Add(string.Join(",", "DATA", dataName, dataValue));
            }
        }

        public void Close()
        {
            log = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
