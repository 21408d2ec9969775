using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Camera Front Led
  /// 
  /// </summary>
  public class CameraFrontLedOldCqaApk : CqaTest {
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

      // Step 1: let the mode settle
      Moto.Thread.Wait( TimeSpan.FromSeconds( 2 ) );

      // Step 2: Prompt user for response
      string prompt = Moto.Locale.Xlate( "Is the front camera flash led on?" );
      prompt = AuditCheck( prompt, DefaultAuditSetup, DefaultAuditTeardown );
      Tell( "OPEN_CAMERA CAMERA_FACING_FRONT" );
      // Uses the older camera parameter interface to turn the front flash on as a torch.
      Tell( "SET_CAMERA_PARAMETERS flash-mode=torch" );
      var userResult = citUser.YesNo( prompt, PromptTitle );
      // Flash is turned off whatever the answer.
      Tell( "SET_CAMERA_PARAMETERS flash-mode=off" );
      return ToTestResult( userResult );

    }
  }//class CameraFrontLedOldCqaApk
}//namespace RendaVio
