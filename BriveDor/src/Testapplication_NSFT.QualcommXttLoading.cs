/*
 * Unpacks a default zip package into a per-station temp folder, guided by its packagecontents.xml
 * manifest, and records each calibration file's extracted path in the global data bank under its
 * item type. A subsystem DLL entry is instead written to the configured runtime DLL folder, under
 * a machine-wide named mutex and a master/slave mutex check whose handles stay in the preserved
 * data bank between calls. The preserved "DEFAULT_FILE" value links successive loads: loading the
 * same zip again reuses files already extracted, and loading a different one is refused or only
 * warned about. The other helpers load an XTT through the QIA interface, find the QSEQ device
 * config file, gunzip .cxtt files, search a folder and its direct subfolders, rewrite XTT text
 * from old/new value pairs, and turn configured tech and band settings into band lists or band
 * names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZendaZa;
using Microsoft.VisualBasic;
using Pritatro.NexTestEquipment.QualcommQIA;
using QcDefPackageContents;
using testapplication;
using IDevice = ZendaZa.IDevice;
using File = System.IO.File;
using Log = Moto.Log;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        #region private static functions

        /// <summary>
        /// Returns true only when itemType parses as one of the two subsystem DLL file types and
        /// the same text also parses as a SubSysDllType equal to the one in parameters. The text
        /// must name a member of both enums, for example "Cal5gSubSysDll". Text that does not
        /// parse, or any other file type, gives false.
        /// </summary>
        private static bool IsSpecifiedSubsysDll(NvManagerInitParameters parameters, string itemType)
        {
            fileTypes fileType;

            // TryParse is case-sensitive here, so "cal5gsubsysdll" does not parse and the method
            // returns false.
            if (Enum.TryParse(itemType, out fileType))
            {
                if (fileType == fileTypes.Cal5gSubSysDll || fileType == fileTypes.Cal2G3G4G5GFR1SubSysDll)
                {
                    NvManagerInitParameters.SubSysDllType subSysType;
                    if (Enum.TryParse(itemType, out subSysType))
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", string.Format("itemSubSysType = '{0}', parameter = '{1}' ...", subSysType, parameters.GetSubSysDllType), TraceEventType.Information);

                        if (parameters.GetSubSysDllType == subSysType)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Makes two passes over the package parts. The first pass extracts the manifest and the
        /// second extracts or registers every other part it lists. QcAptCharAndPaParamVersion is
        /// not read in this method.
        /// </summary>
        private static void loadDefZipFile(string fileName, NvManagerInitParameters parameters, int QcAptCharAndPaParamVersion)
        {
            //reading package contents
            string innerFilePath = string.Empty;
            string unzippedContentsFile = string.Empty;
            string unzippedFile = string.Empty;
            PackageContents packageContents;
            // Stays true unless the preserved data bank names this same zip from an earlier load.
            // When false, files already extracted under the station folder are kept.
            bool overwriteLocalFiles = true;

            string localFile = null;
            // DEFAULT_FILE is written only after a load completes. On the first load it is absent,
            // so localFile is set to fileName and the change check further down sees no change.
            if (Testapplication.GlobalDataBankPreserved.TryGetValue("DEFAULT_FILE", out localFile))
            {
                //the file we are using is the same as the old file
                if (localFile.Equals(fileName))
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "overwriteLocalFiles = false...", TraceEventType.Information);
                    // The match uses string.Equals, which is ordinal and case-sensitive, so the
                    // same path in different casing counts as a different file.
                    overwriteLocalFiles = false;
                }
            }
            else
            {
                localFile = fileName;
            }

            // Package.Open opens the zip as an OPC package, read-only. Both passes below enumerate
            // this one package instance.
            using (Package package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                //First get unzipped contents file path, so we can process according to the packagecontents
                foreach (PackagePart part in package.GetParts())
                {
                    // Keeps only the text after the last '/' of the part URI and then unescapes
                    // it, so "/docs/packagecontents%2Exml" becomes "packagecontents.xml". The
                    // compare ignores case.
                    innerFilePath = part.Uri.OriginalString.Substring(part.Uri.OriginalString.LastIndexOf("/") + 1);
                    innerFilePath = Uri.UnescapeDataString(innerFilePath);
                    if (Path.GetFileName(innerFilePath).ToLower().Equals("packagecontents.xml"))
                    {
                        // The station temp folder has to exist before the manifest can be written
                        // into it.
                        Directory.CreateDirectory(FixedPath.Local(string.Format(@"C:\prod\temp\{0}\", Testapplication.StationNumber)));
                        unzippedContentsFile = FixedPath.Local(string.Format(@"C:\prod\temp\{0}\{1}", Testapplication.StationNumber, Path.GetFileName(innerFilePath)));
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", string.Format("unzippedPackageContentsFile = '{0}'...", unzippedContentsFile), TraceEventType.Information);

                        // On a repeat load of the same zip, an existing extracted manifest is kept
                        // and the break skips copying. The deserializer below then reads that
                        // earlier copy.
                        if (!overwriteLocalFiles && File.Exists(unzippedContentsFile))
                        {
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "unzippedPackageContentsFile exists - not overwriting!", TraceEventType.Information);
                            break;
                        }

                        // File.OpenWrite does not truncate, so deleting first keeps stale trailing
                        // bytes from a longer old file out of the new copy.
                        if (File.Exists(unzippedContentsFile))
                        {
                            File.Delete(unzippedContentsFile);
                        }

                        using (Stream reader = part.GetStream(FileMode.Open, FileAccess.Read))
                        using (Stream writer = File.OpenWrite(unzippedContentsFile))
                        {
                            // Copies in 4096-byte chunks until Read returns 0, which marks the end
                            // of the part stream.
                            byte[] b = new byte[4096];
                            int read;
                            while ((read = reader.Read(b, 0, b.Length)) > 0)
                            {
                                writer.Write(b, 0, read);
                            }
                        }
                        // Only the first manifest part found is used.
                        break;
                    }
                }

                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "Reading package contents...", TraceEventType.Information);

                //using package contents, we know what is needed to garner from the zip file
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(PackageContents));
                // If no manifest part was found, unzippedContentsFile is still empty and opening
                // it throws, so every package must carry packagecontents.xml.
                using (FileStream fs = new FileStream(unzippedContentsFile, FileMode.Open))
                {
                    packageContents = (PackageContents)xmlSerializer.Deserialize(fs);
                }

                // Second pass: each non-manifest part is matched to a manifest entry and then
                // either copied to the runtime DLL folder or extracted locally.
                foreach (PackagePart part in package.GetParts())
                {
                    // Skips the manifest itself, using the same last-segment, case-insensitive
                    // test as the first pass.
                    if (Path.GetFileName(part.Uri.OriginalString.Substring(part.Uri.OriginalString.LastIndexOf("/") + 1)).ToLower().Equals("packagecontents.xml"))
                    {
                        continue;
                    }

                    // Drops only the leading '/', so folder names are kept: "/Cal/a%20b.xtt"
                    // becomes "Cal/a b.xtt".
                    innerFilePath = part.Uri.OriginalString.Substring(1);
                    innerFilePath = Uri.UnescapeDataString(innerFilePath);

                    // The tag is the folder plus the file name without its extension. Continuing
                    // the example, "Cal/a b.xtt" gives "Cal\a b".
                    string unzippedFileTag = Path.Combine(Path.GetDirectoryName(innerFilePath), Path.GetFileNameWithoutExtension(innerFilePath));
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", string.Format("unzippedFileTag = {0}", unzippedFileTag), TraceEventType.Information);

                    // Single throws unless exactly one manifest entry's UnpackedLocation contains
                    // the tag. Because Contains is a substring test, the tag "Cal\a" matches both
                    // "Cal\a.xtt" and "Cal\ab.xtt", so that package would throw here.
                    PackageItem item = packageContents.Contents.Values.Single(x => x.UnpackedLocation.Contains(unzippedFileTag));
                    // Runs before anything is written for this entry, so an UnpackedLocation that
                    // resolves outside the station temp folder aborts the whole load.
                    EnsureInsideStationTempDir(item.UnpackedLocation);
                    bool alreadyExported = false;

                    // Only the subsystem DLL type named in parameters takes this branch. Other DLL
                    // entries fall through to normal local extraction.
                    if (IsSpecifiedSubsysDll(parameters, item.ItemType))
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", string.Format("Processing {0}", item.ItemType), TraceEventType.Information);

                       
                        // localFile holds the previously loaded zip name. A different name means
                        // the default file changed during this run.
                        if (!fileName.Equals(localFile))
                        {
                            //if not the default do the stuff below                    
                            if (!parameters.promptToOverrideDefault)
                            {
                                // Without the prompt flag, a changed default file stops the load
                                // before any part of it is written.
                                throw new TestApplicationException(TestAppErrorCode.DefZipFileNotAllowedToChange, "This system uses Qualcomm .dll's included in the default file.  This means that the default file cannot be changed without restarting nextest", TraceEventType.Error);
                            }
                            else
                            {
                                MessageBox.Show("Change in default file detected.  Note that the Qualcomm SubSysRfCal_NET.dll will not be updated with this change.");
                            }
                        }

                        // A named mutex is shared by every process on the machine, so only one
                        // process at a time can reach the DLL write below.
                        using (System.Threading.Mutex GlobalMutex = new System.Threading.Mutex(false, "SubSysRfCal_NET.dll WRITE"))
                        {
                            //acquire mutex lock
                            bool GlobalMutexAq = false;

                            // Waits in 5-second slices until the mutex is owned, and keeps waiting
                            // for as long as another holder keeps it. AbandonedMutexException
                            // means the previous owner exited without releasing it, and ownership
                            // still passes to this thread, so it is treated as acquired.
                            do
                            {
                                try
                                {
                                    GlobalMutexAq = GlobalMutex.WaitOne(5000);
                                }
                                catch (AbandonedMutexException)
                                {
                                    GlobalMutexAq = true;
                                }
                            } while (!GlobalMutexAq);

                            try
                            {

                            //if do write return true
                            if (checkIfFileShouldWrite("SubSysRfCal_NET.dll"))
                            {
                                using (Stream reader = part.GetStream(FileMode.Open, FileAccess.Read))
                                {
                                    unzippedFile = null;
                                    // Substring keeps the last backslash: "Dll\x.dll" gives
                                    // "\x.dll", so the joined path reads QsprRuntimeDllLocation +
                                    // "\\x.dll".
                                    if (item.UnpackedLocation.Contains(@"\"))
                                    {
                                        unzippedFile = item.UnpackedLocation.Substring(item.UnpackedLocation.LastIndexOf(@"\"));
                                    }
                                    else
                                    {
                                        unzippedFile = item.UnpackedLocation;
                                    }

                                    // Deleted first for the same reason as the manifest, because
                                    // OpenWrite does not truncate an existing file.
                                    if (File.Exists(parameters.QsprRuntimeDllLocation + @"\" + unzippedFile))
                                    {
                                        File.Delete(parameters.QsprRuntimeDllLocation + @"\" + unzippedFile);
                                    }

                                    using (Stream writer = File.OpenWrite(parameters.QsprRuntimeDllLocation + @"\" + unzippedFile))
                                    {
                                        byte[] b = new byte[4096];
                                        int read;
                                        while ((read = reader.Read(b, 0, b.Length)) > 0)
                                        {
                                            writer.Write(b, 0, read);
                                        }
                                    }
                                }
                            }

                            }
                            finally
                            {
                            //write done, release our lock.
                            GlobalMutex.ReleaseMutex();
                            }
                        }
                        // Set whether or not this process wrote the DLL, so a subsystem DLL entry
                        // is never also copied into the station temp folder.
                        alreadyExported = true;
                    }

                    // A repeat load of the same zip skips parts whose extracted file already
                    // exists.
                    if (!overwriteLocalFiles && File.Exists(FixedPath.Local(@"C:\prod\temp\" + Testapplication.StationNumber + @"\" + item.UnpackedLocation)))
                    {
                        alreadyExported = true;
                    }

                    //copy from zip to local directory for the node
                    if (!alreadyExported)
                    {
                        using (Stream reader = part.GetStream(FileMode.Open, FileAccess.Read))
                        {
                            //need to create a directory path that doesn't exist if it doesn't yet
                            string dirPath = System.IO.Path.GetFullPath(FixedPath.Local(@"C:\prod\temp\" + Testapplication.StationNumber + @"\" + item.UnpackedLocation));
                            // Cuts the file name off the full path to get its folder, which is
                            // created if missing.
                            dirPath = dirPath.Substring(0, dirPath.LastIndexOf(Path.DirectorySeparatorChar));
                            Directory.CreateDirectory(dirPath);

                            if (File.Exists(FixedPath.Local(@"C:\prod\temp\" + Testapplication.StationNumber + @"\" + item.UnpackedLocation)))
                            {
                                File.Delete(FixedPath.Local(@"C:\prod\temp\" + Testapplication.StationNumber + @"\" + item.UnpackedLocation));
                            }

                            using (Stream writer = File.OpenWrite(FixedPath.Local(@"C:\prod\temp\" + Testapplication.StationNumber + @"\" + item.UnpackedLocation)))
                            {
                                byte[] b = new byte[4096];
                                int read;
                                while ((read = reader.Read(b, 0, b.Length)) > 0)
                                {
                                    writer.Write(b, 0, read);
                                }
                            }
                        }
                    }

                    // Rebuilt even when extraction was skipped, so paths registered on a repeat
                    // load point at the earlier extracted files.
                    string fullPath = FixedPath.Local(string.Format(@"C:\prod\temp\{0}\{1}", Testapplication.StationNumber, item.UnpackedLocation));

                    // Enum.Parse throws on an ItemType that is not a fileTypes member, unlike the
                    // TryParse in IsSpecifiedSubsysDll, so an unknown type in the manifest aborts
                    // the load.
                    switch ((fileTypes)Enum.Parse(typeof(fileTypes), item.ItemType))
                    {
                        case fileTypes.Cal5gXtt:
                        case fileTypes.Cal5gParam:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_1:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_2:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_3:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_4:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_5:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_6:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_7:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_8:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_9:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_10:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_11:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_12:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_13:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_14:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_15:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_16:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_17:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_18:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_19:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_20:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_21:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_22:
                        case fileTypes.Cal2G3G4G5GFR1Xtt_23:
                            // Each XTT or parameter file is deposited under its ItemType text, so
                            // later steps look up the extracted path by that name.
                            Testapplication.GlobalDataBank.Deposit(item.ItemType, fullPath);
                            break;
                        // These types are known but not registered, including the subsystem DLLs
                        // handled above.
                        case fileTypes.Cal5gSubSysDll:
                        case fileTypes.Cal2G3G4G5GFR1SubSysDll:
                        case fileTypes.Ver5gXtt:
                        case fileTypes.Ver5gSubSysDll:
                            break;
                        // Any other parseable type is extracted but only logged, not registered.
                        default:
                            Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING,
                                "",
                                "File Type (" + item.ItemType + ") is not handled in the NV Manager test",
                                TraceEventType.Information);
                            break;
                    }
                }
                package.Close();
                // Recorded only after every part succeeded. After a failed load the previous name
                // stays, so the next load compares against that name.
                Testapplication.GlobalDataBankPreserved.Deposit("DEFAULT_FILE", fileName);
            }
        }

        /// <summary>
        /// Throws InvalidDataException when the station temp folder plus unpackedLocation resolves
        /// outside that folder. GetFullPath resolves ".." segments first, so a location like
        /// "..\x.dll" fails the check.
        /// </summary>
        private static void EnsureInsideStationTempDir(string unpackedLocation)
        {
            string stationTempDir = Path.GetFullPath(FixedPath.Local(@"C:\prod\temp\" + Testapplication.StationNumber + @"\"));
            // The station folder keeps its trailing separator after GetFullPath, so the prefix
            // test also rejects a sibling folder whose name merely starts with the station number.
            string targetPath = Path.GetFullPath(stationTempDir + unpackedLocation);
            if (!targetPath.StartsWith(stationTempDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(string.Format("Unpacked location '{0}' is outside of '{1}'", unpackedLocation, stationTempDir));
            }
        }

        /// <summary>
        /// Decides, once per process, whether this process writes the file named by tag, using a
        /// named master mutex and slave mutex. It returns true only when this process takes the
        /// master mutex, finds no stored slave handle, and can briefly take the slave mutex. Any
        /// held mutex is stored in the preserved data bank, so it stays owned after the method
        /// returns.
        /// </summary>
        private static bool checkIfFileShouldWrite(string tag)
        {
            bool isSlave = false;
            string masterMutexName = string.Format("{0} MASTER MUTEX", tag);
            string slaveMutexName = string.Format("{0} SLAVE MUTEX", tag);

            // Once the master handle is stored, every later call skips all mutex work and returns
            // false.
            if (!Testapplication.GlobalDataBankPreserved.ContainsKey(masterMutexName))
            {
                Mutex Mm = new Mutex(false, masterMutexName);
                {
                    bool Wm = false;
                    try
                    {
                        // Waits at most 10 ms, so a master held by another process is detected
                        // almost at once instead of blocking.
                        Wm = Mm.WaitOne(10);
                    }
                    catch (AbandonedMutexException)
                    {
                        Wm = true;
                    }
                    //mutex never existed, create the appropriate variable for the program to use
                    object commonDataMutex;
                    // This process held only the slave mutex on an earlier call and has now taken
                    // the master. It releases and drops the slave handle and keeps the master.
                    if (Wm && Testapplication.GlobalDataBankPreserved.TryGetValue(slaveMutexName, out commonDataMutex))
                    {
                        //mutex s now available, since the other mutex was effectively abandoned.
                        ((Mutex)commonDataMutex).ReleaseMutex();
                        Testapplication.GlobalDataBankPreserved.Remove(slaveMutexName);
                        // Mm is stored here and kept for the rest of the run.
                        Testapplication.GlobalDataBankPreserved.Add(masterMutexName, Mm);
                    }
                    else if (Wm)
                    {
                        // Master taken with no slave stored: the slave mutex is taken and released
                        // at once just to test it is free. Only then does this process become the
                        // writer.
                        using (Mutex Ss = new Mutex(false, slaveMutexName))
                        {
                            bool Ws = false;
                            try
                            {
                                Ws = Ss.WaitOne(10);
                            }
                            catch (AbandonedMutexException)
                            {
                                Ws = true;
                            }
                            if (Ws)
                            {
                                isSlave = true;
                                Ss.ReleaseMutex();
                            }
                        }
                        // The master stays owned for as long as it sits in the data bank. Other
                        // processes then fail their 10 ms master wait and take the slave path.
                        Testapplication.GlobalDataBankPreserved.Add(masterMutexName, Mm);
                    }
                    else
                    {
                        // Another process owns the master. The handle is released, and this
                        // process instead takes and keeps the slave mutex, unless it already holds
                        // one.
                        Mm.Dispose();
                        //if master mutex doesn't exist, the the slave mutex and data need to exist
                        if (!Testapplication.GlobalDataBankPreserved.ContainsKey(slaveMutexName))
                        {
                            Mutex Ss = new Mutex(false, slaveMutexName);
                            {
                                bool Ws = false;
                                try
                                {
                                    Ws = Ss.WaitOne(10);
                                }
                                catch (AbandonedMutexException)
                                {
                                    Ws = true;
                                }
                                if (!Ws)
                                {
                                    //can't aquire the slave mutex
                                    Ss.Dispose();
                                    // Neither mutex could be had within 10 ms, so the load cannot
                                    // continue.
                                    throw new TestApplicationException(TestAppErrorCode.DefZipMutexHandlingError, string.Format("Unable to acquire secondary/slave mutex for {0} file, cannot continue", tag), TraceEventType.Error);
                                }
                                else
                                {
                                    Testapplication.GlobalDataBankPreserved.Add(slaveMutexName, Ss);
                                }
                            }
                        }
                    }
                }
            }

            return isSlave;
        }

        /// <summary>
        /// Loads thw given XTT file
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static int QualcommLoadXtt_TEST(QualcommLoadXttParameters parameters)
        {
            // Stays 0 unless the exception handler sets a failure code. The final status from
            // EvalAndLogResults then overwrites it.
            int iPassFail = 0;
            String sTestResult = string.Empty;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                //Check if the Qualcomm validation was successful
                if (Testapplication_NSFT.QiaInterface == null)
                {
                    // A null QiaInterface means the QIA equipment was never set up, and no XTT can
                    // be loaded.
                    throw new TestApplicationException(TestAppErrorCode.MissingEquipmentPointer,
                        "QIA_INTERFACE equipment did not come online.  Testing cannot continue", TraceEventType.Error);
                }

                //Check that the test file exist
                if (!File.Exists(parameters.XttFileLocation))
                {
                    // Checked here so a missing path gets a clear error code instead of failing
                    // inside LoadXtt.
                    throw new TestApplicationException(TestAppErrorCode.FileDoesNotExist, "XTT file not exist, Could not locate XTT File: " + parameters.XttFileLocation, TraceEventType.Error);
                }

                // EvalAndLogResults is passed as the callback along with xttIndex. A false return
                // is turned into an exception so it reaches the same handler as the checks above.
                if (!Testapplication_NSFT.QiaInterface.LoadXtt(
                    parameters.TestName,
                    parameters.XttFileLocation, EvalAndLogResults, parameters.xttIndex))
                {
                    throw new TestApplicationException(TestAppErrorCode.ErrorLoadingXttFile, "Error loading XTT file",
                        TraceEventType.Error);
                }

                // After a successful load, the three GetUUTID-named tests get the value "USING
                // GoNoGo Plugin".
                Testapplication_NSFT.QiaInterface.UpdateTestParameter("GetUUTID", "USING GoNoGo Plugin", 1);
                Testapplication_NSFT.QiaInterface.UpdateTestParameter("NR5G_UTIL_GetUUTID", "USING GoNoGo Plugin", 1);
                Testapplication_NSFT.QiaInterface.UpdateTestParameter("LTE_UTIL_GetUUTID", "USING GoNoGo Plugin", 1);
            }
            catch (Exception ex)
            {
                // Any failure above, including from LoadXtt, becomes a status code and message
                // here instead of leaving the method.
                iPassFail = ExceptionHandler(ex, out sTestResult);
            }

            if (parameters != null)
            {
                // Passes the current status as input and writes the evaluated status back into
                // iPassFail through the out argument.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, iPassFail, out iPassFail, null, sTestResult, null);
            }

            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, iPassFail.ToString());
            return iPassFail;
        }

        /// <summary>
        /// Get unzipped source Qia file path
        /// </summary>
        /// <returns></returns>
        public static string GetUnzippedQcomQiaPath()
        {
            // Directory.CreateDirectory returns the existing folder when it is already there, so
            // each call gives the same full path and creates the folder only the first time.
            var unzippedQiaPath = Directory.CreateDirectory(Torlalio.File.CommonStorageDir + "\\QualcommQIA").FullName;
            Log.Debug(MethodBase.GetCurrentMethod().Name, "Unzipped Source Qia File path:" + unzippedQiaPath);
            return unzippedQiaPath;
        }

        /// <summary>
        /// Get unzipped Qspr Dll Path
        /// </summary>
        /// <returns></returns>
        public static string GetUnzippedQsprDllPath()
        {
            // Only builds the subfolder path. Unlike its parent folder, this one is not created.
            return System.IO.Path.Combine(GetUnzippedQcomQiaPath(), "QDART_RUNTIME_DLL");
        }

        /// <summary>
        /// Get QSEQ_DeviceConfig FileName
        /// Uses the path configured in QSEQ_DeviceConfig_File_Path_Under_QualcommQIA, otherwise searches under the xtt file parent folder.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="cache"></param>
        /// <returns></returns>
        public static string GetQseqCfgFileAbsLocation(IDevice device, ZendaZa.ICache cache, RfTest rfTest)
        {
            string _functionName = MethodBase.GetCurrentMethod().Name;
            string cfgNamePrefix = GetCfgNamePrefix(device, cache);
            string unzippedQiaPath = GetUnzippedQcomQiaPath();

            // The setting name is the device prefix plus a fixed suffix. An empty or missing value
            // switches to searching near the XTT file.
            string _defaultQseqCfgFile = rfTest.GetDefaultString(device, cfgNamePrefix + "_QSEQ_DeviceConfig_File_Path_Under_QualcommQIA", "");

            if (string.IsNullOrEmpty(_defaultQseqCfgFile))
            {
                Log.Info(_functionName, "Not Configure QSEQ_DeviceConfig.xml file,will search under xtt file parent folder...");
                // Goes two levels up from the path returned by GetAbsXttFilePath. For a file path
                // "R\Xtt\a.xtt" the search root is "R".
                DirectoryInfo xttParentFolder = new DirectoryInfo(GetAbsXttFilePath(device, cache)).Parent.Parent;
                Log.Info(_functionName, "Search QSEQ_DeviceConfig.xml file under " + xttParentFolder.FullName + ", include sub-folders.");
                // Matches any name containing "QSEQ_DeviceConfig" with an .xml-like extension. It
                // searches the root and its direct subfolders only, with root files listed first.
                var qseqCfgFiles = SearchFile(xttParentFolder.FullName, "QSEQ_DeviceConfig", ".xml", false);

                foreach (var file in qseqCfgFiles)
                {
                    Log.Info(_functionName, "Found file:" + file);
                }

                if (qseqCfgFiles.Count >= 1)
                {
                    //Add a way to support a specific QSEQ_DeviceConfig file when there are more one in XTT file structure.
                    //First get the index of the file.
                    int index = rfTest.GetDefault(device, "Index_Of_QSEQ_DeviceConfig_File", 1);
                    string qseqCfgFile = qseqCfgFiles[index - 1];
                    Log.Info(_functionName, "QSEQ_DeviceConfig file will be used:" + qseqCfgFile);
                    return qseqCfgFile;
                }
                throw new System.Exception("No QSEQ_DeviceConfig file found under " + xttParentFolder.FullName);
            }
            else
            {
                Log.Info(_functionName, "Configured QSEQ_DeviceConfig file:" + _defaultQseqCfgFile);

                // A rooted setting is used as is, while a relative one is taken as relative to the
                // QualcommQIA folder.
                if (System.IO.Path.IsPathRooted(_defaultQseqCfgFile))
                {
                    return _defaultQseqCfgFile;
                }
                else
                {
                    return System.IO.Path.Combine(unzippedQiaPath, _defaultQseqCfgFile);
                }
            }
        }

        /// <summary>
        /// Decompress a .cxtt file to .xtt
        /// </summary>
        /// <param name="cxttFile"></param>
        /// <returns></returns>
        public static string DecompressXttFile(String cxttFile)
        {
            // Returns an empty string for any name not ending in ".cxtt". The check is
            // case-sensitive, so "a.CXTT" is rejected.
            string xttFile = string.Empty;

            if (!cxttFile.EndsWith(".cxtt"))
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Only support to decompress *.cxtt file. File {0} not support.", cxttFile));
                return xttFile;
            }

            // Writes next to the source with the extension swapped, for example "D:\t\a.cxtt"
            // becomes "D:\t\a.xtt". An existing .xtt there is overwritten.
            xttFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(cxttFile), System.IO.Path.GetFileNameWithoutExtension(cxttFile) + ".xtt");
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Will decompress file {0} to {1}", cxttFile, xttFile));

            Compress(new FileInfo(cxttFile), System.IO.Compression.CompressionMode.Decompress, xttFile);

            return xttFile;
        }

        /// <summary>
        /// Compress or Decompress a File
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="mode"></param>
        /// <param name="destFileName"></param>
        private static void Compress(FileInfo srcFile, System.IO.Compression.CompressionMode mode, string destFileName)
        {
            // File.Create truncates or creates the destination. For compression the gzip stream
            // wraps the destination, and for decompression it wraps the source. Disposing the gzip
            // stream first writes out its final data before the file streams close.
            using (System.IO.FileStream sourceFileStream = srcFile.OpenRead())
            {
                using (System.IO.FileStream destFileStream = System.IO.File.Create(destFileName))
                {
                    if (mode == System.IO.Compression.CompressionMode.Compress)
                    {
                        using (System.IO.Compression.GZipStream compressionStream = new System.IO.Compression.GZipStream(destFileStream, System.IO.Compression.CompressionMode.Compress))
                        {
                            sourceFileStream.CopyTo(compressionStream);
                        }
                    }
                    else
                    {
                        using (System.IO.Compression.GZipStream decompressionStream = new System.IO.Compression.GZipStream(sourceFileStream, System.IO.Compression.CompressionMode.Decompress))
                        {
                            decompressionStream.CopyTo(destFileStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return full path files matching partital_file_name and file_extension
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="partital_file_name"></param>
        /// <param name="file_extension"></param>
        /// <param name="fileNameExactlyMatch"></param>
        /// <returns></returns>
        public static List<string> SearchFile(string dir, string partital_file_name, string file_extension, bool fileNameExactlyMatch = false)
        {
            // Covers only dir and its immediate subfolders, not deeper levels. A missing dir
            // throws instead of returning an empty list.
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Search file {0} {1} under {2} with fileNameExactlyMatch {3} .", partital_file_name, file_extension, dir, fileNameExactlyMatch.ToString()));
            List<string> foundFiles = new List<string>();
            if (Directory.Exists(dir))
            {
                DirectoryInfo di = new DirectoryInfo(dir);
                foundFiles.AddRange(SearchFileUnderDirNoSubFolder(dir, partital_file_name, file_extension, fileNameExactlyMatch));
                foreach (DirectoryInfo subDirectory in di.GetDirectories())
                {
                    foundFiles.AddRange(SearchFileUnderDirNoSubFolder(subDirectory.FullName, partital_file_name, file_extension, fileNameExactlyMatch));
                }
            }
            else
            {
                throw new System.Exception(dir + " not exist.");
            }
            return foundFiles;
        }

        /// <summary>
        /// Exact mode needs the name without extension and the extension (with its dot) to equal
        /// the arguments, ignoring case. Loose mode needs the name to contain partital_file_name
        /// and file_extension to contain the file's extension.
        /// </summary>
        private static List<string> SearchFileUnderDirNoSubFolder(string dir, string partital_file_name, string file_extension, bool fileNameExactlyMatch = false)
        {
            List<string> foundFiles = new List<string>();
            if (Directory.Exists(dir))
            {
                Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Search file {0} {1} under {2} with fileNameExactlyMatch {3} .", partital_file_name, file_extension, dir, fileNameExactlyMatch.ToString()));
                DirectoryInfo di = new DirectoryInfo(dir);
                foreach (System.IO.FileInfo fileInfo in di.GetFiles())
                {
                    Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "File:" + fileInfo.Name + ",file extension:" + fileInfo.Extension);
                    if (fileNameExactlyMatch)
                    {
                        if (System.IO.Path.GetFileNameWithoutExtension(fileInfo.FullName).Equals(partital_file_name, StringComparison.InvariantCultureIgnoreCase) && System.IO.Path.GetExtension(fileInfo.FullName).Equals(file_extension, StringComparison.InvariantCultureIgnoreCase))
                        {
                            foundFiles.Add(fileInfo.FullName);
                        }
                    }
                    else if (fileInfo.Name.ToLower().Contains(partital_file_name.ToLower()) && file_extension.ToLower().Contains(fileInfo.Extension.ToLower()))
                    {
                        foundFiles.Add(fileInfo.FullName);
                    }
                }
            }
            else
            {
                throw new System.Exception(dir + " not exist.");
            }
            return foundFiles;
        }

        /// <summary>
        /// Use New value to replace the old one.
        /// </summary>
        /// <param name="origValue"></param>
        /// <param name="newValue"></param>
        /// <param name="xttFileLocation"></param>
        public static void UpdateParamtersToXtt(string origValue, string newValue, string xttFileLocation)
        {
            string functionName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            List<string> toBeUpdatedLines = new List<string>();
            Log.Info(functionName, string.Format("Start to use new value {0} to replace old value {1} in xtt {2}", newValue, origValue, xttFileLocation));

            // Reads every line into memory and closes the reader before the same file is opened
            // for writing.
            using (StreamReader sr = new StreamReader(xttFileLocation))
            {
                String readLine = string.Empty;
                while ((readLine = sr.ReadLine()) != null)
                {
                    // Matches case-insensitively. Strings.Replace with CompareMethod.Text then
                    // replaces every occurrence, from position 1 with count -1, also ignoring
                    // case.
                    if (readLine.ToLower().Contains(origValue.ToLower()))
                    {
                        Log.Info(functionName, "Found line:" + readLine);
                        readLine = Strings.Replace(readLine, origValue, newValue, 1, -1, CompareMethod.Text);
                        Log.Info(functionName, "New line:" + readLine);
                    }
                    toBeUpdatedLines.Add(readLine);
                }
            }

            // Rewrites the whole file. StreamWriter uses its default encoding, and WriteLine ends
            // every line, the last one included, with Environment.NewLine.
            using (StreamWriter sw = new StreamWriter(xttFileLocation))
            {
                foreach (var line in toBeUpdatedLines)
                {
                    sw.WriteLine(line);
                }
            }

            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit...");
        }

        /// <summary>
        /// Update runtime parameters to xtt
        /// </summary>
        /// <param name="rfTest"></param>
        /// <param name="device"></param>
        /// <param name="xttFileLocation"></param>
        public static void UpdateParamtersToXtt(RfTest rfTest, IDevice device, ZendaZa.ICache cache, string xttFileLocation)
        {
            string functionName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            //NOTE: this is updating XTT parameters instead of QSEQ_DeviceConfig parameters
            Log.Info(functionName, "Enter...");
            string cfgNamePrefix = GetCfgNamePrefix(device, cache);
            // This value is read only to be appended after the runtime DLL pairs below.
            string oldAndNewRunTimeDllLocations = rfTest.GetDefaultString(device, cfgNamePrefix + "_ParametersToBeUpdated", "");
            string localRunTimeDll = System.Windows.Forms.Application.StartupPath;
            // Builds "old$new" pairs joined by '#'. The default maps two fixed tool folders to the
            // application's startup folder. A configured _OldAndNewRunTimeDllLocation replaces
            // that default, and the extra pairs follow after a '#'.
            oldAndNewRunTimeDllLocations = rfTest.GetDefaultString(device, cfgNamePrefix + "_OldAndNewRunTimeDllLocation", @"C:\HTE\Tools\SUITE-3G-EV\bin$" + localRunTimeDll + "#C:\\prod\\bin$" + localRunTimeDll) + "#" + oldAndNewRunTimeDllLocations;
            // With no extra pairs the text ends in '#'. Trimming it means Split gives no empty
            // trailing item, so "A$S#" becomes just "A$S".
            oldAndNewRunTimeDllLocations = oldAndNewRunTimeDllLocations.Trim(new char[] { '#' });
            Log.Info(functionName, "New test parameters to be updated:" + oldAndNewRunTimeDllLocations);

            foreach (string item in oldAndNewRunTimeDllLocations.Split(new char[] { '#' }))
            {
                // Every item must contain '$'. An item without one, including an empty one from
                // "##", makes locations[1] throw.
                string[] locations = item.Split(new char[] { '$' });
                Log.Info(functionName, string.Format("Will Use new value {0} to replace old value {1} in xtt.", locations[1], locations[0]));
                // Pairs are applied in order, and each one rewrites the whole file, so a later
                // pair sees text already changed by earlier ones.
                UpdateParamtersToXtt(locations[0], locations[1], xttFileLocation);
            }

            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit...");
        }

        /// <summary>
        /// Check if the device is configured to test the specified tech
        /// </summary>
        /// <param name="tech">Tech string, eg: LTE, WCDMA, NR5GFR1, NR5GSA, NR5GSUB6</param>
        /// <returns></returns>
        public static bool IsTest(ZendaZa.IDevice device, string tech)
        {
            // Compares the upper-cased tech against upper-cased comma-separated tokens. Tokens are
            // not trimmed, so " NR5GSA" in "LTE, NR5GSA" does not match "NR5GSA".
            string toBeTestedTech = tech.ToUpper().Trim();
            string techToBeTested = GetTechToBeTested(device, rfTest);//WCDMA,LTE,NR5GSA,TDSCDMA,GNSS
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Tech to be tested:" + techToBeTested);

            if (techToBeTested.ToUpper().Split(new char[] { ',' }).Contains(toBeTestedTech.ToUpper()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get Band that expected to be tested for each tech.
        /// </summary>
        /// <param name="tech">Init to NR5GFR1. eg: LTE WCDMA NR5GFR1 NR5GSA NR5GSUB6 CDMA TDSCDMA TD_SCDMA</param>
        /// <param name="testBands"></param>
        /// <param name="returnBandNum" > Return Band number or string of Band number </param>
        public static void GetTestBands(ZendaZa.IDevice device, string tech, out string testBands, bool returnBandNum = true)
        {
            // Reads "<tech>_Test_Bands_Number", and only some techs have a fallback. With
            // returnBandNum false, WCDMA, CDMA and TD-SCDMA numbers are turned into band names.
            // For example, WCDMA "2,5" becomes "1900,850".
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Get Test Bands for {0}, return band number:{1}", tech, returnBandNum.ToString()));
            string toBeTestedTech = tech.ToUpper().Trim();
            testBands = string.Empty;

            if (toBeTestedTech == "LTE")
            {
                testBands = rfTest.GetDefaultString(device, tech + "_Test_Bands_Number", "2,4,5,13");
            }
            else if (toBeTestedTech == "WCDMA")
            {
                testBands = rfTest.GetDefaultString(device, tech + "_Test_Bands_Number", "2,5").Trim();
                if (!returnBandNum)
                {
                    string[] bands = testBands.Split(new char[] { ',' });
                    List<string> freqBands = new List<string>();
                    foreach (string item in bands)
                    {
                        // Convert.ToInt32 throws on an empty or non-numeric item, and the name
                        // lookup throws for band numbers it does not map.
                        freqBands.Add(GetBandNameBasedOnBandNumber(toBeTestedTech, Convert.ToInt32(item)));
                    }
                    testBands = string.Join(",", freqBands.ToArray());
                }
            }
            else if (toBeTestedTech == "CDMA")
            {
                testBands = rfTest.GetDefaultString(device, tech + "_Test_Bands_Number", "0,1");
                if (!returnBandNum)
                {
                    string[] bands = testBands.Split(new char[] { ',' });
                    List<string> freqBands = new List<string>();
                    foreach (string item in bands)
                    {
                        freqBands.Add(GetBandNameBasedOnBandNumber(toBeTestedTech, Convert.ToInt32(item)));
                    }
                    testBands = string.Join(",", freqBands.ToArray());
                }
            }
            else if (toBeTestedTech == "TDSCDMA" || toBeTestedTech == "TD_SCDMA")
            {
                testBands = rfTest.GetDefaultString(device, tech + "_Test_Bands_Number", "34");
                if (!returnBandNum)
                {
                    string[] bands = testBands.Split(new char[] { ',' });
                    List<string> freqBands = new List<string>();
                    foreach (string item in bands)
                    {
                        freqBands.Add(GetBandNameBasedOnBandNumber(toBeTestedTech, Convert.ToInt32(item)));
                    }
                    testBands = string.Join(",", freqBands.ToArray());
                }
            }
            else if (toBeTestedTech == "NR5GFR1" || toBeTestedTech == "NR5GSUB6")
            {
                // NR5GSUB6 shares the NR5GFR1 setting, so both techs get the same bands.
                testBands = rfTest.GetDefaultString(device, "NR5GFR1" + "_Test_Bands_Number", "2,5");
            }
            else
            {
                // Other techs have no fallback, so a missing setting reaches the exception below.
                testBands = rfTest.GetDefaultString(device, tech + "_Test_Bands_Number", "");
            }

            if (string.IsNullOrEmpty(testBands))
            {
                throw new System.Exception("There is no test bands returned for " + toBeTestedTech);
            }
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Returned Test Bands:" + testBands);
        }

        /// <summary>
        /// Maps a band number to the band name used for that tech. WCDMA accepts only the five
        /// listed numbers and throws otherwise. CDMA falls back to "BC" plus the number, so 10
        /// gives "BC10". TD-SCDMA always gives "BAND_" plus the number, such as "BAND_34". Any
        /// other tech throws.
        /// </summary>
        public static string GetBandNameBasedOnBandNumber(string _tech, int bandNumber)
        {
            if (_tech.Equals("WCDMA", StringComparison.OrdinalIgnoreCase))
            {
                if (bandNumber == 1)
                {
                    return "2100";
                }
                else if (bandNumber == 2)
                {
                    return "1900";
                }
                else if (bandNumber == 3)
                {
                    return "1800";
                }
                else if (bandNumber == 5)
                {
                    return "850";
                }
                else if (bandNumber == 8)
                {
                    return "900";
                }
                else
                {
                    throw new System.Exception(string.Format("{0} not support to convert Band number {1} to Freq Band.", _tech, bandNumber));
                }
            }
            else if (_tech.Equals("CDMA", StringComparison.OrdinalIgnoreCase))
            {
                if (bandNumber == 0)
                {
                    return "800";
                }
                else if (bandNumber == 1)
                {
                    return "1900";
                }
                else if (bandNumber == 15)
                {
                    return "AWS";
                }
                return "BC" + bandNumber;
            }
            else if (_tech.Equals("TDSCDMA", StringComparison.OrdinalIgnoreCase) || _tech.Equals("TD_SCDMA", StringComparison.OrdinalIgnoreCase))
            {
                return "BAND_" + bandNumber;
            }
            else
            {
                throw new System.Exception(string.Format("{0} not support to convert band numner {1} to Freq Band.", _tech, bandNumber));
            }
        }

        #endregion
    }
}
