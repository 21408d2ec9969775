/*
 * Runs bench RF checks on a handset from GUI button handlers. It combines a signal generator and
 * analyzer object (testSet), a power meter and two command channels (qcom, blan), and logs each
 * outcome to Moto.Log as a tab-separated name, value and PASS or FAIL line. GPS and both WLAN
 * bands follow one pattern: load a calibration file into the shared rfcaltable, set up the
 * instruments and handset, take one reading, then either derive and store a calibration factor or
 * correct the reading and compare it to limits. Calibration runs start from CalFileDefault.txt and
 * only reach CalFile.txt through the save or calibrate-recipe handlers; test runs read
 * CalFile.txt, the file those handlers write. The WCDMA handlers hand the handset to a channel,
 * then poll the test set until it reports nothing pending, logging each fetched result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ZendaZa;

namespace BriveDor
{
    /// <summary>
    /// Keeps the instruments, links and calibration table in fields, so every handler works on the
    /// same connections and the same table.
    /// </summary>
    class Tests
    {
        #region Private Variables

        /// <summary>
        /// Every generator and analyzer call, and each raw query in the WCDMA poll loops, goes
        /// through this one object taken from a static on Moto.
        /// </summary>
        private ITestSet testSet = Moto.TestSetAgilent8960;
        private IPowerMeter powerMeter = Moto.PowerMeterV3500;
        /// <summary>
        /// Carries all the handset mode, GPS, WLAN and WCDMA commands below; both this and blan are
        /// built with a null argument.
        /// </summary>
        private QCOM qcom = new QCOM(null);
        /// <summary>
        /// Used only to send fixed hex request strings whose replies are compared with fixed hex
        /// strings; a mismatch only logs FAIL and never stops the caller.
        /// </summary>
        private BLAN blan = new BLAN(null);
        /// <summary>
        /// The test methods read a file into this table, the GPS generator setup takes its band
        /// factor from it, and calibration stores new factors in it; the calibrate recipe replaces
        /// it with a fresh instance.
        /// </summary>
        private RFCalTable rfcaltable = new RFCalTable();

        #endregion

        //----------------------------------------------------------------------
        // PRIVATE ATTRIBUTES
        //----------------------------------------------------------------------

        #region Private Attributes

        private string TAG
        {
            // Uses the runtime type, so a derived class would log under its own full name.
            get { return GetType().FullName; }
        }

        #endregion

        //----------------------------------------------------------------------
        // CONSTRUCTORS
        //----------------------------------------------------------------------

        #region Public Constructor

        public Tests()
        {
        }
        #endregion

        //----------------------------------------------------------------------
        // EVENT METHODS - GUI or 8960 Settings (Initialize)
        //----------------------------------------------------------------------

        #region Private Event Methods

        private void buttonFTM_Click(object sender, EventArgs e)
        {
            // TestGPS makes the same call before its own setup.
            qcom.SetFTM();
        }

        private void buttonOnline_Click(object sender, EventArgs e)
        {
            // Passes only if the reply equals the sent string exactly; any other reply, including
            // one with extra characters, logs FAIL.
            String mbox_in = "290400893E7E";
            String mbox_out = qcom.SendReceiveFTM(mbox_in);
            if (mbox_out.Equals(mbox_in))
                Moto.Log.Debug(TAG, "ONLINE_MODE" + "\t" + "PASS" + "\r\n");
            else
                Moto.Log.Debug(TAG, "ONLINE_MODE" + "\t" + "FAIL" + "\r\n");
        }

        private void buttonInit8960_Click(object sender, EventArgs e)
        {
        }

        private void buttonSetup8960_Click(object sender, EventArgs e)
        {
            // Runs the GPS generator setup alone, using whatever the shared table holds, because
            // no calibration file is read here.
            SignalGeneratorSetupForGPS();
        }

        private void buttonInitV3500_Click(object sender, EventArgs e)
        {
        }

        private void buttonSuspend_Click(object sender, EventArgs e)
        {
            SuspendMode();
        }

        private void buttonDLWLANFW_Click(object sender, EventArgs e)
        {
            DownloadWLANFirmware();
        }

        private void buttonSaveCal_Click(object sender, EventArgs e)
        {
            // Writes the table as it stands, including any factors stored by calibrate runs
            // earlier in this session.
            rfcaltable.WriteCalFile(@"CalFile.txt");
        }

        private void buttonCalibrateRecipe_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts from an empty table; each calibration then reads the default file and
                // stores its own factor, and the table is written once at the end. Exceptions that
                // escape are swallowed, so only the lines each step logged remain.
                rfcaltable = new RFCalTable();
                TestGPS(true);
                TestWLAN24(true);
                TestWLAN5(true);
                rfcaltable.WriteCalFile(@"CalFile.txt");
            }
            catch (Exception) { }
        }

        private void buttonTestRecipe_Click(object sender, EventArgs e)
        {
            try
            {
                // Each test reads CalFile.txt itself, so results depend on a calibration having
                // been saved to that file.
                TestGPS(false);
                TestWLAN24(false);
                TestWLAN5(false);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// With Calibrate true, derives an offset from the CNO reading and stores it; with false,
        /// checks CNO and FreqOffset against limits. Both modes share the setup sequence and
        /// teardown, and any exception logs GPS_TEST FAIL and turns the generator off.
        /// </summary>
        private void TestGPS(Boolean Calibrate)
        {
            try
            {
                int CNO = 0;
                int FreqOffset = 0;

                // The file must be read before SignalGeneratorSetupForGPS, because that setup
                // takes its band offset from this table.
                if (Calibrate)
                    rfcaltable.ReadCalFile(@"CalFileDefault.txt"); //start with default (generic) calfile
                else
                    rfcaltable.ReadCalFile(@"CalFile.txt");
                //Start with standard setup procedure
                qcom.SetFTM();
                SignalGeneratorSetupForGPS();
                qcom.SetSARFVerifyMode();
                qcom.EnableGPSLogging();

                //6. Get GPS enhanced CN0, and Frequency offset from Qxdm
                qcom.GetGPSCN0(ref CNO, ref FreqOffset);

                // Debug Values
                Moto.Log.Debug(TAG, "CN0: " + CNO + "\r\n");
                Moto.Log.Debug(TAG, "Freq Offset: " + FreqOffset + "\r\n");

                // Test mode compares CNO / 10 with 20 using integer division, so 209 gives 20 and
                // fails while 210 gives 21 and passes.
                if (Calibrate)
                {
                    //Calibrate
                    double Low = 53, High = 60;
                    // Centre of the 53 to 60 window: 53 + 7 / 2 = 56.5.
                    double Mid = Low + ((High - Low) / 2);
                    double CalOffset = -99.9;
                    // CNO / 10 is integer division, so tenths are dropped before subtracting. A
                    // CNO of 523 gives 52 - 56.5 = -4.5, inside -40 to 0, so it is stored. A CNO
                    // of 580 gives 1.5, so only FAIL is logged and nothing is stored.
                    CalOffset = (CNO / 10) - Mid;
                    if (CalOffset >= -40 && CalOffset <= 0)
                    {
                        Moto.Log.Debug(TAG, "GPS_CNO_CAL" + "\t" + CalOffset + "\t" + "PASS" + "\r\n");
                        // Stores one record of five comma-joined fields, with the offset as the
                        // last field.
                        rfcaltable.StoreCalFactor("ULTRA" + "," + "GPS" + "," + "Downlink" + "," + "1575420000" + "," + CalOffset);
                    }
                    else
                        Moto.Log.Debug(TAG, "GPS_CNO_CAL" + "\t" + CalOffset + "\t" + "FAIL" + "\r\n");
                }
                else
                {
                    //Test
                    if (CNO / 10 > 20)
                        Moto.Log.Debug(TAG, "GPS_CNO" + "\t" + CNO / 10 + "\t" + "PASS" + "\r\n");
                    else
                        Moto.Log.Debug(TAG, "GPS_CNO" + "\t" + CNO / 10 + "\t" + "FAIL" + "\r\n");

                    // Integer division truncates toward zero, so any FreqOffset from -999999 to
                    // 999999 passes, while 1000000 gives 1000 and fails.
                    if (FreqOffset / 1000 < 1000 && FreqOffset / 1000 > -1000)
                        Moto.Log.Debug(TAG, "GPS_FREQUENCY_OFFSET" + "\t" + FreqOffset / 1000 + "\t" + "PASS" + "\r\n");
                    else
                        Moto.Log.Debug(TAG, "GPS_FREQUENCY_OFFSET" + "\t" + FreqOffset / 1000 + "\t" + "FAIL" + "\r\n");
                }

                // Waits one second before GPS logging is stopped and the GPS session exited.
                System.Threading.Thread.Sleep(1000);
                qcom.DisableGPSLogging();
                qcom.GPSExitSA();
                // Reached only if the steps above succeed; otherwise the catch turns the
                // generator off.
                SetGeneratorOFF();
            }
            catch (Exception)
            {
                // Any step above that throws lands here, including the generator setup, which has
                // no catch of its own; the output is therefore switched off on both paths.
                Moto.Log.Debug(TAG, "GPS_TEST" + "\t" + "FAIL" + "\r\n");
                SetGeneratorOFF();
            }
        }
        private void buttonGPS_Click(object sender, EventArgs e)
        {
            TestGPS(false);
        }
        private void buttonCalibrateGPS_Click(object sender, EventArgs e)
        {
            TestGPS(true);
        }

        /// <summary>
        /// Sets the generator to a GPS continuous-wave signal. It passes the ULTRA offset and
        /// uncertainty from the table along with the band, then sets frequency and level while the
        /// output is off. It has no catch, so any failure propagates to the caller.
        /// </summary>
        private void SignalGeneratorSetupForGPS()
        {
                testSet.IRfSignalGeneratorSetSignalType("GPS");
                testSet.IRfSignalGeneratorSetWaveform("CW");
                double CalOffset = 0;
                double CalUncertainty = 0;
                rfcaltable.GetGPSCalFactor("ULTRA", ref CalOffset, ref CalUncertainty);
                testSet.IRfSignalGeneratorSetBandDbl("LBAND", CalOffset, CalUncertainty);
                testSet.IRfSignalGeneratorSetFrequency(Convert.ToDouble("1575.52"));
                // The level is set while the output is off, and the output is enabled only as the
                // last instrument step.
                testSet.IRfSignalGeneratorSetRfOutputOff();
                testSet.IRfSignalGeneratorSetAmplitudeOutputPower(-115);
                testSet.IRfSignalGeneratorSetRFOutputOn();
                Moto.Log.Debug(TAG, "INIT_8960" + "\t" + "PASS" + "\r\n");
        }

        /// <summary>
        /// Catches its own exceptions and logs the result, so the GPS catch block can call it
        /// without a further try.
        /// </summary>
        private void SetGeneratorOFF()
        {
            try
            {
                testSet.IRfSignalGeneratorSetRfOutputOff();
                Moto.Log.Debug(TAG, "SET_GENERATOR_OFF" + "\t" + "PASS" + "\r\n");
            }
            catch (Exception)
            { Moto.Log.Debug(TAG, "SET_GENERATOR_OFF" + "\t" + "FAIL" + "\r\n"); }
        }

        private void buttonWLAN24_Click(object sender, EventArgs e)
        {
            TestWLAN24(false);
        }
        private void buttonCalibrateWLAN24_Click(object sender, EventArgs e)
        {
            TestWLAN24(true);
        }
        private void buttonWLAN5_Click(object sender, EventArgs e)
        {
            TestWLAN5(false);
        }
        private void buttonCalibrateWLAN5_Click(object sender, EventArgs e)
        {
            TestWLAN5(true);
        }

        /// <summary>
        /// With Calibrate true, stores the reading minus the window centre as the WLAN24 factor;
        /// with false, subtracts the stored factor from the reading and checks it against 17 to 37.
        /// Any exception logs FAIL and attempts teardown, and teardown failures are ignored.
        /// </summary>
        private void TestWLAN24(Boolean Calibrate)
        {
            try
            {
                double Power = -99.9;
                double CalOffset = -99.9;
                if (Calibrate)
                    rfcaltable.ReadCalFile(@"CalFileDefault.txt"); //start with default (generic) calfile
                else
                    rfcaltable.ReadCalFile(@"CalFile.txt");
                // The factor for 2412 is read in both modes but used only when testing; in
                // calibrate mode it comes from the default file and goes unused.
                rfcaltable.GetWLANCalFactor("ULTRA", "WLAN24", 2412, ref CalOffset);

                // Suspend and firmware download only log PASS or FAIL, so the test continues to
                // the power meter even if either reply mismatches.
                SuspendMode();
                DownloadWLANFirmware();

                /* 2. Set WLAN tuning frequency on power meter
                 * A. Frequency = 2412MHz
                 * B. Mode = CW
                 */
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("2412"));

                //3. Qualcomm WLAN Transmit
                qcom.WLAN_Enable_CW();
                // The channel is passed as text, matching LCH01 in the logged result name.
                qcom.WLAN_Turn_on_transmitter("1");
                qcom.WLAN_Enable_Chains();
                qcom.WLAN_Set_TX_Frame("2.4GHZ");
                qcom.WLAN_Set_TX_Waveform_Gain();
                qcom.WLAN_Enable_Transmitter();

                // 4. Power meter reading
                Power = powerMeter.PowerMeterReadPower();
                // Calibration compares the raw reading with 27, the centre of 17 to 37, so a
                // reading of 30 stores a factor of 3. The factor is logged as PASS whatever its
                // size, because no range is checked.
                if (Calibrate)
                {
                    double Low = 17, High = 37;
                    double Mid = Low + ((High - Low) / 2);
                    double CalFactor = -99.9;
                    CalFactor = (double)Power - Mid;
                    Moto.Log.Debug(TAG, "WLAN_24GHZ_CAL" + "\t" + CalFactor + "\t" + "PASS" + "\r\n");
                    rfcaltable.StoreCalFactor("ULTRA" + "," + "WLAN24" + "," + "Uplink" + "," + "2412" + "," + CalFactor);
                }
                else
                {
                    // The stored factor is removed from the reading: 30 with a factor of 3 gives
                    // 27, which passes, and 40 with the same factor gives 37, the upper limit,
                    // which still passes.
                    Power -= CalOffset;
                    if (Power >= 17 && Power <= 37)
                        Moto.Log.Debug(TAG, "WLAN_2.4GHZ_RAD_MEAS_CW_POW_LCH01" + "\t" + Power + "\t" + "PASS" + "\r\n");
                    else
                        Moto.Log.Debug(TAG, "WLAN_2.4GHZ_RAD_MEAS_CW_POW_LCH01" + "\t" + Power + "\t" + "FAIL" + "\r\n");
                }

                // If any earlier step throws, the catch logs FAIL and disables the transmitter
                // and module.
                qcom.WLAN_Disable_Transmitter();
                qcom.WLAN_Disable_Module();
            }
            catch (Exception)
            {
                Moto.Log.Debug(TAG, "WLAN_24GHZ_TEST" + "\t" + "FAIL" + "\r\n");
                // Teardown has its own try so a failure there cannot escape the method; it also
                // runs when the failure came before the transmitter was enabled.
                try { qcom.WLAN_Disable_Transmitter(); qcom.WLAN_Disable_Module(); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Works like TestWLAN24 at 5825 with a 7 to 29 window. It differs in four ways: there is
        /// no suspend or firmware download, chains are enabled before the transmitter is turned on,
        /// closed-loop and target power are set before the frame, and no waveform gain is set.
        /// </summary>
        private void TestWLAN5(Boolean Calibrate)
        {
            try
            {
                double Power = -99.9;
                double CalOffset = -99.9;
                if (Calibrate)
                    rfcaltable.ReadCalFile(@"CalFileDefault.txt"); //start with default (generic) calfile
                else
                    rfcaltable.ReadCalFile(@"CalFile.txt");
                // As in the 2.4 GHz path, this factor is used only in test mode.
                rfcaltable.GetWLANCalFactor("ULTRA", "WLAN5", 5825, ref CalOffset);

                /* 2. Set WLAN tuning frequency on power meter
                 * A. Frequency = 5825MHz
                 * B. Mode = CW
                 */
                powerMeter.PowerMeterSetFrequency(Convert.ToDouble("5825"));
                //3. Qualcomm WLAN Transmit
                qcom.WLAN_Enable_CW();
                qcom.WLAN_Enable_Chains();
                // Channel text "165" matches LCH165 in the logged result name.
                qcom.WLAN_Turn_on_transmitter("165");
                qcom.WLAN_Set_Closed_Loop_Power();
                qcom.WLAN_Set_TX_Target_Power();
                qcom.WLAN_Set_TX_Frame("5GHZ");
                qcom.WLAN_Enable_Transmitter();

                // 4. Power meter reading
                Power = powerMeter.PowerMeterReadPower();
                if (Calibrate)
                {
                    double Low = 7, High = 29;
                    // Mid = 7 + 22 / 2 = 18, so a reading of 20 stores a factor of 2.
                    double Mid = Low + ((High - Low) / 2);
                    double CalFactor = -99.9;
                    CalFactor = (double)Power - Mid;
                    Moto.Log.Debug(TAG, "WLAN_5GHZ_CAL" + "\t" + CalFactor + "\t" + "PASS" + "\r\n");
                    rfcaltable.StoreCalFactor("ULTRA" + "," + "WLAN5" + "," + "Uplink" + "," + "5825" + "," + CalFactor);
                }
                else
                {
                    // With a factor of 2, a reading of 20 becomes 18 and passes, while 32 becomes
                    // 30 and fails.
                    Power -= CalOffset;
                    if (Power >= 7 && Power <= 29)
                        Moto.Log.Debug(TAG, "WLAN_5.0GHZ_RAD_MEAS_CW_POW_LCH165_CL" + "\t" + Power + "\t" + "PASS" + "\r\n");
                    else
                        Moto.Log.Debug(TAG, "WLAN_5.0GHZ_RAD_MEAS_CW_POW_LCH165_CL" + "\t" + Power + "\t" + "FAIL" + "\r\n");
                }

                // If an earlier step throws, the catch logs FAIL and runs the same teardown.
                qcom.WLAN_Disable_Transmitter();
                qcom.WLAN_Disable_Module();
            }
            catch (Exception)
            {
                Moto.Log.Debug(TAG, "WLAN_5GHZ_TEST" + "\t" + "FAIL" + "\r\n");
                try { qcom.WLAN_Disable_Transmitter(); qcom.WLAN_Disable_Module(); }
                catch (Exception) { }
            }
        }
        #endregion

        //----------------------------------------------------------------------
        // PRIVATE METHODS
        //----------------------------------------------------------------------

        #region Private Methods

        private void SuspendMode()
        {
            // Sends a fixed request and requires the whole reply to match exactly; several
            // handlers further down use Contains instead, which also accepts replies with extra
            // characters.
            string mbox_in, mbox_out;

            //Suspend mode
            mbox_in = "00210036000000000000000100";
            mbox_out = blan.SendReceiveBLAN(mbox_in);
            if (mbox_out.Equals("802100360006000000000000"))
                Moto.Log.Debug(TAG, "SUSPEND" + "\t" + "PASS" + "\r\n");
            else
                Moto.Log.Debug(TAG, "SUSPEND" + "\t" + "FAIL" + "\r\n");
        }

        private void DownloadWLANFirmware()
        {
            string mbox_in, mbox_out;

            //Download WLAN Firmware
            mbox_in = "00220C1F000000000000000400010000";
            // Uses the same exact-match rule as SuspendMode, and the outcome is only logged.
            mbox_out = blan.SendReceiveBLAN(mbox_in);
            if (mbox_out.Equals("80220C1F0006000000000000"))
                Moto.Log.Debug(TAG, "DOWNLOAD_WLAN_FW" + "\t" + "PASS" + "\r\n");
            else
                Moto.Log.Debug(TAG, "DOWNLOAD_WLAN_FW" + "\t" + "FAIL" + "\r\n");
        }

        /// <summary>
        /// Sets up both sides of the test set for WCDMA_2100: the generator on channel 10700 at -65
        /// with held power control and fixed code channel levels, and the analyzer on channel 9750
        /// expecting 24. The same 10700 and 9750 pair is used by the open loop power and first
        /// quality handlers.
        /// </summary>
        private void WCDMA_Non_Signaling()
        {
            testSet.IRfSignalGeneratorSetSignalType(SignalType.WCDMA.ToString());
            testSet.IRfSignalGeneratorSetBand("WCDMA_2100", "0", "0");
            testSet.IRfSignalGeneratorSetChannel(10700);
            testSet.IRfSignalGeneratorSetPowerControlBits("HOLD");
            testSet.IRfSignalGeneratorSetPowerControlAlgorithm("ALG1");
            testSet.IRfSignalGeneratorSetAmplitudeOutputPower(-65);
            testSet.IRfSignalGeneratorSetWcdmaCodeChannelLevels(-3.3, -5.3);

            testSet.IRfSignalAnalyzerSetSignalType(SignalType.WCDMA.ToString());
            testSet.IRfSignalAnalyzerSetBand("WCDMA_2100", "", "");
            testSet.IRfSignalAnalyzerSetChannel(9750);
            testSet.IRfSignalAnalyzerSetExpectedPower(24);
        }

        private void buttonWCDMA2100Connect_Click(object sender, EventArgs e)
        {
            // The instruments are configured first, so the generator is already on 10700 when the
            // handset starts WCDMA mode, acquires a cell and is handed to that channel. BER
            // logging is on only around acquisition and handoff.
            WCDMA_Non_Signaling();

            qcom.NS_ConfigureTransportFormat();
            qcom.NS_Enable_WCDMA_BER_Log();
            qcom.NS_Start_WCDMA_Mode();
            qcom.NS_Acquire_WCDMA_Cell();
            qcom.NS_WCDMA_Handoff("WCDMA_2100", "10700");
            qcom.NS_Disable_WCDMA_BER_Log();
        }

        /// <summary>
        /// Runs the open loop sequence four times, at generator levels -90, -80, -70 and -60; each
        /// run repeats the full handoff at -65 before moving to its test level.
        /// </summary>
        private void buttonNSOpenLoopPower_Click(object sender, EventArgs e)
        {
            //WCDMA_2100
            string ChannelLow = "10700";
            string AnalyzerChannelLow = "9750";
            string Band = "WCDMA_2100";

            WCDMA_2100_NonSignaling_Open_Loop_Power(Band, ChannelLow, AnalyzerChannelLow, -90);
            WCDMA_2100_NonSignaling_Open_Loop_Power(Band, ChannelLow, AnalyzerChannelLow, -80);
            WCDMA_2100_NonSignaling_Open_Loop_Power(Band, ChannelLow, AnalyzerChannelLow, -70);
            WCDMA_2100_NonSignaling_Open_Loop_Power(Band, ChannelLow, AnalyzerChannelLow, -60);
        }

        private void buttonWCDMA2100NSQuality_Click(object sender, EventArgs e)
        {
            //WCDMA_2100
            string ChannelLow = "10700";
            string AnalyzerChannelLow = "9750";
            string Band = "WCDMA_2100";

            WCDMA_2100_NonSignaling_Quality(Band, ChannelLow, AnalyzerChannelLow);
        }

        /// <summary>
        /// Runs the same quality sequence on another channel pair; only the channel strings change.
        /// </summary>
        private void buttonWCDMA2100NSQualityLow_Click(object sender, EventArgs e)
        {
            //WCDMA_2100
            string ChannelLow = "10562";
            string AnalyzerChannelLow = "9612";
            string Band = "WCDMA_2100";

            WCDMA_2100_NonSignaling_Quality(Band, ChannelLow, AnalyzerChannelLow);
        }

        /// <summary>
        /// In each of the three quality pairs the generator channel is 950 above the analyzer
        /// channel: 10838 - 9888, 10700 - 9750 and 10562 - 9612.
        /// </summary>
        private void buttonWCDMA2100NSQualityHigh_Click(object sender, EventArgs e)
        {
            //WCDMA_2100
            string ChannelLow = "10838";
            string AnalyzerChannelLow = "9888";
            string Band = "WCDMA_2100";

            WCDMA_2100_NonSignaling_Quality(Band, ChannelLow, AnalyzerChannelLow);
        }

        /// <summary>
        /// Hands the handset to strSigGenChannel with held power control at -65, then switches to
        /// all-up bits at -106.7. It starts three analyzer measurements, collects BER and polls for
        /// results. BER lines carry the generator channel, while WACLR, WWQ and WCP lines carry the
        /// analyzer channel. Any exception, including parse or index errors in fetched data, logs
        /// the setup line as FAIL instead of PASS.
        /// </summary>
        private void WCDMA_2100_NonSignaling_Quality(string strBand, string strSigGenChannel, string strAnalyzerChannel)
        {
            try
            {
                testSet.IRfSignalGeneratorSetPowerControlBits("HOLD");
                testSet.IRfSignalGeneratorSetAmplitudeOutputPower(-65);
                testSet.IRfSignalGeneratorSetWcdmaCodeChannelLevels(-3.3, -5.3);
                testSet.IRfSignalAnalyzerSetExpectedPower(24);
                qcom.NS_Enable_WCDMA_BER_Log();
                qcom.NS_WCDMA_Handoff(strBand, strSigGenChannel);
                qcom.NS_Disable_WCDMA_BER_Log();
                testSet.IRfSignalGeneratorSetPowerControlBits("ALLUP");
                testSet.IRfSignalGeneratorSetAmplitudeOutputPower(-106.7);
                // All three flags are set here; the open loop method passes only the first.
                testSet.IRfSignalAnalyzerInitMeasurements(true, true, true);

                qcom.NS_Configure_And_Start_Single_Ended_BER();

                string strResult;
                int iMaxFrame = 0;
                int iMaxFrameBits = 0;
                int iTotalSamples = 0;
                int iTotalErrs = 0;
                double dBER = 0;

                // Sums five BER reads: iMaxFrame goes to the bit total and iMaxFrameBits to the
                // error total.
                for (int i = 0; i < 5; i++)
                {
                    qcom.NS_Measure_BER(ref iMaxFrame, ref iMaxFrameBits);
                    iTotalSamples = iTotalSamples + iMaxFrame;
                    iTotalErrs = iTotalErrs + iMaxFrameBits;
                }
                // Floating division gives a percentage, so 12 errors over 10000 bits gives 0.12.
                // If every read returned 0 bits, the divisor is 0.0 and the result is NaN or
                // infinity rather than an exception.
                dBER = ((int)iTotalErrs / (double)iTotalSamples )* 100.0;
                
                // All three BER lines are logged as PASS whatever their values.
                Moto.Log.Debug(TAG, strBand + "_TOTAL_BITS_CH" + strSigGenChannel + "\t" + iTotalSamples + "\t" + "PASS" + "\r\n");
                Moto.Log.Debug(TAG, strBand + "_TOTAL_ERRORS_CH" + strSigGenChannel + "\t" + iTotalErrs + "\t" + "PASS" + "\r\n");
                Moto.Log.Debug(TAG, strBand + "_BER_CH" + strSigGenChannel + "\t" + dBER + "\t" + "PASS" + "\r\n");

                // The loop ends only when a read contains NONE; WAIT just prints a marker, and the
                // next read follows with no delay.
                int loopflag = 0;
                do
                {
                    // The reply is searched for measurement names, and each name found is fetched
                    // and parsed as a comma-separated list of doubles.
                    strResult = testSet.Read("INIT:DONE?");
                    if (strResult.Contains("WACL"))
                    {
                        strResult = testSet.Read("FETC:WACL?");
                        double[] result = strResult.Split(',').Select(r => Convert.ToDouble(r)).ToArray();
                        foreach (double value in result)
                        {
                            Console.WriteLine(value);
                        }
                        // Index 0 is not logged; indices 1 and 2 are logged as -5 and +5 MHz, and
                        // 3 and 4 as -10 and +10 MHz. A reply with fewer than five fields throws
                        // IndexOutOfRangeException.
                        Moto.Log.Debug(TAG, strBand + "_WACLR_+10MHZ_CH" + strAnalyzerChannel + "\t" + result[4] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WACLR_+5MHZ_CH" + strAnalyzerChannel + "\t" + result[2] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WACLR_-5MHZ_CH" + strAnalyzerChannel + "\t" + result[1] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WACLR_-10MHZ_CH" + strAnalyzerChannel + "\t" + result[3] + "\t" + "PASS" + "\r\n");
                    }
                    if (strResult.Contains("WWQ"))
                    {
                        strResult = testSet.Read("FETC:WWQ?");
                        double[] result = strResult.Split(',').Select(r => Convert.ToDouble(r)).ToArray();
                        foreach (double value in result)
                        {
                            Console.WriteLine(value);
                        }
                        // Fields 1 and 2 are logged as EVM and frequency offset.
                        Moto.Log.Debug(TAG, strBand + "_WWQ_EVM_CH" + strAnalyzerChannel + "\t" + result[1] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WWQ_FREQ_OFFSET_CH" + strAnalyzerChannel + "\t" + result[2] + "\t" + "PASS" + "\r\n");
                    }
                    if (strResult.Contains("WCP"))
                    {
                        strResult = testSet.Read("FETC:WCP?");
                        double[] result = strResult.Split(',').Select(r => Convert.ToDouble(r)).ToArray();
                        foreach (double value in result)
                        {
                            Console.WriteLine(value);
                        }
                        // Field 1 is logged as maximum power here, while the open loop method logs
                        // the same field as open loop power.
                        Moto.Log.Debug(TAG, strBand + "_WCP_MAX_POWER_CH" + strAnalyzerChannel + "\t" + result[1] + "\t" + "PASS" + "\r\n");
                    }

                    if (strResult.Contains("NONE"))
                    {
                        loopflag = 1;
                    }
                    if (strResult.Contains("WAIT"))
                    {
                        Console.WriteLine("************* WAIT **************");
                    }
                }
                while (loopflag == 0);
                Moto.Log.Debug(TAG, "SETUP_8960_WCDMA_2100" + "\t" + "PASS" + "\r\n");
            }
            catch (Exception) { Moto.Log.Debug(TAG, "SETUP_8960_WCDMA_2100" + "\t" + "FAIL" + "\r\n"); }
        }

        /// <summary>
        /// Uses the same handoff and poll as the quality method but collects no BER. After
        /// switching to rflevel it reads RX AGC, TX AGC and RSSI from the handset, then starts only
        /// the first analyzer measurement. Exceptions are swallowed without a FAIL line, so a
        /// failed level leaves only what was logged before the failure, and the caller goes on to
        /// the next level.
        /// </summary>
        private void WCDMA_2100_NonSignaling_Open_Loop_Power(string strBand, string strSigGenChannel, string strAnalyzerChannel, double rflevel)
        {
            try
            {
                testSet.IRfSignalGeneratorSetPowerControlBits("HOLD");
                testSet.IRfSignalGeneratorSetAmplitudeOutputPower(-65);
                testSet.IRfSignalGeneratorSetWcdmaCodeChannelLevels(-3.3, -5.3);
                testSet.IRfSignalAnalyzerSetExpectedPower(24);

                qcom.NS_Enable_WCDMA_BER_Log();
                qcom.NS_WCDMA_Handoff(strBand, strSigGenChannel);
                qcom.NS_Disable_WCDMA_BER_Log();
                testSet.IRfSignalGeneratorSetPowerControlBits("ALLUP");

                // rflevel replaces the -65 used during handoff, and the AGC and RSSI reads below
                // come after it is set.
                testSet.IRfSignalGeneratorSetAmplitudeOutputPower(rflevel);

                string strResult;
                int IRx_AGC = 0;
                int ITx_AGC = 0;
                double fRSSI = 0;
                // These values are logged under the generator channel, while the poll results
                // below use the analyzer channel.
                qcom.NS_WCDMA_GET_RSSI(ref IRx_AGC, ref ITx_AGC, ref fRSSI);
                Moto.Log.Debug(TAG, strBand + "_RX_AGC_CH" + strSigGenChannel + "\t" + IRx_AGC + "\t" + "PASS" + "\r\n");
                Moto.Log.Debug(TAG, strBand + "_RX_RSSI_CH" + strSigGenChannel + "\t" + fRSSI + "\t" + "PASS" + "\r\n");
                Moto.Log.Debug(TAG, strBand + "_TX_AGC_CH" + strSigGenChannel + "\t" + ITx_AGC + "\t" + "PASS" + "\r\n");
				
                testSet.IRfSignalAnalyzerInitMeasurements(true, false, false);
                
                int loopflag = 0;
                do
                {
                    strResult = testSet.Read("INIT:DONE?");
                    if (strResult.Contains("WACL"))
                    {
                        strResult = testSet.Read("FETC:WACL?");
                        double[] result = strResult.Split(',').Select(r => Convert.ToDouble(r)).ToArray();
                        foreach (double value in result)
                        {
                            Console.WriteLine(value);
                        }
                        Moto.Log.Debug(TAG, strBand + "_WACLR_+10MHZ_CH" + strAnalyzerChannel + "\t" + result[4] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WACLR_+5MHZ_CH" + strAnalyzerChannel + "\t" + result[2] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WACLR_-5MHZ_CH" + strAnalyzerChannel + "\t" + result[1] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WACLR_-10MHZ_CH" + strAnalyzerChannel + "\t" + result[3] + "\t" + "PASS" + "\r\n");
                    }
                    if (strResult.Contains("WWQ"))
                    {
                        strResult = testSet.Read("FETC:WWQ?");
                        double[] result = strResult.Split(',').Select(r => Convert.ToDouble(r)).ToArray();
                        foreach (double value in result)
                        {
                            Console.WriteLine(value);
                        }
                        Moto.Log.Debug(TAG, strBand + "_WWQ_EVM_CH" + strAnalyzerChannel + "\t" + result[1] + "\t" + "PASS" + "\r\n");
                        Moto.Log.Debug(TAG, strBand + "_WWQ_FREQ_OFFSET_CH" + strAnalyzerChannel + "\t" + result[2] + "\t" + "PASS" + "\r\n");
                    }

                    if (strResult.Contains("WCP"))
                    {
                        strResult = testSet.Read("FETC:WCP?");
                        double[] result = strResult.Split(',').Select(r => Convert.ToDouble(r)).ToArray();
                        foreach (double value in result)
                        {
                            Console.WriteLine(value);
                        }
                        Moto.Log.Debug(TAG, strBand + "_OPEN_LOOP_POWER_CH" + strAnalyzerChannel + "\t" + result[1] + "\t" + "PASS" + "\r\n");
                    }
                    if (strResult.Contains("NONE"))
                    {
                        loopflag = 1;
                    }
                    if (strResult.Contains("WAIT"))
                    {
                        Console.WriteLine("************* WAIT **************");
                    }
                }
                while (loopflag == 0);
            }
            catch (Exception) { }
        }

        #endregion

        #region Private Attributes

        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        #endregion

        private void buttonWLANDLFirmware_Click(object sender, EventArgs e)
        {
            string mbox_in, mbox_out;

            //Download WLAN Firmware
            mbox_in = "00530C1F000000000000000400010000";
            mbox_out = blan.SendReceiveBLAN(mbox_in);
            // Contains accepts a reply with other text around the expected string;
            // DownloadWLANFirmware sends a different request and requires an exact match.
            if (mbox_out.Contains("80530C1F0006000000000000"))   //change to contains as per test report
                Moto.Log.Debug(TAG, "WLAN_DL_FIRMWARE" + "\t" + "PASS" + "\r\n");
            else
                Moto.Log.Debug(TAG, "WLAN_DL_FIRMWARE" + "\t" + "FAIL" + "\r\n");
        }

        private void buttonWLANStartTX_Click(object sender, EventArgs e)
        {
            string mbox_in, mbox_out;

            //Start WLAN custom transmit mode
            mbox_in = "00540C1F00000000000000160005000000010000000100000012005A000300000000";
            mbox_out = blan.SendReceiveBLAN(mbox_in);
            // Passes when the reply contains the expected string; the rest of the reply is not
            // checked.
            if (mbox_out.Contains("80540C1F0006000000000000"))   //change to contains as per test report
                Moto.Log.Debug(TAG, "WLAN_START_TX" + "\t" + "PASS" + "\r\n");
            else
                Moto.Log.Debug(TAG, "WLAN_START_TX" + "\t" + "FAIL" + "\r\n");
        }

        private void buttonWLANStopTX_Click(object sender, EventArgs e)
        {
            string mbox_in, mbox_out;

            //Stop WLAN custom transmit mode
            mbox_in = "00550C1F00000000000000160005000000000000000100000012005A000300000000";
            mbox_out = blan.SendReceiveBLAN(mbox_in);
            if (mbox_out.Contains("80550C1F0006000000000000"))   //change to contains as per test report
                Moto.Log.Debug(TAG, "WLAN_STOP_TX" + "\t" + "PASS" + "\r\n");
            else
                Moto.Log.Debug(TAG, "WLAN_STOP_TX" + "\t" + "FAIL" + "\r\n");


        }

        private void buttonAudioSample_Click_1(object sender, EventArgs e)
        {
            string mbox_in, mbox_out;

            //Sample Audio
            mbox_in = "004E0079000000000000000700040C00030101";
            mbox_out = blan.SendReceiveBLAN(mbox_in);
            // Substring(24) drops the first 24 characters, the length of the expected string.
            // Because Contains found that string, the reply is at least that long and Substring
            // does not throw.
            if (mbox_out.Contains("824E00790006000000000281"))
            {
                Moto.Log.Debug(TAG, "SAMPLED AUDIO: " + "\r\n");
                Moto.Log.Debug(TAG, mbox_out.Substring(24) + "\r\n");
                Moto.Log.Debug(TAG, "AUDIO_SAMPLE" + "\t" + "PASS" + "\r\n");
            }
            else
            {
                Moto.Log.Debug(TAG, "AUDIO_SAMPLE" + "\t" + "FAIL" + "\r\n");
            }
        }
    }
}
