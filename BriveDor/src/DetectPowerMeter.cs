/*
 * Finds a power meter for later RF steps and stores it under "powerMeter" with its kind under
 * "PowerMeterType", doing nothing if one is already cached. A V3500 meter is tried first when a
 * serial number is configured. If that fails and a device setting allows it, the
 * DetectTestEquipment step is run and the test set it cached is used as the meter. A second
 * setting decides whether only a CMW500 reporting option KB036 is accepted or any CMW500 or 8960
 * base. When the V3500 check fails or the step fails, every COM-like Plug and Play device is
 * dumped to the debug log.
 */
using System;
using System.Management;
using System.Reflection;
using ZendaZa;
using Moto;

namespace BriveDor
{
    public class DetectPowerMeter : RfTest
    {
        protected ICitUser citUser;
        private const string UNKNOWN = "UNKNOWN";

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
                IPowerMeter pm = null;
                // An existing entry short-circuits detection, so running this step after
                // AutoDetectTestEquipment keeps whatever meter that step chose.
                if (cache.Contains("powerMeter"))
                {
                    Log.Info(TAG, "Power Meter already detected, skip.");
                    pm = cache.Read<IPowerMeter>("powerMeter");
                    return uutStatus;
                }
                Log.Info(TAG, "Power Meter not detected, start detect...");
                
                string sn = cache.Read<string>("RfPowerMeterV3500SerialNumber", String.Empty);
                // Same prefix rule as elsewhere: "MY12345" becomes "12345", and only a prefixed
                // value is trimmed.
                if (sn.ToUpper().StartsWith("MY"))
                {
                    sn = sn.Substring(2).Trim();
                }
                Moto.Log.Info(TAG, "Configured RfPowerMeterV3500SerialNumber in MS:" + sn);
                if (pm == null)
                {
                    Moto.Log.Info(TAG, "Checking V3500 power meter...");
                    try
                    {
                        // An empty serial skips the V3500 and, unlike the failure branches below,
                        // doesn't dump the COM ports.
                        if (String.IsNullOrEmpty(sn))
                        {
                            Moto.Log.Info(TAG, "V3500 SerialNumber is empty. Skip to check.");
                        }
                        else
                        {
                            Moto.Log.Info(TAG, "V3500 SerialNumber:" + sn);
                            pm = Moto.PowerMeterV3500;
                            pm.PowerMeterSerialNumber = sn;
                            if (pm.IsEquipmentAvailable())
                            {
                                cache.Store<IPowerMeter>("powerMeter", pm);
                                cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.AGILENT_V3500);
                            }
                            else
                            {
                                Moto.Log.Info(TAG, "V3500 is not available.");
                                pm = null;
                                // The COM port dump only logs; it doesn't affect which meter is
                                // picked.
                                CheckAllComPort();
                            }
                        }
                        
                    }
                    catch (Exception e)
                    {
                        Moto.Log.Info(TAG, "Error to comunicate with V3500. Check driver in Device Manager or V3500 might be not availeble!" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);

                        pm = null;
                        CheckAllComPort();
                    }
                  
                    // Defaults to true; when turned off, a missing V3500 goes straight to the
                    // failure at the end.
                    if (GetDefault(device, "Use_TestSet_If_V3500_NotAvailable_true_false", true))
                    {
                        ITestSet testSet = null;
                        TestSetType testSetType = TestSetType.Undefined;
                        if (pm == null)
                        {
                            // DetectTestEquipment returns early when "testSet" is already cached,
                            // so this either reuses an earlier test set or detects and caches one
                            // now; the pair is then read back from the cache rather than from the
                            // step's result.
                            DetectTestEquipment detectTestEq = new DetectTestEquipment();
                            detectTestEq.Run(device, cache);
                            testSet = cache.Read<ITestSet>("testSet");
                            testSetType = cache.Read<TestSetType>("testSetType");

                            // Defaults to true, and then only a CMW500 whose option list contains
                            // KB036 is accepted; an 8960 or an undetected test set leaves pm null
                            // and the step fails.
                            if (GetDefault(device, "Must_Use_5Ghz_Option_true_false", true))
                            {

                                if (testSetType == TestSetType.CMW500)
                                {
                                   
                                    // check whether 5GHz is available, if yes, use CMW500 as the new power meter
                                    Moto.Log.Info(TAG, "CMW500 is available, check whether 5GHz is available..");
                                    string options = testSet.Read("SYSTem:BASE:OPTion:LIST? HWOP,FUNC");
                                    // A reply under five characters gets one retry after "*CLS"
                                    // clears the instrument status.
                                    if (options.Length < 5)
                                    {
                                        testSet.Write("*CLS");
                                        options = testSet.Read("SYSTem:BASE:OPTion:LIST? HWOP,FUNC");
                                    }
                                    Moto.Log.Info(TAG, "CMW500 Options:" + options);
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
                                        pm = null;
                                    }
                                }
                                else
                                {
                                    Moto.Log.Info(TAG, "Test set type " + testSetType + " not support 5Ghz option.");
                                    pm = null;
                                }
                            }
                            else
                            {
                                // With the option requirement off, either base type is accepted
                                // without querying options and stored with its base type.
                                if (testSetType == TestSetType.CMW500)
                                {
                                    Moto.Log.Info(TAG, "CMW500 base is available, we can use it as power meter to measure 2.4G Band BT/WLAN test.");
                                    pm = Moto.TestSetCMW500;
                                    pm.PowerMeterSerialNumber = sn;
                                    cache.Store<IPowerMeter>("powerMeter", pm);
                                    cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.CMW500_BASE);
                                }
                                else if (testSetType == TestSetType.Agilent8960)
                                {
                                    Moto.Log.Info(TAG, "8960 base is available, we can use it as power meter to measure 2.4G Band BT/WLAN test.");
                                    pm = Moto.TestSetAgilent8960;
                                    pm.PowerMeterSerialNumber = sn;
                                    cache.Store<IPowerMeter>("powerMeter", pm);
                                    cache.Store<PowerMeterType>("PowerMeterType", RfTest.PowerMeterType.AGILENT_8960_BASE);
                                }
                                else
                                {
                                    pm = null;
                                }
                            }
                        }
                        
                    }
                }

                // The failure path dumps the COM ports once more before returning Failed.
                if (pm == null ) 
                {
                    Moto.Log.Warning(TAG, "Power meter are not available, can't test, please check.");

                    CheckAllComPort();
                    return StepResult.Failed;
                }

            }
            catch (Exception e)
            {
                // Exceptions from detection or the option query end here; the result becomes
                // Failed and the COM ports are dumped.
                Moto.Log.Debug(TAG, "Exception found while executing Detect Power Meter." + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
                uutStatus = StepResult.Failed;
                CheckAllComPort();
            }
            return uutStatus;
        }

        /// <summary>
        /// Runs a WMI query over Win32_PnPEntity for names containing "COM" and logs every property
        /// of every match at Debug level, each device after a separator line. Each call queries
        /// again, so a V3500 that is unavailable followed by a failed fallback produces two dumps.
        /// </summary>
        private void CheckAllComPort()
        {
            ManagementObjectSearcher Dev = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity where Name LIKE  '%COM%'");
            foreach (ManagementObject queryObj in Dev.Get())
            {
                Log.Debug(MethodBase.GetCurrentMethod().Name, "==========================================");
                foreach (PropertyData oPropertyData in queryObj.Properties)
                {
                    Log.Debug(MethodBase.GetCurrentMethod().Name, oPropertyData.Name + ":" + oPropertyData.Value);
                }
            }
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
