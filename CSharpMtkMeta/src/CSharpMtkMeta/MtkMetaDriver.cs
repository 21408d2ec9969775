/*
 * Declares managed entry points into four native libraries (MetaApp.dll, MetaCore.dll,
 * MetaAppLe.dll and METACalibrationLibrary.dll), along with public fields that hold connection and
 * test state for one instance. Every import is a static extern using StdCall. Each is bound by
 * name when it is first called, so a missing DLL or export fails only at that call, with
 * DllNotFoundException or EntryPointNotFoundException. Most calls take an int handle first and
 * exchange request, confirm, configuration or status structs by ref. Two small wrappers turn
 * native error-text pointers into managed strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace CSharpMtkMeta
{
    public partial class MtkMetaDriver
    {
        public int m_nDutID;
        /// <summary>
        /// Has the same int type as the meta_handle, metahandle or threadSlot first parameter of
        /// the externs below, so it can be passed to them directly. Every handle parameter in these
        /// signatures is a 32-bit int.
        /// </summary>
        public int m_hMeta;
        /// <summary>
        /// Matches the ref int stopFlag parameter of the calibration entry points. An int passed by
        /// ref is blittable, so the marshaler pins it and gives native code its address for the
        /// whole call. If this field is the argument, a write to it from another thread lands in
        /// the same memory native code was given while that call runs.
        /// </summary>
        public int m_nStopFlag;
        public string m_strLogBaseDir;
        public string m_strLogNamePrefix;
        public bool m_bMetaConnected;
        public string strTestSet;
        public string AgVisaConnectString;
        public int nInstType;
        /// <summary>
        /// Has the delegate type that METACalibrationLibrary_RegisterCallBackForMultiThread takes.
        /// The marshaler keeps a delegate argument alive only until that call returns. If native
        /// code keeps the function pointer and calls it later, the delegate must stay reachable,
        /// and holding it in this field does that while the instance lives. Overwriting or clearing
        /// the field lets the garbage collector reclaim the old delegate even if native code could
        /// still call it.
        /// </summary>
        public METACalibrationLibrary_Log_Display_CallBackForMultiThread deleCB;
        /// <summary>
        /// Same type as the ref cfg parameter of the W-suffixed start calls and of every
        /// InternalStart4Mt_ call. Passing this field itself by ref means any values the library
        /// writes land in this instance. Passing a local copy would leave the field unchanged.
        /// </summary>
        public METACalibrationLibrary_COMMON_CFG_TW m_rCommonCfg;
        /// <summary>
        /// Same type as the ref status parameter of all the calibration start calls. It is
        /// marshaled in and back out, so after a call returns this field holds whatever native code
        /// left in it. Unless the caller resets it, values from one call are also the input to the
        /// next.
        /// </summary>
        public S_METACalibrationLibrary_STATUS_T m_Status;
        /// <summary>
        /// Has the callback type that SP_META_BT_SendHCICommand_r takes. Storing the delegate here
        /// keeps it reachable beyond that call. This matters if native code invokes it after the
        /// call returns, because the marshaler protects a delegate argument only for the duration
        /// of the call.
        /// </summary>
        public META_BT_HCI_CNF deleBTCNF;
        /// <summary>
        /// Has the callback type taken by SP_META_GPS_SendCommand_r and
        /// SP_META_GPS_SendCommandMultiThread_r. The same lifetime rule applies as for the other
        /// delegate fields: a delegate that native code may call after the import returns needs a
        /// live managed reference, such as this field.
        /// </summary>
        public META_GPS_SEND_COMMAND_CNF deleGPSCNF;
        public double m_CWCNR;
        public double m_CWClockDrift;
        public int CW_status;
        public double gps_test;
        /// <summary>
        /// A byte, the same type as the Cmpltcode argument of SP_META_BT_SendHCICommand_r, which is
        /// passed by value.
        /// </summary>
        public byte HCE_COMMAND_COMPLETE;
        public int testNumber;
        public int testCount;
        public bool bLimitFail;
        public bool bWcdmaUbinSetup;

        /// <summary>
        /// 260 is the well-known Windows path length limit, counting the terminating null
        /// character. As a const it is substituted into each use at compile time.
        /// </summary>
        private const int MAX_PATH = 260;
        private const int STOP_VAL = 9876;
        /// <summary>
        /// For a StringBuilder argument, such as p_Barcode of METAAPP_readBarcodefromNVRAM, the
        /// marshaler gives native code a buffer sized from the builder's capacity. It then copies
        /// back the text up to the first null. The capacity the caller sets must therefore cover
        /// the longest text the native side writes.
        /// </summary>
        private const int MAX_BARCODE_SIZE = 64;
        private const int MAX_TIME_SIZE = 32;

        /// <summary>
        /// A bare file name with no folder, so Windows finds the DLL through its normal DLL search
        /// order, which begins with the application folder. The load happens on the first call to
        /// an extern that names it, not when this class is created. ConnectTargetAllInOne_r,
        /// ApToModemAllInOne_r, ModemToApAllInOne_r, SwitchTestRat_r and DisConnectMeta_r return
        /// METAAPP_HIGH_LEVEL_RESULT. The barcode, IMEI and AP_NVRAM imports from this DLL return
        /// META_RESULT.
        /// </summary>
        private const string METAAPP_DLL_PATH = "MetaApp.dll";
        /// <summary>
        /// Hosts most of the imports below, including both error-string functions, which accept the
        /// META_RESULT codes that calls into this DLL and MetaApp.dll return.
        /// </summary>
        private const string METACORE_DLL_PATH = "MetaCore.dll";
        /// <summary>
        /// Hosts METAAPP_3Grf_StopTest, METAAPP_3Grf_Tx and METAAPP_ERf_StartRssiV3. Despite their
        /// METAAPP_ prefix, these bind to this DLL and not to MetaApp.dll. Pointing one of them at
        /// METAAPP_DLL_PATH would make its first call look up the export in the other file.
        /// </summary>
        private const string METAAPPLE_DLL_PATH = "MetaAppLe.dll";
        /// <summary>
        /// Folder for the error log and the default META log folder: the MTKMETA_LOG_DIR setting,
        /// else the program's folder. It must exist, or any attempt to open the file will fail.
        /// </summary>
        private static readonly string LOG_DIR = Environment.GetEnvironmentVariable("MTKMETA_LOG_DIR") ?? AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Combines LOG_DIR with the file name once, during type initialization. The environment
        /// variable is read only at that point, so changing it later has no effect. Static field
        /// initializers in one file run in textual order, so LOG_DIR is already set here. If this
        /// line were moved above LOG_DIR, Path.Combine would receive null and throw
        /// ArgumentNullException, which surfaces as TypeInitializationException. Example: with the
        /// variable set to C:\Logs, the result is C:\Logs\ErroLog.txt.
        /// </summary>
        private static readonly string FILE_NAME = System.IO.Path.Combine(LOG_DIR, "ErroLog.txt");
        private const int ERROR_MSG = 256;
        /// <summary>
        /// The calibration imports that use this path give no EntryPoint. Each C# method name is
        /// therefore the export name looked up in the DLL, and renaming one of these methods
        /// changes which native function it binds to, or makes binding fail.
        /// </summary>
        private const string METACALIBRATIONLIBRARY_DLL_PATH = "METACalibrationLibrary.dll";

        // METAAPP_HIGH_LEVEL_RESULT METAAPP_ConnectTargetAllInOne_r()
        [DllImport(METAAPP_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "METAAPP_ConnectTargetAllInOne_r", CharSet = CharSet.Ansi)]
        public static extern METAAPP_HIGH_LEVEL_RESULT METAAPP_ConnectTargetAllInOne_r(
            int threadSlot,
            ref METAAPP_CONN_STTING_T pSetting,
            ref METAAPP_CONNCT_CNF_T pCnf);

        // METAAPP_HIGH_LEVEL_RESULT METAAPP_ApToModemAllInOne_r()
        [DllImport(METAAPP_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "METAAPP_ApToModemAllInOne_r", CharSet = CharSet.Ansi)]
        public static extern METAAPP_HIGH_LEVEL_RESULT METAAPP_ApToModemAllInOne_r(
            int threadSlot);

        // METAAPP_HIGH_LEVEL_RESULT METAAPP_ModemToApAllInOne_r()
        [DllImport(METAAPP_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "METAAPP_ModemToApAllInOne_r", CharSet = CharSet.Ansi)]
        public static extern METAAPP_HIGH_LEVEL_RESULT METAAPP_ModemToApAllInOne_r(
            int threadSlot);

        // METAAPP_HIGH_LEVEL_RESULT METAAPP_SwitchTestRat_r()
        [DllImport(METAAPP_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "METAAPP_SwitchTestRat_r", CharSet = CharSet.Ansi)]
        public static extern METAAPP_HIGH_LEVEL_RESULT METAAPP_SwitchTestRat_r(
            int threadSlot,
            METAAPP_TEST_RAT_E rat);

        // METAAPP_HIGH_LEVEL_RESULT METAAPP_DisConnectMeta()
        [DllImport(METAAPP_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "METAAPP_DisConnectMeta_r", CharSet = CharSet.Ansi)]
        public static extern METAAPP_HIGH_LEVEL_RESULT METAAPP_DisConnectMeta_r(
            int threadSlot,
            [MarshalAs(UnmanagedType.U1)]bool isPoweroff);

        // METAAPP_RESULT METAAPP_writeBarcodetoNVRAM()
        [DllImport(METAAPP_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "METAAPP_writeBarcodetoNVRAM", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_writeBarcodetoNVRAM(
                int meta_handle,
                string p_Barcode,
                int timeout);

        // METAAPP_RESULT METAAPP_readBarcodefromNVRAM()
        [DllImport(METAAPP_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "METAAPP_readBarcodefromNVRAM", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_readBarcodefromNVRAM(
                int meta_handle,
                int timeout,
                [MarshalAs(UnmanagedType.LPStr)] StringBuilder p_Barcode);

        // METAAPP_RESULT METAAPP_readIMEIfromNVRAM_Ex3()
        [DllImport(METAAPP_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "METAAPP_readIMEIfromNVRAM_Ex3", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_readIMEIfromNVRAM_Ex3(
          int meta_handle,
          int timeout,
          ushort rid,
          ref IMEISV_struct_T p_IMEISV);

        // METAAPP_RESULT METAAPP_writeIMEItoNVRAM_Ex3()

        [DllImport(METAAPP_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "METAAPP_writeIMEItoNVRAM_Ex3", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_writeIMEItoNVRAM_Ex3(
          int meta_handle,
          int timeout,
          [MarshalAs(UnmanagedType.U1)]bool b_check_checksum,
          [MarshalAs(UnmanagedType.U1)]bool b_NVRAM_lock,
          ushort rid,
          ref IMEISV_struct_T p_IMEISV);

        // METAAPP_RESULT METAAPP_AP_NVRAM_Read_r()
        [DllImport(METAAPP_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "METAAPP_AP_NVRAM_Read_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_AP_NVRAM_Read_r(
          int meta_handle,
          int ms_timeout,
          ref AP_FT_NVRAM_READ_REQ req,
          ref AP_FT_NVRAM_READ_CNF cnf);

        // METAAPP_RESULT METAAPP_AP_NVRAM_Write_r()
        [DllImport(METAAPP_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "METAAPP_AP_NVRAM_Write_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_AP_NVRAM_Write_r(
          int meta_handle,
          int ms_timeout,
          ref AP_FT_NVRAM_WRITE_REQ req);

        // META_RESULT METAAPP_AP_NVRAM_GetRecLen()
        [DllImport(METAAPP_DLL_PATH,
        CallingConvention = CallingConvention.StdCall,
        EntryPoint = "METAAPP_AP_NVRAM_GetRecLen", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_AP_NVRAM_GetRecLen(
        int meta_handle,
        string LID,
        ref int len);



        /*
        ---------------------------
        MetaCore.dll METAAPI
        ---------------------------
        */

        // string SP_META_GetErrorString()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_GetErrorString", CharSet = CharSet.Ansi)]
        private static extern IntPtr SP_META_GetErrorString_Native(
          META_RESULT ErrCode);

        /// <summary>
        /// Returns the native error text for a code as a managed string. The import returns IntPtr
        /// rather than string because, with a string return type, the marshaler frees the native
        /// buffer with CoTaskMemFree after copying it. Returning the raw pointer leaves that memory
        /// with the library, and this wrapper only copies the text.
        /// </summary>
        public static string SP_META_GetErrorString(
          META_RESULT ErrCode)
        {
            // PtrToStringAnsi reads bytes up to the first null and decodes them as ANSI text. It
            // returns null when the pointer is IntPtr.Zero, so callers should allow for a null
            // result.
            return Marshal.PtrToStringAnsi(SP_META_GetErrorString_Native(ErrCode));
        }

        // META_RESULT SP_META_GetTargetVerInfoV2_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_GetTargetVerInfoV2_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GetTargetVerInfoV2_r(
                    int metahandle,
                    ref VerInfo_V2_Cnf cnf,
                    ref Int16 token,
                    IntPtr usrData);

        // META_RESULT SP_META_Customer_Func_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_Customer_Func_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_Customer_Func_r(
                    int metahandle,
                    int ms_timeout,
                    IntPtr data_in,
                    int data_in_len,
                    int type,
                    byte dummy_in,
                    ref byte dummy_out,
                    IntPtr data_out,
                    ref int data_out_len);

        // META_RESULT META_MMRf_CalcCalItemsCheckSum_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "META_MMRf_CalcCalItemsCheckSum_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_MMRf_CalcCalItemsCheckSum_r(
                    int meta_handle,
                    uint ms_timeout,
                    ref MMRfTestResultCalcCheckSumCal cnf);

        // META_RESULT META_MMRf_VerifyCheckSum_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "META_MMRf_VerifyCheckSum_r", CharSet = CharSet.Ansi)]
        public static extern int META_MMRf_VerifyCheckSum_r(
                    int meta_handle,
                    uint ms_timeout,
                    ref MMRfTestResulVerifyCheckSum cnf);

        // META_RESULT SP_META_SetCleanBootFlag_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_SetCleanBootFlag_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_SetCleanBootFlag_r(
                    int metahandle,
                    uint ms_timeout,
                    ref SetCleanBootFlag_REQ req,
                    ref SetCleanBootFlag_CNF cnf);

        // META_GetErrorString()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "META_GetErrorString", CharSet = CharSet.Ansi)]
        private static extern IntPtr META_GetErrorString_Native(META_RESULT ErrCode);

        /// <summary>
        /// Same pattern as SP_META_GetErrorString above, but bound to a separate MetaCore.dll
        /// export, META_GetErrorString. Both take a META_RESULT, and neither wrapper calls the
        /// other, so which text a caller gets depends on which one it uses.
        /// </summary>
        public static string META_GetErrorString(META_RESULT ErrCode)
        {
            // The pointer is only read, never freed. If native code returns a null pointer, this
            // method returns null. Concatenating that result into a message adds nothing, but
            // calling a method on it throws NullReferenceException.
            return Marshal.PtrToStringAnsi(META_GetErrorString_Native(ErrCode));
        }

        // META_GetTargetVerInfoEx2_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "META_GetTargetVerInfoEx2_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_GetTargetVerInfoEx2_r(
                   int metahandle,
                   int ms_timeout,
                   ref VerInfo_Cnf cnf);

        // SP_Preloader_BootMode()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_Preloader_BootMode", CharSet = CharSet.Ansi)]
        public static extern int SP_Preloader_BootMode(
                   ref SP_BOOT_ARG_S pArg);


        // META_RESULT SP_META_FM_PowerOn_r() 
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_FM_PowerOn_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_FM_PowerOn_r(
                         int metahandle,
                         uint ms_timeout);

        // META_RESULT SP_META_FM_PowerOff_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "SP_META_FM_PowerOff_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_FM_PowerOff_r(
                        int metahandle,
                        uint ms_timeout);

        // META_RESULT SP_META_GPS_Open_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_GPS_Open_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GPS_Open_r(
                       int meta_handle,
                       uint ms_timeout);

        // META_RESULT SP_META_GPS_Close_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_GPS_Close_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GPS_Close_r(
                      int meta_handle,
                      uint ms_timeout);

        // META_RESULT SP_META_GS_Perform_Calibration_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "SP_META_GS_Perform_Calibration_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GS_Perform_Calibration_r(
                      int meta_handle,
                      uint ms_timeout,
                      ref GS_CMD_CALI req,
                      ref GS_ACK_CALI cnf);

        // META_RESULT SP_META_MSensorTest_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_MSensorTest_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_MSensorTest_r(
                        int meta_handle,
                        uint ms_timeout);

        // META_RESULT SP_META_ALSPSTest_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_ALSPSTest_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_ALSPSTest_r(
                       int meta_handle,
                       uint ms_timeout);

        // META_RESULT SP_META_GetTargetBuildProp_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_GetTargetBuildProp_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GetTargetBuildProp_r(
                       int meta_handle,
                       ref BUILD_PROP_REQ_S pReq,
                       ref BUILD_PROP_CNF_S pCnf);

        // META_RESULT SP_META_BT_SendHCICommand_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_BT_SendHCICommand_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_BT_SendHCICommand_r(
                      int meta_handle,
                      uint ms_timeout,
                      ref BT_HCI_COMMAND req,
                      META_BT_HCI_CNF cb,// add for btrumitest
                      IntPtr cb_arg,// add for btrumitest
                      byte Cmpltcode);

        // META_RESULT SP_META_BT_OPEN_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_BT_OPEN_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_BT_OPEN_r(
                     int meta_handle,
                     uint ms_timeout);

        // META_RESULT SP_META_BT_CLOSE_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "SP_META_BT_CLOSE_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_BT_CLOSE_r(
                    int meta_handle,
                    uint ms_timeout);

        // META_RESULT SP_META_BT_GetChipID_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_BT_GetChipID_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_BT_GetChipID_r(
                     int meta_handle,
                     uint ms_timeout,
                     ref uint pID);

        // META_RESULT SP_META_WIFI_OPEN_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WIFI_OPEN_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WIFI_OPEN_r(
                        int meta_handle,
                        uint ms_timeout);

        // META_RESULT SP_META_WIFI_CLOSE_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WIFI_CLOSE_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WIFI_CLOSE_r(
                       int meta_handle,
                       uint ms_timeout);

        // META_RESULT SP_META_WiFi_GetChipVersion_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WiFi_GetChipVersion_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_GetChipVersion_r(
                         int meta_handle,
                         uint ms_timeout,
                         ref UInt64 chipVersion);

        // META_RESULT SP_META_WiFi_readMCR32_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WiFi_readMCR32_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_readMCR32_r(
                    int meta_handle,
                    uint ms_timeout,
                    uint offset,
                    ref UInt64 value);

        // META_RESULT SP_META_WiFi_WriteNVRAM_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WiFi_WriteNVRAM_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_WriteNVRAM_r(
                        int meta_handle,
                        uint ms_timeout,
                        ref NVRAM_ACCESS_STRUCT pReq);

        // META_RESULT SP_META_WiFi_QueryConfig_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "SP_META_WiFi_QueryConfig_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_QueryConfig_r(
                    int meta_handle,
                    uint ms_timeout,
                    ref ENUM_CFG_SRC_TYPE_T bufType);

        // META_RESULT SP_META_WiFi_setTestMode_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WiFi_setTestMode_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setTestMode_r(
                    int meta_handle,
                    uint ms_timeout);

        // META_RESULT SP_META_WiFi_switchAntenna_r()
        [DllImport(METACORE_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "SP_META_WiFi_switchAntenna_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_switchAntenna_r(
                        int meta_handle,
                        uint ms_timeout,
                        uint value);


        // META_RESULT SP_META_WiFi_setChannel_r()
        [DllImport(METACORE_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "SP_META_WiFi_setChannel_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setChannel_r(
                        int meta_handle,
                        uint ms_timeout,
                        int channelConfig);

        // META_RESULT SP_META_WiFi_setRate_r()
        [DllImport(METACORE_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "SP_META_WiFi_setRate_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setRate_r(
                         int meta_handle,
                         uint ms_timeout,
                         UInt64 value);

        // META_RESULT SP_META_WiFi_setBandwidthEx_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_setBandwidthEx_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setBandwidthEx_r(
                       int meta_handle,
                       uint ms_timeout,
                       uint nChBandwidth,
                       uint nDataBandwidth,
                       uint nPrimarySetting);// No used, for compatible

        //META_RESULT SP_META_WiFi_setGuardinterval_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_setGuardinterval_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setGuardinterval_r(
                       int meta_handle,
                       uint ms_timeout,
                       uint value);

        // META_RESULT SP_META_WiFi_setStandBy_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_setStandBy_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setStandBy_r(
                       int meta_handle,
                       uint ms_timeout);

        // META_RESULT SP_META_WiFi_setBandwidth_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_setBandwidth_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setBandwidth_r(
                       int meta_handle,
                       uint ms_timeout,
                       uint value);

        // META_RESULT SP_META_WiFi_setModeSelect_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_setModeSelect_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setModeSelect_r(
                       int meta_handle,
                       uint ms_timeout,
                       uint value);

        // META_RESULT SP_META_WiFi_setPacketTxEx_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WiFi_setPacketTxEx_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setPacketTxEx_r(
                       int meta_handle,
                       uint ms_timeout,
                       ref WIFI_TX_PARAM_T pTxParam);

        // META_RESULT SP_META_WiFi_setRxTest_r()
        [DllImport(METACORE_DLL_PATH,
             CallingConvention = CallingConvention.StdCall,
             EntryPoint = "SP_META_WiFi_setRxTest_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_setRxTest_r(
                       int meta_handle,
                       uint ms_timeout);

        // META_RESULT SP_META_WiFi_ReceivedRSSI_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_ReceivedRSSI_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_ReceivedRSSI_r(
                       int meta_handle,
                       uint ms_timeout,
                       ref int value);

        // META_RESULT SP_META_WiFi_ReceivedErrorCount_r()
        [DllImport(METACORE_DLL_PATH,
              CallingConvention = CallingConvention.StdCall,
              EntryPoint = "SP_META_WiFi_ReceivedErrorCount_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_ReceivedErrorCount_r(
                       int meta_handle,
                       uint ms_timeout,
                       ref uint value);

        // META_RESULT SP_META_WiFi_ReceivedOKCount_r()
        [DllImport(METACORE_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "SP_META_WiFi_ReceivedOKCount_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_WiFi_ReceivedOKCount_r(
                     int meta_handle,
                     uint ms_timeout,
                     ref uint value);

        // void SP_META_CancelAllBlockingCall_r()
        [DllImport(METACORE_DLL_PATH,
               CallingConvention = CallingConvention.StdCall,
               EntryPoint = "SP_META_CancelAllBlockingCall_r", CharSet = CharSet.Ansi)]
        public static extern void SP_META_CancelAllBlockingCall_r(int meta_handle);

        // META_RESULT META_CancelAllBlockingCall_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_CancelAllBlockingCall_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_CancelAllBlockingCall_r(int meta_handle);

        // META_RESULT META_3Grf_LowPowerCalV3_r()
        [DllImport(METACORE_DLL_PATH,
           CallingConvention = CallingConvention.StdCall,
           EntryPoint = "META_3Grf_LowPowerCalV3_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_3Grf_LowPowerCalV3_r(
                        int meta_handle,
                        uint ms_timeout,
                        ref URfTestCmdLowPowerCal req);


        // META_RESULT METAAPP_3Grf_StopTest()
        [DllImport(METAAPPLE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "METAAPP_3Grf_StopTest", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_3Grf_StopTest(
                int meta_handle,
                uint ms_timeout);

        // META_RESULT METAAPP_3Grf_Tx()
        [DllImport(METAAPPLE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "METAAPP_3Grf_Tx", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_3Grf_Tx(
                int metahandle,
                uint ms_timeout,
                ref METAAPP_WCDMA_TX_REQ_T param);


        // META_RESULT META_MMRf_GetAfcSetting_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_MMRf_GetAfcSetting_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_MMRf_GetAfcSetting_r(
                int meta_handle,
                uint ms_timeout,
                ref MMRfTestResultGetAfcSetting cnf);


        // META_RESULT META_3Grf_SetRxAntenna_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_3Grf_SetRxAntenna_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_3Grf_SetRxAntenna_r(
                int meta_handle,
                uint ms_timeout,
                RF_RX_PATH_T is_main);


        //META_RESULT META_3Grf_ReplaceGainTableforCal_r()
        [DllImport(METACORE_DLL_PATH,
          CallingConvention = CallingConvention.StdCall,
          EntryPoint = "META_3Grf_ReplaceGainTableforCal_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_3Grf_ReplaceGainTableforCal_r(
                int meta_handle,
                uint ms_timeout,
                ref byte pTableType,
                ref byte pCurState);

        // META_RESULT META_3Grf_GainSelectFromPowerV3_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_3Grf_GainSelectFromPowerV3_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_3Grf_GainSelectFromPowerV3_r(
                int meta_handle,
                uint ms_timeout,
                ref URfTestCmdPwrToGainV3 req,
                ref URfTestResultPwrToGainV3 cnf);

        // META_RESULT META_3Grf_GetRssiV3_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_3Grf_GetRssiV3_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_3Grf_GetRssiV3_r(
                int meta_handle,
                uint ms_timeout,
                ref URfTestCmdGetRssiV3 req,
                ref URfTestResultGetRssiV3 cnf);

        // META_RESULT META_3Grf_UbinModeSetup_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_3Grf_UbinModeSetup_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_3Grf_UbinModeSetup_r(
                int meta_handle,
                uint ms_timeout,
                byte ubin_fdd_mode_init);


        // META_RESULT META_ERf_StopTestMode_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_ERf_StopTestMode_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_ERf_StopTestMode_r(
                int meta_handle,
                uint ms_timeout);

        // META_RESULT META_ERf_QueryCaConfigTableV3_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_ERf_QueryCaConfigTableV3_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_ERf_QueryCaConfigTableV3_r(
                int meta_handle,
                uint ms_timeout,
                ref ERfTestCmdCaConfig_V3 resp);

        // META_RESULT META_ERf_TpcSingleToneTx_V2_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_ERf_TpcSingleToneTx_V2_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_ERf_TpcSingleToneTx_V2_r(
                int meta_handle,
                uint ms_timeout,
                ref ERfTestCmdTpcSingleToneTxV2 req);

        // META_RESULT METAAPP_ERf_StartRssiV3()
        [DllImport(METAAPPLE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "METAAPP_ERf_StartRssiV3", CharSet = CharSet.Ansi)]
        public static extern META_RESULT METAAPP_ERf_StartRssiV3(
                int metahandle,
                uint ms_timeout,
                ref METAAPP_LTE_RX_REQ_T param,
                ref METAAPP_LTE_RX_CNF_T rssi_result);

        // META_RESULT META_Rf_Stop_Ex_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_Rf_Stop_Ex_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_Rf_Stop_Ex_r(
                int meta_handle,
                uint ms_timeout);

        // META_RESULT META_Rf_NB_TX_Ex_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_Rf_NB_TX_Ex_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_Rf_NB_TX_Ex_r(
                int meta_handle,
                uint ms_timeout,
                ref RfNbtx_Req req);

        // META_RESULT META_Rf_SelectFrequencyBand1900_Ex_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "META_Rf_SelectFrequencyBand1900_Ex_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT META_Rf_SelectFrequencyBand1900_Ex_r(
                int meta_handle,
                uint ms_timeout,
                byte selectPCS1900);


        // META_RESULT SP_META_GPS_SendCommandMultiThread_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "SP_META_GPS_SendCommandMultiThread_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GPS_SendCommandMultiThread_r(
            int meta_handle,
            uint ms_timeout,
            ref GPS_CMD req,
            ref GPS_ACK_BUF cnf,
            META_GPS_SEND_COMMAND_CNF cb,
            [MarshalAs(UnmanagedType.AsAny)]object usrData);
                

        // META_RESULT SP_META_GPS_SendCommand_r()
        [DllImport(METACORE_DLL_PATH,
            CallingConvention = CallingConvention.StdCall,
            EntryPoint = "SP_META_GPS_SendCommand_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_GPS_SendCommand_r(
            int meta_handle,
            uint ms_timeout,
            ref GPS_CMD req,
            ref GPS_ACK_BUF cnf,
            META_GPS_SEND_COMMAND_CNF cb);

        // META_RESULT SP_META_FM_SetFreq_r()
        [DllImport(METACORE_DLL_PATH,
           CallingConvention = CallingConvention.StdCall,
           EntryPoint = "SP_META_FM_SetFreq_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_FM_SetFreq_r(
                   int meta_handle,
                   uint ms_timeout,
                   ref FM_FREQ_REQ_T req);

        // META_RESULT SP_META_FM_SetAntenna_r()
        [DllImport(METACORE_DLL_PATH,
           CallingConvention = CallingConvention.StdCall,
           EntryPoint = "SP_META_FM_SetAntenna_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_FM_SetAntenna_r(
                   int meta_handle,
                   uint ms_timeout,
                   ref FM_SetAntenna_REQ_T pReq);

        // META_RESULT SP_META_FM_SetVolume_r()
        [DllImport(METACORE_DLL_PATH,
           CallingConvention = CallingConvention.StdCall,
           EntryPoint = "SP_META_FM_SetVolume_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_FM_SetVolume_r(
                   int meta_handle,
                   uint ms_timeout,
                   ref FM_Volume_Setting_REQ_T req);

        // META_RESULT SP_META_FM_GetRSSI_r()
        [DllImport(METACORE_DLL_PATH,
           CallingConvention = CallingConvention.StdCall,
           EntryPoint = "SP_META_FM_GetRSSI_r", CharSet = CharSet.Ansi)]
        public static extern META_RESULT SP_META_FM_GetRSSI_r(
                   int meta_handle,
                   uint ms_timeout,
                   ref FM_FREQ_REQ_T req,
                   ref FM_RSSI_CNF_T cnf);

        /*
------------------------------------------------------
Add for FT project from METACalibrationLibrary.DLL
------------------------------------------------------
*/
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT METACalibrationLibrary_RegisterCallBackForMultiThread
                                                (int meta_handle,
                                                METACalibrationLibrary_Log_Display_CallBackForMultiThread cb);

        /// <summary>
        /// Declared without CharSet or ExactSpelling, so the default Ansi naming rule applies: the
        /// runtime tries the exact name first and then the name with A appended. With only an int
        /// parameter, nothing else here depends on the character set. The result comes back as an
        /// E_METACalibrationLibrary_RESULT value rather than as an exception.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT METACalibrationLibrary_Init(
                                                int meta_handle);

        /// <summary>
        /// Takes only the handle, like Init above, and also returns a result code rather than
        /// throwing. No managed check is made on the handle value, so any int the caller passes
        /// reaches native code as is.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT METACalibrationLibrary_DeInit
                                                (int meta_handle);

        

        /// <summary>
        /// CharSet.Unicode without ExactSpelling makes the runtime first look for this name with a
        /// further W appended, then for the name exactly as written. Takes the _TW configuration
        /// struct, the type of m_rCommonCfg, plus a callback-parameter struct, all by ref. Strings
        /// inside those structs are marshaled by the structs' own layout settings, not by this
        /// CharSet.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT METACalibrationLibrary_StartWithRetrunedStatusCodeForMultiThreadW
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref S_CalibrationLibraryCallBackParameter_T pCalibrationCallBackParam,
                                                ref int stopFlag);

        /// <summary>
        /// ExactSpelling is true, so only this exact name is looked up. Without it, CharSet.Unicode
        /// would make the runtime try the W-suffixed name first and bind to the export declared
        /// just above. That export takes the _TW struct, while this one passes
        /// METACalibrationLibrary_COMMON_CFG_T, so the native side would read a struct of the other
        /// layout.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode, ExactSpelling = true,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT METACalibrationLibrary_StartWithRetrunedStatusCodeForMultiThread
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_T cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref S_CalibrationLibraryCallBackParameter_T pCalibrationCallBackParam,
                                                ref int stopFlag);

        /// <summary>
        /// Same parameter list as the W entry above, but a distinct export. It is looked up first
        /// as the name plus W and then as written. Because both take the _TW struct, one configured
        /// variable can be passed to either call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT METACalibrationLibrary_StartWithRetrunedStatusCodeForMultiThreadW2
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref S_CalibrationLibraryCallBackParameter_T pCalibrationCallBackParam,
                                                ref int stopFlag);

        /// <summary>
        /// Begins the InternalStart4Mt_ entries, which all have one shape: handle, then cfg, status
        /// and stopFlag by ref. None has an EntryPoint. The runtime tries the name plus W and then
        /// the plain name. No parameter is a string, so CharSet changes only that lookup.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_PreSelfCalibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// The outcome comes back only as the enum return value. PreserveSig is on by default, so a
        /// failing code is returned, not thrown, and the caller has to check it. Because cfg is
        /// passed by ref, any field the library writes to it is visible in the caller's variable
        /// after return.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_TempADCCalibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// SetLastError defaults to false here, so Marshal.GetLastWin32Error after this call does
        /// not report anything set by it. Details about a failure can come only from the returned
        /// code and from the status struct.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT
                        METACalibrationLibrary_InternalStart4Mt_AfcCalibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Each ref argument hands native code a non-null address, because C# cannot pass null by
        /// ref. A property cannot be passed by ref either, so callers need a field or local
        /// variable for cfg, status and stopFlag.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_MMRFCalibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// First of the GGE_ entries, which run through GGE_NSFT below. Every one of them has an
        /// identical signature, so calling the wrong name compiles without warning and runs a
        /// different native routine with the same arguments.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_Self_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Binding happens on the first call, not when the class loads. If this export is absent
        /// from METACalibrationLibrary.dll, only calls to this method throw
        /// EntryPointNotFoundException, and the other declarations still work.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GPS_Co_Clock_Reset
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// The call is synchronous and holds the calling thread until native code returns. During
        /// that time, a write by another thread to the variable passed as stopFlag goes into the
        /// pinned memory native code was given.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_FHC_AGC_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// StdCall is honored only in 32-bit x86 processes. On x64 Windows there is a single
        /// calling convention and this setting is ignored, so a convention mismatch with the export
        /// would show up only in 32-bit builds, as stack corruption.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GPS_Co_Clock_Measure
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// The returned E_METACalibrationLibrary_RESULT is taken from the native integer without
        /// any range check. A number the enum does not name still arrives as that number, so a
        /// switch over the result needs a default branch.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT
                        METACalibrationLibrary_InternalStart4Mt_GGE_FHC_APC_DC_Offset_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// status is marshaled both ways: its current contents go in, and whatever native code
        /// leaves there is copied back, or written in place when the struct is blittable. Reusing
        /// one status variable across calls therefore passes the previous values into the next
        /// call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
       CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_FHC_EDGE_APC_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Differs from the EDGE_APC entry above only in name. The two resolve to separate exports,
        /// and the runtime tries the W-suffixed form of this name before the plain one.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_FHC_APC_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// As a static extern it sees no instance state. Fields such as m_rCommonCfg, m_Status and
        /// m_nStopFlag reach native code only if the caller passes them as the arguments.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_TX_IQ_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Passing an instance field such as m_Status by ref refers to that field directly, so the
        /// caller sees the results without any extra copying step. A readonly field cannot be
        /// passed by ref outside a constructor.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT
                        METACalibrationLibrary_InternalStart4Mt_GGE_PATH_CHECK_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// If another thread changes cfg while this call runs, whether native code sees the change
        /// depends on marshaling. A non-blittable struct was copied when the call began, so later
        /// managed writes to it do not reach native code during that call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_EDGE_TX_CHECK_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Same handle, cfg, status and stopFlag contract as the GGE_Self entry above. The enum
        /// result is the only value C# receives directly from the call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_PostSelf_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Last of the GGE_ entries before the WCDMA_ ones. As with the rest, a struct layout in
        /// cfg or status that differs from the native one is not detected at compile or bind time.
        /// It shows only as wrong values or a fault inside the call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
       CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_NSFT
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Start of the WCDMA_ entries, which continue to WCDMA_NSFT. Two further WCDMA names,
        /// WcdmaForceTxRxTest and WCDMA_Calibration_All, appear lower down with the same signature.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_Self_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Runs on whichever thread calls it. Called from a UI thread, it stops that thread's
        /// message processing for the whole native call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_FHC_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// After the W-suffixed attempt, the export is looked up exactly as written. Windows export
        /// lookup is case-sensitive, so the casing of this name, including 2Port, has to match the
        /// DLL.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_AGC2Port_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Besides the result code, data can reach the caller only through memory the call is
        /// given: the cfg and status structs and the stopFlag int.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_DPD_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// cfg is passed by ref, which makes the struct travel as a pointer. Changing it to
        /// by-value would pass the whole struct in place of a pointer and no longer match a native
        /// parameter that expects an address.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
 CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_PostSelf_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Closes the WCDMA_ entries. A native access violation inside the call is not caught by an
        /// ordinary catch block in current .NET, so such a failure does not come back as a result
        /// code.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_NSFT
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Start of the LTE_ entries, which run to LTE_NSFT. LTE_Cal_All at the end of the file has
        /// the same prefix and signature.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_Self_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// A separate export from LTE_FHC below despite the shared stem. Name matching is exact
        /// apart from the W-suffix attempt, so neither name resolves to the other.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_FHC_CA_V2_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Because status travels by ref, the caller sees its contents once the call returns. While
        /// the call is still running, a non-blittable struct copied for native code is not updated
        /// in managed memory.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_FHC_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// The externs take no lock, so on the managed side several threads can be inside these
        /// calls at once. Any serialization per handle is left to the caller or to the native
        /// library.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_PATH_TEST_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);


        /// <summary>
        /// Pinning stopFlag keeps the object that holds it from being moved by the garbage
        /// collector during the call. The pin is released when the call returns, so the address is
        /// valid only for the duration of this one call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_TPC_ETM_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// DPD_V1 here and DPD_V234 below are separate exports. The caller chooses one by name, and
        /// nothing in the declaration checks which one suits the connected target.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_DPD_V1_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// The handle is an int passed by value. Changing m_hMeta or any other variable after the
        /// call has started has no effect on this call.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_DPD_V234_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Distinct from LTE_TPC_ETM above, although the two names differ by one letter. A call
        /// that uses the wrong one of the two still compiles, so the exact name is the only guard.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_TPC_ET_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Same contract as the GGE_ and WCDMA_ PostSelf entries. These three are separate exports,
        /// and the unprefixed PostSelf_Calibration further down is a fourth.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_PostSelf_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Closes the LTE_ entries. Like every InternalStart4Mt_ entry, it lacks the
        /// S_CalibrationLibraryCallBackParameter_T argument that the StartWithRetrunedStatusCode
        /// entries take.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_NSFT
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Its name has none of the GGE_, WCDMA_ or LTE_ prefixes. The signature is identical to
        /// the rest, so only the export name tells it apart.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_Other_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Unprefixed PostSelf entry, separate from the GGE_, WCDMA_ and LTE_ PostSelf entries
        /// above. It takes the same four arguments.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_PostSelf_Calibration
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Takes cfg, status and stopFlag like its neighbors rather than a checksum struct.
        /// META_MMRf_CalcCalItemsCheckSum_r in MetaCore.dll is a different export, with its own
        /// confirm struct and a uint timeout.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                     METACalibrationLibrary_InternalStart4Mt_CalcCheckSum
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Its mixed-case Wcdma spelling differs from the WCDMA_ entries. Because export lookup is
        /// case-sensitive, this name must stay exactly as the DLL exports it.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WcdmaForceTxRxTest
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// Uses the Calibration_All suffix, while the GGE and LTE counterparts below use Cal_All.
        /// The three names are not interchangeable.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_WCDMA_Calibration_All
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

        /// <summary>
        /// GGE_Cal_All, not GGE_Calibration_All: the suffix differs from the WCDMA entry above, and
        /// lookup falls back only from the W-suffixed name to this exact one.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_GGE_Cal_All
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);


        /// <summary>
        /// Last declaration. Lookup tries LTE_Cal_AllW first and then the name as written. If
        /// neither exists, the first call throws EntryPointNotFoundException, and other imports are
        /// not affected.
        /// </summary>
        [DllImport(METACALIBRATIONLIBRARY_DLL_PATH, CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern E_METACalibrationLibrary_RESULT 
                        METACalibrationLibrary_InternalStart4Mt_LTE_Cal_All
                                                (int meta_handle,
                                                ref METACalibrationLibrary_COMMON_CFG_TW cfg,
                                                ref S_METACalibrationLibrary_STATUS_T status,
                                                ref int stopFlag);

    }
}
