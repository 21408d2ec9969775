using System;
using System.Runtime.InteropServices;


namespace CSharpMtkMeta
{
    public partial class MtkMetaDriver
    {

        //////////////////////////////
        // C# implementation
        /////////////////////////////

        public enum SP_BOOT_MODE
        {
            // NOTE: Do NOT add items, must be synced with "META COM Server"
            SP_NORMAL_BOOT = 0,
            /// <summary>
            /// Each value is the previous one plus one, so the numbers are positional:
            /// SP_NORMAL_BOOT is 0, SP_META_BOOT is 1, and so on up to SP_DUALTALK_SWITCH at 8. The
            /// native side exchanges these as plain integers. Inserting or reordering a member here
            /// would shift every later value and make both sides read different boot modes.
            /// </summary>
            SP_META_BOOT = SP_NORMAL_BOOT + 1,
            SP_RECOVERY_BOOT = SP_META_BOOT + 1,
            SP_SW_REBOOT = SP_RECOVERY_BOOT + 1,
            SP_FACTORY_BOOT = SP_SW_REBOOT + 1,
            SP_ADVMETA_BOOT = SP_FACTORY_BOOT + 1,
            SP_ATE_FACTORY_BOOT = SP_ADVMETA_BOOT + 1,
            SP_ALARM_BOOT = SP_ATE_FACTORY_BOOT + 1,
            SP_DUALTALK_SWITCH = SP_ALARM_BOOT + 1,

            // [MR2] E+E Mode Setting
            SP_FAST_BOOT = 99,

            /*************************************
                * Download Mode
                *
                * BROM  : BootRom,      for BROM command
                * V-CDC : Virtual CDC,  for BROM cmd and SP-Flashtool command
                * K-CDC : Kernel CDC,   for BROM cmd and SP-Flashtool command
                *************************************/
            SP_DOWNLOAD_BOOT = 100,
            /// <summary>
            /// SP_FAST_BOOT (99), SP_DOWNLOAD_BOOT (100) and this value (101) are pinned
            /// explicitly. They stay fixed when the chained block above changes, and nothing fills
            /// the gap between 8 and 99.
            /// </summary>
            SP_UNKNOWN_BOOT = 101
        }


        /// <summary>
        /// Clock selection sent to the native library as an integer. The first member is 1, so
        /// default(SP_EXT_CLOCK), which is 0, matches no named clock. A zero-initialised struct or
        /// field holding this type is not a valid clock choice.
        /// </summary>
        public enum SP_EXT_CLOCK
        {
            SP_EXT_13M = 1,         // 13M clock
            SP_EXT_26M = SP_EXT_13M + 1,         // 26M clock
            SP_EXT_39M = SP_EXT_26M + 1,         // 39M clock
            SP_EXT_52M = SP_EXT_39M + 1,         // 52M clock
            /// <summary>
            /// With the chain starting at 1, this marker is 5, one past SP_EXT_52M (4). There are
            /// four real clocks, so a loop over them runs from SP_EXT_13M while the value is below
            /// this one.
            /// </summary>
            SP_EXT_CLOCK_END = SP_EXT_52M + 1,         //

