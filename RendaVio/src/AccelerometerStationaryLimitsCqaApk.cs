/*
 * Runs an accelerometer limits check with the device lying still. It sends CLEAR_MAX_MIN_READINGS,
 * asks the operator to place the phone face up and flat, and passes once a GET_READING reply meets
 * the limits for four named readings.
 */
using System;  // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Accelerometer Stationary Limits
  /// 
  /// </summary>
  public class AccelerometerStationaryLimitsCqaApk : CqaTest {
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
      // positions it.
      Tell( "CLEAR_MAX_MIN_READINGS" );
      string prompt = Moto.Locale.Xlate( "Please ensure the phone is in a face up flat position." );
      // CheckResult is passed as a callback, so each check that WaitFail makes reads the device
      // again.
      var userResult = citUser.WaitFail( prompt, PromptTitle, () => CheckResult( device ) );
      return ToTestResult( userResult );

    }//TestRun

      /// <summary>
      /// Checks the same four limit names as the rotating test; only the operator instruction
      /// differs. Any result other than Passed gives false.
      /// </summary>
      private bool CheckResult( ZendaZa.IDevice device ) {
      var results = Tell( "GET_READING" );
      string [] limitsNames = { "ACCELEROMETER_X", "ACCELEROMETER_Y", "ACCELEROMETER_Z", "TOTAL_ACCELERATION" };

      return CheckLimits( device, limitsNames, results ) == ZendaZa.StepResult.Passed;

    }//CheckResult


  }//class AccelerometerStationaryLimitsCqaApk

}//namespace RendaVio
