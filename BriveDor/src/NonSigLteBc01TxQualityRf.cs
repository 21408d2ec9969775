/*
 * Builds the non-signaling LTE settings for a transmit quality test covering transmit power, ACLR,
 * EVM with flatness specs, and frequency error, by overriding Lte_Set_Parameters of its base
 * class. Channel numbers come from the same six GetDefault keys as the open-loop setup, and a new
 * QualcommLteNonsignalingParameters then replaces the inherited parameters field. Unlike the
 * open-loop setup, every limit here is a constant in code and every per-level array has a single
 * entry. Each of the four measurement processes also sets its LoggingHandler to
 * Testapplication.Logger.LogMessage.
 */
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MotoCfc;
using testapplication;

namespace BriveDor
{
	/// <summary>
	/// Only Lte_Set_Parameters is overridden; the rest comes from NonSigLteBc04TxQualityMidRf.
	/// </summary>
	public class NonSigLteBc01TxQualityRf : NonSigLteBc04TxQualityMidRf
    {

        /// <summary>
        /// Each call replaces parameters with a new object, so settings made on it earlier are
        /// dropped.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each uplink number passed here is its downlink number plus 18000: 50 and 18050, 300
            // and 18300, 550 and 18550.
            int low_DL = GetDefault(device, "Lte_Bc01_Low_Channel_Downlink", 50);
            int low_UL = GetDefault(device, "Lte_Bc01_Low_Channel_Uplink", 18050);
            int mid_DL = GetDefault(device, "Lte_Bc01_Mid_Channel_Downlink", 300);
            int mid_UL = GetDefault(device, "Lte_Bc01_Mid_Channel_Uplink", 18300);
            int high_DL = GetDefault(device, "Lte_Bc01_High_Channel_Downlink", 550);
            int high_UL = GetDefault(device, "Lte_Bc01_High_Channel_Uplink", 18550);

			parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = (RfBand)15;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            // 65535 (RfBand.NONE) is used for both the carrier-aggregation band and channel, and it is the
            // largest value a ushort can hold.
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Channels are stored high, mid, low, which differs from the mid, low, high order of
            // the open-loop setup. Uplink uses the same order, so index 0 of both is the high
            // pair. Convert.ToUInt16 throws OverflowException if a device value falls outside 0 to
            // 65535.
            parameters.DownlinkChannels = new ushort[3];
            parameters.DownlinkChannels[0] = Convert.ToUInt16(high_DL);
            parameters.DownlinkChannels[1] = Convert.ToUInt16(mid_DL);
            parameters.DownlinkChannels[2] = Convert.ToUInt16(low_DL);
            parameters.DownlinkPowerForConnection = -65;
            // There is a single measurement level of -85 instead of five. The per-level arrays
            // below (start index, bandwidth, expected power, modulation, resource blocks and every
            // spec array) therefore each have length one.
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // Transmit power, ACLR, EVM and frequency error are switched on, one for each of the
            // four measurement processes built below. RSSI is off, and no RSSI spec or process is
            // set.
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
            parameters.SignalType = (SignalType)7;
            parameters.SpecialSubframeConfiguration = (LteTddSpecialSubframeConfiguration)4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = (LteBandwidth)10;
            parameters.UplinkChannels = new ushort[3];
            parameters.UplinkChannels[0] = Convert.ToUInt16(high_UL);
            parameters.UplinkChannels[1] = Convert.ToUInt16(mid_UL);
            parameters.UplinkChannels[2] = Convert.ToUInt16(low_UL);
            parameters.UplinkDownlinkConfiguration = (LteTddUplinkDownlinkConfiguration)1;
            parameters.UplinkExpectedPowers = new double[1];
            // The expected power of 23 lies between the bounds 25 and 20 given to the transmit
            // power spec below.
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = (LteModulation)1;
            // Uplink power control is on here, whereas the open-loop setup turns it off.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            // Measurement processes
            MeasureProcessing.MeasureProcessParameters txPowerMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters aclrMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters modulationMeasureProcess = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters freqErrorMeasureProcess = new MeasureProcessing.MeasureProcessParameters();

            // Average TxPower measure process.
            txPowerMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerMeasureProcess.ProcessName = "TX_POWER";
            txPowerMeasureProcess.ReadingsToMeetCriteria = 3;
            txPowerMeasureProcess.Resolution = 0.1;
            txPowerMeasureProcess.StabilityMaxDeltaAllowed = 0.4;
            txPowerMeasureProcess.Timeout = 20.0;
            txPowerMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPowerMeasureProcess;
            TestSpec txPowerSpec = new TestSpec();
            // In every AddLimits call in this method the first argument is the larger bound. This
            // matches the GetUSL-then-GetLSL argument order in the open-loop setup.
            txPowerSpec.AddLimits(25.0, 20.0);
            parameters.TxPowerSpec = new TestSpec[1];
            parameters.TxPowerSpec[0] = txPowerSpec;


