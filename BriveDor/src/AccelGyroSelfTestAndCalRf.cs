/*
 * Calls blan's AccelerometerSelfTestStart twice, waits three seconds, reads
 * AccelerometerSelfTestResponse, then calls AccelerometerResumeSensorHub. Each reply is logged and
 * judged on its own, and the step passes only when all four replies pass. Any exception from these
 * calls or from the string checks is logged and makes the step fail.
 */
using System;
using ZendaZa;
using Log = Moto.Log;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    public class AccelGyroSelfTestAndCalRf : RfTest
    {
        private string TAG
        {
             get { return this.GetType().FullName; }
        }
  #region RfTest methods
       
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Keeps the enum's default value unless every check below passes; the catch sets
            // Failed explicitly.
            StepResult testResult = default(StepResult);
            StepResult testStart = StepResult.Failed;
            StepResult testStart2 = StepResult.Failed;
            StepResult testResponse = StepResult.Failed;
            StepResult ResumeSensorHubResult = StepResult.Failed;
            string testStartRsp = null;
            string testStartRsp2 = null;
            string testResponseRsp = null;
            string resumeSensorHubResp = null;

            try
            {
                testStartRsp = blan.AccelerometerSelfTestStart();
                Log.Debug(TAG, "Self Test Start status: " + testStartRsp);
                // A reply passes only when everything after its first four characters is exactly
                // "00". So "ABCD00" passes, while "ABCD0000" and "ABCD" do not. A reply shorter
                // than four characters makes Substring throw, and the catch below turns that into
                // a failure.
                if (testStartRsp != "" && testStartRsp.Substring(4).Equals("00"))
                {
                    testStart = StepResult.Passed;
                }

                testStartRsp2 = blan.AccelerometerSelfTestStart();
                Log.Debug(TAG, "Self Test Start status: " + testStartRsp2);
                if (testStartRsp2 != "" && testStartRsp2.Substring(4).Equals("00"))
                {
                    testStart2 = StepResult.Passed;
                }

                System.Threading.Thread.Sleep(3000);

                testResponseRsp = blan.AccelerometerSelfTestResponse();
                Log.Debug(TAG, "Self Test Response status: " + testResponseRsp);
                if (testResponseRsp != "" && testResponseRsp.Substring(4).Equals("00"))
                {
                    testResponse = StepResult.Passed;
                }
                // Resume Sensor Hub
                resumeSensorHubResp = blan.AccelerometerResumeSensorHub();
                Log.Debug(TAG, "Resume Sensor Hub status: " + resumeSensorHubResp);
                if (resumeSensorHubResp != "" && resumeSensorHubResp.Substring(4).Equals("00"))
                {
                    ResumeSensorHubResult = StepResult.Passed;
                }

                // All four checks must pass; one failing reply is enough to leave the result at
                // its default.
                if (testStart == StepResult.Passed && testStart2 == StepResult.Passed
                    && testResponse == StepResult.Passed && ResumeSensorHubResult == StepResult.Passed)
                {
                    testResult = StepResult.Passed;
                }
            }
            catch (Exception e)
            {
                Log.Debug(TAG, " Exception found during AccelGyroSelfTestAndCalRf " + e.Message);
                testResult = StepResult.Failed;
            }

            return testResult;
        }
        #endregion
    }
}
