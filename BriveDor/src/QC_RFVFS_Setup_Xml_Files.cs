/*
 * Prepares the test-sequence, equipment and station configuration XML files, then passes their
 * paths to an external setup routine that decides the step result. TestRun finds the sequence
 * config file and rewrites it in place: first its stylesheet path, then, if the settings allow,
 * its test-set address and calibration database path. Each of these update methods loads and saves
 * the file itself, so each one sees the edits made before it. TestRun then turns the equipment and
 * station config settings into absolute paths under the unzipped directory. It fills the parameter
 * object and calls Testapplication_NSFT.QualcommXttSetupXmlFiles_TEST. A zero return gives Passed;
 * any other code, or any exception, gives Failed.
 */
using Log = Moto.Log;
using System;
using System.Collections.Generic;
using ZendaZa;
using BriveDor;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace BriveDor
{
    /// <summary>
    /// Set up the QSEQ, equipment and station config XML files
    /// before the Qualcomm test is executed.
    /// </summary>
    public class QC_RFVFS_Setup_Xml_Files : RfTest
    {
        /// <summary>
        /// Get the class name
        /// </summary>
        protected string TAG
        {
            get
            {
                // Uses the runtime type, so a derived class logs under its own full name instead
                // of this one.
                return this.GetType().FullName;
            }
        }
        /// <summary>
        /// The real test action performed
        /// </summary>
        /// <param name="device">IDevice information to be logged.</param>
        /// <param name="cache">Cache holds the data to be logged.</param>
        /// <returns>StepResult if test will pass, fail or abort.</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Stays 0 only if the setup call returns 0; the catch block forces it to -1.
            int error = 0;
            try
            {
                /////////////////////////////////////////////////////////////////////
                //Setup to be used to call internal method for actual test.
                QualcommXttSetupXmlFilesParameters setupXmlParameters = new QualcommXttSetupXmlFilesParameters();
                // Fixed to No here; the equipment config path, when configured, is filled in
                // explicitly further down.
                setupXmlParameters.DetermineEquipConfigDynamiclyBasedOnTestSet = YesNoParameter.No;
                //Local PC test app installation location.
                // e.g. D:\UnZipped
                string unZippedQcomDir = Testapplication_NSFT.GetUnzippedQcomQiaPath();

                ///////////////////////////////////////////////////////////////////////////////////////
                //Copy source qseq file under unzipped location according to qseqCfgFileRelocation.
                //Update IP address and calDB path according to user option.
                string SourceQseqFile = Testapplication_NSFT.GetQseqCfgFileAbsLocation(device, cache,this);
                Log.Debug(TAG, "Configured SourceQseqConfigFile:" + SourceQseqFile);
                // For example, an unzipped directory of D:\UnZipped gives
                // D:\UnZipped\Qualcomm\StyleSheets\HTML_QDART_Combined.xsl.
                string qdartStyleSheetsFilePath = Path.Combine(unZippedQcomDir, "Qualcomm\\StyleSheets\\HTML_QDART_Combined.xsl");

                // If the file is missing, the exception below is caught at the end of TestRun and
                // the step fails before any other file is touched.
                if (File.Exists(SourceQseqFile))
                {

                    // Always runs, and runs before the XML-based edits. It rewrites the file as
                    // plain text, and the later methods reload that edited file.
                    UpdateStyleSheetsPathToQseqFile(device, cache, SourceQseqFile, qdartStyleSheetsFilePath);
                    // The setting defaults to true, so when it is absent the address is
                    // overwritten.
                    if (GetDefault(device, "Overwrite_VisaAddress_To_SourceQseqConfigFile_true_false", true))
                    {
                        //Instead of USB, need FNN IP address to connect test set.
                        UpdateTestSetAddressToQseqCfgFile(device, cache, SourceQseqFile);
                    }
                    if (GetDefault(device, "Overwrite_calDbPath_To_SourceQseqConfigFile_true_false", true))
                    {
                        UpdateTestcalDbPathToQseqCfgFile(device, cache, SourceQseqFile);
                    }
                }
                else
                {
                    throw new Exception(SourceQseqFile + " not exist!");
                }

                ///////////////////////////////////////////////////////////////////////////////////
                //Set up EquipConfig.xml file path.
                string SourceEquipConfigFile = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device,cache) + "_EquipConfigXmlSourceLocation_Under_QualcommQIA", "");
                // An empty setting leaves EquipConfigFile unset and only logs a warning; the step
                // goes on.
                if (string.IsNullOrEmpty(SourceEquipConfigFile))
                {
                    Log.Warning(TAG, "EquipConfigXmlSourceLocation_Under_QualcommQIA not configured.");
                }
                else
                {
                    Log.Debug(TAG, "Configured SourceStationConfigFile:" + SourceEquipConfigFile);
                    //SourceEquipConfigFile could be relative location or absolute location.
                    if (Path.IsPathRooted(SourceEquipConfigFile))
                    {
                        setupXmlParameters.EquipConfigFile = SourceEquipConfigFile;
                    }
                    else
                    {
                        // A relative setting such as "Cfg\EquipConfig.xml" becomes
                        // D:\UnZipped\Cfg\EquipConfig.xml.
                        setupXmlParameters.EquipConfigFile = Path.Combine(unZippedQcomDir, SourceEquipConfigFile);
                    }
                }

                // The setting key is built from the configuration name prefix, so each prefix can
                // point to its own station config file.
                string sourceStationConfigFileRelocation = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device,cache) + "_SourceStationConfigFile_Path_Under_QualcommQIA", "");
                Log.Debug(TAG, "Configured StationConfigFile:" + sourceStationConfigFileRelocation);

                string SourceStationConfigFile;
                if (string.IsNullOrEmpty(sourceStationConfigFileRelocation))
                {
                    // Used only when no station config path is configured; the directory is
                    // searched for stationconfig .xml files.
                    List<string> myList = Testapplication_NSFT.SearchFile(unZippedQcomDir, "stationconfig", ".xml", true);
                    if (myList.Count > 0)
                    {
                        Log.Info(TAG, "Multiple stationconfig.xml file found,use first one as default one.");
                        // StationConfigFileIndex defaults to 0, which picks the first match. An
                        // index at or beyond the match count throws; the catch block turns that
                        // into Failed.
                        SourceStationConfigFile = myList[GetDefault(device, "StationConfigFileIndex", 0)];
                    }
                    else
                    {
                        throw new Exception("stationconfig.xml file not found!");
                    }
                }
                else
                {
                    if (Path.IsPathRooted(sourceStationConfigFileRelocation))
                    {
                        SourceStationConfigFile = sourceStationConfigFileRelocation;
                    }
                    else
                    {
                        SourceStationConfigFile = Path.Combine(unZippedQcomDir, sourceStationConfigFileRelocation);
                    }
                }
                Log.Debug(TAG, "Final StationConfigFile:" + SourceStationConfigFile);
                setupXmlParameters.StationConfigFile = SourceStationConfigFile;

                ////////////////////////////////////////////////////////////////////////
                TestSpec defaultSpec = new TestSpec();
                defaultSpec.AddLimits(0, 0);
                setupXmlParameters.StatusSpec = defaultSpec;

                // Test Name.
                setupXmlParameters.TestName = TAG;
                ////////////////////call actual test execution///////////////
                error = Testapplication_NSFT.QualcommXttSetupXmlFiles_TEST(setupXmlParameters);

            }
            catch (Exception e)
            {
                // The caller sees only Failed; the message and stack trace go to the debug log.
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                error = -1;
            }
            // Any nonzero value, either a code returned by the setup call or -1 from an exception,
            // fails the step.
            if (error == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        /// <summary>
        /// Loads the sequence config as XML and checks the first Resource node on the fixed path.
        /// Only if its name is the path-loss manager resource does it point the config attribute at
        /// calDB_NET.xml under the default database location. The file is saved whether or not it
        /// was changed.
        /// </summary>
        private void UpdateTestcalDbPathToQseqCfgFile(IDevice device, ICache cache, string qseqConfigFile)
        {
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(qseqConfigFile);

            // SelectSingleNode returns the first match in document order, so only the first
            // Resource of the first DeviceGroup is examined.
            XmlNode node = xmlDoc.SelectSingleNode("root/DeviceConfigSession/DeviceGroups/DeviceGroup/Resources/Resource");
            if (node.Attributes["name"].Value == "QSEQ_RESOURCE_PATHLOSSMANAGER")
            {
                // The path is built from DefaultDatabaseLocationInFactoryTestPlan and the fixed
                // file name calDB_NET.xml, whatever the old config value was.
                node.Attributes["config"].Value = Path.Combine(Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan, "calDB_NET.xml");
            }
            else
            {
                Log.Warning(TAG, "QSEQ_RESOURCE_PATHLOSSMANAGER in QSEQ file not found, will not set calDB path.");
            }

            xmlDoc.Save(qseqConfigFile);
        }

        /// <summary>
        /// Edits the file as text, line by line, rather than as XML. All lines are read and the
        /// reader is closed before the writer opens the same path, because opening the writer
        /// truncates the file.
        /// </summary>
        private void UpdateStyleSheetsPathToQseqFile(IDevice device, ICache cache, string qseqConfigFile,string styleSheetsFile)
        {
            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod().Name,
                string.Format("Upload StyleSheets file path {0} to QSEQ Cfg file {1}",styleSheetsFile,qseqConfigFile)
                );

            List<string> lines = new List<string>();

            using (StreamReader sr = new StreamReader(qseqConfigFile))
            {
                String line = string.Empty;
                while ((line = sr.ReadLine()) != null)
                {
                    // Case-insensitive match of the tag name anywhere in the line.
                    if (line.ToUpper().Contains("XMLLogStyleSheet".ToUpper()))
                    {
                        // Keeps the text up to the first '>' and from the last '<'. For example,
                        // "<XMLLogStyleSheet>old.xsl</XMLLogStyleSheet>" becomes
                        // "<XMLLogStyleSheet>" + new path + "</XMLLogStyleSheet>". This needs the
                        // opening and closing tags on the same line.
                        line = line.Substring(0, line.IndexOf(">") + 1) + styleSheetsFile + line.Substring(line.LastIndexOf("<"));
                    }

                    lines.Add(line);
                }
            }

            // Rewrites every line, changed or not; WriteLine ends each one with
            // Environment.NewLine.
            using (StreamWriter file = new StreamWriter(qseqConfigFile))
            {
                foreach (var line in lines)
                {
                    file.WriteLine(line);
                }
            }

            Log.Info(System.Reflection.MethodInfo.GetCurrentMethod().Name, "Upload StyleSheets Location to QSEQ Cfg file done.");
        }

        /// <summary>
        /// Takes the test-set address from the cache and strips it down to the host when it is in
        /// VISA form. It then finds the first Device, in any DeviceGroup, whose Type contains the
        /// configured type string and rebuilds that device's ConfigString with the new host. The
        /// file is saved even when no device matched.
        /// </summary>
        private void UpdateTestSetAddressToQseqCfgFile(IDevice device, ICache cache, string qseqConfigFile)
        {

            // An empty cache entry is not rejected; it simply produces an empty host in the
            // rebuilt string.
            string testSetAddress = cache.Read<string>("RfTestSetAddress", string.Empty);
            Log.Debug(TAG, string.Format("Configured test set IP address in Options {0}, update to {1}.",testSetAddress,qseqConfigFile));
            // "TCPIP0::host::inst0::INSTR" splits on "::" into [TCPIP0, host, inst0, INSTR], and
            // element 1 is kept. A value without that exact prefix is used as it is.
            if (testSetAddress.StartsWith("TCPIP0::"))
            {
                testSetAddress = Regex.Split(testSetAddress, "::", RegexOptions.IgnoreCase)[1];
                Log.Debug(TAG, string.Format("Using IP address {0}.", testSetAddress));
            }

            //<DeviceGroups>
            //    <DeviceGroup id="0" name="CMW">
            //        <Globals>
            //            <Variable Name="RF_PAYLOAD">
            //            </Variable>
            //        </Globals>
            //        <Resources>
            //            <Resource name="QSEQ_RESOURCE_PATHLOSSMANAGER" config="dataFiles/Qualcomm/QSEQ/Scripts/LTE_UarfcnRange/calDB_NET.xml">
            //                <Globals>
            //                </Globals>
            //            </Resource>
            //        </Resources>
            //        <Devices>
            //            <Device name="CMW_0">
            //                <Type>QSEQ_DEVICE_ROHDESCHWARZ_CMW</Type>
            //                <ConfigString>VISA=TCPIP0::10.42.0.249::inst0::INSTR</ConfigString>
            //                <GroupID>0</GroupID>
            //                <Globals>
            //                </Globals>
            //                <device_dll_name>QseqMetavisd.dll</device_dll_name>
            //            </Device>

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(qseqConfigFile);

            // Every DeviceGroup is a candidate; the loops below stop at the first update.
            XmlNodeList deviceGroups = xmlDoc.SelectNodes("root/DeviceConfigSession/DeviceGroups/DeviceGroup");

            // Matched with Contains, so this value may be just part of the Type text.
            string testSetType = GetDefaultString(device, "Test_Set_Type_In_QseqConfigXml", "QSEQ_DEVICE_ROHDESCHWARZ_CMW");

            bool nodeUpdated = false;
            if (deviceGroups.Count > 0)
            {
                for (int i = 0; i < deviceGroups.Count; i++)
                {
                    // The union selects Device elements placed directly under the group as well as
                    // those under a Devices element.
                    XmlNodeList nList = deviceGroups[i].SelectNodes("Device | Devices/Device");
                    for (int j = 0; j < nList.Count; j++)
                    {
                        if (nList[j].Name == "Device")
                        {
                            XmlNodeList deviceList = nList[j].ChildNodes;
                            bool foundIt = false;
                            for (int k = 0; k < deviceList.Count; k++)
                            {
                                // The first Type child that contains the configured string is
                                // enough to select this device.
                                if (deviceList[k].Name == "Type" && deviceList[k].InnerText.Contains(testSetType))
                                {
                                    foundIt = true;
                                    break;
                                }
                            }

                            if (foundIt)
                            {
                                // Only the first ConfigString child of the matched device is
                                // rewritten.
                                for (int k = 0; k < deviceList.Count; k++)
                                {
                                    if (deviceList[k].Name == "ConfigString")
                                    {
                                        string newConfigString = string.Empty;
                                        //Only update part to IP address. So need to find "|" to find the rest part.
                                        //    <ConfigString>VISA=TCPIP0::10.42.0.249::inst0::INSTR</ConfigString>
                                        if (deviceList[k].InnerText.Contains("|"))
                                        {
                                            // Everything from the first '|' is kept.
                                            // "VISA=TCPIP0::old::inst0::INSTR|RMTTYP=TCPDIRECT"
                                            // becomes
                                            // "VISA=TCPIP0::new::inst0::INSTR|RMTTYP=TCPDIRECT".
                                            // The part before the pipe is rebuilt, not patched.
                                            int positionOfPipe = deviceList[k].InnerText.IndexOf("|");
                                            //    <ConfigString>VISA=TCPIP0::10.42.0.249::inst0::INSTR|RMTTYP=TCPDIRECT|PROMPTS=OFF|LLOG=CMW.log</ConfigString>
                                            newConfigString = "VISA=TCPIP0::" + testSetAddress + "::inst0::INSTR" + deviceList[k].InnerText.Substring(positionOfPipe);
                                        }
                                        else
                                        {
                                            // With no pipe, the whole ConfigString is replaced by
                                            // the VISA resource string.
                                            newConfigString = "VISA=TCPIP0::" + testSetAddress + "::inst0::INSTR";
                                        }

                                        deviceList[k].InnerText = newConfigString;
                                        nodeUpdated = true;
                                        break;
                                    }
                                }
                            }

                            // This and the two checks below carry the break out through each
                            // enclosing loop, so at most one device is updated.
                            if (nodeUpdated)
                            {
                                break;
                            }
                        }
                        if (nodeUpdated)
                        {
                            break;
                        }
                    }
                    if (nodeUpdated)
                    {
                        break;
                    }
                }
            }
            if (nodeUpdated)
            {
                Log.Debug(TAG, string.Format("Found Correct Node to update test set IP address for {0}.", testSetType));
            }
            else
            {
                // A missing device is only logged; nothing is thrown, the file is still saved and
                // TestRun carries on.
                Log.Error(TAG, string.Format("Not Found Correct Node to update test set IP address for {0}.", testSetType));
            }

            // Saves the file in both branches, so it is written back even when nothing was
            // changed.
            xmlDoc.Save(qseqConfigFile);

            Log.Debug(TAG, string.Format("Update test set IP address {0} to {1} done.", testSetAddress, qseqConfigFile));

        }

    }
}
