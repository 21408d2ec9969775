/*
 * Runs an LTE band 4 non-signaling calibration through a QualcommLteNonsignalingCal driver and
 * reports the step as passed if nothing throws. TestRun first calls the virtual
 * Lte_Set_Parameters, which replaces the shared parameters field with a fresh set of channels,
 * powers, measurement processes and limit specs. It then adds a wait time to those parameters,
 * wires the driver to the inherited cal table, test set, log, device and this test, and executes
 * it twice, resetting the signal generator path before each pass. Any override of
 * Lte_Set_Parameters must assign parameters, since TestRun reads it straight afterwards.
 */
using testapplication;
using System;
using System.Threading;
using System.Windows.Forms;

using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    public class NonSigLteBc04CalRf : RfTest
    {

        /// <summary>
        /// Rebuilt from scratch by each Lte_Set_Parameters call, so settings never carry over
        /// between runs; the driver is constructed from this object only after the wait time has
        /// been added to it.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        /// <summary>
        /// Evaluated with GetType on each read, so a subclass reports its own full type name rather
        /// than this class's.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // Must run first: it assigns parameters, which the try block writes to and hands to
            // the driver. It sits outside the try, so its exceptions reach the caller unwrapped.
            Lte_Set_Parameters(device);
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");
            try
            {
                parameters.AdditionalWaitTimeSec = Convert.ToDouble(GetDefault(device, "Lte_Cal_Test_Additional_Wait_Time_Sec", "1.5"));
                // The driver takes the parameters object at construction; the setters that follow
                // supply its other collaborators, all of them set before the first Execute.
                QualcommLteNonsignalingCal driver = new QualcommLteNonsignalingCal(parameters);
                driver.SetCalTable(rfCalTable);
                driver.SetTestSet(testSet);
                driver.SetModel(device.Model);
                driver.SetLog(Moto.Log);
                driver.SetDevice(device);
                driver.SetRfTest(this);

                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting First Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                driver.Execute();
                // The primary path is reset between passes, as it was before the first, so the
                // second Execute starts from the same generator setting; both passes share the
                // same driver and parameters.
                testSet.IRfSignalGeneratorSetPrimaryRfPath("");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "************************");
                Moto.Log.Debug("RF_CAL", "Starting Second Iteration");
                Moto.Log.Debug("RF_CAL", "************************");
                driver.Execute();
            }
            catch (Exception e)
            {
                // Only the message is carried over: the caller receives a plain Exception without
                // the original exception's type or stack trace attached.
                throw new Exception(e.Message);
            }

            // Reached only when both Execute calls return; this method inspects no measurement
            // result itself.
            return StepResult.Passed;
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own configuration; it builds a new parameters
        /// object and leaves it in the field for TestRun.
        /// </summary>
        protected virtual void Lte_Set_Parameters(IDevice device)
        {
            // Each channel number comes from the device's defaults with the literal as fallback;
            // for example, the low downlink channel is 2000 unless Lte_Bc04_Low_Channel_Downlink
            // is configured.
            int standardLowDownlink = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int standardLowUplink = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            int standardMidDownlink = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int standardMidUplink = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
            int standardHighDownlink = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int standardHighUplink = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);



            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC4;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;

            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Listed mid, low, high, the same order as UplinkChannels below, so index 0 pairs
            // downlink 2175 with uplink 20175 by default. Convert.ToUInt16 throws
            // OverflowException for a configured value outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(standardMidDownlink), Convert.ToUInt16(standardLowDownlink), Convert.ToUInt16(standardHighDownlink) };

            parameters.DownlinkPowerForConnection = -65;//*LTE_BC04_DownlinkPowerForConnection
            parameters.DownlinkPowersForMeasurements = new Double[] { -70.0 };

            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;//**MeasureAclr
            parameters.MeasureBler = YesNoParameter.No;//**MeasureBler
            parameters.MeasureEvm = YesNoParameter.Yes;//**MeasureEvm
            parameters.MeasureFreqError = YesNoParameter.Yes;//**MeasureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;//**MeasureIqOriginOffset
            parameters.MeasureRssi = YesNoParameter.Yes;//**MeasureRssi
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;//**MeasureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;//**MeasureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;//**MeasureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.Yes;//**MeasureTxPower
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;


            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(standardMidUplink), Convert.ToUInt16(standardLowUplink), Convert.ToUInt16(standardHighUplink) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(1) };
            parameters.VfsConfigFile = "";

            //LTE Bc 4 Calibrate
            parameters.EnableCalibration = YesNoParameter.Yes;

            // The assignments from here override values set above: uplink expected power becomes
            // 22.0 instead of 20.5, active resource blocks become 50 instead of 1, and uplink
            // power control becomes On instead of Off. Only these later values reach the driver.
            parameters.DownlinkPowersForMeasurements = new Double[] { -70.0 };
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(22.0) };
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkPowerControlState = OnOffState.On;
            // Open-loop power uses StableInSpec criteria with 3 readings, a stability delta of 0.3
            // and a window of -70 to 40, returns the average, and has a Timeout of 5.
            MeasureProcessParameters TxPowerParam = new MeasureProcessParameters();
            TxPowerParam.HighLimit = 40;
            TxPowerParam.LowLimit = -70;
            TxPowerParam.MeasureCriteria = MeasureCriteria.StableInSpec;
            TxPowerParam.MeasureReturnType = MeasureReturnType.Average;
            TxPowerParam.ProcessName = "OPEN_LOOP_POWER";
            TxPowerParam.ReadingsToMeetCriteria = 3;
            TxPowerParam.Resolution = 0.1;
            TxPowerParam.StabilityMaxDeltaAllowed = 0.3;
            TxPowerParam.Timeout = 5;
            TxPowerParam.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

            // RSSI allows a wider stability delta of 1 and a window of -110 to -10, and otherwise
            // matches the power process.
            MeasureProcessParameters RssiParam = new MeasureProcessParameters();
            RssiParam.HighLimit = -10;
            RssiParam.LowLimit = -110;
            RssiParam.MeasureCriteria = MeasureCriteria.StableInSpec;
            RssiParam.MeasureReturnType = MeasureReturnType.Average;
            RssiParam.ProcessName = "RSSI";
            RssiParam.ReadingsToMeetCriteria = 3;
            RssiParam.Resolution = 0.1;
            RssiParam.StabilityMaxDeltaAllowed = 1;
            RssiParam.Timeout = 5;
            RssiParam.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);

            parameters.TxPowerMeasureProcess = TxPowerParam;
            parameters.RssiMeasureProcess = RssiParam;

            TestSpec TxPowerSpec0 = new TestSpec();
            // AddLimits takes the upper limit first, so RSSI at the single -70.0 downlink level
            // must fall between -73 and -67. The array holds one entry, matching the one downlink
            // power.
            TxPowerSpec0.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[] { TxPowerSpec0 };

            TestSpec TxPowerSpec1 = new TestSpec();
            // Transmit power must fall between 15 and 26, a range that contains the expected 22.0.
            TxPowerSpec1.AddLimits(26, 15);
            parameters.TxPowerSpec = new TestSpec[] { TxPowerSpec1 };

            MeasureProcessParameters FreqError = new MeasureProcessParameters();
            FreqError.MeasureCriteria = MeasureCriteria.Stable;
            FreqError.MeasureReturnType = MeasureReturnType.Average;
            FreqError.ProcessName = "FREQ_ERROR";
            FreqError.ReadingsToMeetCriteria = 3;
            FreqError.Resolution = 0.001;
            FreqError.StabilityMaxDeltaAllowed = 0.05;
            FreqError.Timeout = 20;
            FreqError.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = FreqError;

            TestSpec FreqErrorSpec0 = new TestSpec();
            // Frequency error must lie within ±0.1; its Stable process sets no High or Low limit,
            // needs 3 readings within 0.05, and has a longer Timeout of 20.
            FreqErrorSpec0.AddLimits(0.1, -.1);
            parameters.FreqErrorSpec = new TestSpec[] { FreqErrorSpec0 };


            MeasureProcessParameters TxPowerEvm = new MeasureProcessParameters();
            TxPowerEvm.MeasureCriteria = MeasureCriteria.Stable;
            TxPowerEvm.MeasureReturnType = MeasureReturnType.Average;
            TxPowerEvm.ProcessName = "EVM";
            TxPowerEvm.ReadingsToMeetCriteria = 2;
            TxPowerEvm.Resolution = 0.1;
            TxPowerEvm.StabilityMaxDeltaAllowed = 3;
            TxPowerEvm.Timeout = 20;
            TxPowerEvm.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = TxPowerEvm;

            TestSpec EvmpecEVM = new TestSpec();
            // EVM passes from 0 up to 12.5; its process needs only 2 readings within a delta of 3.
            EvmpecEVM.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { EvmpecEVM };
        }
    }


}
