/*
 * Maps a test-tree configuration XML document onto classes for XmlSerializer, with nearly every
 * setting kept as text. No conversion to numbers or booleans happens here. PropertyBase holds the
 * settings that test nodes share, including their Parameters and a TestName whose value depends on
 * the static writeUniqueNames flag. TestBase requires an AdditionalParsing step; for a script
 * node, ScriptTest passes it to ScriptProperties. That step renames the test through AllTestsSet
 * and hands each parameter the shared parameter list, the name set and its owning properties. It
 * reads deserialized members, so it has to run after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;


namespace Pritatro.NexTestEquipment.QualcommQIA.XttSchema
{
    /// <summary>
    /// Extends PropertyBase with tree-level settings; every value stays the raw element text.
    /// </summary>
    public class RootProperties : PropertyBase
    {
        /// <summary>
        /// XmlSerializer takes element names from property names exactly as spelled, so renaming
        /// any property here changes which XML element it reads and writes.
        /// </summary>
        [XmlElement] public string IsSetupTestStep { get; set; }
        [XmlElement] public string IsTearDownTestStep { get; set; }
        [XmlElement] public string CanAddToTestPlan { get; set; }
        [XmlElement] public string IsManual { get; set; }
        [XmlElement] public string FolderForTestLoop { get; set; }
        [XmlElement] public string LinkChecksum { get; set; }
        [XmlElement] public string ConfigLocation { get; set; }
        [XmlElement] public string ConfigChecksum { get; set; }
        [XmlElement] public string Server { get; set; }
        [XmlElement] public string Database { get; set; }
        [XmlElement] public string EnableDatabase { get; set; }
        [XmlElement] public string ForceRegistrationOnLinkedTreeChange { get; set; }
        [XmlElement] public string RegisteredLinkedTreeOnly { get; set; }
        [XmlElement] public string AutoUpdateLinkedTree { get; set; }
        [XmlElement] public string ConfigFileName { get; set; }
        [XmlElement] public string EditQGroups { get; set; }
        [XmlElement] public string RegisteredMachine { get; set; }
        [XmlElement] public string SiteKey { get; set; }
        [XmlElement] public string TreeType { get; set; }
        [XmlElement] public string StopOnFirstTestFailure { get; set; }
        [XmlElement] public string TreeFileName { get; set; }
        [XmlElement] public string TreeStringID { get; set; }
        [XmlElement] public string EnforceTestDllVersions { get; set; }

        public void AdditionalParsing()
        {
        }
    }

    /// <summary>
    /// A script test node whose settings sit in a nested ScriptProperties element.
    /// </summary>
    public class ScriptTest : TestBase
    {
        [XmlElement] public ScriptProperties ScriptProperties { get; set; }

        public override void AdditionalParsing(List<ParamData> allParams,
                                               AllTestsSet testNames, SortedSet<string> paramNames)
        {
            // ScriptProperties must be present in the XML: when the element is missing this
            // property is null and the call throws NullReferenceException.
            ScriptProperties.AdditionalParsing(allParams, testNames, paramNames);
        }
    }

    /// <summary>
    /// Adds the process-launch settings of a script node to the shared PropertyBase members.
    /// </summary>
    public class ScriptProperties : PropertyBase
    {
        [XmlElement] public string DebugWindowName { get; set; }
        [XmlElement] public string RedirectStandardOutput { get; set; }
        [XmlElement] public string UseShellExecute { get; set; }

        [XmlElement] public string Verb { get; set; }
        [XmlElement] public string CreateNoWindow { get; set; }

        public void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames,
                                      SortedSet<string> paramNames)
        {
            // This reads the TestName getter, so when writeUniqueNames is false the name passed in
            // already has any trailing "[n]" removed. The stored name is replaced with whatever
            // GetUniqName returns.
            TestName = testNames.GetUniqName(TestName);
            // Parameters comes from an XmlArray. When the element is absent it can be null, and
            // is then treated as empty.
            foreach (var param in Parameters ?? new ParameterCls[0])
            {
                // Each parameter receives this object as its owner, together with the shared list
                // and name set it may add to.
                param.AdditionalParsing(allParams, paramNames, this);
            }
        }
    }

    public class XttXmlElement
    {
        /// <summary>
        /// None of the element classes here override this, so calling it on them does nothing.
        /// </summary>
        public virtual void AdditionalParsing()
        {
        }
    }

    public class TestTreeInfo : XttXmlElement
    {
        [XmlElement] public string TestTreeVersion { get; set; }
        [XmlElement] public string SourceApplication { get; set; }
        /// <summary>
        /// Items sit inside a wrapping QGlobalVariables element, and each item element is named
        /// after the QGlobalVariable type.
        /// </summary>
        [XmlArray(ElementName = "QGlobalVariables")] public QGlobalVariable[] QGlobalVariable { get; set; }
    }

    public class QGlobalVariable : XttXmlElement
    {
        [XmlElement] public string Name { get; set; }
    }

    public class PluginConfig : XttXmlElement
    {
        [XmlElement] public string NumPlugIn { get; set; }
        /// <summary>
        /// An array marked XmlElement has no wrapper: each repeated AllConfig element becomes one
        /// entry, and the same holds for TestResultsConfig.
        /// </summary>
        [XmlElement] public AllConfig[] AllConfig { get; set; }
        [XmlElement] public TestResultsConfig[] TestResultsConfig { get; set; }
    }

    public class AllConfig : XttXmlElement
    {
        [XmlElement] public string PlugInName { get; set; }
    }

    public class TestResultsConfig : XttXmlElement
    {
        [XmlElement] public string PlugInName { get; set; }

        /// <summary>
        /// Repeated child elements literally named "string" fill this array.
        /// </summary>
        [XmlElement(ElementName = "string")] public string[] StringElement { get; set; }
        [XmlElement] public string[] PlugInConfigNames { get; set; }
    }

    public class WConfig : XttXmlElement
    {
        /// <summary>
        /// Element names follow the property spellings, including "Consective", "Seperate" and
        /// "Spash", so the XML must use those spellings.
        /// </summary>
        [XmlElement] public string BailOutLogicFixedNumber { get; set; }
        [XmlElement] public string BailOutLogicFixedPercentage { get; set; }
        [XmlElement] public string BailOutLogicFixedNumberConsective { get; set; }

        [XmlElement] public string BailOutLogicFixedPercentageConsective { get; set; }

        [XmlElement] public string BailOutLogic { get; set; }
        [XmlElement] public string SkipTCOnOpenIR { get; set; }
        [XmlElement] public string SkipTCOnOpenSetupIssues { get; set; }
        [XmlElement] public string SkipTCOnOpenAutomationIssues { get; set; }
        [XmlElement] public string SkipTCOnIssuesAPIBase { get; set; }
        [XmlElement] public string NumberOfDaysToLookUpIssues { get; set; }
        [XmlElement] public string ResetGlobalVariables { get; set; }
        [XmlElement] public string SuppressSerialNumberDialog { get; set; }
        [XmlElement] public string CreateDebugWindowsOnLoading { get; set; }
        [XmlElement] public string ListofDebugWinNames { get; set; }
        [XmlElement] public string SuppressResultsDialog { get; set; }
        [XmlElement] public string ShowFailedTests { get; set; }
        [XmlElement] public string ClearSerialNumber { get; set; }
        [XmlElement] public string CustomLinkAppName { get; set; }
        [XmlElement] public string CustomLinkAppArgs { get; set; }
        [XmlElement] public string CustomAppToolTip { get; set; }
        [XmlElement] public string UseDllSearch { get; set; }
        [XmlElement] public string DLLPaths { get; set; }
        [XmlElement] public string AlwaysOpenFile { get; set; }
        [XmlElement] public string OpenPreviousFile { get; set; }
        [XmlElement] public string AutoSyncTree { get; set; }
        [XmlElement] public string SimulationMode { get; set; }
        [XmlElement] public string RecentFileListSize { get; set; }
        [XmlElement] public string SuppressWarnings { get; set; }
        [XmlElement] public string SuppressSpashScreen { get; set; }
        [XmlElement] public string VerifyDllVersion { get; set; }
        [XmlElement] public string DoubleClickRunsTest { get; set; }
        [XmlElement] public string MinimizeAtStartup { get; set; }
        [XmlElement] public string AskBeforeStoppingTree { get; set; }
        [XmlElement] public string SaveAllDebugWindows { get; set; }
        [XmlElement] public string MaxDisplayDebugCharacters { get; set; }
        [XmlElement] public string RefreshCurrSettings { get; set; }
        [XmlElement] public string ShowTimeStamp { get; set; }
        [XmlElement] public string ShowDateStamp { get; set; }
        [XmlElement] public string AutoResizeDebugWindows { get; set; }
        [XmlElement] public string ShowDebugMessages { get; set; }
        [XmlElement] public string ShowToolTips { get; set; }
        [XmlElement] public string IconSize { get; set; }
        [XmlElement] public string IconType { get; set; }
        [XmlElement] public string EnableTracing { get; set; }
        [XmlElement] public string EnableSound { get; set; }
        [XmlElement] public string EnableHiveTracing { get; set; }
        [XmlElement] public string DebugWindowSaveLocation { get; set; }
        [XmlElement] public string SaveDebugOnlyOnFail { get; set; }
        [XmlElement] public string SaveInSubFolders { get; set; }
        [XmlElement] public string TestResultsSaveLocation { get; set; }
        /// <summary>
        /// The property is SFont, but it maps to the lower-case element "sFont".
        /// </summary>
        [XmlElement(ElementName = "sFont")] public SFont SFont { get; set; }
        [XmlElement] public string LastUsedSerialNumber { get; set; }
        [XmlElement] public string StartUpTTDPlugin { get; set; }
        [XmlElement] public string DebugTraceLevel { get; set; }
        [XmlElement] public string SeperateTraceLevelWindows { get; set; }
        [XmlElement] public string DebugWindowUpdateOption { get; set; }
        [XmlElement] public string AutoScrollDebugWindows { get; set; }
        [XmlElement] public string TestResultMessageProcessingOption { get; set; }
        [XmlElement] public string EnableSUITEOutParam { get; set; }
        [XmlElement] public string EnableSuiteGV { get; set; }
        [XmlElement] public string SuiteParamGVs { get; set; }
        [XmlElement] public string AllowOperatorRunUnregisteredTrees { get; set; }
        [XmlElement] public string AllowOperatorAbortTestRun { get; set; }
        [XmlElement] public string CustomStartupEvents { get; set; }
        [XmlElement] public string SearchString { get; set; }
        [XmlElement] public string CurrentSearchOptions { get; set; }
        [XmlElement] public string SearchCaseMatch { get; set; }
        [XmlElement] public string TreeItemMargin { get; set; }
        [XmlElement] public string NodeDetailsChoice { get; set; }
        [XmlElement] public string ShowSingleStepTestCaseSteps { get; set; }
        [XmlElement] public string SendAllInputConditions { get; set; }
        [XmlElement] public string WarnXmlForDbMissing { get; set; }
    }

    /// <summary>
    /// Font settings are kept as text, so size and style are not parsed into numbers or enums.
    /// </summary>
    public class SFont : XttXmlElement
    {
        [XmlElement] public string FontFamily { get; set; }
        [XmlElement] public string GraphicsUnit { get; set; }
        [XmlElement] public string Size { get; set; }
        [XmlElement] public string Style { get; set; }
    }

    public class Registry : XttXmlElement
    {
        [XmlElement] public QTMThisPCTarget QTMThisPCTarget { get; set; }
    }

    public class QTMThisPCTarget : XttXmlElement
    {
        [XmlElement] public string Name { get; set; }
        /// <summary>
        /// Like the other XmlElement arrays, repeated TestContainers elements each add one entry
        /// and are not wrapped.
        /// </summary>
        [XmlElement] public TestContainers[] TestContainers { get; set; }
        [XmlElement] public string Expanded { get; set; }
        [XmlElement] public string Key { get; set; }
    }

    public class TestContainers : XttXmlElement
    {
        [XmlElement] public string Key { get; set; }
        [XmlElement] public string Name { get; set; }
        [XmlElement] public Tests[] Tests { get; set; }
        [XmlElement] public string TargetType { get; set; }
        [XmlElement] public string TargetName { get; set; }
        [XmlElement] public string Expanded { get; set; }
        [XmlElement] public string HideTests { get; set; }
        [XmlElement] public string ContainerType { get; set; }
        [XmlElement] public string Version { get; set; }
    }

    public class Tests : XttXmlElement
    {
        [XmlElement] public string Name { get; set; }
        /// <summary>
        /// Uses the same wrapped Parameters layout as PropertyBase.Parameters.
        /// </summary>
        [XmlArray(ElementName = "Parameters")] public ParameterCls[] Parameters { get; set; }
    }

    public class Scenarios : XttXmlElement
    {
        /// <summary>
        /// Repeated LoopConditions elements, each holding its loop definition as strings such as
        /// LoopValuesAsString.
        /// </summary>
        [XmlElement] public LoopConditions[] LoopConditions { get; set; }
        [XmlElement] public string DontRunConditionAsString { get; set; }
        [XmlElement] public string ConditionCheckAsString { get; set; }
        [XmlElement] public string DescriptionsAsString { get; set; }
        [XmlElement] public string SuppressWarnings { get; set; }
    }

    public class LoopConditions : XttXmlElement
    {
        [XmlElement] public string LoopDetails { get; set; }
        [XmlElement] public string LoopName { get; set; }
        [XmlElement] public string TestName { get; set; }
        [XmlElement] public string ParamName { get; set; }
        [XmlElement] public string DataType { get; set; }
        [XmlElement] public string LoopType { get; set; }
        [XmlElement] public string LoopOnType { get; set; }
        [XmlElement] public string LoopValuesAsString { get; set; }
        [XmlElement] public string LoopValuesFinalAsString { get; set; }
        [XmlElement] public string ArrayIndex { get; set; }
        [XmlElement] public string Array2DIndex { get; set; }
        [XmlElement] public string ScenarioID { get; set; }
        [XmlElement] public string TestIndex { get; set; }
        [XmlElement] public string OriginalValue { get; set; }
    }

    /// <summary>
    /// Declares its members as public fields, which XmlSerializer reads and writes just like
    /// properties.
    /// </summary>
    public abstract class TestBase
    {
        /// <summary>
        /// The element name keeps its lower-case first letter, so the XML must match it exactly.
        /// </summary>
        [XmlElement] public string preRequisiteFailed;
        /// <summary>
        /// NodeType is read from an attribute of the node element, not from a child element.
        /// </summary>
        [XmlAttribute] public string NodeType;
        [XmlElement] public string Index;
        [XmlElement] public string OriginalIndex;
        [XmlElement] public string AbortFolder;
        [XmlElement] public string IsTestStep;

        /// <summary>
        /// Each concrete test must implement this pass that runs after deserialization, using the
        /// shared parameter list, the test-name set and the parameter-name set.
        /// </summary>
        public abstract void AdditionalParsing(List<ParamData> allParams, AllTestsSet testNames, SortedSet<string> paramNames);
    }

    public class PropertyBase
    {
        /// <summary>
        /// Because the flag is static, it applies to every PropertyBase instance at once. It
        /// changes both what TestName returns in code and what XmlSerializer writes, since
        /// serialization goes through the getter.
        /// </summary>
        [XmlIgnore] public static bool writeUniqueNames = true;
        [XmlAttribute] public string NodeType { get; set; }
        [XmlElement] public string Expanded { get; set; }
        /// <summary>
        /// Holds the name exactly as it was deserialized or assigned; only the getter strips the
        /// suffix.
        /// </summary>
        [XmlIgnore] private string _testName;

        [XmlElement]
        public string TestName
        {
            // The getter output depends on writeUniqueNames, so reading TestName can give a
            // different value from the one that was set.
            get { return GetName(); }
            set { _testName = value; }
        }

        [XmlElement] public string StopOnError { get; set; }
        [XmlElement] public string TreatExceptionAsError { get; set; }
        [XmlElement] public string RealName { get; set; }
        [XmlElement] public string TargetName { get; set; }
        [XmlElement] public string Description { get; set; }
        [XmlElement] public string BranchOnErrorName { get; set; }
        [XmlElement] public string BranchOnErrorIndex { get; set; }
        [XmlElement] public string BranchOnErrorByName { get; set; }
        [XmlElement] public string RefreshLoopValuesAtLoopStart { get; set; }
        [XmlElement] public Scenarios Scenarios { get; set; }
        [XmlElement] public string CheckStateTest { get; set; }
        /// <summary>
        /// With IsNullable, a null value is written as an element marked xsi:nil="true" instead of
        /// being left out.
        /// </summary>
        [XmlElement(IsNullable = true)] public string IsLinkActive { get; set; }
        [XmlElement] public string BranchOnError { get; set; }
        [XmlElement] public PreCondition PreCondition { get; set; }
        [XmlElement] public string PauseTreeOnCompletion { get; set; }
        [XmlElement] public PostCondition PostCondition { get; set; }
        [XmlElement] public string BookKeeping { get; set; }
        /// <summary>
        /// Repeated LoopLinks elements each add one string, with no wrapper element.
        /// </summary>
        [XmlElement] public string[] LoopLinks { get; set; }
        [XmlElement] public string ToolTest { get; set; }
        [XmlElement] public string TreeMustRun { get; set; }
        [XmlElement] public string MustRunTest { get; set; }
        [XmlElement] public string SkipWhenLinked { get; set; }
        [XmlElement] public string TestErrorCode { get; set; }
        [XmlElement] public string Notes { get; set; }
        [XmlElement] public string TestResultBasedOnLimits { get; set; }
        [XmlElement] public string NodeRID { get; set; }
        [XmlElement] public string NumberOfTests { get; set; }
        [XmlElement] public string FolderMustRun { get; set; }
        [XmlArray(ElementName = "Parameters")] public ParameterCls[] Parameters { get; set; }

        private string GetName()
        {
            if (!writeUniqueNames)
            {
                // When unique names are off, a trailing bracketed index is stripped: "Init[2]"
                // gives "Init". _testName must be non-null here, because Regex.Match throws on a
                // null input.
                Match m = Regex.Match(_testName, @"^(.*)\[\d+\]$");
                if ((m != null) && (m.Groups.Count > 1))
                {
                    return m.Groups[1].ToString();
                }
            }
            // With writeUniqueNames true, the stored name is returned unchanged, including any
            // "[n]" suffix.
            return _testName;
        }
    }

    
}
