/*
 * Runs a radiated receiver test: an external RF signal generator sends a CW tone to the device,
 * and the device reports the power it received through Qualcomm factory test mode commands.
 * EnableModule, also reached through SetupDeviceReceiver, first sends a recommended radio
 * allocation request for each receive chain. It then copies the device, signal path, antenna path
 * and PLL values returned by that request into a radio configuration command. MeasureSignal reuses
 * the same stored allocation entries to point the measurement at the chosen chain; in
 * characterization sweeps it retries with a corrected expected level, and it can also read RF
 * front-end registers. The allocation entries live in fields, so EnableModule must run before
 * MeasureSignal, and the three command objects are created once and cleared before each use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using testapplication;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using QualcommCommands;

namespace BriveDor
{
    /// <summary>
    /// This class supports testing the receiver sensitivity of a Qualcomm device using the FTM RF verification tool.
    /// Qualcomm approved developer can use this tool directly to measure rx sensitivity testing
    /// </summary>
    public class QualcommRadiatedRxFtmRfVerify : RadiatedRx
    {
        /// <summary>
        /// Same object that is passed to the base constructor, kept here with its derived type so
        /// the Qualcomm-specific settings can be read; EnableModule also writes NR5G_RxFrequency
        /// back into it, and InitRfGenerator later reads that value.
        /// </summary>
        protected QualcommRadiatedRxFtmRfVerifyParameters parameters = null;
        /// <summary>
        /// Reused by both EnableModule and DisableModule; each caller clears its property list
        /// before adding entries, so no entries carry over between calls.
        /// </summary>
        protected QualcommCommands.RadioConfig RadioConfigCmd = null;
        /// <summary>
        /// Rebuilt on every EnableModule call, with one added entry per receive chain being
        /// requested.
        /// </summary>
        protected QualcommCommands.RecommendedRadioAllocation RecommendedRadioAllocationCmd = null;
        /// <summary>
        /// Points at the main-chain entry inside RecommendedRadioAllocationCmd. After Execute, its
        /// RfmDevice, SignalPath, AntennaPath and PLLID are read, and this class never assigns
        /// those itself. MeasureSignal also reads its SubscriptionIndex, so it must be set by a
        /// prior EnableModule.
        /// </summary>
        RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationPrimaryRxProperties = null;
        /// <summary>
        /// Assigned on every NR call, but in the other branch only when DutReceiverPath is
        /// Diversity, ChainIndex2 or ChainIndex3; otherwise it keeps whatever an earlier call left,
        /// which starts as null.
        /// </summary>
        RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationDiversityRxProperties = null;

        /// <summary>
        /// Entry for ChainIndex2, assigned only when the tested path is ChainIndex2 or ChainIndex3,
        /// in either branch of EnableModule.
        /// </summary>
        RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationHORxD1RxProperties = null;
        /// <summary>
        /// Entry for ChainIndex3, assigned under the same condition as the ChainIndex2 entry above.
        /// </summary>
        RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationHORxD2RxProperties = null;
        
        /// <summary>
        /// Reused across MeasureSignal calls; its subscription, technology and single property
        /// entry are reset at the start of each call.
        /// </summary>
        protected RxMeasure RxMeasureCmd = null;
        /// <summary>
        /// These three results are copied from the last measurement only when their matching Yes/No
        /// parameter is Yes; otherwise they keep their starting value (null or NaN) or a value from
        /// an earlier call.
        /// </summary>
        private long? ReportedLnaGainState = null;
        private long? RxCarrierPeakFrequency = null;
        private double EstimatedRxSensitivity = Double.NaN;

        /// <summary>
        /// Only stores the parameters and creates the command objects; no device or instrument
        /// traffic happens until one of the methods below is called.
        /// </summary>
        public QualcommRadiatedRxFtmRfVerify(QualcommRadiatedRxFtmRfVerifyParameters inputParameters)
            : base(inputParameters)
        {
            this.parameters = inputParameters;

            RadioConfigCmd = new QualcommCommands.RadioConfig();
            RecommendedRadioAllocationCmd = new QualcommCommands.RecommendedRadioAllocation();
            RxMeasureCmd = new QualcommCommands.RxMeasure();
            
        }
        /// <summary>
        /// Sets up the generator to send a CW tone with the cal factor for the chain under test and
        /// the configured downlink level. For NR signals the frequency comes from
        /// parameters.NR5G_RxFrequency, which EnableModule derives from the device's reported
        /// center frequency, so the value used is whatever the last EnableModule stored there.
        /// </summary>
        public override void InitRfGenerator()
        {
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", "Initializing RF signal generator...", TraceEventType.Information);
            //Calculating frequency by CalculateFrequency function in this RF env is not work because there is no scoll around, function will return out of range, we should  
            //just input frequency as the center frequency of a given channel directly
            String freqError;
            // Channel center plus FreqOffset; for example, a center of 1000 and an offset of 2
            // gives 1002. This value reaches the generator only for non-NR signals, but it is
            // logged in every case.
            double frequency = Conversion.ChannelToFrequency(parameters.Signal.ToString(), parameters.Band.ToString(), parameters.Channel, RfDirection.Downlink, out freqError)
                               + parameters.FreqOffset;  
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", "Frequency being used is " + frequency + " (center freq of channel plus offset, " + parameters.FreqOffset + ")", TraceEventType.Information);
            // The signal type is set to a plain carrier before band, cal factor, frequency and
            // level are applied.
            RfSignalGenerator.IRfSignalGeneratorSetSignalType(SignalType.CW.ToString());
            // Starting value that LoadCalFactorForCurrentChannel always overwrites through its ref
            // parameter.
            double calfactor = Double.MinValue;
            // The correction is looked up for the downlink direction and for DutReceiverPath, so
            // each receive chain can carry its own path loss correction at the same channel.
            LoadCalFactorForCurrentChannel(parameters.Signal,parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, parameters.DutReceiverPath, ref calfactor);
            // Band, channel and the loaded correction are handed to the generator together, before
            // the frequency and amplitude are set.
            RfSignalGenerator.IRfSignalGeneratorSetBandAndCalFactor(parameters.Signal.ToString(), parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Downlink, calfactor);
            // Both NR variants take the frequency reported by the device rather than the
            // table-based channel conversion above.
            if (parameters.Signal == SignalType.Nr5g_A || parameters.Signal == SignalType.Nr5g_B)
            {
                RfSignalGenerator.IRfSignalGeneratorSetFrequency(parameters.NR5G_RxFrequency);
            }
            else
            {
                RfSignalGenerator.IRfSignalGeneratorSetFrequency(frequency);
            }
            // The same level is applied again by SetDownlinkLevel, which issues only this
            // amplitude call.
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", "Initializing RF signal generator has completed.", TraceEventType.Information);
        }

        /// <summary>
        /// Fills factor with the correction stored for the model, signal, band, direction, channel
        /// and chain name. The channel arrives as text and is parsed with Convert.ToInt32, so a
        /// non-numeric string throws FormatException before any lookup happens.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel,ZendaZa.RfDirection rfDirection,RecommendedRadioAllocation.RfChainType rxPath, ref double factor)
        {
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel),rxPath.ToString());

            Testapplication.Logger.LogMessage(logEquipName, "Loaded cal factor :", factor.ToString(), TraceEventType.Information);
        }

        /// <summary>
        /// Switches only the generator RF output off; nothing is sent to the device.
        /// </summary>
        public override void DisableRfGenerator()
        {
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", "Disabling RF signal generator...", TraceEventType.Information);
            RfSignalGenerator.IRfSignalGeneratorSetRfOutputOff();
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", "Disabling RF signal generator has completed.", TraceEventType.Information);
        }

        /// <summary>
        /// Issues only the amplitude command, so it can change the level between measurements
        /// without repeating the frequency and cal factor setup done in InitRfGenerator.
        /// </summary>
        public override void SetDownlinkLevel()
        {
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", String.Format("Setting RF signal generator downlink level to {0}dBm...", parameters.DownlinkLevel), TraceEventType.Information);
            RfSignalGenerator.IRfSignalGeneratorSetAmplitudeOutputPower(parameters.DownlinkLevel);
            Testapplication.Logger.LogMessage(logEquipName, "RfGenerator", "Setting RF signal generator downlink level has completed.", TraceEventType.Information);
        }

        /// <summary>
        /// Has two branches. For NR signals, each requested chain gets its own RadioConfig entry,
        /// and the generator is retuned to the device's reported center frequency. For other
        /// signals, one RadioConfig entry is built, and its primary or diversity fields are filled
        /// from the chain under test. In both branches the allocation command must execute before
        /// the radio config is built, because the config copies values that the allocation
        /// returned.
        /// </summary>
        public override void EnableModule()
        {
            if (parameters.Signal == SignalType.Nr5g_A || parameters.Signal == SignalType.Nr5g_B)
            {
                Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Getting RF path info to use such as RF device, signal path and antenna path to use; this is based on given RF scenario to test (signal type, band, channel, etc.).", TraceEventType.Information);

                // Clearing stops entries from an earlier call being sent again and keeps the
                // stored entry fields pointing only at freshly added entries.
                RecommendedRadioAllocationCmd.Properties.Clear();

                RecommendedRadioAllocation.PropertyCollection aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                // NR requests always use Nr5g_B as the signal, even when parameters.Signal is
                // Nr5g_A.
                aproPropertyCollection.Signal = SignalType.Nr5g_B;
                aproPropertyCollection.CarrierIndex = 0;
                aproPropertyCollection.Band = parameters.RfBand;
                aproPropertyCollection.Channel = (uint)parameters.RxChannel;

                aproPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                aproPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.Main;
                aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxPath;
                // Kept so the values filled in by Execute can be copied into the radio config
                // below and reused by MeasureSignal.
                RecommendedRadioAllocationPrimaryRxProperties = aproPropertyCollection;


                // For NR the diversity chain is always requested, whatever DutReceiverPath is.
                aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                aproPropertyCollection.Signal = SignalType.Nr5g_B;
                aproPropertyCollection.CarrierIndex = 0;
                aproPropertyCollection.Band = parameters.RfBand;
                aproPropertyCollection.Channel = (uint)parameters.RxChannel;

                aproPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                aproPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.Diversity;
                aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxDiversityPath;
                RecommendedRadioAllocationDiversityRxProperties = aproPropertyCollection;

                // The two extra chains are requested only when ChainIndex2 or ChainIndex3 is under
                // test, so the request carries two entries for Main or Diversity and four
                // otherwise.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex2 || parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex3)
                {
 
                    aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                    aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                    aproPropertyCollection.Signal = SignalType.Nr5g_B;
                    aproPropertyCollection.CarrierIndex = 0;
                    aproPropertyCollection.Band = parameters.RfBand;
                    aproPropertyCollection.Channel = (uint)parameters.RxChannel;

                    aproPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                    aproPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                    aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                    aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.ChainIndex2;
                    aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                    aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxDiversityPath;
                    RecommendedRadioAllocationHORxD1RxProperties = aproPropertyCollection;

                    aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                    aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                    aproPropertyCollection.Signal = SignalType.Nr5g_B;
                    aproPropertyCollection.CarrierIndex = 0;
                    aproPropertyCollection.Band = parameters.RfBand;
                    aproPropertyCollection.Channel = (uint)parameters.RxChannel;

                    aproPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                    aproPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                    aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                    aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.ChainIndex3;
                    aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                    aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxDiversityPath;
                    RecommendedRadioAllocationHORxD2RxProperties = aproPropertyCollection;
                
                }

                // All entries go out in one exchange; afterwards the stored entry objects are read
                // for what the device assigned.
                RecommendedRadioAllocationCmd.Execute(devicePortNumber, deviceInterfaceType);
                // A zero or negative delay skips the wait entirely.
                if (parameters.DelayAfterRecommendedRadioAllocationCommand > 0)
                {
                    testapplication.WaitMonitor.Wait(parameters.DelayAfterRecommendedRadioAllocationCommand, "Wait after recommended radio allocation command.");
                }

                Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Configuring DUT RF Rx path, technology, band and channel to test on...", TraceEventType.Information);
                RadioConfig.PropertyCollection rcPropertyCollection = null;

                // Technology uses parameters.Signal, so the configured NR variant is sent here
                // even though the allocation entries used Nr5g_B.
                RadioConfigCmd.Properties.Clear();
                RadioConfigCmd.Technology = parameters.Signal;
                RadioConfigCmd.SubscriptionId = FtmRfTestCommand.SubscriptionIdType.Sub0;

                //primary Rx path
                rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                // The main chain's device and signal path are taken as returned by the allocation
                // command.
                rcPropertyCollection.RxCarrierIndex = RecommendedRadioAllocationPrimaryRxProperties.CarrierIndex;
                rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationPrimaryRxProperties.RfmDevice;
                rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationPrimaryRxProperties.SignalPath;
                // With Use_RRA_CommandResponse the antenna path returned by the allocation is
                // used; any other setting is converted by RadioConfig.ToAntennaPath and takes its
                // place.
                if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                {
                    rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationPrimaryRxProperties.AntennaPath;
                }
                else
                {
                    rcPropertyCollection.PrimaryAntennaPath = (long)RadioConfig.ToAntennaPath(parameters.PrimaryAntennaPath);
                }
                rcPropertyCollection.Band = parameters.RfBand;
                rcPropertyCollection.Channel = (uint)parameters.RxChannel;
                rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                rcPropertyCollection.SubTechnology = 0; //PDC_1_0_0
                rcPropertyCollection.SubframSymbolConfigaration = 0; //SUBFRAM_SYMBOL_CONFIG_1DL_3UL_10MIXED_CYCLE_ZERO_OFFSET

                rcPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                Testapplication.Logger.LogMessage(logEquipName, "Config path", String.Format("rcPropertyCollection.SubCarrierSpacing ={0}." +
                    "rcPropertyCollection.Bandwidth5G = {1}", rcPropertyCollection.SubCarrierSpacing, rcPropertyCollection.Bandwidth5G), TraceEventType.Information);
                //? why there is a tx offset: its a single pll to shared between rx and tx
                rcPropertyCollection.RxTxOffset = 0;

                // PLL ids are copied only when FTM_RF_VERIFICATION_VERSION is non-empty; the
                // property is read with .Length directly, so it must not be null. The same rule
                // repeats for every chain below.
                if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                {
                         rcPropertyCollection.PLLID = RecommendedRadioAllocationPrimaryRxProperties.PLLID;
                }
                //diversity Rx path
                rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                // The diversity chain gets its own entry, with its allocation values placed in
                // that entry's primary fields.
                rcPropertyCollection.RxCarrierIndex = RecommendedRadioAllocationDiversityRxProperties.CarrierIndex;
                rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationDiversityRxProperties.RfmDevice;
                rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationDiversityRxProperties.SignalPath;
                // Whether the allocation antenna path is used here depends on PrimaryAntennaPath,
                // while the override value comes from DiversityAntennaPath.
                if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                {
                    rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationDiversityRxProperties.AntennaPath;
                }
                else
                {
                    rcPropertyCollection.PrimaryAntennaPath = (long)RadioConfig.ToAntennaPath(parameters.DiversityAntennaPath);

                }
                rcPropertyCollection.Band = parameters.RfBand;
                rcPropertyCollection.Channel = (uint)parameters.RxChannel;
                rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                rcPropertyCollection.SubTechnology = 0; //PDC_1_0_0
                rcPropertyCollection.SubframSymbolConfigaration = 0; //SUBFRAM_SYMBOL_CONFIG_1DL_3UL_10MIXED_CYCLE_ZERO_OFFSET

                rcPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;
                rcPropertyCollection.RxTxOffset = 0;
               
                if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                {
                    rcPropertyCollection.PLLID = RecommendedRadioAllocationDiversityRxProperties.PLLID;
                }

                // Mirrors the allocation condition above, so the ChainIndex2 and ChainIndex3 entry
                // fields are only read here when they were set in this call.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex2 || parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex3)
                {
                    //ChainIndex2 Rx path
                    rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                    rcPropertyCollection.RxCarrierIndex = RecommendedRadioAllocationHORxD1RxProperties.CarrierIndex;
                    rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationHORxD1RxProperties.RfmDevice;
                    rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationHORxD1RxProperties.SignalPath;
                    // Here both the choice and the override value come from PrimaryAntennaPath.
                    if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                    {
                        rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationHORxD1RxProperties.AntennaPath;
                    }
                    else
                    {
                        rcPropertyCollection.PrimaryAntennaPath = (long)RadioConfig.ToAntennaPath(parameters.PrimaryAntennaPath);
                    }
                    rcPropertyCollection.Band = parameters.RfBand;
                    rcPropertyCollection.Channel = (uint)parameters.RxChannel;
                    rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                    rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                    rcPropertyCollection.SubTechnology = 0; //PDC_1_0_0
                    rcPropertyCollection.SubframSymbolConfigaration = 0; //SUBFRAM_SYMBOL_CONFIG_1DL_3UL_10MIXED_CYCLE_ZERO_OFFSET

                    rcPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;
                    rcPropertyCollection.RxTxOffset = 0;

                    if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                    {
                        rcPropertyCollection.PLLID = RecommendedRadioAllocationHORxD1RxProperties.PLLID;
                    }

                    //ChainIndex3 Rx path
                    rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                    rcPropertyCollection.RxCarrierIndex = RecommendedRadioAllocationHORxD2RxProperties.CarrierIndex;
                    rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationHORxD2RxProperties.RfmDevice;
                    rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationHORxD2RxProperties.SignalPath;
                    if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                    {
                        rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationHORxD2RxProperties.AntennaPath;
                    }
                    else
                    {
                        rcPropertyCollection.PrimaryAntennaPath = (long)RadioConfig.ToAntennaPath(parameters.PrimaryAntennaPath);

                    }

                    rcPropertyCollection.Band = parameters.RfBand;
                    rcPropertyCollection.Channel = (uint)parameters.RxChannel;
                    rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                    rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                    rcPropertyCollection.SubTechnology = 0; //PDC_1_0_0
                    rcPropertyCollection.SubframSymbolConfigaration = 0; //SUBFRAM_SYMBOL_CONFIG_1DL_3UL_10MIXED_CYCLE_ZERO_OFFSET

                    rcPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;
                    rcPropertyCollection.RxTxOffset = 0;

                    if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                    {
                        rcPropertyCollection.PLLID = RecommendedRadioAllocationHORxD2RxProperties.PLLID;
                    }
                
                }
                // Sends two or four entries in one exchange, matching the number of allocation
                // entries requested.
                RadioConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
                // After the branches above, rcPropertyCollection holds the last entry added: the
                // diversity entry when two were sent, or the ChainIndex3 entry when four were
                // sent. Its CenterFrequency is the one read after Execute.
                Testapplication.Logger.LogMessage(logEquipName, "EnableModule", String.Format("Getting RF path info: CenterFreqency from phone is {0}.And set TS frequency",rcPropertyCollection.CenterFrequency.Value), TraceEventType.Information);
                // The reported center is divided by 1000 before FreqOffset is added; for example,
                // 3500000 with an offset of 0 gives 3500. The result is stored in parameters,
                // which InitRfGenerator reads for NR signals.
                parameters.NR5G_RxFrequency = ((double)rcPropertyCollection.CenterFrequency.Value / 1000) + parameters.FreqOffset;

                // Retunes the generator at once so it matches the device without another
                // InitRfGenerator call.
                RfSignalGenerator.IRfSignalGeneratorSetFrequency(parameters.NR5G_RxFrequency);

                if (parameters.DelayAfterDutSetup > 0)
                {
                    testapplication.WaitMonitor.Wait(parameters.DelayAfterDutSetup, "Wait after finished setting up the DUT.");
                }

            }
            else
            {
                Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Getting RF path info to use such as RF device, signal path and antenna path to use; this is based on given RF scenario to test (signal type, band, channel, etc.).", TraceEventType.Information);

                // Non-NR branch: allocation entries are requested here, but only one RadioConfig
                // entry is built from them later.
                RecommendedRadioAllocationCmd.Properties.Clear();

                RecommendedRadioAllocation.PropertyCollection aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                // The allocation signal comes from parameters.SignalType, while the branch choice
                // and the RadioConfig technology use parameters.Signal.
                aproPropertyCollection.Signal = parameters.SignalType;
                aproPropertyCollection.CarrierIndex = 0;
                aproPropertyCollection.Band = parameters.RfBand;
                aproPropertyCollection.Channel = (uint)parameters.RxChannel;
                // Bandwidth is sent only for LTE FDD and TDD; other technologies leave it unset.
                if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
                {
                    aproPropertyCollection.Bandwidth = parameters.SignalBandwidth;
                }

                aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.Main;
                aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxPath;
                RecommendedRadioAllocationPrimaryRxProperties = aproPropertyCollection;

                // The diversity chain is requested when it is under test and also when ChainIndex2
                // or ChainIndex3 is under test; for Main only one entry is sent.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.Diversity || parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex2 || parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex3)
                {
                    aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                    aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                    aproPropertyCollection.Signal = parameters.SignalType;
                    aproPropertyCollection.CarrierIndex = 0;
                    aproPropertyCollection.Band = parameters.RfBand;
                    aproPropertyCollection.Channel = (uint)parameters.RxChannel;
                    if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
                    {
                        aproPropertyCollection.Bandwidth = parameters.SignalBandwidth;
                    }
                    aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                    aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.Diversity;
                    // Only a Diversity test requests this chain as FtmDiversity/RxDiversityPath;
                    // for ChainIndex2 and ChainIndex3 it is requested as FtmRrc/RxPath, like the
                    // higher-order chains.
                    if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.Diversity)
                    {
                        aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmDiversity;
                        aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxDiversityPath;
                    }
                    else
                    {
                        aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                        aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxPath;
                    }
                    RecommendedRadioAllocationDiversityRxProperties = aproPropertyCollection;
                }

                // Both higher-order chains are requested whichever of the two is under test, so
                // the totals are 1 entry for Main, 2 for Diversity and 4 for ChainIndex2 or
                // ChainIndex3.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex2 || parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex3)
                {
                    aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                    aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                    aproPropertyCollection.Signal = parameters.SignalType;
                    aproPropertyCollection.CarrierIndex = 0;
                    aproPropertyCollection.Band = parameters.RfBand;
                    aproPropertyCollection.Channel = (uint)parameters.RxChannel;
                    if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
                    {
                        aproPropertyCollection.Bandwidth = parameters.SignalBandwidth;
                    }
                    aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                    aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.ChainIndex2;
                    aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                    aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxPath;
                    RecommendedRadioAllocationHORxD1RxProperties = aproPropertyCollection;

                    aproPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                    aproPropertyCollection.SubscriptionIndex = FtmRfTestCommand.SubscriptionIdType.Sub0;
                    aproPropertyCollection.Signal = parameters.SignalType;
                    aproPropertyCollection.CarrierIndex = 0;
                    aproPropertyCollection.Band = parameters.RfBand;
                    aproPropertyCollection.Channel = (uint)parameters.RxChannel;
                    if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
                    {
                        aproPropertyCollection.Bandwidth = parameters.SignalBandwidth;
                    }
                    aproPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Rx;
                    aproPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.ChainIndex3;
                    aproPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.FtmRrc;
                    aproPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxPath;
                    RecommendedRadioAllocationHORxD2RxProperties = aproPropertyCollection;
                }
                RecommendedRadioAllocationCmd.Execute(devicePortNumber, deviceInterfaceType); 
                if(parameters.DelayAfterRecommendedRadioAllocationCommand > 0)
                {
                    testapplication.WaitMonitor.Wait(parameters.DelayAfterRecommendedRadioAllocationCommand, "Wait after recommended radio allocation command.");
                }



                Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Configuring DUT RF Rx path, technology, band and channel to test on...", TraceEventType.Information);
                RadioConfig.PropertyCollection rcPropertyCollection = null;

                RadioConfigCmd.Properties.Clear();
                RadioConfigCmd.Technology = parameters.Signal;
                RadioConfigCmd.SubscriptionId = FtmRfTestCommand.SubscriptionIdType.Sub0;
                // A single entry starts from the main chain's values, and the path-specific blocks
                // below amend it.
                rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                rcPropertyCollection.RxCarrierIndex = RecommendedRadioAllocationPrimaryRxProperties.CarrierIndex;
                rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationPrimaryRxProperties.RfmDevice;
                rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationPrimaryRxProperties.SignalPath;
                if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                {
                    rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationPrimaryRxProperties.AntennaPath;
                }
                else
                {
                        rcPropertyCollection.PrimaryAntennaPath = (long)RadioConfig.ToAntennaPath(parameters.PrimaryAntennaPath);
                }
                // When testing Diversity, the main chain stays in the primary fields and the
                // diversity chain fills the diversity fields of the same entry.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.Diversity)
                {
                    rcPropertyCollection.DiversityRfmDevice = RecommendedRadioAllocationDiversityRxProperties.RfmDevice;
                    rcPropertyCollection.DiversitySignalPath = RecommendedRadioAllocationDiversityRxProperties.SignalPath;
                    // For the diversity fields, both the choice and the override value come from
                    // DiversityAntennaPath.
                    if (parameters.DiversityAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                    {
                        rcPropertyCollection.DiversityAntennaPath = RecommendedRadioAllocationDiversityRxProperties.AntennaPath;
                    }
                    else
                    {
                        rcPropertyCollection.DiversityAntennaPath = (long)RadioConfig.ToAntennaPath(parameters.DiversityAntennaPath);
                    }
                    if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                    {
                        rcPropertyCollection.DiversityPLLID = RecommendedRadioAllocationDiversityRxProperties.PLLID;
                    }
                }

                // For ChainIndex2, the primary device, signal path and antenna path set above are
                // replaced by the ChainIndex2 allocation values; RxCarrierIndex stays as the main
                // chain's.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex2)
                {
                    rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationHORxD1RxProperties.RfmDevice;
                    rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationHORxD1RxProperties.SignalPath;
                    if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                    {
                        rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationHORxD1RxProperties.AntennaPath;
                    }
                    else
                    {
                        rcPropertyCollection.PrimaryAntennaPath = (long) RadioConfig.ToAntennaPath(parameters.PrimaryAntennaPath);
                    }
                    if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                    {
                        rcPropertyCollection.PLLID = RecommendedRadioAllocationHORxD1RxProperties.PLLID;
                    }
                }

                // For ChainIndex3, the primary fields are replaced in the same way, using the
                // ChainIndex3 allocation values.
                if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex3)
                {
                    rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationHORxD2RxProperties.RfmDevice;
                    rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationHORxD2RxProperties.SignalPath;
                    if (parameters.PrimaryAntennaPath == FtmRfTestCommand.AntennaPathType.Use_RRA_CommandResponse)
                    {
                        rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationHORxD2RxProperties.AntennaPath;
                    }
                    else
                    {
                        rcPropertyCollection.PrimaryAntennaPath = (long) RadioConfig.ToAntennaPath(parameters.PrimaryAntennaPath);
                    }
                    if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                    {
                        rcPropertyCollection.PLLID = RecommendedRadioAllocationHORxD2RxProperties.PLLID;
                    }
                }
                
                // Band and channel are the same for whichever chain ended up in the primary
                // fields.
                rcPropertyCollection.Band = parameters.RfBand;
                rcPropertyCollection.Channel = (uint)parameters.RxChannel;
                // ContinuousModeFull is set only for these technologies; for others the entry
                // keeps its own default.
                if (parameters.SignalType == SignalType.LTE_TDD || parameters.SignalType == SignalType.TD_SCDMA || parameters.SignalType == SignalType.TD_SCDMA || parameters.SignalType == SignalType.GSM)

                {
                    rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                }
                // Bandwidth is set only for LTE, matching the bandwidth sent in the allocation
                // request.
                if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
                {
                    rcPropertyCollection.Bandwidth = parameters.SignalBandwidth;
                }
                // This branch runs only when parameters.Signal is not NR, so Bandwidth5G is set
                // here only if parameters.SignalType names an NR variant while Signal does not.
                if (parameters.SignalType == SignalType.Nr5g_A || parameters.SignalType == SignalType.Nr5g_B)
                {
                    rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                }
                // This runs after the chain-specific blocks, so whenever the version string is
                // non-empty the entry's PLLID ends up as the main chain's value for every tested
                // path.
                if (this.parameters.FTM_RF_VERIFICATION_VERSION.Length > 0)
                {
                    rcPropertyCollection.PLLID = RecommendedRadioAllocationPrimaryRxProperties.PLLID;
                }

                // Unlike the NR branch, the generator frequency is not changed here; it stays as
                // InitRfGenerator set it from the channel table.
                RadioConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
                if (parameters.DelayAfterDutSetup > 0)
                {
                    testapplication.WaitMonitor.Wait(parameters.DelayAfterDutSetup, "Wait after finished setting up the DUT.");
                }

            }
           

        }

        /// <summary>
        /// Sends a RadioConfig with the same technology and subscription but no property entries,
        /// which the log text describes as disabling the receiver module. The stored allocation
        /// entries are left in place.
        /// </summary>
        public override void DisableModule()
        {
            Testapplication.Logger.LogMessage(logEquipName, "DisableModule", "Disabling the receiver module (RFM device)...", TraceEventType.Information);

            RadioConfigCmd.Properties.Clear();
            RadioConfigCmd.Technology = parameters.Signal;
            RadioConfigCmd.SubscriptionId = FtmRfTestCommand.SubscriptionIdType.Sub0;
            RadioConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
        }

        /// <summary>
        /// Device setup consists only of EnableModule, so the allocation entries MeasureSignal
        /// needs are set here.
        /// </summary>
        public override void SetupDeviceReceiver()
        {
            EnableModule();
        }

        /// <summary>
        /// Builds one RxMeasure entry for the chain under test and repeats the command until
        /// MeasureProcess has enough readings. In characterization sweeps it also corrects the
        /// expected level and repeats when the result is out of range. It then optionally reads RF
        /// front-end registers, stores the optional results, and returns the final received power.
        /// </summary>
        public override double MeasureSignal()
        {

            // Only CharacterizationSweep turns on the range checks; in every other mode the outer
            // loop below runs exactly once.
            bool isVectorOptimizationSweep  = false;
            if (parameters.OperatingMode == RadiatedRxParameters.operatingMode.CharacterizationSweep)
            {
                isVectorOptimizationSweep = true;
            }
            
            // The processing settings come from parameters.MeasureProcessRxSignal, and this
            // instance decides when enough readings have been fed to it.
            MeasureProcessing.MeasureProcess measureProcess = new MeasureProcessing.MeasureProcess(parameters.MeasureProcessRxSignal);


            RxMeasure.PropertyCollection rxmPropertyCollection = null;
            // Taken from the main allocation entry, so calling this before EnableModule has set
            // that field throws NullReferenceException.
            RxMeasureCmd.SubscriptionId = this.RecommendedRadioAllocationPrimaryRxProperties.SubscriptionIndex;
            RxMeasureCmd.Technology = parameters.SignalType;
            RxMeasureCmd.Properties.Clear();

            rxmPropertyCollection = RxMeasureCmd.AddPropertyCollection();

            // Carrier index 0 matches the carrier index requested in every allocation entry.
            rxmPropertyCollection.RxCarrierIndex = 0;

            // At most one of these four checks matches; if DutReceiverPath has any other value,
            // RfmDevice and SignalPath are left unset.
            if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.Main)
            {
                rxmPropertyCollection.RfmDevice = RecommendedRadioAllocationPrimaryRxProperties.RfmDevice;
                rxmPropertyCollection.SignalPath = RecommendedRadioAllocationPrimaryRxProperties.SignalPath;
            }

            if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.Diversity)
            {
                rxmPropertyCollection.RfmDevice = RecommendedRadioAllocationDiversityRxProperties.RfmDevice;
                rxmPropertyCollection.SignalPath = RecommendedRadioAllocationDiversityRxProperties.SignalPath;
            }

            if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex2)
            {
                rxmPropertyCollection.RfmDevice = RecommendedRadioAllocationHORxD1RxProperties.RfmDevice;
                rxmPropertyCollection.SignalPath = RecommendedRadioAllocationHORxD1RxProperties.SignalPath;
            }

            if (parameters.DutReceiverPath == RecommendedRadioAllocation.RfChainType.ChainIndex3)
            {
                rxmPropertyCollection.RfmDevice = RecommendedRadioAllocationHORxD2RxProperties.RfmDevice;
                rxmPropertyCollection.SignalPath = RecommendedRadioAllocationHORxD2RxProperties.SignalPath;
            }

            // The first expected level is the generator's downlink level; in sweep mode it may be
            // replaced on later passes.
            rxmPropertyCollection.ExpectedRxAgc = parameters.DownlinkLevel;

            rxmPropertyCollection.MeasureRxAgc = FtmRfTestCommand.MeasurementOnState.On;

            // Each optional result is requested from the device only when its parameter is Yes,
            // and the same flags decide below whether the result is stored.
            if (parameters.MeasureRxSensitivity == YesNoParameter.Yes)
            {
                rxmPropertyCollection.MeasureEstimatedSensitivity = FtmRfTestCommand.MeasurementOnState.On;
            }

            if (parameters.ReportRxLnaGainState == YesNoParameter.Yes)
            {
                rxmPropertyCollection.ReportLnaGainState = FtmRfTestCommand.MeasurementOnState.On;
            }
            if (parameters.MeasureRxPeakFrequency == YesNoParameter.Yes)
            {
                rxmPropertyCollection.MeasurePeakFrequency = FtmRfTestCommand.MeasurementOnState.On;
            }
            // The override gain state is sent as a long; with No, the device chooses the state
            // itself.
            if (parameters.OverrideRxLnaGainState == YesNoParameter.Yes)
            {
                rxmPropertyCollection.OverrideLnaGainState = (long)parameters.RxLnaGainState;
            }

            // Counts outer passes and is checked after each pass, so the first pass is number 1.
            int measureAttempt = 0;
            int maxAttempts = 3; //(so if maxAttempts=3, it will attempt to measure a total of 4 times)
            // -1 means under-range, 1 means over-range and 0 means in range. It starts at 0 and is
            // changed only in sweep mode, which is why non-sweep runs exit after one pass.
            int powerDifferenceBetweenRxMeasurementAndDownlinkLevel = 0;

            // The outer loop repeats only while the last sweep pass was out of range, fewer than
            // four passes have run, and the new expected level lies within -120 to -20. For
            // example, an over-range reading of -15 sets the expected level to -15 and ends the
            // loop with that reading as the result.
            do
            {
                measureAttempt++;
                do
                {
                    // Each Execute yields one RxAgc reading, and the same MeasureProcess instance
                    // is fed on every pass, retries included.
                    RxMeasureCmd.Execute(devicePortNumber, deviceInterfaceType);
                    measureProcess.ProcessNextReading(rxmPropertyCollection.RxAgc);
                } while (measureProcess.MeasurementDone == false);

                if (isVectorOptimizationSweep)
                {
                    double finalRxAgc = measureProcess.FinalMeasurement;
                    double expectedRxAgc = (double)rxmPropertyCollection.ExpectedRxAgc;
                    // Under-range example: expected -60 and reading -95 differ by 35, which is
                    // more than 30, so the next pass expects -95; a NaN reading instead lowers the
                    // expectation by 10, from -60 to -70.
                    if (double.IsNaN(finalRxAgc) || ((expectedRxAgc - finalRxAgc) > 30))
                    {
                        //Under-range condition.Expected power level is much higher than RF measure.Retry measure with higher expected power.
                        Log("RxMeas", string.Format("Measurement is under-range because reading = {0:0.00}dBm, expected power = {1:0.00}dBm and downlink level = {2:0.00}dBm.  Attempt {3} out of {4}.",
                            finalRxAgc, expectedRxAgc, parameters.DownlinkLevel, measureAttempt, maxAttempts + 1), TraceEventType.Error);
                        powerDifferenceBetweenRxMeasurementAndDownlinkLevel = -1;//under-range
                        if (double.IsNaN(finalRxAgc))
                        {
                            rxmPropertyCollection.ExpectedRxAgc = expectedRxAgc - 10;
                        }
                        else
                        {
                            rxmPropertyCollection.ExpectedRxAgc = finalRxAgc;
                        }
                    }
                    else if ((expectedRxAgc - finalRxAgc) < -30)
                    {
                        //Over-range scenario. Measured higher power than expected.Retry measure with lower expected power.
                        Log("RxMeas",
                            string.Format("Measurement is over-range because reading = {0:0.00}dBm, expected power = {1:0.00}dBm and downlink level = {2:0.00}dBm.  Attempt {3} out of {4}.", finalRxAgc,
                                expectedRxAgc, parameters.DownlinkLevel, measureAttempt, maxAttempts + 1), TraceEventType.Error);
                        powerDifferenceBetweenRxMeasurementAndDownlinkLevel = 1; //overrange
                       
                        rxmPropertyCollection.ExpectedRxAgc = finalRxAgc;
                    }
                    else
                    {
                        //Measurement is correct.  Exit retry loop.
                        powerDifferenceBetweenRxMeasurementAndDownlinkLevel = 0;
                    }
                }
            } while (powerDifferenceBetweenRxMeasurementAndDownlinkLevel != 0 &&
                    measureAttempt <= maxAttempts &&
                    rxmPropertyCollection.ExpectedRxAgc >= -120 &&
                    rxmPropertyCollection.ExpectedRxAgc <= -20);

            //return the Rx measured power. Will be used to determine what to do with Rf Front-End switching states
            bool isFailedExpectedLimits = (measureProcess.FinalMeasurement < parameters.MeasuredSignalLevel.LowLimit || measureProcess.FinalMeasurement > parameters.MeasuredSignalLevel.HighLimit);
            // The limit check runs on the final value, and NaN compares false on both sides, so a
            // NaN result counts as passed. For example, limits of -100 to -40 with a reading of
            // -105 count as failed. The registers are read always, only on a failure, or only on a
            // pass, depending on the setting.
            if (parameters.WhenToReadRfFrontEndSwitchStates == WhenToDoAction.Always
                || (parameters.WhenToReadRfFrontEndSwitchStates == WhenToDoAction.OnFailedExpectedLimits && isFailedExpectedLimits)
                || (parameters.WhenToReadRfFrontEndSwitchStates == WhenToDoAction.OnPassedExpectedLimits && !isFailedExpectedLimits))
            {
                ReadRfFrontEndSwitchingState();
            }
            // These values come from the last Execute of the last pass.
            if (parameters.ReportRxLnaGainState == YesNoParameter.Yes)
            {
                ReportedLnaGainState = rxmPropertyCollection.LnaGainState;
            }
            if (parameters.MeasureRxSensitivity == YesNoParameter.Yes)
            {
                EstimatedRxSensitivity = rxmPropertyCollection.EstimatedSensitivity;
            }
            if (parameters.MeasureRxPeakFrequency == YesNoParameter.Yes)
            {
                RxCarrierPeakFrequency = rxmPropertyCollection.PeakFrequency;
            }
            // Stability is checked only after the optional results are stored and the front-end
            // registers are logged, so those are kept even when this throws.
            if (measureProcess.ReadingsUnstable)
            {
                throw new TestApplicationException(TestAppErrorCode.UnstableRecievedPower, "", TraceEventType.Error);
            }

            // Returns the last pass's final value, even when the retry loop ended because of the
            // attempt limit or the expected-level range.
            return measureProcess.FinalMeasurement;

        }
        /// <summary>
        /// Returns the configured path identifier unchanged.
        /// </summary>
        public override string RxPathUutString()
        {
            return parameters.RxPathIdentifier;
        }

        /// <summary>
        /// Reads one RFFE register for each configured channel, slave id and address triple, then
        /// logs all readings as a table.
        /// </summary>
        private void ReadRfFrontEndSwitchingState()
        {
            List<string> rffeRegisters = new List<string>();

            // One command object is reused for every read; only Channel, SlaveId and Address
            // change between executions.
            RffeReadWrite rwReg = new RffeReadWrite();
            rwReg.Action = RffeReadWrite.ActionType.Read;
            rwReg.Mode = RffeReadWrite.ModeType.Normal;
            rwReg.Speed = RffeReadWrite.SpeedType.Normal;
            // The three parameter lists are parallel, so any length mismatch throws before any
            // register is read; if all are empty, only the header lines are logged.
            if (parameters.RffeChannelsToRead.Length != parameters.RffeSlaveIdsToRead.Length ||
                parameters.RffeChannelsToRead.Length != parameters.RffeAddressesToRead.Length)
            {
                throw new TestApplicationException(TestAppErrorCode.TestParameterIsInvalid,
                                "Mismatch in number of values in comma delimited list of " +
                                "RFFE channels, slave IDs and addresses. " +
                                "All 3 lists must have same number of values.",
                                TraceEventType.Critical);
            }

            for (int i = 0; i < parameters.RffeChannelsToRead.Length; i++)
            {
                rwReg.Channel = parameters.RffeChannelsToRead[i]; //uint, required for read/write. Range: 0 to 4.
                rwReg.SlaveId = parameters.RffeSlaveIdsToRead[i]; //uint, required for read/write. Range: 0 to 15
                rwReg.Address = (UInt16)parameters.RffeAddressesToRead[i]; //Required for read/write. Range: 0 to 65535.
                rwReg.Execute(devicePortNumber, deviceInterfaceType);
                // ReadData is taken after Execute and each row is printed in hex with at least two
                // digits; for example, channel 1, slave 7, address 0x1C and data 0x3F gives 0x01,
                // 0x07, 0x1C and 0x3F separated by tabs.
                rffeRegisters.Add(String.Format("0x{0:X2}\t0x{1:X2}\t0x{2:X2}\t0x{3:X2}", rwReg.Channel, rwReg.SlaveId, rwReg.Address, rwReg.ReadData));
            }

            // Logging happens after all reads, so the header and rows appear together.
            Log("RF Front-End", "RF Front-End State:", TraceEventType.Information);
            Log("RF Front-End", "Channel\tSlaveID\tAddress\tReadValue", TraceEventType.Information);
            foreach (string register in rffeRegisters)
            {
                Log("RF Front-End", register, TraceEventType.Information);
            }
        }
    }
}
