/*
 * Sets up a CqaAudioPlaybackTest with the SECONDARY input and the EARPIECE output, and supplies a
 * four-step localized prompt for a record and play-back check. The base class decides how these
 * three values are used.
 */
namespace RendaVio {

  /// <summary>
  /// 
  /// CQA 2nd mic Ear Piece unblocked
  /// 
  /// </summary>
  public class Audio2ndMicEarpieceUnblockedCqaApk : CqaAudioPlaybackTest {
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
      // Returned as a plain string with no check here, so it has to match exactly the name the
      // base class expects.
      get {
        return "SECONDARY";
      }//Input
    }//Input


    protected override string Output {
      get {
        return "EARPIECE";
      }//Output
    }//Output

    protected override string Prompt {
      get {
        // Each step is translated on its own by Xlate and added with AppendLine, so the prompt has
        // one line per step, and the last line also ends in Environment.NewLine.
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(Moto.Locale.Xlate("1. Press Start to record. Speak following sentence into 2nd mic:"));
        sb.AppendLine(Moto.Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
        sb.AppendLine(Moto.Locale.Xlate("2. Press Stop to record when you finish the sentence."));
        sb.AppendLine(Moto.Locale.Xlate("3. Press Play back record."));
        sb.AppendLine(Moto.Locale.Xlate("4. Did your recording play back via ear piece clear without distortion?"));
        return sb.ToString();
      }//Prompt
    }//Prompt
  }//class Audio2ndMicEarpieceUnblockedCqaApk
}//namespace RendaVio
