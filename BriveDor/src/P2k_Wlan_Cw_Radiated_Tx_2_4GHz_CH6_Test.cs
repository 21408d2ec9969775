/*
 * Runs the 2.4 GHz channel 6 radiated transmit test on a device. It fills a measurement profile
 * and a WLAN parameter set and hands them to a P2kWlanCwRadiatedTx. That tester is given the
 * device port, cal table, model, USB interface and cached power meter, then run. The power reading
 * is graded against the device's WLAN_2.4GHZ limits, and any exception along the way is logged and
 * turns the step into Failed.
 */
using ZendaZa;
using Moto;
using Pritatro.DraleBex.Conversions;
using Pritatro.NexTestEquipment.TestSet;
using System;
using SignalType = ZendaZa.SignalType;

namespace BriveDor
{
  public class P2k_Wlan_Cw_Radiated_Tx_2_4GHz_CH6_Test : RfTest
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
        // 10. The 11.0 to 21.0 limits set here also feed the TestSpec below.
        measureProcessTxPower.MeasureCriteria = MeasureProcessing.MeasureCriteria.Stable;
        measureProcessTxPower.MeasureReturnType = MeasureProcessing.MeasureReturnType.Average;
        measureProcessTxPower.ProcessName = "TX_POWER";
        measureProcessTxPower.ReadingsToMeetCriteria = 2;
        measureProcessTxPower.Resolution = 0.1;
        measureProcessTxPower.StabilityMaxDeltaAllowed = 0.5;
        measureProcessTxPower.Timeout = 10;
        measureProcessTxPower.LoggingHandler = new MeasureProcessing.MeasLoggingHandler(testapplication.Testapplication.Logger.LogMessage);
        measureProcessTxPower.HighLimit = 21.0;
        measureProcessTxPower.LowLimit = 11.0;
        
        wlanTxTestParameters = new P2kWlanCwRadiatedTxParameters();
        wlanTxTestParameters.MeasureProcessTxPower = measureProcessTxPower;
        // The band must contain WLAN_80211 or InitRfAnalyzer rejects it; Yes for band and path in
        // the command selects waveform 3 in TxOn.
        wlanTxTestParameters.WlanBand = RfBand.WLAN_80211_2_4G;
        wlanTxTestParameters.IsBandAndPathInSendCommand = YesNoParameter.Yes;
        wlanTxTestParameters.WlanChannel = 6;
        wlanTxTestParameters.DataRate = (int)P2kWlanCwRadiatedTxParameters.DataRateType.CCK_2Mbps;
        wlanTxTestParameters.DisableModule = YesNoParameter.Yes;
        wlanTxTestParameters.DisplayWarnings = YesNoParameter.Yes;
        wlanTxTestParameters.DutyCycle = 90;
        wlanTxTestParameters.OperatingMode = RadiatedTxParameters.operatingMode.Test;
        wlanTxTestParameters.OutputPower = 16;
        wlanTxTestParameters.Path = P2kWlanCwRadiatedTxParameters.TxPath.Primary;

        TestSpec testSpec = new TestSpec();
        // MeasuredPower's HighLimit, 21.0, becomes the expected power passed to the meter in
        // InitRfAnalyzer.
        testSpec.AddLimits(measureProcessTxPower.HighLimit, measureProcessTxPower.LowLimit);
        wlanTxTestParameters.MeasuredPower = testSpec;
        //
        // Now we configure the class and measure.
        //
        P2kWlanCwRadiatedTx wlanTxTest = new P2kWlanCwRadiatedTx(wlanTxTestParameters);
        wlanTxTest.SetPortNumber(device.PortNumber);
        wlanTxTest.SetCalTable(rfCalTable);
        wlanTxTest.SetModel(device.Model);
        wlanTxTest.SetInterfaceType(PnPDeviceManagement.InterfaceDescriptorTypeHelper.INTERFACE_DESCRIPTOR_TYPE.USB);
        wlanTxTest.SetPowerMeter(cache.Read<IPowerMeter>("powerMeter"));
        // The meter is also kept on this test object through a second read of the same cache key.
        powerMeter = cache.Read<IPowerMeter>("powerMeter");

        GetDefault(device, "WLAN_2.4GHZ_Cal_Initial_Level", "-30");       

        wlanTxTest.Execute();
        // powerReading is read only after Execute returns; if Execute throws, ProcessReadings is
        // skipped and the catch sets Failed.
        result = ProcessReadings(wlanTxTest.powerReading, device);
      }
      catch (System.Exception ex) {
        Log.Debug(TAG, " Exception found during WlanRadiatedRf " + ex.Message);
        result = StepResult.Failed;
      }

      return result;
    }

    /// <summary>
    /// Virtual so a subclass can replace the grading; this version returns the CheckLimits result
    /// for WLAN_2.4GHZ unchanged.
    /// </summary>
    protected virtual StepResult ProcessReadings(double TxPower, IDevice device)
    {
      StepResult testResult = CheckLimits(device, "WLAN_2.4GHZ", TxPower);

      Log.Debug(TAG, "WLAN test TX Power " + TxPower);
      return testResult;
    }

    protected SignalType technology = SignalType.WLAN;
  }
}
