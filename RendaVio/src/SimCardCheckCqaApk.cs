/*
 * Asks the operator to insert a SIM card and confirm that the display recognizes it, returning the
 * yes/no answer as the step result; no device reading is requested.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// A SIM card test.
  /// </summary>
  public class SimCardCheckCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "SIM_Card";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Locale.Xlate("Insert a SIM card.");
      prompt += $"\n{Locale.Xlate("Does it recognize on the device main display that the SIM card is inserted?")}";

      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
