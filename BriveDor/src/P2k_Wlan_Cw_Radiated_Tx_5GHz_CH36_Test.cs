/*
 * Runs the 5 GHz channel 36 radiated transmit test in the same way as the 2.4 GHz channel 6 test.
 * It differs in band, channel, the OFDM 6 Mbps rate, an output power of 15 and a 9.0 lower limit.
 * The profile and parameters go into a P2kWlanCwRadiatedTx that is given the cached meter, cal
 * table, model, port and USB interface before Execute. Its powerReading is graded against
 * WLAN_5GHZ limits, and any exception makes the step Failed.
 */
using Calc;
using ZendaZa;
using Moto;
using Pritatro.NexTestEquipment.TestSet;
using testcommandsharp;
using SignalType = ZendaZa.SignalType;


namespace BriveDor
{
  public class P2k_Wlan_Cw_Radiated_Tx_5GHz_CH36_Test : RfTest
  {
    protected ICitUser citUser;
    protected P2kWlanCwRadiatedTxParameters wlanTxTestParameters;

    private string TAG {
      get { return GetType().FullName; }
    }

    protected override StepResult TestRun(IDevice device, ICache cache)
    {
      StepResult result = StepResult.Passed;

      try {
        //
        // Create the measure process object
        //
        MeasureProcessing.MeasureProcessParameters measureProcessTxPower = new MeasureProcessing.MeasureProcessParameters();
        // A result needs 2 readings within 0.5 of each other at 0.1 resolution, with a timeout of
        // 10; the 9.0 to 21.0 window is reused by the TestSpec below.
        measureProcessTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
        measureProcessTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
        measureProcessTxPower.ProcessName = "TX_POWER";
        measureProcessTxPower.ReadingsToMeetCriteria = 2;
        measureProcessTxPower.Resolution = 0.1;
        measureProcessTxPower.StabilityMaxDeltaAllowed = 0.5;
        measureProcessTxPower.Timeout = 10;
        measureProcessTxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
        measureProcessTxPower.HighLimit = 21.0;
        measureProcessTxPower.LowLimit = 9.0;

        wlanTxTestParameters = new P2kWlanCwRadiatedTxParameters();
        wlanTxTestParameters.MeasureProcessTxPower = measureProcessTxPower;
        // WLAN_80211_5G passes the band check in InitRfAnalyzer, and channel 36 is converted to
        // the uplink frequency there.
        wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_5G;
        wlanTxTestParameters.IsBandAndPathInSendCommand = YesNoParameter.Yes;
        wlanTxTestParameters.WlanChannel = 36;
        // The rate enum is stored as its integer value, because the parameter field takes an int.
        wlanTxTestParameters.DataRate = (int)P2kWlanCwRadiatedTxParameters.DataRateType.OFDM_6Mbps;
        wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
        wlanTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
        wlanTxTestParameters.DutyCycle = 90;
        wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
        wlanTxTestParameters.OutputPower = 15;
        wlanTxTestParameters.Path = P2kWlanCwRadiatedTxParameters.TxPath.Primary;

        TestSpec testSpec = new TestSpec();
        // The spec's HighLimit of 21.0 becomes the meter's expected power during setup.
        testSpec.AddLimits(measureProcessTxPower.HighLimit, measureProcessTxPower.LowLimit);
        wlanTxTestParameters.MeasuredPower = testSpec;
        //
        // Now we configure the class and measure.
        //
        P2kWlanCwRadiatedTx wlanTxTest = new P2kWlanCwRadiatedTx(wlanTxTestParameters);
        wlanTxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
        wlanTxTest.SetCalTable(rfCalTable);
        wlanTxTest.SetModel(device.Model);
        wlanTxTest.SetPortNumber(device.PortNumber);
        wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB);
        powerMeter = cache.Read<IPowerMeter>("powerMeter");

        GetDefault(device, "WLAN_5GHZ_Cal_Initial_Level", "-30");


        wlanTxTest.Execute();
        // Grading runs only when Execute returns normally; an unstable reading or a band error
        // ends in the catch instead.
        result = ProcessReadings(wlanTxTest.powerReading, device);
      } catch (System.Exception ex) {
        Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
        result = StepResult.Failed;
      }

      return result;
    }

    /// <summary>
    /// Virtual so a subclass can replace the grading; here it returns the WLAN_5GHZ CheckLimits
    /// result as it is.
    /// </summary>
    protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
    {
      StepResult testResult = CheckLimits(device, "WLAN_5GHZ", TxPower);

      Log.Debug(TAG, "WLAN test TX Power " + TxPower);
      return testResult;
    }

    protected SignalType technology = SignalType.WLAN;
  }
}
