/*
 * Detects the RF test set named by the "RfTestSetType" setting and confirms it answers "*IDN?". It
 * then resets the test set, sets its RF path and stores it under "testSet", "testSetType" and
 * "signalGenerator". If a test set is already cached it is only reset and the step passes. Unlike
 * AutoDetectTestEquipment it looks for no power meter, and an unsupported type setting throws at
 * once, so the step fails before anything is stored.
 */
using System;
using ZendaZa;
using Moto;

namespace BriveDor
{
    public class DetectTestEquipment : RfTest
    {
        protected ICitUser citUser;

        private string TAG
        {
            get
            {
                return GetType().FullName;
            }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            StepResult uutStatus = StepResult.Passed;
            try
            {
                ITestSet testSet = null;
                // The cached instance is reset but neither re-identified nor given its RF path
                // again.
                if (cache.Contains("testSet"))
                {
                    Log.Info(TAG, "Test Set already detected, skip.");
                    testSet = cache.Read<ITestSet>("testSet");
                    testSet.ResetTestSet();
                    return uutStatus;
                }
                Log.Info(TAG, "Test Set  not detected, start detect...");

                TestSetType testSetType = TestSetType.Undefined;
                string tstSetTypeStr = cache.Read<string>("RfTestSetType", "");
                Log.Debug(TAG, "Test Set Type setting in Option:" + tstSetTypeStr);

                // Matching is exact; any other value, including the empty string read for a
                // missing setting, throws and the outer handler fails the step.
                if (tstSetTypeStr.Equals("8960"))
                {
                    testSetType = TestSetType.Agilent8960;
                }
                else if (tstSetTypeStr.Equals("CMW500"))
                {
                    testSetType = TestSetType.CMW500;
                }
                else
                {
                    throw new System.Exception("Test set type:" + tstSetTypeStr + " not support!");
                }

                switch (testSetType)
                {
                    case TestSetType.Agilent8960:
                        testSet = Moto.TestSetAgilent8960;
                        break;
                    case TestSetType.CMW500:
                        testSet = Moto.TestSetCMW500;
                        break;
                    default:
                        throw new NotSupportedException("Unknown test set type: " + testSetType.ToString());
                }

                // Passed by reference, so the helper can replace the test set instance, not only
                // configure it.
                ValidateAndSetInstrumentAddress(cache, ref testSet);

                // If Connection_Type = TCP/IP then set testSet.bUseTcpIp = true;
                testSet.bUseTcpipDirectConnection = DetermineLANConnectionType(cache);

                String idn = String.Empty;
                try
                {
                    Log.Debug(TAG, "*IDN?");
                    idn = testSet.Read("*IDN?");
                    Log.Debug(TAG, "*IDN?: " + idn);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message + Environment.NewLine + e.StackTrace);
                    testSet = null;
                    testSetType = TestSetType.Undefined;
                }

                // There is no abort setting here: a short or empty reply leads to null entries
                // being stored and the step failing below.
                if (idn.Length < 5)
                {
                    Log.Warning(TAG, "No test set identified, please kindly check the connection.");
                    testSet = null;
                    testSetType = TestSetType.Undefined;
                }
                else
                {
                    testSet.ReadTimeout = GetDefault(device, "Delay_In_MilliSeconds_Before_Read_From_TestSet", 0);
                    Moto.Log.Info(TAG, "Delay_In_MilliSeconds_Before_Read_From_TestSet:" + testSet.ReadTimeout);

                    testSet.ResetTestSet();
                    SetRfPath setRfPath = new SetRfPath();
                    setRfPath.Run(device, cache);
                }

                // Stored even when detection failed, in which case all three entries hold null.
                cache.Store<ITestSet>("testSet", testSet);
                cache.Store<TestSetType>("testSetType", testSetType);
                cache.Store<IRfSignalGenerator>("signalGenerator", (IRfSignalGenerator)testSet);


                if (testSet == null)
                {
                    Log.Warning(TAG, "Test set and Power meter are not available, can't do any test, please check.");

                    return StepResult.Failed;
                }
            }
            catch (Exception e)
            {
                // Exceptions, including an unsupported type setting, are logged at Debug level and
                // turn the result into Failed.
                Moto.Log.Debug(TAG, "Exception found while executing Detect Test Equipment" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
                uutStatus = StepResult.Failed;
            }
            return uutStatus;
        }

        /// <summary>
        /// Closes whatever power meter is stored under "powerMeter" and only logs a warning when
        /// the read yields null.
        /// </summary>
        private static void ClosePM(ICache cache)
        {
            IPowerMeter pm = cache.Read<IPowerMeter>("powerMeter");
            if (pm != null)
            {
                pm.ClosePM();
            }
            else
            {
                Moto.Log.Warning("ClosePM", "pm is null, can't run cleanup task ClosePM.");
            }
        }
    }
}
