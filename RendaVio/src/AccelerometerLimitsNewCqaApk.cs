/*
 * Runs an accelerometer limits check. It sends CLEAR_MAX_MIN_READINGS, asks the operator to rotate
 * the device and then hold it still, and passes once a GET_READING reply meets the limits for four
 * named readings.
 */
using System;  // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Accelerometer Limits
  /// 
  /// </summary>
  public class AccelerometerLimitsNewCqaApk : CqaTest {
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
        return "Sensor_Accelerometer";
      }//ActivityName
    }//ActivityName


    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {

      // Sent once, before the prompt appears, so this step reaches the device before the operator
      // starts moving it.
      Tell( "CLEAR_MAX_MIN_READINGS" );
      string prompt = Moto.Locale.Xlate( "Please rotate the device in all possible directions, then place in a still position." );
      // CheckResult is handed to WaitFail as a callback, so the device is read through it rather
      // than once up front; WaitFail decides when it runs.
      var userResult = citUser.WaitFail( prompt, PromptTitle, () => CheckResult( device ) );
      return ToTestResult( userResult );

    }//TestRun

      /// <summary>
      /// True only when CheckLimits returns Passed for ACCELEROMETER_X, ACCELEROMETER_Y,
      /// ACCELEROMETER_Z and TOTAL_ACCELERATION from a new GET_READING reply; any other StepResult
      /// gives false.
      /// </summary>
      private bool CheckResult( ZendaZa.IDevice device ) {
      var results = Tell( "GET_READING" );
      string [] limitsNames = { "ACCELEROMETER_X", "ACCELEROMETER_Y", "ACCELEROMETER_Z", "TOTAL_ACCELERATION" };

      return CheckLimits( device, limitsNames, results ) == ZendaZa.StepResult.Passed;

    }//CheckResult


  }//class AccelerometerLimitsNewCqaApk

}//namespace RendaVio
