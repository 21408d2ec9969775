/*
 * Builds a two-step prompt asking the operator to cover and then uncover the proximity sensor and
 * to confirm the status shown for each, then returns the yes/no answer as the step result.
 */
namespace RendaVio
{
  using System;
  using System.Text;

  using global::Moto;
  using ZendaZa;

  /// <summary>
  /// A proximity sensor test.
  /// </summary>
  public class ProximitySensorCheckCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_Proximity";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      // A quarter-second pause comes before the prompt is built and before the GET_READING
      // request.
      Thread.Wait(TimeSpan.FromSeconds(0.25));
      StringBuilder prompt = new StringBuilder();
      prompt.AppendLine(Locale.Xlate("1. Use your finger to cover the proximity sensor on the top part of the phone near the ear piece speaker."));
      prompt.AppendLine(Locale.Xlate("Does the device main display show Status:Enable?"));
      // A blank line sits between the two steps; the last line is appended without a newline.
      prompt.AppendLine();
      prompt.AppendLine(Locale.Xlate("2. Move away your finger. Make sure nothing is close to the main display."));
      prompt.Append(Locale.Xlate("Does the device main display show Status:Disable?"));
      string testPrompt = prompt.ToString();

      testPrompt = AuditCheck(testPrompt, DefaultAuditSetup, DefaultAuditTeardown);

      Tell("GET_READING");
      DialogResult response = citUser.YesNo(testPrompt.ToString(), PromptTitle);
      return ToTestResult(response);
    }
  }
}
