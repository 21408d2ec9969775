namespace RendaVio
{
  using global::Moto;

  /// <summary>
  /// An SIM card test for SIM 1.
  /// </summary>
  public class SimCard1CqaApk : CqaSimCardTest
  {
    /// <summary>
    /// TAG is never read in this class.
    /// </summary>
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string InsertPrompt { get { return Locale.Xlate("Insert a SIM card into SIM slot 1."); } }

    /// <inheritdoc />
    protected override string RemovePrompt { get { return Locale.Xlate("Remove the SIM card from SIM slot 1."); } }
  }
}
