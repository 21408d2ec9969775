/*
 * Moves the positioner to a position chosen by this class's name, then runs a Qualcomm XTT
 * sequence with Module and AG values taken from the same name. The n260 and n261 variants inherit
 * from it unchanged. Their type name therefore drives both the position key and the XML key-value
 * pair. The move must succeed before the XTT call, which is retried until it returns 0.
 */
using Log = Moto.Log;
using System;
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using System.Threading;

namespace BriveDor
{   
    public class _5G_MMW_n261_M0_AG0_XTT_EXECUTE : RfTest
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
                testapplication.Testapplication.UnitTrackId=device.SerialNumber;
                var TApp = new Testapplication_NSFT();
                TApp.SetCalTable(rfCalTable);
                TApp.SetDevice(device);
                TApp.SetRfTest(this);

                // For _5G_MMW_n260_M1_AG0_XTT_EXECUTE the parts are "", "5G", "MMW", "n260", "M1",
                // "AG0", ..., giving the key n260_M1_AG0_Position_X_Y_Roll.
                string[] nameInfoArray = GetType().Name.Split('_');

                //format must be module_ag_para_X_Y_Roll
                string positionToGo = nameInfoArray[3] + "_" + nameInfoArray[4] + "_" + nameInfoArray[5] + "_" + "Position_X_Y_Roll";

                // Expects "x,y,roll"; a missing key throws, and fewer than three comma-separated
                // parts throw at the index.
                string position=GetDefaultString(device, positionToGo, "");
                if (String.IsNullOrEmpty(position))
                {
                    throw new Exception("Position not configured for " + positionToGo);
                }

                Log.Info(TAG, "Position configured for " + positionToGo + " is " + position);

                POS_MOVE_XY_R move = new POS_MOVE_XY_R();
                move.x = Convert.ToDouble(position.Split(',')[0]);
                move.y = Convert.ToDouble(position.Split(',')[1]);
                move.roll = Convert.ToDouble(position.Split(',')[2]);

                // A failed move throws, so the XTT never runs from a position that was not
                // reached.
                if (move.Run(device, cache) != StepResult.Passed)
                {
                    throw new Exception("Move position to " + position + " failed for " + positionToGo);
                }

                // Waits after the move, 500 ms unless configured otherwise.
                Thread.Sleep(GetDefault(device, "Sleep_After_Move_Robot_Milisec", 500));

                QualcommExecuteXttParameters parameters = new QualcommExecuteXttParameters();

                // "M1".Substring(1) gives "1" and "AG0".Substring(2) gives "0", producing
                // {"Module": "1", "AG":"0"}.
                parameters.XmlParameterKeyValuePair = "{\"Module\": " + "\"" + nameInfoArray[4].Substring(1) + "\"" + ", " + "\"AG\":" + "\"" + nameInfoArray[5].Substring(2) + "\"" + "}";
                parameters.LogXmlResults = YesNoParameter.Yes;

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

                    // Default of 2 attempts, stopping at the first 0; with 0 attempts retVal stays
                    // -1 and the step fails.
                    int totalRetries = GetDefault(device, TAG + "_Retry_Times_On_Fail", 2);
                    for (int i = 0; i < totalRetries; ++i)
                    {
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
