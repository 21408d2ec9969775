/*
 * Sets up a CqaAudioPlaybackTest with the MIC_4 input and the LOUDSPEAKER output, and supplies a
 * four-step localized prompt for a record and play-back check. The base class decides how these
 * three values are used.
 */
namespace RendaVio {

  /// <summary>
  /// 
  /// CQA 4th mic Loud Speaker unblocked
  /// 
  /// </summary>
  public class Audio4thMicLoudSpeakerUnblockedCqaApk : CqaAudioPlaybackTest {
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
      // Returned as a plain string with no check here; it must match exactly the input name the
      // base class expects.
      get {
        return "MIC_4";
      }//Input
    }//Input


    protected override string Output {
      get {
        return "LOUDSPEAKER";
      }//Output
    }//Output

    protected override string Prompt {
      get {
        // Each step is translated separately and added with AppendLine, giving one line per step
        // with a trailing Environment.NewLine after the last.
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(Moto.Locale.Xlate("1. Press Start to record. Speak following sentence into 4th mic:"));
        sb.AppendLine(Moto.Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
        sb.AppendLine(Moto.Locale.Xlate("2. Press Stop to record when you finish the sentence."));
        sb.AppendLine(Moto.Locale.Xlate("3. Press Play back record."));
        sb.AppendLine(Moto.Locale.Xlate("4. Did your recording play back via loud speaker clear without distortion?"));
        return sb.ToString();
      }//Prompt
    }//Prompt
  }//class Audio4thMicLoudSpeakerUnblockedCqaApk
}//namespace RendaVio
