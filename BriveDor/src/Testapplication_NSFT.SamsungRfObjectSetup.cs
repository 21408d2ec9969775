/*
 * Sets up an RF test library object and checks its transmit results. The create step builds one
 * shared library object if none exists yet, and the init step needs that object. The init step
 * finds the phone's port or IP address, writes run, phone and test set settings into a config
 * file, and then hands the parameter folder to the object. ConfigTestSet, called by the init step,
 * reads the test set choices from the parameter cache, checks them and writes the control keys; on
 * bad settings it shows a message box and throws. EvaluateAndLogResults turns a map of measured
 * items into 0 or -1, or in a calibration pass stores a new uplink loss, and the public steps wrap
 * their work in the same header, try/catch, EvalAndLogResults and footer sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moto;

using ZendaZa;
using testcommandsharp;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using GarteRel;
using testapplication;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Returns 0 when every enabled check passes and -1 otherwise, including when the map is
        /// empty. Each enabled flag on parameters selects one group of items, fetched from the map
        /// through GetLimitNameAndValue. Each returned key, upper-cased and prefixed with "LTE_",
        /// names the limit passed to rfTest.CheckLimits together with the band and Tx channel.
        /// </summary>
        private int EvaluateAndLogResults(SamsungNonsignalingLteTxParameters parameters,Dictionary<string, double> testItem_TestResult)
        {
            // Overall status for every group, not just max power. Any non-passing check overwrites
            // it, so it ends up holding the last non-passed result seen, and only Passed yields a
            // return of 0.
            StepResult overAllmaxPowerLimmitResult = StepResult.Passed;
            StepResult singlePowerLimmitResult = StepResult.Passed;
            Dictionary<string, double> limitNameAndValue;
            string strLog;

            // When test result count is 0, just log and return.
            if (testItem_TestResult.Count == 0)
            {
                strLog = "There is no test item returned by SMTM API!";
                Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                // An empty map is reported as failure before any flag is looked at.
                return -1;
            }

            // Logs the raw item and result pairs before filtering, so the log shows exactly what
            // the library returned.
            PrintOriginalTestItemAndTestResult(testItem_TestResult);
            // ----------------------------check Tx max power------------------------------
            limitNameAndValue = new Dictionary<string, double>();
            if (parameters.b_maxpower)
            {
                limitNameAndValue.Clear();
                // In a calibration run the max power measurement sets the uplink loss instead of
                // being checked against its limits.
                if (RunningCalibration)
                {
                    // Calibration run, calculate path loss of Tx Max Power.
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        "Running Calibration, start to calculate path loss based on Tx Max Power.", TraceEventType.Information);
                    limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "TX_MAX_POWER", "LTE", "CH");
                    // With no max power entry the status is marked Failed, and control falls
                    // through to the normal limit checks below.
                    if (limitNameAndValue.Count == 0)
                    {
                        strLog = "There is no Max Power value returned by SMTM API! Can't calibrate the path loss.";
                        Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                        overAllmaxPowerLimmitResult = StepResult.Failed;
                    }
                    // The return at the end of this loop body stops the whole method after the
                    // first entry is stored. A calibration pass that finds a max power value
                    // therefore runs no limit checks and returns 0.
                    foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                    {
                        // Target is the midpoint of the limit window, LSL + (USL - LSL) / 2. For
                        // example, USL 24 and LSL 20 give 22.
                        double target = (rfTest.GetUSL(device, "LTE_" + tempLimitValue.Key.ToUpper())
                                           - rfTest.GetLSL(device, "LTE_" + tempLimitValue.Key.ToUpper())) / 2.0
                                           + rfTest.GetLSL(device, "LTE_" + tempLimitValue.Key.ToUpper());
                        Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Calibrate-Target = " + target.ToString(), TraceEventType.Information);
                        Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Meas = " + tempLimitValue.Value, TraceEventType.Information);
                        // The loss is the excess of the measured value over the target. For
                        // example, a measurement of 23.5 against a target of 22 gives 1.5.
                        double new_loss = tempLimitValue.Value - target;
                        Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "TX Calibrate-Calculated loss = " + new_loss, TraceEventType.Information);

                        // Add the previous cal factor to the value so it is a complete number
                        double cal = 0;
                        // Reads the factor already stored for this band, Tx channel and uplink.
                        // The new value is computed against readings that already include that
                        // factor, so adding it back gives the full loss.
                        LoadCalFactorForCurrentChannel(SignalType.LTE_FDD, parameters.Band.ToString(), parameters.TxChannel.ToString(), RfDirection.Uplink, out cal);
                        // Continuing the example, a stored factor of 0.8 makes 1.5 + 0.8 = 2.3,
                        // which is written as "2.30".
                        new_loss += cal;
                        Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "FINAL TX Cal Factor to be stored= " + new_loss, TraceEventType.Information);

                        // The record is comma separated as model, band, "Uplink", channel, loss,
                        // with the loss rounded to two decimals. The same string is built again
                        // for StoreCalFactor.
                        String key = device.Model + "," + parameters.Band.ToString() + ",Uplink," + parameters.TxChannel + "," + String.Format("{0:0.00}", new_loss);
                        Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, key, TraceEventType.Information);
                        rfCalTable.StoreCalFactor(device.Model + "," + parameters.Band.ToString()
                                                        + ",Uplink," + parameters.TxChannel + "," + String.Format("{0:0.00}", new_loss));
                        return 0;
                    }
                }
                Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                   "Check Test limit for 50RB QPSK Tx Max Power", TraceEventType.Information);
                limitNameAndValue.Clear();
                // Non-calibration path, which is also reached after a calibration run found no max
                // power value. Unlike the sections below, an empty result for any of these three
                // max power items leaves the status unchanged.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "TX_MAX_POWER", "LTE", "CH");
                foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                {
                    // CheckLimits judges the single value against the limit named by the key, for
                    // the given band and channel.
                    singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                    if (singlePowerLimmitResult != StepResult.Passed)
                    {
                        overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                    }
                }
                Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                        "Check Test limit for 12 RB, QPSK Max Power.", TraceEventType.Information);
                limitNameAndValue.Clear();
                // Second max power item; its entries are checked the same way and can also
                // overwrite the overall status.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "TX_MAX_12RB_POWER", "LTE", "CH");
                foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                {
                    singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                    if (singlePowerLimmitResult != StepResult.Passed)
                    {
                        overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                    }
                }
                Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                       "Check Test limit for Full RB(50), 16QAM Max Power.", TraceEventType.Information);
                limitNameAndValue.Clear();
                // Third max power item, checked the same way as the two before it.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "TX_MAX_16QAM_POWER", "LTE", "CH");
                foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                {
                    singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                    if (singlePowerLimmitResult != StepResult.Passed)
                    {
                        overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                    }
                }
            }

            // ----------------------------check Tx power------------------------------
            if (parameters.b_loopPower)
            {
                Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName,
                       "Check Test limit for Full RB(50), QPSK Tx Open Loop Power.", TraceEventType.Information);
                limitNameAndValue.Clear();
                // From here on, every enabled group that returns no entries is itself counted as a
                // failure.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "TX_POWER_AT", "LTE", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    strLog = "There is no Open Loop Power value returned by SMTM API!";
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                    overAllmaxPowerLimmitResult = StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                    {
                        singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                        if (singlePowerLimmitResult != StepResult.Passed)
                        {
                            overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                        }
                    }
                }
            }
            // ----------------------------check EVM------------------------------
            if (parameters.b_EVM)
            {
                limitNameAndValue.Clear();
                // Same pattern for EVM: a missing result fails, otherwise each entry is checked
                // against its own limit.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "EVM", "LTE", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    strLog = "There is no EVM value returned by SMTM API!";
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                    overAllmaxPowerLimmitResult = StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                    {
                        singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                        if (singlePowerLimmitResult != StepResult.Passed)
                        {
                            overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                        }
                    }
                }
            }
            // ----------------------------check ACLR------------------------------
            if (parameters.b_ACLR)
            {
                limitNameAndValue.Clear();
                // This call passes a fifth filter argument, so only the entries
                // GetLimitNameAndValue selects with it are checked for ACLR.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "ACLR", "LTE", "CH", "12RB");
                if (limitNameAndValue.Count == 0)
                {
                    strLog = "There is no ACLR value returned by SMTM API!";
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                    overAllmaxPowerLimmitResult = StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                    {
                        singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                        if (singlePowerLimmitResult != StepResult.Passed)
                        {
                            overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                        }
                    }
                }

            }
            // ----------------------------check I/Q------------------------------
            if (parameters.b_IQ)
            {
                limitNameAndValue.Clear();
                // The error text names one offset item, but every entry returned for this group is
                // checked.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "IQ", "LTE", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    strLog = "There is no IQ_ORIGIN_OFFSET value returned by SMTM API!";
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                    overAllmaxPowerLimmitResult = StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                    {
                        singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                        if (singlePowerLimmitResult != StepResult.Passed)
                        {
                            overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                        }
                    }
                }
            }

            // ----------------------------check SpectrumFlatness------------------------------
            if (parameters.b_SpectrumFlatness)
            {
                limitNameAndValue.Clear();
                // Spectrum flatness uses the same missing-result and per-entry limit handling as
                // the groups above.
                limitNameAndValue = GetLimitNameAndValue(testItem_TestResult, "SF", "LTE", "CH");
                if (limitNameAndValue.Count == 0)
                {
                    strLog = "There is no Spectrum Flatness value returned by SMTM API!";
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, strLog, TraceEventType.Error);
                    overAllmaxPowerLimmitResult = StepResult.Failed;
                }
                else
                {
                    foreach (KeyValuePair<string, double> tempLimitValue in limitNameAndValue)
                    {
                        singlePowerLimmitResult = rfTest.CheckLimits(device, "LTE_" + tempLimitValue.Key.ToUpper(), parameters.Band.ToString(), parameters.TxChannel.ToString(), tempLimitValue.Value);
                        if (singlePowerLimmitResult != StepResult.Passed)
                        {
                            overAllmaxPowerLimmitResult = singlePowerLimmitResult;
                        }
                    }
                }
            }
            // Logs under a fixed method name instead of the test name, unlike the messages above.
            Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "EvaluateAndLogResults", "All limit check done. OverallStatus:" + overAllmaxPowerLimmitResult.ToString(), TraceEventType.Information);
            if (overAllmaxPowerLimmitResult == StepResult.Passed)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Logs each public field of the struct as "name:value" through reflection, so new fields
        /// show up without code changes.
        /// </summary>
        private static void PrintResult(SMTM_SHARP_DEMO.lte_tx_quality structTxResult)
        {
            foreach (FieldInfo field in structTxResult.GetType().GetFields())
            {
                Log.Info(MethodInfo.GetCurrentMethod().Name, field.Name + ":" + field.GetValue(structTxResult));
            }
        }
        /// <summary>
        /// Creates the shared library object only when it is still null, so repeat calls keep the
        /// existing instance and its state. The init step returns an error code while this object
        /// is null.
        /// </summary>
        public static int SamsungRfObjectCreate_TEST(SamsungRfObjectCreateParameters parameters)
        {
            int result = 0;
            string commonErrorMessage = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                if (SamsungRfObject == null)
                {
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Create Rf Test Object", TraceEventType.Information);
                    SamsungRfObject = new QuavilorRFLibrary();
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Create Rf Test Object Success", TraceEventType.Information);
                }
                else
                {
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is already exist", TraceEventType.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes an error code and message through ExceptionHandler instead
                // of propagating to the caller.
                result = ExceptionHandler(ex, out commonErrorMessage);
            }
            // EvalAndLogResults judges the code against StatusSpec and may replace it through the
            // out argument, so the value logged and returned is the judged one.
            if (parameters != null) EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, commonErrorMessage);
            Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());
            return result;
        }

        /// <summary>
        /// Needs the object from the create step. It resolves the phone's address, writes the
        /// settings file, configures the test set and then calls TestObjectEnvironmentConfig. A
        /// result of 0 from that call is treated as failure.
        /// </summary>
        public static int SamsungRfObjectInit_TEST(SamsungRfObjectInitParameters parameters)
        {
            int result = 0;
            string commonErrorMessage = string.Empty;

            string strDUTPort = string.Empty;
            string strParamPath = string.Empty;
            string strParamCfgFile = string.Empty;
            Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                if (SamsungRfObject != null)
                {
                    // Over USB networking the phone is reached by the IP address of its Ethernet
                    // interface; otherwise by the port name of its serial interface. If the chosen
                    // interface is missing, the step throws and fails.
                    if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                    {
                        PnPDeviceManagement.PnPDeviceInterface motoUsbETH = testcommandclass.MyManager.FindInterfaceForDevice(testcommandclass.MyManager.PortNumberToMonitor, PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.ETHERNET);
                        if (motoUsbETH != null)
                        {
                            strDUTPort = motoUsbETH.NetworkConfiguration.IPAddress;
                        }
                        else
                        {
                            throw new TestApplicationException(TestAppErrorCode.SamsungModemCOMPortError,
                                                               "Failed to retrive Device IP address.",
                                                               TraceEventType.Error);
                        }
                    }
                    else
                    {
                        // find information about the first phone available, which is our DUT
                        PnPDeviceManagement.PnPDeviceInterface thisDevice = testcommandclass.MyManager.FindInterfaceForDevice(testcommandclass.MyManager.PortNumberToMonitor, PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.SERIAL);
                        if (thisDevice != null)
                        {
                            strDUTPort = thisDevice.SerialConfiguration.PortName;
                        }
                        else
                        {
                            throw new TestApplicationException(TestAppErrorCode.SamsungModemCOMPortError,
                                                               "Failed to retrive Device COM Port.",
                                                               TraceEventType.Error);
                        }
                    }
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Get Test Dut Port " + strDUTPort, TraceEventType.Information);
                    strParamPath = parameters.Rf_Param_Path;
                    // Keeps the parameter folder in shared state for other steps, as well as
                    // passing it to the library below.
                    ParamFilepath = strParamPath;
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "strParamPath:", strParamPath, TraceEventType.Information);

                    // The config file is the folder and file name joined with a backslash, for
                    // example "C:\Rf" and "cfg.ini" give "C:\Rf\cfg.ini".
                    strParamCfgFile = string.Format("{0}\\{1}", strParamPath, parameters.Rf_ParamCfg_File);
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "strParamCfgFile:", strParamCfgFile, TraceEventType.Information);

                    // These keys set the library's run mode for this session: stop on fail as
                    // chosen, calibration off, test on. The log path is set to the parameter
                    // folder.
                    WritePrivateProfileString("MRT_SETTING", "STOP_AT_FAIL", parameters.RfStopAtFail == YesNoParameter.Yes ? "1" : "0", strParamCfgFile);
                    WritePrivateProfileString("MRT_SETTING", "CALIBRATION", "0", strParamCfgFile);
                    WritePrivateProfileString("MRT_SETTING", "TEST", "1", strParamCfgFile);
                    WritePrivateProfileString("PROJECT_SETTING", "LOG_PATH", strParamPath, strParamCfgFile);
                    WritePrivateProfileString("POWER_MACHINE", "USE", parameters.usePowerMachine == YesNoParameter.Yes ? "1" : "0", strParamCfgFile);
                    // The UART port and factory mode 1 are written only for the serial route; the
                    // network route sets factory mode 0 and writes no port.
                    if (parameters.UseMotoUsbNetPortToCommunicateWithPhone != YesNoParameter.Yes)
                    {
                        WritePrivateProfileString("DUT_SETTING", "UART_PORT", strDUTPort, strParamCfgFile);
                        WritePrivateProfileString("Factory_Mode", "factoryMode", "1", strParamCfgFile);
                    }
                    else
                    {
                        WritePrivateProfileString("Factory_Mode", "factoryMode", "0", strParamCfgFile); 
                    }
                    // Runs after the run settings are written. It can throw, which skips the
                    // environment setup below and ends in the catch.
                    ConfigTestSet(parameters, strParamCfgFile);
                    bool bMotoUsb;
                    if (parameters.UseMotoUsbNetPortToCommunicateWithPhone == YesNoParameter.Yes)
                    {
                        bMotoUsb = true;
                    }
                    else
                    {
                        bMotoUsb = false;
                    }
                    // The library is given the parameter folder, the log options, the line index
                    // and whether the network route is used. It reads its settings from that
                    // folder.
                    if (SamsungRfObject.TestObjectEnvironmentConfig(strParamPath, parameters.logSave, parameters.logThread, parameters.Rf_Line_Index, bMotoUsb) == 0)
                    {
                        result = -9039356;
                    }
 
                }
                else
                {
                    // The create step has not produced an object, so the step fails without
                    // touching the config file.
                    Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Rf Test Object is null", TraceEventType.Information);
                    result = -9039357;
                }
            }
            catch (Exception ex)
            {
                result = ExceptionHandler(ex, out commonErrorMessage);
            }
            if (parameters != null) EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, commonErrorMessage);
            Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());
            return result;
        }

        /// <summary>
        /// Validates the cached test set options and writes the TESTSET_SETTING keys. Each invalid
        /// setting is reported both in a message box and by throwing, which makes the init step
        /// fail.
        /// </summary>
        private static void ConfigTestSet(SamsungRfObjectInitParameters parameters, string strParamCfgFile)
        {
            string methodName = MethodInfo.GetCurrentMethod().Name;
            ICache cache = parameters.Cache;
            // When the cache has no entry, the default enum value's name is used. Enum.Parse
            // throws if the stored text is not a member name.
            string rfTestSetType = cache.Read("RfTestSetType", default(TestSetType).ToString());
            Log.Debug(methodName, "testSetType setting in Option:" + rfTestSetType.ToString());
            // Any type other than this one stops setup before any test set key is written.
            if ((TestSetType)Enum.Parse(typeof(TestSetType), rfTestSetType) != TestSetType.CMW500)
            {
                String exInfo = "This product only support CMW500,please change the test set Option from Options->Use Case menu.";
                Log.Error(methodName, exInfo);
                MessageBox.Show(exInfo, "Error", MessageBoxButtons.OK);
                throw new Exception(exInfo);
            }
            String rfTestSetControlInterface = cache.Read("RfTestSetControlInterface", TestSetControlInterfaceType.LAN.ToString());
            TestSetControlInterfaceType controlInterfaceType = (TestSetControlInterfaceType)Enum.Parse(typeof(TestSetControlInterfaceType), rfTestSetControlInterface);

            Log.Debug(methodName, "TestSetControlInterfaceType  setting in Option: " + controlInterfaceType.ToString());

            String rfTestSetAddress = cache.Read("RfTestSetAddress", string.Empty);
            Log.Debug(methodName, "RfTestSetAddress  setting in Option: " + rfTestSetAddress);
            // TESTSET_ID is written before the interface is checked, so it is present even when a
            // later check throws.
            WritePrivateProfileString("TESTSET_SETTING", "TESTSET_ID", "1", strParamCfgFile);
            if (controlInterfaceType == TestSetControlInterfaceType.LAN)
            {
                // A LAN address must either start with "TCPIP" or be a plain IP address.
                if (!rfTestSetAddress.StartsWith("TCPIP") && !Moto.Convert.IsCorrectIP(rfTestSetAddress))
                {
                    String exInfo = "In BelreLio Options->Use Case, user select LAN to remote control Test Set, but the IP address configured:" + rfTestSetAddress + " is invalid.";
                    Log.Error(methodName, exInfo);
                    MessageBox.Show(exInfo, "Error", MessageBoxButtons.OK);
                    throw new Exception(exInfo);
                }
                // The cached IP is only a fallback; an address in either accepted form replaces it
                // below.
                String remoteIP = cache.Read("RfTestSetIP", "192.168.1.33"); // the RfTestSetIP setting points it at the test set
                if (rfTestSetAddress.ToUpper().StartsWith("TCPIP"))
                {
                    // Takes the part between the first and second "::". For example
                    // "TCPIP0::host::INSTR" becomes "TCPIP0,host,INSTR" after the replace, and
                    // element 1 is "host".
                    remoteIP = rfTestSetAddress.Replace("::", ",").Split(',')[1];
                    Log.Info(methodName, "Extracted IP:" + remoteIP);
                }
                else if (Moto.Convert.IsCorrectIP(rfTestSetAddress))
                {
                    remoteIP = rfTestSetAddress;
                }
                Log.Info("DetermineTestSetControlInterface", "try to ping IP:" + remoteIP);
                Ping ping = new Ping();
                // Ping.Send blocks until a reply or a timeout. Only a successful reply lets the
                // control mode and address be written.
                PingReply pingResult = ping.Send(remoteIP);
                if (pingResult.Status == IPStatus.Success)
                {
                    Log.Info(methodName, "Ping test set configured IP:" + remoteIP + " Pass.");
                    // TESTSET_CONTROL is 1 for LAN and 0 for GPIB.
                    WritePrivateProfileString("TESTSET_SETTING", "TESTSET_CONTROL", "1", strParamCfgFile);
                    WritePrivateProfileString("TESTSET_SETTING", "TCPIP_ADDRESS", remoteIP, strParamCfgFile);
                }
                else
                {
                    String exInfo = "Ping test set configured IP:" + remoteIP + " fail, please kindly check the connection.";
                    Log.Error(methodName, exInfo);
                    MessageBox.Show(exInfo, "Error", MessageBoxButtons.OK);
                    throw new Exception(exInfo);
                }
            }
            else if (controlInterfaceType == TestSetControlInterfaceType.GPIB)
            {
                // A GPIB address must start with "GPIB" (any case) or be an unsigned integer.
                if (!rfTestSetAddress.ToUpper().StartsWith("GPIB") && !Moto.Convert.IsUnsignInt(rfTestSetAddress))
                {
                    String exInfo = "In BelreLio Options->Use Case, user select GPIB to remote control Test Set, but the GPIB address configured:" + rfTestSetAddress + " is invalid.";
                    Log.Error(methodName, exInfo);
                    MessageBox.Show(exInfo, "Error", MessageBoxButtons.OK);
                    throw new Exception(exInfo);
                }

                WritePrivateProfileString("TESTSET_SETTING", "TESTSET_CONTROL", "0", strParamCfgFile);
                //"GPIB0::10::INSTR"
                String boardIndex = "0";
                String port = "15";
                if (rfTestSetAddress.ToUpper().StartsWith("GPIB") && rfTestSetAddress.ToUpper().Contains("INSTR"))
                {
                    // Board index is the text after "GPIB" in the first part and port is the
                    // second part. For example "GPIB0::10::INSTR" splits into "GPIB0", "10" and
                    // "INSTR", giving board "0" and port "10".
                    boardIndex = rfTestSetAddress.Replace("::", ",").Split(',')[0].Substring(4);
                    port = rfTestSetAddress.Replace("::", ",").Split(',')[1];
                    WritePrivateProfileString("TESTSET_SETTING", "GPIB_PORT", port, strParamCfgFile);
                    WritePrivateProfileString("TESTSET_SETTING", "GPIB_BOARDINDEX", boardIndex, strParamCfgFile);
                }
                else if (Moto.Convert.IsUnsignInt(rfTestSetAddress))
                {//manul input only port address number
                    // A bare number is taken as the port, with board index 0.
                    WritePrivateProfileString("TESTSET_SETTING", "GPIB_PORT", rfTestSetAddress, strParamCfgFile);
                    WritePrivateProfileString("TESTSET_SETTING", "GPIB_BOARDINDEX", boardIndex, strParamCfgFile);
                }
                else
                {
                    // Reached for a "GPIB" address without "INSTR". No port or board keys are
                    // written, and setup continues without throwing.
                    Log.Info(methodName, "Test set configured interface is GPIB, but the configured address " + rfTestSetAddress + " is invalid.");
                }
            }
            else
            {
                // Any interface type other than LAN or GPIB is rejected here.
                String exInfo = "This product only support GPIB or USB to remote control Test Set";
                Log.Error(methodName, exInfo);
                MessageBox.Show(exInfo, "Error", MessageBoxButtons.OK);
                throw new Exception(exInfo);
            }
            //if comming to this point, it means the test set type must be CMW500
            WritePrivateProfileString("TESTSET_SETTING", "CMW500_RF_CONNECTOR", "1", strParamCfgFile);
        }

        /// <summary>
        /// Builds the defaults path from the common storage folder, the "RFDefaultFiles" subfolder
        /// and the configured file name. It then loads that archive and maps a false return from
        /// the loader to an error code.
        /// </summary>
        public static int SamsungRfParamManager_TEST(SamsungRfParamManagerParameters parameters)
        {
            int result = 0;

            string commonErrorMessage = string.Empty;

            Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // Build the default file name
                string strDefaults = Path.Combine(Path.Combine(Moto.File.CommonStorageDir, "RFDefaultFiles"), parameters.RfDefaultFileName);

                Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "DEFAULT", "Loading default file '" + strDefaults + "'...", TraceEventType.Information);
                // The loader also receives parameters, and an exception thrown inside it is turned
                // into an error code by the catch below.
                if (!loadSamsungDefZipFile(strDefaults, parameters))
                {
                    result = -9039359; //load zip fail
                }
            }
            catch (Exception ex)
            {
                result = ExceptionHandler(ex, out commonErrorMessage);
            }
            // Same closing sequence as the other steps: the code is judged against StatusSpec,
            // then logged in the footer and returned.
            if (parameters != null) EvalAndLogResults(parameters.TestName, parameters.StatusSpec, result, out result, null, commonErrorMessage);
            Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, result.ToString());

            return result;
        }
    }
}
