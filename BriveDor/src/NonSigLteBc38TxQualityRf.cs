/*
 * Builds the Band 38 TDD parameters for a transmit-quality run, overriding Lte_Set_Parameters from
 * NonSigLteBc04TxQualityHighRf. It reads six channels, orders them high, mid, low, replaces the
 * parameters field with a new object and switches on Tx power, ACLR, EVM and frequency error. Each
 * of those gets a measure process and one-entry TestSpec arrays; ACLR has six arrays, lower and
 * upper for one EUTRA and two UTRA entries, and spectrum flatness has eight though its Measure
 * flag stays No. Calibration is turned off.
 */
using System;
using System.Linq;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using static testapplication.Testapplication;
using testapplication;
using MeasureProcessing;
using System.Xml.Serialization;

namespace BriveDor
{
    /// <summary>
    /// LTE Band 38 TDD
    /// </summary>
    public class NonSigLteBc38TxQualityRf : NonSigLteBc04TxQualityHighRf
    {
        /// <summary>
        /// All default non-signaling parameter values are set in this function.
        /// </summary>
        protected override void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
            //Get default channel from regworkspace
            int LowDownlinkChannel = GetDefault(device, "Lte_Bc38_Low_Channel_Downlink", 37800);
            int LowUplinkChannel = GetDefault(device, "Lte_Bc38_Low_Channel_Uplink", 37800);
            int MidDownlinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Downlink", 38000);
            int MidUplinkChannel = GetDefault(device, "Lte_Bc38_Mid_Channel_Uplink", 38000);
            int HighDownlinkChannel = GetDefault(device, "Lte_Bc38_High_Channel_Downlink", 38200);
            int HighUplinkChannel = GetDefault(device, "Lte_Bc38_High_Channel_Uplink", 38200);

            // A new object replaces whatever the parameters field held, so nothing set by the base
            // class or an earlier call survives into this run.
            parameters = new QualcommLteNonsignalingParameters();
            //Test Parameters
            parameters.Band = RfBand.LTE_BC38;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = ushort.MaxValue;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // High comes first here, unlike the mid-first order of the calibration and open-loop
            // variants; UplinkChannels keeps the same order so entries pair by index.
            // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(HighDownlinkChannel), Convert.ToUInt16(MidDownlinkChannel), Convert.ToUInt16(LowDownlinkChannel) };
            parameters.DownlinkPowerForConnection = -65.0;
            // A single -85 level, without the band-specific Rx calibration lookup the calibration
            // variant applies.
            parameters.DownlinkPowersForMeasurements = new double[] { -85 };
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            parameters.MeasureAclr = YesNoParameter.Yes;
            parameters.MeasureBler = YesNoParameter.No;
            parameters.MeasureEvm = YesNoParameter.Yes;
            parameters.MeasureFreqError = YesNoParameter.Yes;
            parameters.MeasureIqOriginOffset = YesNoParameter.No;
            parameters.MeasureRssi = YesNoParameter.No;
            // Stays No although spectrum flatness specs are assigned further down.
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_TDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(HighUplinkChannel), Convert.ToUInt16(MidUplinkChannel), Convert.ToUInt16(LowUplinkChannel) };

            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            // Expected power 23.0 with 50 resource blocks and power control On, the same uplink
            // setup as the calibration variant, each array of length one.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };
            parameters.VfsConfigFile = "";

            // turn Off calibration for Tx Quality as we usually test it with Calibration applied.
            parameters.EnableCalibration = YesNoParameter.No;

            #region Tx and Rx measurement process setup

