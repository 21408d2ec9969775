/*
 * Runs a scan on the 34972A multimeter stored in the cache under "dmm" to read off current on one
 * or more channels, averaging each channel over a configured number of sweeps and reporting the
 * averages in microamps. TestRun first writes SCPI setup commands built from device defaults, then
 * starts the scan, polls the status register until it reports completion or a timeout passes,
 * reads the data back as a definite-length block and parses it per channel. The averages are kept
 * in the public measurementValues array; when IsProcessingReadings is true they are also checked
 * against the "PCB_Off_Current_uA" limit, otherwise a caller such as the impedance test reads the
 * array and judges it itself.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ZendaZa;
using Log = Moto.Log;



using Microsoft.VisualBasic;




namespace BriveDor
{
    /// <summary>
    /// Test to measure off current via Agilent34972A. 
    /// </summary>
    public class MeasureOffCurrentVia34972A : RfTest
    {
        /// <summary>
        /// True if processing readings inside this class.Otherwise, do not process readings in this class.
        /// </summary>
        public bool IsProcessingReadings = true;

        /// <summary>
        /// Current values measured by the test set.
        /// </summary>
        public double[] measurementValues = null;

        /// <summary>
        /// Get log tag.
        /// </summary>
        private string TAG
        {
            get
            {
                return this.GetType().Name;
            }
        }

        /// <summary>
        /// Log heading which indicates which equipment is used. 
        /// </summary>
        private string EQUIP_NAME_FOR_LOGGING
        {
            get
            {
                return this.GetType().FullName;
            }
        }


        /// <summary>
        /// Whether the 34972A related parameter configured.
        /// </summary>
        private static bool IsParameterAlreadyConfigured = false;

        /// <summary>
        /// Number of measurement channel.
        /// </summary>
        private static int NumberOfSlots = 1;

        /// <summary>
        /// Number of scan sweeps.
        /// </summary>
        private static int sweepCount = 1;

        /// <summary>
        /// Number of elements returned for each channel
        /// </summary>
        private static int numberOfElementsReturnedForEachChannel = 1;

        /// <summary>
        /// Whether external equipment is perfomed test.
        /// </summary>
        /// <param name="device">IDevice instance</param>
        /// <param name="cache">ICache instance</param>
        /// <returns>Test result</returns>
        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // default(StepResult) stays the result when IsProcessingReadings is false, because the
            // parsing path then never assigns res.
            StepResult res = default(StepResult);

            IDMM dmm = cache.Read<IDMM>("dmm");

            Convert.ToBoolean(GetDefaultString(device, "USBImpedanceTest_MeasureImpedance", "false"));

            Convert.ToBoolean(GetDefaultString(device, "USBImpedanceTest_MeasureCurrent", "true"));

            IsParameterAlreadyConfigured = false;

            if (!IsParameterAlreadyConfigured)
            {
                // The scan list comes from device defaults without the "(@...)" wrapper, for
                // example "121" or "101:105,110", and is wrapped here to form the SCPI channel
                // list.
                string scanList = GetDefaultString(device, "34972A_CurrentTest_ScanList", "121");
                string SCPI_ScanList = "(@" + scanList + ")";

                dmm.WriteCmd("ROUT:SCAN " + SCPI_ScanList);

                // NumberOfSlots sizes the result array and the parse stride later, so it must
                // match the channels the instrument actually scans.
                NumberOfSlots = GetNumberOfSlotsFromScanList(scanList);

                string SCPI_CurrentType = GetDefaultString(device, "34972A_CurrentTest_Type_AC_DC", "DC").ToUpper();

                dmm.WriteCmd("CONFigure:CURRent:" + SCPI_CurrentType + " " + SCPI_ScanList);

                string measurementRange = GetDefaultString(device, "34972A_CurrentTest_SpecifiedMeasurementRange", "").Trim();
                if (measurementRange.Length > 0)
                {
                    // Several ranges may be given separated by '|'; each is sent as a separate
                    // RANGe command, in the order listed.
                    string[] measurementRanges = measurementRange.Split('|');
                    foreach (string measureRange in measurementRanges)
                    {
                        dmm.WriteCmd("SENSe:CURRent:" + SCPI_CurrentType + ":RANGe " + measureRange);
                    }
                }

                string NPLC = GetDefaultString(device, "34972A_CurrentTest_NumberOfNPLC", "").Trim();
                if (NPLC.Length > 0)
                {
                    string[] NPLCs = NPLC.Split('|');
                    foreach (string NPLC_Cfg in NPLCs)
                    {
                        dmm.WriteCmd("SENSe:CURRent:" + SCPI_CurrentType + ":NPLC " + NPLC_Cfg);
                    }
                }

                string delayTime = GetDefaultString(device, "34972A_CurrentTest_DelayOfChannelReading", "").Trim();
                if (delayTime.Length > 0)
                {
                    string[] delayTimes = delayTime.Split('|');
                    foreach (string delay in delayTimes)
                    {
                        dmm.WriteCmd("ROUTe:CHANnel:DELay " + delay);
                    }
                }

                // sweepCount is both the trigger count sent to the instrument and the divisor used
                // to average each channel later; non-numeric text throws here, and this method has
                // no catch.
                sweepCount = Convert.ToInt32(GetDefaultString(device, "34972A_CurrentTest_SweepCount", "1"));

                dmm.WriteCmd("TRIG:COUN " + sweepCount);

                string channelON = GetDefaultString(device, "34972A_CurrentTest_ReadingFormat_ChannelON", "OFF").ToUpper();
                string unitON = GetDefaultString(device, "34972A_CurrentTest_ReadingFormat_UnitON", "OFF").ToUpper();
                string alarmON = GetDefaultString(device, "34972A_CurrentTest_ReadingFormat_AlarmON", "OFF").ToUpper();
                string timeON = GetDefaultString(device, "34972A_CurrentTest_ReadingFormat_TimeON", "OFF").ToUpper();

                dmm.WriteCmd("FORMat:READing:CHANnel " + channelON);
                dmm.WriteCmd("FORMat:READing:UNIT " + unitON);
                dmm.WriteCmd("FORMat:READing:ALARm " + alarmON);
                dmm.WriteCmd("FORMat:READing:TIME " + timeON);

                // Counts the comma-separated fields the instrument returns per channel: the
                // reading always, plus one each for channel number, alarm and time when enabled;
                // the unit setting leaves the count unchanged. For example, channel and time ON
                // give 3.
                numberOfElementsReturnedForEachChannel = 1;//the value must be returned item
                if (channelON == "ON")
                {
                    numberOfElementsReturnedForEachChannel++;
                }

                if (unitON == "ON")
                {
                    numberOfElementsReturnedForEachChannel = numberOfElementsReturnedForEachChannel;
                }

                if (alarmON == "ON")
                {
                    numberOfElementsReturnedForEachChannel++;
                }

                if (timeON == "ON")
                {
                    numberOfElementsReturnedForEachChannel++;
                }

                IsParameterAlreadyConfigured = true;
            }
            else
            {
                Log.Info(TAG, "Parematers already configured, skip to configure again.");
            }

            #region Execute Test
            dmm.WriteCmd("INIT");

            // The scan is treated as done when the trimmed STATus:OPERation:CONDition? reply
            // equals this text exactly, "+0" by default.
            string expectedSetStatus = GetDefaultString(device, "34972A_CurrentTest_ExpectedReturnedDataFromTestSetWhenScanIsDone", "+0");
            bool isExecuteSuccess = false;

            // Timeout in whole seconds, compared against the stopwatch in milliseconds; the
            // default 20 gives a 20000 ms budget. The loop sends queries back to back with no
            // sleep and always polls at least once, even when the budget is zero.
            int expectTotalTestTime = Convert.ToInt32(GetDefaultString(device, "34972A_CurrentTest_ExpectedTotalTestTimeInSeconds", "20"));
            Log.Info(TAG, "Expected test time:" + expectTotalTestTime);

            Stopwatch sw = new Stopwatch();
            sw.Start();
            do
            {
                // Two scan-time queries precede every status query in each pass; their replies are
                // discarded.
                dmm.QueryCmd("SYSTem:TIME:SCAN?");

                dmm.QueryCmd("SYSTem:TIME:SCAN?");
                if (dmm.QueryCmd("STATus:OPERation:CONDition?").Trim() == expectedSetStatus)
                {
                    isExecuteSuccess = true;
                    Log.Info(TAG, "Scan is done!");
                    break;
                }

            } while (sw.ElapsedMilliseconds < expectTotalTestTime * 1000);

            Log.Info(TAG, "Channel Scan Elapsed seconds:" + (sw.ElapsedMilliseconds / 1000));

            #endregion

            if (isExecuteSuccess)//can get measure data
            {
                // The DATA:POINts? reply has its first character dropped before conversion, so
                // "+6" becomes 6, and that count is requested with R?.
                int numberOfRetrievedValues = Convert.ToInt32(dmm.QueryCmd("DATA:POINts?").Trim().Substring(1));

                string returnedValues = dmm.QueryCmd("R? " + numberOfRetrievedValues).Trim();

                // One accumulator per channel, starting at zero and summed over all sweeps.
                measurementValues = new double[NumberOfSlots];
                for (int i = 0; i < measurementValues.Length; i++)
                {
                    measurementValues[i] = 0;
                }

                #region Handle return value
                // The reply is a definite-length block: '#', one digit n, n digits giving the data
                // length, then the data. For "#217+1.0E-06,+2.0E-06", n is 2, the length is 17,
                // and the 17 characters from index 4 are split on commas.
                if (returnedValues.StartsWith("#"))
                {
                    int lengthOfLengthSpecifier = Convert.ToInt32(returnedValues.Substring(1, 1));
                    int lengthOfSpecifierAndData = Convert.ToInt32(returnedValues.Substring(2, lengthOfLengthSpecifier));
                    string[] results = returnedValues.Substring(2 + lengthOfLengthSpecifier, lengthOfSpecifierAndData).Split(',');
                    // Each sweep contributes NumberOfSlots groups of
                    // numberOfElementsReturnedForEachChannel fields. The outer loop steps one
                    // sweep at a time and the inner loop takes only the first field of each group,
                    // with j counting channels. With 2 channels, 2 fields each and 3 sweeps,
                    // readings are taken at indexes 0, 2, 4, 6, 8 and 10.
                    int numberOfValuesForEachSweep = NumberOfSlots * numberOfElementsReturnedForEachChannel;
                    for (int i = 0; i < results.Length; i += numberOfValuesForEachSweep)
                    {
                        int j = 0;
                        for (int k = 0; k < numberOfValuesForEachSweep; k += numberOfElementsReturnedForEachChannel)
                        {
                            // An overload marker or the 9.9E+37 value is logged and replaced by
                            // 9.9E+37 itself, so the channel sum becomes very large instead of
                            // failing to parse.
                            if ((results[i + k]).ToUpper().Contains("OVLD")
                                || (results[i + k]).ToUpper().Contains("9.9E+37"))
                            {
                                Log.Error(TAG, "Channel " + (j + 1) + " measurement value is " + results[i + k]);
                                results[i + k] = (9.9E+37).ToString();
                            }

                            // Only the text before the first space is converted, which drops
                            // anything appended to the number after a space.
                            measurementValues[j] += Convert.ToDouble(results[i + k].Trim().Split(' ')[0]);
                            j++;
                        }
                    }

                    // convert to uA and average over sweeps
                    for (int i = 0; i < measurementValues.Length; i++)
                    {
                        // Two sweeps reading 1.5e-6 A and 2.5e-6 A sum to 4e-6; times 1e6 is 4,
                        // divided by 2 gives 2 uA.
                        measurementValues[i] = measurementValues[i] * 1e+06 / sweepCount;
                    }

                    // measurementValues is left populated either way; with processing off, res
                    // keeps its default value.
                    if (IsProcessingReadings)
                    {
                        res = ProcessReadings(measurementValues, device);
                    }
                }
                else
                {
                    // By this point measurementValues already holds a zero-filled array, so it is
                    // no longer null when this path returns.
                    Log.Error(TAG, "Returned data from test set is invalid:" + returnedValues);

                    return StepResult.Failed;
                }
                #endregion
            }
            else//cannot get test data
            {
                // The extra status query only feeds the log message; measurementValues is not
                // assigned on this path.
                Log.Error(TAG, "Failed to get data from test set or operation is time out." + "\r\n" + dmm.QueryCmd("STATus:OPERation:CONDition?"));
                return StepResult.Failed;
            }

            return res;
        }

        /// <summary>
        /// Process measurement values.
        /// </summary>
        /// <param name="measurementValues">Current values</param>
        /// <param name="device">Current test device</param>
        /// <returns>Overall test result</returns>
        private StepResult ProcessReadings(double[] measurementValues, IDevice device)
        {
            StepResult res = StepResult.Passed;

            // All channels are checked against the same limit name, every channel is checked even
            // after one fails, and any failure makes the whole result Failed.
            for (int i = 0; i < measurementValues.Length; i++)
            {
                if (CheckLimits(device, "PCB_Off_Current_uA", measurementValues[i]) != StepResult.Passed)
                {
                    res = StepResult.Failed;
                }
            }

            return res;
        }

        /// <summary>
        /// Get number of slots from scan list string.
        /// </summary>
        /// <param name="scanList">Scan list</param>
        /// <returns>Number of slots</returns>
        private int GetNumberOfSlotsFromScanList(string scanList)
        {
            int res = 0;

            Log.Info(TAG, "Passed in Scan list:" + scanList);

            // Trimming removes any leading or trailing '(', '@' and ')' characters, so
            // "(@101:105)" and "101:105" count the same.
            scanList = scanList.Trim("(@)".ToCharArray()).Trim();

            Log.Info(TAG, "Start processing Scan list:" + scanList);

            // A range "a:b" counts b - a + 1 channels and a single entry counts one, so
            // "101:105,110" gives 5 + 1 = 6. Non-numeric range parts make Convert.ToInt32 throw.
            foreach (string slot in scanList.Split(','))
            {
                if (slot.Contains(":"))
                {
                    res += Convert.ToInt32(slot.Split(':')[1]) - Convert.ToInt32(slot.Split(':')[0]) + 1;
                }
                else
                {
                    res += 1;
                }
            }

            Log.Info(TAG, "Number of measurement channel:" + res);

            return res;
        }
    }
}
