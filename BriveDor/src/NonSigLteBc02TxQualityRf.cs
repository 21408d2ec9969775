/*
 * Fills the band 2 parameter set for a transmit quality test that checks transmit power, ACLR, EVM
 * and frequency error. It uses a single step: one downlink level of -85 and one expected uplink
 * power of 23, with uplink power control on. Lte_Set_Parameters replaces this.parameters with a
 * new QualcommLteNonsignalingParameters, reads the six channel numbers through GetDefault and
 * writes everything else as fixed values. Unlike the open-loop band 2 set, every limit here is a
 * literal rather than a per-device lookup, and each spec array holds a single TestSpec. Each of
 * the four measurement processes logs through Testapplication.Logger.LogMessage.
 */
using System;
using System.Threading;

using testapplication;
using MeasureProcessing;
using ZendaZa;
using BriveDor;

namespace BriveDor
{
    /// <summary>
    /// Derives from NonSigLteBc04TxQualityMidRf and overrides only Lte_Set_Parameters.
    /// </summary>
    public class NonSigLteBc02TxQualityRf: NonSigLteBc04TxQualityMidRf
    {
        /// <summary>
        /// Each call discards the previous parameter object; any property not set here keeps the
        /// value a new QualcommLteNonsignalingParameters starts with.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Same keys and literals as the open-loop band 2 class, so one device entry moves that
            // channel in both tests; each uplink literal is its downlink literal plus 18000.
            int lowChannelBc02Downlink = GetDefault(device, "Lte_Bc02_Low_Channel_Downlink", 650);
            int lowChannelBc02Uplink = GetDefault(device, "Lte_Bc02_Low_Channel_Uplink", 18650);
            int midChannelBc02Downlink = GetDefault(device, "Lte_Bc02_Mid_Channel_Downlink", 900);
            int midChannelBc02Uplink = GetDefault(device, "Lte_Bc02_Mid_Channel_Uplink", 18900);
            int highChannelBc02Downlink = GetDefault(device, "Lte_Bc02_High_Channel_Downlink", 1150);
            int highChannelBc02Uplink = GetDefault(device, "Lte_Bc02_High_Channel_Uplink", 19150);
           
            this.parameters = new QualcommLteNonsignalingParameters();

            // Band, BLER settings, waveform file and TDD settings match the open-loop band 2 set;
            // the two sets differ in channel order, step count, enabled measurements, power
            // control and how limits are obtained.
            this.parameters.Band = Pritatro.NexTestEquipment.TestSet.RfBand.LTE_BC2;
            this.parameters.Bler95PctConfidenceState = OnOffState.Off;

