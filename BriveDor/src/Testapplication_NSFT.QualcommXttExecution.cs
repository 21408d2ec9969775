/*
 * Runs Qualcomm XTT trees through QiaInterface for RF test and calibration steps, manages the
 * DUT's QPST connection over IP, and collects files for the zipped log package. The use-case
 * helpers read FinalUseCase from the cache, or the user-selected recipe type when it is XCALQPST,
 * to build model-file keys. QPST connect and disconnect share the static QPSTAutomation instance
 * and the QPST_DEVICE_DESCRIPTION entry in the global data bank, so connect must run before
 * disconnect. The execute steps run a tree, register its output XML and extra logs in
 * filesToAddToLog through AddToLogPackageFile, and score the results parsed from the XML. Each
 * step logs a header and footer, turns exceptions into a status via ExceptionHandler, and passes
 * that status through EvalAndLogResults against its StatusSpec.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.QualcommQIA;
using DalbeVan;
using LoggingLibrary;
using testapplication;
using testcommandsharp;
using System.Reflection;
using System.IO.Compression;
using Thread = System.Threading.Thread;
using Exception = System.Exception;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Maps the active use case to the prefix used in model-file keys. Paired variants share
        /// one prefix, so a PA1PLT station reads the same keys as its plain RFVFS sibling. Any
        /// other use case uses its own enum name. Throws when no use case can be resolved.
        /// </summary>
        public static string GetCfgNamePrefix(IDevice device, ICache cache)
        {
            string testName = string.Empty;
            // When FinalUseCase is XCALQPST, the recipe type the user picked stands in for it, and
            // an empty pick becomes "None". Otherwise FinalUseCase's own name is used. Cache
            // misses default to None.
            string theUseCase = cache.Read<UseCase>("FinalUseCase", UseCase.None) == UseCase.XCALQPST ? cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? UseCase.None.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty) : cache.Read<UseCase>("FinalUseCase", UseCase.None).ToString();
            // Enum.Parse is case-sensitive and throws ArgumentException when the recipe-type
            // string is not a UseCase name. That can only happen on the XCALQPST path, because the
            // other path always produces a valid name.
            UseCase finalUseCase = (UseCase)Enum.Parse(typeof(UseCase), theUseCase);

            if (finalUseCase == UseCase.None) { throw new Exception("No usecase is selected, can't deternime test parameter from model file."); }

            // Example: FinalUseCase N234GPA1PLTRFVFS yields "234GRFVFS", so GetAbsXttFilePath
            // reads the key "234GRFVFS_XttFile_Path_Under_QualcommQIA".
            if (finalUseCase == UseCase.N234GRFVFS || finalUseCase == UseCase.N234GPA1PLTRFVFS)
            {
                testName = "234GRFVFS";
            }
            else if (finalUseCase == UseCase.NR5GFR1RFVFS || finalUseCase == UseCase.NR5GFR1PA1PLTRFVFS)
            {
                testName = "NR5GFR1RFVFS";
            }
            else
            {

                // The enum name is returned unchanged, for example "XCALQPST" only when the user
                // picked that recipe type explicitly.
                testName = finalUseCase.ToString();

            }

            return testName;
        }
        /// <summary>
        /// Builds the XTT file path from the model-file key
        /// "&lt;prefix&gt;_XttFile_Path_Under_QualcommQIA", taken relative to the unzipped
        /// QualcommQIA folder. It throws through GetCfgNamePrefix when no use case is set.
        /// </summary>
        public static string GetAbsXttFilePath(IDevice device, ICache cache)
        {
            string cfgNamePrefix = GetCfgNamePrefix(device, cache);

            // A missing key yields an empty string. Path.Combine then returns the unzipped folder
            // itself, not a file.
            string xttFilePathUnderQc = rfTest.GetDefaultString(device, cfgNamePrefix + "_XttFile_Path_Under_QualcommQIA", "");

            // Path.Combine returns the second argument unchanged when it is rooted, so an absolute
            // path in the model file bypasses the unzipped folder.
            xttFilePathUnderQc = Path.Combine(GetUnzippedQcomQiaPath(), xttFilePathUnderQc);

            return xttFilePathUnderQc;
        }
        /// <summary>
        /// Reads the comma-separated technology list from the model file. It falls back to
        /// "Lte,Wcdma,Cdma" and uppercases the result, so callers can compare against uppercase
        /// names such as "NR5GFR1".
        /// </summary>
        public static string GetTechToBeTested(IDevice device, RfTest rfTest)
        {
            string tech = rfTest.GetDefaultString(device, "Technology_To_Be_Tested", "Lte,Wcdma,Cdma").ToUpper();
            Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, "Technology_To_Be_Tested:" + tech);

            return tech;
        }

        /// <summary>
        /// Narrows the technology list to the current station. The per-station key
        /// "TechToBeTested_For_&lt;UseCase&gt;" wins when it is set. Otherwise the RFVFS use cases
        /// derive a list from the general one. Any other use case without the key returns an empty
        /// string.
        /// </summary>
        public static string GeTechToBeTestedForSpecifiedStation(IDevice device, ICache cache, RfTest rfTest)
        {
            string tech = GetTechToBeTested(device, rfTest);

            Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, "Technology_To_Be_Tested:" + tech);

            // Resolves the use case the same way as GetCfgNamePrefix: the XCALQPST recipe override
            // applies, and an empty recipe becomes None.
            string theUseCase = cache.Read<UseCase>("FinalUseCase", UseCase.None) == UseCase.XCALQPST ? cache.Read<string>("UserSelectedRecipeType", string.Empty) == string.Empty ? UseCase.None.ToString() : cache.Read<string>("UserSelectedRecipeType", string.Empty) : cache.Read<UseCase>("FinalUseCase", UseCase.None).ToString();

            UseCase finalUseCase = (UseCase)Enum.Parse(typeof(UseCase), theUseCase);

            // Example: use case NR5GFR1RFVFS reads "TechToBeTested_For_NR5GFR1RFVFS". The lookup
            // runs even for None, before the None check below.
            string techForStation = rfTest.GetDefaultString(device, "TechToBeTested_For_" + finalUseCase, "");

            // The None check sits inside this branch. A model file that defines
            // "TechToBeTested_For_None" is therefore honoured instead of throwing.
            if (string.IsNullOrEmpty(techForStation))
            {
                Torlalio.Log.Warning(MethodBase.GetCurrentMethod().Name, "Model info not set what technology should be tested for station " + finalUseCase + ", will return default technology to be tested.");

                if (finalUseCase == UseCase.None) { throw new Exception("No use case is selected, can't determine what technology should be tested."); }

                if (finalUseCase == UseCase.N234GPA1PLTRFVFS || finalUseCase == UseCase.N234GRFVFS)
                {
                    // Drops NR5GFR1 from the general list and repairs the commas. Example:
                    // "LTE,NR5GFR1,WCDMA" becomes "LTE,,WCDMA" and then "LTE,WCDMA". "NR5GFR1,LTE"
                    // becomes ",LTE" and is trimmed to "LTE". The match is case-sensitive, which
                    // works because tech is already uppercase.
                    techForStation = tech.Replace("NR5GFR1", "").Trim(new char[] { ',' }).Replace(",,", ",");
                }
                else if (finalUseCase == UseCase.NR5GFR1RFVFS || finalUseCase == UseCase.NR5GFR1PA1PLTRFVFS)
                {
                    // NR5G FR1 stations test only that technology, whatever the general list
                    // holds.
                    techForStation = "NR5GFR1";
                }
            }
            Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, "Tech to be tested for " + finalUseCase.ToString() + " is " + techForStation);
            // Uppercased because the per-station model value is not normalised when read.
            return techForStation.ToUpper();
        }

        /// <summary>
        /// Stays null until the setter runs. Assigning null later restores the default Databases
        /// folder on the next read.
        /// </summary>
        private static string defaultDatabaseLocationInFactoryTestPlan;
        public static string DefaultDatabaseLocationInFactoryTestPlan
        {
            get
            {
                // Resolves to the folder set last, else a Databases folder next to the application's
                // startup folder. The folder is created on every read, so callers can write to it straight away.
                string value = defaultDatabaseLocationInFactoryTestPlan ?? Path.Combine(System.Windows.Forms.Application.StartupPath, @"..\Databases");
                Directory.CreateDirectory(value);
                return value;
            }
            set
            {
                defaultDatabaseLocationInFactoryTestPlan = value;
            }
        }


        /// <summary>
        /// Logs by passing events to testapplication.Logger
        /// </summary>
        /// <param name="equipmentName">the name of the equipment reporting the event</param>
        /// <param name="logGroup">The name of the group that this log entry belongs to</param>
        /// <param name="message">Text of the message to be included in the log</param>
        /// <param name="eventType">identifies the type of event being logged</param>
        public static void LoggingHandler(string equipmentName, string logGroup, string message, TraceEventType eventType)
        {
            // Forwards all four arguments unchanged to the application logger, so equipment
            // drivers can use this method as their log callback.
            testapplication.Testapplication.Logger.LogMessage(equipmentName, logGroup, message, eventType);
        }

        /// <summary>
        /// This methods allows you to copy a file from a known location to any other known location
        /// </summary>
        /// <param name="sourceDir">full path name to the location of the file to be copied here</param>
        /// <param name="targetDir">full path name to the location of where the file is to be located after the copy</param>
        /// <returns>No Return type</returns>
        public static void CopyFiles(string sourceDir, string targetDir)
        {
            // this methods allows you to copy a file from a known location to any other known location

            try //try to copy from a source on the local system to a source on an remote system
            {
                DirectoryInfo directorInfo = new DirectoryInfo(sourceDir);

                //makes sure that all of the files that are going to be copied over are not read only
                directorInfo.Attributes = FileAttributes.Normal & FileAttributes.Directory;
                File.SetAttributes(sourceDir, FileAttributes.Normal);

                // When either directory is missing, nothing is copied and nothing is logged.
                if (Directory.Exists(sourceDir) && Directory.Exists(targetDir)) // make sure both the source and the target directories exist (belts and suspenders way of doing things)
                {
                    // GetFileSystemEntries lists subdirectories as well as files, and only the top
                    // level is walked, so nested content is not copied.
                    string[] allFiles = Directory.GetFileSystemEntries(sourceDir);
                    foreach (string aFile in allFiles) //do a file by file copy instead of a directory copy
                    {
                        // File.Exists is false for a directory, which sends subfolders to the skip
                        // branch below.
                        if (File.Exists(aFile))
                        {
                            try
                            {
                                Torlalio.Log.Debug("Copy", string.Format("Try to copy file {0} from {1} to {2}", aFile, sourceDir, targetDir));
                                string targetFile = Path.Combine(targetDir, Path.GetFileName(aFile));
                                // Overwrite is enabled, so an existing target file is replaced. A
                                // failure on one file is logged and the loop moves on to the next.
                                File.Copy(aFile, targetFile, true);
                            }
                            catch (Exception e)
                            {
                                Torlalio.Log.Error("Copy", "Copy file error:" + e.Message + Environment.NewLine + e.StackTrace + ", just skip...");
                            }
                        }
                        else
                        {
                            // Subdirectories are logged at Error level but do not stop the copy.
                            Torlalio.Log.Error("Copy", string.Format("{0} might be a dir, skip, should be no folder but all dll. ", aFile));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure outside the per-file copy, including on the source directory itself,
                // is only logged at Debug level. Callers get no signal that the copy did not
                // happen.
                Torlalio.Log.Debug("Copy", e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// This method allows you to copy one file to another file (TorlalioCal Mode1 Only)
        /// </summary>
        /// <param name="source">full path name of the source file</param>
        /// <param name="dest">full path name of the destination of the copy</param>
        /// <param name="errorMessage">a full description of any error that occurred while copying the file</param>
        /// <remarks>errorMessage should be null if the return value is true.</remarks>
        /// <returns>true if the source file was copied to the destination</returns>
        /// <returns>false if the source file could NOT be copied to the destination.  An error message describing the problem is contained in the errorMessage variable</returns>
        public static bool FileCopy(string source, string dest, out string errorMessage)
        {
            // Logged before any check, so a failed copy still leaves this line in the log.
            testapplication.Testapplication.Logger.LogMessage("", "", string.Format("Trying to copy {0} to {1}.", source, dest), TraceEventType.Information);

            //This methods allows you to copy a file from a known location to any other known location

            try	//try to copy from a source on the local system to a source on an remote system
            {

                // A missing source returns early with a message, and the destination is left
                // untouched.
                if (!File.Exists(source))
                {
                    errorMessage = string.Format("Source File {0} does not exist", source);
                    return false;
                }

                //if the file that we are trying to copy to a location already exists
                //then delete the locate file and know that the remote is very recent
                if (File.Exists(dest))
                {
                    // Delete it if it exists.
                    File.Delete(dest);
                }

                // Copy the file.
                File.Copy(source, dest);

            }
            catch (Exception e)
            {
                // Any I/O failure, including one during the delete of an existing destination, is
                // reported through errorMessage instead of being thrown.
                errorMessage = string.Format("Exception while copying files {0}{1}", Environment.NewLine, e.Message);
                return false;
            }

            // On success errorMessage is the empty string, so callers should test the return value
            // rather than compare the message to null.
            errorMessage = "";
            return true;
        }
        /// <summary>
        /// Registers the top-level files of a directory whose extension matches a "*.ext" filter.
        /// The leading '*' is removed and the rest is compared to FileInfo.Extension
        /// case-insensitively. Subdirectories are not searched.
        /// </summary>
        public static void AddToLogPackageFile(DirectoryInfo dirinfo, string savepath, string expression)
        {
            FileInfo[] fileinfo = dirinfo.GetFiles();
            foreach (FileInfo fInfo in fileinfo)
            {
                // Example: expression "*.XML" becomes ".XML" and matches "log.xml", whose
                // Extension is ".xml". The filter must start with one character before the dot,
                // which the string overload ensures by checking for "*.".
                if (fInfo.Extension.ToLower().Equals(expression.Remove(0, 1).ToLower()))
                {
                    AddToLogPackageFile(fInfo, savepath);
                }
            }
        }
        /// <summary>
        /// Registers every top-level file of the directory with no filtering. Subdirectories are
        /// not searched.
        /// </summary>
        public static void AddToLogPackageFile(DirectoryInfo dirinfo, string savepath)
        {
            FileInfo[] fileinfo = dirinfo.GetFiles();
            foreach (FileInfo fInfo in fileinfo)
            {
                AddToLogPackageFile(fInfo, savepath);
            }
        }
        /// <summary>
        /// Records a single file for the log package in the shared filesToAddToLog map. Every other
        /// overload ends up here.
        /// </summary>
        public static void AddToLogPackageFile(FileInfo fileinfo, string savepath)
        {
            // A non-empty save path gets a trailing backslash, so "Logs" and "Logs\" name the same
            // package folder. An empty path stays empty.
            if (!savepath.Equals(string.Empty) && !savepath.EndsWith("\\"))
            {
                savepath += "\\";
            }

            LogZipPackageFileInfo info = new LogZipPackageFileInfo(fileinfo, savepath);

            // Entries are keyed by info.Key, and a repeated key replaces the earlier entry, so the
            // last registration of that key wins.
            if (filesToAddToLog.ContainsKey(info.Key))
                filesToAddToLog.Remove(info.Key);

            filesToAddToLog.Add(info.Key, info);
        }
        /// <summary>
        /// Accepts a file path, a directory path, or "folder\*.ext" and registers the matching
        /// files. errorMessage stays null on success and carries a description when the expression
        /// cannot be fully resolved. A null or empty fetch adds nothing and reports no error.
        /// </summary>
        public static void AddToLogPackageFile(string fetch, string savepath, out string errorMessage)
        {
            // An existing file has its whole text written to the Info log before it is packaged,
            // so large files make the log large.
            if (File.Exists(fetch))
            {
                using (StreamReader sr = new StreamReader(fetch))
                {
                    string fileContent = sr.ReadToEnd();
                    Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, "Content for file:" + fetch);
                    Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, fileContent);
                    Torlalio.Log.Info(MethodBase.GetCurrentMethod().Name, "End Content for file:" + fetch);
                }
            }


            // errorMessage is only assigned after the content dump, so a failure while reading the
            // file throws to the caller instead of being reported here.
            errorMessage = null;

            if (!string.IsNullOrEmpty(fetch))
            {
                // A directory is checked first and contributes all of its top-level files.
                if (Directory.Exists(fetch))
                {
                    AddToLogPackageFile(new DirectoryInfo(fetch), savepath);
                }
                else if (File.Exists(fetch))
                {
                    AddToLogPackageFile(new FileInfo(fetch), savepath);
                }
                else
                {
                    // The expression is split after its last backslash. Example: "C:\Logs\*.txt"
                    // gives the path "C:\Logs\" and the filter "*.txt". With no backslash,
                    // lastSlash is 0, path stays null, and the code falls through to the
                    // cannot-resolve message.
                    int lastSlash = fetch.LastIndexOf('\\') + 1;
                    string path = null;
                    string filter = null; //empty filter means to include all files

                    //split the user path and filter if it exists.  Defaults to no filter (ie include ALL files)
                    if (lastSlash > 0)
                    {
                        path = fetch.Substring(0, lastSlash);
                        filter = fetch.Substring(lastSlash);
                    }

                    // A path ending in a backslash leaves the filter empty, so it also reaches the
                    // cannot-resolve message.
                    if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(filter))
                    {
                        if (!Directory.Exists(path))
                        {
                            errorMessage = string.Format("Build Log Archive Error: Path does not exist '{0}'. (No files added for this instruction)", path);
                            return;
                        }

                        // A filter such as "trace*.log" is not supported. The whole folder is
                        // added, and the message reports that.
                        if (!filter.StartsWith("*."))
                        {
                            AddToLogPackageFile(new DirectoryInfo(path), savepath);
                            errorMessage = string.Format("Build Log Archive Error: Invalid file filter '{0}' specified. (The entire list of file from directory {1} added)", filter, path);
                            return;
                        }
                        else
                        {
                            AddToLogPackageFile(new DirectoryInfo(path), savepath, filter);
                            return;
                        }
                    }

                    // Reached when there is no folder part, no filter part, or an expression like
                    // "C:\missing\" that is neither a file nor a directory. Nothing is added.
                    errorMessage = string.Format("Build Log Archive Error: The target expression '{0}' could not be resolved as a set of files.", fetch);
                }
            }
        }


        /// <summary>
        /// This function will Connect to an already connected phone to QPST if this phone was connected to QPST when the CDMT
        /// test plan was originally started.
        /// </summary>
        /// <returns>Will return 0 if the device sucessfully connected to QPST, a non Zero value for an error</returns>
        public static int QualcommQpstConnectBlan_TEST(QualcommQpstConnectBlanParameters parameters)
        {
            int status = 0;
            string errorMessage = string.Empty;
            bool deviceIsPreviouslyConnectedToQpst = false;
            // Bounds the check-then-connect loop below to two passes.
            int notReadycountDown = 2;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // The DUT's IP address must be present and parseable before QPST is touched.
                // Either failure becomes a TestApplicationException that ExceptionHandler turns
                // into a status.
                string ipaddress = testcommandclass.GetIPAddress();
                if (String.IsNullOrEmpty(ipaddress))
                {
                    throw new TestApplicationException(TestAppErrorCode.CannotRetrieveIPAddressForDut, "call to 'testcommandclass.GetIPAddress()' returned either null or empty", TraceEventType.Error);
                }
                IPAddress theResult;
                // theResult itself is not needed; TryParse serves only as a format check.
                if (!IPAddress.TryParse(ipaddress, out theResult))
                {
                    throw new TestApplicationException(TestAppErrorCode.InvalidIpAddressFormat, "call to 'testcommandclass.GetIPAddress()' returned an invalid format for IP address", TraceEventType.Error);
                }

                //restart qpst if requested
                if (QPSTAutomation != null && parameters.RestartQPST)
                {

                    // Quitting and nulling the static instance makes the next block create a fresh
                    // automation object after the configured delay.
                    QPSTAutomation.quit(out errorMessage);
                    QPSTAutomation = null;

                    testapplication.WaitMonitor.Wait(parameters.DelayAfterStoppingQPST, string.Format("Waiting in {0} for QPST to stop", parameters.TestName));

                }

                //start qpst
                if (QPSTAutomation == null)
                {
                    // An existing QPSTServer process means QPST is already up, so the start-up
                    // delay can be skipped.
                    bool qpstWasAlreadyRunning = false;
                    
                    if (Process.GetProcessesByName("QPSTServer").Length != 0)
                    {
                        qpstWasAlreadyRunning = true;
                    }
                    
                    QPSTAutomation = new QPSTAutomation();
                    
                    // The start-up wait applies only when this call is the one that starts the
                    // server.
                    if (!qpstWasAlreadyRunning)
                    {
                        testapplication.WaitMonitor.Wait(parameters.DelayAfterStartingQPST, string.Format("Waiting in {0} for QPST to start.", parameters.TestName));
                    }

                }

                string PortDescriptionToConnect = string.Format("{0}/{1}", ipaddress, parameters.Port);
                // The post-decrement allows two passes: 2>0 and then 1>0 are true, and 0>0 ends
                // the loop. Without DisconnectIfConnected, pass one connects when no match is
                // found, and pass two sees the match, sets the flag and stops. A match already
                // found on pass one ends the loop after that pass.
                while (!deviceIsPreviouslyConnectedToQpst && notReadycountDown-- >0 )
                {
                    //now determine if already connected...
                    //iterate through the list of ports looking for the current IP address
                    if (QPSTAutomation.getComPortList(out errorMessage) != 0)
                    {
                        throw new TestApplicationException(TestAppErrorCode.QMSL_FailedIsPhoneConnected,
                        String.Format("QPSTAutomation.getComPortList returned a failure.  Message: {0}", errorMessage),
                        TraceEventType.Error);
                    }

                    if (QPSTAutomation.ComPortList != null && QPSTAutomation.ComPortList.Count > 0)
                    {
                        List<string> portsToDisconnect = new List<string>();
                        foreach (ComPortData comData in QPSTAutomation.ComPortList)
                        {
                            // Only ports QPST reports as assigned are considered. The first
                            // matching port ends the scan.
                            if (comData.AssignedToQpst != 0)
                            {
                                // With DisconnectIfConnected set, a match is queued for removal
                                // and is never counted as connected. Each of the two passes
                                // therefore removes the port and reconnects.
                                if (comData.DeviceDescription.StartsWith(PortDescriptionToConnect) && parameters.DisconnectIfConnected)
                                {
                                    portsToDisconnect.Add(comData.PortName);
                                    break;
                                }

                                // The port number parsed from the name (text after the first three
                                // characters, for example "COM12" gives 12) must be numeric, or
                                // Convert.ToInt32 throws into the catch below.
                                if (comData.DeviceDescription.StartsWith(PortDescriptionToConnect))
                                {
                                    int portNumber = Convert.ToInt32(comData.PortName.Substring(3));
                                    deviceIsPreviouslyConnectedToQpst = true;
                                    break;
                                }
                            }
                        }


                        //usually we do not want to remove the port , but for some failure, for instance, the phone connect to com port sucessfully, the second connect will add the ports twice cause script data can dump to the log twice....
                        foreach (string port in portsToDisconnect)
                        {
                            // Each removal is followed by the configured wait before the reconnect
                            // attempt in this same pass.
                            QPSTAutomation.removePort(port, out errorMessage);
                            testapplication.WaitMonitor.Wait(parameters.DelayAfterDisconnect, string.Format("Waiting in {0} after disconnecting DUT.", parameters.TestName));
                        }


                    }


                    //connect if the device is not already connected
                    if (!deviceIsPreviouslyConnectedToQpst)
                    {
                        // A non-zero return from connectOutgoingIp aborts the step with its error
                        // text.
                        if (QPSTAutomation.connectOutgoingIp(ipaddress, parameters.Port, out errorMessage) != 0)
                        {
                            throw new TestApplicationException(TestAppErrorCode.FailedToConnectToOutgoingIP,
                                String.Format("Failed to connect to outgoing IP, error message follows: {0}", errorMessage),
                                TraceEventType.Error);
                        }
                    }
                }
                

                //store description in global data bank for later use
                if (testapplication.Testapplication.GlobalDataBank.ContainsKey("QPST_DEVICE_DESCRIPTION"))
                {
                    // The old value is removed first so Deposit always stores this run's
                    // description.
                    testapplication.Testapplication.GlobalDataBank.Remove("QPST_DEVICE_DESCRIPTION");
                }

                testapplication.Testapplication.GlobalDataBank.Deposit("QPST_DEVICE_DESCRIPTION", PortDescriptionToConnect);

            }
            catch (Exception ex)
            {
                // ExceptionHandler maps the exception to a status code and message. Those then
                // feed the StatusSpec evaluation below.
                status = ExceptionHandler(ex, out errorMessage);

            }

            if (parameters != null)
            {
                // EvalAndLogResults rewrites status from the StatusSpec check, so the returned
                // value is the evaluated result, not only the raw code.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errorMessage, null);
            }

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());

            return status;
        }


        /// <summary>
        /// This function DISCONNECTS the UE from QPST Testing.
        /// </summary>
        /// <returns>Will return 0 if the device sucessfully DISCONNECTED from QPST, however a non Zero value for an error</returns>
        public static int QualcommQpstDisconnectBlan_TEST(QualcommQpstDisconnectBlanParameters parameters)
        {
            int status = 0;
            string errorMessage = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);


            try
            {
                // Depends on the static automation instance left by the connect step in the same
                // process.
                if (QPSTAutomation == null)
                {
                    throw new TestApplicationException(TestAppErrorCode.QPSTAutomationError,
                        "QPST Automation is not available, cannot disconnect",
                        TraceEventType.Error);
                }

                //get the description information from the global data bank to avoid trying to disconnect a port that is not ours
                string PortDescriptionToDisconnect;
                // The stored description limits removal to the port this application connected. A
                // missing entry means connect did not run or did not succeed.
                if (!testapplication.Testapplication.GlobalDataBank.Withdrawl<string>("QPST_DEVICE_DESCRIPTION", out PortDescriptionToDisconnect))
                {
                    throw new TestApplicationException(TestAppErrorCode.GlobalDataBankLocationEmpty,
                        "QPST_DEVICE_DESCRIPTION not in global data bank.  Please ensure connection test is run before disconnect test",
                        TraceEventType.Error);
                }

                //iterate through the list of ports looking for the current IP address
                if (QPSTAutomation.getComPortList(out errorMessage) != 0)
                {
                    throw new TestApplicationException(TestAppErrorCode.QMSL_FailedIsPhoneConnected,
                        String.Format("QPSTAutomation.getComPortList returned a failure.  Message: {0}", errorMessage),
                        TraceEventType.Error);
                }

                // A null or empty port list removes nothing and raises no error. The not-found
                // error below applies only when ports exist.
                if (QPSTAutomation.ComPortList != null && QPSTAutomation.ComPortList.Count > 0)
                {
                    List<string> portsToDisconnect = new List<string>();
                    foreach (ComPortData comData in QPSTAutomation.ComPortList)
                    {
                        // Only the first assigned port whose description starts with the stored
                        // "ip/port" text is removed.
                        if (comData.AssignedToQpst != 0 && comData.DeviceDescription.StartsWith(PortDescriptionToDisconnect))
                        {
                            portsToDisconnect.Add(comData.PortName);
                            
                            testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("{0} will be removed from QPST.", comData.DeviceDescription), TraceEventType.Verbose);

                            break;
                        }
                    }

                    // Ports exist, but none belongs to this DUT, so the step fails instead of
                    // passing silently.
                    if (portsToDisconnect.Count == 0)
                    {
                        throw new TestApplicationException(TestAppErrorCode.CannotFindtheSpecifiedPort,
                                "QPSTAutomation.removePort can't find port described as:" + PortDescriptionToDisconnect,
                                TraceEventType.Error);

                    }

                    foreach (string port in portsToDisconnect)
                    {
                        QPSTAutomation.removePort(port, out errorMessage);
                    }
                }

                // Quitting and nulling the instance forces the next connect step to create a new
                // QPST automation object.
                if (parameters.CloseQpstClientOnExit)
                {
                    QPSTAutomation.quit(out errorMessage);
                    QPSTAutomation = null;
                }

           }
            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out errorMessage);

            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errorMessage, null);
            }

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());

            return status;
        }

        /// <summary>
        /// Runs the QIA tree named after the test and requires an output XML. When XML logging is
        /// on, it scores each parsed result: any failed item check sets status to -1, and 5G_MMW
        /// tests also fail on a failed tree. Otherwise the tree's pass flag alone decides. Extra
        /// log files are then added to the package.
        /// </summary>
        public int QualcommExecuteXtt_TEST(QualcommExecuteXttParameters parameters)
        {
            int status = 0;
            string errorMessage = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    string.Format("Start runTree..."),
                    TraceEventType.Information);

                // The unit track id is passed with the test name. The tree writes its output file
                // name and extra log paths onto QiaInterface, which the code below reads.
                bool pass = QiaInterface.runTree(parameters.TestName, testapplication.Testapplication.UnitTrackId);

                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    string.Format("RunTree done with Pass result? " + pass.ToString()),
                    TraceEventType.Information);


                // An empty output file name is thrown as an error, even when the tree reported a
                // pass.
                if (!string.IsNullOrEmpty(QiaInterface.outputXmlFile))
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        string.Format("QiaInterface.outputXmlFile:{0}", QiaInterface.outputXmlFile),
                        TraceEventType.Information);

                    // The XML is packaged under "C:\Qualcomm\Logs\<TestName>\". A trailing
                    // backslash is already present, so AddToLogPackageFile does not add one.
                    AddToLogPackageFile(QiaInterface.outputXmlFile, string.Format("C:\\Qualcomm\\Logs\\{0}\\", parameters.TestName), out errorMessage);

                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        string.Format("Added file {0} to LogZip Package in directory {1}", QiaInterface.outputXmlFile, "C:\\\\Qualcomm\\Logs\\"),
                        TraceEventType.Information);

                    //extract results from xml if requested
                    if (parameters.LogXmlResults == YesNoParameter.Yes)
                    {
                        // Overrides from XmlParameterDictionary are applied to the schema before
                        // getResults runs.
                        SUITE_XML_Schema schema = SUITE_XML_Schema.LoadDataFromXML(QiaInterface.outputXmlFile);

                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "parameters.XmlParameterDictionary.Count:" + (parameters.XmlParameterDictionary == null ? 0 : parameters.XmlParameterDictionary.Count),
                            TraceEventType.Information);

                        //add any needed parameters
                        if (parameters.XmlParameterDictionary != null && parameters.XmlParameterDictionary.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> p in parameters.XmlParameterDictionary)
                            {
                                schema.SetParameter(p.Key, p.Value);
                            }
                        }

                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "To get results from output xml file...",
                            TraceEventType.Information);

                        // getResults reports parse problems through errorMessage instead of
                        // throwing. Any non-empty message is converted to a
                        // QualcommXmlFileParserError.
                        List<ResultItem> results = schema.getResults(out errorMessage);

                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            throw new TestApplicationException(TestAppErrorCode.QualcommXmlFileParserError, errorMessage, TraceEventType.Error);
                        }

                        // TotalTestItem is rebuilt for every run, so it only ever holds this
                        // tree's items.
                        TotalTestItem = new Dictionary<string, string>();
                        foreach (ResultItem item in results)
                        {

                            // Items handled by the default handler are neither logged nor scored
                            // here.
                            if (!item.defaultHandlerUsed)
                            {
                                int status1 = 0;

                                TestSpec theSpec = new TestSpec();
                                theSpec.MeasCode = "NOT__SET";
                                theSpec.MeasCodeDescription = item.ParameterName;
                                theSpec.AddLimits(item.UL, item.LL);
                                EvalAndLogResults(parameters.TestName, theSpec, item.Result, out status1, null, item.Message, null);


                                string key = theSpec.MeasCodeDescription;
                                // Stored as "result,low,high". Example: result -20.5 with limits
                                // -30 and -10 becomes "-20.5,-30,-10", which is split on ','
                                // below. A repeated parameter name keeps only its last value.
                                string value = item.Result + "," + theSpec.LowLimit + "," + theSpec.HighLimit;
                                if (TotalTestItem.ContainsKey(key))
                                { TotalTestItem[key] = value; }
                                else { TotalTestItem.Add(key, value); }
                            }
                        }

                        // An XML that yields no scorable items fails the step.
                        if (TotalTestItem.Count <= 0) { throw new Exception("No test item returned!"); }

                        foreach (KeyValuePair<string, string> pair in TotalTestItem)
                        {
                            string testItem = pair.Key;
                            string[] detail = pair.Value.Split(',');

                            bool needSkip = false;

                            // x-cal item RxError and X items
                            // also need skip 
                            // for NR5G SUB6, ignor all Rx related measurement, or else, if fail limit, will ignor sub item test.
                            string modelItemsToSkip = rfTest.GetDefaultString(device, "Default_Items_To_Skip_CheckLimit", "NR5GSUB6,RX_ERROR_1;NR5GSUB6,RX1;LTE,RxAGC1;LTE,RX_ERROR1;LTE,Rx1;WCDMA,Rx1;CDMA,Rx1");
                            // Extra skip entries from common settings are appended to the model's
                            // list. Both lists are read again for every item.
                            string extraItemsFromCommon = rfTest.GetDefaultString(device, "Extra_Items_To_Skip_CheckLimit", "");
                            string allItemsToSkip = modelItemsToSkip + ";" +extraItemsFromCommon;
                            // Trimming ';' removes the empty trailing entry that appears when the
                            // extra list is blank.
                            allItemsToSkip = allItemsToSkip.Trim().Trim(';');

                            testapplication.Testapplication.Logger.LogMessage(MethodBase.GetCurrentMethod().Name, parameters.TestName,
                                "Items to skip check limit:" + allItemsToSkip,
                                TraceEventType.Information);

                            // Entries are "tech,item" pairs separated by ';', and each entry needs
                            // a comma because index 1 is read.
                            foreach (string skipItem in allItemsToSkip.Split(';'))
                            {
                                string[] skipItemDetail = skipItem.Split(',');
                                // Both parts are case-sensitive substring tests. Example: the
                                // entry "LTE,Rx1" skips "LTE_B3_Rx1_RFVFS" but not
                                // "lte_B3_Rx1_RFVFS".
                                if (testItem.Contains(skipItemDetail[0]) && testItem.Contains(skipItemDetail[1]))
                                {
                                    needSkip = true;
                                    break;
                                }
                            }
                            // Skipped items are not checked at all. Others are checked under their
                            // name with "_RFVFS" removed. A failure sets status to -1, but the
                            // loop keeps going so every item is still logged.
                            if (!needSkip && rfTest.LogAndCheckSubTestItems(device, testItem.Replace("_RFVFS", ""), Convert.ToDouble(detail[0]), Convert.ToDouble(detail[1]), Convert.ToDouble(detail[2])) != StepResult.Passed)
                            {
                                status = -1;
                            }
                        }

                        // The tree's own pass flag counts only for names containing "5G_MMW" (any
                        // case). Other tests on this path pass or fail on their items alone.
                        if (parameters.TestName.ToLower().Contains("5G_MMW".ToLower()) && !pass)
                        {
                            status = -1;
                        }
                    }
                    else
                    {
                        // Without XML logging, the tree's pass flag alone sets status to 0 or -1.
                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            string.Format("Test set to Not use outputXmlFile to determine Pass/Fail, then use tree returned result to deterine Pass/Fail result:{0}.", pass.ToString()),
                            TraceEventType.Information);

                        //use tree pass/fail result
                        if (pass)
                        {
                            status = 0;
                        }
                        else
                        {
                            status = -1;
                        }
                    }
                }
                else
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        string.Format("No QiaInterface.outputXmlFile returned"),
                        TraceEventType.Error);
                    // Thrown after the log line so the step still reports a message through
                    // ExceptionHandler.
                    throw new Exception("No QiaInterface.outputXmlFile returned.");
                }

                //now put any additional files that have been created from the test to the log zip
                if (QiaInterface.additionalLogFiles != null && QiaInterface.additionalLogFiles.Count > 0)
                {
                    // Each existing extra log file is packaged under the relative folder
                    // "Qualcomm\Logs\<TestName>\". Missing files are only noted in the log.
                    foreach (string path in QiaInterface.additionalLogFiles)
                    {
                        if (File.Exists(path))
                        {
                            // This call reassigns errorMessage, so the message that reaches the
                            // final evaluation is whatever the last call left.
                            AddToLogPackageFile(path, string.Format("Qualcomm\\Logs\\{0}\\", parameters.TestName), out errorMessage);

                            testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                string.Format("Added file {0} to LogZip Package in directory {1}", path, "Qualcomm\\Logs\\"),
                                TraceEventType.Information);
                        }
                        else
                        {
                            testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                string.Format("Could not add file {0} to LogZip package because it does not exist on PC", path),
                                TraceEventType.Information);
                                
                        }
                    }
                }
                
            }

            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out errorMessage);

            }
            // When no exception occurred, status is 0 or -1 from the scoring above, and it is then
            // evaluated against StatusSpec.
            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errorMessage, null);
            }

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());

            return status;
        }

        /// <summary>
        /// Calibration counterpart of the execute step. It also requires the output XML and parses
        /// results when asked. Status changes only on an exception, because the tree's pass flag is
        /// only logged and no item is limit-checked. A failed step may trigger an overdriven-signal
        /// check that adjusts cal loss.
        /// </summary>
        public int QualcommExecuteXtt_CAL(QualcommExecuteXttParameters parameters)
        {
            int status = 0;
            string errorMessage = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            // calInfoCache starts empty for every run, so it only ever reflects the current
            // calibration.
            calInfoCache = new List<string>();

            try
            {
                testapplication.Testapplication.Logger.LogMessage(
                    testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    string.Format("Start runTree..."),
                    TraceEventType.Information);

                // The same tree call as the test step. Here the returned flag is only logged and
                // never changes status.
                bool pass = QiaInterface.runTree(parameters.TestName, testapplication.Testapplication.UnitTrackId);

                testapplication.Testapplication.Logger.LogMessage(
                    testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                    string.Format("RunTree done with Pass result? " + pass.ToString()),
                    TraceEventType.Information);

                if (!string.IsNullOrEmpty(QiaInterface.outputXmlFile))
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        string.Format("QiaInterface.outputXmlFile:{0}", QiaInterface.outputXmlFile),
                        TraceEventType.Information);

                    AddToLogPackageFile(QiaInterface.outputXmlFile, string.Format("C:\\Qualcomm\\Logs\\{0}\\", parameters.TestName), out errorMessage);

                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        string.Format("Added file {0} to LogZip Package in directory {1}", QiaInterface.outputXmlFile, "C:\\\\Qualcomm\\Logs\\"),
                        TraceEventType.Information);


                    //extract results from xml if requested
                    if (parameters.LogXmlResults == YesNoParameter.Yes)
                    {
                        // Parameter overrides are applied before results are read, the same as in
                        // the test step.
                        SUITE_XML_Schema schema = SUITE_XML_Schema.LoadDataFromXML(QiaInterface.outputXmlFile);
                        //add any needed parameters
                        if (parameters.XmlParameterDictionary != null && parameters.XmlParameterDictionary.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> p in parameters.XmlParameterDictionary)
                            {
                                schema.SetParameter(p.Key, p.Value);
                            }
                        }

                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                            "To get results from output xml file...",
                            TraceEventType.Information);

                        List<ResultItem> results = schema.getResults(out errorMessage);

                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            throw new TestApplicationException(TestAppErrorCode.QualcommXmlFileParserError, errorMessage, TraceEventType.Error);
                        }

                        // The first pass logs every scorable item with the standard
                        // EvalAndLogResults, and the status it reports is not kept.
                        foreach (ResultItem item in results)
                        {
                            if (!item.defaultHandlerUsed)
                            {
                                int status1 = 0;

                                TestSpec theSpec = new TestSpec();
                                theSpec.MeasCode = "NOT__SET";
                                theSpec.MeasCodeDescription = item.ParameterName;
                                theSpec.AddLimits(item.UL, item.LL);
                                EvalAndLogResults(parameters.TestName, theSpec, item.Result, out status1, null, item.Message, null);
                            }
                        }


                        // itemCount counts scorable results, including repeated names, while
                        // TotalTestItem holds one entry per name.
                        int itemCount = 0;
                        TotalTestItem = new Dictionary<string, string>();
                        foreach (ResultItem item in results)
                        {

                            if (!item.defaultHandlerUsed)
                            {
                                itemCount++;
                                int status1 = 0;

                                TestSpec theSpec = new TestSpec();
                                theSpec.MeasCode = "NOT__SET";
                                theSpec.MeasCodeDescription = item.ParameterName;
                                theSpec.AddLimits(item.UL, item.LL);
                                // The second pass logs the same items through
                                // EvalAndLogResults_Cal and fills TotalTestItem as
                                // "result,low,high" for later use.
                                EvalAndLogResults_Cal(parameters.TestName, theSpec, item.Result, out status1, null, item.Message, null);


                                string key = theSpec.MeasCodeDescription;
                                string value = item.Result + "," + theSpec.LowLimit + "," + theSpec.HighLimit;
                                if (TotalTestItem.ContainsKey(key))
                                { TotalTestItem[key] = value; }
                                else { TotalTestItem.Add(key, value); }
                            }
                        }

                        // The "no items" failure applies only when XML logging is requested.
                        // Otherwise the step passes without reading results.
                        if (itemCount <= 0)
                        {
                            throw new Exception("No test item returned!");
                        }
                    }
                }
                else
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        string.Format("No QiaInterface.outputXmlFile returned"),
                        TraceEventType.Error);

                    // Missing XML fails the step, and with status then non-zero the
                    // overdriven-signal check below may still run.
                    throw new Exception("No QiaInterface.outputXmlFile returned, can't calculate pathloss.");
                }

                //now put any additional files that have been created from the test to the log zip
                if (QiaInterface.additionalLogFiles != null && QiaInterface.additionalLogFiles.Count > 0)
                {
                    // Extra log files are handled the same way as in the test step: only files
                    // that exist are packaged.
                    foreach (string path in QiaInterface.additionalLogFiles)
                    {
                        if (File.Exists(path))
                        {
                            AddToLogPackageFile(path, string.Format("Qualcomm\\Logs\\{0}\\", parameters.TestName), out errorMessage);

                            testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                string.Format("Added file {0} to LogZip Package in directory {1}", path, "Qualcomm\\Logs\\"),
                                TraceEventType.Information);
                        }
                        else
                        {
                            testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                                string.Format("Could not add file {0} to LogZip package because it does not exist on PC", path),
                                TraceEventType.Information);

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are the only source of a non-zero status in this method.
                status = ExceptionHandler(ex, out errorMessage);

            }

            //Check Signal Overdriven and adjust CalLoss
            if (status != 0 && rfTest.GetDefault(device, "Check_SignalOverDriven_And_AdjustCalLoss", true))
            {
                // The check runs only on failure, defaults to enabled, and reads whatever output
                // file name QiaInterface holds, which may be empty when the tree produced none.
                CheckSignalOverDrivenAndAdjustCalLoss(QiaInterface.outputXmlFile);
            }

            if (parameters != null)
            {
                // StatusSpec evaluation turns the exception-derived status into the value that is
                // returned.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, errorMessage, null);
            }

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());

            return status;
        }
    }
}
