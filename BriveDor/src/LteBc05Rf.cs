/*
 * Builds the full LTE non-signaling parameter set for several test steps on LTE bands 5 and 7, one
 * class per step. Each class overrides Lte_Set_Parameters: it reads low, mid and high downlink and
 * uplink channel numbers through GetDefault, replaces the inherited parameters field with a new
 * object, and fills in band, channels, powers, connection flags and per-measurement flags. The
 * classes differ mainly in which channels they list, whether they establish or terminate a
 * connection, and which measurements they switch on. The sensitivity and calibration classes also
 * attach measure-process settings and TestSpec limit arrays for the measurements they configure.
 */
using System;
using ZendaZa;
using testapplication;
using Pritatro.NexTestEquipment.TestSet;

namespace BriveDor
{
    #region rf classes

    /// <summary>
    /// Band 5 receive-sensitivity step. It inherits from a band 4 class, so everything
    /// band-specific comes from the override below: band, channels, downlink measurement power and
    /// the limit tables.
    /// </summary>
    public class NonSigLteBc05RxSensitivityRf : NonSigLteBc04RxSensitivityMidRf
    {
        /// <summary>
        /// Rebuilds parameters from scratch on every call, so nothing from an earlier call or from
        /// the base class's own setup carries over. Only BLER is switched on among the measurement
        /// flags here, but the Tx power, ACLR, EVM, IQ origin, BLER and RSSI processes and specs
        /// are all filled in.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            // Each channel comes from GetDefault with a key and a literal second argument. The
            // channel arrays below take only these six locals, so changing a band 5 channel means
            // changing the device value or the literal here.
            int _LteBand05Low_Ch_DL = GetDefault(device, "Lte_Bc05_Low_Channel_Downlink", 2450);
            int _LteBand05Low_Ch_UL = GetDefault(device, "Lte_Bc05_Low_Channel_Uplink", 20450);
            int _LteBand05Mid_Ch_DL = GetDefault(device, "Lte_Bc05_Mid_Channel_Downlink", 2525);
            int _LteBand05Mid_Ch_UL = GetDefault(device, "Lte_Bc05_Mid_Channel_Uplink", 20525);
            int _LteBand05High_Ch_DL = GetDefault(device, "Lte_Bc05_High_Channel_Downlink", 2600);
            int _LteBand05High_Ch_UL = GetDefault(device, "Lte_Bc05_High_Channel_Uplink", 20600);

            // A new object is assigned before any property is set. Every property this method does
            // not set keeps whatever a fresh instance starts with, not a value left from an
            // earlier run.
            parameters = new QualcommLteNonsignalingParameters();

