/*
 * Measures the resistance of the USB pins through the 34972A stored in the cache under "dmm" and,
 * when enabled, the board off current through a nested MeasureOffCurrentVia34972A run. The
 * impedance part follows the same sequence as the current test: SCPI setup from device defaults,
 * INIT, status polling with a timeout, then parsing a definite-length block into per-channel
 * averages over the sweeps. Each channel average is checked against its own pin limit, and the
 * current readings, taken from the nested test's public array, are checked here against the
 * off-current limit.
 */
using System;
using System.Linq;
using ZendaZa;
using Log = Moto.Log;
using System.Diagnostics;

namespace BriveDor
{
    /// <summary>
    /// Test to measurement USB Impedance via Agilent34972 and QC1 test set. 
    /// </summary>
    public class USBImpedenceTest : RfTest
    {
        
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
            // Stays the default value if neither measurement is enabled.
            StepResult res = default(StepResult);

            IDMM dmm = cache.Read<IDMM>("dmm");

            // Impedance defaults to on and current to off; Convert.ToBoolean accepts "true" or
            // "false" in any letter case and throws on other text, which this method does not
            // catch.
            bool isImpedanceRequired = Convert.ToBoolean(GetDefaultString(device, "USBImpedanceTest_MeasureImpedance", "true"));

            bool isCurrentRequired = Convert.ToBoolean(GetDefaultString(device, "USBImpedanceTest_MeasureCurrent", "false"));

