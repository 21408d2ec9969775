/*
 * Runs a power test over ADB in one of two modes, chosen by the operator. In the first mode it
 * installs two APKs and drives the device settings with key events and taps. In the second it
 * pulls the result CSV files, checks each record against limits, and archives the CSVs under a
 * PowerLogs folder. GetApkName picks the APK from an encrypted mapping resource, and InstallApk
 * retries installs. GetSerialNumber makes sure the device has a serial number, falling back to a
 * lookup and then to operator input. Cleanup of local and on-device data runs only after a passing
 * collection run.
 */
using ZendaZa;
using Moto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using File = Moto.File;

namespace RendaVio
{
    public class PowerAdb : AdbTest
    {
        private string TAG { get { return GetType().FullName; } }
        /// <summary>
        /// Resource name of the encrypted mapping file that GetApkName reads to choose the APK for
        /// a shop.
        /// </summary>
        private const string APK_CONFIG_FILE = "CitFiles.PowerTest";
        /// <summary>
        /// Key passed to Security.Decrypt when GetApkName decrypts the mapping resource.
        /// </summary>
        private static byte[] KEY = new byte[16] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                                   0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Returns Passed or Failed for either mode. Exceptions are rethrown after result is set to
        /// Failed, so the finally block skips cleanup.
        /// </summary>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            string tempFolder = File.TempFolder();
            string resp;
            
            // True means the install path was chosen; it is set to false only when the operator
            // picks collection. The finally block reads it to decide on cleanup.
            bool ReadingOnly = true;
            StepResult result = StepResult.Passed;

