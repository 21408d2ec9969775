using System;
using System.Runtime.InteropServices;

namespace CSharpMtkMeta
{
    public partial class MtkMetaDriver
    {
        #region Type define
        #region C++ struct convert to C# struct
        /// <summary>
        /// Declared with no StructLayout, so the C# struct is sequential: fields go out in
        /// declaration order with natural alignment. Reordering, adding or resizing any field
        /// shifts every later offset the native side reads.
        /// </summary>
        public struct SP_BOOT_ARG_S
        {
            /// <summary>
            /// The enum fields are marshaled as 4-byte ints. Only the numeric values defined in
            /// SP_BBCHIP_TYPE and SP_BOOT_MODE reach the native side.
            /// </summary>
            public SP_BBCHIP_TYPE m_bbchip_type;
            public SP_EXT_CLOCK m_ext_clock;
            public uint m_ms_boot_timeout;
            public uint m_max_start_cmd_retry_count;
            public uint m_uTimeout;
            public uint m_uRetryTime;
            public uint m_uInterval;
            public uint m_uBaudrate;
            /// <summary>
            /// Pointer-sized and passed as is, so the memory it points to has to stay valid for as
            /// long as the native boot call may read it.
            /// </summary>
            public IntPtr m_pStopFlag;
            /// <summary>
            /// U1 marshals the bool as a single byte. Without it the default Win32 BOOL takes 4
            /// bytes and shifts every field after it.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool m_bIsUSBEnable;
            [MarshalAs(UnmanagedType.U1)]
            public bool m_bIsSymbolicEnable;
            [MarshalAs(UnmanagedType.U1)]
            public bool m_bIsCompositeDeviceEnable;
            [MarshalAs(UnmanagedType.U1)]
            public bool m_bDisableMobileLogService;
            [MarshalAs(UnmanagedType.U1)]
            public bool m_bMDlogging;
            public SP_BOOT_MODE m_euBootMode;
            /// <summary>
            /// A 2-byte field followed by a uint leaves 2 bytes of padding before m_uPortNumber
            /// under sequential layout.
            /// </summary>
            public UInt16 m_uMDMode;
            public uint m_uPortNumber;
            /// <summary>
            /// Inline fixed buffer of 256 chars, ANSI by default because no CharSet is given.
            /// Longer strings are cut to 255 characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String m_szPortSymbolic;
            /// <summary>
            /// SysUInt keeps the field pointer-sized: 4 bytes in a 32-bit process, 8 in a 64-bit
            /// one.
            /// </summary>
            [MarshalAs(UnmanagedType.SysUInt)]
            public IntPtr m_auth_handle;
            [MarshalAs(UnmanagedType.SysUInt)]
            public IntPtr m_scert_handle;
            /// <summary>
            /// A delegate field is marshaled as a native function pointer. The delegate instance
            /// must stay referenced for as long as the native side may call it, or the collector
            /// can free the thunk.
            /// </summary>
            public SP_CALLBACK_SLA_CHALLENGE m_cb_sla_challenge;
            /// <summary>
            /// Opaque pointer passed to the matching callback unchanged. It is not read on the
            /// managed side.
            /// </summary>
            public IntPtr m_cb_sla_challenge_arg;
            public SP_CALLBACK_SLA_CHALLENGE_END m_cb_sla_challenge_end;
            public IntPtr m_cb_sla_challenge_end_arg;
            [MarshalAs(UnmanagedType.U1)]
            public bool m_bUartLogDisable;
        }
        /// <summary>
        /// Used inline inside METAAPP_CONN_STTING_T.bootSetting, so its size and field order form
        /// part of that outer layout.
        /// </summary>
        public struct METAAPP_CONN_BOOT_STTING_T
        {
            [MarshalAs(UnmanagedType.SysUInt)]
            public IntPtr authHandle;
            [MarshalAs(UnmanagedType.SysUInt)]
            public IntPtr scertHandle;
            [MarshalAs(UnmanagedType.U1)]
            public bool bEnableAdbDevice;
            /// <summary>
            /// UInt32 followed by UInt16 gives a 6-byte payload that is padded out to the pointer
            /// alignment of the struct.
            /// </summary>
            public UInt32 uPortNumber;
            public UInt16 uMDMode;
        }

        /// <summary>
        /// The fields are private, so managed code cannot set them. They only receive values when
        /// the native side fills the struct.
        /// </summary>
        public struct GS_ACK_CALI
        {
            private int x;
            private int y;
            private int z;
        }

        public struct GS_CMD_CALI
        {
            private int num;
            private int delay;
            private int tolerance;
        }

        //=================================================================
        // structure for test engineer mode: FMRadio
        //  FM_TUNNING      // TEST_FM_TUNNING_IND
        //=================================================================
        public struct FM_FREQ_REQ_T
        {
            /// <summary>
            /// A tenth of a MHz step is 100 kHz, so moving from 88000 to 88100 is one step.
            /// </summary>
            public short m_i2CurFreq;    /* 88000(kHz) ~ 108000(kHz), 100KHZ per step */
        }

        //  FM_READ_RSSI    // TEST_FMRDORRSSI_IND		 
        //=================================================================
        public struct FM_RSSI_CNF_T
        {
            public int m_ucSignalLevel;
        }

