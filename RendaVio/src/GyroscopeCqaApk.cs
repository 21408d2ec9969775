/*
 * Runs the Sensor_Gyroscope activity, asks the operator whether its application is visible, and
 * returns the yes/no answer as the step result.
 */
namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// A gyroscope test.
  /// </summary>
  public class GyroscopeCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_Gyroscope";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Moto.Locale.Xlate("Does the device main display show the Gyroscope Sensor application?");
      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      // The reading is fetched before the question, and the returned values are ignored.
      Tell("GET_READING");
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
