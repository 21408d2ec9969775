/*
 * Runs one LTE band 4 non-signaling transmit-quality check on a device's mid channel pair. TestRun
 * first calls the virtual Lte_Set_Parameters, which reads channel numbers from device defaults and
 * builds a fresh parameters object holding the signal setup, the per-measurement process settings
 * and the limit specs. TestRun then adds the wait time and hands parameters, the cal table, test
 * set, model, log, device and this test to a QualcommLteNonsignaling runner before calling
 * Execute. The protected parameters field is the only state passed between the two methods, so the
 * build step has to finish before the runner is created. The step reports Passed whenever Execute
 * returns without throwing.
 */
using SignalType = ZendaZa.SignalType;
using System;
using Pritatro.NexTestEquipment.TestSet;
using BriveDor;
using testapplication;

namespace BriveDor
{      
    /// <summary>
    /// Subclasses can override Lte_Set_Parameters to change the setup, but TestRun still assigns
    /// AdditionalWaitTimeSec afterwards. An override must therefore leave parameters non-null, or
    /// that assignment throws a NullReferenceException that is rethrown as a plain Exception.
    /// </summary>
    public class NonSigLteBc04TxQualityMidRf : RfTest
    {
        /// <summary>
        /// Evaluates GetType on every read, so a subclass instance reports its own full type name
        /// rather than this class's.
        /// </summary>
        private string TAG
        {
            get { return this.GetType().FullName; }
        }
        
        /// <summary>
        /// Replaced with a new object on every Lte_Set_Parameters call and read by TestRun straight
        /// after, so values from a previous run never carry over.
        /// </summary>
        protected QualcommLteNonsignalingParameters parameters;

        protected override ZendaZa.StepResult TestRun(ZendaZa.IDevice device, ZendaZa.ICache cache)
        {
           // Runs outside the try block, so a failure here propagates as-is instead of being
           // wrapped. One example is an OverflowException from a configured channel above 65535.
           Lte_Set_Parameters(device);
           //Set TestSet to Main
           testSet.IRfSignalGeneratorSetPrimaryRfPath("");

           try
           {
               // Must come after Lte_Set_Parameters, because that call replaces parameters with a
               // new object and a value set earlier would be lost. The fallback is given as the
               // string "0".
               parameters.AdditionalWaitTimeSec = GetDefault(device, "Lte_Test_Additional_Wait_Time_Sec", "0");
                
               // The runner receives parameters at construction and its other collaborators
               // through setters, all of which are called before Execute.
               QualcommLteNonsignaling myRf = new QualcommLteNonsignaling(parameters);
               myRf.SetCalTable(rfCalTable);
               myRf.SetTestSet(testSet);
               myRf.SetModel(device.Model);
               myRf.SetLog(Moto.Log);
               myRf.SetDevice(device);
               myRf.SetRfTest(this);

               myRf.Execute();
           
           }
           catch (Exception ex)
           {
               // Only the original message goes into the new Exception, so callers see a failed
               // run as an exception rather than as a non-Passed StepResult.
               throw new Exception(ex.Message);
           }
                      
                      
           // Reached only when Execute returned normally; the step never returns a result other
           // than Passed.
           return ZendaZa.StepResult.Passed;

        }

