/*
 * Writes the step results of a use case to an upgrade log that Rsd keeps for one device. Open gets
 * the log handle and makes a log ID, LogResult adds one record per step and marks the last one,
 * and Close finalizes the log and drops the handle. IsOpen tests the handle, so LogResult throws
 * before Open and after Close.
 */
using System;

namespace BelreLio
{
    public class UpgradeLogger : ZendaZa.IResultLogger, IDisposable
    {
        /// <summary>
        /// -1 cast to the enum means no use case is set before Open.
        /// </summary>
        private ZendaZa.UseCase useCase = unchecked((ZendaZa.UseCase)(-1));
        private ZendaZa.IDevice device = null;
        private object upgradeLogHandle = null;

        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        public string RsdLogId { get; private set; }

        #region IResultLogger Members

        public string Name
        {
            get { return "Upgrade"; }
        }

        public void Open(ZendaZa.UseCase useCase, ZendaZa.IDevice device, string logDirectory)
        {
            // open for writing or append

            ZendaZa.Moto.Log.Info(TAG, "Upgrade log opened for " + device.PortNumber.ToString());

            this.device = device;
            this.useCase = useCase;
            this.upgradeLogHandle = ZendaZa.Moto.Rsd.GetUpgradeLogHandle(device);

            // The log ID comes from a new UUID in upper case passed through HexToOddOrEven with
            // false, and it goes into every record of this log.
            this.RsdLogId = ZendaZa.Moto.File.Uuid().ToUpperInvariant();

            RsdLogId = ZendaZa.Moto.Convert.HexToOddOrEven(RsdLogId, false);
        }

        public void LogResult(ZendaZa.StepInfo step, ZendaZa.StepResult result, int stepNumber, int totalSteps)
        {
            // Log a step

            if (!this.IsOpen)
            {
                throw new NotSupportedException("Upgrade log is not open for writing");
            }

            // stepNumber equal to totalSteps flags the record as the final step.
            ZendaZa.UpgradeLogRecord record = new ZendaZa.UpgradeLogRecord(step, result, useCase, stepNumber == totalSteps, stepNumber, this.RsdLogId);

            ZendaZa.Moto.Rsd.AddRecordToUpgradeLog(upgradeLogHandle, record, device);
        }

        /// <summary>
        /// No IsOpen check here; the handle is passed on as it is, even when null.
        /// </summary>
        public void LogData(string dataName, string dataValue)
        {
            // log data to the open upgrade log
            ZendaZa.Moto.Rsd.LogDataToUpgradeLog(this.upgradeLogHandle, dataName, dataValue);
        }

        public bool IsOpen
        {
            get
            {
                return (this.upgradeLogHandle != null);
            }
        }

        /// <summary>
        /// Closing an unopened logger does nothing, and Dispose is empty, so clearing the handle is
        /// what ends the open state.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                ZendaZa.Moto.Rsd.FinalizeUpgradeLog(this.upgradeLogHandle);
                this.Dispose();
                upgradeLogHandle = null;

                ZendaZa.Moto.Log.Info(TAG, "Upgrade log closed for " + device.PortNumber.ToString());
            }
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