            IsParameterAlreadyConfigured = false;
            if (isImpedanceRequired)
            {
                if (!IsParameterAlreadyConfigured)
                {
                    // The default scan covers channels 101 through 105, which
                    // GetNumberOfSlotsFromScanList counts as five pins.
                    string scanList = GetDefaultString(device, "USBImpedanceTest_ScanList", "101:105");
                    string SCPI_ScanList = "(@" + scanList + ")";

                    dmm.WriteCmd("ROUT:SCAN " + SCPI_ScanList);

                    NumberOfSlots = GetNumberOfSlotsFromScanList(scanList);

                    // Two-wire selects RESistance, otherwise FRESistance, four-wire resistance;
                    // the same keyword is reused in every SENSe command below so all settings
                    // apply to the chosen function.
                    bool isUseTwoWireForMeasurement = Convert.ToBoolean(GetDefaultString(device, "USBImpedanceTest_UseTwoWireMeasurement", "true"));

                    string SCPI_ImpedanceMeasurementType = string.Empty;

                    if (isUseTwoWireForMeasurement)
                    {
                        SCPI_ImpedanceMeasurementType = "RESistance";
                    }
                    else
                    {
                        SCPI_ImpedanceMeasurementType = "FRESistance";
                    }


                    dmm.WriteCmd("CONFigure:" + SCPI_ImpedanceMeasurementType + " " + SCPI_ScanList);

                    // Each '|' separated entry is written as its own ROUTe:CHANnel:DELay command.
                    string delayTime = GetDefaultString(device, "USBImpedanceTest_DelayOfChannelReading", "").Trim();
                    if (delayTime.Length > 0)
                    {
                        string[] delayTimes = delayTime.Split('|');
                        foreach (string voltageRating in delayTimes)
                        {
                            dmm.WriteCmd("ROUTe:CHANnel:DELay " + voltageRating);
                        }
                    }
                    

                    // sweepCount sets the trigger count and later both the expected reading count
                    // and the averaging divisor.
                    sweepCount = Convert.ToInt32(GetDefaultString(device, "USBImpedanceTest_SweepCount", "1"));

                    dmm.WriteCmd("TRIG:COUN " + sweepCount);

                    // Output compensation, NPLC and range values follow the same '|' list
                    // convention, each entry becoming one SENSe command for the selected function.
                    string outputComp = GetDefaultString(device, "USBImpedanceTest_OutputComp", "").Trim().ToUpper();

                    if (outputComp.Length > 0)
                    {
                    	string[] outputComps = outputComp.Split('|');
                    	foreach (string outputComp_Cfg in outputComps)
                    	{
                    		dmm.WriteCmd("SENSe:" + SCPI_ImpedanceMeasurementType + ":OCOM " + outputComp_Cfg);
                    	}
                    }
                    
                    string NPLC = GetDefaultString(device, "USBImpedanceTest_NumberOfNPLC", "").Trim();
                    
                    if (NPLC.Length > 0) 
                    {	
                    	string[] NPLCs = NPLC.Split('|');
                    	foreach (string NPLC_Cfg in NPLCs)
                    	{
                    		dmm.WriteCmd("SENSe:" + SCPI_ImpedanceMeasurementType + ":NPLC " + NPLC_Cfg);
                    	}
                    }

                    
                    string measurementRange = GetDefaultString(device, "USBImpedanceTest_SpecifiedMeasurementRange", "").Trim();
                    if (measurementRange.Length > 0)
                    {
                        string[] measurementRanges = measurementRange.Split('|');
                        foreach (string measureRange in measurementRanges)
                        {
                            dmm.WriteCmd("SENSe:" + SCPI_ImpedanceMeasurementType + ":RANGe " + measureRange);
                        }
                    }


                    string channelON = GetDefaultString(device, "USBImpedanceTest_ReadingFormat_ChannelON", "OFF").ToUpper();
                    string unitON = GetDefaultString(device, "USBImpedanceTest_ReadingFormat_UnitON", "OFF").ToUpper();
                    string alarmON = GetDefaultString(device, "USBImpedanceTest_ReadingFormat_AlarmON", "OFF").ToUpper();
                    string timeON = GetDefaultString(device, "USBImpedanceTest_ReadingFormat_TimeON", "OFF").ToUpper();


                    dmm.WriteCmd("FORMat:READing:CHANnel " + channelON);
                    dmm.WriteCmd("FORMat:READing:UNIT " + unitON);
                    dmm.WriteCmd("FORMat:READing:ALARm " + alarmON);
                    dmm.WriteCmd("FORMat:READing:TIME " + timeON);

                    // Fields per channel: the reading plus one each for channel, alarm and time
                    // when ON; units leave the count unchanged. This must match what the
                    // instrument sends, or the length check below fails.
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
                // Starts the scan; completion is detected only by the polling below.
                dmm.WriteCmd("INIT");

                // The scan counts as complete when the trimmed status reply equals this text, "+0"
                // unless configured.
                string expectedSetStatus = GetDefaultString(device, "USBImpedanceTest_ExpectedReturnedDataFromTestSetWhenScanIsDone", "+0");
                bool isExecuteSuccess = false;

                // Budget in seconds compared to elapsed milliseconds: 20 means the loop gives up
                // after about 20000 ms, having polled at least once.
                int expectTotalTestTime = Convert.ToInt32(GetDefaultString(device, "USBImpedanceTest_ExpectedTotalTestTimeInSeconds", "20"));
                Log.Info(TAG, "Expected test time:" + expectTotalTestTime);


                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Looping reading values back to get true data
                // Notice: cannot add delay between two commands, otherwise, test set will return blank value
                //then cannot telling scan is done or not from test set
                do
                {
                    dmm.QueryCmd("SYSTem:TIME:SCAN?");//if does not output this command, will cause error returned value. 

                    dmm.QueryCmd("SYSTem:TIME:SCAN?");//if does not output this command, will cause error returned value. 
                    if (dmm.QueryCmd("STATus:OPERation:CONDition?").Trim() == expectedSetStatus)
                    {
                        isExecuteSuccess = true;
                        Log.Info(TAG, "Scan is done!");
                        break;
                    }

                } while (sw.ElapsedMilliseconds < expectTotalTestTime * 1000);// time out, default is 20 seconds


                Log.Info(TAG, "Channel Scan Elapsed seconds:" + (sw.ElapsedMilliseconds / 1000));

                #endregion


                if (isExecuteSuccess)//can get measure data
                {
                    // The first character of the DATA:POINts? reply is dropped before conversion,
                    // so "+10" means 10 readings are requested with R?.
                    int numberOfRetrievedValues = Convert.ToInt32(dmm.QueryCmd("DATA:POINts?").Trim().Substring(1));

                    string returnedValues = dmm.QueryCmd("R? " + numberOfRetrievedValues).Trim();

                    // One accumulator per pin, summed over every sweep and divided by sweepCount
                    // at the end.
                    double[] measureResult = new double[NumberOfSlots];
                    for (int i = 0; i < measureResult.Length; i++)
                    {
                        measureResult[i] = 0;
                    }

                    #region Handle return value
                    // Definite-length block: '#', a digit n, n length digits, then the data.
                    // "#217+1.0E+02,+2.0E+02" gives n = 2, length 17, and the data starts at index
                    // 4.
                    if (returnedValues.StartsWith("#"))
                    {
                        int lengthOfLengthSpecifier = Convert.ToInt32(returnedValues.Substring(1, 1));
                        int lengthOfSpecifierAndData = Convert.ToInt32(returnedValues.Substring(2, lengthOfLengthSpecifier));
                        string specifierAndData = returnedValues.Substring(2 + lengthOfLengthSpecifier, lengthOfSpecifierAndData);
                        Log.Verbose(TAG, "Useful reading values:" + specifierAndData);

                        string[] results = specifierAndData.Split(',');
                        // The expected total is channels times fields per channel times sweeps: 5
                        // pins, one field and 3 sweeps need exactly 15 values.
                        int numberOfValuesForEachSweep = NumberOfSlots * numberOfElementsReturnedForEachChannel;
                        // A length mismatch is logged and reported as a test error before parsing.
                        if (results.Length != (numberOfValuesForEachSweep * sweepCount))
                        {
                            Log.Error(TAG, "Readings from test set doesn't meet required length:" + (numberOfValuesForEachSweep * sweepCount));
                            return StepResult.Failed;
                        }
                        // The outer loop walks one sweep at a time and the inner loop picks the
                        // first field of each channel group; j is the pin index that accumulates
                        // across sweeps.
                        for (int i = 0; i < results.Length; i += numberOfValuesForEachSweep)
                        {
                            int j = 0;
                            for (int k = 0; k < numberOfValuesForEachSweep; k += numberOfElementsReturnedForEachChannel)
                            {
                                Log.Verbose(TAG, "Processing reading value:" + results[i + k]);
                                // Unlike the current test, only the first space-separated token is
                                // kept before the overload check, so a trailing suffix does not
                                // hide an E+37 ending.
                                results[i + k] = results[i + k].Trim().Split(' ')[0];
                                if ((results[i + k]).ToUpper().Contains("OVLD") 
                                	|| (results[i + k]).ToUpper().EndsWith("E+37"))
                                {
                                    Log.Error(TAG, "Channel " + (j + 1) + " measurement value is " + results[i + k]);
                                    // Overloaded readings are replaced by 9.9E+37 so the pin's
                                    // average stays numeric and very large instead of failing the
                                    // conversion.
                                    results[i + k] = (9.9E+37).ToString();
                                }

                                measureResult[j] += Convert.ToDouble(results[i + k]);
                                j++;
                            }
                        }

                        for (int i = 0; i < measureResult.Length; i++)
                        {
                            // One pin reading 90, 91 and 92 over three sweeps sums to 273 and
                            // averages to 91.
                            measureResult[i] = measureResult[i] / sweepCount;
                        }


                        // Limits are looked up per pin as USBImpedanceTest_Pin1,
                        // USBImpedanceTest_Pin2 and so on, in scan-list order.
                        res = ProcessReadings(measureResult, device);
                    }
                    else
                    {
                        Log.Error(TAG, "Returned data from test set is invalid:" + returnedValues);

                        return StepResult.Failed;
                    }
                    #endregion
                }
                else//cannot get test data
                {
                    // The extra status query only feeds the log message.
                    Log.Error(TAG, "Failed to get data from test set or operation is time out." + "\r\n" + dmm.QueryCmd("STATus:OPERation:CONDition?"));
                    return StepResult.Failed;
                }
            }

            // Current runs as a nested step with its own limit check turned off; its result then
            // replaces res unless the impedance measurement already failed.
            if (isCurrentRequired)
            {
                // The nested step uses its own 34972A_CurrentTest defaults and rewrites the
                // instrument's scan list and function, replacing the impedance setup.
                MeasureOffCurrentVia34972A testReadingSample = new MeasureOffCurrentVia34972A();
                testReadingSample.IsProcessingReadings = false;
                // The value returned by Run is not used; success is judged only by whether
                // measurementValues was filled.
                testReadingSample.Run(device, cache);
                
                // measurementValues stays null when the nested scan never reached allocation, such
                // as on a timeout; after an invalid block reply it is a zero-filled array instead.
                if (testReadingSample.measurementValues == null)
                {
                    Log.Error(TAG, "Failed to get current readings from test set.");
                    return StepResult.Failed;
                }
                StepResult currentRes = ProcessCurrentReadings(testReadingSample.measurementValues, device);
                if (!isImpedanceRequired || res == StepResult.Passed)
                {
                    res = currentRes;
                }
            }

            return res;
        }

