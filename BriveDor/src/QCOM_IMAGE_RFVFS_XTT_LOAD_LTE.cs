/*
 * Runs an XTT test plan load as one RF test step: it finds the device's XTT file, optionally
 * decompresses a .cxtt file, checks the final file exists, optionally writes the QSEQ config path
 * and other parameters into it, and loads it through Testapplication_NSFT. If the load returns 0,
 * the LoadTestRecord test's testPlan parameter is then set to 0. Any exception or nonzero status
 * makes the step Failed. The private helpers edit the XTT either as text lines or as XML, or push
 * single parameter values through QualcommUpdateXttParameter_TEST with a 0-to-0 status spec.
 */
using Log = Moto.Log;
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting; //make sure System.Windows.Forms.Datavisualization is referencedl
using ZendaZa;

using Pritatro.NexTestEquipment.QualcommQIA;

using System.Runtime.CompilerServices;



using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;



namespace BriveDor
{
    public class QCOM_IMAGE_RFVFS_XTT_LOAD_LTE : RfTest
    {
        /// <summary>
        /// Log tag is the runtime class name, so a subclass logs under its own name.
        /// </summary>
        protected string TAG { get { return this.GetType().Name; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Outcome kept as an int: 0 means pass; any other value, including -1 from the catch
            // block, maps to Failed at the end.
            int lresult = 0;
            try
            {
                Testapplication_NSFT localApp = new Testapplication_NSFT();
                // Hands the cal table and this test to a fresh Testapplication_NSFT instance; the
                // later work goes through that class's static members.
                localApp.SetCalTable(rfCalTable);
                localApp.SetRfTest(this);

                QualcommLoadXttParameters qlXttParam = new QualcommLoadXttParameters();

                // Load XTT parameters.
                string absXttFilePath = Testapplication_NSFT.GetAbsXttFilePath(device, cache);
                // A null or empty path means none is configured; throwing here lands in the catch
                // and fails the step.
                if (string.IsNullOrEmpty(absXttFilePath))
                {
                    throw new Exception("Xtt File Path Under QualcommQIA not confogiured in model info file.");
                }

                bool decompress = GetDefault(device, "Decompress_cxtt_to_xtt_true_false", true);
                // Decompression is on unless the device default turns it off; EndsWith is case
                // sensitive, so ".CXTT" or a plain .xtt path is used as is.
                if (absXttFilePath.EndsWith(".cxtt") & decompress)
                {
                    // From here on the path points at whatever file DecompressXttFile returns.
                    absXttFilePath = Testapplication_NSFT.DecompressXttFile(absXttFilePath);
                }

                qlXttParam.XttFileLocation = absXttFilePath;
                // Checked after any decompression, so it is the final file that must exist.
                if (!System.IO.File.Exists(qlXttParam.XttFileLocation))
                {
                    throw new Exception(string.Format("XTT file not found {0}", qlXttParam.XttFileLocation));
                }

                Log.Info(TAG, "Final xtt file to be used:" + qlXttParam.XttFileLocation);

                // Both edits rewrite the XTT on disk before the load, so the loaded plan sees
                // them; the QSEQ line edit runs first.
                if (GetDefault(device, "Update_Parameters_To_Xtt_true_false", true))
                {
                    UpdateQseqCfgFileNameToXtt(Testapplication_NSFT.GetQseqCfgFileAbsLocation(device, cache, this), qlXttParam.XttFileLocation);
                    Testapplication_NSFT.UpdateParamtersToXtt(this, device, cache, qlXttParam.XttFileLocation);
                }

                TestSpec specStatus = new TestSpec();
                // Status limits of 0 to 0 for the load call.
                specStatus.AddLimits(0, 0);
                qlXttParam.StatusSpec = specStatus;
                qlXttParam.TestName = TAG;
                lresult = Testapplication_NSFT.QualcommLoadXtt_TEST(qlXttParam);
                // The testPlan update runs only after a successful load, and its return value
                // becomes the step's status.
                if (lresult == 0)
                {
                    lresult = UpdateTestPlanIdToXtt();
                }
                else
                {
                    Log.Error(TAG, "Load XTT test failed.");
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged at debug level with the stack trace and not rethrown.
                Torlalio.Log.Debug(TAG, " Exception found " + Ex.Message + Environment.NewLine + Ex.StackTrace);
                lresult = -1;
            }

            var result = StepResult.Failed;
            if (lresult == 0)
            {
                result = StepResult.Passed;
            }
            return result;
        }

        /// <summary>
        /// Sets the integer parameter testPlan of the XTT test LoadTestRecord to "0", without
        /// limits, and returns the update call's status, which TestRun treats as pass only when 0.
        /// </summary>
        private int UpdateTestPlanIdToXtt()
        {
            // GetCurrentMethod supplies the method name as the log source.
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Start...");

            QualcommUpdateXttParameterParameters qlXttUtModeCallParam = new QualcommUpdateXttParameterParameters();
            qlXttUtModeCallParam.QcParameterContainsLimits = false;
            qlXttUtModeCallParam.QcParameterName = "testPlan";
            qlXttUtModeCallParam.QcParameterType = QualcommQiaInterface.XttParameterTypes.Int;
            qlXttUtModeCallParam.QcParameterValue = "0";
            qlXttUtModeCallParam.QcTestName = "LoadTestRecord";
            TestSpec specStatus = new TestSpec();
            specStatus.AddLimits(0, 0);
            qlXttUtModeCallParam.StatusSpec = specStatus;
            qlXttUtModeCallParam.TestName = TAG;
            int qlRetVal = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(qlXttUtModeCallParam);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "End...");
            return qlRetVal;
        }

        /// <summary>
        /// Rewrites the XTT file line by line, replacing the text between the first '"' and the
        /// last '"' on each line that contains QSEQ_DeviceConfig, matched without regard to
        /// case.
        /// </summary>
        private void UpdateQseqCfgFileNameToXtt(string qseqConfigFileAbsLocation, string xttFileAbsLocation)
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Upload Qseq Cfg file name to Xtt...");
            // All lines are read into memory and the reader is closed before the same path is
            // reopened for writing.
            List<String> lsString = new List<string>();
            using (var CfgFile = new StreamReader(xttFileAbsLocation))
            {
                string currentLine = string.Empty;
                while ((currentLine = CfgFile.ReadLine()) != null)
                {
                    // Example: <a value="old" /> with path P becomes <a value="P" />. A line with no '"'
                    // makes LastIndexOf return -1 and Substring throw.
                    if (currentLine.ToUpper().Contains("QSEQ_DeviceConfig".ToUpper()))
                    {
                        //<QSEQ_DeviceConfig_Filepath value="C:\QualcommQIA\myqseqconfig.xml" />
                        Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Found line:" + currentLine);
                        // When the line holds several quoted values, everything between its first
                        // and last quote is replaced, so the values in between are dropped along
                        // with the old path.
                        currentLine = currentLine.Substring(0, currentLine.IndexOf("\"") + 1) + qseqConfigFileAbsLocation + currentLine.Substring(currentLine.LastIndexOf("\""));
                    }
                    lsString.Add(currentLine);
                }
            }
            // StreamWriter truncates the file, and WriteLine ends each line with
            // Environment.NewLine, so the original line endings are not kept.
            using (var sw = new StreamWriter(xttFileAbsLocation))
            {
                foreach (string addLine in lsString)
                {
                    sw.WriteLine(addLine);
                }
            }
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Upload Qseq Cfg file name to Xtt done.");
        }

