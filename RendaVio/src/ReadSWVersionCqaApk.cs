namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// CQA test to read the software version.
  /// </summary>
  public class ReadSWVersionCqaApk : CqaTest
  {
    /// <summary>
    /// TAG is never read in this class.
    /// </summary>
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Version";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      // The version is only queried and recorded; the test always passes.
      Tell("GET_VERSION");
      return StepResult.Passed;
    }
  }
}
