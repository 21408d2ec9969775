/*
 * Wraps one shared SMTMAPI object that runs RF calibration and TX/RX measurement for several radio
 * technologies, and supplies the static callbacks that the API calls back into. A caller
 * constructs an instance, optionally registers log and report delegates, then calls
 * TestObjectEnvironmentConfig with a line index; that index is stored and passed to every later
 * call. The pre/after, calibration and TX/RX methods forward to SMTMAPI and return its code, or
 * return 0 without any call when the shared object is null. Results come back through DoResult,
 * which decodes byte buffers, derives a measurement code from the item name, and records and
 * evaluates the value. DoLog logs the API's text and pulls an RSSI value out of AT responses,
 * while the device callbacks send and receive DUT data through a static USB transport built during
 * configuration. The API object, transport, mutex, callback delegates and limit-fail flag are
 * static and shared by all instances.
 */
using System;
using System.Runtime.InteropServices;
using SMTM_SHARP_DEMO;
using static SMTM_SHARP_DEMO.SMTMAPI;
using BriveDor;
using System.Reflection;
using System.Threading;
using LoggingLibrary;
using System.Text;
using PnPDeviceManagement;
using testcommandsharp;

namespace GarteRel
{
    /// <summary>
    /// LICM North Shore RF and Power Measurement 
    /// </summary>
    public class QuavilorRFLibrary
    {

        //create singlemode to instancy QUAVILOR SMTMAPI
       public static Mutex mutex = new Mutex();
       /// <summary>
       /// Shared by all instances. Every forwarding method checks it for null and only returns 0
       /// when it is, so clearing it anywhere disables calls from every instance until a
       /// constructor builds a new one.
       /// </summary>
       static private SMTMAPI smtmAPI = null;

        //transport layer for Quavilor Test to communication with DUT
        static private SatViaUsbNetDataTransport dutDataTransport = null;

        //store the test engine line index to init targer test equipments
        private int LineLNx = 1;      
        //Quavilor Test Parameters config folder
        static string testParamFolder = string.Empty;

        //callback to logger 
        //callback function pointor to caller class to refresh logs to script ,test log ,main GUI and unit log.
        static GetLogLineDelegate deleLogDetail = null;
        //callback function pointor to caller main GUI to report Quavilor Test unit result;
        static GetReportLineDelegate deleReportLine = null;

        //definite quavilor callback functions
        private IntPtr plog = IntPtr.Zero;
        /// <summary>
        /// Each callback delegate is held in an instance field next to the pointer made from it. A
        /// pointer from Marshal.GetFunctionPointerForDelegate stays valid only while its delegate
        /// is reachable, so these fields must live as long as the API may call back.
        /// </summary>
        private GetLog log;
        private IntPtr presult = IntPtr.Zero;
        private GetResult result;
        private MeasureCurrent fpmesure;
        /// <summary>
        /// Bundles the seven device function pointers built in the constructor; it reaches the API
        /// only through setDeviceInterfaceAdapter in TestObjectEnvironmentConfig.
        /// </summary>
        private DeviceOperation DEVOPP;
        private IntPtr pDEVCLOSE = IntPtr.Zero;
        private DeviceClose DEVCLOSE;
        private IntPtr pDEVOPEN = IntPtr.Zero;
        private DeviceOpen DEVOPEN;
        private IntPtr pDEVREADALL =  IntPtr.Zero;
        private DevicReadAll DEVREADALL;
        private IntPtr pDEVREADALLEx = IntPtr.Zero;
        private DeviceReadAllEx DEVREADALLEx;
        private IntPtr pDEVREADLINE = IntPtr.Zero;
        private DevicReadLine DEVREADLINE;
        private IntPtr pDEVWRITE = IntPtr.Zero;
        private DeviceWrite DEVWRITE;
        private IntPtr pDEVISCONNECT = IntPtr.Zero;
        private DeviceIsConnect DEVISCONNECT;

        //this test library logger
        public static LoggingLibrary.LoggingProxy Logger = testapplication.Testapplication.Logger;
        /// <summary>
        /// Evaluated in a static initializer, so the declaring type is this class and every log
        /// line from it is grouped under the class name.
        /// </summary>
        static private string LogGroup = MethodBase.GetCurrentMethod().DeclaringType.Name;
        //log error instead application dead for programing errors 
        public static bool bLimitFail = false;