        /// <summary>
        /// Loads the XTT as XML and, under each
        /// SerializeComponents/theRegistry/QTMThisPCTarget/TestContainers node, points every direct
        /// Key and Name child at its own file name inside a QDART_RUNTIME_DLL folder of the common
        /// QualcommQIA storage folder, then saves the document over the same file.
        /// </summary>
        private void UpdateRunTimeDllLocationInXtt(String xttFileLocation)
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update RunTime dll location to XTT test plan {0},", xttFileLocation));
            // CreateDirectory makes the QualcommQIA folder if it is absent and returns it either
            // way; the QDART_RUNTIME_DLL part is only joined, not created.
            String xttRuntimeDllLocation = Path.Combine(Directory.CreateDirectory(Torlalio.File.CommonStorageDir + "\\QualcommQIA").FullName, "QDART_RUNTIME_DLL");
            var doc1 = new XmlDocument();
            doc1.Load(xttFileLocation);
            // The path is relative to the document node, so it matches only when
            // SerializeComponents is the root element.
            XmlNodeList nodes = doc1.SelectNodes("SerializeComponents/theRegistry/QTMThisPCTarget/TestContainers");
            if (nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; i++) //Outer Xmlnode count
                {
                    foreach (XmlNode xmlNode in nodes[i].ChildNodes)
                    {
                        if (xmlNode.Name == "Key")
                        {
                            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                string.Format("Old runtime dll location:{0},", xmlNode.InnerText));
                            String sRuntimeDllFileName = Path.GetFileName(xmlNode.InnerText);
                            // Key values get "This PC" glued straight onto the folder path; e.g.
                            // an old Key of X\lib.dll with folder
                            // C:\S\QualcommQIA\QDART_RUNTIME_DLL becomes "This
                            // PCC:\S\QualcommQIA\QDART_RUNTIME_DLL\lib.dll".
                            xmlNode.InnerText = @"This PC" + xttRuntimeDllLocation + "\\" + (sRuntimeDllFileName);
                            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                string.Format("New runtime dll location:{0},", xmlNode.InnerText));
                        }
                        if (xmlNode.Name == "Name")
                        {
                            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                string.Format("Old runtime dll location:{0},", xmlNode.InnerText));
                            String sRuntimeDllFileName = Path.GetFileName(xmlNode.InnerText);
                            // Name values get the folder path without the prefix; only the file
                            // name of the old value survives.
                            xmlNode.InnerText = (xttRuntimeDllLocation) + "\\" + (sRuntimeDllFileName);
                            Torlalio.Log.Info(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING,
                                string.Format("New runtime dll location:{0},", xmlNode.InnerText));
                        }
                    }
                }
            }
            // The document is saved even when no node matched.
            doc1.Save(xttFileLocation);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update RunTime dll location to XTT test plan done."));
        }

        /// <summary>
        /// Overload that takes the XPath, child name, expected old value and new value from the
        /// caller, then rewrites and saves the file the same way.
        /// </summary>
        private void UpdateRunTimeDllLocationInXtt(String selectedNodes, String childNodeName, String originalChildNodeValue,
            String newChildNodeValue, String xttFileLocation)
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update RunTime dll location to XTT test plan {0},", xttFileLocation));
            String xttRuntimeDllLocation = Path.Combine(Directory.CreateDirectory(Torlalio.File.CommonStorageDir + "\\QualcommQIA").FullName, "QDART_RUNTIME_DLL");
            var doc1 = new XmlDocument();
            doc1.Load(xttFileLocation);
            XmlNodeList nodes = doc1.SelectNodes(selectedNodes);
            if (nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; i++) //Outer Xmlnode count
                {
                    foreach (XmlNode xmlNode in nodes[i].ChildNodes)
                    {
                        // A child changes only when its name and its whole InnerText, which
                        // includes all descendant text, match exactly; any difference in case or
                        // white space leaves it alone.
                        if (xmlNode.Name == childNodeName && xmlNode.InnerText == originalChildNodeValue)
                        {
                            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                string.Format("Old node value:{0},", xmlNode.InnerText));
                            xmlNode.InnerText = newChildNodeValue;
                            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                string.Format("New node value:{0},", xmlNode.InnerText));
                        }
                    }
                }
            }
            doc1.Save(xttFileLocation);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update value to XTT test plan done."));
        }

        /// <summary>
        /// Sets four integer parameters of the XTT test Check_Phone_Communication, without limits:
        /// Total Timeout Setting 60, Com Port Comm Wait 10, Max Number of Attempts 1 and Disallow
        /// Reset Mobile 1. Each status is only logged, so a failed update does not stop the later
        /// ones and nothing reaches the caller.
        /// </summary>
        private void UpdateCheckPhoneCommunicationTestParamToXtt(IDevice device, String xttFileLocation)
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Update CheckPhoneCommunication Test Param To Xtt...");
            QualcommUpdateXttParameterParameters qlXttUtModeCallParam = new QualcommUpdateXttParameterParameters();
            string qlTestName;
            string qlXttParamName;
            string qlXttParamValue;
            int qlRetVal;
            TestSpec specStatus;
            qlTestName = "Check_Phone_Communication";
            qlXttParamName = "Total Timeout Setting";
            qlXttParamValue = "60";
            qlXttUtModeCallParam.QcParameterContainsLimits = false;
            qlXttUtModeCallParam.QcTestName = qlTestName;
            qlXttUtModeCallParam.QcParameterName = qlXttParamName;
            qlXttUtModeCallParam.QcParameterType = QualcommQiaInterface.XttParameterTypes.Int;
            qlXttUtModeCallParam.QcParameterValue = qlXttParamValue;
            specStatus = new TestSpec();
            specStatus.AddLimits(0, 0);
            qlXttUtModeCallParam.StatusSpec = specStatus;
            qlXttUtModeCallParam.TestName = TAG;
            qlRetVal = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(qlXttUtModeCallParam);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update {0} Test Param {1} To {2} with status:{3}", qlTestName, qlXttParamName, qlXttParamValue, qlRetVal));

            qlTestName = "Check_Phone_Communication";
            qlXttParamName = "Com Port Comm Wait";
            qlXttParamValue = "10";
            // Each update gets its own parameter object and a fresh 0-to-0 status spec.
            QualcommUpdateXttParameterParameters qlXttUtModeCallParam1 = new QualcommUpdateXttParameterParameters();
            qlXttUtModeCallParam1.QcParameterContainsLimits = false;
            qlXttUtModeCallParam1.QcTestName = qlTestName;
            qlXttUtModeCallParam1.QcParameterName = qlXttParamName;
            qlXttUtModeCallParam1.QcParameterType = QualcommQiaInterface.XttParameterTypes.Int;
            qlXttUtModeCallParam1.QcParameterValue = qlXttParamValue;
            specStatus = new TestSpec();
            specStatus.AddLimits(0, 0);
            qlXttUtModeCallParam1.StatusSpec = specStatus;
            qlXttUtModeCallParam1.TestName = TAG;
            qlRetVal = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(qlXttUtModeCallParam1);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update {0} Test Param {1} To {2} with status:{3}", qlTestName, qlXttParamName, qlXttParamValue, qlRetVal));


            qlTestName = "Check_Phone_Communication";
            qlXttParamName = "Max Number of Attempts";
            qlXttParamValue = "1";
            QualcommUpdateXttParameterParameters qlXttUtModeCallParam2 = new QualcommUpdateXttParameterParameters();
            qlXttUtModeCallParam2.QcParameterContainsLimits = false;
            qlXttUtModeCallParam2.QcTestName = qlTestName;
            qlXttUtModeCallParam2.QcParameterName = qlXttParamName;
            qlXttUtModeCallParam2.QcParameterType = QualcommQiaInterface.XttParameterTypes.Int;
            qlXttUtModeCallParam2.QcParameterValue = qlXttParamValue;
            specStatus = new TestSpec();
            specStatus.AddLimits(0, 0);
            qlXttUtModeCallParam2.StatusSpec = specStatus;
            qlXttUtModeCallParam2.TestName = TAG;
            qlRetVal = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(qlXttUtModeCallParam2);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update {0} Test Param {1} To {2} with status:{3}", qlTestName, qlXttParamName, qlXttParamValue, qlRetVal));

            qlTestName = "Check_Phone_Communication";
            qlXttParamName = "Disallow Reset Mobile";
            qlXttParamValue = "1";
            QualcommUpdateXttParameterParameters qlXttUtModeCallParam3 = new QualcommUpdateXttParameterParameters();
            qlXttUtModeCallParam3.QcParameterContainsLimits = false;
            qlXttUtModeCallParam3.QcTestName = qlTestName;
            qlXttUtModeCallParam3.QcParameterName = qlXttParamName;
            qlXttUtModeCallParam3.QcParameterType = QualcommQiaInterface.XttParameterTypes.Int;
            qlXttUtModeCallParam3.QcParameterValue = qlXttParamValue;
            specStatus = new TestSpec();
            specStatus.AddLimits(0, 0);
            qlXttUtModeCallParam3.StatusSpec = specStatus;
            qlXttUtModeCallParam3.TestName = TAG;
            qlRetVal = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(qlXttUtModeCallParam3);
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name,
                string.Format("Update {0} Test Param {1} To {2} with status:{3}", qlTestName, qlXttParamName, qlXttParamValue, qlRetVal));

            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Update CheckPhoneCommunication Test Param To Xtt done.");
        }
    }
}
