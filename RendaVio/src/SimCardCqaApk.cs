/*
 * Supplies generic localized insert and remove prompts to the shared SIM card test without
 * overriding SimId, so the base class's slot identifier applies.
 */
namespace RendaVio
{
  using global::Moto;

  /// <summary>
  /// A SIM card test.
  /// </summary>
  public class SimCardCqaApk : CqaSimCardTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string InsertPrompt { get { return Locale.Xlate("Insert a SIM card."); } }

    /// <inheritdoc />
    protected override string RemovePrompt { get { return Locale.Xlate("Remove the SIM card"); } }
  }
}
