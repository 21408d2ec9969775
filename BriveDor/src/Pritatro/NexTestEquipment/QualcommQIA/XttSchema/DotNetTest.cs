namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Parses the <see cref="TestBase"/>.DotNetProperties node
    /// </summary>
    public class DotNetTest : TestBase
    {
        [XmlElement()]
        public DotNetProperties DotNetProperties;

        /// <summary>
        /// TC is somewhat of a strictly typed xml api/schema, i.e. you cannot add new elements, but are allowed to patch things (elements?) with defaults/or/nulls.
        /// Take an example in the tapi for Target Set, you can set a password = "", but the password attribute will always be there in the XTT.
        /// For HIVE tests, they have a descriptions[] collection, with the invokePoint to be either BEFORE_PLAY or BEFORE_SET, yet only one can be present.  The BEFORE_PLAY, for example,
        /// will always be present with a value string of "".  You can delete the BEFORE_PLAY slot, which will leave the collection at BEFORE_SET, but you cannot add back the BEFORE_PLAY slot
        /// </summary>
        /// <param name="allParams"></param>
        public override void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames)
        {
            // Test naming and parameter collection live on the properties node, which carries
            // TestName.
            this.DotNetProperties.AdditionalParsing(allParams, testNames, paramNames);
        }
    }

    /// <summary>
    /// Handles the DotNetProperties node of a <see cref="TestBase"/>
    /// </summary>
    public class DotNetProperties : PropertyBase
    {
        [XmlElement()]
        public string IsSetupTestStep;
        [XmlElement()]
        public string IsTearDownTestStep;
        [XmlElement()]
        public string CanAddToTestPlan;
        [XmlElement()]
        public string IsManual;
        [XmlElement()]
        public string FailString;
        [XmlElement()]
        public string CreateNewInstance;
        [XmlElement()]
        public string MinDllVersion;
        [XmlElement()]
        public string DllName;

        public void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames)
        {
            // Must run before the parameters are collected, since each ParamData copies the
            // parent's TestName.
            this.TestName = testNames.GetUniqName(this.TestName);
            foreach (ParameterCls pc in Parameters)
            {
                pc.AdditionalParsing(allParams, paramNames, this);
            }
        }
    }

    /// <summary>
    /// Parses the <see cref="TestBase"/>.FolderProperties node
    /// </summary>
    public class FolderTest : TestBase
    {
        [XmlElement()]
        public FolderProperties FolderProperties { get; set; }
        
        [XmlElement("HiveTest", typeof(HiveTest))]
        [XmlElement("FolderTest", typeof(FolderTest))]
        [XmlElement("ScriptTest", typeof(ScriptTest))]
        [XmlElement("DotNetTest", typeof(DotNetTest))]
        public TestBase[] TestArray { get; set; }

        /// <summary>
        /// TC is somewhat of a strictly typed xml api/schema, i.e. you cannot add new elements, but are allowed to patch things (elements?) with defaults/or/nulls.
        /// Take an example in the tapi for Target Set, you can set a password = "", but the password attribute will always be there in the XTT.
        /// For HIVE tests, they have a descriptions[] collection, with the invokePoint to be either BEFORE_PLAY or BEFORE_SET, yet only one can be present.  The BEFORE_PLAY, for example,
        /// will always be present with a value string of "".  You can delete the BEFORE_PLAY slot, which will leave the collection at BEFORE_SET, but you cannot add back the BEFORE_PLAY slot
        /// </summary>
        /// <param name="allParams"></param>
        public override void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames)
        {
            this.FolderProperties.AdditionalParsing();
            // A folder may hold no child tests; the array is null then.
            if (TestArray != null)
            {
                foreach (TestBase test in TestArray)
                {
                    test.AdditionalParsing(allParams, testNames, paramNames);
                }
            }
        }
    }

    /// <summary>
    /// Handles the FolderProperties node of a <see cref="TestBase"/>
    /// </summary>
    public class FolderProperties : PropertyBase
    {
        [XmlElement()]
        public string IsSetupTestStep { get; set; }
        [XmlElement()]
        public string IsTearDownTestStep { get; set; }
        [XmlElement()]
        public string CanAddToTestPlan { get; set; }
        [XmlElement()]
        public string IsManual { get; set; }
        [XmlElement()]
        public string FolderForTestLoop { get; set; }
        [XmlElement()]
        public string Failed { get; set; }
        [XmlElement()]
        public string LinkChecksum { get; set; }
        [XmlElement()]
        public string ConfigLocation { get; set; }
        [XmlElement()]
        public string ConfigChecksum { get; set; }

        public void AdditionalParsing()
        {
        }
    }

    /// <summary>
    /// Parsed the <see cref="TestBase"/>.HiveProperties node of a Hive test.  Yea, TC's configuration tests studiously avoid acronyms, but I don't like ambiguity.
    /// </summary>
    public class HiveTest : TestBase
    {
        [XmlElement()]
        public HiveProperties HiveProperties { get; set; }
        
        /// <summary>
        /// TC is somewhat of a strictly typed xml api/schema, i.e. you cannot add new elements, but are allowed to patch things (elements?) with defaults/or/nulls.
        /// Take an example in the tapi for Target Set, you can set a password = "", but the password attribute will always be there in the XTT.
        /// For HIVE tests, they have a descriptions[] collection, with the invokePoint to be either BEFORE_PLAY or BEFORE_SET, yet only one can be present.  The BEFORE_PLAY, for example,
        /// will always be present with a value string of "".  You can delete the BEFORE_PLAY slot, which will leave the collection at BEFORE_SET, but you cannot add back the BEFORE_PLAY slot
        /// </summary>
        /// <param name="allParams"></param>
        public override void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames)
        {
            this.HiveProperties.AdditionalParsing(allParams, testNames, paramNames);
        }
    }

    public class HiveProperties : PropertyBase
    {
        [XmlElement()]
        public string IsSetupTestStep { get; set; }

        [XmlElement()]
        public string IsTearDownTestStep { get; set; }

        [XmlElement()]
        public string CanAddToTestPlan { get; set; }

        [XmlElement()]
        public string IsManual { get; set; }

        [XmlElement()]
        public string DLLName { get; set; }

        [XmlElement()]
        public string HIVENodeProperties { get; set; }

        public void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames)
        {
            // Same renaming as DotNetProperties, so repeated Hive tests get "[1]", "[2]" suffixes.
            this.TestName = testNames.GetUniqName(this.TestName);
            foreach (ParameterCls pc in Parameters)
            {
                pc.AdditionalParsing(allParams, paramNames, this);
            }
        }
    }

    /// <summary>
    /// Parameters is the base of the XTT parameter.  This gets superhairy, because the param can be a value, element1[], element1[subElement[]], element[subElement1[],subElement2[]]
    /// </summary>
    public class ParameterCls
    {
        [XmlElement()]
        public string Name { get; set; }
        [XmlElement()]
        public string RealName { get; set; }
        [XmlElement()]
        public string NoOfElements { get; set; }
        [XmlElement()]
        public string Value { get; set; }
        [XmlElement()]
        public string Unit { get; set; }
        [XmlElement()]
        public string UpperLimit { get; set; }
        [XmlElement()]
        public string LowerLimit { get; set; }
        [XmlElement()]
        public string DataType { get; set; }
        [XmlElement()]
        public string Type { get; set; }
        [XmlElement()]
        public string ParentName { get; set; }
        [XmlElement()]
        public string EnableDataLoggingAsString { get; set; }
        [XmlElement()]
        public string EnableChartingAsString { get; set; }
        [XmlElement()]
        public string UseRunTimeLimits { get; set; }
        [XmlElement()]
        public string Description { get; set; }
        [XmlElement()]
        public string Constraints { get; set; }
        [XmlElement()]
        public string DisplayHint { get; set; }
        [XmlElement()]
        public string ParamRID { get; set; }
        [XmlElement()]
        public string ArrayParameterRIDsAsString { get; set; }
        [XmlElement()]
        public string GlobalVariableName { get; set; }

        public void AdditionalParsing(List<ParamData> allParams, SortedSet<string> paramNames, PropertyBase parent)
        {
            // Create validates immediately and can throw for a parameter whose stored value does
            // not parse as its DataType.
            ParamData pd = ParamData.Create(this, parent);
            paramNames.Add(pd.Name);
            allParams.Add(pd);
        }
    }

    /// <summary>
    /// Exception
    /// </summary>
    public class PatchApiException : Exception
    {
        public PatchApiException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The XML annotations, allows for parsing QC360 syntax of an XTT
    /// </summary>
    [XmlRoot(Namespace = "", ElementName = "SerializeComponents", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class XttRoot
    {
        [XmlElement(ElementName = "theTestTreeInfo")]
        public TestTreeInfo TestTreeInfo { get; set; }

        [XmlElement(ElementName = "theRootTest")]
        public RootTest RootTest { get; set; }

        [XmlElement(ElementName = "thePlugInConfig")]
        public PluginConfig PluginConfig { get; set; }

        [XmlElement]
        public WConfig WConfig { get; set; }

        [XmlElement]
        public string DebugConfig { get; set; }

        [XmlElement(ElementName = "theRegistry")]
        public Registry Registry { get; set; }

        // XTT .NET class properties below here
        
        /// <summary>
        /// For use when writing files back to the QC drive.
        /// </summary>
        [XmlIgnore]
        public string XttFileName {get; set;}

        /// <summary>
        /// A collection of the test's parameters within the entire XTT, flattened / recursed into a simple list
        /// </summary>
        [XmlIgnore]
        public List<ParamData> AllParams {get; private set;}

        /// <summary>
        /// For GUI's.  The unique parameters.
        /// </summary>
        [XmlIgnore]
        public SortedSet<string> ParamNames { get; private set; }

        /// <summary>
        /// For GUI's.  The "test loop appending" test names.
        /// </summary>
        [XmlIgnore]
        public AllTestsSet AllTests { get; private set; }

        /// <summary>
        /// Performance improvement for setting of the PatchApi XTT_PATCH APIs
        /// </summary>
        [XmlIgnore]
        public Dictionary<int, ParamData> ParamMap { get; private set; }

        /// <summary>
        /// Contains the detailed patch.
        /// </summary>
        [XmlIgnore]
        public XTT_PATCH Patch { get; private set; }

        /// <summary>
        /// Construct the host class with the main damned list types
        /// </summary>
        public void AdditionalParsing()
        {
            // Rebuilt on every call, so running it again does not stack entries, though the test
            // names are renamed again.
            AllParams = new List<ParamData>();
            ParamNames = new SortedSet<string>();
            ParamMap = new Dictionary<int, ParamData>();
            AllTests = new AllTestsSet();
            // Order matters here.
            TestTreeInfo.AdditionalParsing();
            RootTest.AdditionalParsing(AllParams, AllTests, ParamNames);
            foreach (ParamData pd in AllParams)
            {
                int key = pd.GetKey();
                // Indexer, not Add: on a key collision the later parameter silently wins.
                ParamMap[key] = pd;
            }
        }

        /// <summary>
        /// XTT Parameter API: Create the <see cref="XttRoot"/> from file on disk.
        /// </summary>
        /// <param name="xttFileName"></param>
        /// <returns></returns>
        public static XttRoot Parse(string xttFileName)
        {
            XttRoot xtt;
            XmlSerializer serializer = new XmlSerializer(typeof(XttRoot));
            using (FileStream fs = new FileStream(xttFileName, FileMode.Open, FileAccess.Read))
            {
                xtt = (XttRoot)serializer.Deserialize(fs);
                // Only the file name is kept, matching what XTT_PATCH.Create stores.
                xtt.XttFileName = System.IO.Path.GetFileName(xttFileName);
                xtt.AdditionalParsing();
            }
            return xtt;
        }

        /// <summary>
        /// This would get called when you close a XTT.
        /// </summary>
        /// <param name="xttFileName"></param>
        /// <param name="writeUniqueNames"></param>
        public void Store(string xttFileName, bool writeUniqueNames=true)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XttRoot));
            using (FileStream fs = new FileStream(xttFileName, FileMode.Create, FileAccess.Write))
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.OmitXmlDeclaration = false;
                settings.Indent = true;

                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(fs, settings))
                {
                    // For serializing, there are times when manifest constant is needed (i.e. full XML output).  So,
                    // using in a dispose, to avoid the need for a store(f, false) and store(f, true)
                    using (new UniqueNames(writeUniqueNames))
                    {
                        writer.WriteStartDocument();
                        writer.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='C:\\Program Files (x86)\\Qualcomm\\QDART\\QSPRStyleSheets\\QTMTestTree ver4.xsl'");
                        writer.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='C:\\Program Files (x86)\\Qualcomm\\QDART\\QSPRStyleSheets\\qtmtesterrorcode.xsl'");
                        serializer.Serialize(writer, this);
                    }
                }
            }
        }

        /// <summary>
        /// XTT Parameter Apply, API to patch an XTT, i.e. this is largely equivalent to the C# statement:
        /// (obj as HiveProperties).Parameters[idx].Value = obj.Description
        /// </summary>
        /// <param name="patchFileName"></param>
        public void OpenPatch(string patchFileName)
        {
            // Only one patch can be open at a time; close or abort it first.
            if (this.Patch != null) throw new PatchApiException("A patch is currently open.");
            OpenPatch(XTT_PATCH.Parse(patchFileName));
        }
        public void OpenPatch(XTT_PATCH patch)
        {
            if (this.Patch != null) throw new PatchApiException("A patch is currently open.");
            this.Patch = patch;
            try
            {
                OpenPatch();
            }
            catch
            {
                DiscardOpenPatch();
                throw;
            }
        }

        public void ApplyPatch()
        {
            if (Patch == null)
            {
                throw new PatchApiException("Patch is not open - did you forget to call OpenPatch?");
            }
            if (Patch.Xtt == XttFileName)
            {
                foreach (ParamData pd in Patch.ParamData)
                {
                    // Saves the current value so UndoPatch can restore it. Applying twice saves
                    // the patched value, losing the true original.
                    pd.XttParamData.OriginalValue = pd.XttParamData.Value;
                    // Writes through to the XTT parameter, because XttParamData wraps one.
                    pd.XttParamData.Value = pd.PatchValue;
                }
            }
            else
            {
                throw new PatchApiException(string.Format("XTT Patch can only be applied to '{0}'", Patch.Xtt));
            }
        }

        public void ApplyPatch(string patchFileName)
        {
            OpenPatch(patchFileName);
            ApplyPatch();
            // Closing clears PatchValue and drops Patch, so UndoPatch is no longer possible after
            // this overload.
            ClosePatch();
        }

        public void ClosePatch()
        {
            if (Patch == null)
            {
                throw new PatchApiException("Patch is not open.");
            }
            foreach (ParamData pd in Patch.ParamData)
            {
                // Clears only the marker copy held in ParamMap; the patched XTT value stays.
                pd.XttParamData.PatchValue = "";
            }
            this.Patch = null;
        }

        public void AbortPatch()
        {
            // Undo must run first, because ClosePatch drops Patch, which UndoPatch needs.
            UndoPatch();
            ClosePatch();
        }

        public void UndoPatch()
        {
            if (Patch == null)
            {
                throw new PatchApiException("Patch is not open");
            }
            foreach (ParamData pd in Patch.ParamData)
            {
                if (pd.XttParamData != null)
                {
                    pd.XttParamData.Value = pd.XttParamData.OriginalValue;
                }
            }
        }

        private void DiscardOpenPatch()
        {
            foreach (ParamData pd in this.Patch.ParamData)
            {
                if (pd.XttParamData != null)
                {
                    pd.XttParamData.PatchValue = "";
                    pd.XttParamData = null;
                }
            }
            this.Patch = null;
        }

        private void OpenPatch()
        {
            if (Patch.Xtt == this.XttFileName)
            {
                foreach (ParamData pd in this.Patch.ParamData)
                {
                    int key = pd.GetKey();
                    if (ParamMap.ContainsKey(key))
                    {
                        // Links each patch entry to its XTT parameter; the assignment validates
                        // the value against the XTT DataType.
                        ParamMap[key].PatchValue = pd.PatchValue;
                        pd.XttParamData = ParamMap[key];
                    }
                    else
                    {
                        // Tells a missing test from a missing parameter for a clearer error; the
                        // public OpenPatch discards the patch after either throw.
                        if (!AllTests.AllTests.Contains(pd.TestName)){
                            throw new PatchApiException(string.Format("XTT Patch could not be applied - Test '{0}' not found.", pd.TestName));
                        }
                        else
                        {
                            throw new PatchApiException(string.Format("XTT Patch could not be applied - Parameter '{0}' not found in '{1}'", pd.Name, pd.TestName));
                        }
                    }
                }
            }
            else
            {
                throw new PatchApiException(string.Format("XTT Patch can only be applied to '{0}'", Patch.Xtt));
            }
        }
    }

    /// <summary>
    /// Handles The RootTest node of a TestTreeInfo
    /// </summary>
    public class RootTest : TestBase
    {
        [XmlElement()]
        public FolderProperties FolderProperties { get; set; }

        /// <summary>
        /// The base class gets serialized differently by TC's XML Serializer depending on variable type.  XmlElement("FolderTest") works out nicely as it is strictly typed as well.
        /// </summary>
        [XmlElement("FolderTest")]
        public FolderTest[] FolderTest { get; set; }

        [XmlElement()]
        public RootProperties RootProperties { get; set; }

        public override void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames)
        {
            this.FolderProperties.AdditionalParsing();
            // Unlike FolderTest, no null check: a root with no FolderTest children throws here.
            foreach (FolderTest test in this.FolderTest)
            {
                test.AdditionalParsing(allParams, testNames, paramNames);
            }
            this.RootProperties.AdditionalParsing();
        }
    }
}
