/*
 * Turns the test set's RF output off by treating testSet as an IRfSignalGenerator. Any failure,
 * including a failed cast, is logged with its stack trace and reported as Aborted.
 */
using System;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment;

namespace BriveDor
{
    // This test step sets the generator output off
    public class SetGeneratorOffRf : RfTest
    {
        private string TAG
        {
            get { return this.GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult ret = StepResult.Passed;
            try
            {
                ((IRfSignalGenerator)testSet).IRfSignalGeneratorSetRfOutputOff();
                ret = StepResult.Passed;
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Exception found while executing SetGeneratorOffRf" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                ret = StepResult.Aborted;
            }
            return ret;
        }
    }
}
