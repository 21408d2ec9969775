/*
 * Builds the band 41 transmit quality parameter set by overriding the parameter hook of the band
 * 38 test. Channel numbers are read from device defaults with built-in fallbacks, then a new
 * parameter object is filled with one uplink setting at expected power 23 with power control on,
 * followed by measure processes and pass limits for transmit power, ACLR, EVM and frequency error.
 * The method only builds and assigns this object; it starts no measurement itself.
 */
using System;
using BriveDor;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using testapplication;
using MotoCfc;
using System.Windows.Forms;

namespace BriveDor
{
    /// <summary>
    /// Band 41 variant of the band 38 transmit quality test, measuring power, ACLR, EVM and
    /// frequency error with calibration off.
    /// </summary>
    public class NonSigLteBc41TxQualityRf : NonSigLteBc38TxQualityRf
    {
        /// <summary>
        /// Replaces parameters with a new object, so any property not set below keeps whatever a
        /// fresh QualcommLteNonsignalingParameters holds, not a value from the band 38 version.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {                
            // Each uplink fallback equals its downlink fallback, so with no device defaults the
            // three test points, in the order used below, are 41190, 40620 and 40290 on both
            // directions.
            int low_dl_chan = GetDefault(device, "Lte_Bc41_Low_Channel_Downlink", 40290);
            int low_ul_chan = GetDefault(device, "Lte_Bc41_Low_Channel_Uplink", 40290);
            int mid_dl_chan = GetDefault(device, "Lte_Bc41_Mid_Channel_Downlink", 40620);
            int mid_ul_chan = GetDefault(device, "Lte_Bc41_Mid_Channel_Uplink", 40620);
            int high_dl_chan = GetDefault(device, "Lte_Bc41_High_Channel_Downlink", 41190);
            int high_ul_chan = GetDefault(device, "Lte_Bc41_High_Channel_Uplink", 41190);

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = (global::Pritatro.NexTestEquipment.TestSet.RfBand)58;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = (global::Pritatro.NexTestEquipment.TestSet.RfBand)65535;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 1;
            parameters.DownlinkARBFile = "LTETDD_downlink_BW10MHz_50RB_ALLUP_QC";
            // Here the channel order is high, mid, low, unlike the calibration and open loop
            // classes; uplink uses the same order so index pairs stay aligned.
            parameters.DownlinkChannels = new UInt16[] {
        System.Convert.ToUInt16(high_dl_chan),
        System.Convert.ToUInt16(mid_dl_chan),
        System.Convert.ToUInt16(low_dl_chan)};
            parameters.DownlinkPowerForConnection = -65;
            // One downlink level of -85 is used; unlike the calibration class, no device default
            // overrides it.
            parameters.DownlinkPowersForMeasurements = new Double[] {
        -85};
            parameters.EnableVfs = YesNoParameter.No;
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;
            // ACLR, EVM and frequency error are on while RSSI is off, so only transmit quality
            // limits take effect here.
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
            parameters.SignalType = (global::ZendaZa.SignalType)8;
            parameters.SpecialSubframeConfiguration = (global::Pritatro.NexTestEquipment.TestSet.LteTddSpecialSubframeConfiguration)4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            // Each of the uplink arrays set here holds a single element at index 0 (start block 0,
            // bandwidth, expected power 23, modulation and 50 blocks), so one uplink setting is
            // described against three channels.
            parameters.UplinkActiveResourceBlockStartIndexes = new Int32[] {
        0};
            parameters.UplinkBandwidths = new global::Pritatro.NexTestEquipment.TestSet.LteBandwidth[1];
            parameters.UplinkBandwidths[0] = (global::Pritatro.NexTestEquipment.TestSet.LteBandwidth)10;
            // Convert.ToUInt16 throws OverflowException for a negative default or one above 65535;
            // the downlink conversion above does the same, so a bad device default fails while
            // this method runs.
            parameters.UplinkChannels = new UInt16[] {
        System.Convert.ToUInt16(high_ul_chan),
        System.Convert.ToUInt16(mid_ul_chan),
        System.Convert.ToUInt16(low_ul_chan)};
            parameters.UplinkDownlinkConfiguration = (global::Pritatro.NexTestEquipment.TestSet.LteTddUplinkDownlinkConfiguration)1;
            parameters.UplinkExpectedPowers = new Double[1];
            // 23 lies inside the 20 to 25 TxPowerSpec window set further down, 3 above the lower
            // limit and 2 below the upper.
            parameters.UplinkExpectedPowers[0] = System.Convert.ToDouble(23);
            parameters.UplinkModulations = new global::Pritatro.NexTestEquipment.TestSet.LteModulation[1];
            parameters.UplinkModulations[0] = (global::Pritatro.NexTestEquipment.TestSet.LteModulation)1;
            // Closed loop power control is on, with the uplink expected to reach 23.
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new Int32[1];
            parameters.UplinkTotalActiveResourceBlocksArray[0] = System.Convert.ToInt32(50);
            parameters.VfsConfigFile = "";

            //Cal Settings
            parameters.EnableCalibration = YesNoParameter.No;

            // One process object per measured quantity; each is filled first and then attached to
            // its own parameters property.
            MeasureProcessing.MeasureProcessParameters TxPower = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters ACLR = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters Evm = new MeasureProcessing.MeasureProcessParameters();
            MeasureProcessing.MeasureProcessParameters freqErr = new MeasureProcessing.MeasureProcessParameters();

