/*
 * Applies a configurable set of XTT parameter updates through
 * Testapplication_NSFT.QualcommUpdateXttParameter_TEST. A count from the device defaults says how
 * many numbered strings to read. Each string holds one or more parameter sets, and each set is
 * parsed into named fields and sent as one update. A failing update does not stop the rest, but
 * any nonzero result or exception fails the step.
 */
using Log = Moto.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using Pritatro.NexTestEquipment.QualcommQIA;

namespace BriveDor
{
    public class QC_Update_XTT_Parameters : RfTest
    {
        protected string TAG
        {
            get
            {
                return GetType().Name;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int retVal = 0;
            try
            {
                string cfgPrefix = Testapplication_NSFT.GetCfgNamePrefix(device, cache);
                // With the default of 0 the loop is skipped and the step passes.
                int total = GetDefault(device, cfgPrefix + "_Number_Of_ParameterGroup_TobeUpdated", 0);

                Log.Info(TAG, "Number_Of_ParameterGroup_TobeUpdated to XTT:" + total);

                for (int i = 1; i < total + 1; i++)
                {
                    // Numbered from 1: a total of 2 reads "<prefix>_<TAG>_1" and
                    // "<prefix>_<TAG>_2"; an empty value is only logged.
                    string parameterGroupToBeUpdated = GetDefaultString(device, cfgPrefix + "_" + TAG + "_" + i, "");
                    if (String.IsNullOrEmpty(parameterGroupToBeUpdated))
                    {
                        Log.Info(TAG, "No test parameters to be updated.");
                    }
                    else
                    {
                        Log.Info(TAG, "New test parameters to be updated:" + parameterGroupToBeUpdated);
                        // '#' separates parameter sets within one string; '$' separates key:value
                        // pairs within a set.
                        string[] parameterGroups = parameterGroupToBeUpdated.Split('#');
                        foreach (string parameterGroup in parameterGroups)
                        {
                            Log.Info(TAG, "Try to updated parameter:" + parameterGroup);
                            Dictionary<string, string> paras = new Dictionary<string, string>();
                            string[] allParas = parameterGroup.Split('$');
                            foreach (string para in allParas)
                            {
                                // Only the text between the first and second ':' becomes the
                                // value, so "PARAMETER_VALUE:a:b" stores "a"; a pair without ':'
                                // or a repeated key throws and fails the step.
                                string[] keyvalue = para.Split(':');
                                paras.Add(keyvalue[0], keyvalue[1]);
                            }

                            QualcommUpdateXttParameterParameters parameters = new QualcommUpdateXttParameterParameters();
                            // All five keys, PARAMETER_CONTAINS_LIMITS, PARAMETER_NAME,
                            // PARAMETER_TYPE, PARAMETER_VALUE and TEST_NAME, must be present, or
                            // the lookup throws.
                            parameters.QcParameterContainsLimits = Convert.ToBoolean(paras["PARAMETER_CONTAINS_LIMITS"]);
                            Log.Info(TAG, "parameters.QcParameterContainsLimits:" + parameters.QcParameterContainsLimits);
                            parameters.QcParameterName = paras["PARAMETER_NAME"];
                            Log.Info(TAG, "parameters.QcParameterName:" + parameters.QcParameterName);
                            // PARAMETER_TYPE must name an XttParameterTypes member exactly, since
                            // this Enum.Parse overload is case-sensitive.
                            parameters.QcParameterType = (Pritatro.NexTestEquipment.QualcommQIA.QualcommQiaInterface.XttParameterTypes)Enum.Parse(typeof(Pritatro.NexTestEquipment.QualcommQIA.QualcommQiaInterface.XttParameterTypes), paras["PARAMETER_TYPE"]);
                            Log.Info(TAG, "parameters.QcParameterType:" + parameters.QcParameterType);
                            parameters.QcParameterValue = paras["PARAMETER_VALUE"];
                            Log.Info(TAG, "parameters.QcParameterValue:" + parameters.QcParameterValue);
                            parameters.QcTestName = paras["TEST_NAME"];
                            Log.Info(TAG, "parameters.QcTestName:" + parameters.QcTestName);
                            var statusSpec = new TestSpec();
                            statusSpec.AddLimits(0, 0);
                            parameters.StatusSpec = statusSpec;
                            parameters.TestName = TAG;

                            int valTemp = Testapplication_NSFT.QualcommUpdateXttParameter_TEST(parameters);
                            // Keeps the latest nonzero result, so one failure fails the step while
                            // later sets still run.
                            if (valTemp != 0)
                            {
                                retVal = valTemp;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Note: if test failed, there might be multiple item have the same test name. Just delete the one which is not used from XTT.");
                Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                retVal = -1;
            }
            if (retVal == 0)
                return StepResult.Passed;
            else
                return StepResult.Failed;
        }

        
    }
    
}
