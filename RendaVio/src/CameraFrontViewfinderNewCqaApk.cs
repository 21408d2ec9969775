using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Camera Front Viewfinder
  /// 
  /// </summary>
  public class CameraFrontViewfinderNewCqaApk : CqaTest {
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
        return "CAMERA2_FACTORY";
      }//ActivityName
    }//ActivityName


    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {

      // Step 1: let the mode settle
      Moto.Thread.Wait( TimeSpan.FromSeconds( 1.5 ) );

      // Step 2: Prompt user for response
      string prompt = Moto.Locale.Xlate( "Check if the camera front viewfinder is in color mode and you can view yourself properly via the viewfinder." );
      prompt = AuditCheck( prompt, DefaultAuditSetup, DefaultAuditTeardown );
      Tell( "OPEN_CAMERA CAMERA_ID=CAMERA_FACING_FRONT" );
      Tell( "SET_CAPTURE_REQUEST_SETTINGS CAPTURE_REQUEST_TYPE=PREVIEW_WINDOW TEMPLATE=PREVIEW" );
      Tell( "START_VIEWFINDER" );
      var userResult = citUser.YesNo( prompt, PromptTitle );
      // Stop preview then close the camera so the next test can open it.
      Tell( "STOP_VIEWFINDER" );
      Tell( "CLOSE_CAMERA" );
      return ToTestResult( userResult );

    }//TestRun
  }//class CameraFrontViewfinderNewCqaApk
}//namespace RendaVio
