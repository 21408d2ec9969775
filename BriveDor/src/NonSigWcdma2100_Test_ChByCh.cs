/*
 * Runs a WCDMA non-signaling test one channel pair at a time, measuring RSSI and uplink Tx power
 * at several downlink levels and checking each against limits read from the model defaults.
 * TestRun calls the virtual WCDMA_Delta_Parameters_Setting to load the paired channel lists and
 * create the parameters object, then WCDMA_Limit_Setting to attach the downlink levels and their
 * RSSI and Tx power specs. It then loops over the pairs, refilling the shared parameters object
 * and running a new non-signaling executor for each. A failing pair is run again up to three more
 * times before the step is marked failed, and subclasses override only the band and channel setup.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using Calc;
using System.Threading;
using System.Management;
using ZendaZa;
using BriveDor;

namespace BriveDor {
    public class NonSigWcdma_2100_TxOpenLoop_RSSI_Test_ChByCh : RfTest {
        /// <summary>
        /// Created by WCDMA_Delta_Parameters_Setting and reused for every pair; the levels and
        /// specs set once by WCDMA_Limit_Setting stay on it while the per-pair fields are
        /// overwritten on each pass.
        /// </summary>
        protected QualcommWcdmaNonsignalingParameters parameters;
        /// <summary>
        /// Paired with downlinkChannels by index, and its length sets the loop count, so
        /// downlinkChannels needs at least as many entries.
        /// </summary>
        protected int[] uplinkChannels;
        protected int[] downlinkChannels;

        protected string TAG {
            get {
                return this.GetType().FullName;
            }
        }
        /// <summary>
        /// Returns Passed only if every pair eventually runs without an exception; once a pair uses
        /// up its attempts the result stays Failed while the remaining pairs still run.
        /// </summary>
        protected  override StepResult TestRun(IDevice device, ICache cache) {
            StepResult stepResult = StepResult.Passed;

            // Order matters: this creates parameters, which WCDMA_Limit_Setting then writes into;
            // calling them the other way round would write into a null or soon-discarded object.
            WCDMA_Delta_Parameters_Setting(device);

            WCDMA_Limit_Setting(device);

            // Counts consecutive failures of the current pair; it goes back to zero after a
            // success and after a pair is given up, so each pair starts fresh.
            int RetryCounter = 0;
            for (int ch_idx = 0; ch_idx < uplinkChannels.Length; ch_idx++) {
                // New one-element arrays on each pass, so the executor sees only the current pair.
                parameters.DownlinkChannels = new ushort[1];
                parameters.DownlinkChannels[0] = Convert.ToUInt16(downlinkChannels[ch_idx]);
               
                
                parameters.UplinkChannels = new ushort[1];
                parameters.UplinkChannels[0] = Convert.ToUInt16(uplinkChannels[ch_idx]);

                parameters.Ber95PctConfidenceState = OnOffState.On;
                parameters.BerBitsToMeasure = 10000;
                parameters.BerCoordination = EventCoordination.Synchronous;
                parameters.BetaC = 8;
                parameters.BetaD = 15;
                parameters.CpichLevel = -3.3;
                parameters.DownlinkPowerForConnection = -65.0;
                parameters.DpchChannelCode = 9;
                parameters.DpchLevel = -10.3;
                parameters.DpchType = WcdmaDpchType.P1A16Ksps;
                parameters.EnableVfs = YesNoParameter.No;
                // EstablishConnection and TerminateConnection are both Yes, so each Execute brings
                // the call up and drops it again for its own pair.
                parameters.EstablishConnection = YesNoParameter.Yes;
                parameters.EvaluateAndLogResults = YesNoParameter.Yes;
                parameters.ExpectedUplinkPower = 24.0;
                // Of the Measure flags, only MeasureRssi and MeasureTxPower are Yes in this test.
                parameters.MeasureAclr = YesNoParameter.No;
                parameters.MeasureBer = YesNoParameter.No;
                parameters.MeasureEvm = YesNoParameter.No;
                parameters.MeasureFreqError = YesNoParameter.No;
                parameters.MeasureInnerLoopPower = YesNoParameter.No;
                parameters.MeasureIqImbalance = YesNoParameter.No;
                parameters.MeasureIqOriginOffset = YesNoParameter.No;
                parameters.MeasurePhaseError = YesNoParameter.No;
                parameters.MeasureRssi = YesNoParameter.Yes;
                parameters.MeasureTxPower = YesNoParameter.Yes;
                parameters.PccpchLevel = -8.3;
                parameters.PichLevel = -8.3;
                parameters.PowerControlAlgorithm = WcdmaPowerControlAlgorithm.Closed;
                parameters.PowerControlStepSize = WcdmaPowerControlStepSize.OneDecibel;
                parameters.ReceiverPath = ReceiverPath.Main;
                parameters.SccpchLevel = -5.3;
                parameters.SchLevel = -8.3;
                parameters.TerminateConnection = YesNoParameter.Yes;
                // Uplink power control is Off with the ReducePower bit pattern, whereas the
                // Connect test uses Normal with control On.
                parameters.UplinkPowerControl = PowerControlBitsPattern.ReducePower;
                parameters.UplinkPowerControlState = OnOffState.Off;
                parameters.AdditionalWaitTimeSec = Convert.ToDouble(GetDefault(device, "Wcdma_Test_Additional_Wait_Time_Sec", "0"));

                // Measurement-process settings are rebuilt for every pair; all use the Stable
                // criterion with Average return and differ in readings, resolution, allowed spread
                // and timeout.
                MeasureProcessing.MeasureProcessParameters txPowerMeasParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters freqErrorMeasParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters evmMeasParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters alcrMeasParams = new MeasureProcessing.MeasureProcessParameters();
                MeasureProcessing.MeasureProcessParameters RssiMeasParams = new MeasureProcessing.MeasureProcessParameters();
                //[050100] Modify for CMBPro3 equipmente support, AT#8010 and AT#8011.
                //AT#8010 - TX Power
                txPowerMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                txPowerMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                txPowerMeasParams.ProcessName = "TX_POWER";
                txPowerMeasParams.ReadingsToMeetCriteria = 2;
                txPowerMeasParams.Resolution = 0.1;
                txPowerMeasParams.StabilityMaxDeltaAllowed = 0.4;
                // Unlike the other processes, Tx power uses Timeout -1 together with
                // MaxReadingsAllowed 10, and needs only 2 readings to meet its criterion.
                txPowerMeasParams.Timeout = -1;		//the maximum allotted time in seconds to meet criteria		
                txPowerMeasParams.MaxReadingsAllowed = 10;
                txPowerMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

                //AT#8011 - Power Frequency Error
                freqErrorMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                freqErrorMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                freqErrorMeasParams.ProcessName = "FREQ_ERR";
                freqErrorMeasParams.ReadingsToMeetCriteria = 3;
                freqErrorMeasParams.Resolution = 1;
                freqErrorMeasParams.StabilityMaxDeltaAllowed = 100;
                freqErrorMeasParams.Timeout = 10;		//the maximum allotted time in seconds to meet criteria		
                freqErrorMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                //AT#8004
                evmMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                evmMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                evmMeasParams.ProcessName = "EVM";
                evmMeasParams.ReadingsToMeetCriteria = 3;
                evmMeasParams.Resolution = 1;
                evmMeasParams.StabilityMaxDeltaAllowed = 2;
                evmMeasParams.Timeout = 10;
                evmMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                //AT#8007 
                alcrMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                alcrMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                alcrMeasParams.ProcessName = "ACLR";
                alcrMeasParams.ReadingsToMeetCriteria = 3;
                alcrMeasParams.Resolution = 0.1;
                alcrMeasParams.StabilityMaxDeltaAllowed = 1;
                alcrMeasParams.Timeout = 10;
                alcrMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                //AT#8003 
                RssiMeasParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
                RssiMeasParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
                RssiMeasParams.ProcessName = "RSSI";
                RssiMeasParams.ReadingsToMeetCriteria = 3;
                RssiMeasParams.Resolution = 0.1;
                RssiMeasParams.StabilityMaxDeltaAllowed = 1;
                RssiMeasParams.Timeout = 10;
                RssiMeasParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);


                //TX
                parameters.TxPowerMeasureProcess = txPowerMeasParams;
                parameters.FreqErrorMeasureProcess = freqErrorMeasParams;
                parameters.EvmMeasureProcess = evmMeasParams;
                parameters.AlcrMeasureProcess = alcrMeasParams;

                //RX
                parameters.RssiMeasureProcess = RssiMeasParams;

                QualcommWcdmaNonsignaling wcdmaNonsignaling;
                try {
                    // A new executor per pair, so only the shared parameters object carries from
                    // one pair to the next.
                    wcdmaNonsignaling = new QualcommWcdmaNonsignaling(parameters);
                    wcdmaNonsignaling.SetCalTable(rfCalTable);
                    wcdmaNonsignaling.SetTestSet(testSet);
                    wcdmaNonsignaling.SetModel(device.Model);
                    wcdmaNonsignaling.SetLog(Moto.Log);
                    wcdmaNonsignaling.SetDevice(device);
                    wcdmaNonsignaling.SetRfTest(this);

                    wcdmaNonsignaling.Execute();

                    // A success clears any attempts already spent on this pair.
                    RetryCounter = 0;

                }
                catch (Exception ex) {
                    // Trace for a pair that always fails: with the counter at 0, 1 and 2 the pair
                    // is run again, and the counter becomes 1, 2 and 3; the fourth failure sees 3
                    // > 2, so a pair gets four attempts in all.
                    if (RetryCounter > 2) {
                        stepResult = StepResult.Failed;
                        Moto.Log.Error(TAG, String.Format("Current uplink channel {0}, downlink channel {1} overall test result fail.", uplinkChannels[ch_idx], downlinkChannels[ch_idx]));
                        RetryCounter = 0;
                    }
                    else {
                        Moto.Log.Error(TAG, String.Format("Current uplink channel {0}, downlink channel {1} test result fail. Retry test.", uplinkChannels[ch_idx], downlinkChannels[ch_idx]));
                        RetryCounter++;
                        // Stepping ch_idx back cancels the loop's increment, so the same pair runs
                        // again on the next pass.
                        ch_idx = ch_idx - 1;
                    }
                }
            }

            return stepResult;
        }
        
        /// <summary>
        /// Takes the first N entries of two fixed six-entry tables, where N is
        /// Wcdma_Number_Of_Downlink_Level_For_Rssi_Test (default 5); an N above 6 would index past
        /// the tables and throw.
        /// </summary>
        private void  WCDMA_Limit_Setting(IDevice device){
            int numberOfDownlinkLevelForLoopPowerTest = GetDefault(device, "Wcdma_Number_Of_Downlink_Level_For_Rssi_Test", 5);
            double[] downlinkPowersForMeasurements = new double[] { -90, -80, -70, -60, -50, -40 };
            TestSpec[] rssiSpec = new TestSpec[numberOfDownlinkLevelForLoopPowerTest];
            for (int idx = 0; idx < numberOfDownlinkLevelForLoopPowerTest; idx++) {
                rssiSpec[idx] = new TestSpec();
                // Keys come from the level's text, so -90 gives WCDMA_RSSI_-90; GetUSL and GetLSL
                // supply the upper and then the lower limit for that key.
                string keyword = "WCDMA_RSSI_" + downlinkPowersForMeasurements[idx].ToString();
                rssiSpec[idx].AddLimits(GetUSL(device, keyword), GetLSL(device, keyword));
            }

            // Tx targets pair with the downlink levels by index, and each pair sums to -79, from
            // -90 with 11 down to -40 with -39; with N = 5 the keys run from
            // WCDMA_OPEN_LOOP_POWER_11dBm to WCDMA_OPEN_LOOP_POWER_-29dBm.
            double[] targetULTxPower = new double[] {11, 1, -9, -19, -29, -39};
            TestSpec[] txPowerSpec = new TestSpec[numberOfDownlinkLevelForLoopPowerTest];
            for (int idx = 0; idx < numberOfDownlinkLevelForLoopPowerTest; idx++) {
                txPowerSpec[idx] = new TestSpec();
                string keyword = "WCDMA_OPEN_LOOP_POWER_" + targetULTxPower[idx].ToString() + "dBm";
                txPowerSpec[idx].AddLimits(GetUSL(device, keyword), GetLSL(device, keyword));

            }

            // Arrays sized exactly N keep levels, RSSI specs and Tx power specs aligned by index.
            parameters.DownlinkPowersForMeasurements = new double[numberOfDownlinkLevelForLoopPowerTest];
            parameters.RssiSpec = new TestSpec[numberOfDownlinkLevelForLoopPowerTest];
            parameters.TxPowerSpec = new TestSpec[numberOfDownlinkLevelForLoopPowerTest];

            for (int idx = 0; idx < numberOfDownlinkLevelForLoopPowerTest; idx++) {
                parameters.DownlinkPowersForMeasurements[idx] = downlinkPowersForMeasurements[idx];
                parameters.RssiSpec[idx] = rssiSpec[idx];
                parameters.TxPowerSpec[idx] = txPowerSpec[idx];
            }
        }

        /// <summary>
        /// If either lookup throws, both lists are replaced by three built-in pairs. The method
        /// then creates a fresh parameters object with only the band set, which discards anything
        /// left from a previous run.
        /// </summary>
        protected virtual void WCDMA_Delta_Parameters_Setting(IDevice device) {
            try {
                GetDefault(device, "Wcdma_2100_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_2100_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception) {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                // In each built-in pair the downlink value is the uplink value plus 950.
                uplinkChannels = new int[]{ 9750, 9612, 9888 };

                downlinkChannels = new int[] { 10700, 10562, 10838 }; 
            }


            parameters = new QualcommWcdmaNonsignalingParameters();

            //Band Setting
            parameters.Band = RfBand.WCDMA_BC1;
        }
    }

    /// <summary>
    /// Inherits the loop and the limits; only the channel keys, the fallback pairs (downlink 400
    /// above uplink) and band BC2 differ.
    /// </summary>
    public class NonSigWcdma_1900_TxOpenLoop_RSSI_Test_ChByCh : NonSigWcdma_2100_TxOpenLoop_RSSI_Test_ChByCh {
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
            try {
                GetDefault(device, "Wcdma_1900_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_1900_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception) {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                uplinkChannels = new int[] {  9538, 9271, 9400 };  
                
                downlinkChannels = new int[] { 9938, 9671, 9800 };  

            }


            parameters = new QualcommWcdmaNonsignalingParameters();

            //Band Setting
            parameters.Band = RfBand.WCDMA_BC2;
        }
    }

    /// <summary>
    /// Same pattern for band BC5, with fallback downlink values 225 above their uplink partners.
    /// </summary>
    public class NonSigWcdma_850_TxOpenLoop_RSSI_Test_ChByCh : NonSigWcdma_2100_TxOpenLoop_RSSI_Test_ChByCh {
        protected override void WCDMA_Delta_Parameters_Setting(IDevice device) {
            try {
                GetDefault(device, "Wcdma_850_Uplink_TestChannels", out uplinkChannels);
                GetDefault(device, "Wcdma_850_Downlink_TestChannels", out downlinkChannels);
            }
            catch (Exception) {
                Moto.Log.Error(TAG, "Test Channel may not set in Model Info File, build default test channels...");
                uplinkChannels = new int[] {4233, 4133, 4184 };
                downlinkChannels = new int[] { 4458, 4358, 4409 }; 
            }


            parameters = new QualcommWcdmaNonsignalingParameters();

            //Band Setting
            parameters.Band = RfBand.WCDMA_BC5;
        }
    }

}
