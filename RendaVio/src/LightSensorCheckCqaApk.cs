/*
 * Builds a two-step light sensor prompt with a StringBuilder and asks the operator whether the
 * display shows the bright and dark states, returning the yes/no answer as the step result.
 */
namespace RendaVio
{
  using System.Text;
  using ZendaZa;

  /// <summary>
  /// A light sensor test.
  /// </summary>
  public class LightSensorCheckCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_FrontLight";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      StringBuilder prompt = new StringBuilder();
      prompt.AppendLine(Moto.Locale.Xlate("1. Place the device under bright to normal light condition."));
      prompt.AppendLine(Moto.Locale.Xlate("Does the device main display show Light Sensor: NORMAL, BRIGHT or BRIGHTEST?"));
      // The blank line separates the two steps; the last line uses Append, so the prompt has no
      // trailing newline.
      prompt.AppendLine();
      prompt.AppendLine(Moto.Locale.Xlate("2. Cover the light sensor."));
      prompt.Append(Moto.Locale.Xlate("Does the device main display show Light Sensor: DARK?"));
      string testPrompt = prompt.ToString();

      testPrompt = AuditCheck(testPrompt, DefaultAuditSetup, DefaultAuditTeardown);

      Tell("GET_READING");
      DialogResult response = citUser.YesNo(testPrompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