            /// <summary>
            /// 254 and 255 sit at the top of the byte range, well clear of the chained values.
            /// Growing the chain would not collide with them unless it passed 253.
            /// </summary>
            SP_AUTO_DETECT_EXT_CLOCK = 254,     // auto detect external clock. But HW has no this feature
            /// <summary>
            /// Marks a failed or unknown clock. It is a result value, not a choice to send.
            /// </summary>
            SP_UNKNOWN_EXT_CLOCK = 255     // error
        }


        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: Searchport;Controller
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_MutiPortSearch_ITEM_T
        {
            /// <summary>
            /// UnmanagedType.U1 marshals this bool as one byte. Without it, the default bool
            /// marshalling uses four bytes. That would move every later field and break the layout
            /// the native library expects. The same attribute appears on every flag in these item
            /// structs, and field order must follow the native declaration one to one.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_searchport; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_searchport; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tdscdma_searchport; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_searchport; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_searchport; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: TD-SCDMA
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_TD_CAL_ITEM_T
        {
            /// <summary>
            /// One-byte flags in native field order. Adding, removing or reordering a field shifts
            /// the offsets of all fields after it.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_tadc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_cap_id_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_rx_path_loss_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_tpc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_tpc_subband_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_fhc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };


        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: TD-SCDMA
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_TD_NSFT_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_nsft_tpc; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_nsft_ber; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_ft_tpc; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_ft_ber; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_tda_list_mode; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };


        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: GSM/EDGE
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_GGE_CAL_ITEM_T
        {
            /// <summary>
            /// The last fields of this struct carry their own notes instead of the usual flag note.
            /// They are still one-byte flags, and their position in the sequence is part of the
            /// layout.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_tadc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_cap_id_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_fb_dac_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_slope_skew_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_afc_trx_offset_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_agc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_apc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_edge_apc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_txiq_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_fhc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_tpc_subband_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_agc_w_cal; // for 6595M IREG AFC&AGC calibration
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_AD6546_apc_cal; // long range PA, extra tuning more freq
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_apc_check;
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_edge_apc_check;
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_OGPC_apc_cal; //subband cal for OGPC
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_edge_OGPC_apc_cal; //EDGE subband cal for OGPC
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_apc_dc_offset_cal; //GSM apc DC offset
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_rxd_another_port_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: GSM/EDGE
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_GGE_NSFT_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_nsft_gmsk; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_nsft_ber; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_nsft_epsk; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_gge_nsft_list_mode; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: WCDMA
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_WCDMA_CAL_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_tadc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_dcxo_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_agc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_apc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_fhc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_tpc_subband_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_rxd_pathloss_check; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_rxd_another_port_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: WCDMA
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_WCDMA_NSFT_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_nsft_tpc; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_nsft_ber; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_nsft_prach; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_hsdpa_nsft; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_hsupa_nsft; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcdma_list_mode; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: LTE
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_LTE_CAL_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_tadc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_cap_id_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_rx_path_loss_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_tpc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_tpc_subband_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_fhc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_rxd_another_port_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_rxd_another_port_cal_main_path_enabled; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_rxd_another_port_cal_div_path_enabled; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: LTE
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_LTE_NSFT_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_nsft_tx; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_nsft_rx; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_rxd_another_port_test; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_traditional_nsft; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: C2K
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_C2K_CAL_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_tadc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_dcxo_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_afc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_agc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_apc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_fhc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_tpc_subband_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_rxd_pathloss_check; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_rxd_another_port_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: C2K
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_C2K_NSFT_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_nsft_tpc; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_nsft_fer; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_nsft_list_mode; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_c2k_evdo_nsft; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };


        //~ Template: Message name:META_CALIBRATION_LIBRARY_ABILITY_T
        //~ IDL Type: Struct
        //~ IDL Sender: 5G
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_NR_CAL_ITEM_T
        {
            /// <summary>
            /// These fields are private, but the marshaler copies every instance field regardless
            /// of access. The struct keeps its three-byte size, and the native side still reads and
            /// writes them. Managed code outside the struct cannot set them, so an instance passed
            /// from here keeps them at their default of false.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            private bool b_nr_rx_path_loss_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            private bool b_nr_tpc_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            private bool b_nr_tpc_subband_cal; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name:META_CALIBRATION_LIBRARY_ABILITY_T
        //~ IDL Type: Struct
        //~ IDL Sender: 5G
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_NR_NSFT_ITEM_T
        {
            /// <summary>
            /// Private like the NR calibration flags. They are marshaled as three one-byte fields,
            /// and managed callers cannot change them from false.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            private bool b_nr_nsft_tx; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            private bool b_nr_nsft_rx; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            private bool b_nr_traditional_nsft; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: UTILITIES
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_Utilities_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_gge_cableloss; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_wcdma_cableloss; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_tdscdma_cableloss; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_lte_cableloss; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_c2k_cableloss; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_gge_goldendata; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_wcdma_goldendata; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_tdscdma_goldendata; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_lte_goldendata; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_utility_c2k_goldendata; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: GPS;BT;WIFI
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_WCN_TEST_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcn_bt_test; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcn_wifi_test; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_wcn_gps_test; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        }
        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: TAS
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_TAS_TEST_ITEM_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_tas_tx_test; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            [MarshalAs(UnmanagedType.U1)]
            public bool b_lte_tas_rx_test; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
        };

        //~ Template: Message name: META_CALIBRATION_LIBRARY_ABILITY
        //~ IDL Type: Struct
        //~ IDL Sender: OTHERS
        //~ IDL Responser: 
        //~ IDL Note: 
        public struct S_METACalibrationLibrary_Others_ITEM_T
        {
            /// <summary>
            /// The next field is a byte, not a flag, and holds a solution number: 1 loads solution
            /// 1, and 2 loads solution 2.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool b_others_GPSCOCLOCK; //~ Type: Boolean; =1 - Enabled; =0 - Unabled
            //For L1211 COTMS,  1: load Solution 1, 2 : load Solution 2
            [MarshalAs(UnmanagedType.U1)]
            public byte others_cotms_solution; //~ Type: UINT8
        }


        /// <summary>
        /// Five unsigned 32-bit words in sequential layout, 20 bytes in all. The band fields are
        /// read as 32-bit masks, so any change of width or order changes what the native side fills
        /// in.
        /// </summary>
        public struct UMTS_MsCapabilityEx
        {
            public uint capability;
            public uint band_support;
            public uint rxd_band_support;
            public uint padrift_band_support;
            public uint dpd_band_support;
        }


        //~ Template: Message name:   L1D_RF_NSFT_GET_BIT_CNT_FOR_BER_CNF_T
        public struct UL1D_RF_NSFT_GET_BIT_CNT_FOR_BER_CNF_T
        {
            /// <summary>
            /// bDataValid gates the two counts. They carry meaning only when it is true.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool bDataValid;
            /// <summary>
            /// The bit error ratio is u4ErrorBits divided by u4TotalBits. For example, 12 error
            /// bits out of 10000 total gives 0.12 percent. A zero total must be handled before
            /// dividing.
            /// </summary>
            public uint u4TotalBits;
            public uint u4ErrorBits;
        }



        public struct URfTestResultNSFTResetBERResult
        {
            /// <summary>
            /// Same count pair as the BER confirm above, reported after a reset. ok is false when
            /// the reset failed.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; /* TRUE: ok; FALSE: fail*/
            public uint u4TotalBits;
            public uint u4ErrorBits;
        }


        //~ Template: Message name: URfTestResuTxPowerInfo
        public struct UL1D_RF_FHC_CNF_T
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; /* TRUE: calibration succefully; FALSE: calibration fail*/
            /// <summary>
            /// The counts and start indices are single bytes, so each ranges from 0 to 255.
            /// </summary>
            public byte freq_count;
            public byte pwr_count;
            public byte freq_start_idx;
            public byte pwr_start_idx;	// index of the results		
            // [MR2] E+E Mode Setting
            // 96 = MAX_FHR_NO * MAX_BAND_NO * MAX_FREQ_SUB_BAND_NO
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]	
            public Int16[] rssi;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public short[] pwr_det_value;
        }


