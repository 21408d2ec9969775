/*
 * Records only the final result of a use case in an XML log that Rsd keeps for one device. Open
 * gets the log handle for the given directory, LogResult ignores every step but the last and
 * writes the result's text together with the use case, and Close finalizes the log and clears the
 * handle. LogData does nothing, and LogResult throws while no handle is held.
 */
using System;

namespace BelreLio
{
    public class XmlLogger : ZendaZa.IResultLogger, IDisposable
    {
        /// <summary>
        /// -1 cast to the enum means no use case is set before Open.
        /// </summary>
        private ZendaZa.UseCase useCase = unchecked((ZendaZa.UseCase)(-1));
        private ZendaZa.IDevice device = null;
        private object xmlLogHandle = null;

        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        #region IResultLogger Members

        public string Name
        {
            get { return "XML"; }
        }

        public void Open(ZendaZa.UseCase useCase, ZendaZa.IDevice device, string logDirectory)
        {
            // open for writing or append

            ZendaZa.Moto.Log.Info(TAG, "XML log opened for " + device.PortNumber.ToString());

            this.device = device;
            this.useCase = useCase;
            this.xmlLogHandle = ZendaZa.Moto.Rsd.GetXmlLogHandle(device, logDirectory);
        }

        public void LogResult(ZendaZa.StepInfo step, ZendaZa.StepResult result, int stepNumber, int totalSteps)
        {
            // Log a step

            if (!this.IsOpen)
            {
                throw new NotSupportedException("XML log is not open for writing");
            }

            // Example: with totalSteps 5, calls with stepNumber 1 to 4 return without writing, and
            // only step 5 adds a record.
            if (stepNumber == totalSteps)
            {
                string sResult = result.ToString();

                ZendaZa.XmlLogRecord record = new ZendaZa.XmlLogRecord(sResult, useCase);

                ZendaZa.Moto.Rsd.AddRecordToXmlLog(this.xmlLogHandle, record, device);
            }
        }

        public void LogData(string dataName, string dataValue)
        {
            // log data to the open xml log - n/a
        }

        public bool IsOpen
        {
            get
            {
                return (this.xmlLogHandle != null);
            }
        }

        /// <summary>
        /// Does nothing if Open was never called or Close already ran. Dispose is empty, so setting
        /// the handle to null is what makes IsOpen false.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                ZendaZa.Moto.Rsd.FinalizeXmlLog(this.xmlLogHandle);

                this.Dispose();

                this.xmlLogHandle = null;

                ZendaZa.Moto.Log.Info(TAG, "XML log closed for " + device.PortNumber.ToString());
            }
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