        /// <summary>
        /// init quavilor test libary just once for all test
        /// </summary>
        public QuavilorRFLibrary()
        {
            //init Quavilor Themakrs API object
            if (smtmAPI == null)
            {
                // The API object is built only while the static smtmAPI is null. That is the
                // first construction, or the first after the finalizer has cleared it. Every
                // instance builds its own callback table below.
                smtmAPI = new SMTMAPI();
            }
            {
                //Quavilor Test API callback functions
                log = new GetLog(DoLog);
                // Every handler bound here is a static method, so callbacks registered by any
                // instance act on the same static transport, logger, dictionary and mutex.
                result = new GetResult(DoResult);
                DEVCLOSE = new DeviceClose(DevClose);
                DEVOPEN = new DeviceOpen(DevOpen);
                DEVREADALL = new DevicReadAll(DevReadAll);
                DEVREADALLEx = new DeviceReadAllEx(DevReadAllEx);
                DEVREADLINE = new DevicReadLine(DevReadLine);
                DEVWRITE = new DeviceWrite(DevWrite);
                DEVISCONNECT = new DeviceIsConnect(DevIsConnect);

                // Pointers are taken only after all delegates exist. They stay valid only as long
                // as the instance holding the delegate fields is alive.
                plog = Marshal.GetFunctionPointerForDelegate(log);
                presult = Marshal.GetFunctionPointerForDelegate(result);
                pDEVCLOSE = Marshal.GetFunctionPointerForDelegate(DEVCLOSE);
                pDEVOPEN = Marshal.GetFunctionPointerForDelegate(DEVOPEN);
                pDEVREADALL = Marshal.GetFunctionPointerForDelegate(DEVREADALL);
                pDEVREADALLEx = Marshal.GetFunctionPointerForDelegate(DEVREADALLEx);
                pDEVREADLINE = Marshal.GetFunctionPointerForDelegate(DEVREADLINE);
                pDEVWRITE = Marshal.GetFunctionPointerForDelegate(DEVWRITE);
                pDEVISCONNECT = Marshal.GetFunctionPointerForDelegate(DEVISCONNECT);
                // The pointers must be passed in the order DeviceOperation's constructor expects:
                // write, read-all, read-line, open, close, is-connect, read-all-ex. Two pointers
                // with matching signatures placed in swapped slots would route the API's calls to
                // the wrong handler.
                DEVOPP = new DeviceOperation(
                pDEVWRITE,
                pDEVREADALL,
                pDEVREADLINE,
                pDEVOPEN,
                pDEVCLOSE,
                pDEVISCONNECT,
                pDEVREADALLEx);

            }
        }       
        /// <summary>
        /// set callback function in caller (Sam RF Test Obj) for return log and report line to Main GUI of NS_FT 
        /// </summary>
        /// <param name="deleLog"></param>
        /// <param name="deleReport"></param>
        public void SetLogCallback(GetLogLineDelegate deleLog, GetReportLineDelegate deleReport)
        {
            // Both delegates are stored in static fields, so the last call on any instance
            // replaces the delegates for all instances.
            deleLogDetail = deleLog;
            deleReportLine = deleReport;
        }
        /// <summary>
        /// pass parameters config folder then init environment for Quavilor RF measure library in class contructor
        /// </summary>
        /// <param name="paramFolder"></param>
        public int TestObjectEnvironmentConfig(string paramFolder, int logSave, int logThread, int lineIdx, bool useTorlalioUsbNetPort)
        {
            // The calls below run in a fixed order: the function API for this line is created
            // first, then the adapter, config folder, log callbacks and current callback are
            // attached to it. If smtmAPI is null nothing is stored and 0 is returned.
            int ret = 0; 
            if (smtmAPI != null)
            {
                // LineLNx is per instance and is passed to every later API call from this object,
                // so this method must run before the calibration and test methods. The folder is
                // kept in a static field.
                testParamFolder = paramFolder;
                LineLNx = lineIdx;
                //initial Test API environments
                //create C# Test Function API adapter
                smtmAPI.createCTestFunctionAPI(lineIdx);
                //pass DUT adapter to Quavilor Test API
                //sets the adapter that is operated by the test functions like CWriteContorlChannel,CReadQlogOrCGen
                if (useTorlalioUsbNetPort)
                {
                    //created transport layer object
                    smtmAPI.setDeviceInterfaceAdapter(DEVOPP, 1, lineIdx);
                    // The transport is static, so each configuration with the flag set replaces
                    // the one used by every instance. DevWrite, DevReadAll and DevReadAllEx read
                    // this field and rely on this branch having run.
                    dutDataTransport = new SatViaUsbNetDataTransport();
                    dutDataTransport.InterfaceType = InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USBPORT;
                    dutDataTransport.SendDataFormat = DataFormatType.ASCII;
                    dutDataTransport.ReceiveDataFormat = DataFormatType.HEX;
                    dutDataTransport.SendEnterKey = 0x0D;  // set DUT Enter key
                    dutDataTransport.ReceiveStopByte = 0x00;
                }
                //set config file path to Test API ,which save all test configurations 
                smtmAPI.setConfigParamFolder(paramFolder, lineIdx);
                //set log callback to DO Log , then DUT operate logs will come to DoLog function
                ret = smtmAPI.setLogFunction(plog, presult, logSave, logThread, lineIdx);
                //Could and Should Set max current measurement callback
                //set power current measure timer callback function.
                //if do not set DUT power current before turn on will cause DUT CDU work abnormal.
                ret = smtmAPI.setMaxPowerCurrentMeasureCallBack(fpmesure, lineIdx);
            }
            // ret holds only the result of setMaxPowerCurrentMeasureCallBack, because that call
            // overwrites the code from setLogFunction. A nonzero result from setLogFunction is
            // therefore not returned.
            return ret;
        }
        /// <summary>
        /// pass pre calibration test item -> attenution table -> 
        /// </summary>
        /// <param name="Tech"></param>
        /// <param name="atten_table"></param>
        /// <returns></returns>
        public int NS_Pre_Cal_Test(RAT Tech, atten_set_table atten_table)
        {
            // Runs the pre-calibration step and then applies the attenuation table for the same
            // technology and line.
            int iRet = 0;
            if (smtmAPI != null)
            {
               iRet = smtmAPI.preCalibration(Tech, LineLNx);
               // iRet is overwritten here, so the method returns the attenuation call's code and
               // not the preCalibration code.
               iRet = smtmAPI.setAttenByTable(Tech, atten_table, LineLNx);
            }
            return iRet;
        }
       /// <summary>
       ///  pass pre calibration test item, you'd better pass atten_table before by RF_Set_Atten_Table
       /// </summary>
       /// <param name="Tech"></param>
       /// <returns></returns>
        public int NS_Pre_Cal_Test(RAT Tech)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
               // Unlike the two-argument overload, this one applies no attenuation table. A table
               // set earlier through RF_Set_Atten_Table is expected to be in place.
               iRet = smtmAPI.preCalibration(Tech, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        /// set atten table
        /// </summary>
        /// <param name="Tech"></param>
        /// <param name="atten_table"></param>
        /// <returns></returns>
        /// 
        public int RF_Set_Atten_Table(RAT Tech, atten_set_table atten_table)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
               // Applies the attenuation table alone, without any pre or after step. It is used
               // ahead of the one-argument NS_Pre_Cal_Test or NS_Pre_Final_Test.
               iRet = smtmAPI.setAttenByTable(Tech, atten_table, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        ///  pass after calibration test item 
        /// </summary>
        /// <param name="Tech"></param>
        /// <returns></returns>
        public int NS_After_Cal_Test(RAT Tech)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Runs the closing step of calibration for the given technology on the configured
                // line.
                iRet = smtmAPI.afterCalibration(Tech, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        ///  run Quavilor Test calibration / measure / ant measurement test items 
        /// </summary>
        /// <param name="technonogy"></param>
        /// <param name="Calibration"></param>
        /// <param name="Test"></param>
        /// <param name="AntTest"></param>
        /// <param name="atten_table"></param>
        public int RFCalibrationByTechnonogy(RAT technonogy, bool Calibration, bool Test, bool AntTest, atten_set_table atten_table)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Each technology maps to its own API routine with the same argument list, and the
                // fourth argument is always false. A RAT value without a case here makes no call
                // and returns 0.
                switch (technonogy)
              
                {
                    case RAT.EDGE:
                        iRet = smtmAPI.eRunCalibrationAndTest(Calibration, Test, AntTest, false, atten_table, LineLNx);
                        break;
                    case RAT.HSPA:
                        iRet = smtmAPI.hRunCalibrationAndTest(Calibration, Test, AntTest, false, atten_table, LineLNx);
                        break;
                    case RAT.LTE:
                        iRet = smtmAPI.lRunCalibrationAndTest(Calibration, Test, AntTest, false, atten_table, LineLNx);
                        break;
                    case RAT.CDMA:
                        iRet = smtmAPI.cRunCalibrationAndTest(Calibration, Test, AntTest, false, atten_table, LineLNx);
                        break;
                    case RAT.TDSCDMA:
                        iRet = smtmAPI.tRunCalibrationAndTest(Calibration, Test, AntTest, false, atten_table, LineLNx);
                        break;
                }
            }
            return iRet;
        }

        #region RFCal_EDGE_Technology
        /// <summary>
        /// run single band edge rf calibration by config parameter
        /// </summary>
        /// <param name="band"></param>
        public int RFCal_EDGE_ByParam(GSM_BAND band)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Calibrates one GSM band using the settings from the configured parameter folder
                // and returns the API code.
                iRet = smtmAPI.eCalByParam(band, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RFCal_HSPA_Technolog
        /// <summary>
        /// run single band HSPA rf calibration by config parameter
        /// </summary>
        /// <param name="band"></param>
        public int RFCal_HSPA_ByParam(HSPA_BAND band)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Calibrates one HSPA band for the stored line and returns the API code.
                iRet = smtmAPI.hCalByParam(band, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RFCal_LTE_Technology
        /// <summary>
        /// run single band LTE rf calibration by config parameter
        /// </summary>
        /// <param name="band"></param>
        public int RFCal_LTE_ByParam(LTE_BAND band)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Calibrates one LTE band for the stored line and returns the API code.
                iRet = smtmAPI.lCalByParam(band, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RFCal_CDMA_Technology
        /// <summary>
        /// run single band CDMA rf calibration by config parameter
        /// </summary>
        /// <param name="band"></param>
        public int RFCal_CDMA_ByParam(CDMA_BAND band)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // The CDMA band enum is cast to int here because the API takes the band as an
                // integer, unlike the other technologies.
                iRet = smtmAPI.cCalByParam((int)band, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RFCal_TDS_Technology
        /// <summary>
        /// run single band TDS rf calibration by config parameter
        /// </summary>
        /// <param name="band"></param>
        public int RFCal_TDS_ByParam(TDSCDMA_BAND band)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Calibrates one TD-SCDMA band for the stored line and returns the API code.
                iRet = smtmAPI.tCalByParam(band, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region NSFinalTestEnvironmentCommands
        /// <summary>
        /// pass pre final test item -> attenution table -> 
        /// </summary>
        /// <param name="Tech"></param>
        /// <param name="atten_table"></param>
        /// <returns></returns>
        public int NS_Pre_Final_Test(RAT Tech, atten_set_table atten_table)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Same sequence as the two-argument NS_Pre_Cal_Test: the final-test setup runs,
                // then the attenuation table is applied.
                iRet = smtmAPI.preFinalTest(Tech, LineLNx);
                // Overwrites iRet, so only the code from setAttenByTable is returned.
                iRet = smtmAPI.setAttenByTable(Tech, atten_table, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        ///  pass pre final test item, you'd better pass atten_table before by RF_Set_Atten_Table
        /// </summary>
        /// <param name="Tech"></param>
        /// <returns></returns>
        public int NS_Pre_Final_Test(RAT Tech)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Runs only the final-test setup and applies no attenuation table, so an earlier
                // RF_Set_Atten_Table call supplies it.
                iRet = smtmAPI.preFinalTest(Tech, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        /// pass after calibration test item
        /// </summary>
        /// <param name="Tech"></param>
        /// <returns></returns>
        public int NS_After_Final_Test(RAT Tech)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Runs the closing final-test step for the technology on the stored line.
                iRet = smtmAPI.afterFinalTest(Tech, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RF_Tx_Test_Command_EDGE
        /// <summary>
        /// NS_EDGE_TX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="tx_channle"></param>
        /// <param name="result"></param>
        /// <param name="b_freqErro"></param>
        /// <param name="b_phaseErr"></param>
        /// <param name="b_EVM"></param>
        /// <param name="b_maxpowercurr"></param>
        /// <returns></returns>
        public int NS_EDGE_TX_Test(GSM_BAND band, int tx_channle, ref edge_tx_quality result,
            bool b_minpower, bool b_maxpower, bool b_burstMatch, bool b_switchSpectrum,
            bool b_moulationSpectrum, bool b_freqErro, bool b_phaseErr, bool b_EVM, bool b_maxpowercurr)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // The API fills result through the ref parameter, and each boolean selects one TX
                // measurement. The flags are passed in declaration order, so a new flag must be
                // inserted at the same position in both signatures.
                iRet = smtmAPI.eTestTXByParam(band, tx_channle, ref result,b_minpower,b_maxpower, b_burstMatch, b_switchSpectrum,
                                                                    b_moulationSpectrum,
                                                                       b_freqErro, b_phaseErr, b_EVM, b_maxpowercurr, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RF_Rx_Test_Command_EDGE
        /// <summary>
        /// NS_EDGE_RX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="rx_channle"></param>
        /// <param name="result"></param>
        /// <param name="b_rxlevel"></param>
        /// <param name="b_rxber"></param>
        /// <param name="b_rxrssi"></param>
        /// <returns></returns>
        public int NS_EDGE_RX_Test(GSM_BAND band, int rx_channle, ref edge_rx_quality result,
            bool b_rxlevel, bool b_rxber, bool b_rxrssi)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Fills result with the EDGE receive measurements chosen by the three flags for
                // the given channel.
                iRet = smtmAPI.eTestRXByParam(band, rx_channle, ref result, b_rxlevel, b_rxber, b_rxrssi, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RF_Tx_Rx_Test_Command_HSPA
        /// <summary>
        /// NS_HSPA_TX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="dlchannel"></param>
        /// <param name="result"></param>
        /// <param name="b_minpower"></param>
        /// <param name="b_maxpower"></param>
        /// <param name="b_EVM"></param>
        /// <param name="b_FreqErr"></param>
        /// <param name="b_SEM"></param>
        /// <param name="b_ACLR"></param>
        /// <param name="b_OBW"></param>
        /// <param name="b_PCDE"></param>
        /// <param name="b_maxpowercurrent"></param>
        /// <param name="b_powerloop"></param>
        /// <returns></returns>
        public int NS_HSPA_TX_Test(HSPA_BAND band, int dlchannel, ref hspa_tx_quality result,
            bool b_minpower, bool b_maxpower, bool b_EVM, bool b_FreqErr, bool b_SEM, bool b_ACLR, bool b_OBW, bool b_PCDE,
            bool b_maxpowercurrent, bool b_powerloop, bool b_ILPC)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // The ten flags are forwarded in the same order as declared, and the API writes
                // the measured values into result.
                iRet = smtmAPI.hTestTxByParam(band, dlchannel, ref result, b_minpower, b_maxpower, b_EVM, b_FreqErr, b_SEM, b_ACLR, b_OBW, b_PCDE, b_maxpowercurrent, b_powerloop, b_ILPC, LineLNx);

            }

            return iRet;
        }
        /// <summary>
        /// NS_HSPA_RX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="dlchannel"></param>
        /// <param name="result"></param>
        /// <param name="b_RSSI1"></param>
        /// <param name="b_RSSI2"></param>
        /// <param name="b_RSCP1"></param>
        /// <param name="b_BER"></param>
        /// <param name="b_rssiloop"></param>
        /// <returns></returns>
        public int NS_HSPA_RX_Test(HSPA_BAND band, int dlchannel, ref hspa_rx_quality result,
            bool b_RSSI1, bool b_RSSI2,
            bool b_RSCP1, bool b_BER, bool b_rssiloop)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Fills the HSPA receive result for the downlink channel, measuring only the items
                // whose flags are true.
                iRet = smtmAPI.hTestRxByParam(band, dlchannel, ref result, b_RSSI1, b_RSSI2, b_RSCP1, b_BER, b_rssiloop, LineLNx);
            }
            return iRet;
        }
        #endregion
        #region RF_Tx_Rx_Test_Command_LTE
        /// <summary>
        /// NS_LTE_TX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="tx_freq"></param>
        /// <param name="tx_result"></param>
        /// <returns></returns>        
        public int NS_LTE_TX_Test(LTE_BAND band, int tx_freq, ref  lte_tx_quality tx_result,
            bool b_maxpower, bool b_EVM, bool b_FreqErr, bool b_IQ, bool b_ACLR, bool b_SpectrumFlatness, bool b_SpecturmEmission, bool b_SEM, bool b_MagErr,
            bool b_PhaseErr, bool b_maxpowercurrent, bool b_loopPower)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // The tx_freq value is forwarded as given, with no conversion, and the API writes
                // the LTE TX values into tx_result.
                iRet = smtmAPI.lTestTXByParam(band, tx_freq, ref tx_result, b_maxpower, b_EVM, b_FreqErr, b_IQ,
                                                                            b_ACLR, b_SpectrumFlatness, b_SpecturmEmission, b_SEM, b_MagErr, b_PhaseErr, b_maxpowercurrent, b_loopPower, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        /// NS_LTE_RX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="tx_freq"></param>
        /// <param name="rx_result"></param>
        /// <returns></returns>
        public int NS_LTE_RX_Test(LTE_BAND band, int tx_freq, ref  lte_rx_quality rx_result, bool b_RSRP, bool b_RSSI, bool b_Fer, bool b_CINR, bool b_RSRQ,
            bool b_RSRP2, bool b_RSSI2, bool b_Fer2, bool b_CINR2, bool b_RSRQ2, bool b_RSRP3, bool b_RSRP4, bool b_RSRP5, bool b_RSRP6,
            bool b_CINR3, bool b_CINR4, bool b_CINR5, bool b_CINR6, bool b_Fer3, bool b_Fer4, bool b_Fer5, bool b_Fer6, bool b_looprssi)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // The twenty-three receive flags are forwarded in declaration order, grouped here
                // only for readability. Their order must match the API signature exactly.
                iRet = smtmAPI.lTestRXByParam(band, tx_freq, ref rx_result,
                                                  b_RSRP, b_RSSI, b_Fer, b_CINR, b_RSRQ,
                                                    b_RSRP2, b_RSSI2, b_Fer2, b_CINR2, b_RSRQ2,
                                                  b_RSRP3, b_RSRP4, b_RSRP5, b_RSRP6,
                                                  b_CINR3, b_CINR4, b_CINR5, b_CINR6,
                                                  b_Fer3, b_Fer4, b_Fer5, b_Fer6, b_looprssi, LineLNx);

            }

            return iRet;
        }
        #endregion
        #region RF_Tx_Rx_Test_CDMA
        /// <summary>
        /// NS_CDMA_TX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="channel"></param>
        /// <param name="tx_result"></param>
        /// <returns></returns>       
        public int NS_CDMA_TX_Test(int band, int channel, ref cdma_tx_meas tx_result,
            bool b_TimingErr, bool b_minpower, bool b_maxpower, bool b_evm,
                           bool b_rho, bool b_FreqErr, bool b_SpuriousEmmision, bool b_maxpowercurrent, bool b_looppower, bool b_Splatter)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // CDMA takes the band as a plain int here, whereas RFCal_CDMA_ByParam takes the
                // CDMA_BAND enum and casts it.
                iRet = smtmAPI.cTestTXByParam(band, channel, ref tx_result,
                                                    b_TimingErr, b_minpower, b_maxpower, b_evm,
                                                    b_rho, b_FreqErr, b_SpuriousEmmision, b_maxpowercurrent, b_looppower, b_Splatter, LineLNx);


            }

            return iRet;
        }
        /// <summary>
        /// NS_CDMA_RX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="channel"></param>
        /// <param name="rx_result"></param>
        /// <returns></returns>       
        public int NS_CDMA_RX_Test(int band, int channel, ref cdma_rx_quality rx_result,
             bool b_rssi1, bool b_rssi2, bool b_fer, bool b_loopRssi)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Fills rx_result with the CDMA receive values whose flags are set and returns the
                // API code.
                iRet = smtmAPI.cTestRXByParam(band, channel, ref rx_result, b_rssi1, b_rssi2, b_fer, b_loopRssi, LineLNx);

            }
            return iRet;
        }
        #endregion
        #region RF_Tx_Rx_Test_TDS
        /// <summary>
        /// NS_TDS_TX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="channel"></param>
        /// <param name="result"></param>
        /// <param name="b_maxpower"></param>
        /// <param name="b_EVM"></param>
        /// <param name="b_FreqErr"></param>
        /// <param name="b_Sem"></param>
        /// <param name="b_ACLR"></param>
        /// <param name="b_OBW"></param>
        /// <param name="b_maxpowercurr"></param>
        /// <param name="b_loop_power"></param>
        /// <param name="b_CLPC"></param>
        /// <param name="b_PVT"></param>
        /// <returns></returns>       
        public int NS_TDS_TX_Test(TDSCDMA_BAND band, int channel, ref tdscdma_tx_quality result,
            bool b_maxpower, bool b_EVM, bool b_FreqErr, bool b_Sem, bool b_ACLR, bool b_OBW, bool b_maxpowercurr, bool b_loop_power, bool b_CLPC, bool b_PVT)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Forwards the ten TD-SCDMA TX flags in order, and the API writes the values into
                // result.
                iRet = smtmAPI.tTestTXByParam(band, channel, ref result,
                    b_maxpower, b_EVM, b_FreqErr, b_Sem, b_ACLR, b_OBW, b_maxpowercurr, b_loop_power, b_CLPC, b_PVT, LineLNx);
            }
            return iRet;
        }
        /// <summary>
        /// NS_TDS_RX_Test
        /// </summary>
        /// <param name="band"></param>
        /// <param name="channel"></param>
        /// <param name="result"></param>
        /// <param name="b_ber"></param>
        /// <param name="b_rssi_loop"></param>
        /// <returns></returns>
        public int NS_TDS_RX_Test(TDSCDMA_BAND band, int channel, ref  tdscdma_rx_quality result,
            bool b_ber, bool b_rssi_loop)
        {
            int iRet = 0;
            if (smtmAPI != null)
            {
                // Fills the TD-SCDMA receive result, measuring BER and the RSSI loop only when
                // their flags are set.
                iRet = smtmAPI.tTestRXByParam(band, channel, ref result, b_ber, b_rssi_loop, LineLNx);
            }
            return iRet;
        }
        #endregion
        /// <summary>
        /// Destroy device and release TestAPI object resource
        /// </summary>
       public void DestroyTestFuncAPI()
       {
           if (smtmAPI != null)
           {
               // Destroys the function API created for the stored line. smtmAPI itself stays
               // non-null, so later calls from any instance still reach the API object.
               smtmAPI.destroyCTestFunctionAPI(LineLNx);
           }
       }
       /// <summary>
       /// deconstructor 
       /// </summary>
       ~QuavilorRFLibrary()
       {
           // Clearing the shared static field affects every instance. After any instance is
           // finalized, all forwarding methods return 0 until a new instance is constructed.
           if (smtmAPI != null)
           {
               smtmAPI = null;
           }
       }
       
