/*
 * Checks the proximity sensor in two device-verified phases, covered and then uncovered. Each
 * phase polls GET_READING, renames PROXIMITY_DISTANCE to a phase-specific key and checks that key
 * with CheckLimits, so the same distance value is judged under a separate name per phase. A
 * non-pass in the first phase returns at once.
 */
namespace RendaVio
{
  using System.Collections.Generic;

  using ZendaZa;

  /// <summary>
  /// A proximity sensor test.
  /// </summary>
  public class ProximitySensorCqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Sensor_Proximity";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
      ICache cache)
    {

      string prompt = Moto.Locale.Xlate("1. Use your finger to cover the proximity sensor on the top part of the phone near the ear piece speaker.");
      prompt += $"\n{Moto.Locale.Xlate("Click FAIL if test does not continue")}";

      // Any result other than Pass ends the test, so only a device-confirmed cover reaches step
      // two.
      DialogResult result = citUser.WaitFail(prompt, PromptTitle, () => CheckCoveredResult(device));
      if (result != DialogResult.Pass)
      {
        return ToTestResult(result);
      }

      prompt = Moto.Locale.Xlate("2. Move away your finger. Make sure nothing is close to the main display.");
      prompt += $"\n{Moto.Locale.Xlate("Click FAIL if test does not continue")}";
      // Shown only after the covered phase has passed.
      ShowTestInstructionImage(2);
      result = citUser.WaitFail(prompt, PromptTitle, () => CheckUncoveredResult(device));
      return ToTestResult(result);
    }

    private bool CheckCoveredResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_READING");
      // The rename must come before CheckLimits, which looks up PROXIMITY_COVERED rather than the
      // raw distance key.
      ResultRename(response, "PROXIMITY_DISTANCE", "PROXIMITY_COVERED");
      return CheckLimits(device, "PROXIMITY_COVERED", response) == StepResult.Passed;
    }

    private bool CheckUncoveredResult(IDevice device)
    {
      SortedList<string, string> response = Tell("GET_READING");
      // The same distance value, judged under PROXIMITY_UNCOVERED.
      ResultRename(response, "PROXIMITY_DISTANCE", "PROXIMITY_UNCOVERED");
      return CheckLimits(device, "PROXIMITY_UNCOVERED", response) == StepResult.Passed;
    }
  }
}
