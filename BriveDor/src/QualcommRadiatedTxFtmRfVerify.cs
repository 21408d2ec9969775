/*
 * Runs a radiated transmit power test in which a power meter measures a device that is driven
 * through factory test mode RF commands. InitRfAnalyzer prepares the meter with signal type, cal
 * factor, frequency and expected power. EnableModule asks the device for recommended Rx and Tx
 * paths, caches those allocations, and configures the radio with them. SetDutTxPowerLevel (via
 * TxOn) then enables transmit on the Tx carrier configured there, and MeasurePower reads the meter
 * until a MeasureProcess settles. The command objects and cached allocations are shared fields, so
 * EnableModule must run before SetDutTxPowerLevel, which indexes the radio config properties and
 * reads the cached Tx allocation.
 */
using System;
using System.Diagnostics;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using ZendaZa;
using MeasureProcessing;
using QualcommCommands;
using static QualcommCommands.FtmRfTestCommand;


namespace BriveDor
{
    public class QualcommRadiatedTxFtmRfVerify : RadiatedTx
    {
        /// <summary>
        /// Holds the same object passed to the constructor, not a copy; EnableModule writes
        /// NR5G_txFrequency back into it for NR5G signals.
        /// </summary>
        protected QualcommRadiatedTxFtmRfVerifyParameters parameters;
        /// <summary>
        /// Reused for every radio configuration; EnableModule and DisableModule clear its
        /// properties before each use, and SetDutTxPowerLevel reads its Technology, SubscriptionId
        /// and second property collection.
        /// </summary>
        protected RadioConfig RadioConfigCmd;
        /// <summary>
        /// Reused across calls; each EnableModule run clears it and adds exactly two collections,
        /// Rx first and then Tx.
        /// </summary>
        protected RecommendedRadioAllocation RecommendedRadioAllocationCmd;
        /// <summary>
        /// Points at the Tx request collection added to RecommendedRadioAllocationCmd; after
        /// Execute the code reads the device, signal path, antenna path and PLLID from it. It stays
        /// null until EnableModule runs.
        /// </summary>
        private RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationTxProperties;
        /// <summary>
        /// Points at the Rx request collection; its CarrierIndex also feeds the Tx carrier index in
        /// the radio config.
        /// </summary>
        private RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationRxProperties;
        private RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationDRxProperties;
        private RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationHORxD1Properties;
        private RecommendedRadioAllocation.PropertyCollection RecommendedRadioAllocationHORxD2Properties;
        /// <summary>
        /// Keeps the last transmit command so TxOff can resend it with the action switched to
        /// disable.
        /// </summary>
        protected TxControl TxControlCmd;

        /// <summary>
        /// Each command object is created once per test instance and rebuilt in place by the
        /// methods below.
        /// </summary>
        public QualcommRadiatedTxFtmRfVerify(QualcommRadiatedTxFtmRfVerifyParameters inputParameters) : base(inputParameters)
        {
            parameters = inputParameters;
            RadioConfigCmd = new RadioConfig();
            RecommendedRadioAllocationCmd = new RecommendedRadioAllocation();
            TxControlCmd = new TxControl();
        }