            this.parameters.BlerBlocksToMeasure = 700;
            this.parameters.CaSccBand = (Pritatro.NexTestEquipment.TestSet.RfBand)Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CaSccDownlinkChannel = (ushort)Pritatro.NexTestEquipment.TestSet.RfBand.NONE;
            this.parameters.CellId = 0;
            this.parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order here is high, mid, low, the reverse of the open-loop set's mid, low, high;
            // UplinkChannels uses the same high, mid, low order, so each index still pairs
            // matching channels. Convert.ToUInt16 throws OverflowException outside 0 to 65535.
            this.parameters.DownlinkChannels = new ushort[] {
            Convert.ToUInt16(highChannelBc02Downlink),
            Convert.ToUInt16(midChannelBc02Downlink),
            Convert.ToUInt16(lowChannelBc02Downlink)
            };
            this.parameters.DownlinkPowerForConnection = -65;
            // Single downlink level; the five uplink step arrays below also hold one entry each,
            // so index 0 is the only step.
            this.parameters.DownlinkPowersForMeasurements = new double[] {-85
            };
            this.parameters.EnableVfs = YesNoParameter.No;
            this.parameters.EstablishConnection = YesNoParameter.No;
            this.parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Four measurements are on: ACLR, EVM, frequency error and transmit power, each with
            // its own process and specs below.
            this.parameters.MeasureAclr = YesNoParameter.Yes;
            this.parameters.MeasureBler = YesNoParameter.No;
            this.parameters.MeasureEvm = YesNoParameter.Yes;
            this.parameters.MeasureFreqError = YesNoParameter.Yes;
            this.parameters.MeasureIqOriginOffset = YesNoParameter.No;
            this.parameters.MeasureRssi = YesNoParameter.No;
            this.parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            this.parameters.MeasureThroughput = YesNoParameter.No;
            this.parameters.MeasureTxCurrent = YesNoParameter.No;
            this.parameters.MeasureTxPower = YesNoParameter.Yes;
            this.parameters.ReceiverPath = ReceiverPath.Main;
            this.parameters.SignalType = ZendaZa.SignalType.LTE_FDD;
            this.parameters.SpecialSubframeConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            this.parameters.TerminateConnection = YesNoParameter.No;
            this.parameters.TransmitterPath = TransmitterPath.Tx0;
            this.parameters.TriggerCurrent = 400;
            // Step 0 uses 50 resource blocks from index 0 at 10 MHz QPSK, the same layout the
            // open-loop set uses at each of its five steps.
            this.parameters.UplinkActiveResourceBlockStartIndexes = new Int32[]
                {
                    0
                };
            this.parameters.UplinkBandwidths = new Pritatro.NexTestEquipment.TestSet.LteBandwidth[]
                {
                    Pritatro.NexTestEquipment.TestSet.LteBandwidth.Bw10MHz
                };
            this.parameters.UplinkChannels = new ushort[] 
            {
            Convert.ToUInt16(highChannelBc02Uplink),
            Convert.ToUInt16(midChannelBc02Uplink),
            Convert.ToUInt16(lowChannelBc02Uplink)
            };
            this.parameters.UplinkDownlinkConfiguration = Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected power 23 sits inside the 20 to 25 transmit power limits set below.
            this.parameters.UplinkExpectedPowers = new Double[]
                {
                    Convert.ToDouble(23)
                };
            this.parameters.UplinkModulations = new Pritatro.NexTestEquipment.TestSet.LteModulation[]
                {
                    Pritatro.NexTestEquipment.TestSet.LteModulation.QPSK
                };
            // Power control is on here, where the open-loop band 2 set leaves it off.
            this.parameters.UplinkPowerControlState = OnOffState.On;
            this.parameters.UplinkTotalActiveResourceBlocksArray = new Int32[]
                {
                    Convert.ToInt32(50)
                };
            this.parameters.VfsConfigFile = "";
            this.parameters.EnableCalibration = YesNoParameter.No;

            //TxPower
            MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessParameters();
            // Criterion Stable rather than the open-loop StableInSpec, with no HighLimit or
            // LowLimit assigned and a timeout of 20 instead of 5; three readings are averaged,
            // with a spread of at most 0.4.
            txPowerMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20;
            // Assigns a delegate to Testapplication.Logger.LogMessage; the open-loop set assigns
            // no handler to its processes.
            txPowerMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            //limits for TX Power
            TestSpec specTxPower = new TestSpec();
            // Upper limit first: transmit power passes between 20 and 25, checked by one TestSpec
            // instead of the open-loop set's fifteen-entry array.
            specTxPower.AddLimits(25, 20);
            this.parameters.TxPowerSpec = new TestSpec[]
                 {specTxPower
                 };

            //ACLR
            MeasureProcessParameters alcrMeasureProcess = new MeasureProcessParameters();
            // Set to take one reading under ReadingCount and report the last one, with
            // StabilityMaxDeltaAllowed set to 0 alongside.
            alcrMeasureProcess.MeasureCriteria = MeasureCriteria.ReadingCount;
            alcrMeasureProcess.MeasureReturnType = MeasureReturnType.LastOne;
            alcrMeasureProcess.ProcessName = "ACLR";
            alcrMeasureProcess.ReadingsToMeetCriteria = 1;
            alcrMeasureProcess.Resolution = 0.1;
            alcrMeasureProcess.StabilityMaxDeltaAllowed = 0;
            alcrMeasureProcess.Timeout = 20;
            alcrMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.AlcrMeasureProcess = alcrMeasureProcess;

