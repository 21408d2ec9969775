/*
 * Drives the META calibration library for non-signalling final tests (NSFT) and writes averaged RF
 * path losses into a profile file. The test methods share static state in MtkMetaDrivers: the
 * library handle, a common config that carries the band and channel, a status buffer, and the
 * counters and limit-fail flag that the log callback updates. The init test initialises the
 * library and registers DispalyMtkShareLibraryLogsAndReport, and the LTE and WCDMA NSFT runs rely
 * on that callback to flag limit failures; the deinit test calls DeInit on the same handle. Losses
 * come from the calibration table, or from built-in default channels at 25 dB when the table has
 * no channels.
 */
using System;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CSharpMtkMeta;
using System.Reflection;
using testapplication;

namespace BriveDor
{
    public partial class Testapplication_NSFT
    {
        #region Private methods

        /// <summary>
        /// Returns true only for WCDMA bands 1 and 8, LTE FDD bands 1, 4, 8 and 13, and LTE TDD
        /// band 38, and false for any other band; the result depends on signalType and band alone.
        /// </summary>
        private bool ProductSupportCurrentBand(string strModel, SignalType signalType,
                    RfBand band)
        {
            if (signalType == SignalType.WCDMA)
            {
                if (band == RfBand.WCDMA_BC1 || band == RfBand.WCDMA_BC8)
                { return true; }
                else
                    return false;
            }
            if (signalType == SignalType.LTE_FDD)
            {
                if ((band == RfBand.LTE_BC1) == true ||
                    (band == RfBand.LTE_BC13) == true ||
                    (band == RfBand.LTE_BC4) == true ||
                    (band == RfBand.LTE_BC8) == true)
                    return true;
                else
                    return false;
            }
            if (signalType == SignalType.LTE_TDD)
            {
                if (band == RfBand.LTE_BC38)
                { return true; }
                else
                    return false;
            }
            // Signal types other than WCDMA, LTE FDD and LTE TDD fall through to false.
            return false;
        }

        //--MTK Atten Value Save--
        public void MtkAttenuatValueWrite(RfBand band, string TxRfPath, SignalType signalType,
                                   CalFactorType factType, RfDirection rfDirection,
                                   int path, string MtkRfPort, string lossSection, string lossKey, string MtkCfgFile)
        {
            #region local Variable
            // Collects the channel and loss lists for the band and direction, and averages the
            // losses. It then writes the entry port,mean,mean,mean once, or under several keys for
            // bands 41 and 28.
            string strChannels = string.Empty;
            string strLosses = string.Empty;
            string strMess = string.Empty;
            string strCat = "RF Corrections";
            // Used only for the per-channel log line; the written value depends on the losses
            // alone.
            double freq = 0;
            double strLoss = 0;
            // Running total of the per-channel losses, divided by the channel count ii when the
            // entry is written.
            double strLossSum = 0;
            #endregion

            try
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, strCat, "retrieve Rf Correction Factor", TraceEventType.Information);

                // strModel here is a class member, not a parameter, and it selects the product in
                // the calibration table; default channels take over when the table has none for
                // this band and direction.
                GetChannelArray(strModel, signalType, band, rfDirection, out strChannels, out strLosses);

                strMess = string.Format("Channels = {0}, Levels = {1}", strChannels, strLosses);
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, strCat, strMess, TraceEventType.Information);

