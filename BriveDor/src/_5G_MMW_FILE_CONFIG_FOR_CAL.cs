/*
 * Prepares the Qualcomm QIA XML configuration for calibration. TestRun makes sure a QualcommQIA
 * folder exists under common storage and reads the equipment and station config paths from device
 * settings whose names start with Testapplication_NSFT.GetCfgNamePrefix. It checks that both files
 * exist under that folder and passes them to QualcommXttSetupXmlFiles_TEST; a missing or empty
 * setting throws, which the catch turns into Failed. The private helpers locate a QSEQ device
 * config file by setting or by recursive search, rewrite its pathloss database path, stylesheet
 * path and test set address, and set the CMW500 address in an equipment config.
 */
using Log = Moto.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ZendaZa;
using testapplication;


namespace BriveDor
{
    public class _5G_MMW_FILE_CONFIG_FOR_CAL : RfTest
    {
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int result = 0;

            try
            {
                // CreateDirectory returns the existing folder when it is already there, so this
                // both creates QualcommQIA on first run and yields its full path.
                string defaultSourceQiaFilepath = System.IO.Directory.CreateDirectory(Torlalio.File.CommonStorageDir + "\\QualcommQIA").FullName;
                Torlalio.Log.Debug(TAG, "defaultSourceQiaFilepath:" + defaultSourceQiaFilepath);

                QualcommXttSetupXmlFilesParameters qualcommXttSetupXmlFilesParameters = new QualcommXttSetupXmlFilesParameters();
                // The equipment config is chosen from the test set, while the QSEQ RF VFS XML is
                // not determined that way.
                qualcommXttSetupXmlFilesParameters.DetermineEquipConfigDynamiclyBasedOnTestSet = YesNoParameter.Yes;
                qualcommXttSetupXmlFilesParameters.DetermineQSEQRFVFSXMLDynamiclyBasedOnTestSet = YesNoParameter.No;

                // Setting names are built from the config prefix, so different prefixes read
                // different settings; the empty default makes an unset key fail the check below.
                string defaultEquipConfigSourceLocationUnderQIA = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_EquipConfigXmlSourceLocation_Under_QualcommQIA", "");

                // File.Exists is checked on the setting combined with the QIA folder, so a
                // relative value is checked against QualcommQIA.
                if (string.IsNullOrEmpty(defaultEquipConfigSourceLocationUnderQIA) || !System.IO.File.Exists(System.IO.Path.Combine(defaultSourceQiaFilepath, defaultEquipConfigSourceLocationUnderQIA)))
                {
                    throw new Exception("EquipConfigXmlSourceLocation_Under_QualcommQIA not configured.");
                }
                else
                {
                    Torlalio.Log.Debug(TAG, "Configured SourceStationConfigFile:" + defaultEquipConfigSourceLocationUnderQIA);
                    // Path.Combine returns the second path unchanged when it is rooted, so an
                    // absolute setting is used as given instead of under QualcommQIA.
                    string equipConfigFile = System.IO.Path.Combine(defaultSourceQiaFilepath, defaultEquipConfigSourceLocationUnderQIA);
                    // The combined path, not the raw setting, is what
                    // QualcommXttSetupXmlFiles_TEST receives.
                    qualcommXttSetupXmlFilesParameters.EquipConfigFile = equipConfigFile;
                }

                // The same lookup rules as for the equipment file apply: prefix-based name, empty
                // means missing, and existence is checked on the path combined with the QIA folder.
                string stationConfigFile = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_StationConfigXmlSourceLocation_Path_Under_QualcommQIA", "");
                if (string.IsNullOrEmpty(stationConfigFile) || !System.IO.File.Exists(System.IO.Path.Combine(defaultSourceQiaFilepath, stationConfigFile)))
                {
                    throw new Exception("SourceStationConfigFile under QIA is not configured.");
                }
                else
                {
                    Torlalio.Log.Debug(TAG, "Configured SourceStationConfigFile:" + stationConfigFile);
                    string stationConfig = System.IO.Path.Combine(defaultSourceQiaFilepath, stationConfigFile);
                    qualcommXttSetupXmlFilesParameters.StationConfigFile = stationConfig;
                }

                // Both status limits are 0.0, the value the check below counts as a pass.
                TestSpec ts = new TestSpec();
                ts.AddLimits(0.0, 0.0);
                qualcommXttSetupXmlFilesParameters.StatusSpec = ts;
                qualcommXttSetupXmlFilesParameters.TestName = TAG;

                result = Testapplication_NSFT.QualcommXttSetupXmlFiles_TEST(qualcommXttSetupXmlFilesParameters);
            }
            catch (Exception e)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                // Configuration errors thrown above land here too, so a missing file gives Failed
                // rather than an exception.
                result = -1;
            }

