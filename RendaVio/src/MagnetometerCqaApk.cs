/*
 * Shows the magnetometer activity and asks the operator whether the x, y, z readings are changing,
 * returning the yes/no answer as the step result.
 */
namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// A magnetometer test.
  /// </summary>
  public class MagnetometerCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_Magnetometer";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Moto.Locale.Xlate("Does the device main display show the x, y, z reading changing?");
      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      // Fetched before the question; the values it returns are not used here.
      Tell("GET_READING");
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
