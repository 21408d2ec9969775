using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Camera Rear 1st Viewfinder Color Mode
  /// 
  /// </summary>
  public class CameraRear1stViewfinderRGBCqaApk : CqaTest {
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
      string prompt = Moto.Locale.Xlate( "Check if the camera rear viewfinder is in color mode and you can view properly via the viewfinder." );
      prompt = AuditCheck( prompt, DefaultAuditSetup, DefaultAuditTeardown );
      // Camera 0 is the first rear camera.
      Tell( "OPEN_CAMERA CAMERA_ID=0" );
      Tell( "SET_CAPTURE_REQUEST_SETTINGS CAPTURE_REQUEST_TYPE=PREVIEW_WINDOW TEMPLATE=PREVIEW" );
      Tell( "START_VIEWFINDER" );
      var userResult = citUser.YesNo( prompt, PromptTitle );

      // Stop the viewfinder whatever the answer.
      Tell( "STOP_VIEWFINDER" );
      return ToTestResult( userResult );

    }//TestRun



  }//class CameraRear1stViewfinderRGBCqaApk
}//namespace RendaVio