        /// <summary>
        /// Process measurement values.
        /// </summary>
        /// <param name="measurementValues">Impedance values</param>
        /// <param name="device">Current test device</param>
        /// <returns>Overall test result</returns>
        private StepResult ProcessReadings(double[] measurementValues, IDevice device)
        {
            StepResult res = StepResult.Passed;

            for (int i = 0; i < measurementValues.Length; i++)
            {
                if (CheckLimits(device, "USBImpedanceTest_Pin" + (i + 1), measurementValues[i]) != StepResult.Passed)
                {
                    res = StepResult.Failed;
                }
            }

            return res;
        }


        /// <summary>
        /// Process measurement values.
        /// </summary>
        /// <param name="measurementValues">Current values</param>
        /// <param name="device">Current test device</param>
        /// <returns>Overall test result</returns>
        private StepResult ProcessCurrentReadings(double[] measurementValues, IDevice device)
        {
            StepResult res = StepResult.Passed;

            for (int i = 0; i < measurementValues.Length; i++)
            {
                // Every current channel shares the single PCB_Off_Current_uA limit.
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

            Log.Info(TAG,"Passed in Scan list:"+scanList);

            // Strips any '(', '@' or ')' from both ends before splitting on commas.
            scanList = scanList.Trim("(@)".ToCharArray()).Trim();

            Log.Info(TAG, "Start processing Scan list:" + scanList);

            foreach (string slot in scanList.Split(','))
            {
                if (slot.Contains(":"))
                {
                    // A range a:b adds b - a + 1 channels: "101:105" adds 5, and "101:105,110"
                    // totals 6.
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
