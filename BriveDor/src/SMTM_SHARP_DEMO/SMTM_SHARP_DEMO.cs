/*
 * Declares numeric enums for the radio technology, the measurement pattern and the bands of each
 * technology, plus the Tx and Rx result structs that the interop marshaler lays out from field
 * order. Every struct is sequential with 4-byte packing, and every field is a 4-byte float or int
 * or an inline float array, so no padding occurs and each field's byte offset is the sum of the
 * sizes before it. A ByValArray field takes SizeConst times 4 bytes in place, and a struct made
 * with default leaves such arrays null. Enum members without an explicit number take their
 * position, so reordering or inserting members renumbers them.
 */
using System.Runtime.InteropServices;

namespace SMTM_SHARP_DEMO
{
    /*
     *  Enumeration for RAT
     */
    public enum RAT : int
    {
        /// <summary>
        /// Values follow position: MULTI 0, EDGE 1, HSPA 2, HEDGE 3, LTE 4, TDSCDMA 5, CDMA 6,
        /// NOT_DEFINED 7 and MULTI_LTE 8, so a new member added at the end keeps the existing
        /// numbers.
        /// </summary>
        MULTI = 0,
        EDGE,
        HSPA,
        HEDGE,
        LTE,
        TDSCDMA,
        CDMA,
        NOT_DEFINED,
        MULTI_LTE,  /* for LTE single slot test use */
    };

    /*
     *  Enumeration for measurement pattern
     */
    public enum Pattern : int
    {
        /* Values '0' and '1' are fixed */

        /*  For RFCAL TX EVENT environment */
        RFCAL = 0,

        /* Modifiable */
        NONSIG,
    };

    /*
     *  Enumeration for Band
     */
    public enum CDMA_BAND
    {
        /// <summary>
        /// BC1 takes 1 implicitly and B10 jumps to 10, so the values 2 to 9 have no name.
        /// </summary>
        BC0 = 0,
        BC1,
        B10 = 10,
    };

    public enum GSM_BAND
    {
        /// <summary>
        /// Values are positions, not frequency order: GSM850 is 3, GSM400 is 4 and GSMGT800 is 5.
        /// </summary>
        GSM900 = 0,
        GSM1800,
        GSM1900,
        GSM850,
        GSM400,
        GSMGT800
    };

    public enum HSPA_BAND
    {
        /// <summary>
        /// Values are positions, not band numbers: WBAND4 is 3, WBAND19 is 6 and WBAND3 is 8, so
        /// casting the band number 3 gives WBAND4. From WBAND7 on, except WBAND3, the value equals
        /// the band number.
        /// </summary>
        WBAND1 = 0,
        WBAND2,
        WBAND5,
        WBAND4,
        WBAND8,
        WBAND6,
        WBAND19,
        WBAND7,
        WBAND3,
        WBAND9,
        WBAND10,
        WBAND11,
        WBAND12,
        WBAND13,
        WBAND14,
    };

    public enum LTE_BAND
    {
        /// <summary>
        /// Each value equals its band number, and no member is 0, so default(LTE_BAND) has no name.
        /// The gaps 47 to 65, 67 to 70, 72 to 251 and 253 to 254 are also unnamed.
        /// </summary>
        BAND1 = 1,
        BAND2 = 2, 
        BAND3 = 3, 
        BAND4 = 4, 
        BAND5 = 5, 
        BAND6 = 6, 
        BAND7 = 7, 
        BAND8 = 8, 
        BAND9 = 9, 
        BAND10 = 10, 
        BAND11 = 11, 
        BAND12 = 12, 
        BAND13 = 13, 
        BAND14 = 14, 
        BAND15 = 15, 
        BAND16 = 16, 
        BAND17 = 17, 
        BAND18 = 18, 
        BAND19 = 19, 
        BAND20 = 20, 
        BAND21 = 21, 
        BAND22 = 22, 
        BAND23 = 23, 
        BAND24 = 24, 
        BAND25 = 25, 
        BAND26 = 26, 
        BAND27 = 27, 
        BAND28 = 28, 
        BAND29 = 29, 
        BAND30 = 30, 
        BAND31 = 31, 
        BAND32 = 32, 
        BAND33 = 33, 
        BAND34 = 34, 
        BAND35 = 35, 
        BAND36 = 36, 
        BAND37 = 37, 
        BAND38 = 38, 
        BAND39 = 39, 
        BAND40 = 40, 
        BAND41 = 41, 
        BAND42 = 42, 
        BAND43 = 43, 
        BAND44 = 44, 
        BAND45 = 45, 
        BAND46 = 46, 
        BAND66 = 66, 
        BAND71 = 71, 
        BAND252 = 252, 
        BAND255 = 255
    };

