/*
 * Loads RF default packages, checks calibration database entries and writes path labels into an
 * XTR test record, each offered as a test step that logs a header, runs its work in a try block,
 * turns any exception into a result code through ExceptionHandler, lets EvalAndLogResults set the
 * final result and logs a footer. zDefinedRfParamManager_TEST picks a .def_zip package and hands
 * it to loadDefinedZipFile, which extracts it under the common storage folder. ResolveUnpackedPath
 * keeps every extracted file inside the parameter folder, and a preserved global DEFAULT_FILE
 * entry lets a repeated load reuse files already on disk. CalDBToRFVFS_TEST builds a config name
 * for each tech and path, requires CheckifinCalDB to find it, then has AdditeminRFVFS rewrite the
 * matching SegmentGroup labels in the XTR file. CalinfoToCalDB_TEST converts a Calinfo file and
 * stores it at a CalDB path, and NvManagerInit_TEST passes a .def_zip name on to loadDefZipFile.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;
using Pritatro.NexTestEquipment.QualcommQIA;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Test step that chooses an RF default package and loads it. It returns 0 when loading
        /// succeeds and otherwise the code from ExceptionHandler, in both cases as written back by
        /// EvalAndLogResults. A load that returns false is turned into a thrown exception, so it
        /// takes the same failure path as any other error.
        /// </summary>
        public int zDefinedRfParamManager_TEST(zDefinedRfParamManagerParameters parameters)
        {
            // result stays 0 unless the catch replaces it; exceptionReason stays empty on success
            // and is passed on to EvalAndLogResults either way.
            int result = 0;
            string exceptionReason = string.Empty;
            string fileName = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // With prompting on, the operator must pick a file; otherwise the package name
                // comes straight from the parameters.
                if (parameters.promptToOverrideDefault)
                {
                    OpenFileDialog openFileDialog1 = null;
                    // A new dialog is built on each pass and shown again until the operator
                    // confirms with OK. Cancelling or closing it just reopens the dialog, so the
                    // step cannot go on without a selection.
                    do
                    {
                        openFileDialog1 = new OpenFileDialog();
                        openFileDialog1.InitialDirectory = "c:\\";
                        openFileDialog1.Filter = "NV Default files (*.def_zip)|*.def_zip|All files (*.*)|*.*";
                        openFileDialog1.FilterIndex = 1;
                        // RestoreDirectory puts the process's current directory back after the
                        // dialog closes, so picking a file does not change where relative paths
                        // resolve.
                        openFileDialog1.RestoreDirectory = true;
                    } while (openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK);
                    // FileName here is the full path chosen in the dialog.
                    fileName = openFileDialog1.FileName;
                }
                else
                {
                    fileName = parameters.RfDefaultFileName;
                }

                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "Loading default file '" + fileName + "'...", TraceEventType.Information);
                // The package is opened from the RFDefaultFiles folder under common storage,
                // built from fileName. For example, a name "x.def_zip" gives
                // "<CommonStorageDir>\RFDefaultFiles\x.def_zip". A full path is used as it is.
                string zipFilePath = Path.Combine(Path.Combine(Moto.File.CommonStorageDir, "RFDefaultFiles"), fileName);
                // A false return, for example when the file does not exist, becomes an exception
                // with code -1, so the catch below produces the result.
                if (!loadDefinedZipFile(zipFilePath, parameters))
                {
                    throw new TestApplicationException(-1, string.Format("load Defined RF Default File Failed"), TraceEventType.Error);
                }
            }
            catch (Exception ex)
            {
                // ExceptionHandler returns the result code and fills exceptionReason for the log.
                result = Testapplication_NSFT.ExceptionHandler(ex, out exceptionReason);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, exceptionReason);

            // The footer logs the result after evaluation.
            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());
            return result;
        }

        /// <summary>
        /// Extracts a zip package read through System.IO.Packaging into CommonStorageDir\ParamName
        /// in two passes. The first pass writes the zpackagecontents.xml manifest, which is then
        /// deserialized into a contents class. The second pass writes every other part, each of
        /// which must match exactly one manifest entry by UnpackedLocation and have the byte size
        /// that entry records. Returns true only if the file exists, nothing throws and every
        /// extracted part's size matches. Errors are logged and returned as false, never thrown.
        /// </summary>
        private bool loadDefinedZipFile(string fileName, zDefinedRfParamManagerParameters parameters)
        {
            string unzippedFilePath = string.Empty;
            string xmlfile = string.Empty;
            zDefinedPackageContents.zDefinedPackageContentsClass xmlOutClass;
            // isLoadDefFile turns false when the preserved DEFAULT_FILE entry equals this path.
            // Files that already exist on disk are then kept instead of extracted again, while
            // missing ones are still written.
            bool isLoadDefFile = true;
            string CurrentLoadedDefFile = null;
            // loadDefSucc starts true and only turns false on a size mismatch or an exception.
            bool loadDefSucc = true;

            try
            {
                // The preserved data bank holds the path of the last package loaded successfully.
                // string.Equals is an exact, case-sensitive match, so the same file given with
                // other casing or another path form is extracted again.
                if (testapplication.Testapplication.GlobalDataBankPreserved.TryGetValue<string>("DEFAULT_FILE", out CurrentLoadedDefFile))
                {
                    if (CurrentLoadedDefFile.Equals(fileName))
                    {
                        isLoadDefFile = false;
                    }
                }
                else
                {
                    CurrentLoadedDefFile = fileName;
                }

                // A missing package is logged and reported as false before anything on disk is
                // touched.
                if (!File.Exists(fileName))
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "default '" + fileName + "' isn't exist", TraceEventType.Information);
                    return false;
                }
                // The package is opened read-only, and the using block closes it even when
                // extraction throws.
                using (Package package = Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    // First pass: find only the manifest part and write it out, stopping at the
                    // first match.
                    foreach (PackagePart part in package.GetParts())
                    {
                        // Only the last segment of the part URI is kept and then unescaped. For
                        // example, a part '/data/My%20File.bin' becomes 'My File.bin'; any folder
                        // in the part URI is dropped.
                        unzippedFilePath = part.Uri.OriginalString.Substring(part.Uri.OriginalString.LastIndexOf("/") + 1);
                        unzippedFilePath = Uri.UnescapeDataString(unzippedFilePath);
                        // The name is lower-cased before comparing, so the manifest is found in
                        // any casing.
                        if (Path.GetFileName(unzippedFilePath).ToLower() == "zpackagecontents.xml")
                        {
                            Directory.CreateDirectory(Moto.File.CommonStorageDir + "\\");
                            // ParamFilepath receives the full path of the parameter folder. It is
                            // set as soon as the manifest is found, even if the rest of the load
                            // fails later.
                            ParamFilepath = Directory.CreateDirectory(Moto.File.CommonStorageDir + "\\" + parameters.ParamName).FullName;
                            // The manifest goes into the parameter folder; ResolveUnpackedPath
                            // throws if the name would land outside it.
                            xmlfile = ResolveUnpackedPath(Moto.File.CommonStorageDir + "\\" + parameters.ParamName, unzippedFilePath);
                            // When this package was already loaded and its manifest is still on
                            // disk, the old copy is kept and read below.
                            if (!isLoadDefFile && File.Exists(xmlfile))
                                break;

                            // The old file is deleted first because File.OpenWrite does not
                            // truncate, and a shorter new file would otherwise keep trailing bytes
                            // from the old one.
                            if (File.Exists(xmlfile))
                            {
                                File.Delete(xmlfile);
                            }
                            using (Stream source = part.GetStream(FileMode.Open, FileAccess.Read))
                            {
                                using (Stream target = File.OpenWrite(xmlfile))
                                {
                                    // Copies in 4096-byte chunks; Read returns 0 only at the end
                                    // of the stream.
                                    byte[] buffer = new byte[4096];
                                    int read;
                                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        target.Write(buffer, 0, read);
                                    }
                                }
                            }
                            // Only the first manifest part is used.
                            break;
                        }
                    }

                    // If no manifest part was found, xmlfile is still empty, opening it throws and
                    // the catch returns false.
                    XmlSerializer mySerializerClassType = new XmlSerializer(typeof(zDefinedPackageContents.zDefinedPackageContentsClass));
                    // Reading the manifest from disk, not from the part stream, means a kept
                    // manifest from an earlier load is read the same way as a fresh one.
                    using (System.IO.FileStream myFileStream = new System.IO.FileStream(xmlfile, System.IO.FileMode.Open))
                    {
                        xmlOutClass = (zDefinedPackageContents.zDefinedPackageContentsClass)mySerializerClassType.Deserialize(myFileStream);
                    }

                    // Second pass: every part except the manifest is matched to its manifest entry
                    // and extracted.
                    foreach (PackagePart part in package.GetParts())
                    {
                        unzippedFilePath = part.Uri.OriginalString.Substring(part.Uri.OriginalString.LastIndexOf("/") + 1);
                        unzippedFilePath = Uri.UnescapeDataString(unzippedFilePath);
                        // The manifest is skipped here, again in any casing.
                        if (Path.GetFileName(unzippedFilePath).ToLower() != "zpackagecontents.xml")
                        {
                            // Single throws when no entry or more than one entry has this
                            // UnpackedLocation, so a part missing from the manifest fails the
                            // whole load through the catch. The match is exact and case-sensitive.
                            zDefinedPackageContents.PackageItem item = xmlOutClass.Contents.Values.Single(x => x.UnpackedLocation.Equals(unzippedFilePath));
                            // Target paths are resolved against the same parameter folder as the
                            // manifest and checked to stay inside it.
                            string targetPath = ResolveUnpackedPath(Moto.File.CommonStorageDir + "\\" + parameters.ParamName, item.UnpackedLocation);
                            bool isDefFileExist = false;
                            // A part is skipped only when the package matches the preserved one
                            // and the file is already present; skipped files are not size-checked.
                            if (!isLoadDefFile && File.Exists(targetPath))
                                isDefFileExist = true;

                            if (!isDefFileExist)
                            {
                                using (Stream source = part.GetStream(FileMode.Open, FileAccess.Read))
                                {
                                    // The parent folder is everything before the last backslash of
                                    // the resolved path, and it is created if needed.
                                    string dir = targetPath;
                                    dir = dir.Substring(0, dir.LastIndexOf("\\"));
                                    (Directory.CreateDirectory(dir)).ToString();
                                    // Deleted first for the same reason as the manifest:
                                    // File.OpenWrite keeps old bytes past the end of the new data.
                                    if (File.Exists(targetPath))
                                    {
                                        File.Delete(targetPath);
                                    }
                                    // filesize counts the bytes actually copied, for comparison
                                    // with the manifest's ByteSize; as an int it counts up to
                                    // 2,147,483,647 bytes.
                                    int filesize = 0;
                                    using (Stream target = File.OpenWrite(targetPath))
                                    {
                                        byte[] buffer = new byte[4096];
                                        int read;
                                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                                        {
                                            target.Write(buffer, 0, read);
                                            filesize += read;
                                        }
                                    }
                                    // A mismatch, for example 4000 bytes written where the
                                    // manifest says 4096, stops the second pass. Parts after it
                                    // are not extracted, and the DEFAULT_FILE entry is set to
                                    // empty below.
                                    if (filesize != item.ByteSize)
                                    {
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "unZip default Failed'" + item.UnpackedLocation + "' file size is not " + item.ByteSize, TraceEventType.Information);
                                        loadDefSucc = false;
                                        break;     // this download is faied, so the default file may be wrong
                                    }
                                }
                            }

                        }
                    }
                    package.Close();
                    // The path is stored only after both passes finish without an exception and
                    // every size matched; otherwise the entry is cleared. A later call with the
                    // same path then reuses the files already on disk.
                    testapplication.Testapplication.GlobalDataBankPreserved.Deposit("DEFAULT_FILE", loadDefSucc ? fileName : string.Empty);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing or duplicate manifest entry, a path outside the
                // parameter folder or an I/O error, is logged and reported as false. The
                // DEFAULT_FILE entry is then left as it was, because the Deposit call is never
                // reached.
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "unZip default Exception " + ex.Message, TraceEventType.Information);
                loadDefSucc = false;
            }

            return loadDefSucc;
        }

        /// <summary>
        /// Returns the absolute path of relativePath under baseDir and throws IOException when that
        /// path leaves baseDir. Both paths go through Path.GetFullPath, so '..' segments are
        /// resolved before the check. For example, baseDir 'C:\S\P' with '..\x.bin' gives
        /// 'C:\S\x.bin', which does not start with 'C:\S\P\' and throws.
        /// </summary>
        private static string ResolveUnpackedPath(string baseDir, string relativePath)
        {
            // The trailing separator makes the prefix test match whole folder names: 'C:\S\P2\a'
            // starts with 'C:\S\P' but not with 'C:\S\P\'. The comparison ignores case.
            string basePath = Path.GetFullPath(baseDir).TrimEnd('\\', '/') + "\\";
            string fullPath = Path.GetFullPath(baseDir + "\\" + relativePath);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Unpacked location '" + relativePath + "' is outside the parameter folder");
            }
            return fullPath;
        }

        /// <summary>
        /// Search CalDB_NET file for CalConfig item by name.   If not found throw exception
        /// </summary>
        /// <param name="CalDBpath">path of the CalDB_NET file</param>
        /// <param name="configname">name of the CalConfig item to look for</param>
        public static int CheckifinCalDB(string CalDBpath, string configname)
        {

            // result is never changed, so a successful lookup returns 0; every failure is
            // signalled by an exception instead.
            int result = 0;
            string exceptionReason = string.Empty;
            XmlDocument XmlDoc = new XmlDocument();

            // A missing file throws FileNotFound. An existing file without the name throws
            // ItemNotFoundInCalDB_NETFile, whether it has no CalConfig elements at all or only
            // other names.
            if (File.Exists(CalDBpath))
            {
                XmlDoc.Load(CalDBpath);
                // The path is relative to the document, so only CalConfig elements directly under
                // a root element named CalibrationData are searched.
                XmlNodeList nodes = XmlDoc.SelectNodes("CalibrationData/CalConfig");
                if (nodes.Count > 0)
                {
                    for (int k = 0; k < nodes.Count; k++)
                    {
                        // Names are compared with ==, an exact, case-sensitive match, and the
                        // first match returns.
                        if (nodes[k].Attributes["name"].Value == configname)
                        {
                            return result;
                        }
                    }
                    // did not find the config item
                    throw new TestApplicationException
                        (TestAppErrorCode.ItemNotFoundInCalDB_NETFile, string.Format("CalDB_NET file'{0}' did not contain the '{1}' item.  Test will fail",
                            CalDBpath, configname), TraceEventType.Error);
                }
                else
                {  // did not find the config item
                    throw new TestApplicationException
                        (TestAppErrorCode.ItemNotFoundInCalDB_NETFile, string.Format("CalDB_NET file'{0}' did not contain the '{1}' item.  Test will fail",
                            CalDBpath, configname), TraceEventType.Error);
                }
            }
            else
            {
                throw new TestApplicationException
                    (TestAppErrorCode.FileNotFound, string.Format("CalDB_NET file'{0}' did not found.  Test will fail",
                        CalDBpath), TraceEventType.Error);
            }
        }

        /// <summary>
        /// Search xtrfile for the tech and pathname, and apppend the config name to the FL and RL lists as required.
        /// </summary>
        public static int AdditeminRFVFS(string Xtrfilepath, string configname)
        {

            // result is never changed; the method returns 0 and reports a missing file by
            // throwing.
            int result = 0;
            string exceptionReason = string.Empty;
            XmlDocument XmlDoc = new XmlDocument();

            // The XTR file is loaded, edited in memory and saved back to the same path at the end,
            // even when no branch below changes anything.
            if (File.Exists(Xtrfilepath))
            {
                XmlDoc.Load(Xtrfilepath);
                // If no SegmentGroup elements exist, nothing is edited but the file is still
                // saved.
                XmlNodeList nodes = XmlDoc.SelectNodes("QSEQTestRecord/SegmentGroups/SegmentGroup");
                if (nodes.Count > 0)
                {
                    // configname selects at most one tech branch, checked in this order with a
                    // hyphen on each side; for example, 'x-LTE-y' picks LTE. Because of the
                    // hyphens, '-WCDMA-' and '-TDSCDMA-' do not contain '-CDMA-', so those names
                    // reach their own branches. A name matching none of them leaves the document
                    // unchanged.
                    if (configname.Contains("-LTE-"))
                    {
                        // Each tech branch runs two loops over the same groups. The first removes
                        // every Attribute whose name contains '_PATH_' from the target group's
                        // Attributes lists, and the second appends the new labels. Every new label
                        // name contains '_PATH_' as well, so calling this again for the same tech
                        // replaces the labels instead of adding a second set.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("LTE_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        // ChildNodes is a live list, so removing a child shifts
                                        // the later ones down by one, and temp-- makes the loop
                                        // revisit the same index. With children [A_PATH_1,
                                        // B_PATH_2, C], A is removed at index 0, B moves to index
                                        // 0 and is removed next, and C, now at index 0, is kept.
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            // This is a substring test, so any name containing
                                            // '_PATH_' anywhere is removed, not only labels this
                                            // method appended.
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }

                                }
                            } //if (e0.GetAttribute("ID").Equals("LTE_Init"))
                        } // foreach (XmlNode node in nodes)
                        
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("LTE_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        // One label is appended to each Attributes list in the
                                        // group, so a group with several algorithms gets one label
                                        // per algorithm, each holding the full config name as
                                        // text.
                                        XmlElement lte_label = XmlDoc.CreateElement("Attribute");
                                        lte_label.SetAttribute("name", "LTE_PATH_LABEL");
                                        lte_label.SetAttribute("enabled", "true");
                                        lte_label.InnerText = configname;
                                        item.AppendChild(lte_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='LTE_PATH_LABEL' " + configname + " into SegmentGroup ID='LTE_Init'",
                                            TraceEventType.Information);
                                    }
                                }
                            } //if (e0.GetAttribute("ID").Equals("LTE_Init"))
                        } // foreach (XmlNode node in nodes)
                    } //if (configname.Contains("-LTE-"))
                    else if (configname.Contains("-CDMA-"))
                    {
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("CDMA_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // CDMA follows the same clear-then-append pattern but appends two labels,
                        // _FL and _RL.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("CDMA_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        // Both the _FL and the _RL label carry the same config
                                        // name.
                                        XmlElement cdma_fl_label = XmlDoc.CreateElement("Attribute");
                                        cdma_fl_label.SetAttribute("name", "CDMA_PATH_LABEL_FL");
                                        cdma_fl_label.SetAttribute("enabled", "true");
                                        cdma_fl_label.InnerText = configname;
                                        item.AppendChild(cdma_fl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                        "Add Attribute name='CDMA_PATH_LABEL_FL' " + configname + " into SegmentGroup ID='CDMA_Init'",
                                        TraceEventType.Information);

                                        XmlElement cdma_rl_label = XmlDoc.CreateElement("Attribute");
                                        cdma_rl_label.SetAttribute("name", "CDMA_PATH_LABEL_RL");
                                        cdma_rl_label.SetAttribute("enabled", "true");
                                        cdma_rl_label.InnerText = configname;
                                        item.AppendChild(cdma_rl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                        "Add Attribute name='CDMA_PATH_LABEL_RL' " + configname + " into SegmentGroup ID='CDMA_Init'",
                                        TraceEventType.Information);
                                    }
                                }
                            }
                        }
                    } //if (configname.Contains("-CDMA-"))
                    else if (configname.Contains("-WCDMA-"))
                    {
                        // Same as the CDMA branch, but for the WCDMA_Init group and WCDMA_ label
                        // names.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("WCDMA_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("WCDMA_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        XmlElement wcdma_fl_label = XmlDoc.CreateElement("Attribute");
                                        wcdma_fl_label.SetAttribute("name", "WCDMA_PATH_LABEL_FL");
                                        wcdma_fl_label.SetAttribute("enabled", "true");
                                        wcdma_fl_label.InnerText = configname;
                                        item.AppendChild(wcdma_fl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='WCDMA_PATH_LABEL_FL' " + configname + " into SegmentGroup ID='WCDMA_Init'",
                                            TraceEventType.Information);

                                        XmlElement wcdma_rl_label = XmlDoc.CreateElement("Attribute");
                                        wcdma_rl_label.SetAttribute("name", "WCDMA_PATH_LABEL_RL");
                                        wcdma_rl_label.SetAttribute("enabled", "true");
                                        wcdma_rl_label.InnerText = configname;
                                        item.AppendChild(wcdma_rl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='WCDMA_PATH_LABEL_RL' " + configname + " into SegmentGroup ID='WCDMA_Init'",
                                            TraceEventType.Information);
                                    }
                                }
                            }
                        }
                    } //else if (configname.Contains("-WCDMA-"))
                    else if (configname.Contains("-TDSCDMA-"))
                    {
                        // TDSCDMA, like LTE, gets a single label per Attributes list.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("TDSCDMA_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("TDSCDMA_Init"))
                            {
                               
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        XmlElement tdscdma_fl_label = XmlDoc.CreateElement("Attribute");
                                        tdscdma_fl_label.SetAttribute("name", "TDSCDMA_PATH_LABEL");
                                        tdscdma_fl_label.SetAttribute("enabled", "true");
                                        tdscdma_fl_label.InnerText = configname;
                                        item.AppendChild(tdscdma_fl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='TDSCDMA_PATH_LABEL' " + configname + " into SegmentGroup ID='TDSCDMA_Init'",
                                            TraceEventType.Information);
                                    }
                                }
                            }
                        }
                    } //else if (configname.Contains("-TDSCDMA-"))
                    else if (configname.Contains("-GSM-"))
                    {
                        // GSM names edit two groups, EDGE_NSVFS_Init and EDGE_Init, each tested
                        // separately on every node, so both are cleared in this one loop.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("EDGE_NSVFS_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }
                                }
                            }
                            if (e0.GetAttribute("ID").Equals("EDGE_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Both EDGE groups then get the same _FL and _RL pair with the config
                        // name.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("EDGE_NSVFS_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        XmlElement edge_fl_label = XmlDoc.CreateElement("Attribute");
                                        edge_fl_label.SetAttribute("name", "EDGE_PATH_LABEL_FL");
                                        edge_fl_label.SetAttribute("enabled", "true");
                                        edge_fl_label.InnerText = configname;
                                        item.AppendChild(edge_fl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='EDGE_PATH_LABEL_FL' " + configname + " into SegmentGroup ID='EDGE_NSVFS_Init'",
                                            TraceEventType.Information);

                                        XmlElement edge_rl_label = XmlDoc.CreateElement("Attribute");
                                        edge_rl_label.SetAttribute("name", "EDGE_PATH_LABEL_RL");
                                        edge_rl_label.SetAttribute("enabled", "true");
                                        edge_rl_label.InnerText = configname;
                                        item.AppendChild(edge_rl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='EDGE_PATH_LABEL_RL' " + configname + " into SegmentGroup ID='EDGE_NSVFS_Init'",
                                            TraceEventType.Information);
                                    }
                                }
                            }
                            if (e0.GetAttribute("ID").Equals("EDGE_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        XmlElement edge_fl_label = XmlDoc.CreateElement("Attribute");
                                        edge_fl_label.SetAttribute("name", "EDGE_PATH_LABEL_FL");
                                        edge_fl_label.SetAttribute("enabled", "true");
                                        edge_fl_label.InnerText = configname;
                                        item.AppendChild(edge_fl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='EDGE_PATH_LABEL_FL' " + configname + " into SegmentGroup ID='EDGE_Init'",
                                            TraceEventType.Information);

                                        XmlElement edge_rl_label = XmlDoc.CreateElement("Attribute");
                                        edge_rl_label.SetAttribute("name", "EDGE_PATH_LABEL_RL");
                                        edge_rl_label.SetAttribute("enabled", "true");
                                        edge_rl_label.InnerText = configname;
                                        item.AppendChild(edge_rl_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='EDGE_PATH_LABEL_RL' " + configname + " into SegmentGroup ID='EDGE_Init'",
                                            TraceEventType.Information);
                                    }
                                }
                            }
                        }
                    }//Add NR support
                    else if (configname.Contains("-NR5GFR1-"))
                    {//delete all "_PATH_XXX" from SegmentGroup ID="SUB6_Init"
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("SUB6_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        int temp = 0;
                                        XmlNodeList child = item.ChildNodes;
                                        for (temp = 0; temp < item.ChildNodes.Count; temp++)
                                        {
                                            if (child[temp].Attributes["name"].Value.Contains("_PATH_"))
                                            {
                                                item.RemoveChild(child[temp]);
                                                temp--;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // A single NR_PATH_LABEL is appended to each Attributes list in SUB6_Init.
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement e0 = (XmlElement)node;
                            if (e0.GetAttribute("ID").Equals("SUB6_Init"))
                            {
                                XmlNodeList attNodes = node.SelectNodes("Segments/Segment/Algorithms/Algorithm/Attributes");
                                if (attNodes.Count > 0)
                                {
                                    foreach (XmlNode item in attNodes)
                                    {
                                        XmlElement sub6path_label = XmlDoc.CreateElement("Attribute");
                                        sub6path_label.SetAttribute("name", "NR_PATH_LABEL");
                                        sub6path_label.SetAttribute("enabled", "true");
                                        sub6path_label.InnerText = configname;
                                        item.AppendChild(sub6path_label);
                                        testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "",
                                            "Add Attribute name='NR_PATH_LABEL' " + configname + " into SegmentGroup ID='SUB6_Init'",
                                            TraceEventType.Information);
                                    }
                                }
                            } //if (e0.GetAttribute("ID").Equals("SUB6_Init"))
                        } // foreach (XmlNode node in nodes)
                    }//else if (configname.Contains("-NR5GFR1-"))
                }
            }
            else
            {
                // A missing XTR file throws FileNotFound before anything is saved.
                throw new TestApplicationException
                    (TestAppErrorCode.FileNotFound, string.Format("Txr file'{0}' did not found.  Test will fail",
                        Xtrfilepath), TraceEventType.Error);
            }
            // Save writes the whole document back, so the edits from this call become the input of
            // the next call on the same file.
            XmlDoc.Save(Xtrfilepath);
            return result;
        }

        /// <summary>
        /// Test step that, for each index i, builds a CalConfig name from the station's cal name,
        /// CalinfoTech[i] and CalinfoPathName[i], requires that name to exist in the CalDB file and
        /// then writes it into the XTR file. The first missing name throws and stops the loop;
        /// labels written for earlier indexes stay saved in the XTR file.
        /// </summary>
        public static int CalDBToRFVFS_TEST(CalDBToRFVFSParameters parameters)
        {
            int result = 0;
            string exceptionReason = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // The station cal name is looked up once from the station number and shared by
                // every config name built below.
                string currentStationCalInfoPath = QcCalWriter.currentCalInfo.getStationCalName(testapplication.Testapplication.StationNumber);

                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "The CALDB file is "
                    + parameters.QcCalDBPath, TraceEventType.Information);
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "The XTRFILE file is "
                    + parameters.XtrfilePath, TraceEventType.Information);

                // The loop count comes from CalinfoPathName, so CalinfoTech needs at least as many
                // entries. A shorter array throws IndexOutOfRangeException, which the catch turns
                // into a failing result.
                for (int i = 0; i < parameters.CalinfoPathName.Length; i++)
                {
                    string currentTech = parameters.CalinfoTech[i];
                    string currentPath = parameters.CalinfoPathName[i];
                    String currentconfigName = Pritatro.NexTestEquipment.QualcommQIA.CalConfig.MakeName(currentStationCalInfoPath, currentTech, currentPath);
                    // The check comes first, so a name absent from the CalDB file is never written
                    // to the XTR file. Each AdditeminRFVFS call replaces the labels of the tech
                    // branch it selects, so two indexes whose names select the same branch leave
                    // only the later name in the file.
                    CheckifinCalDB(parameters.QcCalDBPath, currentconfigName);
                    AdditeminRFVFS(parameters.XtrfilePath, currentconfigName);
                }

            }
            catch (Exception ex)
            {
                // ExceptionHandler turns the exception into the result code and the reason passed
                // to EvalAndLogResults.
                result = Testapplication_NSFT.ExceptionHandler(ex, out exceptionReason);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, exceptionReason);

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());

            return result;

        }

        /// <summary>
        /// Converts from the Calinfo format to the CALDB.net format.
        /// </summary>
        /// <param name="parameters"></param>
        public static int CalinfoToCalDB_TEST(CalinfoToCalDBParameters parameters)
        {
            int result = 0;
            string exceptionReason = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // The writer is given the test set serial number as a filter, then loads the
                // Calinfo file, converts it and stores the output at QcCalDBPath, in that order.
                // Any failure in these calls is caught below and becomes the result.
                Pritatro.NexTestEquipment.QualcommQIA.QcCalWriter processor = new Pritatro.NexTestEquipment.QualcommQIA.QcCalWriter();

                processor.SetFilter(null, testapplication.Testapplication.TestSetSerialNumber, null);
                processor.Load(parameters.CalinfoPath, true);
                processor.Convert();
                processor.Store(parameters.QcCalDBPath, true);
            }
            catch (Exception ex)
            {
                // ExceptionHandler gives the result code and fills exceptionReason.
                result = Testapplication_NSFT.ExceptionHandler(ex, out exceptionReason);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, exceptionReason);

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());

            return result;
        }

        /// <summary>
        /// Test step that resolves a default file name, either from the dialog or from model info,
        /// and then loads the package named by parameters.RfDefaultFileName through loadDefZipFile,
        /// passing QcAptCharAndPaParamVersion. A name without '.def_zip' throws
        /// NvClassNotInitialized.
        /// </summary>
        public static int NvManagerInit_TEST(NvManagerInitParameters parameters)
        {
            int result = 0;
            string fileName = string.Empty;
            string exceptionReason = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                if (parameters.promptToOverrideDefault)
                {
                    OpenFileDialog openFileDialog1 = null;
                    // Same retry loop as in zDefinedRfParamManager_TEST: the dialog reopens until
                    // the operator confirms with OK.
                    do
                    {
                        openFileDialog1 = new OpenFileDialog();
                        openFileDialog1.InitialDirectory = "c:\\";
                        openFileDialog1.Filter = "NV Default files (*.def_zip)|*.def_zip|All files (*.*)|*.*";
                        openFileDialog1.FilterIndex = 1;
                        openFileDialog1.RestoreDirectory = true;
                    } while (openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK);
                    fileName = openFileDialog1.FileName;

                }
                else
                {
                    // GetModelInfo receives ModelFileColumn as a string. The reason it writes to
                    // exceptionReason is passed to EvalAndLogResults unless a later exception
                    // replaces it.
                    fileName = Pritatro.DraleBex.ModelInfo.ModelInfoApi.GetModelInfo(parameters.ModelFileColumn.ToString(), out exceptionReason);
                }

                // fileName, whether chosen in the dialog or taken from model info, is only logged
                // here; the path loaded below is RfDefaultFileName.
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "Loading default file '" + fileName + "'...", TraceEventType.Information);
                string filePath = parameters.RfDefaultFileName;
                // Contains matches '.def_zip' anywhere in the path and is case-sensitive, so
                // 'A.DEF_ZIP' goes to the throwing branch.
                if (filePath.Contains(".def_zip") == true)
                {

                    loadDefZipFile(filePath, parameters, parameters.QcAptCharAndPaParamVersion);
                }
                else
                {
                    throw new TestApplicationException(TestAppErrorCode.NvClassNotInitialized, "NvDefinition class should have been initialized with" +
                        " the test application, but it is currently null", TraceEventType.Error);

                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the load becomes the result code here.
                result = Testapplication_NSFT.ExceptionHandler(ex, out exceptionReason);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, exceptionReason);

            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());

            return result;
        }

        /// <summary>
        /// Overload that calls the three-argument loadDefZipFile with 0 as the third argument.
        /// </summary>
        private static void loadDefZipFile(string fileName, NvManagerInitParameters parameters) {

            loadDefZipFile(fileName, parameters, 0);
        }
    }
}