        /// <summary>
        /// Builds the complete configuration for a single mid-channel measurement. Channel numbers
        /// come from device defaults and everything else is fixed here. Each array property is
        /// sized to one element, so exactly one downlink channel, downlink power, uplink channel,
        /// bandwidth, modulation, expected power and resource block set are configured.
        /// </summary>
        protected virtual void Lte_Set_Parameters(ZendaZa.IDevice device)
        {
                        
            // All six channel keys are read, but only the mid pair is copied into parameters
            // below. With no overrides, those are downlink 2175 and uplink 20175.
            int channels = GetDefault(device, "Lte_Bc04_Low_Channel_Downlink", 2000);
            int channeluplink = GetDefault(device, "Lte_Bc04_Low_Channel_Uplink", 20000);
            int channelm = GetDefault(device, "Lte_Bc04_Mid_Channel_Downlink", 2175);
            int channelmuplink = GetDefault(device, "Lte_Bc04_Mid_Channel_Uplink", 20175);
            int channelh = GetDefault(device, "Lte_Bc04_High_Channel_Downlink", 2350);
            int channelhuplink = GetDefault(device, "Lte_Bc04_High_Channel_Uplink", 20350);
                                  
            parameters = new QualcommLteNonsignalingParameters();
            parameters.Band = RfBand.LTE_BC4;
            parameters.Bler95PctConfidenceState = OnOffState.Off;
            parameters.BlerBlocksToMeasure = 700;
            parameters.CaSccBand = RfBand.NONE;
            // 65535 is the top of the ushort range, and it is paired here with CaSccBand set to
            // NONE.
            parameters.CaSccDownlinkChannel = 65535;
            parameters.CellId = 0;
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";
            parameters.DownlinkChannels = new ushort[1];
            // Convert.ToUInt16 throws OverflowException for a configured value below 0 or above
            // 65535; the default of 2175 fits.
            parameters.DownlinkChannels[0] = Convert.ToUInt16(channelm); 
            parameters.DownlinkPowerForConnection = -65;
            parameters.DownlinkPowersForMeasurements = new double[1];
            parameters.DownlinkPowersForMeasurements[0] = -85;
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
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.LTE_TDD_SPL_SUB_FRAME_CONFIG_4;
            parameters.TerminateConnection = YesNoParameter.No;
            parameters.TransmitterPath = TransmitterPath.Tx0;
            parameters.TriggerCurrent = 400;
            parameters.UplinkActiveResourceBlockStartIndexes = new int[1];
            parameters.UplinkActiveResourceBlockStartIndexes[0] = 0;
            parameters.UplinkBandwidths = new LteBandwidth[1];
            parameters.UplinkBandwidths[0] = LteBandwidth.Bw10MHz;
            parameters.UplinkChannels = new ushort[1];
            // The uplink default of 20175 also fits within the 0 to 65535 ushort range.
            parameters.UplinkChannels[0] = Convert.ToUInt16(channelmuplink);
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;
            parameters.UplinkExpectedPowers = new double[1];
            parameters.UplinkExpectedPowers[0] = Convert.ToDouble(23);
            parameters.UplinkModulations = new LteModulation[1];
            parameters.UplinkModulations[0] = LteModulation.QPSK;
            parameters.UplinkPowerControlState = OnOffState.On;
            parameters.UplinkTotalActiveResourceBlocksArray = new int[1];
            // Convert.ToInt32(50) is simply 50. With a start index of 0, the uplink allocation
            // spans blocks 0 through 49.
            parameters.UplinkTotalActiveResourceBlocksArray[0] = Convert.ToInt32(50);            
            parameters.VfsConfigFile = "";
            parameters.EnableCalibration = YesNoParameter.No;

            
            // Parameters for Tx Power
            MeasureProcessing.MeasureProcessParameters txPowerParameters = new MeasureProcessing.MeasureProcessParameters();
            // Tx power uses Stable criteria with three readings, a maximum delta of 0.4 and an
            // Average return. Resolution 0.1 and Timeout 20 are the same as for ACLR and EVM.
            txPowerParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            txPowerParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            txPowerParameters.ProcessName = "TX_POWER";
            txPowerParameters.ReadingsToMeetCriteria = 3;
            txPowerParameters.Resolution = 0.1;
            txPowerParameters.StabilityMaxDeltaAllowed = 0.4;
            txPowerParameters.Timeout = 20;
            txPowerParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.TxPowerMeasureProcess = txPowerParameters;
            
            TestSpec txPowerSpec = new TestSpec();
            // In every AddLimits call in this method the first argument is the larger value. Here,
            // 25.0 over 20.0 brackets the 23 set as UplinkExpectedPowers.
            txPowerSpec.AddLimits(25.0, 20.0);
            parameters.TxPowerSpec = new TestSpec[] { txPowerSpec };

            // Parameters for ACLR
            MeasureProcessing.MeasureProcessParameters aclrParameters = new MeasureProcessing.MeasureProcessParameters();
            // ACLR uses ReadingCount criteria with one reading and a LastOne return, unlike the
            // Stable, averaged processes for power, EVM and frequency error.
            aclrParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            aclrParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            aclrParameters.ProcessName = "ACLR";
            aclrParameters.ReadingsToMeetCriteria = 1;
            aclrParameters.Resolution = 0.1;
            aclrParameters.StabilityMaxDeltaAllowed = 0;
            aclrParameters.Timeout = 20;
            aclrParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.AlcrMeasureProcess = aclrParameters;
                       
            TestSpec aclrLowerEutra1Spec = new TestSpec();
            // The lower and upper sides get identical limits: -33 for EUTRA1, -36 for UTRA1 and
            // -39 for UTRA2, each with -100 as the second value.
            aclrLowerEutra1Spec.AddLimits(-33, -100);
            parameters.AclrLowerEutra1Spec = new TestSpec[] { aclrLowerEutra1Spec };
            
            TestSpec aclrLowerUtra1Spec = new TestSpec();
            aclrLowerUtra1Spec.AddLimits(-36, -100);
            parameters.AclrLowerUtra1Spec = new TestSpec[] { aclrLowerUtra1Spec };
            
            TestSpec aclrLowerUtra2Spec = new TestSpec();
            aclrLowerUtra2Spec.AddLimits(-39, -100);
            parameters.AclrLowerUtra2Spec = new TestSpec[] { aclrLowerUtra2Spec };
            
            TestSpec aclrUpperEutra1Spec = new TestSpec();
            aclrUpperEutra1Spec.AddLimits(-33, -100);
            parameters.AclrUpperEutra1Spec = new TestSpec[] { aclrUpperEutra1Spec };
            
            TestSpec aclrUpperUtra1Spec = new TestSpec();
            aclrUpperUtra1Spec.AddLimits(-36, -100);
            parameters.AclrUpperUtra1Spec = new TestSpec[] { aclrUpperUtra1Spec };
            
            TestSpec aclrUpperUtra2Spec = new TestSpec();
            aclrUpperUtra2Spec.AddLimits(-39, -100);
            parameters.AclrUpperUtra2Spec = new TestSpec[] { aclrUpperUtra2Spec };
            
            // Parameters for EVM
            MeasureProcessing.MeasureProcessParameters evmParameters = new MeasureProcessing.MeasureProcessParameters();
            // EVM needs two readings and allows a delta of 3, which is looser than the 0.4 used
            // for Tx power.
            evmParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            evmParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            evmParameters.ProcessName = "EVM";
            evmParameters.ReadingsToMeetCriteria = 2;
            evmParameters.Resolution = 0.1;
            evmParameters.StabilityMaxDeltaAllowed = 3;
            evmParameters.Timeout = 20;
            evmParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.EvmMeasureProcess = evmParameters;
            
            TestSpec evmSpec = new TestSpec();
            // EVM is bounded by 12.5 and 0.0.
            evmSpec.AddLimits(12.5, 0.0);
            parameters.EvmSpec = new TestSpec[] { evmSpec };

            // Parameters for LTE Spectrum Flatness
                        
            TestSpec evmLteSpectrumFlatnessRange1RippleSpec = new TestSpec();
            // Spectrum flatness gets limit specs only; no measure-process object is assigned for
            // it, unlike power, ACLR, EVM and frequency error.
            evmLteSpectrumFlatnessRange1RippleSpec.AddLimits(4.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1RippleSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1RippleSpec };
            
            TestSpec evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec.AddLimits(5.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1MaxRange2MinDiffSpec };
            
            TestSpec evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec();
            // All four max and min power subcarrier specs use 599.0 over 0.0, while the ripple and
            // difference specs use 4.0, 5.0, 8.0 and 7.0.
            evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1MaxPwrSubcarrierSpec };
            