            try
            {
                // Enable adb connection
                if (device.Model != "XT1103")
                {
                    try
                    {
                        // A failure to send this enable command is only logged. The wait below
                        // still polls for a link.
                        tcmd.Send("0097", "0001");
                    }
                    catch (Exception ex)
                    {
                        Log.Info(TAG, $"Failed to send adb enable commsnd errMsg: {ex.Message}");
                    }
                }

                // Polls AdbConnected for up to 60 seconds before prompting.
                Thread.Wait(TimeSpan.FromSeconds(60), AdbConnected);

                string prompt = Locale.Xlate("1. Press YES to install PowerTest suite");
                prompt += "\n" + Locale.Xlate("2. Press NO to collect PowerTest results");

                // Answering No selects collection; the NameExtension entry records which mode ran.
                if (citUser.YesNo(prompt, PromptTitle) == DialogResult.No)
                {
                    ReadingOnly = false;
                    data.Add(new KeyValuePair<String, String>("NameExtension", "Reading"));
                }
                else
                    data.Add(new KeyValuePair<String, String>("NameExtension", "Loading"));

                if (ReadingOnly)
                {
                    //install apks
                    string shopId = Rsd.ShopId;
                    string apkPath = Path.Combine(File.CommonStorageDir, "CitFiles");
                    string apkName = GetApkName("PowerTest", shopId, APK_CONFIG_FILE);
                    string apkFilePath = Path.Combine(apkPath, apkName);
                    string trackId = device.Data[DeviceDataType.TrackId];

                    // The stability APK comes from an embedded resource, while the power test APK
                    // comes from the common storage folder under the name GetApkName picked. Both
                    // installs target the device by its track id.
                    string PowerTestApkFilePath = File.ResourceNameToFilePath("CitFiles.StabilityTest", ".apk"); //required for power test to work
                    bool stabilityApkInstalled = InstallApk(PowerTestApkFilePath, trackId, 10);
                    bool powerTestApkInstalled = InstallApk(apkFilePath, trackId, 10);

                    //Please enter airplane mode
                    resp = Adb.SendCommand("shell am start -a android.settings.AIRPLANE_MODE_SETTINGS", TimeSpan.FromSeconds(30), true);
                    resp = Adb.SendCommand("shell input keyevent 19", TimeSpan.FromSeconds(30), true);
                    resp = Adb.SendCommand("shell input keyevent 23", TimeSpan.FromSeconds(30), true);
                    // Open accessbility setting
                    resp = Adb.SendCommand("shell am start -a android.settings.ACCESSIBILITY_SETTINGS", TimeSpan.FromSeconds(30), true);
                    // Move to stability navigation
                    resp = Adb.SendCommand("shell input keyevent 20", TimeSpan.FromSeconds(30), true);
                    resp = Adb.SendCommand("shell input keyevent 20", TimeSpan.FromSeconds(30), true);
                    // Open stability service setting
                    resp = Adb.SendCommand("shell input keyevent 23", TimeSpan.FromSeconds(30), true);
                    // Move to power test setting page
                    resp = Adb.SendCommand("shell input keyevent 19", TimeSpan.FromSeconds(30), true);
                    // Enter to power test setting
                    resp = Adb.SendCommand("shell input keyevent 23", TimeSpan.FromSeconds(30), true);
                    // Click "ON"button to open stability test service
                    resp = Adb.SendCommand("shell input tap 867 1307", TimeSpan.FromSeconds(30), true);
                    // Click "OK"button
                    resp = Adb.SendCommand("shell input tap 1179 1715", TimeSpan.FromSeconds(30), true);
                    // Click "OK"button
                    resp = Adb.SendCommand("shell input tap 1251 1752", TimeSpan.FromSeconds(30), true);
                    // Return home page
                    resp = Adb.SendCommand("shell input keyevent 3", TimeSpan.FromSeconds(30), true);

                    // The UI steps above do not affect the outcome; only the two install results
                    // do. Both must succeed for Passed.
                    if (stabilityApkInstalled & powerTestApkInstalled)
                        return StepResult.Passed;

                    return StepResult.Failed;
                }
                else
                {
                    //first step, pull all data from the device
                    resp = Adb.SendCommand($"pull \"/sdcard/Android/data/com.pritatro.powertest\" \"{tempFolder}\"", TimeSpan.FromSeconds(30));
                    Log.Info(TAG, $"Pulled result logs of PowerTest.apk, response {resp}");

                    List<string> sourceFiles = File.FindFiles("results_*.csv", tempFolder, true);
                    if (sourceFiles.Count == 0)
                    {
                        Log.Error(TAG, "No results files found");
                        // With no results file the exception reaches the outer catch, which marks
                        // the run Failed, so device data is kept.
                        throw new FileNotFoundException("No results file found");
                    }
                    Log.Info(TAG, $"{sourceFiles.Count} results_*.csv file(s) found");

                    List<string> otherFiles = File.FindFiles("log_*.csv", tempFolder, true);
                    Log.Info(TAG, $"{otherFiles.Count} log_*.csv file(s) found");


                    //second step, parse results file
                    CSVPowerTestLog powerTestLog = new CSVPowerTestLog(sourceFiles);

                    // Used for display of limits off at most once per device
                    bool Limits_Off = false;

                    // Check for error data
                    foreach (String[] record in powerTestLog.Records)
                    {
                        // Empty numeric columns count as 0. A non-numeric value or a record
                        // shorter than seven columns throws inside the try; the record is then
                        // logged and skipped.
                        double Samples;
                        double Power;
                        double Duration;
                        string Scenario;
                        try
                        {
                            // Assign Current Consumed elements
                            if (record[1] != string.Empty)
                                Samples = double.Parse(record[1]);
                            else
                                Samples = 0;

                            // Assign Power elements
                            if (record[2] != string.Empty)
                                Power = double.Parse(record[2]);
                            else
                                Power = 0;

                            //Assign Duration elements
                            if (record[3] != string.Empty)
                                Duration = double.Parse(record[3]);
                            else
                                Duration = 0;

                            Scenario = record[0];

                            string Serial = record[6];
                            //Assign Serial number
                            if (GetSerialNumber(Serial, device) == false)
                                return StepResult.Failed;
                        }
                        catch (Exception ex)
                        {
                            Log.Error(TAG, $"Exception: Could not parse record: {Moto.Convert.ToCommaSeparated(record)} - error {ex.Message}");
                            continue;
                        }

                        // Initially assume that limits are good
                        StepResult LimitsOk = StepResult.Passed;

                        // Check limits
                        if (CheckLimits(device, Scenario, Samples, Power, Duration) != StepResult.Passed)
                        {
                            LimitsOk = StepResult.Failed;
                            // Only the first off-limits record adds an error description. For
                            // example, scenario Idle with values 12, 3 and 60 gives "Idle result
                            // 12 off limits [3,60]".
                            if (!Limits_Off)
                            {
                                //Add error to error description
                                String Error_Description = $"{Scenario} result {Samples} off limits [{Power},{Duration}]";
                                Data.Add(new KeyValuePair<String, String>("CITErrorDescription", Error_Description));
                                Limits_Off = true;
                            }
                        }

                        //Check if logs say that limits are failed while the database says otherwise
                        if ((record[5].ToLowerInvariant() != "pass") && (LimitsOk == StepResult.Passed))
                        {
                            Log.Warning(TAG, $"Limit result is pass, should be fail: {Samples} ({Power}/{Duration})");
                            // The outcome of this extra check is discarded; the record is marked
                            // failed regardless.
                            CheckLimits(device, Scenario + "_FROM_LOG", 0, 1, 1);
                            LimitsOk = StepResult.Failed;
                        }

                        // Fail overall test if any limit check fails
                        if (LimitsOk == StepResult.Failed)
                            result = LimitsOk;
                    }

                    //third step, copy the results file to the final location
                    // at the same time make a copy of the power log files

                    List<string> files = new List<string>();
                    // Both the results CSVs and the log CSVs are archived.
                    files.AddRange(sourceFiles);
                    files.AddRange(otherFiles);

                    string PowerLogsPath = File.PathJoin(File.CommonStorageDir, "PowerLogs");
                    Directory.CreateDirectory(PowerLogsPath);

                    foreach (string file in files)
                    {
                        string FileName = Path.GetFileName(file);
                        string Timestamp = DateTime.Now.ToString("MM-dd-yyyy.HH.mm.ss");
                        // Names follow <serial>_<MM-dd-yyyy.HH.mm.ss>_<original name>. The serial
                        // is whatever GetSerialNumber left on the device.
                        string NewFileName = $"{device.SerialNumber}_{Timestamp}_{FileName}";

                        string filePathName = File.PathJoin(PowerLogsPath, NewFileName);

                        File.FileCopy(file, filePathName, true);
                    }
                }

                return result;
            }
            catch
            {
                // Marking the result Failed before rethrowing stops the finally block from
                // deleting data, and the original exception still reaches the caller.
                result = StepResult.Failed;
                throw;
            }
            finally
            {
                // If total result is Fail then don't clean up - keep logs on phone for debugging and further testing
                try
                {
                    // Cleanup runs only after a passing collection run. Install runs and failed
                    // collections leave the device data and temp folder in place.
                    if (ReadingOnly == false && result == StepResult.Passed)
                    {
                        //cleanup after ourselves
                        Log.Info(TAG, "Cleaning up...");
                        if (File.Exists(tempFolder))
                        {
                            File.Remove(tempFolder);
                            Log.Info(TAG, $"Removed directory {tempFolder}");
                        }
                        //remove logs files from the phone
                        resp = Adb.SendCommand("shell rm -rf \"/sdcard/Android/data/com.pritatro.powertest\"", TimeSpan.FromSeconds(30), true);
                        Log.Info(TAG, $"Removed phone directory /sdcard/Android/data/com.pritatro.powertest, response {resp}");

                        //uninstall apks
                        resp = Adb.SendCommand("uninstall com.pritatro.powertest", TimeSpan.FromSeconds(30), true);
                        Log.Info(TAG, $"Uninstalled PowerTest.apk, response {resp}");

                        resp = Adb.SendCommand("uninstall com.into.stability", TimeSpan.FromSeconds(30), true);
                        Log.Info(TAG, $"Uninstalled StabilityTest.apk, response {resp}");
                    }
                }
                catch (Exception ex)
                {
                    // Cleanup errors are logged rather than thrown, so they never replace the step
                    // result or an exception already propagating.
                    Log.Error(TAG, $"Error during power test cleanup: " + ex.Message);
                    Log.Verbose(TAG, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Starts from baseName plus ".apk" and scans the decrypted text line by line with
        /// comma-separated fields. Only a line whose first field contains baseName and has a second
        /// field is considered. If that second field is "default" (ignoring case), its name becomes
        /// the fallback and scanning continues. Otherwise a later field equal to shopId (ignoring
        /// case) returns that line's name at once. For example, "PowerTest_B.apk,S1,S2" with shopId
        /// s2 returns PowerTest_B.apk. On any exception the fallback chosen so far is returned.
        /// </summary>
        private string GetApkName(string baseName, string shopId, string fileName)
        {
            string apkName = baseName + ".apk";
            try
            {
                var resourseFilePath = File.ResourceNameToFilePath(fileName, "scs");

                var content = string.Empty;
                using (Stream input = new FileStream(resourseFilePath, FileMode.Open, FileAccess.Read))
                using (MemoryStream output = new MemoryStream())
                {
                    //hard to decrypt a string, so use a MemoryStream
                    Security.Decrypt(KEY, CryptoType.Aes, input, output);
                    byte[] decryptedData = output.ToArray();
                    content = Encoding.UTF8.GetString(decryptedData);
                }

                // Lines are split only on newline; the Trim calls on fields strip any trailing
                // carriage return.
                foreach (var line in content.Split(new char[] { '\n' }))
                {
                    var fields = line.Split(new char[] { ',' });
                    if (fields[0].Contains(baseName))
                    {
                        if (fields.Length > 1)
                        {
                            // enumerate possible choices of given product
                            if (string.Compare(fields[1].Trim(), "default", true) == 0)
                            {
                                apkName = fields[0].Trim();
                            }
                            else
                            {
                                //enumerate DP list and compare with CSU, find the correct one
                                for (int i = 1; i < fields.Length; ++i)
                                {
                                    if (string.Compare(fields[i].Trim(), shopId, true) == 0)
                                    {
                                        Log.Info(TAG, $"Found {fields[0]} for basedName={baseName}, shopId={shopId}, fileName={fileName}");

                                        return fields[0].Trim();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, $"Exception in GetApkName with basedName={baseName}, shopId={shopId}, fileName={fileName}. ErrMsg: {e.Message}");
            }
            Log.Info(TAG, $"No match found; using {apkName} for basedName={baseName}, shopId={shopId}, fileName={fileName}");
            return apkName;
        }

        /// <summary>
        /// Makes up to 20 attempts, one second apart, each with the given timeout. An attempt
        /// succeeds only if the output contains "Success"; exceptions count as failed attempts. The
        /// -r flag lets adb replace an installed copy.
        /// </summary>
        private bool InstallApk(string apkFilePathName, string trackId, int timeoutSeconds)
        {
            int i = 1;
            for (; i < 21; ++i)
            {
                try
                {
                    string response = Adb.SendCommand($"-s {trackId} install -r \"{apkFilePathName}\"", TimeSpan.FromSeconds(timeoutSeconds));
                    Log.Debug(TAG, $"Installation {apkFilePathName} has response {response}");
                    if (response.Contains("Success"))
                    {
                        Log.Debug(TAG, $"Installed {apkFilePathName} count: {i}");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(TAG, $"Failed to install {apkFilePathName} count: {i}, errorMsg: {ex.Message}");
                }
                // wait for 1 second
                Thread.Wait(TimeSpan.FromSeconds(1));
            }
            // The loop exits with i at 21, so this logs 20 tries.
            Log.Error(TAG, $"Failed to install {apkFilePathName} after {i - 1} tries");
            return false;
        }

        /// <summary>
        /// Returns an empty string when no track id is available, when the response lacks
        /// source_serial_no, or when the request throws. The adb property read is used only if
        /// device data has no track id.
        /// </summary>
        private string GetSerialNumberUsingIBase(IDevice device)
        {
            string serialNumber = String.Empty;

            string shipTrackId = device.GetData(DeviceDataType.TrackId);
            if (shipTrackId == string.Empty)
            {
                shipTrackId = Adb.SendCommand("shell getprop ro.serialno", TimeSpan.FromSeconds(10), true);
            }

            if (shipTrackId != string.Empty)
            {
                try
                {
                    Dictionary<string, string> resp = Web.WarrantyRequest(shipTrackId, "TRACK_ID");
                    string imei;
                    if (resp.TryGetValue("source_serial_no", out imei))
                        serialNumber = imei;
                }
                catch (Exception ex)
                {
                    Log.Error(TAG, $"Exception while getting IMEI from iBase. Error: {ex.Message}");
                }
            }
            return serialNumber;
        }

        /// <summary>
        /// Fills device.SerialNumber in order of preference. A non-empty serial from the record
        /// comes first; the literal text "null" counts as missing. Next comes
        /// GetSerialNumberUsingIBase, then operator input. An existing value other than empty or
        /// UNKNOWN is never overwritten. Since this runs for every record, later calls leave the
        /// first value found in place.
        /// </summary>
        private bool GetSerialNumber(string serial, IDevice device)
        {
            if (!string.IsNullOrEmpty(serial) && serial != "null")
            {
                //Do not overwrite if data is already there
                if (string.IsNullOrEmpty(device.SerialNumber) || device.SerialNumber == "UNKNOWN")
                    device.SerialNumber = serial;
            }
            else
            {
                if (string.IsNullOrEmpty(device.SerialNumber) || device.SerialNumber == "UNKNOWN")
                    device.SerialNumber = GetSerialNumberUsingIBase(device);
            }

            //check again
            if (string.IsNullOrEmpty(device.SerialNumber) || device.SerialNumber == "UNKNOWN")
            {
                //prompt
                string message = Locale.Xlate("Please enter IMEI number of the phone");
                string imei = citUser.Input(message, PromptTitle).Trim();
                if (imei == string.Empty)
                {
                    Log.Error(TAG, "User does not input an IMEI number");
                    // This is the only false result; the caller then fails the step.
                    return false;
                }
                Log.Debug(TAG, "User inputs IMEI:" + imei);
                device.SerialNumber = imei;
            }
            return true;
        }
    }
}
