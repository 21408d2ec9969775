/*
 * Asks the operator, in one localized two-step yes/no prompt, whether the flip open and close
 * states appear on the main display, and returns the answer as the step result.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// Flip test.
  /// </summary>
  public class FlipCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "FlipTest";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
                                            ICache cache)
    {
      string prompt = Locale.Xlate("1. Open the flip. Does the main display show 'FLIP Open'?");
      prompt += $"\n{Locale.Xlate("2. Close the flip. Does the main display show 'FLIP Close'?")}";
      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      // Requested before the dialog opens; the values it returns are not used here.
      Tell("GET_READING");
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
