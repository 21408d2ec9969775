/*
 * Sends a series of battery queries to the device, but only the GET_BATTERY_TEMPERATURE reply is
 * judged, against the BATTERY_TEMPERATURE limit.
 */
using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Battery Temperature limit test
  /// 
  /// </summary>
  public class BatteryTemperatureCqaApk : CqaTest {
    // --------------------------------------------------------
    // Members
    // --------------------------------------------------------


    private string TAG {
      get {
        return GetType().FullName;  // Class name including namespace
      }
    }


    // --------------------------------------------------------
    // Overrides
    // --------------------------------------------------------


    protected override string ActivityName {
      get {
        return "BatteryInfo";
      }//ActivityName
    }//ActivityName

    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {

      // The replies to these seven queries are not kept, so none of them can change the outcome;
      // only the temperature reply below reaches CheckLimits.
      Tell( "GET_BATTERY_LEVEL" );
      Tell( "GET_BATTERY_VOLTAGE" );
      Tell( "GET_BATTERY_HEALTH" );
      Tell( "GET_PLUGGED_STATE" );
      Tell( "GET_BATTERY_PRESENT" );
      Tell( "GET_BATTERY_STATUS" );
      Tell( "GET_BATTERY_TECHNOLOGY" );
      var results = Tell( "GET_BATTERY_TEMPERATURE" );
      // The StepResult from CheckLimits is returned unchanged, so the temperature limit alone
      // decides pass or fail.
      return CheckLimits( device, "BATTERY_TEMPERATURE", results );

    }//TestRun


  }//class BatteryTemperatureCqaApk

}//namespace RendaVio