            TestSpec evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange1MinPwrSubcarrierSpec };
            
            TestSpec evmLteSpectrumFlatnessRange2RippleSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2RippleSpec.AddLimits(8.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2RippleSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2RippleSpec };
            
            TestSpec evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec.AddLimits(7.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2MaxRange1MinDiffSpec };
            
            TestSpec evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2MaxPwrSubcarrierSpec };
            
            TestSpec evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec();
            evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec.AddLimits(599.0, 0.0);
            parameters.EvmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec = new TestSpec[] { evmLteSpectrumFlatnessRange2MinPwrSubcarrierSpec };
            
            // Parameters for Frequency Error
            MeasureProcessing.MeasureProcessParameters freqErrorParameters = new MeasureProcessing.MeasureProcessParameters();
            // Frequency error uses a finer resolution of 0.001 and a tighter delta of 0.05 than
            // the other Stable processes, matching the small size of its limits.
            freqErrorParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            freqErrorParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            freqErrorParameters.ProcessName = "FREQ_ERROR";
            freqErrorParameters.ReadingsToMeetCriteria = 2;
            freqErrorParameters.Resolution = 0.001;
            freqErrorParameters.StabilityMaxDeltaAllowed = 0.05;
            freqErrorParameters.Timeout = 20;
            freqErrorParameters.LoggingHandler =
                new MeasureProcessing.MeasLoggingHandler(Testapplication.Logger.LogMessage);
            parameters.FreqErrorMeasureProcess = freqErrorParameters;
           
            TestSpec freqErrorSpec = new TestSpec();
            // Unlike the other specs, this band is symmetric around zero, running from -0.1 to
            // 0.1.
            freqErrorSpec.AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = new TestSpec[] { freqErrorSpec };
        }
    }
}
