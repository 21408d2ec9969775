/*
 * Configures the LTE band 39 TDD non-signaling transmit-quality test by overriding the parameter
 * setup inherited from the band 38 transmit-quality class. Lte_Set_Parameters reads three channel
 * pairs from per-device settings. It then fills a fresh parameters object for a single measurement
 * point: one downlink power, one uplink allocation and one expected uplink power. Transmit power,
 * ACLR, EVM and frequency error are switched on, each with its own measure process and
 * single-entry spec array. Unlike the open-loop variant, every limit here is a fixed number in
 * code rather than a per-device lookup.
 */
using System;
using Microsoft.CSharp;
using System.Xml.Serialization;
using ZendaZa;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;
using testapplication;

namespace BriveDor
{
    public class NonSigLteBc39TxQualityRf : NonSigLteBc38TxQualityRf
    {
        /// <summary>
        /// Builds the whole parameters object in one pass with no loops. The per-level arrays have
        /// length one, while the channel arrays hold three entries.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // These use the same per-device keys and defaults as the open-loop test, so one device
            // setting moves the channels of both tests. A value outside 0 to 65535 makes
            // Convert.ToUInt16 throw OverflowException.
            int Lte_Bc39_Low_Channel_Downlink = GetDefault(device, "Lte_Bc39_Low_Channel_Downlink", 38300);
            int Lte_Bc39_Low_Channel_Uplink = GetDefault(device, "Lte_Bc39_Low_Channel_Uplink", 38300);
            int Lte_Bc39_Mid_Channel_Downlink = GetDefault(device, "Lte_Bc39_Mid_Channel_Downlink", 38450);
            int Lte_Bc39_Mid_Channel_Uplink = GetDefault(device, "Lte_Bc39_Mid_Channel_Uplink", 38450);
            int Lte_Bc39_High_Channel_Downlink = GetDefault(device, "Lte_Bc39_High_Channel_Downlink", 38600);
            int Lte_Bc39_High_Channel_Uplink = GetDefault(device, "Lte_Bc39_High_Channel_Uplink", 38600);

