/*
 * Runs a set of test steps against a handset radio through static driver wrappers, and returns
 * each step's result as an int code. Every step follows the same frame: it logs a header, runs its
 * driver work inside a try block, and lets ExceptionHandler turn any exception into a code and a
 * reason. It then passes that code to EvalAndLogResults, which judges it against the step's
 * StatusSpec and writes the final code back, and logs a footer. Shared static state lives in
 * MtkMetaDrivers: the META handle m_hMeta, the calibration config and status, the stop flag, and
 * the WCDMA Ubin on/off flag. The radiated Tx steps stop the radio signal in their catch blocks
 * before the exception is converted. The MtkDriver property creates the COM driver on first use
 * and tries to register its DLLs if creation fails with a COMException.
 */
using System;
using System.Windows.Forms; //to allow for OK/No popup dialog
using System.Diagnostics; // to allow for event trace types
using CSharpMtkMeta;
using QuadaRio;
using Pritatro.DraleBex.Conversions;
using testapplication;
using ZendaZa;
using System.Management;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        /// <summary>
        /// Sub routine to abstract the ugliness of the shared memory init function.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int MtkMetaShareLibraryStartV2_TEST(MtkMetaShareLibraryStartV2Parameters parameters)
        {
            // Stays at the pass value unless the calibration call returns another code or
            // ExceptionHandler replaces it; EvalAndLogResults then overwrites it through its out
            // argument.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            // Left empty on success; ExceptionHandler fills it in the catch block, and it is
            // handed on to EvalAndLogResults as the failure reason.
            string sReason = String.Empty;
            // The header is logged before the try block, so every run gets a header whether or not
            // the calibration start later throws.
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                //Init required variables
                string sIniPath = String.Format(@"{0}\PARAM\{1}", Moto.File.CommonStorageDir, parameters.mtk_cal_ini_file_name);
                // The ini and cfg files both come from the PARAM folder under the common storage
                // directory; only their file names vary, and they are taken from the parameters.
                string sCfgPath = String.Format(@"{0}\PARAM\{1}", Moto.File.CommonStorageDir, parameters.mtk_cal_cfg_file_name);
                // Log and output files go in a per-unit folder numbered m_nDutID + 1. For example,
                // with DUT id 0, base "C:\Log" and prefix "P", this gives C:\Log\1\P_log.txt.
                string sLogPath = String.Format(@"{0}\{1}\{2}_log.txt", MtkMetaDrivers.m_strLogBaseDir, MtkMetaDrivers.m_nDutID + 1, MtkMetaDrivers.m_strLogNamePrefix);
                // Same folder as the log, with an "_MCL.cal" suffix on the shared name prefix
                // instead of "_log.txt".
                string sOutPath = String.Format(@"{0}\{1}\{2}_MCL.cal", MtkMetaDrivers.m_strLogBaseDir, MtkMetaDrivers.m_nDutID + 1, MtkMetaDrivers.m_strLogNamePrefix);
                // Directory path only, ending in a backslash, in the same per-unit folder as the
                // log and output files.
                string sCalResPath = String.Format(@"{0}\{1}\", MtkMetaDrivers.m_strLogBaseDir, MtkMetaDrivers.m_nDutID + 1);
                string sNVRAMPath = "";

                // Built locally and filled field by field, then both stored in
                // MtkMetaDrivers.m_rCommonCfg and passed by ref to the start call.
                MtkMetaDriver.METACalibrationLibrary_COMMON_CFG_TW common_cfg = new MtkMetaDriver.METACalibrationLibrary_COMMON_CFG_TW();

                // Uses the raw DUT id, while the folder names above use the id plus one, so thread
                // 0 writes to folder "1".
                common_cfg.nThreadNumber = MtkMetaDrivers.m_nDutID;
                common_cfg.cfg_path = sCfgPath; // configuration file
                common_cfg.ini_path = sIniPath; // ini file with common settings
                common_cfg.log_path = sLogPath; // log file
                common_cfg.output_path = sOutPath; // output complete file
                common_cfg.cal_result_path = sCalResPath; // cal data directory
                common_cfg.sp_nvram_database_path = sNVRAMPath ; // SP NVRAM Directory. If use, HAVE TO add "_sp"

                common_cfg.i_device_type = 0; //0 = STV3100, 3 = Telegent GENIE 3100
                // Each per-technology device type field below gets the same
                // MtkMetaDrivers.nInstType value, so one instrument type applies to all radio
                // technologies in this run.
                common_cfg.i_device_type = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_wcdma = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_tdscdma = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_lte = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_c2k = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_wcn_bt = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_wcn_wifi = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100
                common_cfg.i_device_type_wcn_gps = MtkMetaDrivers.nInstType;  //0 = STV3100, 3 = Telegent GENIE 3100


                // Taken from the step parameters, so each test plan entry decides whether the
                // tester is reset.
                common_cfg.resetTester = parameters.bTesterReset;

                // Fixed here rather than read from the parameters, so every run uses the same
                // tester RF port.
                common_cfg.i_tester_rf_port = 0;          // tester's RF port, 0: RF port 1, 1: RF port 2

                //Set the calibration items
                common_cfg.ggeCalibrationItems.b_gge_tadc_cal = parameters.b_gge_tadc_cal;
                // Each calibration flag in these blocks is copied unchanged from the parameter of
                // the same name, so the enabled items are decided entirely by the parameters
                // object.
                common_cfg.ggeCalibrationItems.b_gge_cap_id_cal = parameters.b_gge_cap_id_cal;
                common_cfg.ggeCalibrationItems.b_gge_fb_dac_cal = parameters.b_gge_fb_dac_cal;
                common_cfg.ggeCalibrationItems.b_gge_slope_skew_cal = parameters.b_gge_slope_skew_cal;
                common_cfg.ggeCalibrationItems.b_gge_afc_cal = parameters.b_gge_afc_cal;
                common_cfg.ggeCalibrationItems.b_gge_afc_trx_offset_cal = parameters.b_gge_afc_trx_offset_cal;
                common_cfg.ggeCalibrationItems.b_gge_agc_cal = parameters.b_gge_agc_cal;
                common_cfg.ggeCalibrationItems.b_gge_apc_cal = parameters.b_gge_apc_cal;
                common_cfg.ggeCalibrationItems.b_gge_edge_apc_cal = parameters.b_gge_edge_apc_cal;
                common_cfg.ggeCalibrationItems.b_gge_txiq_cal = parameters.b_gge_txiq_cal;
                common_cfg.ggeCalibrationItems.b_gge_fhc_cal = parameters.b_gge_fhc_cal;
                common_cfg.ggeCalibrationItems.b_gge_tpc_subband_cal = parameters.b_gge_tpc_subband_cal;
                common_cfg.ggeCalibrationItems.b_gge_agc_w_cal = parameters.b_gge_agc_w_cal;
                common_cfg.ggeCalibrationItems.b_gge_AD6546_apc_cal = parameters.b_gge_AD6546_apc_cal;
                common_cfg.ggeCalibrationItems.b_gge_apc_check = parameters.b_gge_apc_check;
                common_cfg.ggeCalibrationItems.b_gge_edge_apc_check = parameters.b_gge_edge_apc_check;
                common_cfg.ggeCalibrationItems.b_gge_OGPC_apc_cal = parameters.b_gge_OGPC_apc_cal;
                common_cfg.ggeCalibrationItems.b_gge_edge_OGPC_apc_cal = parameters.b_gge_edge_OGPC_apc_cal;
                common_cfg.ggeCalibrationItems.b_gge_apc_dc_offset_cal = parameters.b_gge_apc_dc_offset_cal;
                common_cfg.ggeCalibrationItems.b_gge_rxd_another_port_cal = parameters.b_gge_rxd_another_port_cal;


                // WCDMA calibration flags, copied one to one like the GGE block above.
                common_cfg.wcdmaCalibrationItems.b_wcdma_tadc_cal = parameters.b_wcdma_tadc_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_dcxo_afc_cal = parameters.b_wcdma_dcxo_afc_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_afc_cal = parameters.b_wcdma_afc_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_agc_cal = parameters.b_wcdma_agc_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_apc_cal = parameters.b_wcdma_apc_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_fhc_cal = parameters.b_wcdma_fhc_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_tpc_subband_cal = parameters.b_wcdma_tpc_subband_cal;
                common_cfg.wcdmaCalibrationItems.b_wcdma_rxd_pathloss_check = parameters.b_wcdma_rxd_pathloss_check;
                common_cfg.wcdmaCalibrationItems.b_wcdma_rxd_another_port_cal = parameters.b_wcdma_rxd_another_port_cal;

                // TD-SCDMA items come from parameters prefixed b_tda_.
                common_cfg.tdscdmaCalibrationItems.b_tda_tadc_cal = parameters.b_tda_tadc_cal;
                common_cfg.tdscdmaCalibrationItems.b_tda_cap_id_cal = parameters.b_tda_cap_id_cal;
                common_cfg.tdscdmaCalibrationItems.b_tda_afc_cal = parameters.b_tda_afc_cal;
                common_cfg.tdscdmaCalibrationItems.b_tda_rx_path_loss_cal = parameters.b_tda_rx_path_loss_cal;
                common_cfg.tdscdmaCalibrationItems.b_tda_tpc_cal = parameters.b_tda_tpc_cal;
                common_cfg.tdscdmaCalibrationItems.b_tda_tpc_subband_cal = parameters.b_tda_tpc_subband_cal;
                common_cfg.tdscdmaCalibrationItems.b_tda_fhc_cal = parameters.b_tda_fhc_cal;

                // LTE calibration flags, including the main and diversity path switches that go
                // with the another-port item.
                common_cfg.lteCalibrationItems.b_lte_tadc_cal = parameters.b_lte_tadc_cal;
                common_cfg.lteCalibrationItems.b_lte_cap_id_cal = parameters.b_lte_cap_id_cal;
                common_cfg.lteCalibrationItems.b_lte_afc_cal = parameters.b_lte_afc_cal;
                common_cfg.lteCalibrationItems.b_lte_rx_path_loss_cal = parameters.b_lte_rx_path_loss_cal;
                common_cfg.lteCalibrationItems.b_lte_tpc_cal = parameters.b_lte_tpc_cal;
                common_cfg.lteCalibrationItems.b_lte_tpc_subband_cal = parameters.b_lte_tpc_subband_cal;
                common_cfg.lteCalibrationItems.b_lte_fhc_cal = parameters.b_lte_fhc_cal;
                common_cfg.lteCalibrationItems.b_lte_rxd_another_port_cal = parameters.b_lte_rxd_another_port_cal;
                common_cfg.lteCalibrationItems.b_lte_rxd_another_port_cal_main_path_enabled = parameters.b_lte_rxd_another_port_cal_main_path_enabled;
                common_cfg.lteCalibrationItems.b_lte_rxd_another_port_cal_div_path_enabled = parameters.b_lte_rxd_another_port_cal_div_path_enabled;

                // C2K calibration flags, copied one to one from the parameters.
                common_cfg.c2kCalibrationItems.b_c2k_tadc_cal = parameters.b_c2k_tadc_cal;
                common_cfg.c2kCalibrationItems.b_c2k_dcxo_afc_cal = parameters.b_c2k_dcxo_afc_cal;
                common_cfg.c2kCalibrationItems.b_c2k_afc_cal = parameters.b_c2k_afc_cal;
                common_cfg.c2kCalibrationItems.b_c2k_agc_cal = parameters.b_c2k_agc_cal;
                common_cfg.c2kCalibrationItems.b_c2k_apc_cal = parameters.b_c2k_apc_cal;
                common_cfg.c2kCalibrationItems.b_c2k_fhc_cal = parameters.b_c2k_fhc_cal;
                common_cfg.c2kCalibrationItems.b_c2k_tpc_subband_cal = parameters.b_c2k_tpc_subband_cal;
                common_cfg.c2kCalibrationItems.b_c2k_rxd_pathloss_check = parameters.b_c2k_rxd_pathloss_check;
                common_cfg.c2kCalibrationItems.b_c2k_rxd_another_port_cal = parameters.b_c2k_rxd_another_port_cal;


                // NSFT test items per technology follow, again copied straight from the parameters
                // with no checks between them.
                common_cfg.ggeNsftItems.b_gge_nsft_gmsk = parameters.b_gge_nsft_gmsk;
                common_cfg.ggeNsftItems.b_gge_nsft_epsk = parameters.b_gge_nsft_epsk;
                common_cfg.ggeNsftItems.b_gge_nsft_ber = parameters.b_gge_nsft_ber;
                common_cfg.ggeNsftItems.b_gge_nsft_list_mode = parameters.b_gge_nsft_list_mode;

                common_cfg.wcdmaNsftItems.b_wcdma_nsft_tpc = parameters.b_wcdma_nsft_tpc;
                common_cfg.wcdmaNsftItems.b_wcdma_nsft_ber = parameters.b_wcdma_nsft_ber;
                common_cfg.wcdmaNsftItems.b_wcdma_nsft_prach = parameters.b_wcdma_nsft_prach;
                common_cfg.wcdmaNsftItems.b_wcdma_hsdpa_nsft = parameters.b_wcdma_hsdpa_nsft;
                common_cfg.wcdmaNsftItems.b_wcdma_hsupa_nsft = parameters.b_wcdma_hsupa_nsft;
                common_cfg.wcdmaNsftItems.b_wcdma_list_mode = parameters.b_wcdma_list_mode;

                common_cfg.tdscdmaNsftItems.b_tda_nsft_ber = parameters.b_tda_nsft_ber;
                common_cfg.tdscdmaNsftItems.b_tda_nsft_tpc = parameters.b_tda_nsft_tpc;
                common_cfg.tdscdmaNsftItems.b_tda_ft_tpc = parameters.b_tda_ft_tpc;
                common_cfg.tdscdmaNsftItems.b_tda_ft_ber = parameters.b_tda_ft_ber;
                common_cfg.tdscdmaNsftItems.b_tda_list_mode = parameters.b_tda_list_mode;

                common_cfg.lteNsftItems.b_lte_nsft_rx = parameters.b_lte_nsft_rx;
                common_cfg.lteNsftItems.b_lte_nsft_tx = parameters.b_lte_nsft_tx;
                common_cfg.lteNsftItems.b_lte_rxd_another_port_test = parameters.b_lte_rxd_another_port_test;
                common_cfg.lteNsftItems.b_lte_traditional_nsft = parameters.b_lte_traditional_nsft;

                common_cfg.c2kNsftItems.b_c2k_nsft_tpc = parameters.b_c2k_nsft_tpc;
                common_cfg.c2kNsftItems.b_c2k_nsft_fer = parameters.b_c2k_nsft_fer;
                common_cfg.c2kNsftItems.b_c2k_nsft_list_mode = parameters.b_c2k_nsft_list_mode;
                common_cfg.c2kNsftItems.b_c2k_evdo_nsft = parameters.b_c2k_evdo_nsft;

                // The GPS co-clock flag comes from the parameters, while the cotms solution value
                // is fixed at 0.
                common_cfg.othersCalibrationItems.b_others_GPSCOCLOCK = parameters.b_others_GPSCOCLOCK;
                common_cfg.othersCalibrationItems.others_cotms_solution = 0;

                // The WCN, utility, TAS and port-search groups below are all hard-set to false,
                // whatever the parameters hold.
                common_cfg.wcnTestItems.b_wcn_bt_test = false;
                common_cfg.wcnTestItems.b_wcn_bt_test = false;
                common_cfg.wcnTestItems.b_wcn_gps_test = false;
                common_cfg.wcnTestItems.b_wcn_wifi_test = false;

                common_cfg.utlitiesCalibrationItems.b_utility_c2k_cableloss = false;
                common_cfg.utlitiesCalibrationItems.b_utility_c2k_goldendata = false;
                common_cfg.utlitiesCalibrationItems.b_utility_gge_cableloss = false;
                common_cfg.utlitiesCalibrationItems.b_utility_gge_goldendata = false;
                common_cfg.utlitiesCalibrationItems.b_utility_lte_cableloss = false;
                common_cfg.utlitiesCalibrationItems.b_utility_lte_goldendata = false;
                common_cfg.utlitiesCalibrationItems.b_utility_tdscdma_cableloss = false;
                common_cfg.utlitiesCalibrationItems.b_utility_tdscdma_goldendata = false;
                common_cfg.utlitiesCalibrationItems.b_utility_wcdma_cableloss = false;
                common_cfg.utlitiesCalibrationItems.b_utility_wcdma_goldendata = false;

                common_cfg.tasTestItems.b_lte_tas_tx_test = false;
                common_cfg.tasTestItems.b_lte_tas_rx_test = false;

                common_cfg.MutiPortSearchItems.b_gge_searchport = false;
                common_cfg.MutiPortSearchItems.b_c2k_searchport = false;
                common_cfg.MutiPortSearchItems.b_lte_searchport = false;
                common_cfg.MutiPortSearchItems.b_tdscdma_searchport = false;
                common_cfg.MutiPortSearchItems.b_wcdma_searchport = false;

                // Stored in shared static state before the start call, so other code reading
                // MtkMetaDrivers.m_rCommonCfg sees this run's settings.
                MtkMetaDrivers.m_rCommonCfg = common_cfg;

                // The test counters and the limit-fail flag are reset before the start call, so a
                // true bLimitFail afterwards reflects this run rather than an earlier one.
                MtkMetaDrivers.testNumber = 1; // We only have one test to calibrate in this example
                MtkMetaDrivers.testCount = 0;
                MtkMetaDrivers.bLimitFail = false;

                // Start the calibration
                MtkMetaDriver.S_METACalibrationLibrary_STATUS_T meta_status = new MtkMetaDriver.S_METACalibrationLibrary_STATUS_T();
                // The status object is published to MtkMetaDrivers.m_Status; the error branch
                // below reads its message buffer from there, not from the local.
                MtkMetaDrivers.m_Status = meta_status;

                MtkMetaDriver.S_CalibrationLibraryCallBackParameter_T cb_para = new MtkMetaDriver.S_CalibrationLibraryCallBackParameter_T();
                // The callback parameter carries a zero object pointer into the library.
                cb_para.pObject = System.IntPtr.Zero;

                // Passes the shared handle, the config, the status, the callback parameter and the
                // shared stop flag by ref. The library's result enum, cast to int, replaces the
                // pass value.
                returnValue = (int)MtkMetaDriver.METACalibrationLibrary_StartWithRetrunedStatusCodeForMultiThreadW2(MtkMetaDrivers.m_hMeta, ref common_cfg, ref meta_status, ref cb_para, ref MtkMetaDrivers.m_nStopFlag);

                // Any result other than SUCCESS is a failure. Both branches throw, so control
                // jumps to the catch block and skips the success log.
                if (returnValue != (int)MtkMetaDriver.E_METACalibrationLibrary_RESULT.E_METACalibrationLibrary_RESULT_SUCCESS)
                {
                    // Calibration Library Limit Fail changes:
                    // MTK abort test when any item is limit fail
                    if (MtkMetaDrivers.bLimitFail)
                    {
                        // A limit failure throws code 1 with an empty message, and the library's
                        // error buffer is not logged on this path.
                        throw new TestApplicationException(1, "", TraceEventType.Error);
                    }
                    else
                    {
                        // Logs the library's error buffer at Information level, then throws -1
                        // carrying the same text so that it becomes the step's fail reason.
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Error:" + MtkMetaDrivers.m_Status.m_cErrorMsgbuf, System.Diagnostics.TraceEventType.Information);
                        throw new TestApplicationException(-1, string.Format("Error: {0}", MtkMetaDrivers.m_Status.m_cErrorMsgbuf), System.Diagnostics.TraceEventType.Error);
                    }

                }

                // Reached only when the start call returned SUCCESS.
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_Start Success.", System.Diagnostics.TraceEventType.Information);

            }//try
            catch (Exception e)
            {
                // Every failure path above ends here; ExceptionHandler maps the exception to the
                // returned code and fills sReason.
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                // Compares the code with parameters.StatusSpec and writes the judged result back
                // into returnValue, which is the value returned below.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            // The footer records the final, judged code, not the raw library result.
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, returnValue.ToString());

            return returnValue;
        }//MtkMetaShareLibraryStartV2_TEST

        /// <summary>
        /// Sub routine to abstract the ugliness of the WCDMA Ubin Setup function.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int MtkMeta_WCDMA_UBin_Setup_TEST(MtkMeta_WCDMA_UBin_SetupParameters parameters)
        {
            // Starts at pass; the no-change path below never alters it, so a request that matches
            // the current mode passes.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            // Filled only by ExceptionHandler when the driver call fails.
            string sReason = String.Empty;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                // Logs the shared flag MtkMetaDrivers.bWcdmaUbinSetup, which records the mode this
                // code last set, before deciding whether to act.
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA Ubin Mode Setup is " + MtkMetaDrivers.bWcdmaUbinSetup.ToString(), TraceEventType.Information);

                // The driver is called only when the request differs from the current state: flag
                // false with Yes means init, and flag true with No means deinit. Flag true with
                // Yes, or false with No, skips the call.
                if ((!MtkMetaDrivers.bWcdmaUbinSetup && parameters.InitOrDeinit == YesNoParameter.Yes) || 
                    (MtkMetaDrivers.bWcdmaUbinSetup && parameters.InitOrDeinit == YesNoParameter.No))
                {
                    // Setup WCDMA Ubin
                    byte nInitSetting = 1;

                    // Yes maps to setting 1 and No to setting 0; both branches assign it, so the
                    // initial value of 1 has no effect on the call.
                    if (parameters.InitOrDeinit == YesNoParameter.Yes)
                    {
                        // WCDMA Ubin Mode Setup on
                        nInitSetting = 1;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA Ubin Mode Setup Init", System.Diagnostics.TraceEventType.Information);
                    }
                    else
                    {
                        // WCDMA Ubin Mode Setup off
                        nInitSetting = 0;
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA Ubin Mode Setup DeInit", System.Diagnostics.TraceEventType.Information);
                    }

                    // Uses the shared META handle and the step's Timeout; the result enum decides
                    // between success and failure.
                    MtkMetaDriver.META_RESULT rs = MtkMetaDriver.META_3Grf_UbinModeSetup_r(MtkMetaDrivers.m_hMeta, parameters.Timeout, nInitSetting);
                    // On failure the error is logged and thrown before the toggle below, so the
                    // shared flag keeps its old value and a later step will try again.
                    if (rs != MtkMetaDriver.META_RESULT.META_SUCCESS)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("WCDMA Ubin Setup Error: {0}", rs.ToString()), System.Diagnostics.TraceEventType.Error);
                        throw new TestApplicationException(-1, string.Format("WCDMA Ubin Setup Error: {0}", rs.ToString()), System.Diagnostics.TraceEventType.Error);
                    }
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA Ubin Setup Success", System.Diagnostics.TraceEventType.Information);

                    // Flipping is correct only because this branch runs just when the flag
                    // disagrees with the request; for example, false with Yes becomes true, which
                    // matches the request.
                    MtkMetaDrivers.bWcdmaUbinSetup = (!MtkMetaDrivers.bWcdmaUbinSetup);
                }
                else
                {
                    // No driver call is made on this path, and returnValue stays at pass.
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA Ubin Setup Mode is already in required", TraceEventType.Information);
                }
            }
            catch (Exception e)
            {
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, returnValue.ToString());


            return returnValue;
        }//MtkMeta_WCDMA_UBin_Setup_TEST

        /// <summary>
        /// Virtualization of the MtkRadiatedGpsGenV2_TEST class.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int MtkRadiatedGpsGenV2_TEST(MtkRadiatedGpsGenV2Parameters parameters)
        {
            // Starts at pass; if no mode branch below runs anything, the step passes without
            // touching the device.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            string sReason = String.Empty;
            // The test name is read once and reused for both the header and the footer.
            string sTestName = parameters.TestName;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName);

            try
            {
                //Set up the connections for the UUT to the instrument & the Mediatek Listing then initialize the WBTSsys handle
                MtkRadiatedGpsGenV2 radiatedGpsGenV2 = new MtkRadiatedGpsGenV2(parameters);
                // The object is constructed in every mode. Test calls Execute, InitDevice calls
                // InitDevice, Test_No_InitDevice calls ExecuteNoInitDevice, and DisableModule
                // calls DisableModule; any other value runs nothing.
                if (parameters.OperatingMode != RadiatedRxParameters.operatingMode.DisableModule)
                {
                    if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    {
                        radiatedGpsGenV2.Execute();
                    }
                    else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.InitDevice)
                    {
                        radiatedGpsGenV2.InitDevice();
                    }
                    else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test_No_InitDevice)
                    {
                        radiatedGpsGenV2.ExecuteNoInitDevice();
                    }
                }
                else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.DisableModule)
                {
                    radiatedGpsGenV2.DisableModule();
                }
            }

            catch (Exception e)
            {
                // Any exception from the constructor or from the chosen mode method becomes the
                // step's code and reason here.
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                // Judges the code against StatusSpec exactly as the other steps do.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName, returnValue.ToString());


            return returnValue;
        }//MtkRadiatedGpsGenV2_TEST

        /// <summary>
        /// Virtualization of the MtkRadiatedLteRxV2_TEST class.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static int MtkRadiatedLteRxV2_TEST(MtkRadiatedLteRxV2Parameters parameters)
        {
            // This step is static, so ExceptionHandler, EvalAndLogResults and the logger it calls
            // must all be usable without an instance.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            string sReason = String.Empty;
            // The test name is captured once and used for both the header and the footer.
            string sTestName = parameters.TestName;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName);

            try
            {
                //Set up the connections for the UUT to the instrument & the Mediatek Listing then initialize the WBTSsys handle
                MtkRadiatedLteRxV2 radiatedLteRxV2 = new MtkRadiatedLteRxV2(parameters);
                // Same mode dispatch as the GPS step: the object is always constructed, only the
                // matching method runs, and an unmatched mode leaves the result at pass.
                if (parameters.OperatingMode != RadiatedRxParameters.operatingMode.DisableModule)
                {
                    if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test)
                    {
                        radiatedLteRxV2.Execute();
                    }
                    else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.InitDevice)
                    {
                        radiatedLteRxV2.InitDevice();
                    }
                    else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.Test_No_InitDevice)
                    {
                        radiatedLteRxV2.ExecuteNoInitDevice();
                    }
                }
                else if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.DisableModule)
                {
                    radiatedLteRxV2.DisableModule();
                }


            }

            catch (Exception e)
            {
                // Converts any exception from construction or from the mode method into the step's
                // code and reason.
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                // The code is judged against the step's StatusSpec and written back before the
                // footer.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName, returnValue.ToString());


            return returnValue;
        }//MtkRadiatedLteRxV2_TEST

        /// <summary>
        /// Virtualization of the MtkRadiatedLteTxV2_TEST class.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int MtkRadiatedLteTxV2_TEST(MtkRadiatedLteTxV2Parameters parameters)
        {
            // Starts at pass; because of the mode check below, only a successful Execute keeps
            // this value.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            string sReason = String.Empty;
            // Name captured once for the header and footer.
            string sTestName = parameters.TestName;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName);

            try
            {
                //Set up the connections for the UUT to the instrument & the Mediatek Listing then initialize the WBTSsys handle
                MtkRadiatedLteTxV2 radiatedLteTxV2 = new MtkRadiatedLteTxV2(parameters);
                // Only Test mode is accepted; any other mode throws InvalidParameterValue, which
                // also passes through the catch block below.
                if (parameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                {
                    radiatedLteTxV2.Execute();
                }
                else
                {
                    // The thrown message includes the rejected mode so the log shows which value
                    // was given.
                    throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, "Invalid operating mode selected for test.  Operating mode selected: " + parameters.OperatingMode, TraceEventType.Error);
                }
            }
            catch (Exception e)
            {
                //Turn off LTE TX to make MTK happy
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Turning off LTE signal", TraceEventType.Information);
                // The catch block stops LTE test mode on every failure, including the invalid-mode
                // throw, before the exception is converted.
                MtkMetaDriver.META_RESULT rs = new MtkMetaDriver.META_RESULT();
                // Uses a fixed 5000 timeout value rather than a step parameter.
                rs = MtkMetaDriver.META_ERf_StopTestMode_r(MtkMetaDrivers.m_hMeta, 5000u);
                // The stop result is only logged; it never changes the code this step returns.
                if (rs != MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    // Logged at Error level, but the step's result still comes from
                    // ExceptionHandler below.
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("Exception caught and Stop LTE Signal Error: {0}", MtkDriver.GetErrorInfo(returnValue)), System.Diagnostics.TraceEventType.Error);
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Exception caught and LTE Signal Stopped successfully.", System.Diagnostics.TraceEventType.Information);
                }

                // The original exception, not the stop result, decides the returned code and the
                // reason.
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName, returnValue.ToString());


            return returnValue;
        }//MtkRadiatedLteTxV2_TEST

        /// <summary>
        /// Virtualization of the MtkRadiatedWCDMATxV2_TEST class.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int MtkRadiatedWCDMATxV2(MtkRadiatedWCDMATxV2Parameters parameters)
        {
            // Stays at pass when the mode is not Test, since no other mode runs any work or
            // throws.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            string sReason = String.Empty;
            // The header uses parameters.TestName directly; this step does not cache the name.
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                //Set up the connections for the UUT to the instrument & the Mediatek Listing then initialize the WBTSsys handle
                MtkRadiatedWCDMATxV2 radiatedWCDMATxV2 = new MtkRadiatedWCDMATxV2(parameters);
                // Only Test mode calls Execute; every other mode constructs the object and then
                // returns without doing anything else.
                if (parameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                {
                    radiatedWCDMATxV2.Execute();
                }
            }
            catch (Exception e)
            {
                // The cleanup below runs for any exception from construction or from Execute.
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Turning off WCDMA signal", TraceEventType.Information);
                MtkMetaDriver.META_RESULT rs = new MtkMetaDriver.META_RESULT();

                // All blocking calls on the shared handle are cancelled first, and then the WCDMA
                // test is stopped using the step's MtkTimeOut cast to uint.
                MtkMetaDriver.META_CancelAllBlockingCall_r(MtkMetaDrivers.m_hMeta);
                rs = MtkMetaDriver.METAAPP_3Grf_StopTest(MtkMetaDrivers.m_hMeta, (uint)parameters.MtkTimeOut);
               
                // The stop result is only logged; the returned code still comes from the
                // exception.
                if (rs != MtkMetaDriver.META_RESULT.META_SUCCESS)
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("Exception caught and Stop WCDMA Signal Error: {0}", MtkDriver.GetErrorInfo(returnValue)), System.Diagnostics.TraceEventType.Error);
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Exception caught and WCDMA Signal Stopped successfully.", System.Diagnostics.TraceEventType.Information);
                }

                // Replaces any value set during cleanup with the code for the original exception.
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, returnValue.ToString());


            return returnValue;
        }//MtkRadiatedWCDMATxV2_TEST

        /// <summary>
        /// Virtualization of the MtkRadiatedWlanTxV2_TEST class.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int MtkRadiatedWlanTxV2_TEST(MtkRadiatedWlanTxV2Parameters parameters)
        {
            // Starts at pass; the catch block reuses this variable for the Wi-Fi off result before
            // ExceptionHandler overwrites it.
            int returnValue = (int)TestApplicationConstants.TEST_PASS;

            //all tests require a fail reason string declared since ExceptionHandler is used to fill it
            string sReason = String.Empty;
            //generates the header of dashes, test name and pdm number for the PCAP log
            string sTestName = parameters.TestName;
            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName);

            try
            {
                //Set up the connections for the UUT to the instrument & the Mediatek Listing then initialize the WBTSsys handle
                MtkRadiatedWlanTxV2 radiatedWlanTxV2 = new MtkRadiatedWlanTxV2(parameters);
                // Only Test mode runs; any other mode throws InvalidParameterValue, which then
                // triggers the Wi-Fi off cleanup in the catch block.
                if (parameters.OperatingMode == RadiatedTxParameters.operatingMode.Test)
                {
                    radiatedWlanTxV2.Execute();
                }
                else
                {
                    // The thrown message names the mode that was rejected.
                    throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, "Invalid operating mode selected for test.  Operating mode selected: " + parameters.OperatingMode, TraceEventType.Error);

                }
            }//try
            catch (Exception e)
            {
                //Turn off Wifi TX to make MTK happy
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Turning off Wifi signal", TraceEventType.Information);
                // The Wi-Fi off result is held in returnValue only long enough to be compared
                // against TEST_PASS and logged.
                returnValue = MtkDriver.SPMetaWlanTxOff();
                // A code other than pass means the transmitter did not stop; this is logged at
                // Error level.
                if (returnValue != (int)TestApplicationConstants.TEST_PASS)
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", string.Format("Exception caught and Stop Wifi Signal Error: {0}", MtkDriver.GetErrorInfo(returnValue)), System.Diagnostics.TraceEventType.Error);
                }
                else
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Exception caught and Wifi Signal Stopped successfully.", System.Diagnostics.TraceEventType.Information);
                }

                // Overwrites the Wi-Fi off code, so the step's result always reflects the original
                // exception.
                returnValue = ExceptionHandler(e, out sReason);
            }

            if (parameters != null)
            {
                // The code is judged against the step's StatusSpec exactly as the other steps do.
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, returnValue, out returnValue, null, sReason);
            }
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, sTestName, returnValue.ToString());


            return returnValue;
        }//MtkRadiatedWlanTxV2_TEST

    
        /// <summary>
        /// MtkDriver class, to interact with the MTK UUT DLL
        /// </summary>
        /// <exception cref="Pritatro.Mediatek.UUT.IMtkUutDriverException">
        ///  When an instance of this class cannot be created
        /// </exception>        
        public static UUT_Driver MtkDriver
        {
            // Creates the driver lazily on first access; later accesses return the cached
            // _MtkDriver without any further checks.
            get
            {

                // Set only when construction fails with a COMException; any other exception type
                // propagates straight to the caller.
                bool needRegister = false;
                // Only the first access, or an access after a failed creation, tries to build the
                // driver.
                if (_MtkDriver == null)
                {
                    try
                    {
                        _MtkDriver = new UUT_Driver();
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        needRegister = true;
                        // Logs a warning and then shows a modal OK box, so the getter blocks until
                        // the operator clicks OK.
                        Testapplication.Logger.LogMessage("MTK Driver Startup", "", "Evritra's MTK driver has not registered its COM DLL yet due to COM exception: "+ex.Message, System.Diagnostics.TraceEventType.Warning);

                        //Show the popup  
                        MessageBox.Show("Evritra's MTK driver has not registered its COM DLL yet probably because this is the first time this SCU device is being used on this test bench.\r\n\r\nClick OK to register the COM DLL on this test bench computer.  Note, this only needs to be done one time."
                            , "Mini-Circuits SCU", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    if (needRegister == true)
                    {
                        string dllName = "Controls.dll";
                        string exeName = "QuadaRio.dll";
                        bool bResult;
                        // Controls.dll is registered first, and QuadaRio.dll only if that
                        // succeeds, so bResult is true only when both registrations worked.
                        bResult = Conversion.RegisterComDLL(dllName);
                        if (bResult == true)
                        {
                            bResult = Conversion.RegisterComDLL(exeName);
                        }
                        if (bResult == true)
                        {
                            Testapplication.Logger.LogMessage("MTK Driver Startup", "", String.Format("Successfully registered all necessary Evritra MTK controller COM DLL '{0}'.", exeName), System.Diagnostics.TraceEventType.Start);
                            // Construction is retried once after registration; a second
                            // COMException from this line is not caught inside the getter.
                            _MtkDriver = new UUT_Driver();
                        }
                        else
                        {
                            // The log names only QuadaRio.dll, even when it was the first
                            // registration that failed.
                            Testapplication.Logger.LogMessage("MTK Driver Startup", "", String.Format("Error registering Evritra MTK controller COM DLL '{0}'.", exeName), System.Diagnostics.TraceEventType.Critical);
                            // Leaves _MtkDriver null, so the next access tries creation and
                            // registration again.
                            throw new TestApplicationException(TestAppErrorCode.MTK_MISSING_COM_DLL, "Init All Meta Handle Error", TraceEventType.Error);
                        }

                    }

                }//if _MtkDriver == null


                // Returns the cached driver; after a COMException it is non-null only if
                // registration and the retry both succeeded.
                return _MtkDriver;
            }//get
        }//MtkDriver
    }//Testapplication_NSFT CLASS
}//BriveDor namespace
