/*
 * Opens the video playback display activity and asks the operator whether a white screen with no
 * defects is shown, returning the yes/no answer as the step result.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// CQA test for the white screen.
  /// </summary>
  public class VideoPlayBackDisplayCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Display_VideoPlayback";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Locale.Xlate("Do you see a white screen displayed on the device without any defects?");
      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      // No device reading is requested; only the operator's answer counts.
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
