/*
 * Declares the settings for one test step as typed properties, each tagged with a TestParameter
 * attribute that gives its external name, units, default text and flags. Two strings come first
 * and name the RF ini and cfg files. Booleans follow: a tester-reset switch, then one enable flag
 * per calibration or NSFT item, grouped by technology (GGE, WCDMA, TDS, LTE, C2K) plus one OTHERS
 * flag. A final TestSpec holds the pass/fail status. Both constructors run CustomInitialize, and
 * every validation and build hook either hands off to the TestParameters base class or reports
 * success outright.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Serializable goes with the constructor that takes SerializationInfo and StreamingContext, so
    /// a stored parameter set can be rebuilt through the base class. Every attribute in this class
    /// sets SiteParameter = false and RequiredInDataContainer = true, so a new entry that differs
    /// on either stands apart from all the others.
    /// </summary>
    [Serializable()]
    public class MtkMetaShareLibraryStartV2Parameters : BriveDor.TestParameters
    {
        #region Public Properties

        // Definition of all Test Parameters.  This section will be used by the Parameter Editor to obtain information on all of the available test parameters/properties.
        // Definition of individual Test Parameters should be prefaced by the following tag with relavent information completed:
        //      [Test parameter Name=""
        //                        Units=""
        //                        DefaultVal=""
        //                        IsSiteParameter=""
        //                        IsConfigurable=""
        //                        IsRequiredInDataContainer=""
        //                        ValidRangeList=""
        //                        DependentParameters=""
        //                        ]
        [TestParameter(Name = "MTK_CAL_INI_FILE_NAME", Units = "", DefaultValue = "MTK_RF_INI_FILE.ini",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "MTK RF Default ini File Name")]
        public string mtk_cal_ini_file_name { get; set; }

        /// <summary>
        /// Together with MTK_CAL_INI_FILE_NAME above, this string holds only a file name,
        /// defaulting to MTK_RF_CFG_FILE.cfg. Nothing in this class checks that the file exists or
        /// has that extension, because AreAllParameterValuesValid adds no rule of its own.
        /// </summary>
        [TestParameter(Name = "MTK_CAL_CFG_FILE_NAME", Units = "", DefaultValue = "MTK_RF_CFG_FILE.cfg",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "MTK RF Default ini File Name")]
        public string mtk_cal_cfg_file_name { get; set; }

        /// <summary>
        /// TESTSET_RESET is the one editable boolean whose DefaultValue is spelled out as False.
        /// Every editable enable flag below leaves DefaultValue empty.
        /// </summary>
        [TestParameter(Name = "TESTSET_RESET", Units = "T/F", DefaultValue = "False",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Reset Test Equipment befor test")]
        public bool bTesterReset { get; set; }

        /// <summary>
        /// The GGE items start here and run through GGE_NSFT_LIST_MODE_ENABLE. Each flag shares
        /// Units T/F and the same Description text, so only the Name string tells one item from
        /// another in the Parameter Editor.
        /// </summary>
        [TestParameter(Name = "GGE_TADC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_tadc_cal { get; set; }

        /// <summary>
        /// CAPID has its own flag in GGE, TDS and LTE, with no link between them in these
        /// attributes, so enabling it for one technology leaves the others as they are.
        /// </summary>
        [TestParameter(Name = "GGE_CAPID_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_gge_cap_id_cal { get; set; }

        /// <summary>
        /// This is the first locked GGE item: Configurable = false with DefaultValue False. Every
        /// non-configurable flag in this class pairs those two settings, and the slope skew, AFC
        /// TRX offset, TXIQ, AD6546 APC and both OGPC entries repeat them.
        /// </summary>
        [TestParameter(Name = "GGE_FB_DAC_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_fb_dac_cal { get; set; }

        /// <summary>
        /// Locked like FB DAC above. The lock lives only in the attribute; the property itself
        /// keeps a public setter like every other flag.
        /// </summary>
        [TestParameter(Name = "GGE_SLOPE_SKEW_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_slope_skew_cal { get; set; }

        /// <summary>
        /// Editable AFC flag. The AFC TRX offset item below is a separate, locked property, and
        /// since both are plain auto-properties, setting this one does not change that one.
        /// </summary>
        [TestParameter(Name = "GGE_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_afc_cal { get; set; }

        /// <summary>
        /// Locked, with DefaultValue False, even though the plain AFC item above is editable.
        /// </summary>
        [TestParameter(Name = "GGE_AFC_TRX_OFFSET_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_afc_trx_offset_cal { get; set; }

        /// <summary>
        /// AGC and AGC W are separate flags; GGE_AGC_W_CAL_ENABLE further down is editable on its
        /// own.
        /// </summary>
        [TestParameter(Name = "GGE_AGC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_agc_cal { get; set; }

        /// <summary>
        /// APC appears in several GGE variants: plain, EDGE, AD6546, OGPC, EDGE OGPC, DC offset,
        /// and two check items. Each is an independent flag, and none declares DependentParameters.
        /// </summary>
        [TestParameter(Name = "GGE_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_apc_cal { get; set; }

        /// <summary>
        /// The EDGE variant of the APC item, editable like the plain one; its own check item is
        /// GGE_EDGE_APC_CHECK_ENABLE.
        /// </summary>
        [TestParameter(Name = "GGE_EDGE_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_edge_apc_cal { get; set; }

        /// <summary>
        /// Locked TXIQ item, set to Configurable = false with DefaultValue False.
        /// </summary>
        [TestParameter(Name = "GGE_TXIQ_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_txiq_cal { get; set; }

        /// <summary>
        /// FHC and TPC subband appear in every technology group except OTHERS, each as its own
        /// property with its own Name prefix.
        /// </summary>
        [TestParameter(Name = "GGE_FHC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_fhc_cal { get; set; }

        [TestParameter(Name = "GGE_TPC_SUBBAND_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_tpc_subband_cal { get; set; }

        [TestParameter(Name = "GGE_AGC_W_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_agc_w_cal { get; set; }

        /// <summary>
        /// The property keeps AD6546 in its name as written. It is locked with DefaultValue False.
        /// </summary>
        [TestParameter(Name = "GGE_AD6546_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_AD6546_apc_cal { get; set; }

        /// <summary>
        /// The two APC check items stay editable, whereas the OGPC APC items just below are locked.
        /// </summary>
        [TestParameter(Name = "GGE_APC_CHECK_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_apc_check { get; set; }

        [TestParameter(Name = "GGE_EDGE_APC_CHECK_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_edge_apc_check { get; set; }

        /// <summary>
        /// The OGPC pair, plain and EDGE, is locked with DefaultValue False.
        /// </summary>
        [TestParameter(Name = "GGE_OGPC_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_OGPC_apc_cal { get; set; }

        [TestParameter(Name = "GGE_EDGE_OGPC_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "False",
           SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_edge_OGPC_apc_cal { get; set; }

        /// <summary>
        /// The DC offset item for APC is editable and stands apart from the APC calibration flag
        /// itself.
        /// </summary>
        [TestParameter(Name = "GGE_APC_DC_OFFSET_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_apc_dc_offset_cal { get; set; }

        /// <summary>
        /// This is the GGE RXD another-port item; WCDMA, LTE and C2K each declare their own
        /// equivalent with a matching Name suffix.
        /// </summary>
        [TestParameter(Name = "GGE_RXD_ANOTHER_PORT_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_rxd_another_port_cal { get; set; }

        /// <summary>
        /// From here to the end of GGE the items are NSFT entries (GMSK, BER, EPSK, list mode);
        /// their Description still reads as a calibration item.
        /// </summary>
        [TestParameter(Name = "GGE_NSFT_GMSK_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_nsft_gmsk { get; set; }

        [TestParameter(Name = "GGE_NSFT_BER_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_nsft_ber { get; set; }

        [TestParameter(Name = "GGE_NSFT_EPSK_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_gge_nsft_epsk { get; set; }

        /// <summary>
        /// The last GGE entry. After it, Names switch to the WCDMA_ prefix.
        /// </summary>
        [TestParameter(Name = "GGE_NSFT_LIST_MODE_ENABLE", Units = "T/F", DefaultValue = "",
          SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
          Description = "Cal Item Enable/Disable")]
        public bool b_gge_nsft_list_mode { get; set; }

        /// <summary>
        /// The WCDMA group runs through WCDMA_NSFT_LIST_MODE_ENABLE. Every flag in it is editable
        /// with an empty DefaultValue; no WCDMA item is locked.
        /// </summary>
        [TestParameter(Name = "WCDMA_TADC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_tadc_cal { get; set; }

        /// <summary>
        /// The DCXO AFC item and the plain AFC item below are two distinct flags; C2K has the same
        /// pair.
        /// </summary>
        [TestParameter(Name = "WCDMA_DCXO_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_dcxo_afc_cal { get; set; }

        [TestParameter(Name = "WCDMA_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_afc_cal { get; set; }

        [TestParameter(Name = "WCDMA_AGC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_agc_cal { get; set; }

        [TestParameter(Name = "WCDMA_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_apc_cal { get; set; }

        [TestParameter(Name = "WCDMA_FHC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_fhc_cal { get; set; }

        [TestParameter(Name = "WCDMA_TPC_SUBBAND_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_tpc_subband_cal { get; set; }

        /// <summary>
        /// This is a check rather than a calibration. It sits next to the RXD another-port
        /// calibration, and C2K uses the same arrangement.
        /// </summary>
        [TestParameter(Name = "WCDMA_RXD_PATHLOSS_CHECK_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_rxd_pathloss_check { get; set; }

        [TestParameter(Name = "WCDMA_RXD_ANOTHER_PORT_CAL_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_rxd_another_port_cal { get; set; }

        /// <summary>
        /// The WCDMA NSFT items (TPC, BER, PRACH, HSDPA, HSUPA, list mode) begin here.
        /// </summary>
        [TestParameter(Name = "WCDMA_NSFT_TPC_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_nsft_tpc { get; set; }

        [TestParameter(Name = "WCDMA_NSFT_BER_ENABLE", Units = "T/F", DefaultValue = "",
           SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
           Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_nsft_ber { get; set; }

        [TestParameter(Name = "WCDMA_NSFT_PRACH_ENABLE", Units = "T/F", DefaultValue = "",
          SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
          Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_nsft_prach { get; set; }

		/// <summary>
		/// Here the property name puts nsft last (b_wcdma_hsdpa_nsft), while the Name reads
		/// WCDMA_NSFT_HSDPA_ENABLE. Searches for the external name must use the Name string.
		/// </summary>
		[TestParameter(Name = "WCDMA_NSFT_HSDPA_ENABLE", Units = "T/F", DefaultValue = "",
			SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
			Description = "Cal Item Enable/Disable")]
		public bool b_wcdma_hsdpa_nsft { get; set; }
        /// <summary>
        /// Same word order difference as HSDPA: the property is b_wcdma_hsupa_nsft and the Name is
        /// WCDMA_NSFT_HSUPA_ENABLE.
        /// </summary>
        [TestParameter(Name = "WCDMA_NSFT_HSUPA_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_hsupa_nsft { get; set; }

        /// <summary>
        /// The property name b_wcdma_list_mode leaves out nsft, which the Name
        /// WCDMA_NSFT_LIST_MODE_ENABLE includes.
        /// </summary>
        [TestParameter(Name = "WCDMA_NSFT_LIST_MODE_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_wcdma_list_mode { get; set; }


        /// <summary>
        /// The TDS group uses Names prefixed TDS_ but properties prefixed b_tda_. Both spellings
        /// must be kept as they are when matching code to stored parameter names.
        /// </summary>
        [TestParameter(Name = "TDS_TADC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_tda_tadc_cal { get; set; }

        [TestParameter(Name = "TDS_CAPID_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_cap_id_cal { get; set; }

        [TestParameter(Name = "TDS_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_afc_cal { get; set; }

        /// <summary>
        /// RX path loss is a calibration item for TDS and LTE. WCDMA and C2K instead carry an RXD
        /// pathloss check.
        /// </summary>
        [TestParameter(Name = "TDS_RX_PATHLOSS_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_rx_path_loss_cal { get; set; }

        /// <summary>
        /// Unlike GGE and WCDMA, TDS has a plain TPC calibration flag alongside the TPC subband one
        /// below.
        /// </summary>
        [TestParameter(Name = "TDS_TPC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_tpc_cal { get; set; }

        [TestParameter(Name = "TDS_TPC_SUBBAND_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_tpc_subband_cal { get; set; }

        [TestParameter(Name = "TDS_FHC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_fhc_cal { get; set; }

        /// <summary>
        /// The TDS NSFT items start here. The two FT variants further down are locked while these
        /// stay editable.
        /// </summary>
        [TestParameter(Name = "TDS_NSFT_TPC_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_nsft_tpc { get; set; }

        [TestParameter(Name = "TDS_NSFT_BER_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_nsft_ber { get; set; }

        /// <summary>
        /// The Name is TDS_NSFT_FT_TPC_ENABLE but the property b_tda_ft_tpc drops nsft. It is
        /// locked with DefaultValue False.
        /// </summary>
        [TestParameter(Name = "TDS_NSFT_FT_TPC_ENABLE", Units = "T/F", DefaultValue = "False",
            SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_ft_tpc { get; set; }

        /// <summary>
        /// Same pattern as FT TPC: locked, DefaultValue False, and the property name omits nsft.
        /// </summary>
        [TestParameter(Name = "TDS_NSFT_FT_BER_ENABLE", Units = "T/F", DefaultValue = "False",
            SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_tda_ft_ber { get; set; }

        /// <summary>
        /// The last TDS entry. The property b_tda_list_mode omits nsft, unlike its Name.
        /// </summary>
        [TestParameter(Name = "TDS_NSFT_LIST_MODE_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_tda_list_mode { get; set; }

        /// <summary>
        /// The LTE group runs through LTE_NSFT_TRADITIONAL_TEST_ENABLE. Every flag in it is
        /// editable with an empty DefaultValue.
        /// </summary>
        [TestParameter(Name = "LTE_TADC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_tadc_cal { get; set; }

        [TestParameter(Name = "LTE_CAPID_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_cap_id_cal { get; set; }

        [TestParameter(Name = "LTE_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_afc_cal { get; set; }

        [TestParameter(Name = "LTE_RX_PATHLOSS_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_rx_path_loss_cal { get; set; }

        [TestParameter(Name = "LTE_TPC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_tpc_cal { get; set; }

        [TestParameter(Name = "LTE_TPC_SUBBAND_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_tpc_subband_cal { get; set; }

        [TestParameter(Name = "LTE_FHC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_fhc_cal { get; set; }

        /// <summary>
        /// This is the general LTE RXD another-port calibration switch. The next two entries carry
        /// main-path and div-path flags, but none of the three attributes declares
        /// DependentParameters.
        /// </summary>
        [TestParameter(Name = "LTE_RXD_ANOTHER_PORT_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_rxd_another_port_cal { get; set; }

        /// <summary>
        /// The main-path flag of the RXD another-port trio. Its property name ends in _enabled,
        /// unlike the other flags.
        /// </summary>
        [TestParameter(Name = "LTE_RXD_ANOTHER_PORT_CAL_MAIN_PATH_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_rxd_another_port_cal_main_path_enabled { get; set; }

        /// <summary>
        /// The div-path counterpart of the flag above, declared in the same way.
        /// </summary>
        [TestParameter(Name = "LTE_RXD_ANOTHER_PORT_CAL_DIV_PATH_ENABLE", Units = "T/F", DefaultValue = "", 
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_rxd_another_port_cal_div_path_enabled { get; set; }

        /// <summary>
        /// The LTE NSFT items begin here and are split into TX and RX rather than by test type.
        /// </summary>
        [TestParameter(Name = "LTE_NSFT_TX_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_nsft_tx { get; set; }

        [TestParameter(Name = "LTE_NSFT_RX_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_lte_nsft_rx { get; set; }

        /// <summary>
        /// The Name is LTE_NSFT_RXD_ANOTHER_PORT_ENABLE, but the property is
        /// b_lte_rxd_another_port_test, so the two differ in wording.
        /// </summary>
        [TestParameter(Name = "LTE_NSFT_RXD_ANOTHER_PORT_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_lte_rxd_another_port_test { get; set; }

        /// <summary>
        /// This is the last LTE flag; the property name b_lte_traditional_nsft shortens the Name's
        /// TRADITIONAL_TEST wording.
        /// </summary>
        [TestParameter(Name = "LTE_NSFT_TRADITIONAL_TEST_ENABLE", Units = "T/F", DefaultValue = "",
        SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
        Description = "Cal Item Enable/Disable")]
        public bool b_lte_traditional_nsft { get; set; }

        /// <summary>
        /// The C2K group runs through C2K_NSFT_EVDO_ENABLE. Its calibration items mirror the WCDMA
        /// set: TADC, DCXO AFC, AFC, AGC, APC, FHC, TPC subband and the RXD entries.
        /// </summary>
        [TestParameter(Name = "C2K_TADC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_tadc_cal { get; set; }

        [TestParameter(Name = "C2K_DCXO_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_dcxo_afc_cal { get; set; }

        [TestParameter(Name = "C2K_AFC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_afc_cal { get; set; }

        [TestParameter(Name = "C2K_AGC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_agc_cal { get; set; }

        [TestParameter(Name = "C2K_APC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_apc_cal { get; set; }

        [TestParameter(Name = "C2K_FHC_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_fhc_cal { get; set; }

        [TestParameter(Name = "C2K_TPC_SUBBAND_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_tpc_subband_cal { get; set; }

        /// <summary>
        /// This check mirrors WCDMA_RXD_PATHLOSS_CHECK_ENABLE, and is followed by an RXD
        /// another-port calibration flag, as in WCDMA.
        /// </summary>
        [TestParameter(Name = "C2K_RXD_PATHLOSS_CHECK_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_rxd_pathloss_check { get; set; }

        [TestParameter(Name = "C2K_RXD_ANOTHER_PORT_CAL_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_rxd_another_port_cal { get; set; }

        /// <summary>
        /// The C2K NSFT items measure TPC and FER, where the other groups use BER.
        /// </summary>
        [TestParameter(Name = "C2K_NSFT_TPC_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_nsft_tpc { get; set; }

        [TestParameter(Name = "C2K_NSFT_FER_ENABLE", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_c2k_nsft_fer { get; set; }

        [TestParameter(Name = "C2K_NSFT_LIST_MODE_ENABLE", Units = "T/F", DefaultValue = "",
         SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
         Description = "Cal Item Enable/Disable")]
        public bool b_c2k_nsft_list_mode { get; set; }

        /// <summary>
        /// The only locked C2K item, with Configurable = false and DefaultValue False.
        /// </summary>
        [TestParameter(Name = "C2K_NSFT_EVDO_ENABLE", Units = "T/F", DefaultValue = "False",
            SiteParameter = false, Configurable = false, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_c2k_evdo_nsft { get; set; }

        /// <summary>
        /// OTHERS_GPS_COCLOCK is the one boolean Name without an _ENABLE suffix, and its property
        /// keeps GPSCOCLOCK in capitals.
        /// </summary>
        [TestParameter(Name = "OTHERS_GPS_COCLOCK", Units = "T/F", DefaultValue = "",
            SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
            Description = "Cal Item Enable/Disable")]
        public bool b_others_GPSCOCLOCK { get; set; }


        /// <summary>
        /// StatusSpec is the only TestSpec this class declares. It is placed in SpecGroup.Status
        /// and uses units P/F rather than T/F.
        /// </summary>
        [TestParameter(Name = "STATUS", Units = "P/F", DefaultValue = "",
        SiteParameter = false, Configurable = true, RequiredInDataContainer = true,
        Description = "Test overall status spec.", SpecGroup = SpecGroup.Status)]
        public BriveDor.TestSpec StatusSpec { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds an instance with no arguments; the body only runs CustomInitialize.
        /// </summary>
        public MtkMetaShareLibraryStartV2Parameters()
        {
            // CustomInitialize is virtual, so a further subclass's override runs here, before that
            // subclass's own constructor body.
            CustomInitialize();
        }

        /// <summary>
        /// Adds no check of its own. Both the result and errorMessage come straight from
        /// TestParameters, so a file name with a wrong extension passes or fails only by base
        /// rules.
        /// </summary>
        protected override ParametersValid AreAllParameterValuesValid(out string errorMessage)
        {
            return (base.AreAllParameterValuesValid(out errorMessage));
        }

        /// <summary>
        /// Serialization constructor required by the Serializable pattern; base(info, context)
        /// restores the stored values before CustomInitialize runs.
        /// </summary>
        public MtkMetaShareLibraryStartV2Parameters(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Runs after base(info, context), so anything CustomInitialize assigns replaces the
            // values just loaded.
            CustomInitialize();
        }

        /// <summary>
        /// Has no body. Both constructors call it, so any default added here would apply to fresh
        /// and deserialized instances alike, and for deserialized ones it would override the stored
        /// value.
        /// </summary>
        protected override void CustomInitialize()
        {

        }

        #endregion

        #region Validations and Cleanups

        /// <summary>
        /// Hands off to the base. No property declared in this class is an array, so there is
        /// nothing extra to resize.
        /// </summary>
        public override void UpdateArraySizes()
        {
            base.UpdateArraySizes();
        }

       /// <summary>
       /// Does not call base.ValidateArraySizes, so the base class's own result plays no part here.
       /// </summary>
       public override bool ValidateArraySizes(out string errorMessage)
        {
            // An empty message goes with the true result below, so callers see no error text.
            errorMessage = string.Empty;
            // Every instance reports valid array sizes, whatever the property values are.
            return (true);
        }

        /// <summary>
        /// Hands off to the base. StatusSpec is the one TestSpec property here for the base to work
        /// on.
        /// </summary>
        protected override void AutoBuildTestSpecMeasCodes()
        {
            base.AutoBuildTestSpecMeasCodes();
        }

        /// <summary>
        /// Limits are left entirely to the base; this class sets none for StatusSpec.
        /// </summary>
        protected override void AutoBuildTestSpecLimits()
        {
            base.AutoBuildTestSpecLimits();
        }

        /// <summary>
        /// Switches nothing off beyond the base's own choice. The locked flags are fixed through
        /// Configurable = false in their attributes, not by this method.
        /// </summary>
        protected override void DisableParametersNotBeingUsed()
        {
            base.DisableParametersNotBeingUsed();
        }

        #endregion
    }
}
