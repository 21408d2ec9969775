using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Camera Front Viewfinder
  /// 
  /// </summary>
  public class CameraFrontlViewfinderUpdatedCqaApk : CqaTest {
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
        return "Camera_Factory";
      }//ActivityName
    }//ActivityName


    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {

      // Step 1: let the mode settle
      Moto.Thread.Wait( TimeSpan.FromSeconds( 1.5 ) );

      // Step 2: Prompt user for response
      string prompt = Moto.Locale.Xlate( "Check if the camera front viewfinder is in color mode and you can view yourself properly via the viewfinder." );
      prompt = AuditCheck( prompt, DefaultAuditSetup, DefaultAuditTeardown );
      // Older camera interface: opening shows the preview, so no viewfinder command is sent.
      Tell( "OPEN_CAMERA CAMERA_FACING_FRONT" );
      var userResult = citUser.YesNo( prompt, PromptTitle );
      // Release the camera whatever the answer.
      Tell( "RELEASE_CAMERA" );
      return ToTestResult( userResult );




    }//TestRun



  }//class CameraFrontlViewfinderUpdatedCqaApk
}//namespace RendaVio