            // No HighLimit or LowLimit is set here, unlike the calibration class where they go
            // with StableInSpec; this process uses the Stable criterion instead.
            TxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            TxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            // The name TX_POWER differs from OPEN_LOOP_POWER used by the calibration and open loop
            // classes for their transmit power process.
            TxPower.ProcessName = "TX_POWER";
            TxPower.ReadingsToMeetCriteria = 3;
            TxPower.Resolution = 0.1;
            // Three readings within 0.4 are averaged; 20 seconds allows more settling time than
            // the 5 seconds in the calibration test.
            TxPower.StabilityMaxDeltaAllowed = 0.4;
            TxPower.Timeout = 20.0;

            // Every process in this method gets the application logger, which the open loop class
            // leaves unset.
            TxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.TxPowerMeasureProcess = TxPower;

            TestSpec TxPowerSpec = new TestSpec();
            // Transmit power passes between 20 and 25.
            TxPowerSpec.AddLimits(25.00, 20.00);
            parameters.TxPowerSpec = new TestSpec[] {TxPowerSpec};

            // ACLR takes one reading and returns it as is; a stability delta of zero therefore has
            // no reading to compare against.
            ACLR.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount ;
            ACLR.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne ;
            ACLR.ProcessName = "ACLR" ;
            ACLR.ReadingsToMeetCriteria = 1 ;
            ACLR.Resolution = 0.1;
            ACLR.StabilityMaxDeltaAllowed = 0.00000000E+000;
            ACLR.Timeout = 20.00000000 ;

            ACLR.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            // The process object goes to AlcrMeasureProcess, while the six limit arrays below go
            // to the Aclr properties, one per side and offset.
            parameters.AlcrMeasureProcess = ACLR;

            // Six separate TestSpec objects are created rather than one reused, so changing the
            // limit for one side or offset leaves the others as they are.
            TestSpec AclrSpec = new TestSpec();
            // Every ACLR limit runs from -100 up to its ceiling: -33 for the adjacent E-UTRA
            // channel, -36 and -39 for the first and second UTRA channels, the same on both sides.
            AclrSpec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[] {AclrSpec};

            TestSpec AclrSpec1 = new TestSpec();
            AclrSpec1.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[] {AclrSpec1};

            TestSpec AclrSpec2 = new TestSpec();
            AclrSpec2.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[] {AclrSpec2};

            TestSpec AclrSpecUpper = new TestSpec();
            AclrSpecUpper.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[] {AclrSpecUpper};

            TestSpec AclrSpec1Upper = new TestSpec();
            AclrSpec1Upper.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[] {AclrSpec1Upper};

            TestSpec AclrSpec2Upper = new TestSpec();
            AclrSpec2Upper.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[] {AclrSpec2Upper};

            // Two EVM readings within 3.0 of each other are averaged, with the same 20 second
            // timeout as ACLR and frequency error.
            Evm.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable ;
            Evm.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average ;
            Evm.ProcessName = "EVM" ;
            Evm.ReadingsToMeetCriteria = 2 ;
            Evm.Resolution = 0.1;
            Evm.StabilityMaxDeltaAllowed = 3.00000000 ;
            Evm.Timeout = 20.00000000 ;

            Evm.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.EvmMeasureProcess = Evm;

            TestSpec EvmSpec = new TestSpec();
            // EVM passes from 0 up to 12.5, the same window as in the calibration class.
            EvmSpec.AddLimits(12.50, (Double)0);
            // The EVM spec array holds one slot, filled with the EvmSpec object.
            parameters.EvmSpec = new TestSpec[1];
            parameters.EvmSpec[0] = EvmSpec;

            TestSpec EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            // Spectrum flatness limits are set even though MeasureSpectrumFlatness is off; they
            // matter only if that flag is turned on.
            EvmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange1RippleSpec};

            TestSpec EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec};

            TestSpec EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            // The 599 upper limit on subcarrier indexes covers index 0 to 599, which is 600
            // subcarriers, the width of 50 resource blocks of 12.
            EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec};

            TestSpec EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec};

            // Range 2 allows twice the ripple of range 1, 8 against 4, and its max to min
            // difference limit is 7 against 5 for range 1; every flatness limit has a floor of 0.
            TestSpec EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange2RippleSpec};

            TestSpec EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec};

            TestSpec EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec};

            TestSpec EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599.00, (Double)0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] {EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec};

            // Unlike the spectrum flatness limits, this process and its spec take effect because
            // MeasureFreqError is Yes.
            freqErr.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable ;
            freqErr.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average ;
            freqErr.ProcessName = "FREQ_ERROR" ;
            // Two readings within 0.05 are averaged here, where the calibration class asks for
            // three.
            freqErr.ReadingsToMeetCriteria = 2 ;
            // Resolution 0.001 is finer than the 0.1 used by the other processes here, matching
            // the narrow plus or minus 0.1 pass window below.
            freqErr.Resolution = 0.001;
            freqErr.StabilityMaxDeltaAllowed = 0.05;
            // The 20 second timeout is the same as in the calibration class, so only the reading
            // count differs between the two frequency error processes.
            freqErr.Timeout = 20.0;

            freqErr.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

            parameters.FreqErrorMeasureProcess = freqErr;


            // Upper limit comes first in AddLimits, as with every spec in this method.
            TestSpec FreqErrorSpec = new TestSpec();
            // Frequency error passes within plus or minus 0.1.
            FreqErrorSpec.AddLimits(0.100000, -0.100000);
            parameters.FreqErrorSpec = new TestSpec[] {FreqErrorSpec};

        }
    }
}
