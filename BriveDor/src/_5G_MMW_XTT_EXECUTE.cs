/*
 * Runs a Qualcomm XTT sequence for the current device, optionally moving the positioner first. The
 * step either builds the XML key-value pair from its own class name and a configured position, or
 * reads it verbatim from the device defaults. It then calls QualcommExecuteXtt_TEST until that
 * returns 0 or the retry count runs out.
 */
using Log = Moto.Log;
using System;
using ZendaZa;
using System.Runtime;
using System.Threading;

namespace BriveDor
{   
    public class _5G_MMW_XTT_EXECUTE : RfTest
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
            int retVal = -1;
            try
            {
                // The device serial number is recorded as the unit track id before the run.
                testapplication.Testapplication.UnitTrackId = device.SerialNumber;
                var TApp = new Testapplication_NSFT();
                TApp.SetCalTable(rfCalTable);
                TApp.SetDevice(device);
                TApp.SetRfTest(this);
                QualcommExecuteXttParameters parameters = new QualcommExecuteXttParameters();

                // The flag key uses a double underscore after TAG and defaults to false.
                if (GetDefault(device, TAG + "__ControlPositionerManually_true_false", false))
                {
                    Log.Info(TAG, "User configured to control positioner to run the test...");
                    // Manual mode reads parts 3 to 5 of the underscore-split class name, so it
                    // needs a name such as _5G_MMW_n261_M1_AG0_XTT_EXECUTE; with this class's own
                    // name the index is out of range and the step fails.
                    string[] nameInfoArray = GetType().Name.Split('_');

                    //format must be module_ag_para_X_Y_Roll
                    string positionToGo = nameInfoArray[3] + "_" + nameInfoArray[4] + "_" + nameInfoArray[5] + "_" + "Position_X_Y_Roll";

                    string position = GetDefaultString(device, positionToGo, "");
                    if (String.IsNullOrEmpty(position))
                    {
                        throw new Exception("Position not configured for " + positionToGo);
                    }

                    Log.Info(TAG, "Position configured for " + positionToGo + " is " + position);

                    POS_MOVE_XY_R move = new POS_MOVE_XY_R();
                    move.x = Convert.ToDouble(position.Split(',')[0]);
                    move.y = Convert.ToDouble(position.Split(',')[1]);
                    move.roll = Convert.ToDouble(position.Split(',')[2]);

                    if (move.Run(device, cache) != StepResult.Passed)
                    {
                        throw new Exception("Move position to " + position + " failed for " + positionToGo);
                    }
                    

                    // Waits after the move, 500 ms unless configured otherwise.
                    Thread.Sleep(GetDefault(device, "Sleep_After_Move_Robot_Milisec", 500));
                    // For _5G_MMW_n261_M1_AG0_XTT_EXECUTE this gives {"Module": "1", "AG":"0"}.
                    parameters.XmlParameterKeyValuePair = "{\"Module\": " + "\"" + nameInfoArray[4].Substring(1) + "\"" + ", " + "\"AG\":" + "\"" + nameInfoArray[5].Substring(2) + "\"" + "}";
                }
                else
                {
                    // Without manual mode the key-value string must be configured under
                    // "<TAG>_XmlParameterKeyValuePair"; an empty value throws.
                    string testStepPara = GetDefaultString(device, TAG + "_XmlParameterKeyValuePair", "");
                    Log.Info(TAG, "XmlParameterKeyValuePair:" + testStepPara);
                    if (String.IsNullOrEmpty(testStepPara))
                    {
                        throw new Exception("XmlParameterKeyValuePair not configured in modelinfo file.");
                    }

                    parameters.XmlParameterKeyValuePair = testStepPara;
                }



                parameters.LogXmlResults = YesNoParameter.Yes;
                parameters.StoreQcn = false;

                var statusSpec = new TestSpec();
                statusSpec.AddLimits(0, 0);
                parameters.StatusSpec = statusSpec;

                parameters.TestName = TAG;

                string AreValidParamValue = string.Empty;
                // The validation result is only logged; the run goes ahead either way.
                if (parameters._AreAllParameterValuesValid(out AreValidParamValue) != ParametersValid.Yes)
                {

                    Log.Info(TAG, "AreAllParameterValuesValid:" + AreValidParamValue);
                }
                else
                {
                    Log.Info(TAG, "All Parameter Values Valid.");
                }

                {

                    // Default of 2 attempts; 0 leaves retVal at its initial -1, so the step fails
                    // without running.
                    int totalRetries = GetDefault(device, TAG + "_Retry_Times_On_Fail", 2);
                    for (int i = 0; i < totalRetries; ++i)
                    {
                        // Cleared before each attempt so only the last attempt's sub-results
                        // remain.
                        SubResults.Clear();
                        retVal = TApp.QualcommExecuteXtt_TEST(parameters);
                        if (retVal == 0)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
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
