/*
 * Checks LTE band 4 receive block error rate on the high channel pair at one configurable downlink
 * level, without calibration, through a QualcommLteNonsignaling driver. Lte_Set_Parameters
 * replaces the parameters field with channels, powers and measurement settings. BLER is the only
 * Measure flag set to Yes, yet processes and limits for transmit power, ACLR, EVM and RSSI are
 * filled in as well. TestRun builds the parameters, adds the wait time, wires the driver to the
 * inherited cal table, test set, log, device and this test, runs it once and returns Passed if
 * nothing throws.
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
    public class NonSigLteBc04RxSensitivityHighRf : RfTest
    {

        /// <summary>
        /// Replaced on every run by Lte_Set_Parameters; TestRun reads it right after that call, so
        /// an override must assign it.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        /// <summary>
        /// Evaluated with GetType on each read, so a subclass reports its own full type name.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// Virtual and declared ahead of TestRun, which calls it first; it leaves a freshly built
        /// parameters object in the field.
        /// </summary>
        protected virtual void Lte_Set_Parameters(IDevice device)
        {
            GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
            // Only the high pair is kept in variables: 2350 downlink and 20350 uplink unless
            // configured; Convert.ToUInt16 below throws OverflowException outside 0 to 65535.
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
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(standardHighDownlink) };

            parameters.DownlinkPowerForConnection = -65;//*LTE_BC04_DownlinkPowerForConnection
            // The key is built from the band's enum name, so with LTE_BC4 it reads
            // LTE_LTE_BC4_DownlinkPowerForBerMeasurements and falls back to -94.0. Band must be
            // assigned above before this line, and only one level is measured.
            parameters.DownlinkPowersForMeasurements = new Double[] { GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0" ) };

            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;//**MeasureAclr
            // BLER is the only Measure flag set to Yes; 700 blocks are configured above, with the
            // 95% confidence state Off.
            parameters.MeasureBler = YesNoParameter.Yes;//**MeasureBler
            parameters.MeasureEvm = YesNoParameter.No;//**MeasureEvm
            parameters.MeasureFreqError = YesNoParameter.No;//**MeasureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;//**MeasureIqOriginOffset
            parameters.MeasureRssi = YesNoParameter.No;//**MeasureRssi
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;//**MeasureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;//**MeasureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;//**MeasureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.No;//**MeasureTxPower
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;


            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(standardHighUplink) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Uplink expects 23 with power control On, on the high uplink channel, using 50
            // resource blocks at 10 MHz.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";

            //LTE BC04 RX Sensitiveity_High
            parameters.EnableCalibration = YesNoParameter.No;//**Enable_Calibration

            // Filled in although MeasureTxPower is No above: Stable criteria, 3 readings within
            // 0.4, Timeout 20, and limits of 20 to 25.
            MeasureProcessParameters TxPower = new MeasureProcessParameters();
            TxPower.MeasureCriteria = MeasureCriteria.Stable;
            TxPower.MeasureReturnType = MeasureReturnType.Average;
            TxPower.ProcessName = "TX_POWER";
            TxPower.ReadingsToMeetCriteria = 3;
            TxPower.Resolution = 0.1;
            TxPower.StabilityMaxDeltaAllowed = 0.4;
            TxPower.Timeout = 20;
            TxPower.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = TxPower;
            TestSpec TxPowerSpec0 = new TestSpec();
            TxPowerSpec0.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[] { TxPowerSpec0 };

            MeasureProcessParameters ACLR = new MeasureProcessParameters();
            // ACLR uses ReadingCount criteria with 1 reading, returns LastOne, and sets the
            // stability delta to 0.
            ACLR.MeasureCriteria = MeasureCriteria.ReadingCount;
            ACLR.MeasureReturnType = MeasureReturnType.LastOne;
            ACLR.ProcessName = "ACLR";
            ACLR.ReadingsToMeetCriteria = 1;
            ACLR.Resolution = 0.1;
            ACLR.StabilityMaxDeltaAllowed = 0;
            ACLR.Timeout = 20;
            ACLR.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = ACLR;

            TestSpec ACLRSpecLEutra1 = new TestSpec();
            // Every ACLR spec has a lower bound of -100. Upper bounds are -33 for both E-UTRA
            // sides and -36 for the lower and upper UTRA1 sides. The lower UTRA2 side uses -39,
            // while the upper UTRA2 side uses -36.
            ACLRSpecLEutra1.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[] { ACLRSpecLEutra1 };

            TestSpec ACLRSpecLUtra1 = new TestSpec();
            ACLRSpecLUtra1.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { ACLRSpecLUtra1 };

            TestSpec ACLRSpecLUtra2 = new TestSpec();
            ACLRSpecLUtra2.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { ACLRSpecLUtra2 };

            TestSpec ACLRSpecUEutra1 = new TestSpec();
            ACLRSpecUEutra1.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[] { ACLRSpecUEutra1 };

            TestSpec ACLRSpecUUtra1 = new TestSpec();
            ACLRSpecUUtra1.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[] { ACLRSpecUUtra1 };

            TestSpec ACLRSpecUUtra2 = new TestSpec();
            ACLRSpecUUtra2.AddLimits(-36, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[] { ACLRSpecUUtra2 };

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
            // EVM passes from 0 to 12.5; its process needs 2 readings within a delta of 3.
            EvmpecEVM.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { EvmpecEVM };

            TestSpec BlerSpec = new TestSpec();
            // Block error rate passes from 0 to 5, in the upper-then-lower order AddLimits takes.
            BlerSpec.AddLimits(5, 0);
            parameters.BlerSpec = new TestSpec[] { BlerSpec };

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

            parameters.RssiMeasureProcess = RssiParam;

            TestSpec RssiSpec0 = new TestSpec();
            // RSSI limits are -73 to -67, and readings are taken within a window of -110 to -10,
            // although MeasureRssi is No above.
            RssiSpec0.AddLimits(-67, -73);
            parameters.RssiSpec = new TestSpec[] { RssiSpec0 };
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            Lte_Set_Parameters(device);
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");
            try
            {
                // Defaults to "0", so no extra wait unless configured; a non-numeric value throws
                // FormatException and is rewrapped below.
                parameters.AdditionalWaitTimeSec = Convert.ToDouble(GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0"));
                QualcommLteNonsignaling driver = new QualcommLteNonsignaling(parameters);
                driver.SetCalTable(rfCalTable);
                driver.SetTestSet(testSet);
                driver.SetModel(device.Model);
                driver.SetLog(Moto.Log);
                driver.SetDevice(device);
                driver.SetRfTest(this);
                driver.Execute();
            }
            catch (Exception e)
            {
                // Only the message survives: the caller gets a plain Exception without the
                // original type or stack trace.
                throw new Exception(e.Message);
            }

            // Reached only when Execute returns; no measurement result is inspected here.
            return StepResult.Passed;
        }
    }
}
