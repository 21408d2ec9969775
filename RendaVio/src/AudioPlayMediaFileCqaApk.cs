/*
 * Asks the device to play MOTO_LOUDSPEAKER_TEST and then asks the operator a yes/no question about
 * hearing it without distortion through the loudspeaker; the answer becomes the step result.
 */
using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// Play media file thru LoudSpeaker
  /// 
  /// </summary>
  public class AudioPlayMediaFileCqaApk : CqaTest {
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
        return "Audio_LoudSpeaker";
      }//ActivityName
    }//ActivityName

    protected override ZendaZa.StepResult TestRun( ZendaZa.IDevice device, ZendaZa.ICache cache ) {



      string prompt = Moto.Locale.Xlate( "Can you hear music play via the loudspeaker without distortion?" );
      // AuditCheck may return different text, so its return value replaces the translated prompt.
      prompt = AuditCheck( prompt );

      // The play command goes out after the prompt is ready and before YesNo is called, so the
      // music has already been requested when the question appears.
      Tell( "PLAY_MEDIA_FILE", "MOTO_LOUDSPEAKER_TEST" );
      var userResult = citUser.YesNo( prompt, PromptTitle );
      return ToTestResult( userResult );

    }//TestRun

  }//class AudioPlayMediaFileCqaApk
}//namespace RendaVio