                // Empty entries are dropped, so a trailing comma adds no channel. Channels and
                // losses are paired by index, so losses needs at least as many entries as chs;
                // otherwise losses[jj] throws IndexOutOfRangeException, which the catch below
                // rethrows as a plain Exception.
                string[] chs = strChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] losses = strLosses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                int ii = chs.Length;
                // Guards the division by ii below, which would otherwise write NaN (0.0 / 0) to
                // the file.
                if (ii == 0)
                    throw new Exception(string.Format("Technology {0} Band {1} has no channels for loss values",
                        signalType.ToString(), band.ToString()));
                for (int jj = 0; jj < ii; jj++)
                {

                    // Convert.ToInt32 accepts surrounding whitespace, so default channels such as
                    // " 37750" parse; a non-numeric channel throws FormatException.
                    freq = Conversion.ChannelToFrequency(signalType.ToString(),
                                    band.ToString(),
                                    Convert.ToInt32(chs[jj]),
                                    rfDirection,
                                    out strMess);

                    strLoss = 0;
                    strLoss += Convert.ToDouble(losses[jj]);

                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, strCat,
                                        string.Format("Rf Direction:{0} Channel={1} | Frequency = {2}MHz, Loss ={3}dB",
                                                    rfDirection.ToString(), Convert.ToInt32(chs[jj]),
                                                   freq, strLoss), TraceEventType.Information);
                    // The written value is the plain mean loss. For example, losses 1.2 and 1.6
                    // give 1.400. If there are no channels, an exception is thrown and nothing is written.
                    strLossSum += strLoss;
                }

                //--目前不知道為何MTK 要把線損異常處理，目前的處理方式是仿照舊測試程式的寫法來寫
                if (band == RfBand.LTE_BC41)
                {
                    // string.Replace changes every occurrence of "41" in the key, and the next two
                    // steps rename suffix A to B and then B to C, so three keys get the same
                    // value. Example: key LTE_41, port 1 and mean 1.4 write LTE_41A, LTE_41B and
                    // LTE_41C, each as 1,1.400,1.400,1.400.
                    lossKey = lossKey.Replace("41", "41A");
                    // {1:f3} repeats the same mean three times with three decimals after the port
                    // field.
                    WritePrivateProfileString(lossSection, lossKey, string.Format("{0},{1:f3},{1:f3},{1:f3}", MtkRfPort, strLossSum / ii), MtkCfgFile);

                    lossKey = lossKey.Replace("41A", "41B");
                    WritePrivateProfileString(lossSection, lossKey, string.Format("{0},{1:f3},{1:f3},{1:f3}", MtkRfPort, strLossSum / ii), MtkCfgFile);

                    lossKey = lossKey.Replace("41B", "41C");
                    WritePrivateProfileString(lossSection, lossKey, string.Format("{0},{1:f3},{1:f3},{1:f3}", MtkRfPort, strLossSum / ii), MtkCfgFile);                       
                }

                else if (band == RfBand.LTE_BC28)
                {
                    // Band 28 uses the same scheme with two keys, suffix A and then suffix B, each
                    // holding the identical value.
                    lossKey = lossKey.Replace("28", "28A");
                    WritePrivateProfileString(lossSection, lossKey, string.Format("{0},{1:f3},{1:f3},{1:f3}", MtkRfPort, strLossSum / ii), MtkCfgFile);

                    lossKey = lossKey.Replace("28A", "28B");
                    WritePrivateProfileString(lossSection, lossKey, string.Format("{0},{1:f3},{1:f3},{1:f3}", MtkRfPort, strLossSum / ii), MtkCfgFile);
                }
                else
                {
                    // Every other band writes a single entry under the key as given.
                    WritePrivateProfileString(lossSection, lossKey, string.Format("{0},{1:f3},{1:f3},{1:f3}", MtkRfPort, strLossSum / ii), MtkCfgFile);
                }
            }
            catch (Exception ex)
            {
                // Only the message survives the rewrap; the original exception type, inner
                // exception and stack trace do not reach the caller.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns the calibration table's comma-separated channels and losses for the product,
        /// technology, band and direction. If the table gives no channels, the built-in defaults
        /// with positive 25 dB losses are used, and they throw for unsupported LTE bands and other
        /// technologies.
        /// </summary>
        private void GetChannelArray(string product, SignalType signalType,
            RfBand band, RfDirection rfDirection,
            out string channelsString, out string calString)
        {
            string strChannels = string.Empty;
            string strCalString = string.Empty;

            rfCalTable.GetCalFactor(product, signalType.ToString(),
                band.ToString(), rfDirection.ToString(), ref strChannels,
                ref strCalString, true, false);

            // Only an empty channel list triggers the fallback; a table entry with channels but an
            // empty loss list is returned as is.
            if (strChannels == string.Empty)
            {
                GetDefaultTestChannlsAndLossValues(product,
                    signalType, band, rfDirection, out strChannels,
                    out strCalString, true);
            }

            channelsString = strChannels;
            calString = strCalString;
        }

        /// <summary>
        /// Builds fixed default channel lists per technology, band and direction, with the same
        /// default loss for every channel. Example: WCDMA band 1 downlink with
        /// returnPositiveLossValue true gives channels "9612,9888" and losses "25,25".
        /// </summary>
        private void GetDefaultTestChannlsAndLossValues(string product, SignalType signalType, RfBand band,
                    RfDirection rfDirection, out string channels, out string lossValues,
            bool returnPositiveLossValue)
        {
            channels = string.Empty;
            lossValues = string.Empty;
            // Both directions default to -25; the flag flips them to +25, which is what
            // GetChannelArray requests.
            double dblDefaultLossValueRx = -25;
            double dblDefaultLossValueTx = -25;

            if (returnPositiveLossValue)
            {
                dblDefaultLossValueRx = 0 - dblDefaultLossValueRx;
                dblDefaultLossValueTx = 0 - dblDefaultLossValueTx;
            }

            if (signalType == SignalType.WCDMA)
            {
                #region-- SignalType:WCDMA --
                if (band == RfBand.WCDMA_BC1)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        channels = "9612,9888";
                        // Appends one loss per comma-separated channel, then trims the trailing
                        // comma, so the two lists always have the same entry count.
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "10562,10838";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }

                if (band == RfBand.WCDMA_BC8)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        channels = "2712,2787,2863";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "2937,3012,3088";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }

                if (band == RfBand.WCDMA_BC5)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        channels = "4132,4175,4233";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "4357,4400,4458";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }
                #endregion
                // WCDMA bands other than 1, 8 and 5 return here with empty channels and losses and
                // no error; MtkAttenuatValueWrite then throws its "no channels" exception.
                return;
            }
            else if(signalType == SignalType.LTE_FDD)
            {
                #region-- SignalType:LTE --
                if (band == RfBand.LTE_BC1)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        channels = "18050,18550";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "50,550";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }

                if (band == RfBand.LTE_BC4)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        channels = "20000,20175,20350";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "2000,2175,2350";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }

                if (band == RfBand.LTE_BC8)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        channels = "21500,21750";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "3500,3750";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }

                if (band == RfBand.LTE_BC13)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        // Band 13 has a single channel, giving a one-value loss list such as "25".
                        channels = "23230";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "5230";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }
                #endregion
            }
            else if (signalType == SignalType.LTE_TDD)
            {
                #region-- SignalType:LTE TDD --
                if (band == RfBand.LTE_BC38)
                {
                    string strLossVals = string.Empty;

                    if (rfDirection == RfDirection.Downlink)
                    {
                        // The leading spaces survive Split, but Convert.ToInt32 trims them, so
                        // both lists parse to 37750 and 38249; both directions use the same
                        // channel numbers.
                        channels = " 37750, 38249";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueRx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    else
                    {
                        channels = "37750, 38249";
                        for (int i = 0; i < channels.Split(new char[] { ',' }).Length; i++)
                            strLossVals += dblDefaultLossValueTx.ToString() + ",";
                        lossValues = strLossVals.Trim(new char[] { ',' });
                    }
                    return;
                }
                #endregion
            }

            // Reached for unmatched LTE FDD or TDD bands and for other technologies; the message
            // is logged under this method's name before it is thrown.
            string temp = string.Format(":Technology {0} Band {1} not support to test",
                signalType.ToString(), band.ToString());

            Testapplication.Logger.LogMessage(MethodBase.GetCurrentMethod().Name, temp, TraceEventType.Error);

            throw new Exception(temp);

        }
        #endregion
        #region  Use api to do NSFT
        //--- MtkMetaShareLibInternal_LTE_NSFT ---
        public int MtkMetaShareLibInternal_LTE_NSFT_TEST(MtkMetaShareLibInternal_LTE_NSFTParameters parameters)
        {
            // Runs the library's LTE NSFT on the band and channel placed in the shared common
            // config; the result code goes through EvalAndLogResults before it is returned.
            int status = (int)eResultCode.No_Err;
            string statusMessage = string.Empty;

            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                #region get Band and channel
                // Maps RfBand ranges to LTE band numbers by offset, which holds only while the
                // members inside each range are declared consecutively. Example: LTE_BC41 gives 41
                // - 41 + 41 = 41, and the next member gives 42. Members outside the listed ranges
                // get 0.
                if (parameters.Band >= RfBand.LTE_BC1 && parameters.Band <= RfBand.LTE_BC40)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = (int)parameters.Band - (int)RfBand.LTE_BC1 + 1;
                }
                else if (parameters.Band >= RfBand.LTE_BC41 && parameters.Band <= RfBand.LTE_BC43)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = (int)parameters.Band - (int)RfBand.LTE_BC41 + 41;
                }
                else if (parameters.Band >= RfBand.LTE_BC44 && parameters.Band <= RfBand.LTE_BC46)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = (int)parameters.Band - (int)RfBand.LTE_BC44 + 44;
                }
                else if (parameters.Band >= RfBand.LTE_BC65 && parameters.Band <= RfBand.LTE_BC67)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = (int)parameters.Band - (int)RfBand.LTE_BC65 + 65;
                }
                else if (parameters.Band >= RfBand.LTE_BC68 && parameters.Band <= RfBand.LTE_BC71)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = (int)parameters.Band - (int)RfBand.LTE_BC68 + 68;
                }
                else
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 0;// Fix by RE bug for phone not to run the test when set nothing to parameters
                }

                // CheckIfTestShouldRun is consulted only for a mapped band; band 0 is not skipped
                // and goes to the library with channel 0.
                if (MtkMetaDrivers.m_rCommonCfg.iBand != 0)
                {
                    // For LTE the channel field receives DownlinkFrequency, while the WCDMA test
                    // passes DownlinkChannel.
                    MtkMetaDrivers.m_rCommonCfg.iChannel = parameters.DownlinkFrequency;
                    // A skip returns before EvalAndLogResults and LogFooter, so the header logged
                    // above gets no footer.
                    if (!parameters.CheckIfTestShouldRun())
                        return (int)eResultCode.Skipped;
                }
                else
                {
                    MtkMetaDrivers.m_rCommonCfg.iChannel = 0; // Fix by RE bug for phone not to run the test when set nothing to parameters
                }

                #endregion
                // Resets the counters and flag that the log callback updates, so measurement codes
                // restart at item 1 and a limit failure from an earlier run cannot mark this one.
                MtkMetaDrivers.testNumber = 1;
                MtkMetaDrivers.testCount = 0;
                MtkMetaDrivers.bLimitFail = false;
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "LTE NSFT ...", TraceEventType.Information);
                // Report lines that the library sends to the callback registered in
                // MtkMetaShareLibraryInit_TEST are evaluated there, and that callback raises
                // bLimitFail when an item fails its limits.
                if (MtkMetaDriver.METACalibrationLibrary_InternalStart4Mt_LTE_NSFT(MtkMetaDrivers.m_hMeta, ref MtkMetaDrivers.m_rCommonCfg, ref MtkMetaDrivers.m_Status,
                                             ref MtkMetaDrivers.m_nStopFlag) != MtkMetaDriver.E_METACalibrationLibrary_RESULT.E_METACalibrationLibrary_RESULT_SUCCESS)
                {
                    // A non-success result with a limit failure gives TestFail with an empty
                    // message; otherwise it is an Error carrying m_cErrorMsgbuf. A successful
                    // return is not checked against bLimitFail.
                    if (MtkMetaDrivers.bLimitFail == true)
                        throw new TestApplicationException((int)eResultCode.TestFail, "", TraceEventType.Error);
                    else
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Error:" + MtkMetaDrivers.m_Status.m_cErrorMsgbuf, TraceEventType.Information);
                        throw new TestApplicationException((int)eResultCode.Error, string.Format("Error: {0}", MtkMetaDrivers.m_Status.m_cErrorMsgbuf), TraceEventType.Error);
                    }
                }
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "LTE NSFT Success.", TraceEventType.Information);
            }
            catch (Exception ex)
            {
                // ExceptionHandler turns the thrown exception into the status code and message.
                status = ExceptionHandler(ex, out statusMessage);
            }

            // EvalAndLogResults checks status against the test's StatusSpec and writes the final
            // code back into status.
            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, statusMessage);
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

        //--- MtkMetaShareLibInternal_WCDMA_NSFT ---
        public int MtkMetaShareLibInternal_WCDMA_NSFT_TEST(MtkMetaShareLibInternal_WCDMA_NSFTParameters parameters)
        {
            // Same flow as the LTE test, with a direct band table: WCDMA bands 1, 2, 4, 5, 8 and
            // 19 map to their numbers, and anything else maps to 0.
            int status = (int)eResultCode.No_Err;
            string statusMessage = string.Empty;

            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                #region get Band and channel
                if (parameters.Band == RfBand.WCDMA_BC1)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 1;
                }
                else if (parameters.Band == RfBand.WCDMA_BC2)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 2;
                }
                else if (parameters.Band == RfBand.WCDMA_BC4)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 4;
                }
                else if (parameters.Band == RfBand.WCDMA_BC5)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 5;
                }
                else if (parameters.Band == RfBand.WCDMA_BC8)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 8;
                }
                else if (parameters.Band == RfBand.WCDMA_BC19)
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 19;
                }
                else
                {
                    MtkMetaDrivers.m_rCommonCfg.iBand = 0;// Fix by RE bug for phone not to run the test when set nothing to parameters
                }

                if (MtkMetaDrivers.m_rCommonCfg.iBand != 0)
                {
                    // DownlinkChannel is passed unconverted as the channel.
                    MtkMetaDrivers.m_rCommonCfg.iChannel = parameters.DownlinkChannel;
                    if (!parameters.CheckIfTestShouldRun())
                        return (int)eResultCode.Skipped;
                }
                else
                {
                    MtkMetaDrivers.m_rCommonCfg.iChannel = 0; // Fix by RE bug for phone not to run the test when set nothing to parameters
                }

                #endregion
                MtkMetaDrivers.testNumber = 1;
                MtkMetaDrivers.testCount = 0;
                MtkMetaDrivers.bLimitFail = false;
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA NSFT ...", TraceEventType.Information);
                // A failed run is classified as in the LTE test: bLimitFail from the callback
                // means TestFail, otherwise Error with the library message.
                if (MtkMetaDriver.METACalibrationLibrary_InternalStart4Mt_WCDMA_NSFT(MtkMetaDrivers.m_hMeta, ref MtkMetaDrivers.m_rCommonCfg, ref MtkMetaDrivers.m_Status,
                                             ref MtkMetaDrivers.m_nStopFlag) != MtkMetaDriver.E_METACalibrationLibrary_RESULT.E_METACalibrationLibrary_RESULT_SUCCESS)
                {
                    if (MtkMetaDrivers.bLimitFail == true)
                        throw new TestApplicationException((int)eResultCode.TestFail, "", TraceEventType.Error);
                    else
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "Error:" + MtkMetaDrivers.m_Status.m_cErrorMsgbuf, TraceEventType.Information);
                        throw new TestApplicationException((int)eResultCode.Error, string.Format("Error: {0}", MtkMetaDrivers.m_Status.m_cErrorMsgbuf), TraceEventType.Error);
                    }
                }
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "WCDMA NSFT Success.", TraceEventType.Information);
            }
            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out statusMessage);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, statusMessage);
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

        //(2) MtkMetaShareLibraryDeinit
        public int MtkMetaShareLibraryDeinit_TEST(MtkMetaShareLibraryDeinitParameters parameters)
        {
            // Calls the library's DeInit on the shared handle; a non-success result is logged with
            // its enum name and becomes an Error status through ExceptionHandler.
            int status = (int)eResultCode.No_Err;
            string statusMessage = string.Empty;

            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);

            try
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_DeInit ...", TraceEventType.Information);
                MtkMetaDriver.E_METACalibrationLibrary_RESULT eResult = MtkMetaDriver.METACalibrationLibrary_DeInit(MtkMetaDrivers.m_hMeta);
                if (eResult != MtkMetaDriver.E_METACalibrationLibrary_RESULT.E_METACalibrationLibrary_RESULT_SUCCESS)
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_DeInit Failed, Error " + eResult.ToString(), TraceEventType.Information);
                    throw new TestApplicationException((int)eResultCode.Error, string.Format("METACalibrationLibrary_DeInit Failed, Error: {0}", eResult.ToString()), TraceEventType.Error);
                }
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_DeInit Success.", TraceEventType.Information);
            }
            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out statusMessage);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, statusMessage);
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

        //(1)MtkMetaShareLibraryInit
        public int MtkMetaShareLibraryInit_TEST(MtkMetaShareLibraryInitParameters parameters)
        {
            // Initialises the library on the shared handle and then registers the static log
            // callback, which the NSFT runs need in order to flag limit failures.
            int status = (int)eResultCode.No_Err;
            string statusMessage = string.Empty;

            Testapplication.Logger.LogHeader(TestParameters.pCDM, Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName);
            try
            {
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_Init ...", TraceEventType.Information);
                MtkMetaDriver.E_METACalibrationLibrary_RESULT eResult = MtkMetaDriver.METACalibrationLibrary_Init(MtkMetaDrivers.m_hMeta);
                if (eResult != MtkMetaDriver.E_METACalibrationLibrary_RESULT.E_METACalibrationLibrary_RESULT_SUCCESS)
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_Init Failed, Error " + eResult.ToString(), TraceEventType.Information);
                    throw new TestApplicationException((int)eResultCode.Error, string.Format("METACalibrationLibrary_Init Failed, Error: {0}", eResult.ToString()), TraceEventType.Error);
                }
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_Init Success.", TraceEventType.Information);

                // The delegate is created once and kept in a static field, so it stays reachable
                // for the garbage collector while the native library holds a pointer to it.
                if (MtkMetaDrivers.deleCB == null)
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "new Log Display CallBack delegate  ...", TraceEventType.Information);
                    MtkMetaDrivers.deleCB = new MtkMetaDriver.METACalibrationLibrary_Log_Display_CallBackForMultiThread(DispalyMtkShareLibraryLogsAndReport);
                }

                // Registration runs on every init call, even when the delegate already existed
                // from an earlier init.
                if (MtkMetaDrivers.deleCB != null)
                {
                    // testNumber starts at the recipe sequence number here, while the NSFT tests
                    // reset it to 1.
                    MtkMetaDrivers.testNumber = Testapplication.RecipeTestSequenceNumber;
                    MtkMetaDrivers.testCount = 0;
                    MtkMetaDrivers.bLimitFail = false;
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_RegisterCallBackForMultiThread ...", TraceEventType.Information);
                    eResult = MtkMetaDriver.METACalibrationLibrary_RegisterCallBackForMultiThread(MtkMetaDrivers.m_hMeta, MtkMetaDrivers.deleCB);
                    if (eResult != MtkMetaDriver.E_METACalibrationLibrary_RESULT.E_METACalibrationLibrary_RESULT_SUCCESS)
                    {
                        Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_RegisterCallBackForMultiThread Failed, Error " + eResult.ToString(), TraceEventType.Information);
                        throw new TestApplicationException((int)eResultCode.Error, string.Format("METACalibrationLibrary_RegisterCallBackForMultiThread Failed, Error: {0}", eResult.ToString()), TraceEventType.Error);
                    }
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "", "METACalibrationLibrary_RegisterCallBackForMultiThread Success.", TraceEventType.Information);
                }
            }
            catch (Exception ex)
            {
                status = ExceptionHandler(ex, out statusMessage);
            }

            if (parameters != null)
                EvalAndLogResults(parameters.TestName, parameters.StatusSpec, status, out status, null, statusMessage);
            Testapplication.Logger.LogFooter(Testapplication.EQUIP_NAME_FOR_LOGGING, parameters.TestName, status.ToString());
            return status;
        }

        //===============================(1)MtkMetaShareLibraryInit用======================================
        //--- callback use for NSFT with DispalyMtkShareLibraryLogsAndReport ---
        static public void DispalyMtkShareLibraryLogsAndReport(string logLine, IntPtr pHandel)
        {
            // Prefix that marks a measurement report line; every other line is treated as plain
            // log text.
            string strReport = "[*REPORT*]";
            string callerName = MethodBase.GetCurrentMethod().Name;
            // Measurements are logged under the logger's current test name, which replaces the
            // method name taken on the line above.
            callerName = Testapplication.Logger.TestName;
            try
            {
                TestSpec ts = null;
                int status = 0;

                // Every line is logged once here, so non-report lines are logged a second time
                // under "Detail" below.
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "LogLine", logLine, TraceEventType.Information);
                //REPORT需要额外处理，其它就是直接打印Log

                if (logLine.StartsWith(strReport))
                {
                    // After the prefix, a report must split into exactly five comma fields: name,
                    // measured value, two limits and a verdict. Example: "[*REPORT*][Tx
                    // Power],23.1,24,22,PASS" gives the name "[Tx Power]", the value 23.1 and the
                    // limits 24 and 22.
                    string[] str = logLine.Substring(strReport.Length).Split(new char[] { ',' });
                    // The verdict field is only checked for containing PASS or FAIL in any letter
                    // case; the pass or fail outcome comes from EvalAndLogResults against the
                    // limits. A line that misses any check is ignored apart from the log above.
                    if (str.Length == 5 && str[0].Length > 0 && str[1].Length > 0
                        && str[2].Length > 0 && str[3].Length > 0 && (str[4].ToUpper().Contains("PASS") || str[4].ToUpper().Contains("FAIL")))
                    {
                        // Incremented before the code is built, so the first report in a run is
                        // item 1.
                        MtkMetaDrivers.testCount++;
                        // In the example, "[Tx Power]" becomes "Tx Power" and then "Tx_Power";
                        // trailing colons and spaces are also stripped.
                        str[0] = str[0].TrimStart(new char[] { '[', ' ' });
                        str[0] = str[0].TrimEnd(new char[] { ']', ' ', ':' });
                        str[0] = str[0].Replace(' ', '_');

                        ts = new TestSpec();
                        ts.Group = SpecGroup.RF_Stat_Analysis;
                        // Field 3 is passed first and field 2 second; a non-numeric limit throws
                        // into the outer catch after testCount has already advanced.
                        ts.AddLimits(Convert.ToDouble(str[3]), Convert.ToDouble(str[2]));
                        // Uses uppercase hex with minimum widths: sequence number 5 and item 3
                        // give "M0050003", and larger values only lengthen the code.
                        ts.MeasCode = string.Format(@"M{0:X3}{1:X4}", Testapplication.RecipeTestSequenceNumber, MtkMetaDrivers.testCount);
                        ts.MeasCodeDescription = str[0];
                        ts.Name = "";
                        ts.TestUseDescription = "";
                        ts.Units = "";

                        //--Add [test item] [test value] to the Dictionary section--
                        try
                        {
                            // Keyed by the upper-case name, so a repeated name keeps its first
                            // value. A failure here is only logged; if str[1] is not numeric, the
                            // same conversion below throws into the outer catch.
                            if (!TestItem_TestResult.ContainsKey(str[0].ToUpper()))
                                TestItem_TestResult.Add(str[0].ToUpper(), Convert.ToDouble(str[1]));
                        }
                        catch (Exception ex)
                        {
                            string msg = string.Format("Failed to Add Test item {0} with test value {1} to TestItem_TestResult", str[0], str[1]);
                            Testapplication.Logger.LogMessage(System.Reflection.MethodBase.GetCurrentMethod().Name,
                                callerName, msg + System.Environment.NewLine + ex.Message + System.Environment.NewLine + ex.StackTrace,
                                TraceEventType.Error);
                        }
                        // A non-zero status from the limit check sets the shared flag that the
                        // NSFT tests read after the library call; it is never cleared here.
                        EvalAndLogResults(callerName, ts, Convert.ToDouble(str[1]), out status);
                        if (status != 0)
                            MtkMetaDrivers.bLimitFail = true;
                    }
                }
                else if (logLine.Length > 0)
                {
                    Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Detail", logLine, TraceEventType.Information);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so no exception leaves this callback into the
                // native library that invoked it.
                Testapplication.Logger.LogMessage(Testapplication.EQUIP_NAME_FOR_LOGGING, "Error", string.Format("log \"{0}\" Error: {1}", logLine, ex.Message), TraceEventType.Information);
            }
        }
        #endregion
    }
}
