/*
 * Checks slot 2 once with the inherited CheckInserted and passes only if a card is found, without
 * prompting the operator.
 */
namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// An SIM card test.
  /// </summary>
  public class SimCard2InsertedCqaApk : SimCard2CqaApk
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc/>
    protected override string SimId { get { return "SIM_2"; } }

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      bool inserted = CheckInserted(device);
      return ToTestResult(inserted);
    }
  }
}
