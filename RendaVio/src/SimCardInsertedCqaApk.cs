namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// An SIM card test for SIM 1.
  /// </summary>
  public class SimCardInsertedCqaApk : SimCardCqaApk
  {
    /// <summary>
    /// TAG is never read in this class.
    /// </summary>
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      // The result reflects only whether a card is present; no remove step runs.
      bool inserted = CheckInserted(device);
      return ToTestResult(inserted);
    }
  }
}
