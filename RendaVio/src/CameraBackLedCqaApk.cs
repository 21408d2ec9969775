using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Camera Back Led
  /// 
  /// </summary>
  public class CameraBackLedCqaApk : CqaTest {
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
      Moto.Thread.Wait( TimeSpan.FromSeconds( 2 ) );

      // Step 2: Prompt user for response
      string prompt = Moto.Locale.Xlate( "Is the back camera flash led on?" );
      prompt = AuditCheck( prompt, DefaultAuditSetup, DefaultAuditTeardown );

      // Torch goes on only after the audit setup, so the operator sees it while answering.
      Tell( "SET_TORCH_MODE CAMERA_ID=CAMERA_FACING_BACK TORCH_MODE=ON" );
      var userResult = citUser.YesNo( prompt, PromptTitle );

      // Torch is turned off whatever the answer.
      Tell( "SET_TORCH_MODE CAMERA_ID=CAMERA_FACING_BACK TORCH_MODE=OFF" );
      return ToTestResult( userResult );

    }
  }//class CameraBackLedCqaApk
}//namespace RendaVio
