/*
 * Runs the 5 GHz channel 36 closed-loop radiated transmit test through
 * QualcommWlanCwRadiatedTxClosedLoop. It builds a tighter measurement profile and a closed-loop
 * parameter set, with limits taken from the device's model detail file. It wires the tester to the
 * cached meter, cal table, model, port and USB interface, then picks a run method from the
 * operating mode. The reading goes to ProcessReadings, which the calibration subclass overrides
 * and which here grades against WLAN_5GHZ.
 */
using Calc;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using SignalType = ZendaZa.SignalType;


namespace BriveDor
{
  public class QC_WlanRadiatedFtm_TxCloseLoop_5GHz_CH36_Test : RfTest
  {
    protected ICitUser citUser;
    protected QualcommWlanCwRadiatedTxClosedLoopParameters wlanTxTestParameters;

    private string TAG {
      get { return GetType().FullName; }
    }

    protected override StepResult TestRun(IDevice device, ICache cache)
    {
      StepResult result = StepResult.Passed;

      try {
        MeasureProcessing.MeasureProcessParameters measureProcessTxPower = new MeasureProcessing.MeasureProcessParameters();
        measureProcessTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
        measureProcessTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
        measureProcessTxPower.ProcessName = "TX_POWER";
        // Three readings within 0.4 and a timeout of 5 make this profile tighter than the P2K
        // tests'. No high or low limit is set on it; the spec comes from MeasuredPower.
        measureProcessTxPower.ReadingsToMeetCriteria = 3;
        measureProcessTxPower.Resolution = 0.1;
        measureProcessTxPower.StabilityMaxDeltaAllowed = 0.4;
        measureProcessTxPower.Timeout = 5;
        measureProcessTxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);

        wlanTxTestParameters = new QualcommWlanCwRadiatedTxClosedLoopParameters();
        wlanTxTestParameters.MeasureProcessTxPower = measureProcessTxPower;
        wlanTxTestParameters.Band = RfBand.WLAN_80211_5G;
        wlanTxTestParameters.Channel = 36;
        wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
        // ExpectedTxPower is also the target the calibration subclass corrects toward.
        wlanTxTestParameters.ExpectedTxPower = 15.0;
        // Limits come from the model detail file under WLAN_5GHZ, not from numbers fixed in this
        // file.
        wlanTxTestParameters.MeasuredPower = GetTestSpecFromModelDetailFile(device, "WLAN_5GHZ");
        wlanTxTestParameters.ChannelBondingState = QualcommCommands.WlanSetChannel.PhyChanBondState.PHY_SINGLE_CHANNEL_CENTERED;
        wlanTxTestParameters.DataRate = QualcommCommands.WlanSetTxFrame.DataRateType._80211a_6Mbps;
        wlanTxTestParameters.PowerControlMode = QualcommCommands.WlanPowerControlMode.PowerControlModeType.ClosedLoop;
        wlanTxTestParameters.TxRxRfChains = QualcommCommands.WlanEnableChains.PhyChainSelect.PHY_CHAIN_SEL_R0R1_T0_ON;
        wlanTxTestParameters.ModulationState = OnOff.On;

        //
        // Now we configure the class and measure.
        //
        QualcommWlanCwRadiatedTxClosedLoop wlanTxTest = new QualcommWlanCwRadiatedTxClosedLoop(wlanTxTestParameters);
        wlanTxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
        wlanTxTest.SetCalTable(rfCalTable);
        wlanTxTest.SetModel(device.Model);
        wlanTxTest.SetPortNumber(device.PortNumber);
        wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB);
        powerMeter = cache.Read<IPowerMeter>("powerMeter");

        // An operating mode equal to 0 as an integer runs the full Execute; Test_No_InitDevice
        // runs ExecuteNoInitDevice; any other mode throws UnSupportedFeatureOrFunction.
        if ((int)wlanTxTestParameters.OperatingMode == 0)
          wlanTxTest.Execute();
        else if (wlanTxTestParameters.OperatingMode == RadiatedTxParameters.operatingMode.Test_No_InitDevice)
          wlanTxTest.ExecuteNoInitDevice();
        else
          throw new TestApplicationException(TestAppErrorCode.UnSupportedFeatureOrFunction, string.Format("Operating mode '{0}' is not supported", wlanTxTestParameters.OperatingMode),
              System.Diagnostics.TraceEventType.Critical);

        // Reached only when the chosen run method returned without throwing.
        result = ProcessReadings(wlanTxTest.powerReading, device);
      }
      catch (System.Exception ex) {
        // Unsupported modes, unstable power and band errors all end here as StepResult.Failed.
        Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
        result = StepResult.Failed;
      }

      return result;
    }

    /// <summary>
    /// Virtual hook that the calibration subclass replaces with a cal factor update; here the
    /// reading is only checked against WLAN_5GHZ.
    /// </summary>
    protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
    {
      StepResult testResult = CheckLimits(device, "WLAN_5GHZ", TxPower);

      Log.Debug(TAG, "WLAN test TX Power " + TxPower);
      return testResult;
    }

    /// <summary>
    /// The calibration subclass reads this as technology.ToString() when looking up cal factors.
    /// </summary>
    protected SignalType technology = SignalType.WLAN;
  }
}
