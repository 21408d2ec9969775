using System;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Linq;
using System.Text.RegularExpressions;

using Calc;
using ZendaZa;
using MotoCfc;
using testapplication;
using testcommandsharp;
using static BriveDor.Testapplication_NSFT;

#pragma warning disable 420,1591

namespace BriveDor
{
    /// <summary>
    /// Runs the vendor radio test scripts with retries and passes only when the run returns status
    /// 0 and every expected band shows both a transmit and a receive item in the results.
    /// </summary>
    public class QC_QIA_EXECUTE_VERIFY_XTT : RfTest
    {
        protected string TAG
        {
            get { return this.GetType().Name; }
        }

        protected override StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Starts at -1, so a retry count of zero or less, or an exception before any run, ends
            // as Fail.
            int status = -1;

            try
            {
                Testapplication.UnitTrackId = device.SerialNumber;
                Testapplication_NSFT nsftObj = new Testapplication_NSFT();
                nsftObj.SetCalTable(rfCalTable);
                nsftObj.SetDevice(device);
                nsftObj.SetRfTest(this);

                QualcommExecuteXttParameters executeXttParams = new QualcommExecuteXttParameters();

                // XML result logging is forced on here, which makes the parameter validation parse
                // XML_PARAMETER_KEY_VALUE_PAIR as JSON.
                executeXttParams.LogXmlResults = YesNoParameter.Yes;
                TestSpec statusSpec = new TestSpec();
                // Limits of 0 to 0 mean only a status of exactly 0 counts as a pass.
                statusSpec.AddLimits(0, 0);
                executeXttParams.StatusSpec = statusSpec;
                executeXttParams.TestName = TAG;

                // Calibration and verification runs use separate retry settings and loops; only
                // the verification loop sleeps between attempts.
                if (nsftObj.IsRunningCalibration(cache))
                {
                    //Attempt QIA for CAL xtt 4 times
                    int retryTimes = GetDefault(device, TAG + "_Retry_Times_For_Cal", 4);

                    // With the default of 4, the calibration script runs at most four times and
                    // the loop stops at the first attempt that passes the band check.
                    for (int i = 0; i < retryTimes; i++)
                    {
                        Moto.Log.Info(TAG, "====================Start execute xtt cal test=======================");
                        // Sub-results are cleared on each attempt, so only the last attempt's
                        // sub-results are kept.
                        SubResults.Clear();                       
                        status = nsftObj.QualcommExecuteXtt_CAL(executeXttParams);

                        if (status == 0)
                        {
                            //In 130.9.p, when the unit is not removed from the fixture and retested (for any reason, including testcommandserver crashes), QIA does not retest the bands already tested successively. 
                            string techToBeTestForSpecifiedStation = Testapplication_NSFT.GeTechToBeTestedForSpecifiedStation(device, cache, this);
                            string itemTepKeyNamePrefix = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_Tx_Item_KeyName", "TX_");
                            string itemRepKeyNamePrefix = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_Rx_Item_KeyName", "RX_");

                            // A status of 0 from the script alone is not enough, because bands
                            // already tested may be skipped on a retest; the band check has to
                            // confirm that transmit and receive items exist for every expected
                            // band.
                            if (CheckAllItemTested(nsftObj.TotalTestItem, new List<string>(techToBeTestForSpecifiedStation.Split(',')), itemTepKeyNamePrefix, itemRepKeyNamePrefix, device, cache))
                            {
                                status = 0;
                                Moto.Log.Info(TAG, "All test bands has been tested.");
                                break;
                            }
                            else
                            {
                                Moto.Log.Info(TAG, "Not all test bands has been tested...");
                                status = -1;
                            }
                        }

                        Moto.Log.Info(TAG, "====================End execute xtt cal test=======================");  
                    }

                    Moto.Log.Info(TAG, string.Format("====================Final test status {0}=======================", status));
                }
                else
                {
                   
                    //MDAT uses the MTM station model, with the MTM retest model set to Individual Retest Limits. This means that the DUTs are tested until a station test pass result. 
                    //To make sure we make a similar recurrence in a shorter step level in Autologger station,
                    //we restore the retry configuration in NSFT VERIFICATION CAL for QSSR V2,
                    //Retry_Times_On_Fail is set to 2, meaning retry QIA step two times.
                    int retryTimesOnFail = GetDefault(device, this.GetType().Name + "_Retry_Times_On_Fail", 2);
                    // With the default of 2 there are at most two attempts, with a one second
                    // pause after each failed one.
                    for (int i = 0; i < retryTimesOnFail; i++)
                    {
                        Moto.Log.Error(TAG, "====================Start execute xtt test=======================");
                        SubResults.Clear();
                        status = nsftObj.QualcommExecuteXtt_TEST(executeXttParams);

                        if (status == 0)
                        {
                            //In 130.9.p, when the unit is not removed from the fixture and retested (for any reason, including testcommandserver crashes), QIA does not retest the bands already tested successively. 
                            string techToBeTestForSpecifiedStation = Testapplication_NSFT.GeTechToBeTestedForSpecifiedStation(device, cache, this);
                            string itemTepKeyNamePrefix = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_Tx_Item_KeyName", "TX_");
                            string itemRepKeyNamePrefix = GetDefaultString(device, Testapplication_NSFT.GetCfgNamePrefix(device, cache) + "_Rx_Item_KeyName", "RX_");

                            if (CheckAllItemTested(nsftObj.TotalTestItem, new List<string>(techToBeTestForSpecifiedStation.Split(',')), itemTepKeyNamePrefix, itemRepKeyNamePrefix, device, cache))
                            {
                                status = 0;
                                Moto.Log.Info(TAG, "All test bands has been tested.");
                            }
                            else
                            {
                                Moto.Log.Info(TAG, "Not all test bands has been tested...");
                                status = -1;
                            }
                        }

                        Moto.Log.Error(TAG, "====================End execute xtt test=======================");

                        // Unlike the calibration loop, this loop stops here, after the end marker
                        // has been logged.
                        if (status == 0)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an unsupported technology thrown by the band check,
                // ends the step as Fail with no further retries.
                Moto.Log.Debug(TAG, " Exception found " + ex.Message + Environment.NewLine + ex.StackTrace);
                status = -1;
            }

            if (status == 0)
            {
                return StepResult.Passed;
            }
            else
            {
                return StepResult.Failed;
            }
        }

        /// <summary>
        /// The technology to be tested are restricted by xml action file,
        /// it does not mean all the bands defined in .qpst  <Band Selection> or .xtt file <Action> should be tested .
        /// For example: .xtt file <Action> contains all the bands and channels for CDMA/GSM/lte/wcdma and so on.
        /// But for LTE station TECH_TO_BE_TESTED_ON_LTE_STATION=LTE, only lte bands will be tested.
        /// </summary>
        private bool CheckAllItemTested(Dictionary<string, string> totalTestItem, List<string> techShouldBeTestted, string txItemKeyName, string rxItemKeyName, ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Builds expected pairs such as "LTE,B3" or "NR5GSUB6,n78" and looks for a result key
            // containing both strings, one that matches the transmit prefix and another that
            // matches the receive prefix. Stops at the first band that is missing either one.
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");

            // With no result items there is nothing to match, so the check fails.
            if (totalTestItem.Count <= 0)
            {
                return false;
            }
            List<string> expectedTechBandPairlist = new List<string>();
            foreach (string tech in techShouldBeTestted)
            {
                string bandsStr = string.Empty;
                GetTestBands(device, tech, out bandsStr, true);
                foreach (string band in bandsStr.Split(','))
                {
                    // The technology match ignores case, but the result keys are searched with
                    // case-sensitive Contains, so the technology name has to be written in the
                    // same case the keys use.
                    if (tech.Equals("LTE", StringComparison.OrdinalIgnoreCase) 
                        || tech.Equals("WCDMA", StringComparison.OrdinalIgnoreCase) )
                    {
                        // The band must not be followed by another digit in the key, so band "B1"
                        // does not match keys that contain "B12" or "B13".
                        expectedTechBandPairlist.Add(tech + "," + "B" + band);
                    }
                    else if (tech.Equals("CDMA", StringComparison.OrdinalIgnoreCase))
                    {
                        // Convert.ToInt32 throws on an empty or non-numeric band entry, and that
                        // fails the whole step.
                        string bandName = Testapplication_NSFT.GetBandNameBasedOnBandNumber(tech, Convert.ToInt32(band));
                        expectedTechBandPairlist.Add(tech + "," + "CDMA" + bandName);
                    }
                    else if (tech.Equals("NR5GSUB6", StringComparison.OrdinalIgnoreCase) || tech.Equals("NR5GFR1", StringComparison.OrdinalIgnoreCase)) 
                    {
                        // NR5GFR1 is folded into NR5GSUB6, so result keys are matched against the
                        // NR5GSUB6 name for both settings.
                        string nr5gTech = "NR5GSUB6";
                        expectedTechBandPairlist.Add(nr5gTech + "," + "n" + band);
                    }
                    else
                    {
                        throw new Exception(MethodBase.GetCurrentMethod().Name + ":tech " + tech + "not supported");
                    }
                }
            }

            bool isAllTested = true;
            foreach (string techBand in expectedTechBandPairlist)
            {
                string tech = techBand.Split(',')[0];
                string band = techBand.Split(',')[1];
  
                bool hasBeenTestedTx = false;
                bool hasBeenTestedRx = false;
                Moto.Log.Info(TAG, "check whether expected tech:" + tech + " " + band + " has been tested");
                foreach (KeyValuePair<string, string> item in totalTestItem)
                {
                    string testItem = item.Key;

                    if (testItem.Contains(tech) && Regex.IsMatch(testItem, Regex.Escape(band) + @"(?!\d)"))
                    {
                        // The prefixes are used as regular expressions, so any regex
                        // metacharacters in the configured values take effect. A key that matches
                        // the transmit pattern is never also counted as receive.
                        if (Regex.IsMatch(testItem, txItemKeyName))
                        {
                            Moto.Log.Info(TAG, "Tech:" + tech + " and band:" + band + " tx has been tested!");
                            hasBeenTestedTx = true;
                        }
                        else if (Regex.IsMatch(testItem, rxItemKeyName))
                        {
                            Moto.Log.Info(TAG, "Tech:" + tech + " and band:" + band + " rx has been tested!");
                            hasBeenTestedRx = true;
                        }
                    }

                    if(hasBeenTestedRx && hasBeenTestedTx)
                    {
                        break;
                    }
                }
                if (!hasBeenTestedRx || ! hasBeenTestedTx )
                {
                    Moto.Log.Info(TAG, "expected tech:" + tech + " " + band + " not tested!");
                    isAllTested = false;
                    break;
                }
            }
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "End");
            return isAllTested;
        }

