/*
 * Resets and identifies the CMW500 test set as a quick check; Testing calls Test(true) and returns
 * null.
 */
using System;
using ZendaZa;

namespace BriveDor
{
    public class TempTest : ITempTest
    {
        private string TAG { get { return this.GetType().FullName; } }

        public void Test(bool calibrate)
        {
            try
            {
                TestSetType testSetType = new TestSetType();
                // The type is fixed to CMW500, so the switch always takes that case.
                testSetType = TestSetType.CMW500;
                ITestSet testSet = null;
                
                switch (testSetType)
                {
                    case TestSetType.Agilent8960:
                        testSet = Moto.TestSetAgilent8960;
                        break;
                    case TestSetType.CMW500:
                        testSet = Moto.TestSetCMW500;
                        break;
                    default:
                        throw new NotSupportedException("Unknown test set type: " + testSetType);
                }

                // Reset and clear-status are each followed by ReadOPC; the *IDN? reply is read and
                // discarded, then the thread waits one second.
                testSet.Write("*RST");
                testSet.ReadOPC();
                testSet.Write("*CLS");
                testSet.ReadOPC();
                testSet.ResetTestSet();
                testSet.Read("*IDN?");
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception e)
            {
                // Exceptions raised inside the try are only logged at debug level.
                Moto.Log.Debug(TAG, " Exception found during TestSetInitRf " + e.Message);
            }
        }

        public object Testing(object args)
        {
            Test(true);
            return null;
        }
    }
}
