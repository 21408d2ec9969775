using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CSharpMtkMeta
{
    public partial class MtkMetaDriver
    {
        /// <summary>
        /// Status codes returned by the calibration library, grouped by technology and step. Most
        /// groups begin on a multiple of 0x40 (64), so a code's block shows which step reported it.
        /// Numbers are fixed by the library, so never renumber or reorder a member. New members
        /// need an explicit value, or they take the previous value plus one.
        /// </summary>
        public enum E_METACalibrationLibrary_STATUS_CODE
        {
            /// <summary>
            /// Zero is the only general success value. Other codes can be progress markers
            /// (*_START, *_CHECK_START, *_DONE), so callers must not treat every non-zero code as a
            /// failure.
            /// </summary>
            E_METACalibrationLibrary_STATUS_SUCCESS = 0,
            /// <summary>
            /// Codes 0x01 to 0x1D are common to all technologies; technology-specific groups start
            /// at 0x40.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LIB_INIT_FAILED = 0x01,     ///< library init failed
                                                                   /// <summary>
                                                                   /// pointer is NULL or handle is not valid
                                                                   /// </summary>
            E_METACalibrationLibrary_STATUS_INVALID_HANDLE = 0x02,
            /// <summary>
            /// This code and the next two name the library call at whose step the file operation
            /// failed.
            /// </summary>
            E_METACalibrationLibrary_STATUS_CREATE_LOG_FILE_FAILED = 0x03, ///< create log file on Calibration_Create() failed
            E_METACalibrationLibrary_STATUS_CREATE_REPORT_FILE_FAILED = 0x04, ///< create report file on Calibration_Create() failed
            E_METACalibrationLibrary_STATUS_GENERATE_OUTPUT_FILE_FAILED = 0x05, ///< generate output file on Calibration_Done() failed
            E_METACalibrationLibrary_STATUS_CFG_FILE_INVALID = 0x06, ///< cfg file is invalid
            E_METACalibrationLibrary_STATUS_INI_FILE_INVALID = 0x07, ///< ini file is invalid
            E_METACalibrationLibrary_STATUS_GET_NVRAM_RECLEN_FAILED = 0x08, ///< get nvram length failed
            E_METACalibrationLibrary_STATUS_COMPOSE_NVRAM_FAILED = 0x09, ///< compose nvram failed
            E_METACalibrationLibrary_STATUS_WRITE_NVRAM_FAILED = 0x0A, ///< write nvram failed
            E_METACalibrationLibrary_STATUS_WRITE_CAL_FILE_FAILED = 0x0B, ///< write cal file failed
            E_METACalibrationLibrary_STATUS_TESTER_CTRL_FAILED = 0x0C, ///< tester control failed
            E_METACalibrationLibrary_STATUS_TESTER_CTRL_DEINIT_FAILED = 0x0D, ///< tester control deinit failed
            E_METACalibrationLibrary_STATUS_USER_TERMINATED = 0x0E, ///< user terminate
            E_METACalibrationLibrary_STATUS_STOP_RF_FAILED = 0x0F, ///< stop rf failed
            E_METACalibrationLibrary_STATUS_READ_NVRAM_FAILED = 0x10, ///< read nvram failed
            E_METACalibrationLibrary_STATUS_GET_NVRAM_BUFFER_FIELD_FAILED = 0x11, ///< get nvram buffer and field failed
            E_METACalibrationLibrary_STATUS_WCDMA_SET_POWER_CONTROL_MODE_FAILED = 0x12, ///< set power control mode failed
            E_METACalibrationLibrary_STATUS_WCDMA_REPLACE_GAIN_TABLE_FAILED = 0x13, ///< replace gain state power failed
            E_METACalibrationLibrary_STATUS_WCDMA_GET_CAPABILITY_FAILED = 0x14, //wcdma get capability failed
            E_METACalibrationLibrary_STATUS_WCDMA_SET_PA_DRIFT_COMPENSATION_FAILED = 0x15, //Set PA drift compensation failed.
            E_METACalibrationLibrary_STATUS_NOT_SUPPORTED_MATH_MODE = 0x16, //Not supported math mode
            E_METACalibrationLibrary_STATUS_INCONSISTENT_W_CAL_MODE = 0x17, //inconsistent W calibration mode
            E_METACalibrationLibrary_STATUS_GGE_GET_CAPABILITY_FAILED = 0x18, //GGE get capability failed
            E_METACalibrationLibrary_STATUS_TESTER_OCCUPY_HANDLE_FAILED = 0x19, //tester_occupy_handle function failed.
            E_METACalibrationLibrary_STATUS_TESTER_INITIALIZE_FAILED = 0x1A, //tester_initialize function failed.
            E_METACalibrationLibrary_STATUS_TESTER_RESET_FAILED = 0x1B, //tester_reset function failed.
            E_METACalibrationLibrary_STATUS_TESTER_SWITCH_PORT_FAILED = 0x1C,	//tester_select_test_port function failed.

            /// <summary>
            /// 0x1D is the last common code; 0x1E to 0x3F are unassigned.
            /// </summary>
            E_METACalibrationLibrary_STATUS_UNEXPECTED_EXCEPTION = 0x1D, //unexpected error occurred (exception)
            /// <summary>
            /// Start of the WCDMA temperature ADC block at 0x40. A *_START code marks progress, not
            /// a failure.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_START = 0x40, //WCDMA TADC
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_MEASURE_FAILED = 0x41, //measure sensor current temperature failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_GET_NVRAM_RECORD_LENGTH_FAILED = 0x42, //get NVRAM record length failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_COMPOSE_NVRAM_FAILED = 0x43, //compose NVRAM failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0x44, //write initial value to NVRAM failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_WRITE_NVRAM_CAL_DATA_FAILED = 0x45, //write calibrated data to NVRAM failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_INVALID_CURRENT_TEMPERATURE = 0x46, //current temperature is invalid
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_CHECK_START = 0x47, //check ADC value in default temperature
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_CHECK_FAILED = 0x48, //check ADC value out of range
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_DONE = 0x49, //WCDMA TADC done
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_PARSE_CONFIG_FAILED = 0x4A, //Parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_PARSE_INI_FAILED = 0x4B, //Parse initial variables failed
            E_METACalibrationLibrary_STATUS_WCDMA_TADC_INVALID_SENSOR_STATUS = 0x4C, //query sensor status failed

            /// <summary>
            /// The ubin mode codes share the 0x40 block with TADC, after its last code 0x4C.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_UBIN_MODE_INIT_FAILED = 0x4D, //WCDMA ubin mode init function failed
            E_METACalibrationLibrary_STATUS_WCDMA_UBIN_MODE_DEINIT_FAILED = 0x4E, //WCDMA ubin mode deinit function failed

            /// <summary>
            /// WCDMA AFC block at 0x80; only 0x80 to 0x84 are used.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_AFC_START = 0x80, //WCDMA AFC
            E_METACalibrationLibrary_STATUS_WCDMA_AFC_MEASURE_FAILED = 0x81, //AFC measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_AFC_CHECK_START = 0x82, //Check AFC value
            E_METACalibrationLibrary_STATUS_WCDMA_AFC_CHECK_FAILED = 0x83, //AFC check out of range
            E_METACalibrationLibrary_STATUS_WCDMA_AFC_DONE = 0x84, //AFC done

            /// <summary>
            /// WCDMA AGC block at 0xC0. Here the order is START, CHECK_START, DONE, then the
            /// failures.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_START = 0xC0, //WCDMA AGC
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_CHECK_START = 0xC1, //Check AGC value
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_DONE = 0xC2, //AGC done
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_MEASURE_FAILED = 0xC3, //agc measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_CHECK_HIGH_FAILED = 0xC4, //agc check high failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_CHECK_MID_FAILED = 0xC5, //agc check mid failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_CHECK_LOW_FAILED = 0xC6, //agc check low failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_CHECK_LNA_MODE_FAILED = 0xC7, //agc check lna mode failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_WRITE_INIT_VALUE_FAILED = 0xC8, //agc write initial value failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_WRITE_CAL_DATA_FAILED = 0xC9, //agc write calibration data failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_PARSE_CONFIG_FAILED = 0xCA, //Parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_TESTER_PRESETTING_FAILED = 0xCB, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_TESTER_CHANGE_BAND_FAILED = 0xCC, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_TESTER_CHANGE_CHANNEL_FAILED = 0xCD, //open loop tester set channel failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_TESTER_CHANGE_POWER_FAILED = 0xCE, //open loop tester set power failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_GAIN_OFFSET_OVERFLOW = 0xCF, //agc gain offset overflow
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_SET_GAIN_OFFSET_FAILED = 0xD0, //Set Gain Offset failed.
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_SET_ANTENNA_PATH_FAILED = 0xD1, //Set Rx Antenna Path failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_GET_TEMP_INFO_FAILED = 0xD2, //agc get temperature information failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_GET_GAIN_OFFSET_FAILED = 0xD3, //Get Gain Offset failed.
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_PARSE_INIT_VALUE_FAILED = 0xD4, //agc write initial value failed
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_OUT_OF_RANGE = 0xD5, //agc result out of range
            E_METACalibrationLibrary_STATUS_WCDMA_AGC_EVALUATE_RESULT_FAILED = 0xD6, //Evaluate AGC Result Failed

            /// <summary>
            /// The WCDMA APC block starts at 0x100 and runs through 0x128, past one 0x40 step.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_APC_START = 0x100, //WCDMA APC
            E_METACalibrationLibrary_STATUS_WCDMA_APC_CHECK_START = 0x101, //Check APC value
            E_METACalibrationLibrary_STATUS_WCDMA_APC_DONE = 0x102, //APC done
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_OUT_OF_RANGE = 0x103, //apc coupler out of range
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_GAIN_PING_PONG_DETECTED = 0x104, //Pa gain ping pong detected
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_GAIN_CAL_EXCEEDS_MAX_ITERATION = 0x105, //pa gain cal exceede max iteration
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0x106, //apc pa out of range
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0x107, //apc coupler out of range
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SET_PA_OCT_LEVEL_CONTROL_TO_TARGET_FAILED = 0x108, //apc set pa level control to target pa failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SET_COMPENSATION_TO_TARGET_FAILED = 0x109, //apc set temperature compensation value to target failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_DETECTOR_MEASUREMENT_FAILED = 0x10A, //apc detector measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_DUT_TX_FAILED = 0x10B, //apc tx dut failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_GAIN_CHECK_FAILED = 0x10C, //apc check pa gain failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_CHECK_FAILED = 0x10D, //apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0x10E, //apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0x10F, //apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_INIT_TX_MEASUREMENT_FAILED = 0x110, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_FETCH_TX_MEASUREMENT_FAILED = 0x111, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_CAL_INIT_TX_MEASUREMENT_FAILED = 0x112, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_CAL_DUT_TX_FAILED = 0x113, //apc DUT tx failed in pa cal
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PA_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x114, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_CAL_INIT_TX_MEASUREMENT_FAILED = 0x115, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_CAL_DUT_TX_FAILED = 0x116, //apc DUT tx failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x117, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SUBBAND_CAL_INIT_TX_MEASUREMENT_FAILED = 0x118, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SUBBAND_CAL_DUT_TX_FAILED = 0x119, //apc DUT tx failed in subband cal
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SUBBAND_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x11A, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_COUPLER_LOSS_CAL_DETECTOR_MEASUREMENT_FAILED = 0x11B, //apc detector measurement failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SUBBAND_CAL_DETECTOR_MEASUREMENT_FAILED = 0x11C, //apc detector measurement failed in subband cal
            E_METACalibrationLibrary_STATUS_WCDMA_APC_WRITE_INIT_VALUE_FAILED = 0x11D, //apc write initial value failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_WRITE_CAL_DATA_FAILED = 0x11E, //apc write calibration data failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PARSE_CONFIG_FAILED = 0x11F, //Parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_TESTER_PRESETTING_FAILED = 0x120, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_TESTER_CHANGE_BAND_FAILED = 0x121, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_TESTER_CHANGE_EXPECTED_POWER_IN_PA_GAIN_CAL_FAILED = 0x122, //open loop tester set expected power in PA gain cal failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_TESTER_CHANGE_EXPECTED_POWER_IN_SUBBAND_CAL_FAILED = 0x123, //open loop tester set expected power in subband cal failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_TESTER_CHANGE_EXPECTED_POWER_IN_COUPLER_LOSS_CAL_FAILED = 0x124, //open loop tester set expected power in coupler loss cal failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_SET_FIX_PGA_TYPE_FAILED = 0x125, //apc set fix PGA type failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_OUT_OF_RANGE = 0x126, //apc out of range
            E_METACalibrationLibrary_STATUS_WCDMA_APC_PARSE_INIT_VALUE_FAILED = 0x127, //apc write initial value failed
            E_METACalibrationLibrary_STATUS_WCDMA_APC_EVALUATE_RESULT_FAILED = 0x128, //Evaluate APC Result Failed

            /// <summary>
            /// WCDMA FHC block at 0x140; its codes mirror the AGC and APC check and write failures.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_START = 0x140, //WCDMA FHC
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_START_FAILED = 0x141, //start failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_QUERY_FAILED = 0x142, //query failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_CHECK_FAILED = 0x143, //check failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_DONE = 0x144, //done
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_CHECK_HIGH_FAILED = 0x145, //agc check high failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_CHECK_MID_FAILED = 0x146, //agc check mid failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_CHECK_LOW_FAILED = 0x147, //agc check low failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_LNA_MODE_CHECK_FAILED = 0x148, //agc lna mode check failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_PA_GAIN_CHECK_FAILED = 0x149, //apc check pa gain failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_COUPLER_LOSS_CHECK_FAILED = 0x14A, //apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0x14B, //apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0x14C, //apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_WRITE_INIT_VALUE_FAILED = 0x14D, //agc initial value write failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_WRITE_INIT_VALUE_FAILED = 0x14E, //apc initial value write failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_WRITE_CAL_DATA_FAILED = 0x14F, //agc calibration data write failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_WRITE_CAL_DATA_FAILED = 0x150, //apc calibration data write failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_PARSE_CONFIG_FAILED = 0x151, //agc parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_PARSE_CONFIG_FAILED = 0x152, //apc parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_PARSE_CONFIG_FAILED = 0x153, //Parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_TESTER_PRESETTING_FAILED = 0x154, //FHC tester set failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_WRITE_CAL_DATA_FAILED = 0x155, //fhc write calibration data failed
            /// <summary>
            /// The existing comment gives the limit of 10 RFIDs; the check itself is done inside
            /// the library.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_CHECK_MAX_SUPPORT_BAND_FAILED = 0x156, //The maximum number of RFIDs supported in FHC is 10.
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_AGC_PARSE_INIT_VALUE_FAILED = 0x157, //agc parse initial value failed
            E_METACalibrationLibrary_STATUS_WCDMA_FHC_APC_PARSE_INIT_VALUE_FAILED = 0x158, //apc parse initial value failed

            /// <summary>
            /// WCDMA NSFT block at 0x180.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_START = 0x180, //WCDMA NSFT
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TARGET_START_FAILED = 0x181, //target start failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TARGET_STOP_FAILED = 0x182, //target stop failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TX_MEASURE_FAILED = 0x183, //tx measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_BER_MEASURE_FAILED = 0x184, //ber measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_CHECK_FAILED = 0x185, //check failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_DONE = 0x186, //done
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_CONFIG_DUT_TPC_ALGO_FAILED = 0x187, //Config DUT TPC alog failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TX_TEST_MAX_POWER_FAILED = 0x188, //Maximum power test failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TX_TEST_MIN_POWER_FAILED = 0x189, //Minimum power test failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TX_TEST_ILPC_FAILED = 0x18A, //ILPC test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_BER_TEST_FAILED = 0x18B, //wcdma nsft ber test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_DUT_OPEN_LOOP_POWER_CONTROL_FAILED = 0x18C, //wcdma nsft dut open loop power control failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_DUT_OPEN_LOOP_POWER_TEST_FAILED = 0x18D, //wcdma nsft DUT open loop power test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_PARSE_CONFIG_FAILED = 0x18E, //Parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TESTER_PRESETTING_IN_SYNC_TEST_FAILED = 0x18F, //set wcdma tester presetting in sync test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TESTER_PRESETTING_IN_PRACH_TEST_FAILED = 0x190, //set wcdma tester presetting in PRACH test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TESTER_TESTCASE_SETTING_IN_SYNC_TEST_FAILED = 0x191, //set wcdma tester test case in sync test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_TESTER_TESTCASE_SETTING_IN_PRACH_TEST_FAILED = 0x192, //set wcdma tester test case in PRACH test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_NSFT_NOT_SUPPORTED_BAND = 0x193, //WCDMA NSFT Not Supported band.

            /// <summary>
            /// HSDPA NSFT block at 0x1C0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_HSDPA_NSFT_START = 0x1C0, //WCDMA HSDPA NSFT
            E_METACalibrationLibrary_STATUS_WCDMA_HSDPA_NSFT_TARGET_START_FAILED = 0x1C1, //WCDMA HSDPA NSFT target start failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSDPA_NSFT_TARGET_STOP_FAILED = 0x1C2, //WCDMA HSDPA NSFT target stop failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSDPA_NSFT_TX_MEASURE_FAILED = 0x1C3, //WCDMA HSDPA NSFT tx mearsurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSDPA_NSFT_CHECK_FAILED = 0x1C4, //WCDMA HSDPA NSFT check failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSDPA_NSFT_DONE = 0x1C5, //WCDMA HSDPA NSFT done

            /// <summary>
            /// HSUPA NSFT block at 0x200.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_HSUPA_NSFT_START = 0x200, //WCDMA HSUPA NSFT
            E_METACalibrationLibrary_STATUS_WCDMA_HSUPA_NSFT_TARGET_START_FAILED = 0x201, //WCDMA HSUPA NSFT target start failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSUPA_NSFT_TARGET_STOP_FAILED = 0x202, //WCDMA HSUPA NSFT target stop failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSUPA_NSFT_TX_MEASURE_FAILED = 0x203, //WCDMA HSUPA NSFT tx mearsurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSUPA_NSFT_CHECK_FAILED = 0x204, //WCDMA HSUPA NSFT check failed
            E_METACalibrationLibrary_STATUS_WCDMA_HSUPA_NSFT_DONE = 0x205, //WCDMA HSUPA NSFT done

            /// <summary>
            /// WCDMA DCXO AFC block at 0x240.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_START = 0x240, //WCDMA DCXO AFC
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_DONE = 0x241, //WCDMA DCXO AFC done
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_CHECK_FAILED = 0x242, //WCDMA DCXO AFC check failed
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_MEASURE_FAILED = 0x243, //WCDMA DCXO AFC measure failed
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_GET_MAX_CAPID_FAILED = 0x244, //WCDMA DCXO AFC get max cap id failed
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_BINARY_SEARCH_FAILED = 0x245, //WCDMA DCXO AFC binary search failed
            E_METACalibrationLibrary_STATUS_WCDMA_DCXO_AFC_SET_CAPID_FAILED = 0x246, //WCDMA DCXO AFC set cap id failed

            /// <summary>
            /// TD-SCDMA common codes at 0x280, ahead of its per-step blocks.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_INIT_RF_FAILED = 0x280, //Initialize RF failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_DUT_CONTROL_FAILED = 0x281, //DUT control without tester failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_LOAD_LIBRARY_FAILED = 0x282, //Load CTT library failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_GET_CAPABILITY_FAILED = 0x283, //Get Capability failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_UBIN_MODE_INIT_FAILED = 0x284, //TDSCDMA ubin mode init function failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_UBIN_MODE_DEINIT_FAILED = 0x285, //TDSCDMA ubin mode deinit function failed
            /// <summary>
            /// The TD-SCDMA TADC block at 0x2C0 mirrors the WCDMA TADC layout, offset by 0x280.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_START = 0x2C0, //TDSCDMA TADC
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_MEASURE_FAILED = 0x2C1, //measure sensor current temperature failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_GET_NVRAM_RECORD_LENGTH_FAILED = 0x2C2, //get NVRAM record length failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_COMPOSE_NVRAM_FAILED = 0x2C3, //compose NVRAM failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0x2C4, //write initial value to NVRAM failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_WRITE_NVRAM_CAL_DATA_FAILED = 0x2C5, //write calibrated data to NVRAM failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_INVALID_CURRENT_TEMPERATURE = 0x2C6, //current temperature is invalid
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_CHECK_START = 0x2C7, //check ADC value in default temperature
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_CHECK_FAILED = 0x2C8, //check ADC value out of range
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_DONE = 0x2C9, //TDSCDMA TADC done
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_PARSE_CONFIG_FAILED = 0x2CA, //Parse config failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_PARSE_INI_FAILED = 0x2CB, //Parse initial value failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_TADC_INVALID_SENSOR_STATUS = 0x2CC, //query sensor status failed
            /// <summary>
            /// TD-SCDMA AFC block at 0x300.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_AFC_START = 0x300, //TDSCDMA AFC
            E_METACalibrationLibrary_STATUS_TDSCDMA_AFC_MEASURE_FAILED = 0x301, //AFC measurement failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_AFC_CHECK_START = 0x302, //Check AFC value
            E_METACalibrationLibrary_STATUS_TDSCDMA_AFC_CHECK_FAILED = 0x303, //AFC value out of range
            E_METACalibrationLibrary_STATUS_TDSCDMA_AFC_DONE = 0x304, //Complete AFC

            /// <summary>
            /// TD-SCDMA AGC block at 0x340. This one has a separate CHECK_DONE code (0x344) as well
            /// as DONE (0x345).
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_START = 0x340, //TDSCDMA AGC
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_MEASURE_FAILED = 0x341, //measure AGC index failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_CHECK_START = 0x342, //Check AGC value
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_CHECK_FAILED = 0x343, //AGC value out of range
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_CHECK_DONE = 0x344, //Check AGC done
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_DONE = 0x345, //Complete AGC
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_PARSE_CONFIG_FAILED = 0x346, //Parse config failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_PARSE_INI_FAILED = 0x347, //Parse ini failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_AGC_GET_CAL_INFO_FAILED = 0x348, //Get AGC calibration information failed

            /// <summary>
            /// TD-SCDMA APC starts at 0x365, inside the 0x340 block after the AGC codes (last
            /// 0x348), not on a 0x40 boundary.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_START = 0x365, //TDSCDMA APC
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_MEASURE_FAILED = 0x366, //measurement failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_CHECK_START = 0x367, //check result
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_CHECK_FAILED = 0x368, //value out of range
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_INVALID_PA_MODE_CAL_NUM = 0x369, //Invalid PA mode cal. Number
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_DONE = 0x36A, //TDSCDMA APC done
            E_METACalibrationLibrary_STATUS_TDSCDMA_APC_PD_MEASURE_FAILED = 0x36B, // Power detector measurement failed

            /// <summary>
            /// TD-SCDMA NSFT at 0x3C0. FT codes 0x3C8 to 0x3CA share this block.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_START = 0x3C0, //TDSCDMA NSFT
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_TARGET_START_FAILED = 0x3C1, //target start failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_TARGET_STOP_FAILED = 0x3C2, //target stop failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_TX_MEASURE_FAILED = 0x3C3, //tx measurement failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_BER_MEASURE_FAILED = 0x3C4, //fer measurement failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_CHECK_FAILED = 0x3C5, //check failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_RSCP_MEASURE_FAILED = 0x3C6, //rscp measurement failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_DONE = 0x3C7, //done
            E_METACalibrationLibrary_STATUS_TDSCDMA_FT_START = 0x3C8, //TDSCDMA FT
            E_METACalibrationLibrary_STATUS_TDSCDMA_FT_DONE = 0x3C9, //TDSCDMA FT done
            E_METACalibrationLibrary_STATUS_TDSCDMA_FT_CHECK_FAILED = 0x3CA, //Tx Power check failed

            /// <summary>
            /// TD-SCDMA FHC block at 0x400.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_FHC_START = 0x400, //TDSCDMA FHC
            E_METACalibrationLibrary_STATUS_TDSCDMA_FHC_START_FAILED = 0x401, //start failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_FHC_QUERY_FAILED = 0x402, //read failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_FHC_CHECK_FAILED = 0x403, //query faield
            E_METACalibrationLibrary_STATUS_TDSCDMA_FHC_DONE = 0x404, //Done

            /// <summary>
            /// TD-SCDMA capacitor id block at 0x440.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_CAP_ID_START = 0x440, //TDSCDMA capacitor id search
            E_METACalibrationLibrary_STATUS_TDSCDMA_CAP_ID_DONE = 0x441, //Complete
            E_METACalibrationLibrary_STATUS_TDSCDMA_CAP_CHECK_FAILED = 0x442, //check supported band failed.

            /// <summary>
            /// GSM AFC block at 0x480.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_AFC_START = 0x480, //GSM AFC
            E_METACalibrationLibrary_STATUS_GSM_AFC_MEASURE_FAILED = 0x481, //AFC measurement failed
            E_METACalibrationLibrary_STATUS_GSM_AFC_CHECK_START = 0x482, //Check AFC value
            E_METACalibrationLibrary_STATUS_GSM_AFC_CHECK_FAILED = 0x483, //AFC check failed
            E_METACalibrationLibrary_STATUS_GSM_AFC_DONE = 0x484, //AFC Done

            /// <summary>
            /// Extra GSM AFC failures continue from 0x485, after AFC_DONE.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_AFC_GET_CAPIBILITY3_FAILED = 0x485, //Get calibration capibility3 failed
            E_METACalibrationLibrary_STATUS_GSM_AFC_GET_TD_LID_LEN_FAILED = 0x486, //Get traveling data length failed
            E_METACalibrationLibrary_STATUS_GSM_AFC_COMPOSE_TD_FAILED = 0x487, //Compose traveling data failed
            E_METACalibrationLibrary_STATUS_GSM_AFC_LOW_HIGH_BAND_SWITCH_FAILED = 0x488, //Low high band switch failed.

            /// <summary>
            /// GSM AGC block at 0x4C0, running through 0x4D5.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_AGC_START = 0x4C0, //GSM AGC
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_START = 0x4C1, //Check AGC value
            E_METACalibrationLibrary_STATUS_GSM_AGC_DONE = 0x4C2, //AGC done
            E_METACalibrationLibrary_STATUS_GSM_AGC_MEASURE_FAILED = 0x4C3, //agc measurement failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_HIGH_FAILED = 0x4C4, //agc check high failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_MID_FAILED = 0x4C5, //agc check mid failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_LOW_FAILED = 0x4C6, //agc check low failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_LNA_MODE_FAILED = 0x4C7, //agc check lna mode failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WRITE_CAL_DATA_FAILED = 0x4C8, //agc write calibration data failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_PARSE_INIT_FAILED = 0x4C9, //parse initial value failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_PARSE_CONFIG_FAILED = 0x4CA, //Parse config failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_TESTER_PRESETTING_FAILED = 0x4CB, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_TESTER_CHANGE_BAND_FAILED = 0x4CC, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_TESTER_CHANGE_CHANNEL_FAILED = 0x4CD, //open loop tester set channel failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_TESTER_CHANGE_POWER_FAILED = 0x4CE, //open loop tester set power failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_GAIN_OFFSET_OVERFLOW = 0x4CF, //agc gain offset overflow
            E_METACalibrationLibrary_STATUS_GSM_AGC_LOW_HIGH_BAND_SWITCH_FAILED = 0x4D0, //agc low high band switch failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_MIDDLE_SAWLESS_FAILED = 0x4D1, //agc check middle sawless failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_ELNA_HIGH_FAILED = 0x4D2, //agc check eLNA high failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_ELNA_BYPASS_LOW_FAILED = 0x4D3, //agc check eLNA bypass low failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_CHECK_FAILED = 0x4D4, //agc check failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_GET_CAL_SEQ_INFO_FAILED = 0x4D5, //agc get calibration sequence information

            /// <summary>
            /// GSM APC block at 0x500. Offsets 0x00 to 0x24 match the WCDMA APC layout at 0x100.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_APC_START = 0x500, //GSM APC
            E_METACalibrationLibrary_STATUS_GSM_APC_CHECK_START = 0x501, //Check APC value
            E_METACalibrationLibrary_STATUS_GSM_APC_DONE = 0x502, //APC done
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_OUT_OF_RANGE = 0x503,//apc coupler out of range
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_GAIN_PING_PONG_DETECTED = 0x504,//Pa gain ping pong detected
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_GAIN_CAL_EXCEEDS_MAX_ITERATION = 0x505,//pa gain cal exceede max iteration
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0x506,//apc pa out of range
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0x507,//apc coupler out of range
            E_METACalibrationLibrary_STATUS_GSM_APC_SET_PA_OCT_LEVEL_CONTROL_TO_TARGET_FAILED = 0x508,//apc set pa level control to target pa failed
            E_METACalibrationLibrary_STATUS_GSM_APC_SET_COMPENSATION_TO_TARGET_FAILED = 0x509,//apc set temperature compensation value to target failed
            E_METACalibrationLibrary_STATUS_GSM_APC_DETECTOR_MEASUREMENT_FAILED = 0x50A,//apc detector measurement failed
            E_METACalibrationLibrary_STATUS_GSM_APC_DUT_TX_FAILED = 0x50B,//apc tx dut failed
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_GAIN_CHECK_FAILED = 0x50C,//apc check pa gain failed
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_CHECK_FAILED = 0x50D,//apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0x50E,//apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0x50F,//apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_GSM_APC_INIT_TX_MEASUREMENT_FAILED = 0x510,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_GSM_APC_FETCH_TX_MEASUREMENT_FAILED = 0x511,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_CAL_INIT_TX_MEASUREMENT_FAILED = 0x512,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_CAL_DUT_TX_FAILED = 0x513,//apc DUT tx failed in pa cal
            E_METACalibrationLibrary_STATUS_GSM_APC_PA_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x514,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_CAL_INIT_TX_MEASUREMENT_FAILED = 0x515,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_CAL_DUT_TX_FAILED = 0x516,//apc DUT tx failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x517,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_GSM_APC_SUBBAND_CAL_INIT_TX_MEASUREMENT_FAILED = 0x518,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_GSM_APC_SUBBAND_CAL_DUT_TX_FAILED = 0x519,//apc DUT tx failed in subband cal
            E_METACalibrationLibrary_STATUS_GSM_APC_SUBBAND_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x51A,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_GSM_APC_COUPLER_LOSS_CAL_DETECTOR_MEASUREMENT_FAILED = 0x51B,//apc detector measurement failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_GSM_APC_SUBBAND_CAL_DETECTOR_MEASUREMENT_FAILED = 0x51C,//apc detector measurement failed in subband cal
            E_METACalibrationLibrary_STATUS_GSM_APC_WRITE_INIT_VALUE_FAILED = 0x51D,//apc write initial value failed
            E_METACalibrationLibrary_STATUS_GSM_APC_WRITE_CAL_DATA_FAILED = 0x51E,//apc write calibration data failed
            E_METACalibrationLibrary_STATUS_GSM_APC_PARSE_CONFIG_FAILED = 0x51F, //Parse config failed
            E_METACalibrationLibrary_STATUS_GSM_APC_TESTER_PRESETTING_FAILED = 0x520, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_GSM_APC_TESTER_CHANGE_BAND_FAILED = 0x521, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_GSM_APC_TESTER_CHANGE_EXPECTED_POWER_IN_PA_GAIN_CAL_FAILED = 0x522, //open loop tester set expected power in PA gain cal failed
            E_METACalibrationLibrary_STATUS_GSM_APC_TESTER_CHANGE_EXPECTED_POWER_IN_SUBBAND_CAL_FAILED = 0x523, //open loop tester set expected power in subband cal failed
            E_METACalibrationLibrary_STATUS_GSM_APC_TESTER_CHANGE_EXPECTED_POWER_IN_COUPLER_LOSS_CAL_FAILED = 0x524, //open loop tester set expected power in coupler loss cal failed
            E_METACalibrationLibrary_STATUS_GSM_APC_LOW_HIGH_BAND_SWITCH_FAILED = 0x525, //apc low high band switch failed
            E_METACalibrationLibrary_STATUS_GSM_APC_POWER_CHECK_FAILED = 0x526, //apc power check failed
            E_METACalibrationLibrary_STATUS_GSM_APC_POWER_CAL_EXCEEDS_MAX_ITERATION = 0x527,//apc power cal exceede max iteration
            E_METACalibrationLibrary_STATUS_GSM_APC_SET_PCL_DAC_TO_TARGET_FAILED = 0x528, //apc set pcl dac to target failed
            E_METACalibrationLibrary_STATUS_GSM_APC_GET_TEMP_INFO_FAILED = 0x529, //apc get temperature information failed
            E_METACalibrationLibrary_STATUS_GSM_APC_MEASUREMENT_STEP_EXCEED_MAXIMUM = 0x52A, //measurement step exede maximum
            E_METACalibrationLibrary_STATUS_GSM_APC_DAC_VALUE_OUT_OF_RANGE = 0x52B, //apc dac value out of range
            E_METACalibrationLibrary_STATUS_GSM_APC_WEIGHTING_VALUE_OUT_OF_RANGE = 0x52C, //dac and pa temperature weighting value out of range

            /// <summary>
            /// GSM OGPC block at 0x540.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_OGPC_APC_START = 0x540, //GSM OGPC
            E_METACalibrationLibrary_STATUS_GSM_OGPC_APC_DONE = 0x541, //OGPC done
            E_METACalibrationLibrary_STATUS_GSM_OGPC_CSYPP_FAILED = 0x542, //OGPC CSYPP failed
            E_METACalibrationLibrary_STATUS_GSM_OGPC_CSINT_FAILED = 0x543, //OGPC CSINT failed
            E_METACalibrationLibrary_STATUS_GSM_OGPC_LINEAR_INT_FAILED = 0x544, //OGPC linear interpolation failed

            /// <summary>
            /// GSM APC DC offset block at 0x580. Its comments repeat the plain APC text, but the
            /// numbers are distinct.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_START = 0x580, //GSM APC
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_DONE = 0x581, //APC done
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_INIT_FAILED = 0x582,//APC DC Offset INIT failed
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_CONFIG_FAILED = 0x583,//APC DC Offset CONFIG failed
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_WRITE_CAL_FAILED = 0x584,//APC DC Offset Write Cal failed
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_POWER_CHECK_FAILED = 0x585,//APC power check failed
            E_METACalibrationLibrary_STATUS_GSM_APC_DC_OFFSET_LOW_HIGH_BAND_SWITCH_FAILED = 0x586,//APC low high band switch failed

            /// <summary>
            /// EDGE APC block at 0x5C0, following the GSM APC layout offset by 0xC0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_EDGE_APC_START = 0x5C0, //EDGE APC
            E_METACalibrationLibrary_STATUS_EDGE_APC_CHECK_START = 0x5C1, //Check APC value
            E_METACalibrationLibrary_STATUS_EDGE_APC_DONE = 0x5C2, //APC done
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_OUT_OF_RANGE = 0x5C3,//apc coupler out of range
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_GAIN_PING_PONG_DETECTED = 0x5C4,//Pa gain ping pong detected
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_GAIN_CAL_EXCEEDS_MAX_ITERATION = 0x5C5,//pa gain cal exceede max iteration
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0x5C6,//apc pa out of range
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0x5C7,//apc coupler out of range
            E_METACalibrationLibrary_STATUS_EDGE_APC_SET_PA_OCT_LEVEL_CONTROL_TO_TARGET_FAILED = 0x5C8,//apc set pa level control to target pa failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_SET_COMPENSATION_TO_TARGET_FAILED = 0x5C9,//apc set temperature compensation value to target failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_DETECTOR_MEASUREMENT_FAILED = 0x5CA,//apc detector measurement failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_DUT_TX_FAILED = 0x5CB,//apc tx dut failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_GAIN_CHECK_FAILED = 0x5CC,//apc check pa gain failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_CHECK_FAILED = 0x5CD,//apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0x5CE,//apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0x5CF,//apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_INIT_TX_MEASUREMENT_FAILED = 0x5D0,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_FETCH_TX_MEASUREMENT_FAILED = 0x5D1,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_CAL_INIT_TX_MEASUREMENT_FAILED = 0x5D2,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_CAL_DUT_TX_FAILED = 0x5D3,//apc DUT tx failed in pa cal
            E_METACalibrationLibrary_STATUS_EDGE_APC_PA_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x5D4,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_CAL_INIT_TX_MEASUREMENT_FAILED = 0x5D5,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_CAL_DUT_TX_FAILED = 0x5D6,//apc DUT tx failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x5D7,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_SUBBAND_CAL_INIT_TX_MEASUREMENT_FAILED = 0x5D8,//apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_SUBBAND_CAL_DUT_TX_FAILED = 0x5D9,//apc DUT tx failed in subband cal
            E_METACalibrationLibrary_STATUS_EDGE_APC_SUBBAND_CAL_FETCH_TX_MEASUREMENT_FAILED = 0x5DA,//apc fetch power failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_COUPLER_LOSS_CAL_DETECTOR_MEASUREMENT_FAILED = 0x5DB,//apc detector measurement failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_EDGE_APC_SUBBAND_CAL_DETECTOR_MEASUREMENT_FAILED = 0x5DC,//apc detector measurement failed in subband cal
            E_METACalibrationLibrary_STATUS_EDGE_APC_WRITE_INIT_VALUE_FAILED = 0x5DD,//apc write initial value failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_WRITE_CAL_DATA_FAILED = 0x5DE,//apc write calibration data failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_PARSE_CONFIG_FAILED = 0x5DF, //Parse config failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_TESTER_PRESETTING_FAILED = 0x5E0, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_TESTER_CHANGE_BAND_FAILED = 0x5E1, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_TESTER_CHANGE_EXPECTED_POWER_IN_PA_GAIN_CAL_FAILED = 0x5E2, //open loop tester set expected power in PA gain cal failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_TESTER_CHANGE_EXPECTED_POWER_IN_SUBBAND_CAL_FAILED = 0x5E3, //open loop tester set expected power in subband cal failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_TESTER_CHANGE_EXPECTED_POWER_IN_COUPLER_LOSS_CAL_FAILED = 0x5E4, //open loop tester set expected power in coupler loss cal failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_LOW_HIGH_BAND_SWITCH_FAILED = 0x5E5, //apc low high band switch failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_POWER_CHECK_FAILED = 0x5E6, //apc power check failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_POWER_CAL_EXCEEDS_MAX_ITERATION = 0x5E7,//apc power cal exceede max iteration
            E_METACalibrationLibrary_STATUS_EDGE_APC_SET_PCL_DAC_TO_TARGET_FAILED = 0x5E8, //apc set pcl dac to target failed
            E_METACalibrationLibrary_STATUS_EDGE_APC_GAIN_RF_QUERY_NUM_OF_GAIN_RF_FAILED = 0x5E9, //EDGE APC GainRF query Num of GainRF failed.
            E_METACalibrationLibrary_STATUS_EDGE_APC_GAIN_RF_QUERY_BB_POWER_FAILED = 0x5EA, //EDGE APC GainRF query BB power in ref scenario failed.
            /// <summary>
            /// GainRF START and DONE (0x5EB, 0x5EC) come after GainRF failure codes in the same
            /// block.
            /// </summary>
            E_METACalibrationLibrary_STATUS_EDGE_APC_GAIN_RF_START = 0x5EB, //EDGE APC GainRF start.
            E_METACalibrationLibrary_STATUS_EDGE_APC_GAIN_RF_DONE = 0x5EC, //EDGE APC GainRF done.
            E_METACalibrationLibrary_STATUS_EDGE_APC_MEASUREMENT_STEP_EXCEED_MAXIMUM = 0x5ED, //measurement step exede maximum

            /// <summary>
            /// EDGE OGPC block at 0x600.
            /// </summary>
            E_METACalibrationLibrary_STATUS_EDGE_OGPC_APC_START = 0x600, //EDGE OGPC
            E_METACalibrationLibrary_STATUS_EDGE_OGPC_APC_DONE = 0x601, //OGPC done
            E_METACalibrationLibrary_STATUS_EDGE_OGPC_CSYPP_FAILED = 0x602, //OGPC CSYPP failed
            E_METACalibrationLibrary_STATUS_EDGE_OGPC_CSINT_FAILED = 0x603, //OGPC CSINT failed
            E_METACalibrationLibrary_STATUS_EDGE_OGPC_LINEAR_INT_FAILED = 0x604, //OGPC linear interpolation failed

            /// <summary>
            /// EDGE 6140 APC block at 0x640; the 6140 is part of the name as given.
            /// </summary>
            E_METACalibrationLibrary_STATUS_EDGE_6140_APC_START = 0x640, //EDGE 6140 APC
            E_METACalibrationLibrary_STATUS_EDGE_6140_APC_DONE = 0x641, //apc done
            E_METACalibrationLibrary_STATUS_EDGE_6140_GET_ITC_PCL_FAILED = 0x642, //apc get itc pcl failed
            E_METACalibrationLibrary_STATUS_EDGE_6140_FHC_EVALUATE_FAILED = 0x643, //Evaluate APC FHC failed

            /// <summary>
            /// The FHC block at 0x680 covers both GSM and EDGE.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_FHC_START = 0x680, //GSM/EDGE FHC
            E_METACalibrationLibrary_STATUS_GSM_FHC_START_FAILED = 0x681, //start failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_QUERY_FAILED = 0x682, //apc loss query failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_CHECK_FAILED = 0x683, //check failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_DONE = 0x684, //done
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_CHECK_HIGH_FAILED = 0x685, //agc check high failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_CHECK_MID_FAILED = 0x686, //agc check mid failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_CHECK_LOW_FAILED = 0x687, //agc check low failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_LNA_MODE_CHECK_FAILED = 0x688, //agc lna mode check failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_PA_GAIN_CHECK_FAILED = 0x689, //apc check pa gain failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_COUPLER_LOSS_CHECK_FAILED = 0x68A, //apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0x68B, //apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0x68C, //apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_WRITE_INIT_VALUE_FAILED = 0x68D, //agc initial value write failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_WRITE_INIT_VALUE_FAILED = 0x68E, //apc initial value write failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_WRITE_CAL_DATA_FAILED = 0x68F, //agc calibration data write failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_WRITE_CAL_DATA_FAILED = 0x690, //apc calibration data write failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_PARSE_CONFIG_FAILED = 0x691, //agc parse config failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_APC_PARSE_CONFIG_FAILED = 0x692, //apc parse config failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_PARSE_CONFIG_FAILED = 0x693, //Parse config failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_TESTER_PRESETTING_FAILED = 0x694, //FHC tester set failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AFC_CHECK_FAILED = 0x695, //afc check failed
            E_METACalibrationLibrary_STATUS_GSM_FHC_AGC_PL_RESULT_FAILED = 0x696, //current PL is not within the FHC PL spec.

            /// <summary>
            /// GSM NSFT block at 0x6C0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_NSFT_START = 0x6C0, //GSM NSFT
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TARGET_START_FAILED = 0x6C1, //target start failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TARGET_STOP_FAILED = 0x6C2, //target stop failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TX_MEASURE_FAILED = 0x6C3, //tx measurement failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_BER_MEASURE_FAILED = 0x6C4, //ber measurement failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_CHECK_FAILED = 0x6C5, //check failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_DONE = 0x6C6, //done
            E_METACalibrationLibrary_STATUS_GSM_NSFT_CONFIG_DUT_TPC_ALGO_FAILED = 0x6C7, //Config DUT TPC alog failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TX_TEST_MAX_POWER_FAILED = 0x6C8, //Maximum power test failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TX_TEST_MIN_POWER_FAILED = 0x6C9, //Minimum power test failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TX_TEST_ILPC_FAILED = 0x6CA, //ILPC test failed.
            E_METACalibrationLibrary_STATUS_GSM_NSFT_BER_TEST_FAILED = 0x6CB, //GSM nsft ber test failed.
            E_METACalibrationLibrary_STATUS_GSM_NSFT_DUT_OPEN_LOOP_POWER_CONTROL_FAILED = 0x6CC, //GSM nsft dut open loop power control failed.
            E_METACalibrationLibrary_STATUS_GSM_NSFT_DUT_OPEN_LOOP_POWER_TEST_FAILED = 0x6CD, //GSM nsft DUT open loop power test failed.
            E_METACalibrationLibrary_STATUS_GSM_NSFT_PARSE_CONFIG_FAILED = 0x6CE, //Parse config failed
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TESTER_PRESETTING_IN_SYNC_TEST_FAILED = 0x6CF, //set GSM tester presetting in sync test failed.
            E_METACalibrationLibrary_STATUS_GSM_NSFT_TESTER_PRESETTING_IN_PRACH_TEST_FAILED = 0x6D0, //set GSM tester presetting in PRACH test failed.

            /// <summary>
            /// EDGE NSFT codes continue in the GSM NSFT block from 0x6D1. Here START (0x6D3)
            /// follows its own failure codes.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_EDGE_NSFT_TARGET_START_FAILED = 0x6D1, //target start failed
            E_METACalibrationLibrary_STATUS_GSM_EDGE_NSFT_TX_MEASURE_FAILED = 0x6D2, //tx mearsurement failed
            E_METACalibrationLibrary_STATUS_GSM_EDGE_NSFT_START = 0x6D3, //EDGE NSFT
            E_METACalibrationLibrary_STATUS_GSM_EDGE_NSFT_DONE = 0x6D4, //done

            /// <summary>
            /// List mode NSFT codes 0x6D5 to 0x6DA mix GSM_EDGE and GGE prefixes in one block.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_EDGE_LIST_MODE_NSFT_PARSE_CONFIG_FAILED = 0x6D5, //Parse config failed
            E_METACalibrationLibrary_STATUS_GSM_EDGE_LIST_MODE_NSFT_PARSE_TEST_CASE_FAILED = 0x6D6, //GSM EDGE NSFT parse test case failed.
            E_METACalibrationLibrary_STATUS_GGE_LIST_MODE_NSFT_TESTER_PRESETTING_FAILED = 0x6D7, //GGE NSFT tester presetting failed.
            E_METACalibrationLibrary_STATUS_GSM_EDGE_LIST_MODE_NSFT_START_FAILED = 0x6D8, //start failed
            E_METACalibrationLibrary_STATUS_GSM_EDGE_LIST_MODE_NSFT_FETCH_RESULT_FAILED = 0x6D9, //fetch result feailed (tx or ber)
            E_METACalibrationLibrary_STATUS_GGE_LIST_MODE_NSFT_CHECK_RESULT_FAILED = 0x6DA, //check failed

            /// <summary>
            /// GSM capacitor id block at 0x700.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_START = 0x700, //GSM Capacitor ID Search
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_DONE = 0x701, //Complete
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_CHECK_FAILED = 0x702, //check Error
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_BAND_SELECT_FAILED = 0x703, //BandSelect failed
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_NB_TX_FAILED = 0x704, //IF Capacitor search NB Tx operation failed.
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_DYNAMIC_RANGE_CHECK_FAILED = 0x705, //Dynamic Range Check Failed
            E_METACalibrationLibrary_STATUS_GSM_CAP_ID_GET_CENTER_FREQUENCY_FAILED = 0x706, //Get Center Frequency Failed
            E_METACalibrationLibrary_STATUS_GSM_CAP_GET_CAPIBILITY3_FAILED = 0x707, //Get calibration capibility3 failed
            E_METACalibrationLibrary_STATUS_GSM_CAP_GET_TD_LID_LEN_FAILED = 0x708, //Get traveling data length failed
            E_METACalibrationLibrary_STATUS_GSM_CAP_COMPOSE_TD_FAILED = 0x709, //Compose traveling data failed

            /// <summary>
            /// GGE TADC block at 0x740.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GGE_TADC_START = 0x740, //GGE TADC
            E_METACalibrationLibrary_STATUS_GGE_TADC_MEASURE_FAILED = 0x741, //measure sensor current temperature failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_GET_NVRAM_RECORD_LENGTH_FAILED = 0x742, //get NVRAM record length failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_COMPOSE_NVRAM_FAILED = 0x743, //compose NVRAM failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0x744, //write initial value to NVRAM failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_WRITE_NVRAM_CAL_DATA_FAILED = 0x745, //write calibrated data to NVRAM failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_INVALID_CURRENT_TEMPERATURE = 0x746, //current temperature is invalid
            E_METACalibrationLibrary_STATUS_GGE_TADC_CHECK_START = 0x747, //check ADC value in default temperature
            E_METACalibrationLibrary_STATUS_GGE_TADC_CHECK_FAILED = 0x748, //check ADC value out of range
            E_METACalibrationLibrary_STATUS_GGE_TADC_DONE = 0x749, //GSM TADC done
            E_METACalibrationLibrary_STATUS_GGE_TADC_PARSE_CONFIG_FAILED = 0x74A, //Parse config failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_PARSE_INI_FAILED = 0x74B, //Parse ini failed
            E_METACalibrationLibrary_STATUS_GGE_TADC_INVALID_SENSOR_STATUS = 0x74C, //query sensor status failed
            /// <summary>
            /// The DCXO LPM codes at 0x780 have no START or DONE code.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GGE_DCXO_LPM_CAL_NB_TX_FAILED = 0x780, //GGE DCXO LPM Calibration APC NB TX operation failed.
            E_METACalibrationLibrary_STATUS_GGE_DCXO_LPM_CAL_SET_FREQUENCY_BAND_FAILED = 0x781, //GGE DCXO LPM Calibration APC Set frequency band operation failed.
            E_METACalibrationLibrary_STATUS_GGE_DCXO_LPM_CAL_SET_POWER_MODE_FAILED = 0x782, //GGE DCXO LPM Calibration APC Set power mode operation failed.
            E_METACalibrationLibrary_STATUS_GGE_DCXO_LPM_CAL_CHECK_FAILED = 0x783, //GGE DCXO LPM Calibration APC check parameter failed.

            /// <summary>
            /// AD6546 APC block at 0x7C0; AD6546 is part of the name as given.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_START = 0x7C0, //GSM APC AD6546
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_DONE = 0x7C1, //APC DONE
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_SET_SPEC_COEF_FAILED = 0x7C2, //APC SET SPEC COEF to 1 FAILED.
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_SET_APC_RAMP_LEVEL_FAILED = 0x7C3, //APC set ramp level FAILED
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_WRITE_CAL_DATA_FAILED = 0x7C4, //APC write calibration data FAILED
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_GET_SEP_CH_FAILED = 0x7C5, //APC get separated channel data fhc failed
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_REQ_RF_START_FAILED = 0x7C6, //APC req rf start failed
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_SLOPE_SKEW_CHECK_FAILED = 0x7C7, //APC AD6546 slope skew check failed
            E_METACalibrationLibrary_STATUS_GSM_APC_AD6546_MULTI_SLOT_SUPPORT_FAILED = 0x7C8, //AD6546 GSM/EDGE multiple slot support

            /// <summary>
            /// GSM AFC TX/RX offset block at 0x800.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_AFC_TRXOFFSET_START = 0x800, //GSM AFC TRXOFFSET
            E_METACalibrationLibrary_STATUS_GSM_AFC_TRXOFFSET_DONE = 0x801, //AFC TRXOFFSET done
            E_METACalibrationLibrary_STATUS_GSM_AFC_TRXOFFSET_SLOPE_FAILED = 0x802, //AFC TRXOFFSET slope failed
            E_METACalibrationLibrary_STATUS_GSM_AFC_TRXOFFSET_NB_TX_FAILED = 0x803, //GSM AFC NB TX operation failed.
            /// <summary>
            /// The existing comment points to the ini file settings that affect this count limit.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_AFC_TRXOFFSET_COUNT_LIMIT_FAILED = 0x804, //GSM AFC exceed the count limit, check your ini file: segment number, DC03 terms
            E_METACalibrationLibrary_STATUS_GSM_AFC_TRXOFFSET_TXOFFSET_FAILED = 0x805, //GSM AFC compensate the TxOffset failed

            /// <summary>
            /// GSM/EDGE TXIQ block at 0x840.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_START = 0x840, //GSM/EDGE TXIQ CAL start
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_DONE = 0x841, //GSM/EDGE TXIQ done
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_GET_RFID_FAILED = 0x842, //GSM/EDGE TXIQ query RF ID failed
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_GET_BBTX_CFG_FAILED = 0x843, //GSM/EDGE TXIQ query BBTX configuration failed
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_CAL_FAILED = 0x844, //GSM/EDGE TXIQ calibration failed
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_MULTI_SLOT_SUPPORT_FAILED = 0x845, //GSM/EDGE TXIQ CAL Multiple slot Support
            E_METACalibrationLibrary_STATUS_GSM_TXIQ_GET_MSCAPABILITY_FAILED = 0x846, //GSM/EDGE TXIQ get Multi-Slot capability failed

            /// <summary>
            /// GSM AGC WCoef block at 0x880; the existing comments call it UBIN S2.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_START = 0x880, //GSM AGC UBIN S2
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_DONE = 0x881, //GSM AGC UBIN S2 complete
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_GET_FAILED = 0x882, //Get wcoef failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_GET_LID_VERSION_FAILED = 0x883, //Get AGC traveling data version failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_LID_VERSION_NOT_SUPPORT = 0x884, //Current traveling data version is not supported
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_COMPOSE_FAILED = 0x885, //Compose traveling data failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_GET_RUNTIME_FAILED = 0x886, //Get runtime failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_SELECT_BAND_FAILED = 0x887, //Select band failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_SEND_PM_FAILED = 0x888, //Send power monitor failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_RETRY_FAILED = 0x889, //Retry open loop calibration failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_SET_DTS_FAILED = 0x88A, //Set DTS value failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_SET_MS_FAILED = 0x88B, //Set MS value failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_PARSE_INIT_FAILED = 0x88C, //Parse initial value failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_PARSE_CONFIG_FAILED = 0x88D, //Parse config failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_WRITE_CAL_FAILED = 0x88E, //Write calibration result into UBIN failed
            E_METACalibrationLibrary_STATUS_GSM_AGC_WCoef_CALIBRATION_FAILED = 0x88F, //GSM AGC UBIN calibration failed

            /// <summary>
            /// EDGE TX test block at 0x8C0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_EDGE_TX_TEST_START = 0x8C0, //EDGE TX Test start
            E_METACalibrationLibrary_STATUS_EDGE_TX_TEST_DONE = 0x8C1, //EDGE TX Test done
            E_METACalibrationLibrary_STATUS_EDGE_TX_TEST_TESTER_PRESETTING_FAILED = 0x8C2, //EDGE Tx test DUT tx failed in TX power test
            E_METACalibrationLibrary_STATUS_EDGE_TX_TEST_DUT_TX_FAILED = 0x8C3, //EDGE Tx test DUT tx failed in TX power test
            E_METACalibrationLibrary_STATUS_EDGE_TX_TEST_FETCH_TX_MEASUREMENT_FAILED = 0x8C4, //EDGE Tx test fetch power failed in TX power test
            E_METACalibrationLibrary_STATUS_EDGE_TX_TEST_POWER_CHECK_FAILED = 0x8C5, //EDGE Tx test check power failed in TX power test

            /// <summary>
            /// GSM path test block at 0x900.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_START = 0x900, //GSM Path Test
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_DONE = 0x901, //GSM Path Test done
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_TESTER_PRESETTING_FAILED = 0x902, //GSM Path Test tester presetting failed
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_TESTER_CHANGE_BAND_FAILED = 0x903, //GSM Path Test tester change band failed
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_DUT_CHANGE_BAND_FAILED = 0x904, //GSM Path Test DUT change band failed
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_DUT_TX_FAILED = 0x905, //GSM Path Test DUT tx failed in TX power test
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_FETCH_TX_MEASUREMENT_FAILED = 0x906, //GSM Path Test fetch power failed in TX power test
            E_METACalibrationLibrary_STATUS_GSM_PATH_TEST_POWER_CHECK_FAILED = 0x907, //GSM Path Test check power failed in TX power test

            /// <summary>
            /// Cable loss codes 0x90A to 0x90D share the 0x900 block after the path test codes.
            /// </summary>
            E_METACalibrationLibrary_STATUS_CABLELOSS_START = 0x90A, //Cable Loss test start
            E_METACalibrationLibrary_STATUS_CABLELOSS_DONE = 0x90B, //Cable Loss test done
            E_METACalibrationLibrary_STATUS_CABLELOSS_FAILED = 0x90C, //Cable Loss test failed
            E_METACalibrationLibrary_STATUS_CABLELOSS_CHECK_FAILED = 0x90D, //Check failed

            /// <summary>
            /// GPS co-clock block at 0x940, running through 0x956.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_START = 0x940, //GSM GPSCOCLOCK
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_DONE = 0x941, //GPSCOCLOCK DONE
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_PARSE_CONFIG_FAILED = 0x942, //Parse config failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_BAND_SELECT_FAILED = 0x943, //Band select failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_C0C1_CAL_FAILED = 0x944, //C0C1 Calibration failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_CHECK_FAILED = 0x945, //Check failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_DUT_TX_FAILED = 0x946, //DUT TX failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_SWITCH_TO_AP_FAILED = 0x947, //switch to AP side failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_SWITCH_TO_MODEM_FAILED = 0x948, //switch to Modem side failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_GPS_TCXO_TYPE_CHECK_FAILED = 0x949, //GPS TCXO TYPE Check failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_GPS_FIXED_AFC_CHECK_FAILED = 0x94A, //GPS FIXED AFC Check failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_GET_GPS_TCXO_TYPE_FAILED = 0x94B, //Get GPS TCXO TYPE failed
            /// <summary>
            /// The three PARAMETER_INCORRECT codes (0x94C to 0x94E) share one description. Only the
            /// numeric value tells them apart.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_PARAMETER_INCORRECT_0 = 0x94C, //The parameters of function is incorrect
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_PARAMETER_INCORRECT_2 = 0x94D, //The parameters of function is incorrect
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_PARAMETER_INCORRECT_OTHERS = 0x94E, //The parameters of function is incorrect
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_SP_META_INIT_DATABASE_FAILED = 0x94F, //Initial calibration DB failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_PARSE_INI_FAILED = 0x950, //Parse INI failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_WRITE_CAL_DATA_FAILED = 0x951, //write calibration data failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_TEMP_NOT_VALID = 0x952, //the temperature value for aux table is not within valid range
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_DUT_MEAS_TEMP_FAILED = 0x953, //measure temperature failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_CAL_FAILED = 0x954, //GPSCOCLOCK Calibration failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_GET_DATA_FAILED = 0x955, // GPSCOCLOCK Get Data failed
            E_METACalibrationLibrary_STATUS_GPSCOCLOCK_HEATER_CONTROL_FAILED = 0x956, //GPSCOCLOCK HEATER_CONTROL failed
            /// <summary>
            /// LTE common codes at 0x980.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_PARSE_COMMON_CFG_FAILED = 0x980, //LTE parse common config failed
            E_METACalibrationLibrary_STATUS_LTE_GET_CAPABILITY_FAILED = 0x981, //LTE query capability failed
            E_METACalibrationLibrary_STATUS_LTE_GET_AFC_DAC_FAILED = 0x982, //get AFC DAC failed
            E_METACalibrationLibrary_STATUS_LTE_SET_TOOL_USAGE_FAILED = 0x983, //LTE set tool usage failed
            E_METACalibrationLibrary_STATUS_LTE_GET_CA_CONFIG_FAILED = 0x984, //get CA configuration failed
            E_METACalibrationLibrary_STATUS_LTE_STOP_TEST_MODE_FAILED = 0x985, //stop test mode failed
            E_METACalibrationLibrary_STATUS_LTE_SET_HRM_FLAG_FAILED = 0x986, //LTE set HRM flag failed
            E_METACalibrationLibrary_STATUS_LTE_SET_FILTER_MODE_FLAG_FAILED = 0x987, //LTE set filter mode flag failed

            /// <summary>
            /// LTE AGC block at 0x9C0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_AGC_START = 0x9C0, //LTE AGC
            E_METACalibrationLibrary_STATUS_LTE_AGC_DONE = 0x9C1, //Complete
            E_METACalibrationLibrary_STATUS_LTE_AGC_PARSE_CONFIG_FAILED = 0x9C2, //parse configure failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_TESTER_PRESETTING_FAILED = 0x9C3, //tester presetting failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_TESTER_CHANGE_BAND_FAILED = 0x9C4, //tester change band failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_GAIN_OFFSET_OVERFLOW = 0x9C5, //gain offset overflow
            E_METACalibrationLibrary_STATUS_LTE_AGC_RXD_GAIN_OFFSET_OVERFLOW = 0x9C6, //rxd gain offset overflow
            E_METACalibrationLibrary_STATUS_LTE_AGC_TESTER_CHANGE_POWER_FAILED = 0x9C7, //tester change power failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_TESTER_CHANGE_DL_FREQ_FAILED = 0x9C8, //tester change dl frequency failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_WRITE_INIT_VALUE_FAILED = 0x9C9, //write initial value failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_WRITE_CAL_DATA_FAILED = 0x9CA, //write calibration data failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_VALUE_CHECK_FAILED = 0x9CB, //value check failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_MEASURE_FAILED = 0x9CC, //LTE AGC measure failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_LNA_MODE_MISMATCH = 0x9CD, //LTE AGC LNA mode mismatch
            E_METACalibrationLibrary_STATUS_LTE_AGC_GET_TEMP_INFO_FAILED = 0x9CE, //LTE AGC get temperature failed
            E_METACalibrationLibrary_STATUS_LTE_AGC_CA_TRADITION_CAL_NOT_SUPPORTED = 0x9CF, //DUT Capability cannot support CA if none RxDepop

            /// <summary>
            /// LTE AFC block at 0xA00.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_AFC_START = 0xA00, //LTE AFC
            E_METACalibrationLibrary_STATUS_LTE_AFC_DONE = 0xA01, //Complete
            E_METACalibrationLibrary_STATUS_LTE_AFC_PARSE_CONFIG_FAILED = 0xA02, //paser configure failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_PARSE_INI_FAILED = 0xA03, //parse initial variable failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_TESTER_PRESETTING_FAILED = 0xA04, //tester presetting failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_WRITE_INIT_VALUE_FAILED = 0xA05, //write initial value failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_WRITE_CAL_DATA_FAILED = 0xA06, //write calibration data failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_WRITE_NVRAM_FAILED = 0xA07, //write NVRAM failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_VALUE_CHECK_FAILED = 0xA08, //value check failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_DUT_TX_FAILED = 0xA09, //DUT TX failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_READ_NVRAM_FAILED = 0xA0A, //Read NVRAM failed
            E_METACalibrationLibrary_STATUS_LTE_AFC_DCXO_LPM_CAL_CHECK_FAILED = 0xA0B, //DCXO LPM calibration check failed

            /// <summary>
            /// LTE APC block at 0xA40, running through 0xA5D.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_APC_START = 0xA40, //LTE APC
            E_METACalibrationLibrary_STATUS_LTE_APC_DONE = 0xA41, //Complete
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0xA42,//LTE APC pa sub-band compensation out of range
            E_METACalibrationLibrary_STATUS_LTE_APC_COUPLER_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0xA43,//LTE APC coupler sub-band compensation out of range
            E_METACalibrationLibrary_STATUS_LTE_APC_SUBBAND_CAL_INIT_TX_MEASUREMENT_FAILED = 0xA44,//LTE APC sub-band cal  InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_LTE_APC_SUBBAND_CAL_DUT_TX_FAILED = 0xA45,//LTE APCsub-band cal dut tx failed
            E_METACalibrationLibrary_STATUS_LTE_APC_SUBBAND_CAL_FETCH_TX_MEASUREMENT_FAILED = 0xA46,//LTE APC sub-band cal fetch tx measurement failed
            E_METACalibrationLibrary_STATUS_LTE_APC_SET_PA_OCT_LEVEL_CONTROL_TO_TARGET_FAILED = 0xA47,//LTE APC set pa level control to target pa failed
            E_METACalibrationLibrary_STATUS_LTE_APC_COUPLER_LOSS_OUT_OF_RANGE = 0xA48,//LTE APC coupler loss out of range
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_GAIN_PING_PONG_DETECTED = 0xA49,//LTE APC pa gain ping pong detected
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_GAIN_CAL_EXCEEDS_MAX_ITERATION = 0xA4A,//LTE APC pa gain cal exceede max iteration
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_CAL_INIT_TX_MEASUREMENT_FAILED = 0xA4B,//LTE APC pa cal InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_CAL_FETCH_TX_MEASUREMENT_FAILED = 0xA4C,//LTE APC pa cal fetch power failed
            E_METACalibrationLibrary_STATUS_LTE_APC_COUPLER_LOSS_CAL_DETECTOR_MEASUREMENT_FAILED = 0xA4D,//LTE APC detector measurement failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_LTE_APC_DUT_TX_FAILED = 0xA4E,//LTE APCdut tx failed
            E_METACalibrationLibrary_STATUS_LTE_APC_WRITE_CAL_DATA_FAILED = 0xA4F,//LTE APC write cal data failed
            E_METACalibrationLibrary_STATUS_LTE_APC_WRITE_INIT_VALUE_FAILED = 0xA50,//LTE APC write init value failed
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_GAIN_CHECK_FAILED = 0xA51,//LTE APC check pa gain failed
            E_METACalibrationLibrary_STATUS_LTE_APC_COUPLER_LOSS_CHECK_FAILED = 0xA52,//LTE APC check coupler loss failed
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0xA53,//LTE APC check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_LTE_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0xA54,//LTE APC check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_LTE_APC_TESTER_PRESETTING_FAILED = 0xA55,//LTE APC tester_presetting
            E_METACalibrationLibrary_STATUS_LTE_APC_TESTER_CHANGE_BAND_FAILED = 0xA56,//LTE APC tester_change_band
            E_METACalibrationLibrary_STATUS_LTE_APC_TESTER_CHANGE_EXPECTED_POWER_IN_PA_GAIN_CAL_FAILED = 0xA57,//LTE APC tester_change_expected_power in PA gain cal
            E_METACalibrationLibrary_STATUS_LTE_APC_TESTER_CHANGE_UL_FREQUENCY_FAILED = 0xA58,//LTE APC tester_change_ul_frequency
            E_METACalibrationLibrary_STATUS_LTE_APC_PARSE_CONFIG_FAILED = 0xA59,//LTE APC parse config failed
            E_METACalibrationLibrary_STATUS_LTE_APC_GET_TPC_TABLE_INDEX_ERROR = 0xA5A,//LTE APC SGLTE index error
            E_METACalibrationLibrary_STATUS_LTE_APC_GET_TEMP_INFO_FAILED = 0xA5B,//LTE APC get temperature information failed
            E_METACalibrationLibrary_STATUS_LTE_APC_GET_TPC_TABLE_ROUTE_INDEX_ERROR = 0xA5C,//LTE APC route index error
            E_METACalibrationLibrary_STATUS_LTE_APC_PA_GAIN_EXCEEDS_MAX_LIMITATION = 0xA5D,//LTE APC pa gain exceede max limitation

            /// <summary>
            /// LTE FHC block at 0xA80.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_FHC_START = 0xA80, //LTE FHC
            E_METACalibrationLibrary_STATUS_LTE_FHC_DONE = 0xA81, //Complete
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_PARSE_CONFIG_FAILED = 0xA82, //AGC parse configuration failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_APC_PARSE_CONFIG_FAILED = 0xA83, //APC parse configuration failed
            E_METACalibrationLibrary_STATUS_LTE_TESTER_SETTING_PRESETTING_FAILED = 0xA84, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_WRITE_INIT_VALUE_FAILED = 0xA85, //AGC write initial value failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_APC_WRITE_INIT_VALUE_FAILED = 0xA86, //APC write initial value failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_WRITE_CAL_DATA_FAILED = 0xA87, //AGC write calibration data failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_APC_WRITE_CAL_DATA_FAILED = 0xA88, //APC write calibration data failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_CHECK_FAILED = 0xA89, //AGC check failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_APC_CHECK_FAILED = 0xA8A, //APC check failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_START_FAILED = 0xA8B, //Start failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_EVALUATE_FAILED = 0xA8C, //AGC evaluate failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_LNA_MODE_MISMATCH = 0xA8D, //LTE FHC AGC LNA mode mismatch
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_SET_RX_ANT_PATH_FAILED = 0xA8E, //Set Rx Antenna Path failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_AGC_CALIBRATION_PLAN_PROBLEM = 0xA8F, // LTE FHC AGC calibration plan problem
            /// <summary>
            /// This member has no explicit value, so it is the previous value plus one: 0xA8F + 1 =
            /// 0xA90.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_FHC_CHECK_FREQUENCY_CONSISTENCY_FAILED, // LTE FHC calibration check frequency consistency Failed

            /// <summary>
            /// LTE TADC block at 0xAC0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_TADC_START = 0xAC0, //LTE TADC
            E_METACalibrationLibrary_STATUS_LTE_TADC_MEASURE_FAILED = 0xAC1, //measure sensor current temperature failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_GET_NVRAM_RECORD_LENGTH_FAILED = 0xAC2, //get NVRAM record length failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_COMPOSE_NVRAM_FAILED = 0xAC3, //compose NVRAM failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xAC4, //write initial value to NVRAM failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_WRITE_NVRAM_CAL_DATA_FAILED = 0xAC5, //write calibrated data to NVRAM failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_INVALID_CURRENT_TEMPERATURE = 0xAC6, //current temperature is invalid
            E_METACalibrationLibrary_STATUS_LTE_TADC_CHECK_START = 0xAC7, //check ADC value in default temperature
            E_METACalibrationLibrary_STATUS_LTE_TADC_CHECK_FAILED = 0xAC8, //check ADC value out of range
            E_METACalibrationLibrary_STATUS_LTE_TADC_DONE = 0xAC9, //LTE TADC done
            E_METACalibrationLibrary_STATUS_LTE_TADC_PARSE_CONFIG_FAILED = 0xACA, //Parse config failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_PARSE_INI_FAILED = 0xACB, //Parse ini failed
            E_METACalibrationLibrary_STATUS_LTE_TADC_INVALID_SENSOR_STATUS = 0xACC, //query sensor status failed

            /// <summary>
            /// LTE NSFT block at 0xB00.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_NSFT_START = 0xB00, //LTE NSFT
            E_METACalibrationLibrary_STATUS_LTE_NSFT_DONE = 0xB01, //LTE NSFT done
            E_METACalibrationLibrary_STATUS_LTE_NSFT_PARSE_CONFIG_FAILED = 0xB02, //Parse config failed
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TESTER_PRESETTING_IN_SYNC_TEST_FAILED = 0xB03, //set lte tester presetting in sync test failed.
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TARGET_RX_START_FAILED = 0xB04, //target start failed
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TESTER_TESTCASE_SETTING_IN_RX_SYNC_TEST_FAILED = 0xB05, //set tester test case in Rx test failed.
            E_METACalibrationLibrary_STATUS_LTE_NSFT_RX_TEST_FAILED = 0xB06, //Rx test failed
            E_METACalibrationLibrary_STATUS_LTE_NSFT_CHECK_FAILED = 0xB07, //check failed
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TARGET_TX_START_FAILED = 0xB08, //target start failed
            E_METACalibrationLibrary_STATUS_LTE_NSFT_MCS_MODE_INCONSISTENCY = 0xB09, //MCS flag mode inconsistency
            E_METACalibrationLibrary_STATUS_LTE_NSFT_SET_VCO_SRX_LNA_FAILED = 0xB0A, //Set VCO or Srx or LNA mode mismatch
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TX_DUT_CELL_NOT_FOUND = 0xB0B, //DUT cannot found specific Cell
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TX_DUT_MB_MIB_ERROR = 0xB0C, //DUT MB mib information is error
            E_METACalibrationLibrary_STATUS_LTE_NSFT_TX_DUT_NORMAL_MIB_ERROR = 0xB0D, //DUT NON MB mib information is error
            E_METACalibrationLibrary_STATUS_LTE_NSFT_GET_CA_INFO_FAILED = 0xB0E, //Get CA info failed;

            /// <summary>
            /// Multi-RAT TADC block at 0xB40.
            /// </summary>
            E_METACalibrationLibrary_STATUS_MULTIRAT_TADC_START = 0xB40, //Multi-RAT TADC
            E_METACalibrationLibrary_STATUS_MULTIRAT_TADC_DONE = 0xB41, //Multi-RAT TADC done
            E_METACalibrationLibrary_STATUS_MULTIRAT_TADC_CAPABILITY_INCONSISTENT = 0xB42, //Modem Rat capability inconsistent
            E_METACalibrationLibrary_STATUS_MULTIRAT_TADC_ALL_RAT_CFG_INI_INCOMPLETE = 0xB43, //All Rat cfg ini incomplete

            /// <summary>
            /// GGE NSFT list mode at 0xB80. Only START and DONE are defined.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GGE_NSFT_LIST_START = 0xB80, //GGE NSFT List mode start
            E_METACalibrationLibrary_STATUS_GGE_NSFT_LIST_DONE = 0xB81, //GGE NSFT List mode done



            /// <summary>
            /// WCDMA list mode NSFT block at 0xBC0, running through 0xBD1.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_START = 0xBC0, //WCDMA List mode NSFT
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TARGET_START_FAILED = 0xBC1, //target start failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TARGET_STOP_FAILED = 0xBC2, //target stop failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TX_MEASURE_FAILED = 0xBC3, //tx measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_BER_MEASURE_FAILED = 0xBC4, //ber measurement failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_CHECK_FAILED = 0xBC5, //check failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_DONE = 0xBC6, //done
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_CONFIG_DUT_TPC_ALGO_FAILED = 0xBC7, //Config DUT TPC alog failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TX_TEST_MAX_POWER_FAILED = 0xBC8, //Maximum power test failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TX_TEST_MIN_POWER_FAILED = 0xBC9, //Minimum power test failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TX_TEST_ILPC_FAILED = 0xBCA, //ILPC test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_BER_TEST_FAILED = 0xBCB, //wcdma nsft ber test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_PARSE_CONFIG_FAILED = 0xBCC, //Parse config failed
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TESTER_PRESETTING_FAILED = 0xBCD, //set wcdma tester presetting in PRACH test failed.
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_NOT_SUPPORTED_BAND = 0xBCE, //WCDMA NSFT Not Supported band.
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TESTER_SETTING_IN_SYNC_TEST_FAILED = 0xBCF, //WCDMA LIST NSFT TESTER SETTING IN SYNC TEST FAILED
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TARGET_START_SYNC_CS_FAILED = 0xBD0, //WCDMA_LIST_NSFT TARGET START SYNC CS FAILED
            E_METACalibrationLibrary_STATUS_WCDMA_LIST_MODE_NSFT_TARGET_START_SYNC_SFN_FAILED = 0xBD1, //WCDMA_LIST_NSFT TARGET START SYNC SFN FAILED


            /// <summary>
            /// TD-SCDMA list mode NSFT block at 0xC00.
            /// </summary>
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_START = 0xC00, //TDSCDMA list mode NSFT
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_DONE = 0xC01, //tdscdma list mode NSFT done
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_TARGET_START_FAILED = 0xC02, //start failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_PARSE_CONFIG_FAILED = 0xC03, //parse config failed
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_TESTER_PRESETTING_FAILED = 0xC04, //tdscdma tput list mode tester presetting failed.
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_TESTER_SETTING_IN_SYNC_TEST_FAILED = 0xC05, //tdscdma tput list mode tester setting in sync test failed.
            E_METACalibrationLibrary_STATUS_TDSCDMA_NSFT_LIST_MODE_NSFT_CHECK_RESULT_FAILED = 0xC06, //NSFT check fail

            /// <summary>
            /// LTE path test block at 0xC40, with the same layout as the GSM path test block.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_START = 0xC40, //LTE Path Test
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_DONE = 0xC41, //LTE Path Test done
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_TESTER_PRESETTING_FAILED = 0xC42, //LTE Path Test tester presetting failed
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_TESTER_CHANGE_BAND_FAILED = 0xC43, //LTE Path Test tester change band failed
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_DUT_CHANGE_BAND_FAILED = 0xC44, //LTE Path Test DUT change band failed
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_DUT_TX_FAILED = 0xC45, //LTE Path Test DUT tx failed in TX power test
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_FETCH_TX_MEASUREMENT_FAILED = 0xC46, //LTE Path Test fetch power failed in TX power test
            E_METACalibrationLibrary_STATUS_LTE_PATH_TEST_POWER_CHECK_FAILED = 0xC47, //LTE Path Test check power failed in TX power test

            /// <summary>
            /// LTE ETM block at 0xC80.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_ETM_START = 0xC80, //LTE ETM startup
            E_METACalibrationLibrary_STATUS_LTE_ETM_DONE = 0xC81, //LTE ETM done
            E_METACalibrationLibrary_STATUS_LTE_ETM_CALIBRATION_FAILED = 0xC82, //Calibration Failed
            E_METACalibrationLibrary_STATUS_LTE_ETM_GET_ET_CALIBRATION_RESULT_FAILED = 0xC83, //Get ET Calibration Result Failed
            E_METACalibrationLibrary_STATUS_LTE_ETM_PARSE_ET_CALIBRATION_CFG_FAILED = 0xC84, //Parse ET Calibration Configuration Failed
            E_METACalibrationLibrary_STATUS_LTE_ETM_PA_GAIN_ADJUST_SINGLE_TONE_TX_FAILED = 0xC85, //PA Gain Adjust Single Tone Tx Failed
            E_METACalibrationLibrary_STATUS_LTE_ETM_PA_GAIN_ADJUST_GET_POWER_DETECTOR_VALUE_FAILED = 0xC86, //PA Gain Adjust Get PA Power Detector Value Failed
            E_METACalibrationLibrary_STATUS_LTE_ETM_GET_PATH_DELAY_RESULT_FAILED = 0xC87, //ET GET PATH DELAY RESULT FAILED

            /// <summary>
            /// LTE capacitor id block at 0xCC0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_CAP_ID_START = 0xCC0, //LTE capacitor id search start
            E_METACalibrationLibrary_STATUS_LTE_CAP_ID_DONE = 0xCC1, //done
            E_METACalibrationLibrary_STATUS_LTE_CAP_ID_CHECK_FAILED = 0xCC2, //check failed
            E_METACalibrationLibrary_STATUS_LTE_CAP_ID_SET_CAPID_FAILED = 0xCC3, //set capacitor id to dut and tester failed
            E_METACalibrationLibrary_STATUS_LTE_CAP_ID_GET_AFC_DATA_FAILED = 0xCC4, //get afc data failed
            E_METACalibrationLibrary_STATUS_LTE_CAP_ID_VALUE_CHECK_FAILED = 0xCC5, //value check failed

            /// <summary>
            /// LTE DPD block at 0xD00.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_START = 0xD00, //LTE DPD
            E_METACalibrationLibrary_STATUS_LTE_DPD_DONE = 0xD01, //LTE DPD done
            E_METACalibrationLibrary_STATUS_LTE_DPD_PARSE_COMMON_CFG_FAILED = 0xD02, //LTE DPD parse common config failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_CALIBRATION_FAILED = 0xD03, //LTE DPD calibration failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xD04, //LTE DPD write NVRAM Initial Value Failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_GET_CALIBRATION_RESULT_FAILED = 0xD05, //LTE DPD get calibration result failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_SET_CALIBRATION_RESULT_FAILED = 0xD06, //LTE DPD set calibration result failed

            /// <summary>
            /// LTE DPD PA block at 0xD40.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_START = 0xD40, //LTE DPD PA
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_DONE = 0xD41, //LTE DPD PA done
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_PARSE_COMMON_CFG_FAILED = 0xD42, //LTE APT parse common config failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_CALIBRATION_FAILED = 0xD43, //LTE APT calibration failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xD08, //LTE APT write NVRAM Initial Value Failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_GET_CALIBRATION_RESULT_FAILED = 0xD45, //LTE DPD PA get calibration result failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_SET_CALIBRATION_RESULT_FAILED = 0xD46, //LTE DPD PA set calibration result failed

            /// <summary>
            /// LTE CIM3 block at 0xD80.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_CIM3_START = 0xD80, //LTE CIM3
            E_METACalibrationLibrary_STATUS_LTE_CIM3_DONE = 0xD81, //LTE CIM3 done
            E_METACalibrationLibrary_STATUS_LTE_CIM3_PARSE_COMMON_CFG_FAILED = 0xD82, //LTE CIM3 parse common config failed
            E_METACalibrationLibrary_STATUS_LTE_CIM3_CALIBRATION_FAILED = 0xD83, //LTE CIM3 calibration failed
            E_METACalibrationLibrary_STATUS_LTE_CIM3_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xD20, //LTE CIM3 write NVRAM Initial Value Failed
            E_METACalibrationLibrary_STATUS_LTE_CIM3_GET_CALIBRATION_RESULT_FAILED = 0xD21, //LTE CIM3 get calibration result failed
            E_METACalibrationLibrary_STATUS_LTE_CIM3_SET_CALIBRATION_RESULT_FAILED = 0xD22, //LTE CIM3 set calibration result failed

            /// <summary>
            /// LTE APC HRM block at 0xDC0.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_APC_HRM_START = 0xDC0, //LTE APC HRM
            E_METACalibrationLibrary_STATUS_LTE_APC_HRM_DONE = 0xDC1, //LTE APC HRM done
            E_METACalibrationLibrary_STATUS_LTE_APC_HRM_DATA_FAILED = 0xDC2, //LTE APC HRM data failed

            /// <summary>
            /// LTE FHC HRM block at 0xE00.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_FHC_HRM_START = 0xE00, //LTE FHC HRM
            E_METACalibrationLibrary_STATUS_LTE_FHC_HRM_DONE = 0xE01, //LTE FHC HRM done
            E_METACalibrationLibrary_STATUS_LTE_FHC_HRM_APC_WRITE_INIT_VALUE_FAILED = 0xE02, //APC HRM write initial value failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_HRM_APC_WRITE_CAL_DATA_FAILED = 0xE03, //APC HRM write calibration data failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_HRM_APC_CHECK_FAILED = 0xE04, //APC HRM check failed

            /// <summary>
            /// LTE APC filter mode block at 0xE40.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_APC_FILTER_MODE_START = 0xE40, //LTE APC FILTER MODE
            E_METACalibrationLibrary_STATUS_LTE_APC_FILTER_MODE_DONE = 0xE41, //LTE APC FILTER MODE done
            E_METACalibrationLibrary_STATUS_LTE_APC_FILTER_MODE_DATA_FAILED = 0xE42, //LTE APC FILTER MODE data failed
            E_METACalibrationLibrary_STATUS_LTE_APC_FILTER_MODE_PARSE_CONFIG_FAILED = 0xE43, //LTE APC FILTER MODE parse config failed

            /// <summary>
            /// LTE FHC filter mode block at 0xE80.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_FHC_FILTER_MODE_START = 0xE80, //LTE FHC FILTER MODE
            E_METACalibrationLibrary_STATUS_LTE_FHC_FILTER_MODE_DONE = 0xE81, //LTE FHC FILTER MODE done
            E_METACalibrationLibrary_STATUS_LTE_FHC_FILTER_MODE_APC_WRITE_INIT_VALUE_FAILED = 0xE82, //APC FILTER MODE write initial value failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_FILTER_MODE_APC_WRITE_CAL_DATA_FAILED = 0xE83, //APC FILTER MODE write calibration data failed
            E_METACalibrationLibrary_STATUS_LTE_FHC_FILTER_MODE_APC_CHECK_FAILED = 0xE84, //APC FILTER MODE check failed

            /// <summary>
            /// LTE DPD HRM starts at 0xECA, ten above the 0xEC0 boundary. Later DPD variants use
            /// the same +0x0A offset.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_HRM_START = 0xECA, //LTE DPD HRM
            E_METACalibrationLibrary_STATUS_LTE_DPD_HRM_DONE = 0xECB, //LTE DPD HRM done
            E_METACalibrationLibrary_STATUS_LTE_DPD_HRM_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xECC, //LTE DPD HRM write NVRAM Initial Value Failed

            /// <summary>
            /// LTE DPD filter mode at 0xF0A.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_FILTER_MODE_START = 0xF0A, //LTE DPD FILTER MODE
            E_METACalibrationLibrary_STATUS_LTE_DPD_FILTER_MODE_DONE = 0xF0B, //LTE DPD FILTER MODE done
            E_METACalibrationLibrary_STATUS_LTE_DPD_FILTER_MODE_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xF0C, //LTE DPD FILTER MODE write NVRAM Initial Value Failed

            /// <summary>
            /// LTE DPD PA HRM at 0xF4A.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_HRM_START = 0xF4A, //LTE DPD PA HRM
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_HRM_DONE = 0xF4B, //LTE DPD PA HRM done
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_HRM_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xF4C, //LTE APT HRM write NVRAM Initial Value Failed

            /// <summary>
            /// LTE DPD PA filter mode at 0xF8A.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_FILTER_MODE_START = 0xF8A, //LTE DPD PA FILTER MODE
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_FILTER_MODE_DONE = 0xF8B, //LTE DPD PA FILTER MODE done
            E_METACalibrationLibrary_STATUS_LTE_DPD_PA_FILTER_MODE_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xF8C, //LTE APT FILTER MODE write NVRAM Initial Value Failed
            /// <summary>
            /// C2K codes from 0xFA0 are numbered one after another, with no 0x40 block boundaries.
            /// </summary>
            E_METACalibrationLibrary_STATUS_SET_C2K_POWER_CONTROL_MODE_FAILED = 0xFA0, //Set C2k power control mode failed
            E_METACalibrationLibrary_STATUS_C2K_PS_POWER_FAILED = 0xFA1, //Set C2K Data mode failed
            E_METACalibrationLibrary_STATUS_C2K_GET_CAPABILITY_FAILED = 0xFA2, //Get C2k capability failed
            E_METACalibrationLibrary_STATUS_SET_C2K_PA_DRIFT_COMPENSATION_FAILED = 0xFA3, //Set C2k PA drift compensation failed
            /// <summary>
            /// C2K TADC at 0xFA4. From here each step's codes follow directly after the previous
            /// step.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_TADC_START = 0xFA4, ///C2K TADC
            E_METACalibrationLibrary_STATUS_C2K_TADC_MEASURE_FAILED = 0xFA5, //measure sensor current temperature failed
            E_METACalibrationLibrary_STATUS_C2K_TADC_GET_NVRAM_RECORD_LENGTH_FAILED = 0xFA6, //read nvram length failed
            E_METACalibrationLibrary_STATUS_C2K_TADC_COMPOSE_NVRAM_FAILED = 0xFA7, //compose NVRAM failed
            E_METACalibrationLibrary_STATUS_C2K_TADC_WRITE_NVRAM_INITIAL_VALUE_FAILED = 0xFA8, //write initial value to NVRAM failed
            E_METACalibrationLibrary_STATUS_C2K_TADC_WRITE_NVRAM_CAL_DATA_FAILED = 0xFA9, //write calibrated data to NVRAM failed
            E_METACalibrationLibrary_STATUS_C2K_TADC_INVALID_CURRENT_TEMPERATURE = 0xFAA, //current temperature is invalid
            E_METACalibrationLibrary_STATUS_C2K_TADC_CHECK_START = 0xFAB, //check ADC value in default temperature
            E_METACalibrationLibrary_STATUS_C2K_TADC_CHECK_FAILED = 0xFAC, //check ADC value out of range
            E_METACalibrationLibrary_STATUS_C2K_TADC_DONE = 0xFAD, //C2K TADC done
            E_METACalibrationLibrary_STATUS_C2K_TADC_PARSE_CONFIG_FAILED = 0xFAE, //Parse config failed
            /// <summary>
            /// C2K AFC at 0xFAF.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_AFC_START = 0xFAF, //C2K AFC
            E_METACalibrationLibrary_STATUS_C2K_AFC_TX_FAILED = 0xFB0, //PH Tx operation failed
            E_METACalibrationLibrary_STATUS_C2K_AFC_CONFIG_FAILED = 0xFB1, //config failed
            E_METACalibrationLibrary_STATUS_C2K_AFC_CHECK_FAILED = 0xFB2, //check out of range
            E_METACalibrationLibrary_STATUS_C2K_AFC_DONE = 0xFB3, //complete afc
            /// <summary>
            /// C2K AGC at 0xFB4.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_AGC_START = 0xFB4, //C2K AGC
            E_METACalibrationLibrary_STATUS_C2K_AGC_CHECK_START = 0xFB5, //Check AGC value
            E_METACalibrationLibrary_STATUS_C2K_AGC_DONE = 0xFB6, //AGC done
            E_METACalibrationLibrary_STATUS_C2K_AGC_MEASURE_FAILED = 0xFB7, //agc measurement failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_CHECK_DIGI_GAIN_FAILED = 0xFB8, //agc check Digital Gain failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_CHECK_GAIN_STEP_DELTA_FAILED = 0xFB9, //agc check Gain Step Delta failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_CHECK_SUBBAND_COMPENSATION_FAILED = 0xFBA, //agc check Sub-band compensation failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_CHECK_LNA_MODE_FAILED = 0xFBB, //agc check lna mode failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_WRITE_INIT_VALUE_FAILED = 0xFBC, //agc write initial value failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_WRITE_CAL_DATA_FAILED = 0xFBD, //agc write calibration data failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_PARSE_CONFIG_FAILED = 0xFBE, //Parse config failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_TESTER_PRESETTING_FAILED = 0xFBF, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_TESTER_CHANGE_BAND_FAILED = 0xFC0, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_TESTER_CHANGE_CHANNEL_FAILED = 0xFC1, //open loop tester set channel failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_TESTER_CHANGE_POWER_FAILED = 0xFC2, //open loop tester set power failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_RECEIVER_CTRL_FAILED = 0xFC3, //agc receiver control failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_SET_GAIN_STATE_FAILED = 0xFC4, //set gain state failed
            E_METACalibrationLibrary_STATUS_C2K_AGC_SET_ANTENNA_PATH_FAILED = 0xFC5, //Set Rx Antenna Path failed
            /// <summary>
            /// C2K APC at 0xFC6. The failure order matches the WCDMA APC list.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_APC_START = 0xFC6, //C2K APC
            E_METACalibrationLibrary_STATUS_C2K_APC_CHECK_START = 0xFC7, //Check APC value
            E_METACalibrationLibrary_STATUS_C2K_APC_DONE = 0xFC8, //APC done
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_OUT_OF_RANGE = 0xFC9, //apc coupler out of range
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_GAIN_PING_PONG_DETECTED = 0xFCA, //Pa gain ping pong detected
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_GAIN_CAL_EXCEEDS_MAX_ITERATION = 0xFCB, //pa gain cal exceede max iteration
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0xFCC, //apc pa out of range
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_SUBBAND_COMPENSATION_OUT_OF_RANGE = 0xFCD, //apc coupler out of range
            E_METACalibrationLibrary_STATUS_C2K_APC_SET_PA_OCT_LEVEL_CONTROL_TO_TARGET_FAILED = 0xFCE, //apc set pa level control to target pa failed
            E_METACalibrationLibrary_STATUS_C2K_APC_SET_COMPENSATION_TO_TARGET_FAILED = 0xFCF, //apc set temperature compensation value to target failed
            E_METACalibrationLibrary_STATUS_C2K_APC_DETECTOR_MEASUREMENT_FAILED = 0xFD0, //apc detector measurement failed
            E_METACalibrationLibrary_STATUS_C2K_APC_DUT_TX_FAILED = 0xFD1, //apc tx dut failed
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_GAIN_CHECK_FAILED = 0xFD2, //apc check pa gain failed
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_CHECK_FAILED = 0xFD3, //apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0xFD4, //apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0xFD5, //apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_C2K_APC_INIT_TX_MEASUREMENT_FAILED = 0xFD6, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_C2K_APC_FETCH_TX_MEASUREMENT_FAILED = 0xFD7, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_CAL_INIT_TX_MEASUREMENT_FAILED = 0xFD8, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_CAL_DUT_TX_FAILED = 0xFD9, //apc DUT tx failed in pa cal
            E_METACalibrationLibrary_STATUS_C2K_APC_PA_CAL_FETCH_TX_MEASUREMENT_FAILED = 0xFDA, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_CAL_INIT_TX_MEASUREMENT_FAILED = 0xFDB, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_CAL_DUT_TX_FAILED = 0xFDC, //apc DUT tx failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_CAL_FETCH_TX_MEASUREMENT_FAILED = 0xFDD, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_C2K_APC_SUBBAND_CAL_INIT_TX_MEASUREMENT_FAILED = 0xFDE, //apc InitTxMeasurement failed
            E_METACalibrationLibrary_STATUS_C2K_APC_SUBBAND_CAL_DUT_TX_FAILED = 0xFDF, //apc DUT tx failed in subband cal
            E_METACalibrationLibrary_STATUS_C2K_APC_SUBBAND_CAL_FETCH_TX_MEASUREMENT_FAILED = 0xFE0, //apc fetch power failed
            E_METACalibrationLibrary_STATUS_C2K_APC_COUPLER_LOSS_CAL_DETECTOR_MEASUREMENT_FAILED = 0xFE1, //apc detector measurement failed in coupler loss cal
            E_METACalibrationLibrary_STATUS_C2K_APC_SUBBAND_CAL_DETECTOR_MEASUREMENT_FAILED = 0xFE2, //apc detector measurement failed in subband cal
            E_METACalibrationLibrary_STATUS_C2K_APC_WRITE_INIT_VALUE_FAILED = 0xFE3, //apc write initial value failed
            E_METACalibrationLibrary_STATUS_C2K_APC_WRITE_CAL_DATA_FAILED = 0xFE4, //apc write calibration data failed
            E_METACalibrationLibrary_STATUS_C2K_APC_PARSE_CONFIG_FAILED = 0xFE5, //Parse config failed
            E_METACalibrationLibrary_STATUS_C2K_APC_TESTER_PRESETTING_FAILED = 0xFE6, //open loop tester presetting failed
            E_METACalibrationLibrary_STATUS_C2K_APC_TESTER_CHANGE_BAND_FAILED = 0xFE7, //open loop tester set band failed
            E_METACalibrationLibrary_STATUS_C2K_APC_TESTER_CHANGE_EXPECTED_POWER_IN_PA_GAIN_CAL_FAILED = 0xFE8, //open loop tester set expected power in PA gain cal failed
            E_METACalibrationLibrary_STATUS_C2K_APC_TESTER_CHANGE_EXPECTED_POWER_IN_SUBBAND_CAL_FAILED = 0xFE9, //open loop tester set expected power in subband cal failed
            E_METACalibrationLibrary_STATUS_C2K_APC_TESTER_CHANGE_EXPECTED_POWER_IN_COUPLER_LOSS_CAL_FAILED = 0xFEA, //open loop tester set expected power in coupler loss cal failed
            /// <summary>
            /// C2K FHC at 0xFEB.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_FHC_START = 0xFEB, //C2K FHC
            E_METACalibrationLibrary_STATUS_C2K_FHC_START_FAILED = 0xFEC, //start failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_QUERY_FAILED = 0xFED, //read failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_CHECK_FAILED = 0xFEE, //query faield
            E_METACalibrationLibrary_STATUS_C2K_FHC_DONE = 0xFEF, //complete fhc
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_CHECK_DIGI_GAIN_FAILED = 0xFF0, //agc check Digital Gain failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_CHECK_GAIN_STEP_DELTA_FAILED = 0xFF1, //agc check Gain Step Delta failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_CHECK_SUBBAND_COMPENSATION_FAILED = 0xFF2, //agc check Sub-band compensation failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_LNA_MODE_CHECK_FAILED = 0xFF3, //agc lna mode check failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_PA_GAIN_CHECK_FAILED = 0xFF4, //apc check pa gain failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_COUPLER_LOSS_CHECK_FAILED = 0xFF5, //apc check coupler loss failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_PA_SUBBAND_COMPENSATION_CHECK_FAILED = 0xFF6, //apc check pa subband compensation value failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_COUPLER_LOSS_SUBBAND_COMPENSATION_CHECK_FAILED = 0xFF7, //apc check coupler subband compensation value failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_WRITE_INIT_VALUE_FAILED = 0xFF8, //agc initial value write failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_WRITE_INIT_VALUE_FAILED = 0xFF9, //apc initial value write failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_WRITE_CAL_DATA_FAILED = 0xFFA, //agc calibration data write failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_WRITE_CAL_DATA_FAILED = 0xFFB, //apc calibration data write failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_AGC_PARSE_CONFIG_FAILED = 0xFFC, //agc parse config failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_APC_PARSE_CONFIG_FAILED = 0xFFD, //apc parse config failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_PARSE_CONFIG_FAILED = 0xFFE, //Parse config failed
            E_METACalibrationLibrary_STATUS_C2K_FHC_TESTER_PRESETTING_FAILED = 0xFFF, //FHC tester set failed
            /// <summary>
            /// C2K NSFT at 0x1000.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_NSFT_START = 0x1000, //C2K NSFT
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TARGET_START_FAILED = 0x1001, //target start failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TARGET_STOP_FAILED = 0x1002, //target stop failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TX_MEASURE_FAILED = 0x1003, //tx measurement failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_FER_MEASURE_FAILED = 0x1004, //fer measurement failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_CHECK_FAILED = 0x1005, //check failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_DONE = 0x1006, //done
            E_METACalibrationLibrary_STATUS_C2K_NSFT_CONFIG_DUT_TPC_FAILED = 0x1007, //Config DUT TPC alog failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TX_TEST_MAX_POWER_FAILED = 0x1008, //Maximum power test failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TX_TEST_MIN_POWER_FAILED = 0x1009, //Minimum power test failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TX_TEST_ILPC_FAILED = 0x100A, //ILPC test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_RSSI_TEST_FAILED = 0x100B, //C2K nsft RSSI test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_POWER_UP_FAILED = 0x100C, //C2K nsft power up failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_DUT_OPEN_LOOP_POWER_TEST_FAILED = 0x100D, //C2K nsft DUT open loop power test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_PARSE_CONFIG_FAILED = 0x100E, //Parse config failed
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TESTER_PRESETTING_IN_SYNC_TEST_FAILED = 0x100F, //set C2K tester presetting in sync test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TESTER_PRESETTING_IN_APP_TEST_FAILED = 0x1010, //set C2K tester presetting in app test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TESTER_TESTCASE_SETTING_IN_SYNC_TEST_FAILED = 0x1011, //set C2K tester test case in sync test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_TESTER_TESTCASE_SETTING_IN_APP_TEST_FAILED = 0x1012, //set C2K tester test case in app test failed.
            E_METACalibrationLibrary_STATUS_C2K_NSFT_NOT_SUPPORTED_BAND = 0x1013, //C2K NSFT Not Supported band.
            /// <summary>
            /// C2K DCXO AFC at 0x1014.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_START = 0x1014, //C2K DCXO AFC
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_DONE = 0x1015, //C2K DCXO AFC complete
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_CHECK_FAILED = 0x1016, //C2K DCXO AFC check failed
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_TX_FAILED = 0x1017, //C2K DCXO AFC tx failed
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_GET_MAX_CAPID_FAILED = 0x1018, //C2K DCXO AFC get max capid failed
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_BINARY_SEARCH_FAILED = 0x1019, //C2K DCXO AFC binary search failed
            E_METACalibrationLibrary_STATUS_C2K_DCXO_AFC_SET_CAPID_FAILED = 0x101A, //C2K DCXO AFC set capid failed
            /// <summary>
            /// C2K common codes at 0x101B.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_COMMON_START = 0x101B, //C2K COMMON start
            E_METACalibrationLibrary_STATUS_C2K_COMMON_DONE = 0x101C, //C2K COMMON done
            E_METACalibrationLibrary_STATUS_C2K_COMMON_WRITE_CAL_DATA_FAILED = 0x101D, //C2K COMMON write calibration data failed
            E_METACalibrationLibrary_STATUS_C2K_CLEAR_RF_NVRAM_FAILED = 0x101E, //C2K COMMON Clear RF NVRAM failed
            E_METACalibrationLibrary_STATUS_C2K_FLUSH_NVRAM_FAILED = 0x101F, //C2K COMMON flush NVRAM failed
            E_METACalibrationLibrary_STATUS_C2K_CAL_INIT_NVRAM_FAILED = 0x1020, //C2K COMMON cal_init_nvram failed
            /// <summary>
            /// C2K list mode NSFT starts at 0x1023; 0x1021 and 0x1022 are unassigned.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_START = 0x1023, // C2K_LIST_MODE_NSFT start
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TARGET_START_FAILED = 0x1024, //target start failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TARGET_STOP_FAILED = 0x1025, //target stop failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TX_MEASURE_FAILED = 0x1026, //tx measurement failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_FER_MEASURE_FAILED = 0x1027, //fer measurement failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_CHECK_FAILED = 0x1028, //check failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_DONE = 0x1029, //done
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TX_TEST_MAX_POWER_FAILED = 0x102A, //Maximum power test failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TX_TEST_MIN_POWER_FAILED = 0x102B, //Minimum power test failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_RSSI_TEST_FAILED = 0x102C, //C2K nsft RSSI test failed.
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_PARSE_CONFIG_FAILED = 0x102D, //Parse config failed
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TESTER_PRESETTING_FAILED = 0x102E, //set C2K tester presetting in PRACH test failed.
            /// <summary>
            /// This member and the next two have no explicit value: 0x102E + 1 = 0x102F, then
            /// 0x1030 and 0x1031.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_LIST_MODE_NSFT_TESTER_SETTING_IN_SYNC_TEST_FAILED, //C2K list mode tester setting in sync test failed.
            E_METACalibrationLibrary_STATUS_C2K_COMMON_POC_FAILED, //C2K COMMON POC failed
            E_METACalibrationLibrary_STATUS_C2K_UBIN_SETUP_FAILED, // UBIN SET UP FAILED
            //for 5000+
            E_METACalibrationLibrary_STATUS_MMRF_SELF_CAL_START = 5000,  //MMRF SELF CALIBRATION
            /// <summary>
            /// Implicit values continue from 5000, so this is 5001 and RAT_NOT_SUPPORTED is 5005.
            /// </summary>
            E_METACalibrationLibrary_STATUS_MMRF_SELF_CAL_START_FAILED,   //Start failed
            E_METACalibrationLibrary_STATUS_MMRF_SELF_CAL_GET_RESULT_FAILED,  //Get self calibration result failed
            E_METACalibrationLibrary_STATUS_MMRF_SELF_CAL_SET_RESULT_FAILED,  //Set self calibration result failed
            E_METACalibrationLibrary_STATUS_MMRF_SELF_CAL_DONE,  //Done
            E_METACalibrationLibrary_STATUS_MMRF_SELF_CAL_RAT_NOT_SUPPORTED,  //RAT not support

            /// <summary>
            /// MMRF TADC at decimal 5052. The following members get 5053 through 5065, with DONE at
            /// 5060.
            /// </summary>
            E_METACalibrationLibrary_STATUS_MMRF_TADC_START = 5052,  //MMRF TADC
            E_METACalibrationLibrary_STATUS_MMRF_TADC_MEASURE_FAILED,   //measure sensor current temperature failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_GET_NVRAM_RECORD_LENGTH_FAILED,  //get NVRAM record length failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_COMPOSE_NVRAM_FAILED,  //compose NVRAM failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_WRITE_NVRAM_INITIAL_VALUE_FAILED,  //write initial value to NVRAM failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_WRITE_NVRAM_CAL_DATA_FAILED,  //write calibrated data to NVRAM failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_INVALID_CURRENT_TEMPERATURE,  //current temperature is invalid
            E_METACalibrationLibrary_STATUS_MMRF_TADC_CHECK_START,  //check ADC value in default temperature
            E_METACalibrationLibrary_STATUS_MMRF_TADC_CHECK_FAILED,  //check ADC value out of range
            E_METACalibrationLibrary_STATUS_MMRF_TADC_DONE,  //MMRF TADC done
            E_METACalibrationLibrary_STATUS_MMRF_TADC_PARSE_CONFIG_FAILED, //Parse config failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_PARSE_INI_FAILED,  //Parse ini failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_INVALID_SENSOR_STATUS, //query sensor status failed
            E_METACalibrationLibrary_STATUS_MMRF_TADC_GET_TEMP_DEGREE_FAILED, //Get temperautr failed

            /// <summary>
            /// MMRF DPD + PA at 5100. The following members run from 5101 to 5115.
            /// </summary>
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START = 5100, //MMRF DPD + PA
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_DONE, //MMRF DPD + PA done
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_PARSE_COMMON_CFG_FAILED, //MMRF DPD + PA parse common config failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_CALIBRATION_FAILED, //MMRF DPD + PA calibration failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_WRITE_NVRAM_INITIAL_VALUE_FAILED, //MMRF DPD + PA write NVRAM Initial Value Failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_GET_CALIBRATION_RESULT_FAILED, //MMRF DPD PA get calibration result failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_SET_CALIBRATION_DATA_FAILED, //MMRF DPD PA set cal data failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_DUMP_CALIBRATION_DATA_FAILED, //MMRF DPD + PA dump cal data failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_PARSE_INIT_DATA_FAILED, //MMRF DPD + PA parse init data failed
            E_METACalibrationLibrary_STATUS_MMRF_FORCE_TRAD_CAL_INTO_APT_MODE_FAILED, //MMRF DPD force trad cal into apt mode failed
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START_DPD_INVALID, //MMRF DPD + PA the tr data in instruction file is invalid
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START_DPD_PEER_SIZE_MISMATCH, //MMRF DPD + PA the peer size in instruction file is mismatch
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START_DPD_EXCEED_TTG_LIMIT_INIT, //MMRF DPD + PA the trigger range of tr initial is exceed the TTG time
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START_DPD_EXCEED_TTG_LIMIT, //MMRF DPD + PA the trigger range of tr is exceed the TTG time
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START_DPD_NEGATIVE_TR, //MMRF DPD + PA the tr is negative
            E_METACalibrationLibrary_STATUS_MMRF_DPD_PA_AND_DPD_START_DPD_LARGE_PA_GAIN_DIFF, //MMRF DPD + PA the different between 2 paired pa gain is large then expected
            
            /// <summary>
            /// MMRF ET at 5150. The following members run from 5151 to 5160.
            /// </summary>
            E_METACalibrationLibrary_STATUS_MMRF_ET_START = 5150, //MMRF ET startup
            E_METACalibrationLibrary_STATUS_MMRF_ET_DONE, //MMRF ET done
            E_METACalibrationLibrary_STATUS_MMRF_ET_PARSE_COMMON_CFG_FAILED, //MMRF ET parse common config failed
            E_METACalibrationLibrary_STATUS_MMRF_ET_CALIBRATION_FAILED, //MMRF ET calibration failed
            E_METACalibrationLibrary_STATUS_MMRF_ET_WRITE_NVRAM_INITIAL_VALUE_FAILED, //MMRF ET write NVRAM Initial Value Failed
            E_METACalibrationLibrary_STATUS_MMRF_ET_GET_CALIBRATION_RESULT_FAILED, //MMRF ET get calibration result failed
            E_METACalibrationLibrary_STATUS_MMRF_ET_SET_TOOL_USAGE_FAILED, //MMRF ET set tool usage failed
            E_METACalibrationLibrary_STATUS_MMRF_ET_DUMP_CALIBRATION_DATA_FAILED, //MMRF ET dump cal data failed
            E_METACalibrationLibrary_STATUS_MMRF_ET_CHECK_PATH_DELAY_SEARCH_FAILED, //MMRF ET path delay search failed when check functio
            E_METACalibrationLibrary_STATUS_MMRF_ET_START_PATH_DELAY_SEARCH_FAILED, //MMRF ET path delay search failed when start check function
            E_METACalibrationLibrary_STATUS_MMRF_ET_PARSE_INIT_DATA_FAILED, //MMRF ET parse init data failed

            /// <summary>
            /// LTE ET lab tuning at 5200. This block starts with a failure code, not a START, and
            /// V1_START is 5206 and V1_DONE is 5207.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_PRESEARCH_FAILED = 5200, //LTE ET LAB Tuning
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_TARGET_TX_START_FAILED, //ET LAB Tuning target start failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_SECOND_SEARCH_FAILED, //ET LAB Tuning second search failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_ROUTE_PATH_NOT_FOUND, //ET run out of specify TX route path
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_PARSE_CONFIG_FAILED, //LTE ET LAB Tuning parse config failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_TARGET_TX_STOP_FAILED, //ET LAB Tuning target stop failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_V1_START, //LTE ET LAB Tuning V1 start
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_TUNING_V1_DONE, //LTE ET LAB TUNING V1 done

            /// <summary>
            /// ET/APT bias tuning at 5250; DONE is 5251 and the last code is 5255.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_BIAS_TUNING_START = 5250, //LTE ET/APT Bias Tuning start
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_BIAS_TUNING_DONE, //LTE ET/APT Bias Tuning DONE
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_BIAS_TUNING_PARSE_CONFIG_FAILED, //LTE ET/APT Bias Tuning parse config failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_BIAS_TUNING_TARGET_TX_START_FAILED, //ET/APT Bias Tuning target start failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_BIAS_TUNING_TARGET_TX_STOP_FAILED, //ET/APT Bias Tuning target stop failed
            E_METACalibrationLibrary_STATUS_LTE_ET_LAB_BIAS_TUNING_SET_BIAS_TO_DUT_FAILED, //ET/APT Bias Tuning Set Bias to DUT failed

            /// <summary>
            /// LTE APT bias tuning at 5300. The following members run from 5301 to 5312.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_START = 5300, //LTE APT Bias Tuning start
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_DONE, //LTE APT Bias Tuning DONE
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_PARSE_CONFIG_FAILED, //LTE APT Bias Tuning parse config failed
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_TARGET_TX_START_FAILED, //LTE APT Bias Tuning target start failed
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_TARGET_TX_STOP_FAILED, //LTE APT Bias Tuning target stop failed
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_GET_TX_ROUTE_INFO_FAILED, //LTE APT Bias Tuning get_tx_route_info failed
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_BIAS_TO_DUT_FAILED, //LTE APT Bias Tuning Set_APT_BIAS to DUT failed
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_APT_BIAS_OK_VPA_INVALID, //LTE APT Bias Tuning BIAS value is legal while VPA is illegal
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_APT_BIAS_INVALID_VPA_OK, //LTE APT Bias Tuning BIAS value is illegal while VPA is legal
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_APT_BIAS_INVALID_VPA_INVALID, //LTE APT Bias Tuning BIAS value is illegal, and VPA is illegal
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_APT_FE_ROUTE_INVALID, //LTE APT Bias Tuning CU supports but FE route is invalid
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_APT_MIPI_INDEX_INVALID, //LTE APT Bias Tuning For API pure VRF does not support this feature
            E_METACalibrationLibrary_STATUS_LTE_APT_LAB_BIAS_TUNING_SET_APT_PA_MODE_INVALID, //LTE APT Bias Tuning param[2] is invalid

            /// <summary>
            /// LTE DPD bias tuning at 5350; the last code is 5353.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_LAB_BIAS_TUNING_START = 5350, //LTE DPD Bias Tuning start
            E_METACalibrationLibrary_STATUS_LTE_DPD_LAB_BIAS_TUNING_DONE, //LTE DPD Bias Tuning DONE
            E_METACalibrationLibrary_STATUS_LTE_DPD_LAB_BIAS_TUNING_PARSE_CONFIG_FAILED, //LTE DPD Bias Tuning parse config failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_LAB_BIAS_TUNING_SET_BIAS_TO_DUT_FAILED, //DPD Bias Tuning Set Bias to DUT failed

            /// <summary>
            /// WCDMA throughput tuning at 5400. The following members run from 5401 to 5412.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_START = 5400, //WCDMA Tput Tuning Start
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_DONE, //WCDMA Tput Tuning done
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_TESTER_PRESETTING_FAILED, //WCDMA Tput Tuning tester presetting failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_TESTER_CHANGED_BAND_FAILED, //WCDMA Tput Tuning tester change band failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_TESTER_CHANGED_POWER_FAILED, //WCDMA Tput Tuning tester change power failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_TESTER_CHANGED_CHANNEL_FAILED, //WCDMA Tput Tuning tester change channel failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_TRIGGER_IQ_DUMP_CMD_FAILED, //WCDMA Tput Tuning Trigger IQ DUMP CMD failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_EXCUTE_CONT_RX_CMD_FAILED, //WCDMA Tput Tuning Excute EXCUTE_CONT_RX CMD failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_GET_IQ_DUMP_RESULT_CMD_FAILED, //WCDMA Tput Tuning GET IQ_DUMP_RESULT  failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_SET_RFEQ_SUBBAND_DATA_CMD_FAILED, //WCDMA Tput Tuning SET_RFEQ_SUBBAND_DATA failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_CALCULATE_RF_EQ_SUBBAND_DATA_FAILED, //WCDMA Tput Tuning execute gen lib to generate EQ file failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_LOAD_RFEQ_GEN_LIBRARY_FAILED, //WCDMA Tput Tuning load rfeq library failed
            E_METACalibrationLibrary_STATUS_WCDMA_TPUT_TUNING_LOAD_RFEQ_GEN_FUNCTION_FAILED, //WCDMA Tput Tuning load function from rfeq library failed

            /// <summary>
            /// LTE DPD path delay at 6000; DONE is 6001 and the parse failures are 6002 and 6003.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_START = 6000, //LTE DPD PATH DELAY start
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_DONE, //LTE DPD PATH DELAY done
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_PARSE_CFG_FAILED, //LTE DPD PATH DELAY parse cfg failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_PARSE_INI_FAILED, //LTE DPD PATH DELAY parse ini failed
            /// <summary>
            /// Set to 6005 explicitly, so 6004 is unassigned. The members after it continue as 6006
            /// and 6007.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_SET_INITIAL_DATA_FAILED = 6005, //LTE DPD PATH DELAY set initial data failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_GET_RESULT_FAILED, //LTE DPD PATH DELAY get result failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_CHECK_RESULT_FAILED, //LTE DPD PATH DELAY check result failed

            /// <summary>
            /// Implicit values continue from 6007, so the three start-search codes are 6008, 6009
            /// and 6010.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_START_SEARCH_FAILED, // LTE DPD PATH DELAY start search failed
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_START_SEARCH_TIMEOUT, // LTE DPD PATH DELAY start search timeout
            E_METACalibrationLibrary_STATUS_LTE_DPD_PATH_DELAY_SEARCH_START_SEARCH_INVALID, // LTE DPD PATH DELAY start search invalid

            /// <summary>
            /// WCDMA path delay at 6025. The same layout without a gap gives 6026 through 6034.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_START = 6025, //WCDMA DPD PATH DELAY start
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_DONE, //WCDMA DPD PATH DELAY done
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_PARSE_CFG_FAILED, //WCDMA DPD PATH DELAY parse cfg failed
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_PARSE_INI_FAILED, //WCDMA DPD PATH DELAY parse ini failed
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_SET_INITIAL_DATA_FAILED, //WCDMA DPD PATH DELAY set initial data failed
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_GET_RESULT_FAILED, //WCDMA DPD PATH DELAY get result failed
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_CHECK_RESULT_FAILED, //WCDMA DPD PATH DELAY check result failed

            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_START_SEARCH_FAILED, // WCDMA DPD PATH DELAY start search failed
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_START_SEARCH_TIMEOUT, // WCDMA DPD PATH DELAY start search timeout
            E_METACalibrationLibrary_STATUS_WCDMA_DPD_PATH_DELAY_SEARCH_START_SEARCH_INVALID, // WCDMA DPD PATH DELAY start search invalid

            /// <summary>
            /// C2K path delay at 6035. The following members run from 6036 to 6044, directly after
            /// the WCDMA range.
            /// </summary>
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_START = 6035, //C2K DPD PATH DELAY start
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_DONE, //C2K DPD PATH DELAY done
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_PARSE_CFG_FAILED, //C2K DPD PATH DELAY parse cfg failed
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_PARSE_INI_FAILED, //C2K DPD PATH DELAY parse ini failed
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_SET_INITIAL_DATA_FAILED, //C2K DPD PATH DELAY set initial data failed
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_GET_RESULT_FAILED, //C2K DPD PATH DELAY get result failed
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_CHECK_RESULT_FAILED, //C2K DPD PATH DELAY check result failed

            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_START_SEARCH_FAILED, // C2K DPD PATH DELAY start search failed
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_START_SEARCH_TIMEOUT, // C2K DPD PATH DELAY start search timeout
            E_METACalibrationLibrary_STATUS_C2K_DPD_PATH_DELAY_SEARCH_START_SEARCH_INVALID, // C2K DPD PATH DELAY start search invalid

            /// <summary>
            /// 6050; the three MMRF AFC codes that follow are 6051, 6052 and 6053.
            /// </summary>
            E_METACalibrationLibrary_STATUS_MMRF_GET_XTAL_CAL_STAT_FAILED = 6050, //mmrf get crystal calibration status failed
            E_METACalibrationLibrary_STATUS_MMRF_AFC_GET_FAILED,
            E_METACalibrationLibrary_STATUS_MMRF_AFC_SET_FAILED,
            E_METACalibrationLibrary_STATUS_MMRF_AFC_AAC_FAILED,

            /// <summary>
            /// LTE TAS test at 6100. The following members run from 6101 to 6110.
            /// </summary>
            E_METACalibrationLibrary_STATUS_LTE_TAS_TEST_START = 6100, //LTE TAS performance test - start
            E_METACalibrationLibrary_STATUS_LTE_TAS_TEST_DONE, //LTE TAS performance test - done
            E_METACalibrationLibrary_STATUS_LTE_TAS_PARSE_CONFIG_FAILED, //LTE TAS parse config failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_TESTER_PRESETTING_SET_FAILED, //LTE TAS set tester PRESETTING failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_TESTER_TX_SYNC_FAILED, //LTE TAS set tester TX test case and synchronization failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_TESTER_RX_SYNC_FAILED, //LTE TAS set tester RX test case and synchronization failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_TX_DUT_CMD_START_FAILED, //LTE TAS put TX dut cmd in WIP mode failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_RX_DUT_CMD_START_FAILED, //LTE TAS put RX dut cmd in WIP mode failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_TX_TEST_FAILED, //LTE TAS TX testing failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_RX_TEST_FAILED, //LTE TAS RX testing failed
            E_METACalibrationLibrary_STATUS_LTE_TAS_CHECK_FAILED, //LTE TAS check failed


            /// <summary>
            /// GSM crystal AFC sweep at 6150 through 6153.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_CRYSTAL_AFC_SWEEP_START = 6150, //GSM Crystal AFC sweep start
            E_METACalibrationLibrary_STATUS_GSM_CRYSTAL_AFC_SWEEP_DONE, //GSM Crystal AFC sweep done
            E_METACalibrationLibrary_STATUS_GSM_CRYSTAL_AFC_SWEEP_PARSE_CONFIG_FAILED, //GSM Crystal AFC sweep parse config failed
            E_METACalibrationLibrary_STATUS_GSM_CRYSTAL_AFC_SWEEP_SET_CAPID_FAILED, //GSM Crystal AFC sweep set capid failed for Aging test

            /// <summary>
            /// GSM saturation and noise floor at 6200 through 6202.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_SATURATE_AND_NOISE_FLOOR_START = 6200, //GSM Saturate and noise floor search start
            E_METACalibrationLibrary_STATUS_GSM_SATURATE_AND_NOISE_FLOOR_DONE, //GSM Saturate and noise floor search done
            E_METACalibrationLibrary_STATUS_GSM_SATURATE_AND_NOISE_FLOOR_PARSE_CONFIG_FAILED, //GSM Saturate and noise floor search parse config failed

            /// <summary>
            /// Multi-port search codes at 10000 pair START and DONE per technology, 10000 to 10009.
            /// One shared failure code, 10010, ends the block.
            /// </summary>
            E_METACalibrationLibrary_STATUS_GSM_MUTIPORTSEARCH_START = 10000,
            E_METACalibrationLibrary_STATUS_GSM_MUTIPORTSEARCH_DONE,
            E_METACalibrationLibrary_STATUS_WCDMA_MUTIPORTSEARCH_START,
            E_METACalibrationLibrary_STATUS_WCDMA_MUTIPORTSEARCH_DONE,
            E_METACalibrationLibrary_STATUS_TDSCDMA_MUTIPORTSEARCH_START,
            E_METACalibrationLibrary_STATUS_TDSCDMA_MUTIPORTSEARCH_DONE,
            E_METACalibrationLibrary_STATUS_LTE_MULTIPORTSEARCH_START,
            E_METACalibrationLibrary_STATUS_LTE_MULTIPORTSEARCH_DONE,
            E_METACalibrationLibrary_STATUS_C2K_MULTIPORTSEARCH_START,
            E_METACalibrationLibrary_STATUS_C2K_MULTIPORTSEARCH_DONE,
            E_METACalibrationLibrary_STATUS_MULTIPORTSEARCH_FAILED,

            /// <summary>
            /// Bluetooth codes at 10100. Failures run from 10101 to 10109, and DONE is 10110.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCN_BT_START = 10100,
            E_METACalibrationLibrary_STATUS_WCN_BT_PARSECFG_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_OPEN_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_POWERON_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_GETCHIPID_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_QUERYBTADDR_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_TXTEST_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_RXTEST_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_TXCHECK_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_RXCHECK_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_BT_DONE,

            /// <summary>
            /// Wi-Fi codes at 10130. The following members run from 10131 to 10155, with DONE at
            /// 10155.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCN_WIFI_START = 10130,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_PARSECFG_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_CHIPVERSION_NOT_SUPPORTED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_READMCR32_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_WRITENVRAM_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_QUERYCONFIG_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETTESTMODE_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SWITCHANTENNA_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_QUERYTHERMOINFO_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETCHANNEL_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETRATE_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETGUARDINTERVAL_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETMODESELECT_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETPACKETTX_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETSTANDBY_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETNSS_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETRXPATH_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETBANDWIDTH_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_SETRXTEST_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_GETERRORBIT_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_GETOKBIT_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_GETRSSI_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_GETRANOTHERRSSI_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_TXCHECK_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_RXCHECK_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_WIFI_DONE,

            /// <summary>
            /// GPS codes at 10190. The following members run from 10191 to 10196, with DONE at
            /// 10196.
            /// </summary>
            E_METACalibrationLibrary_STATUS_WCN_GPS_START = 10190,
            E_METACalibrationLibrary_STATUS_WCN_GPS_PARSECFG_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_GPS_OPEN_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_GPS_SENDCOMMAND_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_GPS_FETCHRESULT_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_GPS_CHECKRESULT_FAILED,
            E_METACalibrationLibrary_STATUS_WCN_GPS_DONE,
            /// <summary>
            /// 0x010000 (65536) is above every other member. It can serve as an upper bound when
            /// checking a raw value before a cast.
            /// </summary>
            E_METACalibrationLibrary_STATUS_CODE_END = 0x010000
        }


    } 
}
