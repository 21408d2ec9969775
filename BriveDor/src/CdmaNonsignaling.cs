using ZendaZa;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using testapplication;

namespace BriveDor
{
    public class CdmaNonsignaling : Cdma2000Nonsignaling
    {
        protected CdmaNonsignalingParameters bl;
        private string TAG { get { return GetType().FullName; } }
        public double SerFinalReading { get; protected set;  }
        public double FerFinalReading { get; protected set; }

        public CdmaNonsignaling(CdmaNonsignalingParameters inputParameters)
            : base(inputParameters)
        {
            bl = inputParameters;
        }

        protected void ObtainCDMACalFactor(ref string SFR, ref string SGA)
        {
            ObtainCDMACalFactor(ref SFR, ref SGA, cdmaDefaultCalFactor);
        }

        protected void ObtainCDMACalFactor(ref string SFR, ref string SGA, double defaultCalFactor)
        {
            string FreqString = "";
            string FreqDlString = "";
            string BandWidth;
            double TempTxVal, TempRxVal;
            double CalFactor = double.MinValue;

            var channelIndexTemp = bl.ChannelIndex;
            try
            {
                //store the cal data from the dictionary
                bl.ChannelIndex = 0;
                while (bl.EnableCalibration == YesNoParameter.Yes && bl.ChannelIndex < bl.TotalChannels)
                {
                    TempRxVal = defaultCalFactor;
                    TempTxVal = defaultCalFactor;

                    Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + bl.Band.ToString() + ",Downlink," + this.bl.Channel + "," + string.Format("{0:0.00}", TempRxVal), TraceEventType.Information);
                    rfCalTable.StoreCalFactor(device.Model + "," + bl.Band.ToString() + ",Downlink," + this.bl.Channel + "," + string.Format("{0:0.00}", TempRxVal));
                    Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + bl.Band.ToString() + ",Uplink," + this.bl.Channel + "," + string.Format("{0:0.00}", TempTxVal), TraceEventType.Information);
                    rfCalTable.StoreCalFactor(device.Model + "," + bl.Band.ToString() + ",Uplink," + this.bl.Channel + "," + string.Format("{0:0.00}", TempTxVal));
                    bl.ChannelIndex++;
                }

                rfCalTable.GetWCDMACalFactor(strModel, SignalType.CDMA2000.ToString(), bl.Band.ToString(), ref SFR, ref SGA);
            }
            catch (Exception)
            {
                bl.ChannelIndex = 0;
                while (bl.ChannelIndex < bl.TotalChannels)
                {
                    var f1 = Conversion.ChannelToFrequency(SignalType.CDMA2000.ToString(), bl.Band.ToString(), (int)bl.Channel, RfDirection.Downlink, out BandWidth) * 1000000;
                    var f2 = Conversion.ChannelToFrequency(SignalType.CDMA2000.ToString(), bl.Band.ToString(), (int)bl.Channel, RfDirection.Uplink, out BandWidth) * 1000000;
                    CalFactor = defaultCalFactor;
                    if (bl.ChannelIndex == 0)
                    {
                        FreqString = string.Format("{0:0}", f1);
                        FreqDlString = string.Format("{0:0}", f2);
                        SGA = string.Format("{0:0.0}", CalFactor) + ',' + string.Format("{0:0.0}", CalFactor);
                    }
                    else
                    {
                        FreqString = FreqString + ',' + string.Format("{0:0}", f1);
                        FreqDlString = FreqDlString + ',' + string.Format("{0:0}", f2);
                        SGA = SGA + ',' + string.Format("{0:0.0}", CalFactor) + ',' + string.Format("{0:0.0}", CalFactor);
                    }
                    if (bl.EnableCalibration == YesNoParameter.Yes)
                    {
                        Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + bl.Band.ToString() + ",Downlink," + this.bl.Channel + "," + string.Format("{0:0.00}", CalFactor), TraceEventType.Information);
                        rfCalTable.StoreCalFactor(device.Model + "," + bl.Band.ToString() + ",Downlink," + this.bl.Channel + "," + string.Format("{0:0.00}", CalFactor));
                        Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", device.Model + "," + bl.Band.ToString() + ",Uplink," + this.bl.Channel + "," + string.Format("{0:0.00}", CalFactor), TraceEventType.Information);
                        rfCalTable.StoreCalFactor(device.Model + "," + bl.Band.ToString() + ",Uplink," + this.bl.Channel + "," + string.Format("{0:0.00}", CalFactor));
                    }
                    bl.ChannelIndex++;
                }

