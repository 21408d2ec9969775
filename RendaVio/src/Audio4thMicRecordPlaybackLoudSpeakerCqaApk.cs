/*
 * Sets up a CqaAudioPlaybackTest with the MIC_4 input and the LOUDSPEAKER output. Its six-step
 * prompt has the operator record an unblocked sentence and then a blocked one in a single
 * recording, and then compare the two on play-back. The base class decides how Input, Output and
 * Prompt are used.
 */
namespace RendaVio {

  /// <summary>
  /// 
  /// CQA 4th mic Record/Playback LoudSpeaker
  /// 
  /// </summary>
  public class Audio4thMicRecordPlaybackLoudSpeakerCqaApk : CqaAudioPlaybackTest {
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
        // Each line is translated on its own and added with AppendLine. The quoted sentences are
        // translated too, so what the operator speaks follows the current locale.
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(Moto.Locale.Xlate("1. Press Start to record. Speak following sentence into 4th mic:"));
        sb.AppendLine(Moto.Locale.Xlate("'Testing unblocked. The play back sound should be loud and clear.'"));
        sb.AppendLine(Moto.Locale.Xlate("2. Cover the 4th mic with tape and use your thumb to press on it."));
        sb.AppendLine(Moto.Locale.Xlate("3. Speak following sentence into 4th mic:"));
        sb.AppendLine(Moto.Locale.Xlate("'Testing blocked. The play back sound should be low.'"));
        // Stop comes only after both sentences, so one recording holds the unblocked part followed
        // by the blocked part, which is the order the last question compares.
        sb.AppendLine(Moto.Locale.Xlate("4. Press Stop to record when you finish both sentences."));
        sb.AppendLine(Moto.Locale.Xlate("5. Press Play back record."));
        sb.AppendLine(Moto.Locale.Xlate("6. Were your 1st sentence played back via loud speaker loud and clear and the 2nd sentence very low or hear nothing?"));
        return sb.ToString();
      }//Prompt
    }//Prompt



  }//class Audio4thMicRecordPlaybackLoudSpeakerCqaApk


}//namespace RendaVio
