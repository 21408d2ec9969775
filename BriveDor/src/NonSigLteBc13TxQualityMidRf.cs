/*
 * Runs an LTE band 13 mid-channel transmit-quality test without signaling. TestRun first calls
 * Lte_Set_Parameters to fill the shared parameters field. It then hands those parameters, plus the
 * cal table, test set, model, log, device and itself, to a Qualcomm non-signaling runner and
 * executes it. Only transmit metrics are switched on (power, ACLR, EVM, frequency error and
 * spectrum flatness), and the link is neither established nor terminated here. Any failure reaches
 * the caller as a plain Exception; otherwise the step passes.
 */
using System;
using ZendaZa;
using Pritatro.NexTestEquipment.TestSet;
using MeasureProcessing;

namespace BriveDor
{
    public class NonSigLteBc13TxQualityMidRf : RfTest
    {
        /// <summary>
        /// Rebuilt on every run by Lte_Set_Parameters; a subclass that overrides that method must
        /// still assign this field before TestRun builds the runner.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        /// <summary>
        /// Uses the runtime type, so a subclass reports its own full name rather than this class's.
        /// </summary>
        private string TAG { get { return GetType().FullName; } }

        protected override StepResult TestRun( IDevice device, ICache cache )
        {
            // Must come before the runner is constructed, because the runner receives the
            // parameters object in its constructor.
            Lte_Set_Parameters( device );
            testSet.IRfSignalGeneratorSetPrimaryRfPath( "" );

            try
            {
                var nonSigLte = new QualcommLteNonsignaling( parameters );

                nonSigLte.SetCalTable( rfCalTable );
                nonSigLte.SetTestSet( testSet );
                nonSigLte.SetModel( device.Model );
                nonSigLte.SetLog( Moto.Log );
                nonSigLte.SetDevice( device );
                nonSigLte.SetRfTest( this );
                // All setters above are called before Execute so the runner has its test set,
                // device and logging ready when measurements start.
                nonSigLte.Execute();
            }
            catch( Exception ex )
            {
                // Callers see only the original message text; the original exception type and
                // stack trace are not carried along.
                throw new Exception( ex.Message );
            }

            // Passed is returned whenever Execute returns without throwing, so a limit failure
            // changes the result only if it surfaces as an exception.
            return StepResult.Passed;
        }

        protected virtual void Lte_Set_Parameters( IDevice device )
        {
            // GetDefault looks up the named device setting and falls back to the given number.
            // Without an override, the channels are 5230 downlink and 23230 uplink.
            int downlinkFrequency = GetDefault( device, "Lte_Bc13_Mid_Channel_Downlink", 5230 );
            int uplinkFrequency = GetDefault( device, "Lte_Bc13_Mid_Channel_Uplink", 23230 );

            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC13;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            // Convert.ToUInt16 throws OverflowException for a configured value outside 0..65535,
            // for example 70000, before any hardware is touched.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16( downlinkFrequency ) };
            parameters.DownlinkPowerForConnection = -65;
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
            parameters.MeasureSpectrumFlatness = YesNoParameter.Yes;
            parameters.MeasureThroughput = YesNoParameter.No;
            parameters.MeasureTxCurrent = YesNoParameter.No;
            parameters.MeasureTxPower = YesNoParameter.Yes;
            parameters.ReceiverPath = ReceiverPath.Main;
            parameters.SignalType = SignalType.LTE_FDD;
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_3;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;           
            parameters.TriggerCurrent = 400;
            // The uplink arrays each hold one entry and together describe a single allocation: 50
            // resource blocks starting at index 0, 10 MHz bandwidth, QPSK, expected power 23.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16( uplinkFrequency ) };
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble( 23 ) };
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32( 50 ) };
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;
            // Unlike the channel lookups, this default is a string, "0", and is passed through as
            // read.
            parameters.AdditionalWaitTimeSec = GetDefault( device, "Lte_Test_Additional_Wait_Time_Sec", "0" );

