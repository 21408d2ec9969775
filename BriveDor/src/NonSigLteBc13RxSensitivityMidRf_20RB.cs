/*
 * Runs a non-signaling LTE receive check on band 13 at one downlink/uplink channel pair, measuring
 * only BLER while the uplink uses a 20-resource-block allocation. TestRun reads channel and level
 * defaults and fills a QualcommLteNonsignalingParameters object with signal, channel and
 * measurement settings, process settings and limit specs. That object is passed to a
 * QualcommLteNonsignaling instance, which is wired with the inherited rfCalTable and testSet, the
 * device, its model, the logger and this test. Execute is then called once; exceptions in that
 * sequence are logged with their stack trace and rethrown, otherwise the step reports Passed.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MotoCfc;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class NonSigLteBc13RxSensitivityMidRf_20RB : RfTest
    {
        /// <summary>
        /// Uses the runtime type, so a subclass logs under its own full name.
        /// </summary>
        private string TAG { get { return this.GetType().FullName; } }

        protected override ZendaZa.StepResult TestRun(IDevice device, ICache cache)
        {
            // The fallbacks 5230 and 23230 each become the only entry of the downlink and uplink
            // channel arrays below. Convert.ToUInt16 throws OverflowException outside 0 to 65535,
            // before the try block.
            int mid_dl_channel = GetDefault(device, "Lte_Bc13_Mid_Channel_Downlink", 5230);
            int mid_ul_channel = GetDefault(device, "Lte_Bc13_Mid_Channel_Uplink", 23230);
            QualcommLteNonsignalingParameters parms = new QualcommLteNonsignalingParameters();
            parms.Band = RfBand.LTE_BC13;
            parms.Bler95PctConfidenceState = OnOffState.Off;
            parms.BlerBlocksToMeasure = 700;
            parms.CaSccBand = RfBand.NONE;
            parms.CaSccDownlinkChannel = 65535;
            parms.CellId = 0;
            parms.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parms.DownlinkChannels = new ushort[] { Convert.ToUInt16(mid_dl_channel) };
            parms.DownlinkPowerForConnection = -65.0;
            // The key is built from parms.Band, so Band must already be assigned on the line
            // above. The fallback is the string "-94.0", stored as the single downlink level.
            parms.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "LTE_" + parms.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0") };
            parms.EnableVfs = YesNoParameter.No;
            parms.EstablishConnection = YesNoParameter.No;
            parms.EvaluateAndLogResults = YesNoParameter.Yes;
            parms.MeasureAclr = YesNoParameter.No;
            // Of the ten Measure flags in this block, only MeasureBler is set to Yes.
            parms.MeasureBler = YesNoParameter.Yes;
            parms.MeasureEvm = YesNoParameter.No;
            parms.MeasureFreqError = YesNoParameter.No;
            parms.MeasureIqOriginOffset = YesNoParameter.No;
            parms.MeasureRssi = YesNoParameter.No;
            parms.MeasureSpectrumFlatness = YesNoParameter.No;
            parms.MeasureThroughput = YesNoParameter.No;
            parms.MeasureTxCurrent = YesNoParameter.No;
            parms.MeasureTxPower = YesNoParameter.No;
            parms.ReceiverPath = ReceiverPath.Main;
            parms.SignalType = SignalType.LTE_FDD;
            parms.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parms.TerminateConnection = YesNoParameter.No;
            parms.TransmitterPath = TransmitterPath.Tx0;
            parms.TriggerCurrent = 400.0;
            // Each uplink array holds one entry, matching the single uplink channel. The
            // allocation starts at resource block index 0 and spans 20 blocks, which is indexes 0
            // to 19 if contiguous.
            parms.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
			parms.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz }; 
            parms.UplinkChannels = new ushort[] { Convert.ToUInt16(mid_ul_channel) };
            parms.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parms.UplinkExpectedPowers = new double[] { Convert.ToDouble(24.0) };
            parms.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parms.UplinkPowerControlState = OnOffState.On;
            parms.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(20) };
            parms.VfsConfigFile = "";
            parms.EnableCalibration = YesNoParameter.No;
            // Calibration is disabled for this step, and the extra wait falls back to the string
            // "0".
            parms.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");

            MeasureProcessParameters txPowerParams = new MeasureProcessParameters();
            MeasureProcessParameters aclrParams = new MeasureProcessParameters();
            MeasureProcessParameters evmParams = new MeasureProcessParameters();
            MeasureProcessParameters rssiParams = new MeasureProcessParameters();
            // Transmit power needs 3 readings within 0.4 of one another at 0.1 resolution, with a
            // timeout of 20, and the average is returned. The spec created below bounds it between
            // 20.0 and 25.0.
            txPowerParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParams.ProcessName = "TX_POWER";
            txPowerParams.ReadingsToMeetCriteria = 3;
            txPowerParams.Resolution = 0.1;
            txPowerParams.StabilityMaxDeltaAllowed = 0.4;
            txPowerParams.Timeout = 20;
            txPowerParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);  //Use Case logging handler
            parms.TxPowerMeasureProcess = txPowerParams;
            TestSpec txPowerSpec = new TestSpec();
            txPowerSpec.AddLimits(25.0, 20.0);
            parms.TxPowerSpec = new TestSpec[] { txPowerSpec };

            // ReadingCount with one required reading and LastOne as the return type means the ACLR
            // value is taken from a single reading.
            aclrParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrParams.ProcessName = "ACLR";
            aclrParams.ReadingsToMeetCriteria = 1;
            aclrParams.Resolution = 0.1;
            aclrParams.StabilityMaxDeltaAllowed = 0.0;
            aclrParams.Timeout = 20;
            aclrParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);  //Use Case logging handler
            parms.AlcrMeasureProcess = aclrParams;
            // The six ACLR specs all use -100 as their smaller bound. The E-UTRA adjacent specs
            // use -33.0 on both sides, and the UTRA specs use -36.0, except the lower second UTRA,
            // which uses -39.0.
            TestSpec aclrEutraLower1 = new TestSpec();
            aclrEutraLower1.AddLimits(-33.0, -100);
            parms.AclrLowerEutra1Spec = new TestSpec[] { aclrEutraLower1 };
            TestSpec aclrUtraLower1 = new TestSpec();
            aclrUtraLower1.AddLimits(-36.0, -100);
            parms.AclrLowerUtra1Spec = new TestSpec[] { aclrUtraLower1 };
            TestSpec aclrUtraLower2 = new TestSpec();
            aclrUtraLower2.AddLimits(-39.0, -100);
            parms.AclrLowerUtra2Spec = new TestSpec[] { aclrUtraLower2 };
            TestSpec aclrEutraUpper1 = new TestSpec();
            aclrEutraUpper1.AddLimits(-33.0, -100);
            parms.AclrUpperEutra1Spec = new TestSpec[] { aclrEutraUpper1 };
            TestSpec aclrUtraUpper1 = new TestSpec();
            aclrUtraUpper1.AddLimits(-36.0, -100);
            parms.AclrUpperUtra1Spec = new TestSpec[] { aclrUtraUpper1 };
            TestSpec aclrUtraUpper2 = new TestSpec();
            aclrUtraUpper2.AddLimits(-36.0, -100);
            parms.AclrUpperUtra2Spec = new TestSpec[] { aclrUtraUpper2 };

            // EVM uses the Stable criterion with 2 readings, a 3.0 allowed spread and a timeout of
            // 20, and the average is returned.
            evmParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmParams.ProcessName = "EVM";
            evmParams.ReadingsToMeetCriteria = 2;
            evmParams.Resolution = 0.1;
            evmParams.StabilityMaxDeltaAllowed = 3.0;
            evmParams.Timeout = 20;
            evmParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);  //Use Case logging handler
            parms.EvmMeasureProcess = evmParams;
            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0.0);
            parms.EvmSpec = new TestSpec[1];
            parms.TxPowerSpec[0] = evmSpec;
            // BLER is bounded by 0.0 and 5.0 in a one-entry spec array.
            TestSpec blerSpec = new TestSpec();
            blerSpec.AddLimits(5.0, 0.0);
            parms.BlerSpec = new TestSpec[] { blerSpec };

            // The RSSI process accepts readings in a -110 to -10 window. StableInSpec is used with
            // 3 readings within 1.0, checked against rssiSpec's -73 to -67 bounds.
            rssiParams.HighLimit = -10;
            rssiParams.LowLimit = -110;
            rssiParams.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            rssiParams.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            rssiParams.ProcessName = "RSSI";
            rssiParams.ReadingsToMeetCriteria = 3;
            rssiParams.Resolution = 0.1;
            rssiParams.StabilityMaxDeltaAllowed = 1.0;
            rssiParams.Timeout = 5;
            rssiParams.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);  //Use Case logging handler
            parms.RssiMeasureProcess = rssiParams;
            TestSpec rssiSpec = new TestSpec();
            rssiSpec.AddLimits(-67.0, -73.0);
            parms.RssiSpec = new TestSpec[] { rssiSpec };

            // This runs before the try, so an exception here escapes without the catch's logging.
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");

            try
            {
                // All setters run before the single Execute call below.
                QualcommLteNonsignaling lteParams = new QualcommLteNonsignaling(parms);
            
                lteParams.SetCalTable(rfCalTable);                
                lteParams.SetTestSet(testSet);
                lteParams.SetModel(device.Model);
                lteParams.SetLog(Moto.Log);
                lteParams.SetDevice(device);
                lteParams.SetRfTest(this);          

                lteParams.Execute();

            }
            catch (Exception ex)
            {
                // Logs the message and stack trace under TAG, then rethrows a plain Exception with
                // just the message. The original type and stack trace stay only in this log.
                Moto.Log.Error(TAG, ex.Message + Environment.NewLine + ex.StackTrace);
                throw new Exception(ex.Message);
            }

            // Reached only if Execute returns normally. This method signals failure only by
            // throwing.
            return StepResult.Passed;
        }
    }
    
}