        public override void InitRfAnalyzer()
        {
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer", "Initializing the RF Analyzer/power meter...", TraceEventType.Information);

            string errMsg = string.Empty;
            // Sets the meter to a continuous wave signal type, whatever the test's signal type is.
            this.PowerMeter.PowerMeterSetSignalType(ZendaZa.SignalType.CW.ToString());

            // Loaded calfactor from Contents\UserAppData\CalTable folder 
            // I had to get calfactor here because PowerMeterSetBandAndCalFactor does not load cal from folder if setting
            // of cal value has not been done explicitly by calling "SetCalFactor()" function.
            double loadedCalfactor = double.MinValue;
            // Looks up the correction for the uplink direction on the default DUT Tx path; the
            // result replaces the double.MinValue starting value through the ref argument.
            LoadCalFactorForCurrentChannel(parameters.Signal, parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Uplink, rfCalTable.DefaultDutTxPath, ref loadedCalfactor);
            this.PowerMeter.PowerMeterSetBandAndCalFactor(parameters.Signal.ToString(), parameters.Band.ToString(), parameters.Channel.ToString(), ZendaZa.RfDirection.Uplink, loadedCalfactor);
            // The conversion also runs for NR5G signals even though that branch later ignores the
            // result, so an error here still stops an NR5G test.
            double channelFrequency = Conversion.ChannelToFrequency(parameters.Signal.ToString(), parameters.Band.ToString(), parameters.Channel, RfDirection.Uplink, out errMsg);

            // Any non-empty error message aborts the test as a critical invalid parameter before
            // the meter frequency is set.
            if (!string.IsNullOrEmpty(errMsg))
            {
                throw new TestApplicationException(TestAppErrorCode.InvalidParameterValue, errMsg,
                       TraceEventType.Critical);
            }
            // For NR5G the meter uses NR5G_txFrequency instead of the channel conversion;
            // EnableModule may later overwrite that value with the frequency the device reports.
            if (parameters.Signal == SignalType.Nr5g_A || parameters.Signal == SignalType.Nr5g_B)
            {
                PowerMeter.PowerMeterSetFrequency(parameters.NR5G_txFrequency);
            }
            else
            {
                PowerMeter.PowerMeterSetFrequency(channelFrequency);
            }
            
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "Expected power box setting = ", parameters.MeasuredPower.HighLimit.ToString(), TraceEventType.Information);
            this.PowerMeter.PowerMeterSetExpectedPower(parameters.MeasuredPower.HighLimit); // Note: NMA is still using HighLimit even if it's lower limit test

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "InitRfAnalyzer", "Initializing the RF Analyzer/power meter has completed.", TraceEventType.Stop);
        }

        /// <summary>
        /// Fetches the stored correction for the model, signal, band, direction, channel and path.
        /// The channel string goes through Convert.ToInt32, so a non-numeric channel throws a
        /// FormatException.
        /// </summary>
        private void LoadCalFactorForCurrentChannel(SignalType signalType, string band, string channel, ZendaZa.RfDirection rfDirection, string txOrRxPath, ref double factor)
        {
            factor = rfCalTable.LoadRfCorrections(strModel, signalType.ToString(), band, "", rfDirection, Convert.ToInt32(channel), txOrRxPath);
            Torlalio.Log.Info(TAG, "Loaded cal factor :" + factor);
        }

        /// <summary>
        /// Takes meter readings until the MeasureProcess reports done, then returns its final value
        /// rather than the last raw reading. The do-while loop always takes at least one reading.
        /// </summary>
        public override double MeasurePower()
        {
            double measuredPower = double.NaN;
            // A new MeasureProcess is built on each call, so readings from an earlier measurement
            // never carry over.
            MeasureProcess measureProcess = new MeasureProcess(parameters.MeasureProcessTxPower);
            do
            {
                measuredPower = this.PowerMeter.PowerMeterMeasureChannelPower();
                measureProcess.ProcessNextReading(measuredPower);
            }
            while (measureProcess.MeasurementDone == false);

            measuredPower = measureProcess.FinalMeasurement;
            // Instability is checked only after the loop finishes, and it throws even though a
            // final value exists.
            if (measureProcess.ReadingsUnstable == true)
            {
                throw new TestApplicationException(TestAppErrorCode.PowerMeasurementIsUnstable, "Power measurement is unstable", TraceEventType.Error);
            }
            return measuredPower;
        }

        /// <summary>
        /// Has two branches with the same shape: request Rx and Tx allocations in one command, then
        /// send a radio config whose first collection is Rx and second is Tx. That order matters
        /// because SetDutTxPowerLevel reads the Tx carrier index from index 1. The NR5G branch
        /// returns early after it updates the meter frequency.
        /// </summary>
        public override void EnableModule()
        {
            // Get a recommended RF path to use as part of "Enabling module"

            // Let's find a RF path which can work for the given RF scenario to test with.

            if (parameters.Signal == SignalType.Nr5g_A || parameters.Signal == SignalType.Nr5g_B)
            {
                //New method added: Need to get the path when DUT is not booting up
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Getting RF path info to use such as RF device, signal path and antenna path to use; this is based on given RF scenario to test (signal type, band, channel, etc.).", TraceEventType.Information);

                RecommendedRadioAllocation.PropertyCollection radioAllocationPropertyCollection = null;

                // Clearing prevents collections from an earlier EnableModule call from being sent
                // again with this request.
                RecommendedRadioAllocationCmd.Properties.Clear();

                radioAllocationPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                radioAllocationPropertyCollection.SubscriptionIndex = SubscriptionIdType.Sub0;

                // The request signal is fixed to Nr5g_B for both Nr5g_A and Nr5g_B tests.
                radioAllocationPropertyCollection.Signal = ZendaZa.SignalType.Nr5g_B;
                radioAllocationPropertyCollection.CarrierIndex = 0;
                radioAllocationPropertyCollection.Band = parameters.RfBand;
                // Convert.ToUInt32 throws on negative or non-numeric channel values.
                radioAllocationPropertyCollection.Channel = Convert.ToUInt32(parameters.RxChannel);
                radioAllocationPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                radioAllocationPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                // The first collection asks for the recommended main chain allocation at initial
                // allocation; the Rx cached reference points at it.
                radioAllocationPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.RecommendedAllocation;
                radioAllocationPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.Main;
                radioAllocationPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.InitialAllocation;
                radioAllocationPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxResource;

                RecommendedRadioAllocationRxProperties = radioAllocationPropertyCollection;

                radioAllocationPropertyCollection = RecommendedRadioAllocationCmd.AddPropertyCollection();
                radioAllocationPropertyCollection.SubscriptionIndex = SubscriptionIdType.Sub0;

                radioAllocationPropertyCollection.Signal = ZendaZa.SignalType.Nr5g_B;
                radioAllocationPropertyCollection.CarrierIndex = 0;
                radioAllocationPropertyCollection.Band = parameters.RfBand;
                radioAllocationPropertyCollection.Channel = Convert.ToUInt32(parameters.TxChannel);

                radioAllocationPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                radioAllocationPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace;

                // The second collection uses the Tx indicator but keeps the same resource type,
                // carrier index 0 and main chain as the Rx one.
                radioAllocationPropertyCollection.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Tx;
                radioAllocationPropertyCollection.ChainIndex = RecommendedRadioAllocation.RfChainType.Main;
                radioAllocationPropertyCollection.ReasonType = RecommendedRadioAllocation.ReasonType.InitialAllocation;
                radioAllocationPropertyCollection.ResourceType = RecommendedRadioAllocation.ResourceType.RxResource;


                RecommendedRadioAllocationTxProperties = radioAllocationPropertyCollection;

                // A single Execute sends both collections; the cached references are read
                // afterwards to build the radio config.
                RecommendedRadioAllocationCmd.Execute(devicePortNumber, deviceInterfaceType);

                // Now that we have the test path info to use let's configure the DUT to use this path. In RF testing, DUT "device and phone" should always be TEST MODE!
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Configuring DUT RF Tx path, technology, band and channel to test on...", TraceEventType.Information);

                RadioConfig.PropertyCollection rcPropertyCollection = null;

                RadioConfigCmd.Properties.Clear();
                // The radio config technology is fixed to Nr5g_A in this branch, and
                // SetDutTxPowerLevel later copies it into TxControlCmd.
                RadioConfigCmd.Technology = SignalType.Nr5g_A;
                RadioConfigCmd.SubscriptionId = SubscriptionIdType.Sub0;


                rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                // This first radio config collection describes the Rx side, using the device and
                // signal path that the Rx allocation returned.
                rcPropertyCollection.RxCarrierIndex = RecommendedRadioAllocationRxProperties.CarrierIndex;
                rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationRxProperties.RfmDevice;
                rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationRxProperties.SignalPath;
                // A configured antenna path overrides the recommendation. Only when its integer
                // value equals DoNotUseAntennaPath is the device's recommended antenna path used.
                if ((int)parameters.AntennaPath == RadioConfig.DoNotUseAntennaPath)
                {
                    rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationRxProperties.AntennaPath;
                }
                else
                {
                    rcPropertyCollection.PrimaryAntennaPath = Convert.ToInt64(RadioConfig.ToAntennaPath(parameters.AntennaPath));
                }

                rcPropertyCollection.Band = parameters.RfBand;
                rcPropertyCollection.Channel = Convert.ToUInt32(parameters.RxChannel);
                // 5G RadioConfig definition of Continous mode need RfTestMode == 4 but already got rf path above, default is continous mode
                rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                // only BW parameter defined in radioconfig, therefore not use LTE path reference above with Bw setting
                rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                // hard code here
                rcPropertyCollection.SubTechnology = 0;
                // Sub-technology and symbol configuration are both sent as 0 for every NR5G test.
                rcPropertyCollection.SubframSymbolConfigaration = 0;
                rcPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace; ;


                // Rx/Tx offset is sent as 0.
                rcPropertyCollection.RxTxOffset = 0;

                // PLLID is copied only when a verification version string is set. A null string
                // here would throw a NullReferenceException rather than skip the copy.
                if (parameters.FTM_RF_VERIFICATION_VERSION.Length != 0)
                {
                    rcPropertyCollection.PLLID = RecommendedRadioAllocationRxProperties.PLLID;
                }


                // Tx one
                rcPropertyCollection = RadioConfigCmd.AddPropertyCollection();
                // The Tx carrier index is taken from the Rx allocation's CarrierIndex, which the
                // request set to 0 for both sides.
                rcPropertyCollection.TxCarrierIndex = RecommendedRadioAllocationRxProperties.CarrierIndex;
                rcPropertyCollection.PrimaryRfmDevice = RecommendedRadioAllocationTxProperties.RfmDevice;
                rcPropertyCollection.PrimarySignalPath = RecommendedRadioAllocationTxProperties.SignalPath;
                if ((int)parameters.AntennaPath == RadioConfig.DoNotUseAntennaPath)
                {
                    rcPropertyCollection.PrimaryAntennaPath = RecommendedRadioAllocationTxProperties.AntennaPath;
                }
                else
                {
                    rcPropertyCollection.PrimaryAntennaPath = Convert.ToInt64(RadioConfig.ToAntennaPath(parameters.AntennaPath));
                }

                rcPropertyCollection.Band = parameters.RfBand;
                rcPropertyCollection.Channel = Convert.ToUInt32(parameters.TxChannel);
                // 5G RadioConfig definition of Continous mode need RfTestMode == 4 but already got rf path above, default is continous mode
                rcPropertyCollection.ContinuousMode = FtmRfTestCommand.ContinuousModeType.ContinuousModeFull;
                // only BW parameter defined in radioconfig, therefore not use LTE path reference above with Bw setting
                rcPropertyCollection.Bandwidth5G = parameters.SignalBandwidth5G;
                rcPropertyCollection.SubCarrierSpacing = parameters.SignalSubCarrierSpace; ;
                // hard code here
                rcPropertyCollection.SubTechnology = 0;
                rcPropertyCollection.SubframSymbolConfigaration = 0;

                // Logs the spacing and bandwidth actually placed on the Tx collection, to check
                // the parameters that were passed through.
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "Config path", string.Format("rcPropertyCollection.SubCarrierSpacing ={0}." + "rcPropertyCollection.Bandwidth5G = {1}", rcPropertyCollection.SubCarrierSpacing, rcPropertyCollection.Bandwidth5G), TraceEventType.Information);

                rcPropertyCollection.RxTxOffset = 0;

                if (parameters.FTM_RF_VERIFICATION_VERSION.Length != 0)
                {
                    rcPropertyCollection.PLLID = RecommendedRadioAllocationTxProperties.PLLID;
                }
                // After Execute, the Tx collection's CenterFrequency is read back from the same
                // object, so this line must come before that read.
                RadioConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
                testapplication.Testapplication.Logger.LogMessage(logEquipName, "EnableModule", string.Format("Getting RF path info: CenterFreqency from phone is{0}." + "And set TS frequency", rcPropertyCollection.CenterFrequency.Value), TraceEventType.Information);

                // Use the phone returned value to set the TS instead of channel number 

                parameters.NR5G_txFrequency = ((double)rcPropertyCollection.CenterFrequency.Value) / 1000;
                // This replaces the frequency InitRfAnalyzer set from NR5G_txFrequency.
                PowerMeter.PowerMeterSetFrequency(parameters.NR5G_txFrequency);

                // Returning here keeps the non-NR5G configuration below from also being sent.
                return;

            }

            testapplication.Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Getting RF path info to use such as RF device, signal path and antenna path to use; this is based on given RF scenario to test (signal type, band, channel, etc.).", TraceEventType.Information);

            RecommendedRadioAllocation.PropertyCollection rapc = null;

            RecommendedRadioAllocationCmd.Properties.Clear();

            rapc = RecommendedRadioAllocationCmd.AddPropertyCollection();
            rapc.SubscriptionIndex = SubscriptionIdType.Sub0;

            // Unlike the NR5G branch, the requested signal comes from parameters.SignalType.
            rapc.Signal = parameters.SignalType;
            rapc.CarrierIndex = 0;
            rapc.Band = parameters.RfBand;
            rapc.Channel = Convert.ToUInt32(parameters.RxChannel);
            // Bandwidth is only added to the request for LTE FDD and TDD; other technologies leave
            // it unset.
            if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
            {
                rapc.Bandwidth = parameters.SignalBandwidth; // Note: Some Qcom platforms don't accept this parameter for GSM specifically. 
            }

            rapc.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.RecommendedAllocation;
            rapc.ChainIndex = RecommendedRadioAllocation.RfChainType.Main;
            rapc.ReasonType = RecommendedRadioAllocation.ReasonType.InitialAllocation;
            rapc.ResourceType = RecommendedRadioAllocation.ResourceType.RxResource;

            RecommendedRadioAllocationRxProperties = rapc;

            rapc = RecommendedRadioAllocationCmd.AddPropertyCollection();
            rapc.SubscriptionIndex = SubscriptionIdType.Sub0;

            rapc.Signal = parameters.SignalType;
            rapc.CarrierIndex = 0;
            rapc.Band = parameters.RfBand;
            rapc.Channel = Convert.ToUInt32(parameters.TxChannel);
            if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
            {
                rapc.Bandwidth = parameters.SignalBandwidth; // Note: Some Qcom platforms don't accept this parameter for GSM specifically. 
            }

            rapc.RxTxIndicator = RecommendedRadioAllocation.RxTxIndicatorType.Tx;
            rapc.ChainIndex = RecommendedRadioAllocation.RfChainType.Main;
            rapc.ReasonType = RecommendedRadioAllocation.ReasonType.InitialAllocation;
            rapc.ResourceType = RecommendedRadioAllocation.ResourceType.RxResource;


            RecommendedRadioAllocationTxProperties = rapc;

            // Sends both allocation requests at once; the Rx and Tx cached references are then
            // read below.
            RecommendedRadioAllocationCmd.Execute(devicePortNumber, deviceInterfaceType);

            // Now that we have the test path info to use let's configure the DUT to use this path. In RF testing, DUT "device and phone" should always be TEST MODE!
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "EnableModule", "Configuring DUT RF Tx path, technology, band and channel to test on...", TraceEventType.Information);

            RadioConfig.PropertyCollection rcpc = null;

            RadioConfigCmd.Properties.Clear();
            // Technology follows parameters.Signal here, so TxControlCmd later inherits the tested
            // signal type.
            RadioConfigCmd.Technology = parameters.Signal;
            RadioConfigCmd.SubscriptionId = SubscriptionIdType.Sub0;


            rcpc = RadioConfigCmd.AddPropertyCollection();
            // The first collection is the Rx side, mirroring the NR5G branch.
            rcpc.RxCarrierIndex = RecommendedRadioAllocationRxProperties.CarrierIndex;
            rcpc.PrimaryRfmDevice = RecommendedRadioAllocationRxProperties.RfmDevice;
            rcpc.PrimarySignalPath = RecommendedRadioAllocationRxProperties.SignalPath;
            if ((int)parameters.AntennaPath == RadioConfig.DoNotUseAntennaPath)
            {
                rcpc.PrimaryAntennaPath = RecommendedRadioAllocationRxProperties.AntennaPath;
            }
            else
            {
                rcpc.PrimaryAntennaPath = Convert.ToInt64(RadioConfig.ToAntennaPath(parameters.AntennaPath));
            }
            rcpc.Band = parameters.RfBand;
            rcpc.Channel = Convert.ToUInt32(parameters.RxChannel);
            // Full continuous mode is set only for WCDMA, CDMA2000, EVDO_REV0 and GSM; LTE and
            // other types leave it at the collection's default.
            if (parameters.SignalType == SignalType.WCDMA
                || parameters.SignalType == SignalType.CDMA2000 || parameters.SignalType == SignalType.EVDO_REV0
                || parameters.SignalType == SignalType.GSM)
            {
                rcpc.ContinuousMode = ContinuousModeType.ContinuousModeFull; // Set continuous rx mode by default for WCDMA, C2K, DO and GSM
            }

            if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
            {
                // The radio config always uses 10 MHz for LTE, whatever SignalBandwidth was sent
                // in the allocation request.
                rcpc.Bandwidth = LteBandwidthType._10MHz; // Note: Some Qcom platforms don't accept this parameter for GSM specifically. 
            }

            if (parameters.FTM_RF_VERIFICATION_VERSION.Length != 0)
            {
                rcpc.PLLID = RecommendedRadioAllocationRxProperties.PLLID;
            }

            // The second collection is the Tx side; SetDutTxPowerLevel relies on it being at index
            // 1.
            rcpc = RadioConfigCmd.AddPropertyCollection();
            rcpc.TxCarrierIndex = RecommendedRadioAllocationRxProperties.CarrierIndex;
            rcpc.PrimaryRfmDevice = RecommendedRadioAllocationTxProperties.RfmDevice;
            rcpc.PrimarySignalPath = RecommendedRadioAllocationTxProperties.SignalPath;
            if ((int)parameters.AntennaPath == RadioConfig.DoNotUseAntennaPath)
            {
                rcpc.PrimaryAntennaPath = RecommendedRadioAllocationTxProperties.AntennaPath;
            }
            else
            {
                rcpc.PrimaryAntennaPath = Convert.ToInt64(RadioConfig.ToAntennaPath(parameters.AntennaPath));
            }
            rcpc.Band = parameters.RfBand;
            rcpc.Channel = Convert.ToUInt32(parameters.TxChannel);
            if (parameters.SignalType == SignalType.WCDMA
                || parameters.SignalType == SignalType.CDMA2000 || parameters.SignalType == SignalType.EVDO_REV0
                || parameters.SignalType == SignalType.GSM)
            {
                rcpc.ContinuousMode = ContinuousModeType.ContinuousModeFull; // Set continuous rx mode by default for WCDMA, C2K, DO and GSM
            }

            if (parameters.Signal == SignalType.LTE_FDD || parameters.Signal == SignalType.LTE_TDD)
            {
                rcpc.Bandwidth = LteBandwidthType._10MHz; // Note: Some Qcom platforms don't accept this parameter for GSM specifically. 
            }

            if (parameters.FTM_RF_VERIFICATION_VERSION.Length != 0)
            {
                rcpc.PLLID = RecommendedRadioAllocationTxProperties.PLLID;
            }

            // Sends the Rx and Tx configuration together in one command.
            RadioConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
        }

        /// <summary>
        /// Sends a radio config that has only technology and subscription and no path collections.
        /// Because it clears the properties, SetDutTxPowerLevel would find no entry at index 1
        /// until EnableModule runs again.
        /// </summary>
        public override void DisableModule()
        {
            testapplication.Testapplication.Logger.LogMessage(logEquipName, "DisableModule", "Disabling the transmitter module (RFM device)...", TraceEventType.Information);

            RadioConfigCmd.Properties.Clear();
            RadioConfigCmd.Technology = parameters.Signal;
            RadioConfigCmd.SubscriptionId = SubscriptionIdType.Sub0;

            RadioConfigCmd.Execute(devicePortNumber, deviceInterfaceType);
        }
        /// <summary>
        /// Turns transmit on by enabling it at the configured expected power level.
        /// </summary>
        public override void TxOn()
        {
            SetDutTxPowerLevel(parameters.ExpectedTxPower);
        }


        /// <summary>
        /// Resends the last transmit command with the action changed to DisableTx, so the same
        /// carrier and device are addressed. If no transmit command has been built yet, nothing is
        /// sent.
        /// </summary>
        public override void TxOff()
        {
            if (TxControlCmd.Properties.Count > 0)
            {
                TxControlCmd.Properties[0].TxAction = TxControl.ActionType.DisableTx;
                TxControlCmd.Execute(devicePortNumber, deviceInterfaceType);
            }
        }

        /// <summary>
        /// Rebuilds the transmit command from the state EnableModule left behind: technology and
        /// subscription from RadioConfigCmd, carrier index from its second collection, and device
        /// from the cached Tx allocation.
        /// </summary>
        public override void SetDutTxPowerLevel(double txPowerLevel)
        {
            TxControlCmd.Properties.Clear();
            // For NR5G tests this copies Nr5g_A, which EnableModule set, so the first branch is
            // taken.
            TxControlCmd.Technology = RadioConfigCmd.Technology;

            if (TxControlCmd.Technology == SignalType.Nr5g_A || TxControlCmd.Technology == SignalType.Nr5g_B)
            {
                // Here we are assuming RF configuration active TX has already been configured in EnableModule(), Thus find TX carrier index is 1 and set it to TxControl
                TxControlCmd.SubscriptionId = RadioConfigCmd.SubscriptionId;
                TxControl.PropertyCollection txPropertyCollection = TxControlCmd.AddPropertyCollection();

                txPropertyCollection.TxAction = TxControl.ActionType.EnableTx;
                // Index 1 is the Tx collection that EnableModule added second; calling this before
                // EnableModule, or after DisableModule, finds no such entry.
                txPropertyCollection.TxCarrierIndex = RadioConfigCmd.Properties[1].TxCarrierIndex.Value;
                // Uses the device the Tx allocation returned, which is not necessarily the one
                // passed in the radio config when an antenna override was applied.
                txPropertyCollection.RfmDevice = RecommendedRadioAllocationTxProperties.RfmDevice;
                txPropertyCollection.TxPower = txPowerLevel;
                // NR5G uses its own waveform together with the LTE resource block fields for the
                // allocation.
                txPropertyCollection.Nr5gTxWaveform = parameters.Nr5gSignalWaveform;
                txPropertyCollection.LteStartResourceBlock = parameters.ActiveResourceBlockStartIndex;
                txPropertyCollection.LteNumberOfResourceBlocks = parameters.NumberOfActiveResourceBlocks;
                txPropertyCollection.TxModulation = parameters.SignalModulation;
                txPropertyCollection.LteNetworkSignalingValue = 1; //NETWORK_ID_NORMAL
            }
            else
            {
                // Here we are assuming RF configuration active TX has already been configured in EnableModule(), Thus find TX carrier index is 1 and set it to TxControl
                TxControlCmd.SubscriptionId = RadioConfigCmd.SubscriptionId;
                TxControl.PropertyCollection txPropertyCollection = TxControlCmd.AddPropertyCollection();

                txPropertyCollection.TxAction = TxControl.ActionType.EnableTx;
                txPropertyCollection.TxCarrierIndex = RadioConfigCmd.Properties[1].TxCarrierIndex.Value;
                txPropertyCollection.RfmDevice = RecommendedRadioAllocationTxProperties.RfmDevice;
                txPropertyCollection.TxPower = txPowerLevel;
                // Resource block, waveform and modulation fields are filled only for LTE;
                // technologies other than LTE, GSM and EDGE send just the action, carrier, device
                // and power.
                if (parameters.SignalType == SignalType.LTE_FDD || parameters.SignalType == SignalType.LTE_TDD)
                {
                    txPropertyCollection.LteTxWaveform = parameters.LteSignalWaveform;
                    txPropertyCollection.LteStartResourceBlock = parameters.ActiveResourceBlockStartIndex;
                    txPropertyCollection.LteNumberOfResourceBlocks = parameters.NumberOfActiveResourceBlocks;
                    txPropertyCollection.TxModulation = parameters.SignalModulation;
                    txPropertyCollection.LteNetworkSignalingValue = 1; //NETWORK_ID_NORMAL
                }
                // GSM and EDGE get only a GSM waveform on top of the common fields.
                if (parameters.SignalType == SignalType.GSM ||
                   parameters.SignalType == SignalType.EDGE)
                {
                    txPropertyCollection.GsmTxWaveform = parameters.GsmSignalWaveform;
                }
            }

            // Sends exactly one collection, which TxOff later reuses at index 0.
            TxControlCmd.Execute(devicePortNumber, deviceInterfaceType);

        }

        /// <summary>
        /// Returns the configured Tx path identifier unchanged.
        /// </summary>
        public override string TxPathUutString()
        {
            return parameters.TxPathIdentifier;
        }


    }
}
