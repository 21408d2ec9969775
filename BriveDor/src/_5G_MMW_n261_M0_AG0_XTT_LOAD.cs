/*
 * Runs a test step that picks an XTT test plan, pushes parameters into it and loads it through
 * Testapplication_NSFT, passing only when the load returns 0. The file is either named in a
 * setting keyed by the runtime class name or, when that setting is empty, chosen from the three
 * class-name parts after "_5G_MMW" and searched for in a configured folder. The subclasses add no
 * code and rely on that class-name lookup. Any exception on the way is logged and becomes a
 * failure. UpdateRunTimeDllLocationInXtt rewrites runtime DLL paths inside an XTT file's XML.
 */
using Log = Moto.Log;
using ZendaZa;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml;
using testapplication;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using BriveDor;
using Pritatro.NexTestEquipment;
namespace BriveDor
{
    public class _5G_MMW_n261_M0_AG0_XTT_LOAD : RfTest
    {
        /// <summary>
        /// Resolves to the runtime class name, so each subclass reads its own
        /// "_File_Under_QualcommQIA_WithFileName" and "_XttIndex" settings and drives the file-name
        /// lookup below.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().Name; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // nRes starts at 0 but is always overwritten, either by the load call or with -1 in
            // the catch, so only a 0 from the load passes.
            int nRes = 0;
            try
            {
                Testapplication_NSFT testapp = new Testapplication_NSFT();
                // Gives the helper instance this step's RF cal table and the step itself before
                // the static helper calls below.
                testapp.SetCalTable(this.rfCalTable);
                testapp.SetRfTest(this);

                QualcommLoadXttParameters parameters = new QualcommLoadXttParameters();

                string strUnziptedQualcommQIADirPath = Testapplication_NSFT.GetUnzippedQcomQiaPath();

                string strXttFilePathName = GetDefaultString(device, TAG + "_File_Under_QualcommQIA_WithFileName", "");

                // An empty setting switches to picking the file from the class name; a configured
                // value skips the lookup and the folder search.
                if (string.IsNullOrEmpty(strXttFilePathName))
                {
                    Log.Info(TAG, "xtt file to be loaded not configured, use test name to auto determine xtt file...");
                    // For "_5G_MMW_n260_M0_AG0_XTT_LOAD" the split gives "", "5G", "MMW", "n260",
                    // "M0", "AG0", "XTT", "LOAD", so parts 3 to 5 join to "n260_M0_AG0". A name
                    // with fewer than six parts throws IndexOutOfRangeException and fails the
                    // step.
                    string[] mipiCheckTestNameInfo = this.GetType().Name.Split('_');
                    string mipiCheckModuleTestName = mipiCheckTestNameInfo[3] + "_" + mipiCheckTestNameInfo[4] + "_" + mipiCheckTestNameInfo[5];
                    // Both sides are uppercased, so the match ignores case; "n260_M0_AG0" reaches
                    // the branch giving "Module0_n260_AG0", and a combination outside these eight
                    // throws.
                    if (mipiCheckModuleTestName.ToUpper().Contains("n261_M0_AG0".ToUpper()))
                    {
                        strXttFilePathName = "Module0_n261_AG0";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n261_M0_AG1".ToUpper()))
                    {
                        strXttFilePathName = "Module0_n261_AG1";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n261_M1_AG0".ToUpper()))
                    {
                        strXttFilePathName = "Module1_n261_AG0";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n261_M1_AG1".ToUpper()))
                    {
                        strXttFilePathName = "Module1_n261_AG1";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n260_M0_AG0".ToUpper()))
                    {
                        strXttFilePathName = "Module0_n260_AG0";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n260_M0_AG1".ToUpper()))
                    {
                        strXttFilePathName = "Module0_n260_AG1";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n260_M1_AG0".ToUpper()))
                    {
                        strXttFilePathName = "Module1_n260_AG0";
                    }
                    else if (mipiCheckModuleTestName.ToUpper().Contains("n260_M1_AG1".ToUpper()))
                    {
                        strXttFilePathName = "Module1_n260_AG1";
                    }
                    else
                    {
                        throw new Exception("Not supported class name to determine xtt file name.");
                    }

                    // The folder setting is keyed by GetCfgNamePrefix(device, cache), not by the
                    // class name, so these steps share one folder per prefix; an empty value
                    // throws and fails the step.
                    string strXttFilePathFolder = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_Xtt_Folder_Under_QualcommQIA_NoFileName", "");
                    if (string.IsNullOrEmpty(strXttFilePathFolder))
                    {
                        throw new Exception("Xtt File Path Under QualcommQIA not confogiured in model info file.");
                    }

                    // A relative folder goes under the unzipped QIA folder; a rooted one is used
                    // as given.
                    if (!Path.IsPathRooted(strXttFilePathFolder))
                    {
                        strXttFilePathFolder = Path.Combine(strUnziptedQualcommQIADirPath, strXttFilePathFolder);
                    }
                    Log.Info(TAG, "Final xtt file folder:" + strXttFilePathFolder);

                    // The folder is made a full path before the search for the base name with the
                    // ".xtt" extension.
                    List<string> strXttFileLocationList = Testapplication_NSFT.SearchFile(new DirectoryInfo(strXttFilePathFolder).FullName, strXttFilePathName, ".xtt", false);

                    // Exactly one match is accepted; none or several throw, so the step fails
                    // rather than picking among files.
                    if (strXttFileLocationList.Count < 1)
                    {
                        throw new Exception(string.Format("xtt file {0} not found under {1}!", strXttFilePathName, strXttFilePathFolder));
                    }
                    else if (strXttFileLocationList.Count == 1)
                    {
                        strXttFilePathName = strXttFileLocationList[0];
                    }
                    else if (strXttFileLocationList.Count > 1)
                    {
                        throw new Exception("Multiple xtt file with same name found!");
                    }
                }
                else
                {
                    // A configured path is used directly, relative ones joined under the unzipped
                    // QIA folder, e.g. "plans\\a.xtt" becomes "<QIA folder>\\plans\\a.xtt"; this
                    // class does no .cxtt decompression.
                    if (!Path.IsPathRooted(strXttFilePathName))
                    {
                        strXttFilePathName = Path.Combine(strUnziptedQualcommQIADirPath, strXttFilePathName);
                    }

                }

                Log.Info(TAG, "xtt file to be loaded " + strXttFilePathName);

                // Defaults to 1 when the per-class setting is absent; an unparsable value throws
                // and fails the step.
                parameters.xttIndex = Convert.ToInt32(GetDefault(device, TAG + "_XttIndex", 1));

                parameters.XttFileLocation = strXttFilePathName;

                // Given the final resolved path before the load call, so it acts on the same file
                // that gets loaded.
                Testapplication_NSFT.UpdateParamtersToXtt(this, device, cache, strXttFilePathName);

                TestSpec tsSpec = new TestSpec();
                // Both limits are 0, the same code counted as a pass below.
                tsSpec.AddLimits(0, 0);
                parameters.StatusSpec = tsSpec;

                parameters.TestName = TAG;

                nRes = Testapplication_NSFT.QualcommLoadXtt_TEST(parameters);


            }
            catch (Exception e)
            {
                // Catches every exception, including the lookup and missing-setting ones thrown
                // above, so the step reports Failed instead of throwing.
                Log.Debug(TAG, " Exception found " + e.Message + Environment.NewLine + e.StackTrace);
                nRes = -1;
            }

            if (nRes == 0)
            {
                return StepResult.Passed;
            }
            else
            {
                return StepResult.Failed;
            }
        }

        /// <summary>
        /// Loads the file as XML and, under each
        /// SerializeComponents/theRegistry/QTMThisPCTarget/TestContainers node, rewrites the direct
        /// children named Key or Name so they keep only their file name behind the new location.
        /// Other nodes are untouched, and the file is saved in place even when nothing matched.
        /// </summary>
        private void UpdateRunTimeDllLocationInXtt(string xttFileLocation, string newRunTimeDllLocation)
        {
            Log.Info(MethodInfo.GetCurrentMethod().Name, string.Format("Update RunTime dll location to XTT test plan {0},", xttFileLocation));
            // Makes sure a QualcommQIA folder exists under the common storage directory;
            // CreateDirectory does nothing if it is already there.
            Directory.CreateDirectory(Torlalio.File.CommonStorageDir + "\\QualcommQIA").FullName.ToString();

            string strUpdatedDllLocation = newRunTimeDllLocation;

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(xttFileLocation);
            var nodelist = xmlDoc.SelectNodes("SerializeComponents/theRegistry/QTMThisPCTarget/TestContainers");
            if (nodelist.Count > 0)
            {
                for (int i = 0; i < nodelist.Count; i++)
                {
                    XmlNodeList xnList = nodelist[i].ChildNodes;
                    foreach (XmlNode xn in xnList)
                    {
                        if (xn.Name == "Key")
                        {
                            Log.Info(MethodInfo.GetCurrentMethod().Name, string.Format("Old runtime dll location:{0},", xn.InnerText));
                            // Example: with old text "D:\\old\\rt.dll" and new location "C:\\rt",
                            // Key becomes "This PC" followed directly by "C:\\rt\\rt.dll".
                            string str = Path.GetFileName(xn.InnerText);
                            xn.InnerText = "This PC" + strUpdatedDllLocation + "\\" + str;
                            Log.Info(MethodInfo.GetCurrentMethod().Name, string.Format("New runtime dll location:{0},", xn.InnerText));
                        }

                        if (xn.Name == "Name")
                        {
                            Log.Info(MethodInfo.GetCurrentMethod().Name, string.Format("Old runtime dll location:{0},", xn.InnerText));
                            string str = Path.GetFileName(xn.InnerText);
                            // Name gets the same path without the prefix, e.g. "C:\\rt\\rt.dll".
                            xn.InnerText = strUpdatedDllLocation + "\\" + str;
                            Log.Info(Testapplication.EQUIP_NAME_FOR_LOGGING, string.Format("New runtime dll location:{0},", xn.InnerText));
                        }
                    }
                }
            }
            // Overwrites the file that was loaded.
            xmlDoc.Save(xttFileLocation);
            Log.Info(MethodInfo.GetCurrentMethod().Name, string.Format("Update RunTime dll location to XTT test plan done."));

            return;
        }

    }
}