        //  FM_POWER        // TEST_FMPOWER_IND
        //=================================================================
        public struct FM_SetAntenna_REQ_T
        {
            /// <summary>
            /// These values are single bits (1, 2, 4), which is consistent with combining them as
            /// flags.
            /// </summary>
            public Int32 ana;         /* 1: earpone, 2:winset, 4:short antenna */
        }

        //  FM_VOLUME       // TEST_FM_VOLUME_IND 
        //=================================================================
        public struct FM_Volume_Setting_REQ_T
        {
            /// <summary>
            /// Two single bytes with no padding, so the struct is 2 bytes wide.
            /// </summary>
            public byte m_ucVolume;
            public byte m_cDigitalGainIndex;
        }

        //=================================================================
        // structure for common function
        //=================================================================

        public struct IMEISV_struct_T
        {
            /// <summary>
            /// 16 chars inline, so at most 15 IMEI characters plus the terminator fit. Longer input
            /// is truncated on the way out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string imei;
            /// <summary>
            /// svn and pad follow the 16-byte string directly, so the struct is 18 bytes.
            /// </summary>
            public byte svn;
            public byte pad;
        }

        //=================================================================
        // structure for GPS functions
        //=================================================================

        public struct GPS_ACK_BUF
        {
            /// <summary>
            /// len says how many bytes of buff are meaningful. The bytes past len are not cleared
            /// here.
            /// </summary>
            public UInt32 len;
            /// <summary>
            /// ByValArray requires an array of exactly 1024 elements when marshaling to native. A
            /// shorter array makes the marshaler throw.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] buff;
        }

        public struct GPS_CMD
        {
            public UInt32 len;
            /// <summary>
            /// A string, unlike GPS_ACK_BUF.buff, so the command is sent as ANSI text and cut to
            /// 1023 characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public String buff;
        }
        public struct RCTLIB_RESULT_T
        {
            /// <summary>
            /// An Int32 followed by doubles. Under default packing, phase starts at offset 8,
            /// leaving 4 bytes of padding after gps_test_mode.
            /// </summary>
            public Int32 gps_test_mode;

            //* for both Device query and RF result query */
            public double phase;            // phase error, unit: ppb
            public double tcxo_offset;       // tcxo offset, unit: Hz
            public double tcxo_drift;        // tcxo drift rate, unit: ppb
            public double CNR_Mean;          // average CNR, unit: dB-Hz
            public double CNR_Sigma;         // sigma of CNR
            public double freq_update;       // for TC4
            /// <summary>
            /// Another Int32 between doubles, so 4 more bytes of padding are inserted before
            /// m_CWCNR.
            /// </summary>
            public Int32 bit_sync;           // bit sync status from RCT results
            public Int32 Acquistion;         // Acquistion status from RCT results
            public double m_CWCNR;           // average CNR, measured by Hercules in dB-Hz, for MT6630
            public double m_CWClockDrift;    // clock drift, measured by Hercules in ppb, for MT6630
            public Int32 CW_status;          // CW tone search status, no use now
            public Int32 meta_handle;        // do not touch, spec from hercules
        };

        //
        // enumeration for connection settings
        //
        public enum METAAPP_CONN_TYPE_E
        {
            BY_UART = 0,
            BY_USB = 1,
            BY_WIFI = 2,
            /// <summary>
            /// The last member doubles as an array length (3 entries, indices 0 to 2) and as the
            /// invalid value. New types must go before it.
            /// </summary>
            NUM = 3,     // Note: invalid or UNKNOWN is set to the last element because we usually use the connection type array.
        };

        public enum METAAPP_CONN_MODE_E
        {
            BOOT_META_MODE = 0,        // target power on META mode
            ALREADY_IN_META_MODE = 1,  // target already GPT/download/META mode(power on in nomal mode, then adb reboot meta, in this case, target will not unplug/plug usb cable)
            ATM_MODE = 2,              // special case for power on meta in ATM(autotest) mode
            /// <summary>
            /// Same pattern as METAAPP_CONN_TYPE_E: MODE_NUM is both the count and the invalid
            /// value.
            /// </summary>
            MODE_NUM = 3,              // Note: invalid or UNKNOWN is set to the last element because we usually use the connection mode array.
        };

        public struct METAAPP_CONN_AP_SETTING_T
        {
            public Int32 kernelComPort;
            [MarshalAs(UnmanagedType.U1)]
            public bool bDbFileFromDUT;
            /// <summary>
            /// LPStr marshals a pointer to a temporary ANSI copy. The native side may use it only
            /// during the call, not keep it afterwards.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pApDbFilePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pMdDbFilePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pMdDbFilePath1;
        };

        public struct METAAPP_CONN_LOG_SETTING_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool enableDllLog;
            [MarshalAs(UnmanagedType.U1)]
            public bool enableUartLog;
            [MarshalAs(UnmanagedType.U1)]
            public bool enablePcUsbDriverLog;
            /// <summary>
            /// These are Int32, not U1 bools, so they take 4 bytes each and are aligned after the
            /// three single-byte flags above.
            /// </summary>
            public Int32 iMDLoggEnable;
            public Int32 iMobileLogEnable;
            /// <summary>
            /// The three strings are inline fixed buffers of 64, 96 and 260 chars. Each holds one
            /// char fewer than its size because of the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string IP;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 96)]
            public string pcbSn;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string logSavePath;
        };

