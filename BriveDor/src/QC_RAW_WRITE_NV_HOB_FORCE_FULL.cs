/*
 * Sends one fixed raw command string to the Qualcomm device through
 * Testapplication_NSFT.QualcommSendCommand_TEST and passes only when that call returns 0. Any
 * exception also fails the step.
 */
using Log = Moto.Log;
using System;
using ZendaZa;
using System.Runtime;
using Pritatro.NexTestEquipment.Positioner;
using System.Threading;

namespace BriveDor
{   
    public class QC_RAW_WRITE_NV_HOB_FORCE_FULL : RfTest
    {
        protected string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            int retVal = 0;

            try
            {
                string StringToBeSentCommand = "27B62000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
                QualcommSendCommandParameters prlWriteParameters = new QualcommSendCommandParameters();
                // Each response array holds one entry, matching the single data stream that is
                // sent.
                prlWriteParameters.ExpectedResponses = new string[] { StringToBeSentCommand };//no response expected
                prlWriteParameters.ResponseValidationCriterias = new ValidationCriteria[] { ValidationCriteria.None };
                prlWriteParameters.ResponseValidationSubstringLength = new int[] { 0 };
                prlWriteParameters.ResponseValidationSubstringStartIndex = new int[] { 0 };
                prlWriteParameters.SendDataStreams = new string[] { StringToBeSentCommand };
                // The send is given 10000 ms to complete.
                prlWriteParameters.Timeout = 10000;//ms
                var statusSpec = new TestSpec();
                // Status limits of 0 to 0: only a status of exactly 0 is within spec.
                statusSpec.AddLimits(0, 0);
                prlWriteParameters.StatusSpec = statusSpec;
                prlWriteParameters.TestName = TAG;

                // A nonzero return fails the step, and no retry is made.
                retVal = Testapplication_NSFT.QualcommSendCommand_TEST(prlWriteParameters);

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
