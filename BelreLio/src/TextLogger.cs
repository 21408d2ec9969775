/*
 * Builds a plain-text result log for one device in memory and writes it to a file named from the
 * serial number and start time when the last step is logged. Open must come first: it records the
 * device and either builds the header at once or, when the serial is blank or unknown, sets
 * logPath to empty to defer the header. LogResult appends one line per step, and on the final step
 * adds the footer and writes the file. IsOpen depends only on logPath being non-null, and Close
 * and Dispose reset it to null.
 */
using System;
using System.Text;
using ZendaZa;
using Torlalio;

namespace BelreLio
{
    public class TextLogger : IResultLogger, IDisposable
    {
        private string TAG { get { return GetType().FullName; } }
        private IApp App { get { return Moto.App; } }
        public string Name { get { return "Text"; } }

        private const string BLANK_SERIAL_NUMBER = "000000000000000";
        private const string UNKNOWN_SERIAL_NUMBER = "UNKNOWN";

        private string logDirectory = string.Empty;
        private IDevice device;
        private string logPath;
        private string logSerialNumber;
        private DateTime logStart = DateTime.Now;
        private bool stationTypeRecorded;
        private UseCase useCase = (UseCase)(-1);

        private StringBuilder logLines = new StringBuilder();
        private string serialNumber = BLANK_SERIAL_NUMBER;

        public void Open(UseCase useCase, IDevice device, string logDirectory)
        {
            Log.Info(TAG, "TXT log opened for " + device.PortNumber.ToString());
            this.device = device;
            this.logDirectory = logDirectory;
            this.useCase = useCase;

            // A missing LogSerial entry becomes empty and is only used as the last serial fallback
            // on the final step.
            if (!device.Data.TryGetValue(DeviceDataType.LogSerial, out logSerialNumber))
                logSerialNumber = string.Empty;

            // Do not overwrite DeviceDataType.SerialNumber with spaces.
            if (device.SerialNumber.Trim() != string.Empty)
                serialNumber = device.SerialNumber;

            // Only CheckInTest leaves this false, so the first LogResult call writes the station
            // type line once.
            if (useCase != UseCase.CheckInTest)
                stationTypeRecorded = true;

            // An empty, non-null logPath still counts as open and tells LogResult to build the
            // real header on the final step.
            if (serialNumber == BLANK_SERIAL_NUMBER || serialNumber == UNKNOWN_SERIAL_NUMBER)
                logPath = string.Empty;
            else
                logLines = CreateHeader();
        }

        public void LogResult(StepInfo step, StepResult result, int stepNumber, int totalSteps)
        {
            if (!IsOpen)
                throw new NotSupportedException("Log is not open for writing");

            if (!stationTypeRecorded)
            {
                string stationType = "CIT Station Type: " + step.UseCaseData.CitStationType.ToUpperInvariant();
                logLines.AppendLine(stationType);
                stationTypeRecorded = true;
            }

            string resultString = Locale.Xlate(result.ToString()).ToUpper();
            // The final call writes no step line of its own. Its result becomes the Overall
            // Result; with totalSteps 5, steps 1 to 4 add lines and step 5 writes the file.
            if (stepNumber == totalSteps)
            {
                // Last step, finish log lines with serial number, overall result etc
                if (logPath == string.Empty)
                {
                    // Attempt to get serial number from device data
                    if (serialNumber == BLANK_SERIAL_NUMBER || serialNumber == UNKNOWN_SERIAL_NUMBER)
                    {
                        // Priority is the device's log serial number, then the stored LogSerial;
                        // if both are empty the serial stays blank.
                        string serialNumberFromDevice = device.GetLogSerialNumber();
                        if (serialNumberFromDevice != string.Empty)
                            serialNumber = serialNumberFromDevice;
                        else if (logSerialNumber != string.Empty)
                            serialNumber = logSerialNumber;
                    }
                    // Time to open log with it's correct name.
                    StringBuilder realHeader = CreateHeader();
                    // The header is prepended so step lines gathered before the serial was known
                    // follow it.
                    logLines = realHeader.Append(logLines.ToString());
                }

                // create footer
                logLines.AppendLine(string.Empty);
                if (device.Data.Keys.Contains(DeviceDataType.DLStatus))
                    logLines.AppendLine(DeviceDataType.DLStatus.ToString() + ": " + device.Data[DeviceDataType.DLStatus]);
                if (device.Data.Keys.Contains(DeviceDataType.MMIStatus))
                    logLines.AppendLine(DeviceDataType.MMIStatus.ToString() + ": " + device.Data[DeviceDataType.MMIStatus]);
                logLines.AppendLine("Date Tested: " + logStart.ToString("g"));
                logLines.AppendLine("Test Duration: " + DateTime.Now.Subtract(logStart).ToString());
                logLines.AppendLine("Overall Result: " + resultString);
                File.WriteText(logPath, logLines.ToString());
            }
            else
            {
                // Normal step, add result to log lines
                string name = Locale.FriendlyName(step.StepName).PadRight(50);
                // Padding names to 50 characters lines up the results in one column.
                logLines.AppendLine(string.Format("{0}: {1}", name, resultString));
            }
        }

        public void LogData(string dataName, string dataValue)
        {
        }

        public bool IsOpen { get { return logPath != null; } }

        public void Close()
        {
            if (IsOpen)
            {
                Dispose();
                Log.Info(TAG, "Text log closed for " + device.PortNumber.ToString());
            }
        }

        /// <summary>
        /// Only logPath is cleared; the buffered lines stay in memory.
        /// </summary>
        public void Dispose()
        {
            if (IsOpen)
                logPath = null;
        }

        private StringBuilder CreateHeader()
        {
            StringBuilder header = new StringBuilder();
            // Gives names such as ABC123-MM-dd-yyyy.HH.mm.ss-rslt.txt, with no slashes or colons.
            string dateString = logStart.ToString("MM-dd-yyyy.HH.mm.ss");
            string readableSerialNumber = serialNumber;

            // FileSerialNumber changes only the file name; the Serial Number line below still
            // shows serialNumber.
            if (readableSerialNumber == BLANK_SERIAL_NUMBER || readableSerialNumber == UNKNOWN_SERIAL_NUMBER)
            {
                string logFileSerialNumber = device.GetData(DeviceDataType.FileSerialNumber);
                if (logFileSerialNumber != string.Empty)
                    readableSerialNumber = logFileSerialNumber;
            }

            string logFileName = string.Format("{0}-{1}-rslt.txt", readableSerialNumber, dateString);
            // CreateHeader sets logPath as a side effect, which is what opens the log for Open and
            // supplies the target for the final write.
            logPath = File.PathJoin(logDirectory, logFileName);

            header.AppendLine(string.Format("{0} version {1} Test Results", App.Name, App.Version));
            header.AppendLine(Locale.FriendlyName(useCase.ToString()));
            header.AppendLine("Serial Number: " + serialNumber);
            header.AppendLine("Model: " + device.Model);
            foreach (DeviceDataType data in device.Data.Keys)
            {
                // These keys are skipped because they are already shown or are internal. Any other
                // key is listed, so DLStatus and MMIStatus also appear in the footer when present.
                switch (data)
                {
                    // handled, ignore
                    case DeviceDataType.SerialNumber:
                    case DeviceDataType.Model:
                    case DeviceDataType.AssetTag:
                    case DeviceDataType.DeviceId:
                    case DeviceDataType.LogSerial:
                        continue;
                }
                header.AppendLine(data.ToString() + ": " + device.Data[data]);
            }
            header.AppendLine();
            return header;
        }
    }
}