        public struct METAAPP_CONN_FILTER_SETTING_T
        {
            /// <summary>
            /// A null string marshals as a null pointer, which the existing comment describes as
            /// meaning no exclusion.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string brom;        // determine which BootROM COM port name will be exclude in port enumeration(can NULL for no exclude)
            [MarshalAs(UnmanagedType.LPStr)]
            public string preloader;	 // determine which Preloder COM port name will be exclude in port enumeration(can NULL for no exclude)
            [MarshalAs(UnmanagedType.LPStr)]
            public string kernel;      // determine which Kernel COM port name will be exclude in port enumeration(can NULL for no exclude)
        };

        /// <summary>
        /// The nested settings structs are laid out inline, one after another. Any layout change in
        /// them also moves the fields of this struct.
        /// </summary>
        public struct METAAPP_CONN_STTING_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool autoScanPort;   // auto-scan port mode, in this senario, user do not know the connect port, the 
            // driver must into port busy checking after port enumeration, to decide which port is the real remote target side port.
            [MarshalAs(UnmanagedType.SysUInt)]
            public IntPtr stopFlag;   // a flag(to 0) can stop connection procedure.
            public METAAPP_CONN_TYPE_E connectType;
            public METAAPP_CONN_MODE_E connectMode;
            public UInt32 uTimeOutMs;
            public METAAPP_CONN_BOOT_STTING_T bootSetting;
            public METAAPP_CONN_AP_SETTING_T connectSetting;
            public METAAPP_CONN_LOG_SETTING_T logSetting;
            public METAAPP_CONN_FILTER_SETTING_T filterSetting;
        };

        /// <summary>
        /// An output struct of three 4-byte fields, 12 bytes in total, filled by the native side.
        /// </summary>
        public struct METAAPP_CONNCT_CNF_T
        {
            public Int32 hMDHandle;
            public UInt32 uPreloaderPortNumber;
            public UInt32 uKernelPortNumber;
        };

        public struct NVRAM_ACCESS_STRUCT
        {
            public UInt32 dataLen;
            public UInt32 dataOffset;
            /// <summary>
            /// data is the address of the byte buffer, which the caller keeps pinned for the call,
            /// and dataLen gives the count the native side uses. The two must agree, with
            /// dataOffset plus dataLen inside the native item.
            /// </summary>
            public IntPtr data;
        };

        /// <summary>
        /// The numeric values are sent over the wire, so existing members must not be renumbered.
        /// The gaps (0x03, 0x1F, 0x24 to 0x7F) have no member.
        /// </summary>
        public enum SP_BBCHIP_TYPE
        {
            SP_MT6205 = 0x00,
            SP_MT6205B = 0x01,
            SP_MT6218 = 0x02,
            SP_MT6218B = 0x04,
            SP_MT6219 = 0x05,
            SP_MT6217 = 0x06,
            SP_MT6228 = 0x07,
            SP_MT6227 = 0x08,
            SP_MT6229 = 0x09,
            SP_MT6226 = 0x0A,
            SP_MT6226M = 0x0B,
            SP_MT6230 = 0x0C,
            SP_MT6225 = 0x0D,
            SP_MT6268T = 0x0E,
            SP_MT6223 = 0x0F,
            SP_MT6227D = 0x10,
            SP_MT6226D = 0x11,
            SP_MT6223P = 0x12,
            SP_MT6238 = 0x13,
            SP_MT6235 = 0x14,	/* MT6256 based TD-SCDMA project (by demo) */
            SP_MT6235B = 0x15,	/* MT6256 based TD-SCDMA project (by flash tool) */
            SP_TK6516_MD = 0x16,	/* in MT6256 (MD part), it's TKA011 (110 > 80M) (use IC version TK6516) */
            SP_TK6516_AP = 0x17,	/* in MT6256 (AP part), it's TKA011 (110 > 80M) (use IC version TK6516) */
            SP_MT6268A = 0x18,
            SP_MT6516_MD = 0x19,	/* Standalone MT6256 used in 6256+6251 project (MT6256 MD part) */
            SP_MT6516_AP = 0x1A,	/* Standalone MT6256 used in 6256+6251 project (MT6256 AP part) */
            SP_MT6239 = 0x1B,

            /**********************************
             *  External MT625x DSDS chips	*
             * ********************************/
            SP_MT6251T = 0x1C,	/* External GSM chip of MT6256 DSDS (TA040P)	(AP side) */
            SP_MT6253T = 0x1D,	/* External WG chip of MT6256 DSDS			(MD side) */
            SP_MT6268B = 0x1E,

            SP_MT6253 = 0x20,  /* MT6253 DSDS AP */
            SP_MT6253D = 0x21,/* MT6253 DSDS MD */
            SP_MT6236 = 0x22,
            SP_MT6270A = 0x23,

            SP_MT6276 = 0x80,	/* MT6276 SBP/ Singlechip */
            SP_MT6251 = 0x81,	/* MT6251 SBP (AP) */
            SP_MT6255 = 0x82,	/* MT6255 SBP (MD) */
            SP_MT6573 = 0x83,	/* for MT6573 chip */
            SP_MT6575 = 0x84,

            /// <summary>
            /// An upper bound of the defined range, one past SP_MT6575 (0x84).
            /// </summary>
            SP_BBCHIP_TYPE_END = 0x85,
            /// <summary>
            /// Special values placed outside the chip range, at the top of a byte.
            /// </summary>
            SP_AUTO_DETECT_BBCHIP = 0xFE,
            SP_UNKNOWN_BBCHIP_TYPE = 0xFF
        }

        /// <summary>
        /// The values are implicit and sequential from 0, so inserting a member renumbers
        /// everything after it.
        /// </summary>
        public enum METAAPP_TEST_RAT_E
        {
            T_GSM = 0,
            T_TDS = 1,
            T_WCDMA = 2,
            T_LTE = 3,
            T_C2K = 4,
            T_EXIT_C2K = 5
        };
        /// <summary>
        /// Sequential layout puts band at offset 4 after 2 bytes of padding, and afc_dac at offset
        /// 8. The struct is 12 bytes.
        /// </summary>
        public struct METAAPP_WCDMA_TX_REQ_T
        {
            public UInt16 uarfcn;
            public UInt32 band;
            public UInt16 afc_dac;
        }

        /// <summary>
        /// Three UInt16 values, 6 bytes with no padding.
        /// </summary>
        public struct METAAPP_LTE_RX_REQ_T
        {
            public UInt16 band;
            public UInt16 DlFrequency;
            public UInt16 usRouteNo;
        }

        public struct METAAPP_LTE_RX_CNF_T
        {
            public Int32 iMain_rssi;
            public Int32 iRxd_rssi;
        }

        public struct MMRfTestResulVerifyCheckSum
        {
            /// <summary>
            /// Each 64-bit checksum is split into two 32-bit halves, with the low half declared
            /// first.
            /// </summary>
            public UInt32 total_chksum_cal_lsb;
            public UInt32 total_chksum_cal_msb;
            public UInt32 total_chksum_cal_curr_lsb;
            public UInt32 total_chksum_cal_curr_msb;
        }

        public struct MMRfTestResultCalcCheckSumCal
        {
            public UInt32 total_chksum_cal_lsb;
            public UInt32 total_chksum_cal_msb;
        }

        /// <summary>
        /// AfcDac is followed by 2 bytes of padding, so SlopeInv is at offset 4 and CapId at offset
        /// 8. The struct is 12 bytes.
        /// </summary>
        public struct MMRfTestResultGetAfcSetting
        {
            public UInt16 AfcDac;
            public Int32 SlopeInv;
            public UInt32 CapId;
        }

        /// <summary>
        /// Strings with no MarshalAs in a struct marshal as ANSI char pointers. COMMON_CFG_TW below
        /// carries the same paths as UTF-16 pointers, so the two structs are not interchangeable.
        /// </summary>
        public struct METACalibrationLibrary_COMMON_CFG_T
        {
            public int nThreadNumber;

            /// <summary>
            /// A null path is marshaled as a null pointer.
            /// </summary>
            public string cfg_path;
            public string ini_path;
            public string log_path;
            public string output_path;
            public string cal_result_path;
            public string sp_nvram_database_path;
            public string md_nvram_database_path;
            public string golden_data_ini_path; //new add 

            public int i_device_type;
            public int i_device_type_wcdma;
            public int i_device_type_tdscdma;
            public int i_device_type_lte;
            public int i_device_type_c2k;
            public int i_device_type_wcn_bt;
            public int i_device_type_wcn_wifi;
            public int i_device_type_wcn_gps;

            /// <summary>
            /// A U1 single byte followed by an int, so 3 bytes of padding are inserted before
            /// i_tester_rf_port.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool resetTester;
            public int i_tester_rf_port;

            //GSM Calibration Items
            public S_METACalibrationLibrary_GGE_CAL_ITEM_T ggeCalibrationItems;
            //GSM NSFT Items
            public S_METACalibrationLibrary_GGE_NSFT_ITEM_T ggeNsftItems;

            //WCDMA Calibration Items
            public S_METACalibrationLibrary_WCDMA_CAL_ITEM_T wcdmaCalibrationItems;
            //WCDMA NSFT Items
            public S_METACalibrationLibrary_WCDMA_NSFT_ITEM_T wcdmaNsftItems;

            //TD Calibration Items
            public S_METACalibrationLibrary_TD_CAL_ITEM_T tdscdmaCalibrationItems;
            //TD NSFT Items
            public S_METACalibrationLibrary_TD_NSFT_ITEM_T tdscdmaNsftItems;

            //LTE Calibration items
            public S_METACalibrationLibrary_LTE_CAL_ITEM_T lteCalibrationItems;
            //LTE NSFT Items
            public S_METACalibrationLibrary_LTE_NSFT_ITEM_T lteNsftItems;

            //c2K Calibration Items
            public S_METACalibrationLibrary_C2K_CAL_ITEM_T c2kCalibrationItems;
            //C2K NSFT Items
            public S_METACalibrationLibrary_C2K_NSFT_ITEM_T c2kNsftItems;

            //WCN TEST Items
            public S_METACalibrationLibrary_WCN_TEST_ITEM_T wcnTestItems;
            //TAS TEST Items
            public S_METACalibrationLibrary_TAS_TEST_ITEM_T tasTestItems;


            //Utilities items
            public S_METACalibrationLibrary_Utilities_ITEM_T utlitiesCalibrationItems;

            //Others Items
            public S_METACalibrationLibrary_Others_ITEM_T othersCalibrationItems;

            public S_METACalibrationLibrary_MutiPortSearch_ITEM_T MutiPortSearchItems;
        }


        /// <summary>
        /// The wide-string variant. It adds iBand, iChannel and iPcl at the front and the NR items,
        /// so its layout differs from COMMON_CFG_T beyond the string width.
        /// </summary>
        public struct METACalibrationLibrary_COMMON_CFG_TW
        {
            public int iBand;
            public int iChannel;
            public int iPcl;
            public int nThreadNumber;

            /// <summary>
            /// LPWStr passes a pointer to a UTF-16 copy that is valid only for the call.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string cfg_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string ini_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string log_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string output_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string cal_result_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string sp_nvram_database_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string md_nvram_database_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string golden_data_ini_path; //new add 

            public int i_device_type;
            public int i_device_type_wcdma;
            public int i_device_type_tdscdma;
            public int i_device_type_lte;
            public int i_device_type_c2k;
            public int i_device_type_wcn_bt;
            public int i_device_type_wcn_wifi;
            public int i_device_type_wcn_gps;

            [MarshalAs(UnmanagedType.U1)]
            public bool resetTester;
            public int i_tester_rf_port;

            //GSM Calibration Items
            public S_METACalibrationLibrary_GGE_CAL_ITEM_T ggeCalibrationItems;
            //GSM NSFT Items
            public S_METACalibrationLibrary_GGE_NSFT_ITEM_T ggeNsftItems;

            //WCDMA Calibration Items
            public S_METACalibrationLibrary_WCDMA_CAL_ITEM_T wcdmaCalibrationItems;
            //WCDMA NSFT Items
            public S_METACalibrationLibrary_WCDMA_NSFT_ITEM_T wcdmaNsftItems;

            //TD Calibration Items
            public S_METACalibrationLibrary_TD_CAL_ITEM_T tdscdmaCalibrationItems;
            //TD NSFT Items
            public S_METACalibrationLibrary_TD_NSFT_ITEM_T tdscdmaNsftItems;

            //LTE Calibration items
            public S_METACalibrationLibrary_LTE_CAL_ITEM_T lteCalibrationItems;
            //LTE NSFT Items
            public S_METACalibrationLibrary_LTE_NSFT_ITEM_T lteNsftItems;

            //NR Calibration items
            public S_METACalibrationLibrary_NR_CAL_ITEM_T nrCalibrationItems;
            //NR NSFT Items
            public S_METACalibrationLibrary_NR_NSFT_ITEM_T nrNsftItems;

            //c2K Calibration Items
            public S_METACalibrationLibrary_C2K_CAL_ITEM_T c2kCalibrationItems;
            //C2K NSFT Items
            public S_METACalibrationLibrary_C2K_NSFT_ITEM_T c2kNsftItems;

            //WCN TEST Items
            public S_METACalibrationLibrary_WCN_TEST_ITEM_T wcnTestItems;
            //TAS TEST Items
            public S_METACalibrationLibrary_TAS_TEST_ITEM_T tasTestItems;


            //Utilities items
            public S_METACalibrationLibrary_Utilities_ITEM_T utlitiesCalibrationItems;

            //Others Items
            public S_METACalibrationLibrary_Others_ITEM_T othersCalibrationItems;

            public S_METACalibrationLibrary_MutiPortSearch_ITEM_T MutiPortSearchItems;
        }

        public enum E_WCDMA_PA_MODE_T
        {
            /// <summary>
            /// The values index per-mode tables, and WCDMA_PA_MODE_NUM (3) is their count.
            /// </summary>
            WCDMA_PA_MODE_HIGH = 0,    /* SDK will set to 0 when EINT */
            WCDMA_PA_MODE_MIDDLE = 1,
            WCDMA_PA_MODE_LOW = 2,
            WCDMA_PA_MODE_NUM = 3      /* External PA gip calibration are seperated to 2 types: 6250H (QQD), 6250K (Quad nonD) */
        };

        public enum E_WCDMA_TPC_MODE_T
        {
            /// <summary>
            /// 1 and 2 are distinct bits, so the two modes do not overlap.
            /// </summary>
            WCDMA_TPC_MODE_INDEX = 0x01,
            WCDMA_TPC_MODE_DAC = 0x02
        };



        public enum E_METACalibrationLibrary_STATUS_CODE_TYPE
        {
            E_METACalibrationLibrary_STATUS_CODE_TYPE_INFO = 0x0000,
            E_METACalibrationLibrary_STATUS_CODE_TYPE_ERROR = 0x0001,
            /// <summary>
            /// 0x10000 is above any 16-bit value.
            /// </summary>
            E_METACalibrationLibrary_STATUS_CODE_TYPE_END = 0x10000
        };

        public enum E_WCDMA_V3_PATH
        {
            E_WCDMA_V3_MAIN_PATH = 0x01,
            E_WCDMA_V3_DIV_PATH = 0x02,
            /// <summary>
            /// 3 is MAIN (1) | DIV (2). E_WCDMA_V3_PATH_NUM is 4, one past the highest combination.
            /// </summary>
            E_WCDMA_V3_BOTH_PATH = 0x03,
            E_WCDMA_V3_PATH_NUM = 0x04
        };

        #endregion
        #region common

        public enum RF_RX_PATH_T
        {
            RX_PATH_NONE = 0,
            RX_PATH_MAIN = 1,
            RX_PATH_DIVERSITY = 2,
            /// <summary>
            /// Evaluates to 3 and equals MAIN | DIVERSITY, so a bit test against either path
            /// matches BOTH.
            /// </summary>
            RX_PATH_BOTH = (RX_PATH_MAIN + RX_PATH_DIVERSITY)
        }

        #endregion

        #region NBTX Begin
        public struct RfNbtx_Req
        {
            //variables in file of PC tool
            public Int16 arfcn;
            /// <summary>
            /// A single byte between two Int16 fields, so power sits at offset 4 after one byte of
            /// padding.
            /// </summary>
            public Byte bsic;
            public Int16 power;
            public Int16 frames;
            public Int16 dacValue;
            public APCTxPattern burstTypeNB;
        }

        #endregion End
        #region result related


        /// <summary>
        /// The groups start at 0x0000, 0x0033, 0x0065 and 0x0096. The one decimal value, 120, is
        /// 0x78.
        /// </summary>
        public enum METAAPP_HIGH_LEVEL_RESULT
        {
            SUCCESS = 0x0000,

            FAIL = 0x0001,

            HANDLE_ALLOC_FAIL = 0x0002,

            OPEN_DLL_LOG_FAIL = 0x0003,

            GET_PRELOAD_PORT_FAIL = 0x0004,

            BOOT_PRELOAD_FAIL = 0x0005,

            GET_KERNEL_PORT = 0x0006,

            CONNECT_AP_META_FAIL = 0x0007,

            GET_AP_VERSION_FAIL = 0x0008,

            LOAD_AP_DATABASE_FROM_DUT_FAIL = 0x0009,

            LOAD_MD_DATABASE_FROM_DUT_FAIL = 0x000A,

            INIT_AP_DATABASE_FAIL = 0x000B,

            INIT_MINICOMLOGGER_FAIL = 0x000C,

            OPEN_MODEM_LOG_FAIL = 0x000D,

            AP_DATABASE_NOT_MATCH = 0x000E,

            MD_DATABASE_NOT_MATCH = 0x000F,

            /* 0X33 */
            REBOOT_MODEM_FAIL = 0x0033,

            GET_SP_MODEM_INFO_FAIL = 0x0034,

            DISCON_AP_TO_MODEM_FAIL = 0x0035,

            GET_MODEM_VERSION_FAIL = 0x0036,

            INIT_MODEM_DATABASE_FAIL = 0x0037,

            SET_MMC2K_INFO_FAIL = 0x0038,
            /* 0X65 */
            CONNECT_AP_FAIL = 0x0065,

            C2K_INIT_FAIL = 0x0066,

            SWTICH_TO_C2K_FAIL = 0x0067,

            EXIT_C2K_FAIL = 0x0068,

            /// <summary>
            /// Decimal 120, not hex, which places it between the 0x0065 and 0x0096 groups.
            /// </summary>
            MD_STATUS_NOT_CORRENT_FAIL = 120,
            /* 0X96 */
            CLEAN_BOOT_FAIL = 0x0096,

            EXIT_META_FAIL = 0x0097,

            /// <summary>
            /// 65536 is 0x10000, above every code in the table.
            /// </summary>
            END = 65536,

            // A result the disconnect step also accepts; no other member stands for it.
            METAAPP_FLASHTOOL_BBCHIP_HW_VER_ID_INVALID = 0x0098,
        };

        /* Error code from SP_Meta */
        public enum META_RESULT
        {
            /* META_RESULT */
            META_SUCCESS = 0,
            /// <summary>
            /// Every value from here is implicit and counts up from META_SUCCESS = 0. Inserting or
            /// removing a member renumbers every code after it.
            /// </summary>
            META_FAILED,
            META_COMM_FAIL,		/* communication error - cannot open comm port */
            META_NORESPONSE,	/* communication error - host cannot receive response from target */
            META_EBOOT_FAILED,
            META_BUFFER_LEN,
            META_FILE_BAD,
            META_LID_INVALID,
            META_INTERNAL_DB_ERR,	/* internal database (text file based) error */
            META_NO_MEMORY,
            META_INVALID_ARGUMENTS,
            META_TIMEOUT,
            META_BUSY,
            META_INVALID_HANDLE,

            /* special error for fat service, align with MDL_IO_STATUS */
            META_FAT_ERROR,
            META_FAT_DISK_FULL,
            META_FAT_ROOT_DIR_FULL,
            META_FAT_INVALID_FILENAME,
            META_FAT_INVALID_FILE_HANDLE,
            META_FAT_FILE_NOT_FOUND,
            META_FAT_DRIVE_NOT_FOUND,
            META_FAT_PATH_NOT_FOUND,
            META_FAT_ACCESS_DENIED,
            META_FAT_TOO_MANY_FILES,

            /* special error for boot procedure */
            META_INCORRECT_TARGET_VER,
            META_COM_ERROR,
            META_BROM_CMD_ERROR,
            META_INCORRECT_BBCHIP_TYPE,
            META_BROM_ERROR,
            META_STOP_BOOTUP_PROCEDURE,

            /* cancel operation */
            META_CANCEL,
            META_FUNC_NOT_IMPLEMENT_YET,
            /// <summary>
            /// An alias sharing the value of META_FUNC_NOT_IMPLEMENT_YET. The next member continues
            /// from that value plus one.
            /// </summary>
            META_NOT_SUPPORT = META_FUNC_NOT_IMPLEMENT_YET,

            META_FAT_APP_QUOTA_FULL,
            META_IMEI_CD_ERROR,

            META_RFID_MISMATCH,
            META_NVRAM_DB_IS_NOT_LOADED_YET,
            META_WAIT_FOR_TARGET_READY_TIMEOUT,
            META_ERR_EXCEED_MAX_PEER_BUF_SIZE,
            META_BROM_SECURITY_CHECK_FAIL,

            META_MAUI_DB_INCONSISTENT,

            /* fat path too long + restricted path */
            META_FAT_FILEPATH_TOO_LONG,
            META_FAT_RESTRICTED_FILEPATH,

            /* TDMB error */
            META_FAT_DIR_NOT_EXIST,
            META_FAT_DISK_SPACE_IS_NOT_ENOUGH,

            META_TDMB_ERR_BAND_NOT_EXIST,
            META_TDMB_ERR_FREQ_NOT_EXIST,
            META_TDMB_ERR_ENSM_NOT_EXIST,
            META_TDMB_ERR_SERV_NOT_EXIST,
            META_TDMB_ERR_SUB_CHAN_NOT_EXIST,
            META_TDMB_ERR_DEMOD_STATE,
            META_ENUMERATE_USB_FAIL,
            META_STOP_ENUM_USB_PROCEDURE,

            /* Misc Info ERROR */
            META_MISC_TARGET_LOAD_NEED_TO_BE_PATCHED,
            META_MISC_INI_FILE_SETTINGS_WRONG,
            META_MISC_FAIL_TO_READ_IMEI,
            META_MISC_FAIL_TO_BACKUP_FILE,
            META_MISC_FAIL_TO_WRITE_BACKUP_RESULT,
            META_MISC_FAIL_TO_GET_NVRAM_FOLDER_PATH,
            META_MISC_FAIL_TO_GET_NVRAM_MUST_LIST,
            META_STOP_CURRENT_PROCEDURE,
            META_MISC_CUSTOMIZED_NVRAM_ERROR,

            META_MISC_FOLDER_EMPTY_CHECKING_FAIL,
            META_MISC_TOO_MANY_BACKUP_RESULT_FILE,
            META_MISC_TOO_MANY_RESTORE_RESULT_FILE,
            META_MISC_RESTORE_RESULT_FILE_NOT_EXIST,
            META_MISC_RESTORE_RESULT_FILE_INCOMPLETE,
            META_FAIL_TO_CELAR_ALL_IN_BACUP_FOLDER,
            META_MISC_BACKUP_RESULT_FILE_NOT_EXIST,
            META_MISC_BACKUP_RESULT_FILE_INCOMPLETE,
            META_MISC_IMEI_MISMATCH,
            META_MISC_SML_FILE_VERIFY_FAIL,
            META_MISC_BACKUP_RESULT_NOT_ENOUGH_FOR_NEW_LOAD,

            META_MISC_FAIL_TO_RESTORE_FILE,
            META_MISC_FAIL_TO_WRITE_RESTORE_RESULT,
            META_MISC_USE_WRONG_API_FOR_NEW_LOAD,
            META_MISC_QUERY_TARGET_CAPABILITY_FAIL,
            META_MISC_INI_SETTINGS_ERR_IN_NVRAM_SEC,
            META_MISC_INI_SETTINGS_ERR_IN_TARGET_SEC,
            META_MISC_INI_SETTINGS_ERR_IN_PC_SEC,
            META_MISC_NO_FILES_NEED_TO_BE_UPLOAD,
            META_FAT_ACTION_NOT_SUPPORT,
            META_MISC_EMPTY_UPLOADFILES_AND_IMEI_SEC,
            META_MISC_INI_SETTINGS_ERR_IN_MORE_SEC,
            META_MISC_INI_SETTINGS_ERR_IN_DELETE_SEC,
            META_MISC_CHECK_TARGET_NVRAM_FILES_FAIL,
            META_MISC_FAIL_TO_GET_NVRAM_FOLDER_AMOUNT,

            META_AUDIO_CHECK_WAVE_FILE_FAIL,

            META_MISC_COLLECT_NVRAM_FOLDER_FILES_FAILED,
            META_MISC_COLLECT_NVRAM_FOLDER_FILES_FIRST,

            META_MISC_BACKUP_FILE_NOT_FOUND_IN_NVRAM,
            META_MISC_BACKUP_MORE_FILE_NOT_FOUND_IN_NVRAM,

            META_MISC_LOCAL_FS_UNKNOWN_ERROR,
            META_MISC_RETORE_FILE_NOT_FOUND_IN_BACKUP_RESULT,

            META_MISC_LEGACY_ADC_FILE_NOT_FOUND,
            META_MISC_LEGACY_BARCODE_FILE_NOT_FOUND,

            META_MISC_FILE_SIZE_MISMATCH,
            META_MISC_RESTORE_TARGET_NOT_FOUND_IN_NVRAM,

            META_UTIL_CONVERT_MULTIBYTE_TO_WCHAR_FAILED,

            META_FAT_RECURSIVE_CREATE_FOLDER_FAILED,
            META_FAT_COPY_INVALID_SOURCE_FOLDER,
            META_FAT_COPY_EMPTY_SOURCE_FOLDER,

            META_MISC_MULTIPLE_ENTRY_NOT_SUPPORTED,

            META_MISC_INVALID_FORMAT,
            META_FAT_FILE_LENGTH_ZERO,

            /* pc side folder based restore/backup */
            META_MISC_INI_SETTINGS_ERR_IN_PC_FOLDER_SEC,
            META_PC_FILE_NOT_FOUND,

            /*NVRAM DB */
            META_MEMBER_FIELD_TYPE_NOT_FOUND,
            META_MEMBER_FIELD_OFFSET_NOT_FOUND,

            /*NVRAM get keyin length and buffer from UI, when need to verify encryption and digit signature */
            META_NVRAM_GET_KEY_LENGTH_CALLBACK_ERROR,
            META_NVRAM_ALLOCATE_KEY_BUFFER_ERROR,
            META_NVRAM_GET_KEY_BUFFER_CALLBACK_ERROR,
            /*Meta +++ Set internal key entry to Meta fail */
            META_NVRAM_KEY_ENTRY_MISSING,
            META_NVRAM_KEY_ENTRY_ERROR,
            /* protect buffer length*/
            META_NVRAM_KEY_LENGTH_EXCEEDS_INTERNAL_BUFFER,
            META_FAT_SPACE_SIZE_OVERFLOW,

            META_LIB_INCONSISTENT,

            META_INTERNAL_DB_ERROR,

            META_REQUIRED_TOOL_VERSION_CHECK_FAILD,

            META_CROSS_BRANCH_BACKUP_OPEN_FAILED,

            META_CROSS_BRANCH_BACKUP_PARSE_FAILED,

            META_CROSS_BRANCH_BACKUP_FILE_ATT_NOT_MATCH,

            META_NVRAM_VALUE_NOT_LEGAL,

            META_INIT_CONNECTION_STARTED,

            META_QUERY_NO_MODEM_SUPPORT,

            META_MEMBER_FIELD_SIZE_NOT_FOUND,

            META_MDLOGGING_SET_FILTER_COMMAND_ERROR,

            META_RF_RESULT_PENDING,
            META_URF_RESULT_PENDING,
            META_MODE_TRACE_CONFIG_FAILED,
            META_NVRAM_DB_GET_ENUM_TYPE_FAIL,

            META_NOT_SUPPORTED_VC_CONFIG,

            META_MODEM_EXCEPTION,

            META_MAUI_DB_NOT_FIND,

            /* Camera Calibration Tool Error */
            META_CCT_NOT_IMPORT_PROFILE,
            META_CCT_INVALID_SENSOR_ID,
            /// <summary>
            /// Another alias of META_FUNC_NOT_IMPLEMENT_YET. It does not advance the count, because
            /// the next three members have explicit values.
            /// </summary>
            META_CCT_NOT_IMPLEMENT_YET = META_FUNC_NOT_IMPLEMENT_YET,
            META_CCT_PREVIEW_ALREADY_STARTED = 135,
            META_CCT_PREVIEW_ALREADY_STOPPED = 136,
            /// <summary>
            /// 137 is skipped, and members after this one continue from 138, so
            /// META_PERMISSION_DENIED is 139.
            /// </summary>
            META_CCT_ERR_PREVIEW_MUST_DISABLE = 138,

            /* protocol adapter needed definition */
            META_PERMISSION_DENIED,

            /* log related error code */
            META_LOG_ERROR_OPEN_FILE,
            META_MDLOGGER_ERROR_WRITE_FILTER,

            /* sla verification */
            META_SLA_VERIFICATION_FAILED,
            META_SLA_VER_NOT_MATCH,
            META_CMD_NOT_SUPPORTED,
            META_CMD_NOT_ALLOWED,

            META_ALREADY_DISCONNECT,

            META_LAST_RESULT,
        }

        /// <summary>
        /// Native code calls this with StdCall. The delegate passed in must stay referenced until
        /// the library stops logging, or the call lands on a collected thunk.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void METACalibrationLibrary_Log_Display_CallBackForMultiThread(string logLine, IntPtr pThreadHandle);

        #endregion
        #region Bluetooth Test Driver

        /// <summary>
        /// cnf refers to native memory that is valid only during the callback. Copy the struct if
        /// it is needed afterwards.
        /// </summary>
        public delegate void META_BT_HCI_CNF(ref BT_HCI_EVENT cnf, short token, IntPtr usrData);

        #endregion

        #region GPS Test
        /// <summary>
        /// As with the Bluetooth callback, cnf is valid only inside the call, and only its first
        /// len bytes of buff carry data.
        /// </summary>
        public delegate void META_GPS_SEND_COMMAND_CNF(ref GPS_ACK_BUF cnf, short token, IntPtr usrData);

        #endregion
    }

    #endregion
}
