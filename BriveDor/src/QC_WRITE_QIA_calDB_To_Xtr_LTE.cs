/*
 * Prepares the test record (.xtr) and inputConfiguration (.xrfver) files in the unzipped QIA
 * folder, then runs Testapplication_NSFT.CalDBToRFVFS_TEST against them and turns its return code
 * into a step result. TestRun first finds the record location, either from the model info or from
 * the test plan's xtt file. Then, each under its own configuration switch, it rewrites limit text,
 * updates downlink channels, enables or disables bands in the input configuration, and replaces
 * test items for TRX-only tech and band sets. Every editing method loads a file, changes it and
 * saves it in place, so later steps see the earlier edits. Any exception on this path ends in a
 * failed step.
 */
using Log = Moto.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZendaZa;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Reflection;

namespace BriveDor
{		
	public class QC_WRITE_QIA_calDB_To_Xtr_LTE : RfTest
	{
		/// <summary>
		/// Full type name of this class; it is the log tag and is also passed as the test name to
		/// the calibration run.
		/// </summary>
		protected string TAG { get { return this.GetType().FullName; } }
		/// <summary>
		/// Returns Passed only when CalDBToRFVFS_TEST returns 0. An exception anywhere in the
		/// preparation, including the ones thrown here for missing paths, is caught below, sets the
		/// result to -1 and so yields Failed.
		/// </summary>
		protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
		{
			int intResult = 0;

			try
			{
				Testapplication_NSFT testapp = new Testapplication_NSFT();

				testapp.SetCalTable(this.rfCalTable);
				testapp.SetRfTest(this);

				CalDBToRFVFSParameters qia_parameters = new CalDBToRFVFSParameters();

				// Base folder used below to turn a relative record path into an absolute one.
				string RelativeSourceQiaPath = Testapplication_NSFT.GetUnzippedQcomQiaPath();

                Log.Debug(TAG, "default unzipped Source Qia File path:" + RelativeSourceQiaPath);

                // An empty default means the key is absent, which triggers the fallback of
                // deriving the location from the xtt file.
                string XtrfilePathUnderQualcommQIAFolder = GetDefaultString(device, "Xtr_file_Full_Path_Under_QualcommQIA_Folder", "");
                if (string.IsNullOrEmpty(XtrfilePathUnderQualcommQIAFolder))
                {
                    Log.Warning(TAG, "Xtr file path not configured, check test plan xtt file location.");
                    // With no configured path the record location must come from the xtt file, so
                    // a missing xtt file ends the step here.
                    string xttFileLocation = Testapplication_NSFT.GetAbsXttFilePath(device,cache);
                    if (!File.Exists(xttFileLocation))
                    {
                        throw new Exception("Xtt File Path Under QualcommQIA not confogiured in model info file.");
                    }

                    
                    if (File.Exists(xttFileLocation))
                    {
                        // The records are expected in a "testRecord" folder beside the xtt file;
                        // for example, an xtt file at C:\plans\a.xtt gives C:\plans\testRecord.
                        XtrfilePathUnderQualcommQIAFolder = Path.Combine(Path.GetDirectoryName(xttFileLocation), "testRecord");
                    }
                    else if (Directory.Exists(xttFileLocation))
                    {
                        // the default one cannot have other file type in same folder
                        XtrfilePathUnderQualcommQIAFolder = Path.Combine(xttFileLocation, "testRecord");
                    }
                    else
                    {
                        string sMessage = "xttFileLocation:"+xttFileLocation + " is not a file or path, or not exist.";
                        Log.Error(TAG, sMessage);
                        throw new Exception(sMessage);
                    }
                   
                }
                
                // Relative paths are taken as relative to the unzipped QIA folder, so
                // "sub\testRecord" under base B becomes B\sub\testRecord; a rooted path is used
                // unchanged.
                if (!Path.IsPathRooted(XtrfilePathUnderQualcommQIAFolder))
                {
                    XtrfilePathUnderQualcommQIAFolder = Path.Combine(RelativeSourceQiaPath, XtrfilePathUnderQualcommQIAFolder);
                }

                if (File.Exists(XtrfilePathUnderQualcommQIAFolder))
                {
                    Log.Debug(TAG, "XtrfilePath:" + qia_parameters.XtrfilePath);
                }
                else if (Directory.Exists(XtrfilePathUnderQualcommQIAFolder))
                {
                    // When the path is a folder, a TestRecord.xtr directly inside it replaces the
                    // folder path. If none is found, the folder path is kept, and the limit and
                    // channel updaters then process every *.xtr file in that folder.
                    DirectoryInfo di = new DirectoryInfo(XtrfilePathUnderQualcommQIAFolder);
                    foreach (FileInfo fileInfo in di.GetFiles("TestRecord.xtr"))
                    {
                        Log.Info(TAG, "Found TestRecord.xtr file:" + fileInfo.FullName);
                        XtrfilePathUnderQualcommQIAFolder = fileInfo.FullName;
                    }
                }
                else
                {
                    // The path is neither an existing file nor an existing folder, so the catch
                    // block below fails the step.
                    string sMessage = "xtrfilePath:" + XtrfilePathUnderQualcommQIAFolder + " is not a file or path, or not exist.";
                    Log.Error(TAG, sMessage);
                    throw new Exception(sMessage);
                }

                qia_parameters.XtrfilePath = XtrfilePathUnderQualcommQIAFolder;
                Log.Debug(TAG, "XtrfilePath:" + qia_parameters.XtrfilePath);

                // The two lists are built in parallel, one entry per tech, so they always end up
                // the same length.
                List<string> CalinfoPathName = new List<string>();//"UUT_RF_CONN1_TO_TESTSET_MAIN_RF"
                List<string> CalinfoTech = new List<string>();//"WCDMA"

                // The tech list is split on commas without trimming, and each name is upper-cased.
                // For example, "lte,wcdma" gives CalinfoTech LTE and WCDMA, and CalinfoPathName
                // holds the same configured path name twice.
                foreach (string techtemp in Testapplication_NSFT.GetTechToBeTested(device, this).Split(new char[] { ','}))
                {
                    CalinfoPathName.Add(GetDefaultString(device, "CalInfoPathName", "UUT_RF_CONN1_TO_TESTSET_MAIN_RF"));
                    CalinfoTech.Add(techtemp.ToUpper());
                } 
                qia_parameters.CalinfoPathName = CalinfoPathName.ToArray();
                qia_parameters.CalinfoTech = CalinfoTech.ToArray();
                // The calibration database is always calDB_NET.xml in the factory test plan's
                // default database location, joined with a backslash.
                qia_parameters.QcCalDBPath = Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan + "\\calDB_NET.xml";
                Log.Debug(TAG, "QcCalDBPath:" + qia_parameters.QcCalDBPath);
                // Limit rewriting runs by default and comes first, so its plain-text edits are in
                // the file before the XML-based edits below load it.
                if (GetDefault(device, "Update_Limit_ToXtr", true))
                {
                    UpdateSpecifiedLimitToXtrFile(qia_parameters.XtrfilePath, device);
                }

                // Channel updating is off unless configured; when on, it overwrites DlChannel
                // values in the configured test plan.
                if (GetDefault(device, "Update_TestChannel_ToXtr", false))
                {
                    UpdateTestChannelToXtrFile(qia_parameters.XtrfilePath, device);
                }

                if (GetDefault(device, "Update_TestBands_To_inputConfiguration_File", true))
                {
                    // The inputConfiguration folder is a sibling of the folder holding the record.
                    // For a record at X\testRecord\TestRecord.xtr, or for the folder X\testRecord
                    // itself, the parent is X and the target becomes X\inputConfiguration.
                    DirectoryInfo qsettings = new DirectoryInfo(Directory.Exists(qia_parameters.XtrfilePath) ? qia_parameters.XtrfilePath : Path.GetDirectoryName(qia_parameters.XtrfilePath)).Parent;
                    string inputCfgfilePath = Path.Combine(qsettings.FullName, "inputConfiguration");
                    EnableTestBandInInputConfigurationFile(inputCfgfilePath, device,cache);
                }

                // The count defaults to 0, which skips the loop. Otherwise the keys
                // TechAndBand_For_TRXOnlyTest_1 up to the count are read, and an empty entry is
                // skipped inside the called method.
                int TransceiverOnlyTechAndBands = GetDefault(device, "NumberOf_TechAndBand_ToBeUpdated_For_TRXOnlyTest", 0);
                for (int currentSet = 1; currentSet <= TransceiverOnlyTechAndBands; currentSet++)
                {
                    string techAndBandForCustomizedTest = GetDefaultString(device, "TechAndBand_For_TRXOnlyTest_" + currentSet, "");
                    UpdateTRXOnlyTestItemsToXtr(techAndBandForCustomizedTest, qia_parameters.XtrfilePath, device, cache, this);
                }

                TestSpec specLimits = new TestSpec();
                specLimits.AddLimits(0, 0);
                qia_parameters.StatusSpec = specLimits;

                qia_parameters.TestName = TAG;

                // The run's integer result decides the step outcome below: 0 passes, anything else
                // fails.
                intResult = Testapplication_NSFT.CalDBToRFVFS_TEST(qia_parameters);
			}
			catch (Exception e)
			{
				// The message and stack trace are logged at debug level and the result is forced
				// to -1, so any exception becomes a failed step instead of propagating.
				Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
				intResult = -1;
			}

			if (intResult == 0) return (ZendaZa.StepResult.Passed);
			else return (ZendaZa.StepResult.Failed);

		}

