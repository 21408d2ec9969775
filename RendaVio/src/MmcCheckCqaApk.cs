/*
 * Asks the operator to query the memory card state, first with the card inserted and then with it
 * removed, and to confirm the mounted and unmounted messages. The single yes/no answer becomes the
 * step result.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// A MMC card test.
  /// </summary>
  public class MmcCheckCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "MMC";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      // Each question ends with a newline, and a blank line separates the two steps; the final
      // line has no newline.
      string testPrompt = Locale.Xlate("1. Touch 'Query MMC current state' on the device main display when the memory card is inserted.") + "\n";
      testPrompt += Locale.Xlate("Does it show 'MMC Card: Mounted'?") + "\n\n";
      testPrompt += Locale.Xlate("2. Remove the memory card. Touch 'Query MMC current state' on the device main display.") + "\n";
      testPrompt += Locale.Xlate("Does it show 'MMC Card: Unmounted'?");

      testPrompt = AuditCheck(testPrompt, DefaultAuditSetup, DefaultAuditTeardown);
      DialogResult response = citUser.YesNo(testPrompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