                SFR = FreqDlString + ',' + FreqString;
            }
            bl.ChannelIndex = channelIndexTemp;

        }


        public override void SetupTestSetForConnection()
        {
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Setting up test set for connection...", TraceEventType.Information);
            string SFR = "";
            string SGA = "";
            //The first time this is used, if no cal was done, we do not have teh correct values
            //stored, we should do a default signle CHannel cal
            if (bl.EnableCalibration == YesNoParameter.Yes)
            {
                Testapplication.Logger.LogMessage(MethodInfo.GetCurrentMethod().Name, "Calibration running == true,create default cal factor with value:" + cdmaDefaultCalFactor, TraceEventType.Information);
                BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, cdmaDefaultCalFactor, cdmaDefaultCalFactor);
            }
            //Basically, when EstablishConnection is true, we do not to have an Tx cal file for the 
            //test band or channel, therefore we need to create one even with default parametes that can be
            //use for call setup. NOTE: This cal file will be overide with the real tx correction factor once running.
            if (bl.EstablishConnection == YesNoParameter.Yes)
            {
                Testapplication.Logger.LogMessage(MethodInfo.GetCurrentMethod().Name, "To Establish Connection, check any cal factor available, if not, use default value to set up Connection.", TraceEventType.Information);
                try
                {
                    //obtain the receive(SFR) and transmit values(SGA), these values will be given to the set up the 8960
                    rfCalTable.GetWCDMACalFactor(strModel, SignalType.CDMA2000.ToString(), bl.Band.ToString(), ref SFR, ref SGA);
                    Testapplication.Logger.LogMessage(MethodInfo.GetCurrentMethod().Name, string.Format("CalFactor for set up connection:SFR:{0}, SGA:{1}", SFR, SGA), TraceEventType.Information);
                }
                catch (Exception ex)
                {
                    Log.Info(TAG, "To Establish Connection, no cal factor available, create default cal factor to set up Connection." + Environment.NewLine + ex.Message + Environment.NewLine
                        + ex.StackTrace);
                    BuildInitCalFactorForCurrentChannelAndSaveToCalFile(strModel, cdmaDefaultCalFactor, cdmaDefaultCalFactor);
                }
                //Reset the SFR and SGA
                SFR = string.Empty;
                SGA = string.Empty;
            }

            //obtain the receive(SFR) and transmit values(SGA), these values will be given to the set up the 8960
            rfCalTable.GetWCDMACalFactor(strModel, SignalType.CDMA2000.ToString(), bl.Band.ToString(), ref SFR, ref SGA);
            Testapplication.Logger.LogMessage(MethodInfo.GetCurrentMethod().Name, string.Format("Cal factor to be used for test:SFR:{0}, SGA:{1}", SFR, SGA), TraceEventType.Information);
            //Awg state is switched by OFF state here, since the file with AWGN only used for testing under AWGN ON state.
            string ArbFileName = BuildArbVirtualFileName(PowerControlBitsPattern._11_0, OnOffState.Off);

            //begin to set-up.
            //Signal Generator

            //1)set signal type, call ZendaZa interface
            testSet.IRfSignalGeneratorSetSignalType(SignalType.CDMA2000.ToString());
            //2)set band
            testSet.IRfSignalGeneratorSetBand(bl.Band.ToString(), SFR, SGA);
            //3)set arb file
            testSet.IRfSignalGeneratorSetWaveform(Modulation.ARB.ToString(), ArbFileName);
            //4)set RF channel with type of int32(range 0-65535), convert from uint32
            testSet.IRfSignalGeneratorSetChannel((int)bl.Channel);
            //5)set radio configuration 
            testSet.IRfSignalGeneratorSetCdmaRadioConfiguration(bl.RadioConfiguration.ToString());
            //6)set power control bits, 
            //NOTE:default value to power contol bits is 11_0
            testSet.IRfSignalGeneratorSetPowerControlBits(PowerControlBitsPattern._11_0.ToString());

            //7) ESN number
            if (bl.EstablishConnection==YesNoParameter.Yes)
            {
                SetRfSignalGeneratorEsn();
            }

            //8)set AWGN off first
            testSet.IRfSignalGeneratorSetAwgnOutputOff();

            //9)Set AmplitudeOutputPower, the unit is dBm
            //the parameter is defined in the RF_ConnectionDownlinkPower of Lab,in this verison is -50.0
            //a string value which defines the Amplitude Output Power [dBm] for RF Signal Generator.
            testSet.IRfSignalGeneratorSetAmplitudeOutputPower(bl.DownlinkPowerForConnection);

            //11.)Set CDMA code channels
            //a function that gets a string which defines the CDMA code channel power levels in the following order:
            //Pilot,Synch,Paging and Traffic channels. CDMA code channels power levels format is: "-10,-13,1,-20"
            //for instance:pilotChLevel="-5.0"; 
            //             syncChLevel="-8.0"; 
            //             pagingChLevel="-11.0"; 
            //             trafficChLevel="-150.0"; 
            //             trafficChWalshCode="0"; 
            //             ocnsWalshCode="0";
            testSet.IRfSignalGeneratorSetCdmaCodeChannelLevels(bl.PilotChLevel, bl.SyncChLevel, bl.PagingChLevel, bl.TrafficChLevel, bl.TrafficChWalshCode, bl.OcnsWalshCode);

            //12) Analyzer is set like this.
            //setsignaltype ->set band -> set radio configuration -> set channel ->set expected power ->
            //set measurement coordination

            //13)set signal type
            testSet.IRfSignalAnalyzerSetSignalType(SignalType.CDMA2000.ToString());
            //14)set band with SFR,SGA
            testSet.IRfSignalAnalyzerSetBand(bl.Band.ToString(), SFR, SGA);
            testSet.IRfSignalAnalyzerSetCdmaRadioConfiguration(this.bl.RadioConfiguration.ToString());
            //17) set channel with type "int"
            testSet.IRfSignalAnalyzerSetChannel((int)bl.Channel);
            //18) set Expected power, The TurnArondConstant is 82.2 for BC0,BC1,BC10 but is 80.2 for the bands BC2,BC3,BC6
            testSet.IRfSignalAnalyzerSetExpectedPower(Conversion.GetCdmaOpenLoopTurnAroundConstant(bl.Band) - bl.DownlinkPowerForConnection);
            //19)set receicver syc state to bts
            testSet.IRfSignalAnalyzerSetMeasurementCoordination(MeasurementCoordinationType.Synchronous.ToString());
            Testapplication.Logger.LogMessage(logEquipName, "Connect", "Set up test set for connection completed.", TraceEventType.Stop);
        }

        protected void BuildInitCalFactorForCurrentChannelAndSaveToCalFile(string model, double defaultTxCalFactor, double defaultRxCalFactor)
        {
            Log.Info(TAG, "In method " + MethodInfo.GetCurrentMethod().Name);
            Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", model + "," + bl.Band.ToString() + ",Downlink," + this.bl.Channel + "," + string.Format("{0:0.00}", defaultRxCalFactor), TraceEventType.Information);
            rfCalTable.StoreCalFactor(model + "," + bl.Band.ToString() + ",Downlink," + this.bl.Channel + "," + string.Format("{0:0.00}", defaultRxCalFactor));
            Testapplication.Logger.LogMessage(logEquipName, "RF_CAL", model + "," + bl.Band.ToString() + ",Uplink," + this.bl.Channel + "," + string.Format("{0:0.00}", defaultTxCalFactor), TraceEventType.Information);
            rfCalTable.StoreCalFactor(model + "," + bl.Band.ToString() + ",Uplink," + this.bl.Channel + "," + string.Format("{0:0.00}", defaultTxCalFactor));
            Log.Info(TAG, "End method " + MethodInfo.GetCurrentMethod().Name);
        }

        public override void SetupTestSetForMeasurement()
        {
            Testapplication.Logger.LogMessage(logEquipName, "", "Setting up test set for measurement...", TraceEventType.Information);
            testSet.IRfSignalGeneratorSetPowerControlBits(bl.UplinkPowerControl.ToString());
            if (bl.AwgnState == OnOffState.Off)
            {
                testSet.IRfSignalGeneratorSetAwgnOutputOff();
            }

            testSet.IRfSignalGeneratorSetAmplitudeOutputPower(bl.DownlinkPowerForMeasurements);
            if (bl.AwgnState == OnOffState.On)
            {
                testSet.IRfSignalGeneratorSetAwgnOutputPower(bl.AwgnLevel);
            }

            //Updated to only use one arb file based on the setting of the power control setting.
            string ArbFileName = BuildArbVirtualFileName(bl.UplinkPowerControl, bl.AwgnState);   
            testSet.IRfSignalGeneratorSetWaveform(Modulation.ARB.ToString(), ArbFileName);

            if (bl.ReversePowerControlState == OnOffState.On)
            {
                testSet.IRfSignalAnalyzerSetExpectedPower(bl.ExpectedUplinkPower);
            }
            else
            {
                //set the uplink power and remove downlink power increment to keep the absolute uplink power constant.
                testSet.IRfSignalAnalyzerSetExpectedPower(Conversion.GetCdmaOpenLoopTurnAroundConstant(bl.Band) - bl.DownlinkPowerForMeasurements);
            }
            Testapplication.Logger.LogMessage(logEquipName, "", "Set up test set for measurement completed.", TraceEventType.Stop);
        }

        public override ConnectionState ConnectedState
        {
            get
            {
                if (ActiveConnectionType == SignalType.CDMA2000 || ActiveConnectionType == SignalType.CDMA2000)
                {
                    return ConnectionState.ConnectedWithCorrectTechnology;
                }
                else if (IsConnected == true)
                {
                    return ConnectionState.ConnectedWithWrongTechnology;
                }
                else
                {
                    return ConnectionState.NotConnected;
                }
            }
        }

        protected string BuildArbVirtualFileName(PowerControlBitsPattern uplinkPowerControl, OnOffState awgnState)
        {
            string Filename = string.Format("CDMA_downlink_{0}", this.bl.RadioConfiguration);
            string AwgnString = "";
            //Add the AWGN word identifyer
            if (awgnState == OnOffState.On)
            {
                AwgnString = "AWGN_";
            }
            //Build the original name, using the value is like 11_0,3_0,12_0(this value is obtained from uplinkPowerControl)
            if (bl.ReversePowerControlState == OnOffState.On)
            {
                //closed loop waveform required.
                Filename = string.Format("{0}_CLP_{1}_{2}{3}", Filename, uplinkPowerControl, AwgnString, bl.ArbFileChipsetSuffix);
            }
            else
            {
                //open loop waveform required.
                Filename = string.Format("{0}_OLP_{1}{2}", Filename, AwgnString, bl.ArbFileChipsetSuffix);
            }

            return Filename;
        }

        public override void EvaluateAndLogResults()
        {

            //Updated logic to create single overall measurement result. 
            StepResult measurementResult = StepResult.Unknown;
            StepResult overallResult = StepResult.Unknown;

            int currentTestNumber = bl.ChannelIndex * bl.DownlinkPowersForMeasurements.Length + bl.DownlinkPowerIndex;

            if (this.bl.MeasureTxPower == YesNoParameter.Yes)
            {
                //Hierarchy of Measure Tx Power measurements is different depending on the Process name. 
                //Specific checks need to be added to different process names to check each hierarchy result.
                if (this.bl.TxPowerMeasureProcess.ProcessName == "OPEN_LOOP_POWER")
                {
                    double expectedOpenLoopPower = Conversion.GetCdmaOpenLoopTurnAroundConstant(bl.Band) - bl.DownlinkPowerForMeasurements;
                    Log.Debug("EvaluateAndLogResults", bl.Band.ToString() + "_OPEN_LOOP_POWER_AT_" + expectedOpenLoopPower.ToString()
                        + "dBm_CH" + bl.Channel.ToString()
                        + " Measurement: " + TxPowerMeasProcess.FinalMeasurement.ToString()
                        + " LowLimit: " + bl.TxPowerSpec[currentTestNumber].LowLimit.ToString()
                        + " HighLimit: " + bl.TxPowerSpec[currentTestNumber].HighLimit.ToString());

                    measurementResult = rfTest.CheckLimits(device, bl.Band.ToString() + "_OPEN_LOOP_POWER_AT_" + expectedOpenLoopPower.ToString() + "dBm_CH" + bl.Channel.ToString()
                        , TxPowerMeasProcess.FinalMeasurement, bl.TxPowerSpec[currentTestNumber].LowLimit, bl.TxPowerSpec[currentTestNumber].HighLimit);
                    if (measurementResult != StepResult.Passed)
                    {
                        overallResult = measurementResult;
                    }
                }
                else
                {
                    measurementResult = rfTest.CheckLimits(device, "TX_POWER", bl.Band.ToString(),
                        bl.Channel.ToString(), TxPowerMeasProcess.FinalMeasurement);
                    if (measurementResult != StepResult.Passed)
                    {
                        overallResult = measurementResult;
                    }
                }

            }

            if (this.bl.MeasureTxCurrent == YesNoParameter.Yes)
            {
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (this.bl.MeasureFreqError == YesNoParameter.Yes)
            {
                measurementResult = rfTest.CheckLimits(device, "FREQ_ERROR", bl.Band.ToString(),
                    bl.Channel.ToString(), FreqErrorMeasProcess.FinalMeasurement);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (this.bl.MeasureTimeError == YesNoParameter.Yes)
            {
                measurementResult = rfTest.CheckLimits(device, "TIME_ERROR", bl.Band.ToString(),
                    bl.Channel.ToString(), TimeErrorMeasProcess.FinalMeasurement);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (this.bl.MeasureWaveformQuality == YesNoParameter.Yes)
            {
                measurementResult = rfTest.CheckLimits(device, "WAVEFORM_QUALITY", bl.Band.ToString(),
                    bl.Channel.ToString(), WaveformQualityMeasProcess.FinalMeasurement);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (this.bl.MeasureSplatter == YesNoParameter.Yes)
            {
                measurementResult = rfTest.CheckLimits(device, "SPLATTER_HIGH", bl.Band.ToString(),
                    bl.Channel.ToString(), SplatterHighSideMeasProcess.FinalMeasurement);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }

                measurementResult = rfTest.CheckLimits(device, "SPLATTER_LOW", bl.Band.ToString(),
                    bl.Channel.ToString(), SplatterLowSideMeasProcess.FinalMeasurement);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (this.bl.MeasureRssi == YesNoParameter.Yes)
            {
                double rssiPower = bl.DownlinkPowerForMeasurements;
                Log.Debug("EvaluateAndLogResults", bl.Band.ToString() + "_RSSI_AT_" + rssiPower.ToString() + "dBm_CH" + bl.Channel.ToString()
                    + " Measurement: " + this.RssiMeasureProcess.FinalMeasurement.ToString()
                    + " LowLimit: " + bl.RssiSpec[currentTestNumber].LowLimit.ToString()
                    + " HighLimit: " + bl.RssiSpec[currentTestNumber].HighLimit.ToString());
                measurementResult = rfTest.CheckLimits(device, bl.Band.ToString() + "_RSSI_AT_" + rssiPower.ToString() + "dBm_CH" + bl.Channel.ToString(),
                    this.RssiMeasureProcess.FinalMeasurement, bl.RssiSpec[currentTestNumber].LowLimit,
                    bl.RssiSpec[currentTestNumber].HighLimit);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (bl.MeasureSer == YesNoParameter.Yes)
            {
                measurementResult = rfTest.CheckLimits(device, "SER",
                bl.Band.ToString(), bl.Channel.ToString(), SerFinalReading);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (bl.MeasureFer == YesNoParameter.Yes)
            {
                measurementResult = rfTest.CheckLimits(device, "FER",
                bl.Band.ToString(), bl.Channel.ToString(), FerFinalReading);
                if (measurementResult != StepResult.Passed)
                {
                    overallResult = measurementResult;
                }
            }

            if (overallResult != StepResult.Unknown)
            {

                //Who is checking the result returned from the measurement?
                if (overallResult != StepResult.Unknown)
                {
                    throw new TestApplicationException(TestAppErrorCode.UnhandledExceptionError, "Failed during Check Limits", TraceEventType.Error);
                }
            }



        }
    }
}
