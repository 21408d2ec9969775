using System.Collections.Generic;
using System.IO;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Logger that forwards results to several loggers, including a Text file and an XML file
    /// </summary>
    public class MultiLogger : IResultLogger, System.IDisposable
    {
        /// <summary>
        /// Logger name
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        private List<IResultLogger> loggers = new List<IResultLogger>();

        private List<string> steps = new List<string>();
        private object stepLock = new object();
        private List<string> remainingSteps = new List<string>();

        private StepResultCallback callback;
        private DataCallback dataCallback;

        private IDevice device;

        /// <summary>
        /// Log ID taken from the upgrade logger
        /// </summary>
        public string RsdLogId { get; private set; }

        private bool showSubResults = true;

        /// <summary>
        /// Default log path
        /// </summary>
        private string defaultPath = string.Empty;
        private string xmlPath = string.Empty;
        private string textPath = string.Empty;

        /// <summary>
        /// Gets the friendly name of the logger
        /// </summary>
        public string Name { get { return "Multi"; } }

        /// <summary>
        /// Constructor for the logger
        /// </summary>
        /// <param name="steps">List of step names</param>
        public MultiLogger(List<string> steps) : this(steps, string.Empty, string.Empty, null, null)
        {

        }

        /// <summary>
        /// Constructor for the logger
        /// </summary>
        /// <param name="steps">List of step names</param>
        public MultiLogger(List<string> steps, string xmlPath, string textPath, StepResultCallback callback, DataCallback dataCallback)
        {
            this.xmlPath = xmlPath;
            this.textPath = textPath;
            this.callback = callback;
            this.dataCallback = dataCallback;

            UpdateSteps(steps);
        }

        /// <summary>
        /// Constructor for the logger
        /// </summary>
        /// <param name="steps">List of step names</param>
        public MultiLogger(List<string> steps, string xmlPath, string textPath, StepResultCallback callback, DataCallback dataCallback, bool showSubResults)
        {
            this.xmlPath = xmlPath;
            this.textPath = textPath;
            this.callback = callback;
            this.dataCallback = dataCallback;
            this.showSubResults = showSubResults;

            UpdateSteps(steps);
        }

        /// <summary>
        /// Updates the expected step list
        /// </summary>
        /// <param name="steps"></param>
        public void UpdateSteps(List<string> steps)
        {
            lock (this.stepLock)
            {
                //Copy the steps because we clear a list for logging results
                this.steps = new List<string>(steps);
                // remainingSteps is a separate list, so removing entries as results arrive does
                // not shrink steps, which supplies totalSteps.
                this.remainingSteps = new List<string>(steps);
            }
        }

        /// <summary>
        /// Opens a log
        /// </summary>
        /// <param name="useCase">Use case</param>
        /// <param name="device">Device</param>
        /// <param name="logDirectory">Directory to save logs to</param>
        public void Open(UseCase useCase, IDevice device, string logDirectory)
        {
            this.device = device;
            this.defaultPath = logDirectory;

            // An empty path falls back to the log directory. A null path skips that logger
            // entirely (see the null checks below).
            if (this.xmlPath == string.Empty)
            {
                this.xmlPath = logDirectory;
            }

            if (this.textPath == string.Empty)
            {
                this.textPath = logDirectory;
            }

            // The upgrade logger is opened first so that RsdLogId is available as soon as Open
            // returns.
            loggers.Clear();
            UpgradeLogger upgradeLogger = new UpgradeLogger();
            upgradeLogger.Open(useCase, device, defaultPath);
            this.RsdLogId = upgradeLogger.RsdLogId;
            loggers.Add(upgradeLogger);

            if (xmlPath != null)
            {
                XmlLogger xmlLogger = new XmlLogger();
                xmlLogger.Open(useCase, device, xmlPath);
                loggers.Add(xmlLogger);
            }

            if (textPath != null)
            {
                TextLogger textLogger = new TextLogger();
                textLogger.Open(useCase, device, textPath);
                loggers.Add(textLogger);
            }

            ServiceCentralLogger serviceLogger = new ServiceCentralLogger();
            serviceLogger.Open(useCase, device, string.Empty);
            loggers.Add(serviceLogger);

            // Added MQS logger
            MqsLogger mqsLogger = new MqsLogger();
            mqsLogger.Open(useCase, device, defaultPath);
            loggers.Add(mqsLogger);

            IsOpen = true;
        }

        private bool StepsReady()
        {
            lock (this.stepLock)
            {
                // An empty list counts as not ready.
                return this.steps.Count > 0;
            }
        }

        /// <summary>
        /// Logs a step result
        /// </summary>
        /// <param name="step">Step information</param>
        /// <param name="result">Step result</param>
        public void LogStep(StepInfo step, StepResult result)
        {
            //We split our subresults from the main result names with a "-"
            //This is used to set which user label to use in the UI on
            //a per-step basis

            string stepName = step.StepName;

            if (!this.StepsReady())
            {
                Torlalio.Log.Debug(TAG, "Waiting for step list to be ready");
                // Waits up to 10 seconds for UpdateSteps to supply a usable list. If none arrives,
                // the result is still logged as step 1 of 1 so it is not lost, and the step is not
                // tracked.
                Torlalio.Thread.Wait(System.TimeSpan.FromSeconds(10), this.StepsReady);

                if (!this.StepsReady())
                {
                    Torlalio.Log.Warning(TAG, "No steps in step list");
                    LogResult(step, result, 1, 1);
                    return;
                }
            }

            //Because of the behavior of the backing steps, we need to reset
            //our step list in the case that they repeat.
            if (this.remainingSteps.Count < 1)
            {
                // If the previous pass used up the list, it is refilled so a repeated sequence of
                // steps is counted again from step 1.
                this.remainingSteps.AddRange(this.steps);
            }

            int totalSteps = this.steps.Count;

            //Check if this is a sub result
            if (stepName.Contains("-"))
            {
                // Sub results reach the UI only when showSubResults is set. Main results always go
                // to the callback.
                if (this.showSubResults && this.callback != null)
                {
                    this.callback(step, result);
                }

                //Sub results go only to the MQS and Upgrade loggers
                foreach (IResultLogger logger in this.loggers)
                {
                    if (logger.IsOpen && (logger.Name == "MQS" || logger.Name == "Upgrade"))
                    {      
                        // A step number of -1 marks a sub result. Sub results never touch
                        // remainingSteps, so they do not advance the step count.
                        logger.LogResult(step, result, -1, totalSteps);
                    }
                }

                if (stepName.EndsWith("-Audit"))
                {
                    ICache cache = Torlalio.AppOptions.Cache;

                    //Every good unit raises our audit percentage,
                    //and every bad unit lowers it
                    double percentageMod = 2.5;

                    if (result == StepResult.Failed)
                    {
                        percentageMod = -2.5;
                    }

                    // The value persists in the application cache, so it carries over between
                    // units and starts at 10.0 when nothing has been stored yet.
                    double currentAuditPercentage = cache.Read("StationAuditPercentage", 10.0);
                    currentAuditPercentage += percentageMod;

                    // The percentage is clamped to the range 2.5 to 30. For example, the default
                    // 10.0 after a pass becomes 12.5. A pass at 30 stays at 30, and a fail at 2.5
                    // stays at 2.5.
                    if (currentAuditPercentage < 2.5)
                    {
                        currentAuditPercentage = 2.5;
                    }
                    else if (currentAuditPercentage > 30.0)
                    {
                        currentAuditPercentage = 30.0;
                    }

                    cache.Store("StationAuditPercentage", currentAuditPercentage);

                    foreach (IResultLogger logger in this.loggers)
                    {
                        if (logger.IsOpen && logger.Name == "Upgrade")
                        {
                            // UseCaseData is read, changed and assigned back, so the new audit
                            // level is carried on the step whether the property returns a copy or
                            // a reference.
                            UseCaseData newUseCaseData = step.UseCaseData;
                            newUseCaseData.AuditLevel = currentAuditPercentage.ToString();
                            step.UseCaseData = newUseCaseData;
                            logger.LogResult(step, result, -1, totalSteps);
                            // Only the first open Upgrade logger gets the audit-level record. This
                            // is in addition to the plain sub result it already received above.
                            break;
                        }
                    }
                }

                return;
            }
            else if (stepName == UseCase.Upgrade.ToString())
            {
                //Get the more specific step name, since we have multi-unit modes
                //and upgrade can appear multiple times
                stepName = step.UseCaseData.UseCaseName.ToString();
            }

            //Track remaining steps to mitigate accidental schema violation
            if (this.remainingSteps.Count < 1)
            {
                Torlalio.Log.Warning(TAG, "No more steps remaining");
            }
            else if (this.remainingSteps[0] == stepName)
            {
                this.remainingSteps.RemoveAt(0);
            }
            else if (this.remainingSteps[this.remainingSteps.Count - 1] == stepName)
            {
                // A result for the last expected step ends the run early. Clearing the list makes
                // stepNumber equal totalSteps, which triggers Close below even if earlier steps
                // never reported.
                this.remainingSteps.Clear();
            }
            else if (this.remainingSteps.Contains(stepName))
            {
                Torlalio.Log.Warning(TAG, string.Format("Step result out of order: {0} (expected {1})", stepName, this.remainingSteps[0]));
                // Only the matched entry is removed. Steps expected before it stay in the list and
                // can still be reported later.
                this.remainingSteps.RemoveAt(this.remainingSteps.IndexOf(stepName));
            }
            else
            {
                Torlalio.Log.Warning(TAG, "Step name not in steps list: " + stepName);
            }

            //Log our result
            int stepNumber = totalSteps - this.remainingSteps.Count;
            // stepNumber is how many expected steps have been used up. For example, with 5 steps
            // and 2 still remaining, this logs step 3 of 5. A step that was not in the list leaves
            // remainingSteps unchanged, so it repeats the previous number.
            LogResult(step, result, stepNumber, totalSteps);

            // After this Close every child logger is closed, so any later LogResult or LogData
            // call throws EndOfStreamException until the logger is opened again.
            if (stepNumber == totalSteps)
            {
                Close();
            }


            // The callback runs after Close, so the UI still sees the final step's result.
            if (this.callback != null)
            {
                this.callback(step, result);
            }
        }

        /// <summary>
        /// Logs auditable data
        /// </summary>
        /// <param name="dataName">Name</param>
        /// <param name="dataValue">Value</param>
        public void LogData(string dataName, string dataValue)
        {
            if (dataName == "ScannedSerialNumber")
            {
                device.AddData(DeviceDataType.OriginalSerialNumber, dataValue);
            }
            else if (dataName == "NewSerialNumber")
            {
                device.AddData(DeviceDataType.NewSerialNumber, dataValue);
                
            }
            else if (dataName == "WarrantyStatus")
            {
                device.AddData(DeviceDataType.WarrantyStatus, dataValue);
            }
            else if (dataName == "WarrantyCode")
            {
                device.AddData(DeviceDataType.WarrantyCode, dataValue);
            }
            else if (dataName == "WarrantySerialNumber")
            {
                device.AddData(DeviceDataType.WarrantySerialNumber, dataValue);
            }

            foreach (IResultLogger logger in this.loggers)
            {
                if (!logger.IsOpen)
                {
                    // Data is refused once any child logger has closed. The device data above has
                    // already been added by the time this throws.
                    throw new EndOfStreamException("Cannot write to logger after the logger is closed");
                }

                logger.LogData(dataName, dataValue);
            }

            if (dataCallback != null)
            {
                dataCallback(dataName, dataValue);
            }
        }

        /// <summary>
        /// Logs a step result
        /// </summary>
        public void LogResult(StepInfo step, StepResult result, int stepNumber, int totalSteps)
        {
            foreach (IResultLogger logger in this.loggers)
            {
                if (!logger.IsOpen)
                {
                    throw new EndOfStreamException("Cannot write to logger after the logger is closed");
                }
     
                logger.LogResult(step, result, stepNumber, totalSteps);
            }            
        }

        /// <summary>
        /// Closes the log
        /// </summary>
        public void Close()
        {
            // Dispose clears IsOpen, so a second Close does nothing and does not log the close
            // message again.
            if (this.IsOpen)
            {
                this.Dispose();
                Torlalio.Log.Info(this.TAG, "Multi log closed for " + this.device.PortNumber);
            }
        }

        /// <summary>
        /// True if the log has been opened
        /// </summary>
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Closes the log
        /// </summary>
        public void Dispose()
        {
            if (this.IsOpen)
            {
                foreach (IResultLogger logger in this.loggers)
                {
                    logger.Close();
                }
                this.IsOpen = false;
            }
        }
    }
}