            // Replaces any earlier parameters object, so every field the measurement relies on
            // must be set below.
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC39;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // The order here is high, mid, low, against mid, low, high in the open-loop test. The
            // uplink array keeps this same order, so entry k of both arrays forms one channel
            // pair.
            parameters.DownlinkChannels = new ushort[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(Lte_Bc39_High_Channel_Downlink);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(Lte_Bc39_Mid_Channel_Downlink);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(Lte_Bc39_Low_Channel_Downlink);
            parameters.DownlinkPowerForConnection = -65;
            // A downlink level of -85 is the only measurement point; the one-entry uplink arrays
            // below describe the matching uplink signal.
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Transmit power, ACLR, EVM and frequency error are on. RSSI, BLER, IQ origin offset,
            // spectrum flatness, throughput and current stay off.
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness =YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // There is one allocation: 50 resource blocks from block 0 at 10 MHz with QPSK,
            // compared with 12 blocks per level in the open-loop test.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(Lte_Bc39_High_Channel_Uplink);
            parameters.UplinkChannels[1] = Convert.ToUInt16(Lte_Bc39_Mid_Channel_Uplink);
            parameters.UplinkChannels[2] = Convert.ToUInt16(Lte_Bc39_Low_Channel_Uplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The expected uplink power is 23, with uplink power control switched on, and it is
            // checked against the 20 to 25 window in TxPowerSpec.
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";

            parameters.EnableCalibration = YesNoParameter.No;


            // Transmit power uses the Stable criterion with three readings, a 0.4 delta and a
            // timeout of 20, and returns the average. Unlike the open-loop process, it sets no
            // high or low limit.
            MeasureProcessParameters mp;
            mp = new MeasureProcessParameters();
            mp.MeasureCriteria = MeasureCriteria.Stable;
            mp.MeasureReturnType = MeasureReturnType.Average;
            mp.ProcessName = "TX_POWER";
            mp.ReadingsToMeetCriteria = 3;
            mp.Resolution = 0.1;
            mp.StabilityMaxDeltaAllowed = 0.4;
            mp.Timeout = 20;
            // Each measure process in this method attaches a MeasLoggingHandler built on
            // Testapplication.Logger.LogMessage; the open-loop processes set none.
            mp.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = mp;

            TestSpec spec;
            spec = new TestSpec();
            // The upper limit is 25 and the lower is 20, the same upper-then-lower order that the
            // open-loop test passes from GetUSL and GetLSL.
            spec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = spec;

            // ACLR is configured for one reading under the ReadingCount criterion with the LastOne
            // return type, unlike the averaged processes around it.
            MeasureProcessParameters aclrMeasureProcess;
            aclrMeasureProcess = new MeasureProcessParameters();
            aclrMeasureProcess.MeasureCriteria = MeasureCriteria.ReadingCount;
            aclrMeasureProcess.MeasureReturnType = MeasureReturnType.LastOne;
            aclrMeasureProcess.ProcessName = "ACLR";
            aclrMeasureProcess.ReadingsToMeetCriteria = 1;
            aclrMeasureProcess.Resolution = 0.1;
            aclrMeasureProcess.StabilityMaxDeltaAllowed = 0;
            aclrMeasureProcess.Timeout = 20;
            aclrMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = aclrMeasureProcess;

            TestSpec aclrLowerEutra1Spec;
            aclrLowerEutra1Spec = new TestSpec();
            // Every ACLR spec has a floor of -100. The ceilings are -33 for Eutra1, -36 for Utra1
            // and -39 for Utra2, and the upper-side specs repeat the lower-side values.
            aclrLowerEutra1Spec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = aclrLowerEutra1Spec;

            TestSpec aclrLowerUtra1Spec;
            aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = aclrLowerUtra1Spec;

            TestSpec aclrLowerUtra2Spec;
            aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = aclrLowerUtra2Spec;


            TestSpec aclrUpperEutra1Spec;
            aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = aclrUpperEutra1Spec;

            TestSpec aclrUpperUtra1Spec;
            aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = aclrUpperUtra1Spec;

            TestSpec aclrUpperUtra2Spec;
            aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = aclrUpperUtra2Spec;


            // EVM asks for only two readings but allows a delta of 3, and its spec runs from 0 to
            // 12.5.
            MeasureProcessParameters evmMeasureProcess;
            evmMeasureProcess = new MeasureProcessParameters();
            evmMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcess.ProcessName = "EVM";
            evmMeasureProcess.ReadingsToMeetCriteria = 2;
            evmMeasureProcess.Resolution = 0.1;
            evmMeasureProcess.StabilityMaxDeltaAllowed = 3;
            evmMeasureProcess.Timeout = 20;
            evmMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcess;

            TestSpec evmSpec;
            evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;


            // Flatness limits are filled even though MeasureSpectrumFlatness is No. Ripple
            // ceilings are 4 and 8, the cross-range difference ceilings are 5 and 7, and the four
            // PwrSubcarrier specs run from 0 to 599. All of these limits have a floor of 0.
            TestSpec evmLteSpectrumFlatnessRange1RippleSpec;
            evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4, 0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec[0] = evmLteSpectrumFlatnessRange1RippleSpec;

            TestSpec evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec;
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec[0] = evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec;

            TestSpec evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec;
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec;
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange2RippleSpec;
            evmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8, 0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec[0] = evmLteSpectrumFlatnessRange2RippleSpec;

            TestSpec evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec;
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec[0] = evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec;

            TestSpec evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec;
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec;
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec;


            // Frequency error uses the finest resolution in this method, 0.001, with a 0.05 delta
            // over two readings. Its spec is the symmetric window -0.1 to 0.1.
            MeasureProcessParameters freqErrorMeasureProcess;
            freqErrorMeasureProcess = new MeasureProcessParameters();
            freqErrorMeasureProcess.MeasureCriteria = MeasureCriteria.Stable;
            freqErrorMeasureProcess.MeasureReturnType = MeasureReturnType.Average;
            freqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
            freqErrorMeasureProcess.ReadingsToMeetCriteria = 2;
            freqErrorMeasureProcess.Resolution = 0.001;
            freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureProcess.Timeout = 20;
            freqErrorMeasureProcess.LoggingHandler = new MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;

            TestSpec freqErrorSpec;
            freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = freqErrorSpec;
        }
    }
}
