/*
 * Targets SIM slot 2 within the shared SIM card test by overriding SimId and supplying localized
 * insert and remove prompts that name slot 2.
 */
namespace RendaVio
{
  using global::Moto;
  using ZendaZa;

  /// <summary>
  /// An SIM card test for SIM 2.
  /// </summary>
  public class SimCard2CqaApk : CqaSimCardTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string SimId { get { return "SIM_2"; } }

    /// <inheritdoc />
    protected override string InsertPrompt { get { return Locale.Xlate("Insert a SIM card into SIM slot 2.");} }

    /// <inheritdoc />
    protected override string RemovePrompt { get { return Locale.Xlate("Remove the SIM card from SIM slot 2."); } }
  }
}
