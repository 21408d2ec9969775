/*
 * Reads a tech-and-band list from the device defaults, locates the Qualcomm QIA inputConfiguration
 * folder, and rewrites the enabled attribute of band entries in each .xrfver file there. TestRun
 * parses the list, records every named tech in configuredTechs, then calls
 * UpdateTestBandToInputConfigurationFile once per tech; each call loads, edits and saves every
 * file. configuredTechs must be filled before those calls, because the updater consults it to
 * leave the other listed techs alone. RX1 entries are forced to false on every pass. An empty list
 * passes without touching any file, and any exception fails the step.
 */
using Log = Moto.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaZa;
using System.Xml;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using Pritatro.NexTestEquipment.QualcommQIA;
using System.IO;
using System.Reflection;

namespace BriveDor
{
    /// <summary>
    /// Rewrites the enabled flags of single-carrier bands in the .xrfver input configuration files,
    /// so that only the configured bands of the configured techs stay on.
    /// </summary>
    public class QC_Update_New_TestBands_To_CfgFile : RfTest
    {
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }

        /// <summary>
        /// Tech names from the current list, filled in TestRun before any file is edited; a tech
        /// not in it has all its bands disabled.
        /// </summary>
        private List<string> configuredTechs = new List<string>();

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int retVal = 0;
            try
            {
                string cfgPrefix = Testapplication_NSFT.GetCfgNamePrefix(device, cache);
                // Format is "Tech:band,band;Tech:band", e.g. "NR5GFR1:77,78;LTE:1,3", read under
                // the key "<prefix>_<TAG>_TechAndBandsToBeUpdated".
                string techAndBandsToBeUpdated = GetDefaultString(device, cfgPrefix + "_" + TAG + "_TechAndBandsToBeUpdated", "");
                if (String.IsNullOrEmpty(techAndBandsToBeUpdated))
                {
                    Log.Debug(TAG, "No new Tech And Bands To Be Updated.");
                    return StepResult.Passed;
                }

                Log.Debug(TAG, "New Tech And Bands To Be Updated:" + techAndBandsToBeUpdated);

                var TApp = new Testapplication_NSFT();
                TApp.SetCalTable(rfCalTable);
                TApp.SetRfTest(this);

                CalDBToRFVFSParameters cRFVFSParameter = new CalDBToRFVFSParameters();
                string defaultSourceQiaFilepath = Testapplication_NSFT.GetUnzippedQcomQiaPath();
                Log.Debug(TAG, "defaultSourceQiaFilepath:" + defaultSourceQiaFilepath);

                // A folder or single file given under this key bypasses the search through the xtt
                // file location.
                string inputConfigurationFolder = GetDefaultString(device, cfgPrefix + "_" + TAG + "_InputConfigurationFolder_Under_QualcommQIA_Folder", "");

                if (String.IsNullOrEmpty(inputConfigurationFolder))
                {
                    Log.Debug(TAG, "InputConfigurationFolder_Under_QualcommQIA_Folder path not configured, locate xtt file then search InputConfiguration folder...");
                    
                    string xttFileLocation = Testapplication_NSFT.GetAbsXttFilePath(device, cache);
                    if (string.IsNullOrEmpty(xttFileLocation))
                    {
                        throw new Exception("Xtt File Path Under QualcommQIA not confogiured in model info file.");
                    }

                    if (!Path.IsPathRooted(defaultSourceQiaFilepath))
                    {
                        xttFileLocation = Path.Combine(defaultSourceQiaFilepath, xttFileLocation);
                    }

                    // An xtt file path yields its sibling "inputConfiguration" folder; a directory
                    // path yields the folder of that name inside it.
                    if (File.Exists(xttFileLocation))
                    {
                        inputConfigurationFolder = Path.Combine(Path.GetDirectoryName(xttFileLocation), "inputConfiguration");
                    }
                    else if (Directory.Exists(xttFileLocation))
                    {
                        inputConfigurationFolder = Path.Combine(xttFileLocation, "inputConfiguration");
                    }
                    else
                    {
                        string exceptionString = "xttFileLocation:" + xttFileLocation + " is not a file or path, or not exist.";
                        Log.Error(TAG, exceptionString);
                        throw new Exception(exceptionString);
                    }
               }
               
                Log.Debug(TAG, "inputConfiguration folder:" + inputConfigurationFolder);

                string inputCfgfilePath = inputConfigurationFolder;

                // Trace for "NR5GFR1:77,78;LTE:1,3": configuredTechs becomes [NR5GFR1, LTE]. The
                // first call enables bands 77 and 78 and disables the other NR5GFR1 bands. The
                // second call does the same for LTE with 1 and 3, and techs outside the list end
                // up disabled.
                string[] techAndBandsToBeUpdatedArray = techAndBandsToBeUpdated.Split(';');
                configuredTechs = techAndBandsToBeUpdatedArray.Select(t => t.Split(':')[0]).ToList();
                foreach(string techAndBands in techAndBandsToBeUpdatedArray)
                {
                    // An entry without ':' makes the [1] index throw, which fails the whole step;
                    // files already rewritten by earlier entries stay saved.
                    string[] techAndBandsArray = techAndBands.Split(':');
                    Log.Debug(TAG, string.Format("Enable test bands {0} for Tech {1}", techAndBandsArray[1], techAndBandsArray[0]));
                    // Every entry rewrites all the files. Techs named by other entries are left
                    // as they are, so the bands of every configured tech stay enabled.
                    UpdateTestBandToInputConfigurationFile(inputCfgfilePath, techAndBandsArray[0], techAndBandsArray[1].Split(','));
                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                retVal = -1;
            }
            if (retVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        /// <summary>
        /// Accepts either one file or a folder whose top-level *.xrfver files are all processed;
        /// any other path throws. Each file is loaded, edited in memory and saved back in place.
        /// </summary>
        private void UpdateTestBandToInputConfigurationFile(string inputCfgfilePath, string techToBeTested, string[] bandsToBeTested)
        {
            Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");
            List<string> inputCfgfilePathList = new List<string>();
            if (File.Exists(inputCfgfilePath))
            {
                //single file is passed in
                inputCfgfilePathList.Add(inputCfgfilePath);
            }
            else if (Directory.Exists(inputCfgfilePath))
            {
                DirectoryInfo inputCfgfolderinfo = new DirectoryInfo(inputCfgfilePath);
                foreach (FileInfo inputCfgfile in inputCfgfolderinfo.GetFiles("*.xrfver"))
                {
                    Log.Info(TAG, "Found inputConfiguration file:" + inputCfgfile.FullName);
                    inputCfgfilePathList.Add(inputCfgfile.FullName);
                }
            }
            else
            {
                string exceptionString = "Passed in inputConfiguration param:" + inputCfgfilePath + " is not a file or path, or not exist.";
                Log.Error(TAG, exceptionString);
                throw new Exception(exceptionString);
            }


            foreach (string inputConfigurationFilePath in inputCfgfilePathList)
            {

                Log.Info(TAG, "Set test bands to inputConfiguration file:" + inputConfigurationFilePath);
                // Only single-carrier Tech elements are edited; each child of a Tech is treated as
                // a band carrying number and enabled attributes.
                string Query = "QSEQConfig/Products/Product/SingleCarrier/Tech";

                XmlDocument doc = new XmlDocument();
                doc.Load(inputConfigurationFilePath);
                XmlNodeList nodes = doc.SelectNodes(Query);
                if (nodes.Count > 0)
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        string techName = nodes[i].Attributes["name"].Value;
                        Console.WriteLine("Tech Name:" + techName);
                        foreach (XmlNode node in nodes[i].ChildNodes)
                        {
                            foreach (XmlAttribute attribute in node.Attributes)
                            {
                                Log.Info(TAG, attribute.Name + ":" + attribute.Value);
                            }
                            // "NRFR1" in the file is handled as "NR5GFR1", so the list must use
                            // NR5GFR1 to address those bands.
                            if (techName == "NRFR1")
                            {
                                techName = "NR5GFR1";
                            }
                            // Techs that are neither the one being processed nor named anywhere in
                            // the list get every band disabled; other listed techs fall through
                            // unchanged.
                            if (techName != techToBeTested && !configuredTechs.Contains(techName))
                            {
                                Log.Warning(TAG, String.Format("{0} test not confogured, will set all test bands to false.", techName));
                                node.Attributes["enabled"].Value = "false";
                            }
                            else if (techName == techToBeTested)
                            {
                                string bandNumber = node.Attributes["number"].Value;
                                // Exact string match: " 78" with a space or "n78" does not match
                                // "78", so that band is disabled.
                                if (bandsToBeTested.Contains(bandNumber))
                                {
                                    node.Attributes["enabled"].Value = "true";
                                }
                                else
                                {
                                    node.Attributes["enabled"].Value = "false";
                                }
                            }

                            //always set rx1 bool to false
                            foreach (XmlNode childNode in node.ChildNodes)
                            {
                                if (childNode.Name == "RX1")
                                {
                                    childNode.InnerText = "false";
                                }
                            }
                        }
                    }
                }

                // Saved even when no Tech nodes were found, so the file is overwritten with its
                // reparsed content.
                doc.Save(inputConfigurationFilePath);
            }


            
        }

    }
    
}
