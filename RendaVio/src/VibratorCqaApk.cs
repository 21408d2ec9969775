/*
 * Turns on the vibrator and asks the operator whether the phone is vibrating, returning the yes/no
 * answer as the step result.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// Vibrator test.
  /// </summary>
  public class VibratorCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "VibratorTest";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
                                            ICache cache)
    {
      string prompt = Locale.Xlate("Is the phone vibrating?");
      // Unlike most tests here, AuditCheck is called without the default setup and teardown
      // arguments.
      prompt = AuditCheck(prompt);
      Tell("TURN_ON_VIBRATOR");
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
