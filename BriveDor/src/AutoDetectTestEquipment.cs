/*
 * Picks an RF test set from the "RfTestSetType" cache setting and confirms it answers an identity
 * query. It then resets the test set, sets its RF path and finds a power meter, publishing
 * everything through the shared cache. The test set goes under "testSet", "testSetType" and
 * "signalGenerator", and the power meter under "powerMeter" with its kind under "PowerMeterType".
 * A V3500 meter is tried first when a serial number is configured; otherwise the identified test
 * set itself is stored as the power meter. The step fails when neither instrument is found or when
 * an exception reaches the outer handler.
 */
using System;
using ZendaZa;
using Moto;

namespace BriveDor
{
    public class AutoDetectTestEquipment : RfTest
    {
        protected ICitUser citUser;
        private const string UNKNOWN = "UNKNOWN";
        static bool init = false;


        /// <summary>
        /// The tag is the runtime type's full name, so a derived class logs under its own name.
        /// </summary>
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

                TestSetType testSetType = TestSetType.Undefined;
                // A missing setting reads as an empty string, which matches neither supported
                // value and is only logged, leaving the type Undefined.
                string tstSetTypeStr = cache.Read<string>("RfTestSetType", "");
                Log.Debug(TAG, "Test Set Type setting in Option:" + tstSetTypeStr);

                // Matching is exact and case-sensitive, so "cmw500" or " 8960" fall through to the
                // unsupported branch.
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
                    Log.Error(TAG, "Test set type:" + tstSetTypeStr + " not support!");
                }

                // For an unrecognised type the default branch leaves testSet null; detection still
                // continues and ends at the identity query below.
                switch (testSetType)
                {
                    case TestSetType.Agilent8960:
                        testSet = Moto.TestSetAgilent8960;
                        break;
                    case TestSetType.CMW500:
                        testSet = Moto.TestSetCMW500;
                        break;
                    default:
                        Log.Error(TAG, "Unknown test set type:" + tstSetTypeStr);
                        break;
                }

                if (testSet != null)
                {
                    // Passed by reference, so the helper can replace the test set instance, not
                    // only configure it.
                    ValidateAndSetInstrumentAddress(cache, ref testSet);

                    // If Connection_Type = TCP/IP then set testSet.bUseTcpIp = true;
                    testSet.bUseTcpipDirectConnection = DetermineLANConnectionType(cache);
                }

                String idn = String.Empty;
                // When testSet is null the Read call throws, and the handler clears the instrument
                // and type while idn stays empty, so a failed query and a missing instrument both
                // reach the length check with the same state.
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

                // Replies shorter than five characters count as no instrument, including the empty
                // string left by a failed query.
                if (idn.Length < 5)
                {
                    Log.Warning(TAG, "No test set identified, please kindly check the connection.");
                    testSet = null;
                    // Defaults to true, so an undetected recognised test set aborts the step unless
                    // the setting is turned off.
                    if ((tstSetTypeStr.Equals("8960") || tstSetTypeStr.Equals("CMW500")) && GetDefault(device, "Throw_Excpetion_If_TestSet_Not_Detected_true_false", true))
                    {
                        // Only reached when the setting named one of the two supported types; the
                        // outer handler catches this, so the step returns Failed without storing
                        // anything in the cache.
                        throw new Exception("Test set " + tstSetTypeStr + " not detected.");
                    }
                    testSetType = TestSetType.Undefined;
                }
                else
                {
                    // The value comes from the per-device setting and is 0 when the setting is
                    // absent.
                    testSet.ReadTimeout = GetDefault(device, "Delay_In_MilliSeconds_Before_Read_From_TestSet", 0);
                    Moto.Log.Info(TAG, "Delay_In_MilliSeconds_Before_Read_From_TestSet:" + testSet.ReadTimeout);

                    // The reset runs before the path step, so the RF path is applied to the reset
                    // instrument; the SetRfPath result is not checked, so a path failure leaves
                    // this step's result unchanged.
                    testSet.ResetTestSet();
                    SetRfPath setRfPath = new SetRfPath();
                    setRfPath.Run(device, cache);


                }

                // These entries are written even when detection failed, and then all three hold
                // null; casting a null reference to IRfSignalGenerator yields null instead of
                // throwing.
                cache.Store<ITestSet>("testSet", testSet);
                cache.Store<TestSetType>("testSetType", testSetType);
                cache.Store<IRfSignalGenerator>("signalGenerator", (IRfSignalGenerator)testSet);


