/*
 * Declares the enums and fixed-layout structs that this partial MtkMetaDriver marshals to and from
 * unmanaged code for RF, Bluetooth, GPS, NVRAM and carrier-aggregation tests, plus the GPS reply
 * parsing and a few string helpers. GPS replies arrive through CNF_GPSSendCommand, which passes
 * non-empty buffers to CNF_GPSSendStartCommand_PMTK817. That method hex-encodes the bytes, cuts
 * out the $PMTK817 sentence, decodes it back to text and hands it to DeCompose_GPS_PMTK817. The
 * decoder splits fields with FetchField into m_CWCNR and m_CWClockDrift and sets CW_status, which
 * GetGPSCNo checks before returning the CNR. The constructor sets this shared state and
 * StopPendingAction raises the stop flag.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

namespace CSharpMtkMeta
{
    public partial class MtkMetaDriver
    {
        #region Enumeration

        /// <summary>
        /// Members have implicit values 0 to 3 in declaration order, so inserting a member
        /// renumbers every later one.
        /// </summary>
        public enum ENUM_CFG_SRC_TYPE_T
        {
            CFG_SRC_TYPE_EEPROM = 0,
            CFG_SRC_TYPE_NVRAM,
            CFG_SRC_TYPE_BOTH,
            CFG_SRC_TYPE_AUTO,
        }

        #region RF Test
        public enum ERfTestPgaModeE
        {
            ERF_PGAMODE_NORMAL,
            ERF_PGAMODE_A,
            ERF_PGAMODE_B
        };

        public enum ERfTestBwE
        {
            ERF_BW_6RB = 0,
            ERF_BW_15RB = 1,
            ERF_BW_25RB = 2,
            ERF_BW_50RB = 3,
            ERF_BW_75RB = 4,
            ERF_BW_100RB = 5,
        }

        public enum ERfTestFreqOffsetE
        {
            /// <summary>
            /// Negative offsets are 16-bit two's-complement forms of the positive codes: 65530 =
            /// 65536 − 6 mirrors +6 (90 kHz), and 65500 = 65536 − 36 mirrors +36 (540 kHz). Each
            /// unit is therefore 15 kHz.
            /// </summary>
            ERF_FREQ_OFFSET_m540KHZ = 65500,
            ERF_FREQ_OFFSET_m450KHZ = 65506,
            ERF_FREQ_OFFSET_m360KHZ = 65512,
            ERF_FREQ_OFFSET_m270KHZ = 65518,
            ERF_FREQ_OFFSET_m180KHZ = 65524,
            ERF_FREQ_OFFSET_m90KHZ = 65530,
            /// <summary>
            /// Zero offset is 0, not the midpoint of a range. Values are not ordered, so offsets
            /// cannot be compared numerically across sign.
            /// </summary>
            ERF_FREQ_OFFSET_ZERO = 0,
            ERF_FREQ_OFFSET_p90KHZ = 6,
            ERF_FREQ_OFFSET_p180KHZ = 12,
            ERF_FREQ_OFFSET_p270KHZ = 18,
            ERF_FREQ_OFFSET_p360KHZ = 24,
            ERF_FREQ_OFFSET_p450KHZ = 30,
            ERF_FREQ_OFFSET_p540KHZ = 36,
        }

        public enum ERfTestAfcDataTypeE
        {
            ERF_AFC_DATA_TYPE_USE_CAL_RESULT = 0,
            ERF_AFC_DATA_TYPE_USE_UI_SETTING = 1,
        }
        #endregion

        #region BT
        public enum E_BT_FREQ_TYPE
        {
            BT_FREQ_SINGLE = 0,
            BT_FREQ_HOPPING = 1
        }

        public enum E_BT_TX_POWER_CTRL
        {
            /// <summary>
            /// Implicit numbering makes ON = 0 and OFF = 1, the reverse of a typical boolean
            /// mapping.
            /// </summary>
            BT_TX_POWER_CTRL_ON,
            BT_TX_POWER_CTRL_OFF,
        }

        public enum E_BT_TX_PACKET_TYPE
        {
            /// <summary>
            /// Codes are sparse and not sorted (0x36 precedes 0x2a), so the set cannot be walked as
            /// a contiguous range or by comparison.
            /// </summary>
            BT_RF_PACKET_NULL = 0x00,
            BT_RF_PACKET_POLL = 0x01,
            BT_RF_PACKET_FHS = 0x02,
            BT_RF_PACKET_DM1 = 0x03,
            BT_RF_PACKET_DH1 = 0x04,
            BT_RF_PACKET_HV1 = 0x05,
            BT_RF_PACKET_HV2 = 0x06,
            BT_RF_PACKET_HV3 = 0x07,
            BT_RF_PACKET_DV = 0x08,
            BT_RF_PACKET_AUX = 0x09,
            BT_RF_PACKET_DM3 = 0x0a,
            BT_RF_PACKET_DH3 = 0x0b,
            BT_RF_PACKET_DM5 = 0x0e,
            BT_RF_PACKET_DH5 = 0x0f,
            BT_RF_PACKET_EV3 = 0x17,
            BT_RF_PACKET_EV4 = 0x1c,
            BT_RF_PACKET_EV5 = 0x1d,
            BT_RF_PACKET_BURST_RX = 0x20,
            BT_RF_PACKET_CONT_RX = 0x21,
            BT_RF_PACKET_2DH1 = 0x24,
            BT_RF_PACKET_2EV3 = 0x36,
            BT_RF_PACKET_2DH3 = 0x2a,
            BT_RF_PACKET_2EV5 = 0x3c,
            BT_RF_PACKET_2DH5 = 0x2e,
            BT_RF_PACKET_3EV3 = 0x37,
            BT_RF_PACKET_3DH1 = 0x28,
            BT_RF_PACKET_3DH3 = 0x2b,
            BT_RF_PACKET_3EV5 = 0x3d,
            BT_RF_PACKET_3DH5 = 0x2f,
            BT_RF_PACKET_NON_MODULED = 0x30,
        };

        public enum E_BT_TX_PATTERN
        {
            /// <summary>
            /// Numbering starts at 1, so default(E_BT_TX_PATTERN), which is 0, matches no named
            /// pattern.
            /// </summary>
            BT_TX_ALL_ZEROS = 0x01,
            BT_TX_ALL_ONES = 0x02,
            BT_TX_ALTER_BITS = 0x03,
            BT_TX_PSEUDO_RANDOM = 0x04,
            BT_TX_LOOPBACK_ACL_WITH_WHITENING = 0x05,
            BT_TX_LOOPBACK_SCO_WITH_WHITENING = 0x06,
            BT_RX_TEST = 0x07,
            BT_TX_LOOPBACK_SCO_WITHOUT_WHITENING = 0x08,
            BT_TX_ONES_ZEROS = 0x09,
        };

        #endregion

        #region Accessory

        public enum E_METACalibrationLibrary_RESULT
        {
            /// <summary>
            /// Success is 0, so a zero native return code maps to SUCCESS on a direct cast.
            /// </summary>
            E_METACalibrationLibrary_RESULT_SUCCESS = 0x00000000,
            E_METACalibrationLibrary_RESULT_FAILED = 0x00000001,
            E_METACalibrationLibrary_RESULT_END = 0x00010000
        }
        #endregion

        #region GSM/EDGE Apc
        public enum APCTxPattern
        {

            // for AB Band
            AB_TX_RANDOM_WITH_SYNC_SEQ = 0,

            // for NB Band
            NB_TX_ALL_ZEROS_WITHOUT_TSC = 1,
            /// <summary>
            /// The no-TSC and with-TSC normal-burst patterns are interleaved by value (1–3 and 5
            /// without TSC, 4 and 6–10 with TSC). Do not pick a pattern from its position in a
            /// range.
            /// </summary>
            NB_TX_ALL_ONES_WITHOUT_TSC = 2,
            NB_TX_ALTER_BITS_WITHOUT_TSC = 3,
            NB_TX_RANDOM_WITH_TSC = 4,
            NB_TX_PATTERN_WITHOUT_TSC = 5,
            NB_TX_FIXED_RANDOM_WITH_TSC = 6,

            // MT6225
            NB_TX_FIXED_ALL_ZEROS_WITH_TSC = 7,
            NB_TX_FIXED_ALTER_BITS_WITH_TSC = 8,
            NB_TX_FIXED_ALL_ONES_WITH_TSC = 9,
            NB_TX_FIXED_OE_PATTERN_WITH_TSC = 10,

        }
    
        #endregion
        #endregion

        #region core structure

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct BUILD_PROP_REQ_S
        {
            /// <summary>
            /// ByValTStr embeds a 64-byte ANSI buffer that includes the terminating null, so at
            /// most 63 characters reach native code. Longer tags are truncated.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String tag;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct BUILD_PROP_CNF_S
        {
            /// <summary>
            /// The 128-byte inline buffer is read back as ANSI text up to the first null, so the
            /// content holds at most 127 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public String content;
        }

        #region GPS structure 

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_HCI_COMMAND
        {
            /// <summary>
            /// With sequential layout and default packing, m_opcode sits at offset 0, m_len at 2
            /// and the 256-byte m_cmd at 3.
            /// </summary>
            public UInt16 m_opcode;
            public byte m_len;
            /// <summary>
            /// A ByValArray field must hold exactly SizeConst elements when marshaled, so m_cmd has
            /// to be allocated as byte[256] even for short commands.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] m_cmd;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_HCI_EVENT
        {
            /// <summary>
            /// Layout is m_event at 0, m_status at 1, m_handle at 2 (already 2-aligned) and m_len
            /// at 4, with the 256-byte m_parms starting at 5.
            /// </summary>
            public byte m_event;
            public byte m_status;
            public UInt16 m_handle;
            public byte m_len;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] m_parms;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_TX_ACCESS_CODE
        {
            /// <summary>
            /// Exactly 8 bytes are embedded inline, so a managed array of any other length fails to
            /// marshal.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] uc_access_code;
        }


        #endregion


        #region GSM/EDGE APC AP_FT
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct AP_FT_NVRAM_READ_REQ
        {
            /// <summary>
            /// LPStr marshals the LID as a pointer to a marshaler-allocated ANSI copy, not as
            /// inline characters.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string LID;
            public UInt16 RID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct AP_FT_NVRAM_READ_CNF
        {
           public UInt16 LID;
           public UInt16 RID;
           public byte   status;
           public UInt32 len;
           /// <summary>
           /// buf is a raw native pointer. The len bytes it addresses have to be copied out with
           /// Marshal before the native side reuses or frees that memory.
           /// </summary>
           public IntPtr buf;
           public byte   read_status;
        }


        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct AP_FT_NVRAM_WRITE_REQ
        {
            /// <summary>
            /// In a CharSet.Ansi struct a plain string field also marshals as a pointer to an ANSI
            /// copy, matching the read request's LID.
            /// </summary>
            public String LID;
            public UInt16 RID;
            public UInt32 len;
            /// <summary>
            /// buf must point to at least len bytes of unmanaged memory that stays valid for as
            /// long as native code uses this request.
            /// </summary>
            public IntPtr buf;
        };


        #endregion

        #region RF test Structure

        #region Tx Test

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestCmdTpcSingleToneTxV2
        {
            public UInt16 band;
            public UInt16 txRoute;
            public UInt16 tx_path_sel_bitmap;
            public byte cc_num;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] ulFrequency;
            /// <summary>
            /// Enum fields marshal as their underlying int, so each of ulFrequencyOffset, pga_mode
            /// and afcDataType takes 4 bytes, and tx_bw takes 8 bytes in total.
            /// </summary>
            public ERfTestFreqOffsetE ulFrequencyOffset;
            public UInt16 afcdac;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] 
            public ERfTestBwE[] tx_bw;
            public ERfTestPgaModeE pga_mode;
            public UInt16 txPowerValue;
            public ERfTestAfcDataTypeE afcDataType;
        };
        #endregion

        #region Rx Test

        //ERfStartRssiV3_Gbg_RxOutput_T
        [StructLayout(LayoutKind.Sequential)]
        public struct ERfStartRssiV3_gbg_RxOutput_T
        {
            //5 Bands, 4 Path
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public short[] rssi;

            /// <summary>
            /// One LNA mode byte per path, matching the four path columns of the 20-entry rssi
            /// array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] lna_mode;
        }

        //ERfStartRssiV3_Gbg_RxInput_T
        [StructLayout(LayoutKind.Sequential)]
        public struct ERfStartRssiV3_Gbg_RxInput_T
        {
            /// <summary>
            /// Each of the three input arrays has one slot per path (4 here) and must be allocated
            /// at exactly that length before marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] elna_bypass;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] rf_gain;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] digital_gain;
        }

        //ERfStartRssiV3_Sc_RxOutput_T
        [StructLayout(LayoutKind.Sequential)]
        public struct ERfStartRssiV3_Sc_RxOutput_T
        {
            //5 Bands, 2 Path
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public short[] rssi;

            /// <summary>
            /// Two entries, matching the two path columns of the 10-entry rssi array above.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] lna_mode;
        }

        //ERfStartRssiV3_Sc_RxInput_T
        [StructLayout(LayoutKind.Sequential)]
        public struct ERfStartRssiV3_Sc_RxInput_T
        {
            /// <summary>
            /// Same per-path input as the gbg variant, but sized for 2 paths instead of 4.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] elna_bypass;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public short[] rf_gain;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public short[] digital_gain;
        }

        #endregion

        #region CA Config

        /* --- Input structures of ERfTestTRxCaInfoV3_T --- */
        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestTxType1CaInfoV3_T
        {
            /// <summary>
            /// There is no explicit padding here, so default alignment places band at offset 2
            /// after this byte.
            /// </summary>
            public byte total_route_num;

            //uint16
            public UInt16 band;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] is_hrm;

            /// <summary>
            /// The four route-index arrays each hold up to 4 entries. Only the count given by
            /// total_route_num is meaningful.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] total_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] comp_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] FE_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] port;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] stx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestRxType1CaInfoV3_T
        {
            public byte total_route_num;
            /// <summary>
            /// The explicit padding byte keeps band at offset 2 regardless of packing settings.
            /// </summary>
            public byte padding;

            //uint16
            public UInt16 band;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] total_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] comp_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] FE_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] port;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] elna;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] srx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestRxType2CaInfoV3_T
        {
            public byte total_route_num;

            /// <summary>
            /// This 2-byte array pushes band to offset 4, after total_route_num and the two
            /// simultaneousl_k bytes plus one alignment byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] simultaneousl_k;

            //uint16
            public UInt16 band;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] total_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public UInt16[] comp_route_idx;

            /// <summary>
            /// Unlike the type-1 structs, FE_route_idx here is byte-sized, so each entry is 1 byte
            /// rather than 2.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] FE_route_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] port;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] elna;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] srx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestTRxCaInfoV3_T
        {
            //25 band
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public ERfTestTxType1CaInfoV3_T[] tx_type1_ca_info;

            //25 band
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public ERfTestRxType1CaInfoV3_T[] rx_type1_ca_info;

            //25 band
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public ERfTestRxType2CaInfoV3_T[] rx_type2_ca_info;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestTxCCARouteInfoV3_T
        {
            /// <summary>
            /// The explicit three-byte padding places band at offset 4.
            /// </summary>
            public byte total_route_num;

            //uint8
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] padding;

            //uint16
            public UInt16 band;

            /// <summary>
            /// Up to 4 route indices per band. The same layout is repeated in
            /// ERfTestTxFilterRouteInfoV3_T.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] route_idx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestTxCCAInfoV3_T
        {
            //uint8
            public byte total_band_num;

            //25 band
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public ERfTestTxCCARouteInfoV3_T[] tx_cca_route_info;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestTxFilterRouteInfoV3_T
        {
            /// <summary>
            /// Identical field layout to ERfTestTxCCARouteInfoV3_T: one count byte, three padding
            /// bytes, band at offset 4, then four route indices.
            /// </summary>
            public byte total_route_num;

            //uint8
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] padding;

            //uint16
            public UInt16 band;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt16[] route_idx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestTxFILTERInfoV3_T
        {
            //uint8
            public byte total_band_num;

            //5 band
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public ERfTestTxFilterRouteInfoV3_T[] tx_filter_route_info;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestElnaInfoT1V3_T
        {
            /// <summary>
            /// The lna_mode, elna_bypass and nvram_idx arrays hold 28 entries each, twice the 14
            /// dlpow entries.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] seq_num;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public short[] dlpow_default;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public short[] dlpow_lbound;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public short[] dlpow_hbound;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
            public byte[] dlpow_lna_mode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
            public byte[] dlpow_elna_bypass;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
            public byte[] nvram_idx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestElnaInfoT2V3_T
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] gbg_seq_num;

            /// <summary>
            /// The gbg_ arrays follow the same pattern as the type-1 struct at a larger size: 36
            /// power entries and 72 mode, bypass and index entries.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public short[] gbg_dlpow_default;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public short[] gbg_dlpow_lbound;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public short[] gbg_dlpow_hbound;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
            public byte[] gbg_dlpow_lna_mode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
            public byte[] gbg_dlpow_elna_bypass;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
            public byte[] gbg_nvram_idx;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] sc_seq_num;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public short[] sc_dlpow_default;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public short[] sc_dlpow_lbound;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public short[] sc_dlpow_hbound;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] sc_dlpow_lna_mode;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] sc_dlpow_elna_bypass;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] sc_nvram_idx;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestElnaCalInfoV3_T
        {
            //25 band

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
            public ERfTestElnaInfoT1V3_T[] elna_info_t1;

            /// <summary>
            /// Only 5 type-2 entries are embedded, against 25 type-1 entries, so the two arrays are
            /// not indexed by the same band count.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public ERfTestElnaInfoT2V3_T[] elna_info_t2;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct ERfTestCmdCaConfig_V3
        {
            /// <summary>
            /// Every nested struct array in this command (25 or 5 entries), and every array inside
            /// each element, must be allocated at its SizeConst length, or marshaling the whole
            /// command fails.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public UInt16[] band_mapping_info;

            public ERfTestTRxCaInfoV3_T trx_ca_info;

            public ERfTestTxCCAInfoV3_T tx_cca_info;

            public ERfTestTxFILTERInfoV3_T tx_filter_info;

            public ERfTestElnaCalInfoV3_T elna_cal_info;
        };
        #endregion
        #endregion
        #endregion

        #region Static Function

        public static void SendWhitenHCIEvent(ref BT_HCI_EVENT cnf, Int16 token, IntPtr usrData)
        {
        }

        /// <summary>
        /// Returns 1 with result set to the text before the first ',' (or, when no comma exists,
        /// before the first '*'). Example: "45.5,0.12*5C" gives "45.5", and "0.12*5C" gives "0.12".
        /// A comma wins even if a '*' comes first: "1*2,3" gives "1*2".
        /// </summary>
        public static int FetchField(String start, ref String result)
        {
            int pos = -1;
            int len = start.Length;
            if (0 == len)
            {
                // Empty input returns 0 without touching result, so the caller keeps whatever
                // value it held before.
                return 0;
            }
            pos = start.IndexOf(',');
            if (-1 == pos)
            {
                pos = start.IndexOf('*');
            }
            // A delimiter at position 0 (an empty field such as ",x") or no delimiter at all is
            // treated as failure: result is cleared and 0 is returned.
            if (pos > 0)
            {
                result = start.Substring(0, pos);
            }
            else
            {
                result = "";
                return 0;
            }
            return 1;
        }
        #endregion

        /// <summary>
        /// Starts the driver disconnected, with handle 0, the stop flag cleared, and no BT, GPS or
        /// general callbacks until they are assigned. CW_status starts at 0, so GetGPSCNo returns 0
        /// until a $PMTK817 reply is parsed.
        /// </summary>
        public MtkMetaDriver(int dutId = 0)
        {
            m_nDutID = dutId;
            m_hMeta = 0;
            m_nStopFlag = 0;
            // Logs go into a fixed subfolder under LOG_DIR.
            m_strLogBaseDir = System.IO.Path.Combine(LOG_DIR, "MyMETA_C_Sharp_Log");
            m_bMetaConnected = false;
            AgVisaConnectString = string.Empty;
            strTestSet = string.Empty;
            nInstType = 2;

            deleCB = null;
	        deleBTCNF = null;
	        deleGPSCNF = null;

            HCE_COMMAND_COMPLETE = 14;

	        testNumber = 0;
	        testCount = 0;
	        bLimitFail = false;

	        m_CWClockDrift = 0.0;
	        m_CWCNR = 0.0;
        	CW_status = 0;
	        gps_test = 6.0;
        
	        bWcdmaUbinSetup = false;
        }
     
        public void StopPendingAction()
        {
            // Sets the shared stop flag to STOP_VAL. The constructor's 0 is the cleared state.
            m_nStopFlag = STOP_VAL;
        }

        /// <summary>
        /// Parses the fields after the sentence tag. For "$PMTK817,2,45.5,0.12*5C" the first field
        /// "2" passes the check, m_CWCNR becomes 45.5 and m_CWClockDrift becomes 0.12, then
        /// CW_status is set to 1 and true is returned.
        /// </summary>
        public bool DeCompose_GPS_PMTK817(string gps_buf)
        {
            string temp1 = "";
            string p = gps_buf;
            int index = -1;
            index = p.IndexOf(",");
            if (index < 0)
            {
                return false;
            }             
            // p keeps everything after the tag's comma, and each later step advances it past one
            // more comma, so FetchField always reads the field at the front of p.
            p = gps_buf.Substring(index + 1);
            FetchField(p, ref temp1);

            int data = int.MinValue;
            // Only a numeric first field other than 2 rejects the sentence. A non-numeric first
            // field is not checked and parsing continues.
            if (int.TryParse(temp1, out data))
            {
                if (data != 2)
                {
                    return false;
                }
                else
                {
                    CW_status = 0;
                }
            }
            
            index = p.IndexOf(",");
            if (index < 0)
            {
                return false;
            }
            p = p.Substring(index + 1);
            if (FetchField(p, ref temp1) > 0)
            {
                // A failed Double.TryParse still writes 0 to m_CWCNR through its out parameter, so
                // a bad CNR field leaves the previous value overwritten.
                if (!Double.TryParse(temp1, out m_CWCNR))
                {
                    CW_status = 0;
                }
            }
            else
            {
                return false;
            }

            index = p.IndexOf(",");
            if ( index < 0)
            {
                return false;
            }
            // The last field ends in '*' rather than ',', which FetchField accepts, so the clock
            // drift is read from text like "0.12*5C".
            p = p.Substring(index + 1);
            if (FetchField(p, ref temp1) > 0)
            {         
                if (!Double.TryParse(temp1, out m_CWClockDrift))
                {
                    CW_status = 0;
                }
            }
            else
            {
                return false;
            }
            // Reached only when all three fields were located, and it overrides the earlier
            // assignments of 0, so GetGPSCNo then reports m_CWCNR.
            CW_status = 1;
            return true;

        }
        /// <summary>
        /// Writes two uppercase hex digits per byte, stopping after nNumberOfBytes bytes or at the
        /// end of the array, whichever comes first. Example: {0x24, 0x50} with 2 gives "2450". The
        /// count is checked after each append, so a count of 0 still emits one byte.
        /// </summary>
        public static string AsciiBytesToHexString(byte[] inputBytes, uint nNumberOfBytes)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (byte b in inputBytes)
            {
                sb.Append(String.Format("{0:X2}", b));
                if (++i >= nNumberOfBytes)
                {
                    break;
                }
            }
            return sb.ToString();
        }

        public static string HexStringToAsciiString(string hexString)
        {
            StringBuilder sb = new StringBuilder();
            // Reads the string two hex digits at a time. A trailing odd digit is skipped by the
            // loop bound, and a non-hex pair makes int.Parse throw. Example: "2450" gives "$P".
            for (int i = 0; i <= hexString.Length - 2; i += 2)
            {
                sb.Append(System.Convert.ToString(System.Convert.ToChar(int.Parse(hexString.Substring(i, 2),System.Globalization.NumberStyles.HexNumber))));
            }
            return sb.ToString();
        }
        
        public static void WriteFile(string str)
        {
            System.IO.StreamWriter sw;

            // Each call opens, appends one line and closes the file at FILE_NAME, so entries
            // accumulate across calls and runs.
            if(System.IO.File.Exists(FILE_NAME))
                sw = System.IO.File.AppendText(FILE_NAME);
            else
                sw = System.IO.File.CreateText(FILE_NAME);

            // Each line is the current time of day, a colon and four spaces, then the message.
            sw.WriteLine(String.Format("{0}:    {1}",DateTime.Now.TimeOfDay.ToString(),str));
            sw.Close();
        }

        /// <summary>
        /// Searches the reply in its hex form so that CR LF ("0D0A") and the tag can be found as
        /// plain substrings before any text conversion. Only cnf.len bytes are encoded.
        /// </summary>
        public void CNF_GPSSendStartCommand_PMTK817(ref GPS_ACK_BUF cnf, Int16  token, IntPtr usrData)
        {           
            string temp = AsciiBytesToHexString(cnf.buff,cnf.len);
            System.Threading.Thread.Sleep(20);

            if (cnf.len == 0)
            {
                return;
            }

		    int i = 0;

            if (temp.Length == 0)
            {
                return;
            }

            // The reply must contain both a CR LF and the $PMTK817 tag. Otherwise it is ignored
            // and the parsed GPS state stays unchanged.
            if (temp.IndexOf("0D0A") < 0)
            {
               return;
            }

            if (temp.IndexOf("24504D544B383137") < 0)
            {
                return;
            }


            int pos817 = -1;
            int pos0d0A = -1;
            while (temp.Length != 0)
            {
                System.Threading.Thread.Sleep(20);            
                // Because the entry checks require the tag, the first pass normally finds it,
                // decodes the sentence and returns.
                pos817 = temp.IndexOf("24504D544B383137"); //$PMTK817
                string newbuf = temp.Substring(pos817);
                pos0d0A = newbuf.IndexOf("0D0A");
                if (pos817 >= 0)
                {                                            
                    // The cut length pos0d0A + 3 keeps "0D" and one digit of "0A".
                    // HexStringToAsciiString drops that odd digit, so the decoded text ends with
                    // the carriage return.
                    newbuf = newbuf.Substring(0, pos0d0A + 3);
                }
                string decomposebuf = HexStringToAsciiString(newbuf);
                if (decomposebuf.IndexOf("$PMTK817") >= 0 )
                {
                    DeCompose_GPS_PMTK817(decomposebuf);
                    return;
                }
                if (temp.Length > 4)
                {
                    // If the decoded slice lacked the tag, the search moves past the CR LF and
                    // tries the rest of the buffer.
                    temp = temp.Substring(pos0d0A + 4);
                }
                else
                {
                    return;
                }

                // Stops when no further "24" ('$' in hex) remains, since no other sentence can
                // start after this point.
                if (temp.IndexOf("24") < 0)
                {
			        return;
                }
                if (temp.Length <= 0)
                {
                    return;
                }

                if (pos0d0A < 0)
                {
			        return;
                }

                i++;
            }

            return;
        }

        /// <summary>
        /// Callback entry for GPS acknowledgements. Empty buffers are dropped here. Everything
        /// else, with token and usrData, goes to the $PMTK817 parser.
        /// </summary>
        public void CNF_GPSSendCommand(ref GPS_ACK_BUF cnf, Int16 token, IntPtr usrData)
        {
            if (cnf.len == 0)
            {
                return;
            }
    
            CNF_GPSSendStartCommand_PMTK817(ref cnf, token, usrData);
        }

        public double GetGPSCNo()
        {
            // CW_status is 1 only after DeCompose_GPS_PMTK817 found all three fields. Before that,
            // or after a rejected sentence, 0 is returned instead of a stale ratio.
            if (CW_status == 1)
            {
                return m_CWCNR;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// XORs the ASCII bytes from index 1 to the end, skipping index 0 (the leading '$' of a
        /// sentence). Example: "$AB" gives 0x41 ^ 0x42 = 0x03. The input needs at least 2
        /// characters or ascii[1] throws. The return value is always 0.
        /// </summary>
        public int GenerateCkSum(string buf, ref byte result)
        {
            int len = buf.Length;
            byte cksum;

            // ASCII encoding yields one byte per character, so buf.Length also bounds the byte
            // array in the loop below.
            byte[] ascii = System.Text.Encoding.ASCII.GetBytes(buf);

            cksum = ascii[1];

            for (int i = 2; i < len; i++)
            {
                cksum ^= ascii[i];
            }
            result = cksum;
            return 0;
        }
    }
}
