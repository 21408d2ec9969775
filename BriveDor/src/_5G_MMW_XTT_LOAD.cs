/*
 * Runs one test step that loads an XTT test plan through the Testapplication_NSFT helpers and maps
 * the helper's integer result to Passed or Failed. TestRun reads the file path from a setting
 * keyed by the runtime class name and resolves it against the unzipped QIA folder. It can swap a
 * .cxtt file for its decompressed copy, pushes parameters into the final file, then hands that
 * path to the load call. Only a return code of 0 passes, and every exception on the way is logged
 * and becomes a failure. UpdateRunTimeDllLocationInXtt rewrites runtime DLL paths inside an XTT
 * file's XML.
 */
using Log = Moto.Log;
using ZendaZa;
using System;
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
    public class _5G_MMW_XTT_LOAD : RfTest
    {
        /// <summary>
        /// Resolves to the runtime class name, so a subclass reads its own settings (name plus
        /// "_XttIndex" and so on) and reports under its own name.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().Name; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Every failure path leaves nRes at -1, so the step passes only when the load call
            // itself returns 0.
            int nRes = -1;
            try
            {
                Testapplication_NSFT testapp = new Testapplication_NSFT();
                testapp.SetCalTable(this.rfCalTable);
                testapp.SetRfTest(this);

                string strUnziptedQualcommQIADirPath = Testapplication_NSFT.GetUnzippedQcomQiaPath();

                QualcommLoadXttParameters parameters = new QualcommLoadXttParameters();

                string strXttFilePathName = GetDefaultString(device, TAG + "_File_Under_QualcommQIA_WithFileName", "");
                // An unset or empty value (default "") throws, and the catch below turns that into
                // Failed.
                if (string.IsNullOrEmpty(strXttFilePathName))
                {
                    throw new Exception("Xtt File not configured.");
                }

                // Relative paths go under the unzipped QIA folder, e.g. "plans\\a.cxtt" becomes
                // "<QIA folder>\\plans\\a.cxtt"; rooted paths such as "D:\\a.xtt" are kept as
                // given.
                if (!Path.IsPathRooted(strXttFilePathName))
                {
                    strXttFilePathName = Path.Combine(strUnziptedQualcommQIADirPath, strXttFilePathName);

                }

                Log.Info(TAG, "Configured xtt file to be loaded " + strXttFilePathName);

                // Falls back to index 1 when the setting is absent; a value Convert.ToInt32 cannot
                // parse throws and fails the step.
                parameters.xttIndex = Convert.ToInt32(GetDefault(device, TAG + "_XttIndex", 1));

                // This setting has no TAG prefix, so it is shared by all steps, and it defaults to
                // true, so a .cxtt file is decompressed unless the setting is false.
                bool frameSynchXTT_Coexist_XTT_DecompressedLocation_TrueFalse = GetDefault(device, "Decompress_cxtt_to_xtt_true_false", true);

                //decompress the file to get the xtt if needed
                if (strXttFilePathName.EndsWith(".cxtt") && frameSynchXTT_Coexist_XTT_DecompressedLocation_TrueFalse)
                {
                    // The returned path replaces the .cxtt path, so the parameter update and the
                    // load both use the decompressed file; the ".cxtt" match is case-sensitive.
                    strXttFilePathName = Testapplication_NSFT.DecompressXttFile(strXttFilePathName);

                }

                parameters.XttFileLocation = strXttFilePathName;

                // Runs on the final path, after decompression and before the load call, so it acts
                // on the same file that gets loaded.
                Testapplication_NSFT.UpdateParamtersToXtt(this, device, cache, strXttFilePathName);

                TestSpec tsSpec = new TestSpec();
                // Both limits are 0, the same code the result check below counts as a pass.
                tsSpec.AddLimits(0, 0);
                parameters.StatusSpec = tsSpec;

                parameters.TestName = TAG;

                nRes = Testapplication_NSFT.QualcommLoadXtt_TEST(parameters);
            }
            catch (Exception e)
            {
                // Catches every exception, including the missing-setting ones thrown above, so
                // nothing escapes the step; details go only to the debug log.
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
        /// Other children and deeper nodes are left untouched, and the file is saved in place even
        /// when nothing matched.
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
                            // the file name "rt.dll" is kept and Key becomes "This PC" followed
                            // directly by "C:\\rt\\rt.dll".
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