        //~ Template: Message name: URfTestResultRFID
        public struct URfTestResultRFID
        {
            /// <summary>
            /// Raw 32-bit value read from the device, passed through without scaling.
            /// </summary>
            public uint m_u4Rfid; /* value of /proc/atsvc/rf_test/power_det/det_value */
        }



        //~ Template: Message name: Meta_Test_GetPwrDtStepResult
        public struct URfTestResultPwrDtStep
        {
            public byte m_u1Result;
        }



        //~ Template: Message name: URfTestResultAFC
        public struct URfTestResultAFC
        {
            /// <summary>
            /// Result of the AFC measurement. freq_error is a 16-bit value here, in 0.1 ppm steps.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool	ok; //TRUE: OK, FALSE: ERROR
            public short psc;
            public int tm;
            [MarshalAs(UnmanagedType.U1)]
            public bool	sttd;
            public byte	rscp_sum;  // average value of abs{RSCP}, no unit
            /// <summary>
            /// In 0.1 ppm steps, -15 means -1.5 ppm. A short limits the range to plus or minus
            /// 3276.7 ppm.
            /// </summary>
            public short freq_error;	// (AFC result) average value of {frequency error}, unit: 0.1ppm
        }



        //~ Template: Message name: URfTestResultAFC_Ex
        public struct URfTestResultAFC_Ex
        {
            /// <summary>
            /// Same fields as URfTestResultAFC except that freq_error is 32-bit. The two layouts
            /// differ in size and cannot be used in place of each other.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; //TRUE: OK, FALSE: ERROR
            public short psc;
            public int tm;
            [MarshalAs(UnmanagedType.U1)]
            public bool sttd;
            public byte rscp_sum;  // average value of abs{RSCP}, no unit
            /// <summary>
            /// Same 0.1 ppm unit as the short version. For example, 250 means 25.0 ppm.
            /// </summary>
            public int freq_error; // (AFC result) average value of {frequency error}, unit: 0.1ppm
        }