            // Tx power, EVM and frequency error all use the Stable criterion with an averaged
            // return. They differ only in readings required (3, 2, 2), resolution and allowed
            // delta.
            MeasureProcessParameters txPower = new MeasureProcessParameters();
            txPower.MeasureCriteria = MeasureCriteria.Stable;
            txPower.MeasureReturnType = MeasureReturnType.Average;
            txPower.ProcessName = "TX_POWER";
            txPower.ReadingsToMeetCriteria = 3;
            txPower.Resolution = 0.1;
            txPower.StabilityMaxDeltaAllowed = 0.4;
            txPower.Timeout = 20;
            // All four measurement processes send their log output to the same application logger
            // delegate.
            txPower.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.TxPowerMeasureProcess = txPower;

            TestSpec txPowerSpec = new TestSpec();
            // Every AddLimits call in this method puts the larger value first, so it reads as high
            // limit then low limit. The expected power of 23 sits 2 below the high limit of 25 and
            // 3 above the low limit of 20.
            txPowerSpec.AddLimits( 25, 20 );
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            // ACLR takes a single reading (ReadingCount, LastOne) instead of waiting for stable
            // readings like the other processes.
            MeasureProcessParameters acrlPower = new MeasureProcessParameters();
            acrlPower.MeasureCriteria = MeasureCriteria.ReadingCount;
            acrlPower.MeasureReturnType = MeasureReturnType.LastOne;
            acrlPower.ProcessName = "ACLR";
            acrlPower.ReadingsToMeetCriteria = 1;
            acrlPower.Resolution = 0.1;
            acrlPower.StabilityMaxDeltaAllowed = 0.0;
            acrlPower.Timeout = 20;
            acrlPower.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.AlcrMeasureProcess = acrlPower;    

            // The six ACLR specs mirror each other on the lower and upper sides. The EUTRA
            // adjacent channel gets -33, the first UTRA channel -36 and the second UTRA channel
            // -39, all with a floor of -100.
            TestSpec ACLR_LowerEutra1Specs = new TestSpec();
            ACLR_LowerEutra1Specs.AddLimits( -33, -100 );
            parameters.AclrLowerEutra1Spec = new TestSpec[] { ACLR_LowerEutra1Specs };

            TestSpec ACLR_LowerUtra1Specs = new TestSpec();
            ACLR_LowerUtra1Specs.AddLimits( -36, -100 );
            parameters.AclrLowerUtra1Spec = new TestSpec[] { ACLR_LowerUtra1Specs };

            TestSpec ACLR_LowerUtra2Specs = new TestSpec();
            ACLR_LowerUtra2Specs.AddLimits( -39, -100 );
            parameters.AclrLowerUtra2Spec = new TestSpec[] { ACLR_LowerUtra2Specs };

            TestSpec ACLR_UpperEutra1Specs = new TestSpec();
            ACLR_UpperEutra1Specs.AddLimits( -33, -100 );
            parameters.AclrUpperEutra1Spec = new TestSpec[] { ACLR_UpperEutra1Specs };

            TestSpec ACLR_UpperUtra1Specs = new TestSpec();
            ACLR_UpperUtra1Specs.AddLimits( -36, -100 );
            parameters.AclrUpperUtra1Spec = new TestSpec[] { ACLR_UpperUtra1Specs };

            TestSpec ACLR_UpperUtra2Specs = new TestSpec();
            ACLR_UpperUtra2Specs.AddLimits( -39, -100 );
            parameters.AclrUpperUtra2Spec = new TestSpec[] { ACLR_UpperUtra2Specs };

            MeasureProcessParameters EVM = new MeasureProcessParameters();
            EVM.MeasureCriteria = MeasureCriteria.Stable;
            EVM.MeasureReturnType = MeasureReturnType.Average;
            EVM.ProcessName = "EVM";
            EVM.ReadingsToMeetCriteria = 2;
            EVM.Resolution = 0.1;
            EVM.StabilityMaxDeltaAllowed = 3.0;
            EVM.Timeout = 20;
            EVM.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.EvmMeasureProcess = EVM;

