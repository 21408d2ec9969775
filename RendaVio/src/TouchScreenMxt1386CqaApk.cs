/*
 * Asks the operator to trace a path around the touch screen and polls GET_TOUCH_RESULT until every
 * reported value is PASS or the operator fails the step. Subclasses reuse this check with a
 * different activity name.
 */
namespace RendaVio
{
  using global::Moto;

  using ZendaZa;
  using System.Collections.Generic;

  /// <summary>
  /// Test to verify the touch screen.
  /// </summary>
  public class TouchScreenMxt1386CqaApk : CqaTest
  {
    private string TAG { get { return GetType().FullName; } }

    /// <inheritdoc />
    protected override string ActivityName => "Touch_MXT1386";

    /// <inheritdoc />
    protected override StepResult TestRun(IDevice device,
                                            ICache cache)
    {
      string prompt = Locale.Xlate("Touch the dot at the top left of the device display, and following the path around the screen without picking up finger.");
      DialogResult response = citUser.WaitFail(prompt, PromptTitle, () => CheckResult(device));
      return ToTestResult(response);
    }

    private bool CheckResult(IDevice device) {
      SortedList<string, string> response = Tell("GET_TOUCH_RESULT");
      // Unknown remains only when the response is empty, which yields false. The first value sets
      // Passed, and any non-PASS value sets Failed for good; for example, PASS, FAIL, PASS ends as
      // Failed.
      StepResult stepResult = StepResult.Unknown;
      foreach (string r in response.Values)
      {
        if (stepResult == StepResult.Unknown) {
          stepResult = StepResult.Passed;
        }
        if (r != "PASS")
        {
          stepResult = StepResult.Failed;
        }
      }
      return stepResult == StepResult.Passed;
    }
  }
}