                IPowerMeter pm = null;
                string sn = cache.Read<string>("RfPowerMeterV3500SerialNumber", String.Empty);
                // A leading "MY" is dropped case-insensitively and the rest trimmed, e.g. "my
                // 12345" becomes "12345"; a value without the prefix is kept untrimmed.
                if (sn.ToUpper().StartsWith("MY"))
                {
                    sn = sn.Substring(2).Trim();
                }
                Moto.Log.Info(TAG, "Configured RfPowerMeterV3500SerialNumber in MS:" + sn);
                if (pm == null)
                {
                    Moto.Log.Info(TAG, "Start to check power meter available.");
                    
                    Moto.Log.Info(TAG, "Checking V3500 power meter...");
                    try
                    {
                        // With no serial configured the V3500 is not contacted at all and the
                        // test-set fallback below decides.
                        if (String.IsNullOrEmpty(sn))
                        {
                            Moto.Log.Info(TAG, "V3500 SerialNumber is empty. Skip to check.");
                        }
                        else
                        {
                            Moto.Log.Info(TAG, "V3500 SerialNumber:" + sn);
                            pm = Moto.PowerMeterV3500;
                            pm.PowerMeterSerialNumber = sn;
                            // The serial is set before the availability check; if the meter
                            // doesn't respond the reference is dropped so the test-set fallback
                            // runs.
                            if (pm.IsEquipmentAvailable())
                            {
                                cache.Store<IPowerMeter>("powerMeter", pm);
                                cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.AGILENT_V3500);
                            }
                            else
                            {
                                Moto.Log.Info(TAG, "V3500 is not available.");
                                pm = null;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // Any communication error is logged at Info level and treated like an
                        // unavailable meter.
                        Moto.Log.Info(TAG, "Error to comunicate with V3500. Check driver in Device Manager or V3500 might be not availeble!" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);

                        pm = null;
                    }
                    if (pm == null)
                    {
                        // Reaching here with CMW500 means the identity query succeeded, since
                        // every failure path above resets the type to Undefined, so testSet is
                        // non-null for the option query.
                        if (testSetType == TestSetType.CMW500)
                        {
                            Moto.Log.Info(TAG, "CMW500 base is available, we can use it as power meter to measure 2.4G Band BT/WLAN test.");
                            pm = Moto.TestSetCMW500;
                            pm.PowerMeterSerialNumber = sn;
                            cache.Store<IPowerMeter>("powerMeter", pm);
                            cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.CMW500_BASE);

                            // check whether 5GHz is available, if yes, use CMW500 as the new power meter
                            Moto.Log.Info(TAG, "CMW500 is available, check whether 5GHz is available..");
                            string options = testSet.Read("SYSTem:BASE:OPTion:LIST? HWOP,FUNC");
                            // A reply under five characters triggers "*CLS" to clear the
                            // instrument status, and the query is retried once.
                            if (options.Length < 5)
                            {
                                testSet.Write("*CLS");
                                options = testSet.Read("SYSTem:BASE:OPTion:LIST? HWOP,FUNC");
                            }
                            Moto.Log.Info(TAG, "CMW500 Options:" + options);
                            // If the reply contains the option code KB036, the CMW500_BASE entries
                            // just stored are overwritten with CMW500_6GHZ for the same instance;
                            // otherwise CMW500_BASE stays.
                            if (options.Contains("KB036"))
                            {
                                Moto.Log.Info(TAG, "CMW500 5GHz option is available, use it as new power meter");
                                pm = Moto.TestSetCMW500;
                                pm.PowerMeterSerialNumber = sn;
                                cache.Store<IPowerMeter>("powerMeter", pm);
                                cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.CMW500_6GHZ);
                            }
                            else
                            {
                                Moto.Log.Info(TAG, "CMW500 5GHz option is NOT available.");
                            }
                        }
                        else if (testSetType == TestSetType.Agilent8960)
                        {
                            Moto.Log.Info(TAG, "8960 base is available, we can use it as power meter to measure 2.4G Band BT/WLAN test.");
                            pm = Moto.TestSetAgilent8960;
                            pm.PowerMeterSerialNumber = sn;
                            cache.Store<IPowerMeter>("powerMeter", pm);
                            cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.AGILENT_8960_BASE);
                        }
                    }
                }

                // Both missing fails the step; exactly one missing only logs a warning and the
                // step still passes.
                if (testSet == null && pm == null)
                {
                    Moto.Log.Warning(TAG, "Test set and Power meter are not available, can't do any test, please check.");

                    return StepResult.Failed;
                }
                else if (testSet == null || pm == null)
                {
                    Moto.Log.Warning(TAG, "At least Test set or Power meter is not available, please check.");
                }
                
            }
            catch (Exception e)
            {
                // Failures, including the not-detected exception above, are logged at Debug level
                // and turn the result into Failed instead of propagating.
                Moto.Log.Debug(TAG, "Exception found while executing AutoDetectTestEquipment" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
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