            TestSpec EVMSpecs = new TestSpec();
            // EVM passes from 0 up to 12.5. The same 0 low limit is used for every spectrum
            // flatness spec below.
            EVMSpecs.AddLimits( 12.5, 0 );
            parameters.EvmSpec = new TestSpec[] { EVMSpecs };

            // Range 1 ripple is capped at 4 and range 2 ripple at 8. The cross-range difference
            // specs are capped at 5 (range 1 max minus range 2 min) and 7 (range 2 max minus range
            // 1 min).
            TestSpec EVMSpectrumFlatnessRange1RippleSpecs = new TestSpec();
            EVMSpectrumFlatnessRange1RippleSpecs.AddLimits( 4, 0 );
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { EVMSpectrumFlatnessRange1RippleSpecs };

            TestSpec EVMSpectrumFlatnessRange1MaxRange2MinDiffSpecs = new TestSpec();
            EVMSpectrumFlatnessRange1MaxRange2MinDiffSpecs.AddLimits( 5, 0 );
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { EVMSpectrumFlatnessRange1MaxRange2MinDiffSpecs };

            // All four max- and min-power subcarrier specs share the same 599 upper limit.
            TestSpec EVMSpectrumFlatnessRange1MaxPwrSubcarrierSpecs = new TestSpec();
            EVMSpectrumFlatnessRange1MaxPwrSubcarrierSpecs.AddLimits( 599, 0 );
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { EVMSpectrumFlatnessRange1MaxPwrSubcarrierSpecs };

            TestSpec EVMSpectrumFlatnessRange1MinPwrSubcarrierSpecs = new TestSpec();
            EVMSpectrumFlatnessRange1MinPwrSubcarrierSpecs.AddLimits( 599, 0 );
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { EVMSpectrumFlatnessRange1MinPwrSubcarrierSpecs };

            TestSpec EVMSpectrumFlatnessRange2RippleSpecs = new TestSpec();
            EVMSpectrumFlatnessRange2RippleSpecs.AddLimits( 8, 0 );
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { EVMSpectrumFlatnessRange2RippleSpecs };

            TestSpec EVMSpectrumFlatnessRange2MaxRange1MinDiffSpecs = new TestSpec();
            EVMSpectrumFlatnessRange2MaxRange1MinDiffSpecs.AddLimits( 7, 0 );
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { EVMSpectrumFlatnessRange2MaxRange1MinDiffSpecs };

            TestSpec EVMSpectrumFlatnessRange2MaxPwrSubcarrierSpecs = new TestSpec();
            EVMSpectrumFlatnessRange2MaxPwrSubcarrierSpecs.AddLimits( 599, 0 );
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { EVMSpectrumFlatnessRange2MaxPwrSubcarrierSpecs };

            TestSpec EVMSpectrumFlatnessRange2MinPwrSubcarrierSpecs = new TestSpec();
            EVMSpectrumFlatnessRange2MinPwrSubcarrierSpecs.AddLimits( 599, 0 );
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { EVMSpectrumFlatnessRange2MinPwrSubcarrierSpecs };

            MeasureProcessParameters freqError = new MeasureProcessParameters();
            freqError.MeasureCriteria = MeasureCriteria.Stable;
            freqError.MeasureReturnType = MeasureReturnType.Average;
            freqError.ProcessName = "FREQ_ERROR";
            freqError.ReadingsToMeetCriteria = 2;
            freqError.Resolution = 0.001;
            freqError.StabilityMaxDeltaAllowed = 0.05;
            freqError.Timeout = 20;
            freqError.LoggingHandler = testapplication.Testapplication.Logger.LogMessage;
            parameters.FreqErrorMeasureProcess = freqError;

            TestSpec freqErrorSpecs = new TestSpec();
            // The window runs symmetrically from -0.1 to 0.1. The allowed stability delta of 0.05
            // is half of the upper limit, and the resolution of 0.001 is finer than for any other
            // process.
            freqErrorSpecs.AddLimits( 0.1, -0.1 );
            parameters.FreqErrorSpec = new TestSpec[] { freqErrorSpecs };
        }
    }
}