        //~ Template: Message name: URfTestCmdLowPowerCal
        public struct URfTestCmdLowPowerCal
        {
            /// <summary>
            /// fix_pga_gain is an index into the PGA gain table, not a gain in dB.
            /// </summary>
            public byte fix_pga_gain; // index of PGA gain current using
            /// <summary>
            /// Stored as a byte holding 1 or 0 rather than a marshaled bool.
            /// </summary>
            public byte is_calibrated; // TRUE:1, FALSE:0 -- Set to TRUE after every power up; set to FALSE after Load_Ex
        }
    


        public struct UL1TST_cpich_result_T
        {
            /// <summary>
            /// Per-cell CPICH entry. It is used as the element type of the RSCP result array below,
            /// so its size sets the stride of that array.
            /// </summary>
            public short psc; // Primary scrambling code 
            public int tm; // TDD Code Group (TDD only) 
            public short off; // (WCDMA only), Symbol offset 
            [MarshalAs(UnmanagedType.U1)]
            public bool sttd;  //Status (WCDMA only), detection of STTD indication 
            /// <summary>
            /// rscp_sum accumulates over sample_num samples, so the mean is rscp_sum divided by
            /// sample_num. For example, 120 over 8 samples gives 15. If sample_num is zero, there
            /// is no mean.
            /// </summary>
            public byte sample_num; // Number of samples collected 
            public Int16 rscp_sum; // RSCP sum 
            public Int16 freq_error; // Frequency error, only used in AFC procedure
        }

        //~ Template: Message name: URfTestResultPwrDtDeInfo
        public struct URfTestResultPwrDtDefaultThr
        {
            public byte m_u1Result;
        }

        //~ Template: Message name: URfTestResultPwrDtDac
        public struct URfTestResultPwrDtDac
        {
            public Int16 m_u2Result;
        }

        //~ Template: Message name:   L1D_RF_GET_PWR_DET_REPORT_CNF_T
        public struct UL1D_RF_GET_PWR_DET_REPORT_CNF_T
        {
           public Int16 m_u2PwrDetResult;
        }

        //~ Template: Message name:   URfTestCmdPwrToGainV3
        public struct URfTestCmdPwrToGainV3
        {
            public byte     rx_elna_bypass;
            public byte     rxd_elna_bypass;
            /// <summary>
            /// The value 0xAA selects the diversity path.
            /// </summary>
            public byte     antenna_path;//0xAA is DIV
            /// <summary>
            /// Only the lowest bit carries the mode.
            /// </summary>
            public byte     lpm_mode;//is 1 bit
            public byte     rx_elna_mode; //high 8bit is rx elna mode, low 8bit is the current elna mode on MODEM
            public byte     rxd_elna_mode;//high 8bit is rxd elna mode, low 8bit is the current elna mode on MODEM
            public byte     rx_cal_sequency;
            public Int16 rx_dl_power;
        }


        //~ Template: Message name: URfTestResultPwrToGainV3
        public struct URfTestResultPwrToGainV3
        {
            /// <summary>
            /// ok is a raw byte here rather than a U1 bool. A nonzero value means success.
            /// </summary>
            public byte ok;
            public ushort rx_digital_gain; //AAAA not used by MCU_APMCU_SOLUTION
            public ushort rxd_digital_gain;//AAAA not used by MCU_APMCU_SOLUTION
            public ushort rx_rf_gain;//AAAA not used by MCU_APMCU_SOLUTION
            public ushort rxd_rf_gain;//AAAA not used by MCU_APMCU_SOLUTION
        }