            // Tx Power Limit
            MeasureProcessParameters txPowerProcessParameters = new MeasureProcessParameters();
            // Named TX_POWER rather than the OPEN_LOOP_POWER of the calibration and open-loop
            // variants, with a 20.0 timeout against 5.0 there; HighLimit and LowLimit are not set,
            // so they keep the new object's initial values.
            txPowerProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            txPowerProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txPowerProcessParameters.ProcessName = "TX_POWER";
            txPowerProcessParameters.ReadingsToMeetCriteria = 3;
            txPowerProcessParameters.Resolution = 0.1;
            txPowerProcessParameters.StabilityMaxDeltaAllowed = 0.4;
            txPowerProcessParameters.Timeout = 20.0;
            // Every process in this method sets LoggingHandler to
            // Testapplication.Logger.LogMessage, unlike the open-loop variant, which sets none.
            txPowerProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPowerProcessParameters;
            TestSpec txPowerSpec = new TestSpec();
            // AddLimits takes upper then lower, as the open-loop variant's GetUSL, GetLSL order
            // shows, so Tx power is bounded by 20 and 25, tighter than the 15 to 26 used for
            // calibration.
            txPowerSpec.AddLimits(25, 20);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            //ALCR measurement process setup
            MeasureProcessParameters alcrPowerProcessParameters = new MeasureProcessParameters();
            // ACLR uses ReadingCount with a single reading and returns LastOne, whereas every
            // other process in this method uses Stable with Average over 2 or 3 readings.
            alcrPowerProcessParameters.MeasureCriteria = MeasureCriteria.ReadingCount;
            alcrPowerProcessParameters.MeasureReturnType = MeasureReturnType.LastOne;
            alcrPowerProcessParameters.ProcessName = "ACLR";
            alcrPowerProcessParameters.ReadingsToMeetCriteria = 1;
            alcrPowerProcessParameters.Resolution = 0.1;
            alcrPowerProcessParameters.StabilityMaxDeltaAllowed = 0.0;
            alcrPowerProcessParameters.Timeout = 20.0;
            alcrPowerProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.AlcrMeasureProcess = alcrPowerProcessParameters;

            // Note that for Subtests with multiple offsets we need to have one Spec array of 
            // size numSubtests * OffsetsPerSubtest

            // LTE Specs same for all offsets
            TestSpec lteAlcrLowerSpec1 = new TestSpec();
            // Every ACLR spec has -100.0 as lower bound; the upper bound steps down with the
            // entry, -33.0 for EUTRA, -36.0 for UTRA 1.6 and -39.0 for UTRA 3.2.
            lteAlcrLowerSpec1.AddLimits(-33.0, -100.0);
            parameters.AclrLowerEutra1Spec = new TestSpec[] { lteAlcrLowerSpec1 };

            // UTRA 1.6 
            TestSpec wcdmaAlcrLowerSpec = new TestSpec();
            wcdmaAlcrLowerSpec.AddLimits(-36.0, -100.0);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { wcdmaAlcrLowerSpec };

            // UTRA 3.2
            TestSpec lteAlcrLowerSpec2 = new TestSpec();
            lteAlcrLowerSpec2.AddLimits(-39.0, -100.0);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { lteAlcrLowerSpec2 };

            #region upper1

            // LTE Specs same for all offsets
            TestSpec lteAlcrUpperSpec1 = new TestSpec();
            // The upper side repeats the lower side's limits, but through separate TestSpec
            // objects, so a change to one side does not reach the other.
            lteAlcrUpperSpec1.AddLimits(-33.0, -100.0);
            parameters.AclrUpperEutra1Spec = new TestSpec[] { lteAlcrUpperSpec1 };

            // UTRA 1.6 
            TestSpec wcdmaAlcrUpperSpec = new TestSpec();
            wcdmaAlcrUpperSpec.AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra1Spec = new TestSpec[] { wcdmaAlcrUpperSpec };

            // UTRA 3.2 
            TestSpec lteAlcrUpperSpec2 = new TestSpec();
            lteAlcrUpperSpec2.AddLimits(-39.0, -100.0);
            parameters.AclrUpperUtra2Spec = new TestSpec[] { lteAlcrUpperSpec2 };

            #endregion upper1

            #region EVM

            MeasureProcessParameters txEvmProcessParameters = new MeasureProcessParameters();
            txEvmProcessParameters = new MeasureProcessParameters();
            txEvmProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            txEvmProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txEvmProcessParameters.ProcessName = "EVM";
            // EVM matches the calibration variant: Stable over 2 readings, a 0.1 resolution, a 3.0
            // delta and bounds of 0 and 12.5.
            txEvmProcessParameters.ReadingsToMeetCriteria = 2;
            txEvmProcessParameters.Resolution = 0.1;
            txEvmProcessParameters.StabilityMaxDeltaAllowed = 3.0;
            txEvmProcessParameters.Timeout = 20.0;
            txEvmProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = txEvmProcessParameters;
            TestSpec txEvmError = new TestSpec();
            txEvmError.AddLimits(12.5, 0);
            parameters.EvmSpec = new TestSpec[] { txEvmError };
            #endregion EVM