            if (result != 0)
            {
                return StepResult.Failed;
            }

            return StepResult.Passed;
        }

        /// <summary>
        /// Returns the configured QSEQ device config path under QualcommQIA. When none is set, it
        /// searches two directory levels above the path from GetAbsXttFilePath for .xml files whose
        /// names contain "QSEQ_DeviceConfig".
        /// </summary>
        private string GetQseqCfgFileLocation(IDevice device, ICache cache)
        {
            string cfgNamePrefix = Testapplication_NSFT.GetCfgNamePrefix(device, cache);

            string defaultSourceQiaFilepath = System.IO.Directory.CreateDirectory(Torlalio.File.CommonStorageDir + "\\QualcommQIA").FullName;

            string sourceQseqCfgFilepath = GetDefaultString(device, cfgNamePrefix + "_QSEQ_DeviceConfig_File_Path_Under_QualcommQIA", "");

            // If not configured, search one
            if (string.IsNullOrEmpty(sourceQseqCfgFilepath))
            {
                DirectoryInfo di = new DirectoryInfo(Testapplication_NSFT.GetAbsXttFilePath(device, cache)).Parent.Parent;

                Torlalio.Log.Info(TAG, "Search file under " + di.FullName);
                // Every found file is logged before the index is applied, so the log shows the
                // position each file holds.
                List<string> files = SearchFile(di.FullName, "QSEQ_DeviceConfig", ".xml");
                foreach (string file in files)
                {
                    Torlalio.Log.Info(TAG, "Found file:" + file);
                }

                if (files.Count >= 1)
                {
                    // The index is 1-based: the default 1 picks files[0] and 2 picks the second
                    // file found, while 0 or a value above the count makes the list access throw.
                    int fileIndex = GetDefault(device, "Index_Of_QSEQ_DeviceConfig_File", 1);
                    string qseqCfgFile = files[fileIndex - 1];
                    Torlalio.Log.Info(TAG, "QSEQ_DeviceConfig file will be used:" + qseqCfgFile);
                    return qseqCfgFile;
                }
                else
                {
                    // An empty search result is an error rather than a fallback.
                    throw new Exception("No QSEQ_DeviceConfig file found under " + di.FullName);
                }
            }
            else
            {
                return System.IO.Path.Combine(defaultSourceQiaFilepath, sourceQseqCfgFilepath);
            }
        }

        /// <summary>
        /// Collects the full paths of files under dir whose name contains the given text and whose
        /// extension matches, depth first, with a folder's own files before those of its
        /// subfolders. The name test is case-sensitive and the extension test is not. The extension
        /// must include the dot, as in ".xml".
        /// </summary>
        private List<string> SearchFile(string dir, string partital_file_name, string file_extension)
        {
            List<string> result = new List<string>();
            if (System.IO.Directory.Exists(dir))
            {
                DirectoryInfo O_Path = new DirectoryInfo(dir);
                foreach (FileInfo info in O_Path.GetFiles())
                {
                    Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "File:" + ((FileInfo)info).Name + ",file extension:" + ((FileInfo)info).Extension);
                    if (((FileInfo)info).Name.Contains(partital_file_name) && ((FileInfo)info).Extension.Equals(file_extension, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Add(((FileInfo)info).FullName);
                    }
                }
                foreach (DirectoryInfo info in O_Path.GetDirectories())
                {
                    result.AddRange(SearchFile(info.FullName, partital_file_name, file_extension));
                }
            }
            else
            {
                // A missing start folder throws; subfolders come from GetDirectories, so the
                // recursion visits only existing ones.
                throw new Exception(dir + " not exist.");
            }

            return result;
        }
        /// <summary>
        /// Only the first Resource node under the device group path is checked; when it is the
        /// pathloss manager, its config attribute is pointed at calDB_NET.xml in the factory test
        /// plan database folder.
        /// </summary>
        private void UpdateTestcalDbPathToQseqCfgFile(IDevice device, ICache cache, string qseqConfigFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(qseqConfigFile);

            XmlNode node = xmlDoc.SelectSingleNode("root/DeviceConfigSession/DeviceGroups/DeviceGroup/Resources/Resource");
            if (node.Attributes["name"].Value == "QSEQ_RESOURCE_PATHLOSSMANAGER")
            {
                node.Attributes["config"].Value = Path.Combine(Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan, "calDB_NET.xml");
            }
            else
            {
                // The file is still saved below even when no change was made.
                Torlalio.Log.Warning(TAG, "QSEQ_RESOURCE_PATHLOSSMANAGER in QSEQ file not found, will not set calDB path.");
            }

            //Save the document.
            xmlDoc.Save(qseqConfigFile);
        }

        /// <summary>
        /// Rewrites the file line by line: every line that contains XMLLogStyleSheet, in any case,
        /// keeps its text up to the first '&gt;' and from the last '&lt;', with styleSheetsFile
        /// placed between them.
        /// </summary>
        private void UpdateStyleSheetsPathToQseqFile(IDevice device, ICache cache, string qseqConfigFile, string styleSheetsFile)
        {
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, string.Format("Upload StyleSheets file path {0} to QSEQ Cfg file {1}", styleSheetsFile, qseqConfigFile));

            // All lines are buffered so that the reader is closed before the writer reopens and
            // truncates the same file.
            List<string> lines = new List<string>();

            // Read & Update
            using (StreamReader reader = new StreamReader(qseqConfigFile))
            {
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.ToUpper().Contains("XMLLogStyleSheet".ToUpper()))
                    {
                        // With styleSheetsFile set to new.xsl,
                        // <XMLLogStyleSheet>old.xsl</XMLLogStyleSheet> becomes
                        // <XMLLogStyleSheet>new.xsl</XMLLogStyleSheet>.
                        line = line.Substring(0, line.IndexOf(">") + 1) + styleSheetsFile + line.Substring(line.LastIndexOf("<"));
                    }
                    lines.Add(line);
                }
            }
            // Write
            using (StreamWriter writer = new StreamWriter(qseqConfigFile))
            {
                foreach (string line in lines)
                {
                    writer.WriteLine(line);
                }
            }
            Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Upload StyleSheets Location to QSEQ Cfg file done.");
        }

        /// <summary>
        /// Puts the cached test set address into the ip attribute of the first Equipment node named
        /// CMW500 and saves; if no node matches, the file is left unwritten.
        /// </summary>
        private void UpdateCmw500IpAddressInEquipCfgFile(ICache cache, string equipConfigFilePath)
        {
            //Get the Test Set IP Address
            string testSetIpAddress = cache.Read<string>("RfTestSetAddress", "");
            Torlalio.Log.Debug(TAG, string.Format("Configured test set IP address in Options {0}.", testSetIpAddress));

            // A VISA string such as "TCPIP0::<host>::inst0::INSTR" is cut to its second "::"
            // segment, "<host>"; any other value is used as read, including the empty default.
            if (testSetIpAddress.StartsWith("TCPIP0::"))
            {
                testSetIpAddress = Regex.Split(testSetIpAddress, "::", RegexOptions.IgnoreCase)[1];
                Torlalio.Log.Debug(TAG, string.Format("Using IP address {0}.", testSetIpAddress));
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(equipConfigFilePath);
            var equipNodes = xmlDoc.SelectNodes("EquipmentSet/Equipment");
            if (equipNodes.Count > 0)
            {
                for (int equipCounter = 0; equipCounter < equipNodes.Count; equipCounter++)
                {
                    // This warning is logged once for each Equipment node visited, before the name
                    // check.
                    Log.Warning(TAG, string.Format("Right now only support CMW500."));
                    if (equipNodes[equipCounter].Attributes["name"].Value == "CMW500") //hard coded tag for CMW500
                    {
                        equipNodes[equipCounter].Attributes["ip"].Value = testSetIpAddress;
                        Torlalio.Log.Debug(TAG, string.Format("Update IP address {0} to {1}.", testSetIpAddress, equipConfigFilePath));
                        xmlDoc.Save(equipConfigFilePath);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first Device element, in any DeviceGroup, whose Type text contains the
        /// configured test set type, and rewrites its first ConfigString with the cached address.
        /// The updated flag breaks out of each loop level, so at most one device changes.
        /// </summary>
        private void UpdateTestSetAddressToQseqCfgFile(IDevice device, ICache cache, string qseqConfigFile)
        {
            string testSetIpAddress = cache.Read<string>("RfTestSetAddress", "");
            Torlalio.Log.Debug(TAG, string.Format("Configured test set IP address in Options {0}, update to {1}.", testSetIpAddress, qseqConfigFile));

            if (testSetIpAddress.StartsWith("TCPIP0::"))
            {
                testSetIpAddress = Regex.Split(testSetIpAddress, "::", RegexOptions.IgnoreCase)[1];
                Torlalio.Log.Debug(TAG, string.Format("Using IP address {0}.", testSetIpAddress));
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(qseqConfigFile);
            var deviceNodes = xmlDoc.SelectNodes("root/DeviceConfigSession/DeviceGroups/DeviceGroup");

            // Defaults to "QSEQ_DEVICE_ROHDESCHWARZ_CMW"; matching uses Contains, so any Type
            // whose text includes this value also matches.
            string testSetType = GetDefaultString(device, "Test_Set_Type_In_QseqConfigXml", "QSEQ_DEVICE_ROHDESCHWARZ_CMW");

            bool updated = false;
            if (deviceNodes.Count > 0)
            {
                for (int deviceCounter = 0; deviceCounter < deviceNodes.Count; deviceCounter++)
                {
                    var childNodes = deviceNodes[deviceCounter].ChildNodes;
                    for (int childCounter = 0; childCounter < childNodes.Count; childCounter++)
                    {
                        if (childNodes[childCounter].Name == "Device")
                        {
                            var childContent = childNodes[childCounter].ChildNodes;
                            bool found = false;
                            for (int deviceTypeCounter = 0; deviceTypeCounter < childContent.Count; deviceTypeCounter++)
                            {
                                // Which TestSet
                                if (childContent[deviceTypeCounter].Name == "Type" && childContent[deviceTypeCounter].InnerText.Contains(testSetType))
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                            {
                                for (int deviceTypeCounter = 0; deviceTypeCounter < childContent.Count; deviceTypeCounter++)
                                {
                                    // Update test set IP address.
                                    if (childContent[deviceTypeCounter].Name == "ConfigString")
                                    {
                                        string newIpAddress = string.Empty;
                                        // Text from the first '|' onward is kept, so
                                        // "VISA=TCPIP0::<old>::inst0::INSTR|opts" becomes
                                        // "VISA=TCPIP0::<new>::inst0::INSTR|opts"; without a '|',
                                        // only the VISA string is written.
                                        if (childContent[deviceTypeCounter].InnerText.Contains("|"))
                                        {
                                            int position = childContent[deviceTypeCounter].InnerText.IndexOf("|");
                                            newIpAddress = "VISA=TCPIP0::" + testSetIpAddress + "::inst0::INSTR" + childContent[deviceTypeCounter].InnerText.Substring(position);
                                        }
                                        else
                                        {
                                            newIpAddress = "VISA=TCPIP0::" + testSetIpAddress + "::inst0::INSTR";
                                        }

                                        childContent[deviceTypeCounter].InnerText = newIpAddress;
                                        updated = true;
                                        break;
                                    }
                                }
                            }

                            if (updated) break;
                        }
                        if (updated) break;
                    }
                    if (updated) break;
                }
            }

            // The document is saved below whether or not a node was updated, with an error logged
            // when nothing matched.
            if (updated)
            {
                Torlalio.Log.Debug(TAG, string.Format("Found Correct Node to update test set IP address for {0}.", testSetType));
            }
            else
            {
                Torlalio.Log.Error(TAG, string.Format("Not Found Correct Node to update test set IP address for {0}.", testSetType));
            }

            //Save the document.
            xmlDoc.Save(qseqConfigFile);
            Torlalio.Log.Debug(TAG, string.Format("Update test set IP address {0} to {1} done.", testSetIpAddress, qseqConfigFile));
        }
    }
}
