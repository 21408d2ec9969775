using System;   // Object

namespace RendaVio {

  /// <summary>
  /// 
  /// CQA Audio Defaut Loop Back
  /// 
  /// </summary>
  public class AudioDefaultLoopbackCqaApk : CqaAudioLoopbackTest {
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

    protected override string Input {
      // Loopback uses the device's default microphone, so no particular mic is forced.
      get {
        return "DEFAULT";
      }//Input
    }//Input

    /// <summary>
    /// Operator confirms by ear; no level is measured.
    /// </summary>
    protected override string Prompt {
      get {
        return Moto.Locale.Xlate( "Speak into the default MIC and listen to the SPEAKER. Can you hear your voice in the speaker?" );
      }//Prompt
    }//Prompt
  }//class AudioDefaultLoopbackCqaApk

}//namespace RendaVio
