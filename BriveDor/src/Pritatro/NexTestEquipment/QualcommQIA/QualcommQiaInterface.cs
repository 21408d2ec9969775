/*
 * Wraps a QSPR scheduler so a test station can configure it, load an XTT test tree, run it for one
 * serial number and turn its messages into logged results. The expected order of calls is
 * PreActivationInit, which reads the equipment parameters, prepares folders and files, creates the
 * scheduler and subscribes its handlers, then PostActivationInit, which creates the completion
 * event, then LoadXtt, optional parameter updates, runTree, and finally closeEquipment. runTree
 * starts the tree and blocks until the unit-end test message signals the shared event. While the
 * tree runs, test messages feed a QiaUnitResultTracker and the EvalAndLogResults callback, and
 * debug messages are scanned to work out the XML result file and its companion log files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using RALNOZA.QSPRSchedulerWrapper;
using RALNOZA.QTMInterface;
using NexTestEquipmentProxy = Pritatro.NexTestEquipment;
using System.Linq;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    public class QualcommQiaInterface
    {
        /// <summary>
        /// Called once per output parameter and once per finished test from the test-message
        /// handler; the out status is received into a local and not read by this class.
        /// </summary>
        public delegate int EvalAndLogResultsCallback(string testName, BriveDor.TestSpec spec, double result, out int status, string szTestTime, string message1, string message2);
        /// <summary>
        /// Receives one comma-separated line for each real-time parameter message.
        /// </summary>
        public delegate void AppendTextLogCallback(string textLine);

        public enum XttParameterTypes { String, Byte, UInt16, UInt32, UInt64, SByte, Int16, Int32, Int64, Double, Int, UInt };

        /// <summary>
        /// Set by LoadXtt, which rejects a null callback; each invocation is still guarded by a
        /// null check.
        /// </summary>
        public EvalAndLogResultsCallback EvalAndLogResults;
        public AppendTextLogCallback AppendTextLog;
        public LoggingHandler LogHandler { get; protected set; }
        public string EquipmentName { get; protected set; }

        /// <summary>
        /// Built up from debug lines by specificMessageHandler, set to empty by LoadXtt and to null
        /// at the start of each runTree, then used after the run to find companion log files.
        /// </summary>
        public string outputXmlFile { get; private set; }
        /// <summary>
        /// Created by LoadXtt and only cleared by runTree, so runTree needs a prior LoadXtt.
        /// </summary>
        public List<string> additionalLogFiles { get; private set; }

        protected string pluginDirectory { get; set; }
        protected string workspaceConfig { get; set; }
        /// <summary>
        /// Stays 0 when the parameter is absent and becomes -1 when its value is not a whole
        /// number.
        /// </summary>
        protected int primaryModemComPort { get; set; }
        protected int secondaryModemComPort { get; set; }
        /// <summary>
        /// Turned on only by a VIRTUAL_MODE value of "yes" in any letter case.
        /// </summary>
        protected bool VirtualMode = false;
        /// <summary>
        /// After a successful PreActivationInit this always holds an existing or newly created
        /// folder; GetEquipmentParameter hands it out.
        /// </summary>
        protected string calDbBackupFilePath { get; set; }

        /// <summary>
        /// Gates both Log and the END_OF_TEST marker sent after each test result.
        /// </summary>
        protected bool LoggingEnabled = true;

        private QSPRScheduler _scheduler = null;
        private QSPRTestTree _testTree = null;
        /// <summary>
        /// Counter for per-test result codes (QIAR...); reset by LoadXtt, not by runTree, so
        /// numbering carries on across runs of the same loaded tree.
        /// </summary>
        private int testTreeIndex = 0;
        /// <summary>
        /// Counter for per-output-parameter codes (QIAP...); reset by LoadXtt only.
        /// </summary>
        private int testParamIndex = 0;
        /// <summary>
        /// Two-hex-digit prefix placed in every per-test result code; only the LoadXtt overload
        /// with treeIndex sets it.
        /// </summary>
        private int xttIndex = 0;

        /// <summary>
        /// Name passed to runTree; it is the first argument of every EvalAndLogResults call, while
        /// the QIA test name goes into the spec description.
        /// </summary>
        private string TestName;

        /// <summary>
        /// Created in PostActivationInit and reset by runTree, so PostActivationInit must run
        /// before the first run.
        /// </summary>
        private AutoResetEvent xttRunningComplete = null;
        /// <summary>
        /// Replaced at each runTree; the unit and test message handlers use it without a null
        /// check.
        /// </summary>
        private QiaUnitResultTracker Results;
        /// <summary>
        /// Raised when a debug line asks for XML output; the next "Test finished:" line then waits
        /// for a _P or _F XML file.
        /// </summary>
        private bool checkXmlExtension;


        /// <summary>
        /// Reads the proxy parameters in a fixed order and returns CONFIGURATION_FAILURE at the
        /// first one that fails; any exception thrown along the way is logged and also ends in
        /// CONFIGURATION_FAILURE, and OKAY is set only after the workspace config has loaded.
        /// </summary>
        public virtual NexTestEquipmentProxy.Status PreActivationInit(NexTestEquipmentProxy.GENDEVPROXY proxy, LoggingHandler logHandler)
        {
            NexTestEquipmentProxy.Status status = NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
            EquipmentName = proxy.name;
            LogHandler = logHandler;

            Log("Startup", "Staring pre-activation initialization...", TraceEventType.Information);

            try
            {
                // These runtime libraries in C:\prod\bin only produce a log entry; initialization
                // continues.
                if (File.Exists(@"C:\prod\bin\mfc90.dll") || File.Exists(@"C:\prod\bin\msvcm90.dll") || File.Exists(@"C:\prod\bin\msvcp90.dll") || File.Exists(@"C:\prod\bin\msvcr90.dll") || File.Exists(@"C:\prod\bin\msvcr100.dll"))
                {
                    Log("Startup", "C:\\prod\\bin\\mfc*90.dll or ...100.dll will interfere with QIA interface.  \r\n Delete C:\\prod\\bin\\mfc90.dll.", TraceEventType.Information);
                }

                // A C:\HTE folder stops initialization; the message box is modal, so this call
                // waits until the operator closes it.
                if (System.IO.Directory.Exists(@"C:\HTE") == true)
                {
                    System.Windows.Forms.MessageBox.Show("The directory C:\\HTE cannot exist on this station. Per Qualcomm's instruction, when loading a calibration XTT, the Qualcomm code will first look at C:\\HTE and if present, will run QIA dlls found here instead of from C:\\prod\\bin which is where we keep the correct version of dlls to use when running NexTest\r\n Delete the folder C:\\HTE to fix", @"C:\HTE CONFLICT ERROR");
                    return NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
                }

                NexTestEquipmentProxy.PARAMETERSPROXY param;
                int comPort;
                // EQUIPMENT_NAME replaces proxy.name, so log entries written before this point
                // carry the proxy name.
                param = proxy.list.FirstOrDefault(paramproxy => paramproxy.token.Equals("EQUIPMENT_NAME"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    EquipmentName = param.value;
                }

                param = proxy.list.FirstOrDefault(paramproxy => paramproxy.token.Equals("VIRTUAL_MODE"));
                if (!string.IsNullOrEmpty(param.value) && param.value.ToLower() == "yes")
                {
                    VirtualMode = true;
                    Log("Startup", "Running in virtual mode.", TraceEventType.Information);
                }

                // The plugin folder is checked only when given; when the value is empty
                // pluginDirectory stays null and is passed to the QSPRScheduler constructor as
                // null.
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("QSPR_PLUGIN_DIRECTORY"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    if (Directory.Exists(param.value))
                    {
                        pluginDirectory = param.value;
                    }
                    else
                    {
                        Log("Startup", string.Format("Could not find QSPR_PLUGIN_DIRECTORY: {0}", param.value), TraceEventType.Error);
                        return NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
                    }
                }

                // A workspace config file that is named but missing ends initialization.
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("QSPR_WORKSPACE_CONFIG"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    if (File.Exists(param.value))
                    {
                        workspaceConfig = param.value;
                    }
                    else
                    {
                        Log("Startup", string.Format("Could not find QSPR_PLUGIN_DIRECTORY: {0}", param.value), TraceEventType.Error);
                        return NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
                    }
                }

                // For example "5" gives port 5 and "COM5" gives -1; an empty value leaves the port
                // at its default.
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("PRIMARY_MODEM_COM_PORT"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    if (Int32.TryParse(param.value, out comPort))
                    {
                        primaryModemComPort = Int32.Parse(param.value);
                        Log("Startup", string.Format("PRIMARY MODEM COM PORT: {0}", param.value), TraceEventType.Error);
                    }
                    else
                    {
                        primaryModemComPort = -1;
                        Log("Startup", "PRIMARY MODEM COM PORT NOT SET, DEFAULTING TO -1", TraceEventType.Error);
                    }
                }

                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("SECONDARY_MODEM_COM_PORT"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    if (Int32.TryParse(param.value, out comPort))
                    {
                        secondaryModemComPort = Int32.Parse(param.value);
                        Log("Startup", string.Format("SECONDARY MODEM COM PORT: {0}", param.value), TraceEventType.Error);
                    }
                    else
                    {
                        secondaryModemComPort = -1;
                        Log("Startup", "SECONDARY MODEM COM PORT NOT SET, DEFAULTING TO -1", TraceEventType.Error);
                    }
                }

                // An existing folder is used as is, a missing one is created, and a failed
                // creation ends initialization; an empty value falls back to the fixed default
                // folder resolved through FixedPath.Local.
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("CAL_DB_BACKUP_FILE_DIRECTORY"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    if (Directory.Exists(param.value))
                    {
                        calDbBackupFilePath = param.value;
                        Log("Startup", string.Format("CAL_DB_BACKUP_FILE_DIRECTORY: {0}", param.value), TraceEventType.Error);
                    }
                    else
                    {
                        try
                        {
                            Directory.CreateDirectory(param.value);
                            calDbBackupFilePath = param.value;
                        }
                        catch (Exception ex)
                        {
                            Log("Startup", string.Format("Unable to create directory {0}{1}Exception follows{1}{2}", param.value, Environment.NewLine, ex.Message), TraceEventType.Information);
                            return NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
                        }
                    }
                }
                else
                {
                    calDbBackupFilePath = FixedPath.Local(@"C:\prod\config\Qualcomm\Cal_backup\");
                    if (!Directory.Exists(calDbBackupFilePath))
                    {
                        Directory.CreateDirectory(calDbBackupFilePath);
                    }
                    Log("Startup", @"CAL_DB_BACKUP_FILE_DIRECTORY NOT SET, DEFAULTING TO 'C:\prod\config\Qualcomm\Cal_backup\", TraceEventType.Error);
                }

                #region // Kill any potentially existing QPST Config processes

                // Every running QPSTServer and AtmnServer process is killed before the scheduler
                // is created; GetProcessesByName returns an empty array when none run, so the
                // loops then do nothing.
                Process[] prodByNameResult = null;
                prodByNameResult = Process.GetProcessesByName("QPSTServer");
                if (prodByNameResult != null)
                {
                    foreach (Process p in prodByNameResult)
                    {
                        p.Kill();
                    }
                }

                prodByNameResult = Process.GetProcessesByName("AtmnServer");
                if (prodByNameResult != null)
                {
                    foreach (Process p in prodByNameResult)
                    {
                        p.Kill();
                    }
                }

                #endregion

                // Any non-empty value, not only "yes", writes a default CalDB_NET.xml into a
                // Databases folder one level above the current working directory; a non-empty
                // error string ends initialization.
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("CREATE_DEFAULT_5G_CAL"));
                if (!string.IsNullOrEmpty(param.value))
                {
                    if (!System.IO.Directory.Exists(@"..\Databases\"))
                    {
                        System.IO.Directory.CreateDirectory(@"..\Databases\");
                    }

                    string errorStr;

                    ConvertCSVToCalDB.CreateDefault(@"..\Databases\CalDB_NET.xml", -39.5, out errorStr);
                    if (!string.IsNullOrEmpty(errorStr))
                    {
                        Log("Startup", "Unable to create default CalDB_NET.xml file", TraceEventType.Information);
                        return NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
                    }
                }

                #region Handle QDART_Logging_Configuration.xml
                // The QDART logging configuration is deleted and rewritten on every initialization
                // from an embedded resource named after the executing assembly; if that resource
                // is absent, GetManifestResourceStream returns null, CopyTo throws, and the catch
                // turns it into CONFIGURATION_FAILURE.
                string loggingConfigFile = FixedPath.Local(@"C:\Qualcomm\QDART\LogConfig\QDART_Logging_Configuration.xml");
                string loggingConfigFileDir = System.IO.Path.GetDirectoryName(loggingConfigFile);
                if(!System.IO.Directory.Exists(loggingConfigFileDir))
                {
                    System.IO.Directory.CreateDirectory(loggingConfigFileDir);
                }
                if (System.IO.File.Exists(loggingConfigFile))
                {
                    System.IO.File.Delete(loggingConfigFile);
                }
                //write out new logging configuration from resource
                string exeResourcePath = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".resources.QDART_Logging_Configuration.xml";
                using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(exeResourcePath))
                using (var fileStream = new FileStream(loggingConfigFile, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }
                #endregion

                Log("Startup", "Loading QSPRScheduler with following plugins directory: " + pluginDirectory, TraceEventType.Information);
                //Load Master DLL : QSPRScheduler 
                _scheduler = new QSPRScheduler(pluginDirectory);

                // The TPL2Coll debug plugin is loaded only when this value is "yes".
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("ENABLE_TPL_PLUGIN_LOGGING"));
                if (!string.IsNullOrEmpty(param.value) && param.value.ToLower() == "yes")
                {
                    List<string> pluginNames = new List<string> { "TPL2Coll" };
                    //Enable debugging plugins
                    _scheduler.QSPRPluginMgr.LoadDebugPlugins(pluginNames);
                }

                // OnDebugMessage feeds result-file discovery, and OnTestMessage drives result
                // logging and signals the end of each run.
                Log("Startup", "Setting logging callbacks", TraceEventType.Information);
                //Set call back mechanism for errors or debug messages.
                _scheduler.OnDebugMessage += new QSPRScheduler.OnDebugMessageEventHandler(_scheduler_OnDebugMessage);
                _scheduler.OnRealTimeParamMessage += new QSPRScheduler.OnRealTimeParamMsgEventHandler(_scheduler_OnRealTimeParamMsg);
                _scheduler.OnRealTimeMessage += new QSPRScheduler.OnRealTimeMessageEventHandler(_scheduler_OnRealTimeMessage);
                _scheduler.OnRealTimeCustomMessage += new QSPRScheduler.OnRealTimeCustomMsgEventHandler(_scheduler_OnRealTimeCustomMsg);
                _scheduler.OnTestMessage += new QSPRScheduler.OnTestMessageEventHandler(_scheduler_OnTestMessage);
                _scheduler.OnTestMsg += new QSPRScheduler.OnTestMsgEventHandler(_scheduler_OnTestMsg);
                _scheduler.OnGlobalVariableChanged += new QSPRScheduler.OnGlobalVariableChangedEventHandler(_scheduler_OnGlobalVariableChanged);

                // TPL message logging is attached only when requested with "yes".
                param = proxy.list.FirstOrDefault(paramProxy => paramProxy.token.Equals("ENABLE_TPL_CALLBACK_LOGGING"));
                if (!string.IsNullOrEmpty(param.value) && param.value.ToLower() == "yes")
                {
                    _scheduler.OnTplMessage += _scheduler_OnOnTplMessageEventHandler;
                }

                _scheduler.LoadWorkspaceConfig(workspaceConfig);

                status = NexTestEquipmentProxy.Status.OKAY;
            }

            catch (Exception ex)
            {
                Log("Startup", ex.Message, TraceEventType.Error);
                status = NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;
            }

            Log("Startup", string.Format("Finished pre-activation initialization with status of '{0}'.", status), TraceEventType.Information);
            return status;
        }


        /// <summary>
        /// Only creates the completion event that runTree waits on; calling it again replaces the
        /// event with a fresh unsignalled one.
        /// </summary>
        public virtual NexTestEquipmentProxy.Status PostActivationInit()
        {
            NexTestEquipmentProxy.Status status = NexTestEquipmentProxy.Status.CONFIGURATION_FAILURE;

            Log("Startup", "Staring post-activation initialization...", TraceEventType.Information);

            // signalled when the unit stop message arrives, so runTree knows the XTT has completed.
            xttRunningComplete = new AutoResetEvent(false);


            // everything worked!
            status = NexTestEquipmentProxy.Status.OKAY;

            Log("Startup", string.Format("Finished post-activation initialization with status of '{0}'.", status), TraceEventType.Information);
            return status;
        }

        /// <summary>
        /// Does nothing when no handler is set or logging is off; EquipmentName always fills the
        /// first argument.
        /// </summary>
        public void Log(string logGroup, string logMessage, TraceEventType logLevel)
        {
            if (LogHandler != null
                && LoggingEnabled)
            {
                LogHandler(EquipmentName, logGroup, logMessage, logLevel);
            }
        }

        /// <summary>
        /// Always throws. A QcQiaInterfaceException keeps its message and priority but takes the
        /// new error code; any other exception is wrapped with a generic message and kept as the
        /// inner exception.
        /// </summary>
        private void ExceptionHandler(QcQiaInterfaceErrorCode errorCode, Exception ex)
        {
            QcQiaInterfaceException interfaceException = null;

            if (ex is QcQiaInterfaceException)
            {
                interfaceException = new QcQiaInterfaceException(errorCode, ex.Message, ((QcQiaInterfaceException)ex).ExceptionPriorityLevel);
            }
            else
            {
                string loggingMessage = "Low level exception occurred.";

                interfaceException = new QcQiaInterfaceException(errorCode, loggingMessage, TraceEventType.Error, ex);
            }

            throw interfaceException;
        }

        //Subscribe the next available XTT explicitly
        public bool LoadXtt(string testName, string xttFilename, EvalAndLogResultsCallback evalAndLogResults)
        {
            //Check that the XTT file exists
            if (!File.Exists(xttFilename))
            {
                // The file check runs before the scheduler is touched, so a missing file leaves
                // the current tree loaded.
                throw new QcQiaInterfaceException(QcQiaInterfaceErrorCode.XttFileNotFound, string.Format("XTT File ({0}) was not found", xttFilename), TraceEventType.Error);
            }

            // Records the per-user application data path each time an XTT is loaded.
            Log("QIA_DEBUG-System.Windows.Forms.Application.UserAppDataPath", System.Windows.Forms.Application.UserAppDataPath, TraceEventType.Information);

            //Load XTT
            _testTree = _scheduler.OpenXTT(xttFilename);

            // By this point _testTree has already been replaced, so a failed open leaves it null
            // and runTree will return false until a successful load.
            if (_testTree == null)
            { throw new QcQiaInterfaceException(QcQiaInterfaceErrorCode.InvalidXttFile, "QIA interface failed to load xtt file", TraceEventType.Error); }

            //Add call backs
            if (evalAndLogResults == null)
            {
                // This check follows OpenXTT, so a null callback leaves the new tree loaded while
                // keeping the previous callback.
                throw new QcQiaInterfaceException(QcQiaInterfaceErrorCode.EvalAndLogResultsDelegateNotProvided, "Eval And Log Results callback function is null, cannot load XTT", TraceEventType.Error);
            }

            EvalAndLogResults = evalAndLogResults;
            // Numbering of result and parameter codes restarts at zero with each load.
            testTreeIndex = 0;
            testParamIndex = 0;

            // clear the output file name
            outputXmlFile = string.Empty;
            // A fresh list, so companion files from earlier runs are dropped.
            additionalLogFiles = new List<string>();

            return true;
        }

        //Subscribe the next available XTT explicitly
        public bool LoadXtt(string testName, string xttFilename, EvalAndLogResultsCallback evalAndLogResults, int treeIndex = 0)
        {
            //Check that the XTT file exists
            if (!File.Exists(xttFilename))
            {
                throw new QcQiaInterfaceException(QcQiaInterfaceErrorCode.XttFileNotFound, string.Format("XTT File ({0}) was not found", xttFilename), TraceEventType.Error);
            }

            //Load XTT
            _testTree = _scheduler.OpenXTT(xttFilename);

            if (_testTree == null)
            { throw new QcQiaInterfaceException(QcQiaInterfaceErrorCode.InvalidXttFile, "QIA interface failed to load xtt file", TraceEventType.Error); }

            //Add call backs
            if (evalAndLogResults == null)
            {
                throw new QcQiaInterfaceException(QcQiaInterfaceErrorCode.EvalAndLogResultsDelegateNotProvided, "Eval And Log Results callback function is null, cannot load XTT", TraceEventType.Error);
            }

            EvalAndLogResults = evalAndLogResults;
            testTreeIndex = 0;
            testParamIndex = 0;
            // Only this overload sets xttIndex; a three-argument call binds to the other overload,
            // because C# prefers the candidate that needs no omitted optional argument, and leaves
            // xttIndex unchanged.
            xttIndex = treeIndex;

            // clear the output file name
            outputXmlFile = string.Empty;
            additionalLogFiles = new List<string>();

            return true;
        }


        /// <summary>
        /// Returns the tree index set by the last four-argument LoadXtt call.
        /// </summary>
        public int getXttIndex()
        {
            return xttIndex;
        }

        /// <summary>
        /// Replaces any earlier text-log callback; passing null stops real-time parameter lines.
        /// </summary>
        public void AddTextLogCallback(AppendTextLogCallback appendTextLog)
        {
            AppendTextLog = appendTextLog;
        }

        /// <summary>
        /// Needs a loaded tree and a non-null value, since the value is turned into text with
        /// ToString; the method always returns true.
        /// </summary>
        public bool UpdateMultitestParameter(string testName, string paramName, object paramValue)
        {
            Log("QIA-UpdateMultTestParam", string.Format("Update '{0}' with '{1}' in '{2}'", paramName, paramValue, testName), TraceEventType.Information);
            _testTree.SetParameterValue(paramName, paramValue.ToString(), testName, false);

            return true;
        }

        /// <summary>
        /// Same as UpdateTestParameterWithLimits with both limits left null.
        /// </summary>
        public bool UpdateTestParameter(string testName, string paramName, object paramValue)
        {
            return UpdateTestParameterWithLimits(testName, paramName, paramValue, null, null);
        }

        /// <summary>
        /// Returns true only when the test node exists and SetTestParameter reports 1.
        /// </summary>
        public bool UpdateTestParameterWithLimits(string testName, string paramName, object paramValue, string lowerLimit, string upperLimit)
        {
            QSPRTestNode node = _testTree.GetTestNode(testName);

            if ((node != null) && (node.SetTestParameter(paramName, paramValue, lowerLimit, upperLimit) == 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unloads the suite DLL found in the application startup folder; returns false only when
        /// no scheduler exists.
        /// </summary>
        public bool UnloadSubSysRFCal_NET()
        {
            if (_scheduler != null)
            {
                Log("Going to unload SubSysRFCal_NET.dll", "unloading now ", TraceEventType.Information);
                _scheduler.UnloadSuiteDLL(Path.Combine(Application.StartupPath, @"SubSysRFCal_NET.dll"));
                Log("Unloaded SubSysRFCal_NET.dll", "unloading complete ", TraceEventType.Information);
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// Same as the overload above, but with a caller-given DLL path.
        /// </summary>
        public bool UnloadSubSysRFCal_NET(string dllPath)
        {
            if (_scheduler != null)
            {
                Log("Going to unload SubSysRFCal_NET.dll", "unloading now ", TraceEventType.Information);
                _scheduler.UnloadSuiteDLL(dllPath);
                Log("Unloaded SubSysRFCal_NET.dll", "unloading complete ", TraceEventType.Information);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// The node's Checked flag takes 1 or 0; returns false when no node has that name.
        /// </summary>
        public bool UpdateTestNodeCheckedStatus(string testName, bool chekced)
        {
            QSPRTestNode node = _testTree.GetTestNode(testName);

            if (node != null)
            {
                node.Checked = chekced ? 1 : 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the node exists and SetTestProperty reports 1.
        /// </summary>
        public bool UpdateTestProperty(string testName, string propName, object propValue)
        {
            QSPRTestNode node = _testTree.GetTestNode(testName);

            if ((node != null) && (node.SetTestProperty(propName, propValue) == 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs a scheduler; always returns true.
        /// </summary>
        public bool UpdateGlobalVariable(string globalVariableName, string globalVariableValue)
        {
            _scheduler.SetGlobalVariable(globalVariableName, globalVariableValue);
            return true;
        }

        /// <summary>
        /// Returns false when no scheduler or tree is loaded, or when the unit result is anything
        /// other than "PASSED" in any letter case. It needs PostActivationInit and LoadXtt first,
        /// and it blocks until the ON_UNIT_END message sets the event, with no timeout.
        /// </summary>
        public bool runTree(string testName, string serialNumber)
        {
            if (_scheduler != null && _testTree != null)
            {
                TestName = testName;
                // A new tracker per run, so results never mix across runs.
                Results = new QiaUnitResultTracker();

                // Clears any signal left over from an earlier run, so WaitOne waits for this run's
                // end.
                xttRunningComplete.Reset();

                // The serial number is set as the SN global variable before the run, and the
                // unit-start message reads it back.
                _scheduler.SetGlobalVariable("SN", serialNumber);

                // Starting from null works for the later concatenations, since in C# null plus a
                // string gives that string.
                outputXmlFile = null;
                additionalLogFiles.Clear();
                _testTree.RunTree();

                // block here until the run is complete
                xttRunningComplete.WaitOne();

                // Collects the text, tpl3 and html files that sit beside the XML result file found
                // during the run.
                AddAdditionalLogFilesWithXml(outputXmlFile);
            }
            else
            {
                return false;
            }

            if (!Results.UnitResult.Equals("PASSED", StringComparison.OrdinalIgnoreCase))
            {
                Log("QIA XTT Complete", "XTT Returned a Unit Result of: " + Results.UnitResult, TraceEventType.Error);
                Log("QIA XTT Complete", "XTT Failed for unit with error code: " + Results.UnitErrorCode, TraceEventType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// traceLevel 1 maps to Information and every other level to Critical. Text is split on
        /// newlines; only lines that are not empty once carriage returns are removed get logged,
        /// but every piece, blank ones too, goes to specificMessageHandler with the current test
        /// name, or null before any run.
        /// </summary>
        void _scheduler_OnDebugMessage(string strWin, string strText, int traceLevel, bool NoEndOfLine)
        {
            TraceEventType ttype = TraceEventType.Information;
            if(traceLevel != 1)
            {
                ttype = TraceEventType.Critical;
            }

            foreach(string entry in strText.Split('\n'))
            {
                if(!string.IsNullOrEmpty(entry.Replace("\r", string.Empty)))
                {
                    Log("QIA_DEBUG - " + strWin, entry, ttype);
                }

                specificMessageHandler(Results != null ? Results.CurrentTest : null, entry);
            }
        }

        /// <summary>
        /// Joins all nine fields into one comma-separated line for AppendTextLog, when one is set.
        /// </summary>
        private void _scheduler_OnRealTimeParamMsg(string messageType, string id, string name = "", string value = "", string units = "", string lowerLimit = "", string upperLimit = "", byte pluginTypes = 7, string pluginNames = "")
        {
            if (AppendTextLog != null)
            {
                AppendTextLog(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}", messageType, id, name, value, units, lowerLimit, upperLimit, pluginTypes, pluginNames));
            }
        }

        /// <summary>
        /// Shows a modal DEBUG box for each such message; the thread raising the event waits until
        /// it is closed.
        /// </summary>
        private void _scheduler_OnRealTimeMessage(string messageType, GenericTestData data = null, byte pluginTypes = 7, string pluginNames = "")
        {
            MessageBox.Show("RealTimeMessage Encountered", "DEBUG", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Same modal DEBUG box behaviour for custom real-time messages.
        /// </summary>
        private void _scheduler_OnRealTimeCustomMsg(object messageData, byte pluginTypes = 7, string pluginNames = "")
        {
            MessageBox.Show("RealTimeCustomMsg Encountered", "DEBUG", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Handles four message types and ignores all others. Unit start and end open and close the
        /// unit in Results, test start and result do the same for each test, and a test result also
        /// sends one spec per output parameter plus one pass/fail spec for the test.
        /// </summary>
        void _scheduler_OnTestMessage(int messageType, QSPRTestMessage messageData)
        {
            TestMsgTypes type = (TestMsgTypes)messageType;
            switch (type)
            {
                case TestMsgTypes.ON_UNIT_START:
                    {
                        string unitSn = messageData.GetValue("SN");
                        string unitTestCount = messageData.GetValue("TestCount");
                        // Int32.Parse throws when TestCount is not a whole number.
                        Results.StartUnit(unitSn, Int32.Parse(unitTestCount));
                        Log("QIA Unit Start", "Tree contains " + unitTestCount + " tests and was started with serial number: " + unitSn, TraceEventType.Information);
                    }
                    break;
                case TestMsgTypes.ON_UNIT_END:
                    {
                        string unitErrorCode = messageData.GetValue("ErrorCode");
                        string unitTestResult = messageData.GetValue("TestResult");
                        Results.StopUnit(unitErrorCode, unitTestResult);
                        Log("QIA Unit End", "Tree finished with result: " + unitTestResult + " and error code: " + unitErrorCode, TraceEventType.Information);
                        // Set after StopUnit, so runTree reads the final unit result once
                        // released.
                        xttRunningComplete.Set();
                    }
                    break;
                case TestMsgTypes.ON_TEST_START:
                    {
                        string testName = messageData.GetValue("TestName");
                        string startTime = messageData.GetValue("StartTime");
                        Results.StartTest(testName, startTime);
                        Log("QIA Test Start", "Test started: " + testName + " at: " + startTime, TraceEventType.Information);
                    }
                    break;
                case TestMsgTypes.ON_TEST_RESULT:
                    {
                        string testName = messageData.GetValue("TestName");
                        string testResult = messageData.GetValue("TestResult");
                        // LoopDetails carries the retry text, parsed further down for the loop
                        // count.
                        string retryCount = messageData.GetValue("LoopDetails");
                        string duration = messageData.GetValue("Duration");
                        int loopCount = 0;
                        Results.StopTest(testName, testResult, retryCount);
                        string testInfo = string.Format("Test finished: {0} with result: {1} LOOP_DETAILS={2}", testName, testResult, retryCount ?? "");
                        Log("QIA Test Result", testInfo, TraceEventType.Information);
                        specificMessageHandler(Results.CurrentTest, testInfo);

                        // Output values come as items named "OutputParam_" plus the parameter
                        // name; Remove(0, 12) strips that twelve-character prefix, so
                        // "OutputParam_xmlFilePath" becomes "xmlFilePath". Names outside the five
                        // bookkeeping ones listed below bring up a modal prompt.
                        var paramKeys = messageData.GetItemNames();
                        QSPRTestNode node = _testTree.GetTestNode(testName);
                        foreach (var key in paramKeys)
                        {
                            if (key.StartsWith("OutputParam_"))
                            {
                                if (key.Remove(0, 12) != "logBaseFolderName_out" &&
                                    key.Remove(0, 12) != "loadingLogFileName_out" &&
                                    key.Remove(0, 12) != "sequenceRunError" &&
                                    key.Remove(0, 12) != "sequenceTestFailed" &&
                                    key.Remove(0, 12) != "xmlFilePath")
                                {
                                    MessageBox.Show("Limit Parameter Encountered, need to evaluate");
                                }
                                string output = messageData.GetValue(key);
                                // Index 0 fetches the lower limit and index 1 the upper limit for
                                // the parameter.
                                string modLLstr = node.GetTestParamLimit(key.Remove(0, 12), 0);
                                string modULstr = node.GetTestParamLimit(key.Remove(0, 12), 1);
                                Log("QIA Output Parameter", "Output Parameter = " + key.Remove(0, 12) + " with output: " + output + " Lower Limit = " + modLLstr + " Upper Limit = " + modULstr ?? "", TraceEventType.Information);
                                // A failed TryParse leaves the value at 0; the five bookkeeping
                                // names skip the prompts and still reach EvalAndLogResults with
                                // limits and result of 0.
                                double LL;
                                if (!double.TryParse(modLLstr, out LL) && key.Remove(0, 12) != "logBaseFolderName_out" && key.Remove(0, 12) != "loadingLogFileName_out" && key.Remove(0, 12) != "sequenceRunError" && key.Remove(0, 12) != "sequenceTestFailed" && key.Remove(0, 12) != "xmlFilePath")
                                {
                                    MessageBox.Show("Non-numeric LL parameter encountered, need to update code to handle.  Value returned was:" + modLLstr);
                                }
                                double UL;
                                if (!double.TryParse(modULstr, out UL) && key.Remove(0, 12) != "logBaseFolderName_out" && key.Remove(0, 12) != "loadingLogFileName_out" && key.Remove(0, 12) != "sequenceRunError" && key.Remove(0, 12) != "sequenceTestFailed" && key.Remove(0, 12) != "xmlFilePath")
                                {
                                    MessageBox.Show("Non-numeric UL parameter encountered, need to update code to handle. Value returned was:" + modULstr);
                                }
                                double result;
                                if (!double.TryParse(output, out result) && key.Remove(0, 12) != "logBaseFolderName_out" && key.Remove(0, 12) != "loadingLogFileName_out" && key.Remove(0, 12) != "sequenceRunError" && key.Remove(0, 12) != "sequenceTestFailed" && key.Remove(0, 12) != "xmlFilePath")
                                {
                                    MessageBox.Show("Non-numeric result parameter encountered, need to update code to handle. Parameter Value = " + output);
                                }
                                if (EvalAndLogResults != null)
                                {
                                    int NexTestLimitsStatus = 0;
                                    BriveDor.TestSpec spec = new BriveDor.TestSpec();
                                    // "QIAP" plus four hex digits of the post-incremented counter,
                                    // so index 26 gives "QIAP001A". AddLimits takes the upper
                                    // limit first.
                                    spec.MeasCode = string.Format("QIAP{0:X4}", testParamIndex++);
                                    spec.MeasCodeDescription = key.Remove(0, 12);
                                    spec.AddLimits(UL, LL);
                                    EvalAndLogResults(TestName, spec, result, out NexTestLimitsStatus, null, null, null);
                                }
                            }
                        }
                        // Every finished test also gets one summary spec: result 0 for a pass and
                        // -1 when the result is "FAILED", checked against limits of 0 and 0.
                        if (EvalAndLogResults != null)
                        {
                            double result = 0;
                            if (testResult.Equals("FAILED", StringComparison.OrdinalIgnoreCase))
                            {
                                result = -1;
                            }

                            // The loop count is the text after "_Retry__"; "Tx_Retry__2" gives 2,
                            // and Convert.ToInt32 throws when that remainder is not a number.
                            if (retryCount != null && retryCount.Contains("_Retry__"))
                            {
                                loopCount = Convert.ToInt32(retryCount.Substring(retryCount.IndexOf("_Retry__") + "_Retry__".Length));
                            }

                            // A retry reuses the previous code. If the first attempt used index 4
                            // and left the counter at 5, a retry with count 2 steps back to 4,
                            // writes code 4 again and leaves the counter at 5.
                            if (loopCount > 1)
                            {
                                testTreeIndex--;
                            }

                            int NexTestLimitsStatus = 0;
                            BriveDor.TestSpec spec = new BriveDor.TestSpec();
                            // Two hex digits of xttIndex, then four of the counter; xttIndex 1 and
                            // counter 10 give "QIAR01000A".
                            spec.MeasCode = string.Format("QIAR{0:X2}{1:X4}", xttIndex, testTreeIndex++);
                            // Upper-cases the QIA test name and turns each run of whitespace into
                            // one underscore, so "Tx Power  Cal" becomes "TX_POWER_CAL".
                            spec.MeasCodeDescription = Regex.Replace(testName.ToUpper(), @"\s+", "_");
                            spec.AddLimits(0, 0);
                            // The test duration goes in as the test-time argument.
                            EvalAndLogResults(TestName, spec, result, out NexTestLimitsStatus, duration, null, null);
                        }
                        if (LogHandler != null && LoggingEnabled)
                        {
                            // Calls the handler directly rather than through Log, putting the
                            // END_OF_TEST marker in the equipment-name slot with an empty group
                            // and message.
                            LogHandler("END_OF_TEST", "", "", TraceEventType.Information);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Messages from this event are received and ignored.
        /// </summary>
        void _scheduler_OnTestMsg(int messageType, ITestMessage messageData)
        { }

        /// <summary>
        /// Global variable changes, the SN set by runTree among them, are logged at verbose level.
        /// </summary>
        void _scheduler_OnGlobalVariableChanged(string gvName, string gvValue)
        {
            Log("XTT-Variable_Change", string.Format("Global Variable '{0}' updated with value '{1}'", gvName, gvValue), TraceEventType.Verbose);
        }

        /// <summary>
        /// Logs one tab-separated line per TPL message: time, test name, filter value and message.
        /// </summary>
        void _scheduler_OnOnTplMessageEventHandler(string windowName, int command, ITPLInfo tplInfo)
        {
            Log("QIA TPL Message", string.Format("{0}\t{1}\t{2}\t{3}", tplInfo.SystemTime, tplInfo.TestName, tplInfo.FilterValue, tplInfo.Message), TraceEventType.Verbose);
        }

        //Do cleanup in here...stop the test tree and close the scheduler
        public void closeEquipment()
        {
            // A loaded tree is stopped first, then the scheduler is closed, exited and dropped;
            // the scheduler must still exist, so a second call fails on the null reference.
            if (_testTree != null)
                _testTree.StopTest();
            _scheduler.Close();
            _scheduler.Exit();
            _scheduler = null;
        }

        /// <summary>
        /// Supports only CAL_DB_BACKUP_FILE_DIRECTORY, compared case-sensitively; any other name
        /// throws NotSupportedException.
        /// </summary>
        public string GetEquipmentParameter(string parameterName)
        {
            if (parameterName.Equals("CAL_DB_BACKUP_FILE_DIRECTORY"))
            {
                return calDbBackupFilePath;
            }
            else
            {
                throw new NotSupportedException(string.Format("Equipment parameter '{0}' is not supported", parameterName));
            }
        }

        /// <summary>
        /// Splits the XML path at its last backslash and swaps ".xml" for a wildcard to find
        /// companion files in the same folder only. For "C:\Logs\Run1_P.xml" the txt pattern is
        /// "Run1_P*.txt", which matches "Run1_P.txt" and "Run1_P_extra.txt". A path with no
        /// backslash or a file that does not exist adds nothing, and paths already in the list are
        /// not added again.
        /// </summary>
        private void AddAdditionalLogFilesWithXml(string fetch)
        {
            if (!string.IsNullOrEmpty(fetch) && System.IO.File.Exists(fetch))
            {
                int indx = fetch.LastIndexOf('\\') + 1;
                string dir = null;
                string file = null;
                string wildCards = null;
                if (indx > 0)
                {
                    dir = fetch.Substring(0, indx);
                    file = fetch.Substring(indx);
                }

                if (!string.IsNullOrEmpty(fetch) && !string.IsNullOrEmpty(dir))
                {
                    DirectoryInfo info = new DirectoryInfo(dir);

                    #region log *.txt
                    // string.Replace swaps every ".xml" in the file name, not only the extension.
                    wildCards = file.Replace(".xml", "*.txt");
                    foreach (FileInfo fi in info.GetFiles(wildCards, SearchOption.TopDirectoryOnly))
                    {
                        if (!additionalLogFiles.Contains(dir + fi.Name))
                        {
                            additionalLogFiles.Add(dir + fi.Name);
                        }
                    }
                    #endregion

                    #region tpl3
                    wildCards = file.Replace(".xml", "*.tpl3");
                    foreach (FileInfo fi in info.GetFiles(wildCards, SearchOption.TopDirectoryOnly))
                    {
                        if (!additionalLogFiles.Contains(dir + fi.Name))
                        {
                            additionalLogFiles.Add(dir + fi.Name);
                        }
                    }
                    #endregion

                    #region html
                    wildCards = file.Replace(".xml", "*.html");
                    foreach (FileInfo fi in info.GetFiles(wildCards, SearchOption.TopDirectoryOnly))
                    {
                        if (!additionalLogFiles.Contains(dir + fi.Name))
                        {
                            additionalLogFiles.Add(dir + fi.Name);
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Builds the result file path from debug lines in the order they arrive. A BaseFolder line
        /// loses its first 11 characters, so "BaseFolder:C:\Logs\r" gives "C:\Logs\", where the
        /// carriage return becomes a backslash. A FolderNameTemplate line appends the text between
        /// its first and second colon in the same way, and a FileNameTemplate line appends the file
        /// stem with "%TECHNOLOGIES%" and carriage returns removed, giving a path with no
        /// extension.
        /// </summary>
        private void specificMessageHandler(string testName, string line)
        {
            if (line.Contains("BaseFolder"))
            {
                // Substring throws when a line containing "BaseFolder" is shorter than 11
                // characters.
                outputXmlFile = line.Substring(11, line.Length - 11).Replace('\r', '\\');
                if (testName == null)
                {
                    Log("DEBUG", "testName == null", TraceEventType.Information);
                }

            }
            if (line.Contains("FolderNameTemplate"))
            {
                string[] temp = line.Split(':');
                // Split(':') keeps only the piece between the first and second colon, so a value
                // holding a drive colon is cut there.
                outputXmlFile = outputXmlFile + temp[1].Replace('\r', '\\');
                if (testName == null)
                {
                    Log("DEBUG", "testName == null", TraceEventType.Information);
                }

            }

            if (line.Contains("FileNameTemplate"))
            {
                string[] temp = line.Split(':');
                temp[1] = temp[1].Replace("%TECHNOLOGIES%", "").Replace("\r", "");
                outputXmlFile = outputXmlFile + temp[1];
                if (testName == null)
                {
                    Log("DEBUG", "testName == null", TraceEventType.Information);
                }
            }

            // The rest runs only once a test name is known, which happens after the first
            // test-start message of a run.
            if (testName != null)// supress DEBUG exceptions when this variable has no value
            {
                // Only lines during finalize-logging or stop steps, lines reporting results
                // written under C:\Qualcomm\Log, and "Test finished:" lines are examined further.
                if ((testName.Contains("Finalize") && testName.Contains("Logging")) || testName.Contains("Stop") || line.Contains("result to C:\\Qualcomm\\Log") || line.Contains("Test finished:"))
                {
                    // This notice raises the flag that makes the next "Test finished:" line wait
                    // for the XML file.
                    if (line.Contains("Please enable XML if enabled HTML in Logging _configuration file"))
                    {
                        checkXmlExtension = true;
                    }

                    if (line.Contains("Test finished:"))
                    {
                        Log("QIA Test Result", string.Format("Received Test Finished message - checkXmlExtension={0}", checkXmlExtension.ToString()), TraceEventType.Information);
                        if (checkXmlExtension)
                        {
                            Log("QIA Test Result", "Checking XML file name...", TraceEventType.Information);
                            // A stem that already ends with "*.xml" is accepted without waiting.
                            if (outputXmlFile.EndsWith("*.xml"))
                            {
                                // we are fine, this is here just to not print the error after the else statement
                                Log("QIA Test Result", "...XML file name OK", TraceEventType.Information);
                            }
                            else
                            {
                                // the result files may not be finished yet, so we have to wait
                                int i = 0;
                                // Polls up to 20 times, one second apart, for the stem plus
                                // "_P.xml" and then plus "_F.xml", keeping the first one found;
                                // this can hold up the thread delivering debug messages for about
                                // 20 seconds.
                                do
                                {
                                    Log("FinalizeDataLogging", string.Format("{0}: Looking for xml result file \"{1}\"", i + 1, outputXmlFile), TraceEventType.Information);
                                    if (File.Exists(outputXmlFile + "_P.xml"))
                                    {
                                        outputXmlFile = outputXmlFile + "_P.xml";
                                        Log("FinalizeDataLogging", string.Format("{0}: Found xml result file \"{1}\"", i + 1, outputXmlFile), TraceEventType.Information);
                                        break;
                                    }
                                    else if (File.Exists(outputXmlFile + "_F.xml"))
                                    {
                                        outputXmlFile = outputXmlFile + "_F.xml";
                                        Log("FinalizeDataLogging", string.Format("{0}: Found xml result file \"{1}\"", i + 1, outputXmlFile), TraceEventType.Information);
                                        break;
                                    }

                                    Thread.Sleep(1000);
                                    i++;
                                } while (i < 20);

                                // Cleared whether or not a file was found, so later "Test
                                // finished:" lines do not wait again.
                                checkXmlExtension = false;

                                // report if the result file was not found
                                if (!outputXmlFile.EndsWith(".xml"))
                                {
                                    Log("FinalizeDataLogging", string.Format("Missing .xml extension on {0}", outputXmlFile), TraceEventType.Error);
                                }
                            }
                        }
                    }

                    Match m = Regex.Match(line, "\\s*Log file \"file://(.*\\.xml)\"|\\s*result to (.*\\.xml)", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        outputXmlFile = null;
                        if (m.Groups[1].Length > 0)
                        {
                            outputXmlFile = m.Groups[1].Value;
                        }
                        else
                        {
                            outputXmlFile = m.Groups[2].Value;
                        }

                        Log("FinalizeDataLogging", string.Format("Regex matched \"{0}\"", outputXmlFile), TraceEventType.Information);

                        // A direct match clears the flag, since the exact file name is already
                        // known.
                        checkXmlExtension = false;
                    }

                    m = Regex.Match(line, "\\s*Log file \"file://(.*)\\.html\"|file:///(.*)\\.html", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        // found html log file
                        if (m.Groups[1].Length > 0)
                        {
                            additionalLogFiles.Add(m.Groups[1].Value + ".html");
                        }
                        else
                        {
                            additionalLogFiles.Add(m.Groups[2].Value + ".html");
                        }
                    }
                }
            }

        }
    }
}