            // ACLR measure process.
            aclrMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrMeasureProcess.ProcessName = "ACLR";
            aclrMeasureProcess.ReadingsToMeetCriteria = 1;
            aclrMeasureProcess.Resolution = 0.1;
            aclrMeasureProcess.StabilityMaxDeltaAllowed = 0.0;
            aclrMeasureProcess.Timeout = 20.0;
            aclrMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.AlcrMeasureProcess = aclrMeasureProcess;
            // All six ACLR specs share the lower bound -100. The Eutra1 specs get -33, Utra1 -36
            // and Utra2 -39, and these values are identical on the Lower and Upper sides.
            TestSpec AclrLowerEutra1Spec = new TestSpec();
            AclrLowerEutra1Spec.AddLimits(-33.0, -100.0);
            parameters.AclrLowerEutra1Spec = new TestSpec[1];
            parameters.AclrLowerEutra1Spec[0] = AclrLowerEutra1Spec;
            TestSpec AclrLowerUtra1Spec = new TestSpec();
            AclrLowerUtra1Spec.AddLimits(-36.0, -100.0);
            parameters.AclrLowerUtra1Spec = new TestSpec[1];
            parameters.AclrLowerUtra1Spec[0] = AclrLowerUtra1Spec;
            TestSpec AclrLowerUtra2Spec = new TestSpec();
            AclrLowerUtra2Spec.AddLimits(-39.0, -100.0);
            parameters.AclrLowerUtra2Spec = new TestSpec[1];
            parameters.AclrLowerUtra2Spec[0] = AclrLowerUtra2Spec;
            TestSpec AclrUpperEutra1Spec = new TestSpec();
            AclrUpperEutra1Spec.AddLimits(-33.0, -100.0);
            parameters.AclrUpperEutra1Spec = new TestSpec[1];
            parameters.AclrUpperEutra1Spec[0] = AclrUpperEutra1Spec;
            TestSpec AclrUpperUtra1Spec = new TestSpec();
            AclrUpperUtra1Spec.AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra1Spec = new TestSpec[1];
            parameters.AclrUpperUtra1Spec[0] = AclrUpperUtra1Spec;
            TestSpec AclrUpperUtra2Spec = new TestSpec();
            AclrUpperUtra2Spec.AddLimits(-39.0, -100.0);
            parameters.AclrUpperUtra2Spec = new TestSpec[1];
            parameters.AclrUpperUtra2Spec[0] = AclrUpperUtra2Spec;


            // EVM measure process.
            modulationMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            modulationMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            modulationMeasureProcess.ProcessName = "EVM";
            modulationMeasureProcess.ReadingsToMeetCriteria = 2;
            modulationMeasureProcess.Resolution = 0.1;
            modulationMeasureProcess.StabilityMaxDeltaAllowed = 3.0;
            modulationMeasureProcess.Timeout = 20.0;
            modulationMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = modulationMeasureProcess;
            TestSpec EvmSpec = new TestSpec();
            // The EVM spec spans 0 to 12.5. The flatness specs that follow all use 0 as the lower
            // bound, with 4, 5, 8 and 7 for the ripple and difference specs and 599 for each max
            // and min power subcarrier spec.
            EvmSpec.AddLimits(12.50, 0.0);
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = EvmSpec;
            TestSpec EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4.00, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec[0] = EvmLteSpectrumFlatnessRange1RippleSpec;
            TestSpec EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5.00, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec[0] = EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec;
            TestSpec EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec[0] = EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec;
            TestSpec EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec[0] = EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec;
            TestSpec EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8.00, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec[0] = EvmLteSpectrumFlatnessRange2RippleSpec;
            TestSpec EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.00, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec[0] = EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec;
            TestSpec EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec[0] = EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec;
            TestSpec EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599, 0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[1];
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec[0] = EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec;

            // Freq error measure process.
            freqErrorMeasureProcess.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorMeasureProcess.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorMeasureProcess.ProcessName = "FREQ_ERROR";
            freqErrorMeasureProcess.ReadingsToMeetCriteria = 2;
            freqErrorMeasureProcess.Resolution = 0.001;
            freqErrorMeasureProcess.StabilityMaxDeltaAllowed = 0.05;
            freqErrorMeasureProcess.Timeout = 20.0;
            freqErrorMeasureProcess.LoggingHandler = Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = freqErrorMeasureProcess;
            TestSpec FreqErrorSpec = new TestSpec();
            // The bounds are symmetric around zero, so a reading of -0.05 lies between them and
            // -0.12 does not.
            FreqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[1];
            parameters.FreqErrorSpec[0] = FreqErrorSpec;
        }
	}
}
