/*
 * Runs a setup step that passes an equipment config file and a station config file to the helper's
 * XTT setup call, then maps its integer result to Passed or Failed. Both file paths come from
 * settings keyed by GetCfgNamePrefix(device, cache) rather than by the class name, so every
 * subclass reads the same keys for a given prefix. The two dynamic-selection flags are set to No
 * beside the explicit paths. The database folder is created if it is missing, before the call
 * runs.
 */
using Log = Moto.Log;
using ZendaZa;
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security.Cryptography;
using testapplication;
using System.Diagnostics;
using System.IO;
using BriveDor;
using Pritatro.NexTestEquipment;
namespace BriveDor
{
    public class _5G_MMW_n261_M0_AG0_FILE_CONFIG_CACHE : RfTest
    {
        /// <summary>
        /// Used here only as the log tag and test name; no settings key depends on it.
        /// </summary>
        protected string TAG
        {
            get { return this.GetType().Name; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int nRes = 0;
            try
            {
                string strUnziptedQualcommQIADirPath = Testapplication_NSFT.GetUnzippedQcomQiaPath();

                QualcommXttSetupXmlFilesParameters parameters = new QualcommXttSetupXmlFilesParameters();
                // Set to No together with the explicit equipment file below; the second flag is
                // set the same way before the station file.
                parameters.DetermineEquipConfigDynamiclyBasedOnTestSet = YesNoParameter.No;

                string strEquipConfigFilePathName;

                strEquipConfigFilePathName = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_EquipConfigXmlSourceLocation_Under_QualcommQIA", "");

                // A missing or empty setting throws, and the catch turns that into Failed.
                if (string.IsNullOrEmpty(strEquipConfigFilePathName))
                {
                    throw new Exception("EquipConfigXmlSourceLocation_Under_QualcommQIA not configured.");
                }

                Log.Debug(TAG, "Configured SourceStationConfigFile:" + strEquipConfigFilePathName);

                // Rooted paths are used as given; relative ones go under the unzipped QIA folder,
                // e.g. "cfg\\eq.xml" becomes "<QIA folder>\\cfg\\eq.xml".
                if (Path.IsPathRooted(strEquipConfigFilePathName))
                {
                    parameters.EquipConfigFile = strEquipConfigFilePathName;
                }
                else
                {
                    parameters.EquipConfigFile = Path.Combine(strUnziptedQualcommQIADirPath, strEquipConfigFilePathName);
                }

                parameters.DetermineQSEQRFVFSXMLDynamiclyBasedOnTestSet = YesNoParameter.No;

                string strStationConfigFile;

                strStationConfigFile = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_StationConfigXmlSourceLocation_Path_Under_QualcommQIA", "");

                if (string.IsNullOrEmpty(strStationConfigFile))
                {
                    throw new Exception("SourceStationConfigFile under QIA is not configured.");
                }

                Log.Debug(TAG, "Configured SourceStationConfigFile:" + strStationConfigFile);

                // Resolved the same way as the equipment config path.
                if (Path.IsPathRooted(strStationConfigFile))
                {
                    parameters.StationConfigFile = strStationConfigFile;
                }
                else
                {
                    parameters.StationConfigFile = Path.Combine(strUnziptedQualcommQIADirPath, strStationConfigFile);
                }
                Log.Info(TAG, "Database Location to be used:" + Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan);
                // Creates the database folder named by the helper before the setup call, if it
                // does not exist yet.
                if (!Directory.Exists(Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan))
                {
                    Directory.CreateDirectory(Testapplication_NSFT.DefaultDatabaseLocationInFactoryTestPlan);
                }

                TestSpec tsSpec = new TestSpec();
                // Both limits are 0, matching the return code counted as a pass below.
                tsSpec.AddLimits(0, 0);
                parameters.StatusSpec = tsSpec;
                parameters.TestName = TAG;

                nRes = Testapplication_NSFT.QualcommXttSetupXmlFiles_TEST(parameters);

            }
            catch (Exception e)
            {
                // Every exception, including the missing-setting ones above, sets nRes to -1 and
                // fails the step.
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
    }
}