        /// <summary>
        /// Enables one band of one tech in one test plan of the record and replaces that band's
        /// HandoverAbstract and MeasureAbstract items with the configured TRX-only set. The file is
        /// loaded, edited and saved in place.
        /// </summary>
        private void UpdateTRXOnlyTestItemsToXtr(string techAndBandForCustomizedTest, string xtrfilePath, IDevice device, ICache cache, RfTest rfTest)
        {
            if (string.IsNullOrEmpty(techAndBandForCustomizedTest))
            {
                Log.Info(TAG, "No items configured to run specified test item.");
                return;
            }

            Log.Info(TAG, "Will update test plan for NR FR1 TRx only test for " + techAndBandForCustomizedTest);

            // The entry is positional, "key:value;key:value;key:value[;key:value]", giving test
            // plan ID, tech, band and an optional default sequence start; the text before each
            // colon is ignored. For example, "Plan:P1;Tech:NRFR1;Band:78" gives P1, NRFR1 and 78,
            // with start SUB6_Default_Start. Fewer than three parts, or a part without a colon,
            // throws and fails the step.
            string[] techTestItemAndBand = techAndBandForCustomizedTest.Split(';');
            string relatedTestPlanID = techTestItemAndBand[0].Split(':')[1];
            string relatedTech = techTestItemAndBand[1].Split(':')[1];
            string relatedBand = techTestItemAndBand[2].Split(':')[1];
            string defaultSequenceStart = "SUB6_Default_Start";
            if (techTestItemAndBand.Length > 3)
            {
                defaultSequenceStart = techTestItemAndBand[3].Split(':')[1];
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xtrfilePath);
            // Matching walks TestPlan by exact ID, then Tech by name, enabled "true" and
            // defaultSequenceStart, then every Band under each Sequence by number. Each of these
            // attributes must be present on the nodes examined, or the lookup throws.
            XmlNodeList xmlNodeList = xmlDoc.SelectNodes("QSEQTestRecord/TestPlans/TestPlan");
            if (xmlNodeList.Count > 0)
            {
                for (int i = 0; i < xmlNodeList.Count; i++)
                {
                    if (xmlNodeList[i].Attributes["ID"].Value == relatedTestPlanID)
                    {
                        XmlNodeList xmlNodeListOfTech = xmlNodeList[i].SelectNodes("Tech");
                        for (int j = 0; j < xmlNodeListOfTech.Count; j++)
                        {
                            if (xmlNodeListOfTech[j].Attributes["name"].Value == relatedTech && xmlNodeListOfTech[j].Attributes["enabled"].Value == "true" && xmlNodeListOfTech[j].Attributes["defaultSequenceStart"].Value == defaultSequenceStart)
                            {
                                XmlNodeList xmlNodeListOfSequenceUnderTech = xmlNodeListOfTech[j].SelectNodes("Sequence");
                                for (int sequenceNum = 0; sequenceNum < xmlNodeListOfSequenceUnderTech.Count; sequenceNum++)
                                {
                                    XmlNodeList xmlNodeListOfSequenceUnderTech_Bands = xmlNodeListOfSequenceUnderTech[sequenceNum].SelectNodes("Band");
                                    for (int bandNum = 0; bandNum < xmlNodeListOfSequenceUnderTech_Bands.Count; bandNum++)
                                    {
                                        if (xmlNodeListOfSequenceUnderTech_Bands[bandNum].Attributes["number"].Value == relatedBand)
                                        {
                                            Log.Info(TAG, string.Format("Found the correct node for {0}-{1}-{2}", relatedTestPlanID, relatedTech, relatedBand));
                                            // A matched band is enabled even if it was disabled in
                                            // the record.
                                            xmlNodeListOfSequenceUnderTech_Bands[bandNum].Attributes["enabled"].Value = "true";

                                            foreach (XmlNode childNodeUnderBand in xmlNodeListOfSequenceUnderTech_Bands[bandNum].ChildNodes)
                                            {
                                                Log.Info(TAG, "name of childNodeUnderBand:" + childNodeUnderBand.Name);
                                                // Only the band's AbstractConfig children are
                                                // changed; each is enabled, cleared of its old test
                                                // items and given the new ones.
                                                if (childNodeUnderBand.Name == "AbstractConfig")
                                                {
                                                    childNodeUnderBand.Attributes["enabled"].Value = "true";
                                                    XmlNodeList xmlNodeListOfAbstractConfigNodes = childNodeUnderBand.ChildNodes;

                                                    // The child list is live, so removing a node shifts
                                                    // later indices. After each removal the scan
                                                    // restarts at 0, and it stops only after a full pass
                                                    // finds no MeasureAbstract or HandoverAbstract. For
                                                    // children A, MeasureAbstract, B, HandoverAbstract,
                                                    // it removes MeasureAbstract, restarts, removes
                                                    // HandoverAbstract, restarts and ends with A, B.
                                                    for (int z = 0; z < xmlNodeListOfAbstractConfigNodes.Count; )
                                                    {
                                                        XmlNode testNode = xmlNodeListOfAbstractConfigNodes[z];
                                                        Log.Info(TAG, "name of childNodeUnderBand.ChildNodes:" + testNode.Name);
                                                        
                                                        if (testNode.Name == "MeasureAbstract")
                                                        {
                                                            Log.Info(TAG, "Found MeasureAbstract child Node Under this Band,will remove this node.");
                                                            childNodeUnderBand.RemoveChild(testNode);
                                                            z = 0;
                                                        }
                                                        else if (testNode.Name == "HandoverAbstract")
                                                        {
                                                            Log.Info(TAG, "Found HandoverAbstract child Node Under this Band,will remove this node.");
                                                            childNodeUnderBand.RemoveChild(testNode);
                                                            z = 0;
                                                        }
                                                        else
                                                        {
                                                            z++;
                                                        }
                                                    }
                                                    // The new items go under the AbstractConfig node,
                                                    // not under the band, so the additions do not
                                                    // disturb the enclosing loop over the band's
                                                    // children.
                                                    AddSpecifiedTestItemForThisTechAndBandToThisNode(xmlDoc, childNodeUnderBand, relatedTech, relatedBand, device, cache, rfTest);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The record is saved whether or not any band matched.
            xmlDoc.Save(xtrfilePath);
        }

        /// <summary>
        /// Appends three test items to the given AbstractConfig node in this order: a
        /// HandoverAbstract, a Tx MeasureAbstract and an Rx MeasureAbstract. Each value comes from
        /// a key built as tech_band_Specified_Item_Field_values, falling back to the default shown.
        /// For tech NRFR1 and band 78 the first key is
        /// NRFR1_78_Specified_HandoverAbstract_DlChannel_values, with default "HIGH LOW". Values
        /// are copied unchanged into the values attributes, so whether entry counts agree between
        /// fields depends on the configuration.
        /// </summary>
        private void AddSpecifiedTestItemForThisTechAndBandToThisNode(XmlDocument doc, XmlNode childNodeUnderBand,string tech, string band, IDevice device, ICache cache, RfTest rfTest)
        {

            // The current method's name serves as the log tag here instead of TAG.
            string subName = MethodBase.GetCurrentMethod().Name;
            Log.Info(subName, "Start...");

            //------update HandoverAbstract----------------------------
            XElement TestItem = new XElement("HandoverAbstract",
                    new XElement("DlChannel", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_HandoverAbstract_DlChannel_values", "HIGH LOW"))),
                    new XElement("ChBandwidth", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_HandoverAbstract_ChBandwidth_values", "20"))),
                    new XElement("SubCarrierSpacing", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_HandoverAbstract_SubCarrierSpacing_values", "15")))
                );
            // Converting through the target document gives the new node that document as its
            // owner, which AppendChild requires; a node from another document would be rejected.
            childNodeUnderBand.AppendChild(ToXmlNode(TestItem, doc));
            Log.Info(subName, "append HandoverAbstract to node done.");

            //------update MeasureAbstract----------------------------
            TestItem = new XElement(new XElement("MeasureAbstract",
                    new XElement("UlPowerLevel", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_UlPowerLevel_values", "24 24 24"))),
                    new XElement("Modulation", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_Modulation_values", "QPSK 16-QAM 256-QAM"))),
                    new XElement("UlRBAllocation", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_UlRBAllocation_values", "INNER_FULL INNER_FULL OUTER_FULL"))),
                    new XElement("OfdmType", new XAttribute("values", "CP")),
                    new XElement("NetSigValue", new XAttribute("values", "1")),
                    new XElement("UlPowerDelta", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_UlPowerDelta_values", "4"))),
                    new XElement("UlPowerUpperDelta", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_UlPowerUpperDelta_values", "4"))),
                    new XElement("UlPowerLowerDelta", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_UlPowerLowerDelta_values", "3"))),
                    new XElement("DlPowerLevel", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_DlPowerLevel_values", "-120"))),
                    new XElement("EvmUpperLimit", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_EvmUpperLimit_values", "17.5 12.5 8.5"))),
                    new XElement("MeasureUlPower", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureUlPower_values", "true"))),
                    new XElement("MeasureEvm", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureEvm_values", "true true true"))),
                    new XElement("MeasureFreqErr", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureFreqErr_values", "true true true"))),
                    new XElement("MeasureSem", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureSem_values", "true true true"))),
                    new XElement("MeasureObw", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureObw_values", "true true true"))),
                    new XElement("MeasureAclr", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureAclr_values", "true true true"))),
                    new XElement("MeasureSpectFlat", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureSpectFlat_values", "false false false"))),
                    new XElement("MeasureOrigOffset", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureOrigOffset_values", "true true true"))),
                    new XElement("MeasureIbe", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureIbe_values", "false false false"))))
                );
            // The Tx defaults mostly hold three space-separated entries per field, for example
            // UlPowerLevel "24 24 24" beside Modulation "QPSK 16-QAM 256-QAM". OfdmType and
            // NetSigValue are fixed and cannot be configured.
            childNodeUnderBand.AppendChild(ToXmlNode(TestItem, doc));
            Log.Info(subName, "append Tx MeasureAbstract to node done.");
            //--------add Rx test items here---------------

            TestItem = new XElement("MeasureAbstract",
                new XElement("UlPowerLevel", new XAttribute("values", "24")),
                new XElement("Modulation", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_RxMeasureModulation_values", "QPSK"))),
                new XElement("UlRBAllocation", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_RxMeasureUlRBAllocation_values", "OUTER_FULL"))),
                new XElement("OfdmType", new XAttribute("values", "CP")),
                new XElement("NetSigValue", new XAttribute("values", "1")),
                new XElement("DlPowerLevel", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_RxMeasureDlPowerLevel_values", "-50.0 -60.0 -85.0"))),
                new XElement("RxLevelDelta", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_RxMeasureRxLevelDelta_values", "5"))),
                new XElement("MeasureRxLevel", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureRxLevel_values", "true true false"))),
                new XElement("MeasureSensitivity", new XAttribute("values", GetDefaultString(device, tech + "_" + band + "_Specified_MeasureAbstract_MeasureSensitivity_values", "false false true")))
                );
            childNodeUnderBand.AppendChild(ToXmlNode(TestItem, doc));
            Log.Info(subName, "append Rx MeasureAbstract to node done.");


            Log.Info(subName, "Exit.");
        }

        /// <summary>
        /// Streams the element through an XmlReader into a node created by the given document, so
        /// the node can be inserted there. The reader starts in its initial state, and ReadNode
        /// reads the whole element from it.
        /// </summary>
        private XmlNode ToXmlNode(XElement element ,XmlDocument xmlDoc = null)
        {
            using (var xmlReader = element.CreateReader())
            {
                
                // Without a target document a new one is created, and the returned node then
                // belongs only to that document.
                if (xmlDoc == null)
                {
                    xmlDoc = new XmlDocument();
                }
                
                return xmlDoc.ReadNode(xmlReader);
            }
        }

        /// <summary>
        /// Loads the element into a new XmlDocument and returns the document node itself, whose
        /// DocumentElement is the element. The result belongs to that new document, not to any
        /// existing one.
        /// </summary>
        private XmlNode GetXmlNode(XElement element)
        {
            using (var xmlReader = element.CreateReader())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlReader);
                return xmlDoc;
            }
        }


        /// <summary>
        /// Creates an attribute in the node's owner document, sets its value and attaches it.
        /// SetNamedItem replaces any existing attribute of the same name.
        /// </summary>
        public XmlAttribute CreateAttribute(XmlNode node, string attributeName, string value)
        {
            try
            {
                XmlDocument doc = node.OwnerDocument;
                XmlAttribute attr = null;

                attr = doc.CreateAttribute(attributeName);
                attr.Value = value;

                node.Attributes.SetNamedItem(attr);
                return attr;
            }
            catch (Exception e)
            {
                string msg = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Overwrites DlChannel values in each record file of the configured test plan, using
        /// entries "tech,band,channel" separated by semicolons. A file path is processed alone, a
        /// folder path processes every *.xtr file directly in it, and anything else throws.
        /// </summary>
        private void UpdateTestChannelToXtrFile(string xtrfile, IDevice device)
        {
            Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");
            List<string> xtrFileList = new List<string>();
            if (!File.Exists(xtrfile))
            {
                if (Directory.Exists(xtrfile))
                {
                    DirectoryInfo d = new DirectoryInfo(xtrfile);
                    foreach (FileInfo f in d.GetFiles("*.xtr"))
                    {
                        Log.Info(TAG, "Found *.xtr file:" + f.FullName);
                        xtrFileList.Add(f.FullName);
                    }
                }
                else
                {
                    string sMessage = "Passed in xtrfilePath param:" + xtrfile + " is not a file or path, or not exist.";
                    Log.Error(TAG, sMessage);
                    throw new Exception(sMessage);
                }
            }
            else
            {
                xtrFileList.Add(xtrfile);
            }

            // In the default, "NRFR1,2,LOW LOW" gives tech NRFR1, band 2 and channel value "LOW
            // LOW". Each entry needs at least three comma parts, or the split indexing throws.
            string defaultChannelInfo = GetDefaultString(device, "Tech_BandNumber_Channel_ToBeUpdated_InXtr", "NRFR1,2,LOW LOW;NRFR1,5,LOW LOW");
            List<string> channelInfo = new List<string>();
            // Splitting on semicolons would also give a one-entry list for text without a
            // semicolon; both branches yield the list of entries.
            if (defaultChannelInfo.Contains(";"))
            {
                channelInfo = new List<string>(defaultChannelInfo.Split(';'));
            }
            else
            {
                channelInfo.Add(defaultChannelInfo);
            }

            foreach (string xtrOfFile in xtrFileList)
            {
                string nsxpath = @"QSEQTestRecord/TestPlans/TestPlan";
                XmlDocument doc = new XmlDocument();
                doc.Load(xtrOfFile);
                XmlNodeList nlistOfTestPlan = doc.SelectNodes(nsxpath);

                if (nlistOfTestPlan.Count > 0)
                {
                    for (int j = 0; j < nlistOfTestPlan.Count; j++)
                    {
                        string testPlanID = nlistOfTestPlan[j].Attributes["ID"].Value.Trim();
                        Log.Info(TAG, "Testplan ID:" + testPlanID);
                        // Only the test plan whose trimmed ID equals the configured one (default
                        // RFVFS_ALLTECH_MP) is changed; the setting is read again for every test
                        // plan.
                        if (testPlanID == GetDefaultString(device, "TestPlanID_ToBe_Updated", "RFVFS_ALLTECH_MP").Trim())
                        {
                            foreach (XmlNode techNodes in nlistOfTestPlan[j].ChildNodes)
                            {
                                Log.Info(TAG, "Node name:" + techNodes.Name);
                                if (techNodes.Name == "Tech")
                                {
                                    string techInXtr = techNodes.Attributes["name"].Value.Trim();
                                    Log.Info(TAG, "techInXtr:" + techInXtr);
                                    foreach (string infoStringForCurrentTech in channelInfo)
                                    {
                                        string techToBeUpdated = infoStringForCurrentTech.Split(',')[0].Trim();
                                        string bandToBeUpdated = infoStringForCurrentTech.Split(',')[1].Trim();
                                        string channelToBeUpdated = infoStringForCurrentTech.Split(',')[2].Trim();

                                        Log.Info(TAG, "techToBeUpdated:" + techToBeUpdated + ",bandToBeUpdated:" + bandToBeUpdated + ",channelToBeUpdated" + channelToBeUpdated);
                                        // The tech match with the entry is case-insensitive, but
                                        // the branches below compare the record's tech name
                                        // case-sensitively.
                                        if (string.Compare(techInXtr, techToBeUpdated, true) == 0)
                                        {
                                            // For these techs the band in the entry is ignored:
                                            // every DlChannel under the tech's
                                            // AbstractConfig/HandoverAbstract gets the channel
                                            // value.
                                            if (techInXtr == "LTE" || techInXtr == "WCDMA" || techInXtr == "CDMA" || techInXtr == "TDSCDMA")
                                            {
                                                XmlNodeList dLChannelNodeList = techNodes.SelectNodes("AbstractConfig/HandoverAbstract/DlChannel");
                                                if (dLChannelNodeList != null)
                                                {
                                                    foreach (XmlNode DLChannelNode in dLChannelNodeList)
                                                    {
                                                        if (DLChannelNode != null)
                                                        {
                                                            DLChannelNode.Attributes["values"].Value = channelToBeUpdated;
                                                        }
                                                    }
                                                }

                                            }
                                            else if (techInXtr == "NRFR1")
                                            {
                                                // For NRFR1, only the Band children whose number
                                                // equals the entry's band are changed; comment nodes
                                                // are skipped before the attribute lookup.
                                                foreach (XmlNode sequenceNode in techNodes.SelectNodes("Sequence"))
                                                {
                                                    foreach (XmlNode bandNode in sequenceNode.ChildNodes)
                                                    {
                                                        if (bandNode.NodeType != XmlNodeType.Comment && bandNode.Attributes["number"].Value == bandToBeUpdated)
                                                        {
                                                            Log.Info(TAG, "Need update test channel for " + techInXtr + " band " + bandToBeUpdated);
                                                            XmlNodeList dLChannelNodeList = bandNode.SelectNodes("AbstractConfig/HandoverAbstract/DlChannel");
                                                            if (dLChannelNodeList != null)
                                                            {
                                                                foreach (XmlNode DLChannelNode in dLChannelNodeList)
                                                                {
                                                                    if (DLChannelNode != null)
                                                                    {
                                                                        DLChannelNode.Attributes["values"].Value = channelToBeUpdated;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Unsupported techs are logged and left untouched,
                                                // and processing continues with the next entry.
                                                Log.Error(TAG, "tech:" + techInXtr + " not supported, skip to update tech channels.");
                                            }
                                        }
                                    }
                                    Log.Info(TAG, "Channel update done.");
                                }
                            }
                            Log.Info(TAG, "Done for testplan id:" + nlistOfTestPlan[j].Attributes["ID"].Value);
                        }

                    }
                    Log.Info(TAG, "Done for all testplan");
                }
                // Each file is saved after processing, even when nothing matched.
                doc.Save(xtrOfFile);
            }
        }

        /// <summary>
        /// Enables or disables each band in the inputConfiguration files according to the model
        /// info, and can turn RX1 off per band. Every *.xrfver file directly in the given folder is
        /// loaded, changed and saved in place.
        /// </summary>
        private void EnableTestBandInInputConfigurationFile(string inputCfgfilePath, IDevice device, ICache cache)
        {
            Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");
            List<string> xtrFileList = new List<string>();
            if (!File.Exists(inputCfgfilePath))
            {
                if (Directory.Exists(inputCfgfilePath))
                {
                    DirectoryInfo d = new DirectoryInfo(inputCfgfilePath);
                    foreach (FileInfo f in d.GetFiles("*.xrfver"))
                    {
                        Log.Info(TAG, "Found inputConfiguration file:" + f.FullName);
                        xtrFileList.Add(f.FullName);
                    }
                }
                else
                {
                    string sMessage = "Passed in inputConfiguration param:" + inputCfgfilePath + " is not a file or path, or not exist.";
                    Log.Error(TAG, sMessage);
                    throw new Exception(sMessage);
                }
            }

            foreach (string xrfverOfFile in xtrFileList)
            {
                Log.Info(TAG, "Set test bands to inputConfiguration file:" + xrfverOfFile);
                // Only Tech nodes under single-carrier product entries are visited; each of their
                // children is treated as a band node with number and enabled attributes.
                string nsxpath = @"QSEQConfig/Products/Product/SingleCarrier/Tech";
                XmlDocument doc = new XmlDocument();
                doc.Load(xrfverOfFile);
                XmlNodeList nlistOfTech = doc.SelectNodes(nsxpath);

                if (nlistOfTech.Count > 0)
                {
                    for (int j = 0; j < nlistOfTech.Count; j++)
                    {
                        string techName = nlistOfTech[j].Attributes["name"].Value;
                        Console.WriteLine("Tech Name:" + techName);

                        foreach (XmlNode bandNodesUnderTech in nlistOfTech[j].ChildNodes)
                        {
                            foreach (XmlAttribute attr in bandNodesUnderTech.Attributes)
                            {
                                Log.Info(TAG, attr.Name + ":" + attr.Value);
                            }
                            // The input configuration names the tech NRFR1, while the model info
                            // lookups and the per-band key below use NR5GFR1, so the name is
                            // mapped first.
                            if (techName == "NRFR1")
                            {
                                techName = "NR5GFR1";
                            }
                            // A tech that is not tested has each of its bands disabled.
                            if (!Testapplication_NSFT.IsTest(device, techName))
                            {
                                Log.Warning(TAG, string.Format("{0} test not confogured in Model info file, will set all test bands to false.", techName));
                                bandNodesUnderTech.Attributes["enabled"].Value = "false";
                            }
                            else
                            {
                                string bands = String.Empty;
                                Testapplication_NSFT.GetTestBands(device, techName, out bands, true);
                                string band = bandNodesUnderTech.Attributes["number"].Value;

                                // The band list is split on commas and matched exactly: with bands
                                // "1,3,7", band 3 is enabled while band 30 is disabled. Entries
                                // are not trimmed, so "1, 3" would not match 3.
                                if (bands.Split(',').Contains(band))
                                {
                                    bandNodesUnderTech.Attributes["enabled"].Value = "true";
                                }
                                else
                                {
                                    bandNodesUnderTech.Attributes["enabled"].Value = "false";
                                }
                            }

                            // The key is prefix_tech_Band_number_DisableRx1_true_false, for
                            // example P_NR5GFR1_Band_78_DisableRx1_true_false for prefix P. When
                            // it is true, the text of each RX1 child of the band is set to
                            // "false", independent of the enabled decision above.
                            if (GetDefault(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_" + techName + "_Band_" + bandNodesUnderTech.Attributes["number"].Value + "_DisableRx1_true_false", false))
                            {
                                foreach (XmlNode aNodeUnderBandNodes in bandNodesUnderTech.ChildNodes)
                                {
                                    if (aNodeUnderBandNodes.Name == "RX1")
                                    {
                                        aNodeUnderBandNodes.InnerText = "false";
                                    }
                                }
                            }
                        }
                    }
                }
                // Saved in place after every tech in the file has been processed.
                doc.Save(xrfverOfFile);
            }
        }

        /// <summary>
        /// Rewrites limit values in the record files as plain text, not as XML, by replacing
        /// substrings line by line. Target files are found as in the channel updater: a file alone,
        /// or every *.xtr file in a folder.
        /// </summary>
        private void UpdateSpecifiedLimitToXtrFile(string xtrfile, IDevice device)
        {
            Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");
            List<string> xtrFileList = new List<string>();
            if (!File.Exists(xtrfile))
            {
                if (Directory.Exists(xtrfile))
                {
                    DirectoryInfo d = new DirectoryInfo(xtrfile);
                    foreach (FileInfo f in d.GetFiles("*.xtr"))
                    {
                        Log.Info(TAG, "Found *.xtr file:" + f.FullName);
                        xtrFileList.Add(f.FullName);
                    }
                }
                else
                {
                    string sMessage = "Passed in xtrfilePath param:" + xtrfile + " is not a file or path, or not exist.";
                    Log.Error(TAG, sMessage);
                    throw new Exception(sMessage);
                }
            }
            else
            {
                xtrFileList.Add(xtrfile);
            }

            // The filter is a list of pairs separated by '#', each pair written "old;new". For
            // example, the first default pair replaces <UlPowerDelta values="3" with <UlPowerDelta
            // values="4". Because each search text ends with the closing quote, <UlPowerDelta
            // values="2" does not match inside <UlPowerDelta values="2 2 10".
            string defalutLimitName = "<UlPowerDelta values=\"3\";<UlPowerDelta values=\"4\"#<UlPowerDelta values=\"2\";<UlPowerDelta values=\"4\"#<RxLevelDelta values=\"3\";<RxLevelDelta values=\"5\"#<RxLevelDelta values=\"2\";<RxLevelDelta values=\"5\"#<UlPowerDelta values=\"2 2 10\";<UlPowerDelta values=\"3 3 10\"#enabled=\"true\">WCDMA_PwrSweep;enabled=\"false\">WCDMA_PwrSweep#<UlPowerUpperDelta values=\"2\";<UlPowerUpperDelta values=\"4\"#<UlPowerLowerDelta values=\"2\";<UlPowerLowerDelta values=\"4\"#<UlPowerUpperDelta values=\"2 3\";<UlPowerUpperDelta values=\"4 3\"";
            string limitFilter = GetDefaultString(device, "Limit_Name_ToBeUpdated_InXtr", defalutLimitName);

            Log.Info(MethodBase.GetCurrentMethod().Name, "Default limit to be updated:" + defalutLimitName);
            List<string> layerThreeFilterList = new List<string>();
            // Without '#', the whole setting is treated as one pair.
            if (limitFilter.Trim().Contains("#"))
            {
                layerThreeFilterList = new List<string>(limitFilter.Split('#'));
            }
            else
            {
                layerThreeFilterList.Add(limitFilter);
            }

            List<string> updatedXtrOfFileList = new List<string>();

            foreach (string xtrFile in xtrFileList)
            {
                Log.Info(MethodBase.GetCurrentMethod().Name, "Update limit in file:" + xtrFile);
                // The buffer is cleared for each file, so each file is written back with only its
                // own lines.
                updatedXtrOfFileList.Clear();
                // The file is read completely and the reader disposed before the writer below
                // opens the same path for overwriting.
                using (StreamReader reader = new StreamReader(xtrFile))
                {
                    foreach (string x in reader.ReadToEnd().Split('\n'))
                    {
                        string updatedLine = x;
                        foreach (string pair in layerThreeFilterList)
                        {
                            // A pair without a semicolon is ignored. The text before the first
                            // semicolon is searched for, and the part after it replaces every
                            // occurrence in the line.
                            if (pair.Trim().Contains(";"))
                            {
                                string limitToBeReplaced = pair.Split(';')[0].Trim();
                                string updatedLimit = pair.Split(';')[1].Trim();
                                if (x.Contains(limitToBeReplaced))
                                {
                                    updatedLine = x.Replace(limitToBeReplaced, updatedLimit);
                                }
                            }
                        }
                        updatedXtrOfFileList.Add(updatedLine);
                    }
                }

                Log.Info(MethodBase.GetCurrentMethod().Name, "Write limit back to file:" + xtrFile);
                // StreamWriter on this path overwrites the file with the collected lines, each
                // followed by a newline.
                using (StreamWriter writer = new StreamWriter(xtrFile))
                {
                    foreach (string x in updatedXtrOfFileList)
                    {
                        writer.WriteLine(x);
                    }
                }
            }
        }
	}
}
