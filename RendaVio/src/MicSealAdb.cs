/*
 * Runs a two-phase microphone seal test. It sends a tcmd command, waits for ADB, installs and
 * starts a helper app, then guides the operator through a taped-mic run and an open-mic run,
 * pausing 50 seconds after each. Next it pulls the app's data folder into a temp folder, parses
 * the last results.csv found there, and checks each six-cell row against its limits through
 * CheckLimits. Rows that the CSV itself does not mark as pass also count as failures. A finally
 * block removes the temp folder, the device files and the app on every exit path.
 */
using ZendaZa;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RendaVio
{
    public class MicSealAdb : AdbTest
    {
        const string apkName = "CitFiles.MicTest";
        string TAG => GetType().FullName;
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // The temp folder is obtained before the try so the finally block can remove it on
            // every exit, including a cancel or an exception.
            string tempFolderPath = Moto.File.TempFolder();

            try
            {
                // The result of the following wait is not checked, so the install is attempted
                // even if AdbConnected never returned true.
                tcmd.Send("0097", "0001");
                Moto.Thread.Wait(TimeSpan.FromSeconds(30), AdbConnected);

                string apkPath = Moto.File.ResourceNameToFilePath(apkName, ".apk");
                // apkName is first resolved to a local .apk path. The install then gets a
                // 30-second timeout.
                Moto.Adb.SendCommand(string.Format("install \"{0}\"", apkPath), TimeSpan.FromSeconds(30));
                Moto.Adb.SendCommand("shell am start -n com.pritatro.mictest/.ActivityMain");
                string prompt = Moto.Locale.Xlate("1. Cover mic 1 with tape");
                prompt += "\n" + Moto.Locale.Xlate("2. Cover mic 2 with tape");
                prompt += "\n" + Moto.Locale.Xlate("3. Cover mic 3 with tape");
                prompt += "\n" + Moto.Locale.Xlate("4. Connect the audio cable");
                prompt += "\n" + Moto.Locale.Xlate("5. Put phone in the audio box cradle");
                prompt += "\n" + Moto.Locale.Xlate("6. Press OK the button on the phone to start playing");
                prompt += "\n" + Moto.Locale.Xlate("7. Close the box");
                prompt += "\n" + Moto.Locale.Xlate("8. Press the OK button");
                // Cancel on either dialog returns immediately; the finally block still deletes the
                // files and uninstalls the app.
                if (citUser.OkCancel(prompt, PromptTitle) == DialogResult.Cancel)
                    return ToTestResult(DialogResult.Cancel);
                ShowTestInstructionImage(2);
                // This is a fixed pause. Nothing polls the app, so these 50 seconds are all the
                // time each phase gets before the next prompt or the pull.
                Moto.Thread.Wait(TimeSpan.FromSeconds(50));
                // Second step
                ShowTestInstructionImage(3);
                prompt = Moto.Locale.Xlate("1. Open the audio box");
                prompt += "\n" + Moto.Locale.Xlate("2. Remove tape from mic 1");
                prompt += "\n" + Moto.Locale.Xlate("3. Remove tape from mic 2");
                prompt += "\n" + Moto.Locale.Xlate("4. Remove tape from mic 3");
                prompt += "\n" + Moto.Locale.Xlate("5. Press OK the button on the phone to start playing");
                prompt += "\n" + Moto.Locale.Xlate("6. Close box");
                prompt += "\n" + Moto.Locale.Xlate("7. Press the OK button");
                if (citUser.OkCancel(prompt, PromptTitle) == DialogResult.Cancel)
                    return ToTestResult(DialogResult.Cancel);
                ShowTestInstructionImage(2);
                Moto.Thread.Wait(TimeSpan.FromSeconds(50));

                // Copies the app's whole external data folder into the temp folder with a
                // 30-second timeout, and results.csv is then looked up there.
                Moto.Adb.SendCommand(string.Format("pull \"/sdcard/Android/data/com.pritatro.mictest/\" \"{0}\"",
                    tempFolderPath), TimeSpan.FromSeconds(30));

                var resultFiles = Moto.File.FindFiles("results.csv", tempFolderPath, true);

                // If no results file is found, the step ends with FileNotFoundException instead of
                // a result; cleanup still runs.
                if (resultFiles.Count < 1)
                {
                    Moto.Log.Error(TAG, "No results files found");
                    throw new System.IO.FileNotFoundException("No results file found");
                }
                if (resultFiles.Count > 1)
                    Moto.Log.Warning(TAG, "Multiple results files pulled");

                // When there are several matches, the last one in the order FindFiles returns is
                // used.
                string resultFilePath = resultFiles.Last();
                string csvContents = Moto.File.ReadText(resultFilePath);

                //               Test Case, Value, Low Limit, High Limit, Result
                //mic loopback #1 - left, 64.1721897125239, 50, ,Pass
                //mic loopback #1 - right, 66.7982666930111, 50, ,Pass
                //mic loopback #2 - left, 74.0768932808101, 50, ,Pass
                //mic loopback #2 - right, 74.6056061288623, 50, ,Pass
                //mic loopback #3 - left, 82.1462576513887, 50, ,Pass
                //mic loopback #3 - right, 82.5916441068796, 50, ,Pass
                //mic cover #1 - left, 58.2435166263669, , 45, Pass
                //mic cover #1 - right, 57.5183665866124, , 45, Pass
                //mic cover #2 - left, 45.7534596949099, , 45, Pass
                //mic cover #2 - right, 40.1556880305464, , 45, Pass
                //mic cover #3 - left, 38.6453571275114, , 45, Fail
                //mic cover #3 - right, 41.2199724193713, , 45, Pass


                List<List<string>> rows = ParseCsv(csvContents);

                // Stays Unknown until the first parsed data row. After that a Failed row latches
                // the result, because a later Passed row only overwrites Unknown. A file with no
                // parsable six-cell rows returns Unknown.
                StepResult overallResult = StepResult.Unknown;

                foreach (List<string> row in rows)
                {
                    // Only rows that split into exactly six cells are evaluated. Other rows are
                    // logged and skipped, unless their joined text is blank.
                    if (row.Count == 6) // Test Case Results
                    {
                        // The header row also has six cells, so it is recognized by its joined,
                        // lower-cased text and skipped.
                        if (Moto.Convert.ToCommaSeparated(row).ToLowerInvariant()
                            == "test case,value,low limit,high limit,result")
                            continue;

                        string testCaseName = row[0];
                        // Example: "mic loopback #1 - left" becomes
                        // MICSEAL_MIC_LOOPBACK_#1_-_LEFT. The '@' replacement happens after
                        // upper-casing, so "mic@1" ends as MICat_1.
                        string testLabelName = "MICSEAL_" + testCaseName.ToUpperInvariant().Replace("@", "at ").Replace(
                            ' ',
                            '_');

                        double value = 0, lowLimit = 0, highLimit = 0;
                        // If any of the numeric cells fails to parse, the whole row is skipped
                        // with a warning and has no effect on the overall result.
                        try
                        {
                            value = double.Parse(row[1]);
                            // Cells keep the space that follows each comma, so the emptiness test
                            // trims first. double.Parse accepts that surrounding whitespace by
                            // default.
                            if (row[2].Trim() != string.Empty)
                            {
                                lowLimit = double.Parse(row[2]);
                            }
                            else
                            {
                                Moto.Log.Verbose(
                                    TAG,
                                    "Low limit is empty, assuming min value");
                                // An empty limit becomes int.MinValue or int.MaxValue, which
                                // leaves that side effectively open. For example, "mic cover #1 -
                                // left, 58.24, , 45, Pass" is checked against roughly -2.1 billion
                                // to 45.
                                lowLimit = int.MinValue;
                            }
                            if (row[3].Trim() != string.Empty)
                            {
                                highLimit = double.Parse(row[3]);
                            }
                            else
                            {
                                Moto.Log.Verbose(
                                    TAG,
                                    "High limit is empty, assuming min value");
                                highLimit = int.MaxValue;
                            }
                        }
                        catch (Exception ex)
                        {
                            Moto.Log.Warning(TAG, "Could not parse line: " + Moto.Convert.ToCommaSeparated(row));
                            Moto.Log.Verbose(TAG, ex.ToString());
                            continue;
                        }

                        StepResult lineResult = StepResult.Passed;
                        // The limits taken from the CSV are passed explicitly, unlike the
                        // single-value form of CheckLimits that the other steps use.
                        if (CheckLimits(device, testLabelName, value, lowLimit, highLimit) != StepResult.Passed)
                            lineResult = StepResult.Failed;

                        // The CIT script fails to fail a limit for some reason
                        // Let's at least check for that
                        if (row[4].Trim().ToLowerInvariant() != "pass"
                            && lineResult == StepResult.Passed)
                        {
                            Moto.Log.Warning(TAG, string.Format(
                                "Limit result is pass, should be fail: {0} ({1}/{2})",
                                value, lowLimit, highLimit));
                            // Checking 0 against limits of 1 to 1 can never pass, so the
                            // disagreement with the CSV shows up as its own failed limit under the
                            // _FROM_LOG label.
                            CheckLimits(device, testLabelName + "_FROM_LOG", 0, 1, 1);
                            lineResult = StepResult.Failed;
                        }

                        if (overallResult == StepResult.Unknown || lineResult == StepResult.Failed)
                            overallResult = lineResult;
                    }
                    else if (
                        Moto.Convert.ToCommaSeparated(row).Trim() != string.Empty)
                    {
                        // Unknown data
                        Moto.Log.Warning(
                            TAG,
                            "Ignoring unrecognized data: "
                            + Moto.Convert.ToCommaSeparated(row));
                    }
                }

                return overallResult;
            }
            finally
            {
                // Cleanup errors are caught and logged, so they neither replace the returned
                // result nor an exception already propagating. The device commands also pass
                // suppressErrors.
                try
                {
                    if (Moto.File.Exists(tempFolderPath))
                    {
                        Moto.File.Remove(tempFolderPath);
                    }
                    // Only the files subfolder is deleted on the device, although the pull copied
                    // the whole data folder.
                    Moto.Adb.SendCommand(
                        "shell rm -rf \"/sdcard/Android/data/com.pritatro.mictest/files/\"",
                        TimeSpan.FromSeconds(30), suppressErrors: true);
                    Moto.Adb.SendCommand("uninstall com.pritatro.mictest", TimeSpan.FromSeconds(30), suppressErrors: true);
                }
                catch (Exception ex)
                {
                    Moto.Log.Error(TAG, "Error during Mic Seal cleanup: " + ex.Message);
                    Moto.Log.Verbose(TAG, ex.ToString());
                }
            }
        }
        /// <summary>
        /// Treats the link as up only when both "devices" and "shell pwd" return non-blank output.
        /// Any exception is logged and counted as not connected.
        /// </summary>
        private bool AdbConnected()
        {
            try
            {
                if (Moto.Adb.SendCommand("devices").Trim() == string.Empty)
                    return false;
                if (Moto.Adb.SendCommand("shell pwd").Trim() == string.Empty)
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                Moto.Log.Debug(TAG, "ADB Connection Failed: " + ex.Message);
                Moto.Log.Verbose(TAG, ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Splits on "\n" and then on every comma, without quote handling. A trailing newline
        /// yields a final one-cell empty row, and with CRLF endings a '\r' stays at the end of each
        /// row's last cell.
        /// </summary>
        private List<List<string>> ParseCsv(string csvContents)
        {
            string[] lines = csvContents.Split(new[] { "\n" },
                StringSplitOptions.None);
            var rows = new List<List<string>>();
            foreach (string line in lines)
            {
                var row = new List<string>();
                string[] cells = line.Split(',');
                foreach (string cell in cells)
                {
                    row.Add(cell);
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