        //~ Template: Message name: URfTestResultGetRssiV3
        public struct URfTestResultGetRssiV3
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; //TRUE: OK, FALSE: ERROR
            public byte rx_elna_bypass;  //AAAA not used by MCU_APMCU_SOLUTION
            public byte rxd_elna_bypass; //AAAA not used by MCU_APMCU_SOLUTION
            public byte rx_lna_mode;
            public byte rxd_lna_mode;
            public ushort uarfcn; //AAAA not used by MCU_APMCU_SOLUTION
            public Int16 rx_rssi;
            public Int16 rxd_rssi;
            public ushort rx_used_gain; //AAAA not used by MCU_APMCU_SOLUTION
            public ushort rxd_used_gain;//AAAA not used by MCU_APMCU_SOLUTION
        }

        //~ Template: Message name: URfTestResultGetRfTempSensor
        public struct URfTestResultGetRfTempSensor
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; //TRUE: OK, FALSE: ERROR
            public uint sum;
        }

        //~ Template: Message name: URfTestCmdGetRssiV3
        public struct URfTestCmdGetRssiV3
        {
            /// <summary>
            /// Request for an RSSI reading. hwAGC and conti_rssi are one-byte bools, matching the
            /// byte-sized neighbouring fields.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool hwAGC;
            public byte rx_elna_bypass;
            public byte rxd_elna_bypass;
            [MarshalAs(UnmanagedType.U1)]
            public bool conti_rssi;
            public byte rx_elna_mode;
            public byte rxd_elna_mode;
            public byte temperature;
            /// <summary>
            /// The value 0xAA selects a special antenna path.
            /// </summary>
            public byte antenna_path;				// 0xAA: T4
            [MarshalAs(UnmanagedType.U1)]
            public byte lpm_mode;
            public ushort uarfcn;
            public ushort rx_gain;
            public ushort rxd_gain;
            public ushort rx_digital_gain;			//02D everest only
            public ushort rxd_digital_gain;			//02D everest only
        }

        //~ Template: Message name: URfTestResultRSCP
        public struct URfTestResultRSCP
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; /* TRUE: OK, FALSE: ERROR */
            /// <summary>
            /// num_cell is a byte and tells how many entries of cpich_result the modem filled in.
            /// </summary>
            public byte num_cell;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public UL1TST_cpich_result_T[]	cpich_result; // RSCP results
        };

        //~ Template: Message name: URfTestResultRSSI
        public struct URfTestResultRSSI
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; /* TRUE: OK, FALSE: ERROR */
            /// <summary>
            /// num_freq is a byte and tells how many of the dl_freq and rssi entries carry data.
            /// </summary>
            public byte  num_freq;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT16)*UL1D_RF_S_ELNA_FREQ
            public short[] dl_freq;
            /// <summary>
            /// Fixed-size inline array of 36 32-bit values. The native struct reserves exactly this
            /// many, whatever num_freq says.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT32)*UL1D_RF_S_ELNA_FREQ
            public int[] rssi;      
        };

        //~ Template: Message name: URfTestResultELNARSSI
        public struct URfTestResultELNARSSI
        {
            /// <summary>
            /// num_freq gives how many positions across the per-frequency arrays below carry data.
            /// </summary>
            public byte num_freq;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT16)*UL1D_RF_S_ELNA_FREQ
            public short[] dl_freq; 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT32)*UL1D_RF_S_ELNA_FREQ
            public int[] rx_rssi;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT32)*UL1D_RF_S_ELNA_FREQ
            public int[] rxd_rssi;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT8)*UL1D_RF_S_ELNA_FREQ
            public byte[] rx_LNAmode;    /* bit[7..0] = mode */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]//sizeof(UINT8)*UL1D_RF_S_ELNA_FREQ
            public byte[] rxd_LNAmode;   /* bit[7..0] = mode */
        };

        /// <summary>
        /// List-mode NSFT confirm. current_idx is a byte, so it points into the per-step arrays
        /// below with a range of 0 to 255.
        /// </summary>
        public struct URfNsftListModeCnf
        {
            public byte     status;
            public byte     current_idx;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public short[] total_bits;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
            public short[] error_bits;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 150)]
            public short[] rssi;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 150)]
            public short[] rssi_rxd;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] lnamode;         // index of ELNA mode  
 
        };


        //~ Template: Message name: URfTestResultNSFTRSSI
        public struct URfTestResultNSFTRSSI
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool             ok; /* TRUE: OK, FALSE: ERROR */
            /// <summary>
            /// Both path readings are present. cmd_location tells which one the command asked for:
            /// 0 for the main path, 1 for the RXD path.
            /// </summary>
            public int  NSFT_RSSI;
            public int  NSFT_RSSI_RXD;
            public int  cmd_location;  /* 0: main path RSSI; 1: RXD path RSSI */
        };



        //~ Template: Message name: UMTS_NSFTLinkStatusReport
        public struct UMTS_NSFTLinkStatusReport {
            [MarshalAs(UnmanagedType.U1)]
            public bool    ok; //TRUE: OK, FALSE: ERROR
            /// <summary>
            /// link_status is 0 when not synchronised and 1 when synchronised. It is meaningful
            /// only when ok is true.
            /// </summary>
            public byte    link_status; //0=Asynchronization; 1=Synchronized
        };

        //~ Template: Message name: UL1D_RF_FHC_EX2_CNF_T
        public struct UL1D_RF_FHC_EX2_CNF_T {
            [MarshalAs(UnmanagedType.U1)]
            public bool ok; /* TRUE: calibration succefully; FALSE: calibration fail*/
            /// <summary>
            /// Same header as UL1D_RF_FHC_CNF_T. The arrays that follow are larger and add
            /// diversity-path results, so the two confirms are not interchangeable.
            /// </summary>
            public byte freq_count;
            public byte pwr_count;
            public byte freq_start_idx;
            public byte pwr_start_idx;	// index of the results
            // 4G 20M bandwidth
            //max MAX_FREQ_NO =2, max MAX_PWR_LVL_NO = 150
            // MAX_EL1TST_FHC_FREQ_NO 5 MAX_EL1TST_FHC_PWR_LV_NO 30
            // [MR2] E+E Mode Setting
            // 96 = MAX_FHR_NO * MAX_BAND_NO * MAX_FREQ_SUB_BAND_NO
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]
            public byte[] rx_lna_mode;     /*[FREQ (mode elna main) , mode(rssiL/M/H), FreqSubBand, Freq, fixAGC] fix AGC is 0/1 */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]
            public Int16[] rssi;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
            public Int16[] pwr_det_value;    /*[ rssi,band,mode/FreqSubBand,freq, pa pwr idx] */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public Int16[] Gbb_Offset;
            //DIV 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] rxd_lna_mode;     /*[FREQ (mode elna main) , mode(rssiL/M/H), FreqSubBand, Freq, fixAGC] fix AGC is 0/1 */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public Int16[] rxd_rssi;
        };

        /// <summary>
        /// Status record returned by the calibration library. The code and type enums are marshaled
        /// as 32-bit integers.
        /// </summary>
        public struct S_METACalibrationLibrary_STATUS_T
        {
            public E_METACalibrationLibrary_STATUS_CODE m_eStatuCode;
            public E_METACalibrationLibrary_STATUS_CODE_TYPE m_eStatusType;
            /// <summary>
            /// Fixed 256-character inline buffer. The marshaler writes a terminator inside it, so
            /// at most 255 characters of a message survive, and longer text is cut off.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ERROR_MSG)]
            public string	m_cErrorMsgbuf;			/* to indicate if esdFail */
        };

        /// <summary>
        /// Passed to progress callbacks. pObject and strLogBuf are raw pointers owned by the native
        /// caller. They are valid only during the call, and managed code must not free them.
        /// </summary>
        public struct S_CalibrationLibraryCallBackParameter_T
        {
            /// <summary>
            /// Opaque context pointer handed back unchanged to the callback.
            /// </summary>
            public IntPtr pObject;
            public S_METACalibrationLibrary_STATUS_T status;
            /// <summary>
            /// Log text pointer. It has to be read with Marshal.PtrToStringAnsi or a similar call
            /// while the callback is running.
            /// </summary>
            public IntPtr strLogBuf;
        };

        //////////////////////////////
        // Struct C++ define
        /////////////////////////////

        public struct SetCleanBootFlag_REQ
        {
            /// <summary>
            /// Placeholder that keeps the native layout: four bytes before the time string.
            /// </summary>
            public int Notused;
            /// <summary>
            /// Inline 64-character buffer, so at most 63 characters plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string BackupTime;
        };

        public struct SetCleanBootFlag_CNF
        {
            /// <summary>
            /// Private, so only the native side sets it. Managed code cannot read it without
            /// reflection.
            /// </summary>
            private int drv_status;
        };

        //////////////////////////////
        // Callbacks
        /////////////////////////////

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int SP_CALLBACK_SLA_CHALLENGE(IntPtr usr_arg, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] p_challenge_in, uint challenge_in_len, ref string pp_challenge_out, ref int p_challenge_out_len);

        /// <summary>
        /// Both challenge delegates use stdcall to match the native pointer type. A delegate
        /// instance passed to native code must be kept referenced for as long as native code may
        /// call it; otherwise the garbage collector can reclaim it and the call will fail. This end
        /// callback receives the challenge output buffer produced by the challenge callback, so any
        /// storage allocated there can be released here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int SP_CALLBACK_SLA_CHALLENGE_END(IntPtr usr_arg, [MarshalAs(UnmanagedType.LPArray)] byte[] p_challenge_out);
    }
}
