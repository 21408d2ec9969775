/*
 * Asks the operator to plug in and then unplug an HDMI cable and to confirm the connected and
 * disconnected states on screen, returning the single yes/no answer as the step result.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;

  /// <summary>
  /// CQA test for HDMI cable.
  /// </summary>
  public class HdmiCableCheckCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "HdmiInfo";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Locale.Xlate("1. Connect the device with an HDMI television/monitor using applicable HDMI cable. Does it show 'HDMI Cable:Connected'?");
      prompt += $"\n{Locale.Xlate("2. Unplug HDMI cable. Check device main display. Does it show 'HDMI Cable:Disconnected'?")}";
      prompt = AuditCheck(prompt, DefaultAuditSetup, DefaultAuditTeardown);
      // These five queries run once before the dialog, not between the two steps, and the values
      // they return are discarded.
      Tell("GET_CABLE_STATUS");
      Tell("GET_HDCP_STATUS");
      Tell("GET_AUDIO_SUPPORT");
      Tell("GET_HDMI_OUTPUT_DIMENSIONS");
      Tell("GET_EDID");
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
