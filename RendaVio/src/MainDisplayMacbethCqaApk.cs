/*
 * Shows the Macbeth test pattern and asks the operator whether the main display shows 24 color
 * blocks, returning the yes/no answer as the step result.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// CQA test to display the macbeth.
  /// </summary>
  public class MainDisplayMacbethCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "TestPattern_Macbeth";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Locale.Xlate("Is the Main Display showing 24 color blocks?");
      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      // No device reading is requested, so the result rests only on the operator's answer.
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
