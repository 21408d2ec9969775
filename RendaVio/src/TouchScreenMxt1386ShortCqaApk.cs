namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// Test to verify the touch screen.
  /// </summary>
  public class TouchScreenMxt1386ShortCqaApk : TouchScreenMxt1386CqaApk
  {
    /// <summary>
    /// TAG is never read in this class.
    /// </summary>
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Touch_MXT1386_Short";
  }
}
