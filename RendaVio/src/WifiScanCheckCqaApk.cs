/*
 * Asks the operator whether the device lists valid WLAN networks while scanning, returning the
 * yes/no answer as the step result with no device query or AuditCheck.
 */
namespace RendaVio
{
  using ZendaZa;

  /// <summary>
  /// A Wi-fi scan test.
  /// </summary>
  public class WifiScanCheckCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "WLAN_ScanNetwork";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {
      string prompt = Moto.Locale.Xlate("Check device main display. It should be scanning for valid WLAN networks.");
      // Two newlines leave a blank line before the question.
      prompt += $"\n\n{Moto.Locale.Xlate("Do you see a list of valid WLAN/Scan Networks displayed?")}";
      DialogResult response = citUser.YesNo(prompt, PromptTitle);
      return ToTestResult(response);
    }
  }
}