            //-- PGF_ADVPA_EVAL_TEST field_vals
            parameters.Band = RfBand.LTE_BC5;                                            //STS8200 signal type
            parameters.Bler95PctConfidenceState = OnOffState.Off;                                      // Conf
            // BLER is counted over 700 blocks with the 95% confidence option off. MeasureBler is
            // Yes in this class only, so these two settings matter here.
            parameters.BlerBlocksToMeasure = 700;                                                      // Conf
            parameters.CaSccBand = RfBand.NONE;                                           // CaSccBand
            parameters.CaSccDownlinkChannel = 65535;                                                   // CaSccDlChannel
            parameters.CellId = 0;                                                                     // CellIdentification
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";                    // ARB file
            // Downlink channels are listed high, mid, low. The uplink array follows the same
            // order, so index 0 is high in both, and the two arrays must be reordered together.
            // Convert.ToUInt16 throws OverflowException for a value outside 0 to 65535, so a bad
            // device value fails here rather than being truncated.
            parameters.DownlinkChannels = new ushort[] {Convert.ToUInt16( _LteBand05High_Ch_DL),   // high dl
                                                     Convert.ToUInt16( _LteBand05Mid_Ch_DL),
                                                     Convert.ToUInt16( _LteBand05Low_Ch_DL)}; // Downlink_Channel
            parameters.DownlinkPowerForConnection = -65.0;                                             // ref level
            // The key is built from parameters.Band, which is why Band is assigned first; moving
            // this line above that assignment would build the key from whatever Band held before.
            // The one-element array gives a single measurement power, with "-94.0" as the literal
            // fallback argument.
            parameters.DownlinkPowersForMeasurements = new double[] { GetDefault(device, "LTE_" + parameters.Band.ToString() + "_DownlinkPowerForBerMeasurements", "-94.0")}; // Conf
            parameters.EnableVfs = YesNoParameter.No;                                                  // enableMIMOChannelEmulator
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;                                     //StabilityMeasurementRequested
            parameters.MeasureAclr = YesNoParameter.No;                                                // measureAclr
            // This is the only measurement flag set to Yes in this class, so BLER is the step's
            // result. The other Measure flags stay No even though their processes and specs are
            // set further down.
            parameters.MeasureBler = YesNoParameter.Yes;                                               // StabilityMeasurementRequested
            parameters.MeasureEvm = YesNoParameter.No;                                                 // measureEvm
            parameters.MeasureFreqError = YesNoParameter.No;                                          // measureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;                                      // measureIqOriginOffest
            parameters.MeasureRssi = YesNoParameter.No;                                                // measure RSSI
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;                                    // measureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;                                          // measureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;                                           // measureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.No;                                             // measureTxPowerOverTime
            // Receive on the main path and transmit on Tx0; the IQ, ACLR and Tx power settings
            // below describe that transmitter.
            parameters.ReceiverPath = ReceiverPath.Main;                                               // von2
            parameters.SignalType = SignalType.LTE_FDD;                                     //STS8200 signal type
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.ConfigurationMask_6And10Symbols;// stsSpecialSubframeConfig
            parameters.TerminateConnection = YesNoParameter.No;                                        // Conf
            parameters.TransmitterPath = TransmitterPath.Tx0;                                          // qwhse
            parameters.TriggerCurrent = 400.0;                                                         // Conf
            // Uplink uses 50 resource blocks starting at index 0, at 10 MHz, with QPSK. These
            // one-element arrays pair by index, and the 10 MHz and 50 RB figures match those in
            // the downlink ARB file name.
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };                        // b5uplink_data_rb
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };                 // uplink_data_bw
            // Same high, mid, low order as the downlink array, so each index pairs one downlink
            // channel with one uplink channel.
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16( _LteBand05High_Ch_UL),     // UL
                                                    Convert.ToUInt16( _LteBand05Mid_Ch_UL),      // Uplink_Channel
                                                    Convert.ToUInt16( _LteBand05Low_Ch_UL)}; // Uplink_Channel
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;// uldlConfig
            // Expected uplink power is 23.0, with uplink power control On. The Tx power limits
            // below, 25.0 and 20.0, sit around this figure.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };                 // Conf
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };                 // uplink_data_modulation
            parameters.UplinkPowerControlState = OnOffState.On;                                        // b5uplink_data_power_control
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };       // uplink_data_rb
            parameters.VfsConfigFile = "";                                                             // none
            parameters.EnableCalibration = YesNoParameter.No;

            /////////////////////////////////////////
            //  Tx Power setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters TxPowerMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // Tx power uses the Stable criterion with three readings, averaged, a 0.1 resolution
            // and 0.4 as the largest delta allowed, and gives up after a timeout of 20.
            TxPowerMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            TxPowerMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            TxPowerMeasureParameters.ProcessName = "TX_POWER";
            TxPowerMeasureParameters.ReadingsToMeetCriteria = 3;
            TxPowerMeasureParameters.Resolution = 0.1;
            TxPowerMeasureParameters.StabilityMaxDeltaAllowed = 0.4;
            TxPowerMeasureParameters.Timeout = 20;
            TxPowerMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.TxPowerMeasureProcess = TxPowerMeasureParameters;
            TestSpec[] TxPowerTestSpec = new TestSpec[1];
            TxPowerTestSpec[0] = new TestSpec();
            // Each spec is a one-element TestSpec array holding one AddLimits pair. Here the pair
            // is 25.0 and 20.0.
            TxPowerTestSpec[0].AddLimits(25.0, 20.0);
            parameters.TxPowerSpec = TxPowerTestSpec;

            /////////////////////////////////////////
            //  ACLR setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters AclrMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // Unlike the other processes, ACLR uses ReadingCount with a single reading and returns
            // LastOne. Its StabilityMaxDeltaAllowed of 0 therefore goes with a criterion that
            // counts readings.
            AclrMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.ReadingCount;
            AclrMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.LastOne;
            AclrMeasureParameters.ProcessName = "ACLR";
            AclrMeasureParameters.ReadingsToMeetCriteria = 1;
            AclrMeasureParameters.Resolution = 0.1;
            AclrMeasureParameters.StabilityMaxDeltaAllowed = 0;
            AclrMeasureParameters.Timeout = 20;
            AclrMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            // The property name AlcrMeasureProcess is spelled as the parameter type defines it, so
            // the ACLR process must be assigned under that name.
            parameters.AlcrMeasureProcess = AclrMeasureParameters;
            // Six separate ACLR specs are built, one per adjacent-channel slot. The lower side
            // uses -33.0, -36.0 and -39.0, the upper side -33.0, -36.0 and -36.0, and all six use
            // -100.0 as the second limit.
            TestSpec[] AclrLowerEutra1Spec = new TestSpec[1];
            AclrLowerEutra1Spec[0] = new TestSpec();
            AclrLowerEutra1Spec[0].AddLimits(-33.0, -100.0);
            parameters.AclrLowerEutra1Spec = AclrLowerEutra1Spec;
            TestSpec[] AclrLowerUtra1Spec = new TestSpec[1];
            AclrLowerUtra1Spec[0] = new TestSpec();
            AclrLowerUtra1Spec[0].AddLimits(-36.0, -100.0);
            parameters.AclrLowerUtra1Spec = AclrLowerUtra1Spec;
            TestSpec[] AclrLowerUtra2Spec = new TestSpec[1];
            AclrLowerUtra2Spec[0] = new TestSpec();
            AclrLowerUtra2Spec[0].AddLimits(-39.0, -100.0);
            parameters.AclrLowerUtra2Spec = AclrLowerUtra2Spec;
            TestSpec[] AclrUpperEutra1Spec = new TestSpec[1];
            AclrUpperEutra1Spec[0] = new TestSpec();
            AclrUpperEutra1Spec[0].AddLimits(-33.0, -100.0);
            parameters.AclrUpperEutra1Spec = AclrUpperEutra1Spec;
            TestSpec[] AclrUpperUtra1Spec = new TestSpec[1];
            AclrUpperUtra1Spec[0] = new TestSpec();
            AclrUpperUtra1Spec[0].AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra1Spec = AclrUpperUtra1Spec;
            TestSpec[] AclrUpperUtra2Spec = new TestSpec[1];
            AclrUpperUtra2Spec[0] = new TestSpec();
            AclrUpperUtra2Spec[0].AddLimits(-36.0, -100.0);
            parameters.AclrUpperUtra2Spec = AclrUpperUtra2Spec;

            /////////////////////////////////////////
            //  EVM setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters EvmMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // EVM needs two stable readings within a delta of 3, averaged at 0.1 resolution, with
            // a timeout of 20.
            EvmMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            EvmMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            EvmMeasureParameters.ProcessName = "EVM";
            EvmMeasureParameters.ReadingsToMeetCriteria = 2;
            EvmMeasureParameters.Resolution = 0.1;
            EvmMeasureParameters.StabilityMaxDeltaAllowed = 3;
            EvmMeasureParameters.Timeout = 20;
            EvmMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.EvmMeasureProcess = EvmMeasureParameters;
            TestSpec[] EvmSpec = new TestSpec[1];
            EvmSpec[0] = new TestSpec();
            // EVM limits are 12.5 and 0.0.
            EvmSpec[0].AddLimits(12.5, 0.0);
            parameters.EvmSpec = EvmSpec;

            /////////////////////////////////////////
            //  IQ origin setup
            /////////////////////////////////////////
            Pritatro.NexTestEquipment.TestSet.SimpleMeasurementParameters IqOriginMeasureParameters = new Pritatro.NexTestEquipment.TestSet.SimpleMeasurementParameters();
            // IQ origin offset uses a different parameter type from the other measurements. It
            // sets only a sample count of 1 and a timeout of 5, and no LoggingHandler is assigned
            // to it.
            IqOriginMeasureParameters.NumberOfSamples = 1;
            IqOriginMeasureParameters.Timeout = 5;

            parameters.IqOriginMeasureProcess = IqOriginMeasureParameters;
            TestSpec[] IqOriginTestSpec = new TestSpec[1];
            IqOriginTestSpec[0] = new TestSpec();
            IqOriginTestSpec[0].AddLimits(-60.0, -23.0);
            parameters.IqOriginSpec = IqOriginTestSpec;

            /////////////////////////////////////////
            //  BLER RSSI setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters BlerMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // BLER needs two stable readings within 1.5 of each other, averaged. Its timeout of 3
            // is the shortest of the processes set here, and this is the process the step actually
            // runs.
            BlerMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            BlerMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            BlerMeasureParameters.ProcessName = "BLER";
            BlerMeasureParameters.ReadingsToMeetCriteria = 2;
            BlerMeasureParameters.Resolution = 0.1;
            BlerMeasureParameters.StabilityMaxDeltaAllowed = 1.5;
            BlerMeasureParameters.Timeout = 3;
            BlerMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.BlerMeasureProcess = BlerMeasureParameters;
            TestSpec[] BlerTestSpec = new TestSpec[1];
            BlerTestSpec[0] = new TestSpec();
            // BLER limits are 5.0 and 0.0, checked against the averaged result of the process
            // above.
            BlerTestSpec[0].AddLimits(5.0, 0.0);
            parameters.BlerSpec = BlerTestSpec;

            // measure RSSI
            MeasureProcessing.MeasureProcessParameters RssiMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // RSSI has two ranges. The process's own HighLimit and LowLimit, -10.0 and -110.0, go
            // with the StableInSpec criterion. The narrower RssiSpec pair further down, -67.0 and
            // -73.0, is a separate limit set.
            RssiMeasureParameters.HighLimit = -10.0;
            RssiMeasureParameters.LowLimit = -110.0;
            RssiMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            RssiMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            RssiMeasureParameters.ProcessName = "RSSI";  //Non-Sig Plugins: Use corresponding name for measurement
            RssiMeasureParameters.ReadingsToMeetCriteria = 3;
            RssiMeasureParameters.Resolution = 0.1;
            RssiMeasureParameters.StabilityMaxDeltaAllowed = 1.0;
            RssiMeasureParameters.Timeout = 5.0;
            RssiMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.RssiMeasureProcess = RssiMeasureParameters;
            TestSpec[] RssiTestSpec = new TestSpec[1];
            RssiTestSpec[0] = new TestSpec();
            // The RSSI spec, -67.0 and -73.0, lies well inside the process range of -110.0 to
            // -10.0.
            RssiTestSpec[0].AddLimits(-67.0, -73.0);
            parameters.RssiSpec = RssiTestSpec;
        }
        /// <summary>
        /// The constructor adds nothing of its own and implicitly calls the base class's
        /// parameterless constructor; all band 5 settings come from the override.
        /// </summary>
        public NonSigLteBc05RxSensitivityRf()  { }
    }

    /// <summary>
    /// Band 5 mid-channel step that ends the session. It sets TerminateConnection and attaches no
    /// measure processes or specs.
    /// </summary>
    public class NonSigLteBc05TerminateRf_Mid : NonSigLteBc04TerminateRf
    {
        /// <summary>
        /// Like the other overrides, it replaces parameters wholesale, so none of the sensitivity
        /// class's limits or processes reach this step.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int _LteBand05Low_Ch_DL, _LteBand05Low_Ch_UL, _LteBand05Mid_Ch_DL, _LteBand05Mid_Ch_UL, _LteBand05High_Ch_DL, _LteBand05High_Ch_UL;

            // Same keys and literals as the sensitivity class, so a device value for a band 5
            // channel affects both steps.
            _LteBand05Low_Ch_DL = GetDefault(device, "Lte_Bc05_Low_Channel_Downlink", 2450);
            _LteBand05Low_Ch_UL = GetDefault(device, "Lte_Bc05_Low_Channel_Uplink", 20450);
            _LteBand05Mid_Ch_DL = GetDefault(device, "Lte_Bc05_Mid_Channel_Downlink", 2525);
            _LteBand05Mid_Ch_UL = GetDefault(device, "Lte_Bc05_Mid_Channel_Uplink", 20525);
            _LteBand05High_Ch_DL = GetDefault(device, "Lte_Bc05_High_Channel_Downlink", 2600);
            _LteBand05High_Ch_UL = GetDefault(device, "Lte_Bc05_High_Channel_Uplink", 20600);

            // A fresh object means every measure process and spec property stays at its initial
            // value, since none are assigned below.
            parameters = new QualcommLteNonsignalingParameters();

            //-- PGF_ADVPA_EVAL_TEST field_vals
            parameters.Band = RfBand.LTE_BC5;                                            //STS8200 signal type
            parameters.Bler95PctConfidenceState = OnOffState.Off;                                      // Conf
            parameters.BlerBlocksToMeasure = 700;                                                      // Conf
            parameters.CaSccBand = RfBand.NONE;                                           // CaSccBand
            parameters.CaSccDownlinkChannel = 65535;                                                   // CaSccDlChannel
            parameters.CellId = 0;                                                                     // CellIdentification
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";                    // ARB file
            // Only the mid downlink channel is listed, one element. The uplink array is also a
            // single mid entry, so both arrays stay the same length.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(_LteBand05Mid_Ch_DL)};      // Downlink_Channel  - 2525
            parameters.DownlinkPowerForConnection = -65.0;                                             // ref level
            // Measurement power is a fixed -85.0 here, not the GetDefault lookup used by the
            // sensitivity class.
            parameters.DownlinkPowersForMeasurements = new double[] { -85.0 }; // Conf
            parameters.EnableVfs = YesNoParameter.No;                                                  // enableMIMOChannelEmulator
            parameters.EstablishConnection = YesNoParameter.No;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;                                     //StabilityMeasurementRequested
            parameters.MeasureAclr = YesNoParameter.No;                                                // measureAclr
            // Every Measure flag in this method is No, so the step runs no measurement and only
            // evaluates and logs what the base class does with these settings.
            parameters.MeasureBler = YesNoParameter.No;                                                // StabilityMeasurementRequested
            parameters.MeasureEvm = YesNoParameter.No;                                                 // measureEvm
            parameters.MeasureFreqError = YesNoParameter.No;                                          // measureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;                                      // measureIqOriginOffest
            parameters.MeasureRssi = YesNoParameter.No;                                                // measure RSSI
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;                                    // measureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;                                          // measureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;                                           // measureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.No;                                             // measureTxPowerOverTime
            parameters.ReceiverPath = ReceiverPath.Main;                                               // von2
            parameters.SignalType = SignalType.LTE_FDD;                                     //STS8200 signal type
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.ConfigurationMask_6And10Symbols;// stsSpecialSubframeConfig
            // TerminateConnection is Yes and EstablishConnection is No, the reverse of the band 7
            // connect classes.
            parameters.TerminateConnection = YesNoParameter.Yes;                                        // Conf
            parameters.TransmitterPath = TransmitterPath.Tx0;                                          // qwhse
            parameters.TriggerCurrent = 400.0;                                                         // Conf
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };                        // b5uplink_data_rb
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };                 // uplink_data_bw
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(_LteBand05Mid_Ch_UL)};       // Uplink_Channel - 20525
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;// uldlConfig
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };                 // Conf
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };                 // uplink_data_modulation
            parameters.UplinkPowerControlState = OnOffState.On;                                        // b5uplink_data_power_control
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };       // uplink_data_rb
            parameters.VfsConfigFile = "";                                                             // none
            // Calibration is enabled for this step, as in the band 7 low-channel connect and
            // calibration classes.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }
    /// <summary>
    /// The constructor is empty and implicitly calls the base constructor.
    /// </summary>
    public NonSigLteBc05TerminateRf_Mid() { }
        }

    /// <summary>
    /// Band 7 mid-channel connect step. Its base class is named for band 4, so the band 7 band
    /// value and channels all come from this override.
    /// </summary>
    public class NonSigLteBc07ConnectRf_Mid : NonSigLteBc04MidConnectRf
    {
        /// <summary>
        /// Builds a new parameter object with band 7 values, keeping only the mid channels and no
        /// measurement flags.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int _LteBand07Low_Ch_DL, _LteBand07Low_Ch_UL, _LteBand07Mid_Ch_DL, _LteBand07Mid_Ch_UL, _LteBand07High_Ch_DL, _LteBand07High_Ch_UL;

            // Band 7 uses its own key names and literals (2800, 3100, 3400 downlink; 20800, 21100,
            // 21400 uplink), kept apart from band 5.
            _LteBand07Low_Ch_DL = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            _LteBand07Low_Ch_UL = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            _LteBand07Mid_Ch_DL = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            _LteBand07Mid_Ch_UL = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            _LteBand07High_Ch_DL = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            _LteBand07High_Ch_UL = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);

            parameters = new QualcommLteNonsignalingParameters();

            //-- PGF_ADVPA_EVAL_TEST field_vals
            parameters.Band = RfBand.LTE_BC7;                                            //STS8200 signal type
            parameters.Bler95PctConfidenceState = OnOffState.Off;                                      // Conf
            parameters.BlerBlocksToMeasure = 700;                                                      // Conf
            parameters.CaSccBand = RfBand.NONE;                                           // CaSccBand
            parameters.CaSccDownlinkChannel = 65535;                                                   // CaSccDlChannel
            parameters.CellId = 0;                                                                     // CellIdentification
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";                    // ARB file
            // One mid downlink channel. It must stay paired with the one-element mid uplink array
            // further down.
            parameters.DownlinkChannels = new ushort[] {Convert.ToUInt16( _LteBand07Mid_Ch_DL)};      // Downlink_Channel  - 3100
            parameters.DownlinkPowerForConnection = -65.0;                                             // ref level
            parameters.DownlinkPowersForMeasurements = new double[] { -85.0 }; // Conf
            parameters.EnableVfs = YesNoParameter.No;                                                  // enableMIMOChannelEmulator
            // EstablishConnection is Yes and TerminateConnection is No, so this step brings the
            // connection up and leaves it for later steps.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;                                     //StabilityMeasurementRequested
            parameters.MeasureAclr = YesNoParameter.No;                                                // measureAclr
            // BLER, RSSI and every other Measure flag are No, so no limits are needed and none are
            // attached.
            parameters.MeasureBler = YesNoParameter.No;                                                // StabilityMeasurementRequested
            parameters.MeasureEvm = YesNoParameter.No;                                                 // measureEvm
            parameters.MeasureFreqError = YesNoParameter.No;                                          // measureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;                                      // measureIqOriginOffest
            parameters.MeasureRssi = YesNoParameter.No;                                                // measure RSSI
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;                                    // measureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;                                          // measureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;                                           // measureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.No;                                             // measureTxPowerOverTime
            parameters.ReceiverPath = ReceiverPath.Main;                                               // von2
            parameters.SignalType = SignalType.LTE_FDD;                                     //STS8200 signal type
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.ConfigurationMask_6And10Symbols;// stsSpecialSubframeConfig
            parameters.TerminateConnection = YesNoParameter.No;                                        // Conf
            parameters.TransmitterPath = TransmitterPath.Tx0;                                          // qwhse
            parameters.TriggerCurrent = 400.0;                                                         // Conf
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };                        // b5uplink_data_rb
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };                 // uplink_data_bw
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16( _LteBand07Mid_Ch_UL)};      // Uplink_Channel - 21100
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;// uldlConfig
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };                 // Conf
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };                 // uplink_data_modulation
            parameters.UplinkPowerControlState = OnOffState.On;                                        // b5uplink_data_power_control
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };       // uplink_data_rb
            // EnableCalibration is not assigned in this class, unlike the low-channel class, so it
            // keeps the value a new parameter object starts with.
            parameters.VfsConfigFile = "";                                                            // none
        }

        /// <summary>
        /// The constructor is empty and implicitly calls the base constructor.
        /// </summary>
        public NonSigLteBc07ConnectRf_Mid() { }

        
    }

    /// <summary>
    /// Band 7 low-channel connect step. It shares its base class and settings with the mid-channel
    /// class and differs only in its channels and in assigning EnableCalibration.
    /// </summary>
    public class NonSigLteBc07ConnectRf_Low : NonSigLteBc04MidConnectRf
    {
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int _LteBand07Low_Ch_DL, _LteBand07Low_Ch_UL, _LteBand07Mid_Ch_DL, _LteBand07Mid_Ch_UL, _LteBand07High_Ch_DL, _LteBand07High_Ch_UL;

            // All six channels are read as in the mid class; only the two low values feed the
            // arrays.
            _LteBand07Low_Ch_DL = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            _LteBand07Low_Ch_UL = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            _LteBand07Mid_Ch_DL = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            _LteBand07Mid_Ch_UL = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            _LteBand07High_Ch_DL = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            _LteBand07High_Ch_UL = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);

            parameters = new QualcommLteNonsignalingParameters();

            //-- PGF_ADVPA_EVAL_TEST field_vals
            parameters.Band = RfBand.LTE_BC7;                                            //STS8200 signal type
            parameters.Bler95PctConfidenceState = OnOffState.Off;                                      // Conf
            parameters.BlerBlocksToMeasure = 700;                                                      // Conf
            parameters.CaSccBand = RfBand.NONE;                                           // CaSccBand
            parameters.CaSccDownlinkChannel = 65535;                                                   // CaSccDlChannel
            parameters.CellId = 0;                                                                     // CellIdentification
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";                    // ARB file
            // Low downlink channel only, paired with the low uplink channel further down.
            parameters.DownlinkChannels = new ushort[] { Convert.ToUInt16(_LteBand07Low_Ch_DL)};      // Downlink_Channel  - 2800
            parameters.DownlinkPowerForConnection = -65.0;                                             // ref level
            parameters.DownlinkPowersForMeasurements = new double[] { -85.0 }; // Conf
            parameters.EnableVfs = YesNoParameter.No;                                                  // enableMIMOChannelEmulator
            // It establishes the connection and does not terminate it, like the mid class.
            parameters.EstablishConnection = YesNoParameter.Yes;
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;                                     //StabilityMeasurementRequested
            parameters.MeasureAclr = YesNoParameter.No;                                                // measureAclr
            parameters.MeasureBler = YesNoParameter.No;                                                // StabilityMeasurementRequested
            parameters.MeasureEvm = YesNoParameter.No;                                                 // measureEvm
            parameters.MeasureFreqError = YesNoParameter.No;                                          // measureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;                                      // measureIqOriginOffest
            parameters.MeasureRssi = YesNoParameter.No;                                                // measure RSSI
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;                                    // measureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;                                          // measureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;                                           // measureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.No;                                             // measureTxPowerOverTime
            parameters.ReceiverPath = ReceiverPath.Main;                                               // von2
            parameters.SignalType = SignalType.LTE_FDD;                                     //STS8200 signal type
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.ConfigurationMask_6And10Symbols;// stsSpecialSubframeConfig
            parameters.TerminateConnection = YesNoParameter.No;                                        // Conf
            parameters.TransmitterPath = TransmitterPath.Tx0;                                          // qwhse
            parameters.TriggerCurrent = 400.0;                                                         // Conf
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };                        // b5uplink_data_rb
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };                 // uplink_data_bw
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(_LteBand07Low_Ch_UL)};       // Uplink_Channel - 20800
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;// uldlConfig
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };                 // Conf
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };                 // uplink_data_modulation
            parameters.UplinkPowerControlState = OnOffState.On;                                        // b5uplink_data_power_control
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };       // uplink_data_rb
            parameters.VfsConfigFile = "";
            // Sets calibration to Yes, where the mid connect class leaves EnableCalibration at its
            // initial value.
            parameters.EnableCalibration = YesNoParameter.Yes;
        }

    /// <summary>
    /// The constructor is empty and implicitly calls the base constructor.
    /// </summary>
    public NonSigLteBc07ConnectRf_Low() { }
        }

    /// <summary>
    /// Band 7 calibration step that measures RSSI and open-loop Tx power over three channel pairs,
    /// and also configures frequency error and EVM processes and limits.
    /// </summary>
    public class NonSigLteBc07CalRf : NonSigLteBc04CalRf
    {
        /// <summary>
        /// Fills in the parameters in two passes. Later assignments overwrite several earlier ones,
        /// then process and spec setup follows.
        /// </summary>
        protected override void Lte_Set_Parameters(IDevice device)
        {
            int _LteBand07Low_Ch_DL, _LteBand07Low_Ch_UL, _LteBand07Mid_Ch_DL, _LteBand07Mid_Ch_UL, _LteBand07High_Ch_DL, _LteBand07High_Ch_UL;

            // Reads the same band 7 keys as the connect classes, so they share channel values.
            _LteBand07Low_Ch_DL = GetDefault(device, "Lte_Bc07_Low_Channel_Downlink", 2800);
            _LteBand07Low_Ch_UL = GetDefault(device, "Lte_Bc07_Low_Channel_Uplink", 20800);
            _LteBand07Mid_Ch_DL = GetDefault(device, "Lte_Bc07_Mid_Channel_Downlink", 3100);
            _LteBand07Mid_Ch_UL = GetDefault(device, "Lte_Bc07_Mid_Channel_Uplink", 21100);
            _LteBand07High_Ch_DL = GetDefault(device, "Lte_Bc07_High_Channel_Downlink", 3400);
            _LteBand07High_Ch_UL = GetDefault(device, "Lte_Bc07_High_Channel_Uplink", 21400);

            ////////////////////////////////////////////////////////////////////////
            //                 SET NON-SIGNALING PARAMETERS
            ///////////////////////////////////////////////////////////////////////
            parameters = new QualcommLteNonsignalingParameters();

            //-- PGF_ADVPA_EVAL_TEST field_vals
            parameters.Band = RfBand.LTE_BC7;                                            //STS8200 signal type
            parameters.Bler95PctConfidenceState = OnOffState.Off;                                      // Conf
            parameters.BlerBlocksToMeasure = 700;                                                      // Conf
            parameters.CaSccBand = RfBand.NONE;                                           // CaSccBand
            parameters.CaSccDownlinkChannel = 65535;                                                   // CaSccDlChannel
            parameters.CellId = 0;                                                                     // CellIdentification
            parameters.DownlinkARBFile = "LTE_downlink_QC_BLER_BW10MHz_50RB_ALLUP";                    // ARB file
            // This class lists channels low, mid, high, the reverse of the band 5 sensitivity
            // class, and uses the same order in the uplink array.
            parameters.DownlinkChannels = new ushort[] {Convert.ToUInt16( _LteBand07Low_Ch_DL), Convert.ToUInt16( _LteBand07Mid_Ch_DL), Convert.ToUInt16( _LteBand07High_Ch_DL) };       // Downlink_Channel
            parameters.DownlinkPowerForConnection = -65.0;                                             // ref level
            // -70.0 does not survive: a later line reassigns DownlinkPowersForMeasurements to
            // -85.0 before the method returns.
            parameters.DownlinkPowersForMeasurements = new double[] { -70.0 }; // Conf
            parameters.EnableVfs = YesNoParameter.No;                                                  // enableMIMOChannelEmulator
            parameters.EstablishConnection = YesNoParameter.No;                                        // SequenceType
            parameters.EvaluateAndLogResults = YesNoParameter.Yes;                                     //StabilityMeasurementRequested
            parameters.MeasureAclr = YesNoParameter.No;                                                // measureAclr
            parameters.MeasureBler = YesNoParameter.No;                                                // StabilityMeasurementRequested
            parameters.MeasureEvm = YesNoParameter.No;                                                 // measureEvm
            parameters.MeasureFreqError = YesNoParameter.No;                                          // measureFreqError
            parameters.MeasureIqOriginOffset = YesNoParameter.No;                                      // measureIqOriginOffest
            // RSSI and Tx power are the only Measure flags set to Yes in this class.
            parameters.MeasureRssi = YesNoParameter.Yes;                                                // measure RSSI
            parameters.MeasureSpectrumFlatness = YesNoParameter.No;                                    // measureSpectrumFlatness
            parameters.MeasureThroughput = YesNoParameter.No;                                          // measureThroughput
            parameters.MeasureTxCurrent = YesNoParameter.No;                                           // measureTxCurrent
            parameters.MeasureTxPower = YesNoParameter.Yes;                                             // measureTxPowerOverTime
            parameters.ReceiverPath = ReceiverPath.Main;                                               // von2
            parameters.SignalType = SignalType.LTE_FDD;                                     //STS8200 signal type
            parameters.SpecialSubframeConfiguration = LteTddSpecialSubframeConfiguration.ConfigurationMask_6And10Symbols;// stsSpecialSubframeConfig
            parameters.TerminateConnection = YesNoParameter.No;                                        // Conf
            parameters.TransmitterPath = TransmitterPath.Tx0;                                          // qw.hse
            parameters.TriggerCurrent = 400.0;                                                         // Conf
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };                        // b5uplink_data_rb
            parameters.UplinkBandwidths = new LteBandwidth[] { LteBandwidth.Bw10MHz };                 // uplink_data_bw
            // Uplink in low, mid, high order, matching the downlink array index for index.
            parameters.UplinkChannels = new ushort[] { Convert.ToUInt16(_LteBand07Low_Ch_UL), Convert.ToUInt16(_LteBand07Mid_Ch_UL), Convert.ToUInt16(_LteBand07High_Ch_UL) };       // Uplink_Channel
            parameters.UplinkDownlinkConfiguration = LteTddUplinkDownlinkConfiguration.LTE_TDD_UL_DL_CONFIG_1;// uldlConfig
            // 20.5 is also overwritten later, by 23.0.
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(20.5) };                 // Conf
            parameters.UplinkModulations = new LteModulation[] { LteModulation.QPSK };                 // uplink_data_modulation
            // Off here is not the final state: a later assignment sets power control On.
            parameters.UplinkPowerControlState = OnOffState.Off;                                       // b5uplink_data_power_control		// Note: Tx was off in midband not a typo
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };       // uplink_data_rb
            parameters.VfsConfigFile = "";                                                             // none
            parameters.EnableCalibration = YesNoParameter.Yes;

            // These five assignments run after the first pass and win. The final values are -85.0
            // for downlink measurement power, 23.0 for expected uplink power, 50 RBs from index 0,
            // and power control On. The RB values equal the earlier ones, so only the power and
            // power-control values change.
            parameters.DownlinkPowersForMeasurements = new double[] { -85.0 }; // Conf
            parameters.UplinkExpectedPowers = new double[] { Convert.ToDouble(23.0) };                 // Conf
            parameters.UplinkTotalActiveResourceBlocksArray = new int[] { Convert.ToInt32(50) };       // uplink_data_rb
            parameters.UplinkActiveResourceBlockStartIndexes = new int[] { 0 };                        // b5uplink_data_rb
            // Power control ends On, so the earlier Off and its note only hold until this line
            // runs.
            parameters.UplinkPowerControlState = OnOffState.On;                                        // b5uplink_data_power_control

            /////////////////////////////////////////
            //  Tx Power setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters TxPowerMeasureParameters = new MeasureProcessing.MeasureProcessParameters();

            // This Tx power process gets explicit HighLimit and LowLimit, 40.0 and -70.0, because
            // StableInSpec is chosen. The sensitivity class uses Stable with no such limits.
            TxPowerMeasureParameters.HighLimit = 40.0;
            TxPowerMeasureParameters.LowLimit = -70.0;

            TxPowerMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            TxPowerMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            // The process is named "OPEN_LOOP_POWER" rather than the "TX_POWER" used by the
            // sensitivity class, but it is still assigned to TxPowerMeasureProcess.
            TxPowerMeasureParameters.ProcessName = "OPEN_LOOP_POWER";
            TxPowerMeasureParameters.ReadingsToMeetCriteria = 3;
            TxPowerMeasureParameters.Resolution = 0.1;
            // Three readings within 0.3 of each other, averaged, with a timeout of 5. These are
            // tighter and shorter than the sensitivity class's 0.4 and 20.
            TxPowerMeasureParameters.StabilityMaxDeltaAllowed = 0.3;
            TxPowerMeasureParameters.Timeout = 5;
            TxPowerMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.TxPowerMeasureProcess = TxPowerMeasureParameters;

            // measure RSSI
            MeasureProcessing.MeasureProcessParameters RssiMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // The RSSI process matches the one in the band 5 sensitivity class: range -110.0 to
            // -10.0, three readings within 1.0, timeout 5.0.
            RssiMeasureParameters.HighLimit = -10.0;
            RssiMeasureParameters.LowLimit = -110.0;
            RssiMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.StableInSpec;
            RssiMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            RssiMeasureParameters.ProcessName = "RSSI";  //Non-Sig Plugins: Use corresponding name for measurement
            RssiMeasureParameters.ReadingsToMeetCriteria = 3;
            RssiMeasureParameters.Resolution = 0.1;
            RssiMeasureParameters.StabilityMaxDeltaAllowed = 1.0;
            RssiMeasureParameters.Timeout = 5.0;
            RssiMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.RssiMeasureProcess = RssiMeasureParameters;

            TestSpec[] RssiTestSpec = new TestSpec[1];
            RssiTestSpec[0] = new TestSpec();
            // Same RSSI limit pair as band 5, -67.0 and -73.0.
            RssiTestSpec[0].AddLimits(-67.0, -73.0);
            parameters.RssiSpec = RssiTestSpec;

            TestSpec[] TxPowerTestSpec = new TestSpec[1];
            TxPowerTestSpec[0] = new TestSpec();
            // Tx power limits are 26.0 and 15.0, inside the process range of -70.0 to 40.0 and
            // around the final expected power of 23.0.
            TxPowerTestSpec[0].AddLimits(26.0, 15.0);
            parameters.TxPowerSpec = TxPowerTestSpec;

            /////////////////////////////////////////
            //  Freq Error setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters FreqErrorMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // Frequency error requires three stable readings, averaged. The MeasureFreqError flag
            // is No in this class.
            FreqErrorMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            FreqErrorMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            FreqErrorMeasureParameters.ProcessName = "FREQ_ERROR";
            FreqErrorMeasureParameters.ReadingsToMeetCriteria = 3;
            // A 0.001 resolution and a 0.05 maximum delta are set because the limits below are
            // only ±0.1. A 0.1 resolution, as used elsewhere, would be as coarse as the whole
            // limit.
            FreqErrorMeasureParameters.Resolution = 0.001;
            FreqErrorMeasureParameters.StabilityMaxDeltaAllowed = 0.05;
            FreqErrorMeasureParameters.Timeout = 20;
            FreqErrorMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.FreqErrorMeasureProcess = FreqErrorMeasureParameters;
            TestSpec[] FreqErrorTestSpec = new TestSpec[1];
            FreqErrorTestSpec[0] = new TestSpec();
            // Frequency error limits are 0.1 and -0.1, symmetric around zero.
            FreqErrorTestSpec[0].AddLimits(0.1, -0.1);
            parameters.FreqErrorSpec = FreqErrorTestSpec;

            /////////////////////////////////////////
            //  EVM setup
            /////////////////////////////////////////
            MeasureProcessing.MeasureProcessParameters EvmMeasureParameters = new MeasureProcessing.MeasureProcessParameters();
            // The EVM process and its 12.5 and 0.0 limits repeat the band 5 sensitivity settings.
            // The MeasureEvm flag is No in this class.
            EvmMeasureParameters.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
            EvmMeasureParameters.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
            EvmMeasureParameters.ProcessName = "EVM";
            EvmMeasureParameters.ReadingsToMeetCriteria = 2;
            EvmMeasureParameters.Resolution = 0.1;
            EvmMeasureParameters.StabilityMaxDeltaAllowed = 3;
            EvmMeasureParameters.Timeout = 20;
            EvmMeasureParameters.LoggingHandler = Testapplication.Logger.LogMessage; //Non-Sig Plugins: Pass logging function to Nextest through 'Logging Handler'
            parameters.EvmMeasureProcess = EvmMeasureParameters;
            TestSpec[] EvmSpec = new TestSpec[1];
            EvmSpec[0] = new TestSpec();
            EvmSpec[0].AddLimits(12.5, 0.0);
            parameters.EvmSpec = EvmSpec;
        }
        /// <summary>
        /// The constructor is empty and implicitly calls the base constructor; the calibration
        /// settings come only from the override.
        /// </summary>
        public NonSigLteBc07CalRf() { }
}
    #endregion

}
