// Stand-in for the QSPR runtime SDK (outside code): configuration, tracing, global variables,
// file compression and the small shared types the wrapper uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;

namespace RALNOZA.GlobalVariableManager
{
    public class GlobalVariableEventArgs : EventArgs
    {
        public string GVName { get; private set; }
        public string GVValue { get; private set; }
        public GlobalVariableEventArgs(string name, string value) { GVName = name; GVValue = value; }
    }

    /// <summary>The global variables of one scheduler; raises OnGlobalVariableChange when a value changes.</summary>
    public class GlobalVariableTable
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public event EventHandler<GlobalVariableEventArgs> OnGlobalVariableChange;

        public bool GetGlobalVariable(string name, out string value)
        {
            lock (values) { return values.TryGetValue(name, out value); }
        }

        public void SetGlobalVariable(string name, string value)
        {
            string old;
            bool changed;
            lock (values)
            {
                changed = !values.TryGetValue(name, out old) || old != value;
                values[name] = value;
            }
            if (changed && OnGlobalVariableChange != null)
                OnGlobalVariableChange(this, new GlobalVariableEventArgs(name, value));
        }

        public void SetGlobalVariableObject(string name, object value)
        {
            SetGlobalVariable(name, value == null ? null : value.ToString());
        }

        public bool Contains(string name)
        {
            lock (values) { return values.ContainsKey(name); }
        }
    }

    /// <summary>Static access to the global variables of the scheduler made last.</summary>
    public static class QTMGlobalVariable
    {
        internal static GlobalVariableTable Current = new GlobalVariableTable();
        public static bool GetGlobalVariable(string name, out string value) { return Current.GetGlobalVariable(name, out value); }
        public static void SetGlobalVariable(string name, string value) { Current.SetGlobalVariable(name, value); }
    }
}

namespace RALNOZA.QsprShared
{
    public class PhoneStart
    {
        public int count;
    }

    public static class GlobalInformation
    {
        public static RALNOZA.QsprShared.Config.FeatureConfigData RunTimeConfig;
    }
}

namespace RALNOZA.QsprShared.Trace
{
    public enum TraceMessageType { Info, Warning, Error }

    public static class TraceMessage
    {
        public static void Write(string source, string text, TraceMessageType type = TraceMessageType.Info)
        {
            System.Diagnostics.Trace.WriteLine(type + " " + source + ": " + text);
        }

        public static void WriteAlways(string source, string text, TraceMessageType type = TraceMessageType.Info)
        {
            Write(source, text, type);
        }
    }
}

namespace RALNOZA.QsprShared.Config
{
    public struct FeatureConfigData
    {
        public bool Loaded;
    }

    public class FeatureConfig
    {
        public FeatureConfigData ExportToStruct() { return new FeatureConfigData { Loaded = true }; }
    }

    /// <summary>The workspace settings, kept as XML by Load/SaveWorkspaceConfig.</summary>
    public class WorkspaceConfig
    {
        public bool EnableHiveTracing;
        public bool EnableSUITEOutParam;
        public string LastUsedSerialNumber = "";
        public List<string> DLLPaths = new List<string>();
        public bool UseDllSearch;
        public string TestResultMessageProcessingOption = "Auto Update";
        public string DebugWindowUpdateOption = "Auto Update";
    }

    public class TesterConfigurationInfo
    {
        public string Name, Value;
        public bool OverwriteWhenLinked;
    }

    public class ConfigInfo
    {
        public string PlugInName;
        [XmlArrayItem(typeof(string))] public ArrayList PlugInConfigNames = new ArrayList();
        [XmlArrayItem(typeof(string))] public ArrayList PlugInConfigValues = new ArrayList();
    }

    public class PluginConfig
    {
        [XmlArrayItem(typeof(ConfigInfo))] public ArrayList TestResultsConfig = new ArrayList();
    }
}

namespace RALNOZA.QSPR
{
    public static class PathUtils
    {
        /// <summary>A relative path is taken from the folder of the reference file.</summary>
        public static string ConvertToAbsolute(string referenceFile, string path)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path) || string.IsNullOrEmpty(referenceFile))
                return path;
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(referenceFile)), path));
        }
    }
}

namespace RALNOZA.QSPR.Utils
{
    public class GlobalVariable
    {
        public string Name;
        public string Value;
    }

    public class GlobalVariables
    {
        public List<GlobalVariable> QGlobalVariable = new List<GlobalVariable>();
    }
}

namespace QsprMiscShared.Utilities
{
    /// <summary>GZip of a whole file (the compressed .cxtt tree).</summary>
    public static class FileCompressionUtility
    {
        public static void CompressFile(string sourceFile, string compressedFile)
        {
            using (FileStream input = File.OpenRead(sourceFile))
            using (FileStream output = File.Create(compressedFile))
            using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                input.CopyTo(zip);
        }

        public static void DecompressFile(string compressedFile, string targetFile)
        {
            using (FileStream input = File.OpenRead(compressedFile))
            using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
            using (FileStream output = File.Create(targetFile))
                zip.CopyTo(output);
        }
    }
}