        /// <summary>
        /// The technology to be tested are restricted by xml action file,
        /// it does not mean all the bands defined in .qpst  <Band Selection> or .xtt file <Action> should be tested .
        /// For example: .xtt file <Action> contains all the bands and channels for CDMA/GSM/lte/wcdma and so on.
        /// But for LTE station TECH_TO_BE_TESTED_ON_LTE_STATION=LTE, only lte bands will be tested.
        /// </summary>
        private bool CheckAllItemTested(Dictionary<string, string> totalTestItem, List<string> techShouldBeTestted, ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Variant that needs only one result key per band, without telling transmit apart from
            // receive. Stops at the first band that is missing.
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");

            if (totalTestItem.Count <= 0)
            {
                return false;
            }

            List<string> expectedTechBandPairlist = new List<string>();
            foreach (string tech in techShouldBeTestted)
            {
                string bandsStr = string.Empty;
                GetTestBands(device, tech, out bandsStr, true);
                foreach (string band in bandsStr.Split(','))
                {
                    if (tech.Equals("LTE", StringComparison.OrdinalIgnoreCase) 
                        || tech.Equals("WCDMA", StringComparison.OrdinalIgnoreCase) )
                    {
                        expectedTechBandPairlist.Add(tech + "," + "B" + band);
                    }
                    else if (tech.Equals("CDMA", StringComparison.OrdinalIgnoreCase))
                    {                        
                        string bandName = Testapplication_NSFT.GetBandNameBasedOnBandNumber(tech, Convert.ToInt32(band));
                        expectedTechBandPairlist.Add(tech + "," + "CDMA" + bandName);
                    }
                    else if (tech.Equals("NR5GSUB6", StringComparison.OrdinalIgnoreCase) || tech.Equals("NR5GFR1", StringComparison.OrdinalIgnoreCase))
                    {
                        string nr5gTech = "NR5GSUB6";
                        expectedTechBandPairlist.Add(nr5gTech + "," + "n" + band);
                    }
                    else
                    {
                        throw new Exception(MethodBase.GetCurrentMethod().Name + ":tech " + tech + "not supported");
                    }
                }
            }

            bool isAllTested = true;
            foreach (string techBand in expectedTechBandPairlist)
            {
                string tech = techBand.Split(',')[0];
                string band = techBand.Split(',')[1];
                Moto.Log.Info(TAG, "check whether expected tech:" + tech + " " +  band + " has been tested");
                // Any single key containing both the technology and the band counts, so a
                // transmit-only result passes here.
                bool hasBeenTested = false;
                foreach (KeyValuePair<string, string> item in totalTestItem)
                {
                    string testItem = item.Key;
                    if (testItem.Contains(tech) && testItem.Contains(band))
                    {
                        Moto.Log.Info(TAG, "Tech:" + tech + " and band:" + band + " has been tested!");
                        hasBeenTested = true;
                        break;
                    }
                }
                if (!hasBeenTested)
                {
                    Moto.Log.Info(TAG, "expected tech:" + tech + " " + band + " not tested!");
                    isAllTested = false;
                    break;
                }
            }
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "End");
            return isAllTested;
        }

