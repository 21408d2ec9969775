/*
 * Checks the calibration status of the back camera and then the front camera. Each camera is
 * opened, given one second, and queried for get-calibrationstatus through
 * GET_FACTORY_CAMERA_PARAMETERS. The step passes only if both replies read pass in any letter
 * case; the first camera that does not ends the run with Failed, skipping the remaining steps.
 */
using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Check Camera Flash Calibration
  /// 
  /// </summary>
  public class CheckCameraFlashCalibrationCqaApk : CqaTest {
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
        return "CAMERA_FACTORY";
      }//ActivityName
    }//ActivityName


    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {


      Tell( "OPEN_CAMERA CAMERA_FACING_BACK" );
      Moto.Thread.Wait( TimeSpan.FromSeconds( 1 ) );
      var GetCameraParaResults = Tell( "GET_FACTORY_CAMERA_PARAMETERS get-calibrationstatus" );

      // ContainsKey is tested first and || short-circuits, so a missing key fails the step instead
      // of throwing KeyNotFoundException. Values such as PASS or Pass count as passing.
      if ( !GetCameraParaResults.ContainsKey( "get-calibrationstatus" ) || GetCameraParaResults [ "get-calibrationstatus" ].ToLowerInvariant() != "pass".ToLowerInvariant() ) {
        Moto.Log.Debug( TAG, "Incorrect external camera calibrationstatus" );
        return ZendaZa.StepResult.Failed;
      }
      // Only reached when the back camera passed; it is released before the front camera is
      // opened.
      Tell( "RELEASE_CAMERA" );

      Tell( "OPEN_CAMERA CAMERA_FACING_FRONT" );
      Moto.Thread.Wait( TimeSpan.FromSeconds( 1 ) );
      GetCameraParaResults = Tell( "GET_FACTORY_CAMERA_PARAMETERS get-calibrationstatus" );

      if ( !GetCameraParaResults.ContainsKey( "get-calibrationstatus" ) || GetCameraParaResults [ "get-calibrationstatus" ].ToLowerInvariant() != "pass".ToLowerInvariant() ) {
        Moto.Log.Debug( TAG, "Incorrect internal camera calibrationstatus" );
        return ZendaZa.StepResult.Failed;
      }

      // Only reached when both checks passed, so Passed means both cameras reported pass.
      Tell( "RELEASE_CAMERA" );
      return ZendaZa.StepResult.Passed;

    }//TestRun


  }//class CheckCameraFlashCalibrationCqaApk


}//namespace
