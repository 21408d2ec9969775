/*
 * Measures LTE band 4 RSSI and open-loop transmit power on the mid channel at five levels, without
 * calibration, through a QualcommLteNonsignaling driver. TestRun calls the virtual
 * Lte_Set_Parameters to replace the parameters field, adds the wait time, wires the driver to the
 * inherited cal table, test set, log, device and this test, and executes it once, returning Passed
 * if nothing throws. The five-level arrays are index-aligned, so the downlink powers, the uplink
 * settings and both spec arrays must keep the same length and order.
 */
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
    public class NonSigLteBc04OpenLoopMidRf : RfTest
    {

        /// <summary>
        /// Replaced on every run by Lte_Set_Parameters; TestRun dereferences it right after that
        /// call, so an override must assign it.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        /// <summary>
        /// Evaluated with GetType on each read, so a subclass reports its own full type name.
        /// </summary>
        private string TAG
        {
            get { return GetType().FullName; }
        }

        protected override StepResult TestRun(IDevice device, ICache cache)
        {

            // Builds parameters before anything reads them. It runs outside the try, so its
            // exceptions, such as OverflowException from a channel conversion, reach the caller
            // unwrapped.
            Lte_Set_Parameters(device);
            testSet.IRfSignalGeneratorSetPrimaryRfPath("");
            try
            {
                // Defaults to "0", meaning no additional wait unless
                // Lte_Test_Additional_Wait_Time_Sec is configured; a non-numeric value throws
                // FormatException and is rewrapped below.
                parameters.AdditionalWaitTimeSec = Convert.ToDouble(GetDefault(device,
                                                                               "Lte_Test_Additional_Wait_Time_Sec", "0"));
                // The non-calibration driver, matching EnableCalibration set to No; it gets the
                // same collaborators as in the other RF tests and a single Execute pass.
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

        protected virtual void Lte_Set_Parameters(IDevice device)
        {
            GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            // Only the mid pair is kept in variables: 2175 downlink and 20175 uplink unless
            // configured.
            var standardMidDownlink = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            var standardMidUplink = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
            GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC4;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;

            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // A single channel, so every measurement level below is taken on it.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(standardMidDownlink) };

            parameters.DownlinkPowerForConnection = -65; //*LTE_BC04_DownlinkPowerForConnection
            // Five downlink levels; position i is judged by RssiSpec[i]. For example, index 1 is
            // -57.0 and is checked against the LTE_RSSI_-57 limits.
            parameters.DownlinkPowersForMeasurements = new Double[]
                                                       {-70.0, -57.0, -50.0, -38.0, -28.0};

            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.No;
            //**MeasureAclr
            parameters.MeasureBler = YesNoParameter.No;
            //**MeasureBler
            parameters.MeasureEvm = YesNoParameter.No;
            //**MeasureEvm
            parameters.MeasureFreqError = YesNoParameter.No;
            //**MeasureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            //**MeasureIqOriginOffset
            parameters.MeasureRssi = YesNoParameter.Yes;
            //**MeasureRssi
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            //**MeasureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;
            //**MeasureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;
            //**MeasureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.Yes;
            //**MeasureTxPower
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;


            // Each uplink array has five entries, one per level, all using 10 MHz QPSK with 50
            // resource blocks starting at index 0.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] {0, 0, 0, 0, 0};
            parameters.UplinkBandwidths = new LteBandwidth[]
                                          {
                                              LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz,
                                              LteBandwidth.Bw10MHz, LteBandwidth.Bw10MHz
                                          };
            parameters.UplinkChannels = new ushort[] {Convert.ToUInt16(standardMidUplink)};
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected powers step down from 20.5 to -20; index i is judged by TxPowerSpec[i], so
            // the 10 at index 1 is checked against the LTE_OPEN_LOOP_POWER_10dBm limits.
            parameters.UplinkExpectedPowers = new double[]
                                              {
                                                  Convert.ToDouble(20.5), Convert.ToDouble(10), Convert.ToDouble(5),
                                                  Convert.ToDouble(-10), Convert.ToDouble(-20)
                                              };
            parameters.UplinkModulations = new LteModulation[]
                                           {
                                               LteModulation.QPSK, LteModulation.QPSK, LteModulation.QPSK,
                                               LteModulation.QPSK, LteModulation.QPSK
                                           };
            parameters.UplinkPowerControlState = OnOffState.Off;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[]
                                                              {
                                                                  Convert.ToInt32(50), Convert.ToInt32(50),
                                                                  Convert.ToInt32(50), Convert.ToInt32(50),
                                                                  Convert.ToInt32(50)
                                                              };
            parameters.VfsConfigFile = "";


            // not calibrate
            parameters.EnableCalibration = YesNoParameter.No;

            // Open-loop power must settle over 3 readings within 0.4 of each other and inside the
            // window of -70 to 40; the result is averaged, with a Timeout of 5.
            var txPowerParam = new MeasureProcessParameters();
            txPowerParam.HighLimit = 40;
            txPowerParam.LowLimit = -70;
            txPowerParam.MeasureCriteria = MeasureCriteria.StableInSpec;
            txPowerParam.MeasureReturnType = MeasureReturnType.Average;
            txPowerParam.ProcessName = "OPEN_LOOP_POWER";
            txPowerParam.ReadingsToMeetCriteria = 3;
            txPowerParam.Resolution = 0.1;
            txPowerParam.StabilityMaxDeltaAllowed = 0.4;
            txPowerParam.Timeout = 5;

            // RSSI uses the same reading count and timeout, but a delta of 1 and a window of -110
            // to -10.
            var rssiParam = new MeasureProcessParameters();
            rssiParam.HighLimit = -10;
            rssiParam.LowLimit = -110;
            rssiParam.MeasureCriteria = MeasureCriteria.StableInSpec;
            rssiParam.MeasureReturnType = MeasureReturnType.Average;
            rssiParam.ProcessName = "RSSI";
            rssiParam.ReadingsToMeetCriteria = 3;
            rssiParam.Resolution = 0.1;
            rssiParam.StabilityMaxDeltaAllowed = 1;
            rssiParam.Timeout = 5;

            parameters.TxPowerMeasureProcess = txPowerParam;
            parameters.RssiMeasureProcess = rssiParam;


            var txPowerSpec0 = new TestSpec();
            var txPowerSpec1 = new TestSpec();
            var txPowerSpec2 = new TestSpec();
            var txPowerSpec3 = new TestSpec();
            var txPowerSpec4 = new TestSpec();
            // Limits come from the device's spec table, keyed by level. GetUSL supplies the upper
            // bound and GetLSL the lower, matching the upper-then-lower order AddLimits takes.
            txPowerSpec0.AddLimits(GetUSL(device, "LTE_RSSI_-70"), GetLSL(device, "LTE_RSSI_-70"));
            txPowerSpec1.AddLimits(GetUSL(device, "LTE_RSSI_-57"), GetLSL(device, "LTE_RSSI_-57"));
            txPowerSpec2.AddLimits(GetUSL(device, "LTE_RSSI_-50"), GetLSL(device, "LTE_RSSI_-50"));
            txPowerSpec3.AddLimits(GetUSL(device, "LTE_RSSI_-38"), GetLSL(device, "LTE_RSSI_-38"));
            txPowerSpec4.AddLimits(GetUSL(device, "LTE_RSSI_-28"), GetLSL(device, "LTE_RSSI_-28"));
            // Order must follow DownlinkPowersForMeasurements: -70, -57, -50, -38, -28.
            parameters.RssiSpec = new[] {txPowerSpec0, txPowerSpec1, txPowerSpec2, txPowerSpec3, txPowerSpec4};

            var spec0 = new TestSpec();
            var spec1 = new TestSpec();
            var spec2 = new TestSpec();
            var spec3 = new TestSpec();
            var spec4 = new TestSpec();
            // Each key names its expected power; when reordering, keep spec i aligned with
            // UplinkExpectedPowers[i], from 20.5 at index 0 to -20 at index 4.
            spec0.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_20.5dBm"));
            spec1.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_10dBm"));
            spec2.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_5dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_5dBm"));
            spec3.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-10dBm"));
            spec4.AddLimits(GetUSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"), GetLSL(device, "LTE_OPEN_LOOP_POWER_-20dBm"));
            parameters.TxPowerSpec = new[] {spec0, spec1, spec2, spec3, spec4};
        }
    }
}