        /// <summary>
        /// The technology to be tested are restricted by xml action file,
        /// it does not mean all the bands defined in .qpst  <Band Selection> or .xtt file <Action> should be tested .
        /// For example: .xtt file <Action> contains all the bands and channels for CDMA/GSM/lte/wcdma and so on.
        /// But for LTE station TECH_TO_BE_TESTED_ON_LTE_STATION=LTE, only lte bands will be tested.
        /// </summary>
        private bool CheckAllItemTested(Dictionary<string, string> totalTestItem, ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
            // Variant that takes its technology list from the result keys instead of the station
            // configuration, using the text before the first underscore. Unlike the other
            // variants, it checks every band before returning.
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "Start...");

            if (totalTestItem.Count <= 0)
            {
                return false;
            }

            List<string> techlist = new List<string>();
            foreach (KeyValuePair<string, string> item in totalTestItem)
            {
                string testItem = item.Key;
                // For example, a key "LTE_B3_TX" gives "LTE". A key whose first segment is not one
                // of the names below causes an exception.
                string tech = testItem.Split(new char[] { '_' })[0];

                if (!techlist.Contains(tech))
                {
                    techlist.Add(tech);
                }
            }

            List<string> expectedTechBandPairlist = new List<string>();
            foreach (string tech in techlist)
            {
                string bandsStr = string.Empty;
                GetTestBands(device, tech, out bandsStr, true);
                foreach (string band in bandsStr.Split(','))
                {
                    // Matching here is case-sensitive, and NR5GFR1 is not accepted, unlike in the
                    // other variants.
                    if (tech.Equals("LTE") || tech.Equals("WCDMA"))
                    {
                        expectedTechBandPairlist.Add(tech + "," + "B" + band);
                    }
                    else if (tech.Equals("CDMA"))
                    {
                        string bandName = Testapplication_NSFT.GetBandNameBasedOnBandNumber(tech, Convert.ToInt32(band));
                        expectedTechBandPairlist.Add(tech + "," + "CDMA" + bandName);
                    }
                    else if (tech.Equals("NR5GSUB6"))
                    {
                        expectedTechBandPairlist.Add(tech + "," + "n" + band);
                    }
                    else
                    {
                        throw new Exception(MethodBase.GetCurrentMethod().Name + ":tech " + tech + "not supported");
                    }
                }
            }

            bool isAllTested = true;
            foreach (string techBand in expectedTechBandPairlist)
            {
                string tech = techBand.Split(',')[0];
                string band = techBand.Split(',')[1];
                Moto.Log.Info(TAG, "check whether expected tech:" + tech + " " + band + " has been tested");
                bool hasBeenTested = false;
                foreach (KeyValuePair<string, string> item in totalTestItem)
                {
                    string testItem = item.Key;
                    if (testItem.Contains(tech) && testItem.Contains(band))
                    {
                        hasBeenTested = true;
                    }
                }
                if (!hasBeenTested)
                {
                    Moto.Log.Info(TAG, "expected tech:" + tech + " " + band + " not tested!");
                    isAllTested = false;
                }
            }
            Moto.Log.Info(MethodBase.GetCurrentMethod().Name, "End");
            return isAllTested;
        }
    }
}
#pragma warning restore
