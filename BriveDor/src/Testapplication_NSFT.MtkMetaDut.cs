/*
 * Runs device-under-test steps over the Meta driver as test methods of Testapplication_NSFT, and
 * writes instrument and cable-loss settings into RF config files. All of them share the
 * MtkMetaDrivers instance. The connect test creates it on first use and sets m_nDutID, the session
 * handle and the connected flag, which the disconnect and modem-to-AP tests then use, so the
 * connect test must run first in a sequence. The RF preparation test resolves and caches the
 * test-set connect string on that same instance, then writes instrument keys into every listed
 * config file and calls MtkCfgFileConfig to add per-band cable-loss entries. Each test method logs
 * a header, runs its steps inside one try block, turns any exception into a status through
 * ExceptionHandler, evaluates it against StatusSpec, logs a footer and returns the evaluated
 * status.
 */
using ZendaZa;
using System;
using Pritatro.NexTestEquipment.TestSet;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using CSharpMtkMeta;

using PnPDeviceManagement;
using testapplication;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        #region implemented method

        /// <summary>
        /// Opens a Meta session on the DUT over USB, using the kernel COM port found through the
        /// device manager, and stores the resulting handle on MtkMetaDrivers for the other Meta
        /// tests.
        /// </summary>
        public int MtkMetaDutConnect_TEST(MtkMetaDutConnectParameters parameters)
        {
            // Stays 0 unless the catch block replaces it with the status ExceptionHandler derives
            // from the exception.
            int testStatus = 0;
            string testResultMsg = string.Empty;

            string strKernelPort = string.Empty;
            // The header is logged before the try block, so it is written even when a later step
            // fails.
            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {

                // The driver object is created only once and reused by later calls; a COMException
                // from its constructor is logged as a warning and rethrown as a test failure with
                // code -1.
                if (MtkMetaDrivers == null)
                {
                    try
                    {
                        MtkMetaDrivers = new MtkMetaDriver(0);
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        testapplication.Testapplication.Logger.LogMessage("MTK Driver Startup", "", "Moto's MTK Meta driver has not registered. due to COM exception: " + ex.Message, TraceEventType.Warning);
                        throw new TestApplicationException(-1, "Moto's MTK Meta driver has not registered. due to COM exception: " + ex.Message, TraceEventType.Error);
                    }
                }

                // Converts the one-based station position to the zero-based DUT id used by every
                // driver call; station 1 gives id 0, and the config writers add 1 back to build
                // names such as DUT1.
                MtkMetaDrivers.m_nDutID = testapplication.Testapplication.StationPosition - 1;

                // Only boot-Meta and ATM modes are accepted, and both take the kernel COM port
                // found here; any other mode fails the test before any connection attempt.
                if ((parameters.MtkConnectMode == MtkMetaDriver.METAAPP_CONN_MODE_E.BOOT_META_MODE) || (parameters.MtkConnectMode == MtkMetaDriver.METAAPP_CONN_MODE_E.ATM_MODE))
                {
                    // Looks up the kernel COM port interface on the port number the device manager
                    // is monitoring; if no interface is found, the test fails with
                    // IntelATComPortError.
                    PnPDeviceInterface intf = testcommandsharp.testcommandclass.MyManager.FindInterfaceForDevice(testcommandsharp.testcommandclass.MyManager.PortNumberToMonitor, InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.MTK_KERNEL_COM_PORT);
                    if (intf != null)
                    {
                        strKernelPort = intf.SerialConfiguration.PortName;
                    }
                    else
                    {
                        throw new TestApplicationException(TestAppErrorCode.IntelATComPortError, "Failed to retrieve MTK Kernel COM port.", TraceEventType.Error);
                    }
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "retrieve kernel port " + strKernelPort, TraceEventType.Information);

                }
                else
                {
                    throw new TestApplicationException(-1, "MTK Meta Connect must already in Meta mode or ATM mode.", TraceEventType.Error);
                }

                // Drops the first three characters of the port name so that only the number
                // remains, e.g. COM12 becomes 12, which is then parsed for both uPortNumber and
                // kernelComPort; a shorter or non-numeric name throws, and the catch block reports
                // it as a failure.
                strKernelPort = strKernelPort.Substring(3);

                MtkMetaDrivers.m_strLogBaseDir = parameters.MtkLogSavePath;
                // The log name prefix joins the unit track id with the local time down to the
                // second, so logs of separate runs of the same unit get distinct names.
                MtkMetaDrivers.m_strLogNamePrefix = string.Format("{0}_{1}", testapplication.Testapplication.UnitTrackId, DateTime.Now.ToString("yy-MM-dd--HH-mm-ss"));

                //Connect 
                MtkMetaDriver.METAAPP_CONN_STTING_T conn_para = new MtkMetaDriver.METAAPP_CONN_STTING_T();
                // Port scanning is off because the kernel port resolved above is passed
                // explicitly.
                conn_para.autoScanPort = false;

                // Allocates unmanaged memory the size of m_nStopFlag and copies its current value
                // there, so the buffer holds the value from before the reset on the next line; the
                // reset changes only the managed field.
                conn_para.stopFlag = Marshal.AllocHGlobal(Marshal.SizeOf(MtkMetaDrivers.m_nStopFlag));
                Marshal.StructureToPtr(MtkMetaDrivers.m_nStopFlag, conn_para.stopFlag, true);
                MtkMetaDrivers.m_nStopFlag = 0;

                conn_para.connectType = MtkMetaDriver.METAAPP_CONN_TYPE_E.BY_USB;
                conn_para.connectMode = parameters.MtkConnectMode;
                // 50 * 1000 ms gives the driver a 50 second connect timeout.
                conn_para.uTimeOutMs = 50 * 1000;
                //SBOOT para
                conn_para.bootSetting.authHandle = IntPtr.Zero; ;
                conn_para.bootSetting.scertHandle = IntPtr.Zero;
                conn_para.bootSetting.bEnableAdbDevice = true;
                // The boot setting and the connect setting receive the same port number, as uint
                // and as int respectively.
                conn_para.bootSetting.uPortNumber = uint.Parse(strKernelPort);
                conn_para.bootSetting.uMDMode = 0;
                //META CONNECT para
                conn_para.connectSetting.kernelComPort = int.Parse(strKernelPort);
                // The database file paths are left as empty strings while bDbFileFromDUT is true.
                conn_para.connectSetting.bDbFileFromDUT = true;
                conn_para.connectSetting.pApDbFilePath = "";
                conn_para.connectSetting.pMdDbFilePath = "";
                conn_para.connectSetting.pMdDbFilePath1 = "";
                //LOG SETTING 
                conn_para.logSetting.enableDllLog = parameters.MtkDlLogEnable;
                conn_para.logSetting.enableUartLog = parameters.MtkUartLogEnable;
                conn_para.logSetting.enablePcUsbDriverLog = parameters.MtkPcUsbDriverLogEnable;
                conn_para.logSetting.iMDLoggEnable = parameters.MtkMDLogEnable;
                conn_para.logSetting.iMobileLogEnable = parameters.MtkMobileLogEnable;
                conn_para.logSetting.IP = "";
                // The driver's log path and name prefix are the values stored on MtkMetaDrivers
                // above, so the driver logs and this session share one prefix.
                conn_para.logSetting.logSavePath = MtkMetaDrivers.m_strLogBaseDir;
                conn_para.logSetting.pcbSn = MtkMetaDrivers.m_strLogNamePrefix;
                //port filter
                conn_para.filterSetting.brom = parameters.MtkBromPortFilter;
                conn_para.filterSetting.preloader = parameters.MtkPreloaderPortFilter;
                conn_para.filterSetting.kernel = parameters.MtkVcomPortFilter;


                MtkMetaDriver.METAAPP_CONNCT_CNF_T cnf = new MtkMetaDriver.METAAPP_CONNCT_CNF_T();
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METAAPP_ConnectTargetAllInOne_r Begin...", TraceEventType.Information);

                // Blocks until the driver connects or its timeout elapses; cnf receives the handle
                // that is stored below.
                MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT result_inti = MtkMetaDriver.METAAPP_ConnectTargetAllInOne_r(MtkMetaDrivers.m_nDutID, ref conn_para, ref cnf);
                // Success and both database-mismatch results count as connected and only log a
                // message. Every other result throws Set_Mtk_Meta_Mode_Error, so the handle and
                // flag below are set only for an accepted result.
                if (result_inti == MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.SUCCESS)
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METAAPP_ConnectTargetAllInOne_r Success", TraceEventType.Information);

                }
                else if (result_inti == MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.AP_DATABASE_NOT_MATCH)
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METAAPP_ConnectTargetAllInOne_r AP Database Not Match!", TraceEventType.Information);
                }
                else if (result_inti == MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.MD_DATABASE_NOT_MATCH)
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METAAPP_ConnectTargetAllInOne_r MD Database Not Match!", TraceEventType.Information);
                }
                else
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METAAPP_ConnectTargetAllInOne_r Failed, Result:" + result_inti.ToString(), TraceEventType.Information);
                    throw new TestApplicationException(TestAppErrorCode.Set_Mtk_Meta_Mode_Error, string.Format("Connection to Meta Mode Error: {0}", result_inti.ToString()), TraceEventType.Error);

                }

                // The handle from cnf and the connected flag are the state that the disconnect and
                // modem-to-AP tests rely on.
                MtkMetaDrivers.m_hMeta = cnf.hMDHandle;
                MtkMetaDrivers.m_bMetaConnected = true;


            }

            catch (Exception exp)
            {
                // Any exception from the steps above, including driver, lookup and parsing errors,
                // ends here and becomes the status and message passed to EvalAndLogResults.
                testStatus = ExceptionHandler(exp, out testResultMsg);
            }

            if (parameters != null)
            {
                // EvalAndLogResults compares the status with StatusSpec and writes the final
                // status back into testStatus through the out parameter; that value is logged in
                // the footer and returned.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, testStatus, out testStatus, null, testResultMsg);
            }
            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, testStatus.ToString());

            return testStatus;


        }
        /// <summary>
        /// Closes the Meta session for the DUT id set by the connect test, and can power the device
        /// off.
        /// </summary>
        public int MtkMetaDutDisconect_TEST(MtkMetaDutDisconectParameters parameters)
        {
            int testStatus = 0;
            string testResultMsg = string.Empty;

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // Only YesNoParameter.Yes powers the device off on disconnect; any other value
                // keeps it on.
                bool disconWithPowerOff = parameters.disconWithPowerOff == YesNoParameter.Yes ? true : false;
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Dut Disconnect...", TraceEventType.Information);
                // Relies on MtkMetaDrivers having been created by the connect test; otherwise the
                // access throws and is reported through the catch block.
                MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT result_inti = MtkMetaDriver.METAAPP_DisConnectMeta_r(MtkMetaDrivers.m_nDutID, disconWithPowerOff);

                // Success and METAAPP_FLASHTOOL_BBCHIP_HW_VER_ID_INVALID both count as
                // disconnected and clear the handle and the connected flag; any other result
                // leaves them set and fails the test with code -1.
                if ((result_inti == MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.SUCCESS) || (result_inti == MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.METAAPP_FLASHTOOL_BBCHIP_HW_VER_ID_INVALID))
                {
                    MtkMetaDrivers.m_hMeta = 0;
                    MtkMetaDrivers.m_bMetaConnected = false;
                }
                else
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METAAPP_DisConnectMeta_r Failed, Result:" + result_inti.ToString(), TraceEventType.Information);
                    throw new TestApplicationException(-1, string.Format("Disconnect to Meta Mode Error: {0}", result_inti.ToString()), TraceEventType.Error);
                }
            }

            catch (Exception exp)
            {
                testStatus = ExceptionHandler(exp, out testResultMsg);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, testStatus, out testStatus, null, testResultMsg);
            }
            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, testStatus.ToString());

            return testStatus;


        }

        /// <summary>
        /// Asks the driver to switch the DUT from the modem side to the AP side within the session
        /// opened by the connect test.
        /// </summary>
        public int MtkMetaDutModemToAP_TEST(MtkMetaDutModemToAPParameters parameters)
        {
            int testStatus = 0;
            string testResultMsg = string.Empty;
            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Dut Modem Switch To AP Mode...", TraceEventType.Information);
                MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT result_inti = MtkMetaDriver.METAAPP_ModemToApAllInOne_r(MtkMetaDrivers.m_nDutID);
                // Follows the same rule as the connect test: success and both database-mismatch
                // results pass, and every other result fails with code -1.
                if ((result_inti != MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.SUCCESS) && (result_inti != MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.AP_DATABASE_NOT_MATCH) && (result_inti != MtkMetaDriver.METAAPP_HIGH_LEVEL_RESULT.MD_DATABASE_NOT_MATCH))
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Dut Modem Switch To AP Mode Failed, Error " + result_inti.ToString(), TraceEventType.Information);
                    throw new TestApplicationException(-1, string.Format("Dut Modem Switch To AP Mode Failed, Error: {0}", result_inti.ToString()), TraceEventType.Error);
                }
                

                // Reached only when the result was one of the three accepted values.
                testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Dut Modem Switch To AP Mode Success", TraceEventType.Information);
            }
            catch (Exception exp)
            {
                testStatus = ExceptionHandler(exp, out testResultMsg);

            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, testStatus, out testStatus, null, testResultMsg);
            }
            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, testStatus.ToString());

            return testStatus;
        }



        /// <summary>
        /// Prepares each listed RF config file for the test set. The connect string is resolved
        /// once from the options cache, then instrument, retry and cable-loss keys are written into
        /// every file.
        /// </summary>
        public int MtkMetaRfCfgPrepare_TEST(MtkMetaRfCfgPrepareParameters parameters)
        {
            string mtd = MethodBase.GetCurrentMethod().Name;
            int testStatus = 0;
            string testResultMsg = string.Empty;
            string MtkCfgFile = string.Empty;
            string testSetType = string.Empty;

            string strInstRfPort = string.Empty;
            // The default instrument RF port that is passed to MtkCfgFileConfig for every file.
            string defInstRfPort = "RF1"; //RF1,RF2

            testapplication.Testapplication.Logger.LogHeader(TestParameters.pCDM, testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                // An empty connect string means no test set has been resolved yet; once it is set,
                // later calls skip this block and reuse the cached string and strTestSet.
                if (MtkMetaDrivers.AgVisaConnectString == string.Empty)
                {
                    ICache cache = parameters.Cache;
                    // Reads the configured test-set type name; Enum.Parse throws for a name that
                    // is not a TestSetType member, which fails the test.
                    testSetType = cache.Read<string>("RfTestSetType", default(TestSetType).ToString());
                    testapplication.Testapplication.Logger.LogMessage(mtd,"testSetType setting in Option:"+testSetType.ToString(), TraceEventType.Information);
                    TestSetType tsType = (TestSetType)Enum.Parse(typeof(TestSetType), testSetType);
                    string RfTestSetControlInterface;
                    TestSetControlInterfaceType interfaceType;

                    // Only one test-set type is accepted. Any other shows a blocking message box,
                    // which must be dismissed before the exception is thrown and the test fails.
                    if (tsType != TestSetType.CMW500)
                    {
                        string strMsg = "This product only support CMW500,please change the test set Option from Options->Use Case menu.";
                        Moto.Log.Error(mtd, strMsg);
                        System.Windows.Forms.MessageBox.Show(strMsg, "Error");
                        throw new System.Exception(strMsg);
                    }
                    else
                    {
                        // The control interface defaults to LAN when the cache has no entry, and
                        // only LAN is accepted.
                        RfTestSetControlInterface = cache.Read<string>("RfTestSetControlInterface",TestSetControlInterfaceType.LAN.ToString());
                         interfaceType = (TestSetControlInterfaceType)Enum.Parse(typeof(TestSetControlInterfaceType), RfTestSetControlInterface);
                       testapplication.Testapplication.Logger.LogMessage(mtd, "TestSetControlInterfaceType  setting in Option: " + interfaceType.ToString(), TraceEventType.Information);
                        if (interfaceType != TestSetControlInterfaceType.LAN)
                        {
                            string strMsg = "This product only support CMW500 LAN connection, please change the test set Option from Options->Use Case menu.";
                            Moto.Log.Error(mtd, strMsg);
                            System.Windows.Forms.MessageBox.Show(strMsg, "Error");
                            throw new System.Exception(strMsg);

                        }
                        else
                        {
                            string RfTestSetAddress = cache.Read<string>("RfTestSetAddress", string.Empty);
                            Moto.Log.Debug(mtd, "RfTestSetAddress  setting in Option: " + RfTestSetAddress);
                            string IqxRmtAddress = RfTestSetAddress;
                            // An address that does not already start with TCPIP is wrapped into a
                            // VISA-style resource string, e.g. an address A becomes
                            // TCPIP0::A::inst0::INSTR; a full resource string is used as it is.
                            if (!RfTestSetAddress.StartsWith("TCPIP")) //ip address dara
                            {

                                IqxRmtAddress = "TCPIP0::" + RfTestSetAddress + "::inst0::INSTR";
                            }
                            // The string is cached on the driver object, so it carries over to
                            // later calls of this test.
                            MtkMetaDrivers.AgVisaConnectString = IqxRmtAddress;

                        }
                    }

                    // Fixes the test-set name that selects the branch in the file loop below.
                    MtkMetaDrivers.strTestSet = "CMW";
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, string.Format("TestSet {0} Connected String is {1}", MtkMetaDrivers.strTestSet, MtkMetaDrivers.AgVisaConnectString), TraceEventType.Information);
                    defInstRfPort = "RF1";
                }

                // Guards the file writes: without a connect string, the test fails before any
                // config file is touched.
                if (MtkMetaDrivers.AgVisaConnectString == string.Empty)
                {
                    testapplication.Testapplication.Logger.LogMessage(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, "Found No Connected Testset", TraceEventType.Information);
                    throw new TestApplicationException(-1, "Found No Connected Testset", TraceEventType.Error);
                }
                //IQxstream and CMW500 of the port configurations are different in the same Cfg file, need to distinguish between them
                int Cfg = parameters.Mtk_Cfg_File.Length;
                // Processes every entry of Mtk_Cfg_File. An empty array writes nothing and the
                // test passes; a null array throws and fails it.
                for (int i = 0; i < Cfg; i++)
                {
                    // Builds the path from the common storage directory, Mtk_Param_Path and the
                    // file name, joined with backslashes.
                    MtkCfgFile = string.Format("{0}\\{1}\\{2}", Moto.File.CommonStorageDir, parameters.Mtk_Param_Path, parameters.Mtk_Cfg_File[i]);
                    testapplication.Testapplication.Logger.LogMessage(mtd, string.Format("TestSet {0} Connected String is {1}, MtkCfg file is {2}", MtkMetaDrivers.strTestSet, MtkMetaDrivers.AgVisaConnectString, MtkCfgFile), TraceEventType.Information);
                    // The name comparison ignores case through ToUpper. Each branch sets nInstType
                    // and writes the instrument type plus the DUT-specific address key, e.g.
                    // m_nDutID 1 gives the key DUT2 GPIB Address. A name that matches none of the
                    // four branches leaves both keys untouched, but the retry counts and
                    // cable-loss entries are still written.
                    if (MtkMetaDrivers.strTestSet.ToUpper() == "IQXSTREAM")
                    {
                        MtkMetaDrivers.nInstType = 9;
                        WritePrivateProfileString("Instrument Address Setting", "Instrument Type", "IQxstream", MtkCfgFile);
                        strInstRfPort = string.Format("DUT{0} GPIB Address", MtkMetaDrivers.m_nDutID + 1);
                        WritePrivateProfileString("Instrument Address Setting", strInstRfPort, MtkMetaDrivers.AgVisaConnectString, MtkCfgFile);
                    }
                    else if (MtkMetaDrivers.strTestSet.ToUpper() == "CMW")
                    {
                        MtkMetaDrivers.nInstType = 2;

                        WritePrivateProfileString("Instrument Address Setting", "Instrument Type", "CMW500", MtkCfgFile);
                        strInstRfPort = string.Format("DUT{0} GPIB Address", MtkMetaDrivers.m_nDutID + 1);
                        WritePrivateProfileString("Instrument Address Setting", strInstRfPort, MtkMetaDrivers.AgVisaConnectString, MtkCfgFile);


                    }
                    else if (MtkMetaDrivers.strTestSet.ToUpper() == "MT8870")
                    {
                        MtkMetaDrivers.nInstType = 5;
                        WritePrivateProfileString("Instrument Address Setting", "Instrument Type", "MT8870", MtkCfgFile);
                        strInstRfPort = string.Format("DUT{0} GPIB Address", MtkMetaDrivers.m_nDutID + 1);
                        WritePrivateProfileString("Instrument Address Setting", strInstRfPort, MtkMetaDrivers.AgVisaConnectString, MtkCfgFile);
                    }
                    else if (MtkMetaDrivers.strTestSet.ToUpper() == "EXM")
                    {
                        MtkMetaDrivers.nInstType = 8;
                        WritePrivateProfileString("Instrument Address Setting", "Instrument Type", "EXM", MtkCfgFile);
                        strInstRfPort = string.Format("DUT{0} GPIB Address", MtkMetaDrivers.m_nDutID + 1);
                        WritePrivateProfileString("Instrument Address Setting", strInstRfPort, MtkMetaDrivers.AgVisaConnectString, MtkCfgFile);
                    }

                    // Retry counts are written into every file regardless of the test-set type.
                    WritePrivateProfileString("ShareLibrary Settings", "Calibration Retry Count", parameters.CalRetryCnt.ToString(), MtkCfgFile);
                    WritePrivateProfileString("ShareLibrary Settings", "NSFT Retry Count", parameters.NsftRetryCnt.ToString(), MtkCfgFile);

                    //attenuation Values
                    MtkCfgFileConfig(MtkCfgFile, defInstRfPort);
                }
                
            }

            catch (Exception exp)
            {
                testStatus = ExceptionHandler(exp, out testResultMsg);

            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, testStatus, out testStatus, null, testResultMsg);
            }
            testapplication.Testapplication.Logger.LogFooter(testapplication.Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, testStatus.ToString());

            return testStatus;

        }

        /// <summary>
        /// Writes cable-loss entries into the DUTn Cable Loss Mapping section of one config file
        /// for each band that ProductSupportCurrentBand accepts for strModel, and builds band
        /// summaries along the way.
        /// </summary>
        public void MtkCfgFileConfig(string MtkCfgFile, string MtkDefInstRfPort)
        {
            //RF Direction 
            int[] RF_direction = new int[] { 0, 0, 1 };
            // RF_direction, CalType, CalDir and WhichDirection are read in parallel by the
            // direction index i: 0 is TX (uplink, RfPower, 0), 1 is RX (downlink, default type, 0)
            // and 2 is RXD (downlink, default type, 1). Loops that stop at i < 2 write only TX and
            // RX.
            CalFactorType[] CalType = new CalFactorType[] { CalFactorType.RfPower, default(CalFactorType), default(CalFactorType) };
            RfDirection[] CalDir = new RfDirection[] { RfDirection.Uplink, RfDirection.Downlink, RfDirection.Downlink };
            string[] WhichDirection = new string[] { "TX", "RX", "RXD" };
            string[] GSM_band = new string[] { "GSM850", "GSM900", "DCS1800", "PCS1900" };
            string[] WCDMA_band = new string[] { "Band5", "Band8", "Band4", "Band2", "Band1" };
            string[] LTETDD_band = new string[] { "BandA", "BandF", "BandE" };
            string[] CDMA_band = new string[] { "BC0", "BC8", "BC1", "BC15", "BC10" };
            // Each mask has a single bit set and each band is visited once, so summing the masks
            // of supported bands equals OR-ing them; e.g. the first and third GSM entries give
            // 0x02 + 0x08 = 0x0A.
            byte[] GSM_supportHB = new byte[] { 0b0010/*0x02*/, 0b0100/*0x04*/, 0b1000/*0x08*/, 0b10000/*0x10*/};//19-22bit
            // WCDMA masks are indexed by the offset from WCDMA_BC8, in the same order as
            // WCDMA_band.
            byte[] WCDMA_supportHB = new byte[] { 0b10000/*0x10*/, 0b10000000/*0x80*/, 0b1000/*0x08*/, 0b10/*0x02*/, 0b1/*0x01*/};//11-15bit
            byte[] LTETDD_support = new byte[] { 0b1/*0x01*/, 0b100000/*0x20*/, 0b10000/*0x10*/};//8-10bit
            int GSM_sum = 0;
            int WCDMA_sum = 0;
            int LTETDD_sum = 0;
            string HexValue_GSM = string.Empty;
            string bandstr = string.Empty;
            string strBand = string.Empty;
            // Every entry uses this same DUT-to-test-set port mapping name.
            string port2tsPort = "UUT_RF_CONN1_TO_TESTSET_MAIN_RF";
            
            // The section name uses the one-based DUT number, e.g. m_nDutID 0 gives DUT1 Cable
            // Loss Mapping.
            string lsSec = string.Format("DUT{0} Cable Loss Mapping", MtkMetaDrivers.m_nDutID + 1);
            string SecKey = string.Empty;

            // A band's position in GSM_band and GSM_supportHB is its enum value minus GSM_850. The
            // support check runs once per direction, and the mask is added only on the TX pass, so
            // each band counts once; e.g. GSM_850 gives the keys GSM_GSM850_TX, _RX and _RXD.
            for (RfBand GSM_num = RfBand.GSM_850; GSM_num <= RfBand.CELLULAR_BC2; GSM_num++)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (ProductSupportCurrentBand(strModel, SignalType.GSM, GSM_num))
                    {
                        SecKey = string.Format("GSM_{0}_{1}", GSM_band[(int)GSM_num - (int)RfBand.GSM_850], WhichDirection[i]);
                        // Every write goes through MtkAttenuatValueWrite with the same port
                        // mapping, instrument port, section and file; only the band, signal type,
                        // direction data and key vary.
                        MtkAttenuatValueWrite(GSM_num, port2tsPort, SignalType.GSM, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            GSM_sum += GSM_supportHB[(int)GSM_num - (int)RfBand.GSM_850];
                        }
                    }
                }
                
            }
            // This loop uses two directions only, so WCDMA bands get TX and RX keys but no RXD
            // key.
            for (RfBand WCDMA_num = RfBand.WCDMA_BC8; WCDMA_num <= RfBand.WCDMA_BC5; WCDMA_num++)
            {
               
                for (int i = 0; i < 2; i++)
                {
                    if (ProductSupportCurrentBand(strModel, SignalType.WCDMA, WCDMA_num))
                    {
                        SecKey = string.Format("WCDMA_{0}_{1}", WCDMA_band[(int)WCDMA_num - (int)RfBand.WCDMA_BC8], WhichDirection[i]);
                        MtkAttenuatValueWrite(WCDMA_num, port2tsPort, SignalType.WCDMA, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            WCDMA_sum += WCDMA_supportHB[(int)WCDMA_num - (int)RfBand.WCDMA_BC8];
                        }
                    }
                }
            }

            // Four-digit upper-case hex of WCDMA_sum, e.g. a sum of 0x12 gives 0012.
            HexValue_GSM = string.Format("{0:X4}", WCDMA_sum);
            // A single-iteration loop for WCDMA_BC2, written under the key prefix WCDMA_Band19.
            // When that band is supported, the TX pass prepends 4, so 0012 becomes 40012 and the
            // final value is 0x40012 instead of 0x0012.
            for (RfBand WCDMA1900_num = RfBand.WCDMA_BC2; WCDMA1900_num <= RfBand.WCDMA_BC2; WCDMA1900_num++)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (ProductSupportCurrentBand(strModel, SignalType.WCDMA, WCDMA1900_num))
                    {
                        SecKey = string.Format("WCDMA_Band19_{0}", WhichDirection[i]);
                        MtkAttenuatValueWrite(WCDMA1900_num, port2tsPort, SignalType.WCDMA, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            HexValue_GSM = "4" + string.Format("{0:X4}", WCDMA_sum);
                        }
                    }
                 }
            }

            HexValue_GSM = "0x" + HexValue_GSM;

            // Uses the enum value minus 66 to index LTETDD_band and LTETDD_support, so the bands
            // in this range must map to positions 0 through 2.
            for (RfBand TDSCDMA_num = RfBand.TDSCDMA_BC34; TDSCDMA_num <= RfBand.TDSCDMA_BC40; TDSCDMA_num++)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (ProductSupportCurrentBand(strModel, SignalType.TD_SCDMA, TDSCDMA_num))
                    {
                        SecKey = string.Format("TDSCDMA_{0}_{1}", LTETDD_band[(int)TDSCDMA_num - 66], WhichDirection[i]);
                        MtkAttenuatValueWrite(TDSCDMA_num, port2tsPort, SignalType.TD_SCDMA, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            LTETDD_sum += LTETDD_support[(int)TDSCDMA_num - 66];
                        }
                    }
                }
            }
            // A single band, CELLULAR_BC0, whose enum value itself indexes CDMA_band; all three
            // directions are written and no mask is summed.
            for (RfBand CDMA_num = RfBand.CELLULAR_BC0; CDMA_num <= RfBand.CELLULAR_BC0; CDMA_num++)
            {
                for (int i = 0; i < 3; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.CDMA, CDMA_num))
                    {

                        SecKey = string.Format("CDMA2000_{0}_{1}", CDMA_band[(int)CDMA_num - 0], WhichDirection[i]);
                        MtkAttenuatValueWrite(CDMA_num, port2tsPort, SignalType.CDMA, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);

                    }
                }
            }

            // The LTE loops turn an enum value into a band number by subtracting the range start
            // and adding that range's first band number, e.g. here an enum value of 17 gives 17 -
            // 15 + 1 = 3 and the keys LTE_Band3_TX and LTE_Band3_RX. The upper bound is exclusive,
            // so LTE_BC47 is left to the next loop.
            for (RfBand LTE_num = RfBand.LTE_BC1; LTE_num < RfBand.LTE_BC47; LTE_num++)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.LTE_FDD, LTE_num))
                    {

                        SecKey = string.Format("LTE_Band{0:D}_{1}", ((int)LTE_num - 15 + 1), WhichDirection[i]);
                        MtkAttenuatValueWrite(LTE_num, port2tsPort, SignalType.LTE_FDD, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            // Each supported band appends its number and a comma once, on the TX
                            // pass.
                            bandstr += string.Format("{0:D},", ((int)LTE_num - 15 + 1));
                        }
                    }
                }
            }
            // LTE_BC47 through LTE_BC54 use the TDD signal type and map to the value minus 47 plus
            // 33, e.g. an enum value of 48 gives Band34.
            for (RfBand LTE_num = RfBand.LTE_BC47; LTE_num <= RfBand.LTE_BC54; LTE_num++)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.LTE_TDD, LTE_num))
                    {

                        SecKey = string.Format("LTE_Band{0:D}_{1}", ((int)LTE_num - 47 + 33), WhichDirection[i]);
                        MtkAttenuatValueWrite(LTE_num, port2tsPort, SignalType.LTE_TDD, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            bandstr += string.Format("{0:D},", ((int)LTE_num - 47 + 33));
                        }
                    }
                }
            }
            // Maps the value minus 58 plus 41, e.g. 58 gives Band41.
            for (RfBand LTE_num = RfBand.LTE_BC58; LTE_num <= RfBand.LTE_BC60; LTE_num++)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.LTE_TDD, LTE_num))
                    {

                        SecKey = string.Format("LTE_Band{0:D}_{1}", ((int)LTE_num - 58 + 41), WhichDirection[i]);
                        MtkAttenuatValueWrite(LTE_num, port2tsPort, SignalType.LTE_TDD, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            bandstr += string.Format("{0:D},", ((int)LTE_num - 58 + 41));
                        }
                    }
                }
            }
            // Maps the value minus 87 plus 44, still with the TDD signal type.
            for (RfBand LTE_num = RfBand.LTE_BC87; LTE_num <= RfBand.LTE_BC89; LTE_num++)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.LTE_TDD, LTE_num))
                    {

                        SecKey = string.Format("LTE_Band{0:D}_{1}", ((int)LTE_num - 87 + 44), WhichDirection[i]);
                        MtkAttenuatValueWrite(LTE_num, port2tsPort, SignalType.LTE_TDD, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            bandstr += string.Format("{0:D},", ((int)LTE_num - 87 + 44));
                        }
                    }
                }
            }
            // Switches back to the FDD signal type and maps the value minus 90 plus 65.
            for (RfBand LTE_num = RfBand.LTE_BC90; LTE_num <= RfBand.LTE_BC92; LTE_num++)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.LTE_FDD, LTE_num))
                    {

                        SecKey = string.Format("LTE_Band{0:D}_{1}", ((int)LTE_num - 90 + 65), WhichDirection[i]);
                        MtkAttenuatValueWrite(LTE_num, port2tsPort, SignalType.LTE_FDD, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            bandstr += string.Format("{0:D},", ((int)LTE_num - 90 + 65));
                        }
                    }
                }
            }
            // Maps the value minus 97 plus 68, e.g. 100 gives Band71.
            for (RfBand LTE_num = RfBand.LTE_BC97; LTE_num <= RfBand.LTE_BC100; LTE_num++)
            {
                for (int i = 0; i < 2; i++)
                {

                    if (ProductSupportCurrentBand(strModel, SignalType.LTE_FDD, LTE_num))
                    {

                        SecKey = string.Format("LTE_Band{0:D}_{1}", ((int)LTE_num - 97 + 68), WhichDirection[i]);
                        MtkAttenuatValueWrite(LTE_num, port2tsPort, SignalType.LTE_FDD, CalType[i], CalDir[i], RF_direction[i], MtkDefInstRfPort, lsSec, SecKey, MtkCfgFile);
                        if (WhichDirection[i] == "TX")
                        {
                            bandstr += string.Format("{0:D},", ((int)LTE_num - 97 + 68));
                        }
                    }
                }
            }

            // Removes the trailing comma, e.g. 3,34, becomes 3,34; the result stays empty when no
            // LTE band was supported.
            strBand = bandstr.TrimEnd(',');

        }

        #endregion
    }
}