    public enum TDSCDMA_BAND
    {
        /// <summary>
        /// Only 34 and 39 are named, so the default value 0 matches no member.
        /// </summary>
        TDDBAND34 = 34,
        TDDBAND39 = 39,
    };

    /*
     *  Measurement result structures for each measurement
     */
    /* CDMA Tx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct cdma_tx_meas
    {   // To add a measurement item, please add NEW CONTENT to last elements.
        /// <summary>
        /// The sixteen floats fill bytes 0 to 63; acp starts at 64, openlooppoweresult at 464 and
        /// splatter at 504, for 512 bytes in all.
        /// </summary>
        public float evm_rms;
        public float evm_peak;
        public float mag_err_rms;
        public float mag_err_peak;
        public float phase_err_rms;
        public float phase_err_peak;
        public float iq_offset;
        public float iq_imbalance;
        public float freq_err;
        public float trans_time_err;
        public float txp_1m23;
        public float txp_wide;
        public float wave_quality;
        public float wave_quality_max;
        public float wave_quality_min;
        public float out_of_tolerance;
        /// <summary>
        /// The 100 floats sit inline and take 400 bytes; reading the struct from unmanaged memory
        /// creates an array of exactly this length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public float[] acp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] openlooppoweresult;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] splatter;

    };

    /* CDMA Rx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct cdma_rx_quality
    {   // To add a measurement item, please add NEW CONTENT to last elements.
        /// <summary>
        /// Five floats take bytes 0 to 19, and loopRssiResult follows at 20 with 40 bytes, for 60
        /// bytes in total.
        /// </summary>
        public float rssi1;
        public float rssi2;
        public float ecio;
        public float fer;
        public float rsrp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] loopRssiResult;    /* value to be refer for spec judgement on SoftwareRF */

    };

    /* EDGE Tx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct edge_tx_quality
    {
        // To add a measurement item, please add NEW CONTENT to last elements.
        public float txp;
        public float txp_min;
        /// <summary>
        /// Three arrays of 22 and two of 8 floats cover bytes 8 to 247, and the two 22-element Abs
        /// arrays follow up to byte 423.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public float[] orfs_mod;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public float[] orfs_mod_8psk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swit_8psk;

        /* ABS */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public float[] orfs_mod_Abs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public float[] orfs_mod_Abs_8psk;

        /* Mask */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_gmsk_pcl7_LB;
        /// <summary>
        /// The seven mask arrays hold 8 floats each, 224 bytes from offset 424, so pvt starts at
        /// 648.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_gmsk_pcl11_LB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_gmsk_pcl19_LB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_epsk_pcl9_LB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_gmsk_pcl7_MB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_gmsk_pcl11_MB;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] orfs_swi_gmsk_pcl15_MB;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public float[] pvt;
        /// <summary>
        /// The scalar run starts at byte 680 after pvt's 32 bytes, and every later field moves if
        /// any array size above changes.
        /// </summary>
        public float pvt_margin_upper;
        public float pvt_margin_lower;

        public float freq_err;
        public float phase_err_rms;
        public float phase_err_peak;

        /* for open loop power */
        public float origin_offset;
        public float evm_rms;
        public float evm_peak;
        public float mag_err_rms;
        public float mag_err_peak;
        /// <summary>
        /// The ten MaxPower fields occupy bytes 720 to 759, in the listed order, which is not
        /// sorted by PCL.
        /// </summary>
        public float MaxPower_GMSK_PCL0;
        public float MaxPower_GMSK_PCL5;
        public float MaxPower_GMSK_PCL7;
        public float MaxPower_GMSK_PCL11;
        public float MaxPower_GMSK_PCL15;
        public float MaxPower_GMSK_PCL19;
        public float MaxPower_EPSK_PCL8;
        public float MaxPower_EPSK_PCL19;
        public float MaxPower_EPSK_PCL2;
        public float MaxPower_EPSK_PCL15;

        public float MaxPower_Currentl;

        public float ppm;
        public float current;

        public float evm_95_percent;
        public float evm_95_3gpp;

        public float orfs_mod_ref_power;
        public float orfs_swi_ref_power;
        /// <summary>
        /// The only int here sits at byte 788 and takes the same 4 bytes as a float, giving a
        /// 792-byte struct.
        /// </summary>
        public int pvt_margin_judge;
    };
    /* EDGE Rx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct edge_rx_quality
    {   // To add a measurement item, please add NEW CONTENT to last elements.
        /// <summary>
        /// Five floats, 20 bytes in total.
        /// </summary>
        public float rssi;
        public float rssi2;
        public float rxlvl;
        public float rxlvl2;
        public float ber;
    };

    /* LTE Tx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct lte_tx_meas
    {   // To add a measurement item, please add NEW CONTENT to last elements.
        /// <summary>
        /// The six 2-element arrays take bytes 0 to 47, so iq_offset lands at 48.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] evm_rms;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] evm_peak;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] mag_err_rms;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] mag_err_peak;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] phase_err_rms;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] phase_err_peak;
        public float iq_offset;
        public float freq_err;
        public float freq_err_ppm;
        /// <summary>
        /// timing_err is an int among floats; at byte 60 it needs no padding under Pack = 4.
        /// </summary>
        public int timing_err;

        public float txp;
        public float peak_power;
        public float psd;
        public float aclr_utra2_neg;
        public float aclr_utra1_neg;
        public float aclr_eutra_neg;
        public float aclr_eutra;
        public float aclr_eutra_pos;
        public float aclr_utra1_pos;
        public float aclr_utra2_pos;
        public float inband_limit_margin;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public float[] flatness_margin;
        /// <summary>
        /// sem_pos and sem_neg hold 9 floats each, at bytes 116 and 152; the three ints that follow
        /// bring the struct to 204 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public float[] sem_pos;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public float[] sem_neg;
        public int sem_passfail;
        public float EquaEvmFlat_ripple1;
        public int EquaEvmFlat_Max_Power;
        public int EquaEvmFlat_Min_Power;
    };

    /* LTE Tx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct lte_tx_quality
    {   // To add a measurement item, please add NEW CONTENT to last elements.
        public float txp_max;
        public float txp_min;        
        public float txp_max_QPSK_12RB;        
        public float txp_max_16QAM_50RB;
        /// <summary>
        /// The 68 floats take bytes 16 to 287, so the embedded measurement starts at 288.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 68)]
        public float[] txp;

        /// <summary>
        /// This field has no access modifier, so it is private, yet the marshaler still places its
        /// 204 bytes at offsets 288 to 491; maxpower_current then sits at 492 and the struct totals
        /// 544 bytes.
        /// </summary>
        lte_tx_meas tx_meas;
        public float maxpower_current;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] OpenLoopPowerValue;
        public float looppowerspec;
        public float current;
    };

    /* LTE Rx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct lte_rx_quality
    {   // To add a measurement item, please add NEW CONTENT to last elements.
        /// <summary>
        /// Sixteen ints fill bytes 0 to 63, the two floats sit at 64 and 68, and LoopRSSIResult
        /// ends at 112.
        /// </summary>
        public int rsrp1;
        public int rsrp2;
        public int rsrp3;
        public int rsrp4;
        public int rsrp5;
        public int rsrp6;
        public int cinr1;
        public int cinr2;
        public int cinr3;
        public int cinr4;
        public int cinr5;
        public int cinr6;
        public int rsrq1;
        public int rsrq2;
        public int rssi1;
        public int rssi2;
        public float fer;
        public float freq_err_ppm;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] LoopRSSIResult;
    };

    /* RFA */
    /* HSPA Tx */
    [StructLayout(LayoutKind.Sequential,Pack=4, CharSet = CharSet.Ansi)]
	public struct hspa_tx_quality
	{	//New Add From this.  Pls Add conetnt!!!
		/// <summary>
		/// Fields up to obw take bytes 0 to 59, sem_margin holds 16 bytes from 60, and
		/// OpenLoopPowerValue starts at 84, for 136 bytes in all.
		/// </summary>
		public float	evm;
		public float	mag_err;
		public float	phase_err;
		public float	iq_offset;
        public float    iq_imbalance;
		public float	freq_err;
		public float	time_err;
		public float	txp;
		public float	txp_min;
		public float	txp_max;
		public float	aclr_p5mhz;
		public float	aclr_m5mhz;
		public float	aclr_p10mhz;
		public float	aclr_m10mhz;
		public float	obw;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public float[]	sem_margin;
		public float	maxpower_curr;
		public float	pcde;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[]  OpenLoopPowerValue;
		public float	ilpc;
		public float	current;
		public float	freq_err_ppm;
	};

    /* HSPA Rx */
    [StructLayout(LayoutKind.Sequential,Pack=4, CharSet = CharSet.Ansi)]
    public struct hspa_rx_quality
    {	//New Add From this.  Pls Add conetnt!!!
        /// <summary>
        /// Eight ints fill 32 bytes, ber is a float at 32 and ber_int an int at 36, and loopRSSI
        /// and loopRSSISpec end the struct at 84 bytes.
        /// </summary>
        public int rssi1;
        public int rssi2;
        public int rscp1;
        public int rscp2;
        public int cc0_4rx_prx;
        public int cc0_4rx_drx;
        public int cc1_4rx_prx;
		public int cc1_4rx_drx;
        public float	ber;
        public int ber_int;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] loopRSSI;    /* value to be refer for spec judgement on SoftwareRF */
        public float loopRSSISpec;
	};

    /* TDSCDMA Tx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct tdscdma_tx_quality
    {
        /// <summary>
        /// Up to sem_margin this matches hspa_tx_quality's layout, but after max_powercurrent at 76
        /// the open-loop array comes at 80 and three PVT floats and pcde follow, so the two types
        /// are not interchangeable beyond byte 76.
        /// </summary>
        public float evm;
        public float mag_err;
        public float phase_err;
        public float iq_offset;
        public float iq_imbalance;
        public float freq_err;
        public float time_err;
        public float txp;
        public float txp_min;
        public float txp_max;
        public float aclr_p16mhz;
        public float aclr_m16mhz;
        public float aclr_p32mhz;
        public float aclr_m32mhz;
        public float obw;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public float[] sem_margin;
        public float max_powercurrent;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] OpenLoopPowerResult;
        public float pvt_lead;
        public float pvt_ramp;
        public float pvt_trail;
        public float pcde;
    };

    /* TDSCDMA Rx */
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
    public struct tdscdma_rx_quality
    {
        /// <summary>
        /// Four ints, then ber as a float at 16 and ber_int at 20, then RSSILoopResult from 24, for
        /// 64 bytes.
        /// </summary>
        public int rssi1;
        public int rssi2;
        public int rscp1;
        public int rscp2;
        public float ber;
        public int ber_int;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public float[] RSSILoopResult;
    };
}
