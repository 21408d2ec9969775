/*
 * Runs the QIA interface pre- and post-activation once per device model, then stores a marker in
 * the preserved global data bank so later runs for that model skip the work, and quits any QPST
 * automation object held by Testapplication_NSFT. The pre-activation call gets a named GENDEVPROXY
 * with a token list built from device defaults: plugin directory, an optional default 5G cal flag,
 * workspace config, virtual mode and two logging switches. Any failure is thrown, logged at debug
 * level and fails the step.
 */
using Log = Moto.Log;
using ZendaZa;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.QualcommQIA;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting; //make sure reference to System.Windows.Forms.Datavisualization exists   

namespace BriveDor
{
    public class QIA_INTERFACE_PRE_ACTIVITATION : RfTest
    {
        protected string TAG { get { return this.GetType().Name; } }
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int lresult = 0;
            try
            {
                // The key joins model and class name, e.g. model M gives
                // "M_UniqueKey_QIA_INTERFACE_PRE_ACTIVITATION", so each model activates once per
                // preserved data bank.
                string uniqueKey = device.Model + "_UniqueKey_" + TAG;
                if (testapplication.Testapplication.GlobalDataBankPreserved.ContainsKey(uniqueKey))
                {
                    Torlalio.Log.Debug(TAG, "Pre activitation is alrady done, skip.");
                }
                else
                {
                    Torlalio.Log.Debug(TAG, "Start QIA interface Pre activitation..");
                    //Pre activitation
                    Testapplication_NSFT.QiaInterface = new QualcommQiaInterface();
                    GENDEVPROXY testobj = new GENDEVPROXY();
                    testobj.name = "QC_QIA_INTERFACE";
                    List<PARAMETERSPROXY> plist = new List<PARAMETERSPROXY>();
                    PARAMETERSPROXY pp1 = new PARAMETERSPROXY();
                    string qcomQiaCommonFolder = Directory.CreateDirectory(Torlalio.File.CommonStorageDir+"\\QualcommQIA").FullName;
                    // Falls back to the application's startup folder when no default is set; the
                    // token is added only if the folder exists.
                    string qsprPluginDir = GetDefaultString(device, "QsprPluginDir_FullPath", Application.StartupPath);
                    if (Directory.Exists(qsprPluginDir)) //Home dir of the application
                    {
                        pp1.token = "QSPR_PLUGIN_DIRECTORY";
                        pp1.value = qsprPluginDir;
                        Log.Debug(TAG, string.Format("QSPR_PLUGIN_DIRECTORY:{0}", pp1.value));
                        pp1.description = "*";
                        plist.Add(pp1);
                    }

                    // The default's name includes TAG, so it is looked up per class; the token is
                    // added only when it is set to true.
                    if (GetDefault(device, TAG + "_CREATEDEFAULT5GCAL_InPreActivation_true_false", false))
                    {
                        pp1.token = "CREATE_DEFAULT_5G_CAL";
                        pp1.value = "TRUE";
                        pp1.description = "*";
                        plist.Add(pp1);
                    }

                    pp1.token = ("QSPR_WORKSPACE_CONFIG");
                    // The workspace file name, by default Workspace_left.config, is joined to the
                    // common QualcommQIA folder, which CreateDirectory creates if needed.
                    pp1.value = Path.Combine(qcomQiaCommonFolder, GetDefaultString(device, "QSPR_WORKSPACE_CONFIG_FileName", "Workspace_left.config"));
                    pp1.description = "*";
                    plist.Add(pp1);

                    pp1.token = "VIRTUAL_MODE";
                    pp1.value = "NO";
                    pp1.description = "*";
                    plist.Add(pp1);
                    pp1.token = "ENABLE_TPL_PLUGIN_LOGGING";
                    // Passed through as the YES or NO text the device default supplies, "NO" when
                    // unset.
                    pp1.value = GetDefaultString(device, "ENABLE_TPL_PLUGIN_LOGGING_YES_NO", "NO");    //Options are YES-1 and NO-0
                    pp1.description = "*";
                    plist.Add(pp1);
                    pp1.token = "ENABLE_TPL_CALLBACK_LOGGING";
                    pp1.value = GetDefaultString(device, "ENABLE_TPL_CALLBACK_LOGGING_YES_NO", "NO");  //Options are YES-1 and NO-0
                    pp1.description = "*";
                    plist.Add(pp1);

                    testobj.list = plist;
                    // Both init calls pass only when they return OKAY; any other status ends
                    // the step as Fail through the catch block.
                    if (Testapplication_NSFT.QiaInterface.PreActivationInit(testobj, new LoggingHandler(Testapplication_NSFT.LoggingHandler)) != Status.OKAY)
                        throw new Exception("PreActivationInit offline!");

                    if (Testapplication_NSFT.QiaInterface.PostActivationInit() != Status.OKAY)
                        throw new Exception("PostActivationInit offline!");

                    // Reached only after both init calls returned OKAY; the QPST automation object
                    // is quit and cleared, and its status text is logged.
                    if (Testapplication_NSFT.QPSTAutomation != null)
                    {
                        string status = string.Empty;
                        Testapplication_NSFT.QPSTAutomation.quit(out status);
                        Testapplication_NSFT.QPSTAutomation = null;
                        Log.Info(TAG, "Quit Qpst:" + status);
                    }

                    // Deposited only at the end of a successful activation, so a failed run leaves
                    // no key and the next run for that model tries again.
                    testapplication.Testapplication.GlobalDataBankPreserved.Deposit(uniqueKey, "");
                }
            }
            catch (Exception ex)
            {
                Torlalio.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                lresult = -1;

            }
            // Both the skip path and a completed activation pass.
            if (lresult == 0)
            {
                return ZendaZa.StepResult.Passed;
            }
            return ZendaZa.StepResult.Failed;
        }
    }
}
