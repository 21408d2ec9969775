/*
 * Sets up a non-signaling LTE band 8 transmit quality test on the high, mid and low channels, with
 * one downlink level and one 23 dBm uplink setting. The class derives from
 * NonSigLteBc04TxQualityMidRf and replaces only Lte_Set_Parameters. That method builds a fresh
 * QualcommLteNonsignalingParameters, enables transmit power, ACLR, EVM and frequency error, and
 * attaches a measurement process and one-element spec arrays for them. Unlike the open-loop test,
 * its limits are fixed literals rather than per-device keys, and its measurement processes log
 * through the shared application logger.
 */
using SignalType = ZendaZa.SignalType;
using System;
using MotoCfc;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    public class NonSigLteBc08TxQualityRf : NonSigLteBc04TxQualityMidRf
    {
        /// <summary>
        /// Overrides the base setup without calling it, so every field this test depends on is
        /// assigned here.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            // Uses the same keys and literals as the open-loop test, so both tests read the same
            // device channel settings.
            int lteBc08LowRxChan = GetDefault(device, "Lte_Bc08_Low_Channel_Downlink", 3500);
            int lteBc08LowTxChan = GetDefault(device, "Lte_Bc08_Low_Channel_Uplink", 21500);
            int lteBc08MidRxChan = GetDefault(device, "Lte_Bc08_Mid_Channel_Downlink", 3625);
            int lteBc08MidTxChan = GetDefault(device, "Lte_Bc08_Mid_Channel_Uplink", 21625);
            int lteBc08HighRxChan = GetDefault(device, "Lte_Bc08_High_Channel_Downlink", 3750);
            int lteBc08HighTxChan = GetDefault(device, "Lte_Bc08_High_Channel_Uplink", 21750);

            // A fresh object per call; nothing from an earlier configuration survives.
            parameters = new QualcommLteNonsignalingParameters();

            // TEST EQUIPMENT SETTINGS
            parameters.Band = RfBand.LTE_BC8;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535; // Set max uint to disable SCC1
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Order here is high, mid, low, the reverse of the open-loop test. UplinkChannels must
            // keep the same order so each index still pairs a downlink channel with its uplink
            // channel.
            parameters.DownlinkChannels = new ushort[] { System.Convert.ToUInt16(lteBc08HighRxChan), System.Convert.ToUInt16(lteBc08MidRxChan), System.Convert.ToUInt16(lteBc08LowRxChan) };
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[] { -85 }; //fastest power for BLER measurement=-85dbm
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // ACLR, EVM, frequency error and transmit power are on, and each gets a process and
            // specs below; RSSI and BLER stay off.
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // Every uplink array holds a single entry, matching the one expected power: 10 MHz,
            // QPSK and 50 resource blocks from block 0.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[] { System.Convert.ToUInt16(lteBc08HighTxChan), System.Convert.ToUInt16(lteBc08MidTxChan), System.Convert.ToUInt16(lteBc08LowTxChan) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // The single expected power of 23 dBm falls inside the 20 to 25 transmit power limits
            // set below.
            parameters.UplinkExpectedPowers = new double[] { System.Convert.ToDouble(23) };
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            // Power control is on here, whereas the open-loop test turns it off.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { System.Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // MEASURE PROCESS SETTINGS
            MeasureProcessParameters TxPowerMeasureProcessSpecs = new MeasureProcessParameters();
            // Uses Stable rather than the open-loop test's StableInSpec and sets no high or low
            // window. It is configured for 3 readings within 0.4, averaged, with a timeout of 20
            // instead of 5.
            TxPowerMeasureProcessSpecs.MeasureCriteria = MeasureCriteria.Stable;
            TxPowerMeasureProcessSpecs.MeasureReturnType = MeasureReturnType.Average;
            TxPowerMeasureProcessSpecs.ProcessName = "TX_POWER";
            TxPowerMeasureProcessSpecs.ReadingsToMeetCriteria = 3;
            TxPowerMeasureProcessSpecs.Resolution = 0.1;
            TxPowerMeasureProcessSpecs.StabilityMaxDeltaAllowed = 0.4;
            TxPowerMeasureProcessSpecs.Timeout = 20;
            // Each of the four processes in this method gets its own delegate to the shared
            // application logger's LogMessage.
            TxPowerMeasureProcessSpecs.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = TxPowerMeasureProcessSpecs;

            // AddLimits takes the upper limit first, as the GetUSL/GetLSL order in the open-loop
            // test shows, so this spec passes readings from 20 to 25.
            TestSpec lteBc08Tx_Power_5MHz_Rb25_1_0_Spec = new TestSpec();
            //Low limit is the calibration spec for the burst mode
            lteBc08Tx_Power_5MHz_Rb25_1_0_Spec.AddLimits(25, 20);

            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = lteBc08Tx_Power_5MHz_Rb25_1_0_Spec;

            // ACLR MEASURE PROCESS SETTINGS
            MeasureProcessParameters alcrMeasureProcessSpecs = new MeasureProcessParameters();
            // ACLR is configured for a single reading, returned as the last one, so no averaging
            // takes place.
            alcrMeasureProcessSpecs.MeasureCriteria = MeasureCriteria.ReadingCount;
            alcrMeasureProcessSpecs.MeasureReturnType = MeasureReturnType.LastOne;
            alcrMeasureProcessSpecs.ProcessName = "ACLR";
            alcrMeasureProcessSpecs.ReadingsToMeetCriteria = 1;
            alcrMeasureProcessSpecs.Resolution = 0.1;
            alcrMeasureProcessSpecs.StabilityMaxDeltaAllowed = 0.0;
            alcrMeasureProcessSpecs.Timeout = 20;
            alcrMeasureProcessSpecs.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = alcrMeasureProcessSpecs;

            TestSpec aclrLowerEutra1Spec = new TestSpec();
            // Each ACLR spec bounds a reading from above: -33 for the adjacent E-UTRA channel, and
            // -36 and -39 for the first and second UTRA channels, with -100 as the lower bound.
            // The lower and upper sides use identical values.
            aclrLowerEutra1Spec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = aclrLowerEutra1Spec;

            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = aclrLowerUtra1Spec;

            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = aclrLowerUtra2Spec;

            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = aclrUpperEutra1Spec;

            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = aclrUpperUtra1Spec;

            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = aclrUpperUtra2Spec;


            //// EVM MEASURE PROCESS SETTINGS
            MeasureProcessParameters evmMeasureProcessSpecs = new MeasureProcessParameters();
            // EVM is configured for 2 readings within 3 of each other, averaged; the EVM spec
            // below accepts 0 to 12.5.
            evmMeasureProcessSpecs.MeasureCriteria = MeasureCriteria.Stable;
            evmMeasureProcessSpecs.MeasureReturnType = MeasureReturnType.Average;
            evmMeasureProcessSpecs.ProcessName = "EVM";
            evmMeasureProcessSpecs.ReadingsToMeetCriteria = 2;
            evmMeasureProcessSpecs.Resolution = 0.1;
            evmMeasureProcessSpecs.StabilityMaxDeltaAllowed = 3;
            evmMeasureProcessSpecs.Timeout = 20;
            evmMeasureProcessSpecs.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmMeasureProcessSpecs;

            TestSpec evmSpec = new TestSpec();
            evmSpec.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = evmSpec;

            TestSpec evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            // Flatness limits: ripple up to 4 in range 1 and up to 8 in range 2, with cross-range
            // differences up to 5 and 7.
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4, 0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec[0] = evmLteSpectrumFlatnessRange1RippleSpec;

            TestSpec evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec[0] = evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec;

            TestSpec evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            // Subcarrier limits of 0 to 599 span the whole allocation: 50 resource blocks times 12
            // subcarriers is 600, numbered 0 to 599.
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8, 0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec[0] = evmLteSpectrumFlatnessRange2RippleSpec;

            TestSpec evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec[0] = evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec;

            TestSpec evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec;

            TestSpec evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec[0] = evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec;


            //// FREQ ERROR MEASURE PROCESS SETTINGS
            MeasureProcessParameters freqErrorMeasureProcessSpecs = new MeasureProcessParameters();
            freqErrorMeasureProcessSpecs.MeasureCriteria = MeasureCriteria.Stable;
            freqErrorMeasureProcessSpecs.MeasureReturnType = MeasureReturnType.Average;
            freqErrorMeasureProcessSpecs.ProcessName = "FREQ_ERROR";
            freqErrorMeasureProcessSpecs.ReadingsToMeetCriteria = 2;
            // Frequency error is kept to 0.001 resolution and is configured for 2 readings within
            // 0.05. The spec below accepts -0.1 to 0.1.
            freqErrorMeasureProcessSpecs.Resolution = 0.001;
            freqErrorMeasureProcessSpecs.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureProcessSpecs.Timeout = 20;
            freqErrorMeasureProcessSpecs.LoggingHandler = new MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = freqErrorMeasureProcessSpecs;

            TestSpec freqErrorSpec = new TestSpec();
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = freqErrorSpec;
        }

        /// <summary>
        /// Adds no setup beyond the base constructor; the configuration is built in
        /// Lte_Set_Parameters.
        /// </summary>
        public NonSigLteBc08TxQualityRf()
        {
        }
    }
}