            //limits for ACLR
            TestSpec specAclrLowerEutra1 = new TestSpec();
            // All six ACLR specs share a lower limit of -100. The upper limits are -33 for both
            // E-UTRA sides, -36 for both first UTRA sides and -39 for both second UTRA sides, so
            // lower and upper sides are held to the same values.
            specAclrLowerEutra1.AddLimits(-33, -100);
            this.parameters.AclrLowerEutra1Spec = new TestSpec[]
                 {specAclrLowerEutra1
                 };

            TestSpec specAclrLowerUtra1 = new TestSpec();
            specAclrLowerUtra1.AddLimits(-36, -100);
            this.parameters.AclrLowerUtra1Spec = new TestSpec[]
                 {specAclrLowerUtra1
                 };

            TestSpec specAclrLowerUtra2 = new TestSpec();
            specAclrLowerUtra2.AddLimits(-39, -100);
            this.parameters.AclrLowerUtra2Spec = new TestSpec[]
                 {specAclrLowerUtra2
                 };

            TestSpec specAclrUpperEutra1 = new TestSpec();
            specAclrUpperEutra1.AddLimits(-33, -100);
            this.parameters.AclrUpperEutra1Spec = new TestSpec[]
                 {specAclrUpperEutra1
                 };

            TestSpec specAclrupperUtra1 = new TestSpec();
            specAclrupperUtra1.AddLimits(-36, -100);
            this.parameters.AclrUpperUtra1Spec = new TestSpec[]
                 {specAclrupperUtra1
                 };

            TestSpec specAclrupperUtra2 = new TestSpec();
            specAclrupperUtra2.AddLimits(-39, -100);
            this.parameters.AclrUpperUtra2Spec = new TestSpec[]
                 {specAclrupperUtra2
                 };

            //EVM
            MeasureProcessParameters evmMeasureProcess = new MeasureProcessParameters();
            // EVM is averaged over two Stable readings with a spread of up to 3; the frequency
            // error process below also takes two readings, with a finer 0.001 resolution and a
            // 0.05 spread.
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.EvmMeasureProcess = evmMeasureProcess;

            //limits for EVM
            TestSpec specEvm = new TestSpec();
            // EVM passes from 0 to 12.5.
            specEvm.AddLimits(12.5, 0);
            this.parameters.EvmSpec = new TestSpec[]
                 {specEvm
                 };

            //limits for EVM SPECTRUM FLATNESS
            TestSpec specEvmSpectrumRange1 = new TestSpec();
            // Ripple limits are 4 for range 1 and 8 for range 2, the cross-range differences are 5
            // and 7, and the four subcarrier-position specs below allow 0 to 599.
            specEvmSpectrumRange1.AddLimits(4, 0);
            this.parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[]
                 {specEvmSpectrumRange1
                 };

            TestSpec specEvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5, 0);
            this.parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[]
                 {specEvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec
                 };

            TestSpec specEvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0);
            this.parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[]
                {specEvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec
                };

            TestSpec specEvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0);
            this.parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[]
                {specEvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec
                };

            TestSpec specEvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7, 0);
            this.parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[]
                {specEvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec
                };


            TestSpec specEvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8, 0);
            this.parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[]
                 {specEvmLteSpectrumFlatnessRange2RippleSpec
                 };

            TestSpec specEvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0);
            this.parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[]
                 {specEvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec
                 };

            TestSpec specEvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            specEvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0);
            this.parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[]
                 {specEvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec
                 };

            //FREQ ERROR
            MeasureProcessParameters freqErrrMeasureProcess = new MeasureProcessParameters();
            freqErrrMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            freqErrrMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            freqErrrMeasureProcess.ProcessName = "FREQ_ERROR";
            freqErrrMeasureProcess.ReadingsToMeetCriteria = 2;
            freqErrrMeasureProcess.Resolution = 0.001;
            freqErrrMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            freqErrrMeasureProcess.Timeout = 20;
            freqErrrMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            this.parameters.FreqErrorMeasureProcess = freqErrrMeasureProcess;

            //limits for Freq Error
            TestSpec specFreqError = new TestSpec();
            // Frequency error passes within -0.1 to 0.1, symmetric about zero.
            specFreqError.AddLimits(0.1, -0.1);
            this.parameters.FreqErrorSpec = new TestSpec[]
                 {specFreqError
                 };


        }
    }
}