            #region Spectrum Flatness

            //Range 1, Ripple
            TestSpec txEvmLteSpectrumFlatnessRange1Ripple = new TestSpec();
            // Ripple is bounded by 4.0 for range 1 and 8.0 for range 2, and the cross-range
            // differences by 5.0 and 7.0, each with 0.0 as lower bound.
            txEvmLteSpectrumFlatnessRange1Ripple.AddLimits(4.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange1Ripple };

            //Range 1, MaxRange2MinDiff
            TestSpec txEvmLteSpectrumFlatnessRange1MaxRange2MinDiff = new TestSpec();
            txEvmLteSpectrumFlatnessRange1MaxRange2MinDiff.AddLimits(5.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange1MaxRange2MinDiff };

            //Range 1, MaxPwrSubcarrier
            TestSpec txEvmLteSpectrumFlatnessRange1MaxPwrSubcarrier = new TestSpec();
            // All four subcarrier specs, two per range, share the bounds 599.0 and 0.0.
            txEvmLteSpectrumFlatnessRange1MaxPwrSubcarrier.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange1MaxPwrSubcarrier };

            //Range1, MinPwrSubcarrier
            TestSpec txEvmLteSpectrumFlatnessRange1MinPwrSubcarrier = new TestSpec();
            txEvmLteSpectrumFlatnessRange1MinPwrSubcarrier.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange1MinPwrSubcarrier };

            //Range 2, Ripple
            TestSpec txEvmLteSpectrumFlatnessRange2Ripple = new TestSpec();
            txEvmLteSpectrumFlatnessRange2Ripple.AddLimits(8.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange2Ripple };

            //Range 2, MaxRange1MinDiff
            TestSpec txEvmLteSpectrumFlatnessRange2MaxRange1MinDiff = new TestSpec();
            txEvmLteSpectrumFlatnessRange2MaxRange1MinDiff.AddLimits(7.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange2MaxRange1MinDiff };

            //Range 2, MaxPwrSubcarrier
            TestSpec txEvmLteSpectrumFlatnessRange2MaxPwrSubcarrier = new TestSpec();
            txEvmLteSpectrumFlatnessRange2MaxPwrSubcarrier.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange2MaxPwrSubcarrier };

            //Range2, MinPwrSubcarrier
            TestSpec txEvmLteSpectrumFlatnessRange2MinPwrSubcarrier = new TestSpec();
            txEvmLteSpectrumFlatnessRange2MinPwrSubcarrier.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { txEvmLteSpectrumFlatnessRange2MinPwrSubcarrier };

            #endregion Spectrum Flatness

            #region Tx Freq Error
            //Tx Freq Error measurements
            MeasureProcessParameters txFeqerrorProcessParameters = new MeasureProcessParameters();
            txFeqerrorProcessParameters = new MeasureProcessParameters();
            txFeqerrorProcessParameters.MeasureCriteria = MeasureCriteria.Stable;
            txFeqerrorProcessParameters.MeasureReturnType = MeasureReturnType.Average;
            txFeqerrorProcessParameters.ProcessName = "FREQ_ERROR";
            // Two readings here against 3 in the calibration variant; the 0.001 resolution, 0.05
            // delta and limits of 0.1 and -0.1 are the same.
            txFeqerrorProcessParameters.ReadingsToMeetCriteria = 2;
            txFeqerrorProcessParameters.Resolution = 0.001;
            txFeqerrorProcessParameters.StabilityMaxDeltaAllowed = 0.05;
            txFeqerrorProcessParameters.Timeout = 20.0;
            txFeqerrorProcessParameters.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = txFeqerrorProcessParameters;
            TestSpec txFreqError = new TestSpec();
            txFreqError.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { txFreqError };
            #endregion Tx Freq Error

            #endregion Tx and Rx measurement process setup
        }//end Lte_Set_Parameters()
    }//end class   

}
