/*
 * Declares the value types that carry RF test settings, RF test results and version reports across
 * the boundary to native code through the runtime's marshaller. None of the structs carries a
 * StructLayout attribute, so as C# structs they marshal sequentially, with fields in declared
 * order and natural alignment. Field order, types and the MarshalAs sizes therefore define the
 * native byte layout and must not be rearranged.
 */
using System;
using System.Runtime.InteropServices;


namespace CSharpMtkMeta
{
    public enum MTK_RF_PATTERN : int
    {
        MTK_RF_CAL = 0,
        /// <summary>
        /// Takes the implicit value 1, following MTK_RF_CAL = 0.
        /// </summary>
        MTK_RF_NSFT
    };

    public partial class MtkMetaDriver
    {


        /// <summary>
        /// Eleven Int32 fields, so the native block is 44 bytes with no padding. The b-prefixed
        /// fields are Int32 too, so each takes four bytes rather than one.
        /// </summary>
        public struct WIFI_TX_PARAM_T
        {
            public Int32 bufSize;
            public Int32 bLongPreamble;
            public Int32 txRate;
            public Int32 pktCount;
            public Int32 pktInterval;
            public Int32 bGainControl;
            public Int32 gainControl;
            public Int32 bTrackAlc;
            public Int32 bTargetAlc;
            public Int32 targetAlcValue;
            public Int32 txAntenna;
        };

        public struct URfTestResultRxGainSweep
        {
            /// <summary>
            /// U1 marshals the bool as a single byte instead of the default four-byte Win32 BOOL,
            /// which would shift every later field.
            /// </summary>
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool ok;
            public byte num_freq;
            /// <summary>
            /// The 36 entries sit inline in the struct whatever num_freq holds. Worked layout: ok
            /// at 0, num_freq at 1, dl_freq at 2 through 73, two padding bytes, then inband_pow at
            /// 76 through 219, so the struct is 220 bytes.
            /// </summary>
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 36)]
            public Int16[] dl_freq;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 36)]
            public Int32[] inband_pow;
        };

        public struct URfTestResultRxDPCh
        {
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool ok;
            /// <summary>
            /// Four-byte alignment puts three padding bytes after the one-byte ok, so ber sits at
            /// offset 4 and the struct is 8 bytes.
            /// </summary>
            public UInt32 ber;
        };

        public struct URfTestResultRSSIRxD
        {
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public bool ok;
            public byte num_freq;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 36)]
            public Int16[] dl_freq;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 36)]
            public Int32[] rssi;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 36)]
            public Int32[] rssi_rxd;
        };

        public struct VerInfo_Cnf
        {
	        /// <summary>
	        /// ByValTStr embeds a fixed character buffer inline. A marshalled string keeps at most
	        /// SizeConst minus one characters plus a terminator, so ECO_VER holds no more than
	        /// three.
	        /// </summary>
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string BB_CHIP;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 4)]
            public string ECO_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string DSP_FW;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string DSP_PATCH;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string SW_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string HW_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string MELODY_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string SW_FLAVOR;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string SW_TIME;
	        public byte status;
        }

        /// <summary>
        /// Has the same first two fields as VerInfo_Cnf, but SW_TIME comes third, SW_FLAVOR is
        /// absent and BUILD_DISP_ID is added. The two layouts differ, so one cannot be read as the
        /// other.
        /// </summary>
        public struct VerInfo_V2_Cnf
        {
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string BB_CHIP;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 4)]
            public string ECO_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string SW_TIME;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string DSP_FW;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string DSP_PATCH;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string SW_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string HW_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string MELODY_VER;
	        [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string BUILD_DISP_ID;
	        public byte status;
        }
    }
}