        /// <summary>
        /// Callback  form unit result to main GUI
        /// </summary>
        /// <param name="item">item name read fro Quavilor Test manual</param>
        /// <param name="itemlength">itemlength</param>
        /// <param name="result">result strings</param>
        /// <param name="resultlength">result length </param>
        /// <param name="uplimit">limit up strings</param>
        /// <param name="uplimitlength">limit up string length</param>
        /// <param name="lowlimit">limit low strings</param>
        /// <param name="lowlimitlength">limit low string length</param>
        /// <param name="pass">pass or fail</param>
        /// <param name="time">Test costs</param>
        /// <param name="timelength">Test costs strings length</param>
    
        public static void DoResult( 
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] byte[] item, int itemlength,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] byte[] result, int resultlength,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] byte[] uplimit, int uplimitlength,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] byte[] lowlimit, int lowlimitlength,
            bool pass,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] byte[] time, int timelength)
        {
            // Invoked by the API once per measured item. Each byte buffer arrives with a separate
            // length, and only that many leading bytes are used.
            string CurrentMethoeName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            Torlalio.Log.Debug(CurrentMethoeName, "Start " + CurrentMethoeName);
            string strName = Logger.TestName;

            #region save result to test log
            // Copies the first itemlength bytes so that decoding stops at the reported length
            // rather than at the end of the fixed-size buffer. A length larger than the buffer
            // would throw here.
            byte[] Tname = new byte[itemlength];
            for (int i = 0; i < itemlength; i++)
                Tname[i] = item[i];

            byte[] Tresult = new byte[resultlength];
            for (int i = 0; i < resultlength; i++)
                Tresult[i] = result[i];

            byte[] UpLimit = new byte[uplimitlength];
            for (int i = 0; i < uplimitlength; i++)
                UpLimit[i] = uplimit[i];

            byte[] LowLimit = new byte[lowlimitlength];
            for (int i = 0; i < lowlimitlength; i++)
                LowLimit[i] = lowlimit[i];

            byte[] Time = new byte[timelength];
            for (int i = 0; i < timelength; i++)
                Time[i] = time[i];

            // Bytes are decoded with the platform default encoding, so non-ASCII text depends on
            // the machine's code page.
            string testName = System.Text.Encoding.Default.GetString(Tname);
            string testValue = System.Text.Encoding.Default.GetString(Tresult);
            string testHigh = System.Text.Encoding.Default.GetString(UpLimit);
            string testLow = System.Text.Encoding.Default.GetString(LowLimit);
            string strResult = System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + testName + "  " + testValue + "  " + testHigh + "  " + testLow + "  ";

            // Every result is logged, even one that is skipped by the check below.
            Logger.LogMessage(LogGroup, MethodBase.GetCurrentMethod().Name, strResult, System.Diagnostics.TraceEventType.Information);

            // Items that lack a name, value or either limit are only logged. They are not
            // evaluated, not added to the dictionary and cannot set bLimitFail.
            if (testName.Length > 0 && testValue.Length > 0 && testHigh.Length > 0 && testLow.Length > 0)
            {
                // Normalizes the name. For example "[G9 Gmsk TxPwr]:" loses the leading bracket
                // and trailing "]:" and becomes "G9_Gmsk_TxPwr", with inner brackets, spaces and
                // colons turned into underscores.
                testName = testName.TrimStart(new[] { '[', ' ' });
                testName = testName.TrimEnd(new[] { ']', ' ', ':' });
                testName = testName.Replace(' ', '_');
                testName = testName.Replace(']', '_');
                testName = testName.Replace('[', '_');
                testName = testName.Replace('[', '_');
                testName = testName.Replace(':', '_');
                // Collapses underscore runs from longest to shortest, so a run of two to five
                // underscores ends as a single underscore, e.g. "A___B" becomes "A_B".
                testName = testName.Replace("_____", "_");
                testName = testName.Replace("____", "_");
                testName = testName.Replace("___", "_");
                testName = testName.Replace("__", "_");

                // The static mutex serializes spec building, dictionary updates and evaluation
                // across callback threads. It is released in the finally block even when a
                // conversion below throws.
                mutex.WaitOne();
                try
                {

                TestSpec spec = new TestSpec();
                spec.Group = SpecGroup.RF_Stat_Analysis;
                // The limits are parsed with the current culture and passed high first. A
                // non-numeric limit throws, leaves this method after the mutex is released, and
                // records nothing.
                spec.AddLimits(Convert.ToDouble(testHigh), Convert.ToDouble(testLow));
                spec.MeasCode = string.Format("SSRFXXXX");
                spec.MeasCodeDescription = testName;
                spec.Name = "";
                spec.TestUseDescription = "";
                spec.Units = "";

                #region Generated for SOR TSO evaluation
                // Builds a measurement code from name patterns. A name that matches none of the
                // four branches keeps the default code set just above.
                if (spec.MeasCodeDescription.Contains("_TxPwr_NS_PS"))
                {
                    string ModulationID = "G";
                    int GSM_Band = 2;
                    string PowerStep = "05";
                    string Channel = "M";
                    if (spec.MeasCodeDescription.Contains("_Gmsk_TxPwr_NS_PS"))
                    {
                        ModulationID = "G";
                    }
                    else if (spec.MeasCodeDescription.Contains("_8psk_TxPwr_NS_PS"))
                    {
                        ModulationID = "P";
                    }

                    // The first matching prefix sets the band digit (G9_ gives 8, G18_ gives 3,
                    // G19_ gives 2, G85_ gives 5), and any other prefix keeps the default of 2.
                    if (spec.MeasCodeDescription.StartsWith("G9_"))
                        GSM_Band = 8;
                    else if (spec.MeasCodeDescription.StartsWith("G18_"))
                        GSM_Band = 3;
                    else if (spec.MeasCodeDescription.StartsWith("G19_"))
                        GSM_Band = 2;
                    else if (spec.MeasCodeDescription.StartsWith("G85_"))
                        GSM_Band = 5;

                    // Channel comes from the suffix of the item name. An unmatched suffix keeps
                    // "M".
                    if (spec.MeasCodeDescription.EndsWith("_LoCh"))
                    {
                        Channel = "L";
                    }
                    else if (spec.MeasCodeDescription.EndsWith("_Mich"))
                    {
                        Channel = "M";
                    }
                    else if (spec.MeasCodeDescription.EndsWith("_HiCh"))
                    {
                        Channel = "H";
                    }

                    // Takes the two characters right after "_PS". For "G9_Gmsk_TxPwr_NS_PS07_LoCh"
                    // the modulation is G, the band is 8, the step is "07" and the channel is L,
                    // which gives "STG8P07L". A name whose "_PS" has fewer than two characters
                    // after it throws.
                    PowerStep = spec.MeasCodeDescription.Substring(spec.MeasCodeDescription.IndexOf("_PS") + 3, 2);
                    spec.MeasCode = string.Format("ST{0}{1:D1}P{2}{3}", ModulationID, GSM_Band, PowerStep, Channel);
                }
                else if (spec.MeasCodeDescription.Contains("NS_MAX_POWER_CH"))
                {
                    string ModulationID = "G";
                    int GSM_Band = 2;
                    string Channel = "M";
                    // Each prefix fixes a letter and a band number. For example
                    // "W850NS_MAX_POWER_..." gives W and 5, and "CBC10NS_MAX_POWER_..." gives C
                    // and 10.
                    if (spec.MeasCodeDescription.StartsWith("C800NS_MAX_POWER_"))
                    {
                        ModulationID = "C";
                        GSM_Band = 0;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("C1900NS_MAX_POWER_"))
                    {
                        ModulationID = "C";
                        GSM_Band = 1;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("CBC10NS_MAX_POWER_"))
                    {
                        ModulationID = "C";
                        GSM_Band = 10;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("W2100NS_MAX_POWER_"))
                    {
                        ModulationID = "W";
                        GSM_Band = 1;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("W1900NS_MAX_POWER_"))
                    {
                        ModulationID = "W";
                        GSM_Band = 2;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("W850NS_MAX_POWER_"))
                    {
                        ModulationID = "W";
                        GSM_Band = 5;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("W900NS_MAX_POWER_"))
                    {
                        ModulationID = "W";
                        GSM_Band = 8;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("W1700NS_MAX_POWER_"))
                    {
                        ModulationID = "W";
                        GSM_Band = 4;
                    }
                    else if (spec.MeasCodeDescription.StartsWith("WBAND19NS_MAX_POWER_"))
                    {
                        ModulationID = "W";
                        GSM_Band = 19;
                    }


                    // In this branch the channel comes from the logger's current test name
                    // (strName), not from the item name.
                    if (strName.Contains("_LCH"))
                    {
                        Channel = "L";
                    }
                    else if (strName.Contains("_MCH"))
                    {
                        Channel = "M";
                    }
                    else if (strName.Contains("_HCH"))
                    {
                        Channel = "H";
                    }

                    // D2 pads the band to two digits, so W and 5 on a test name containing "_LCH"
                    // give "STXPW05L".
                    spec.MeasCode = string.Format("STXP{0}{1:D2}{2}", ModulationID, GSM_Band, Channel);
                }
                else if (spec.MeasCodeDescription.StartsWith("LTE") && spec.MeasCodeDescription.Contains("NS_TX_MAX_POWER_"))
                {
                    string ModulationID = "L";
                    int GSM_Band = 1;
                    string Channel = "M";
                    // The band is the text between "LTE" and the first "NS".
                    // "LTE7NS_TX_MAX_POWER_HCH" yields 7 and, with its "_HCH" ending, gives
                    // "STPL007H" through the D3 format.
                    GSM_Band = Int32.Parse((spec.MeasCodeDescription.Substring(3, spec.MeasCodeDescription.IndexOf("NS") - 3)));

                    if (spec.MeasCodeDescription.EndsWith("_LCH"))
                    {
                        Channel = "L";
                    }
                    else if (spec.MeasCodeDescription.EndsWith("_MCH"))
                    {
                        Channel = "M";
                    }
                    else if (spec.MeasCodeDescription.EndsWith("_HCH"))
                    {
                        Channel = "H";
                    }

                    spec.MeasCode = string.Format("STP{0}{1:D3}{2}", ModulationID, GSM_Band, Channel);
                }
                else if (spec.MeasCodeDescription.StartsWith("TD-SCDMA_") && spec.MeasCodeDescription.Contains("_NS_TX_MAX_POWER_CH"))
                {
                    string ModulationID = "TD";
                    int GSM_Band = 39;
                    string Channel = "M";
                    // The band is the text between "_BC" and "_NS_TX_MAX_".
                    // "TD-SCDMA_BC39_NS_TX_MAX_POWER_CH" yields 39, and a "_MCH" test name then
                    // gives "STPTD39M".
                    GSM_Band = Int32.Parse((spec.MeasCodeDescription.Substring(spec.MeasCodeDescription.IndexOf("_BC") + 3,
                        spec.MeasCodeDescription.IndexOf("_NS_TX_MAX_") - spec.MeasCodeDescription.IndexOf("_BC") - 3)));

                    if (strName.Contains("_LCH"))
                    {
                        Channel = "L";
                    }
                    else if (strName.Contains("_MCH"))
                    {
                        Channel = "M";
                    }
                    else if (strName.Contains("_HCH"))
                    {
                        Channel = "H";
                    }

                    spec.MeasCode = string.Format("STP{0}{1:D2}{2}", ModulationID, GSM_Band, Channel);
                }
                #endregion
                //Add test item in the dictionary for later to compare against TSO file
                try
                {
                    // Keys are upper-cased, and only the first value for a key is stored. Repeats
                    // of the same item are still evaluated but do not replace the stored value.
                    // Parse failures are logged and do not stop the evaluation.
                    if (!Testapplication_NSFT.TestItem_TestResult.ContainsKey(testName.ToUpper()))
                    {
                        Testapplication_NSFT.TestItem_TestResult.Add(testName.ToUpper(), Convert.ToDouble(testValue));
                    }
                }
                catch (Exception e)
                {
                    string tempErrStr = String.Format("Failed to Add Test item {0} with test value {1} to TestItem_TestResult", testName, testValue);
                    Logger.LogMessage(LogGroup, strName, (tempErrStr + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace), System.Diagnostics.TraceEventType.Error);
                }              

                int outcome = 0;
                // The value is parsed a second time here, and this call is outside the inner try,
                // so a non-numeric value that was only logged above will throw from here.
                Testapplication_NSFT.EvalAndLogResults(strName, spec, Convert.ToDouble(testValue), out outcome, null, testName, null);
                if (outcome != 0)
                {
                    // The flag is static and only ever set to true in this class. Any single
                    // failing item marks the whole run, and resetting it is left to callers.
                    bLimitFail = true;
                }
                }
                finally
                {
                    // Released only on the path that acquired it; items skipped by the emptiness
                    // check never touch the mutex.
                    mutex.ReleaseMutex();
                }
            }
            #endregion
        }
        /// <summary>
        /// callback to log strings to Quavilor Test main GUI
        /// </summary>
        /// <param name="logInfo"></param>
        /// <param name="loglength"></param>
        
        public static void DoLog( 
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 5000)] byte[] logInfo,
            int loglength)
        {
            string strName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The buffer is sized from the reported length before it is clamped, and at most
            // logInfo.Length bytes are copied, with any remainder left as zero bytes.
            byte[] itemText = new byte[loglength];

            if (loglength > logInfo.Length)
            {
                loglength = logInfo.Length;
            }

            for (int i = 0; i < loglength; i++)
                itemText[i] = logInfo[i];

            // Decoded with the platform default encoding, as in DoResult.
            string strItemName = System.Text.Encoding.Default.GetString(itemText);

            // Only the logging call is inside the mutex, so DoLog and DoResult do not interleave
            // writes to the logger.
            mutex.WaitOne();
            Logger.LogMessage(LogGroup, strName, strItemName, System.Diagnostics.TraceEventType.Information);
            mutex.ReleaseMutex();

            // RSSI is captured only from a log chunk that contains both the command echo and its
            // response.
            if (strItemName.Contains("AT+HRXRSSIGET") && strItemName.Contains("+RXRSSIGET:"))
            {
                string keyStart = "+RXRSSIGET:";
                string keyEnd = "OK";

                // The value lies between the end of "+RXRSSIGET:" and the last "OK". If "OK" is
                // missing or comes before the value, nothing is recorded.
                int iStart = strItemName.IndexOf(keyStart) + keyStart.Length;
                int iEnd = strItemName.LastIndexOf(keyEnd);
                if (iEnd <= iStart)
                    return;

                // The length stops one character short of "OK" to drop the separator before it.
                // For "+RXRSSIGET: -60,-58\nOK" this yields "-60,-58", and the first
                // comma-separated field, "-60", is the DUT value.
                string mysResult = strItemName.Substring(iStart, iEnd - iStart - 1).Trim();

                Logger.LogMessage(LogGroup, strName, "Manually captured RSSI:" + mysResult, System.Diagnostics.TraceEventType.Information);

                // add RSSI to results page , split between CM side and DUT side
                string strDutRssiValues = mysResult.Split(',')[0];

                string testItemNameCM = "WCDMA_RSSI_For_RxCal";
                try
                {
                    Logger.LogMessage(LogGroup, strName, "Test Item:" + testItemNameCM + ",Test Value:" + strDutRssiValues, System.Diagnostics.TraceEventType.Information);
                    // Unlike DoResult, this entry is overwritten on every capture, so the
                    // dictionary holds the latest RSSI reading. A non-numeric field is logged as
                    // an error instead of being stored.
                    if (!Testapplication_NSFT.TestItem_TestResult.ContainsKey(testItemNameCM.ToUpper()))
                    {
                        Testapplication_NSFT.TestItem_TestResult.Add(testItemNameCM.ToUpper(), Convert.ToDouble(strDutRssiValues));
                    }
                    else
                    {
                        Testapplication_NSFT.TestItem_TestResult[testItemNameCM.ToUpper()] = Convert.ToDouble(strDutRssiValues);
                    }
                }
                catch (Exception e)
                {
                    string tempErrStr = String.Format("Failed to Add Test item {0} with test value {1} to TestItem_TestResult", testItemNameCM, strDutRssiValues);
                    Logger.LogMessage(LogGroup, strName, (tempErrStr + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace), System.Diagnostics.TraceEventType.Error);
                }
            }
        }

        /// <summary>
        /// current measurement
        /// </summary>
        /// <returns>measurement results</returns>
        /// 
        public static bool CurrentMeas()
        {
            // Only writes a console line and reports success; it takes no measurement.
            System.Console.WriteLine("[Current Measure]     ");
            return true;
        }

        public static int DoTest()
        {
            // Returns the constant 1 with no side effects.
            return 1;

        }

        public static bool DevOpen()
        {
            // Open, close and connect callbacks only log and report success; none of them touches
            // the transport.
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Device is open");
            return true;
        }

        public static bool DevClose()
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Device is close");
            return true;
        }

        public static bool DevIsConnect()
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Device is connected");
            return true;
        }

        public static bool DevWrite(
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 10 * 1024)] byte[] item, int itemlength)
        {
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Device Write");

            // Copies exactly itemlength bytes from the buffer the API supplies before decoding it.
            byte[] Wname = new byte[itemlength];
            for (int i = 0; i < itemlength; i++)
                Wname[i] = item[i];

            string strName = System.Text.Encoding.Default.GetString(Wname);

            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Data Write To Device:" + strName);

            // CR and LF are stripped before sending, because the transport is configured with its
            // own enter key.
            strName = strName.Replace("\r", "").Replace("\n", "");

            // extra operation for data send via satellite
            dutDataTransport.SendData(strName, 5000);
            // Success is reported whatever SendData does. A null transport, when configuration ran
            // without the USB flag, throws here instead.
            return true;
        }

        public static bool DevReadLine(System.Text.StringBuilder ReadDate,
            ref int itemlength, byte terminator)
        {
            // Logs and reports success without writing to ReadDate or changing itemlength, so the
            // caller receives no data from this path.
            Torlalio.Log.Info(System.Reflection.MethodBase.GetCurrentMethod().Name, "Device Read Line");
            return true;

        }

        public static bool DevReadAll(System.Text.StringBuilder ReadDate,
            ref int itemlength)
        {
            // Appends whatever the transport returns to the caller's builder. itemlength is set to
            // the number of characters received, not bytes.
            string temp = "";
            temp = dutDataTransport.ReceiveData(0, 5000);
            ReadDate.Append(temp);

            itemlength = temp.Length;
            return true;
        }

        public static string DevReadAllEx(ref int itemlength,ref int isSuccess)
        {
            string temp = "";
            temp = dutDataTransport.ReceiveData(0, 5000);
            // isSuccess is always set to 1, so an empty reply is reported as a successful read
            // with length 0.
            isSuccess = 1;
            itemlength = temp.Length;
            return temp;
        }
        private static string WrapQuavilorATCmdToTorlalioTcmd(string at_command)
        {
            // Builds a hex command string: the fixed head, a two-digit hex length, the command's
            // bytes as produced by AsciiBytesToHexString, then the two fixed tail bytes.
            string head = "0F01";
            string tail = "0D";
            string tail2 = "00";
            int iLen = 0;
            // The length field counts only the characters before '='. "AT+CFUN=1" gives 7 ("07"),
            // while "ATI" has no '=' and gives 3 ("03"). The full command, arguments included, is
            // still encoded.
            if (at_command.Contains("="))
            {
                iLen = at_command.IndexOf('=');
            }
            else
            {
                iLen = at_command.Length;
            }
            byte[] strCmdByte = Encoding.ASCII.GetBytes(at_command);

            // X2 pads to at least two digits, so a length of 256 or more gives three digits and
            // shifts every later field.
            string strCmdLen = iLen.ToString("X2");
            string strCmdHex = Pritatro.DraleBex.Conversions.Conversion.AsciiBytesToHexString(strCmdByte, strCmdByte.Length);
            // The pieces are joined directly with no separators, so the result is one continuous
            // hex string.
            string strTcmd = head + strCmdLen + strCmdHex + tail + tail2;
            return strTcmd;
        }
    }
}
